/*
 * Drives the options menus through typed commands and checks that video and control settings take
 * effect at once, are written to save files and are applied again after Harness.Restart. Each test
 * starts the main scene, changes settings through Program.Execute or the manager APIs, waits with
 * Engine.RunUntil for the save file or log line that marks a finished write, then restarts and
 * checks the reloaded state. The waits come before each restart, so the save is on disk when the
 * next start reads it. Settings files live under persistentDataPath/Saves.
 */
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using Xunit;

public class OptionsTests
{
    /// <summary>
    /// Builds the path a named save is written to, e.g. "controls_custom" gives
    /// persistentDataPath/Saves/controls_custom.ledzip, so tests can poll for the file.
    /// </summary>
    static string SaveFile(string name) => Path.Combine(Application.persistentDataPath, "Saves", name + ".ledzip");

    /// <summary>
    /// Returns the LiftGammaGain override on the VideoManager's global volume profile; brightness
    /// is read from gain.w and gamma from gamma.w.
    /// </summary>
    static LiftGammaGain Grading()
    {
        // Harness.Get reads the member named "globalVolume" from the VideoManager instance; the
        // TryGet result is ignored, so a profile without the override yields null.
        Harness.Get<Volume>(VideoManager.Instance, "globalVolume").profile.TryGet(out LiftGammaGain grading);
        return grading;
    }

    [Fact]
    public void VideoPageAppliesChangesSavesOnLeavingAndTheNextStartAppliesThem()
    {
        Harness.StartMain();
        Program.Execute("click Options");
        // FOV is set from the main menu, before any gameplay camera exists, so the check after New
        // Game shows the value is carried over to the camera created later.
        Program.Execute("set FOV 83");
        Program.Execute("click Back");
        Program.Execute("click NewGame");
        Assert.True(Engine.RunUntil(() => GameManager.instance.cam != null));
        Assert.Equal(83f, GameManager.instance.cam.fieldOfView);
        UIManager.Instance.OpenOptions();
        string page = Program.Execute("look");
        // The resolution and quality entries are checked on the in-game options page before
        // anything changes, to confirm the starting values the later sets move away from.
        Assert.Contains("DropdownField #Resolution label=\"Resolution\" value=\"1920x1080 @60Hz\"", page);
        Assert.Contains("value=\"High\" choices=[Low | Medium | High | Ultra]", page);

        // An empty reply from Program.Execute means the command was accepted; every setting must
        // apply immediately, which the asserts after the loop check against the live Screen,
        // QualitySettings, camera and volume.
        foreach (var line in new[] { "set Fullscreen off", "set VSync off", "set Bloom on", "set MotionBlur on", "set FOV 90",
                                     "set Brightness 0.5", "set Gamma -0.25", "set Resolution 1280x720 @60Hz", "set Quality Low" })
            Assert.Equal("", Program.Execute(line));
        Assert.False(Screen.fullScreen);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(90f, Camera.main.fieldOfView);
        Assert.Equal(0.5f, Grading().gain.value.w);
        Assert.Equal(-0.25f, Grading().gamma.value.w);
        Assert.Equal(1280, Screen.width);
        // "Low" is the first of the four choices, so the quality level index is 0.
        Assert.Equal(0, QualitySettings.GetQualityLevel());

        Program.Execute("click Controls");
        // The count of 2 needs two saves: the first when Back left the options before New Game,
        // the second when switching from the video page to Controls.
        Assert.True(Engine.RunUntil(() => Harness.Logged(LogType.Log, "Video settings saved.", 2))); // after the save on leaving before New Game

        Harness.Restart();
        // After the restart settings are applied asynchronously, so the test waits for the stored
        // width before checking the rest.
        Assert.True(Engine.RunUntil(() => Screen.width == 1280));
        Assert.Equal(720, Screen.height);
        Assert.Equal(90f, VideoManager.Instance.GetFOV());
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.False(Screen.fullScreen);
        Assert.Equal(0.5f, Grading().gain.value.w);
        // Bloom was switched on before the save, so the reloaded profile must have its Bloom
        // override active.
        Harness.Get<Volume>(VideoManager.Instance, "globalVolume").profile.TryGet(out Bloom bloom);
        Assert.True(bloom.active);
        Program.Execute("click NewGame");
        Assert.True(Engine.RunUntil(() => GameManager.instance.cam != null));
        // The reloaded FOV must also reach the new gameplay camera, not only VideoManager.
        Assert.Equal(90f, GameManager.instance.cam.fieldOfView);
    }

