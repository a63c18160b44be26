/*
 * Three integer points, min, mid and max; nothing here enforces their order.
 */
using UnityEngine;

[System.Serializable]
public struct Range
{
    public int min;
    public int mid;
    public int max;
}
