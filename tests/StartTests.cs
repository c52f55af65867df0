using System.Linq;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewGameStartsWithMoneyFullEnergyStoryAndDailies()
    {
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
        play.Do("ItemStore BuySelected itemSimple").Wait(0.5f).Do("SkillBoxUI#0 OpenChangeWindow").Do("SkillUnlockBox#0 SelectSkill").Wait(1);
        string item = Play.Bag.items.Single().GetStatsInfo();

        play.Restart();
        Assert.Equal(1500, Play.Stats.money);
        Assert.Equal(item, Play.Bag.items.Single().GetStatsInfo());
        Assert.Equal("FireBall", Play.Player.skills.Single().skillName);
        Assert.Equal(6, MissionController.instance.missions.Count);
        Assert.Equal("comeBack1", AssistentUI.instance.messages.Single().messageText);
    }

    [Fact]
    public void EnergyComesBackEveryTwoMinutes()
    {
        Play play = new Play().SkipAssistant();
        Play.Stats.energy = 10;
        play.Wait(240);
        Assert.Equal("12/30", UIController.instance.energyText.text);
    }
}
