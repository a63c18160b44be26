using UnityEngine;

public class SimpleResearchSetup : MonoBehaviour
{
    void OnEnable()
    {
        // Captured once per enable; the listener opens research on this instance.
        var ui = UIManager.Instance;

        // Get interactable
        var interactable = GetComponent<Interactable>();
        
        // Direct interaction - no promises, no complexity
        interactable.Interactions[0].Interact.AddListener((interactorId, holdTime, tool) =>
        {
            ui.OpenResearch();
        });
    }
}
