using System.Collections.Generic;
using UnityEngine;

public class ItemBox : MonoBehaviour
{
    public int itemsMinRare;
    public int itemsMaxRare;

    // Start is called before the first frame update
    void Start()
    {
        // The box exists only to grant one item: it rolls on Start and then destroys itself.
        Inventory.instance.CreateItem(SearchItem(), itemsMinRare, itemsMaxRare);
        Destroy(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }
    [System.Serializable]
    public class ItemChance
    {
        public Item item;
        public float chance;
    }
    public List<ItemChance> itemChances;

    /// <summary>
    /// Weighted pick: the chance of each entry is its weight divided by the total weight. Returns
    /// null for an empty list. A roll of exactly 0 goes to the first entry with a weight.
    /// </summary>
    public Item SearchItem()
    {
        Item finalItem = null;
        float maxPercent = 0;
        float roll = 0;
        float minPercent = 0;
        for (int i = 0; i < itemChances.Count; i++)
        {
            maxPercent = maxPercent + itemChances[i].chance;
        }
        roll = Random.Range(0, maxPercent);
        for (int i = 0; i < itemChances.Count; i++)
        {
            if (itemChances[i].chance > 0 && roll <= minPercent + itemChances[i].chance)
            {
                finalItem = itemChances[i].item;
                break;
            }
            minPercent = minPercent + itemChances[i].chance;
        }

        return finalItem;
    }
}
