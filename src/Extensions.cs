using UnityEngine;
using UnityEngine.UIElements;

public static class Extensions
{
    /// <summary>
    /// First descendant, depth first, whose name matches exactly; null when there is none.
    /// </summary>
    public static GameObject FindInChildrenByName(this GameObject parent, string name)
    {
        foreach (Transform child in parent.transform)
        {
            if (child.name == name) return child.gameObject;

            GameObject found = child.gameObject.FindInChildrenByName(name);
            if (found != null) return found;
        }
        return null;
    }

    public static bool IsVisible(this GameObject target) => VisibilityCheck.Instance.IsVisible(target);

    /// <summary>
    /// Plays the hover sound when the pointer enters the button; AudioManager limits how often.
    /// </summary>
    public static void Hover(this Button button)
    {
        button.RegisterCallback<PointerEnterEvent>(evt => AudioManager.Instance.PlayHover(UISoundType.ButtonHover));
    }
}
