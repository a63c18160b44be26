/*
 * Tests the item inspector, icon generation, and VisibilityCheck, which rates how much of an
 * object can be seen from the camera or from a given point. It also tests the sizing component
 * that measures a collider's world-axis extent and offset. Most checks wait a few frames after a
 * scene or object change before asserting.
 */
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

public class InspectionTests
{
    [Fact]
    public void InspectingAnItemOpensTheViewAndCloseClearsIt()
    {
        Harness.StartOutdoors();
        // Turning 90 degrees targets the crate, whose quick interaction opens the inspector.
        InteractionTests.Face(90, "Supply Crate");
        Program.Execute("press QuickInteract");
        Assert.True(Engine.RunUntil(() => Program.Execute("look").Contains("Label #Title \"Supply Crate\"")));
        Assert.Contains("[InspectorFullscreen]", Program.Execute("look"));
        Assert.Equal("Supply Crate", Inspector.Instance.GetItem().name);

        Program.Execute("click Close");
        Assert.DoesNotContain("[Inspector", Program.Execute("look"));
        // After closing, the inspector still returns an item, but its name is null.
        Assert.Null(Inspector.Instance.GetItem().name);

        var item = Object.FindAnyObjectByType<Item>();
        item.GenerateIcon();
        // Icons are made asynchronously and are expected at 128 by 128.
        Assert.True(Engine.RunUntil(() => item.Icon != null));
        Assert.Equal((128, 128), (item.Icon.width, item.Icon.height));
    }

    /// <summary>
    /// Visibility is measured on the object that owns the Interactable, which is its parent.
    /// </summary>
    static GameObject Target(string name) => InteractionTests.Interactable(name).transform.parent.gameObject;

    [Fact]
    public void VisibilityIsTheShareOfVerticesRaysReachOnTheTarget()
    {
        Harness.StartOutdoors();
        var visibility = VisibilityCheck.Instance;
        GameObject terminal = Target("Research Terminal");
        Assert.True(Engine.RunUntil(() => visibility.IsPercentage(terminal) == 100f));

        var occluder = new GameObject("Occluder");
        occluder.AddComponent<BoxCollider>();
        // A unit box at this spot hides half of the rays and yields 50 percent, which still counts
        // as visible.
        occluder.transform.position = new Vector3(-0.5f, 1.6f, 0.8f); // covers the terminal's left half
        Assert.Equal(50f, visibility.IsPercentage(terminal));
        Assert.True(visibility.IsVisible(terminal));
        // Scaled to 3 by 3, the box hides every ray: 0 percent, not visible.
        occluder.transform.localScale = new Vector3(3, 3, 0.1f);
        Assert.Equal(0f, visibility.IsPercentage(terminal));
        Assert.False(visibility.IsVisible(terminal));
        Object.Destroy(occluder);
        // Destroy takes effect only after the frame, so the camera checks below run without the
        // occluder.
        Engine.Frame();

        GameObject eye = GameObject.FindAnyObjectByType<Camera>().gameObject;
        // From the camera, with range 10 and a 120-degree angle, the terminal is fully seen, and
        // the default arguments give the same result.
        Assert.Equal(100f, visibility.IsPercentageFromPoint(terminal, eye, 10f, 120f));
        Assert.Equal(100f, visibility.IsPercentageFromPoint(terminal, eye));
        Assert.Equal(0f, visibility.IsPercentageFromPointCustomAngle(terminal, eye, 10f)); // every corner is outside 5°
        Assert.Equal(0f, visibility.IsPercentageFromPoint(terminal, eye, 1f, 120f)); // out of range
        // An object without a mesh and a null object both give 0 instead of throwing.
        Assert.Equal(0f, visibility.IsPercentage(new GameObject("No Mesh")));
        Assert.Equal(0f, visibility.IsPercentage(null));
    }

    [Fact]
    public void SizingMeasuresExtentAlongEachAxisAndTheOffset()
    {
        Harness.StartOutdoors();
        var box = new GameObject("Box");
        box.transform.position = new Vector3(10, 5, 10);
        var collider = box.AddComponent<BoxCollider>();
        collider.size = new Vector3(1, 2, 3);
        collider.center = new Vector3(0, 0, 0.25f);
        var sizing = box.AddComponent<snapshot_data>();
        // Adding the component starts a measurement that ends when sizing turns false.
        Assert.True(Engine.RunUntil(() => !sizing.sizing));
        AssertClose(new Vector3(1, 2, 3), sizing.Size);
        // A collider centre of 0.25 along z is expected to produce an Offset of 0.5 along z.
        AssertClose(new Vector3(0, 0, 0.5f), sizing.Offset);

        box.transform.rotation = Quaternion.Euler(0, 90, 0); // now 3 along x, 1 along z, offset toward +x
        // Sizing_Editor measures again after the rotation, which maps local z onto world x.
        sizing.Sizing_Editor();
        AssertClose(new Vector3(3, 2, 1), sizing.Size);
        AssertClose(new Vector3(0.5f, 0, 0), sizing.Offset);
    }

    static void AssertClose(Vector3 expected, Vector3 actual)
        => Assert.True(Vector3.Distance(expected, actual) < 0.011f, $"expected {expected}, got {actual}");
}
