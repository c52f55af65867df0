/*
 * Tests for a new game's start, for saving and loading on restart, and for energy regained while
 * playing and while away. EditSave rewrites the save file between two starts to imitate another
 * day, time away or a broken skill entry.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewGameStartsWithMoneyFullEnergyStoryAndDailies()
    {
        // No assistant skip, so the starting messages are still queued.
        new Play();
        Assert.Equal(2500, Play.Stats.money);
        Assert.Equal(1, Play.Player.level);
        Assert.Equal(Play.Stats.energyMax, Play.Stats.energy);
        Assert.Equal("2500", UIController.instance.moneyText.text);
        Assert.Equal(new[] { "startStory1", "startStory2", "newGame1" }, AssistentUI.instance.messages.Select(m => m.messageText));
        Assert.Equal(6, MissionController.instance.missions.Count(m => m.daily));
    }

    [Fact]
    public void SaveIsReadBackBySecondStart()
    {
        Play play = new Play().SkipAssistant();
        // The item costs 1000, which leaves 1500, and FireBall is put into the first slot before
        // saving.
        play.Do("ItemStore BuySelected itemSimple").Wait(0.5f).Do("SkillBoxUI#0 OpenChangeWindow").Do("SkillUnlockBox#0 SelectSkill").Wait(1);
        string item = Play.Bag.items.Single().GetStatsInfo();

        play.Restart();
        Assert.Equal(1500, Play.Stats.money);
        Assert.Equal(item, Play.Bag.items.Single().GetStatsInfo());
        Assert.Equal("FireBall", Play.Player.skills.Single().skillName);
        Assert.Equal(6, MissionController.instance.missions.Count);
        // A second start queues only the welcome-back message.
        Assert.Equal("comeBack1", AssistentUI.instance.messages.Single().messageText);
    }

    [Fact]
    public void EnergyComesBackEveryTwoMinutes()
    {
        Play play = new Play().SkipAssistant();
        Play.Stats.energy = 10;
        // 240 seconds from 10 energy gives 12, so one point comes back every 120 seconds.
        play.Wait(240);
        Assert.Equal("12/30", UIController.instance.energyText.text);
    }

    [Fact]
    public void SaveFromAnotherDayRefreshesDailiesAndRefillsEnergy()
    {
        Play play = new Play().SkipAssistant();
        MissionController.instance.AddProgress(2, Mission.MissionType.TapQuests);
        Play.Stats.energy = 5;
        // Any day other than the saved one counts as a new day; day 1 becomes 2, and any later day
        // goes one back.
        EditSave(play, save => save.day = save.day == 1 ? 2 : save.day - 1);

        play.Restart();
        Assert.Equal(6, MissionController.instance.missions.Count);
        Assert.All(MissionController.instance.missions, m => Assert.Equal(0, m.progress));
        Assert.Equal(Play.Stats.energyMax, Play.Stats.energy);
    }

    [Fact]
    public void OfflineTimeAcrossAnHourGivesEnergyForTheMinutesAway()
    {
        Play play = new Play().SkipAssistant();
        // Sets the save time to the last minute of the previous hour; e.g. at 14:20 it becomes
        // 13:59, which is 21 minutes away.
        DateTime saved = DateTime.Now.AddMinutes(-(DateTime.Now.Minute + 1));
        int minutes = (int)(DateTime.Now - saved).TotalMinutes;
        EditSave(play, save =>
        {
            save.energy = 0;
            save.day = saved.Day;
            save.hour = saved.Hour;
            save.minute = saved.Minute;
        });

        play.Restart();
        // About one energy comes back per three minutes away; 21 minutes gives 7 or 8.
        Assert.InRange(Play.Stats.energy, minutes / 3, minutes / 3 + 1);
    }

    [Fact]
    public void BrokenSkillsInTheSaveLeaveTheRestLoaded()
    {
        Play play = new Play().SkipAssistant();
        play.Do("ItemStore BuySelected itemSimple").Wait(0.5f).Do("SkillBoxUI#0 OpenChangeWindow").Do("SkillUnlockBox#0 SelectSkill").Wait(1);
        // The first saved skill gets a name that matches no skill.
        EditSave(play, save => save.skills[0].name = "Lost");

        play.Restart();
        Assert.True(Play.Told("Умения сломаны"));
        // The broken skill only shows a message; the items still load.
        Assert.Single(Play.Bag.items);
        Play.Stats.money = 100;
        Play.Stats.SaveGame();
        // A save made after loading the broken file must load back normally on the next start.
        play.Wait(0.5f).Restart();
        Assert.Equal(100, Play.Stats.money);
    }

    /// <summary>Saves the game, then changes the save file as a day away or a broken file would.</summary>
    private static void EditSave(Play play, Action<PlayerStats.Save> edit)
    {
        Play.Stats.SaveGame();
        // The wait lets the save reach the file before it is read.
        play.Wait(0.5f);
        string file = Path.Combine(play.folder, "data.json");
        // The file holds UTF-8 JSON in Base64, so it is decoded before the edit and encoded the
        // same way after it for the loader to read.
        PlayerStats.Save save = JsonUtility.FromJson<PlayerStats.Save>(Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(file))));
        edit(save);
        File.WriteAllText(file, Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonUtility.ToJson(save, true))));
    }
}
