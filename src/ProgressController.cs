/*
 * Picks an item-box prefab from a level-keyed price table, fixes its rarity range and spawns it.
 * GetItemPrice with an explicit level looks up the last table entry whose levelPrice matches that
 * level. With a level of -1 or less it falls through to the player-level overload, which gathers
 * candidate boxes and picks one at random. Both paths end in SpawnBox. The static instance is set
 * in Start, so calls made before then see no controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProgressController : MonoBehaviour
{
    public static ProgressController instance;
    public List<LevelItemPrice> levelItemPrices;

    void Start()
    {
        instance = this;
    }

    void Update()
    {

    }

    public void GetItemPrice(LevelItemPrice.MinRareType rare)
    {
        List<ItemBox> currItemBoxes = new List<ItemBox>();

        // Below level 50 an entry qualifies when levelPrice equals level/5 or level/5 + 1. For
        // example, level 17 gives 17/5 = 3, so entries priced 3 or 4 qualify. At level 50 and
        // above, each pass adds the last entry, so the pick is always that box.
        for(int i=0; i< levelItemPrices.Count; i++)
        {
            if (PlayerStats.instance.playerChar.level < 50)
            {
                if (PlayerStats.instance.playerChar.level / 5 == levelItemPrices[i].levelPrice || PlayerStats.instance.playerChar.level / 5 == levelItemPrices[i].levelPrice - 1)
                {
                    currItemBoxes.Add(levelItemPrices[i].itemBox);
                }
            }
            else
            {
                currItemBoxes.Add(levelItemPrices[levelItemPrices.Count-1].itemBox);
            }
        }

        // The int overload of Random.Range excludes its max, so any index of the candidate list
        // can come up.
        SpawnBox(currItemBoxes[Random.Range(0, currItemBoxes.Count)], rare);
    }

    /// <summary>
    /// A level of -1 or less means "pick by player level". Otherwise the last entry whose
    /// levelPrice equals level wins, and nothing spawns if none match. Either way the box spawns
    /// with the requested rarity range.
    /// </summary>
    public void GetItemPrice(LevelItemPrice.MinRareType rare, int level)
    {
        if (level > -1)
        {
            ItemBox box = null;

            for (int i = 0; i < levelItemPrices.Count; i++)
            {
                if (levelItemPrices[i].levelPrice == level)
                {
                    box = levelItemPrices[i].itemBox;
                }
            }

            if (box != null)
            {
                SpawnBox(box, rare);
            }
        }
        else
        {
            GetItemPrice(rare);
        }
    }

    private void SpawnBox(ItemBox box, LevelItemPrice.MinRareType rare)
    {
        // The range spans one step, so Rare (2) gives a minimum of 2 and a maximum of 3.
        box.itemsMinRare = (int)rare;
        box.itemsMaxRare = (int)rare + 1;
        Instantiate(box);
    }

    [System.Serializable]
    public class LevelItemPrice
    {
        public int levelPrice;
        public ItemBox itemBox;

        /// <summary>
        /// Common is 0 and no member has the value 1, so a Common box has the range 0 to 1.
        /// </summary>
        public enum MinRareType
        {
            Common,
            Rare = 2,
            Epic = 3,
            Legendary = 4
        }
    }
}
