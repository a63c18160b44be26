// Stand-in for Unity's UnityEngine.InputSystem.InputAction, its phases and its callback context (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public sealed class InputAction
    {
        internal readonly List<int> bindingIndices = new List<int>();   // into actionMap.bindingArray, in file order
        object value;

        public string name { get; internal set; }
        public InputActionType type { get; internal set; }
        public Guid id { get; internal set; }
        public string expectedControlType { get; internal set; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public IReadOnlyList<InputBinding> bindings => bindingIndices.Select(i => actionMap.bindingArray[i]).ToArray();

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            phase = InputActionPhase.Waiting;
            InputSystem.Register(this);
        }

        /// <summary>An action in progress is canceled first, as in Unity.</summary>
        public void Disable()
        {
            if (!enabled) return;
            if (inProgress) Trigger(InputActionPhase.Canceled, null);
            enabled = false;
            phase = InputActionPhase.Disabled;
            value = null;
            InputSystem.Unregister(this);
        }

        public TValue ReadValue<TValue>() where TValue : struct => CallbackContext.Convert<TValue>(value);

        public void ApplyBindingOverride(int bindingIndex, string path)
        {
            if (bindingIndex < 0 || bindingIndex >= bindingIndices.Count)
                throw new ArgumentOutOfRangeException(nameof(bindingIndex), $"Binding index {bindingIndex} is out of range for action '{this}' with {bindingIndices.Count} bindings");
            actionMap.bindingArray[bindingIndices[bindingIndex]].overridePath = path;
        }

        /// <summary>Sets bindingOverride.overridePath on every binding of this action that the mask's set fields match.</summary>
        public void ApplyBindingOverride(InputBinding bindingOverride)
        {
            foreach (int i in bindingIndices)
                if (bindingOverride.Matches(actionMap.bindingArray[i]))
                    actionMap.bindingArray[i].overridePath = bindingOverride.overridePath;
        }

        public void RemoveAllBindingOverrides()
        {
            foreach (int i in bindingIndices) actionMap.bindingArray[i].overridePath = null;
        }

        internal void ResetSilently()
        {
            enabled = false;
            phase = InputActionPhase.Disabled;
            value = null;
        }

        internal bool inProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;

        /// <summary>An actuation: started (unless already in progress or a pass-through action), then performed.</summary>
        internal void Actuate(object newValue)
        {
            if (!enabled) return;
            if (type != InputActionType.PassThrough && !inProgress) Trigger(InputActionPhase.Started, newValue);
            if (enabled) Trigger(InputActionPhase.Performed, newValue);
        }

        internal void Release()
        {
            if (enabled && inProgress) Trigger(InputActionPhase.Canceled, null);
        }

        /// <summary>Sets the phase and value, then calls the phase's callbacks; an exception in one is logged, as Unity does.</summary>
        void Trigger(InputActionPhase newPhase, object newValue)
        {
            phase = newPhase;
            value = newValue;
            var handlers = newPhase switch
            {
                InputActionPhase.Started => started,
                InputActionPhase.Performed => performed,
                _ => canceled
            };
            var context = new CallbackContext(this, newPhase, newValue);
            if (handlers != null)
            {
                foreach (Action<CallbackContext> h in handlers.GetInvocationList())
                {
                    try { h(context); }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        Debug.LogError($"{e.GetType().Name} while executing '{newPhase.ToString().ToLowerInvariant()}' callbacks of '{this}'");
                    }
                }
            }
            if (newPhase == InputActionPhase.Canceled && phase == InputActionPhase.Canceled)
                phase = enabled ? InputActionPhase.Waiting : InputActionPhase.Disabled;
        }

        public override string ToString() => actionMap != null ? $"{actionMap.name}/{name}" : name;

        public struct CallbackContext
        {
            readonly object value;

            internal CallbackContext(InputAction action, InputActionPhase phase, object value)
            {
                this.action = action;
                this.phase = phase;
                this.value = value;
            }

            public InputAction action { get; }
            public InputActionPhase phase { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(value);

            /// <summary>
            /// The stored value (a float for buttons and axes, a Vector2 for 2D values, none after a cancel) read as
            /// TValue: a float read as Vector2 is (v, 0), a Vector2 read as float is its x; never throws.
            /// </summary>
            internal static TValue Convert<TValue>(object stored) where TValue : struct
            {
                if (stored == null) return default;
                if (stored is TValue same) return same;
                float f = stored is Vector2 v2 ? v2.x : stored is bool b ? (b ? 1f : 0f) : stored is IConvertible c ? c.ToSingle(null) : 0f;
                object result = null;
                var t = typeof(TValue);
                if (t == typeof(float)) result = f;
                else if (t == typeof(Vector2)) result = new Vector2(f, 0f);
                else if (t == typeof(bool)) result = stored is Vector2 v ? v.sqrMagnitude > 0f : f != 0f;
                else if (t == typeof(int)) result = (int)f;
                else if (t == typeof(double)) result = (double)f;
                return result is TValue r ? r : default;
            }

            public override string ToString() => $"{{ action={action} phase={phase} value={value} }}";
        }
    }
}
