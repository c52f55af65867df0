/*
 * Runs a battle between the player's team and a group of enemies, through a preparation screen, a
 * real-time fight loop and a result screen. PrepareBattle(newEnemies, …) clears the previous
 * battle, clones the enemies into BattleHero wrappers and fills the preparation cards. StartBattle
 * then builds the ally wrappers and starts BattleCor. That coroutine fills every fighter's
 * turnCount each frame and, once it passes 100, runs an attack through Attack. BattleHero.Damage
 * reports deaths back through the static instance, which leads to CheckEnemy, Win or Lose.
 * BattleEnd then shows the rewards and passes the result to the quest or the mission.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Battle : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. BattleHero and the rest of the fight code reach the running battle through
    /// this field.
    /// </summary>
    public static Battle instance;

    public List<Enemy> enemies;
    /// <summary>
    /// Stats of the enemy shown in the main view. CheckEnemy and SelectNewEnemy set it together
    /// with currBattleEnemy, and BattleCor reads it to draw the enemy hp bar.
    /// </summary>
    public Enemy currEnemy;

    public List<Ally> allies;
    public Ally currAlly;
    /// <summary>
    /// The Ally whose turns produce an attack button instead of an automatic attack. BattleCor and
    /// BattleHero.Damage compare allies against it.
    /// </summary>
    public Ally player;

    public BattleType battleType;

    public Slider hpBar;
    public Slider manaBar;
    public Text hpCount;
    public Text manaCount;

    public Slider enemySpeedBar;

    public int combo;

    public GameObject attackEffect;
    public QuestPoint battleQuest;
    public StoryMission battleMission;

    /// <summary>
    /// Chooses between battleQuest and battleMission for the background, the rewards and the
    /// end-of-battle callbacks.
    /// </summary>
    public bool isQuestBattle;

    public Vector3 lastDamagePos;

    /// <summary>
    /// Keeps BattleCor looping. BattleEnd clears it, and while it is false FindTarget returns null.
    /// </summary>
    public bool isFight;
    public bool autoFight;
    /// <summary>
    /// While true, BattleCor still checks for deaths and picks a new enemy but no turn meter moves.
    /// It is set on enemy death or selection and cleared when the next enemy finishes fading in.
    /// </summary>
    public bool pause;

    public GameObject prepareWindow;
    public GameObject battleWindow;
    public GameObject battleEndWindow;
    public Button restartBattleButton;
    public Transform rewardAncor;
    public Text resultText;
    public Text rewardText;
    public List<RewardBoxUI> rewards;
    public RewardBoxUI rewardPrefab;

    public Button playerAttackButton;

    public Text enemyLevel;
    public Text enemyCount;
    public Text enemyName;
    public Text allyText;

    public RectTransform allyAncor;
    public RectTransform enemyAncor;
    public AllyCardUI cardUIPrefab;
    
    public List<AllyCardUI> allyCardUIs;
    public List<AllyCardUI> enemyCardUIs;

    public RectTransform teamAncor;
    public List<AllyCardUI> teamCards;

    public List<SkillUI> skillButtons;

    /// <summary>
    /// Index 0 is the hero built from teamAlly[0], which ReloadPlayerTeam also stores in
    /// playerBattle. That hero has no BattleHeroUI card.
    /// </summary>
    public List<BattleHero> battleAllies;
    public List<BattleHeroUI> battleAlliesUI;
    public List<BattleHeroUI> battleEnemiesUI;

    public BattleHero currBattleEnemy;
    public BattleHero playerBattle;
    public List<BattleHero> battleEnemies;

    public StatusIndicatorUI statusPrefab;
    public RectTransform enemyIndicatorAncor;
    public RectTransform playerIndicatorAncor;

    public RectTransform allyTeamBattleAncor;
    public RectTransform enemyTeamBattleAncor;
    public BattleHeroUI battleHeroPrefab;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    #region PreBattle

    /// <summary>
    /// Fills the preparation window from battleEnemies and the player's skills, so the list must
    /// already hold at least one enemy. skillButtons needs at least as many entries as the player
    /// has skills, because the buttons are indexed by skill position. Buttons past that count are
    /// left as they were.
    /// </summary>
    public void PrepareBattle()
    {
        player = PlayerStats.instance.playerChar;
        AdsController.instance.HideAds();
        UIController.instance.OpenBattleWindow(true);
        AudioController.instance.BattleTheme();
        prepareWindow.SetActive(true);
        // Only the first enemy's level is shown, even when the group has mixed levels.
        enemyLevel.text = "Уровень: " + battleEnemies[0].currEnemyStats.level;
        // Sums the power of the whole group: enemies with power 120 and 80 show "200".
        float enemyPower = 0;
        for (int i = 0; i < battleEnemies.Count; i++)
        {
            enemyPower += battleEnemies[i].currEnemyStats.power;
        }
        enemyCount.text = "Количество врагов: " + battleEnemies.Count + "\nМощь команды: " + enemyPower; 

        for (int i = 0; i < player.skills.Count; i++)
        {
            skillButtons[i].gameObject.SetActive(true);
            skillButtons[i].SetSkill(player.skills[i]);
        }

        if (battleEnemies.Count > 0)
        {
            currBattleEnemy = battleEnemies[0];
        }

        ReloadTeam();
    }

    /// <summary>
    /// Does something only while the preparation window is open. Once the fight has started, this
    /// call has no effect.
    /// </summary>
    public void CancelBattle()
    {
        if (prepareWindow.activeSelf)
        {
            prepareWindow.SetActive(false);
            ExitBattle();
        }
    }

    /// <summary>
    /// Rebuilds three sets of cards: every owned ally, every enemy and the current team. The old
    /// cards are destroyed first, so repeated calls never stack duplicates.
    /// </summary>
    public void ReloadTeam()
    {
        for (int i = 0; i < teamCards.Count; i++)
        {
            Destroy(teamCards[i].gameObject);
        }
        teamCards.Clear();

        for (int i = 0; i < allyCardUIs.Count; i++)
        {
            Destroy(allyCardUIs[i].gameObject);
        }
        allyCardUIs.Clear();

        for (int i = 0; i < PlayerStats.instance.allAllies.Count; i++)
        {
            AllyCardUI newCard = Instantiate(cardUIPrefab, allyAncor);
            newCard.LoadInfo(PlayerStats.instance.allAllies[i], AllyCardUI.SelectType.PrepareBattle);
            allyCardUIs.Add(newCard);
        }

        // The ally tutorial only appears once the player owns more than one ally.
        if (PlayerStats.instance.allAllies.Count > 1)
        {
            TutorialController.instance.ShowFirstTutorial("UseBattleAlly");
        }

        for (int i = 0; i < enemyCardUIs.Count; i++)
        {
            Destroy(enemyCardUIs[i].gameObject);
        }
        enemyCardUIs.Clear();

        for (int i = 0; i < battleEnemies.Count; i++)
        {
            AllyCardUI newCard = Instantiate(cardUIPrefab, enemyAncor);
            newCard.LoadInfo(battleEnemies[i].currEnemyStats);
            enemyCardUIs.Add(newCard);
        }
        // Adds up the power of the team cards. The text shows the team size out of 4.
        float power = 0;
        for (int i = 0; i < PlayerStats.instance.teamAlly.Count; i++)
        {
            AllyCardUI newCard = Instantiate(cardUIPrefab, teamAncor);
            newCard.LoadInfo(PlayerStats.instance.teamAlly[i], AllyCardUI.SelectType.PrepareBattle);
            teamCards.Add(newCard);
            power += newCard.currAlly.power;
        }
        allyText.text = "Команда героя " + PlayerStats.instance.teamAlly.Count + "/4\nМощь команды: " +power;
    }

    /// <summary>
    /// Entry point for a new battle. ClearAll runs first, so objects from the previous battle are
    /// destroyed before the new enemies are added to the same lists. Then the background is set and
    /// the enemies are spawned and levelled. The parameterless PrepareBattle fills the window last.
    /// </summary>
    public void PrepareBattle(List<Enemy> newEnemies, BattleType newBattleType, int levelDif, int addDif, bool isQuest)
    {
        ClearAll();
        isQuestBattle = isQuest;
        if (isQuestBattle)
        {
            // Takes a random background from the quest or the mission, whichever isQuest selects.
            // That object must be assigned before this call.
            UIController.instance.SetBattleBackground(battleQuest.battleBack.GetRandomSprite());
        }
        else
        {
            UIController.instance.SetBattleBackground(battleMission.battleBack.GetRandomSprite());
        }
        for (int i = 0; i < newEnemies.Count; i++)
        {
            // Instantiate makes a scene copy of the enemy, so level changes and damage affect the
            // copy and not the source. ClearAllEnemies destroys these copies later.
            BattleHero newBattleEnemy = new BattleHero(Instantiate(newEnemies[i]));
            newBattleEnemy.currEnemyStats.SetLevelStat(levelDif, addDif);
            newBattleEnemy.currEnemyStats.ReloadAllSkills();
            battleEnemies.Add(newBattleEnemy);
        }
        ReloadTeam();
        battleType = newBattleType;
        // Takes player from playerBattle for now. The PrepareBattle call below sets it again from
        // PlayerStats.instance.playerChar.
        player = playerBattle.currHeroStats;
        // newEnemies must not be empty, or this index fails.
        currBattleEnemy = battleEnemies[0];
        PrepareBattle();
    }

    #endregion

    #region Battle

    /// <summary>
    /// Wraps each team ally in a BattleHero and reloads its skills. Only allies after the first get
    /// a card in the team anchor; the first is the player's hero, which is shown by the main hp and
    /// mana bars. Every enemy gets a card. Each card is ticked once so it shows its starting state.
    /// </summary>
    public void ReloadPlayerTeam()
    {
        for (int i = 0; i < PlayerStats.instance.teamAlly.Count; i++)
        {
            BattleHero newBattleAlly = new BattleHero(PlayerStats.instance.teamAlly[i]);
            battleAllies.Add(newBattleAlly);
            newBattleAlly.currHeroStats.ReloadAllSkills();
            if (i != 0)
            {
                BattleHeroUI newBattleUI = Instantiate(battleHeroPrefab, allyTeamBattleAncor);
                newBattleUI.CreateUI(newBattleAlly);
                battleAlliesUI.Add(newBattleUI);
                newBattleUI.Tick();
                newBattleAlly.currUI = newBattleUI;
            }
        }
        // teamAlly must hold at least one ally, or this index fails.
        playerBattle = battleAllies[0];

        for (int i = 0; i < battleEnemies.Count; i++)
        {
            BattleHeroUI newBattleUI = Instantiate(battleHeroPrefab, enemyTeamBattleAncor);
            newBattleUI.CreateUI(battleEnemies[i]);
            battleEnemiesUI.Add(newBattleUI);
            newBattleUI.Tick();
            battleEnemies[i].currUI = newBattleUI;
        }
    }

    /// <summary>
    /// Switches from the preparation window to the fight. The team and enemy wrappers are built
    /// before ShowEnemy and the loop run. BattleCor yields at the top of its loop, so the rest of
    /// this method finishes before the first turn update. A ready SilentAttack is spent at the
    /// start and its result is ignored.
    /// </summary>
    public void StartBattle()
    {
        prepareWindow.SetActive(false);
        battleWindow.SetActive(true);
        ReloadPlayerTeam();
        ShowEnemy();
        isFight = true;
        combo = 0;
        StartCoroutine(BattleCor());
        GetPassiveSkill("SilentAttack", true);
        ChangePlayerHpBar();
        TutorialController.instance.ShowFirstTutorial("BattleTutorial");
    }

    /// <summary>
    /// Per-frame fight loop. Each fighter's turnCount fills from its speed until it passes 100. The
    /// fighter then takes its turn and the meter drops by 100. The loop ends when BattleEnd clears
    /// isFight.
    /// </summary>
    IEnumerator BattleCor()
    {
        while (isFight)
        {
            yield return null;
            // Lose starts BattleEnd, whose first step runs at once and clears isFight. The loop
            // therefore stops after finishing this pass.
            if (playerBattle.isDead)
            {
                Lose();
            }
            // Runs even while paused, so a dead enemy is replaced, or Win is called, during the
            // death fade.
            CheckEnemy();
            if (!pause)
            {
                for (int i = 0; i < battleAllies.Count; i++)
                {
                    if (battleAllies[i] == playerBattle)
                    {
                        ChangePlayerHpBar();
                    }
                    // The player's hero fills at full speed and the other allies at half. With
                    // speed 40 and deltaTime 0.02, the player gains 0.8 per frame and an ally
                    // gains 0.4.
                    if (battleAllies[i].turnCount <= 100)
                    {
                        if (battleAllies[i].currHeroStats == player)
                        {
                            battleAllies[i].turnCount += battleAllies[i].GetSpeed() * Time.deltaTime;
                        }
                        else
                        {
                            battleAllies[i].turnCount += battleAllies[i].GetSpeed() * Time.deltaTime / 2;
                        }
                    }
                    else
                    {
                        // Subtracting instead of resetting keeps the overflow: a meter at 100.6
                        // starts the next turn at 0.6.
                        battleAllies[i].turnCount -= 100;
                        battleAllies[i].StatusesTick();
                        // A ready BattleMastery heals 2.5% of max hp at the start of the turn;
                        // with hpMax 400 that is 10.
                        if (GetPassiveSkill("BattleMastery", battleAllies[i], true))
                        {
                            battleAllies[i].Heal(battleAllies[i].currHeroStats.hpMax * 0.025f);
                        }
                        // A stunned or dead ally still has its meter reduced and its statuses
                        // ticked, but it skips the action.
                        if (!battleAllies[i].GetStatus(BattleStatus.StatusType.Stun) && !battleAllies[i].isDead)
                        {
                            // Allies other than the player attack on their own. The player's turn
                            // only creates an attack button.
                            if (player != battleAllies[i].currHeroStats)
                            {
                                if (battleType == BattleType.Single)
                                {
                                    // In Single mode every ally hits the shown enemy, and the
                                    // effect lands at a random offset around the enemy sprite. In
                                    // other modes the target is a random living enemy.
                                    Attack(battleAllies[i], currBattleEnemy, battleAllies[i].GetAttack(), UIController.instance.enemySprite.rectTransform.position + new Vector3(UnityEngine.Random.Range(-1.5f, 1.5f), UnityEngine.Random.Range(-1f, 2f)), battleAllies[i].currHeroStats.attackEffect);
                                }
                                else
                                {
                                    Attack(battleAllies[i], FindTarget(true), battleAllies[i].GetAttack(), Vector3.zero, battleAllies[i].currHeroStats.attackEffect);
                                }
                            }
                            else
                            {
                                UIController.instance.GenerateAttackButton();
                            }
                        }
                    }
                }
                for (int i = 0; i < battleAlliesUI.Count; i++)
                {
                    battleAlliesUI[i].Tick();
                }
                // Enemies fill at half speed against the same 100 threshold as the allies.
                for (int i = 0; i < battleEnemies.Count; i++)
                {
                    if (battleEnemies[i].turnCount <= 100)
                    {
                        battleEnemies[i].turnCount += battleEnemies[i].GetSpeed() * Time.deltaTime / 2;
                    }
                    else
                    {
                        battleEnemies[i].turnCount -= 100;
                        battleEnemies[i].StatusesTick();
                        if (!battleEnemies[i].GetStatus(BattleStatus.StatusType.Stun) && !battleEnemies[i].isDead)
                        {
                            // In Single mode only the shown enemy attacks. The others still have
                            // their meters reduced and their statuses ticked.
                            if (battleType == BattleType.Single)
                            {
                                Debug.Log("SINGLE ALL!");
                                if (battleEnemies[i] == currBattleEnemy)
                                {
                                    Debug.Log("ATTACK CURR");
                                    Attack(battleEnemies[i], FindTarget(false), battleEnemies[i].GetAttack(), Vector3.zero, battleEnemies[i].currEnemyStats.attackEffect);
                                }
                            }
                            else
                            {
                                Debug.Log("MULTI ATTACK!");
                                Attack(battleEnemies[i], FindTarget(false), battleEnemies[i].GetAttack(), Vector3.zero, battleEnemies[i].currEnemyStats.attackEffect);
                            }
                        }
                    }
                    // Refreshes the hp bar and the speed bar for the shown enemy only. The speed
                    // bar gets turnCount/100, for example 0.5 at 50.
                    if (battleEnemies[i] == currBattleEnemy)
                    {
                        UIController.instance.ChangeEnemyHp(currEnemy.hp, currEnemy.maxHp);
                        enemySpeedBar.value = currBattleEnemy.turnCount / 100;
                    }
                }
                for (int i = 0; i < battleEnemiesUI.Count; i++)
                {
                    battleEnemiesUI[i].Tick();
                }
            }
        }
    }

    /// <summary>
    /// Pauses the fight until ShowEnemy's fade-in calls UnPause. The new enemy must have enemy
    /// stats, because currEnemy is read from them.
    /// </summary>
    public void SelectNewEnemy(BattleHero newEnemy)
    {
        pause = true;
        currEnemy = newEnemy.currEnemyStats;
        currBattleEnemy = newEnemy;
        ShowEnemy();
    }

    /// <summary>
    /// If the shown enemy is dead or unset, the first living enemy in list order becomes current.
    /// Win is called only when no enemy is left alive.
    /// </summary>
    public void CheckEnemy()
    {
        bool isWin = true;
        if (currBattleEnemy.isDead || currEnemy == null || currBattleEnemy == null)
        {
            for (int i = 0; i < battleEnemies.Count; i++)
            {
                if (!battleEnemies[i].isDead)
                {
                    isWin = false;
                    currEnemy = battleEnemies[i].currEnemyStats;
                    currBattleEnemy = battleEnemies[i];
                    break;
                }
            }
        }
        else
        {
            isWin = false;
        }

        if (isWin)
        {
            Win();
        }
    }

    /// <summary>
    /// isHero names the attacker's side: true picks among living enemies, false among living
    /// allies. The pick is uniformly random. The method returns null, with an error log, when
    /// nobody is alive or the fight has ended; Attack ignores a null target.
    /// </summary>
    public BattleHero FindTarget(bool isHero)
    {
        BattleHero target = null;

        List<BattleHero> heroes = new List<BattleHero>();
        if (isHero)
        {
            for (int i = 0; i < battleEnemies.Count; i++)
            {
                if (!battleEnemies[i].isDead)
                {
                    heroes.Add(battleEnemies[i]);
                }
            }
        }
        else
        {
            for (int i = 0; i < battleAllies.Count; i++)
            {
                if (!battleAllies[i].isDead)
                {
                    heroes.Add(battleAllies[i]);
                }
            }
        }
        if (isFight)
        {
            if (heroes.Count > 0)
            {
                // The integer Random.Range excludes its maximum, so the index runs from 0 to
                // Count-1.
                target = heroes[UnityEngine.Random.Range(0, heroes.Count)];
            }
            else
            {
                Debug.LogError("WRONG TARGET");
            }
        }
        else
        {
            Debug.LogError("WRONG TARGET");
        }
        return target;
    }

    /// <summary>
    /// Resolves one hit in this order: random variance, then status rolls, crit, defence, the
    /// minimum of 1, triggers, damage, counterattack and finally feedback. vampireCount is a
    /// percentage of the damage healed back to the attacker. Nothing happens if the attacker or the
    /// target is null.
    /// </summary>
    public void Attack(BattleHero attacker, BattleHero target, float attackPower, Vector3 attackPos, GameObject attackEffect = null,
        List<BattleStatus> statuses = null, int addedCombo = 0, float addedCrit = 0, bool ignoreDefence = false , float vampireCount = 0)
    {
        if (attacker != null && target != null)
        {
            // Damage varies by ±20%: an attack of 50 deals 40 to 60 before crit and defence.
            float damageCount = attackPower * UnityEngine.Random.Range(0.8f, 1.2f);
            if (statuses != null)
            {
                for (int j = 0; j < statuses.Count; j++)
                {
                    // Compares chance with an integer roll from 0 to 99. A chance of 30 succeeds
                    // on rolls 0–29, and a chance of 100 always succeeds.
                    if (statuses[j].chance > UnityEngine.Random.Range(0, 100))
                    {
                        // Negative statuses go to the target and positive ones to the attacker.
                        // Each is a fresh copy, so the template's lifeTime is not shared between
                        // holders.
                        if (statuses[j].negative)
                        {
                            target.AddStatuses(new List<BattleStatus> { new BattleStatus(statuses[j].type, statuses[j].lifeTime, statuses[j].count, statuses[j].negative) });
                        }
                        else
                        {
                            attacker.AddStatuses(new List<BattleStatus> { new BattleStatus(statuses[j].type, statuses[j].lifeTime, statuses[j].count, statuses[j].negative)});
                        }
                    }
                }
            }

            // Any multiplier above 1 counts as a crit and is shown as "CRIT".
            float critModify = attacker.GetCritModify(addedCrit);
            bool isCrit = false;
            damageCount *= critModify;
            if (critModify > 1) { isCrit = true; }

            // A ready "TargetStrikes" on the player is spent through UseSkill on the player's own
            // attack.
            if (attacker == playerBattle && GetPassiveSkill("TargetStrikes", true))
            {
                ignoreDefence = true;
            }

            // Subtracts 85% of defence. When damage is below that amount, it is cut to 15%
            // instead. Damage 100 against defence 40 becomes 66, and damage 20 against defence 40
            // becomes 3.
            if (!ignoreDefence)
            {
                if (damageCount < target.GetDefence() * 0.85f)
                {
                    damageCount *= 0.15f;
                }
                else
                {
                    damageCount -= target.GetDefence() * 0.85f;
                }
            }

            // Every hit deals at least 1.
            if (damageCount < 1) { damageCount = 1; }

            // An Invicible target skips the whole block: no damage, no triggers, no feedback and
            // no lifesteal.
            if (!target.GetStatus(BattleStatus.StatusType.Invicible))
            {
                // Target triggers run before attacker triggers, and both run before the damage is
                // applied. An enemy attacker also calls UseSkill on every hit and, if it has a
                // ready EnemyVampire, heals 35% of this hit.
                if (!target.isHero)
                {
                    target.currEnemyStats.DamageTriggers(attacker, target);
                }
                else
                {
                    target.currHeroStats.DamageTriggers(attacker, target);
                }

                if (!attacker.isHero)
                {
                    attacker.currEnemyStats.AttackTriggers(attacker, target);
                    attacker.currEnemyStats.UseSkill(attacker);
                    if (GetPassiveSkill("EnemyVampire", attacker, false))
                    {
                        attacker.Heal(damageCount * 0.35f);
                    }
                }
                else
                {
                    attacker.currHeroStats.AttackTriggers(attacker, target);
                }


                // The damage is applied only after all triggers, so they see the target's hp from
                // before the hit.
                target.Damage(damageCount);

                // A CounterAttack status returns 25% of the target's attack, rounded up: an attack
                // of 30 deals 8. This damage goes straight to Damage, with no defence or crit.
                if (target.GetStatus(BattleStatus.StatusType.CounterAttack))
                {
                    attacker.Damage(Mathf.CeilToInt(target.GetAttack() * 0.25f));
                }

                // Feedback depends on who was hit: the main enemy sprite, the player's hp bar, or
                // the target's card.
                if (target == currBattleEnemy)
                {
                    if (attackEffect != null)
                    {
                        Instantiate(attackEffect, attackPos, Quaternion.identity);
                    }

                    if (!isCrit)
                    {
                        ShowText(Mathf.Ceil(damageCount).ToString(), Color.red, 50, attackPos);
                    }
                    else
                    {
                        ShowText("CRIT " + Mathf.Ceil(damageCount).ToString(), Color.red, 70, attackPos);
                    }
                    // The shake and the red flash end in ResetEnemySprite, which clears the
                    // position, colour and scale changes.
                    UIController.instance.enemySprite.transform.DOShakePosition(0.15f, 15, 550, 90, false, true);
                    UIController.instance.enemySprite.DOColor(new Color(0.75f, 0, 0), 0.15f).OnComplete(() => { ResetEnemySprite(); });
                }
                else if (target == playerBattle)
                {
                    if (!isCrit)
                    {
                        ShowText(Mathf.Ceil(damageCount).ToString(), Color.red, 35, hpBar.GetComponent<RectTransform>().position);
                    }
                    else
                    {
                        ShowText("CRIT " + Mathf.Ceil(damageCount).ToString(), Color.red, 45, hpBar.GetComponent<RectTransform>().position);
                    }
                    if (attackEffect != null)
                    {
                        Instantiate(attackEffect, hpBar.GetComponent<RectTransform>().position, Quaternion.identity);
                    }
                }
                else
                {
                    if (attackEffect != null)
                    {
                        Instantiate(attackEffect, target.currUI.GetComponent<RectTransform>().position, Quaternion.identity);
                    }
                    if (!isCrit)
                    {
                        ShowText(Mathf.Ceil(damageCount).ToString(), Color.red, 35, target.currUI.GetComponent<RectTransform>().position);
                    }
                    else
                    {
                        ShowText("CRIT " + Mathf.Ceil(damageCount).ToString(), Color.red, 45, target.currUI.GetComponent<RectTransform>().position);
                    }
                }

                // The shown enemy attacking gets a punch-scale effect, which is reset in the same
                // way.
                if (attacker == currBattleEnemy)
                {

                    UIController.instance.enemySprite.transform.DOPunchScale(new Vector3(0.25f, 0.25f), 0.15f, 10).OnComplete(() => { ResetEnemySprite(); });
                }
                if (attacker == playerBattle)
                {
                    if (isCrit)
                    {
                        // A crit by the player spends a ready HeroRage.
                        GetPassiveSkill("HeroRage", true);
                    }
                    // A ready StrikeSeries pushes the target's meter back by 10, but never below
                    // 0.
                    if (GetPassiveSkill("StrikeSeries", true))
                    {
                        target.turnCount -= 10;
                        if (target.turnCount < 0)
                        {
                            target.turnCount = 0;
                        }
                    }
                }

                // Heals the attacker by vampireCount percent of the damage: 80 damage with
                // vampireCount 25 heals 20.
                if (vampireCount > 0)
                {
                    attacker.Heal(damageCount * vampireCount / 100);
                }
            }
        }
    }

    /// <summary>
    /// Adds a fresh copy of each template to the player's hero, so the templates are never stored
    /// or counted down themselves.
    /// </summary>
    public void AddPlayerStatuses(List<BattleStatus> battleStatuses)
    {
        for (int i = 0; i < battleStatuses.Count; i++)
        {
            playerBattle.AddStatuses(new List<BattleStatus> { new BattleStatus(battleStatuses[i].type, battleStatuses[i].lifeTime, battleStatuses[i].count, battleStatuses[i].negative) });
        }
    }

    public void AddTargetStatuses(List<BattleStatus> battleStatuses, BattleHero targetHero)
    {
        for (int i = 0; i < battleStatuses.Count; i++)
        {
            targetHero.AddStatuses(new List<BattleStatus> { new BattleStatus(battleStatuses[i].type, battleStatuses[i].lifeTime, battleStatuses[i].count, battleStatuses[i].negative) });
        }
    }

    /// <summary>
    /// Player attack with an effect at the given position. Unlike PlayerAttackButton, it leaves
    /// turnCount unchanged.
    /// </summary>
    public void AttackButton(Vector3 effectPos)
    {
        Attack(playerBattle, currBattleEnemy, playerBattle.GetAttack(), effectPos, playerBattle.currHeroStats.attackEffect);
    }

    public void PlayerAttackReady()
    {
        playerAttackButton.interactable = true;
    }

    /// <summary>
    /// Empties the player's meter and disables the button before attacking the shown enemy without
    /// an effect.
    /// </summary>
    public void PlayerAttackButton()
    {
        playerBattle.turnCount = 0;
        playerAttackButton.interactable = false;
        playerAttackButton.GetComponent<Image>().fillAmount = playerBattle.turnCount / 100;
        Attack(playerBattle, currBattleEnemy, playerBattle.GetAttack(), UIController.instance.enemySprite.rectTransform.position);
    }

    /// <summary>
    /// The colour is set at once as well as tweened, and the offsets and scale are reset to undo
    /// the shake and the punch tweens.
    /// </summary>
    public void ResetEnemySprite()
    {
        UIController.instance.enemySprite.DOColor(Color.white, 0.15f);
        UIController.instance.enemySprite.color = new Color(1, 1, 1, 1);
        UIController.instance.enemySprite.rectTransform.offsetMax = new Vector2(0, 0);
        UIController.instance.enemySprite.rectTransform.offsetMin = new Vector2(0, 0);
        UIController.instance.enemySprite.rectTransform.localScale = new Vector2(1, 1);
    }

    /// <summary>
    /// The text is copied from UIController's own hp and mana labels. The bars tween to the ratio:
    /// hp 150 of 200 gives 0.75.
    /// </summary>
    public void ChangePlayerHpBar()
    {
        hpCount.text = UIController.instance.hpCount.text;
        hpBar.DOValue(player.hp / player.hpMax, 0.2f);

        manaCount.text = UIController.instance.manaCount.text;
        manaBar.DOValue(player.mana / player.manaMax, 0.2f);
    }

    /// <summary>
    /// Destroys the enemy copies made in PrepareBattle and all battle cards. For allies only the
    /// wrapper list is emptied; their Ally objects are not destroyed here.
    /// </summary>
    public void ClearAllEnemies()
    {
        enemies.Clear();
        for (int i = 0; i < battleEnemies.Count; i++)
        {
            Destroy(battleEnemies[i].currEnemyStats.gameObject);
        }
        battleEnemies.Clear();
        battleAllies.Clear();
        currEnemy = null;
        currBattleEnemy = null;

        for (int i = 0; i < battleAlliesUI.Count; i++)
        {
            Destroy(battleAlliesUI[i].gameObject);
        }
        battleAlliesUI.Clear();
        for (int i = 0; i < battleEnemiesUI.Count; i++)
        {
            Destroy(battleEnemiesUI[i].gameObject);
        }
        battleEnemiesUI.Clear();
    }

    /// <summary>
    /// Loads the GameText prefab from Resources on each call. A small random offset keeps repeated
    /// numbers at the same spot from overlapping exactly.
    /// </summary>
    public void ShowText(string newText, Color color, int fontSize, Vector3 pos)
    {
        Instantiate(Resources.Load<GameText>("GameText"), pos + new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f)), Quaternion.identity).CreateText(newText, color, fontSize);
    }

    /// <summary>
    /// Turning the toggle on removes any attack buttons already shown.
    /// </summary>
    public void EnableAutoBattle(Toggle toggle)
    {
        autoFight = toggle.isOn;
        if (autoFight)
        {
            UIController.instance.DeleteAllAttackButtons();
        }
    }

    /// <summary>
    /// Called by BattleHero.Damage when the shown enemy dies. It clears enemy indicators, counts a
    /// kill and pauses. ShowEnemy runs after the fade, by which time CheckEnemy has usually moved
    /// currBattleEnemy to the next living enemy. Below a time scale of 0.5 the fades are nearly
    /// instant.
    /// </summary>
    public void DeathEnemy()
    {
        CleanAllEffects(true);
        MissionController.instance.AddProgress(1, Mission.MissionType.Kill);
        pause = true;
        if (Time.timeScale >= 0.5f)
        {
            UIController.instance.DeleteAllAttackButtons();
            UIController.instance.enemySprite.DOColor(Color.black, 0.3f);
            UIController.instance.enemySprite.DOFade(0, 0.5f).OnComplete(() => { ShowEnemy(); });
        }
        else
        {
            UIController.instance.enemySprite.DOColor(Color.black, 0.01f);
            UIController.instance.enemySprite.DOFade(0, 0.01f).OnComplete(() => { ShowEnemy(); });
        }
    }

    /// <summary>
    /// Shows a living current enemy and unpauses once its fade-in ends. If the current enemy is
    /// dead, the sprite fades out and pause is not cleared. Nothing happens if the current enemy
    /// has no enemy stats.
    /// </summary>
    public void ShowEnemy()
    {
        if (currBattleEnemy.currEnemyStats != null)
        {
            if(Time.timeScale >= 0.5f)
            {
                if (!currBattleEnemy.isDead)
                {
                    UIController.instance.enemySprite.sprite = currBattleEnemy.currEnemyStats.enemySprite;
                    enemyName.text = currBattleEnemy.currEnemyStats.enemyName;
                    UIController.instance.enemySprite.DOColor(Color.white, 0.3f);
                    UIController.instance.enemySprite.DOFade(1, 0.5f).OnComplete(() => { UnPause(); });
                }
                else
                {
                    enemyName.text = "";
                    UIController.instance.enemySprite.DOFade(0, 1);
                }
            }
            else
            {
                if (!currBattleEnemy.isDead)
                {
                    UIController.instance.enemySprite.sprite = currBattleEnemy.currEnemyStats.enemySprite;
                    enemyName.text = currBattleEnemy.currEnemyStats.enemyName;
                    UIController.instance.enemySprite.DOColor(Color.white, 0.01f);
                    UIController.instance.enemySprite.DOFade(1, 0.01f).OnComplete(() => { UnPause(); });
                }
                else
                {
                    enemyName.text = "";
                    UIController.instance.enemySprite.DOFade(0, 1);
                }
            }
        }
    }

    public void UnPause()
    {
        pause = false;
    }

    /// <summary>
    /// Only the enemy side is handled, so passing false does nothing. Destroy runs at the end of
    /// the frame, so childCount stays the same while the loop walks the children by index.
    /// </summary>
    public void CleanAllEffects(bool isEnemy)
    {
        if (isEnemy)
        {
            for (int i = 0; i < enemyIndicatorAncor.childCount; i++)
            {
                Destroy(enemyIndicatorAncor.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// For the player, finds the first ready skill with that name, spends it through UseSkill and
    /// returns true. For the enemy side, it only checks whether the shown enemy has a skill with
    /// that name. Readiness is not checked and nothing is spent.
    /// </summary>
    public bool GetPassiveSkill(string skillName, bool isPlayer)
    {
        bool skillResult = false;
        if (isPlayer)
        {
            for (int i = 0; i < playerBattle.currHeroStats.skills.Count; i++)
            {
                if (playerBattle.currHeroStats.skills[i].skillName == skillName && playerBattle.currHeroStats.skills[i].isReady)
                {
                    skillResult = true;
                    playerBattle.currHeroStats.skills[i].UseSkill();
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < currBattleEnemy.currEnemyStats.skills.Count; i++)
            {
                if (currBattleEnemy.currEnemyStats.skills[i].skillName == skillName)
                {
                    skillResult = true;
                    break;
                }
            }
        }
        return skillResult;
    }

    /// <summary>
    /// Same lookup for a given hero, but both sides require isReady and spend the skill. isHero
    /// must match the hero's kind, because only that kind's stats are read.
    /// </summary>
    public bool GetPassiveSkill(string skillName, BattleHero targetHero, bool isHero)
    {
        bool skillResult = false;
        if (isHero)
        {
            for (int i = 0; i < targetHero.currHeroStats.skills.Count; i++)
            {
                if (targetHero.currHeroStats.skills[i].skillName == skillName && targetHero.currHeroStats.skills[i].isReady)
                {
                    skillResult = true;
                    targetHero.currHeroStats.skills[i].UseSkill();
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < targetHero.currEnemyStats.skills.Count; i++)
            {
                if (targetHero.currEnemyStats.skills[i].skillName == skillName && targetHero.currEnemyStats.skills[i].isReady)
                {
                    skillResult = true;
                    targetHero.currEnemyStats.skills[i].UseSkill();
                    break;
                }
            }
        }
        return skillResult;
    }

    public void ActivateSkillButtons(bool active)
    {
        for (int i = 0; i < skillButtons.Count; i++)
        {
            skillButtons[i].GetComponent<Button>().interactable = active;
        }
    }

    #endregion

    #region PostBattle

    /// <summary>
    /// Sets the result texts, then BattleEnd does the rest.
    /// </summary>
    public void Lose()
    {
        Debug.Log("LOSE");
        resultText.text = "Поражение";
        rewardText.text = "Награды отсутствуют";
        StartCoroutine(BattleEnd(false));
    }

    public void Win()
    {
        Debug.Log("WIN");
        resultText.text = "Победа";
        rewardText.text = "Награды:";
        StartCoroutine(BattleEnd(true));
    }

    /// <summary>
    /// Clearing isFight stops BattleCor. The frame waits let the last loop pass and UI changes
    /// settle. Rewards are built before the quest or mission is told the result, so CreateReward
    /// still sees the mission's old completion flag. Only missions offer a restart.
    /// </summary>
    public IEnumerator BattleEnd(bool isWin)
    {
        Debug.Log("BATTLE END");
        isFight = false;
        PlayerStats.instance.transform.position = new Vector3(0, 0, -10);
        yield return null;
        UIController.instance.DeleteAllAttackButtons();
        prepareWindow.SetActive(false);
        battleWindow.SetActive(false);
        battleEndWindow.SetActive(true);
        if(isWin)
        {
            CreateReward();
        }
        yield return null;
        if (isQuestBattle)
        {
            battleQuest.FightEnd(isWin);
            restartBattleButton.gameObject.SetActive(false);
        }
        else
        {
            battleMission.MissionEnd(isWin);
            restartBattleButton.gameObject.SetActive(true);
        }
        Debug.Log("Battle win: " + isWin);
    }

    /// <summary>
    /// A quest shows its missionPrice entries. A mission shows rewardsFirst until missionComplite
    /// is set, and rewards after that. Only entries marked isDrop are shown.
    /// </summary>
    public void CreateReward()
    {
        if (isQuestBattle)
        {
            for (int i = 0; i < battleQuest.missionPrice.Count; i++)
            {
                if (battleQuest.missionPrice[i].isDrop)
                {
                    RewardBoxUI newReward = Instantiate(rewardPrefab, rewardAncor);
                    newReward.ShowReward(battleQuest.missionPrice[i]);
                    rewards.Add(newReward);
                }
            }
        }
        else
        {
            if (battleMission.missionComplite)
            {
                for (int i = 0; i < battleMission.rewards.Count; i++)
                {
                    if (battleMission.rewards[i].isDrop)
                    {
                        RewardBoxUI newReward = Instantiate(rewardPrefab, rewardAncor);
                        newReward.ShowReward(battleMission.rewards[i]);
                        rewards.Add(newReward);
                    }
                }
            }
            else
            {
                for (int i = 0; i < battleMission.rewardsFirst.Count; i++)
                {
                    if (battleMission.rewardsFirst[i].isDrop)
                    {
                        RewardBoxUI newReward = Instantiate(rewardPrefab, rewardAncor);
                        newReward.ShowReward(battleMission.rewardsFirst[i]);
                        rewards.Add(newReward);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reports false to the active quest or mission, if one is assigned. It then clears the battle
    /// and goes back to the main screen, music and ads.
    /// </summary>
    public void ExitBattle()
    {
        if (isQuestBattle)
        {
            if (battleQuest != null)
            {
                battleQuest.FightEnd(false);
            }
        }
        else
        {
            if (battleMission != null)
            {
                battleMission.MissionEnd(false);
            }
        }
        ClearAll();
        battleEndWindow.SetActive(false);
        UIController.instance.OpenBattleWindow(false);
        AudioController.instance.MainTheme();
        AdsController.instance.ReShowAds();
    }

    /// <summary>
    /// Resets all battle state and UI. It runs at the start of every new battle and on exit.
    /// </summary>
    public void ClearAll()
    {
        UIController.instance.DeleteAllAttackButtons();
        ResetEnemySprite();
        ClearAllEnemies();
        ClearRewards();
        currEnemy = null;
        currBattleEnemy = null;
    }

    public void ClearRewards()
    {
        for (int i = 0; i < rewards.Count; i++)
        {
            Destroy(rewards[i].gameObject);
        }
        rewards.Clear();
    }

    /// <summary>
    /// Only missions can restart: the battle is exited and the mission starts again.
    /// </summary>
    public void RestartMission()
    {
        if (battleMission != null)
        {
            ExitBattle();
            battleMission.StartMission();
        }
    }

    /// <summary>
    /// True when every ally other than PlayerStats.instance.currAlly is dead, and also when the
    /// list is empty.
    /// </summary>
    public bool IsPlayerAlone()
    {
        bool result = true;
        for (int i = 0; i < battleAllies.Count; i++)
        {
            if (battleAllies[i].currHeroStats != PlayerStats.instance.currAlly && !battleAllies[i].isDead)
            {
                result = false;
            }
        }
        return result;
    }
    #endregion

    #region BattleClasses

    /// <summary>
    /// A timed effect on a fighter. chance is used only when Attack rolls a status from a template.
    /// The constructor does not set chance, so copies have 0.
    /// </summary>
    [Serializable]
    public class BattleStatus
    {
        public enum StatusType
        {
            BreakArmor,
            BreakAttack,
            Slow,
            Poison,
            Stun,
            UpAttack,
            UpArmor,
            Immunity,
            Invicible,
            Shield,
            Fast,
            Heal,
            ManaRegen,
            UnHeal,
            CounterAttack,
            AntiBuff
        }

        public BattleStatus(StatusType _type, float _lifeTime, int _count, bool _negative)
        {
            type = _type;
            lifeTime = _lifeTime;
            count = _count;
            negative = _negative;
        }

        public StatusType type;
        /// <summary>
        /// Counted in the holder's turns: StatusesTick lowers it once per turn.
        /// </summary>
        public float lifeTime;
        public int count;
        public bool negative;
        [Range(0, 100)]
        public float chance;
    }

    /// <summary>
    /// Battle state for one fighter, which wraps either an Ally or an Enemy. isHero says which
    /// stats field is set, and every method branches on it.
    /// </summary>
    [Serializable]
    public class BattleHero
    {
        /// <summary>
        /// Turn meter. BattleCor fills it from GetSpeed and gives a turn when it passes 100.
        /// </summary>
        public float turnCount;
        public Ally currHeroStats;
        public Enemy currEnemyStats;

        public bool isDead;
        public bool isHero;

        public List<BattleStatus> statuses = new List<BattleStatus>();

        public BattleHeroUI currUI;

        public BattleHero(Enemy enemyStats)
        {
            currEnemyStats = enemyStats;
            isHero = false;
        }

        public BattleHero(Ally allyStats)
        {
            currHeroStats = allyStats;
            isHero = true;
        }

        /// <summary>
        /// The player's hero takes rounded-up damage through PlayerStats. A lethal hit there is
        /// cancelled completely if a ready Rescurrection is spent. Other allies lose the raw
        /// amount. At 0 hp or below, a ready DontDie on the player revives the ally at 30% of max
        /// hp; otherwise the ally dies. An enemy that dies spends the player's VictoryForce and, if
        /// it is the shown enemy, starts DeathEnemy.
        /// </summary>
        public void Damage(float damageCount)
        {
            if (isHero)
            {
                if (currHeroStats == Battle.instance.player)
                {
                    // Lethal check with rounding: at hp 20, damage 19.2 rounds up to 20, which
                    // counts as lethal.
                    if (Mathf.CeilToInt(damageCount) >= PlayerStats.instance.playerChar.hp)
                    {
                        if (!Battle.instance.GetPassiveSkill("Rescurrection", true))
                        {
                            PlayerStats.instance.Damage(Mathf.CeilToInt(damageCount), true);
                        }
                        else
                        {
                            Debug.Log("USE RESCURRECTION");
                        }
                    }
                    else
                    {
                        PlayerStats.instance.Damage(Mathf.CeilToInt(damageCount), true);
                    }
                }
                else
                {
                    currHeroStats.hp -= damageCount;
                }
                if (currHeroStats.hp <= 0 && !isDead)
                {
                    // Spends a ready LastHero on every ally death check and only logs it.
                    if (Battle.instance.GetPassiveSkill("LastHero", true))
                    {
                        Debug.Log("Use last hero");
                    }
                    if (!Battle.instance.GetPassiveSkill("DontDie", true))
                    {
                        isDead = true;
                        if (currUI != null)
                        {
                            currUI.Death();
                        }
                        currHeroStats.hp = 0;
                    }
                    else
                    {
                        // Revives at 30% of max hp: 150 when hpMax is 500.
                        currHeroStats.hp = currHeroStats.hpMax * 0.3f;
                    }
                }

            }
            else
            {
                currEnemyStats.hp -= damageCount;
                if (currEnemyStats.hp <= 0 && !isDead)
                {
                    isDead = true;
                    Battle.instance.GetPassiveSkill("VictoryForce", true);
                    if (Battle.instance.currBattleEnemy == this)
                    {
                        UIController.instance.ChangeEnemyHp(currEnemyStats.hp, currEnemyStats.maxHp);
                        Battle.instance.DeathEnemy();
                    }
                    if (currUI != null)
                    {
                        currUI.Death();
                    }
                    currEnemyStats.hp = 0;
                }
            }

            if (currUI != null)
            {
                currUI.Damage();
            }
        }

        /// <summary>
        /// Does nothing while the fighter has UnHeal or is dead. Hero hp is capped at hpMax, and
        /// enemies heal through their own Heal. The text shows the amount asked for, even when the
        /// cap reduces the actual gain.
        /// </summary>
        public void Heal(float healCount)
        {
            if (!GetStatus(BattleStatus.StatusType.UnHeal) && !isDead)
            {
                if (isHero)
                {
                    currHeroStats.hp += healCount;
                    if (currHeroStats.hp > currHeroStats.hpMax)
                    {
                        currHeroStats.hp = currHeroStats.hpMax;
                    }
                }
                else
                {
                    currEnemyStats.Heal(healCount);
                }

                if (this == Battle.instance.playerBattle)
                {
                    Battle.instance.ShowText("+" + Mathf.Ceil(healCount), Color.green, 45, Battle.instance.hpBar.GetComponent<RectTransform>().position);
                }
                else if (this == Battle.instance.currBattleEnemy)
                {
                    Battle.instance.ShowText("+" + Mathf.Ceil(healCount), Color.green, 45, UIController.instance.enemySprite.GetComponent<RectTransform>().position);
                }
                else
                {
                    Battle.instance.ShowText("+" + Mathf.Ceil(healCount), Color.green, 35, currUI.GetComponent<RectTransform>().position);
                }
            }
        }

        /// <summary>
        /// Base speed times Fast (1.5) and Slow (0.5). The player's own hero below 35% hp also
        /// gains ×1.35: speed 40 with Slow at low hp gives 27.
        /// </summary>
        public float GetSpeed()
        {
            float speed = 0;
            if (isHero)
            {
                speed = currHeroStats.speed;
            }
            else
            {
                speed = currEnemyStats.speed;
            }
            speed *= GetEffectModify(BattleStatus.StatusType.Fast) * GetEffectModify(BattleStatus.StatusType.Slow);
            if (isHero && currHeroStats == PlayerStats.instance.playerChar && currHeroStats.hp < currHeroStats.hpMax * 0.35f)
            {
                speed *= 1.35f;
            }
            return speed;
        }

        /// <summary>
        /// Base attack times BreakAttack (0.5) and UpAttack (1.5). The player's own hero below 35%
        /// hp also gains ×1.5: 60 with UpAttack at low hp gives 135.
        /// </summary>
        public float GetAttack()
        {
            float attack = 0;
            if (isHero)
            {
                attack = currHeroStats.attack;
            }
            else
            {
                attack = currEnemyStats.attack;
            }
            attack *= GetEffectModify(BattleStatus.StatusType.BreakAttack) * GetEffectModify(BattleStatus.StatusType.UpAttack);
            if (isHero && currHeroStats == PlayerStats.instance.playerChar && currHeroStats.hp < currHeroStats.hpMax * 0.35f)
            {
                attack *= 1.5f;
            }
            return attack;
        }

        /// <summary>
        /// Rolls an integer from 0 to 99 against critChance plus the bonus. A hero's crit adds
        /// critDamage/100, so critDamage 50 gives 1.5. An enemy's crit adds a random 0.25 to 0.85.
        /// </summary>
        public float GetCritModify(float addedCritChance)
        {
            float critModify = 1;
            if (isHero)
            {
                if (currHeroStats.critChance + addedCritChance > UnityEngine.Random.Range(0, 100))
                {
                    critModify += currHeroStats.critDamage / 100;
                }
            }
            else
            {
                if (currEnemyStats.critChance + addedCritChance > UnityEngine.Random.Range(0, 100))
                {
                    critModify += UnityEngine.Random.Range(0.25f, 0.85f);
                }
            }
            return critModify;
        }

        /// <summary>
        /// Base defence times BreakArmor (0.3) and UpArmor (1.7); having both gives 0.51. The
        /// player's own hero below 35% hp doubles defence.
        /// </summary>
        public float GetDefence()
        {
            float defence = 0;
            if (isHero)
            {
                defence = currHeroStats.defence;
            }
            else
            {
                defence = currEnemyStats.def;
            }
            defence *= GetEffectModify(BattleStatus.StatusType.BreakArmor) * GetEffectModify(BattleStatus.StatusType.UpArmor);
            if (isHero && currHeroStats == PlayerStats.instance.playerChar && currHeroStats.hp < currHeroStats.hpMax * 0.35f)
            {
                defence *= 2;
            }
            return defence;
        }

        /// <summary>
        /// Called once per turn of the holder. Each status fires first, then its lifeTime drops and
        /// it is removed at 0. A status with lifeTime 3 fires on three turns. A lifeTime below 1
        /// fires once and is removed. Below a time scale of 0.5, statuses fire but never count
        /// down. The i-- after a removal keeps the loop on the next entry.
        /// </summary>
        public void StatusesTick()
        {
            for (int i = 0; i < statuses.Count; i++)
            {
                ActivateStatuses(statuses[i]);
                if (Time.timeScale >= 0.5f)
                {
                    if (statuses[i].lifeTime >= 1)
                    {
                        statuses[i].lifeTime--;
                        if (statuses[i].lifeTime <= 0)
                        {
                            statuses.Remove(statuses[i]);
                            i--;
                        }
                    }
                    else
                    {
                        statuses.Remove(statuses[i]);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Heal restores 10% of max hp and Poison deals 2.5% through Damage, so poison can kill.
        /// With maxHp 400 that is 40 and 10.
        /// </summary>
        public void ActivateStatuses(BattleStatus status)
        {
            if (status.type == BattleStatus.StatusType.Heal)
            {
                if (isHero)
                {
                    Heal(currHeroStats.hpMax * 0.1f);
                }
                else
                {
                    Heal(currEnemyStats.maxHp * 0.1f);
                }
            }
            if (status.type == BattleStatus.StatusType.Poison)
            {
                if (isHero)
                {
                    Damage(currHeroStats.hpMax * 0.025f);
                }
                else
                {
                    Damage(currEnemyStats.maxHp * 0.025f);
                }
            }
        }

        /// <summary>
        /// Negative statuses are blocked by Immunity and positive ones by AntiBuff. A type already
        /// present has its lifeTime raised to the longer one; Poison and Heal instead stack as
        /// extra entries. An enemy with a StunImmunity skill refuses Stun. The given instance is
        /// stored as it is, so callers pass fresh copies. The indicator goes on the main player or
        /// enemy anchor for those two fighters, and on the fighter's card otherwise.
        /// </summary>
        public void AddStatuses(List<BattleStatus> newStatuses)
        {
            for (int i = 0; i < newStatuses.Count; i++)
            {
                bool canAdd = false;
                if (newStatuses[i].negative && !GetStatus(BattleStatus.StatusType.Immunity))
                {
                    if (!GetStatus(newStatuses[i].type))
                    {
                        canAdd = true;
                    }
                    else
                    {
                        if (newStatuses[i].type != BattleStatus.StatusType.Poison)
                        {
                            Debug.Log(newStatuses[i].type + " NEW STATUS EFFECT");
                            if (newStatuses[i].lifeTime > GetStatusRef(newStatuses[i].type).lifeTime)
                            {
                                GetStatusRef(newStatuses[i].type).lifeTime = newStatuses[i].lifeTime;
                            }
                        }
                        else
                        {
                            canAdd = true;
                        }
                    }
                }
                if (!newStatuses[i].negative && !GetStatus(BattleStatus.StatusType.AntiBuff))
                {
                    if (!GetStatus(newStatuses[i].type))
                    {
                        canAdd = true;
                    }
                    else
                    {
                        if (newStatuses[i].type != BattleStatus.StatusType.Heal)
                        {
                            Debug.Log(newStatuses[i].type + " NEW STATUS EFFECT");
                            if (newStatuses[i].lifeTime > GetStatusRef(newStatuses[i].type).lifeTime)
                            {
                                GetStatusRef(newStatuses[i].type).lifeTime = newStatuses[i].lifeTime;
                            }
                        }
                        else
                        {
                            canAdd = true;
                        }
                    }
                }

                if (newStatuses[i].type == BattleStatus.StatusType.Stun)
                {
                    if (!isHero)
                    {
                        if (currEnemyStats.skills.Exists(skill => skill.skillName == "StunImmunity"))
                        {
                            canAdd = false;
                        }
                    }
                }

                if (canAdd)
                {
                    statuses.Add(newStatuses[i]);
                    if (this == Battle.instance.currBattleEnemy || this == Battle.instance.playerBattle)
                    {
                        var newStatus = GameObject.Instantiate(Battle.instance.statusPrefab);
                        if (isHero)
                        {
                            newStatus.GetComponent<RectTransform>().parent = Battle.instance.playerIndicatorAncor;
                        }
                        else
                        {
                            newStatus.GetComponent<RectTransform>().parent = Battle.instance.enemyIndicatorAncor;
                        }
                        newStatus.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
                        newStatus.LoadStatus(newStatuses[i]);

                        if (this == Battle.instance.playerBattle && newStatuses[i].type == BattleStatus.StatusType.Stun)
                        {
                            // A ready Irrepressibility sets the new stun's lifeTime to 0.
                            // StatusesTick runs before the stun check in BattleCor, so at normal
                            // time scale the stun is removed before it can skip a turn.
                            if (Battle.instance.GetPassiveSkill("Irrepressibility", true))
                            {
                                newStatuses[i].lifeTime = 0;
                            }
                        }
                    }
                    else
                    {
                        var newStatus = GameObject.Instantiate(Battle.instance.statusPrefab);
                        newStatus.GetComponent<RectTransform>().parent = currUI.effectsAncor;
                        newStatus.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
                        newStatus.LoadStatus(newStatuses[i]);
                    }
                    if (!isHero)
                    {
                        currEnemyStats.EffectTrigger(newStatuses[i], this);
                    }
                }
            }
        }

        /// <summary>
        /// Checks only whether the status is present; the number of stacked copies does not matter.
        /// </summary>
        public bool GetStatus(BattleStatus.StatusType statusType)
        {
            bool result = false;
            for (int i = 0; i < statuses.Count; i++)
            {
                if (statuses[i].type == statusType)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first matching status, or null if there is none. AddStatuses calls it only
        /// after GetStatus has confirmed a match.
        /// </summary>
        public BattleStatus GetStatusRef(BattleStatus.StatusType statusType)
        {
            BattleStatus result = null;
            for (int i = 0; i < statuses.Count; i++)
            {
                if (statuses[i].type == statusType)
                {
                    result = statuses[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns 1 when the status is absent or its type is not in the table. One copy gives the
        /// full multiplier, so stacking does not increase it.
        /// </summary>
        public float GetEffectModify(BattleStatus.StatusType type)
        {
            float result = 1;
            if (GetStatus(type))
            {
                switch (type)
                {
                    case BattleStatus.StatusType.BreakArmor:
                        result = 0.3f;
                        break;
                    case BattleStatus.StatusType.UpArmor:
                        result = 1.7f;
                        break;
                    case BattleStatus.StatusType.BreakAttack:
                        result = 0.5f;
                        break;
                    case BattleStatus.StatusType.UpAttack:
                        result = 1.5f;
                        break;
                    case BattleStatus.StatusType.Slow:
                        result = 0.5f;
                        break;
                    case BattleStatus.StatusType.Fast:
                        result = 1.5f;
                        break;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Single makes every ally hit the shown enemy and lets only that enemy attack. MultiTarget
    /// picks random living targets on both sides.
    /// </summary>
    public enum BattleType
    {
        Single,
        MultiTarget
    }
    #endregion
}
