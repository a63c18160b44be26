/*
 * Shows the control settings panel inside a shared parent container, fills three sensitivity
 * sliders from ControlManager's settings and builds one row per configured button binding with a
 * rebind button. Enabling swaps the panel in and wires sliders and rows; disabling empties the
 * container again. Slider changes go to ControlManager at once, while saving waits for pointer
 * release. A finished rebind shows a success prompt for a second and rebuilds the whole binding
 * list so the rows show the new keys.
 */
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.InputSystem;

public class UIControlOptions : MonoBehaviour
{
    [SerializeField]
    private UIDocument parentDocument;
    [SerializeField]
    private UIDocument controlDocument;
    [SerializeField]
    private GameObject rebindPromptDocument;
    [SerializeField]
    private GameObject rebindSuccessDocument;

    private void OnEnable()
    {
        // The parent's "Container" is cleared before this panel is added so any panel shown there
        // before is removed and only one options page is visible.
        VisualElement container = parentDocument.rootVisualElement.Q<VisualElement>("Container");
        container.Clear();
        container.Add(controlDocument.rootVisualElement);

        GenerateBindingUI();
        SliderBind();
    }

    private void OnDisable()
    {
        VisualElement container = parentDocument.rootVisualElement.Q<VisualElement>("Container");
        container.Clear();
    }

    private void SliderBind()
    {
        VisualElement controlsRoot = controlDocument.rootVisualElement;
        Slider sliderUI = controlsRoot.Q<Slider>("MouseSensitivityX");
        Slider sliderCamX = controlsRoot.Q<Slider>("CameraSensitivityX");
        Slider sliderCamY = controlsRoot.Q<Slider>("CameraSensitivityY");
        // SetValueWithoutNotify loads the stored values without firing the change callbacks
        // registered below, so opening the panel does not call SetMouseSensitivity.
        sliderUI.SetValueWithoutNotify(ControlManager.instance.Settings.UISens);
        sliderCamX.SetValueWithoutNotify(ControlManager.instance.Settings.CameraSensX);
        sliderCamY.SetValueWithoutNotify(ControlManager.instance.Settings.CameraSensY);
        // Callbacks
        sliderUI.RegisterValueChangedCallback(evt => {
            // SetMouseSensitivity takes all three values at once, so each callback passes its own
            // new value from the event and reads the other two sliders as they stand.
            ControlManager.instance.SetMouseSensitivity(
                evt.newValue, 
                sliderCamX.value, 
                sliderCamY.value
            );
        });

        sliderCamX.RegisterValueChangedCallback(evt => {
            ControlManager.instance.SetMouseSensitivity(
                sliderUI.value, 
                evt.newValue, 
                sliderCamY.value
            );
        });

        sliderCamY.RegisterValueChangedCallback(evt => {
            ControlManager.instance.SetMouseSensitivity(
                sliderUI.value, 
                sliderCamX.value, 
                evt.newValue
            );
        });

        // Saving is tied to releasing the pointer, so a drag that fires many value changes leads
        // to one save.
        sliderUI.RegisterCallback<PointerUpEvent>(evt => ControlManager.instance.SaveCustomMapping());
        sliderCamX.RegisterCallback<PointerUpEvent>(evt => ControlManager.instance.SaveCustomMapping());
        sliderCamY.RegisterCallback<PointerUpEvent>(evt => ControlManager.instance.SaveCustomMapping());
    }

    private void GenerateBindingUI()
    {
        VisualElement root = controlDocument.rootVisualElement;
        VisualElement container = root.Q<VisualElement>("BindingsContainer");
        // Clearing first lets this method run again after a rebind: old rows and their buttons are
        // dropped and rebuilt from the current bindings.
        container.Clear();
    
        foreach (var entry in ControlManager.instance.Settings.buttonBindings)
        {
            InputAction action = ControlManager.instance.PlayerInput.actions.FindAction(entry.actionName);
            // Entries whose action name is not found in the player's actions get no row.
            if (action == null) continue;

            // Positive and Negative look up the composite part binding of that name; any other
            // part takes the first binding not inside a composite. Both searches return -1 when
            // nothing matches.
            int bindingIndex = entry.bindingPart switch
            {
                BindingPart.Positive => FindCompositeBindingIndex(action, "positive"),
                BindingPart.Negative => FindCompositeBindingIndex(action, "negative"),
                _ => FindBindingIndex(action),
            };

            // The label stays "[Unbound]" when no index was found or when formatting the binding
            // throws.
            string displayControl = "[Unbound]";
            if (bindingIndex >= 0)
            {
                try
                {
                    displayControl = action.bindings[bindingIndex].ToDisplayString();
                }
                catch
                {
                    Debug.LogWarning($"ToDisplayString() fehlgeschlagen für {entry.actionName}");
                }
            }

            // Container
            VisualElement item_Container = new VisualElement() { name = "Item_Container"};
            item_Container.style.flexDirection = FlexDirection.Row;
            item_Container.style.justifyContent = Justify.SpaceBetween;
            item_Container.style.width = Length.Percent(100);

            Label actionLabel = new Label(entry.displayName) { name = entry.displayName };
            item_Container.Add(actionLabel);

            // Control and Rebind Container
            VisualElement item_bindContainer = new VisualElement();
            item_bindContainer.style.flexDirection = FlexDirection.Row;
            item_bindContainer.style.justifyContent = Justify.SpaceBetween;
            item_bindContainer.style.width = Length.Percent(50);

            // Spaces are removed for element names, e.g. the display name "Move Left" gives
            // "KeyDisplayMoveLeft" and "RebindMoveLeft".
            Label display = new Label(displayControl) { name = "KeyDisplay" + entry.displayName.Replace(" ", "") };

            Button bindBtn = new Button() { text = "Rebind", name = "Rebind" + entry.displayName.Replace(" ", "")};
            bindBtn.clicked += () =>
            {
                rebindPromptDocument.SetActive(true);
                rebindSuccessDocument.SetActive(false);

                // BindingPart.None maps to null; other parts become their lowercase enum name,
                // e.g. Positive gives "positive", the same name FindCompositeBindingIndex matches.
                string partName = entry.bindingPart == BindingPart.None ? null : entry.bindingPart.ToString().ToLower();

                ControlManager.instance.RebindAction(entry.actionName, partName, () =>
                {
                    rebindPromptDocument.SetActive(false);
                    rebindSuccessDocument.SetActive(true);
                    // The success prompt hides again after one second.
                    Invoke(nameof(HideRebindSuccess), 1);
                    GenerateBindingUI(); // UI neu generieren
                });
            };

            item_bindContainer.Add(display);
            item_bindContainer.Add(bindBtn);

            item_Container.Add(item_bindContainer);

            container.Add(item_Container);
        }
    }

    private void HideRebindSuccess()
    {
        rebindSuccessDocument.SetActive(false);
    }

    /// <summary>
    /// Returns the index of the first binding whose isPartOfComposite is false, or -1 when the
    /// action has no bindings or all are composite parts.
    /// </summary>
    private int FindBindingIndex(InputAction action)
    {
        for (int i = 0; i < action.bindings.Count; i++)
        {
            if (!action.bindings[i].isPartOfComposite)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Names are compared with ==, so partName must match the binding's name exactly, including
    /// case.
    /// </summary>
    private int FindCompositeBindingIndex(InputAction action, string partName)
    {
        for (int i = 0; i < action.bindings.Count; i++)
        {
            if (action.bindings[i].isPartOfComposite && action.bindings[i].name == partName)
                return i;
        }
        return -1;
    }
}
