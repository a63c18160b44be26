/*
 * Runs at most one research at a time, timed in game days from TimeManager.currentDay.
 * StartResearch checks the request, then records the start day and a duration scaled by the number
 * of workers assigned. A caller must poll CompleteIfReady; when enough days have passed, it raises
 * the research level and clears the active slot. Save and Load store every level plus the active
 * research, and Load finishes research whose time ran out since the save.
 */
using UnityEngine;

public class ResearchManager : MonoBehaviour
{
    public static ResearchManager instance;

    [Header("Verfügbare Forschungen")]
    [SerializeField] public ResearchObj[] availableResearch;

    [Header("Arbeitskraft")]
    [Tooltip("Aktuell zugewiesene Anzahl an Arbeitern zur Forschung")]
    [SerializeField] private int assignedLabours = 0;

    [Header("Speicherort")]
    [SerializeField] private FileManager researchFile;

    /// <summary>
    /// Null means no research is active; StartResearch accepts a new one only in that state.
    /// </summary>
    private ResearchObj current;
    private int dayStarted;
    /// <summary>
    /// Computed once when research starts or loads; later changes to the research data do not
    /// affect a running timer.
    /// </summary>
    private int effectiveDuration;


    public ResearchObj Current => current;
    public bool IsResearching => current != null;
    public int AssignedLabours => assignedLabours;

    private void Awake()
    {
        if (instance == null) instance = this;
        else
        {
            Debug.LogError("Nur ein ResearchManager erlaubt.");
            Destroy(this);
        }
    }

    public bool StartResearch(ResearchObj research, int labours)
    {
        if (current != null)
        {
            Debug.LogWarning("Forschung läuft bereits.");
            return false;
        }

        // Checks run in a fixed order (already running, requirements, maxed, worker count), and
        // the first failure returns false without changing any state.
        if (!research.RequirementsMet())
        {
            Debug.LogWarning("Voraussetzungen nicht erfüllt: " + research.name);
            return false;
        }

        if (research.IsMaxed())
        {
            Debug.LogWarning("Forschung bereits abgeschlossen: " + research.name);
            return false;
        }

        if (labours <= 0)
        {
            Debug.LogWarning("Mindestens 1 Arbeiter erforderlich.");
            return false;
        }

        current = research;
        assignedLabours = labours;
        dayStarted = TimeManager.Instance.currentDay;

        // Wissenschaftlerbonus: je mehr Arbeiter, desto schneller
        effectiveDuration = Mathf.CeilToInt(research.days * research.labours / (float)labours);

        Debug.Log($"Forschung gestartet: {research.name} (Level {research.level + 1}/{research.levelMax}, Dauer: {effectiveDuration} Tage)");
        return true;
    }

    public void CancelResearch()
    {
        // Cancelling leaves the level unchanged and keeps no record of the days already spent.
        if (current == null) return;

        Debug.Log("Forschung abgebrochen: " + current.name);
        current = null;
        assignedLabours = 0;
    }

    public bool CompleteIfReady()
    {
        if (current == null) return false;

        // Completion happens only when this is called; for example, research started on day 5 with
        // duration 14 completes on the first call made on day 19 or later.
        int daysElapsed = TimeManager.Instance.currentDay - dayStarted;
        if (daysElapsed >= effectiveDuration)
        {
            // Level steigern
            current.level += 1;
            Debug.Log($"Forschung abgeschlossen: {current.name} Level {current.level}/{current.levelMax}");

            current = null;
            assignedLabours = 0;
            // Each successful completion raises the level by exactly one.
            return true;
        }
        return false;
    }

    public float GetProgressPercent()
    {
        if (current == null) return 0f;

        int daysElapsed = TimeManager.Instance.currentDay - dayStarted;
        // For example, 7 of 14 days elapsed gives 50; the result is clamped to the range 0–100.
        return Mathf.Clamp01(daysElapsed / (float)effectiveDuration) * 100f;
    }

    // ─────────────── Speicherung ───────────────

    public async void Save()
    {
        await researchFile.SaveAsync(writer =>
        {
            // Layout is a ushort count, one int level per research, then the active index, start
            // day and workers, with -1, -1, 0 meaning no active research.
            writer.Write((ushort)availableResearch.Length);
            foreach (var research in availableResearch)
            {
                writer.Write(research.level);
            }

            // IndexOf returns -1 when the active research is not in the array, which Load treats
            // as no active research.
            writer.Write(current != null ? System.Array.IndexOf(availableResearch, current) : -1);
            writer.Write(current != null ? dayStarted : -1);
            writer.Write(current != null ? assignedLabours : 0);
        });
        Debug.Log("Forschung + Level mit Versionskontrolle gespeichert.");
    }

    public async void Load()
    {
        if (!researchFile.Exists)
        {
            Debug.Log("Kein Forschungsspeicher gefunden.");
            return;
        }

        await researchFile.LoadAsync(reader =>
        {
            ushort count = reader.ReadUInt16();
            // If the saved count is larger than the array, the extra levels are read past, so the
            // index that follows is read from its own place.
            int loadCount = Mathf.Min(count, availableResearch.Length);
            // If the file holds fewer levels than the array, the remaining entries keep their
            // current level.
            for (int i = 0; i < loadCount; i++)
            {
                availableResearch[i].level = reader.ReadInt32();
            }
            for (int i = loadCount; i < count; i++) reader.ReadInt32();

            int index = reader.ReadInt32();
            int savedDay = reader.ReadInt32();
            int savedLabours = reader.ReadInt32();
            // A -1 or out-of-range index leaves no research active.
            if (index >= 0 && index < availableResearch.Length)
            {
                current = availableResearch[index];
                dayStarted = savedDay;
                assignedLabours = savedLabours;
                // The duration is recomputed from the research's current days and labours rather
                // than read from the file.
                effectiveDuration = Mathf.CeilToInt(current.days * current.labours / (float)savedLabours);

                // Überprüfung, ob inzwischen ausreichend viele Tage vergangen sind
                int daysElapsed = TimeManager.Instance.currentDay - dayStarted;
                // This catch-up check grants at most one level, no matter how many durations have
                // passed.
                if (daysElapsed >= effectiveDuration)
                {
                    current.level += 1;
                    Debug.Log("Offline-Forschung abgeschlossen: " + current.name + " +1 Level");
                    current = null;
                    assignedLabours = 0;
                }
            }
            else
            {
                current = null;
            }
        });
        Debug.Log("Forschung geladen.");
    }

    public string Summarize()
    {
        string result = "== Forschungsstatus ==\n";
        foreach (var research in availableResearch)
        {
            result += $"- {research.name}: Level {research.level}/{research.levelMax}\n";
        }

        if (current)
        {
            // Shows assigned workers against the base count the research expects; for example,
            // "3/4 Arbeiter".
            result += $"Aktiv: {current.name} ({GetProgressPercent():F1}%, {assignedLabours}/{current.labours} Arbeiter)\n";
        }
        else
        {
            result += "Keine aktive Forschung.\n";
        }

        return result;
    }
}
