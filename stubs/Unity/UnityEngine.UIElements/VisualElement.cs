// Stand-in for Unity's UnityEngine.UIElements.VisualElement tree, queries, callbacks and focus (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine.UIElements
{
    public interface IEventHandler
    {
        void SendEvent(EventBase e);
    }

    public class VisualElement : IEventHandler
    {
        readonly List<VisualElement> children = new List<VisualElement>();
        readonly List<string> classes = new List<string>();
        readonly Dictionary<Type, List<(Delegate handler, Action<EventBase> run)>> callbacks = new Dictionary<Type, List<(Delegate, Action<EventBase>)>>();
        FocusController focus;

        public string name { get; set; } = "";
        public VisualElement parent { get; private set; }
        public IStyle style { get; } = new InlineStyle();

        // ---------------- hierarchy ----------------

        public int childCount => children.Count;
        public VisualElement this[int index] => children[index];
        public IEnumerable<VisualElement> Children() => children.ToList();

        public void Add(VisualElement child)
        {
            if (child == null) throw new ArgumentNullException(nameof(child));
            for (var p = this; p != null; p = p.parent)
                if (p == child) throw new ArgumentException("Cannot add an element to itself or to one of its descendants.");
            child.RemoveFromHierarchy();
            child.parent = this;
            children.Add(child);
        }

        public void Remove(VisualElement child)
        {
            if (child == null) throw new ArgumentNullException(nameof(child));
            if (child.parent != this) throw new ArgumentException("This VisualElement is not my child");
            children.Remove(child);
            child.parent = null;
        }

        public void Clear()
        {
            foreach (var c in children) c.parent = null;
            children.Clear();
        }

        internal void RemoveFromHierarchy() => parent?.Remove(this);

        VisualElement Root { get { var r = this; while (r.parent != null) r = r.parent; return r; } }

        // ---------------- classes ----------------

        public void AddToClassList(string className)
        {
            if (!string.IsNullOrEmpty(className) && !classes.Contains(className)) classes.Add(className);
        }
        public void RemoveFromClassList(string className) => classes.Remove(className);
        public bool ClassListContains(string className) => classes.Contains(className);
        public IEnumerable<string> GetClasses() => classes.ToList();

        // ---------------- queries (the element itself, then its descendants, depth-first) ----------------

        IEnumerable<VisualElement> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in children.ToList())
                foreach (var d in c.SelfAndDescendants()) yield return d;
        }

        IEnumerable<T> Matches<T>(string name, string className) where T : VisualElement
            => SelfAndDescendants().OfType<T>().Where(e => (string.IsNullOrEmpty(name) || e.name == name)
                                                          && (string.IsNullOrEmpty(className) || e.ClassListContains(className)));

        public T Q<T>(string name = null, string className = null) where T : VisualElement => Matches<T>(name, className).FirstOrDefault();
        public VisualElement Q(string name = null, string className = null) => Q<VisualElement>(name, className);
        public UQueryBuilder<T> Query<T>(string name = null, string className = null) where T : VisualElement
            => new UQueryBuilder<T>(Matches<T>(name, className));

        // ---------------- focus ----------------

        /// <summary>The focus of this element's tree (one per tree root, as one per panel in Unity).</summary>
        public FocusController focusController => Root.focus ??= new FocusController(Root);
        public void Focus() => focusController.focused = this;

        // ---------------- events ----------------

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase<TEventType>, new()
        {
            if (callback == null) return;
            if (!callbacks.TryGetValue(typeof(TEventType), out var list)) callbacks[typeof(TEventType)] = list = new List<(Delegate, Action<EventBase>)>();
            if (list.Any(x => x.handler.Equals(callback))) return; // registering the same handler again has no effect
            list.Add((callback, e => callback((TEventType)e)));
        }

        public void UnregisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase<TEventType>, new()
        {
            if (callbacks.TryGetValue(typeof(TEventType), out var list)) list.RemoveAll(x => x.handler.Equals(callback));
        }

        /// <summary>Runs the target's callbacks, then (for bubbling events) those of its ancestors, nearest first.</summary>
        public void SendEvent(EventBase e)
        {
            if (e == null) return;
            e.target ??= this;
            var path = new List<VisualElement>();
            for (var el = e.target as VisualElement ?? this; el != null; el = e.bubbles ? el.parent : null) path.Add(el);
            for (int i = 0; i < path.Count; i++)
            {
                var el = path[i];
                e.currentTarget = el;
                if (i == 0) el.AtTarget(e);
                if (!el.callbacks.TryGetValue(e.GetType(), out var list)) continue;
                foreach (var cb in list.ToList())
                {
                    try { cb.run(e); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
            }
            e.currentTarget = null;
        }

        /// <summary>The element's own reaction to an event sent to it, before its callbacks (Button raises clicked).</summary>
        internal virtual void AtTarget(EventBase e) { }

        // ---------------- stand-in helpers for the typed commands ----------------

        /// <summary>Stand-in: sets a field's value from typed text (ChangeEvent fires), then releases the pointer (PointerUpEvent).</summary>
        public virtual void SetFromText(string text)
            => throw new InvalidOperationException($"{GetType().Name} '{name}' has no value to set.");

        /// <summary>Stand-in: a readable dump of this element and its descendants, one per line, indented by depth.</summary>
        public string Describe()
        {
            var sb = new StringBuilder();
            Describe(sb, 0);
            return sb.ToString();
        }

        void Describe(StringBuilder sb, int depth)
        {
            sb.Append(' ', depth * 2).Append(GetType().Name);
            if (!string.IsNullOrEmpty(name)) sb.Append(" #").Append(name);
            string own = DescribeSelf();
            if (!string.IsNullOrEmpty(own)) sb.Append(' ').Append(own);
            foreach (var c in classes) sb.Append(" .").Append(c);
            if (style.opacity.keyword == StyleKeyword.Undefined && style.opacity.value < 1f)
                sb.Append(" opacity=").Append(Num(style.opacity.value));
            if (focusController.focusedElement == this) sb.Append(" [focused]");
            bool hidden = style.display.keyword == StyleKeyword.Undefined && style.display.value == DisplayStyle.None;
            if (hidden) sb.Append(" (display: none)");
            sb.Append('\n');
            if (hidden) return;
            foreach (var c in children) c.Describe(sb, depth + 1);
        }

        internal virtual string DescribeSelf() => null;

        internal static string Num(float v) => v.ToString("0.###", CultureInfo.InvariantCulture);
        internal static string Quote(string s) => "\"" + s + "\"";
    }

    public class FocusController
    {
        readonly VisualElement root;
        internal VisualElement focused;
        internal FocusController(VisualElement root) { this.root = root; }

        /// <summary>The element last focused in this tree, while it is still in the tree.</summary>
        public VisualElement focusedElement
        {
            get
            {
                if (focused == null) return null;
                var r = focused;
                while (r.parent != null) r = r.parent;
                return r == root ? focused : null;
            }
        }
    }

    public struct UQueryBuilder<T> where T : VisualElement
    {
        readonly IEnumerable<T> items;
        internal UQueryBuilder(IEnumerable<T> items) { this.items = items; }
        public List<T> ToList() => items?.ToList() ?? new List<T>();
    }
}
