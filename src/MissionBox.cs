using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns one mission picked by weighted chance, then removes itself.
/// </summary>
public class MissionBox : MonoBehaviour
{
    [System.Serializable]
    public class MissionChance
    {
        public Mission mission;
        public float chance;
    }
    public List<MissionChance> missionChances;
    // Start is called before the first frame update
    void Start()
    {
        Instantiate(SearchMission());
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public Mission SearchMission()
    {
        Mission currMission = null;
        float chanceMax = 0;
        float randomChance = 0;
        float currChance = 0;
        for(int i = 0; i < missionChances.Count; i++)
        {
            chanceMax += missionChances[i].chance;
        }
        // Roll in 0..sum. With chances 1 and 3, a roll in [0,1] picks the first and (1,4] the
        // second.
        randomChance = Random.Range(0, chanceMax);
        for (int i = 0; i < missionChances.Count; i++)
        {
            if (missionChances[i].chance > 0 && randomChance <= currChance + missionChances[i].chance)
            {
                currMission = missionChances[i].mission;
                break;
            }
            currChance += missionChances[i].chance;
        }
        return currMission;
    }
}
