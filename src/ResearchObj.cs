/*
 * A research asset with a current and maximum level, a duration, a worker count, and prerequisites
 * checked against other research assets' levels.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewResearch", menuName = "Research/Research")]
public class ResearchObj : ScriptableObject
{
    public int level;
    public int levelMax = 1;
    [Tooltip("Forschungsdauer in Tagen bei voller Arbeiterzahl")]
    public int days = 1;
    [Tooltip("Arbeiter, für die die Dauer gilt")]
    public int labours = 1;

    public ResearchRequirement[] requirements;

    /// <summary>
    /// Every required research must have reached at least its required level.
    /// </summary>
    public bool RequirementsMet()
    {
        foreach (var requirement in requirements)
        {
            if (requirement.research.level < requirement.levelRequire) return false;
        }
        return true;
    }

    /// <summary>
    /// With the default levelMax of 1, a level of 1 or higher counts as maxed.
    /// </summary>
    public bool IsMaxed() => level >= levelMax;
}
