/*
 * Checks UIManager's menus from a fresh Main start: main menu buttons and their sounds, one menu
 * open at a time with a history for going back, the pause menu on Escape, cursor state, and
 * popups. It also drives LevelManager through loading, reloading, switching and unloading scenes
 * with the progress bar. Buttons are pressed through Program.Execute, and the sounds are counted
 * on the AudioManager's UI source.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

public class MenuTests
{
    static GameObject Menu(string field) => Harness.Get<GameObject>(UIManager.Instance, field);
    /// <summary>
    /// The sound entry for a UI sound type is found by type; First throws if none is set.
    /// </summary>
    static AudioClip Clip(UISoundType type) => AudioManager.Instance.soundEntries.First(e => e.type == type).clip;

    [Fact]
    public void MainMenuButtonsActAndPlayTheClickSound()
    {
        Harness.StartMain();
        // Waiting 0.1 s lets the hover sound play; a hover within 0.07 s of the last sound is
        // dropped, as the LoadGame click shows.
        Engine.RunFor(0.1f);
        AudioSource ui = AudioManager.Instance.UISource;
        // Both managers are switched off so the test can see that Continue turns them back on.
        TimeManager.Instance.gameObject.SetActive(false);
        EconomyManager.Instance.gameObject.SetActive(false);

        int played = ui.playCount;
        Program.Execute("click Continue");
        Assert.False(Menu("mainMenu").activeSelf);
        Assert.True(TimeManager.Instance.gameObject.activeSelf);
        Assert.True(EconomyManager.Instance.gameObject.activeSelf);
        Assert.Same(Clip(UISoundType.ButtonClick), ui.lastPlayedClip);
        // Clicking plays two sounds: the hover, then the click.
        Assert.Equal(played + 2, ui.playCount); // hover, then click

        UIManager.Instance.OpenMainMenu();
        played = ui.playCount;
        Program.Execute("click LoadGame");
        Assert.True(Menu("loadingMenu").activeSelf);
        Assert.Equal(played + 1, ui.playCount); // the hover came within 0.07 s of the last one

        UIManager.Instance.OpenMainMenu();
        Engine.RunFor(0.1f);
        Program.Execute("click Exit");
        // Exit is checked through the quit request instead of a real quit.
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void OneMenuAtATimeWithHistoryPauseAndCursor()
    {
        Harness.StartMain();
        var states = new List<bool>();
        // Every bool the menu-state event raises is recorded in order.
        UIManager.Instance.OnMenuStateChanged += states.Add;

        Program.Execute("key <Keyboard>/escape");
        // Escape over the main menu does not open the pause menu.
        Assert.False(Menu("pauseMenu").activeSelf); // not over the main menu

        Program.Execute("click Options");
        Assert.False(Menu("mainMenu").activeSelf);
        Program.Execute("click Back");
        Assert.True(Menu("mainMenu").activeSelf);
        Assert.False(Menu("optionsMenu").activeSelf);
        // Opening Options and going Back raise this exact sequence of menu states.
        Assert.Equal(new[] { false, true, false, false, true }, states);

        Program.Execute("click Continue");
        Assert.False(UIManager.Instance.IsMenuOpen);
        // Closing every menu hides and locks the cursor, checked a frame later.
        Engine.Frame();
        Assert.False(Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        Program.Execute("key <Keyboard>/escape");
        Assert.True(Menu("pauseMenu").activeSelf);
        Engine.Frame();
        Assert.True(Cursor.visible);
        Program.Execute("key <Keyboard>/escape");
        // Escape opens the pause menu and a second Escape closes it.
        Assert.False(Menu("pauseMenu").activeSelf);

        UIManager.Instance.OpenResearch();
        Program.Execute("key <Keyboard>/escape");
        Assert.False(Menu("pauseMenu").activeSelf); // not over another menu
        UIManager.Instance.CloseMenu();
        // OpenLast reopens the menu closed most recently.
        UIManager.Instance.OpenLast();
        Assert.True(Menu("researchMenu").activeSelf);

        UIManager.Instance.OpenPauseMenu();
        UIManager.Instance.OpenOptions();
        Program.Execute("click Back");
        Assert.True(Menu("pauseMenu").activeSelf);
        // After Back from options to pause, CloseMenuOpenLast goes to the options again, the menu
        // just left.
        UIManager.Instance.CloseMenuOpenLast(); // back again: to the options just left
        Assert.True(Menu("optionsMenu").activeSelf);
        UIManager.Instance.CloseMenu();

        // ShowPopup reuses the interaction dialog and marks the message as info.
        UIManager.Instance.ShowPopup("Saved");
        Engine.Frame();
        Label message = Harness.Get<UIDocument>(Interaction_UI.instance, "Dialog").rootVisualElement.Q<Label>();
        Assert.Equal("Saved", message.text);
        Assert.True(message.ClassListContains("inter-dialog-info"));
    }

    [Fact]
    public void LoadLevelShowsProgressReplacesTheLevelAndUnloads()
    {
        Harness.StartMain();
        UIManager.Instance.OpenOptions();
        // Opening options and going back leaves a last menu behind, which loading a level is
        // expected to clear.
        UIManager.Instance.CloseMenuOpenLast();
        var progress = Harness.Get<UIDocument>(Interaction_UI.instance, "ProgressBar");

        LevelManager.instance.LoadLevel(Scenes.Outdoors);
        Engine.Frame();
        Assert.True(progress.gameObject.activeSelf);
        // While loading, the progress bar shows this text, and it ends at 100 before hiding.
        Assert.Equal("Szene wird geladen...", progress.rootVisualElement.Q<Label>("Text").text);
        Assert.True(Engine.RunUntil(() => !progress.gameObject.activeSelf));
        Assert.Equal(100f, progress.rootVisualElement.Q<ProgressBar>().value);
        Assert.Null(Harness.Get<GameObject>(UIManager.Instance, "lastMenu"));

        LevelManager.instance.LoadLevel(Scenes.Outdoors);
        // Loading the same level again still leaves exactly one Player.
        Assert.True(Engine.RunUntil(() => !progress.gameObject.activeSelf && Object.FindObjectsByType<Player>(FindObjectsSortMode.None).Length == 1));

        // A scene named MainMenu is registered with a builder so the load can switch to it.
        SceneManager.RegisterScene("MainMenu", () => new GameObject("MenuBackdrop"));
        LevelManager.instance.LoadLevel("MainMenu");
        Engine.Frame();
        // Loading MainMenu is expected not to show the progress bar, and it unloads Outdoors.
        Assert.False(progress.gameObject.activeSelf);
        Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("MainMenu").isLoaded));
        Assert.False(SceneManager.GetSceneByName(Scenes.Outdoors).isLoaded);

        LevelManager.instance.UnloadCurrentLevel();
        Assert.True(Engine.RunUntil(() => !SceneManager.GetSceneByName("MainMenu").isLoaded));
        // Unloading clears the name of the current scene.
        Assert.Null(Harness.Get<string>(LevelManager.instance, "currentLoadedScene"));

        // With no interaction UI, a load still finishes and runs its callback.
        Interaction_UI.instance = null; // a level loaded without the interaction UI
        bool completed = false;
        LevelManager.instance.LoadLevel(Scenes.Outdoors, () => completed = true);
        Assert.True(Engine.RunUntil(() => completed));
    }
}
