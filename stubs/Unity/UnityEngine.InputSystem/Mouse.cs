// Stand-in for Unity's UnityEngine.InputSystem.Mouse device and its Vector2Control (engine stand-in written for this project, not Unity's code).
namespace UnityEngine.InputSystem
{
    public class Vector2Control
    {
        internal Vector2 value;
        public Vector2 ReadValue() => value;
    }

    /// <summary>The one mouse of the stand-in; InputSystem.SetPointer moves it.</summary>
    public class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control();
        public Vector2Control delta { get; } = new Vector2Control();
    }
}
