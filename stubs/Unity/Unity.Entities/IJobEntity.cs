// Stand-in for Unity's Unity.Entities.IJobEntity and its ScheduleParallel, done by reflection (engine stand-in written for this project, not Unity's code).
using System;
using System.Linq;
using System.Reflection;
using Unity.Jobs;

namespace Unity.Entities
{
    // A job struct with an Execute method whose parameters say what it reads and writes:
    // `ref T` / `in T` components, `Entity` (or `in Entity`) and an `[EntityIndexInQuery] int`.
    public interface IJobEntity { }

    public static class IJobEntityExtensions
    {
        // The job runs at once, on this thread, over the world of the system being updated; `ref` components
        // are written back after each call.
        public static JobHandle ScheduleParallel<T>(this T jobData, JobHandle dependsOn) where T : struct, IJobEntity
        {
            var execute = typeof(T).GetMethod("Execute", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var ps = execute.GetParameters();
            var types = ps.Select(p => p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType).ToArray();
            var isComponent = types.Select(typeof(IComponentData).IsAssignableFrom).ToArray();
            var writeBack = ps.Select((p, i) => isComponent[i] && p.ParameterType.IsByRef && !p.IsIn).ToArray();
            var all = types.Where(typeof(IComponentData).IsAssignableFrom)
                .Concat(typeof(T).GetCustomAttributes<WithAllAttribute>().SelectMany(a => a.Types)).Distinct().ToArray();
            var none = typeof(T).GetCustomAttributes<WithNoneAttribute>().SelectMany(a => a.Types).ToArray();
            object job = jobData;   // one box, so the job's own fields carry over from entity to entity
            var args = new object[ps.Length];
            int index = 0;
            foreach (var r in SystemAPI.current.world.store.Match(all, none))
            {
                for (int i = 0; i < args.Length; i++)
                    args[i] = isComponent[i] ? r.components[types[i]] : types[i] == typeof(Entity) ? (object)r.entity : index;
                execute.Invoke(job, BindingFlags.DoNotWrapExceptions, null, args, null);
                for (int i = 0; i < args.Length; i++)
                    if (writeBack[i]) r.components[types[i]] = args[i];
                index++;
            }
            return default;
        }
    }
}
