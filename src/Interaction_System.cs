using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Singleton that runs one timed interaction at a time and reports its progress as a percentage
/// from 0 to 100.
/// </summary>
public class Interaction_System : MonoBehaviour
{
    public static Interaction_System instance;
    public bool busy;
    public bool canceling;

    [Tooltip("List of current running interactions.")]
    public List<Interaction> Current_interactions = new List<Interaction>();
    public List<int> keys = new List<int>();

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
        {
            Debug.LogError("Interaction_System can only exist once.");
            Destroy(this);
        }
    }

    public void Progression(Interaction interaction)
    {
        // One timed interaction at a time: a second one is not started while another runs.
        if (interaction.busy || busy) return;
        // Not awaited, so the caller returns at once while the timer runs.
        ProgressionAsync(interaction);
    }

    async Task ProgressionAsync(Interaction interaction)
    {
        interaction.busy = true;
        Current_interactions.Add(interaction);
        busy = true;
        canceling = false;
        // Read but not used below; whether a bar shows is left to the interaction.
        bool progressbar = interaction.progress_set.HasFlag(Progress_Setting.progressbar);
        try
        {
            float startTime = Time.realtimeSinceStartup;
            float duration = interaction.time;
            // The loop runs on the main thread, where the engine's time may be read; each
            // Task.Yield waits for the next frame.
            // Stops when the duration has passed, or when a cancel is requested and the
            // interaction does not carry the nocancel flag.
            while (Time.realtimeSinceStartup < startTime + duration && !(canceling && !interaction.progress_set.HasFlag(Progress_Setting.nocancel)))
            {
                float timeElapsed = Time.realtimeSinceStartup - startTime;
                // Example: 1.5 s elapsed of a 3 s duration gives 50. A duration of zero never
                // enters the loop.
                float normalizedTime = (timeElapsed / duration) * 100f;
                interaction.SetProgress(normalizedTime);

                await Task.Yield();
            }
        }
        catch (System.Exception e)
        {
            // A fault is reported, and the run is still ended below so nothing stays busy.
            Debug.LogException(e);
        }

        // Progress is reset to zero whether the run finished or was cancelled.
        interaction.SetProgress(0);
        interaction.busy = false;
        busy = false;
        // Cleared here so a cancel aimed at this run does not stop the next one.
        canceling = false;
        Current_interactions.Remove(interaction);

    }
    /// <summary>
    /// Only sets the flag when something is running, so a cancel with nothing running is ignored.
    /// </summary>
    public void Cancel()
    {
        if (Current_interactions.Count > 0)
        {
            canceling = true;
        }
    }

    public bool IsBusy()
    {
        return busy;
    }
}
