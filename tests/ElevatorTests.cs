/*
 * Drives the outdoors elevator through its doors, its level display and its render-texture
 * displays. Each test starts from a fresh New Game and steps engine frames until the asserted
 * state settles. The doors are judged by the local positions of their leaf transforms and the
 * level by the label's text. The displays are judged by reading one pixel of the live copy after a
 * camera paints the source texture.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

public class ElevatorTests
{
    [Fact]
    public void DoorsOpenBothPairsThenCloseBackAndIgnorePressesWhileMoving()
    {
        Harness.StartOutdoors();
        var elevator = Object.FindAnyObjectByType<Elevator_Handle>();
        var cabin = Harness.Get<Elevator_Door_Handle>(elevator, "elv_door");
        // Child 0 of the cabin door is the left leaf and carries an inner leaf as its own child 0,
        // while child 1 is the right leaf; the assertions below depend on this hierarchy.
        Transform left = cabin.transform.GetChild(0), leftInner = left.GetChild(0), right = cabin.transform.GetChild(1);
        // Starting positions are kept so that closing can be checked for an exact return to them.
        Vector3 l0 = left.localPosition, li0 = leftInner.localPosition, r0 = right.localPosition;

        elevator.Switch_Door();
        Engine.Frames(5);
        // This second switch comes five frames into the opening while the door is busy; the test
        // expects it to change nothing, so the door still ends open.
        elevator.Switch_Door(); // ignored while moving
        Assert.True(Engine.RunUntil(() => !elevator.state.HasFlag(Elevator_Handle.State.busy)));
        Assert.True(elevator.state.HasFlag(Elevator_Handle.State.open));
        // Opening moves the left leaf and its inner leaf 0.6 to the left and the right leaf 0.6 to
        // the right, and exact equality requires each to land exactly on its target.
        Assert.Equal(l0 - Vector3.right * 0.6f, left.localPosition);
        Assert.Equal(li0 - Vector3.right * 0.6f, leftInner.localPosition);
        Assert.Equal(r0 + Vector3.right * 0.6f, right.localPosition);

        elevator.Switch_Door();
        Assert.True(Engine.RunUntil(() => !elevator.state.HasFlag(Elevator_Handle.State.busy)));
        // Comparing all three positions as one tuple checks that every leaf came back to where it
        // started.
        Assert.Equal((l0, li0, r0), (left.localPosition, leftInner.localPosition, right.localPosition));

        // Leaves without inner leaves; a close while opening is ignored, so the door's own switch
        // (its "Switch Door" menu) closes it next.
        GameObject single = new GameObject("Single"), other = new GameObject("Other");
        // Other starts at x = 1, so a full opening by door_way 0.6 leaves it at 1.6, as asserted
        // further down.
        other.transform.localPosition = Vector3.right;
        var doors = new GameObject("Doors").AddComponent<Elevator_Door_Handle>();
        (doors.door_way, doors.door_speed) = (0.6f, 1.2f);
        // Scenes.Set writes the component's fields by name, which wires the two leaves without an
        // inner leaf.
        Scenes.Set(doors, "Door_Main", single);
        Scenes.Set(doors, "Door_Main_2", other);
        Engine.Frame();
        doors.Door_Open();
        Engine.Frames(2);
        // This close is sent two frames into the opening and is expected to be dropped, so the
        // door still reaches its open position.
        doors.Door_Close();
        Assert.True(Engine.RunUntil(() => !doors.busy));
        Assert.Equal(Vector3.right * 1.6f, other.transform.localPosition);
        // Switch_Door is not public, so it is called through reflection; from the open state it
        // closes the door.
        typeof(Elevator_Door_Handle).GetMethod("Switch_Door", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(doors, null);
        Assert.True(Engine.RunUntil(() => !doors.busy));
        // Single began at the origin and other at x = 1, so both are back at their start.
        Assert.Equal((Vector3.zero, Vector3.right), (single.transform.localPosition, other.transform.localPosition));
    }

    [Fact]
    public void LevelViewSetsTheLevelLabel()
    {
        Harness.StartOutdoors();
        var elevator = Object.FindAnyObjectByType<Elevator_Handle>();
        var label = Harness.Get<TextMeshProUGUI>(elevator, "Level");
        // The label shows at least two digits: 7 becomes "07" and 12 stays "12".
        elevator.Set_Level(7);
        Assert.Equal("07", label.text);
        elevator.Set_Level(12);
        Assert.Equal("12", label.text);

        elevator.Level_Select();
        // Opening the level picker frees the cursor for the UI.
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Program.Execute("set value -3");
        Program.Execute("click confirm");
        // A negative level keeps its sign in front of two digits: -3 becomes "-03".
        Assert.Equal("-03", label.text);
        // Confirming hides the picker's UIDocument and locks the cursor again.
        Assert.False(Harness.Get<UIDocument>(elevator, "level_ui").enabled);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        elevator.Level_Select();
        // Abort closes the picker without touching the label.
        Program.Execute("click abort");
        Assert.False(Harness.Get<UIDocument>(elevator, "level_ui").enabled);
        Assert.Equal("-03", label.text);

        elevator.Level_Select();
        Program.Execute("click confirm"); // at the shown 0
        // The picker opens at 0 rather than at the last level chosen, so confirming at once gives
        // "00".
        Assert.Equal("00", label.text);
    }

    [Fact]
    public void DisplaysCopyTheirRenderTextureUntilDisabled()
    {
        Harness.StartOutdoors();
        var display = Object.FindAnyObjectByType<DisplayManager>();
        // The first display target is read from the manager's private list.
        var target = Harness.Get<System.Collections.Generic.List<DisplayManager.DisplayTarget>>(display, "displayTargets")[0];
        Assert.Same(target.texture, target.panel.targetTexture);
        Assert.Same(target.texture, target.material.mainTexture);
        Assert.Same(target.panel, target.document.panelSettings);
        // Whatever size the source texture has, the live copy is expected to be 256 by 144.
        Assert.Equal((256, 144), (target.liveTexture.width, target.liveTexture.height));

        // A camera that clears to a colour and renders into the source texture gives the copy a
        // known pixel to check.
        Camera painter = new GameObject("Painter").AddComponent<Camera>();
        painter.targetTexture = target.texture;
        painter.backgroundColor = Color.red;
        painter.Render();
        // Copying is not immediate, so the test waits until red shows up in the live copy.
        Assert.True(Engine.RunUntil(() => target.liveTexture.GetPixel(0, 0).Equals(Color.red)));

        display.enabled = false;
        painter.backgroundColor = Color.blue;
        painter.Render();
        // Engine time, a real sleep and extra frames give any pending copy every chance to run
        // before the pixel is read.
        Engine.RunFor(0.2f);
        System.Threading.Thread.Sleep(100);
        Engine.Frames(3);
        Assert.Equal(Color.red, target.liveTexture.GetPixel(0, 0));

        // With refreshRate 0 the test expects the live copy, once re-enabled, to read
        // default(Color) instead of the earlier red.
        Scenes.Set(display, "refreshRate", 0f); // no copying at all
        display.enabled = true;
        Engine.RunFor(0.2f);
        System.Threading.Thread.Sleep(100);
        Engine.Frames(3);
        Assert.Equal(default(Color), target.liveTexture.GetPixel(0, 0));
    }
}
