// Stand-in for Unity's UnityEngine.RaycastCommand: batched raycasts, run at once when scheduled (engine stand-in written for this project, not Unity's code).
using Unity.Collections;
using Unity.Jobs;

namespace UnityEngine
{
    public struct RaycastCommand
    {
        public Vector3 from { get; set; }
        public Vector3 direction { get; set; }
        public float distance { get; set; }
        public int layerMask { get; set; }
        public int maxHits { get; set; }

        public RaycastCommand(Vector3 from, Vector3 direction, float distance = float.MaxValue, int layerMask = Physics.DefaultRaycastLayers, int maxHits = 1)
        {
            this.from = from;
            this.direction = direction;
            this.distance = distance;
            this.layerMask = layerMask;
            this.maxHits = maxHits;
        }

        // Command i writes its hits, nearest first, from results[i * maxHits]; unused slots get a hit without collider.
        public static JobHandle ScheduleBatch(NativeArray<RaycastCommand> commands, NativeArray<RaycastHit> results, int minCommandsPerJob)
        {
            var all = Physics.Colliders();
            for (int i = 0; i < commands.Length; i++)
            {
                RaycastCommand cmd = commands[i];
                int stride = cmd.maxHits < 1 ? 1 : cmd.maxHits;
                var colliders = all.FindAll(p => (cmd.layerMask & (1 << p.collider.gameObject.layer)) != 0);
                var hits = Physics.RaycastAllSorted(colliders, cmd.from, cmd.direction, cmd.distance);
                for (int k = 0; k < stride && i * stride + k < results.Length; k++)
                    results[i * stride + k] = k < hits.Count ? hits[k] : default;
            }
            return default;
        }
    }
}
