/*
 * Tests for unlocking skills, putting them into slots and buying more skill slots. The skill
 * window is opened through a slot box, and unlock boxes are then addressed by index.
 */
using System.Linq;
using Xunit;

public class SkillTests
{
    [Fact]
    public void UnlockSpendsSoulsAndRefusesWithoutThem()
    {
        Play play = new Play().SkipAssistant().Do("SkillBoxUI#0 OpenChangeWindow");
        SkillUnlockBox heal = SkillWindowUI.instance.FindSkill("Heal");

        // Heal's unlock is refused while the player has none of the souls it costs.
        play.Do("SkillUnlockBox#1 BuySkill");
        Assert.False(heal.unlocked);
        Assert.True(Play.Told("Недостаточно незавершенной энергии!"));

        Play.Bag.skillSmallSouls = 12;
        play.Do("SkillUnlockBox#1 BuySkill");
        Assert.True(heal.unlocked);
        // The unlock costs 10 souls, so 12 leave 2.
        Assert.Equal(2, Play.Bag.skillSmallSouls);

        Play.Bag.skillMidSouls = 50;
        // The Rage unlock command must fail even with 50 of the other soul type.
        Assert.NotNull(Game.Execute("SkillUnlockBox#2 BuySkill"));
        Assert.False(SkillWindowUI.instance.FindSkill("Rage").unlocked);

        play.Restart();
        Assert.True(SkillWindowUI.instance.FindSkill("Heal").unlocked);
        Assert.Equal(2, Play.Bag.skillSmallSouls);
    }

    [Fact]
    public void SelectedSkillGoesIntoTheChosenSlot()
    {
        Play play = new Play().SkipAssistant().Do("SkillBoxUI#0 OpenChangeWindow").Do("SkillUnlockBox#0 SelectSkill");
        Assert.Equal("FireBall", SkillWindowUI.instance.skillBoxUIs[0].currSkill.skillName);

        // Heal is unlocked directly so that its choice can be tested without buying it.
        SkillWindowUI.instance.FindSkill("Heal").unlocked = true;
        play.Do("SkillBoxUI#0 OpenChangeWindow").Do("SkillUnlockBox#1 SelectSkill").Wait(0.1f);
        Assert.Equal("Heal", SkillWindowUI.instance.skillBoxUIs[0].currSkill.skillName);
        // Selecting Heal replaces FireBall in the player's skills instead of adding to them.
        Assert.Equal(new[] { "Heal" }, Play.Player.skills.Select(s => s.skillName));
    }

    [Fact]
    public void BoughtSlotRaisesMaxSkillsAndSpendsMoney()
    {
        // The third slot costs 2000 of the 2500; the fourth then costs more than the 500 left and
        // is refused.
        Play play = new Play().SkipAssistant().Do("SkillBoxUI#2 BuySkill");
        Assert.Equal(3, Play.Player.maxSkills);
        Assert.Equal(500, Play.Stats.money);

        play.Do("SkillBoxUI#3 BuySkill");
        Assert.Equal(3, Play.Player.maxSkills);
        Assert.Equal(500, Play.Stats.money);
    }
}
