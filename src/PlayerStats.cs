/*
 * Holds the player's live game state on one scene object reached through a static instance:
 * currencies, energy, boost timers, the hero roster and inventory counters. Start builds the save
 * path and calls StartGame, which reads data.json and either replays the save through LoadCor or
 * falls back to NewGame. It then starts three endless coroutines that tick the boost timers,
 * energy and regeneration. Reward, spending and hero methods change fields and refresh
 * UIController, and several of them then call SaveGame, which copies state into the nested Save
 * object and writes it as Base64 JSON. The saveProcess flag is shared by the save and load
 * coroutines, so any save or load requested while either one runs is dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Other scripts reach this component through the static instance, and the nested Save class
/// defines the layout of the data file.
/// </summary>
public class PlayerStats : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no check for an existing copy, so it points to whichever PlayerStats
    /// woke last.
    /// </summary>
    public static PlayerStats instance;


    /// <summary>
    /// Both flags are written into Save on every save and read back in LoadCor.
    /// </summary>
    public bool enableMusic = true;
    public bool enableEffects = true;

    [Header("Scripts")]
    public Inventory inventory;
    public StoryUI storyUI;
    public MissionController missionController;
    public SkillWindowUI skillWindow;

    [Header("Heroes")]
    public Ally playerChar;
    /// <summary>
    /// The ally that UseExpChip levels up. DeserializeData and DestroyAlly reset it to playerChar.
    /// </summary>
    public Ally currAlly;
    /// <summary>
    /// Battle experience from GetPrice goes to these allies. AddTeamAlly limits the list to four
    /// entries and refuses playerChar.
    /// </summary>
    public List<Ally> teamAlly;
    /// <summary>
    /// Saved in list order. LoadCor rebuilds it in that same order and then matches entries to
    /// gameData.allies by index.
    /// </summary>
    public List<Ally> allAllies;
    public List<Ally> farmAllies;
    /// <summary>
    /// Starts at 10 in NewGame, and AddAllyStorageSize raises it in steps of 5 until it reaches 50.
    /// </summary>
    public int maxAllies;

    [Header("Player info")]
    public int energy;
    public int energyMax;
    public int money;
    public int crystals;
    public int heroMoney;
    public int fans;
    /// <summary>
    /// Both timers count seconds left. DoubleModTimer takes one off each per second, and any value
    /// above zero doubles the matching reward.
    /// </summary>
    public float doubleExpTime;
    public float doubleMoneyTime;
    public int adsProgress;
    public bool isHideSmallAds;
    public string path;

    /// <summary>
    /// The one Save object used in both directions. SaveCor fills it, and DeserializeData or
    /// LoadReserve replace it with a freshly parsed object.
    /// </summary>
    public Save gameData;
    /// <summary>
    /// Set only by CreateReserveSave, where it refers to the same object as gameData.
    /// </summary>
    private Save reserveData;
    public string saveName;
    /// <summary>
    /// True while SaveCor or LoadCor runs. During that time SaveGame and LoadGame do nothing.
    /// </summary>
    private bool saveProcess;
    public float saveRate;

    /// <summary>
    /// Local wall-clock day of month, hour and minute of the last save, filled in by LoadCor. The
    /// new-day check and TimeOffline read them.
    /// </summary>
    public int Day;
    public int Hour;
    public int Min;

    private void Awake()
    {
        // Turning off unityLogger also mutes every Debug.Log call in this class.
        instance = this;
        UnityEngine.Debug.unityLogger.logEnabled = false;
    }

    void Start()
    {
        path = Application.persistentDataPath + "/savedFiles/data.json";

        // Loading itself runs as a coroutine, so the restored state is complete only a few frames
        // after Start returns.
        StartGame();

        StartCoroutine(Regenerate());
        StartCoroutine(EnergyRestore());
        StartCoroutine(DoubleModTimer());
    }

    /// <summary>
    /// Each second, every boost timer above zero loses 1, and the UI receives the value even when
    /// it is already zero. The timers drop in whole steps, so a fractional remainder ends below
    /// zero, and GetDoubleCount treats that as inactive.
    /// </summary>
    IEnumerator DoubleModTimer()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);

            if (doubleMoneyTime > 0)
            {
                doubleMoneyTime--;
            }
            UIController.instance.ChangeDoubleMoney(doubleMoneyTime);

            if (doubleExpTime > 0)
            {
                doubleExpTime--;
            }
            UIController.instance.ChangeDoubleExp(doubleExpTime);
        }
    }

    /// <summary>
    /// Adds one energy every 120 seconds while energy is below energyMax. A value already above the
    /// cap is left as it is.
    /// </summary>
    IEnumerator EnergyRestore()
    {
        while (true)
        {
            yield return new WaitForSeconds(2 * 60);

            if (energy < energyMax)
            {
                energy += 1;
            }
            UIController.instance.ChangeEnergyText();
        }
    }

    /// <summary>
    /// Every 5 seconds, heals every ally in allAllies. During a fight only hpRegen is added.
    /// Outside a fight, 10% of hpMax is added as well: hpMax 200 with hpRegen 3 heals 23 per tick.
    /// Mana follows the same rule but only for playerChar, and both Heal and RestoreMana clamp at
    /// the maximum.
    /// </summary>
    IEnumerator Regenerate()
    {
        while (true)
        {
            yield return new WaitForSeconds(5f);
            for (int i = 0; i < allAllies.Count; i++)
            {
                // Battle.instance is read on every ally of every tick, so a fight that starts
                // mid-loop switches the rate straight away. Heal itself may also refuse allies
                // under an UnHeal status.
                if (Battle.instance.isFight)
                {
                    Heal(allAllies[i].hpRegen, allAllies[i]);
                    if (allAllies[i] == playerChar)
                    {
                        RestoreMana(playerChar.manaRegen);
                    }
                }
                else
                {
                    Heal(allAllies[i].hpRegen + allAllies[i].hpMax * 0.1f, allAllies[i]);
                    if (allAllies[i] == playerChar)
                    {
                        RestoreMana(playerChar.manaRegen + playerChar.manaMax * 0.1f);
                    }
                }
                
            }
        }
    }

    #region Save & Load

    public void StartGame()
    {
        DeserializeData();
    }

    /// <summary>
    /// Sets up a fresh game. playerChar is added as allAllies[0], which Sort and the save layout
    /// depend on. CheckItemStats runs before hp and mana are filled, because it sets hpMax and
    /// manaMax. The method ends by instantiating two intro prefabs from Resources and refreshing
    /// the daily missions.
    /// </summary>
    public void NewGame()
    {
        playerChar.level = 1;

        money = 2500;

        crystals = 0;
        // 185 is the level-1 value of the level * level * 185 formula that CheckLevel uses.
        playerChar.expMax = 185;

        inventory.maxItems = 20;
        maxAllies = 10;

        allAllies.Add(playerChar);
        currAlly = playerChar;

        playerChar.CheckItemStats();
        playerChar.hp = playerChar.hpMax;
        playerChar.mana = playerChar.manaMax;

        energy = energyMax;

        UIController.instance.ChangeEnergyText();
        UIController.instance.ChangeHp(playerChar.hp, playerChar.hpMax);
        UIController.instance.ChangeMana(playerChar.mana, playerChar.manaMax);
        UIController.instance.ChangeMoney(money);
        UIController.instance.ChangeCrystal(crystals);
        UIController.instance.ChangeExp(playerChar.exp, playerChar.expMax);
        UIController.instance.ChangeLevel(playerChar.level);

        Instantiate(Resources.Load("Messages/Info/StartStory"));
        Instantiate(Resources.Load("Messages/Info/NewGame"));

        MissionController.instance.RefreshDaily();
    }

    /// <summary>
    /// The final step of LoadCor. It recomputes each ally's item stats and refills their hp to the
    /// new hpMax, refills the player's mana, and refreshes every player display. Level and exp keep
    /// their saved values.
    /// </summary>
    void WaitLoadGame()
    {
        for (int i = 0; i < allAllies.Count; i++)
        {
            allAllies[i].CheckItemStats();

            allAllies[i].hp = allAllies[i].hpMax;
        }
        playerChar.mana = playerChar.manaMax;

        UIController.instance.ChangeEnergyText();
        UIController.instance.ChangeHp(playerChar.hp, playerChar.hpMax);
        UIController.instance.ChangeMana(playerChar.mana, playerChar.manaMax);
        UIController.instance.ChangeMoney(money);
        UIController.instance.ChangeCrystal(crystals);
        UIController.instance.ChangeExp(playerChar.exp, playerChar.expMax);
        UIController.instance.ChangeLevel(playerChar.level);

        Instantiate(Resources.Load("Messages/Info/ComeBack"));
    }

    #endregion

    #region Currency,price

    /// <summary>
    /// Returns 2 while the chosen boost timer is above zero, otherwise 1. isExp picks the exp timer
    /// over the money timer.
    /// </summary>
    public float GetDoubleCount(bool isExp)
    {
        float multiplier = 1;
        if (isExp)
        {
            if (doubleExpTime > 0)
            {
                multiplier = 2;
            }
        }
        else
        {
            if (doubleMoneyTime > 0)
            {
                multiplier = 2;
            }
        }
        return multiplier;
    }

    /// <summary>
    /// Grants count units of one reward type. Money and exp are doubled while their boost runs.
    /// Crystals go straight into the field here rather than through AddCrystals. Every call,
    /// whatever the type, refreshes the money and crystal text and starts a save.
    /// </summary>
    public void GetPrice(int count, QuestPoint.Price.PriceType priceType, bool isBattle = false)
    {
        switch (priceType)
        {
            case (QuestPoint.Price.PriceType.Money):
                if(doubleMoneyTime > 0)
                {
                    AddMoney((count * 2));
                }
                else
                {
                    AddMoney(count);
                }
                break;

            case (QuestPoint.Price.PriceType.HeroMoney):
                heroMoney += count;
                break;

            case (QuestPoint.Price.PriceType.Crystals):
                crystals += count;
                break;

            case (QuestPoint.Price.PriceType.DnaFull):
                inventory.dnaFull += count;
                break;

            case (QuestPoint.Price.PriceType.LegendaryDna):
                inventory.legendaryDna += count;
                break;

            case (QuestPoint.Price.PriceType.DnaPart):
                inventory.dnaParts += count;
                break;

            case (QuestPoint.Price.PriceType.ExpChip):
                inventory.expChip += count;
                break;

            case (QuestPoint.Price.PriceType.RareCraft):
                inventory.rareCrystals += count;
                break;

            case (QuestPoint.Price.PriceType.EpicCraft):
                inventory.epicCrystals += count;
                break;

            case (QuestPoint.Price.PriceType.LegendaryCraft):
                inventory.legendaryCrystals += count;
                break;

            case (QuestPoint.Price.PriceType.MissionTicket):
                inventory.missionTicket += count;
                break;

            case (QuestPoint.Price.PriceType.SkillSmall):
                inventory.skillSmallSouls += count;
                break;

            case (QuestPoint.Price.PriceType.SkillMid):
                inventory.skillMidSouls += count;
                break;

            case (QuestPoint.Price.PriceType.SkillBig):
                inventory.skillBigSouls += count;
                break;

            case (QuestPoint.Price.PriceType.Energy):
                AddEnergy(count);
                break;

            case (QuestPoint.Price.PriceType.Exp):
                if (doubleExpTime > 0)
                {
                    // The amount is doubled before it is handed out, and every teammate receives
                    // the full amount rather than a share. For example, 100 exp with the boost on
                    // and three teammates gives each of them 200.
                    count *= 2;
                }
                if (isBattle)
                {
                    // AddTeamAlly never adds playerChar, so in battle the player earns this exp
                    // only if teamAlly holds it by some other route.
                    for (int i = 0; i < teamAlly.Count; i++)
                    {
                        teamAlly[i].AddExp(count);
                    }
                }
                else
                {
                    playerChar.AddExp(count);
                }
                // Runs the level-up pass at once, so exp over the threshold is turned into levels
                // before the save.
                CheckLevel();
                break;
        }        
        UIController.instance.ChangeMoney(money);
        UIController.instance.ChangeCrystal(crystals);

        SmallSave();
    }

    /// <summary>
    /// Neither checks the balance nor saves. Callers such as GetPrice save afterwards.
    /// </summary>
    public void AddMoney(int addMoney)
    {
        money += addMoney;
        UIController.instance.ChangeMoney(money);
    }

    /// <summary>
    /// Subtracts without checking the balance, so the caller must confirm the player can pay.
    /// UpStarsHero, for example, tests money first.
    /// </summary>
    public void SpendMoney(int needMoney)
    {
        money -= needMoney;
        UIController.instance.ChangeMoney(money);

        SmallSave();
    }

    public void AddCrystals(int addCrystals)
    {
        crystals += addCrystals;
        UIController.instance.ChangeCrystal(crystals);
        SmallSave();
    }

    public void SuccesBuy()
    {
        InfoMessageUI.instance.NewMessage("Успешная покупка");
    }

    public void ErrorBuy()
    {
        InfoMessageUI.instance.NewMessage("Покупка не удалась");
    }

    /// <summary>
    /// Like SpendMoney, this can drive crystals below zero unless the caller checks first.
    /// </summary>
    public void SpendCrystal(int needCrystal)
    {
        crystals -= needCrystal;
        UIController.instance.ChangeCrystal(crystals);

        SmallSave();
    }

    /// <summary>
    /// Works only while currAlly is below the player's level, so picking playerChar itself always
    /// shows the max-level message. An elite chip gives 1 * 500 * 20 = 10000 exp and a normal chip
    /// gives 500. Each use consumes one chip, and CheckLevel runs in every branch.
    /// </summary>
    public void UseExpChip(bool isElite)
    {
        if (currAlly.level < playerChar.level)
        {
            if (isElite)
            {
                if (inventory.expEliteChip >= 1)
                {
                    inventory.expEliteChip -= 1;
                    currAlly.AddExp(1 * 500 * 20);
                }
                else
                {
                    InfoMessageUI.instance.NewMessage("Чипы отсутствуют");
                }
            }
            else
            {
                if (inventory.expChip >= 1)
                {
                    inventory.expChip -= 1;
                    currAlly.AddExp(1 * 500);
                }
                else
                {
                    InfoMessageUI.instance.NewMessage("Чипы отсутствуют");
                }
            }
        }
        else
        {
            InfoMessageUI.instance.NewMessage("Максимальный уровень союзника!");
        }

        CheckLevel();
    }

    /// <summary>
    /// For each ally, keeps levelling up while exp is strictly above expMax. Each level takes
    /// expMax off exp, sets the new expMax to level squared times 185, recomputes stats and heals
    /// fully. Example: level 1, expMax 185, exp 900 becomes level 2, exp 715, expMax 740, and the
    /// loop stops because 715 is not above 740.
    /// </summary>
    public void CheckLevel()
    {
        for (int i = 0; i < allAllies.Count; i++)
        {
            while (allAllies[i].exp > allAllies[i].expMax)
            {
                // A non-player ally cannot pass the player's level. Its exp is pinned at expMax -
                // 1, which makes the while test fail on the next check.
                if (allAllies[i] != playerChar && allAllies[i].level == playerChar.level)
                {
                    allAllies[i].exp = allAllies[i].expMax - 1;
                    continue;
                }
                allAllies[i].level += 1;
                allAllies[i].exp -= allAllies[i].expMax;
                allAllies[i].expMax = allAllies[i].level * allAllies[i].level * 185;
                allAllies[i].CheckItemStats();
                Heal(allAllies[i].hpMax, allAllies[i]);
                if (allAllies[i] == playerChar)
                {
                    RestoreMana(playerChar.manaMax);
                    // The level display follows only playerChar. The exp display is updated once
                    // after all allies are processed.
                    UIController.instance.ChangeLevel(playerChar.level);
                }
            }
        }

        UIController.instance.ChangeExp(playerChar.exp, playerChar.expMax);

        // The sort is deferred by a frame, so index-based code run right after this still sees the
        // old order.
        AllySort();
    }

    public void AllySort()
    {
        StartCoroutine(Sort());
    }

    /// <summary>
    /// Waits a frame, keeps entry 0 (the player) first, then repeatedly moves the strongest
    /// remaining ally to the new list, giving descending power order. Ties go to the earlier entry.
    /// An ally with power 0 or less is picked as the first remaining entry. Example: player, 50,
    /// 80, 30 becomes player, 80, 50, 30.
    /// </summary>
    public IEnumerator Sort()
    {
        yield return null;
        List<Ally> newStats = new List<Ally>();
        // This is the same list object as allAllies, so the removals below empty it. The field is
        // then pointed at newStats, and any other reference to the old list sees it empty.
        List<Ally> currStats = allAllies;
        newStats.Add(allAllies[0]);
        currStats.Remove(currStats[0]);
        int bestChar = 0;
        int power = 0;
        while (currStats.Count > 0)
        {
            for (int i = 0; i < currStats.Count; i++)
            {
                if (currStats[i].power > power)
                {
                    bestChar = i;
                    power = currStats[i].power;
                }
            }
            newStats.Add(currStats[bestChar]);
            currStats.Remove(currStats[bestChar]);
            bestChar = 0;
            power = 0;
        }
        allAllies = newStats;
    }

    /// <summary>
    /// Takes count from the player's hp. Only a result below zero counts as death: hp is refilled
    /// to hpMax and Death runs. Exactly zero takes the flash branch instead.
    /// </summary>
    public void Damage(int count, bool needShake)
    {
        playerChar.hp -= count;
        if (playerChar.hp < 0)
        {
            playerChar.hp = playerChar.hpMax;
            Death();
        }
        else
        {            
            // The flash fades in, then out.
            UIController.instance.vignette.DOFade(1, 0.1f).OnComplete(() => { UIController.instance.vignette.DOFade(0, 0.8f); });
        }

        UIController.instance.ChangeHp(playerChar.hp, playerChar.hpMax);
    }

    /// <summary>
    /// During a fight, finds the hero's battle unit by reference through currHeroStats and skips
    /// the heal if that unit carries UnHeal. Otherwise hp rises and is clamped at hpMax. The
    /// player's HP display is refreshed even when the heal was refused.
    /// </summary>
    public void Heal(float count, Ally currHeroHeal)
    {
        bool needHeal = true;

        if (Battle.instance.isFight)
        {
            for (int i = 0; i < Battle.instance.battleAllies.Count; i++)
            {
                if (currHeroHeal == Battle.instance.battleAllies[i].currHeroStats &&
                    Battle.instance.battleAllies[i].GetStatus(Battle.BattleStatus.StatusType.UnHeal))
                {
                    needHeal = false;
                    break;
                }
            }
        }

        if (needHeal)
        {
            currHeroHeal.hp += count;
            if (currHeroHeal.hp > currHeroHeal.hpMax)
            {
                currHeroHeal.hp = currHeroHeal.hpMax;
            }
        }
        if (currHeroHeal == playerChar)
        {
            UIController.instance.ChangeHp(playerChar.hp, playerChar.hpMax);
        }
    }

    /// <summary>
    /// Only ever changes playerChar's mana, clamped at manaMax. Example: mana 90 of 100 restoring
    /// 25 ends at 100.
    /// </summary>
    public void RestoreMana(float count)
    {
        playerChar.mana += count;
        if (playerChar.mana > playerChar.manaMax)
        {
            playerChar.mana = playerChar.manaMax;
        }
        UIController.instance.ChangeMana(playerChar.mana, playerChar.manaMax);
    }

    /// <summary>
    /// No lower bound. Callers must check that the player has enough mana before spending.
    /// </summary>
    public void UseMana(float needMana)
    {
        playerChar.mana -= needMana;
        UIController.instance.ChangeMana(playerChar.mana, playerChar.manaMax);
    }

    /// <summary>
    /// Acts only during a fight: it reports the loss to Battle, shakes this object and plays a long
    /// 5-second vignette fade. Outside a fight, Damage has already refilled hp and nothing else
    /// happens.
    /// </summary>
    public void Death()
    {
        if (Battle.instance.isFight)
        {
            Battle.instance.Lose();
            transform.DOShakePosition(0.25f, 1, 150, 90, false, true);

            UIController.instance.vignette.DOFade(1, 0.05f).OnComplete(() => { UIController.instance.vignette.DOFade(0, 5); });
        }
    }

    #endregion



    #region Protagonists and Equip

    /// <summary>
    /// Instantiates a copy of the prefab under this object, computes its stats and fills its hp.
    /// The new-ally window is given the prefab, not the copy. Inside LoadCor the SaveGame call does
    /// nothing because saveProcess is set, and the sort it starts waits a frame.
    /// </summary>
    public void AddAlly(Ally newAlly, bool needMessage)
    {
        Ally ally = Instantiate(newAlly, transform);

        allAllies.Add(ally);
        ally.CheckItemStats();
        ally.hp = ally.hpMax;

        // Named after it is added, so the first ally added next to the player becomes ally2.
        ally.name = "ally" + allAllies.Count;
        if (needMessage)
        {
            NewAllyWindow.instance.AddAlly(newAlly);
            UIController.instance.AddAlert("Ally");
        }
        SaveGame();

        AllySort();
    }

    /// <summary>
    /// The cost is (stars + 1) * (rare * rare + 1) * 750, and money must be strictly above it.
    /// Stars 2 and rare 3 give 3 * 10 * 750 = 22500, which needs at least 22501. The food ally is
    /// destroyed without a sale, and the ally windows are rebuilt when the evolution window is
    /// open.
    /// </summary>
    public void UpStarsHero(Ally upAlly, Ally foodAlly)
    {
        if (upAlly.stars < 6 && money > (upAlly.stars + 1) * (upAlly.rare * upAlly.rare + 1) * 750)
        {
            SpendMoney((upAlly.stars + 1) * (upAlly.rare * upAlly.rare + 1) * 750);
            upAlly.stars++;

            DestroyAlly(foodAlly, false);

            upAlly.CheckItemStats();

            if (UIController.instance.evolutionWindow.activeSelf)
            {
                UIController.instance.CloseEvolutionWindow();
                UIController.instance.CloseAllyWindow();
                UIController.instance.CreateAlliesCard();
            }
        }
    }

    /// <summary>
    /// Never removes playerChar, but the save still runs in that case. A sale adds allyCost to
    /// heroMoney. The ally leaves the roster and the team, its items are unequipped, and currAlly
    /// falls back to the player.
    /// </summary>
    public void DestroyAlly(Ally delAlly, bool isSell)
    {
        if (delAlly != playerChar)
        {
            if (isSell)
            {
                heroMoney += delAlly.allyCost;
            }
            allAllies.Remove(delAlly);
            if (delAlly.armor != null)
            {
                delAlly.UnEquipItem(delAlly.armor);
            }
            if (delAlly.weapon != null)
            {
                delAlly.UnEquipItem(delAlly.weapon);
            }
            // Goes from the end of the list, so indices stay valid if UnEquipItem removes entries
            // from additionalItems.
            for (int i = delAlly.additionalItems.Count - 1; i >= 0; i--)
            {
                delAlly.UnEquipItem(delAlly.additionalItems[i]);
            }
            for (int i = 0; i < teamAlly.Count; i++)
            {
                if (teamAlly[i] == delAlly)
                {
                    teamAlly.Remove(delAlly);
                }
            }
            // Unity destroys the object at the end of the frame. The references have already been
            // removed from every list here.
            Destroy(delAlly.gameObject);
            currAlly = playerChar;
        }
        SaveGame();
    }

    /// <summary>
    /// Toggles a hero in the team. If it is already a member it is removed; otherwise it is added
    /// only while fewer than four are present. The player is refused, and a team that somehow holds
    /// more than four entries is left unchanged.
    /// </summary>
    public void AddTeamAlly(Ally newTeammate)
    {
        if (newTeammate != playerChar)
        {
            if (teamAlly.Count <= 4)
            {
                bool canAddHero = true;

                for (int i = 0; i < teamAlly.Count; i++)
                {
                    if (teamAlly[i] == newTeammate)
                    {
                        canAddHero = false;
                        break;
                    }
                }

                if (canAddHero)
                {
                    if (teamAlly.Count < 4)
                    {
                        teamAlly.Add(newTeammate);
                    }
                }
                else
                {
                    teamAlly.Remove(newTeammate);
                }
            }
        }
    }

    /// <summary>
    /// Grows capacity by 5 while below 60, with no save. From the starting 20 it reaches 60 after
    /// eight calls.
    /// </summary>
    public void AddInventorySize()
    {
        if (inventory.maxItems < 60)
        {
            inventory.maxItems += 5;
        }
    }

    /// <summary>
    /// Same pattern for the roster: from 10 it reaches the 50 cap after eight calls.
    /// </summary>
    public void AddAllyStorageSize()
    {
        if (maxAllies < 50)
        {
            maxAllies += 5;
        }
    }

    #endregion

    #region Save Area
    public void SmallSave()
    {
        SaveGame();
    }

    /// <summary>
    /// A request made while a save or load runs is dropped rather than queued. Changes made after
    /// SaveCor copies the state reach disk only with a later save.
    /// </summary>
    public void SaveGame()
    {
        if (!saveProcess)
        {
            StartCoroutine(SaveCor());
        }
    }

    public void LoadGame()
    {
        if (!saveProcess)
        {
            StartCoroutine(LoadCor());
        }
    }

    /// <summary>
    /// Raises the flag and waits one frame, so every change made in the calling frame is included.
    /// It then copies all live state into gameData, clearing each list and rebuilding it, writes
    /// the file a frame later, and clears the flag one more frame after that.
    /// </summary>
    private IEnumerator SaveCor()
    {
        saveProcess = true;
        yield return null;
        gameData.level = playerChar.level;
        gameData.exp = playerChar.exp;
        gameData.maxExp = playerChar.expMax;

        gameData.maxSkills = playerChar.maxSkills;
        gameData.money = money;
        gameData.crystals = crystals;
        gameData.heroMoney = heroMoney;
        gameData.energy = energy;
        gameData.doubleExpTime = doubleExpTime;
        gameData.doubleMoneyTime = doubleMoneyTime;
        gameData.adsProgress = adsProgress;
        gameData.isHideSmallAds = isHideSmallAds;

        // Only local day of month, hour and minute are stored, not month or year. The new-day test
        // and TimeOffline work from these three values.
        gameData.day = System.DateTime.Now.Day;
        gameData.hour = System.DateTime.Now.Hour;
        gameData.minute = System.DateTime.Now.Minute;

        gameData.maxAllies = maxAllies;
        gameData.maxItems = inventory.maxItems;

        gameData.enableMusic = enableMusic;
        gameData.enableEffects = enableEffects;

        gameData.skills.Clear();

        for(int i = 0; i < playerChar.skills.Count; i++)
        {
            gameData.skills.Add(new Save.SkillData(playerChar.skills[i].skillName, playerChar.skills[i].level));

        }

        gameData.rareCrystals = inventory.rareCrystals;
        gameData.epicCrystals = inventory.epicCrystals;
        gameData.legendaryCrystals = inventory.legendaryCrystals;

        gameData.skillSmallSouls = inventory.skillSmallSouls;
        gameData.skillMidSouls = inventory.skillMidSouls;
        gameData.skillBigSouls = inventory.skillBigSouls;

        gameData.expChip = inventory.expChip;
        gameData.expEliteChip = inventory.expEliteChip;

        gameData.itemBox = inventory.itemBox;

        gameData.dnaParts = inventory.dnaParts;
        gameData.dnaFull = inventory.dnaFull;

        gameData.missionTicket = inventory.missionTicket;

        gameData.legendaryDna = inventory.legendaryDna;

        gameData.allies.Clear();
        for (int i = 0; i < allAllies.Count; i++)
        {
            Save.AllyData allyData = new Save.AllyData(allAllies[i].funName, allAllies[i].level, allAllies[i].exp, allAllies[i].expMax, allAllies[i].stars);
            if (allAllies[i].weapon != null)
                allyData.weapon = new Save.ItemData(allAllies[i].weapon.itemName, "Items/Level" + (allAllies[i].weapon.tech * 5 - 5) + "/" + allAllies[i].weapon.prefabName,
    allAllies[i].weapon.level, allAllies[i].weapon.tech, allAllies[i].weapon.rare, allAllies[i].weapon.mainStat, allAllies[i].weapon.stats, allAllies[i].weapon.rareName, allAllies[i].weapon.lastName, allAllies[i].weapon.statName);

            if (allAllies[i].armor != null)
                allyData.armor = new Save.ItemData(allAllies[i].armor.itemName, "Items/Level" + (allAllies[i].armor.tech * 5 - 5) + "/" + allAllies[i].armor.prefabName,
    allAllies[i].armor.level, allAllies[i].armor.tech, allAllies[i].armor.rare, allAllies[i].armor.mainStat, allAllies[i].armor.stats, allAllies[i].armor.rareName, allAllies[i].armor.lastName, allAllies[i].armor.statName);

            if (allAllies[i].additionalItems.Count > 0)
            {
                for (int k = 0; k < allAllies[i].additionalItems.Count; k++)
                    allyData.additionalItems.Add(new Save.ItemData(allAllies[i].additionalItems[k].itemName, "Items/Level" + (allAllies[i].additionalItems[k].tech * 5 - 5) + "/" + allAllies[i].additionalItems[k].prefabName,
    allAllies[i].additionalItems[k].level, allAllies[i].additionalItems[k].tech, allAllies[i].additionalItems[k].rare, allAllies[i].additionalItems[k].mainStat, allAllies[i].additionalItems[k].stats, allAllies[i].additionalItems[k].rareName, allAllies[i].additionalItems[k].lastName, allAllies[i].additionalItems[k].statName));
            }

            // playerChar is saved too, at index 0. LoadCor skips that entry's level fields but
            // restores its equipment by index.
            gameData.allies.Add(allyData);

        }

        gameData.InventoryItems.Clear();
        for (int i = 0; i < inventory.items.Count; i++)
        {
            gameData.InventoryItems.Add(new Save.ItemData(inventory.items[i].itemName, "Items/Level" + (inventory.items[i].tech * 5 - 5) + "/" + inventory.items[i].prefabName,
  inventory.items[i].level, inventory.items[i].tech, inventory.items[i].rare, inventory.items[i].mainStat, inventory.items[i].stats, inventory.items[i].rareName, inventory.items[i].lastName, inventory.items[i].statName));
        }

        gameData.allStories.Clear();
        for (int i = 0; i < storyUI.allStories.Count; i++)
        {
            gameData.allStories.Add(new Save.StoryData(storyUI.allStories[i].storyPartID, storyUI.allStories[i].currMission));
        }

        gameData.missions.Clear();
        for (int i = 0; i < missionController.missions.Count; i++)
        {
            // Each mission is stored with its full Resources path, Mission/<category>/<loadName>,
            // which LoadCor instantiates.
            gameData.missions.Add(new Save.MissionData(missionController.missions[i].missionCategory.ToString(), missionController.missions[i].progress, missionController.missions[i].loadName, "Mission/" + missionController.missions[i].missionCategory.ToString() + "/" + missionController.missions[i].loadName));
        }

        gameData.skillUnlocks.Clear();
        for (int i = 0; i < skillWindow.skillUnlockBoxUI.Count; i++)
        {
            gameData.skillUnlocks.Add(new Save.SkillUnlockData(skillWindow.skillUnlockBoxUI[i].skillUnlockID, skillWindow.skillUnlockBoxUI[i].unlocked));
        }

        gameData.adsReward.Clear();
        // Reward and tutorial flags are saved only by position, so they line up only while the UI
        // lists keep the same order.
        for(int i = 0; i < AdsRewardUI.instance.rewardButtons.Count; i++)
        {
            gameData.adsReward.Add(AdsRewardUI.instance.rewardButtons[i].isPickup);
        }

        gameData.tutorialComplite.Clear();
        for(int i =0; i < TutorialController.instance.tutorialPhases.Count; i++)
        {
            gameData.tutorialComplite.Add(TutorialController.instance.tutorialPhases[i].complited);
        }

        yield return null;
        SerializeData();
        yield return null;
        saveProcess = false;
    }

    /// <summary>
    /// Restores the save in stages, each in its own try/catch so a failed stage shows a message and
    /// later stages still run. The order matters: the roster is rebuilt before ally stats and
    /// equipment are applied by index, and the sorts started by AddAlly wait a frame, which keeps
    /// indices aligned until the yields below.
    /// </summary>
    private IEnumerator LoadCor()
    {
        Debug.Log("LOAD");
        Debug.Log("LOAD DATA MONEY " + gameData.money);
        saveProcess = true;

        try
        {
            playerChar.level = gameData.level;
            playerChar.exp = gameData.exp;
            playerChar.expMax = gameData.maxExp;
            playerChar.maxSkills = gameData.maxSkills;
            money = gameData.money;
            crystals = gameData.crystals;
            heroMoney = gameData.heroMoney;
            doubleExpTime = gameData.doubleExpTime;
            doubleMoneyTime = gameData.doubleMoneyTime;
            adsProgress = gameData.adsProgress;
            isHideSmallAds = gameData.isHideSmallAds;

            maxAllies = gameData.maxAllies;
            inventory.maxItems = gameData.maxItems;

            enableMusic = gameData.enableMusic;
            enableEffects = gameData.enableEffects;
        }
        catch
        {
            InfoMessageUI.instance.NewMessage("Параметры игрока потеряны");
        }

        try
        {
            Day = gameData.day;
            Hour = gameData.hour;
            Min = gameData.minute;
        }
        catch
        {
            InfoMessageUI.instance.NewMessage("День не загружен");
        }

        try
        {
            for (int i = 0; i < gameData.skills.Count; i++)
            {
                // Each saved skill is instantiated from Skills/<name>, given its saved level and
                // learned by the player.
                Skill skill = Instantiate(Resources.Load<Skill>("Skills/" + gameData.skills[i].name));
                skill.level = gameData.skills[i].lvl;
                playerChar.LearnSkill(skill);
            }

            for (int i = 0; i < gameData.skillUnlocks.Count; i++)
            {
                Debug.Log(gameData.skillUnlocks[i].skillID);
                skillWindow.FindSkill(gameData.skillUnlocks[i].skillID).unlocked = gameData.skillUnlocks[i].isOpen;
            }

            skillWindow.RefreshAllSkillUnlock();
        }
        catch
        {
            // Replaces gameData with the JSON in the relative file "reserve", when there is one.
            // Every later section then reads from that data instead of the file loaded at start.
            LoadReserve();
            InfoMessageUI.instance.NewMessage("Умения сломаны");
        }

        try
        {
            // Putting the player first makes allAllies[0] match gameData.allies[0], which held the
            // player when the file was written.
            allAllies.Add(playerChar);
        }catch
        {
            InfoMessageUI.instance.NewMessage("Массив персонажей сломан");
        }

        try
        {
            for (int i = 0; i < gameData.allies.Count; i++)
            {
                // An entry with an empty name adds no ally.
                if (gameData.allies[i].name != "")
                {
                    AddAlly(Resources.Load<Ally>("Ally/" + gameData.allies[i].name), false);
                }
            }
        }
        catch
        {
            InfoMessageUI.instance.NewMessage("Союзники не загружены");
        }

        try
        {

            // By this point the roster is still in saved order, because Sort has not resumed yet.
            // The player's fields came from the top-level values, so it is skipped here.
            for (int i = 0; i < allAllies.Count; i++)
            {
                if (allAllies[i] != playerChar)
                {
                    allAllies[i].level = gameData.allies[i].level;
                    allAllies[i].stars = gameData.allies[i].stars;
                    allAllies[i].exp = gameData.allies[i].exp;
                    allAllies[i].expMax = gameData.allies[i].maxExp;
                }
            }
        }
        catch
        {
            InfoMessageUI.instance.NewMessage("Опыт союзников не загружен");
        }

        try
        {
            inventory.rareCrystals = gameData.rareCrystals;
            inventory.epicCrystals = gameData.epicCrystals;
            inventory.legendaryCrystals = gameData.legendaryCrystals;

            inventory.skillSmallSouls = gameData.skillSmallSouls;
            inventory.skillMidSouls = gameData.skillMidSouls;
            inventory.skillBigSouls = gameData.skillBigSouls;

            inventory.expChip = gameData.expChip;
            inventory.expEliteChip = gameData.expEliteChip;

            inventory.itemBox = gameData.itemBox;

            inventory.dnaParts = gameData.dnaParts;
            inventory.dnaFull = gameData.dnaFull;

            inventory.missionTicket = gameData.missionTicket;

            inventory.legendaryDna = gameData.legendaryDna;
        }
        catch
        {
            InfoMessageUI.instance.NewMessage("Ресурсы инвентаря не загружены");
        }

        try
        {
            for (int i = 0; i < gameData.InventoryItems.Count; i++)
            {
                // Inventory items are recreated from their saved prefab path, given their saved
                // data through LoadItem and put into the inventory.
                Item loadedItem = Instantiate(Resources.Load<Item>(gameData.InventoryItems[i].prefabPath));

                loadedItem.LoadItem(gameData.InventoryItems[i].name, gameData.InventoryItems[i].lvl, gameData.InventoryItems[i].tech, gameData.InventoryItems[i].rare, gameData.InventoryItems[i].mainStat, gameData.InventoryItems[i].addStats, gameData.InventoryItems[i].rareName, gameData.InventoryItems[i].lastName, gameData.InventoryItems[i].statName);
                inventory.PutItem(loadedItem);
            }

            for (int i = 0; i < gameData.allies.Count; i++)
            {
                // JsonUtility writes a null ItemData as an object with default fields, so an ally
                // saved without a weapon comes back with an empty prefabPath, which this test
                // skips.
                if (gameData.allies[i].weapon.prefabPath != "")
                {
                    Item loadedItem = Instantiate(Resources.Load<Item>(gameData.allies[i].weapon.prefabPath));

                    loadedItem.LoadItem(gameData.allies[i].weapon.name, gameData.allies[i].weapon.lvl, gameData.allies[i].weapon.tech, gameData.allies[i].weapon.rare, gameData.allies[i].weapon.mainStat, gameData.allies[i].weapon.addStats, gameData.allies[i].weapon.rareName, gameData.allies[i].weapon.lastName, gameData.allies[i].weapon.statName);
                    allAllies[i].EquipItem(loadedItem);
                }
                if (gameData.allies[i].armor.prefabPath != "")
                {
                    Item loadedItem = Instantiate(Resources.Load<Item>(gameData.allies[i].armor.prefabPath));

                    loadedItem.LoadItem(gameData.allies[i].armor.name, gameData.allies[i].armor.lvl, gameData.allies[i].armor.tech, gameData.allies[i].armor.rare, gameData.allies[i].armor.mainStat, gameData.allies[i].armor.addStats, gameData.allies[i].armor.rareName, gameData.allies[i].armor.lastName, gameData.allies[i].armor.statName);
                    allAllies[i].EquipItem(loadedItem);
                }

                for (int k = 0; k < gameData.allies[i].additionalItems.Count; k++)
                {
                    Item loadedItem = Instantiate(Resources.Load<Item>(gameData.allies[i].additionalItems[k].prefabPath));

                    loadedItem.LoadItem(gameData.allies[i].additionalItems[k].name, gameData.allies[i].additionalItems[k].lvl, gameData.allies[i].additionalItems[k].tech, gameData.allies[i].additionalItems[k].rare, gameData.allies[i].additionalItems[k].mainStat, gameData.allies[i].additionalItems[k].addStats, gameData.allies[i].additionalItems[k].rareName, gameData.allies[i].additionalItems[k].lastName, gameData.allies[i].additionalItems[k].statName);

                    allAllies[i].EquipItem(loadedItem);
                }
            }
        }
        catch
        {
            InfoMessageUI.instance.NewMessage("Предметы не загружены");
        }

        try
        {
            for (int i = 0; i < gameData.allStories.Count; i++)
            {
                // Story progress is matched by story ID rather than by position.
                storyUI.GetStory(gameData.allStories[i].storyID).LoadMission(gameData.allStories[i].currMission);
            }
        }
        catch
        {
            InfoMessageUI.instance.NewMessage("Сюжетка сломалась");
        }

        try
        {
            for (int i = 0; i < gameData.missions.Count; i++)
            {
                // Daily missions are rebuilt from prefabs, with their saved progress applied
                // through AddProgress.
                Instantiate(Resources.Load<Mission>(gameData.missions[i].missionPrefab)).AddProgress(gameData.missions[i].progress);
            }
        }
        catch
        {
            InfoMessageUI.instance.NewMessage("Ежедневные миссии сломаны");
        }

        try
        {
            AdsRewardUI.instance.LoadRewards(gameData.adsReward);
        }
        catch
        {
            InfoMessageUI.instance.NewMessage("Награды сломаны");
        }

        try
        {
            for (int i = 0; i < TutorialController.instance.tutorialPhases.Count; i++)
            {
                // Only phases within the saved list's length are set; any further phases keep
                // their current value.
                if (gameData.tutorialComplite.Count > i)
                {
                    TutorialController.instance.tutorialPhases[i].complited = gameData.tutorialComplite[i];
                }
            }
        }
        catch
        {
            InfoMessageUI.instance.NewMessage("Обучение сломано");
        }

        // The Sort coroutines started by AddAlly run during these two frames, so the roster is in
        // power order before WaitLoadGame.
        yield return null;
        yield return null;
        try
        {
            Debug.Log("NEW DAY? " + Day + "-" + System.DateTime.Now.Day);
            // Compares only the day of month, so the same date in another month does not count as
            // a new day.
            if (Day != System.DateTime.Now.Day)
            {
                Debug.Log("NEW DAAAAY " + Day + "-" + System.DateTime.Now.Day);
                NewDay();
            }
        }
        catch
        {
            InfoMessageUI.instance.NewMessage("Новый день не определен");
        }
        // Energy is restored after the new-day step and before TimeOffline, which adds offline
        // energy on top of it.
        energy = gameData.energy;
        WaitLoadGame();
        try
        {
            TimeOffline();
        }
        catch
        {
            InfoMessageUI.instance.NewMessage("Время вне игры сломано");
        }
        // Cleared only here, so every SaveGame call made during loading, including those inside
        // AddAlly, was dropped.
        saveProcess = false;
    }

    public void NewDay()
    {
        Debug.Log("NEW DAY");
        MissionController.instance.RefreshDaily();
    }

/// <summary>
/// No upper bound; energy may exceed energyMax.
/// </summary>
public void AddEnergy(int energyCount)
    {
        energy += energyCount;

        UIController.instance.ChangeEnergyText();
    }

    public void AdsEnergy()
    {
        energy += 20;

        UIController.instance.ChangeEnergyText();
    }

    /// <summary>
    /// No balance check. The spent amount also counts towards missions tracking Energy.
    /// </summary>
    public void SpendEnergy(int energyCount)
    {
        energy -= energyCount;

        missionController.AddProgress(energyCount, "Energy");
        UIController.instance.ChangeEnergyText();
    }

    /// <summary>
    /// Adds only while below the cap, then clamps. Energy 95 of 100 gaining 10 ends at 100, and
    /// energy already at 100 gains nothing.
    /// </summary>
    public void BaseTimeLapse(int timeCount)
    {
        if (energy < energyMax)
        {
            energy += timeCount;

            if(energy > energyMax)
            {
                energy = energyMax;
            }
        }
        UIController.instance.ChangeEnergyText();
    }

    /// <summary>
    /// Converts the wall-clock gap since the last save into minutes and grants one energy per 3
    /// minutes, capped at energyMax. Each field adds its own difference, which for hours and minutes
    /// may be negative, and a day wrap-around is taken from the previous month's length. For
    /// example, a save at 10:50 loaded at 11:10 on the same day gives 20 minutes and 6 energy.
    /// </summary>
    public void TimeOffline()
    {
        // Day starts at 1 for a real date, so Day 0 means no saved time was loaded.
        if(Min >= 0 && Day > 0 && Hour >= 0)
        {
            int timeLap = 0;

            if(System.DateTime.Now.Day != Day)
            {
                if(System.DateTime.Now.Day > Day)
                {
                    // A later day in the same month adds 1440 minutes per day, so saved on the 3rd
                    // and loaded on the 5th adds 2880 before the hour and minute terms.
                    timeLap += ((System.DateTime.Now.Day - Day) * 1440);
                }
                else
                {
                    if(System.DateTime.Now.Month > 1)
                    {
                        // A smaller day number is read as a month wrap. Saved on 31 January and
                        // loaded on 2 February gives 31 - 31 + 2 = 2 days, which is 2880 minutes.
                        timeLap += ((System.DateTime.DaysInMonth(System.DateTime.Now.Year, System.DateTime.Now.Month - 1) - Day + System.DateTime.Now.Day) * 1440);
                    }
                    else
                    {
                        // In January the previous month is December of the year before.
                        timeLap += ((System.DateTime.DaysInMonth(System.DateTime.Now.Year - 1, 12) - Day + System.DateTime.Now.Day) * 1440);
                    }
                }
            }
            if(System.DateTime.Now.Hour != Hour)
            {
                if(System.DateTime.Now.Hour > Hour)
                {
                    timeLap += ((System.DateTime.Now.Hour - Hour) * 60);
                }
                else
                {
                    // An earlier hour takes back what the day difference counted past it.
                    timeLap -= ((Hour - System.DateTime.Now.Hour) * 60);
                }
            }
            if(System.DateTime.Now.Minute != Min)
            {
                if(System.DateTime.Now.Minute > Min)
                {
                    timeLap += (System.DateTime.Now.Minute - Min);
                }
                else
                {
                    timeLap -= (Min - System.DateTime.Now.Minute);
                }
            }
            if(timeLap > 0)
            {
                // timeLap / 3 is integer division. For example, 10 minutes gives 3 energy, and 1 or
                // 2 minutes gives none.
                if(timeLap / 3 > 0)
                {
                    BaseTimeLapse(timeLap / 3);
                }
                Debug.Log(timeLap + "Minutes Offline");
            }
            else
            {
                // A total of zero or less grants nothing and only logs.
                Debug.Log("Time cheat detected!");
            }
        }
        else
        {
            Debug.Log("Time not load!");
        }
    }

    /// <summary>
    /// Writes gameData as indented plain JSON, not Base64, to a file named reserve resolved against
    /// the process's working directory rather than persistentDataPath.
    /// </summary>
    public void CreateReserveSave()
    {
        reserveData = gameData;

        string json = JsonUtility.ToJson(reserveData, true);

        File.WriteAllText("reserve", json);
    }

    /// <summary>
    /// Keeps gameData as it is when "reserve" does not exist.
    /// </summary>
    public void LoadReserve()
    {
        if (File.Exists("reserve"))
        {
            string json = File.ReadAllText("reserve");

            // Parses plain JSON, matching the format CreateReserveSave writes.
            gameData = JsonUtility.FromJson<Save>(json);
        }
    }
    #endregion

    #region Load & Save data file
    /// <summary>
    /// Turns gameData into indented JSON, encodes its UTF-8 bytes as Base64, writes that text to
    /// persistentDataPath/data.json and stores the MD5 of the Base64 text in PlayerPrefs under sum.
    /// Any exception shows a short message and ends the write.
    /// </summary>
    public void SerializeData()
    {
        try
        {
            string json = JsonUtility.ToJson(gameData, true);

            string encoded = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(json));

            WriteJsonToExternalResource("data.json", encoded);

            PlayerPrefs.SetString("sum", GetHash(encoded));
        }
        catch
        {
            InfoMessageUI.instance.NewMessage("FAIL");
        }
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of the text with MD5 and returns 32 uppercase hex characters;
    /// BitConverter's dashes are removed.
    /// </summary>
    public string GetHash(string encodeText)
    {
        string hash;

        using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
        {
            hash = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(encodeText))).Replace("-", String.Empty);
        }

        return hash;
    }

    /// <summary>
    /// Write json file
    /// </summary>
    /// <param name="path">path to be writed, for ex: "data.json"</param>
    /// <param name="content">writed content</param>
    public void WriteJsonToExternalResource(string path, string content)
    {
        // The path argument is relative to persistentDataPath. File.Create overwrites any existing
        // file.
        path = Application.persistentDataPath + "/" + path;
        FileStream stream = File.Create(path);

        // GetBytes does not prepend the byte-order mark, so the file holds only the Base64
        // characters.
        byte[] message = new System.Text.UTF8Encoding(true).GetBytes(content);
        stream.Write(message, 0, message.Length);
        stream.Close();
    }

    /// <summary>
    /// Load json resource
    /// </summary>
    /// <param name="path">path to be loaded, for ex: "data.json"</param>
    /// <returns>file content, or null if the file does not exist</returns>
    public string LoadJsonAsExternalResource(string path)
    {
        // Lines are joined with no separator. That makes no difference to the single-line Base64
        // text that SerializeData writes.
        path = Application.persistentDataPath + "/" + path;
        if (!File.Exists(path))
        {
            return null;
        }

        string content = "";
        StreamReader reader = new StreamReader(path);

        while (!reader.EndOfStream)
        {
            content += reader.ReadLine();
        } reader.Close(); // Закрываем поток
        return content;
    }

    /// <summary>
    /// Reads data.json, decodes it from Base64 into JSON, parses it into gameData and starts
    /// LoadGame. Empty decoded text starts a new game. A missing file gives null, which
    /// Convert.FromBase64String rejects with an exception, and bad Base64 throws as well, so both
    /// end in the catch and NewGame.
    /// </summary>
    public void DeserializeData()
    {
        try
        {
            string json = LoadJsonAsExternalResource("data.json");
            if (PlayerPrefs.GetString("sum") != "")
            {
                byte[] bytes = Convert.FromBase64String(json);
                string data = Encoding.UTF8.GetString(bytes);

                Debug.Log(data);
                if (data != null && data != "")
                {
                    gameData = JsonUtility.FromJson<Save>(data);
                    // currAlly is set before LoadCor starts, so it points to the player throughout
                    // loading.
                    currAlly = playerChar;
                    LoadGame();
                }
                else
                {
                    NewGame();
                }
            }
            else
            {
                byte[] bytes = Convert.FromBase64String(json);
                string data = Encoding.UTF8.GetString(bytes);
                
                Debug.Log(data);
                if(data != null && data != "")
                {
                    gameData = JsonUtility.FromJson<Save>(data);
                    currAlly = playerChar;
                    LoadGame();
                }
                else
                {
                    NewGame();
                }
            }
        }
        catch
        {
            Debug.Log("NO DATA FILE");
            NewGame();
        }
    }

    private string SerializeSave(Save save)
    {
        // Compact JSON, unlike the indented output of SerializeData.
        return JsonUtility.ToJson(save);
    }

    private Save DeserializeSave(string json)
    {
        return JsonUtility.FromJson<Save>(json);
    }
    #endregion

    #region Save class

    #region GameData
    /// <summary>
    /// The snapshot that SaveCor writes and LoadCor reads. JsonUtility uses the field names as
    /// keys, so a key absent from a file leaves that field at its default.
    /// </summary>
    [Serializable]
    public class Save
    {
        public int level;
        public int exp;
        public int maxExp;

        public int maxSkills;

        public int money;
        public int crystals;
        public int heroMoney;
        public int energy;

        /// <summary>
        /// Local clock fields only, with no month or year. TimeOffline infers a month change from
        /// the day number.
        /// </summary>
        public int day;
        public int hour;
        public int minute;

        /// <summary>
        /// Seconds left on each boost.
        /// </summary>
        public float doubleExpTime;
        public float doubleMoneyTime;
        public int adsProgress;
        public bool isHideSmallAds;

        public bool enableMusic;
        public bool enableEffects;

        public int maxItems;

        public int maxAllies;

        public int rareCrystals;
        public int epicCrystals;
        public int legendaryCrystals;

        public int skillSmallSouls;
        public int skillMidSouls;
        public int skillBigSouls;

        public int expChip;
        public int expEliteChip;

        public int itemBox;

        public int dnaParts;
        public int dnaFull;

        public int legendaryDna;

        public int missionTicket;

        public List<SkillData> skills;
        /// <summary>
        /// Holds every ally in the order allAllies had at save time, with the player at index 0.
        /// </summary>
        public List<AllyData> allies;
        public List<ItemData> InventoryItems;
        public List<StoryData> allStories;
        public List<MissionData> missions;
        public List<SkillUnlockData> skillUnlocks;

        public List<bool> adsReward;

        public List<bool> tutorialComplite;
        #endregion

        #region Skills
        /// <summary>
        /// name is the asset name that LoadCor loads from Skills/.
        /// </summary>
        [Serializable]
        public class SkillData
        {
            public string name;
            public int lvl;

            public SkillData(string _name, int _lvl)
            {
                name = _name;
                lvl = _lvl;
            }
        }
        #endregion


        #region Protagonists
        /// <summary>
        /// name comes from the ally's funName and is loaded from Ally/. additionalItems starts
        /// empty so SaveCor can add to it straight away.
        /// </summary>
        [Serializable]
        public class AllyData
        {
            public string name;

            public int level;
            public int exp;
            public int maxExp;
            public int stars;

            /// <summary>
            /// Null when nothing is equipped at save time; after loading, such an entry has an
            /// empty prefabPath.
            /// </summary>
            public ItemData weapon;
            public ItemData armor;

            public List<ItemData> additionalItems = new List<ItemData>();

            public AllyData(string _name, int _level, int _exp, int _maxExp, int _stars)
            {
                name = _name;

                level = _level;
                exp = _exp;
                maxExp = _maxExp;
                stars = _stars;
            }
        }
        #endregion

        #region Inventory
        /// <summary>
        /// prefabPath is the full Resources path built in SaveCor from tech and the prefab name.
        /// </summary>
        [Serializable]
        public class ItemData
        {
            public string name;

            public string prefabPath;

            public string rareName;
            public string lastName;
            public string statName;

            public int lvl;
            public int tech;
            public int rare;
            public Item.Stat mainStat;
            public List<Item.Stat> addStats;

            public ItemData(string _name, string _prefabPath, int _lvl, int _tech, int _rare, Item.Stat _mainStat, List<Item.Stat> _addStats, string _rareName, string _lastName, string _statName)
            {
                name = _name;

                prefabPath = _prefabPath;

                lvl = _lvl;
                tech = _tech;
                rare = _rare;
                mainStat = _mainStat;
                addStats = _addStats;
                rareName = _rareName;
                lastName = _lastName;
                statName = _statName;
            }
        }
        #endregion

        #region Story
        /// <summary>
        /// Records how far a story line has advanced, keyed by story ID.
        /// </summary>
        [Serializable]
        public class StoryData
        {
            public string storyID;
            public int currMission;

            public StoryData(string _storyID, int _currMission)
            {
                storyID = _storyID;
                currMission = _currMission;
            }
        }
        #endregion

        #region Missions
        /// <summary>
        /// missionPrefab is the full Resources path that LoadCor instantiates.
        /// </summary>
        [Serializable]
        public class MissionData
        {
            public string missionType;
            public int progress;
            public string missionName;
            public string missionPrefab;

            public MissionData(string _missionType, int _progress, string _missionName, string _missionPrefab)
            {
                missionType = _missionType;
                progress = _progress;
                missionName = _missionName;
                missionPrefab = _missionPrefab;
            }
        }
        #endregion

        #region Skill Unlock

        /// <summary>
        /// One unlock flag per skill ID, applied through SkillWindowUI.FindSkill at load.
        /// </summary>
        [Serializable]
        public class SkillUnlockData
        {
            public string skillID;
            public bool isOpen;

            public SkillUnlockData(string _skillID, bool _isOpen)
            {
                skillID = _skillID;
                isOpen = _isOpen;
            }
        }

        #endregion
    }
    #endregion
}
