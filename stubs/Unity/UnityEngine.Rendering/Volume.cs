// Stand-in for Unity's volume framework (UnityEngine.Rendering: Volume, VolumeProfile, VolumeComponent, VolumeParameter, Vector4Parameter): settings are stored, nothing is rendered (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering;

[Serializable]
public class VolumeParameter<T>
{
    public bool overrideState;
    public T value;

    public void Override(T x) => (overrideState, value) = (true, x);
}

[Serializable]
public class Vector4Parameter : VolumeParameter<Vector4>
{
    Vector4Parameter() { }
    public Vector4Parameter(Vector4 value) { this.value = value; }
}

public class VolumeComponent : ScriptableObject
{
    public bool active = true;
}

public sealed class VolumeProfile : ScriptableObject
{
    public List<VolumeComponent> components = new();

    public bool TryGet<T>(out T component) where T : VolumeComponent
    {
        component = components.FirstOrDefault(c => c != null && c.GetType() == typeof(T)) as T;
        return component != null;
    }

    public T Add<T>() where T : VolumeComponent
    {
        var c = CreateInstance<T>();
        c.name = typeof(T).Name;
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
