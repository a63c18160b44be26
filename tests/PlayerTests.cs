/*
 * Runs the player controller in the outdoor scene: movement speeds for each state, jumping,
 * looking with pitch clamping, input blocked by menus, crouch and lean blending on the animator,
 * cursor handling while Alt is held, and casting the mouse pointer into the world. Movement is
 * measured as horizontal distance travelled over a fixed time, so each expected distance is speed
 * times seconds. One test loads a level additively to check that a PlayerControl created in it
 * takes over the existing player.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    static Transform Rig => Object.FindAnyObjectByType<Player>().transform;

    /// <summary>
    /// Holds an optional state action, measures the rig's horizontal displacement over the given
    /// seconds, then releases the action; vertical motion is ignored so jumps do not count.
    /// </summary>
    static float Moved(string state, float seconds = 0.5f)
    {
        if (state != null) Program.Execute("press " + state);
        Vector3 start = Rig.position;
        Engine.RunFor(seconds);
        Vector3 delta = Rig.position - start;
        if (state != null) Program.Execute("release " + state);
        return System.MathF.Sqrt(delta.x * delta.x + delta.z * delta.z);
    }

    [Fact]
    public void ThePlayerMovesAtEachStateSpeedJumpsAndLooks()
    {
        Harness.StartOutdoors();
        Assert.Same(Rig.GetComponentInChildren<Camera>(), GameManager.instance.cam);
        Assert.Equal("Placement", PlacementManager.Instance.placementOrigin.name);

        Program.Execute("press Look 45 0"); // toward open ground, clear of the terminals
        Program.Execute("press Move 0 1");
        // With Move held and no state, 0.5 s at 4 m/s gives 2 m; each later line is speed × 0.5,
        // e.g. sprint 6 × 0.5 = 3.
        Assert.Equal(2f, Moved(null), 2);           // run 4 m/s
        Assert.Equal(1f, Moved("Walk"), 2);         // 2 m/s
        Assert.Equal(3f, Moved("Sprint"), 2);       // 6 m/s
        Assert.Equal(2f, Moved(null), 2);           // released: running again
        Assert.Equal(0.5f, Moved("Crouch"), 2);     // 1 m/s
        Assert.Equal(0.25f, Moved("Crawl"), 2);     // 0.5 m/s
        Program.Execute("release Move");
        // With Move released the rig must not drift at all.
        Assert.Equal(0f, Moved(null), 3);

        Program.Execute("press Jump");
        float top = 0f;
        for (int i = 0; i < 20; i++) { Engine.Frame(); top = Mathf.Max(top, Rig.position.y); }
        // Peak height is sampled each frame over 20 frames because the jump's top is passed
        // quickly.
        Assert.True(top > 0.3f, $"jumped {top}");
        Engine.RunFor(1f);
        // After a second the player must be back on the ground at height 0.
        Assert.Equal(0f, Rig.position.y, 2);
        Program.Execute("press Move 0 1");
        Program.Execute("press Jump");
        Assert.Equal(1.2f, Moved(null, 0.2f), 2);   // run 4 + jump 2 m/s
        Program.Execute("release Move");
        Engine.RunFor(1f);

        Program.Execute("press Look 30 20");
        // Look deltas add up: the earlier 45° yaw plus 30 gives 75°.
        Assert.Equal(75f, Rig.rotation.eulerAngles.y, 2);
        Transform cameraX = Rig.GetChild(0);
        // 20 up becomes a local X rotation of -20°, which Unity reports as 340.
        Assert.Equal(340f, cameraX.localRotation.eulerAngles.x, 2);
        Program.Execute("press Look 0 500");
        Assert.Equal(270f, cameraX.localRotation.eulerAngles.x, 2); // clamped at -90

        Program.Execute("press Move 0 1");
        UIManager.Instance.OpenOptions();
        // Releasing Move while the options menu is open must still be seen, or the player would
        // keep walking once the menu closes.
        Program.Execute("release Move");            // let go while a menu locks the game
        UIManager.Instance.CloseMenu();
        Assert.Equal(0f, Moved(null), 3);
        UIManager.Instance.OpenOptions();
        Program.Execute("press Move 0 1");
        // While a menu is open, newly pressed Move must not move the player.
        Assert.Equal(0f, Moved(null), 3);
    }

    [Fact]
    public void APlayerControlInTheLevelItselfTakesThePlayer()
    {
        Harness.StartMain();
        // Clearing the static instance lets the PlayerControl in the loaded level register itself.
        PlayerControl.instance = null;
        UnityEngine.SceneManagement.SceneManager.RegisterScene("Level", () =>
        {
            // BuildOutdoors is private and static on Scenes, so it is invoked through reflection
            // to fill the registered scene.
            typeof(Scenes).GetMethod("BuildOutdoors", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
            new GameObject("PlayerControl").AddComponent<PlayerControl>();
        });
        var load = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Level", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        Assert.True(Engine.RunUntil(() => load.isDone));
        Engine.Frame();
        // PlayerControl's member named Player must point at the rig that already existed, not a
        // new one.
        Assert.Same(Rig.gameObject, Harness.Get<GameObject>(PlayerControl.instance, "Player"));
        Assert.Empty(Harness.Errors());
    }

    [Fact]
    public void CrouchLeanAndAltBlendTheAnimatorAndCursor()
    {
        Harness.StartOutdoors();
        var animator = Rig.GetComponent<Animator>();
        Program.Execute("press Crouch");
        Engine.RunFor(0.4f);
        // Crouch drives animator layer 1 to full weight within 0.4 s.
        Assert.Equal(1f, animator.GetLayerWeight(1), 3);
        Program.Execute("press CrouchAdjust 0 -1");
        Engine.RunFor(0.4f);
        // A CrouchAdjust of -1 lowers the layer weight to 0.8.
        Assert.Equal(0.8f, animator.GetLayerWeight(1), 3);
        Program.Execute("release Crouch");
        Engine.RunFor(0.4f);
        Assert.Equal(0f, animator.GetLayerWeight(1), 3);

        Program.Execute("press Lean -1");
        Engine.RunFor(0.1f);
        // After 0.1 s the Lean parameter is partway toward -1, showing it eases rather than jumps.
        Assert.InRange(animator.GetFloat("Lean"), -0.9f, -0.1f);
        Engine.RunFor(0.2f);
        Assert.Equal(-1f, animator.GetFloat("Lean"));
        Program.Execute("release Lean");
        Engine.RunFor(0.3f);
        Assert.Equal(0f, animator.GetFloat("Lean"));

        Program.Execute("press Alt");
        Assert.True(Cursor.visible);
        Program.Execute("release Alt");
        // Releasing Alt hides the cursor and locks it again.
        Assert.False(Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void MouseTrackingCastsThePointerIntoTheWorld()
    {
        Harness.StartOutdoors();
        var tracking = MouseTracking.instance;
        Program.Execute("mouse 960 540");
        // 960,540 is the centre of a 1920×1080 screen, straight ahead.
        Assert.Equal(new Vector2(960, 540), tracking.GetPosition());
        Assert.True(tracking.GetWorldSpace(out Vector3 point)); // the research terminal's front
        Assert.Equal(1.4f, point.z, 3);

        Program.Execute("mouse 960 0"); // 30° down: the ground 1.7 / tan 30° ahead
        Assert.True(tracking.GetWorldSpace(out point));
        // 1.7 / tan 30° is about 2.94 m.
        Assert.Equal(1.7f / System.MathF.Tan(System.MathF.PI / 6), point.z, 2);

        Program.Execute("mouse 960 1080"); // 30° up: nothing
        Assert.False(tracking.GetWorldSpace(out point));
        // When nothing is hit, GetWorldSpace returns false and sets point to zero.
        Assert.Equal(Vector3.zero, point);
    }
}
