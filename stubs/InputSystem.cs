// Stand-in for Unity's Input System package: PlayerInput in "Send Messages" mode, InputValue, InputActionAsset
// read from the project's .inputactions file. No devices: the host uses an action with Host.Send.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.InputSystem;

namespace UnityEngine.InputSystem
{
    public class InputActionMap
    {
        public string name { get; internal set; }
        internal List<string> actions = new List<string>();
    }

    public class InputActionAsset : ScriptableObject
    {
        internal List<InputActionMap> maps = new List<InputActionMap>();
        /// <summary>
        /// This matches the exact name only. Unity's FindActionMap also accepts a map's id and
        /// ignores case in names.
        /// </summary>
        public InputActionMap FindActionMap(string nameOrId) => maps.FirstOrDefault(m => m.name == nameOrId);

        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            var root = JsonDocument.Parse(json).RootElement;
            if (root.TryGetProperty("name", out var n)) asset.name = n.GetString();
            // Only map and action names are read. The bindings, control schemes and ids that Unity
            // loads from the same JSON are ignored.
            foreach (var map in root.GetProperty("maps").EnumerateArray())
                asset.maps.Add(new InputActionMap
                {
                    name = map.GetProperty("name").GetString(),
                    actions = map.GetProperty("actions").EnumerateArray().Select(a => a.GetProperty("name").GetString()).ToList()
                });
            return asset;
        }
    }

    public class InputValue
    {
        internal object value;
        public T Get<T>() => value == null ? (typeof(T) == typeof(float) ? (T)(object)1f : default) : (T)value;
    }

    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions;
        public string defaultActionMap;
        public InputActionMap currentActionMap { get; private set; }

        void OnEnable()
        {
            if (currentActionMap == null && actions != null)
                currentActionMap = actions.FindActionMap(defaultActionMap) ?? actions.maps.FirstOrDefault();
        }

        public void SwitchCurrentActionMap(string mapNameOrId) => currentActionMap = actions.FindActionMap(mapNameOrId);
    }
}

namespace UnityStandIn
{
    public static partial class Host
    {
        public static void Send(PlayerInput input, string action, object value = null)
        {
            if (input.isActiveAndEnabled && input.currentActionMap != null && input.currentActionMap.actions.Contains(action))
                input.gameObject.SendMessage("On" + action, new InputValue { value = value });
        }
    }
}
