/*
 * Flags enum with power-of-two values, so options combine; for example light|autofill is 5.
 */
using System;
using UnityEngine;

[Flags]
public enum Inspector_Properties
{
    [Tooltip("Enable light during inspection")]
    light = 1,

    [Tooltip("Enable background during inspection")]
    background = 2,

    [Tooltip("Automatically fill inspector details")]
    autofill = 4
}
