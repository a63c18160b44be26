// Stand-in for Unity's UnityEngine.InputSystem.PlayerInput component and its per-action UnityEvents (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.InputSystem
{
    public enum PlayerNotifications { SendMessages, BroadcastMessages, InvokeUnityEvents, InvokeCSharpEvents }

    public class PlayerInput : MonoBehaviour
    {
        [Serializable]
        public class ActionEvent : UnityEvent<InputAction.CallbackContext>
        {
            [SerializeField] string m_ActionId;
            [SerializeField] string m_ActionName;

            public ActionEvent() { }
            public ActionEvent(InputAction action)
            {
                if (action == null) throw new ArgumentNullException(nameof(action));
                m_ActionId = action.id.ToString();
                m_ActionName = action.ToString();
            }

            public string actionId => m_ActionId;
            /// <summary>"Map/Action", as the editor names it.</summary>
            public string actionName => m_ActionName;
        }

        static readonly List<PlayerInput> routed = new List<PlayerInput>();

        [SerializeField] InputActionAsset m_Actions;
        [SerializeField] PlayerNotifications m_NotificationBehavior = PlayerNotifications.SendMessages;
        [SerializeField] List<ActionEvent> m_ActionEvents = new List<ActionEvent>();
        [NonSerialized] InputActionAsset routedAsset;
        [NonSerialized] Dictionary<InputAction, ActionEvent> routes;

        /// <summary>Assigning the asset creates one ActionEvent per action (keeping the existing event of an action), as the
        /// Unity editor does; on an enabled component the new asset is enabled and routed at once.</summary>
        public InputActionAsset actions
        {
            get => m_Actions;
            set
            {
                if (ReferenceEquals(m_Actions, value)) return;
                bool live = routedAsset != null;
                if (live) Deactivate();
                m_Actions = value;
                var events = new List<ActionEvent>();
                if (value != null)
                    foreach (var action in value)
                        events.Add(m_ActionEvents.FirstOrDefault(e => Names(e, action)) ?? new ActionEvent(action));
                m_ActionEvents = events;
                if (live || onEnableCalled) Activate();
            }
        }

        public PlayerNotifications notificationBehavior
        {
            get => m_NotificationBehavior;
            set => m_NotificationBehavior = value;
        }

        public IReadOnlyList<ActionEvent> actionEvents => m_ActionEvents;

        void OnEnable() => Activate();
        void OnDisable() => Deactivate();

        static bool Names(ActionEvent e, InputAction action)
        {
            if (e.actionId != null && Guid.TryParse(e.actionId, out var g)) return g == action.id;
            return e.actionName != null && (string.Equals(e.actionName, action.ToString(), StringComparison.OrdinalIgnoreCase)
                                            || string.Equals(e.actionName, action.name, StringComparison.OrdinalIgnoreCase));
        }

        void Activate()
        {
            if (m_Actions == null || routedAsset != null) return;
            if (m_NotificationBehavior != PlayerNotifications.InvokeUnityEvents)
                Debug.LogWarning($"PlayerInput on '{name}': the stand-in only delivers actions as UnityEvents (notificationBehavior {m_NotificationBehavior} is not supported).");
            routedAsset = m_Actions;
            routes = new Dictionary<InputAction, ActionEvent>();
            foreach (var action in routedAsset)
            {
                var e = m_ActionEvents.FirstOrDefault(ev => Names(ev, action));
                if (e == null) continue;
                routes[action] = e;
                action.started += Deliver;
                action.performed += Deliver;
                action.canceled += Deliver;
            }
            routed.Add(this);
            routedAsset.Enable();
        }

        // The asset is disabled first, so that actions in progress deliver their cancel, then unrouted.
        void Deactivate()
        {
            if (routedAsset == null) return;
            routedAsset.Disable();
            Unroute();
        }

        void Unroute()
        {
            if (routedAsset == null) return;
            foreach (var action in routes.Keys)
            {
                action.started -= Deliver;
                action.performed -= Deliver;
                action.canceled -= Deliver;
            }
            routes = null;
            routedAsset = null;
            routed.Remove(this);
        }

        void Deliver(InputAction.CallbackContext context)
        {
            if (this == null || m_NotificationBehavior != PlayerNotifications.InvokeUnityEvents) return;
            if (routes != null && routes.TryGetValue(context.action, out var e)) e.Invoke(context);
        }

        internal static void EngineReset()
        {
            foreach (var p in routed.ToList()) p.Unroute();
            routed.Clear();
        }
    }
}
