using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawned to grant one random hero. On Start it adds the hero and destroys itself.
/// </summary>
public class AllyBox : MonoBehaviour
{

    public List<AllyChance> allyChances;

    // Use this for initialization
    void Start()
    {
        PlayerStats.instance.AddAlly(SearchAlly(),true);
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Weighted pick. Example: chances 1 and 3 give a total of 4; a roll of 2.5 falls in (1, 4] and
    /// picks the second hero, and a roll of 0 the first. An entry with chance 0 is never picked.
    /// </summary>
    public Ally SearchAlly()
    {
        Ally needAlly = null;
        float maxChance = 0;
        float findChance = 0;
        float currChance = 0;

        for(int i = 0; i < allyChances.Count; i++)
        {
            maxChance += allyChances[i].chance;
        }

        findChance = Random.Range(0, maxChance);

        for(int i = 0; i < allyChances.Count; i++)
        {
            if (allyChances[i].chance > 0 && findChance <= (currChance+ allyChances[i].chance))
            {
                needAlly = allyChances[i].ally;
                break;
            }
            else
            {
                currChance += allyChances[i].chance;
            }
        }

        return needAlly;
    }

    [System.Serializable]
    public class AllyChance
    {
        public Ally ally;
        public float chance;
    }
}
