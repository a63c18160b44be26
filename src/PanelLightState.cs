/*
 * Byte-backed flags; a panel that is Ready and Powered has the value 9.
 */
using System;
using UnityEngine;

[Flags]
public enum PanelLightState : byte
{
    None    = 0,
    Ready   = 1 << 0, // 1
    Offline = 1 << 1, // 2
    InUse   = 1 << 2, // 4
    Powered = 1 << 3  // 8
}
