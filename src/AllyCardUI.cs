/*
 * Displays one hero or enemy as a card showing level, power, icon, rarity and stars, and reacts to
 * a click based on the screen that created it. A LoadInfo overload stores the source and the
 * select mode, then calls Refresh. Enemy cards always use PrepareBattle. Select acts only for hero
 * cards: it marks the current hero, adds the hero to the battle team, or picks a hero for
 * evolution.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AllyCardUI : MonoBehaviour
{

    public Ally currAlly;
    public Enemy currEnemy;

    public Text levelInfo;
    public Text powerInfo;
    public Text rareRank;
    public Image icon;
    public List<Sprite> rareBack;
    public List<Color> rareColor;
    public List<string> rareText;
    public List<GameObject> stars;
    public Image rareBackground;
    public Image selectedOutline;

    public Image upInfo;

    public SelectType selectType;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public enum SelectType
    {
        Inventory,
        PrepareBattle,
        Evolution
    }

    public void LoadInfo(Ally newAlly, SelectType newType)
    {
        currAlly = newAlly;
        selectType = newType;
        Refresh();
    }

    public void LoadInfo(Enemy newEnemy)
    {
        currEnemy = newEnemy;
        selectType = SelectType.PrepareBattle;
        Refresh();
    }
    public void Refresh()
    {
        // Every star is hidden first, so a reused card never keeps stars from a hero with more of
        // them.
        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].SetActive(false);
        }

        if (currAlly != null)
        {
            // Stats are recomputed first, so the power shown matches the current equipment.
            currAlly.CheckItemStats();
            levelInfo.text = currAlly.level.ToString();
            powerInfo.text = "Power: " + currAlly.power.ToString();
            icon.sprite = currAlly.icon;
            // rare indexes rareBack, rareColor and rareText, so each list needs an entry for every
            // rarity value.
            rareBackground.sprite = rareBack[currAlly.rare];

            if (currAlly != PlayerStats.instance.playerChar)
            {
                rareRank.GetComponent<Outline>().effectColor = rareColor[currAlly.rare];
                rareRank.text = rareText[currAlly.rare];
                upInfo.gameObject.SetActive(true);
                // stars must not exceed the number of star objects.
                for (int i = 0; i < currAlly.stars; i++)
                {
                    stars[i].SetActive(true);
                }
            }
            else
            {
                rareRank.text = "";
                upInfo.gameObject.SetActive(false);
            }
        }

        // If both an ally and an enemy are set, the enemy's values are written last and are the
        // ones shown.
        if (currEnemy != null)
        {
            levelInfo.text = currEnemy.level.ToString(); 
            powerInfo.text = "Power: " + currEnemy.power.ToString();
            icon.sprite = currEnemy.icon;
        }
    }

    public void Unselect()
    {
        // White means unselected; Select sets red for the chosen hero in the Inventory mode.
        selectedOutline.color = Color.white;
    }
    public void Select()
    {
        // Enemy-only cards do nothing when selected.
        if (currAlly != null)
        {
            switch (selectType)
            {
                case SelectType.Inventory:
                    UIController.instance.RefreshAllies();
                    PlayerStats.instance.currAlly = currAlly;
                    selectedOutline.color = Color.red;
                    if (currAlly != null && currAlly != PlayerStats.instance.playerChar)
                    {
                        TutorialController.instance.ShowFirstTutorial("AllyTutorial");
                    }
                    UIController.instance.GetPlayerStats();
                    break;
                case SelectType.PrepareBattle:
                    // The team is changed before the battle reloads it, so the reload includes the
                    // newly added hero.
                    PlayerStats.instance.AddTeamAlly(currAlly);
                    Battle.instance.ReloadTeam();
                    break;
                case SelectType.Evolution:
                    UIController.instance.SelectFoodAlly(currAlly);
                    break;
            }
        }
    }

}
