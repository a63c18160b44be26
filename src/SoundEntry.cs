/*
 * Pairs a UI sound type with its audio clip and a volume.
 */
using System;
using UnityEngine;

public enum UISoundType
{
    ButtonClick,
    MenuOpen,
    TabSwitch,
    Error,
    Confirm,
    Cancel,
    ButtonHover,
    Placed,
}
[Serializable]
public struct SoundEntry
{
    public UISoundType type;        // z.B. ButtonClick
    public AudioClip clip;          // der passende Sound
    /// <summary>
    /// Unity's Range attribute keeps the Inspector value between 0 and 100.
    /// </summary>
    [Range(0f, 100f)]
    public float volume;
}
