/*
 * Runs an in-game clock: timeOfDay advances each loop pass by real frame time, scaled so that 24
 * hours last dayLengthInSeconds, times timeScale. Crossing 6 or 20 raises OnDayNightChange, and
 * reaching 24 wraps to 0 and raises OnNewDay. The loop starts in Start and stops when OnDestroy
 * clears isRunning. SkipToNextDay and WaitDays jump whole days, sharing currentDay with the loop.
 * Only the first instance is kept; later ones destroy their GameObject.
 */
#pragma warning disable IDE1006
using System;
using System.Threading.Tasks;
using UnityEngine;

public class TimeManager : MonoBehaviour
{
    public static TimeManager Instance { get; private set; }

    [Header("Zeitsteuerung")]
    public int currentDay = 0;
    public float timeOfDay = 6f;                // 0–24 Stunden
    public float dayLengthInSeconds = 300f;     // 5 Minuten für 24h
    public float timeScale = 1.0f;
    public bool isPaused = false;

    private bool isNight = false;
    private bool isRunning = false;

    public event Action OnNewDay;               // Löst bei jedem neuen Tag aus
    public event Action<bool> OnDayNightChange; // true = Nacht, false = Tag

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private async void Start()
    {
        isRunning = true;
        await RunDayCycleAsync();
    }

    // The day loop ends with the object.
    private void OnDestroy() => isRunning = false;

    // 🌀 Haupt-Loop
    public async Task RunDayCycleAsync()
    {
        while (isRunning)
        {
            if (!isPaused)
            {
                // Example: dayLengthInSeconds 300 gives 24/300 = 0.08 hours per second, so a 0.02
                // s frame at timeScale 1 adds 0.0016 hours.
                float delta = Time.deltaTime * (24f / dayLengthInSeconds) * timeScale;
                timeOfDay += delta;

                // isNight starts false and timeOfDay starts at 6, so with the defaults no event
                // fires on the first pass; a start time in the night raises one at once.
                bool nightNow = IsNight(timeOfDay);
                if (nightNow != isNight)
                {
                    isNight = nightNow;
                    OnDayNightChange?.Invoke(isNight);
                }

                if (timeOfDay >= 24f)
                {
                    // Set to 0 rather than reduced by 24, so the part past 24 is dropped.
                    timeOfDay = 0f;
                    currentDay++;
                    OnNewDay?.Invoke();
                }
            }
            await Task.Yield();
        }
    }

    /// Jetzt-sofort zum nächsten Tagbeginn
    public void SkipToNextDay()
    {
        // isNight is not updated here; since 0 counts as night, the running loop raises
        // OnDayNightChange on its next unpaused pass if it was day.
        timeOfDay = 0f;
        currentDay++;
        OnNewDay?.Invoke();
    }

    // 🌒 Warte über mehrere Tage hinweg
    public async Task WaitDays(int days)
    {
        // Zero or negative days means the loop never runs and the task ends at once.
        int targetDay = currentDay + days;
        while (currentDay < targetDay)
        {
            if (isPaused)
            {
                await Task.Yield();
                continue;
            }

            // Each pass starts the next day, so the loop ends once the given days have passed.
            SkipToNextDay();
            // Each skipped day waits 50 ms, so three days take at least 150 ms.
            await Task.Delay(50);
        }
    }

    // 🌙 Tag-Nacht-Check
    public static bool IsNight(float time) => time < 6f || time >= 20f;
    public bool IsNightNow() => IsNight(timeOfDay);
    public bool IsDayNow() => !IsNight(timeOfDay);

    // 🕹 Steuerung
    public void PauseTime(bool pause) => isPaused = pause;

    // 🕰️ Digitale Uhrzeit
    public string GetDigitalClockTime()
    {
        // Example: 13.75 gives 13 hours and 45 minutes, shown as "13:45".
        int hours = Mathf.FloorToInt(timeOfDay);
        int minutes = Mathf.FloorToInt((timeOfDay - hours) * 60f);
        return $"{hours:00}:{minutes:00}";
    }

}
