/*
 * Spawns quest points on a timer, under a cap, and keeps the list of those that are live. Two
 * endless coroutines start in Start. One adds a weighted-random regular quest about every
 * momentalQuestRate seconds. The other adds an ads quest every 60 to 180 seconds. Quest points
 * remove themselves through DeleteQuest, or leave destroyed entries that Refresh prunes. The
 * static instance is set in Awake so that points created later can reach it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestController : MonoBehaviour
{
    public static QuestController instance;
    public List<QuestChance> questsList;
    public List<QuestPoint> activeQuests;
    public List<QuestPoint> adsPoint;
    public int maxQuests;
    public float momentalQuestRate;
    public Transform questAncor;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        StartCoroutine(QuestCreation());
        StartCoroutine(AdsCreate());
    }

    void Update()
    {

    }

    IEnumerator QuestCreation()
    {
        while (true)
        {
            // The jitter ranges from -1.25 to +2 seconds, so with a rate of 5 each wait falls
            // between 3.75 and 7 seconds.
            yield return new WaitForSeconds(momentalQuestRate + Random.Range(-1.25f, 2f));

            AddNewQuest();
        }
    }

    IEnumerator AdsCreate()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(60f, 180f));

            AddAdsQuest();
        }
    }

    public void AddNewQuest()
    {
        Refresh();

        // Refresh runs first, so points that have already been destroyed do not count toward the
        // cap.
        if (activeQuests.Count < maxQuests)
        {
            // If every chance is zero, SearchQuest returns null and Instantiate throws.
            var newQuest = Instantiate(SearchQuest(), new Vector3(Random.Range(-1.25f, 1.25f), Random.Range(-3, 3.5f)), Quaternion.identity);

            activeQuests.Add(newQuest);

            newQuest.transform.parent = questAncor;
        }

        // The cap is rerolled to a value from 4 to 8 after every attempt, so the next check uses a
        // new limit.
        maxQuests = Random.Range(4, 9);
    }

    public void AddAdsQuest()
    {
        Refresh();

        // Ads quests skip the maxQuests check, so they can push the active count above the cap.
        var newQuest = Instantiate(adsPoint[Random.Range(0, adsPoint.Count)], new Vector3(Random.Range(-1.25f, 1.25f), Random.Range(-3, 3.5f)), Quaternion.identity);

        activeQuests.Add(newQuest);

        newQuest.transform.parent = questAncor;
    }

    public void DeleteQuest(QuestPoint endQuest)
    {
        activeQuests.Remove(endQuest);
    }

    public void Refresh()
    {
        for (int i = 0; i < activeQuests.Count; i++)
        {
            // Unity's overloaded == reports destroyed objects as null. Stepping i back re-checks
            // the slot that the removal shifted down.
            if (activeQuests[i] == null)
            {
                activeQuests.Remove(activeQuests[i]);
                i--;
            }
        }
    }

    /// <summary>
    /// Weighted pick: with chances 1 and 3, a roll in [0,1] picks the first and (1,4] the second.
    /// </summary>
    public QuestPoint SearchQuest()
    {
        QuestPoint quest = null;

        float sumChance = 0;
        float roll;
        float currChance = 0;

        for (int i = 0; i < questsList.Count; i++)
        {
            sumChance += questsList[i].chance;
        }

        roll = Random.Range(0f, sumChance);

        for (int i = 0; i < questsList.Count; i++)
        {
            // Entries with a chance of zero or less are skipped, so a roll of exactly 0 cannot
            // select them.
            if (questsList[i].chance > 0 && roll <= currChance + questsList[i].chance)
            {
                quest = questsList[i].questPoint;
                break;
            }

            currChance += questsList[i].chance;
        }

        return quest;
    }

    [System.Serializable]
    public class QuestChance
    {
        public QuestPoint questPoint;
        public float chance;
    }
}
