/*
 * Any code can queue kill or scavenge points into two static thread-safe queues, and each update
 * the system drains both queues and adds their sums to running totals. Kill and scavenge points
 * also add to the global total. Kill sums count only when positive, while scavenge sums count
 * whenever nonzero.
 */
using System.Collections.Concurrent;
using Unity.Entities;
using UnityEngine.Scripting;

public static class KillScoreQueue
{
    private static ConcurrentQueue<int> _queue = new ConcurrentQueue<int>();
    public static void Enqueue(int value) => _queue.Enqueue(value);
    /// <summary>
    /// Dequeues until empty and returns the sum, so an empty queue gives 0.
    /// </summary>
    public static int Flush()
    {
        int sum = 0;
        while (_queue.TryDequeue(out int v)) sum += v;
        return sum;
    }
    public static bool HasEntry() => _queue.Count > 0;
}

public static class ScavScoreQueue
{
    private static ConcurrentQueue<int> _queue = new ConcurrentQueue<int>();
    public static void Enqueue(int value) => _queue.Enqueue(value);
    public static int Flush()
    {
        int sum = 0;
        while (_queue.TryDequeue(out int v)) sum += v;
        return sum;
    }
    public static bool HasEntry() => _queue.Count > 0;
}

[UpdateInGroup(typeof(SimulationSystemGroup))]
public partial class ScoreSystem : SystemBase
{
    public int globalScore = 0;
    public int killScore = 0;
    public int scavengeScore = 0;

    [Preserve]
    public void OnCreate(ref SystemState state)
    {
        globalScore = 0;
        killScore = 0;
        scavengeScore = 0;
    }

    [Preserve]
    protected override void OnUpdate()
    {
        if (KillScoreQueue.HasEntry())
        {
            var v = KillScoreQueue.Flush();
            // A kill sum of zero or less is dropped, e.g. queued 5 and -8 sum to -3 and nothing is
            // added.
            if (v > 0) AddKillScore(v);
        }

        if (ScavScoreQueue.HasEntry())
        {
            var v = ScavScoreQueue.Flush();
            // Queued 4 and -6 sum to -2, which lowers scavengeScore and globalScore by 2.
            if (v != 0) AddScavengeScore(v);
        }
    }

    public void AddKillScore(int value)
    {
        killScore += value;
        globalScore += value;
    }

    public void AddScavengeScore(int value)
    {
        scavengeScore += value;
        globalScore += value;
    }

    public int GetGlobalScore() => globalScore;
    public int GetKillScore() => killScore;
    public int GetScavengeScore() => scavengeScore;

    /// <summary>
    /// Values still queued are kept and get added on the next update.
    /// </summary>
    public void Reset()
    {
        globalScore = 0;
        killScore = 0;
        scavengeScore = 0;
    }
}
