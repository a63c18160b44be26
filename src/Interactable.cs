using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Groups an object's interactions and raises its highlight events. Interactions[0] is the quick
/// interaction.
/// </summary>
public class Interactable : MonoBehaviour
{
    [SerializeField]
    public List<Interaction> Interactions;      // All interactions associated with this interactable object.

    [HideInInspector]
    public Interaction quickInteract = null;

    public UnityEvent OnSelected;               // Event triggered when hovering animation starts.
    public UnityEvent OnDeselected;             // Event triggered when hovering animation stops.

    // Called when the GameObject is enabled.
    void OnEnable()
    {
        // Runs on every enable, appending interactions from children without clearing the list.
        // Re-enabling the object adds duplicates.
        if (transform.childCount != 0)
        {
            // Look for the interactions of the Interactables on the children (Interaction is a
            // serializable class, not a Component, so they are held by Interactables).
            Interaction[] newInteractions = transform.GetComponentsInChildren<Interactable>().Where(child => child != this).SelectMany(child => child.Interactions).ToArray();

            if (newInteractions != null)
            {
                foreach (Interaction element in newInteractions)
                    Interactions.Add(element);  // Add found interactions to the list.
            }
        }
    }

    private void Update()
    {
        if (Interactions.Count > 0)
        {
            // Reassigned every frame, so a change to the list order takes effect on the next
            // frame.
            quickInteract = Interactions[0];
        }
    }

    /// <summary>
    /// Trigger the selection animation and related events.
    /// </summary>
    /// <param name="state">True to select, false to deselect.</param>
    public void Select(bool state)
    {
        if (state)
        {
            OnSelected?.Invoke();   // Trigger selection event.
        }
        else
        {
            OnDeselected?.Invoke(); // Trigger deselection event.
        }
    }

    /// <summary>
    /// Select the current item for inspection.
    /// </summary>
    public void Inspect()
    {
        // Inspects the parent, because the Interactable is expected to sit on a child of the
        // inspected object.
        InspectorExtension.Inspect(transform.parent);
    }
}
