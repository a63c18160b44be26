/*
 * Holds input configuration as an editor-created asset: the action asset, three mouse
 * sensitivities, and the list of button actions the UI may rebind. Sensitivities are private
 * serialized fields, read through properties and written together through SetSensitivity. Rebind
 * resolves an action by name in the asset and applies a binding override to it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

[CreateAssetMenu(fileName = "InputSettings", menuName = "Settings/InputSettings")]
public class InputSettings : ScriptableObject
{
    public InputActionAsset inputActions;

    /// <summary>
    /// Each sensitivity defaults to 1.0, which leaves input unscaled until SetSensitivity changes
    /// it.
    /// </summary>
    [SerializeField] private float uiMouseSensitivity = 1.0f;
    [SerializeField] private float cameraMouseSensitivityX = 1.0f;
    [SerializeField] private float cameraMouseSensitivityY = 1.0f;

    // Diese Liste definiert genau, welche Aktionen für das UI zugänglich sind.
    public List<InputBindingEntry> buttonBindings = new List<InputBindingEntry>
    {
        new InputBindingEntry { actionName = "Fire",        displayName = "Fire" },
        new InputBindingEntry { actionName = "Jump",        displayName = "Jump" },
        new InputBindingEntry { actionName = "Crouch",      displayName = "Crouch" },
        new InputBindingEntry { actionName = "Walk",        displayName = "Walk" },
        new InputBindingEntry { actionName = "Pause",       displayName = "Pause" },
        new InputBindingEntry { actionName = "Sprint",      displayName = "Sprint" },
        new InputBindingEntry { actionName = "Crawl",       displayName = "Crawl" },
        new InputBindingEntry { actionName = "Reload",      displayName = "Reload" },
        new InputBindingEntry { actionName = "Interaction", displayName = "Interaction" },
        new InputBindingEntry { actionName = "QuickInteract", displayName = "Quick Interact" },
        new InputBindingEntry { actionName = "Lean", displayName = "Lean Left", bindingPart = BindingPart.Negative },
        new InputBindingEntry { actionName = "Lean", displayName = "Lean Right", bindingPart = BindingPart.Positive }
    };

    // Öffentliche Zugriffe
    public float UISens => uiMouseSensitivity;
    public float CameraSensX => cameraMouseSensitivityX;
    public float CameraSensY => cameraMouseSensitivityY;

    /// <summary>
    /// All three values are replaced in one call and stored as given, without clamping.
    /// </summary>
    public void SetSensitivity(float ui, float camX, float camY)
    {
        uiMouseSensitivity = ui;
        cameraMouseSensitivityX = camX;
        cameraMouseSensitivityY = camY;
    }

    public void Rebind(string actionName, InputBinding newBinding)
    {
        // The lookup runs on inputActions directly, so the asset must be assigned before Rebind is
        // called.
        var action = inputActions.FindAction(actionName);
        // An unknown action name is ignored, leaving every binding unchanged.
        if (action != null)
        {
            action.ApplyBindingOverride(newBinding);
        }
    }
}
