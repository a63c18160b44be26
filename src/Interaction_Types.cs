/*
 * Declares the data an interaction uses: a flag enum for its state, a flag enum for how its
 * progress bar behaves, and a serializable set of texts it shows. Both enums use power-of-two
 * values, so several settings fit in one field and are tested bit by bit. InteractionInfo holds
 * only strings and no logic.
 */
using System;
using UnityEngine;

#region Enums
/// <summary>
/// Bit flags, so AddState and RemoveState can combine and clear the states one by one.
/// </summary>
[Flags]
public enum Inter_State
{
    [Tooltip("No special state applied.")]
    none = 0,

    [Tooltip("The interaction is locked and cannot be accessed.")]
    locked = 1,

    [Tooltip("The interaction is disabled and not usable.")]
    disabled = 2,

    [Tooltip("The interaction is hidden from the user.")]
    hidden = 4
}

/// <summary>
/// Bits run from 1 to 64 with no zero member, so "nothing set" is the plain value 0; for example
/// progressbar|showPercen is 17.
/// </summary>
[Flags]
public enum Progress_Setting
{
    [Tooltip("Show ProgressBar")]
    progressbar = 1,

    [Tooltip("Save progression on cancel")]
    progression = 2,

    [Tooltip("Use ColorGrading for progress display")]
    useGrading = 4,

    [Tooltip("Display info_text[2] on the ProgressBar")]
    useText = 8,

    [Tooltip("Show percentage on the ProgressBar")]
    showPercen = 16,

    [Tooltip("Show info_text[3] on completion or info_text[4] on canceling")]
    showComplete = 32,

    /// <summary>
    /// nocancel is the highest bit, 64, so all seven options together add up to 127.
    /// </summary>
    [Tooltip("Prevents cancellation of the interaction")]
    nocancel = 64
}
#endregion
#region Structs
/// <summary>
/// Six free-text fields, from general information through the progress bar text to the completion
/// and cancel messages.
/// </summary>
[Serializable]
public struct InteractionInfo
{
    [Tooltip("General information about the interaction.")]
    public string general;

    [Tooltip("Tooltip text for displaying additional information.")]
    public string tooltip;

    [Tooltip("Information displayed on the progress bar.")]
    public string progressBar;

    [Tooltip("Completion message displayed after progress is finished.")]
    public string completion;

    [Tooltip("Message displayed when the interaction is canceling.")]
    public string canceling;

    /// <summary>
    /// canceling and cancel are separate texts: one shown while canceling and one once canceled.
    /// </summary>
    [Tooltip("Message displayed when the interaction is canceled.")]
    public string cancel;
}
#endregion
