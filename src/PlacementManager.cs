/*
 * Places prefabs in the world through a ghost preview and keeps a saveable list of what was
 * placed. StartPlacing clones a prefab as a preview with trigger colliders and a kinematic
 * Rigidbody. While placementOrigin is set, Update drops the preview onto the ground below it, and
 * ValidatePlacement tints it valid or invalid from a short ground ray and the
 * PlacementTriggerReporter components. Confirm instantiates the real prefab at the preview's pose
 * and appends it to placedObjects; Cancel and Reset discard the preview. SavePlacement and
 * LoadPlacement move the list through a FileManager, and loading rebuilds objects via
 * prefabLookup, which Start fills from Addressables loaded by label.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

[System.Serializable]
public class PlacedObjectData
{
    /// <summary>
    /// Confirm stores the prefab's asset name here, and loading must find that same name as a key
    /// in prefabLookup.
    /// </summary>
    public string prefabID;              // Name or ID to identify the prefab
    public Vector3 position;
    public Quaternion rotation;
    /// <summary>
    /// Only the ID, position and rotation reach the save file; this reference is rebuilt on load.
    /// </summary>
    [System.NonSerialized] public GameObject instance; // Reference to live object (not saved)
}

public class PlacementManager : MonoBehaviour
{
    public static PlacementManager Instance;

    [Header("Ghost Preview")]
    [SerializeField] private Material validMaterial;
    [SerializeField] private Material invalidMaterial;
    [SerializeField] private LayerMask placementObstructionLayer;
    [Header("Placement Settings")]
    [SerializeField] private float heightOffset = 0f;
    public Transform placementOrigin;

    [Header("Prefab Source")]
    [SerializeField] private AssetLabelReference prefabLabel;

    /// <summary>
    /// Accumulated yaw in degrees, not wrapped; StartPlacing and Reset set it back to 0.
    /// </summary>
    private float currentRotation = 0f;

    [SerializeField] private GameObject previewInstance;
    [SerializeField] private GameObject currentPrefab;

    /// <summary>
    /// Only ValidatePlacement sets this to true, and Confirm refuses to place while it is false.
    /// </summary>
    private bool isValidPlacement = false;

    /// <summary>
    /// Kept in placement order, so RemoveLastPlaced undoes the most recent placement.
    /// </summary>
    private List<PlacedObjectData> placedObjects = new();
    /// <summary>
    /// Keyed by prefab asset name; when two prefabs share a name, the one added later wins.
    /// </summary>
    public Dictionary<string, GameObject> prefabLookup = new();

    [Header("SaveFile Manager")]
    [SerializeField] FileManager placementSaveFile = null;

    private void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    private async void Start()
    {
        // Until this completes, prefabLookup is empty and LoadPlacement would skip every entry
        // with a warning.
        await BuildPrefabLookup();
    }

    void Update()
    {
        if (previewInstance != null && placementOrigin != null)
            UpdatePreviewFromOrigin();
    }

    public void StartPlacing(GameObject prefab)
    {
        // Clearing first destroys any earlier preview, so only one preview exists at a time.
        Reset();
        currentPrefab = prefab;
        previewInstance = Instantiate(prefab);
        // The Ignore Raycast layer keeps the default-mask raycasts in this class from hitting the
        // preview itself; child colliders get the same layer in PreparePreviewColliders.
        previewInstance.layer = LayerMask.NameToLayer("Ignore Raycast");

        ApplyGhostMaterial(previewInstance, validMaterial);
        DisableAllColliders(previewInstance);
        PreparePreviewColliders(previewInstance);
        // Unity sends trigger events only when one side has a Rigidbody; making it kinematic with
        // all axes frozen keeps physics from moving the preview.
        EnsureTriggerRigidbody(previewInstance);

        currentRotation = 0f;
    }
    /// <summary>
    /// The position is used as given, without grounding, and Update overwrites it on the next frame
    /// whenever placementOrigin is set.
    /// </summary>
    public void SetPreviewPosition(Vector3 newPosition)
    {
        if (previewInstance == null) return;

        previewInstance.transform.position = newPosition;

        previewInstance.transform.rotation = Quaternion.Euler(0f, currentRotation, 0f);

        ValidatePlacement();
    }

    public void UpdatePreviewFromOrigin()
    {
        if (placementOrigin == null || previewInstance == null) return;

        Vector3 newPos = placementOrigin.position;
        RaycastHit hit;
        // The ray starts 0.1 above the origin and reaches 10 down, so it finds ground up to 9.9
        // below the origin.
        Vector3 rayOrigin = newPos + Vector3.up * 0.1f;
        // With no hit, the preview keeps its previous pose but is still validated.
        if (Physics.Raycast(rayOrigin, Vector3.down, out hit, 10f))
        {
            Vector3 groundedPos = newPos;
            groundedPos.y = hit.point.y + heightOffset;
            previewInstance.transform.position = groundedPos;
            previewInstance.transform.rotation = Quaternion.Euler(0f, currentRotation, 0f);
        }

        ValidatePlacement();
    }

    public void RotatePreview(float angleY)
    {
        // Rotation calls made before a preview exists still add up, but StartPlacing resets the
        // angle to 0.
        currentRotation += angleY;

        if (previewInstance != null)
        {
            previewInstance.transform.rotation = Quaternion.Euler(0f, currentRotation, 0f);
            ValidatePlacement();
        }
    }

    public void Confirm()
    {
        if (currentPrefab == null) return;
        if (!isValidPlacement)
        {
            AudioManager.Instance.Play(UISoundType.Error);
            return;
        }

        // The real object takes the preview's current position and rotation.
        GameObject instance = Instantiate(currentPrefab, previewInstance.transform.position, previewInstance.transform.rotation);
        placedObjects.Add(new PlacedObjectData
        {
            prefabID = currentPrefab.name,
            position = instance.transform.position,
            rotation = instance.transform.rotation,
            instance = instance
        });

        AudioManager.Instance.Play(UISoundType.Placed);

        Reset();
    }


    public void Cancel()
    {
        if (currentPrefab == null) return;
        AudioManager.Instance.Play(UISoundType.Cancel);

        Reset();
    }

    private void Reset()
    {
        if (previewInstance != null) Destroy(previewInstance);
        previewInstance = null;
        currentPrefab = null;
        currentRotation = 0f;
        isValidPlacement = false;
    }

    private void ValidatePlacement()
    {
        if (previewInstance == null)
        {
            isValidPlacement = false;
            return;
        }

        Vector3 rayOrigin = previewInstance.transform.position + Vector3.up * 0.1f;
        // The ray covers only 0.1 above to 0.1 below the pivot; for example, with heightOffset 0.5
        // the ground lies 0.5 below the pivot, the ray misses it, and the spot counts as invalid.
        bool hasGround = Physics.Raycast(rayOrigin, Vector3.down, 0.2f);

        bool hasObstruction = false;
        // One blocked reporter on any child is enough to make the placement invalid.
        foreach (var col in previewInstance.GetComponentsInChildren<PlacementTriggerReporter>())
        {
            if (col.IsBlocked)
            {
                hasObstruction = true;
                break;
            }
        }

        isValidPlacement = hasGround && !hasObstruction;

        // Runs on every validation, so the tint follows each move or rotation.
        ApplyGhostMaterial(previewInstance, isValidPlacement ? validMaterial : invalidMaterial);
    }

    private float MaxAxisScale(Vector3 scale, int axis = -1)
    {
        // Axis 0, 1 or 2 picks that component; any other value, including the default -1, returns
        // the largest of the three.
        return axis switch
        {
            0 => scale.x,
            1 => scale.y,
            2 => scale.z,
            _ => Mathf.Max(scale.x, scale.y, scale.z),
        };
    }

    private void EnsureTriggerRigidbody(GameObject obj)
    {
        if (!obj.TryGetComponent<Rigidbody>(out var rb))
        {
            rb = obj.AddComponent<Rigidbody>();
        }

        rb.isKinematic = true;
        rb.useGravity = false;
        rb.constraints = RigidbodyConstraints.FreezeAll;
    }

    private Vector3 GetDirectionVector(Transform t, int direction)
    {
        // 0, 1 and 2 select the local right, up and forward axes; any other value falls back to
        // up.
        return direction switch
        {
            0 => t.right,     // X
            1 => t.up,        // Y
            2 => t.forward,   // Z
            _ => t.up,        // fallback
        };
    }

    private void ApplyGhostMaterial(GameObject obj, Material ghostMat)
    {
        foreach (var renderer in obj.GetComponentsInChildren<MeshRenderer>())
        {
            // The array is read, changed and assigned back, so every material slot gets the ghost
            // material and the slot count stays the same.
            var mats = renderer.sharedMaterials;
            for (int i = 0; i < mats.Length; i++) mats[i] = ghostMat;
            renderer.sharedMaterials = mats;
        }
    }

    private void DisableAllColliders(GameObject obj)
    {
        foreach (var col in obj.GetComponentsInChildren<Collider>())
            col.enabled = false;
    }

    private void PreparePreviewColliders(GameObject obj)
    {
        foreach (var col in obj.GetComponentsInChildren<Collider>())
        {
            if (col is MeshCollider mc)
            {
                // Unity lets a MeshCollider act as a trigger only when it is convex.
                mc.convex = true;
            }

            // After DisableAllColliders, this turns every collider back on, now as a trigger.
            col.isTrigger = true;
            col.enabled = true;
            col.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

            // The check keeps a collider from getting a second reporter.
            if (!col.GetComponent<PlacementTriggerReporter>())
                col.gameObject.AddComponent<PlacementTriggerReporter>();
        }
    }

    public void RemoveLastPlaced()
    {
        // An empty list makes this a no-op.
        if (placedObjects.Count == 0) return;

        var last = placedObjects[^1];
        // The instance may already be gone, so only a live object is destroyed; the entry is
        // removed either way.
        if (last.instance != null) Destroy(last.instance);

        placedObjects.RemoveAt(placedObjects.Count - 1);
    }

    public void ClearAllPlacements()
    {
        foreach (var obj in placedObjects)
            if (obj.instance != null) Destroy(obj.instance);
        placedObjects.Clear();
    }

    public async void SavePlacement(FileManager file)
    {
        await file.SaveAsync(writer =>
        {
            // Record layout is a ushort count, then for each object its ID and seven floats
            // (position x, y, z, then rotation x, y, z, w); LoadPlacement reads the same order.
            writer.Write((ushort)placedObjects.Count);
            foreach (var obj in placedObjects)
            {
                writer.Write(obj.prefabID);
                writer.Write(obj.position.x);
                writer.Write(obj.position.y);
                writer.Write(obj.position.z);
                writer.Write(obj.rotation.x);
                writer.Write(obj.rotation.y);
                writer.Write(obj.rotation.z);
                writer.Write(obj.rotation.w);
            }
        });
    }

    public async void LoadPlacement(FileManager file)
    {
        // Objects placed before are removed with the list, so the file's objects replace them.
        ClearAllPlacements();

        await file.LoadAsync(reader =>
        {
            ushort count = reader.ReadUInt16();
            for (int i = 0; i < count; i++)
            {
                string prefabID = reader.ReadString();
                float px = reader.ReadSingle();
                float py = reader.ReadSingle();
                float pz = reader.ReadSingle();
                float rx = reader.ReadSingle();
                float ry = reader.ReadSingle();
                float rz = reader.ReadSingle();
                float rw = reader.ReadSingle();

                // Unknown IDs are skipped with a warning, but their floats were already read, so
                // the next record still starts in the right place.
                if (prefabLookup.TryGetValue(prefabID, out GameObject prefab))
                {
                    GameObject instance = Instantiate(prefab, new Vector3(px, py, pz), new Quaternion(rx, ry, rz, rw));
                    placedObjects.Add(new PlacedObjectData
                    {
                        prefabID = prefabID,
                        position = instance.transform.position,
                        rotation = instance.transform.rotation,
                        instance = instance
                    });
                }
                else
                {
                    Debug.LogWarning($"Prefab mit ID '{prefabID}' nicht gefunden.");
                }
            }
        });
    }


    public async Task<List<GameObject>> LoadPrefabsFromLabel()
    {
        List<GameObject> prefabList = new();

        // Loads every GameObject asset carrying the label; no per-asset callback is passed.
        var handle = Addressables.LoadAssetsAsync<GameObject>(prefabLabel, null);

        await handle.Task;

        // On failure the returned list is empty, which leaves prefabLookup empty too.
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            prefabList.AddRange(handle.Result);
        }
        else
        {
            Debug.LogError($"Prefabs mit Label '{prefabLabel.labelString}' konnten nicht geladen werden.");
        }
        return prefabList;
    }

    public async Task BuildPrefabLookup()
    {
        // The lookup stays empty from here until the await finishes.
        prefabLookup.Clear();

        var loadedPrefabs = await LoadPrefabsFromLabel();

        foreach (var prefab in loadedPrefabs)
        {
            prefabLookup[prefab.name] = prefab;
        }

        Debug.Log($"building placable dictionary, with a size of {loadedPrefabs.Count}");
    }

    [ContextMenu("TEST: StartPlacing (currentPrefab)")]
    private void TestStartPlacingCurrent()
    {
        if (currentPrefab != null)
        {
            StartPlacing(currentPrefab);
            Debug.Log("StartPlacing() aufgerufen mit currentPrefab: " + currentPrefab.name);
        }
        else
        {
            Debug.LogWarning("currentPrefab ist nicht gesetzt.");
        }
    }

    [ContextMenu("TEST: Confirm Placement (current)")]
    public void TestConfirmPlacement()
    {
        if (previewInstance == null)
        {
            Debug.LogWarning("Kein Vorschauobjekt aktiv.");
            return;
        }
        Confirm();
        Debug.Log("Platzierung abgeschlossen.");
    }

    [ContextMenu("TEST: Save Placement")]
    public void TestSave()
    {
        if (placementSaveFile == null)
        {
            Debug.LogWarning("placementSaveFile nicht gesetzt.");
            return;
        }

        SavePlacement(placementSaveFile);
        Debug.Log("Platzierte Objekte gespeichert.");
    }

    [ContextMenu("TEST: Load Placement")]
    public async void TestLoad()
    {
        if (placementSaveFile == null)
        {
            Debug.LogWarning("placementSaveFile nicht gesetzt.");
            return;
        }

        // An empty lookup is filled first, because otherwise every saved entry would be skipped.
        if (prefabLookup.Count == 0)
        {
            Debug.Log("Kein Prefab-Cache vorhanden. Lade...");
            await BuildPrefabLookup();
        }

        LoadPlacement(placementSaveFile);
        Debug.Log("Platzierte Objekte geladen.");
    }
}
