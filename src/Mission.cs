/*
 * Holds one quest's progress and rewards and pays them out when claimed. Each instance registers
 * with the mission controller in Start. AddProgress counts toward progressMax and marks completion
 * once. CheckEnd leads to MissionEnd, which spawns the follow-up mission, grants the rewards,
 * unregisters and destroys this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mission : MonoBehaviour
{
    public enum MissionType
    {
        TapQuests,
        Mission,
        Fight,
        Money,
        Exp,
        StoryQuest,
        BossFight,
        ItemCraft,
        ItemUpgrade,
        Daily,
        Kill,
        Unique
    }

    public enum MissionCategory
    {
        Daily,
        Story,
        Contract
    }

    public MissionType missionType;
    public MissionCategory missionCategory;

    public string uniqueName;
    public string infoName;
    public string infoText;

    public int progress;
    public int progressMax;
    public bool complite;

    public bool daily;
    public string loadName;

    public List<QuestPoint.Price> finalPrice;
    public Mission nextMission;

    // Start is called before the first frame update
    void Start()
    {
        // Registration waits for Start, so code that instantiates a mission can set its progress
        // before the controller builds its box.
        PlayerStats.instance.missionController.AddMission(this);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void AddProgress(int count)
    {
        if (!complite)
        {
            progress += count;
            // Clamped and latched: progress 8 of 10 plus 5 becomes 10 and complete, and later
            // calls change nothing.
            if (progress >= progressMax)
            {
                progress = progressMax;
                complite = true;
                InfoMessageUI.instance.NewMessage("Задание выполнено!");
                UIController.instance.AddAlert("Quest");
            }
        }
    }

    public void MissionEnd()
    {
        if (nextMission != null)
        {
            // The copy takes this mission's name and starts from zero; its own Start registers it.
            Mission newNextMission = Instantiate(nextMission);
            newNextMission.name = name;
            newNextMission.progress = 0;
            newNextMission.complite = false;
        }

        if (daily)
        {
            MissionController.instance.AddProgress(1, MissionType.Daily);
        }

        for (int i = 0; i < finalPrice.Count; i++)
        {
            // SelectedAlly spawns the attached object. Item rolls an item at the Rare minimum from
            // ProgressController, without using the count. Every other type goes to
            // PlayerStats.GetPrice with its count.
            if (finalPrice[i].priceType != QuestPoint.Price.PriceType.SelectedAlly)
            {
                if (finalPrice[i].priceType != QuestPoint.Price.PriceType.Item)
                {
                    PlayerStats.instance.GetPrice(finalPrice[i].priceCount, finalPrice[i].priceType);
                }
                else
                {
                    ProgressController.instance.GetItemPrice(ProgressController.LevelItemPrice.MinRareType.Rare);
                }
            }
            else
            {
                Instantiate(finalPrice[i].item);
            }
        }

        // The controller drops the mission and its box before this object is destroyed.
        MissionController.instance.MissionEnd(this);
        Destroy(gameObject);
    }

    /// <summary>
    /// Ends only a completed mission; the context menu lets it be run from the Inspector too.
    /// </summary>
    [ContextMenu("CheckEnd")]
    public void CheckEnd()
    {
        if (complite)
        {
            MissionEnd();
        }
    }
}
