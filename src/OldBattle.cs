/*
 * Runs a real-time battle between the player character and a queue of enemy clones, sending
 * visuals to UIController and player health changes to PlayerStats. A StartBattle overload that
 * takes an enemy list clones and levels the enemies, then PrepareBattle fills the prepare window;
 * the parameterless StartBattle sets isFight and starts BattleCor, which launches the enemy-attack
 * and attack-button loops and works through enemies[0] until the list is empty. Both sides keep
 * timed statuses in shared lists: StatusUpdater ages them every frame, ActivateStatusEffect
 * applies Heal and Poison every second, and GetEffectModify turns them into damage and speed
 * multipliers. BattleEnd stops the loops, clears statuses and enemies, and reports the result to
 * the stored quest or mission.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OldBattle : MonoBehaviour
{
    /// <summary>
    /// One timed effect on one side of the fight; lifeTime counts down in seconds, and count acts
    /// as a stack level that rises when the same type is applied again.
    /// </summary>
    [System.Serializable]
    public class BattleStatus
    {
        /// <summary>
        /// GetEffectModify gives numeric multipliers for the armor, attack and speed types;
        /// Immunity blocks six harmful types and AntiBuff blocks eight beneficial ones when
        /// AddStatuses runs.
        /// </summary>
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

        public StatusType type;
        /// <summary>
        /// Seconds left; StatusUpdater removes the entry on the first frame it is found below zero.
        /// </summary>
        public float lifeTime;
        /// <summary>
        /// Heal and Poison ticks scale by count + 1, so a count of 0 gives the base amount and a
        /// count of 2 gives three times that.
        /// </summary>
        public int count;
        /// <summary>
        /// Percent chance to land, rolled only when AddStatuses targets the enemy; player statuses
        /// ignore it.
        /// </summary>
        [Range(0,100)]
        public float chance;

        public BattleStatus(StatusType _type, float _lifeTime, int _count)
        {
            type = _type;
            lifeTime = _lifeTime;
            count = _count;
        }
    }

    /// <summary>
    /// Assigned in Awake, so other scripts reach the battle through this field once the component
    /// has woken.
    /// </summary>
    public static OldBattle instance;

    public List<Enemy> enemies;
    /// <summary>
    /// Always taken from enemies[0], which is why BattleCor removes index 0 when this enemy dies.
    /// </summary>
    public Enemy currEnemy;

    public List<Ally> allies;
    public Ally currAlly;

    /// <summary>
    /// Reassigned from PlayerStats in each PrepareBattle, so stats changed between fights are
    /// picked up.
    /// </summary>
    public Ally player;


    public Slider hpBar;
    public Slider manaBar;
    public Text hpCount;
    public Text manaCount;

    /// <summary>
    /// Each normal hit adds 1 and skills add addedCombo; every point raises normal-hit damage by
    /// 1%. StartBattle resets it to 0.
    /// </summary>
    public int combo;
    public GameObject attackEffect;

    public QuestPoint battleQuest;
    public StoryMission battleMission;
    public bool isQuestBattle;

    /// <summary>
    /// Set by the Damage overload that takes a position; the plain Damage(bool) places its effect
    /// and text here.
    /// </summary>
    public Vector3 lastDamagePos;

    /// <summary>
    /// Gates the attack-button and enemy-attack loops, Damage, and the Win check in BattleCor.
    /// </summary>
    public bool isFight;

    public bool autoFight;

    public GameObject prepareWindow;
    public GameObject battleWindow;

    public Text enemyLevel;
    public Text enemyCount;

    public List<SkillUI> skillButtons;

    /// <summary>
    /// Applies to whichever enemy is current; DeathEnemy clears it so statuses do not pass to the
    /// next enemy.
    /// </summary>
    public List<BattleStatus> enemyStatuses = new List<BattleStatus>();
    public List<BattleStatus> playerStatuses = new List<BattleStatus>();

    public StatusIndicatorUI statusPrefab;
    public RectTransform enemyIndicatorAncor;
    public RectTransform playerIndicatorAncor;

    public List<Slider> allSliders;
    public Slider evadeSlider;

    /// <summary>
    /// True while an evade prompt is running, so EnemyDamage starts no new attack cycle until it
    /// finishes.
    /// </summary>
    public bool prepareAttack;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // These loops run for the component's whole life, independent of isFight, so statuses keep
        // ageing and ticking outside fights too.
        StartCoroutine(StatusUpdater());
        StartCoroutine(ActivateStatusEffect());
    }

    private void Update()
    {
        // F4 during a fight runs a full normal hit at lastDamagePos.
        if (Input.GetKeyDown(KeyCode.F4) && isFight)
        {
            Damage(true);
        }
    }

    IEnumerator StatusUpdater()
    {
        while(true)
        {
            // Waits one frame so each pass subtracts exactly one frame's deltaTime.
            yield return null;

            for(int i = 0;i < enemyStatuses.Count;i++)
            {
                // An entry survives while lifeTime is zero or more and is dropped only after it
                // goes negative.
                if(enemyStatuses[i].lifeTime >= 0)
                {
                    enemyStatuses[i].lifeTime -= Time.deltaTime;
                }
                else
                {
                    enemyStatuses.Remove(enemyStatuses[i]);
                }
            }

            for (int i = 0; i < playerStatuses.Count; i++)
            {
                if (playerStatuses[i].lifeTime >= 0)
                {
                    playerStatuses[i].lifeTime -= Time.deltaTime;
                }
                else
                {
                    // Stun disables the skill buttons when added, so its expiry is where they come
                    // back.
                    if(playerStatuses[i].type == BattleStatus.StatusType.Stun)
                    {
                        ActivateSkillButtons(true);   
                    }

                    playerStatuses.Remove(playerStatuses[i]);
                }
            }
        }
    }

    IEnumerator ActivateStatusEffect()
    {
        while(true)
        {
            // One tick per second; a status with lifeTime 3 gets about three Heal or Poison ticks.
            yield return new WaitForSeconds(1.0f);

            for(int i = 0;i < enemyStatuses.Count;i++)
            {
                if (enemyStatuses[i].type == BattleStatus.StatusType.Heal)
                {
                    // Example: maxHp 200 with count 0 heals 200 × 0.05 × 1 = 10 per tick; with
                    // count 2 it heals 30.
                    if(currEnemy != null)
                        currEnemy.Heal(currEnemy.maxHp * 0.05f * (enemyStatuses[i].count + 1));
                }

                if (enemyStatuses[i].type == BattleStatus.StatusType.Poison)
                {
                    // Poison writes hp directly; BattleCor sees hp at or below 0 on its next frame
                    // and handles the death.
                    if (currEnemy != null)
                        currEnemy.hp -= (currEnemy.maxHp * 0.025f * (enemyStatuses[i].count + 1));
                    Debug.Log("DAMAGE");
                }
            }

            for(int i = 0; i < playerStatuses.Count; i++)
            {
                if (playerStatuses[i].type == BattleStatus.StatusType.Heal)
                {
                    // Player ticks use player.hpMax and go through PlayerStats, so its own
                    // bookkeeping stays in step.
                    PlayerStats.instance.Heal(player.hpMax * 0.05f * (playerStatuses[i].count + 1), currAlly);
                    Debug.Log("HEAL");
                }

                if (playerStatuses[i].type == BattleStatus.StatusType.Poison)
                {
                    // Example: hpMax 300 with count 0 gives 300 × 0.025 = 7.5, rounded to an
                    // integer for PlayerStats.Damage.
                    PlayerStats.instance.Damage((int)Mathf.Round(player.hpMax * 0.025f * (playerStatuses[i].count + 1)), false);
                    
                }
            }
        }
    }

    public void PrepareBattle()
    {
        // Taken fresh here because the StartBattle overloads call this right after cloning the
        // enemies.
        player = PlayerStats.instance.playerChar;
        UIController.instance.OpenBattleWindow(true);
        UIController.instance.DeleteAllAttackButtons();

        prepareWindow.SetActive(true);

        // The level shown is the first enemy's; enemies cloned in one StartBattle call all get the
        // same level.
        enemyLevel.text = "Level: " + enemies[0].level;
        enemyCount.text = "Enemies count: " + enemies.Count;

        // Clears statuses carried over from a previous fight; StatusUpdater removes them on a
        // later frame.
        CleanAllEffects(false);

        // Fills one skill button per player skill, in skill order, starting at button 0.
        for(int i = 0; i < player.skills.Count;i++)
        {
            skillButtons[i].gameObject.SetActive(true);
            skillButtons[i].SetSkill(player.skills[i]);   
        }

        if(enemies.Count > 0)
            currEnemy = enemies[0];

        // Shows the first enemy's sprite while the prepare window is still open.
        ShowEnemy();
    }

    public void CancelBattle()
    {
        // Cancelling only counts while the prepare window is open, and it ends the battle as a
        // loss.
        if(prepareWindow.activeSelf)
        {
            prepareWindow.SetActive(false);
            Lose();
        }
    }

    public void StartBattle()
    {
        prepareWindow.SetActive(false);
        battleWindow.SetActive(true);
        // isFight must be true before BattleCor starts, because the loops it launches exit at once
        // while it is false.
        isFight = true;
        combo = 0;
        StartCoroutine(BattleCor());
        // Syncs the battle bars with the main UI's current player values.
        ChangePlayerHpBar();
    }

    public void StartBattle(List<Enemy> newEnemies , QuestPoint quest, int enemyLevel)
    {
        // isQuestBattle tells BattleEnd to report to battleQuest rather than battleMission.
        battleQuest = quest;
        isQuestBattle = true;

        for(int i = 0;i < newEnemies.Count;i++)
        {
            // Works on a clone, so the levelled stats and later hp loss stay off the source enemy
            // passed in.
            Enemy newEnemy = Instantiate(newEnemies[i]);
            newEnemy.SetLevelStat(enemyLevel, 0);
            enemies.Add(newEnemy);   
        }

        PrepareBattle();
    }


    public void StartBattle(List<Enemy> newEnemies, StoryMission mission, int enemyLevel)
    {
        // Mission variant of the quest overload; BattleEnd reports to battleMission because
        // isQuestBattle is false.
        battleMission = mission;
        isQuestBattle = false;

        for (int i = 0; i < newEnemies.Count; i++)
        {
            Enemy newEnemy = Instantiate(newEnemies[i]);
            newEnemy.SetLevelStat(enemyLevel, 0);
            enemies.Add(newEnemy);
        }

        PrepareBattle();
    }

    public void ChangePlayerHpBar()
    {
        hpCount.text = UIController.instance.hpCount.text;
        // Tweens each bar over 0.2 s to the current/max ratio, while the text is copied from the
        // main UI.
        hpBar.DOValue(player.hp / player.hpMax, 0.2f);
        manaCount.text = UIController.instance.manaCount.text;
        manaBar.DOValue(player.mana / player.manaMax, 0.2f);
    }

    IEnumerator BattleCor()
    {
        // One frame passes before the attack loops start.
        yield return null;
        StartCoroutine(EnemyDamage());  
        StartCoroutine(CreateAttackButton());
        while (enemies.Count > 0)
        {
            yield return null;

            // Picks the next queued enemy after a death; with an empty list this branch does not
            // run, because the loop has already ended.
            if (currEnemy == null)
            {
                if(enemies.Count > 0)
                    currEnemy = enemies[0];
                ShowEnemy();
            }

            else
            {
                if (currEnemy.hp <= 0)
                {
                    // The dead enemy is currEnemy, which came from enemies[0], so index 0 is the
                    // entry removed.
                    Destroy(currEnemy.gameObject);
                    enemies.Remove(enemies[0]);
                    currEnemy = null;
                    DeathEnemy();
                    // The 0.75 s pause lets DeathEnemy's fade to black finish before the next
                    // enemy is shown.
                    yield return new WaitForSeconds(0.75f);
                }
                else
                {
                    // Pushes the living enemy's hp to the main UI every frame.
                    UIController.instance.ChangeEnemyHp(currEnemy.hp, currEnemy.maxHp);
                }

            }

        }

        // Lose and BattleEnd set isFight to false first, so a fight already ended as a loss does
        // not also report a win.
        if(enemies.Count == 0 && isFight)
        {
            Win();
        }
        

    }

    public void SwitchEnemy()
    {

    }

    IEnumerator CreateAttackButton()
    {
        while(isFight)
        {
            if(currEnemy != null)
            {
                if(!autoFight)
                {
                    // Manual mode: equal speeds give 1 × 1 / 2 = 0.5 s between buttons; Slow on
                    // the player makes it 0.75 s, Fast 0.25 s. Auto mode skips the halving, so
                    // buttons come half as often.
                    yield return new WaitForSeconds(1.0f * (currEnemy.speed / player.speed) / 2.0f * GetEffectModify(BattleStatus.StatusType.Fast, true) * GetEffectModify(BattleStatus.StatusType.Slow, true));
                }
                else
                {
                    yield return new WaitForSeconds(1.0f * (currEnemy.speed / player.speed) * GetEffectModify(BattleStatus.StatusType.Fast, true) * GetEffectModify(BattleStatus.StatusType.Slow, true));
                }

                // A stunned player gets no new buttons, though the timer still runs.
                if (!GetStatus(BattleStatus.StatusType.Stun, true))
                    UIController.instance.GenerateAttackButton();
            }

            // Without this frame wait the loop would spin without yielding while no enemy is
            // current.
            yield return null;
        }
    }

    IEnumerator EnemyDamage()
    {
        while(isFight)
        {
            if(currEnemy != null && !prepareAttack)
            {
                // The evade slider is picked before the wait, so it is already set when
                // PrepareEnemyAttack shows it.
                evadeSlider = allSliders[Random.Range(0, allSliders.Count)];

                // Equal speeds give 3 s between enemy attacks; Slow on the enemy makes it 4.5 s
                // and Fast 1.5 s.
                yield return new WaitForSeconds(1.0f * (player.speed / currEnemy.speed) * 3 * (GetEffectModify(BattleStatus.StatusType.Slow, false) * GetEffectModify(BattleStatus.StatusType.Fast, false)));
                

                if (!GetStatus(BattleStatus.StatusType.Stun, false))
                {
                    // Random.Range(0, 100) returns 0 to 99, so 30 of the 100 values start an evade
                    // prompt and the rest hit at once.
                    if (Random.Range(0, 100) < 30)
                    {
                        StartCoroutine(PrepareEnemyAttack());
                    }
                    else
                    {
                        EnemyTurn();
                    }
                }
            }

            yield return null;
        }
    }

    IEnumerator PrepareEnemyAttack()
    {
        prepareAttack = true;
        bool successEvade = false;

        float waitTimer = 0.0f;
        // The player has between 0.65 and 1.1 s to push the slider to the end.
        float needTime = Random.Range(0.65f, 1.1f);

        evadeSlider.gameObject.SetActive(true);
        evadeSlider.value = 0;

        while(waitTimer < needTime)
        {
            waitTimer += Time.deltaTime;

            // Evading means the slider reaches a value of exactly 1 before the timer runs out; the
            // loop then stops early.
            if(evadeSlider.value == 1)
            {
                successEvade = true;
                UIController.instance.enemySprite.transform.DOPunchScale(UIController.instance.enemySprite.rectTransform.localScale + new Vector3(0.025f, 0.025f), 0.2f);
                ShowText("УВОРОТ!", Color.gray, 45, evadeSlider.transform.position);
                break;
            }

            yield return null;
        }

        // Running out of time without evading lets the attack land as a normal EnemyTurn.
        if(!successEvade)
        {
            EnemyTurn();
        }

        evadeSlider.gameObject.SetActive(false);
        prepareAttack = false;
    }

    public void ShowEnemy()
    {
        // Fades the sprite back in after DeathEnemy turned it black and transparent.
        if(currEnemy != null)
            UIController.instance.enemySprite.sprite = currEnemy.enemySprite;
        UIController.instance.enemySprite.DOColor(Color.white, 0.3f);
        UIController.instance.enemySprite.DOFade(1, 0.5f);
    }

    public void DeathEnemy()
    {
        // Enemy statuses are cleared here so the next enemy starts clean.
        CleanAllEffects(true);
        UIController.instance.DeleteAllAttackButtons();
        UIController.instance.enemySprite.DOColor(Color.black, 0.3f);
        UIController.instance.enemySprite.DOFade(0, 0.5f);
    }

    public void AddStatuses(List<BattleStatus> newStatuses, bool isPlayer)
    {
        bool canAdd = true;

        if(!isPlayer)
        {
            for (int i = 0; i < newStatuses.Count; i++)
            {

                // Example: chance 30 lands on rolls 0 to 29, 30% of the time; chance 0 never lands
                // and chance 100 always does.
                if (newStatuses[i].chance > Random.Range(0, 100))
                    canAdd = true;
                else
                    canAdd = false;

                // Checks run against the current list, so an Immunity added earlier in the same
                // call already blocks later entries.
                if(GetStatus(BattleStatus.StatusType.Immunity, false))
                {
                    if(newStatuses[i].type == BattleStatus.StatusType.BreakAttack ||
                        newStatuses[i].type == BattleStatus.StatusType.Stun ||
                        newStatuses[i].type == BattleStatus.StatusType.Slow ||
                        newStatuses[i].type == BattleStatus.StatusType.Poison ||
                        newStatuses[i].type == BattleStatus.StatusType.BreakArmor ||
                        newStatuses[i].type == BattleStatus.StatusType.AntiBuff)
                    {
                        canAdd = false;
                        
                    }
                }

                if(GetStatus(BattleStatus.StatusType.AntiBuff, false))
                {
                    if(newStatuses[i].type == BattleStatus.StatusType.CounterAttack ||
                        newStatuses[i].type == BattleStatus.StatusType.Fast || 
                        newStatuses[i].type == BattleStatus.StatusType.Heal ||
                        newStatuses[i].type == BattleStatus.StatusType.Immunity ||
                        newStatuses[i].type == BattleStatus.StatusType.Invicible ||
                        newStatuses[i].type == BattleStatus.StatusType.ManaRegen ||
                        newStatuses[i].type == BattleStatus.StatusType.UpArmor || 
                        newStatuses[i].type == BattleStatus.StatusType.UpAttack)
                    {
                        canAdd = false;
                        
                    }
                }

                // Both endurance checks read currEnemy's skills, so a current enemy must exist
                // here.
                if(GetPassiveSkill("BossEndurance", false))
                {
                    Debug.Log("FINDED");
                    if (newStatuses[i].type == BattleStatus.StatusType.Stun ||
                        newStatuses[i].type == BattleStatus.StatusType.Poison)
                    {
                        canAdd = false;
                    }
                }

                if (GetPassiveSkill("EliteEndurance", false))
                {
                    Debug.Log("FINDED");
                    if (newStatuses[i].type == BattleStatus.StatusType.Stun)
                    {
                        canAdd = false;
                    }
                }

                if (canAdd)
                {
                    // If the enemy already has this type, the new lifeTime is added to the old one
                    // and the level goes up by one. Otherwise, and for every Poison, a new entry
                    // and an indicator icon are created.
                    if (GetStatus(newStatuses[i].type, false) && newStatuses[i].type != BattleStatus.StatusType.Poison)
                    {
                        GetStatusRef(newStatuses[i].type).lifeTime += newStatuses[i].lifeTime;
                        GetStatusRef(newStatuses[i].type).count += 1;
                    }
                    else
                    {
                        enemyStatuses.Add(new BattleStatus(newStatuses[i].type, newStatuses[i].lifeTime, newStatuses[i].count));

                        // The indicator is parented under the enemy anchor, and its scale is set
                        // to 1 after parenting.
                        StatusIndicatorUI newStatusIndicator = Instantiate(statusPrefab);
                        newStatusIndicator.GetComponent<RectTransform>().parent = enemyIndicatorAncor;
                        newStatusIndicator.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
                    }
                }
                
            }
        }

        else
        {
            for (int i = 0; i < newStatuses.Count; i++)
            {
                // Player statuses have no chance roll; only Immunity and AntiBuff can block them.
                canAdd = true;
                if (GetStatus(BattleStatus.StatusType.Immunity, true))
                {
                    if (newStatuses[i].type == BattleStatus.StatusType.BreakAttack ||
                        newStatuses[i].type == BattleStatus.StatusType.Stun ||
                        newStatuses[i].type == BattleStatus.StatusType.Slow ||
                        newStatuses[i].type == BattleStatus.StatusType.Poison ||
                        newStatuses[i].type == BattleStatus.StatusType.BreakArmor ||
                        newStatuses[i].type == BattleStatus.StatusType.AntiBuff)
                    {
                        canAdd = false;
                       
                    }
                }

                if (GetStatus(BattleStatus.StatusType.AntiBuff, true))
                {
                    if (newStatuses[i].type == BattleStatus.StatusType.CounterAttack ||
                        newStatuses[i].type == BattleStatus.StatusType.Fast ||
                        newStatuses[i].type == BattleStatus.StatusType.Heal ||
                        newStatuses[i].type == BattleStatus.StatusType.Immunity ||
                        newStatuses[i].type == BattleStatus.StatusType.Invicible ||
                        newStatuses[i].type == BattleStatus.StatusType.ManaRegen ||
                        newStatuses[i].type == BattleStatus.StatusType.UpArmor ||
                        newStatuses[i].type == BattleStatus.StatusType.UpAttack)
                    {
                        canAdd = false;
                        
                    }
                }

                if (canAdd)
                {
                    // For the player, an existing status of this type (Poison aside) gets its
                    // lifeTime reset, not extended. A failure there is only logged.
                    if (GetStatus(newStatuses[i].type, true) && newStatuses[i].type != BattleStatus.StatusType.Poison)
                    {
                        try
                        {
                            GetStatusRef(newStatuses[i].type, true).lifeTime = newStatuses[i].lifeTime;
                            GetStatusRef(newStatuses[i].type, true).count += 1;
                        }
                        catch
                        {
                            Debug.Log("DEBUFF LOSS");
                        }
                        
                    }
                    else
                    {
                        playerStatuses.Add(new BattleStatus(newStatuses[i].type, newStatuses[i].lifeTime, newStatuses[i].count));

                        StatusIndicatorUI newStatusIndicator = Instantiate(statusPrefab);
                        newStatusIndicator.GetComponent<RectTransform>().parent = playerIndicatorAncor;
                        newStatusIndicator.GetComponent<RectTransform>().localScale = new Vector2(1, 1);

                        // Stun removes all attack buttons and locks the skills until
                        // StatusUpdater takes the Stun away.
                        if(newStatuses[i].type == BattleStatus.StatusType.Stun)
                        {
                            UIController.instance.DeleteAllAttackButtons();
                            ActivateSkillButtons(false);
                        }
                    }
                }
                
            }
        }

    }

    public void SkillDamage(float attackPower, List<BattleStatus> statuses = null, int addedCombo = 0, float addedCrit = 0, bool ignoreDefence = false, float vampireCount = 0)
    {
        bool isCritical = false;

        if(statuses != null)
        {
            // Statuses land before the damage is worked out, so a BreakArmor from this skill
            // already lowers armor for this hit.
            AddStatuses(statuses, false);
        }

        // Example: attackPower 100 with UpAttack gives 80 to 120 × 1.5, so 120 to 180.
        float damage = attackPower * Random.Range(0.8f, 1.2f) * GetEffectModify(BattleStatus.StatusType.UpAttack, true) * GetEffectModify(BattleStatus.StatusType.BreakAttack, true);
        // The roll is 0 to 99 and passes when it is at most critChance + addedCrit; critDamage 50
        // multiplies damage by 1.5.
        if (Random.Range(0, 100) <= player.critChance + addedCrit)
        {
            damage *= (1 + player.critDamage / 100f);
            isCritical = true;
        }

        if(!ignoreDefence)
        {
            // Armor rule, example def 50: 100 damage is above 42.5, so 50 is subtracted, leaving
            // 50. With def 200, 100 is below 170, so only 15 goes through. BreakArmor scales def
            // by 0.3.
            if (damage < currEnemy.def * 0.85f * GetEffectModify(BattleStatus.StatusType.BreakArmor, false) * GetEffectModify(BattleStatus.StatusType.UpArmor, false))
                damage *= 0.15f;
            else
                damage -= (currEnemy.def * GetEffectModify(BattleStatus.StatusType.BreakArmor, false) * GetEffectModify(BattleStatus.StatusType.UpArmor, false));
        }



        // Damage is raised to at least 1 before the endurance caps.
        if (damage < 1)
        {
            Debug.Log("Damage lost = " + damage);
            damage = 1;
        }


        // Caps in order: EliteEndurance limits a hit to 5% of maxHp and BossEndurance to 2.5%, so
        // maxHp 1000 gives 50 and 25.
        if(GetPassiveSkill("EliteEndurance", false))
        {
            if(damage > currEnemy.maxHp * 0.05f)
            {
                damage = currEnemy.maxHp * 0.05f;
            }
        }

        if(GetPassiveSkill("BossEndurance", false))
        {
            if (damage > currEnemy.maxHp * 0.025f)
            {
                damage = currEnemy.maxHp * 0.025f;
            }
        }
        

        // An Invicible enemy takes no damage, effect, combo or text, but the counter check below
        // still runs.
        if (!GetStatus(BattleStatus.StatusType.Invicible, false))
        {
            currEnemy.hp -= damage;
            if(vampireCount > 0)
            {
                // Example: 80 damage with vampireCount 10 heals 80 / 100 × 10 = 8.
                float healCount = (damage / 100) * vampireCount;
                PlayerStats.instance.Heal(healCount, currAlly);
            }

            Vector3 pos = UIController.instance.enemySprite.rectTransform.position;
            Instantiate(attackEffect, pos, Quaternion.identity);
            // Effect and text use the enemy sprite's position, not lastDamagePos.
            combo += addedCombo;
            UIController.instance.enemySprite.transform.DOShakePosition(0.05f, 15, 50, 90, false, true);
            UIController.instance.enemySprite.DOColor(Color.red, 0.05f);
            UIController.instance.enemySprite.DOColor(Color.white, 0.05f);

            if (!isCritical)
                ShowText(Mathf.Round(damage).ToString(), Color.red, 75, pos);
            else
                ShowText(Mathf.Round(damage).ToString() + " CRITICAL HIT!", Color.magenta, 175, pos);
        }

        // An enemy with CounterAttack strikes back at once for every damaging call.
        if (GetStatus(BattleStatus.StatusType.CounterAttack, false))
        {
            EnemyTurn();
        }

        UIController.instance.combo.text = "COMBO: " + combo;

    }

    public void Damage(bool hit)
    {
        // Outside a fight hits are ignored completely, including the combo text.
        if(isFight)
        {
            if (hit)
            {
                bool isCritical = false;
                // Example: attack 100 and combo 20 give 80 to 120 × 1.2, so 96 to 144 before crits
                // and armor.
                float damage = player.attack * Random.Range(0.8f, 1.2f) * (1 + combo / 100f) * GetEffectModify(BattleStatus.StatusType.UpAttack, true) * GetEffectModify(BattleStatus.StatusType.BreakAttack, true);

                if (Random.Range(0, 100) <= player.critChance)
                {
                    damage *= (1 + player.critDamage / 100f);
                    isCritical = true;
                }



                // Same armor rule as SkillDamage, but never skipped here.
                if (damage < currEnemy.def * 0.85f * GetEffectModify(BattleStatus.StatusType.BreakArmor, false) * GetEffectModify(BattleStatus.StatusType.UpArmor, false))
                    damage *= 0.15f;
                else
                    damage -= (currEnemy.def * GetEffectModify(BattleStatus.StatusType.BreakArmor, false) * GetEffectModify(BattleStatus.StatusType.UpArmor, false));


                if (damage < 1)
                {
                    Debug.Log("Damage lost = " + damage);
                    damage = 1;
                }

                if (GetPassiveSkill("EliteEndurance", false))
                {
                    if (damage > currEnemy.maxHp * 0.05f)
                    {
                        damage = currEnemy.maxHp * 0.05f;
                    }
                }

                if (GetPassiveSkill("BossEndurance", false))
                {
                    if (damage > currEnemy.maxHp * 0.025f)
                    {
                        damage = currEnemy.maxHp * 0.025f;
                    }
                }

                if (!GetStatus(BattleStatus.StatusType.Invicible, false))
                {
                    currEnemy.hp -= damage;
                    // Effect and text appear where the player hit, as recorded by the positional
                    // overload.
                    Vector3 pos = lastDamagePos;
                    Instantiate(attackEffect, pos, Quaternion.identity);
                    combo += 1;
                    UIController.instance.enemySprite.transform.DOShakePosition(0.05f, 15, 50, 90, false, true);
                    UIController.instance.enemySprite.DOColor(Color.red, 0.05f);
                    UIController.instance.enemySprite.DOColor(Color.white, 0.05f);

                    if (!isCritical)
                        ShowText(Mathf.Round(damage).ToString(), Color.red, 75, lastDamagePos);
                    else
                        ShowText(Mathf.Round(damage).ToString() + " CRITICAL HIT!", Color.magenta, 175, lastDamagePos);
                }

                if (GetStatus(BattleStatus.StatusType.CounterAttack, false))
                {
                    EnemyTurn();
                }

            }

            // A miss, hit false, leaves combo unchanged and only refreshes its text.
            UIController.instance.combo.text = "COMBO: " + combo;
        }
    }

    public void Damage(bool hit, Vector3 pos)
    {
        // Stores the hit position for the effect and text, then runs the normal hit.
        lastDamagePos = pos;

        Damage(hit);
    }

    public void EnemyTurn()
    {

        if (currEnemy != null)
        {

            // Enemy statuses scale its attack: UpAttack × 1.5 and BreakAttack × 0.5.
            float damage = currEnemy.attack * Random.Range(0.75f, 1.25f) * GetEffectModify(BattleStatus.StatusType.UpAttack, false) * GetEffectModify(BattleStatus.StatusType.BreakAttack, false);
            if (Random.Range(0,100) <= currEnemy.critChance)
            {
                // An enemy crit multiplies damage by a random 1.35 to 2.5 rather than a stat.
                damage *= Random.Range(1.35f, 2.5f);
            }
                

            // Same armor rule using player.defence: UpArmor × 1.7 and BreakArmor × 0.3.
            if (damage < player.defence * 0.85f * GetEffectModify(BattleStatus.StatusType.UpArmor, true) * GetEffectModify(BattleStatus.StatusType.BreakArmor, true))
                damage *= 0.15f;
            else
                damage -= (player.defence * GetEffectModify(BattleStatus.StatusType.UpArmor, true) * GetEffectModify(BattleStatus.StatusType.BreakArmor, true));

            if (damage <= 1)
                damage = 1;

            // Punches the sprite toward the player and restores its color and transform when the
            // tween completes.
            UIController.instance.enemySprite.transform.DOPunchScale(UIController.instance.enemySprite.rectTransform.localScale + new Vector3(0.025f, 0.025f), 0.2f).OnComplete(() => ResetEnemySprite());

            if (!GetStatus(BattleStatus.StatusType.Invicible, true))
            {
                // A blow that would take the player to 0 hp or less is skipped if a ready
                // Rescurrection skill exists; GetPassiveSkill also uses that skill.
                if (player.hp <= damage)
                {
                    if(!GetPassiveSkill("Rescurrection", true))
                    {
                        PlayerStats.instance.Damage((int)Mathf.Round(damage), true);
                    }

                }
                else
                {
                    PlayerStats.instance.Damage((int)Mathf.Round(damage), true);
                }

                
            }

            // The player counters only if the enemy has no counter of its own; with both present
            // they would keep calling each other.
            if (GetStatus(BattleStatus.StatusType.CounterAttack, true) && !GetStatus(BattleStatus.StatusType.CounterAttack, false))
            {
                Damage(true);
            }
        }
    }

    public void Win()
    {
        // Both outcomes go through the same BattleEnd coroutine.
        StartCoroutine(BattleEnd(true));
    }

    public void Lose()
    {
        StartCoroutine(BattleEnd(false));
    }

    /// <summary>
    /// Sets each lifeTime to 0 instead of removing entries. StatusUpdater then removes them, which
    /// also re-enables the skill buttons after a Stun.
    /// </summary>
    public void CleanAllEffects(bool enemy)
    {
        if(enemy)
        {
            for(int i = 0;i < enemyStatuses.Count;i++)
            {
                // A lifeTime of exactly 0 still passes StatusUpdater's check, so the entry is
                // removed a frame later, after it goes negative.
                enemyStatuses[i].lifeTime = 0;
            }
        }
        else
        {
            for (int i = 0; i < playerStatuses.Count; i++)
            {
                playerStatuses[i].lifeTime = 0;
            }
        }
    }

    IEnumerator BattleEnd(bool isWin)
    {
        // isFight goes false first so the attack loops stop at their next check and BattleCor does
        // not call Win.
        isFight = false;
        CleanAllEffects(true);
        CleanAllEffects(false);
        ActivateSkillButtons(true);
        UIController.instance.DeleteAllAttackButtons();
        // One frame passes before the battle window is closed.
        yield return null;
        UIController.instance.OpenBattleWindow(false);

        prepareWindow.SetActive(false);
        battleWindow.SetActive(false);

        // Only one of battleQuest or battleMission is notified, chosen by the StartBattle overload
        // that began this battle.
        if(isQuestBattle)
        {
            battleQuest.FightEnd(isWin);
        }
        else
        {
            battleMission.MissionEnd(isWin);
        }

        UIController.instance.DeleteAllAttackButtons();

        Debug.Log("Battle win: " + isWin);

        // Restores the sprite and destroys any enemies still queued, so the next battle starts
        // empty.
        ResetEnemySprite();
        ClearAllEnemies();
        currEnemy = null;
    }

    public void ResetEnemySprite()
    {
        // Sets the sprite straight back to opaque white, zero offsets and unit scale, undoing
        // tween changes.
        UIController.instance.enemySprite.color = new Color(1, 1, 1, 1);
        UIController.instance.enemySprite.rectTransform.offsetMax = new Vector2(0, 0);
        UIController.instance.enemySprite.rectTransform.offsetMin = new Vector2(0, 0);
        UIController.instance.enemySprite.rectTransform.localScale = new Vector2(1, 1);

    }

    public void ClearAllEnemies()
    {
        // Destroys the clones made by StartBattle, then empties the list.
        for(int i = 0;i < enemies.Count;i++)
        {
            Destroy(enemies[i].gameObject);
        }

        enemies.Clear();
        currEnemy = null;
    }


    public void ShowText(string newText, Color color, int fontSize, Vector3 pos)
    {
        // Loads the GameText prefab on each call and spawns it up to 0.1 units from pos in each
        // axis so stacked numbers do not overlap.
        Instantiate(Resources.Load<GameText>("GameText"), pos + new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f)), Quaternion.identity).CreateText(newText,color, fontSize);
    }

    public void EnableAutoBattle(Toggle toggle)
    {
        // Auto mode removes existing buttons; CreateAttackButton then spawns them at half the
        // manual rate.
        autoFight = toggle.isOn;
        if(autoFight)
        {
            UIController.instance.DeleteAllAttackButtons();
        }
    }

    public bool GetStatus(BattleStatus.StatusType statusType, bool isPlayer)
    {
        // True as soon as one entry of the type is found, whatever its count or remaining time.
        bool result = false;

        if(!isPlayer)
        {
            for (int i = 0; i < enemyStatuses.Count; i++)
            {
                if (enemyStatuses[i].type == statusType)
                {
                    result = true;
                    break;
                }

            }
        }
        else
        {
            for (int i = 0; i < playerStatuses.Count; i++)
            {
                if (playerStatuses[i].type == statusType)
                {
                    result = true;
                    break;
                }

            }
        }
        return result;

        
    }

    /// <summary>
    /// Searches the enemy status list, or the player's, and returns null if the type is not
    /// present.
    /// </summary>
    public BattleStatus GetStatusRef(BattleStatus.StatusType statusType, bool isPlayer = false)
    {
        BattleStatus result = null;
        List<BattleStatus> statuses = isPlayer ? playerStatuses : enemyStatuses;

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

    public float GetEffectModify(BattleStatus.StatusType type, bool isPlayer)
    {
        // Missing statuses and types without a case give 1: BreakArmor 0.3, UpArmor 1.7,
        // BreakAttack 0.5, UpAttack 1.5, Slow 1.5 and Fast 0.5, applied to delays, attack or
        // armor.
        float result = 1.0f;

        if(GetStatus(type, isPlayer))
        {
            switch(type)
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
                    result = 1.5f;
                    break;
                case BattleStatus.StatusType.Fast:
                    result = 0.5f;
                    break;
            }
        }

        return result;
    }

    public bool GetPassiveSkill(string skillName, bool isPlayer)
    {
        bool result = false;

        if(isPlayer)
        {
            // For the player a skill counts only when its name matches and it is ready, and
            // finding it calls UseSkill, so each check uses the skill up.
            for(int i = 0;i < player.skills.Count;i++)
            {
                if(player.skills[i].skillName == skillName && player.skills[i].isReady)
                {
                    result = true;
                    player.skills[i].UseSkill();
                    break;
                }
            }
        }
        else
        {
            // For the enemy a name match is enough and nothing is used up; this reads currEnemy's
            // skills.
            for (int i = 0; i < currEnemy.skills.Count; i++)
            {
                if (currEnemy.skills[i].skillName == skillName)
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    public void ActivateSkillButtons(bool active)
    {
        for (int i = 0; i < skillButtons.Count; i++)
        {
            // Each skill button's Button component controls whether it can be clicked; Stun turns
            // them off and its expiry turns them on.
            skillButtons[i].GetComponent<Button>().interactable = active;
        }
    }



}
