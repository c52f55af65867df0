/*
 * Singleton that owns the skill screen: the player's equipped slots (skillBoxUIs), the list of all
 * unlockable skills (skillUnlockBoxUI) and the upgrade popup. ResetSkillsBoxUI copies the player's
 * skills into the slots, and FindSkill checks by name whether a skill is equipped. SearchSkill
 * uses FindSkill to draw a random unequipped skill by weight from skillChances. The unlock boxes'
 * flags are written to and read from PlayerPrefs, keyed by each box's skillUnlockID, and loading
 * refreshes every box.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SkillWindowUI : MonoBehaviour
{
    public static SkillWindowUI instance;
    public List<SkillBoxUI> skillBoxUIs;
    public List<SkillUnlockBox> skillUnlockBoxUI;
    public SkillBoxUI currSkillBox;
    public GameObject playerSkillsWindow;
    public GameObject allSkillsWindow;
    public GameObject upgradeWindow;
    public Image skillIcon;
    public Image currencyIcon;
    public Text upgradeInfo;
    public Text upgradeCost;
    
    [System.Serializable]
    public class SkillChance
    {
        public Skill skill;
        public float chance;
    }
    public List<SkillChance> skillChances;

    /// <summary>
    /// Set in Awake so other objects can reach the window through instance from their Start onward.
    /// </summary>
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

    /// <summary>
    /// Slots beyond maxSkills are left untouched. A slot within maxSkills but past the player's
    /// skill count keeps whatever currSkill it already had before ResetInfo.
    /// </summary>
    public void ResetSkillsBoxUI()
    {
        for (int i = 0; i < skillBoxUIs.Count; i++)
        {
            skillBoxUIs[i].skillNumID = i;
            if(PlayerStats.instance.playerChar.maxSkills > i)
            {
                if (PlayerStats.instance.playerChar.skills.Count > i)
                {
                    skillBoxUIs[i].currSkill = PlayerStats.instance.playerChar.skills[i];
                }
                skillBoxUIs[i].ResetInfo();
            }
        }
    }

    /// <summary>
    /// Matches by skillName rather than by reference, so a cloned skill still counts as equipped.
    /// </summary>
    public bool FindSkill(Skill findSkill)
    {
        bool find = false;
        for (int i = 0; i < skillBoxUIs.Count; i++)
        {
            if(skillBoxUIs[i].currSkill != null)
            {
                if (skillBoxUIs[i].currSkill.skillName == findSkill.skillName)
                {
                    find = true;
                    break;
                }
            }
          
        }
        return find;
    }

  
    /// <summary>
    /// Returns null when every weighted entry is already equipped. Otherwise it keeps rolling until
    /// it lands on a skill not found in the slots; zero-weight entries are never chosen.
    /// </summary>
    public Skill SearchSkill()
    {
        Skill newSkill = null;
        // With every weighted skill already equipped there is nothing to pick.
        if (skillChances.TrueForAll(chance => chance.chance <= 0 || FindSkill(chance.skill)))
        {
            return null;
        }
        do
        {
            float chanceAll = 0;
            float roll = 0;
            float currChance = 0;

            // The weights are summed to set the upper bound of the roll.
            for (int i = 0; i < skillChances.Count; i++)
            {
                chanceAll += skillChances[i].chance;
            }
            // With weights 1, 3 and roll 2.5, the first range (0,1] fails and the second (1,4]
            // matches; a roll of exactly 0 goes to the first skill with a weight.
            roll = Random.Range(0, chanceAll);
            for (int i = 0; i < skillChances.Count; i++)
            {
                if (skillChances[i].chance > 0 && roll <= (currChance + skillChances[i].chance))
                {
                    newSkill = skillChances[i].skill;
                    break;
                }
                currChance += skillChances[i].chance;
            }
        } while (FindSkill(newSkill));

        return newSkill;
    }

    /// <summary>
    /// Passing true shows all skills and refreshes their boxes; passing false returns to the
    /// player's own skills.
    /// </summary>
    public void OpenAll(bool isAllWindow)
    {
        if(isAllWindow)
        {
            allSkillsWindow.SetActive(true);
            RefreshAllSkillUnlock();
            playerSkillsWindow.SetActive(false);
        }
        else
        {
            playerSkillsWindow.SetActive(true);
            allSkillsWindow.SetActive(false);
        }
    }

    public void RefreshAllSkillUnlock()
    {
        for (int i = 0; i < skillUnlockBoxUI.Count; i++)
        {
            skillUnlockBoxUI[i].Refresh();
        }
    }

    /// <summary>
    /// Stores 1 or 0 under "unId" plus each box's ID, so boxes sharing an ID overwrite each other.
    /// </summary>
    public void SaveSkills()
    {
        for (int i = 0; i < skillUnlockBoxUI.Count; i++)
        {
            PlayerPrefs.SetInt("unId" + skillUnlockBoxUI[i].skillUnlockID, System.Convert.ToInt32(skillUnlockBoxUI[i].unlocked));
        }

    }

    /// <summary>
    /// A missing key reads as 0, so a skill that was never saved loads as locked.
    /// </summary>
    public void LoadSkills()
    {
        for (int i = 0; i < skillUnlockBoxUI.Count; i++)
        {
            skillUnlockBoxUI[i].unlocked = System.Convert.ToBoolean(PlayerPrefs.GetInt("unId" + skillUnlockBoxUI[i].skillUnlockID));
        }

        RefreshAllSkillUnlock();
    }

    /// <summary>
    /// This overload searches the unlock boxes by ID instead of the equipped slots, and returns the
    /// first match or null.
    /// </summary>
    public SkillUnlockBox FindSkill(string skillName)
    {
        SkillUnlockBox findSkill = null;
        for (int i = 0; i < skillUnlockBoxUI.Count; i++)
        {
            if (skillUnlockBoxUI[i].skillUnlockID == skillName)
            {
                findSkill = skillUnlockBoxUI[i];
                break;
            }
        }
        return findSkill;
    }

    public void OpenSkillUpgradeWindow(SkillUnlockBox currSkillBox)
    {
        upgradeWindow.SetActive(true);
        Skill skill = currSkillBox.currSkill;
        skillIcon.sprite = skill.skillIcon;
        upgradeInfo.text = skill.skillInfoName + " lvl" + skill.level + "\n" + skill.skillInfo;
        // The cost list is indexed by the skill's level; past its end there is nothing to pay.
        if (skill.level < currSkillBox.costList.Count)
        {
            currencyIcon.sprite = currSkillBox.costList[skill.level].costIcon;
            upgradeCost.text = currSkillBox.costList[skill.level].cost.ToString();
        }
        else
        {
            upgradeCost.text = "";
        }
    }

    public void CloseUpgradeWindow()
    {
        upgradeWindow.SetActive(false);
    }

    /// <summary>
    /// Editor context-menu helper. It rebuilds skillUnlockBoxUI from the children of
    /// allSkillsWindow's first child, in hierarchy order; a child without the component adds a null
    /// entry.
    /// </summary>
    [ContextMenu("ChooseAllSkills")]
    void ChooseAllSkills()
    {
        skillUnlockBoxUI.Clear();
        for (int i = 0; i < allSkillsWindow.transform.GetChild(0).childCount; i++)
        {
            skillUnlockBoxUI.Add(allSkillsWindow.transform.GetChild(0).GetChild(i).GetComponent<SkillUnlockBox>());
        }

    }
}
