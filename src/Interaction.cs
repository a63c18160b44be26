using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Data for a single action: its texts, its state flags, its timing and its event. The fields can
/// be overwritten from an Interaction_ScriptObj preset.
/// </summary>
[System.Serializable]
public class Interaction
{
    [Tooltip("The scriptable object containing preset interaction data.")]
    [SerializeField]
    private Interaction_ScriptObj scriptObj; // Reference to the ScriptableObject containing preset data.

    [Tooltip("The display title of the interaction.")]
    public string Title;      					// Title of the interaction.

    [Tooltip("Array containing different informational texts related to the interaction.")]
    public InteractionInfo info_text; 			// Informational texts for tooltips, progress, etc.

    [Tooltip("Unique ID for locked state identification.")]
    public int key_id; 							// Key for the locked state, if applicable.

    [Tooltip("Current state of the interaction, determining its accessibility.")]
    public Inter_State state; 					// Current state of the interaction.

    [Tooltip("Flags determining the behavior of interaction progression.")]
    public Progress_Setting progress_set; 		// Settings for the progression behavior of the interaction.

    [Tooltip("Time duration required for interaction completion.")]
    public float time; 							// Time taken for the interaction to complete.
    
    /// <summary>
    /// This is a private field, so the tooltip never appears in the inspector. Access goes through
    /// the progress methods.
    /// </summary>
    [Tooltip("The current progress of this interaction in percentage (0-100).")]
    private float progress;						// Progress of the interaction in percentage (0-100).

    [Tooltip("Indicates whether the interaction is currently in execution.")]
    public bool busy;     						// Indicates if the interaction is currently busy.
    
    [Tooltip("Event triggered when the interaction executes with specified parameters.")]
    public UnityEvent<int, float, string> Interact;	// event containing different input variabels.

    public bool done => !busy;          				// Returns true if the interaction is done.
    

    /// <summary>
    /// Asynchronously sets the interaction data based on the associated scriptable object.
    /// </summary>
    public async Task SetDataAsync()
    {
        if (scriptObj != null)
        {
            // The copy runs on a thread-pool thread. It reads scriptObj fields, which are plain
            // values and strings, so no Unity API is used off the main thread.
            await Task.Run(() =>
            {
                Title = scriptObj.Title;
                // Only these fields of info_text are copied from the preset.
                info_text.general = scriptObj.info_text.general;
                info_text.tooltip = scriptObj.info_text.tooltip;
                info_text.progressBar = scriptObj.info_text.progressBar;
                info_text.completion = scriptObj.info_text.completion;
                info_text.canceling = scriptObj.info_text.canceling;
                info_text.cancel = scriptObj.info_text.cancel;
                key_id = scriptObj.key_id;
                state = scriptObj.state;
                progress_set = scriptObj.progress_set;
                time = scriptObj.time;
            });
        }
    }

    /// <summary>
    /// Executes the interaction, handling state changes based on the progress settings.
    /// </summary>
    /// <param name="input">Input value passed to the interaction event.</param>
    /// <param name="timer">Timer value associated with the interaction.</param>
    /// <param name="text">Optional text for context-specific information.</param>
    public void Execute(int input, float timer, string text)
    {
        if (busy)
        {
            Debug.LogWarning("Interaction is already executed.");
            return;
        }

        // busy guards against reentrant calls that come from inside the Interact listeners, since
        // the invocation completes before busy is cleared.
        busy = true;

        // Invoke the interaction event with the provided parameters.
        Debug.Log($"[Interaction] Invoking: {Title}, HasListeners: {Interact.GetPersistentEventCount()}");
        Interact.Invoke(input, timer, text);
        
        busy = false;

        // A timed interaction starts its progression once busy is cleared, since Progression skips a
        // busy interaction; the progression then keeps it busy until it ends.
        if (time > 0)
            Interaction_System.instance.Progression(this);
    }
    
    
    
    // Adds a new state to the interaction.
    public void AddState(Inter_State newState) => state |= newState;
    
    // Removes a specific state from the interaction.
    public void RemoveState(Inter_State removeState) => state &= ~removeState;

    // Assigns a text to a specific category in the info_text struct.
    public void SetInfo(string text, string category)
    {
        // Matching is case-insensitive. There is no case for "canceling", so that text can only be
        // set directly or from a preset.
        switch (category.ToLower())
        {
            case "general":     info_text.general = text; break;
            case "tooltip":     info_text.tooltip = text; break;
            case "progressbar": info_text.progressBar = text; break;
            case "completion":  info_text.completion = text; break;
            case "cancel":      info_text.cancel = text; break;
            default:
                Debug.LogWarning("Invalid category specified in SetInfo.");
                break;
        }
    }
    
    // Resets the interaction progress to 0%.
    public void ResetProgress() => progress = 0;

    /// <summary>
    /// Sets the progress percentage of the interaction manually.
    /// </summary>
    /// <param name="pr">The percentage value to set.</param>
    public float SetProgress(float pr) => progress = pr;
    
    /// <summary>
    /// Gets the current progress of the interaction.
    /// </summary>
    public float GetProgress() => progress;
}
