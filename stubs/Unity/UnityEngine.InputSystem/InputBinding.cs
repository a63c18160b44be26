// Stand-in for Unity's UnityEngine.InputSystem.InputBinding (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        public string name;
        public Guid id;
        public string path;
        public string overridePath;
        public string groups;
        public string action;
        public bool isComposite;
        public bool isPartOfComposite;

        // Where the binding sits in its map, so a composite can name its parts (unset for hand-made bindings).
        internal InputActionMap map;
        internal int mapIndex;

        public InputBinding(string path) : this() { this.path = path; }

        public string effectivePath => overridePath ?? path;

        /// <summary>True when every field set in this mask (path, name, groups, id) matches the binding.</summary>
        internal bool Matches(in InputBinding binding)
        {
            if (path != null && !ListsShareElement(path, binding.path)) return false;
            if (name != null && !ListsShareElement(name, binding.name)) return false;
            if (groups != null && !ListsShareElement(groups, binding.groups)) return false;
            if (id != Guid.Empty && id != binding.id) return false;
            return true;
        }

        static bool ListsShareElement(string a, string b)
        {
            if (b == null) return false;
            var left = a.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var right = b.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (left.Length == 0 && right.Length == 0) return true;
            return left.Any(l => right.Contains(l, StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>A readable name of the effective path ("&lt;Keyboard&gt;/leftShift" gives "Left Shift"); a composite joins its parts with "/".</summary>
        public string ToDisplayString()
        {
            if (isComposite && map != null)
            {
                var parts = new List<string>();
                var all = map.bindingArray;
                for (int i = mapIndex + 1; i < all.Length && all[i].isPartOfComposite; i++)
                    parts.Add(all[i].ToDisplayString());
                if (parts.Count > 0) return string.Join("/", parts);
            }
            return DisplayNameOfPath(effectivePath);
        }

        internal static string DisplayNameOfPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return "";
            string p = path.Trim();
            int paren = p.IndexOf('(');
            if (paren > 0) p = p.Substring(0, paren);
            var segments = p.Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
            // The device part ("<Keyboard>" or "Keyboard" in "/Keyboard/k") is left out when a control follows it.
            if (segments.Count > 1) segments.RemoveAt(0);
            return string.Join(" ", segments.Select(s => Humanize(s.Trim('<', '>', '{', '}'))));
        }

        static string Humanize(string word)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < word.Length; i++)
            {
                char c = word[i];
                if (i > 0 && char.IsUpper(c) && char.IsLower(word[i - 1])) sb.Append(' ');
                sb.Append(sb.Length == 0 || sb[sb.Length - 1] == ' ' ? char.ToUpperInvariant(c) : c);
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            string p = effectivePath ?? "";
            return string.IsNullOrEmpty(action) ? p : action + ":" + p;
        }
    }
}
