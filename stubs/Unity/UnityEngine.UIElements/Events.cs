// Stand-in for Unity's UnityEngine.UIElements events (EventBase, ClickEvent, ChangeEvent, pointer events) (engine stand-in written for this project, not Unity's code).
using System;

namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);

    public abstract class EventBase : IDisposable
    {
        public IEventHandler target { get; set; }
        public IEventHandler currentTarget { get; internal set; }
        internal virtual bool bubbles => true;

        public void Dispose()
        {
            target = null;
            currentTarget = null;
        }
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
        public static T GetPooled() => new T();
    }

    public sealed class ClickEvent : EventBase<ClickEvent> { }
    public sealed class PointerDownEvent : EventBase<PointerDownEvent> { }
    public sealed class PointerUpEvent : EventBase<PointerUpEvent> { }

    // Enter and leave are sent to each element the pointer enters or leaves; they do not bubble.
    public sealed class PointerEnterEvent : EventBase<PointerEnterEvent> { internal override bool bubbles => false; }
    public sealed class PointerLeaveEvent : EventBase<PointerLeaveEvent> { internal override bool bubbles => false; }

    public sealed class ChangeEvent<T> : EventBase<ChangeEvent<T>>
    {
        public T previousValue { get; private set; }
        public T newValue { get; private set; }

        public static ChangeEvent<T> GetPooled(T previousValue, T newValue)
        {
            var e = GetPooled();
            e.previousValue = previousValue;
            e.newValue = newValue;
            return e;
        }
    }
}
