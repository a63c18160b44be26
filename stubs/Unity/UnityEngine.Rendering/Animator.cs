// Stand-in for Unity's UnityEngine.Animator: stored layer weights and parameters, no animation is played (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        // The base layer always weighs 1; other layers start at 0.
        public float GetLayerWeight(int layerIndex) => layerIndex == 0 ? 1f : layerWeights.TryGetValue(layerIndex, out var w) ? w : 0f;

        public void SetLayerWeight(int layerIndex, float weight)
        {
            if (layerIndex > 0) layerWeights[layerIndex] = weight;
        }

        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetFloat(string name, float value) => floats[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetBool(string name, bool value) => bools[name] = value;
    }
}
