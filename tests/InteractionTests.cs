/*
 * Exercises the interaction layer: picking the targeted Interactable as the player turns, quick
 * interaction, the menu listing each interaction by state, timed interactions with progress and
 * cancel, presets copied from a ScriptableObject, and the dialog and progress bar UI. Input
 * reaches the game only as Program.Execute commands. Each test waits on engine frames until the
 * handle or UI reaches the asserted state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;
using Xunit;

public class InteractionTests
{
    /// <summary>
    /// Interactables are found by the name of their parent object; First throws if none matches.
    /// </summary>
    internal static Interactable Interactable(string owner)
        => Object.FindObjectsByType<Interactable>(FindObjectsSortMode.None).First(i => i.transform.parent.name == owner);

    static Interaction_Handle Handle => Object.FindAnyObjectByType<Interaction_Handle>();

    /// <summary>Turns the player by a yaw angle and waits until the handle targets that object.</summary>
    internal static void Face(float yaw, string owner)
    {
        Program.Execute($"press Look {yaw} 0");
        // Turning takes frames before the handle retargets, so Face waits and names the object if
        // it never does.
        Assert.True(Engine.RunUntil(() => Handle.currentInteractable == Interactable(owner)), "targets " + owner);
    }

    static GameObject ResearchMenu => Harness.Get<GameObject>(UIManager.Instance, "researchMenu");

    [Fact]
    public void LookingSelectsTheNearestVisibleAndQuickInteractRunsItsFirstInteraction()
    {
        Harness.StartOutdoors();
        Interactable terminal = Interactable("Research Terminal");
        // Right after New Game the player already faces the terminal.
        Assert.True(Engine.RunUntil(() => Handle.currentInteractable == terminal));
        int deselected = 0;
        terminal.OnDeselected.AddListener(() => deselected++);

        Face(90, "Supply Crate");
        // Turning to the crate deselects the terminal exactly once.
        Assert.Equal(1, deselected);
        int inspections = 0;
        Interactable("Supply Crate").quickInteract.Interact.AddListener((_, _, _) => inspections++);
        Program.Execute("key <Keyboard>/f");
        // The F key fires the quick interaction once per press.
        Assert.Equal(1, inspections); // once a press
        // The inspector opened by that press is closed before turning back.
        Program.Execute("click Close");
        Face(-90, "Research Terminal");

        // A disabled quick interaction does nothing; once the state is removed the same press
        // opens the research menu.
        terminal.quickInteract.AddState(Inter_State.disabled);
        Program.Execute("press QuickInteract");
        Assert.False(ResearchMenu.activeSelf);
        terminal.quickInteract.RemoveState(Inter_State.disabled);
        Program.Execute("press QuickInteract");
        Assert.True(ResearchMenu.activeSelf);

        UIManager.Instance.CloseMenu();
        UIManager.Instance.OpenOptions();
        Program.Execute("press QuickInteract");
        // While the options menu is open, the press opens nothing.
        Assert.False(ResearchMenu.activeSelf); // locked by a menu
        UIManager.Instance.CloseMenu();

        Program.Execute("press Look 90 0");
        // LookAround shows the cursor, and the target is then chosen by a ray from the cursor
        // instead of the view centre.
        Program.Execute("press LookAround");
        Assert.True(Cursor.visible);
        Program.Execute("mouse 960 540"); // the cursor ray straight ahead hits the crate
        Engine.Frames(2);
        Assert.Same(Interactable("Supply Crate"), Handle.currentInteractable);
    }

    [Fact]
    public void InteractionMenuListsTheInteractionsByStateAndAClickRunsOne()
    {
        Harness.StartOutdoors();
        Face(-90, "Elevator Panel");
        var elevator = Object.FindAnyObjectByType<Elevator_Handle>();
        Interactable panel = Interactable("Elevator Panel");
        // Interaction 1 is locked behind key 7, which the interaction system does not hold yet, so
        // its button carries the inter-locked class.
        panel.Interactions[1].AddState(Inter_State.locked);
        panel.Interactions[1].key_id = 7;

        Program.Execute("press Interaction");
        Engine.Frame();
        string menu = Program.Execute("look");
        Assert.Contains("Label #Title \"Elevator Panel\"", menu);
        Assert.Contains("Button #Doors \"Doors\"", menu);
        Assert.Contains("Button #Level \"Level\" .inter-locked", menu);

        // Once the system holds key 7 the lock class disappears, while a disabled interaction is
        // shown with inter-disabled.
        Interaction_System.instance.keys.Add(7);
        panel.Interactions[0].AddState(Inter_State.disabled);
        Program.Execute("press Interaction");
        Engine.Frame();
        menu = Program.Execute("look");
        Assert.DoesNotContain("inter-locked", menu);
        Assert.Contains("Button #Doors \"Doors\" .inter-disabled", menu);

        // A hidden interaction gets no button at all.
        panel.Interactions[1].state = Inter_State.hidden;
        Program.Execute("press Interaction");
        Engine.Frame();
        Assert.DoesNotContain("#Level", Program.Execute("look"));

        // Clicking a button runs its interaction, here opening the elevator doors, and closes the
        // menu.
        Program.Execute("click Doors");
        Assert.True(elevator.state.HasFlag(Elevator_Handle.State.open));
        Assert.DoesNotContain("[InteractionMenu]", Program.Execute("look"));

        var timed = new Interaction { time = 1f, Interact = new UnityEvent<int, float, string>() };
        // While a timed interaction is running, the interaction menu does not open.
        timed.Execute(0, 0f, "");
        Program.Execute("press Interaction");
        Engine.Frame();
        Assert.DoesNotContain("[InteractionMenu]", Program.Execute("look"));
    }

    [Fact]
    public void TimedInteractionReportsProgressAndCancelsUnlessNoCancel()
    {
        Harness.StartMain();
        var system = Interaction_System.instance;
        var timed = new Interaction { Title = "Repair", time = 1f, Interact = new UnityEvent<int, float, string>() };

        system.Cancel();
        // Cancel with nothing running does not enter the canceling state.
        Assert.False(system.canceling); // nothing running

        timed.Execute(0, 0f, "");
        // Progress is in percent, so waiting past 40 catches the run midway through its 1 second.
        Assert.True(Engine.RunUntil(() => timed.GetProgress() > 40f));
        Assert.True(timed.busy && system.IsBusy() && timed.GetProgress() < 100f);
        // Starting the same interaction again while it runs only logs a warning.
        timed.Execute(0, 0f, "");
        Assert.True(Harness.Logged(LogType.Warning, "Interaction is already executed."));
        Assert.True(Engine.RunUntil(() => !timed.busy));
        // When the run ends, progress falls back to 0 and the system is no longer busy.
        Assert.Equal(0f, timed.GetProgress());
        Assert.False(system.IsBusy());

        timed.Execute(0, 0f, "");
        Engine.Frames(5);
        system.Cancel();
        float cancelled = UnityEngine.Time.realtimeSinceStartup;
        Assert.True(Engine.RunUntil(() => !timed.busy));
        // A cancel is expected to stop the run within half a second of real time.
        Assert.True(UnityEngine.Time.realtimeSinceStartup - cancelled < 0.5f);

        // With nocancel the same Cancel call leaves the run going.
        timed.progress_set = Progress_Setting.nocancel;
        timed.Execute(0, 0f, "");
        Engine.Frames(5);
        system.Cancel();
        Engine.RunFor(0.5f);
        Assert.True(timed.busy);
    }

    [Fact]
    public void PresetsStatesAndInfoTexts()
    {
        Harness.StartMain();
        var preset = ScriptableObject.CreateInstance<Interaction_ScriptObj>();
        preset.Title = "Open";
        preset.info_text = new InteractionInfo { general = "g", canceling = "c" };
        preset.key_id = 3;
        preset.state = Inter_State.locked;
        preset.progress_set = Progress_Setting.progressbar;
        preset.time = 2f;
        var interaction = new Interaction();
        // The preset sits in a private field, and SetDataAsync copies its title, texts, key,
        // state, progress setting and time into the interaction.
        typeof(Interaction).GetField("scriptObj", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(interaction, preset);
        var copy = interaction.SetDataAsync();
        Assert.True(Engine.RunUntil(() => copy.IsCompleted));
        Assert.Equal(("Open", "g", "c", 3, Inter_State.locked, Progress_Setting.progressbar, 2f),
            (interaction.Title, interaction.info_text.general, interaction.info_text.canceling, interaction.key_id, interaction.state, interaction.progress_set, interaction.time));

        interaction.RemoveState(Inter_State.locked);
        // States are flags: removing locked leaves none, and adding one state keeps those already
        // set.
        Assert.Equal(Inter_State.none, interaction.state);
        interaction.AddState(Inter_State.disabled);
        Assert.Equal(Inter_State.disabled, interaction.state);
        interaction.AddState(Inter_State.locked);
        Assert.False(interaction.state.HasFlag(Inter_State.hidden)); // states combine one by one
        interaction.RemoveState(Inter_State.disabled);
        Assert.Equal(Inter_State.locked, interaction.state);

        interaction.SetInfo("done", "Completion");
        // SetInfo accepts "Completion" and "cancel" as categories, while "canceling" is refused
        // with a warning and its text stays "c".
        interaction.SetInfo("stop", "cancel");
        Assert.Equal(("done", "stop"), (interaction.info_text.completion, interaction.info_text.cancel));
        interaction.SetInfo("x", "canceling");
        Assert.True(Harness.Logged(LogType.Warning, "Invalid category specified in SetInfo."));
        Assert.Equal("c", interaction.info_text.canceling);

        // An Interactable gathers the interactions of the Interactables on its children.
        var owner = new GameObject("Owner");
        // The owner is built inactive, so the top Interactable first runs when activated, after
        // the child already holds the interaction.
        owner.SetActive(false);
        var top = new GameObject("Interactable");
        top.transform.SetParent(owner.transform);
        var gathering = top.AddComponent<Interactable>();
        var part = new GameObject("Part");
        part.transform.SetParent(top.transform);
        part.AddComponent<Interactable>().Interactions.Add(interaction);
        owner.SetActive(true);
        // The top Interactable ends up with exactly the child's one interaction.
        Assert.Same(interaction, Assert.Single(gathering.Interactions));
    }

    [Fact]
    public void DialogsQueueAndFadeAndTheProgressBarShowsItsTexts()
    {
        Harness.StartMain();
        var ui = Interaction_UI.instance;
        var dialog = Harness.Get<UIDocument>(ui, "Dialog");
        // Dialogs are queued: the first shows with its type's class and full opacity, then the
        // second replaces it, then the dialog object hides.
        ui.Send_Dialog("first", Dialog_Type.warning);
        ui.Send_Dialog("second", Dialog_Type.error);
        Engine.RunFor(0.6f);
        Label label = dialog.rootVisualElement.Q<Label>();
        Assert.Equal("first", label.text);
        Assert.True(label.ClassListContains("inter-dialog-warning"));
        Assert.Equal(1f, label.style.opacity.value);
        Assert.True(Engine.RunUntil(() => dialog.rootVisualElement.Q<Label>().text == "second"));
        Assert.True(dialog.rootVisualElement.Q<Label>().ClassListContains("inter-dialog-error"));
        Assert.True(Engine.RunUntil(() => !dialog.gameObject.activeSelf));

        var bar = Harness.Get<UIDocument>(ui, "ProgressBar");
        var work = new Interaction { info_text = new InteractionInfo { canceling = "Stopping", cancel = "Stopped" } };
        ui.ShowProgressDialog(work);
        Label text = bar.rootVisualElement.Q<Label>("Text");
        // The progress dialog starts with the text "Progressing...".
        Assert.Equal("Progressing...", text.text);
        // At 75 the bar value, the percent text and the fill colour, taken from the gradient at
        // 0.75, all follow.
        ui.UpdateProgressUI(75f);
        Assert.Equal(75f, bar.rootVisualElement.Q<ProgressBar>().value);
        Assert.Equal("Progress: 75%", text.text);
        var fill = bar.rootVisualElement.Q<VisualElement>("", "unity-progress-bar__progress");
        Assert.Equal(Harness.Get<Gradient>(ui, "ProgressColorGradient").Evaluate(0.75f), fill.style.backgroundColor.value);
        // Cancelling shows the canceling text, and hiding with false shows the cancel text before
        // the bar goes inactive.
        ui.CancelProgress();
        Assert.Equal("Stopping", text.text);
        var hide = ui.HideProgressDialog(false);
        Assert.Equal("Stopped", text.text);
        Assert.True(Engine.RunUntil(() => hide.IsCompleted));
        Assert.False(bar.gameObject.activeSelf);
    }
}
