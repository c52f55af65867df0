/*
 * Tests for daily missions, contracts and story progress. Game.Execute is called directly where a
 * command must fail, since Play.Do asserts a null result. Restart reloads from the same save
 * folder, so the checks after it show what was saved.
 */
using System.Linq;
using UnityEngine.UI;
using Xunit;

public class MissionTests
{
    [Fact]
    public void ProgressCompletesAMissionAndClaimingPaysIt()
    {
        Play play = new Play().SkipAssistant();
        // Before any progress, claiming the box at index 2 must fail.
        Assert.NotNull(Game.Execute("MissionBoxUI#2 EndMission"));

        Play.Bag.rareCrystals = 5;
        play.Do("CraftUI ItemCraft Rare").Wait(0.5f);
        Assert.True(MissionController.instance.missions.Find(m => m.loadName == "DailyCraft").complite);
        Assert.True(UIController.instance.alertQuestWindow.activeSelf);

        // The daily boxes are rebuilt first so that box 2 holds the completed craft mission when
        // it is claimed.
        play.Do("MissionController RefreshBoxes Daily").Do("MissionBoxUI#2 EndMission");
        // Crafting spent all 5 crystals, so the 2 left come from the mission reward, along with 50
        // exp.
        Assert.Equal(2, Play.Bag.rareCrystals);
        Assert.Equal(50, Play.Player.exp);
        Assert.DoesNotContain(MissionController.instance.missions, m => m.loadName == "DailyCraft");
        // The claimed mission leaves the list, so 5 of the 6 daily boxes remain.
        Assert.Equal(5, MissionController.instance.missionBoxes.Count);
    }

    [Fact]
    public void ContractNeedsATicket()
    {
        Play play = new Play().SkipAssistant().Do("MissionController RefreshBoxes Contract").Do("MissionController AddContractMission").Wait(0.5f);
        Assert.True(Play.Told("Не хватает допуска"));
        Assert.DoesNotContain(MissionController.instance.missions, m => m.missionCategory == Mission.MissionCategory.Contract);

        Play.Bag.missionTicket = 1;
        play.Do("MissionController AddContractMission").Wait(0.5f);
        // The ticket is spent and exactly one contract mission is added.
        Assert.Equal(0, Play.Bag.missionTicket);
        Assert.Single(MissionController.instance.missions, m => m.missionCategory == Mission.MissionCategory.Contract);
    }

    [Fact]
    public void FirstStoryWinUnlocksTheNextMissionAndTheLockedChapterStaysShut()
    {
        Play play = new Play().SkipAssistant().Do("StoryUI OpenPart Chapter2");
        // The second chapter stays hidden until the first is finished; opening it only shows a
        // message.
        Assert.False(StoryUI.instance.allStories[1].gameObject.activeSelf);
        Assert.True(Play.Told("Необходимо завершить предыдущую главу!"));

        play.Do("StoryUI OpenPart Chapter1");
        Assert.False(StoryUI.instance.storyMissionsButtons[1].interactable);
        play.Do("StoryMission#0 StartMission").Do("Battle StartBattle").Do("TutorialController CloseTutorial").Do("Battle EnableAutoBattle AutoBattle");
        // Runs the auto battle one second at a time until the fight ends, with a limit of 300
        // seconds.
        for (int i = 0; i < 300 && Battle.instance.isFight; i++)
        {
            play.Wait(1);
        }
        // The extra wait lets the results of the win apply after the fight stops.
        play.Wait(0.5f);

        Assert.True(StoryUI.instance.allStories[0].missions[0].missionComplite);
        Assert.True(StoryUI.instance.storyMissionsButtons[1].interactable);
        Assert.Contains(MissionController.instance.missions, m => m.loadName == "StoryNextMission");
        // Winning only the first mission must not queue the message for the end of the story.
        Assert.DoesNotContain(AssistentUI.instance.messages, m => m.messageText == "storyEnd1");

        play.Restart();
        Assert.True(StoryUI.instance.allStories[0].missions[0].missionComplite);
        Assert.Contains(MissionController.instance.missions, m => m.loadName == "StoryNextMission");
    }

    [Fact]
    public void StoryWinWithoutFirstClearRewardsStillCompletesTheMission()
    {
        Play play = BattleTests.StoryFight().Do("Battle EnableAutoBattle AutoBattle");
        // The first-clear rewards are emptied before the fight ends, so the win runs with nothing
        // to hand out; completion and unlocking must still happen.
        StoryUI.instance.allStories[0].missions[0].rewardsFirst.Clear();
        BattleTests.FightToTheEnd(play);
        Assert.True(StoryUI.instance.allStories[0].missions[0].missionComplite);
        Assert.True(StoryUI.instance.storyMissionsButtons[1].interactable);
    }
}
