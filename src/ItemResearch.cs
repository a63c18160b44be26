/*
 * Attaches research requirements to a game object as a component.
 */
using UnityEngine;

[System.Serializable]
public class ItemResearch : MonoBehaviour
{
    public ResearchRequirement[] requirements;
}
