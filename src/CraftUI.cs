/*
 * Crafts an item of a chosen tier. A button passes the tier name, and the matching crystal balance
 * in Inventory is checked against that tier's cost. On success the crystals are spent,
 * ProgressController is asked for an item of that minimum rarity, and one ItemCraft mission step
 * is added. The crystal counters are redrawn afterwards whether or not the craft went ahead.
 */
using UnityEngine.UI;
using UnityEngine;

public class CraftUI : MonoBehaviour {

    public enum CraftType {
        Rare,
        Epic,
        Legendary
    }

    public int rareCost;
    public GameObject rareItemBox;

    public int epicCost;
    public GameObject epicItemBox;

    public int legendaryCost;
    public GameObject legendaryItemBox;

    public Text rareCrystalCount;
    public Text epicCrystalCount;
    public Text legendaryCrystalCount;

    // Start is called before the first frame update
    void Start() {
        
    }

    // Update is called once per frame
    void Update() {
        
    }

    public void RefreshCurrCrystalValue() {
        rareCrystalCount.text = Inventory.instance.rareCrystals.ToString();
        epicCrystalCount.text = Inventory.instance.epicCrystals.ToString();
        legendaryCrystalCount.text = Inventory.instance.legendaryCrystals.ToString();
    }

    public void ItemCraft(string craftType) {

        // A string other than the three tier names leaves this Rare default, so it is charged and
        // crafted as a Rare craft.
        CraftType type = CraftType.Rare;

        switch (craftType) {
            case "Rare": {
                type = CraftType.Rare;
                break;
            }
            case "Epic": {
                type = CraftType.Epic;
                break;
            }
            case "Legendary": {
                type = CraftType.Legendary;
                break;
            }
        }

        switch (type) {
            case CraftType.Rare: {
                // With too few crystals nothing is spent or granted; for example, 3 rare crystals
                // against a rareCost of 5 skips this block.
                if (Inventory.instance.rareCrystals >= rareCost) {
                    Inventory.instance.SpendCrystals(type, rareCost);
                    ProgressController.instance.GetItemPrice(ProgressController.LevelItemPrice.MinRareType.Rare);
                    MissionController.instance.AddProgress(1, Mission.MissionType.ItemCraft);
                }
                    break;
            }
            case CraftType.Epic: {
                if (Inventory.instance.epicCrystals >= epicCost) {
                    Inventory.instance.SpendCrystals(type, epicCost);
                    ProgressController.instance.GetItemPrice(ProgressController.LevelItemPrice.MinRareType.Epic);
                    MissionController.instance.AddProgress(1, Mission.MissionType.ItemCraft);
                }
                break;
            }
            case CraftType.Legendary: {
                if (Inventory.instance.legendaryCrystals >= legendaryCost) {
                    Inventory.instance.SpendCrystals(type, legendaryCost);
                    ProgressController.instance.GetItemPrice(ProgressController.LevelItemPrice.MinRareType.Legendary);
                    MissionController.instance.AddProgress(1, Mission.MissionType.ItemCraft);
                }
                break;
            }
        }

        // Runs after a refused craft too, so the labels show the current Inventory counters after
        // either outcome.
        RefreshCurrCrystalValue();
    }
}
