/*
 * Runs a purchase dialog that adds five inventory slots or five hero slots, paid in money or in
 * crystals. OpenWindow must run first: it stores the chosen mode in isItemMode, and BuyMoney,
 * BuyCrystals and CloseWindow read that field later to pick the costs, the upgrade call and the UI
 * refresh. Each buy method checks the balance in PlayerStats, then either spends and enlarges
 * storage or shows a message, and closes the window either way.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddStoragePlace : MonoBehaviour
{

    /// <summary>
    /// Prices for one purchase. OpenWindow shows them, and the buy methods compare them with the
    /// player's balance before spending.
    /// </summary>
    public int itemsStorageCostCrystal;
    public int itemsStorageCostMoney;
    public int allyStorageCostCrystal;
    public int allyStorageCostMoney;

    public GameObject addWindow;

    public Text moneyText;
    public GameObject moneyButton;
    public Text crystalText;
    public GameObject crystalButton;
    public Text mainInfo;

    /// <summary>
    /// Set only by OpenWindow. True means item inventory and false means hero storage, for every
    /// later buy or close call.
    /// </summary>
    public bool isItemMode;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OpenWindow(bool isItems)
    {
        addWindow.SetActive(true);
        isItemMode = isItems;
        // Both buttons are hidden first, so at the cap only the message is visible and no purchase
        // can be started.
        moneyButton.SetActive(false);
        crystalButton.SetActive(false);
        if (isItems)
        {
            // The cap is 60 item slots. At 60 or more, only the maxed-out message is shown.
            if (Inventory.instance.maxItems < 60)
            {
                mainInfo.text = "Добавить 5 слотов в инвентарь?";
                moneyText.text = itemsStorageCostMoney.ToString();
                crystalText.text = itemsStorageCostCrystal.ToString();
                moneyButton.SetActive(true);
                crystalButton.SetActive(true);
            }
            else
            {
                mainInfo.text = "Инвентарь максимально улучшен";
            }
        }
        else
        {
            // Hero storage has its own cap of 50, checked against PlayerStats rather than
            // Inventory.
            if (PlayerStats.instance.maxAllies < 50)
            {
                mainInfo.text = "Добавить 5 ячеек героев?";
                moneyText.text = allyStorageCostMoney.ToString();
                crystalText.text = allyStorageCostCrystal.ToString();
                moneyButton.SetActive(true);
                crystalButton.SetActive(true);
            }
            else
            {
                mainInfo.text = "Количество героев максимально улучшено";
            }
        }
    }

    public void BuyMoney()
    {
        if (isItemMode)
        {
            // Spending happens only when the balance covers the cost. On a shortfall nothing is
            // deducted or added.
            if (PlayerStats.instance.money >= itemsStorageCostMoney)
            {
                PlayerStats.instance.SpendMoney(itemsStorageCostMoney);
                PlayerStats.instance.AddInventorySize();
            }
            else
            {
                InfoMessageUI.instance.NewMessage("Недостаточно денег!");
            }
        }
        else
        {
            if (PlayerStats.instance.money >= allyStorageCostMoney)
            {
                PlayerStats.instance.SpendMoney(allyStorageCostMoney);
                PlayerStats.instance.AddAllyStorageSize();
            }
            else
            {
                InfoMessageUI.instance.NewMessage("Недостаточно денег!");
            }
        }

        // Runs whether or not the purchase succeeded, so a failed attempt also closes the dialog
        // after its message.
        CloseWindow();
    }

    public void BuyCrystals()
    {
        if (isItemMode)
        {
            if (PlayerStats.instance.crystals >= itemsStorageCostCrystal)
            {
                PlayerStats.instance.SpendCrystal(itemsStorageCostCrystal);
                PlayerStats.instance.AddInventorySize();
            }
            else
            {
                InfoMessageUI.instance.NewMessage("Недостаточно кристаллов!");
            }
        }
        else
        {
            if (PlayerStats.instance.crystals >= allyStorageCostCrystal)
            {
                PlayerStats.instance.SpendCrystal(allyStorageCostCrystal);
                PlayerStats.instance.AddAllyStorageSize();
            }
            else
            {
                InfoMessageUI.instance.NewMessage("Недостаточно кристаллов!");
            }
        }

        CloseWindow();
    }

    public void CloseWindow()
    {
        // Refreshes the view that matches the mode last set by OpenWindow.
        if (isItemMode)
        {
            UIController.instance.RefreshInventory();
        }
        else
        {
            UIController.instance.RefreshPlayerItems();
        }
        addWindow.SetActive(false);
    }
}
