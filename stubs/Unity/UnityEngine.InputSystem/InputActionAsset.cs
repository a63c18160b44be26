// Stand-in for Unity's UnityEngine.InputSystem.InputActionAsset and its .inputactions JSON (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject, IEnumerable<InputAction>
    {
        [NonSerialized] internal readonly List<InputActionMap> mapList = new List<InputActionMap>();

        public IReadOnlyList<InputActionMap> actionMaps => mapList;

        /// <summary>Reads Unity's .inputactions JSON: {"name", "maps": [{"name", "id", "actions": [...], "bindings": [...]}], "controlSchemes"}.</summary>
        public static InputActionAsset FromJson(string json)
        {
            if (json == null) throw new ArgumentNullException(nameof(json));
            var asset = CreateInstance<InputActionAsset>();
            asset.LoadFromJson(json);
            return asset;
        }

        internal void LoadFromJson(string json)
        {
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            var root = doc.RootElement;
            Disable();
            mapList.Clear();
            name = Str(root, "name") ?? "";
            if (!root.TryGetProperty("maps", out var maps) || maps.ValueKind != JsonValueKind.Array) return;
            foreach (var m in maps.EnumerateArray())
            {
                var map = new InputActionMap { name = Str(m, "name") ?? "", id = Id(m) };
                if (m.TryGetProperty("actions", out var actions) && actions.ValueKind == JsonValueKind.Array)
                {
                    foreach (var a in actions.EnumerateArray())
                    {
                        map.actionList.Add(new InputAction
                        {
                            name = Str(a, "name") ?? "",
                            type = Enum.TryParse(Str(a, "type"), true, out InputActionType t) ? t : InputActionType.Value,
                            id = Id(a),
                            expectedControlType = Str(a, "expectedControlType") ?? "",
                            actionMap = map
                        });
                    }
                }
                var bindings = new List<InputBinding>();
                string compositeAction = null;
                if (m.TryGetProperty("bindings", out var bs) && bs.ValueKind == JsonValueKind.Array)
                {
                    foreach (var b in bs.EnumerateArray())
                    {
                        var binding = new InputBinding
                        {
                            name = Str(b, "name") ?? "",
                            id = Id(b),
                            path = Str(b, "path") ?? "",
                            groups = Str(b, "groups") ?? "",
                            action = Str(b, "action") ?? "",
                            isComposite = Bool(b, "isComposite"),
                            isPartOfComposite = Bool(b, "isPartOfComposite"),
                            map = map,
                            mapIndex = bindings.Count
                        };
                        // A composite's part without an action of its own belongs to the composite's action.
                        if (binding.isComposite) compositeAction = binding.action;
                        else if (binding.isPartOfComposite && binding.action == "") binding.action = compositeAction ?? "";
                        bindings.Add(binding);
                    }
                }
                map.bindingArray = bindings.ToArray();
                for (int i = 0; i < map.bindingArray.Length; i++)
                {
                    var target = map.actionList.FirstOrDefault(a => NamesAction(map.bindingArray[i].action, a));
                    target?.bindingIndices.Add(i);
                }
                mapList.Add(map);
            }
        }

        static bool NamesAction(string reference, InputAction action)
        {
            if (string.IsNullOrEmpty(reference)) return false;
            if (string.Equals(reference, action.name, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(reference, action.ToString(), StringComparison.OrdinalIgnoreCase)) return true;
            return Guid.TryParse(reference, out var g) && g == action.id;
        }

        static string Str(JsonElement e, string key)
            => e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        static bool Bool(JsonElement e, string key)
            => e.TryGetProperty(key, out var v) && (v.ValueKind == JsonValueKind.True
               || (v.ValueKind == JsonValueKind.String && bool.TryParse(v.GetString(), out var b) && b));

        // Unity gives an element without an id a new one.
        static Guid Id(JsonElement e) => Guid.TryParse(Str(e, "id"), out var g) ? g : Guid.NewGuid();

        /// <summary>Finds an action by "Map/Action", by name (first map first) or by id; case-insensitive.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null) throw new ArgumentNullException(nameof(actionNameOrId));
            InputAction found = null;
            int slash = actionNameOrId.IndexOf('/');
            if (slash >= 0)
            {
                var map = FindActionMap(actionNameOrId.Substring(0, slash));
                string actionName = actionNameOrId.Substring(slash + 1);
                found = map?.actionList.FirstOrDefault(a => string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase));
            }
            found ??= this.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (found == null && Guid.TryParse(actionNameOrId, out var id)) found = this.FirstOrDefault(a => a.id == id);
            if (found == null && throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in '{this}'", nameof(actionNameOrId));
            return found;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            if (nameOrId == null) throw new ArgumentNullException(nameof(nameOrId));
            var found = mapList.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase))
                        ?? (Guid.TryParse(nameOrId, out var id) ? mapList.FirstOrDefault(m => m.id == id) : null);
            if (found == null && throwIfNotFound)
                throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{this}'", nameof(nameOrId));
            return found;
        }

        public void Enable() { foreach (var m in mapList) m.Enable(); }
        public void Disable() { foreach (var m in mapList) m.Disable(); }
        public void RemoveAllBindingOverrides() { foreach (var m in mapList) m.RemoveAllBindingOverrides(); }

        public IEnumerator<InputAction> GetEnumerator() => mapList.SelectMany(m => m.actionList).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
