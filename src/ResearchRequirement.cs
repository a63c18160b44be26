/*
 * Serializable pair of a ResearchObj reference and a required level number.
 */
using UnityEngine;

[System.Serializable]
public struct ResearchRequirement
{
    public ResearchObj research;
    public int levelRequire;
}
