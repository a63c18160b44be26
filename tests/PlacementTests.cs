/*
 * Checks building placement: a preview ghost that follows the ground, changes material by validity
 * and is rotated, and confirm, cancel and error sounds from the audio manager. The second test
 * saves placed objects to a file, clears them, and reloads with one prefab missing from
 * prefabLookup, checking that unknown IDs only warn and that a repeated load replaces rather than
 * adds. Placed objects are recognised by their "(Clone)" names.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlacementTests
{
    /// <summary>
    /// Looks up the clip registered for a UI sound type so tests can compare it to the clip the UI
    /// source last played.
    /// </summary>
    static AudioClip Clip(UISoundType type) => AudioManager.Instance.soundEntries.First(e => e.type == type).clip;
    /// <summary>
    /// The ghost is read from the PlacementManager's member named previewInstance.
    /// </summary>
    static GameObject Ghost => Harness.Get<GameObject>(PlacementManager.Instance, "previewInstance");
    static Material GhostMaterial => Ghost.GetComponentInChildren<MeshRenderer>().sharedMaterial;

    [Fact]
    public void GhostFollowsTheGroundAndConfirmPlacesWhereItIsValid()
    {
        Harness.StartOutdoors();
        var placement = PlacementManager.Instance;
        // prefabLookup fills asynchronously; both tests wait for its two entries before using
        // them.
        Assert.True(Engine.RunUntil(() => placement.prefabLookup.Count == 2));
        GameObject barricade = placement.prefabLookup["Barricade"];

        placement.StartPlacing(barricade);
        Engine.Frames(2);
        var body = Ghost.GetComponentInChildren<BoxCollider>();
        // The ghost's collider is a trigger on layer 2, Unity's Ignore Raycast layer, so ground
        // casts pass through it, and its rigidbody is kinematic.
        Assert.True(body.isTrigger && body.gameObject.layer == 2);
        Assert.True(Ghost.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(new Vector3(0, 0, 2.5f), Ghost.transform.position); // on the ground below the player's point
        Assert.Equal("GhostValid", GhostMaterial.name);
        placement.RotatePreview(90);
        Engine.Frame();
        Assert.Equal(90f, Ghost.transform.rotation.eulerAngles.y, 3);

        placement.Confirm();
        Assert.Same(Clip(UISoundType.Placed), AudioManager.Instance.UISource.lastPlayedClip);
        Engine.Frame();
        var placed = Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Single(t => t.name == "Barricade(Clone)");
        Assert.Equal(new Vector3(0, 0, 2.5f), placed.position);

        placement.StartPlacing(barricade); // over the one just placed
        Engine.Frames(3);
        // Placing onto the barricade just built makes the spot invalid; after 3 frames the ghost
        // shows the invalid material.
        Assert.Equal("GhostInvalid", GhostMaterial.name);
        placement.Confirm();
        Assert.Same(Clip(UISoundType.Error), AudioManager.Instance.UISource.lastPlayedClip);
        placement.Cancel();
        Assert.Same(Clip(UISoundType.Cancel), AudioManager.Instance.UISource.lastPlayedClip);
        Engine.Frame();
        // Unity's overloaded == reports the destroyed ghost as null one frame after Cancel.
        Assert.True(Ghost == null);
    }

    [Fact]
    public void PlacementsSaveLoadAndRemove()
    {
        Harness.StartOutdoors();
        var placement = PlacementManager.Instance;
        Assert.True(Engine.RunUntil(() => placement.prefabLookup.Count == 2));
        // Counts every object in the scene whose name ends in "(Clone)", which here are only the
        // placed prefabs.
        int Placed() => Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Count(t => t.name.EndsWith("(Clone)"));

        placement.StartPlacing(placement.prefabLookup["Barricade"]);
        Engine.Frames(3);
        placement.Confirm();
        // Turning the player sends the second ghost to a different spot, so the two placements do
        // not overlap.
        Program.Execute("press Look 45 0");
        placement.StartPlacing(placement.prefabLookup["Crate Stack"]);
        Engine.Frames(2);
        placement.Confirm();
        Engine.Frame();
        Assert.Equal(2, Placed());

        // Scenes.Set assigns "placement" to the FileManager's fileName member and returns the
        // instance.
        var file = Scenes.Set(new FileManager(), "fileName", "placement");
        placement.SavePlacement(file);
        Assert.True(Engine.RunUntil(() => file.Exists));
        Engine.RunFor(0.2f);
        placement.ClearAllPlacements();
        Engine.Frame();
        Assert.Equal(0, Placed());

        placement.prefabLookup.Remove("Crate Stack");
        placement.LoadPlacement(file);
        Assert.True(Engine.RunUntil(() => Placed() == 1));
        Assert.True(Harness.Logged(LogType.Warning, "Prefab mit ID 'Crate Stack' nicht gefunden."));
        // The second load logs the warning again and still leaves one object, so loading clears
        // existing placements first.
        placement.LoadPlacement(file); // again: the file's objects replace those placed
        Assert.True(Engine.RunUntil(() => Harness.Logged(LogType.Warning, "Prefab mit ID 'Crate Stack' nicht gefunden.", 2)));
        Engine.Frame();
        Assert.Equal(1, Placed());
        placement.RemoveLastPlaced();
        Engine.Frame();
        Assert.Equal(0, Placed());
    }
}
