/*
 * Singleton that shows one story chapter at a time and gates its mission buttons. OpenPart hides
 * the previous chapter and opens the new one only when its preceding chapter is complete. It then
 * collects the Button on each mission object and calls RefreshMissions. Saving and loading go
 * through each StoryPart in allStories.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class StoryUI : MonoBehaviour 
{
    public static StoryUI instance;
    public StoryPart currStoryPart;
    public List<StoryPart> allStories;
    public List<Button> storyMissionsButtons;
    
    private void Awake()
    {
        instance = this;    
    }

    // Use this for initialization
    void Start ()
    {
      
    }
	
	// Update is called once per frame
	void Update ()
    {
      
	}

    public void RefreshMissions()
    {
        currStoryPart.CheckMission();
        for (int i = 0; i < storyMissionsButtons.Count; i++)
        {
            // Buttons unlock up to and including the first uncompleted mission; for example, with
            // 2 missions done, buttons 0 to 2 are active.
            if(i <= currStoryPart.currMission)
            {
                storyMissionsButtons[i].interactable = true;
            }
            else
            {
                storyMissionsButtons[i].interactable = false;
            }
        }
    }
     
    public void OpenPart(GameObject part)
    {
        if (currStoryPart != null)
        {
            currStoryPart.gameObject.SetActive(false);
            currStoryPart = null;
        }

       
        currStoryPart = part.GetComponent<StoryPart>();
        // A chapter with no previosStory is always open.
        if (currStoryPart.previosStory == null || currStoryPart.previosStory.complite)
        {
               part.SetActive(true);
               storyMissionsButtons.Clear();
               for (int i = 0; i < currStoryPart.missions.Count; i++)
               {
                   storyMissionsButtons.Add(currStoryPart.missions[i].GetComponent<Button>());
               }
               RefreshMissions();
        }
        else
        {
            InfoMessageUI.instance.NewMessage("Необходимо завершить предыдущую главу!");
        }
    }

    public void SaveAllStory()
    {
        for (int i = 0; i < allStories.Count; i++)
        {
            allStories[i].SaveMission();
        }
    }

    public void LoadAllStory()
    {
        for (int i = 0; i < allStories.Count; i++)
        {
            allStories[i].LoadMission();
        }
    }

    public StoryPart GetStory(string storyPartID)
    {
        StoryPart findStory = null;
        for (int i = 0; i < allStories.Count; i++)
        {
            if(allStories[i].storyPartID == storyPartID)
            {
                findStory = allStories[i];
                break;
            }
        }
        return findStory;
    }
}
