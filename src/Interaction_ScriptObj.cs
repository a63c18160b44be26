using UnityEngine;

/// <summary>
/// A reusable preset. Interaction.SetDataAsync copies these fields into an Interaction that
/// references it.
/// </summary>
[CreateAssetMenu(fileName = "Interaction_ScriptObj", menuName = "Interaction/ScriptObj", order = 10)]
public class Interaction_ScriptObj : ScriptableObject
{
    [Tooltip("The title of the interaction.")]
    public string Title;

    [Tooltip("Structured information texts related to the interaction.")]
    public InteractionInfo info_text;

    [Tooltip("Unique ID for locked state identification.")]
    public int key_id;							// Key for the locked state, if applicable.

    [Tooltip("Current state of the interaction, determining its accessibility.")]
    [SerializeField]
    public Inter_State state;                   // Current state of the interaction.

    [Space(20)]
    [Header("Progression Function")]
    [Space(10)]
    [Tooltip("Flags determining the behavior of interaction progression.")]
    public Progress_Setting progress_set;       // Settings for the progression behavior of the interaction.

    [Tooltip("Time duration required for interaction completion.")]
    public float time;                          // Time taken for the interaction to complete.
}
