/*
 * Fills one mission card from its Mission: description, the first reward with its count and icon,
 * the second reward's count as the experience figure, and a progress slider. The end button works
 * only once the mission is complete. The controller assigns currMission and calls RefreshInfo, and
 * the button's EndMission hands over to Mission.CheckEnd.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionBoxUI : MonoBehaviour
{
    public Mission currMission;
    public Text missionInfo;
    public Image rewardIcon;
    public Text rewardCount;
    public Text expRewardCount;
    public Slider missionProgress;
    public Button endButton;
    public List<Sprite> rewardIcons;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void RefreshInfo()
    {
        missionInfo.text = currMission.infoText;
        // finalPrice needs at least two entries: index 0 is the shown reward and index 1 gives the
        // experience count.
        rewardCount.text = currMission.finalPrice[0].priceCount.ToString();
        // Each reward type maps to a fixed slot in rewardIcons, up to index 17, so the list needs
        // at least 18 sprites; a type with no case keeps the previous icon.
        switch (currMission.finalPrice[0].priceType)
        {
            case QuestPoint.Price.PriceType.Money:
                rewardIcon.sprite = rewardIcons[0];
                break;

            case QuestPoint.Price.PriceType.Crystals:
                rewardIcon.sprite = rewardIcons[1];
                break;

            case QuestPoint.Price.PriceType.Item:
                rewardIcon.sprite = rewardIcons[2];
                break;

            case QuestPoint.Price.PriceType.SkillSmall:
                rewardIcon.sprite = rewardIcons[3];
                break;

            case QuestPoint.Price.PriceType.DnaPart:
                rewardIcon.sprite = rewardIcons[4];
                break;

            case QuestPoint.Price.PriceType.DnaFull:
                rewardIcon.sprite = rewardIcons[5];
                break;

            case QuestPoint.Price.PriceType.LegendaryDna:
                rewardIcon.sprite = rewardIcons[6];
                break;

            case QuestPoint.Price.PriceType.ExpChip:
                rewardIcon.sprite = rewardIcons[7];
                break;

            case QuestPoint.Price.PriceType.HeroMoney:
                rewardIcon.sprite = rewardIcons[9];
                break;

            case QuestPoint.Price.PriceType.RareCraft:
                rewardIcon.sprite = rewardIcons[10];
                break;

            case QuestPoint.Price.PriceType.EpicCraft:
                rewardIcon.sprite = rewardIcons[11];
                break;

            case QuestPoint.Price.PriceType.LegendaryCraft:
                rewardIcon.sprite = rewardIcons[12];
                break;

            case QuestPoint.Price.PriceType.SkillMid:
                rewardIcon.sprite = rewardIcons[13];
                break;

            case QuestPoint.Price.PriceType.SkillBig:
                rewardIcon.sprite = rewardIcons[14];
                break;

            case QuestPoint.Price.PriceType.MissionTicket:
                rewardIcon.sprite = rewardIcons[15];
                break;

            case QuestPoint.Price.PriceType.SelectedAlly:
                rewardIcon.sprite = rewardIcons[16];
                break;

            case QuestPoint.Price.PriceType.Energy:
                rewardIcon.sprite = rewardIcons[17];
                break;
        }
        // Max is set before value so the slider does not clamp progress to an older maximum.
        missionProgress.maxValue = currMission.progressMax;
        missionProgress.value = currMission.progress;
        expRewardCount.text = currMission.finalPrice[1].priceCount.ToString();
        // The button stays disabled until AddProgress has marked the mission complete.
        endButton.interactable = currMission.complite;
    }

    public void EndMission()
    {
        // CheckEnd does nothing unless the mission is complete, matching the button's interactable
        // state.
        currMission.CheckEnd();
    }
}
