using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on each collider of a placement ghost and reports whether anything outside the ghost overlaps
/// it.
/// </summary>
public class PlacementTriggerReporter : MonoBehaviour
{
    private readonly HashSet<Collider> overlapping = new HashSet<Collider>();

    public bool IsBlocked
    {
        get
        {
            // Unity sends no exit for a destroyed collider, so those are dropped here.
            overlapping.RemoveWhere(c => c == null);
            return overlapping.Count > 0;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.IsChildOf(transform.root)) return;
        overlapping.Add(other);
    }

    private void OnTriggerExit(Collider other)
    {
        overlapping.Remove(other);
    }
}
