/*
 * Four dialog message kinds, each member carrying a Tooltip attribute that describes it.
 */
using UnityEngine;

public enum Dialog_Type
{
    [Tooltip("Displays a basic text message.")]
    text,
    [Tooltip("Displays an informational message.")]
    info,
    [Tooltip("Displays a warning message.")]
    warning,
    [Tooltip("Displays an error message.")]
    error
}
