/*
 * Buckets world XZ positions into a uniform grid and keeps a shared multimap from cell to
 * entities, which Init recreates and Dispose frees.
 */
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;

public static class EnemyGrid
{
    public static float2 CellSize = new float2(20f, 20f);

    public static NativeParallelMultiHashMap<int2, Entity> Cells;

    public static int2 GetCellIndex(float3 position)
    {
        // Floor, unlike truncation, puts x = -5 in cell -1, not 0.
        return new int2(
            (int)math.floor(position.x / CellSize.x),
            (int)math.floor(position.z / CellSize.y)
        );
    }

    public static void Init(int estimatedCapacity, Allocator allocator)
    {
        if (Cells.IsCreated) Cells.Dispose();
        Cells = new NativeParallelMultiHashMap<int2, Entity>(estimatedCapacity, allocator);
    }

    public static void Dispose()
    {
        if (Cells.IsCreated) Cells.Dispose();
    }
}
