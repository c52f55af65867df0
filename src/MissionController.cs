/*
 * Keeps the live missions and one MissionBoxUI per mission, and shows only the boxes of the
 * selected tab. Missions join through AddMission and leave through MissionEnd; both redraw the
 * current tab. Game events feed progress by mission type or unique name. SaveMissions and
 * LoadMissions keep count, progress, category and load name in PlayerPrefs, and loaded missions
 * register again through their own Start. Contracts cost a ticket and are capped at 10 active, and
 * RefreshDaily clears daily missions before spawning a fresh daily pack.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MissionController : MonoBehaviour
{
    public static MissionController instance;

    public enum ShowType { Daily, Story, Contract }
    public ShowType currShowType;

    public List<Mission> missions;
    public RectTransform boxesAncor;
    public List<MissionBoxUI> missionBoxes;
    public MissionBoxUI prefab;

    public Text dailyButtonText;
    public Text storyButtonText;
    public Text contractButtonText;

    public Text contractCount;
    public Text activeContractCount;
    public GameObject contractBar;
    /// <summary>
    /// Recounted only while the Contract tab is drawn, so it holds the count from that tab's last
    /// refresh.
    /// </summary>
    public int activeContract;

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
        
    }

    public void AddProgress(int progress, Mission.MissionType missionType)
    {
        for(int i = 0; i < missions.Count; i++)
        {
            // Every mission of the type advances, not only the first match.
            if (missions[i].missionType == missionType)
            {
                missions[i].AddProgress(progress);
            }
        }
    }
    public void AddProgress(int progress, string uniqueName)
    {
        for (int i = 0; i < missions.Count; i++)
        {
            // Only Unique missions are matched by name, so the same name on another type is
            // ignored.
            if (missions[i].missionType == Mission.MissionType.Unique && missions[i].uniqueName == uniqueName)
            {
                missions[i].AddProgress(progress);
            }
        }
    }

    public void RefreshBoxes()
    {
        RefreshBoxes(currShowType);
    }

    /// <summary>
    /// Takes the tab name as text, for button callbacks; an unknown name does nothing.
    /// </summary>
    public void RefreshBoxes(string newType)
    {
        switch (newType)
        {
            case ("Daily"):
                RefreshBoxes(ShowType.Daily);
                break;

            case ("Contract"):
                RefreshBoxes(ShowType.Contract);
                break;

            case ("Story"):
                RefreshBoxes(ShowType.Story);
                break;
        }
    }

    public void RefreshBoxes(ShowType newType)
    {
        currShowType = newType;
        contractBar.SetActive(false);

        // All three labels go back to black before the chosen one turns red, so exactly one stays
        // highlighted.
        dailyButtonText.GetComponent<Outline>().effectColor = Color.black;
        storyButtonText.GetComponent<Outline>().effectColor = Color.black;
        contractButtonText.GetComponent<Outline>().effectColor = Color.black;

        switch (currShowType)
        {
            case ShowType.Daily:
                dailyButtonText.GetComponent<Outline>().effectColor = Color.red;
                break;

            case ShowType.Contract:
                contractButtonText.GetComponent<Outline>().effectColor = Color.red;
                contractBar.SetActive(true);
                // Reset so the loop below counts the visible contract boxes from zero.
                activeContract = 0;
                break;

            case ShowType.Story:
                storyButtonText.GetComponent<Outline>().effectColor = Color.red;
                break;
        }

        for (int i = 0; i < missionBoxes.Count; i++)
        {
            // Matched by name, because ShowType and MissionCategory both use Daily, Story and
            // Contract.
            if (currShowType.ToString() == missionBoxes[i].currMission.missionCategory.ToString())
            {
                missionBoxes[i].RefreshInfo();
                missionBoxes[i].gameObject.SetActive(true);
                if (currShowType == ShowType.Contract)
                {
                    activeContract++;
                }
            }
            else
            {
                missionBoxes[i].gameObject.SetActive(false);
            }
        }
        
        if (currShowType == ShowType.Contract)
        {
            RefreshContractCoupons();
        }
    }

    public void AddMission(Mission mission)
    {
        missions.Add(mission);
        // The box is parented under boxesAncor and linked to its mission before the tab is
        // redrawn.
        MissionBoxUI newBox = Instantiate(prefab, boxesAncor);
        newBox.currMission = mission;
        missionBoxes.Add(newBox);
        RefreshBoxes(currShowType);
    }
    
    public void MissionEnd(Mission compliteMission)
    {
        missions.Remove(compliteMission);
        MissionBoxUI currBox = FindMissionBox(compliteMission);
        missionBoxes.Remove(currBox);
        Destroy(currBox.gameObject);
        RefreshBoxes(currShowType);
        PlayerStats.instance.SaveGame();
    }

    public MissionBoxUI FindMissionBox (Mission compliteMission)
    {
        MissionBoxUI box = null;
        for(int i = 0; i < missionBoxes.Count; i++)
        {
            if (missionBoxes[i].currMission == compliteMission)
            {
                // Scanning continues, so the last matching box wins; the result is null when none
                // matches.
                box = missionBoxes[i];
            }
        }
        return box;
    }

    public void SaveMissions()
    {
        // Keys per index i are mis{i}Prog, missionType{i} and loadKey{i}; mCount bounds how many
        // are read back.
        PlayerPrefs.SetInt("mCount", missions.Count);
        for (int i = 0; i < missions.Count; i++)
        {
            PlayerPrefs.SetInt("mis" + i + "Prog", missions[i].progress);
            PlayerPrefs.SetString("missionType" + i, missions[i].missionCategory.ToString());
            PlayerPrefs.SetString("loadKey" + i, missions[i].loadName);
        }
    }

    public void LoadMissions()
    {
        int missionCount = PlayerPrefs.GetInt("mCount");
        for (int i = 0; i < missionCount; i++)
        {
            if (PlayerPrefs.GetString("missionType" + i) == "Daily")
            {
                // Loads the prefab from Resources under Mission/<category>/<loadName> and replays
                // saved progress through AddProgress, so a mission saved at its maximum completes
                // again.
                Instantiate(Resources.Load<Mission>("Mission/Daily/" + PlayerPrefs.GetString("loadKey" + i)))
                    .AddProgress(PlayerPrefs.GetInt("mis" + i + "Prog"));
            }
            if (PlayerPrefs.GetString("missionType" + i) == "Story")
            {
                Instantiate(Resources.Load<Mission>("Mission/Story/" + PlayerPrefs.GetString("loadKey" + i)))
                    .AddProgress(PlayerPrefs.GetInt("mis" + i + "Prog"));
            }
            if (PlayerPrefs.GetString("missionType" + i) == "Contract")
            {
                Instantiate(Resources.Load<Mission>("Mission/Contract/" + PlayerPrefs.GetString("loadKey" + i)))
                    .AddProgress(PlayerPrefs.GetInt("mis" + i + "Prog"));
            }
        }
    }

    public void AddContractMission()
    {
        // Needs a ticket and fewer than 10 active contracts; a ticket is spent only when a box is
        // spawned.
        if (Inventory.instance.missionTicket >= 1)
        {
            if (activeContract < 10)
            {
                Inventory.instance.missionTicket--;
                Instantiate(Resources.Load("Missions/ContractBox"));

            }
            else
            {
                InfoMessageUI.instance.NewMessage("Слишком много контрактов");
            }
        }
        else
        {
            InfoMessageUI.instance.NewMessage("Не хватает допуска");
        }
    }

    public void RefreshContractCoupons()
    {
        contractCount.text = Inventory.instance.missionTicket.ToString();
        // The limit of 10 matches the cap checked in AddContractMission.
        activeContractCount.text = "Активные контракты: " + activeContract + "/" + 10;
    }

    [ContextMenu("RefreshDaily")]
    public void RefreshDaily()
    {
        bool repeat = true;
        int index = 0;

        while (repeat)
        {
            if (index >= missions.Count)
            {
                index = 0;
                repeat = false;
            }
            else
            {
                // A null entry is dropped and the scan restarts at zero.
                if (missions[index] == null)
                {
                    missions.Remove(missions[index]);
                    index = 0;
                    continue;
                }
                if (missions[index].daily)
                {
                    // Ending a daily mission drops it and its box, unpaid, then the same index is
                    // checked again.
                    MissionEnd(missions[index]);
                    repeat = true;
                    index--;
                }
                index++;
            }
        }

        // A new daily pack is spawned once every daily mission has been cleared.
        Instantiate(Resources.Load("Missions/DailyPack"));
    }
}
