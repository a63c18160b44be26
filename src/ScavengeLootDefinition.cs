/*
 * Serializable loot rule for one resource type. Curves and a factor set the drop chance from a
 * score, and a base amount, two curves and a per-unit score cost set how much drops.
 */
using System;
using UnityEngine;
using static System.TimeSpan;


[Serializable]
public struct ScavengeLootDefinition
{
    public ResourceType resource;

    [Header("Dropchance (über Score)")]
    public AnimationCurve dropChanceCurve;
    public float dropChanceScoreFactor;

    [Header("Beute bei Drop")]
    public int baseAmount;
    public AnimationCurve personCurve;
    public AnimationCurve scoreCurve;
    public int scoreCostPerUnit;

}
