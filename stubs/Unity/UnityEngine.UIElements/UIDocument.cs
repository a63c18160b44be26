// Stand-in for Unity's UnityEngine.UIElements.UIDocument, PanelSettings, TemplateContainer and VisualTreeAsset (a view loaded from a UXML file) (engine stand-in written for this project, not Unity's code).
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public class PanelSettings : ScriptableObject
    {
        public RenderTexture targetTexture;
    }

    public class TemplateContainer : VisualElement { }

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
                if (!built && isActiveAndEnabled) OnEnable();
                return root ??= NewRoot();
            }
        }

        TemplateContainer NewRoot()
        {
            var r = new TemplateContainer { name = gameObject.name + "-container" };
            r.AddToClassList("unity-ui-document__root");
            return r;
        }

        void OnEnable()
        {
            if (built) return;
            root?.RemoveFromHierarchy();
            root = NewRoot();
            visualTreeAsset?.CloneTree(root);
            built = true;
        }

        void OnDisable()
        {
            root?.RemoveFromHierarchy();
            built = false;
        }
    }

    public class VisualTreeAsset : ScriptableObject
    {
        XElement uxml;

        /// <summary>Stand-in loader: reads a UXML file; unknown elements or bad values fail here.</summary>
        public static VisualTreeAsset FromFile(string path)
        {
            var asset = CreateInstance<VisualTreeAsset>();
            asset.name = Path.GetFileNameWithoutExtension(path);
            asset.uxml = XDocument.Load(path).Root;
            asset.CloneTree(new TemplateContainer());
            return asset;
        }

        /// <summary>Adds a fresh tree of new elements to the target.</summary>
        public void CloneTree(VisualElement target)
        {
            foreach (var x in uxml.Elements())
                if (Build(x) is VisualElement e) target.Add(e);
        }

        static VisualElement Build(XElement x)
        {
            string A(string n) => (string)x.Attribute(n);
            float F(string n, float v) => A(n) is string s ? float.Parse(s, CultureInfo.InvariantCulture) : v;
            VisualElement e = x.Name.LocalName switch
            {
                "Style" => null, // style sheets are not applied by the stand-in
                "VisualElement" => new VisualElement(),
                "Label" => new Label(A("text") ?? ""),
                "Button" => new Button { text = A("text") ?? "" },
                "Toggle" => new Toggle { label = A("label") },
                "Slider" => new Slider { label = A("label"), lowValue = F("low-value", 0f), highValue = F("high-value", 10f) },
                "SliderInt" => new SliderInt { label = A("label"), lowValue = (int)F("low-value", 0f), highValue = (int)F("high-value", 10f) },
                "DropdownField" => new DropdownField { label = A("label") },
                "ProgressBar" => new ProgressBar { lowValue = F("low-value", 0f), highValue = F("high-value", 100f) },
                var n => throw new InvalidDataException($"unsupported UXML element <{n}>.")
            };
            if (e == null) return null;
            e.name = A("name") ?? "";
            foreach (var c in (A("class") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries)) e.AddToClassList(c);
            switch (e)
            {
                case Toggle t: t.SetValueWithoutNotify(A("value") is string on && bool.Parse(on)); break;
                case Slider s: s.SetValueWithoutNotify(F("value", 0f)); break;
                case SliderInt s: s.SetValueWithoutNotify((int)F("value", 0f)); break;
                case DropdownField d: d.SetValueWithoutNotify(A("value")); break;
                case ProgressBar p: p.SetValueWithoutNotify(F("value", 0f)); break;
            }
            foreach (var child in x.Elements())
                if (Build(child) is VisualElement c) e.Add(c);
            return e;
        }
    }
}
