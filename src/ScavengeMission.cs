/*
 * Holds a scavenging party's size, losses and timing, and reports progress as the whole percentage
 * of its duration elapsed since startDay.
 */
using UnityEngine;

[System.Serializable]
public class ScavengeMission
{
    public int people;
    public int startDay;
    public int duration;
    public int peopleLost = 0;
    public int startingScavengeScore;
    public int PeopleSurvived => Mathf.Max(0, people - peopleLost);

    public int Progress()
    {
        // A zero or negative duration counts as already complete.
        if (duration <= 0) return 100;

        float t = (TimeManager.Instance.currentDay - startDay);
        float prog = t / duration * 100f;
        // For example, 3 of 4 days gives 75; values are truncated and clamped to 0–100.
        return Mathf.Clamp((int)prog, 0, 100);
    }
}
