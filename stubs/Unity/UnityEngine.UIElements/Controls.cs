// Stand-in for Unity's UnityEngine.UIElements controls (TextElement, Label, Button, BaseField, Toggle, Slider, SliderInt, DropdownField, ProgressBar) (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.UIElements
{
    public class TextElement : VisualElement
    {
        public virtual string text { get; set; } = "";
        internal override string DescribeSelf() => string.IsNullOrEmpty(text) ? null : Quote(text);
    }

    public class Label : TextElement
    {
        public Label() { }
        public Label(string text) { this.text = text ?? ""; }
    }

    public class Button : TextElement
    {
        /// <summary>Raised when the button is clicked (a ClickEvent sent to it), before its ClickEvent callbacks.</summary>
        public event Action clicked;

        public Button() { }
        public Button(Action clickEvent) { clicked += clickEvent; }

        internal override void AtTarget(EventBase e)
        {
            if (!(e is ClickEvent) || clicked == null) return;
            try { clicked(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        /// <summary>Stand-in for a mouse click: the pointer enters the button, then the click.</summary>
        public void Click()
        {
            using (var enter = PointerEnterEvent.GetPooled()) { enter.target = this; SendEvent(enter); }
            using (var click = ClickEvent.GetPooled()) { click.target = this; SendEvent(click); }
        }
    }

    public interface INotifyValueChanged<T>
    {
        T value { get; set; }
        void SetValueWithoutNotify(T newValue);
    }

    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (!(control is VisualElement element)) return false;
            element.RegisterCallback(callback);
            return true;
        }
    }

    public abstract class BaseField<TValueType> : VisualElement, INotifyValueChanged<TValueType>
    {
        TValueType m_Value;

        public string label { get; set; }

        /// <summary>Setting a different value sends a ChangeEvent (previous and new value) to the field, which bubbles up.</summary>
        public virtual TValueType value
        {
            get => m_Value;
            set
            {
                var next = Coerce(value);
                if (EqualityComparer<TValueType>.Default.Equals(m_Value, next)) return;
                var previous = m_Value;
                SetValueWithoutNotify(next);
                using (var e = ChangeEvent<TValueType>.GetPooled(previous, m_Value)) { e.target = this; SendEvent(e); }
            }
        }

        public virtual void SetValueWithoutNotify(TValueType newValue) => m_Value = Coerce(newValue);

        internal virtual TValueType Coerce(TValueType v) => v;

        internal virtual TValueType Parse(string text)
        {
            try { return (TValueType)Convert.ChangeType(text, typeof(TValueType), CultureInfo.InvariantCulture); }
            catch (FormatException) { throw new FormatException($"'{text}' is not a {typeof(TValueType).Name} for {GetType().Name} '{name}'."); }
        }

        public override void SetFromText(string text)
        {
            value = Parse(text.Trim());
            using (var up = PointerUpEvent.GetPooled()) { up.target = this; SendEvent(up); }
        }

        internal virtual string DescribeValue() => m_Value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : Quote(m_Value?.ToString());

        internal override string DescribeSelf()
            => (string.IsNullOrEmpty(label) ? "" : "label=" + Quote(label) + " ") + "value=" + DescribeValue();
    }

    public class Toggle : BaseField<bool>
    {
        internal override bool Parse(string text)
        {
            switch (text.ToLowerInvariant())
            {
                case "true": case "on": case "1": case "yes": return true;
                case "false": case "off": case "0": case "no": return false;
                default: throw new FormatException($"'{text}' is not on/off for Toggle '{name}'.");
            }
        }
        internal override string DescribeValue() => value ? "on" : "off";
    }

    public abstract class BaseSlider<TValueType> : BaseField<TValueType> where TValueType : IComparable<TValueType>
    {
        TValueType m_Low, m_High;

        protected BaseSlider(TValueType low, TValueType high) { m_Low = low; m_High = high; SetValueWithoutNotify(value); }

        public TValueType lowValue { get => m_Low; set { m_Low = value; SetValueWithoutNotify(this.value); } }
        public TValueType highValue { get => m_High; set { m_High = value; SetValueWithoutNotify(this.value); } }

        // The value stays within the range (either way round, as an inverted slider).
        internal override TValueType Coerce(TValueType v)
        {
            TValueType min = m_Low.CompareTo(m_High) <= 0 ? m_Low : m_High;
            TValueType max = m_Low.CompareTo(m_High) <= 0 ? m_High : m_Low;
            return v.CompareTo(min) < 0 ? min : v.CompareTo(max) > 0 ? max : v;
        }

        internal override string DescribeSelf()
            => base.DescribeSelf() + " (" + Format(m_Low) + ".." + Format(m_High) + ")";

        static string Format(TValueType v) => v is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : v.ToString();
    }

    public class Slider : BaseSlider<float>
    {
        public Slider() : base(0f, 10f) { }
        internal override string DescribeValue() => Num(value);
    }

    public class SliderInt : BaseSlider<int>
    {
        public SliderInt() : base(0, 10) { }
    }

    public class DropdownField : BaseField<string>
    {
        public List<string> choices { get; set; } = new List<string>();

        public int index
        {
            get => choices == null || value == null ? -1 : choices.IndexOf(value);
            set => this.value = choices != null && value >= 0 && value < choices.Count ? choices[value] : null;
        }

        // Typed text picks one of the choices (case does not matter).
        internal override string Parse(string text)
        {
            var match = choices?.FirstOrDefault(c => string.Equals(c, text, StringComparison.OrdinalIgnoreCase));
            if (match == null)
                throw new ArgumentException($"'{text}' is not a choice of DropdownField '{name}': {string.Join(", ", choices ?? new List<string>())}");
            return match;
        }

        internal override string DescribeSelf()
            => base.DescribeSelf() + " choices=[" + string.Join(" | ", choices ?? new List<string>()) + "]";
    }

    public class ProgressBar : VisualElement, INotifyValueChanged<float>
    {
        readonly VisualElement progress = new VisualElement();
        readonly Label titleLabel = new Label();
        float m_Value, m_Low, m_High = 100f;

        public ProgressBar()
        {
            var background = new VisualElement();
            background.AddToClassList("unity-progress-bar__background");
            progress.AddToClassList("unity-progress-bar__progress");
            titleLabel.AddToClassList("unity-progress-bar__title");
            background.Add(progress);
            Add(background);
            Add(titleLabel);
            UpdateFill();
        }

        public string title { get => titleLabel.text; set => titleLabel.text = value ?? ""; }
        public float lowValue { get => m_Low; set { m_Low = value; UpdateFill(); } }
        public float highValue { get => m_High; set { m_High = value; UpdateFill(); } }

        public float value
        {
            get => m_Value;
            set
            {
                if (m_Value == value) return;
                float previous = m_Value;
                SetValueWithoutNotify(value);
                using (var e = ChangeEvent<float>.GetPooled(previous, value)) { e.target = this; SendEvent(e); }
            }
        }

        public void SetValueWithoutNotify(float newValue) { m_Value = newValue; UpdateFill(); }

        // The inner progress element's width shows the value's share of the range.
        void UpdateFill()
        {
            float span = m_High - m_Low;
            float share = span == 0f ? 0f : Mathf.Clamp01((m_Value - m_Low) / span);
            progress.style.width = Length.Percent(share * 100f);
        }

        internal override string DescribeSelf()
            => "value=" + Num(m_Value) + " (" + Num(m_Low) + ".." + Num(m_High) + ")";
    }
}
