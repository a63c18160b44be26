// Stand-in for Unity's UnityEngine.InputSystem.InputSystem: the devices that the example's typed commands stand for (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using static UnityEngine.InputSystem.InputActionRebindingExtensions;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// The keyboard and mouse of the stand-in. Call on the main thread (the player loop's thread). Each method returns
    /// how many actions (or rebinds) took the input; a disabled action takes none.
    /// </summary>
    public static class InputSystem
    {
        static readonly List<InputAction> enabledActions = new List<InputAction>();
        static readonly List<RebindingOperation> rebinds = new List<RebindingOperation>();

        internal static void Register(InputAction action) { if (!enabledActions.Contains(action)) enabledActions.Add(action); }
        internal static void Unregister(InputAction action) => enabledActions.Remove(action);
        internal static void AddRebind(RebindingOperation op) { if (!rebinds.Contains(op)) rebinds.Add(op); }
        internal static void RemoveRebind(RebindingOperation op) => rebinds.Remove(op);

        static List<InputAction> Enabled(Func<InputAction, bool> match) => enabledActions.Where(match).ToList();

        static bool Named(InputAction a, string actionName)
            => string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase)
               || string.Equals(a.ToString(), actionName, StringComparison.OrdinalIgnoreCase);

        /// <summary>The enabled actions of that name (or "Map/Action") go started, then performed with the value:
        /// no numbers = a button value 1, one number = a float, two = a Vector2.</summary>
        public static int PressAction(string actionName, params float[] values)
        {
            values ??= Array.Empty<float>();
            if (values.Length > 2) throw new ArgumentException("An action takes at most two numbers (a Vector2).", nameof(values));
            object value = values.Length switch { 0 => 1f, 1 => values[0], _ => new Vector2(values[0], values[1]) };
            var targets = Enabled(a => Named(a, actionName));
            foreach (var a in targets) a.Actuate(value);
            return targets.Count;
        }

        /// <summary>The enabled actions of that name that are in progress are canceled (their value goes back to default).</summary>
        public static int ReleaseAction(string actionName)
        {
            var targets = Enabled(a => Named(a, actionName) && a.inProgress);
            foreach (var a in targets) a.Release();
            return targets.Count;
        }

        /// <summary>
        /// A control such as "&lt;Keyboard&gt;/k" is pressed and released. It completes the pending interactive rebinds
        /// (the path becomes the target binding's override); with none pending, the enabled actions with a binding whose
        /// effective path is that path go started, performed (a composite part gives its direction) and canceled.
        /// </summary>
        public static int PressControl(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) throw new ArgumentException("A control path is needed.", nameof(path));
            path = path.Trim();
            if (rebinds.Count > 0)
            {
                var ops = rebinds.ToList();
                foreach (var op in ops)
                {
                    try { op.Complete(path); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                return ops.Count;
            }
            var pressed = new List<(InputAction action, object value)>();
            foreach (var a in enabledActions)
            {
                var map = a.actionMap.bindingArray;
                foreach (int i in a.bindingIndices)
                {
                    if (map[i].isComposite || !string.Equals(map[i].effectivePath, path, StringComparison.OrdinalIgnoreCase)) continue;
                    pressed.Add((a, ValueOf(map, i)));
                    break;
                }
            }
            foreach (var (a, v) in pressed) a.Actuate(v);
            foreach (var (a, _) in pressed) a.Release();
            return pressed.Count;
        }

        // A plain binding is a button (1); a part of a 1D axis or 2D vector composite gives its direction.
        static object ValueOf(InputBinding[] map, int index)
        {
            if (!map[index].isPartOfComposite) return 1f;
            int c = index;
            while (c > 0 && !map[c].isComposite) c--;
            string kind = map[c].path ?? "";
            int paren = kind.IndexOf('(');
            if (paren >= 0) kind = kind.Substring(0, paren);
            string part = (map[index].name ?? "").ToLowerInvariant();
            switch (kind.Trim().ToLowerInvariant())
            {
                case "1daxis":
                case "axis":
                    return part == "negative" ? -1f : 1f;
                case "2dvector":
                case "dpad":
                    return part switch
                    {
                        "up" => new Vector2(0f, 1f),
                        "down" => new Vector2(0f, -1f),
                        "left" => new Vector2(-1f, 0f),
                        "right" => new Vector2(1f, 0f),
                        _ => Vector2.zero
                    };
                default:
                    return 1f;
            }
        }

        /// <summary>Moves Mouse.current to (x, y) (delta = the move) and performs the enabled "Point" actions (by name, or
        /// bound to the pointer's position) with that Vector2.</summary>
        public static int SetPointer(float x, float y)
        {
            var mouse = Mouse.current;
            var p = new Vector2(x, y);
            mouse.delta.value = p - mouse.position.value;
            mouse.position.value = p;
            var targets = Enabled(a => Named(a, "Point") || a.bindings.Any(b => IsPointerPosition(b.effectivePath)));
            foreach (var a in targets) a.Actuate(p);
            return targets.Count;
        }

        static bool IsPointerPosition(string path)
            => string.Equals(path, "<Mouse>/position", StringComparison.OrdinalIgnoreCase)
               || string.Equals(path, "<Pointer>/position", StringComparison.OrdinalIgnoreCase);

        /// <summary>Engine reset: pending rebinds are dropped, enabled actions are disabled without callbacks, PlayerInput
        /// routes are removed and the mouse is new.</summary>
        internal static void EngineReset()
        {
            rebinds.Clear();
            foreach (var a in enabledActions.ToList()) a.ResetSilently();
            enabledActions.Clear();
            PlayerInput.EngineReset();
            Mouse.current = new Mouse();
        }
    }
}
