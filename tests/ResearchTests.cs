/*
 * Checks research and missions against the game clock. Research duration depends on the item and
 * the labourers assigned, progress is days passed since the start day over that duration, and a
 * save keeps levels and the running research so progress resumes from the current day after a
 * restart. Loads also cover research that finished while the game was off and saves naming more
 * research than the game has. The missions test switches views and checks mission progress and
 * survivors.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ResearchTests
{
    [Fact]
    public void ResearchRunsForItsScaledDurationAndSurvivesSaveAndLoad()
    {
        Harness.StartMain();
        var research = ResearchManager.instance;
        var time = TimeManager.Instance;
        // Entry 0 is Armor and entry 1 is Weapons; Weapons requires Armor at level 1.
        ResearchObj armor = research.availableResearch[0], weapons = research.availableResearch[1];

        Assert.False(research.StartResearch(weapons, 3)); // needs Armor 1
        // Starting with zero labourers is refused.
        Assert.False(research.StartResearch(armor, 0));
        Assert.True(research.StartResearch(armor, 4));    // ceil(2 days × 2 / 4) = 1 day
        Assert.False(research.StartResearch(armor, 1));   // one at a time
        Assert.False(research.CompleteIfReady());
        time.SkipToNextDay();
        // One day has passed of a one-day research, so progress reads 100.
        Assert.Equal(100f, research.GetProgressPercent());
        Assert.True(research.CompleteIfReady());
        Assert.Equal(1, armor.level);

        // Like the Armor case, 3 days × 3 / 1 labourer rounds up to 9 days.
        Assert.True(research.StartResearch(weapons, 1)); // ceil(3 × 3 / 1) = 9 days
        time.SkipToNextDay();
        time.SkipToNextDay();
        Assert.Contains("- Armor: Level 1/3", research.Summarize());
        // Two of nine days gives 22.2%.
        Assert.Contains("Aktiv: Weapons (22.2%, 1/3 Arbeiter)", research.Summarize());
        research.Save();
        // The file is polled because Save writes asynchronously.
        Assert.True(Engine.RunUntil(() => File.Exists(Path.Combine(Application.persistentDataPath, "Saves", "research.ledzip"))));
        Engine.RunFor(0.2f);

        Harness.Restart();
        research = ResearchManager.instance;
        // The current day is set before Load so progress is measured from it.
        TimeManager.Instance.currentDay = 4; // three days after the start on day 1
        research.Load();
        Assert.True(Engine.RunUntil(() => Harness.Logged(LogType.Log, "Forschung geladen.")));
        Assert.Equal(1, research.availableResearch[0].level);
        Assert.Equal("Weapons", research.Current.name);
        Assert.Equal(1, research.AssignedLabours);
        Assert.False(research.CompleteIfReady());
        // Three of nine days is 33.3%, not yet complete.
        Assert.Equal(100f / 3f, research.GetProgressPercent(), 3);

        research.CancelResearch();
        Assert.False(research.IsResearching);
        research.availableResearch[0].level = 3;
        // An item already at its maximum level 3 cannot start, even with labourers.
        Assert.False(research.StartResearch(research.availableResearch[0], 5)); // maxed

        Harness.Restart();
        research = ResearchManager.instance;
        TimeManager.Instance.currentDay = 20; // the saved research finished while the game was off
        research.Load();
        Assert.True(Engine.RunUntil(() => Harness.Logged(LogType.Log, "Forschung geladen.")));
        // Day 20 is 19 days after the start, past nine, so Load completes Weapons, raises its
        // level and frees the labourer.
        Assert.Equal(1, research.availableResearch[1].level);
        Assert.False(research.IsResearching);
        Assert.Equal(0, research.AssignedLabours);

        Harness.Restart();
        research = ResearchManager.instance;
        // With only Armor left in the game, its saved level still loads.
        research.availableResearch = new[] { research.availableResearch[0] }; // the save holds more research than the game
        research.Load();
        Assert.True(Engine.RunUntil(() => Harness.Logged(LogType.Log, "Forschung geladen.")));
        Assert.Equal(1, research.availableResearch[0].level);
        Assert.False(research.IsResearching); // the saved running research is not among them
    }

    [Fact]
    public void MissionsViewsSwitchAndMissionsReportProgress()
    {
        Harness.StartOutdoors();
        var missions = Object.FindAnyObjectByType<UIMissions>();
        GameObject create = Harness.Get<GameObject>(missions, "create"), running = Harness.Get<GameObject>(missions, "running");

        Program.Execute("click Create");
        Assert.False(missions.gameObject.activeSelf);
        Assert.True(create.activeInHierarchy);
        missions.Reset();
        // Reset shows the missions root again and hides the create view.
        Assert.True(missions.gameObject.activeSelf && !create.activeSelf);
        Program.Execute("click Running");
        Assert.True(running.activeInHierarchy && !missions.gameObject.activeSelf);

        var mission = new ScavengeMission { people = 3, peopleLost = 5, startDay = TimeManager.Instance.currentDay, duration = 4 };
        // Three people with five lost gives 0 survivors, not a negative count.
        Assert.Equal(0, mission.PeopleSurvived);
        TimeManager.Instance.SkipToNextDay();
        // One day of a four-day mission is 25 percent.
        Assert.Equal(25, mission.Progress());
        mission.duration = 0;
        // A zero duration reports 100 instead of dividing by zero.
        Assert.Equal(100, mission.Progress());
    }
}
