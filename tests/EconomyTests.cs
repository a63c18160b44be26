/*
 * Tests the day clock, the resource economy and ammo conversion in the main scene. Each test
 * starts the scene with Harness.StartMain, reaches the managers through their Instance properties,
 * drives frames with Engine and compares the results with values traced from its own inputs.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EconomyTests
{
    [Fact]
    public void DayCycleAdvancesFiresDayNightAndNewDayAndWaitsDays()
    {
        Harness.StartMain();
        var time = TimeManager.Instance;
        time.dayLengthInSeconds = 2.4f; // an hour is 0.1 s
        var changes = new List<bool>();
        int newDays = 0;
        time.OnDayNightChange += changes.Add;
        time.OnNewDay += () => newDays++;

        // A 0.1 s run from 19.95 adds one hour, giving 20.95 and passing 20:00. Together with the
        // pass of 6:00 below, changes must end as true then false, so passing midnight raises no
        // day/night change.
        time.timeOfDay = 19.95f;
        Engine.RunFor(0.1f);
        Assert.Equal(20.95f, time.timeOfDay, 3);
        // Wrapping past midnight moves currentDay to 1 and raises OnNewDay once.
        time.timeOfDay = 23.95f;
        Engine.RunFor(0.1f);
        Assert.Equal((1, 1), (time.currentDay, newDays));
        time.timeOfDay = 5.95f;
        Engine.RunFor(0.1f);
        Assert.Equal(new[] { true, false }, changes);

        time.PauseTime(true);
        Engine.RunFor(0.5f);
        Assert.Equal(6.95f, time.timeOfDay, 3);
        time.PauseTime(false);

        // The 0.75 of an hour is shown as 45 minutes.
        time.timeOfDay = 13.75f;
        Assert.Equal("13:45", time.GetDigitalClockTime());
        // A skip counts as a new day: the day and the counter both become 2, and the clock
        // restarts at 0.
        time.SkipToNextDay();
        Assert.Equal((2, 2, 0f), (time.currentDay, newDays, time.timeOfDay));

        // At 300 s a day, three days of clock time would take 900 s, yet the wait must complete
        // within the 5f given to RunUntil. Day and event count each rise by 3, from 2 to 5.
        time.dayLengthInSeconds = 300f;
        var wait = time.WaitDays(3);
        Assert.True(Engine.RunUntil(() => wait.IsCompleted, 5f));
        Assert.Equal((5, 5), (time.currentDay, newDays));

        Object.Destroy(time.gameObject);
        // One frame lets the pending Destroy take effect before the clock is sampled.
        Engine.Frame();
        float stopped = time.timeOfDay;
        Engine.RunFor(0.2f);
        Assert.Equal(stopped, time.timeOfDay); // the clock ends with its object
    }

    [Fact]
    public void EconomyStartsWithThePresetProducesDailyAndSpendsOnlyWhatItHas()
    {
        Harness.StartMain();
        var economy = EconomyManager.Instance;
        ResourceBundle start = economy.startPreset.resources;
        Assert.Equal(start, economy.current);

        // After fuel 5 and metal 1 are added, one day gives metal +11 and fuel +5, while food,
        // with nothing added to it, still gains 15.
        economy.AddProduction(new ResourceBundle { fuel = 5, metal = 1 });
        TimeManager.Instance.SkipToNextDay();
        Assert.Equal(start.metal + 11, economy.current.metal);
        Assert.Equal(start.food + 15, economy.current.food);
        Assert.Equal(start.fuel + 5, economy.current.fuel);
        economy.RemoveProduction(new ResourceBundle { fuel = 5, metal = 1 });
        Assert.Equal(new ResourceBundle(), economy.extraProduction);

        ResourceBundle before = economy.current;
        var tooMuch = new ResourceBundle { metal = 1, people = 1000 };
        // Metal 1 alone is affordable, but the spend fails as a whole and current is left
        // unchanged.
        Assert.False(economy.CanSpend(tooMuch));
        Assert.False(economy.TrySpend(tooMuch));
        Assert.Equal(before, economy.current);
        Assert.True(economy.TrySpend(new ResourceBundle { metal = 10, people = 2 }));
        Assert.Equal((before.metal - 10, before.people - 2), (economy.current.metal, economy.current.people));

        // The second managers must not replace the first. After one frame, the first instances
        // stay registered and the whole second object is destroyed, so it compares equal to null.
        var second = new GameObject("Second");
        second.AddComponent<EconomyManager>();
        second.AddComponent<ConvertManager>();
        Engine.Frame();
        Assert.Same(economy, EconomyManager.Instance);
        Assert.Same(economy.GetComponent<ConvertManager>(), ConvertManager.Instance);
        Assert.True(second == null);
    }

    [Fact]
    public void AmmoConversionTakesCeilOfTheLossAndKeepsWhatWasDone()
    {
        Harness.StartMain();
        var economy = EconomyManager.Instance;
        var convert = ConvertManager.Instance;
        economy.current = new ResourceBundle { ammoSmall = 5 };

        Assert.False(convert.Convert(AmmoConversion.SmallToMedium, 3)); // 0.25 loss: 2 small a medium
        // The two mediums cost 4 of the 5 small. The third cannot be paid, so Convert returns
        // false, but the two already made are kept.
        Assert.Equal((1, 2), (economy.current.ammoSmall, economy.current.ammoMedium));

        // Loss rates are clamped to 0..1: here -1 becomes 0, and 2 becomes 1 below.
        convert.SetLossRate(-1f);
        Assert.Equal(0f, convert.globalLossRate);
        // With no loss each conversion is one for one. Small goes 1 → 2, medium 2 → 0 → 1 → 0, and
        // big 0 → 2 → 1.
        Assert.True(convert.Convert(AmmoConversion.MediumToBig, 2));
        Assert.True(convert.Convert(AmmoConversion.BigToMedium, 1));
        Assert.True(convert.Convert(AmmoConversion.MediumToSmall, 1));
        Assert.Equal((2, 0, 1), (economy.current.ammoSmall, economy.current.ammoMedium, economy.current.ammoBig));

        convert.SetLossRate(0.8f);
        economy.current.ammoSmall = 5;
        Assert.True(convert.Convert(AmmoConversion.SmallToMedium, 1)); // 1 / 0.2 = 5 small a medium
        Assert.Equal((0, 1), (economy.current.ammoSmall, economy.current.ammoMedium));

        convert.SetLossRate(2f);
        Assert.Equal(1f, convert.globalLossRate);
        // At a loss of 1 nothing can be converted, so the call fails and the big round stays.
        Assert.False(convert.Convert(AmmoConversion.BigToMedium, 1));
        Assert.Equal(1, economy.current.ammoBig);
    }
}
