// Stand-in for Unity's Unity.Entities.IJobEntity and its Schedule/ScheduleParallel/Run, done by reflection (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Unity.Jobs;

namespace Unity.Entities
{
    // A job struct with an Execute method whose parameters say what it reads and writes:
    // `ref T` / `in T` components, `Entity` (or `in Entity`) and an `[EntityIndexInQuery] int`.
    public interface IJobEntity { }

    public static class IJobEntityExtensions
    {
        // The job runs at once, on this thread, over the world of the system being updated.
        public static JobHandle ScheduleParallel<T>(this T jobData, JobHandle dependsOn) where T : struct, IJobEntity
        {
            dependsOn.Complete();
            Execute(jobData);
            return default;
        }

        public static JobHandle ScheduleParallel<T>(this T jobData) where T : struct, IJobEntity => ScheduleParallel(jobData, default);
        public static JobHandle Schedule<T>(this T jobData, JobHandle dependsOn) where T : struct, IJobEntity => ScheduleParallel(jobData, dependsOn);
        public static JobHandle Schedule<T>(this T jobData) where T : struct, IJobEntity => ScheduleParallel(jobData, default);
        public static void Run<T>(this T jobData) where T : struct, IJobEntity => Execute(jobData);

        enum Arg { Component, Entity, IndexInQuery }

        sealed class Plan
        {
            public MethodInfo execute;
            public Arg[] args;
            public Type[] types;       // component type per argument (null for the others)
            public bool[] writeBack;   // `ref` components
            public Type[] all, none;
        }

        static readonly Dictionary<Type, Plan> plans = new Dictionary<Type, Plan>();

        static Plan PlanFor(Type job)
        {
            lock (plans)
            {
                if (plans.TryGetValue(job, out var cached)) return cached;
                var methods = job.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == "Execute").ToArray();
                if (methods.Length != 1)
                    throw new InvalidOperationException($"IJobEntity {job.Name} must declare exactly one Execute method.");
                var ps = methods[0].GetParameters();
                var p = new Plan
                {
                    execute = methods[0],
                    args = new Arg[ps.Length],
                    types = new Type[ps.Length],
                    writeBack = new bool[ps.Length],
                };
                var all = new List<Type>();
                for (int i = 0; i < ps.Length; i++)
                {
                    var t = ps[i].ParameterType.IsByRef ? ps[i].ParameterType.GetElementType() : ps[i].ParameterType;
                    if (t == typeof(Entity)) p.args[i] = Arg.Entity;
                    else if (t == typeof(int) && ps[i].IsDefined(typeof(EntityIndexInQueryAttribute), false)) p.args[i] = Arg.IndexInQuery;
                    else if (t.IsValueType && typeof(IComponentData).IsAssignableFrom(t))
                    {
                        p.args[i] = Arg.Component;
                        p.types[i] = t;
                        p.writeBack[i] = ps[i].ParameterType.IsByRef && !ps[i].IsIn;
                        if (!all.Contains(t)) all.Add(t);
                    }
                    else throw new InvalidOperationException($"IJobEntity {job.Name}.Execute: parameter '{ps[i].Name}' of type {t.Name} is not supported.");
                }
                foreach (WithAllAttribute a in job.GetCustomAttributes(typeof(WithAllAttribute), false))
                    foreach (var t in a.Types) if (!all.Contains(t)) all.Add(t);
                var none = new List<Type>();
                foreach (WithNoneAttribute a in job.GetCustomAttributes(typeof(WithNoneAttribute), false))
                    none.AddRange(a.Types);
                p.all = all.ToArray();
                p.none = none.ToArray();
                return plans[job] = p;
            }
        }

        static void Execute<T>(T jobData) where T : struct, IJobEntity
        {
            var state = SystemAPI.current ?? throw new InvalidOperationException(
                $"IJobEntity {typeof(T).Name} can only be scheduled or run from inside a system's update.");
            var plan = PlanFor(typeof(T));
            var store = state.world.store;
            var matches = store.Match(plan.all, plan.none);
            object job = jobData;   // one box, so the job's own fields carry over from entity to entity
            var values = new object[plan.args.Length];
            for (int index = 0; index < matches.Count; index++)
            {
                var r = matches[index];
                if (!r.alive) continue;
                for (int i = 0; i < values.Length; i++)
                {
                    switch (plan.args[i])
                    {
                        case Arg.Entity: values[i] = r.entity; break;
                        case Arg.IndexInQuery: values[i] = index; break;
                        default: values[i] = r.components[plan.types[i]]; break;
                    }
                }
                try { plan.execute.Invoke(job, values); }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                for (int i = 0; i < values.Length; i++)
                    if (plan.writeBack[i] && r.alive && r.components.ContainsKey(plan.types[i]))
                        r.components[plan.types[i]] = values[i];
            }
        }
    }
}
