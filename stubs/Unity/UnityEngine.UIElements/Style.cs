// Stand-in for Unity's UnityEngine.UIElements inline style values (IStyle, StyleFloat, StyleColor, StyleLength, StyleEnum, Length) (engine stand-in written for this project, not Unity's code).
namespace UnityEngine.UIElements
{
    public enum StyleKeyword { Undefined, Null, Auto, None, Initial }
    public enum LengthUnit { Pixel, Percent }
    public enum FlexDirection { Column, ColumnReverse, Row, RowReverse }
    public enum Justify { FlexStart, Center, FlexEnd, SpaceBetween, SpaceAround, SpaceEvenly }

    /// <summary>
    /// Unlike Unity's Length, this one has no constructor and no conversion from a float, so a
    /// pixel length has to be written through its fields.
    /// </summary>
    public struct Length
    {
        public float value;
        public LengthUnit unit;
        public static Length Percent(float value) => new Length { value = value, unit = LengthUnit.Percent };
    }

    // A style value is either a value (keyword Undefined) or a keyword; an unset inline value is StyleKeyword.Null.
    public struct StyleFloat
    {
        public float value;
        public StyleKeyword keyword;
        public static implicit operator StyleFloat(float v) => new StyleFloat { value = v };
        public static implicit operator StyleFloat(StyleKeyword k) => new StyleFloat { keyword = k };
    }

    public struct StyleColor
    {
        public Color value;
        public StyleKeyword keyword;
        public static implicit operator StyleColor(Color v) => new StyleColor { value = v };
        public static implicit operator StyleColor(StyleKeyword k) => new StyleColor { keyword = k };
    }

    public struct StyleLength
    {
        public Length value;
        public StyleKeyword keyword;
        public static implicit operator StyleLength(Length v) => new StyleLength { value = v };
        public static implicit operator StyleLength(StyleKeyword k) => new StyleLength { keyword = k };
    }

    public struct StyleEnum<T> where T : struct, System.IConvertible
    {
        public T value;
        public StyleKeyword keyword;
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T> { value = v };
        public static implicit operator StyleEnum<T>(StyleKeyword k) => new StyleEnum<T> { keyword = k };
    }

    public interface IStyle
    {
        StyleFloat opacity { get; set; }
        StyleColor backgroundColor { get; set; }
        StyleEnum<FlexDirection> flexDirection { get; set; }
        StyleEnum<Justify> justifyContent { get; set; }
        StyleLength width { get; set; }
    }

    internal sealed class InlineStyle : IStyle
    {
        public StyleFloat opacity { get; set; } = StyleKeyword.Null;
        public StyleColor backgroundColor { get; set; } = StyleKeyword.Null;
        public StyleEnum<FlexDirection> flexDirection { get; set; } = StyleKeyword.Null;
        public StyleEnum<Justify> justifyContent { get; set; } = StyleKeyword.Null;
        public StyleLength width { get; set; } = StyleKeyword.Null;
    }
}
