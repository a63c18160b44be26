/*
 * Serializable stat block; level is a byte, so it holds 0 to 255.
 */
using UnityEngine;

[System.Serializable]
public struct EntityStats
{
    public byte level;
    public int health;
    public int endurance;
    public Range range;
    public int speed;
    public int climbSpeed;
}
