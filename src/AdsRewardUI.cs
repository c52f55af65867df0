/*
 * Shows milestone rewards for watched rewarded videos and grants them. Each RewardsButtons entry
 * has a watch threshold (needWatch), a claimed flag and a prize. Refresh compares each threshold
 * with PlayerStats.adsProgress to set the button state and label. PickUpReward grants a milestone
 * by its threshold and marks it claimed. Once every milestone is claimed, it resets both progress
 * and the flags. OpenGetReward runs after a finished video: it grants the per-watch reward,
 * updates the progress display and opens the window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdsRewardUI : MonoBehaviour
{

    public static AdsRewardUI instance;

    public GameObject adsWindow;

    public List<RewardsButtons> rewardButtons;

    public QuestPoint.Price lastWatchReward;

    public Image rewardIcon;
    public Text rewardInfo;
    public Slider rewardBar;
    public Text progressCount;

    public List<Sprite> adsRewardVariants;

    public List<string> adsRewardText;
    // Use this for initialization
    void Awake()
    {
        instance = this;
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void Refresh()
    {
        // Each button can end in one of three states: threshold reached and unclaimed (clickable),
        // reached and claimed (disabled), or not reached (disabled, showing the required count).
        for (int i = 0; i < rewardButtons.Count; i++)
        {
            rewardButtons[i].rewardButton.interactable = false;
        }
        for (int i = 0; i < rewardButtons.Count; i++)
        {
            if (rewardButtons[i].needWatch <= PlayerStats.instance.adsProgress)
            {
                if (!rewardButtons[i].isPickup)
                {
                    rewardButtons[i].rewardButton.interactable = true;
                    rewardButtons[i].rewardInfo.text = "Получить";
                }
                else
                {
                    rewardButtons[i].rewardButton.interactable = false;
                    rewardButtons[i].rewardInfo.text = "Получено";
                }
            }
            else
            {
                rewardButtons[i].rewardButton.interactable = false;
                rewardButtons[i].rewardInfo.text = "Нужно х" + rewardButtons[i].needWatch;
            }
        }
    }

    public void LoadRewards(List<bool> loadReward)
    {
        // Flags are matched to rewardButtons by position, so loadReward must not be longer than
        // rewardButtons.
        for (int i = 0; i < loadReward.Count; i++)
        {
            rewardButtons[i].isPickup = loadReward[i];
        }
    }

    public void PickUpReward(int adsCount)
    {
        // FindReward returns the first entry whose needWatch equals adsCount, or null if none
        // matches.
        RewardsButtons currButton = FindReward(adsCount);
        GetReward(currButton.adsPrice);
        currButton.isPickup = true;
        // Runs after the claim is marked, so claiming the last unclaimed milestone starts the next
        // cycle at zero progress.
        ResetRewards();
        Refresh();
    }

    public void ResetRewards()
    {
        // With an empty rewardButtons list, canReset stays true and progress is reset.
        bool canReset = true;
        for (int i = 0; i < rewardButtons.Count; i++)
        {
            if (!rewardButtons[i].isPickup)
            {
                canReset = false;
                break;
            }
        }
        if (canReset)
        {
            PlayerStats.instance.adsProgress = 0;
            for(int i =0; i< rewardButtons.Count; i++)
            {
                rewardButtons[i].isPickup = false;
            }
        }
    }

    public RewardsButtons FindReward(int adsCount)
    {
        RewardsButtons needReward = null;
        for (int i = 0; i < rewardButtons.Count; i++)
        {
            if (rewardButtons[i].needWatch == adsCount)
            {
                needReward = rewardButtons[i];
                break;
            }
        }
        return needReward;
    }

    public void GetReward(QuestPoint.Price reward)
    {
        // Item prizes go to ProgressController by rarity and count. SelectedAlly prizes
        // instantiate reward.item. Every other type is passed to PlayerStats.GetPrice.
        if (reward.priceType != QuestPoint.Price.PriceType.Item)
        {
            if (reward.priceType != QuestPoint.Price.PriceType.SelectedAlly)
            {
                PlayerStats.instance.GetPrice(reward.priceCount, reward.priceType);
            }
            else
            {
                Instantiate(reward.item);
            }
        }
        else
        {
            ProgressController.instance.GetItemPrice(reward.itemRareType, reward.priceCount);
        }
    }

    public void OpenGetReward(QuestPoint.Price successWatchReward)
    {
        lastWatchReward = successWatchReward;
        // Refresh runs before the price is granted, and the progress texts are written after it.
        Refresh();
        PlayerStats.instance.GetPrice(lastWatchReward.priceCount, lastWatchReward.priceType);

        progressCount.text = PlayerStats.instance.adsProgress + "/120";
        rewardBar.value = PlayerStats.instance.adsProgress;
        ShowCurrReward();
        UIController.instance.OpenWindow(adsWindow);
    }

    public void ShowCurrReward()
    {

        // The PriceType value indexes both adsRewardVariants and adsRewardText, so both lists must
        // follow the enum order with an entry per type.
        rewardIcon.sprite = adsRewardVariants[(int)lastWatchReward.priceType];
        rewardInfo.text = adsRewardText[(int)lastWatchReward.priceType] + " x" +  lastWatchReward.priceCount;
    }

    /// <summary>
    /// One milestone row: its UI, the number of watched videos it needs, whether it was claimed,
    /// and the prize it grants.
    /// </summary>
    [System.Serializable]
    public class RewardsButtons
    {
        public Button rewardButton;
        public Text rewardInfo;

        public int needWatch;
        public bool isPickup;

        public QuestPoint.Price adsPrice;
    }
}
