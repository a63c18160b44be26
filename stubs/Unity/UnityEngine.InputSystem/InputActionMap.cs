// Stand-in for Unity's UnityEngine.InputSystem.InputActionMap (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap
    {
        internal readonly List<InputAction> actionList = new List<InputAction>();
        internal InputBinding[] bindingArray = Array.Empty<InputBinding>();

        public string name { get; internal set; }
        public Guid id { get; internal set; }
        public IReadOnlyList<InputAction> actions => actionList;
        public IReadOnlyList<InputBinding> bindings => (InputBinding[])bindingArray.Clone();

        public void Enable() { foreach (var a in actionList) a.Enable(); }
        public void Disable() { foreach (var a in actionList) a.Disable(); }

        internal void RemoveAllBindingOverrides()
        {
            for (int i = 0; i < bindingArray.Length; i++) bindingArray[i].overridePath = null;
        }

        public override string ToString() => name;
    }
}
