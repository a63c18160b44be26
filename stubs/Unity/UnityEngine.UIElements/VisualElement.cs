// Stand-in for Unity's UnityEngine.UIElements.VisualElement tree, queries, focus and events (EventBase, ClickEvent, ChangeEvent, pointer events) (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);

    public interface IEventHandler { void SendEvent(EventBase e); }

    public abstract class EventBase
    {
        public IEventHandler target { get; set; }
        internal virtual bool bubbles => true;
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
        public static T GetPooled() => new T();
    }

    public sealed class ClickEvent : EventBase<ClickEvent> { }
    public sealed class PointerUpEvent : EventBase<PointerUpEvent> { }
    // Sent to each element the pointer enters; it does not bubble.
    public sealed class PointerEnterEvent : EventBase<PointerEnterEvent> { internal override bool bubbles => false; }

    public sealed class ChangeEvent<T> : EventBase<ChangeEvent<T>>
    {
        public T previousValue { get; private set; }
        public T newValue { get; private set; }
        public static ChangeEvent<T> GetPooled(T previousValue, T newValue) => new ChangeEvent<T> { previousValue = previousValue, newValue = newValue };
    }

    public class VisualElement : IEventHandler
    {
        readonly List<VisualElement> children = new List<VisualElement>();
        readonly List<string> classes = new List<string>();
        readonly Dictionary<Type, List<Delegate>> callbacks = new Dictionary<Type, List<Delegate>>();
        FocusController focus;

        public string name { get; set; } = "";
        public VisualElement parent { get; private set; }
        public IStyle style { get; } = new InlineStyle();

        public int childCount => children.Count;
        public VisualElement this[int index] => children[index];

        public void Add(VisualElement child)
        {
            child.RemoveFromHierarchy();
            child.parent = this;
            children.Add(child);
        }

        public void Remove(VisualElement child)
        {
            if (children.Remove(child)) child.parent = null;
        }

        public void Clear()
        {
            children.ForEach(c => c.parent = null);
            children.Clear();
        }

        internal void RemoveFromHierarchy() => parent?.Remove(this);

        VisualElement Root => parent?.Root ?? this;

        public void AddToClassList(string className) { if (!classes.Contains(className)) classes.Add(className); }
        public bool ClassListContains(string className) => classes.Contains(className);

        // The element itself, then its descendants, depth-first.
        IEnumerable<VisualElement> SelfAndDescendants() => children.ToList().SelectMany(c => c.SelfAndDescendants()).Prepend(this);

        IEnumerable<T> Matches<T>(string name, string className) where T : VisualElement
            => SelfAndDescendants().OfType<T>().Where(e => (string.IsNullOrEmpty(name) || e.name == name)
                                                          && (string.IsNullOrEmpty(className) || e.ClassListContains(className)));

        public T Q<T>(string name = null, string className = null) where T : VisualElement => Matches<T>(name, className).FirstOrDefault();
        public VisualElement Q(string name = null, string className = null) => Q<VisualElement>(name, className);
        public UQueryBuilder<T> Query<T>(string name = null, string className = null) where T : VisualElement
            => new UQueryBuilder<T>(Matches<T>(name, className));

        /// <summary>The focus of this element's tree (one per tree root, as one per panel in Unity).</summary>
        public FocusController focusController => Root.focus ??= new FocusController();
        public void Focus() => focusController.focused = this;

        /// <summary>Registering the same handler again has no effect.</summary>
        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase<TEventType>, new()
        {
            if (!callbacks.TryGetValue(typeof(TEventType), out var list)) callbacks[typeof(TEventType)] = list = new List<Delegate>();
            if (!list.Contains(callback)) list.Add(callback);
        }

        /// <summary>Runs the target's callbacks, then (for bubbling events) those of its ancestors, nearest first; an exception in one is logged.</summary>
        public void SendEvent(EventBase e)
        {
            e.target ??= this;
            for (var el = (VisualElement)e.target; el != null; el = e.bubbles ? el.parent : null)
            {
                if (el == e.target) el.AtTarget(e);
                foreach (var cb in el.callbacks.GetValueOrDefault(e.GetType())?.ToList() ?? new List<Delegate>())
                {
                    try { cb.DynamicInvoke(e); }
                    catch (System.Reflection.TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
                }
            }
        }

        /// <summary>The element's own reaction to an event sent to it, before its callbacks (Button raises clicked).</summary>
        internal virtual void AtTarget(EventBase e) { }

        /// <summary>Stand-in: sets a field's value from typed text (ChangeEvent fires), then releases the pointer (PointerUpEvent).</summary>
        public virtual void SetFromText(string text) => throw new InvalidOperationException($"{name} has no value to set.");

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
            if (name != "") sb.Append(" #").Append(name);
            if (DescribeSelf() is string own && own != "") sb.Append(' ').Append(own);
            foreach (var c in classes) sb.Append(" .").Append(c);
            if (style.opacity.keyword == StyleKeyword.Undefined && style.opacity.value < 1f) sb.Append(" opacity=").Append(Num(style.opacity.value));
            if (focusController.focusedElement == this) sb.Append(" [focused]");
            sb.Append('\n');
            foreach (var c in children) c.Describe(sb, depth + 1);
        }

        internal virtual string DescribeSelf() => null;

        internal static string Num(float v) => v.ToString("0.###", CultureInfo.InvariantCulture);
        internal static string Quote(string s) => "\"" + s + "\"";
    }

    public class FocusController
    {
        internal VisualElement focused;

        /// <summary>The element last focused in this tree, while it is still in the tree.</summary>
        public VisualElement focusedElement => focused?.focusController == this ? focused : null;
    }

    public struct UQueryBuilder<T> where T : VisualElement
    {
        readonly IEnumerable<T> items;
        internal UQueryBuilder(IEnumerable<T> items) { this.items = items; }
        public List<T> ToList() => items?.ToList() ?? new List<T>();
    }
}