    [Fact]
    public void RebindThroughTheControlsPageIsSavedAndTheNextStartAppliesIt()
    {
        Harness.StartMain();
        Program.Execute("click Options");
        Program.Execute("click Controls");
        Assert.Contains("Label #KeyDisplayJump \"Space\"", Program.Execute("look"));
        // An entry whose name matches no input action is put first in the binding list, so the
        // rebind and the display of Jump must keep working past it.
        ControlManager.instance.Settings.buttonBindings.Insert(0, new InputBindingEntry { actionName = "Fly", displayName = "Fly" }); // not an action
        var page = Object.FindAnyObjectByType<UIControlOptions>();
        GameObject prompt = Harness.Get<GameObject>(page, "rebindPromptDocument"), success = Harness.Get<GameObject>(page, "rebindSuccessDocument");

        Program.Execute("click RebindJump");
        Assert.True(prompt.activeSelf);
        // The key command completes the waiting rebind; the prompt closes and the success document
        // shows at once.
        Assert.Equal("", Program.Execute("key <Keyboard>/k"));
        Assert.False(prompt.activeSelf);
        Assert.True(success.activeSelf);
        Assert.Contains("Label #KeyDisplayJump \"K\"", Program.Execute("look"));
        // The success document hides on its own after about a second, so 1.1 s is just past that.
        Engine.RunFor(1.1f);
        Assert.False(success.activeSelf);
        Assert.True(Engine.RunUntil(() => File.Exists(SaveFile("controls_custom"))));
        // File.Exists only shows the file was created; the extra 0.2 s lets the write run on
        // before Restart reads it.
        Engine.RunFor(0.2f);

        Harness.Restart();
        InputAction jump = ControlManager.instance.PlayerInput.actions.FindAction("Jump");
        // The override is applied after startup loading, so the test waits for it instead of
        // reading it at once.
        Assert.True(Engine.RunUntil(() => jump.bindings[0].overridePath == "<Keyboard>/k"));
        Assert.Equal("K", jump.bindings[0].ToDisplayString());
    }

    [Fact]
    public void SensitivitySavesOnReleaseResetRestoresDefaultsAndBadNamesOnlyWarn()
    {
        Harness.StartMain();
        Program.Execute("click Options");
        Program.Execute("click Controls");
        Program.Execute("set CameraSensitivityX 2.5");
        // Setting only X leaves Y at its default of 1.
        Assert.Equal(2.5f, ControlManager.instance.Settings.CameraSensX);
        Assert.Equal(1f, ControlManager.instance.Settings.CameraSensY);
        Assert.True(Engine.RunUntil(() => File.Exists(SaveFile("controls_custom"))));
        Engine.RunFor(0.2f);

        Harness.Restart();
        // This log line marks that the custom file was read and applied after the restart.
        Assert.True(Engine.RunUntil(() => Harness.Logged(LogType.Log, "Input overrides applied from file.")));
        Assert.Equal(2.5f, ControlManager.instance.Settings.CameraSensX);
        InputAction crouch = ControlManager.instance.PlayerInput.actions.FindAction("Crouch");
        // Rebind puts the binding's overridePath onto the first binding of the Crouch action.
        ControlManager.instance.Settings.Rebind("Crouch", new InputBinding { path = "<Keyboard>/c", overridePath = "<Keyboard>/v" });
        Assert.Equal("<Keyboard>/v", crouch.bindings[0].overridePath);
        // A Rebind on an unknown action name must not throw.
        ControlManager.instance.Settings.Rebind("Nope", new InputBinding { overridePath = "<Keyboard>/v" });

        // RebindAction with an unknown name only logs a warning.
        ControlManager.instance.RebindAction("Nope", null);
        Assert.True(Harness.Logged(LogType.Warning, "Action 'Nope' nicht gefunden"));

        Assert.True(Engine.RunUntil(() => File.Exists(SaveFile("controls_default"))));
        Engine.RunFor(0.2f);
        // ResetToDefault deletes the custom file at once and clears the overrides, the latter
        // checked by waiting.
        ControlManager.instance.ResetToDefault();
        Assert.False(File.Exists(SaveFile("controls_custom")));
        Assert.True(Engine.RunUntil(() => crouch.bindings[0].overridePath == null));

        // Each round saves custom sensitivities, restarts and resets; if defaults were taken from
        // a loaded custom file, a reset would bring back 2, 3, 4 instead of 1, 1, 1.
        for (int start = 0; start < 8; start++) // the defaults are captured before the custom file loads, every time
        {
            ControlManager.instance.SetMouseSensitivity(2f, 3f, 4f);
            Assert.True(Engine.RunUntil(() => File.Exists(SaveFile("controls_custom"))));
            Engine.RunFor(0.2f);
            Harness.Restart();
            InputSettings settings = ControlManager.instance.Settings;
            // The third argument of SetMouseSensitivity ends up as CameraSensY, so Y reaching 4
            // shows the custom file was loaded.
            Assert.True(Engine.RunUntil(() => settings.CameraSensY == 4f && Harness.Logged(LogType.Log, "Input overrides applied from file.")));
            ControlManager.instance.ResetToDefault();
            Assert.True(Engine.RunUntil(() => settings.CameraSensY != 4f));
            Assert.Equal((1f, 1f, 1f), (settings.UISens, settings.CameraSensX, settings.CameraSensY));
        }
    }
}
