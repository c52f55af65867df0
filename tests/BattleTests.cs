/*
 * Plays the first story mission through Play and checks the fight. It covers rewards and energy on
 * a win and none on a loss, crit damage, the UnHeal and Stun statuses, one kill count per enemy,
 * and passive skills and stun immunity acting only for their owner. StoryFight reaches a started
 * fight with the tutorial closed, and FightToTheEnd runs the clock until the fight stops.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Status = Battle.BattleStatus;

public class BattleTests
{
    /// <summary>The first story mission, from the chapter's button to a started fight.</summary>
    public static Play StoryFight()
    {
        Play play = new Play().SkipAssistant();
        play.Do("StoryUI OpenPart Chapter1").Do("StoryMission#0 StartMission").Do("Battle StartBattle");
        return play.Do("TutorialController CloseTutorial");
    }

    public static void FightToTheEnd(Play play)
    {
        // Advances in one-second steps for at most 300 s of game time and stops early once isFight
        // turns false, then waits 0.5 s more.
        for (int i = 0; i < 300 && Battle.instance.isFight; i++)
        {
            play.Wait(1);
        }
        play.Wait(0.5f);
    }

    [Fact]
    public void WonFightPaysItsRewards()
    {
        Play play = StoryFight().Do("Battle EnableAutoBattle AutoBattle");
        FightToTheEnd(play);

        Assert.Equal("Победа", Battle.instance.resultText.text);
        // Money, experience and energy move only on a win, while the loss test below keeps 2500, 0
        // and 30.
        Assert.Equal(2500 + 25 + 15, Play.Stats.money);
        Assert.Equal(50 + 25, Play.Player.exp);
        Assert.Equal(30 - 2, Play.Stats.energy);
        Assert.Equal(2, MissionController.instance.missions.Find(m => m.loadName == "DailyKill").progress);
        Assert.Equal(1, StoryUI.instance.allStories[0].currMission);
    }

    [Fact]
    public void LostFightPaysNothing()
    {
        Play play = StoryFight();
        Play.Player.hp = 1;
        FightToTheEnd(play);

        Assert.Equal("Поражение", Battle.instance.resultText.text);
        Assert.Equal(2500, Play.Stats.money);
        Assert.Equal(0, Play.Player.exp);
        Assert.Equal(30, Play.Stats.energy);
        Assert.Equal(0, StoryUI.instance.allStories[0].currMission);
    }

    [Fact]
    public void CritHitDoesMoreDamageThanPlainHit()
    {
        StoryFight();
        Battle battle = Battle.instance;
        Enemy enemy = battle.battleEnemies[0].currEnemyStats;
        float Hit(float critChance)
        {
            // A huge hp keeps the enemy alive, so the hp lost equals the damage dealt. It is reset
            // before each hit.
            enemy.hp = enemy.maxHp = 100000;
            Play.Player.critChance = critChance;
            battle.Attack(battle.playerBattle, battle.battleEnemies[0], 100, Vector3.zero, null, null, 0, 0, true);
            return 100000 - enemy.hp;
        }

        Play.Player.critDamage = 100;
        float plain = Hit(0);
        float crit = Hit(100);
        // With critDamage 100 a crit is about double, so a base of 100 gives 80 to 120 plain and
        // 160 to 240 as a crit.
        Assert.InRange(plain, 80, 120);
        Assert.InRange(crit, 160, 240);
    }

    [Fact]
    public void UnHealBlocksHealingUntilItExpires()
    {
        Play play = StoryFight();
        Battle.BattleHero hero = Battle.instance.playerBattle;
        hero.AddStatuses(new List<Status> { new Status(Status.StatusType.UnHeal, 2, 1, true) });
        Play.Player.hp = 50;
        hero.Heal(30);
        Play.Stats.Heal(30, Play.Player);
        // Both the fighter's Heal and the stats Heal are refused while UnHeal holds, so hp stays
        // at 50.
        Assert.Equal(50, Play.Player.hp);

        play.Wait(4);
        Assert.False(hero.GetStatus(Status.StatusType.UnHeal));
        float before = Play.Player.hp;
        hero.Heal(30);
        Assert.Equal(before + 30, Play.Player.hp);
    }

    [Fact]
    public void EnemySkillStunsAnAlly()
    {
        Play play = StoryFight();
        bool stunned = false;
        // Polls every 0.05 s for at most 400 steps (20 s of game time) until any ally is stunned
        // or the fight ends.
        for (int i = 0; i < 400 && !stunned && Battle.instance.isFight; i++)
        {
            play.Wait(0.05f);
            stunned = Battle.instance.battleAllies.Any(a => a.GetStatus(Status.StatusType.Stun));
        }
        Assert.True(stunned);
    }

    [Fact]
    public void EnemyDeathIsCountedOnceWhenItIsHitAgain()
    {
        StoryFight();
        Battle.BattleHero enemy = Battle.instance.currBattleEnemy;
        enemy.Damage(100000);
        // This second hit lands on an enemy already dead and must not count another kill.
        enemy.Damage(100000);
        Assert.Equal(1, MissionController.instance.missions.Find(m => m.loadName == "DailyKill").progress);
    }

    [Fact]
    public void PassiveAndStunImmunityBelongToTheirOwnFighter()
    {
        StoryFight();
        Battle battle = Battle.instance;
        // Instantiate gives the player its own copy, so the skill kept in Content is not changed.
        Play.Player.LearnSkill(Object.Instantiate(Content.skills["TargetStrikes"]));
        Skill strikes = Play.Player.skills.Last();
        battle.Attack(battle.currBattleEnemy, battle.playerBattle, 1, Vector3.zero);
        Assert.True(strikes.isReady);

        Battle.BattleHero selected = battle.currBattleEnemy;
        Battle.BattleHero immune = battle.battleEnemies.First(e => e != selected);
        // Only this other enemy gets StunImmunity, so the same stun must stick to the selected
        // enemy and not to it.
        immune.currEnemyStats.skills[0].skillName = "StunImmunity";
        selected.AddStatuses(new List<Status> { new Status(Status.StatusType.Stun, 2, 1, true) });
        immune.AddStatuses(new List<Status> { new Status(Status.StatusType.Stun, 2, 1, true) });
        Assert.True(selected.GetStatus(Status.StatusType.Stun));
        Assert.False(immune.GetStatus(Status.StatusType.Stun));
    }
}
