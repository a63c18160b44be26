/*
 * Stores an item's fixed data (identity, icon, category, grid size, stack limits, unit weight) and
 * where it currently sits in a grid container. Grid code reads W and H, which swap width and
 * height when the item is rotated. SetGridState writes the container, position and rotation
 * together. The stack methods clamp each requested amount and return how many units actually
 * moved.
 */
using UnityEngine;

[RequireComponent(typeof(snapshot_data))]
public class Item : MonoBehaviour
{
    [SerializeField] private string id;
    [SerializeField] private string displayName;
    [TextArea]
    [SerializeField] private string description;
    [SerializeField] private Texture2D icon;

    [SerializeField] private ItemCategory category;

    [Header("Inventory Settings")]
    [SerializeField] private int width = 1;
    [SerializeField] private int height = 1;
    [SerializeField] private int stackMax = 1;
    [SerializeField] private int stackSize = 1;
    [SerializeField] private float weightPerUnit = 0f;

    public string ID => id;
    public string DisplayName => displayName;
    public string Description => description;
    public Texture2D Icon => icon;
    public ItemCategory Category => category;
    public int Width => width;
    public int Height => height;
    public int StackMax => stackMax;
    public int StackSize => stackSize;
    /// <summary>
    /// Total weight scales with the current stack, e.g. 4 units at 0.5 each give 2.0.
    /// </summary>
    public float WeightTotal => stackSize * weightPerUnit;
    [Header("Grid Runtime State")]
    [SerializeField] private Vector2Int gridPos;
    [SerializeField] private bool rotated;
    [SerializeField] private GridContainer currentContainer;

    // --------------------------
    // Öffentliche Properties
    // --------------------------
    public int W => rotated ? height : width;
    /// <summary>
    /// The footprint swaps when rotated: an item with width 1 and height 3 placed rotated gives W 3
    /// and H 1.
    /// </summary>
    public int H => rotated ? width : height;
    public Vector2Int GridPos => gridPos;
    public bool Rotated => rotated;
    public GridContainer Container => currentContainer;

    // --------------------------
    // Runtime-State Setter
    // --------------------------
    public void SetGridState(GridContainer container, Vector2Int pos, bool rotated)
    {
        currentContainer = container;
        gridPos = pos;
        this.rotated = rotated;
    }

    // --------------------------
    // Stacking-Logik
    // --------------------------
    public bool IsStackable => stackMax > 1;
    public bool IsFull => stackSize >= stackMax;
    public bool IsEmpty => stackSize <= 0;

    /// <summary>
    /// Items with stackMax 1 or less accept nothing. Otherwise the amount is clamped to the free
    /// space, e.g. stackMax 10, stackSize 7 and amount 5 add 3 and return 3.
    /// </summary>
    public int AddToStack(int amount)
    {
        if (!IsStackable) return 0;

        int spaceLeft = stackMax - stackSize;
        int added = Mathf.Min(amount, spaceLeft);
        stackSize += added;
        return added; // amount actually added
    }

    public int RemoveFromStack(int amount)
    {
        // Clamped to the current stack, e.g. stackSize 2 and amount 5 remove 2 and return 2, so
        // callers can check IsEmpty afterwards.
        int removed = Mathf.Min(amount, stackSize);
        stackSize -= removed;
        return removed; // amount actually removed
    }

    /// <summary>
    /// Because this is async void, callers can't await it; icon changes only after the Inspector
    /// singleton's capture completes.
    /// </summary>
    public async void GenerateIcon()
    {
        icon = await Inspector.Instance.CaptureIcon(gameObject);
    }

    public void SetIcon(Texture2D icon) => this.icon = icon;
}
