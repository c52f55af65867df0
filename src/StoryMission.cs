/*
 * Represents one story mission: its enemy roster, energy price, difficulty, and two reward lists,
 * one for the first clear and one for repeats. The roster is rebuilt on Start and after each win
 * from random picks plus fixed enemies. StartMission checks energy, inventory and ally room, rolls
 * which rewards drop, and hands this mission to Battle. MissionEnd, given the result, pays the
 * dropped rewards, charges energy, marks the first clear and saves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class StoryMission : MonoBehaviour 
{
    public string missionID;
    /// <summary>
    /// When set, level is an offset added to the player's level rather than a fixed level.
    /// </summary>
    public bool dynamicDif;
    public int addDif;
    public int level;
    public int energyCount;
    public int randomEnemyCount;
    public List<Enemy> enemies;
    public List<Enemy> missionEnemies;
    public List<Enemy> randomEnemy;
    public List<QuestPoint.Price> rewardsFirst;
    public List<QuestPoint.Price> rewards;
    public bool missionComplite;
    public StoryPart storyPart;
    public IconPack battleBack;
    public AssistentText endMessage;
    public Mission startStoryMission;

    // Use this for initialization
    void Start ()
    {
        AddRandomEnemy();   
    }

    // Update is called once per frame
    void Update ()
    {
   
    }

    /// <summary>
    /// Only the list MissionEnd will pay from is rolled: first-clear rewards until missionComplite
    /// is set, repeat rewards after that. MissionEnd pays only the entries whose isDrop is set.
    /// </summary>
    public void CheckDrop()
    {
        if(!missionComplite)
        {
            for (int i = 0; i < rewardsFirst.Count; i++)
            {
                rewardsFirst[i].CheckDrop();
            }
        }
        else
        {
            for (int i = 0; i < rewards.Count; i++)
            {
                rewards[i].CheckDrop();
            }
        }
    }

    [ContextMenu("StartMission")]
    public void StartMission()
    {
        // Energy is only checked here; MissionEnd spends it, and only on a win.
        if (energyCount <= PlayerStats.instance.energy)
        {
            if (Inventory.instance.CheckMaxItems())
            {
                if (Inventory.instance.CheckMaxAllies())
                {
                    CheckDrop();
                    int levelDif = 0;
                    // For example, player level 10 with level 2 gives 12 under dynamic difficulty,
                    // or just 2 otherwise.
                    if (dynamicDif)
                    {
                        levelDif = PlayerStats.instance.playerChar.level + level;
                    }
                    else
                    {
                        levelDif = level;
                    }
                    Battle.instance.battleMission = this;
                    Battle.instance.PrepareBattle(missionEnemies, Battle.BattleType.MultiTarget, levelDif, addDif, false);
                }
                else
                {
                    InfoMessageUI.instance.NewMessage("Слишком много напарников!");
                }
            }
            else
            {
                InfoMessageUI.instance.NewMessage("В инвентаре закончилось место!");
            }
        }
        else
        {
            InfoMessageUI.instance.NewMessage("Нужно " + energyCount + " энергии!");
        }
    }

    /// <summary>
    /// Random picks come first, then the fixed enemies, so the list holds randomEnemyCount plus
    /// enemies.Count entries. The same random enemy can be picked more than once.
    /// </summary>
    public void AddRandomEnemy()
    {
        missionEnemies.Clear();
        for (int i = 0; i < randomEnemyCount; i++)
        {
            missionEnemies.Add(randomEnemy[Random.Range(0,randomEnemy.Count)]);
        }
        for (int i = 0; i < enemies.Count; i++)
        {
            missionEnemies.Add(enemies[i]);
        }

    }

    /// <summary>
    /// A loss only saves; the roster, energy and rewards stay as they were.
    /// </summary>
    public void MissionEnd(bool isWin)
    {
        if(isWin)
        {
            MissionController.instance.AddProgress(1, Mission.MissionType.StoryQuest);
            PlayerStats.instance.SpendEnergy(energyCount);
            if (!missionComplite)
            {
                for (int i = 0; i < rewardsFirst.Count; i++)
                {
                    if (rewardsFirst[i].isDrop)
                    {
                        // There are three payout paths. Items go through ProgressController by
                        // rarity and count, a SelectedAlly reward instantiates its item object,
                        // and every other type goes to PlayerStats.GetPrice with its count.
                        if (rewardsFirst[i].priceType != QuestPoint.Price.PriceType.Item)
                        {
                            if (rewardsFirst[i].priceType != QuestPoint.Price.PriceType.SelectedAlly)
                            {
                                PlayerStats.instance.GetPrice(rewardsFirst[i].priceCount, rewardsFirst[i].priceType, true);
                            }
                            else
                            {
                                Instantiate(rewardsFirst[i].item);
                            }
                        }
                        else
                        {
                            ProgressController.instance.GetItemPrice(rewardsFirst[i].itemRareType, rewardsFirst[i].priceCount);
                        }
                    }
                }
                // Set after paying, so later wins use the repeat list. The story screen is then
                // refreshed so the next mission's button unlocks.
                missionComplite = true;
                StoryUI.instance.RefreshMissions();

                if(endMessage != null)
                {
                    Instantiate(endMessage);
                }

                if(startStoryMission != null)
                {
                    Instantiate(startStoryMission);
                }

                // An empty missionID skips the per-mission progress entry, which is keyed
                // "Complite" plus the ID.
                if (missionID != "")
                {
                    MissionController.instance.AddProgress(1, "Complite"+missionID);
                }
            }
            else
            {
                for (int i = 0; i < rewards.Count; i++)
                {
                    if (rewards[i].isDrop)
                    {
                        if (rewards[i].priceType != QuestPoint.Price.PriceType.Item)
                        {
                            if (rewards[i].priceType != QuestPoint.Price.PriceType.SelectedAlly)
                            {
                                PlayerStats.instance.GetPrice(rewards[i].priceCount, rewards[i].priceType, true);
                            }
                            else
                            {
                                Instantiate(rewards[i].item);
                            }
                        }
                        else
                        {
                            ProgressController.instance.GetItemPrice(rewards[i].itemRareType, rewards[i].priceCount);
                        }
                    }
                }
            }
            // The roster is rerolled only after a win.
            AddRandomEnemy();
        }
        PlayerStats.instance.SaveGame();
    }

    /// <summary>
    /// Editor helper that scales reward amounts by level. At level 4, first-clear rewards give 150
    /// exp and 85 money, repeat rewards give 110 exp and 65 money, and item rewards in both lists
    /// give ceil(4/5) = 1.
    /// </summary>
    [ContextMenu("SetReward")]
    public void SetReward()
    {
        for (int i = 0; i < rewardsFirst.Count; i++)
        {
            if (rewardsFirst[i].priceType == QuestPoint.Price.PriceType.Exp)
            {
                rewardsFirst[i].priceCount = 50 + (25 * level);
            }
            if (rewardsFirst[i].priceType == QuestPoint.Price.PriceType.Money)
            {
                rewardsFirst[i].priceCount = 25 + (15 * level);
            }
            if (rewardsFirst[i].priceType == QuestPoint.Price.PriceType.Item)
            {
                rewardsFirst[i].priceCount = Mathf.CeilToInt(level / 5f);
            }
        }

        for (int i = 0; i < rewards.Count; i++)
        {
            if (rewards[i].priceType == QuestPoint.Price.PriceType.Exp)
            {
                rewards[i].priceCount = 50 + (15 * level);
            }
            if (rewards[i].priceType == QuestPoint.Price.PriceType.Money)
            {
                rewards[i].priceCount = 25 + (10 * level);
            }
            if (rewards[i].priceType == QuestPoint.Price.PriceType.Item)
            {
                rewards[i].priceCount = Mathf.CeilToInt(level / 5f);
            }
        }
    }
}
