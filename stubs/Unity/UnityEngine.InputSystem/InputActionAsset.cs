// Stand-in for Unity's UnityEngine.InputSystem.InputActionAsset (read from .inputactions JSON) and InputActionMap (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap
    {
        internal readonly List<InputAction> actions = new List<InputAction>();
        internal InputBinding[] bindingArray;

        public string name { get; internal set; }
        public override string ToString() => name;
    }

    public class InputActionAsset : ScriptableObject, IEnumerable<InputAction>
    {
        [NonSerialized] readonly List<InputActionMap> maps = new List<InputActionMap>();

        /// <summary>Reads Unity's .inputactions JSON: {"name", "maps": [{"name", "actions": [{"name", "type"}], "bindings": [...]}]}.</summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            using var doc = JsonDocument.Parse(json);
            asset.name = Str(doc.RootElement, "name");
            foreach (var m in doc.RootElement.GetProperty("maps").EnumerateArray())
            {
                var map = new InputActionMap { name = Str(m, "name") };
                foreach (var a in m.GetProperty("actions").EnumerateArray())
                    map.actions.Add(new InputAction
                    {
                        name = Str(a, "name"),
                        type = Enum.TryParse(Str(a, "type"), out InputActionType t) ? t : InputActionType.Value,
                        actionMap = map
                    });
                map.bindingArray = m.GetProperty("bindings").EnumerateArray().Select((b, i) => new InputBinding
                {
                    name = Str(b, "name"), path = Str(b, "path"), groups = Str(b, "groups"), action = Str(b, "action"),
                    isComposite = Bool(b, "isComposite"), isPartOfComposite = Bool(b, "isPartOfComposite"),
                    map = map, mapIndex = i
                }).ToArray();
                for (int i = 0; i < map.bindingArray.Length; i++)
                    map.actions.FirstOrDefault(a => a.name == map.bindingArray[i].action)?.bindingIndices.Add(i);
                asset.maps.Add(map);
            }
            return asset;
        }

        static string Str(JsonElement e, string key) => e.TryGetProperty(key, out var v) ? v.GetString() : "";
        static bool Bool(JsonElement e, string key) => e.TryGetProperty(key, out var v) && v.GetBoolean();

        /// <summary>Finds an action by name or by "Map/Action".</summary>
        public InputAction FindAction(string actionName) => this.FirstOrDefault(a => a.name == actionName || a.ToString() == actionName);

        public void Enable() { foreach (var a in this) a.Enable(); }
        public void Disable() { foreach (var a in this) a.Disable(); }
        /// <summary>
        /// Only the override path of each binding is cleared in this stub, while Unity's
        /// RemoveAllBindingOverrides also drops the interaction and processor overrides.
        /// </summary>
        public void RemoveAllBindingOverrides() { foreach (var m in maps) for (int i = 0; i < m.bindingArray.Length; i++) m.bindingArray[i].overridePath = null; }

        public IEnumerator<InputAction> GetEnumerator() => maps.SelectMany(m => m.actions).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
