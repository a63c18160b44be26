/// <summary>
/// None is a plain binding; Positive and Negative name the parts of a 1D composite.
/// </summary>
public enum BindingPart
{
    None,
    Positive,
    Negative
}
