// Stand-in for Unity's UnityEngine.GameObject: components, hierarchy activity, scene membership (not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true;
        /// <summary>Prefab assets and objects baked into a SubScene are dormant: never woken or updated.</summary>
        [NonSerialized] internal bool dormant;
        [NonSerialized] internal int sceneHandle;
        [NonSerialized] internal readonly Transform transformComponent;

        /// <summary>
        /// Any int is stored here, while Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, and CompareTag is a plain string comparison. Unity throws
        /// when a tag that is not defined in its tag manager is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transformComponent = new Transform();
            Attach(transformComponent);
            sceneHandle = SceneManager.HandleForNewObject();
            Engine.RegisterGameObject(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => transformComponent;
        public GameObject gameObject => this;
        public Scene scene => SceneManager.SceneOf(Root.sceneHandle);
        internal GameObject Root => transformComponent.root.go;

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transformComponent.parent == null || transformComponent.parent.go.activeInHierarchy);

        /// <summary>True for prefab assets and for objects baked into a SubScene.</summary>
        internal bool IsDormant
        {
            get
            {
                for (var t = transformComponent; t != null; t = t.parent)
                    if (t.go.dormant) return true;
                return false;
            }
        }

        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool wasActive = activeInHierarchy;
            active = value;
            if (Engine.Suppressed || IsDormant || destroyed) return;
            bool nowActive = activeInHierarchy;
            if (!wasActive && nowActive) Engine.Activate(this);
            else if (wasActive && !nowActive) Engine.Deactivate(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogWarning($"AddComponent: {type.Name} is not a component type.");
                return null;
            }
            if (type == typeof(Transform)) return transformComponent;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && typeof(Component).IsAssignableFrom(rt) && GetComponent(rt) == null)
                        AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Serializer.FillDefaults(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed);
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transformComponent.children.ToArray())
                foreach (var g in child.go.SelfAndDescendants(includeInactive))
                    yield return g;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
            => SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
    }
}
