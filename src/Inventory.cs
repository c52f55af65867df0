/*
 * Keeps the player's item list and the counters for crystals and other resources as a scene-wide
 * instance. CreateItem instantiates and rolls a new item, records it as lastItem, posts a message
 * and saves the game. Crafting spends crystals through SpendCrystals, and breaking an item adds
 * them through BreakItem. SaveItems writes the inventory and every ally's armor, weapon and
 * accessories to PlayerPrefs under index-based keys. LoadItems rebuilds them from Resources with
 * the same keys, so PlayerStats' ally list must exist first, and any key change must be made in
 * both methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Inventory : MonoBehaviour {

    public static Inventory instance;

    public List<Item> items;

    public int maxItems;

    public Item currItem;

    public Item lastItem;

    public int rareCrystals;
    public int epicCrystals;
    public int legendaryCrystals;

    public int expChip;
    public int expEliteChip;

    public int skillSmallSouls;
    public int skillMidSouls;
    public int skillBigSouls;

    public int dnaParts;
    public int dnaFull;
    public int legendaryDna;

    public int itemBox;
    public int missionTicket;

    public List<Item> foodItems;


    public List<Item> testItems;

    void Awake() {
        instance = this;
    }

    // Start is called before the first frame update
    void Start() {
        
    }

    public void RemoveItem(Item remItem) {
        items.Remove(remItem);
    }

    public void PutItem(Item putItem) {

        items.Add(putItem);
        putItem.transform.parent = transform;
        // The name uses the count after adding, so the first item becomes "inventory1".
        putItem.name = "inventory" + items.Count;
    }

    public bool CheckMaxItems() {
        // Returns true until the list holds more than maxItems, so a count equal to maxItems still
        // passes.
        if (items.Count > maxItems)
            return false;
        else
            return true;
    }

    public bool CheckMaxAllies() {
        // True while the ally count is below maxAllies; for example, 4 allies with a maximum of 4
        // gives false.
        if (PlayerStats.instance.allAllies.Count >= PlayerStats.instance.maxAllies)
            return false;
        else
            return true;
    }

    // Update is called once per frame
    void Update() {

        // F1 adds a random test item through the same CreateItem path, including the save, as any
        // other item.
        if (Input.GetKeyDown(KeyCode.F1)) {

            CreateItem(testItems[Random.Range(0, testItems.Count)]);
        }

    }

    public void CreateItem(Item item) {
        Item newItem = Instantiate(item);
        newItem.GenerateStats();
        items.Add(newItem);
        newItem.transform.parent = transform;
        newItem.name = "inventory" + items.Count;
        lastItem = newItem;
        InfoMessageUI.instance.NewMessage("Получен предмет!");

        PlayerStats.instance.SaveGame();
    }

    public void CreateItem(Item item, int rare, int maxRare) {
        Item newItem = Instantiate(item);
        newItem.minRare = rare;
        newItem.maxRare = maxRare;
        newItem.GenerateStats();
        items.Add(newItem);
        newItem.transform.parent = transform;
        newItem.name = "inventory" + items.Count;
        lastItem = newItem;
        InfoMessageUI.instance.NewMessage("Получен предмет!");
        // Unlike the single-argument overload, this one also raises an "Item" alert.
        UIController.instance.AddAlert("Item");
        PlayerStats.instance.SaveGame();
    }

    /// <summary>
    /// The balance check is left to the caller; ItemCraft compares the counter with the cost before
    /// calling.
    /// </summary>
    public void SpendCrystals(CraftUI.CraftType type, int count) {
        switch (type) {
            case CraftUI.CraftType.Rare: {
                rareCrystals -= count;
                break;
            }
            case CraftUI.CraftType.Epic: {
                epicCrystals -= count;
                break;
            }
            case CraftUI.CraftType.Legendary: {
                legendaryCrystals -= count;
                break;
            }
        }
    }

    public void BreakItem(Item item) {
        // item.rare picks the reward: tiers 0 and 1 give one rare crystal, 2 and 3 give one or two
        // epic, 4 and 5 give one or two legendary, and any other value gives nothing.
        switch (item.rare) {
            case 0: {
                rareCrystals += 1;
                break;
            }

            case 1: {
                rareCrystals += 1;
                break;
            }

            case 2: {
                epicCrystals += 1;
                break;
            }

            case 3: {
                epicCrystals += 2;
                break;
            }

            case 4: {
                legendaryCrystals += 1;
                break;
            }

            case 5: {
                legendaryCrystals += 2;
                break;
            }
        }
    }

    public void SaveItems() {
        // StartCoroutine runs SaveCor straight up to its only yield, so all PlayerPrefs writes are
        // done before SaveItems returns.
        StartCoroutine(SaveCor());
    }

    IEnumerator SaveCor() {

        PlayerPrefs.SetInt("itCount", items.Count);
        for (int i = 0; i < items.Count; i++) {
            // The key combines the index and the prefab name; LoadItems rebuilds the same key from
            // the loaded prefab's prefabName.
            items[i].SaveItem("inventory" + i + items[i].prefabName);
            // The folder is derived from tech: tech 3 gives "Items/Level10/" and tech 1 gives
            // "Items/Level0/".
            PlayerPrefs.SetString("inventory" + i + "savePlace", "Items/Level" + ((items[i].tech * 5) - 5) + "/" + items[i].prefabName);
        }

        for (int i = 0; i < PlayerStats.instance.allAllies.Count; i++) {
            if (PlayerStats.instance.allAllies[i].armor != null) {
                PlayerPrefs.SetInt("ArmorEquip" + i, 1);
                PlayerStats.instance.allAllies[i].armor.SaveItem("playerArmor" + i);
                PlayerPrefs.SetString("playerArmorSavePlace" + i, "Items/Level" + ((PlayerStats.instance.allAllies[i].armor.tech*5)-5) + "/" + PlayerStats.instance.allAllies[i].armor.prefabName);
            } else {
                PlayerPrefs.SetInt("ArmorEquip" + i, 0);
            }

            if (PlayerStats.instance.allAllies[i].weapon != null) {
                PlayerPrefs.SetInt("WeaponEquip" + i, 1);
                PlayerStats.instance.allAllies[i].weapon.SaveItem("playerWeapon" + i);
                PlayerPrefs.SetString("playerWeaponSavePlace" + i, "Items/Level" + ((PlayerStats.instance.allAllies[i].weapon.tech * 5) - 5) + "/" + PlayerStats.instance.allAllies[i].weapon.prefabName);
            } else {
                PlayerPrefs.SetInt("WeaponEquip" + i, 0);
            }

            // Empty accessory slots are dropped, so the count matches the paths saved below.
            PlayerStats.instance.allAllies[i].additionalItems.RemoveAll(add => add == null);
            PlayerPrefs.SetInt("PlayerAdds" + i, PlayerStats.instance.allAllies[i].additionalItems.Count);
            for (int j = 0; j < PlayerStats.instance.allAllies[i].additionalItems.Count; j++) {
                PlayerStats.instance.allAllies[i].additionalItems[j].SaveItem("playerAdd" + i + j);
                PlayerPrefs.SetString("playerAdd" + i + j + "SavePlace", "Items/Level" + ((PlayerStats.instance.allAllies[i].additionalItems[j].tech * 5) - 5) + "/" + PlayerStats.instance.allAllies[i].additionalItems[j].prefabName);
            }
        }

        yield return null;
    }

    public void LoadItems() {

        try {
            // The whole inventory loop shares one try, so a failure stops at the broken entry
            // while items already placed stay in the list.
            for (int i = 0; i < PlayerPrefs.GetInt("itCount", 0); i++) {
                var item = Instantiate(Resources.Load<Item>(PlayerPrefs.GetString("inventory" + i + "savePlace")));
                PutItem(item);
                // PutItem runs before LoadItem, so the item is already parented and named when its
                // saved fields are applied.
                item.LoadItem("inventory" + i + item.prefabName);
            }
        } catch {
            InfoMessageUI.instance.NewMessage("Предметы инвентаря сломаны");
        }

        for (int i = 0; i < PlayerStats.instance.allAllies.Count; i++) {
            // Each ally loads on its own, so one broken item leaves the others' equipment whole.
            try {
                if (PlayerPrefs.GetInt("ArmorEquip" + i, 0) == 1) {
                    var armor = Instantiate(Resources.Load<Item>(PlayerPrefs.GetString("playerArmorSavePlace" + i)));
                    PlayerStats.instance.allAllies[i].EquipItem(armor);
                    armor.LoadItem("playerArmor" + i);
                }

                if (PlayerPrefs.GetInt("WeaponEquip" + i, 0) == 1) {
                    var weapon = Instantiate(Resources.Load<Item>(PlayerPrefs.GetString("playerWeaponSavePlace" + i)));
                    PlayerStats.instance.allAllies[i].EquipItem(weapon);
                    weapon.LoadItem("playerWeapon" + i);
                }

                // When no count was saved for this ally, the loop falls back to the ally's current
                // accessory count.
                for (int j = 0; j < PlayerPrefs.GetInt("PlayerAdds" + i, PlayerStats.instance.allAllies[i].additionalItems.Count); j++) {
                    var accessory = Instantiate(Resources.Load<Item>(PlayerPrefs.GetString("playerAdd" + i + j + "SavePlace")));
                    PlayerStats.instance.allAllies[i].EquipItem(accessory);
                    accessory.LoadItem("playerAdd" + i + j);
                }
            } catch {
                InfoMessageUI.instance.NewMessage("Предметы персонажа сломаны");
            }
        }
    }
}
