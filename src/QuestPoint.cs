/*
 * Runs one clickable map point that pays out rewards. Its type selects the behaviour: Momental
 * pays per tap, Mission fills over time, Fight opens a battle, and Ads plays a video. On Start,
 * every Price rolls whether it drops, and reward amounts are scaled by level. Points that are not
 * indestructable also pulse and expire on their own. Click is gated by energy, and the point is
 * ignored while a UI panel is open or a battle is running. Each finished point pays out through
 * GetPrice, tells QuestController to drop it, and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class QuestPoint : MonoBehaviour
{
    public PointType type;

    /// <summary>
    /// For Momental, stack is the number of small taps left before the final one. For Mission, it
    /// is the number of seconds that progress must reach.
    /// </summary>
    public float stack;
    public float progress;

    /// <summary>
    /// Once this is set, further clicks are ignored and SelfDestroy no longer removes the point.
    /// </summary>
    public bool activated;

    public GameObject effect;

    public Price stackPrice;

    public bool indestructable;

    public List<Price> missionPrice;

    public int energyCost = 0;

    public List<Enemy> enemies;

    public List<Enemy> maybeEnemies;

    public IconPack battleBack;

    public int minEnemyCount;
    public int maxEnemyCount;

    //battleSetup
    public int level;
    public TextMesh levelText;

    void Start()
    {
        // Drops are rolled once here, so the same point always pays the same set of rewards.
        stackPrice.CheckDrop();

        for (int i = 0; i < missionPrice.Count; i++)
        {
            missionPrice[i].CheckDrop();
        }

        if (!indestructable)
        {
            StartCoroutine(Animate());
            StartCoroutine(SelfDestroy());
        }

        if (type == PointType.Fight)
        {
            // The int overload of Random.Range gives -3 to +2, and the result is clamped to at
            // least 1. For example, a level-2 player can meet levels 1 to 4.
            level = PlayerStats.instance.playerChar.level + Random.Range(-3, 3);

            if (level < 1)
            {
                level = 1;
            }

            levelText.text = "Level " + level;
            UpgradePrice(level, true);
        }
        else
        {
            UpgradePrice(PlayerStats.instance.playerChar.level, false);
        }
    }

    void Update()
    {
        
    }

    IEnumerator Animate()
    {
        while (true)
        {
            GetComponent<SpriteRenderer>().transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.75f, 1, 2f);
            yield return new WaitForSeconds(Random.Range(1, 2f));
        }
    }

    IEnumerator SelfDestroy()
    {
        if (type != PointType.Ads)
        {
            // Ads points stay for 30 seconds and all others for 20, unless a click has activated
            // them first.
            yield return new WaitForSeconds(20);
        }
        else
        {
            yield return new WaitForSeconds(30);
        }

        if (!activated)
        {
            GetComponent<SpriteRenderer>().DOFade(0, 0.45f);
            yield return new WaitForSeconds(0.5f);
            Destroy(gameObject);

            QuestController.instance.Refresh();
        }
    }

    public void Click()
    {
        if (PlayerStats.instance.energy >= energyCost)
        {
            if (!UIController.instance.isOpen && !Battle.instance.isFight && !activated)
            {
                switch (type)
                {
                    case PointType.Momental:

                        // Each tap before the stack runs out pays only stackPrice. The tap after
                        // it reaches zero pays the full missionPrice, spends energy and removes
                        // the point.
                        if (stack > 0)
                        {
                            stack--;

                            TutorialController.instance.ShowFirstTutorial("MapInfo");

                            GetPrice(false);

                            transform.DOPunchScale(new Vector3(0.25f, 0.25f, 0.25f), 0.1f, 10, 1f);
                        }
                        else
                        {
                            MissionController.instance.AddProgress(1, Mission.MissionType.TapQuests);

                            GetPrice(true);

                            PlayerStats.instance.SpendEnergy(energyCost);

                            transform.DOPunchScale(new Vector3(0.25f, 0.25f, 0.25f), 0.1f, 10, 1f);

                            StopCoroutine(Animate());

                            QuestController.instance.DeleteQuest(this);

                            Destroy(gameObject);
                        }

                        break;

                    case PointType.Mission:

                        // Sets activated at once, so repeated clicks cannot start a second timer.
                        StartCoroutine(MissionProgress());

                        transform.DOPunchScale(new Vector3(0.25f, 0.25f, 0.25f), 0.1f, 10, 1f);

                        break;

                    case PointType.Ads:

                        AdsController.instance.ShowVideoAds();

                        // The reward is assigned right after the video request, and it stays set
                        // whether the video ends or not.
                        AdsController.instance.videoReward = stackPrice;

                        if (!indestructable)
                        {
                            QuestController.instance.DeleteQuest(this);
                            Destroy(gameObject);
                        }

                        break;

                    case PointType.Fight:

                        if (Inventory.instance.CheckMaxItems())
                        {
                            if (Inventory.instance.CheckMaxAllies())
                            {
                                for (int i = 0; i < Random.Range(minEnemyCount, maxEnemyCount); i++)
                                {
                                    // Rolled enemies are inserted ahead of the enemies already in
                                    // the list.
                                    enemies.Insert(0, maybeEnemies[Random.Range(0, maybeEnemies.Count)]);
                                }

                                Battle.instance.battleQuest = this;

                                // The point stays in place until Battle reports back through
                                // FightEnd.
                                Battle.instance.PrepareBattle(enemies, Battle.BattleType.MultiTarget, level, 0, true);

                                activated = true;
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

                        break;
                }

                // The burst effect plays for every type except Fight, and only on points that are
                // not indestructable.
                if(type != PointType.Fight && !indestructable)
                {
                    Instantiate(effect, transform.position + new Vector3(Random.Range(-0.2f, 0.2f),
                        Random.Range(-0.2f, 0.2f)), Quaternion.identity);
                }
            }
        }
        else
        {
            InfoMessageUI.instance.NewMessage("Нужно " + energyCost + " энергии!");
        }
    }

    IEnumerator MissionProgress()
    {
        activated = true;

        // Progress advances by real frame time, so a stack of 5 completes after about 5 seconds.
        while(progress < stack)
        {
            yield return null;

            progress += Time.deltaTime;
        }

        GetPrice(true);

        PlayerStats.instance.SpendEnergy(energyCost);

        StopCoroutine(Animate());

        QuestController.instance.DeleteQuest(this);

        Destroy(gameObject);
    }

    public void FightEnd(bool win)
    {
        // Energy and the fight-mission progress are charged only on a win. A loss still removes
        // the point.
        if (win)
        {
            GetPrice(true);

            PlayerStats.instance.SpendEnergy(energyCost);

            MissionController.instance.AddProgress(1, Mission.MissionType.Fight);
        }

        QuestController.instance.DeleteQuest(this);

        if (gameObject != null)
        {
            Destroy(gameObject, 0.1f);
        }
    }

    /// <summary>
    /// With full set, every dropped missionPrice is paid out, and the fight flag is passed on for
    /// non-item rewards. Without it, only stackPrice is paid, and always with the fight flag false.
    /// </summary>
    public void GetPrice(bool full)
    {
        bool isFight = false;

        if(type == PointType.Fight)
        {
            isFight = true;
        }

        if (full)
        {
            for(int i = 0; i < missionPrice.Count; i++)
            {
                if (missionPrice[i].isDrop)
                {
                    if (missionPrice[i].priceType != Price.PriceType.Item)
                    {
                        // SelectedAlly rewards instantiate the Price's item object directly
                        // instead of going through PlayerStats.
                        if (missionPrice[i].priceType != Price.PriceType.SelectedAlly)
                        {
                            PlayerStats.instance.GetPrice(missionPrice[i].priceCount, missionPrice[i].priceType, isFight);

                            ShowPriceText(missionPrice[i]);
                        }
                        else
                        {
                            Instantiate(missionPrice[i].item);

                            ShowPriceText(missionPrice[i]);
                        }
                    }
                    else
                    {
                        // priceCount is passed as the box level, so -1 or less picks the box by
                        // player level.
                        ProgressController.instance.GetItemPrice(missionPrice[i].itemRareType, missionPrice[i].priceCount);
                        ShowPriceText(missionPrice[i]);
                    }
                }
            }
        }
        else
        {
            if (stackPrice.isDrop)
            {
                PlayerStats.instance.GetPrice(stackPrice.priceCount, stackPrice.priceType, false);

                ShowPriceText(stackPrice);
            }
        }
    }

    /// <summary>
    /// Fight points add 10×power money and 25×power exp, so level 4 adds 40 and 100. The other
    /// types add ceil(power/3) to money and multiply exp by it, so power 7 adds 3 money and triples
    /// exp. stackPrice is always scaled the non-fight way.
    /// </summary>
    public void UpgradePrice(int power, bool isFight)
    {
        if (isFight)
        {
            for (int i = 0; i < missionPrice.Count; i++)
            {
                if (missionPrice[i].priceType == Price.PriceType.Money)
                {
                    missionPrice[i].priceCount += 10 * power;
                }

                if (missionPrice[i].priceType == Price.PriceType.Exp)
                {
                    missionPrice[i].priceCount += 25 * power;
                }
            }
        }
        else
        {
            for (int i = 0; i < missionPrice.Count; i++)
            {
                if (missionPrice[i].priceType == Price.PriceType.Money)
                {
                    missionPrice[i].priceCount += Mathf.CeilToInt(power / 3f);
                }

                if (missionPrice[i].priceType == Price.PriceType.Exp)
                {
                    missionPrice[i].priceCount *= Mathf.CeilToInt(power / 3f);
                }
            }
        }

        if (stackPrice.priceType == Price.PriceType.Money)
        {
            stackPrice.priceCount += Mathf.CeilToInt(power / 3f);
        }

        if (stackPrice.priceType == Price.PriceType.Exp)
        {
            stackPrice.priceCount *= Mathf.CeilToInt(power / 3f);
        }
    }

    /// <summary>
    /// Only the displayed number is doubled while a double-money or double-exp timer is above zero.
    /// Types other than Money, Exp and Item show no text.
    /// </summary>
    public void ShowPriceText(Price price)
    {
        switch (price.priceType)
        {
            case Price.PriceType.Money:

                if (PlayerStats.instance.doubleMoneyTime > 0)
                {
                    ShowText((price.priceCount * 2) + "$", Color.green, 30);

                }
                else
                {
                    ShowText(price.priceCount + "$", Color.green, 30);
                }

                break;

            case Price.PriceType.Exp:
                
                if(PlayerStats.instance.doubleExpTime > 0)
                {
                    ShowText((price.priceCount * 2) + " EXP", Color.blue, 30);
                }
                else
                {
                    ShowText(price.priceCount + " EXP", Color.blue, 30);
                }
                
                break;

            case Price.PriceType.Item:

                ShowText("NEW ITEM", Color.red, 30);

                break;
        }
    }

    public void ShowText(string newText, Color color, int fontSize)
    {
        // The GameText prefab is loaded from Resources on each call, and the text is placed up to
        // 0.2 units from the point.
        Instantiate(Resources.Load<GameText>("GameText"), transform.position + new Vector3(Random.Range(-0.2f, 0.2f),
            Random.Range(-0.2f, 0.2f)), Quaternion.identity).CreateText(newText, color, fontSize);
    }

    public enum PointType { Momental, Mission, Fight, Ads }

    [System.Serializable]
    public class Price
    {
        public PriceType priceType;
        public int priceCount;

        public GameObject item;

        [Range(0, 100)]
        public float chance;

        public bool isDrop;

        public ProgressController.LevelItemPrice.MinRareType itemRareType;

        public void CheckDrop()
        {
            // The int overload of Random.Range rolls 0 to 99, so a chance of 50 drops on 50 of 100
            // rolls, a chance of 100 always drops and a chance of 0 never does.
            if (chance > Random.Range(0, 100))
            {
                isDrop = true;
            }
            else
            {
                isDrop = false;
            }
        }

        public enum PriceType
        {
            Money, Exp, HeroMoney, Crystals, Item, Energy, SkillSmall, SkillMid, SkillBig, ExpChip, DnaPart, DnaFull,
            RareCraft, EpicCraft, LegendaryCraft, SelectedAlly, MissionTicket, LegendaryDna
        };
    }
}
