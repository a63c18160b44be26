// Stand-in for Unity's UnityEngine.UIElements.UIDocument and PanelSettings (engine stand-in written for this project, not Unity's code).
using System;

namespace UnityEngine.UIElements
{
    public class PanelSettings : ScriptableObject
    {
        public RenderTexture targetTexture;
    }

    /// <summary>
    /// Builds a fresh tree from its view each time it is enabled (no elements or callbacks survive a re-enable). When
    /// disabled, the tree is taken out of wherever it was shown but keeps its elements (as Unity's does), so OnDisable
    /// code can still query it. A script that runs before the document's OnEnable gets the tree built on first access.
    /// </summary>
    public sealed class UIDocument : MonoBehaviour
    {
        public VisualTreeAsset visualTreeAsset;
        public PanelSettings panelSettings;

        [NonSerialized] TemplateContainer root;
        [NonSerialized] bool built;

        public VisualElement rootVisualElement
        {
            get
            {
                if (!built && isActiveAndEnabled) Build();
                return root ??= NewRoot();
            }
        }

        TemplateContainer NewRoot()
        {
            var r = new TemplateContainer { name = gameObject.name + "-container" };
            r.AddToClassList("unity-ui-document__root");
            return r;
        }

        void Build()
        {
            root?.RemoveFromHierarchy();
            root = NewRoot();
            visualTreeAsset?.CloneTree(root);
            built = true;
        }

        void OnEnable()
        {
            if (!built) Build();
        }

        void OnDisable()
        {
            root?.RemoveFromHierarchy();
            built = false;
        }
    }
}
