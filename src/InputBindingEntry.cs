using System;

/// <summary>
/// One rebindable entry of the control options: the action, its shown name and, for composites, the
/// part.
/// </summary>
[Serializable]
public class InputBindingEntry
{
    public string actionName;
    public string displayName;
    public BindingPart bindingPart;
}
