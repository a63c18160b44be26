// Stand-in for Unity's post-processing volume framework (UnityEngine.Rendering: Volume, VolumeProfile, VolumeComponent, VolumeParameter): settings are stored, nothing is rendered (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Rendering
{
    public abstract class VolumeParameter
    {
        public bool overrideState;
    }

    [Serializable]
    public class VolumeParameter<T> : VolumeParameter
    {
        protected T m_Value;

        protected VolumeParameter() { }
        public VolumeParameter(T value, bool overrideState = false) { m_Value = value; this.overrideState = overrideState; }

        public virtual T value { get => m_Value; set => m_Value = value; }

        public void Override(T x)
        {
            overrideState = true;
            m_Value = x;
        }
    }

    [Serializable]
    public class Vector4Parameter : VolumeParameter<Vector4>
    {
        Vector4Parameter() { }
        public Vector4Parameter(Vector4 value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;

        // The component's parameters are its VolumeParameter fields.
        internal IEnumerable<VolumeParameter> Parameters()
            => GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => typeof(VolumeParameter).IsAssignableFrom(f.FieldType))
                .Select(f => (VolumeParameter)f.GetValue(this)).Where(p => p != null);
    }

    public sealed class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.FirstOrDefault(c => c != null && c.GetType() == typeof(T)) as T;
            return component != null;
        }

        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            if (TryGet<T>(out _)) throw new InvalidOperationException($"Component {typeof(T).Name} already exists in the volume profile.");
            var c = CreateInstance<T>();
            c.name = typeof(T).Name;
            if (overrides) foreach (var p in c.Parameters()) p.overrideState = true;
            components.Add(c);
            return c;
        }
    }

    public class Volume : MonoBehaviour
    {
        public VolumeProfile sharedProfile;
        [NonSerialized] VolumeProfile instanceProfile;

        // The first read gives this volume its own copy of the shared profile (components copied), as Unity does;
        // changes through it do not reach the shared asset.
        public VolumeProfile profile
        {
            get
            {
                if (instanceProfile == null)
                {
                    instanceProfile = ScriptableObject.CreateInstance<VolumeProfile>();
                    if (sharedProfile != null)
                    {
                        instanceProfile.name = sharedProfile.name + " (Instance)";
                        foreach (var c in sharedProfile.components)
                            if (c != null) instanceProfile.components.Add(Instantiate(c));
                    }
                }
                return instanceProfile;
            }
            set => instanceProfile = value;
        }
    }
}
