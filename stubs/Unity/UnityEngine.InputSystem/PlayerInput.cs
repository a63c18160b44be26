// Stand-in for Unity's UnityEngine.InputSystem.PlayerInput component and its per-action UnityEvents (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.InputSystem
{
    public enum PlayerNotifications { SendMessages, BroadcastMessages, InvokeUnityEvents, InvokeCSharpEvents }

    /// <summary>Delivers started, performed and canceled to the action's ActionEvent (notificationBehavior InvokeUnityEvents only).</summary>
    public class PlayerInput : MonoBehaviour
    {
        [Serializable]
        public class ActionEvent : UnityEvent<InputAction.CallbackContext>
        {
            /// <summary>"Map/Action", as the editor names it.</summary>
            public string actionName { get; internal set; }
        }

        InputActionAsset m_Actions;
        List<ActionEvent> m_ActionEvents = new List<ActionEvent>();
        [NonSerialized] InputActionAsset routedAsset;

        public PlayerNotifications notificationBehavior { get; set; }
        public IReadOnlyList<ActionEvent> actionEvents => m_ActionEvents;

        /// <summary>Assigning the asset creates one ActionEvent per action (keeping the existing event of an action), as the
        /// Unity editor does; on an enabled component the new asset is enabled and routed at once.</summary>
        public InputActionAsset actions
        {
            get => m_Actions;
            set
            {
                if (ReferenceEquals(m_Actions, value)) return;
                OnDisable();
                m_Actions = value;
                m_ActionEvents = value?.Select(a => Event(a) ?? new ActionEvent { actionName = a.ToString() }).ToList() ?? new List<ActionEvent>();
                if (onEnableCalled) OnEnable();
            }
        }

        ActionEvent Event(InputAction a) => m_ActionEvents.FirstOrDefault(e => e.actionName == a.ToString());

        void OnEnable()
        {
            if (m_Actions == null || routedAsset != null) return;
            routedAsset = m_Actions;
            foreach (var a in routedAsset) { a.started += Deliver; a.performed += Deliver; a.canceled += Deliver; }
            routedAsset.Enable();
        }

        // The asset is disabled first, so that actions in progress deliver their cancel.
        void OnDisable()
        {
            if (routedAsset == null) return;
            routedAsset.Disable();
            foreach (var a in routedAsset) { a.started -= Deliver; a.performed -= Deliver; a.canceled -= Deliver; }
            routedAsset = null;
        }

        void Deliver(InputAction.CallbackContext context)
        {
            if (this != null && notificationBehavior == PlayerNotifications.InvokeUnityEvents) Event(context.action)?.Invoke(context);
        }
    }
}
