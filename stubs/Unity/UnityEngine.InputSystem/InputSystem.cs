// Stand-in for Unity's UnityEngine.InputSystem.InputSystem (the devices that the example's typed commands stand for), Mouse and interactive rebinding (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using static UnityEngine.InputSystem.InputActionRebindingExtensions;

namespace UnityEngine.InputSystem
{
    /// <summary>The keyboard and mouse of the stand-in. Each method returns how many enabled actions (or rebinds) took the input.</summary>
    public static class InputSystem
    {
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        internal static readonly List<RebindingOperation> rebinds = new List<RebindingOperation>();

        static int Each(Func<InputAction, bool> match, Action<InputAction> act)
        {
            var targets = enabledActions.Where(match).ToList();
            targets.ForEach(act);
            return targets.Count;
        }

        /// <summary>The actions of that name (or "Map/Action") go started, then performed with the value:
        /// no numbers = a button value 1, one number = a float, two = a Vector2.</summary>
        public static int PressAction(string actionName, params float[] values)
        {
            object value = values.Length switch { 0 => 1f, 1 => values[0], _ => new Vector2(values[0], values[1]) };
            return Each(a => a.name == actionName || a.ToString() == actionName, a => a.Actuate(value));
        }

        /// <summary>The actions of that name that are in progress are canceled.</summary>
        public static int ReleaseAction(string actionName)
            => Each(a => (a.name == actionName || a.ToString() == actionName) && a.inProgress, a => a.Release());

        /// <summary>
        /// A control such as "&lt;Keyboard&gt;/k" is pressed and released. It completes the pending interactive rebinds;
        /// with none pending, the actions with a binding of that effective path go started, performed (a composite part
        /// gives its direction) and canceled.
        /// </summary>
        public static int PressControl(string path)
        {
            var ops = rebinds.ToList();
            foreach (var op in ops)
            {
                try { op.Complete(path); }
                catch (Exception e) { Debug.LogException(e); }
            }
            if (ops.Count > 0) return ops.Count;
            var pressed = enabledActions.Select(a => (a, b: a.bindings.FirstOrDefault(b => !b.isComposite && b.effectivePath == path)))
                .Where(p => p.b.path != null).ToList();
            foreach (var (a, b) in pressed)
                a.Actuate(!b.isPartOfComposite ? 1f : b.name switch
                {
                    "negative" => -1f,
                    "up" => new Vector2(0f, 1f),
                    "down" => new Vector2(0f, -1f),
                    "left" => new Vector2(-1f, 0f),
                    "right" => new Vector2(1f, 0f),
                    _ => 1f
                });
            foreach (var (a, _) in pressed) a.Release();
            return pressed.Count;
        }

        /// <summary>Moves Mouse.current to (x, y) and performs the actions bound to the pointer's position with it.</summary>
        public static int SetPointer(float x, float y)
        {
            var p = new Vector2(x, y);
            Mouse.current.delta.value = p - Mouse.current.position.value;
            Mouse.current.position.value = p;
            return Each(a => a.bindings.Any(b => b.effectivePath is "<Mouse>/position" or "<Pointer>/position"), a => a.Actuate(p));
        }

        /// <summary>Engine reset: pending rebinds are dropped, enabled actions are disabled without callbacks and the mouse is new.</summary>
        internal static void EngineReset()
        {
            rebinds.Clear();
            enabledActions.ForEach(a => a.ResetSilently());
            enabledActions.Clear();
            Mouse.current = new Mouse();
        }
    }

    public class Vector2Control
    {
        internal Vector2 value;
        public Vector2 ReadValue() => value;
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control();
        public Vector2Control delta { get; } = new Vector2Control();
    }

    public static class InputActionRebindingExtensions
    {
        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
            => new RebindingOperation { action = action, targetBinding = bindingIndex };

        /// <summary>Waits for the next control the device stand-in reports (InputSystem.PressControl) and makes its path the target binding's override.</summary>
        public sealed class RebindingOperation : IDisposable
        {
            internal int targetBinding;
            Action<RebindingOperation> onComplete;

            public InputAction action { get; internal set; }

            public RebindingOperation WithTargetBinding(int bindingIndex) { targetBinding = bindingIndex; return this; }
            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { onComplete = callback; return this; }

            /// <summary>As in Unity, the action must be disabled while it is rebound; without a target, its first non-composite binding is rebound.</summary>
            public RebindingOperation Start()
            {
                if (action.enabled) throw new InvalidOperationException($"Cannot rebind action '{action}' while it is enabled");
                if (targetBinding < 0) targetBinding = action.bindings.ToList().FindIndex(b => !b.isComposite);
                if (!InputSystem.rebinds.Contains(this)) InputSystem.rebinds.Add(this);
                return this;
            }

            public void Dispose() => InputSystem.rebinds.Remove(this);

            internal void Complete(string controlPath)
            {
                Dispose();
                action.ApplyBindingOverride(targetBinding, controlPath);
                onComplete?.Invoke(this);
            }
        }
    }
}
