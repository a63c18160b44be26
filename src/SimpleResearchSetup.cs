using UnityEngine;
using UnityEngine.Events;

public class SimpleResearchSetup : MonoBehaviour
{
    // The listener added on enable, removed again on disable so each enable adds it once.
    UnityAction<int, float, string> openResearch;

    void OnEnable()
    {
        // Captured once per enable; the listener opens research on this instance.
        var ui = UIManager.Instance;

        // Get interactable
        var interactable = GetComponent<Interactable>();
        
        // Direct interaction - no promises, no complexity
        interactable.Interactions[0].Interact.AddListener(openResearch = (interactorId, holdTime, tool) =>
        {
            ui.OpenResearch();
        });
    }

    void OnDisable() => GetComponent<Interactable>().Interactions[0].Interact.RemoveListener(openResearch);
}
