// Stand-in for Unity's UnityEngine.UIElements.VisualTreeAsset and TemplateContainer: a view loaded from a UXML file (engine stand-in written for this project, not Unity's code).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public class TemplateContainer : VisualElement { }

    public class VisualTreeAsset : ScriptableObject
    {
        XElement uxml;

        /// <summary>Stand-in loader: reads a UXML file (root ui:UXML); unknown elements or bad values fail here.</summary>
        public static VisualTreeAsset FromFile(string path)
        {
            var asset = CreateInstance<VisualTreeAsset>();
            asset.name = Path.GetFileNameWithoutExtension(path);
            try
            {
                asset.uxml = XDocument.Load(path).Root;
                if (asset.uxml == null || asset.uxml.Name.LocalName != "UXML") throw new InvalidDataException("the root element must be UXML.");
                asset.CloneTree(new TemplateContainer());
            }
            catch (Exception e) when (!(e is IOException))
            {
                throw new InvalidDataException($"{path}: {e.Message}", e);
            }
            return asset;
        }

        /// <summary>A fresh tree of new elements each call.</summary>
        public TemplateContainer Instantiate()
        {
            var container = new TemplateContainer();
            CloneTree(container);
            return container;
        }

        public void CloneTree(VisualElement target)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            if (uxml == null) return;
            foreach (var x in uxml.Elements())
            {
                var e = Build(x);
                if (e != null) target.Add(e);
            }
        }

        static VisualElement Build(XElement x)
        {
            VisualElement e;
            switch (x.Name.LocalName)
            {
                case "Style": return null; // style sheets are not applied by the stand-in
                case "VisualElement": e = new VisualElement(); break;
                case "Label": e = new Label(); break;
                case "Button": e = new Button(); break;
                case "Toggle": e = new Toggle(); break;
                case "Slider": e = new Slider(); break;
                case "SliderInt": e = new SliderInt(); break;
                case "DropdownField": e = new DropdownField(); break;
                case "ProgressBar": e = new ProgressBar(); break;
                default: throw new InvalidDataException($"unsupported UXML element <{x.Name.LocalName}>.");
            }
            string A(string n) => (string)x.Attribute(n);
            e.name = A("name") ?? "";
            foreach (var c in (A("class") ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) e.AddToClassList(c);
            if (e is TextElement t && A("text") != null) t.text = A("text");
            switch (e)
            {
                case Toggle tg:
                    tg.label = A("label");
                    if (A("value") != null) tg.SetValueWithoutNotify(bool.Parse(A("value")));
                    break;
                case Slider s:
                    s.label = A("label");
                    if (A("low-value") != null) s.lowValue = F(A("low-value"));
                    if (A("high-value") != null) s.highValue = F(A("high-value"));
                    if (A("value") != null) s.SetValueWithoutNotify(F(A("value")));
                    break;
                case SliderInt si:
                    si.label = A("label");
                    if (A("low-value") != null) si.lowValue = int.Parse(A("low-value"), CultureInfo.InvariantCulture);
                    if (A("high-value") != null) si.highValue = int.Parse(A("high-value"), CultureInfo.InvariantCulture);
                    if (A("value") != null) si.SetValueWithoutNotify(int.Parse(A("value"), CultureInfo.InvariantCulture));
                    break;
                case DropdownField d:
                    d.label = A("label");
                    if (A("choices") != null) d.choices = A("choices").Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToList();
                    if (A("index") != null) d.SetValueWithoutNotify(d.choices.ElementAtOrDefault(int.Parse(A("index"), CultureInfo.InvariantCulture)));
                    if (A("value") != null) d.SetValueWithoutNotify(A("value"));
                    break;
                case ProgressBar p:
                    if (A("low-value") != null) p.lowValue = F(A("low-value"));
                    if (A("high-value") != null) p.highValue = F(A("high-value"));
                    if (A("value") != null) p.SetValueWithoutNotify(F(A("value")));
                    if (A("title") != null) p.title = A("title");
                    break;
            }
            foreach (var child in x.Elements())
            {
                var c = Build(child);
                if (c != null) e.Add(c);
            }
            return e;
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    }
}
