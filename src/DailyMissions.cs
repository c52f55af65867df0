using System.Collections.Generic;
using UnityEngine;

public class DailyMissions : MonoBehaviour {

    public static DailyMissions instance;

    public List<Mission> missions;
    public List<MissionBoxUI> missionBoxes;
    public MissionBoxUI prefab;

    // Start is called before the first frame update
    void Start() {
        
    }

    // Update is called once per frame
    void Update() {
        
    }

    /// <summary>
    /// Set in Awake so other objects can reach instance from their own Start.
    /// </summary>
    void Awake() {
        instance = this;
    }

    /// <summary>
    /// Every mission of the given type gets the progress, not just the first match.
    /// </summary>
    public void AddMissionProgress(Mission.MissionType type, int count) {
        for (int i = 0; i < missions.Count; i++) {
            if (missions[i].missionType == type) {
                missions[i].AddProgress(count);
            }
        }
    }

}
