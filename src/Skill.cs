/*
 * Runs skill effects for a turn-based battle. Each skill component holds its own stats, a status
 * list and a cooldown, and acts by calling into the shared Battle, PlayerStats and UIController
 * singletons. UseSkill() is the player's path and is gated by readiness, stun and mana.
 * UseSkill(BattleHero) acts for a given hero with no mana or stun check. EnemyUseSkill acts for an
 * enemy user against the allies. Most effects are picked by matching skillName against fixed
 * strings, and each use that goes ahead starts the ReloadSkill coroutine, which keeps isReady
 * false until reloadRate seconds of scaled time pass.
 */
using static Battle;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Each component tracks its own isReady flag and reload coroutine, so cooldowns are kept per skill
/// instance, not per skill name.
/// </summary>
public class Skill : MonoBehaviour
{

    /// <summary>
    /// Active and Passive take separate branches in both UseSkill overloads; only the active branch
    /// of UseSkill() checks stun and mana.
    /// </summary>
    public SkillType skillType;
    /// <summary>
    /// In this class only UseSkill() reads this. Another defers to the skillName checks, and
    /// ManaRegen has no case in that switch, so an active ManaRegen skill only spends mana and
    /// starts the reload.
    /// </summary>
    public SkillActionType actionType;
    public enum SkillActionType { Attack, Heal, ManaRegen, Buff, Another}
    public enum SkillType { Active, Passive }
    /// <summary>
    /// Every name-matched branch compares this with exact, case-sensitive string equality, so a
    /// name that matches no branch gives no effect beyond cost and cooldown.
    /// </summary>
    public string skillName;
    public string skillInfoName;
    public string skillInfo;
    /// <summary>
    /// Used as a percentage in most formulas: attack branches add attack * power / 100 on top of
    /// attack, and Heal uses it as a percent of hpMax.
    /// </summary>
    public float skillPower;
    public GameObject useEffect;
    /// <summary>
    /// Overwritten with the player's current mana on each UseSkill() call when skillName is
    /// ManaStrike.
    /// </summary>
    public float manaCost;

    /// <summary>
    /// ReloadSkill clears this at its start and sets it again once reload reaches reloadRate. Both
    /// UseSkill overloads do nothing while it is false; EnemyUseSkill does not check it.
    /// </summary>
    public bool isReady;
    /// <summary>
    /// Seconds of scaled time elapsed in the current reload; reset to 0 each time ReloadSkill
    /// starts.
    /// </summary>
    public float reload;
    /// <summary>
    /// Cooldown length measured in Time.deltaTime, so a lowered Time.timeScale stretches it in real
    /// time.
    /// </summary>
    public float reloadRate;

    public Sprite skillIcon;

    public int level;
    /// <summary>
    /// Added to skillPower once per level above 1, as GetPower shows.
    /// </summary>
    public float levelPowering;

    public int rare;
    /// <summary>
    /// These four are forwarded to Battle.Attack by the UseSkill() attack branches. Execution's
    /// finishing blow replaces ignoreDefence with true, and the other use methods pass literals or
    /// omit them.
    /// </summary>
    public int comboAdded;
    public float critAdded = 0f;
    public bool ignoreDefence = false;
    public float vampirePercent = 0f;

    /// <summary>
    /// Handed to Battle for the player, allies or enemies depending on the branch. The Heal branch
    /// reads Count, so the list must be non-null there.
    /// </summary>
    public List<BattleStatus> statuses;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Base power plus levelPowering for each level above 1. For example, skillPower 20, level 3
    /// and levelPowering 5 give 20 + 2*5 = 30. Level 1 gives the base value and level 0 subtracts
    /// one step. UseSkill() writes out the same sum inline rather than calling this.
    /// </summary>
    public float GetPower()
    {
        return (skillPower + ((level-1) *levelPowering));
    }

