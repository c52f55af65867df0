/*
 * Singleton that shows tutorials as pages of sprites, looked up by tutorialID. Starting one nearly
 * freezes game time and opens the overlay at its first page. ShowNextImage advances until the last
 * page, then CloseTutorial restores normal time, marks the phase complete and hides the overlay.
 * ShowFirstTutorial skips phases already complete, while ShowTutorial replays them.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
    [System.Serializable]
    public class TutorialPhase
    {
        public string tutorialID;
        public int currImage;
        public bool complited;
        public List<Sprite> images;
    }

    public static TutorialController instance;
    public Image tutorialImage;
    public GameObject tutorialObj;
    public List<TutorialPhase> tutorialPhases;
    public TutorialPhase currTutorial;
    public bool isOpen;

    public void Awake()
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

    public void ShowTutorial(string tutorialID)
    {
        for (int i = 0; i < tutorialPhases.Count; i++)
        {
            if(tutorialID == tutorialPhases[i].tutorialID)
            {
                StartTutorial(tutorialPhases[i]);
                break;
            }
        }
    }

    public void ShowFirstTutorial(string tutorialID)
    {
        for (int i = 0; i < tutorialPhases.Count; i++)
        {
            if (tutorialID == tutorialPhases[i].tutorialID)
            {
                if (tutorialPhases[i].complited)
                {
                    break;
                }
                else
                {
                    StartTutorial(tutorialPhases[i]);
                    break;
                }
                   
            }
        }
    }

    public void StartTutorial(TutorialPhase newPhase)
    {
        isOpen = true;
        // Time is slowed to 1% rather than paused, so time-scaled motion still creeps along.
        Time.timeScale = 0.01f;
        currTutorial = newPhase;
        currTutorial.currImage = 0;
        // The phase must have at least one image, since page 0 is shown immediately.
        tutorialImage.sprite = currTutorial.images[currTutorial.currImage];
        tutorialObj.SetActive(true);
    }

    public void ShowNextImage()
    {
        if(currTutorial.currImage < currTutorial.images.Count-1)
        {
            currTutorial.currImage++;
            tutorialImage.sprite = currTutorial.images[currTutorial.currImage];
        }
        else
        {
            CloseTutorial();
        }      
    }

    public void CloseTutorial()
    {
        isOpen = false;
        Time.timeScale = 1;
        currTutorial.complited = true;
        tutorialObj.SetActive(false);
        tutorialImage.sprite = null; 
        currTutorial = null;
    }
}
