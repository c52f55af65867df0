/*
 * Fills one reward slot from a quest Price by setting its icon and count text. The icon is picked
 * by a fixed index into rewardIcons for each price type, so the list order must match the case
 * order below, from 0 for Crystals to 16 for SelectedAlly. Any other price type leaves the
 * previous sprite in place. Money and Exp counts are shown doubled while their boost timers are
 * above zero, matching the floating text on quest points. A count of zero or less clears the text,
 * so the slot shows only the icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardBoxUI : MonoBehaviour
{
    public List<Sprite> rewardIcons;

    public Text rewardCount;
    public Image rewardIcon;
	void Start ()
    {

	}
	
	void Update ()
    {
		
	}

    public void ShowReward(QuestPoint.Price currPrice)
    {
        // The count is copied so that doubling changes only the display and never the Price
        // itself.
        int shownCount = currPrice.priceCount;

        switch (currPrice.priceType)
        {
            case QuestPoint.Price.PriceType.Crystals:

                rewardIcon.sprite = rewardIcons[0];

                break;

            case QuestPoint.Price.PriceType.Energy:

                rewardIcon.sprite = rewardIcons[1];

                break;

            case QuestPoint.Price.PriceType.Exp:

                if (PlayerStats.instance.doubleExpTime > 0)
                {
                    shownCount *= 2;
                }

                rewardIcon.sprite = rewardIcons[2];

                break;

            case QuestPoint.Price.PriceType.HeroMoney:

                rewardIcon.sprite = rewardIcons[3];

                break;

            case QuestPoint.Price.PriceType.Item:

                rewardIcon.sprite = rewardIcons[4];

                break;

            case QuestPoint.Price.PriceType.Money:

                if (PlayerStats.instance.doubleMoneyTime > 0)
                {
                    shownCount *= 2;
                }

                rewardIcon.sprite = rewardIcons[5];

                break;

            case QuestPoint.Price.PriceType.DnaPart:

                rewardIcon.sprite = rewardIcons[6];

                break;

            case QuestPoint.Price.PriceType.DnaFull:

                rewardIcon.sprite = rewardIcons[7];

                break;

            case QuestPoint.Price.PriceType.ExpChip:

                rewardIcon.sprite = rewardIcons[8];

                break;

            case QuestPoint.Price.PriceType.SkillSmall:

                rewardIcon.sprite = rewardIcons[9];

                break;

            case QuestPoint.Price.PriceType.SkillMid:

                rewardIcon.sprite = rewardIcons[10];

                break;

            case QuestPoint.Price.PriceType.SkillBig:

                rewardIcon.sprite = rewardIcons[11];

                break;

            case QuestPoint.Price.PriceType.RareCraft:

                rewardIcon.sprite = rewardIcons[12];

                break;

            case QuestPoint.Price.PriceType.EpicCraft:

                rewardIcon.sprite = rewardIcons[13];

                break;

            case QuestPoint.Price.PriceType.LegendaryCraft:

                rewardIcon.sprite = rewardIcons[14];

                break;

            case QuestPoint.Price.PriceType.MissionTicket:

                rewardIcon.sprite = rewardIcons[15];

                break;

            case QuestPoint.Price.PriceType.SelectedAlly:

                rewardIcon.sprite = rewardIcons[16];

                break;
        }

        if (shownCount > 0)
        {
            rewardCount.text = shownCount.ToString();
        }
        else
        {
            rewardCount.text = "";
        }
    }
}
