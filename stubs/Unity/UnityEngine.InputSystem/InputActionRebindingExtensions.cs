// Stand-in for Unity's UnityEngine.InputSystem.InputActionRebindingExtensions and its interactive RebindingOperation (engine stand-in written for this project, not Unity's code).
using System;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var op = new RebindingOperation(action);
            if (bindingIndex >= 0) op.WithTargetBinding(bindingIndex);
            return op;
        }

        /// <summary>Waits for the next control the device stand-in reports (InputSystem.PressControl) and makes its path the target binding's override.</summary>
        public sealed class RebindingOperation : IDisposable
        {
            int targetBinding = -1;
            bool started;
            Action<RebindingOperation> onComplete, onCancel;

            internal RebindingOperation(InputAction action) { this.action = action; }

            public InputAction action { get; }

            public RebindingOperation WithTargetBinding(int bindingIndex)
            {
                if (bindingIndex < 0 || bindingIndex >= action.bindings.Count)
                    throw new ArgumentOutOfRangeException(nameof(bindingIndex), $"Binding index {bindingIndex} is out of range for action '{action}'");
                targetBinding = bindingIndex;
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { onComplete = callback; return this; }
            public RebindingOperation OnCancel(Action<RebindingOperation> callback) { onCancel = callback; return this; }

            /// <summary>As in Unity, the action must be disabled while it is rebound.</summary>
            public RebindingOperation Start()
            {
                if (started) return this;
                if (action.enabled)
                    throw new InvalidOperationException($"Cannot rebind action '{action}' while it is enabled");
                if (targetBinding < 0)
                {
                    var bindings = action.bindings;
                    for (int i = 0; i < bindings.Count && targetBinding < 0; i++)
                        if (!bindings[i].isComposite) targetBinding = i;
                    if (targetBinding < 0) throw new InvalidOperationException($"Action '{action}' has no binding to rebind");
                }
                started = true;
                InputSystem.AddRebind(this);
                return this;
            }

            public void Cancel()
            {
                if (!started) return;
                started = false;
                InputSystem.RemoveRebind(this);
                onCancel?.Invoke(this);
            }

            public void Dispose()
            {
                started = false;
                InputSystem.RemoveRebind(this);
            }

            internal void Complete(string controlPath)
            {
                started = false;
                InputSystem.RemoveRebind(this);
                action.ApplyBindingOverride(targetBinding, controlPath);
                onComplete?.Invoke(this);
            }
        }
    }
}
