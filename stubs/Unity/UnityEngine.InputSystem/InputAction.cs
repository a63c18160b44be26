// Stand-in for Unity's UnityEngine.InputSystem.InputAction, its callback context and InputBinding (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public sealed class InputAction
    {
        internal readonly List<int> bindingIndices = new List<int>();   // into actionMap.bindingArray

        public string name { get; internal set; }
        public InputActionType type { get; internal set; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; }

        public event Action<CallbackContext> started, performed, canceled;

        public IReadOnlyList<InputBinding> bindings => bindingIndices.Select(i => actionMap.bindingArray[i]).ToArray();

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            phase = InputActionPhase.Waiting;
            InputSystem.enabledActions.Add(this);
        }

        /// <summary>An action in progress is canceled first, as in Unity.</summary>
        public void Disable()
        {
            if (!enabled) return;
            Release();
            ResetSilently();
            InputSystem.enabledActions.Remove(this);
        }

        public void ApplyBindingOverride(int bindingIndex, string path) => actionMap.bindingArray[bindingIndices[bindingIndex]].overridePath = path;

        /// <summary>Sets the override on every binding of this action that the mask's set fields (path, name, groups) match.</summary>
        public void ApplyBindingOverride(InputBinding mask)
        {
            foreach (int i in bindingIndices)
            {
                ref var b = ref actionMap.bindingArray[i];
                if ((mask.path ?? b.path) == b.path && (mask.name ?? b.name) == b.name && (mask.groups ?? b.groups) == b.groups)
                    b.overridePath = mask.overridePath;
            }
        }

        internal void ResetSilently() { enabled = false; phase = InputActionPhase.Disabled; }

        internal bool inProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;

        /// <summary>An actuation: started (unless already in progress or a pass-through action), then performed.</summary>
        internal void Actuate(object value)
        {
            if (!enabled) return;
            if (type != InputActionType.PassThrough && !inProgress) Trigger(InputActionPhase.Started, started, value);
            if (enabled) Trigger(InputActionPhase.Performed, performed, value);
        }

        internal void Release()
        {
            if (!inProgress) return;
            Trigger(InputActionPhase.Canceled, canceled, null);
            if (phase == InputActionPhase.Canceled) phase = enabled ? InputActionPhase.Waiting : InputActionPhase.Disabled;
        }

        // An exception in a callback is logged and the others still run, as Unity does.
        void Trigger(InputActionPhase newPhase, Action<CallbackContext> handlers, object value)
        {
            phase = newPhase;
            var context = new CallbackContext { action = this, phase = newPhase, value = value };
            foreach (Action<CallbackContext> h in handlers?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try { h(context); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public override string ToString() => $"{actionMap?.name}/{name}";

        public struct CallbackContext
        {
            internal object value;   // a float for buttons and axes, a Vector2 for 2D values, none after a cancel

            public InputAction action { get; internal set; }
            public InputActionPhase phase { get; internal set; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            /// <summary>A float read as Vector2 is (v, 0), a Vector2 read as float is its x; never throws.</summary>
            public TValue ReadValue<TValue>() where TValue : struct
            {
                if (value is TValue same) return same;
                float f = value is Vector2 v ? v.x : value is float x ? x : 0f;
                object result = typeof(TValue) == typeof(Vector2) ? new Vector2(f, 0f)
                    : typeof(TValue) == typeof(bool) ? (value is Vector2 v2 ? v2.sqrMagnitude > 0f : f != 0f)
                    : f;
                return result is TValue r ? r : default;
            }
        }
    }

    public struct InputBinding
    {
        public string name, path, overridePath, groups, action;
        public bool isComposite, isPartOfComposite;

        // Where the binding sits in its map, so a composite can name its parts.
        internal InputActionMap map;
        internal int mapIndex;

        public string effectivePath => overridePath ?? path;

        /// <summary>A readable name of the effective path ("&lt;Keyboard&gt;/leftShift" gives "Left Shift"); a composite joins its parts with "/".</summary>
        public string ToDisplayString()
        {
            if (isComposite && map != null)
                return string.Join("/", map.bindingArray.Skip(mapIndex + 1).TakeWhile(b => b.isPartOfComposite).Select(b => b.ToDisplayString()));
            // The device ("<Keyboard>") is left out; each control word starts with a capital.
            var words = (effectivePath ?? "").Split('/').Skip(1).Select(w => Regex.Replace(w, "(?<=[a-z])(?=[A-Z])", " "));
            return string.Join(" ", words.Select(w => w.Length == 0 ? w : char.ToUpperInvariant(w[0]) + w.Substring(1)));
        }
    }
}
