/*
 * Drives the shop screen: it switches between three tabs, shows the player's currency counts and
 * processes purchases. Prices and rewards come from the ShopItem list, looked up by buyItemID.
 * BuySelected checks the daily stock, takes payment in the currency the entry names, grants what
 * currType and addType describe, and refreshes the counters. Balances live in the PlayerStats and
 * Inventory singletons, which this class reads and changes directly.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class ItemStore : MonoBehaviour
{
    public int simpleBoxCost;
    public int topBoxCost;
    public GameObject simpleBox;
    public GameObject topBox;

    public GameObject storeWindow;
    public Text storeText;

    public GameObject charactersWindow;
    public GameObject legendarySummon;
    public Text legendarySummonText;
    public Text charText;

    public GameObject crystalsWindow;
    public Text crystalsText;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    /// <summary>
    /// One shop entry. currency picks the payment, anotherType names an Inventory counter when
    /// currency is Another, and currType with addType pick the reward.
    /// </summary>
    [System.Serializable]
    public class ShopItem
    {
        public enum ItemCurrency
        {
            Money,
            Crystal,
            HeroMoney,
            Another,
        }
        public enum ItemType
        {
            Item,
            Ally,
            Currency
        }
        public ItemCurrency currency;
        public string anotherType;
        public int cost;
        public ItemType currType;
        public GameObject buyBox;
        /// <summary>
        /// Amount granted for Currency rewards.
        /// </summary>
        public int currCount;
        public string addType;
        /// <summary>
        /// Remaining purchases. An entry at 0 cannot be bought, even when it is unlimited.
        /// </summary>
        public int dailyCount;
        /// <summary>
        /// Unlimited entries never lose stock, but they still need a dailyCount of at least 1.
        /// </summary>
        public bool unlimited;
        public string buyItemID;

        
    }
    public List<ShopItem> allItems;

    [Header("Currency text fields")]    // Атрибут для удобства
    public Text missionTicketCount;
    public Text dnaFullCount;
    public Text dnaPartCount;
    public Text expChipCount;
    public Text eliteExpChipCount;
    public Text smallSkillCount;
    public Text midSkillCount;
    public Text bigSkillCount;
    public Text rareCraftCount;
    public Text epicCraftCount;
    public Text legendaryCraftCount;
    public Text heroMoneyCount;
    /// <summary>
    /// Spends simpleBoxCost crystals and requests an item at the Legendary minimum rarity through
    /// ProgressController. Nothing happens when crystals fall short.
    /// </summary>
    public void BuySimple()
    {
        if (PlayerStats.instance.crystals >= simpleBoxCost)
        {
            PlayerStats.instance.SpendCrystal(simpleBoxCost);
            ProgressController.instance.GetItemPrice(ProgressController.LevelItemPrice.MinRareType.Legendary);
        }
    }
    /// <summary>
    /// Spends topBoxCost crystals and spawns the topBox prefab. Nothing happens when crystals fall
    /// short.
    /// </summary>
    public void BuyTop()
    {
        if (PlayerStats.instance.crystals >= topBoxCost)
        {
            PlayerStats.instance.SpendCrystal(topBoxCost);
            Instantiate(topBox);
        }
    }

    /// <summary>
    /// Copies the current counts into the text fields. OpenWindow and every successful purchase
    /// call it.
    /// </summary>
    public void RefreshCurrency()
    {
        missionTicketCount.text = Inventory.instance.missionTicket.ToString();
        dnaFullCount.text = Inventory.instance.dnaFull.ToString();
        dnaPartCount.text = Inventory.instance.dnaParts.ToString();
        expChipCount.text = Inventory.instance.expChip.ToString();
        eliteExpChipCount.text = Inventory.instance.expEliteChip.ToString();
        smallSkillCount.text = Inventory.instance.skillSmallSouls.ToString();
        midSkillCount.text = Inventory.instance.skillMidSouls.ToString();
        bigSkillCount.text = Inventory.instance.skillBigSouls.ToString();
        rareCraftCount.text = Inventory.instance.rareCrystals.ToString();
        epicCraftCount.text = Inventory.instance.epicCrystals.ToString();
        legendaryCraftCount.text = Inventory.instance.legendaryCrystals.ToString();
        heroMoneyCount.text = PlayerStats.instance.heroMoney.ToString();
    }

    /// <summary>
    /// Hides all three windows and resets their tab outlines to black, so a tab looks selected only
    /// after OpenWindow tints it.
    /// </summary>
    public void CloseAll()
    {
        storeWindow.SetActive(false);
        storeText.GetComponent<Outline>().effectColor = Color.black;
        charactersWindow.SetActive(false);
        charText.GetComponent<Outline>().effectColor = Color.black;
        crystalsWindow.SetActive(false);
        crystalsText.GetComponent<Outline>().effectColor = Color.black;
    }

    /// <summary>
    /// Closes everything, refreshes the counts, then opens the tab named "Store", "Char" or
    /// "Crystal" with a half-transparent red outline. Any other ID leaves every window closed.
    /// </summary>
    public void OpenWindow(string windowID)
    {
        CloseAll();
        RefreshCurrency();
        switch (windowID)
        {
            case "Store":
                storeWindow.SetActive(true);
                storeText.GetComponent<Outline>().effectColor = new Color(1f, 0f, 0f, 0.5f);
                break;
            case "Char":
                charactersWindow.SetActive(true);
                // The legendary summon button shows only while at least one legendary DNA is held.
                if (Inventory.instance.legendaryDna >= 1)
                {
                    legendarySummon.SetActive(true);
                }
                else
                {
                    legendarySummon.SetActive(false);
                }
                charText.GetComponent<Outline>().effectColor = new Color(1f, 0f, 0f, 0.5f);
                break;
            case "Crystal":
                crystalsWindow.SetActive(true);
                crystalsText.GetComponent<Outline>().effectColor = new Color(1f, 0f, 0f, 0.5f);
                break;
        }
    }

    /// <summary>
    /// Returns the first entry whose buyItemID matches, or null.
    /// </summary>
    public ShopItem FindItem(string buyID)
    {
        ShopItem finalItem = null;

        for (int i = 0; i < allItems.Count; i++)
        {
            if (allItems[i].buyItemID == buyID)
            {
                finalItem = allItems[i];
                break;
            }
        }

        return finalItem;
    }

    /// <summary>
    /// Steps run in this order: stock check, payment, stock decrement, reward, message. Payment and
    /// reward are chosen separately, so any currency can buy any reward.
    /// </summary>
    public void BuySelected(string buyID)
    {
        ShopItem findItem = FindItem(buyID);
        bool isBuy=false;
        // When stock is below 1, no payment is attempted and the sold-out message is shown.
        if (findItem.dailyCount >= 1)
        {
            switch (findItem.currency)
            {
                case ShopItem.ItemCurrency.Crystal:
                    if (PlayerStats.instance.crystals >= findItem.cost)
                    {
                        isBuy = true;
                        PlayerStats.instance.SpendCrystal(findItem.cost);
                    }
                    break;
                case ShopItem.ItemCurrency.Money:
                    if (PlayerStats.instance.money >= findItem.cost)
                    {
                        isBuy = true;
                        PlayerStats.instance.SpendMoney(findItem.cost);
                    }
                    break;
                case ShopItem.ItemCurrency.HeroMoney:
                    if (PlayerStats.instance.heroMoney >= findItem.cost)
                    {
                        isBuy = true;
                        PlayerStats.instance.heroMoney -= findItem.cost;
                    }
                    break;
                // Another pays with an Inventory counter named by anotherType. A name with no case
                // here leaves isBuy false, so the not-enough message is shown.
                case ShopItem.ItemCurrency.Another:
                    switch (findItem.anotherType)
                    {
                        case "DnaFull":
                            if (Inventory.instance.dnaFull >= findItem.cost)
                            {
                                isBuy = true;
                                Inventory.instance.dnaFull -= findItem.cost;
                            }
                            break;
                        case "DnaPart":
                            if (Inventory.instance.dnaParts >= findItem.cost)
                            {
                                isBuy = true;
                                Inventory.instance.dnaParts -= findItem.cost;
                            }
                            break;
                        case "LegendaryDna":
                            if (Inventory.instance.legendaryDna >= findItem.cost)
                            {
                                isBuy = true;
                                Inventory.instance.legendaryDna -= findItem.cost;
                                // Hides the summon button once the last legendary DNA is spent, so
                                // the open tab matches OpenWindow's rule.
                                if (Inventory.instance.legendaryDna < 1)
                                {
                                    legendarySummon.SetActive(false);
                                }
                            }
                            break;
                        case "SmallSkill":
                            if (Inventory.instance.skillSmallSouls >= findItem.cost)
                            {
                                isBuy = true;
                                Inventory.instance.skillSmallSouls -= findItem.cost;
                            }
                            break;
                        case "MidSkill":
                            if (Inventory.instance.skillMidSouls >= findItem.cost)
                            {
                                isBuy = true;
                                Inventory.instance.skillMidSouls -= findItem.cost;
                            }
                            break;
                    }
                    break;
            }

            if (isBuy)
            {

                // Stock drops only after payment has succeeded.
                if (!findItem.unlimited)
                    findItem.dailyCount--;

                // The reward is chosen by currType, then by addType within it.
                switch (findItem.currType)
                {
                    case ShopItem.ItemType.Currency:
                        switch (findItem.addType)
                        {
                            case "Money":
                                PlayerStats.instance.AddMoney(findItem.currCount);
                                break;
                            case "DnaPart":
                                Inventory.instance.dnaParts += findItem.currCount;
                                break;
                            case "DnaFull":
                                Inventory.instance.dnaFull += findItem.currCount;
                                break;
                            case "SkillSmall":
                                Inventory.instance.skillSmallSouls += findItem.currCount;
                                break;
                            case "SkillMid":
                                Inventory.instance.skillMidSouls += findItem.currCount;
                                break;
                            case "SkillBig":
                                Inventory.instance.skillBigSouls += findItem.currCount;
                                break;
                            case "ExpChip":
                                Inventory.instance.expChip += findItem.currCount;
                                break;
                            case "ExpEliteChip":
                                Inventory.instance.expEliteChip += findItem.currCount;
                                break;
                            case "RareCraft":
                                Inventory.instance.rareCrystals += findItem.currCount;
                                break;
                            case "EliteCraft":
                                Inventory.instance.epicCrystals += findItem.currCount;
                                break;
                            case "LegendaryCraft":
                                Inventory.instance.legendaryCrystals += findItem.currCount;
                                break;
                            case "MissionTicket":
                                Inventory.instance.missionTicket += findItem.currCount;
                                break;
                            // Boost entries add currCount to the double-experience and
                            // double-money timers.
                            case "ExpBust":
                                PlayerStats.instance.doubleExpTime += findItem.currCount;
                                break;
                            case "MoneyBust":
                                PlayerStats.instance.doubleMoneyTime += findItem.currCount;
                                break;
                            case "Energy":
                                PlayerStats.instance.AddEnergy(findItem.currCount);
                                break;
                        }
                        break;
                    // Item rewards go through ProgressController with a minimum rarity: Common for
                    // "Simple" and Legendary for "Legendary".
                    case ShopItem.ItemType.Item:
                        switch (findItem.addType)
                        {
                            case "Simple":
                                ProgressController.instance.GetItemPrice(ProgressController.LevelItemPrice.MinRareType.Common);
                                break;
                            case "Legendary":
                                ProgressController.instance.GetItemPrice(ProgressController.LevelItemPrice.MinRareType.Legendary);
                                break;
                        }
                        break;
                    // Ally rewards spawn the entry's buyBox prefab for both "Simple" and "Normal".
                    case ShopItem.ItemType.Ally:
                        switch (findItem.addType)
                        {
                            case "Simple":
                                Instantiate(findItem.buyBox);
                                break;
                            case "Normal":
                                Instantiate(findItem.buyBox);
                                break;
                        }
                        break;
                }
                InfoMessageUI.instance.NewMessage("Успешно куплено!");
                RefreshCurrency();
            }
            else
            {
                InfoMessageUI.instance.NewMessage("Недостаточно для покупки");
            }
        }
        else
        {
            InfoMessageUI.instance.NewMessage("Товар закончился");
        }
    }
}
