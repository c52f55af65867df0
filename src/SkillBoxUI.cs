/*
 * Drives one skill slot in the skill window. ResetInfo fills the slot's text and icon from
 * currSkill, or the empty state, and ShowPanel switches between the buy and info panels.
 * OpenChangeWindow registers this box with the SkillWindowUI singleton before opening it. BuySkill
 * spends learnCost to raise the player's skill slot cap and then calls ResetSkillsBoxUI on the
 * window.
 */
using UnityEngine;
using UnityEngine.UI;
using static SkillWindowUI;

public class SkillBoxUI : MonoBehaviour
{
    public Skill currSkill;
    public Image skillIcon;
    public Text skillInfo;
    public Text skillName;
    public Text skillUpgradeCost;

    public GameObject BuyPanel;
    public GameObject InfoPanel;

    public int learnCost;
    public int skillNumID;
    public Sprite emptySkillIcon;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// An empty slot shows placeholder text, an icon and no name.
    /// </summary>
    public void ResetInfo()
    {
        if(currSkill == null)
        {
            ShowPanel(true);
            skillName.text = "";
            skillInfo.text = "Пустая ячейка умения";
            skillIcon.sprite = emptySkillIcon;
        } else
        {
            ShowPanel(true);
            skillName.text = currSkill.skillInfoName;
            // The info text has three lines: description, level and mana cost.
            skillInfo.text = currSkill.skillInfo + "\n" + "Level "  + currSkill.level + "\n" + "Mana cost: " + currSkill.manaCost;
            skillIcon.sprite = currSkill.skillIcon;

        }
    }

    /// <summary>
    /// Passing true shows the info panel and false shows the buy panel; exactly one of the two is
    /// active afterwards.
    /// </summary>
    public void ShowPanel(bool showInfo)
    {
        if (!showInfo)
        {
            BuyPanel.SetActive(true);
            InfoPanel.SetActive(false);
        } else
        {
            BuyPanel.SetActive(false);
            InfoPanel.SetActive(true);
        }
    }

    public void OpenChangeWindow()
    {
        SkillWindowUI.instance.currSkillBox = this;
        SkillWindowUI.instance.OpenAll(true);
    }

    public void BuySkill()
    {
       // Buying stops once maxSkills reaches 5, and failed checks spend nothing.
       if(PlayerStats.instance.playerChar.maxSkills < 5)
        {
            if (PlayerStats.instance.money >= learnCost)
            {
                PlayerStats.instance.SpendMoney(learnCost);
                PlayerStats.instance.playerChar.maxSkills++;
            }
        }

        // Called whether or not a purchase happened.
        SkillWindowUI.instance.ResetSkillsBoxUI();
    }
}
