// Stand-in for Unity's UnityEngine.UIElements controls (TextElement, Label, Button, BaseField, Toggle, Slider, SliderInt, DropdownField, ProgressBar) (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.UIElements
{
    public class TextElement : VisualElement
    {
        public string text { get; set; } = "";
        internal override string DescribeSelf() => string.IsNullOrEmpty(text) ? null : Quote(text);
    }

    public class Label : TextElement
    {
        public Label(string text = "") { this.text = text; }
    }

    public class Button : TextElement
    {
        /// <summary>Raised when the button is clicked (a ClickEvent sent to it), before its ClickEvent callbacks.</summary>
        public event Action clicked;

        internal override void AtTarget(EventBase e)
        {
            try { if (e is ClickEvent) clicked?.Invoke(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        /// <summary>Stand-in for a mouse click: the pointer enters the button, then the click.</summary>
        public void Click()
        {
            SendEvent(PointerEnterEvent.GetPooled());
            SendEvent(ClickEvent.GetPooled());
        }
    }

    public interface INotifyValueChanged<T>
    {
        T value { get; set; }
        void SetValueWithoutNotify(T newValue);
    }

    public static class INotifyValueChangedExtensions
    {
        /// <summary>
        /// If the control is not a VisualElement, the cast throws here, whereas Unity's version
        /// returns false without registering.
        /// </summary>
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            ((VisualElement)control).RegisterCallback(callback);
            return true;
        }
    }

    public abstract class BaseField<TValueType> : VisualElement, INotifyValueChanged<TValueType>
    {
        TValueType m_Value;

        public string label { get; set; }

        /// <summary>Setting a different value sends a ChangeEvent (previous and new value) to the field, which bubbles up.</summary>
        public TValueType value
        {
            get => m_Value;
            set
            {
                var previous = m_Value;
                SetValueWithoutNotify(value);
                // The ChangeEvent is sent even when the field is in no panel, whereas Unity's
                // BaseField sends it only while the field is attached to a panel and otherwise
                // just sets the value.
                if (!EqualityComparer<TValueType>.Default.Equals(previous, m_Value)) SendEvent(ChangeEvent<TValueType>.GetPooled(previous, m_Value));
            }
        }

        public void SetValueWithoutNotify(TValueType newValue) => m_Value = Coerce(newValue);

        internal virtual TValueType Coerce(TValueType v) => v;

        internal virtual TValueType Parse(string text) => (TValueType)Convert.ChangeType(text, typeof(TValueType), CultureInfo.InvariantCulture);

        public override void SetFromText(string text)
        {
            value = Parse(text.Trim());
            SendEvent(PointerUpEvent.GetPooled());
        }

        internal virtual string DescribeValue() => Quote(m_Value?.ToString());

        internal override string DescribeSelf() => (string.IsNullOrEmpty(label) ? "" : $"label={Quote(label)} ") + "value=" + DescribeValue();
    }

    public class Toggle : BaseField<bool>
    {
        internal override bool Parse(string text) => text == "on" || text != "off" && bool.Parse(text);
        internal override string DescribeValue() => value ? "on" : "off";
    }

    /// <summary>The value stays within the range.</summary>
    public abstract class BaseSlider<TValueType> : BaseField<TValueType> where TValueType : IComparable<TValueType>, IFormattable
    {
        TValueType m_Low, m_High;

        protected BaseSlider(TValueType high) { m_High = high; }

        public TValueType lowValue { get => m_Low; set { m_Low = value; SetValueWithoutNotify(this.value); } }
        public TValueType highValue { get => m_High; set { m_High = value; SetValueWithoutNotify(this.value); } }

        internal override TValueType Coerce(TValueType v) => v.CompareTo(m_Low) < 0 ? m_Low : v.CompareTo(m_High) > 0 ? m_High : v;

        static string Format(TValueType v) => v is float f ? Num(f) : v.ToString(null, CultureInfo.InvariantCulture);
        internal override string DescribeValue() => Format(value);
        internal override string DescribeSelf() => $"{base.DescribeSelf()} ({Format(m_Low)}..{Format(m_High)})";
    }

    public class Slider : BaseSlider<float> { public Slider() : base(10f) { } }

    public class SliderInt : BaseSlider<int> { public SliderInt() : base(10) { } }

    public class DropdownField : BaseField<string>
    {
        public List<string> choices { get; set; } = new List<string>();

        // Typed text picks one of the choices (case does not matter).
        internal override string Parse(string text)
            => choices.FirstOrDefault(c => string.Equals(c, text, StringComparison.OrdinalIgnoreCase))
               ?? throw new ArgumentException($"'{text}' is not one of {string.Join(", ", choices)}");

        internal override string DescribeSelf() => $"{base.DescribeSelf()} choices=[{string.Join(" | ", choices)}]";
    }

    /// <summary>The inner unity-progress-bar__progress element's width shows the value's share of the range.</summary>
    public class ProgressBar : VisualElement, INotifyValueChanged<float>
    {
        readonly VisualElement progress = new VisualElement();
        float m_Value, m_Low, m_High = 100f;

        public ProgressBar()
        {
            var background = new VisualElement();
            background.AddToClassList("unity-progress-bar__background");
            progress.AddToClassList("unity-progress-bar__progress");
            background.Add(progress);
            Add(background);
            var title = new Label();
            title.AddToClassList("unity-progress-bar__title");
            Add(title);
            SetValueWithoutNotify(0f);
        }

        public float lowValue { get => m_Low; set { m_Low = value; SetValueWithoutNotify(m_Value); } }
        public float highValue { get => m_High; set { m_High = value; SetValueWithoutNotify(m_Value); } }

        public float value
        {
            get => m_Value;
            set
            {
                float previous = m_Value;
                SetValueWithoutNotify(value);
                // The ChangeEvent is sent whether or not the bar is in a panel, whereas Unity's
                // progress bar sends it only while attached to a panel.
                if (previous != value) SendEvent(ChangeEvent<float>.GetPooled(previous, value));
            }
        }

        public void SetValueWithoutNotify(float newValue)
        {
            m_Value = newValue;
            progress.style.width = Length.Percent(m_High == m_Low ? 0f : Mathf.Clamp01((m_Value - m_Low) / (m_High - m_Low)) * 100f);
        }

        internal override string DescribeSelf() => $"value={Num(m_Value)} ({Num(m_Low)}..{Num(m_High)})";
    }
}
