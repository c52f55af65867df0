/*
 * Drives the item detail window: callers set currItem, then call OpenWindow or EquipItem through
 * the stored instance. Escape closes the window on the frame it is pressed. Equipping, selling and
 * upgrading each act on currItem and redraw the inventory views; selling and upgrading also save
 * the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemWindowUI : MonoBehaviour
{
    public static ItemWindowUI instance;
    public ItemUI itemUI;
    public Text itemInfo;

    public Item currItem;
    public Button equipButton;
    public Text equipButtonInfo;

    public Text upgradeCost;
    public Text sellCost;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OpenWindow(false);
        }
    }

    public void OpenWindow(bool isOpen)
    {
        // Only the first child is shown or hidden.
        transform.GetChild(0).gameObject.SetActive(isOpen);
        if (currItem != null)
        {
            RefreshWindow();
        }

        // Clearing first keeps one listener after repeated opens; the delegate reads currItem when
        // clicked, not when bound.
        equipButton.onClick.RemoveAllListeners();
        equipButton.onClick.AddListener(delegate { EquipItem(!currItem.isEquip); });

        if (currItem == null)
        {
            return;
        }

        if (!currItem.isEquip)
        {
            // The button label follows the item's current equip state and is set again on each
            // open.
            equipButtonInfo.text = "Снарядить";
        }
        else
        {
            equipButtonInfo.text = "Снять";
        }
    }

    public void EquipItem(bool isEquip)
    {
        Debug.Log("EQUIP ITEM" + isEquip);
        if (isEquip)
        {
            PlayerStats.instance.currAlly.EquipItem(currItem);
        }
        else
        {
            PlayerStats.instance.currAlly.UnEquipItem(currItem);
        }
        // The window closes after either action; PlayerStats.currAlly decides whose equipment
        // changes.
        OpenWindow(false);
        UIController.instance.RefreshInventory();
        UIController.instance.RefreshPlayerItems();
    }

    public void RemoveItem()
    {
        // Equipped items cannot be sold; an unequipped one is sold, broken and removed from the
        // Inventory before the views are redrawn and the game saved.
        if (!currItem.isEquip)
        {
            currItem.SellItem();
            Inventory.instance.BreakItem(currItem);
            Inventory.instance.RemoveItem(currItem);
            OpenWindow(false);
            UIController.instance.RefreshInventory();
            UIController.instance.RefreshPlayerItems();
            PlayerStats.instance.SaveGame();
        }
        else
        {
            InfoMessageUI.instance.NewMessage("Невозможно продать надетую вещь");
        }
    }

    public void RefreshWindow()
    {
        itemInfo.text = currItem.GetStatsInfo();
        itemUI.LoadUI(currItem, ItemUI.OpenType.Inventory);
        // Sell price adds 25 per rarity step: price 40, rare 2 gives 40 + 25 × 3 = 115, shown as
        // "+115".
        sellCost.text = "+" + Mathf.CeilToInt(currItem.price + 25 * (currItem.rare + 1));
        // Upgrade cost grows with the square of the level: price 40, level 3 gives 40 × (9 + 1) =
        // 400, shown as "-400".
        upgradeCost.text = "-" + (currItem.price * (currItem.level * currItem.level + 1));
    }

    public void UpgradeItem()
    {
        if (currItem != null)
        {
            // Below the level cap a refused upgrade means the money ran short.
            if (!currItem.UpgradeLevel() && currItem.level < 12)
            {
                InfoMessageUI.instance.NewMessage("Недостаточно денег!");
            }
            // Stats are recomputed and the game saved whether or not the upgrade went through.
            RefreshWindow();
            PlayerStats.instance.playerChar.CheckItemStats();
            UIController.instance.GetPlayerStats();
            UIController.instance.RefreshInventory();
            PlayerStats.instance.SaveGame();
        }
    }
}