    /// <summary>
    /// The player path does nothing unless isReady. An active skill also needs the player not
    /// stunned and mana &gt;= manaCost, and the mana is spent before the effect runs. A passive
    /// skill skips the stun and mana checks and spends nothing.
    /// </summary>
    public void UseSkill()
    {
       
        // This runs before the mana check, so the check compares mana with itself and passes, and
        // UseMana then takes the whole pool. The Another branch later multiplies this value by
        // 250.
        if (skillName == "ManaStrike")
        {
            manaCost = PlayerStats.instance.playerChar.mana;
        }
        if (isReady)
        {
            if(skillType == SkillType.Active)
            {

                if(!Battle.instance.playerBattle.GetStatus(BattleStatus.StatusType.Stun))
                {
                    if (PlayerStats.instance.playerChar.mana >= manaCost)
                    {
                        // Mana is spent before the switch, so an action type or name with no
                        // matching branch still costs mana.
                        PlayerStats.instance.UseMana(manaCost);



                        switch (actionType)
                        {
                            case SkillActionType.Heal:
                                // The heal is hpMax * skillPower / 100 plus skillPower * (level-1)
                                // * levelPowering / 100. For example, hpMax 500, skillPower 20,
                                // level 3 and levelPowering 5 give 100 + 2 = 102; the level term
                                // scales with skillPower, not with hpMax.
                                PlayerStats.instance.Heal((PlayerStats.instance.playerChar.hpMax / 100f * skillPower) + ((skillPower * (level - 1) * levelPowering) / 100f), PlayerStats.instance.playerChar);

                                // Count is checked here, while the Buff branch always passes the
                                // list on.
                                if (statuses.Count > 0)
                                {
                                    Battle.instance.AddPlayerStatuses(statuses);
                                }
                                break;

                            case SkillActionType.Attack:
                                // Damage is attack plus attack * (skillPower + (level-1) *
                                // levelPowering) / 100; for example, attack 50 with power 30 gives
                                // 50 + 15 = 65. The hit position is the enemy sprite's position
                                // moved by a random offset of x in [-1.5, 1.5] and y in [-1, 2].
                                Battle.instance.Attack(Battle.instance.playerBattle,
                                    Battle.instance.currBattleEnemy, 
                                    PlayerStats.instance.playerChar.attack + 
                                    ((PlayerStats.instance.playerChar.attack *(skillPower + (level - 1)* levelPowering)) / 100f),
                                    UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f,1.5f), Random.Range(-1f,2f)),
                                    useEffect, statuses, comboAdded, critAdded, ignoreDefence, vampirePercent
                                    );
                                break;

                            case SkillActionType.Buff:
                                Battle.instance.AddPlayerStatuses(statuses);
                                break;

                            // Independent if checks on skillName follow. The names are distinct,
                            // so at most one runs, and an unlisted name does nothing beyond the
                            // mana and reload already taken.
                            case SkillActionType.Another:
                                
                                if(skillName == "ManaStrike")
                                {
                                    // Damage is the whole mana pool spent times 250; for example,
                                    // 40 mana passes 10000 to Attack.
                                    Battle.instance.Attack(Battle.instance.playerBattle,
                                    Battle.instance.currBattleEnemy,
                                    manaCost * 250,
                                    UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)),
                                    useEffect, statuses, comboAdded, critAdded, ignoreDefence, vampirePercent
                                    );
                                }
                                if(skillName == "TheWorld")
                                {
                                    // The effect spawns at once at the enemy sprite, and TimeStop
                                    // follows after 2 seconds of scaled Invoke time.
                                    Instantiate(useEffect, UIController.instance.enemySprite.rectTransform.position, Quaternion.identity);
                                    Invoke("TimeStop", 2f);
                                }
                                if(skillName == "ManaHit")
                                {
                                    // Damage is attack plus manaMax * 5, plus that mana term
                                    // scaled by the power percent; for example, attack 50, manaMax
                                    // 100 and power 30 give 50 + 500 + 150 = 700. manaMax is read
                                    // from playerBattle's hero stats, not from playerChar.
                                    Battle.instance.Attack(Battle.instance.playerBattle,
                                    Battle.instance.currBattleEnemy,
                                    PlayerStats.instance.playerChar.attack + (Battle.instance.playerBattle.currHeroStats.manaMax * 5f) + ((Battle.instance.playerBattle.currHeroStats.manaMax * 5f) * (skillPower + ((level - 1) * levelPowering))/100f),
                                    UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)),
                                    useEffect, statuses, comboAdded, critAdded, ignoreDefence, vampirePercent
                                    );
                                }
                                if(skillName == "Execution")
                                {
                                    // At or below 12% of max hp the enemy takes its full maxHp
                                    // with defence ignored; for example, maxHp 1000 triggers this
                                    // at hp 120 or less. Above that, it is a normal power-scaled
                                    // hit that uses the skill's own ignoreDefence.
                                    if (Battle.instance.currBattleEnemy.currEnemyStats.hp <= Battle.instance.currBattleEnemy.currEnemyStats.maxHp * 0.12f)
                                    {
                                        Battle.instance.Attack(Battle.instance.playerBattle,
                                        Battle.instance.currBattleEnemy,
                                        Battle.instance.currBattleEnemy.currEnemyStats.maxHp,
                                        UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)),
                                        useEffect, statuses, comboAdded, critAdded, true, vampirePercent
                                        );

                                    } else
                                    {
                                        Battle.instance.Attack(Battle.instance.playerBattle,
                                        Battle.instance.currBattleEnemy,
                                        PlayerStats.instance.playerChar.attack + PlayerStats.instance.playerChar.attack * (skillPower + (level - 1) * levelPowering) / 100f,
                                        UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)),
                                        useEffect, statuses, comboAdded, critAdded, ignoreDefence, vampirePercent
                                        );
                                    }
                                }

                                if (skillName == "LifeThief")
                                {
                                    // Damage is a quarter of the player's hpMax, whatever the
                                    // attack stat or level.
                                    Battle.instance.Attack(Battle.instance.playerBattle,
                                        Battle.instance.currBattleEnemy,
                                        PlayerStats.instance.playerChar.hpMax * 0.25f,
                                        UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)),
                                        useEffect, statuses, comboAdded, critAdded, ignoreDefence, vampirePercent
                                        );
                                }

                                if (skillName == "SelfExplosion")
                                {
                                    // Damage grows with the current enemy's turnCount: attack +
                                    // turnCount / 100 * enemy attack * 4. For example, turnCount
                                    // 50 and enemy attack 40 add 80.
                                    Battle.instance.Attack(Battle.instance.playerBattle,
                                       Battle.instance.currBattleEnemy,
                                       PlayerStats.instance.playerChar.attack + (Battle.instance.currBattleEnemy.turnCount / 100f * Battle.instance.currBattleEnemy.currEnemyStats.attack * 4f),
                                       UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)),
                                       useEffect, statuses, comboAdded, critAdded, ignoreDefence, vampirePercent
                                       );
                                }

                                if(skillName == "ComboStrike")
                                {
                                    Battle.instance.Attack(Battle.instance.playerBattle,
                                       Battle.instance.currBattleEnemy,
                                       PlayerStats.instance.playerChar.attack + PlayerStats.instance.playerChar.attack * (skillPower + (level - 1) * levelPowering) / 100f,
                                       UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)),
                                       useEffect, statuses, comboAdded, critAdded, ignoreDefence, vampirePercent
                                       );

                                    // After the hit, the current enemy's turnCount drops by 30 and
                                    // is clamped at 0, so an enemy at 20 ends at 0, not at -10.
                                    Battle.instance.currBattleEnemy.turnCount -= 30f;
                                    if(Battle.instance.currBattleEnemy.turnCount < 0)
                                    {
                                        Battle.instance.currBattleEnemy.turnCount = 0;
                                    }
                                }

                                if (skillName == "StayAlive")
                                {
                                    // Heals every entry in battleAllies by 35% of that ally's own
                                    // hpMax and adds the statuses; no isDead check is made here.
                                    for(int i =0; i < Battle.instance.battleAllies.Count; i++)
                                    {
                                        Battle.instance.battleAllies[i].Heal(Battle.instance.battleAllies[i].currHeroStats.hpMax * 0.35f);
                                        Battle.instance.AddTargetStatuses(statuses, Battle.instance.battleAllies[i]);
                                    }
                                }

                                if(skillName == "LifeStrike")
                                {
                                     // Damage is 15% of the current enemy's maxHp, whatever hp it
                                     // has left.
                                     Battle.instance.Attack(Battle.instance.playerBattle,
                                       Battle.instance.currBattleEnemy,
                                       Battle.instance.currBattleEnemy.currEnemyStats.maxHp * 0.15f,
                                       UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)),
                                       useEffect, statuses, comboAdded, critAdded, ignoreDefence, vampirePercent
                                       );
                                }

                                if(skillName == "Dissection")
                                {
                                    // Hits every entry in battleEnemies, with no isDead check,
                                    // using the normal power formula. Every hit position is still
                                    // taken from the current enemy's sprite.
                                    for(int i =0; i < Battle.instance.battleEnemies.Count; i++)
                                    {
                                        Battle.instance.Attack(Battle.instance.playerBattle,
                                           Battle.instance.battleEnemies[i],
                                           PlayerStats.instance.playerChar.attack + PlayerStats.instance.playerChar.attack * (skillPower + (level - 1) * levelPowering) / 100f,
                                           UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)),
                                           useEffect, statuses, comboAdded, critAdded, ignoreDefence, vampirePercent
                                           );
                                    }
                                }

                                if(skillName == "FireStrike")
                                {
                                    // Same loop and formula as Dissection; the two differ only
                                    // through their own useEffect and statuses fields.
                                    for (int i = 0; i < Battle.instance.battleEnemies.Count; i++)
                                    {
                                        Battle.instance.Attack(Battle.instance.playerBattle,
                                           Battle.instance.battleEnemies[i],
                                           PlayerStats.instance.playerChar.attack + PlayerStats.instance.playerChar.attack * (skillPower + (level - 1) * levelPowering) / 100f,
                                           UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)),
                                           useEffect, statuses, comboAdded, critAdded, ignoreDefence, vampirePercent
                                           );
                                    }
                                }

                                if(skillName == "Absorption")
                                {
                                    // Each enemy loses 40 turnCount, clamped at 0, and the player
                                    // gains 40 per enemy whatever the clamp did. For example,
                                    // three enemies give the player +120 even if one of them was
                                    // at 10.
                                    float timeAdded = 0f;
                                    for (int i = 0; i < Battle.instance.battleEnemies.Count; i++)
                                    {
                                        Battle.instance.Attack(Battle.instance.playerBattle,
                                           Battle.instance.battleEnemies[i],
                                           PlayerStats.instance.playerChar.attack + PlayerStats.instance.playerChar.attack * (skillPower + (level - 1) * levelPowering) / 100f,
                                           UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)),
                                           useEffect, statuses, comboAdded, critAdded, ignoreDefence, vampirePercent
                                           );

                                        Battle.instance.battleEnemies[i].turnCount -= 40f;
                                        timeAdded += 40f;

                                        if(Battle.instance.battleEnemies[i].turnCount < 0)
                                        {
                                            Battle.instance.battleEnemies[i].turnCount = 0f;
                                        }
                                    }

                                    // Applied once after the loop, so the gain depends only on the
                                    // number of entries in battleEnemies.
                                    Battle.instance.playerBattle.turnCount += timeAdded;
                                }

                                if(skillName == "JusticeStrike")
                                {
                                    for (int i = 0; i < Battle.instance.battleEnemies.Count; i++)
                                    {
                                        Battle.instance.Attack(Battle.instance.playerBattle,
                                           Battle.instance.battleEnemies[i],
                                           PlayerStats.instance.playerChar.attack + PlayerStats.instance.playerChar.attack * (skillPower + (level - 1) * levelPowering) / 100f,
                                           UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)),
                                           useEffect, statuses, comboAdded, critAdded, ignoreDefence, vampirePercent
                                           );

                                        // Zeroes each enemy's turnCount after its hit instead of
                                        // lowering it by a fixed amount as ComboStrike and
                                        // Absorption do.
                                        Battle.instance.battleEnemies[i].turnCount = 0f;

                                    }

        
                                }


                                if(skillName == "AbsorbDark")
                                {
                                    // Counts negative statuses across all allies and sets their
                                    // lifeTime to 0. The total then scales every ally's heal at 5%
                                    // of its own hpMax per status; for example, three negatives
                                    // across the party heal each ally by 15%.
                                    int removedCount = 0;
                                    for(int i =0; i < Battle.instance.battleAllies.Count; i++)
                                    {
                                        for(int j = 0; j < Battle.instance.battleAllies[i].statuses.Count; j++)
                                        {
                                            if(Battle.instance.battleAllies[i].statuses[j].negative)
                                            {
                                                removedCount++;
                                                Battle.instance.battleAllies[i].statuses[j].lifeTime = 0f;
                                            }
                                        }
                                    }

                                    // The count must be complete before any heal, so this loop
                                    // runs after the counting loop. Merging the two would give
                                    // earlier allies smaller heals.
                                    for (int k = 0; k < Battle.instance.battleAllies.Count; k++)
                                    {
                                        Battle.instance.battleAllies[k].Heal(Battle.instance.battleAllies[k].currHeroStats.hpMax * 0.05f * removedCount);
                                    }
                                    
                                }

                                if(skillName == "MassHeal")
                                {
                                    for (int i = 0; i < Battle.instance.battleAllies.Count; i++)
                                    {
                                        // Heals 25% of each ally's own hpMax and adds the
                                        // statuses. The MassHeal case in UseSkill(BattleHero)
                                        // heals 15% and only heals living allies.
                                        Battle.instance.battleAllies[i].Heal(Battle.instance.battleAllies[i].currHeroStats.hpMax * 0.25f);
                                        Battle.instance.AddTargetStatuses(statuses, Battle.instance.battleAllies[i]);
                                    }
                                }

                                if (skillName == "Balance")
                                {
                                    for(int i =0; i < Battle.instance.battleEnemies.Count; i++)
                                    {
                                        // The count is reset per enemy. Each non-negative status
                                        // gets lifeTime 0 and is counted, and the skill's statuses
                                        // are then added that many times. For example, an enemy
                                        // with two positive statuses receives the list twice, and
                                        // an enemy with none receives nothing.
                                        int count = 0;
                                        for (int j=0; j < Battle.instance.battleEnemies[i].statuses.Count; j++)
                                        {
                                            if(!Battle.instance.battleEnemies[i].statuses[j].negative)
                                            {
                                                Battle.instance.battleEnemies[i].statuses[j].lifeTime = 0f;
                                                count++;
                                            }
                                        }
                                        for(int j =0; j < count; j++)
                                        {
                                            Battle.instance.AddTargetStatuses(statuses, Battle.instance.battleEnemies[i]);
                                        }
                                    }
                                }
                            break;
                        }
                        // Started only inside the stun and mana checks, so a stunned player or too
                        // little mana leaves isReady true.
                        StartCoroutine(ReloadSkill());
                    }
                }
            }

            if(skillType == SkillType.Passive)
            {
                switch (skillName)
                {
                    // Heals the player by the full hpMax and adds the statuses.
                    case "Rescurrection":
                        Battle.instance.playerBattle.Heal(Battle.instance.playerBattle.currHeroStats.hpMax);
                        Battle.instance.AddPlayerStatuses(statuses);
                        break;

                    // SilentAttack, LastHero, DontDie and Irrepressibility all just add their
                    // statuses for the player, so their effects differ only through each skill's
                    // statuses list.
                    case "SilentAttack":
                        Battle.instance.AddPlayerStatuses(statuses);
                    break;

                    case "LastHero":
                        Battle.instance.AddPlayerStatuses(statuses);
                    break;

                    case "DontDie":
                        Battle.instance.AddPlayerStatuses(statuses);
                    break;

                    case "HeroRage":
                        // Gives the player 40 turnCount; StrikeSeries below gives 10.
                        Battle.instance.playerBattle.turnCount += 40f;
                    break;

                    case "Irrepressibility":
                        Battle.instance.AddPlayerStatuses(statuses);
                        break;

                    case "StrikeSeries":
                        Battle.instance.playerBattle.turnCount += 10f;
                        break;

                    case "VictoryForce":
                        // Heals a quarter of the player's hpMax.
                        Battle.instance.playerBattle.Heal(Battle.instance.playerBattle.currHeroStats.hpMax * 0.25f);
                        break;
                }
                // Runs for any passive name, whether or not a case matched.
                StartCoroutine(ReloadSkill());
            }

        }

    }
    
    /// <summary>
    /// Acts for the given hero, who is the attacker. No mana is spent and no stun is checked. Most
    /// area cases skip dead targets. The reload starts whenever isReady was true, for either skill
    /// type, even when no case matches.
    /// </summary>
    public void UseSkill(BattleHero currBattleHero)
    {
        if (isReady)
        {
            if (skillType == SkillType.Active)
            {
                switch (skillName)
                    {
                    case "MassHeal":
                        for(int i =0; i < Battle.instance.battleAllies.Count; i++)
                        {
                            if (!Battle.instance.battleAllies[i].isDead)
                            {
                                Battle.instance.battleAllies[i].Heal(Battle.instance.battleAllies[i].currHeroStats.hpMax * 0.15f);
                            }
                        }
                        break;
                    case "MassExplosion":
                        for (int i = 0; i < Battle.instance.battleEnemies.Count; i++)
                        {
                            if (!Battle.instance.battleEnemies[i].isDead)
                            {
                                // Triple the hero's attack to each living enemy, at Vector3.zero
                                // instead of a position based on the sprite.
                                Battle.instance.Attack(currBattleHero, Battle.instance.battleEnemies[i], currBattleHero.GetAttack() * 3f, Vector3.zero, useEffect, statuses);
                            }
                        }
                        break;
                    case "MassDefence":
                        for(int  i= 0;i < Battle.instance.battleAllies.Count; i++)
                        {
                            if (!Battle.instance.battleAllies[i].isDead)
                            {
                                Battle.instance.battleAllies[i].Heal(Battle.instance.battleAllies[i].currHeroStats.hpMax * 0.1f);
                                Battle.instance.AddTargetStatuses(statuses, Battle.instance.battleAllies[i]);
                            }
                        }
                        break;
                    case "KnifeHit":
                        // Double attack on the current enemy with combo 0, crit 0, defence ignored
                        // and vampirePercent 40. These literals replace the skill's own fields.
                        Battle.instance.Attack(currBattleHero, Battle.instance.currBattleEnemy, currBattleHero.GetAttack() * 2f, UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)), useEffect, statuses, 0, 0f, true, 40f);
                        break;
                    case "AxeDestroy":
                        for (int i = 0; i < Battle.instance.battleEnemies.Count; i++)
                        {
                            if (!Battle.instance.battleEnemies[i].isDead)
                            {
                                Battle.instance.Attack(currBattleHero, Battle.instance.battleEnemies[i], currBattleHero.GetAttack() * 2f, Vector3.zero, useEffect, statuses);
                            }
                        }
                        break;
                    case "KatanaMaster":
                        for (int i = 0; i < Battle.instance.battleEnemies.Count; i++)
                        {
                            if (!Battle.instance.battleEnemies[i].isDead)
                            {
                                // Triple attack to each living enemy with vampirePercent 25.
                                Battle.instance.Attack(currBattleHero, Battle.instance.battleEnemies[i], currBattleHero.GetAttack() * 3f, Vector3.zero, useEffect, statuses, 0, 0f, false, 25f);
                            }
                        }
                        break;
                    case "MassBan":
                        for (int i = 0; i < Battle.instance.battleEnemies.Count; i++)
                        {
                            if (!Battle.instance.battleEnemies[i].isDead)
                            {
                                Battle.instance.Attack(currBattleHero, Battle.instance.battleEnemies[i], currBattleHero.GetAttack(), Vector3.zero, useEffect, statuses);
                            }
                        }
                        break;
                    case "MassSpeed":
                        for(int i =0; i < Battle.instance.battleAllies.Count; i++)
                        {
                            if (!Battle.instance.battleAllies[i].isDead)
                            {
                                // Gives each living ally 30 turnCount before its statuses are
                                // added.
                                Battle.instance.battleAllies[i].turnCount += 30f;
                                Battle.instance.AddTargetStatuses(statuses, Battle.instance.battleAllies[i]);
                            }
                        }

                        break;
                    case "WhipStrike":
                        Battle.instance.Attack(currBattleHero, Battle.instance.currBattleEnemy, currBattleHero.GetAttack() * 2f, UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)), useEffect, statuses, 0, 0f, false, 0f);
                        // Zeroes the current enemy's turnCount after the hit.
                        Battle.instance.currBattleEnemy.turnCount = 0;
                        break;
                    case "MassGreenHeal":
                        for (int i = 0; i < Battle.instance.battleAllies.Count; i++)
                        {
                            if (!Battle.instance.battleAllies[i].isDead)
                            {
                                // Each living ally heals by 30% of the caster's hpMax, not its
                                // own; for example, a caster with hpMax 400 heals every ally for
                                // 120.
                                Battle.instance.battleAllies[i].Heal(currBattleHero.currHeroStats.hpMax * 0.3f);
                            }
                        }
                        break;
                    case "MassAttackBuff":
                        for (int i = 0; i < Battle.instance.battleAllies.Count; i++)
                        {
                            if (!Battle.instance.battleAllies[i].isDead)
                            {
                                Battle.instance.battleAllies[i].Heal(Battle.instance.battleAllies[i].currHeroStats.hpMax * 0.25f);
                                Battle.instance.AddTargetStatuses(statuses, Battle.instance.battleAllies[i]);
                            }
                        }

                        break;
                    case "PowerAttack":
                        // PowerAttack and PoisonStrike make the same call, so they differ only in
                        // useEffect and statuses.
                        Battle.instance.Attack(currBattleHero, Battle.instance.currBattleEnemy, currBattleHero.GetAttack() * 2f, UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)), useEffect, statuses, 0, 0f, false, 0f);
                        break;
                    case "PoisonStrike":
                        Battle.instance.Attack(currBattleHero, Battle.instance.currBattleEnemy, currBattleHero.GetAttack() * 2f, UIController.instance.enemySprite.rectTransform.position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, 2f)), useEffect, statuses, 0, 0f, false, 0f);
                        break;
                    case "MassRemuval":
                        for (int i = 0; i < Battle.instance.battleAllies.Count; i++)
                        {
                            if (!Battle.instance.battleAllies[i].isDead)
                            {
                                // Negative statuses on each living ally get lifeTime 0, and then
                                // the skill's statuses are added to that ally.
                                for(int j = 0; j < Battle.instance.battleAllies[i].statuses.Count; j++)
                                {
                                    if (Battle.instance.battleAllies[i].statuses[j].negative)
                                    {
                                        Battle.instance.battleAllies[i].statuses[j].lifeTime = 0f;
                                    }
                                }
                                Battle.instance.AddTargetStatuses(statuses, Battle.instance.battleAllies[i]);
                            }
                        }

                        break;
                }
            }

            if(skillType == SkillType.Passive)
            {
                switch (skillName)
                {
                    case "Rescurrection":
                        // The hero heals by its full hpMax and receives the statuses through its
                        // own AddStatuses rather than through Battle.
                        currBattleHero.Heal(currBattleHero.currHeroStats.hpMax);
                        currBattleHero.AddStatuses(statuses);
                        break;
                }
            }
                // Sits outside both type branches, so it runs for any skill type and any name once
                // isReady was true.
                StartCoroutine(ReloadSkill());
        }

    }

    /// <summary>
    /// Starts the cooldown from outside the use paths; EnemyUseSkill calls it before applying its
    /// effect.
    /// </summary>
    public void StartReloadSkill()
    {
        StartCoroutine(ReloadSkill());
    }

    /// <summary>
    /// isReady and reload are set before the first yield, so they change during the StartCoroutine
    /// call. Each frame then adds scaled deltaTime until reload reaches reloadRate; for example,
    /// reloadRate 3 at 60 fps takes about 180 frames. Even reloadRate 0 keeps the skill unready for
    /// one frame. A second run started during the first resets reload to 0, and both runs then add
    /// to the same field.
    /// </summary>
    IEnumerator ReloadSkill()
    {
        isReady = false;
        reload = 0;
        Debug.Log(skillName + "RELOAD START");
        while (!isReady)
        {
            yield return null;
            reload += Time.deltaTime;
            if (reload >= reloadRate)
            {
                isReady = true;
            }
        }
    }

    public void TimeStop()
    {
        // Slows scaled time to 1%, enables the ColorCorrectionCurves image effect on PlayerStats'
        // object, and gives the player 1000 turnCount.
        Time.timeScale = 0.01f;
        PlayerStats.instance.GetComponent<ColorCorrectionCurves>().enabled = true;
        Battle.instance.playerBattle.turnCount += 1000f;

        // Invoke delays use scaled time, so at timeScale 0.01 this 0.05 s delay lasts about 5 real
        // seconds. ReloadSkill and other deltaTime-driven code also run at 1% in the meantime.
        Invoke("TimeContinue", 0.05f);
    }

    public void TimeContinue()
    {
        // Sets timeScale to exactly 1, whatever it was before TimeStop.
        Time.timeScale = 1;
        PlayerStats.instance.GetComponent<ColorCorrectionCurves>().enabled = false;
    }

    /// <summary>
    /// Starts the reload first and does not check isReady itself. Attacks target battleAllies,
    /// while heals and buffs target battleEnemies, and dead targets are skipped in the loops.
    /// </summary>
    public void EnemyUseSkill(BattleHero user)
    {
        StartReloadSkill();
        switch (skillName)
        {
           case "StrikeAll":
                for(int i =0; i < Battle.instance.battleAllies.Count; i++)
                {
                    if (!Battle.instance.battleAllies[i].isDead)
                    {
                        // StrikeAll deals the user's plain attack to each living ally.
                        Battle.instance.Attack(user, Battle.instance.battleAllies[i], user.GetAttack(), Vector3.zero, useEffect, statuses);
                    }
                }
                break;

            case "BloodStrike":
                BattleHero bloodTarget = null;
                // Takes the first living ally that is not the player. FindTarget(false) is the
                // fallback when no such ally remains.
                for (int i = 0; i < Battle.instance.battleAllies.Count; i++)
                {
                    if (!Battle.instance.battleAllies[i].isDead && Battle.instance.battleAllies[i] != Battle.instance.playerBattle)
                    {
                        bloodTarget = Battle.instance.battleAllies[i];
                        break;
                    }
                }

                if(bloodTarget == null)
                {
                    bloodTarget = Battle.instance.FindTarget(false);
                }

                // Deals 2.5x attack with combo 0, crit 30, defence ignored and vampirePercent 100.
                Battle.instance.Attack(user, bloodTarget, user.GetAttack() * 2.5f, Vector3.zero, useEffect, statuses, 0, 30f, true, 100f);

                break;

            case "StunAll":
                for(int i =0; i<Battle.instance.battleAllies.Count; i++)
                {
                    if (!Battle.instance.battleAllies[i].isDead)
                    {
                        // Makes the same call as StrikeAll; the two differ only in useEffect and
                        // statuses.
                        Battle.instance.Attack(user, Battle.instance.battleAllies[i], user.GetAttack(), Vector3.zero, useEffect, statuses);
                    }
                }
                break;

            case "TargetStun":
                // Uses the same target choice as BloodStrike, then deals 2x attack with only the
                // six basic arguments.
                BattleHero stunTarget = null;
                for (int i = 0; i < Battle.instance.battleAllies.Count; i++)
                {
                    if (!Battle.instance.battleAllies[i].isDead && Battle.instance.battleAllies[i] != Battle.instance.playerBattle)
                    {
                        stunTarget = Battle.instance.battleAllies[i];
                        break;
                    }
                }

                if (stunTarget == null)
                {
                    stunTarget = Battle.instance.FindTarget(false);
                }
                Battle.instance.Attack(user, stunTarget, user.GetAttack() * 2f, Vector3.zero, useEffect, statuses);
                break;

            case "HealAll":
                for(int i =0; i < Battle.instance.battleEnemies.Count; i++)
                {
                    if (!Battle.instance.battleEnemies[i].isDead)
                    {
                        // Heals each living enemy by 30% of its own maxHp, adds the statuses and
                        // spawns useEffect at that enemy's UI position.
                        Battle.instance.battleEnemies[i].Heal(Battle.instance.battleEnemies[i].currEnemyStats.maxHp * 0.3f);
                        Battle.instance.AddTargetStatuses(statuses, Battle.instance.battleEnemies[i]);
                        Instantiate(useEffect, Battle.instance.battleEnemies[i].currUI.GetComponent<RectTransform>().position, Quaternion.identity);
                    }
                }
                break;
            case "BuffAll":
                for(int i = 0; i < Battle.instance.battleEnemies.Count; i++)
                {
                    if (!Battle.instance.battleEnemies[i].isDead)
                    {
                        Battle.instance.AddTargetStatuses(statuses, Battle.instance.battleEnemies[i]);
                    }
                }
                break;
        }
    }
}
