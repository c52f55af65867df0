/*
 * Groups a chapter's missions in order and tracks how many are complete. CheckMission counts
 * completed missions into currMission and marks the chapter complete when all are done. Progress
 * is saved to PlayerPrefs as that count under storyPartID plus "prog"; loading marks the first
 * that many missions complete.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class StoryPart : MonoBehaviour 
{
    public StoryPart previosStory;
    public List<StoryMission> missions;
    public int currMission;
    public string storyPartID;
    public string storyName;
    public bool complite;

    // Use this for initialization
    void Start ()
    {
  
    }
	
	// Update is called once per frame
	void Update ()
    {
      
	}

    public void CheckMission()
    {
        currMission = 0;
        for (int i = 0; i < missions.Count; i++)
        {
            if(missions[i].missionComplite)
            {
                currMission++;
            }
        }
        // A chapter with no missions counts as complete.
        if(currMission >= missions.Count)
        {
            complite = true;
        }
    }

    public void SaveMission()
    {
        int completed = 0;
        for (int i = 0; i < missions.Count; i++)
        {
            if (missions[i].missionComplite)
            {
                completed++;
            }
        }
        PlayerPrefs.SetInt(storyPartID+"prog", completed);
    }

    /// <summary>
    /// Progress is treated as a prefix: a stored 2 marks missions 0 and 1 complete.
    /// </summary>
    public void LoadMission()
    {
        int missionProgress = PlayerPrefs.GetInt(storyPartID + "prog");
        for (int i = 0; i < missions.Count; i++)
        {
            if(missionProgress > i)
            {
                missions[i].missionComplite = true;
            }
        }
        CheckMission();
    }

    public void LoadMission(int progress)
    {
        for (int i = 0; i < missions.Count; i++)
        {
            if (progress > i)
            {
                missions[i].missionComplite = true;
            }
        }
        CheckMission();
    }
}
