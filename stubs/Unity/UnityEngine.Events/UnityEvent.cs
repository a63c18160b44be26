// Stand-in for Unity's UnityEngine.Events.UnityEvent family (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>
    /// Persistent calls stand for the listeners a scene file stores (they survive Instantiate, with their
    /// targets remapped into the clone); runtime calls come from AddListener.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Persistent calls carry no call state here, so every one whose target is alive or not an
        /// Object runs, whereas Unity also skips persistent calls whose state is set to Off.
        /// </summary>
        internal List<Delegate> persistentCalls = new List<Delegate>();
        [NonSerialized] internal List<Delegate> runtimeCalls = new List<Delegate>();

        public int GetPersistentEventCount() => persistentCalls.Count;

        protected void Add(Delegate d) => runtimeCalls.Add(d);
        protected void Remove(Delegate d) => runtimeCalls.Remove(d);
        protected void AddPersistent(Delegate d) => persistentCalls.Add(d);
        // As in Unity, a persistent call whose target object was destroyed is skipped.
        protected IEnumerable<T> Calls<T>() where T : Delegate
            => persistentCalls.Where(d => !(d.Target is Object o) || o != null).Concat(runtimeCalls).Cast<T>().ToList();

        internal UnityEventBase CloneFor(Dictionary<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            Serializer.CopyFields(this, copy, remap);
            copy.persistentCalls = new List<Delegate>();
            foreach (var d in persistentCalls)
            {
                if (d.Target is Object t && remap.TryGetValue(t, out var nt))
                    copy.persistentCalls.Add(Delegate.CreateDelegate(d.GetType(), nt, d.Method));
                else copy.persistentCalls.Add(d);
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        /// <summary>Stand-in for a listener stored in the scene (set in the Inspector in Unity).</summary>
        public void AddPersistentListener(UnityAction call) => AddPersistent(call);
        public void Invoke() { foreach (var c in Calls<UnityAction>()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void AddPersistentListener(UnityAction<T0> call) => AddPersistent(call);
        public void Invoke(T0 a0) { foreach (var c in Calls<UnityAction<T0>>()) c(a0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void AddPersistentListener(UnityAction<T0, T1> call) => AddPersistent(call);
        public void Invoke(T0 a0, T1 a1) { foreach (var c in Calls<UnityAction<T0, T1>>()) c(a0, a1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void AddPersistentListener(UnityAction<T0, T1, T2> call) => AddPersistent(call);
        public void Invoke(T0 a0, T1 a1, T2 a2) { foreach (var c in Calls<UnityAction<T0, T1, T2>>()) c(a0, a1, a2); }
    }
}
