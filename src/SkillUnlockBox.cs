/*
 * Represents one entry in the list of all skills, with its unlock state, level gate and per-level
 * price. Refresh lays out the buttons for three states: player level too low, unlocked, or locked
 * and purchasable. ChangeCost shows the price for the skill's current level next to the player's
 * matching soul stock. BuySkill spends that currency, sets unlocked, refreshes every box through
 * SkillWindowUI and saves. SelectSkill equips a copy of the skill into the slot currently chosen
 * in SkillWindowUI. SkillWindowUI persists the unlocked flag under skillUnlockID.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class SkillUnlockBox : MonoBehaviour
{
    public Image skillIcon;
    public Text skillName;
    public Text skillInfo;
    public Image costIcon;
    public Text costText;
    public bool unlocked;
    public string skillUnlockID;
    public int needLvl;
    public Skill currSkill;
    public Button selectSkill;
    public Button upgrade;
    public Text upgradeText;
    public Text selectText;
    /// <summary>
    /// Price of one step. costList is indexed by the skill's level, so entry 0 is the price at
    /// level 0, and a level at or past the list's end has no price.
    /// </summary>
    [System.Serializable]
    public class SkillCost
    {
        public enum CostType { small, mid , big }
        public int cost;
        public CostType currencyType;
        public Sprite costIcon;
    }
    public List<SkillCost> costList;

	// Use this for initialization
	void Start ()
    {
     
	}
	
	// Update is called once per frame
	void Update ()
    {
      
	}

    /// <summary>
    /// ChangeCost runs first so that the too-low-level and unlocked branches can blank the cost
    /// text it writes.
    /// </summary>
    public void Refresh()
    {
        ChangeCost();

        if(needLvl > PlayerStats.instance.playerChar.level)
        {
            selectSkill.interactable = false;
            selectText.text = "Требуется "+ needLvl + " уровень";
            upgrade.gameObject.SetActive(false);
            costIcon.gameObject.SetActive(false);
            costText.text = "";
        }
        else
        {
            selectSkill.interactable = true;
            if (unlocked)
            {
                selectText.text = "Использовать";
                upgrade.gameObject.SetActive(false);
                costIcon.gameObject.SetActive(false);
                costText.text = "";
            }
            else
            {
                // At the required level but still locked: selection is disabled and the upgrade
                // button is offered with its price instead.
                selectSkill.interactable = false;
                selectText.text = "Заблокировано";
                upgradeText.text = "Изучить";
                upgrade.gameObject.SetActive(true);
                costIcon.gameObject.SetActive(true);

            }
        }

        skillIcon.sprite = currSkill.skillIcon;
        // The mana requirement is appended only for skills that cost mana.
        if (currSkill.manaCost > 0)
        {
            skillInfo.text = currSkill.skillInfo + "\nНеобходимо маны: " + currSkill.manaCost;
        }
        else
        {
            skillInfo.text = currSkill.skillInfo;
        }
        // The level suffix shows only from level 1; for example, level 2 appends " lvl2" to the
        // name.
        if (currSkill.level > 0)
        {
            skillName.text = currSkill.skillInfoName + " lvl" + currSkill.level;
        }
        else
        {
            skillName.text = currSkill.skillInfoName;
        }
    }

    /// <summary>
    /// Each currency branch shows "cost(owned)". For example, 30(12) means 30 is needed and 12 are
    /// held; it is red because cost exceeds stock, otherwise white. When the level is past the
    /// list, the previous text and color are left unchanged.
    /// </summary>
    public void ChangeCost()
    {
        if (currSkill.level < costList.Count)
        {
            costIcon.sprite = costList[currSkill.level].costIcon;
            switch (costList[currSkill.level].currencyType)
            {
                case SkillCost.CostType.small:
                    costText.text = costList[currSkill.level].cost + "(" + Inventory.instance.skillSmallSouls + ")";
                    if (costList[currSkill.level].cost > Inventory.instance.skillSmallSouls)
                    {
                        costText.color = Color.red;
                    }
                    else { costText.color = Color.white; }
                    break;
                case SkillCost.CostType.mid:
                    costText.text = costList[currSkill.level].cost + "(" + Inventory.instance.skillMidSouls + ")";
                    if (costList[currSkill.level].cost > Inventory.instance.skillMidSouls)
                    {
                        costText.color = Color.red;
                    }
                    else { costText.color = Color.white; }
                    break;
                case SkillCost.CostType.big:
                    costText.text = costList[currSkill.level].cost + "(" + Inventory.instance.skillBigSouls + ")";
                    if (costList[currSkill.level].cost > Inventory.instance.skillBigSouls)
                    {
                        costText.color = Color.red;
                    }
                    else { costText.color = Color.white; }
                    break;
            }
        }
    }

    /// <summary>
    /// Does nothing for a locked skill. Equipped slots are checked by skillName, so the same skill
    /// is not equipped twice. The skill is cloned with Instantiate before learning, so the player
    /// gets its own copy rather than the one held by this box.
    /// </summary>
    public void SelectSkill()
    {
        if(unlocked)
        {
            if(!SkillWindowUI.instance.FindSkill(currSkill))
            {
               if(SkillWindowUI.instance.currSkillBox.currSkill == null)
               {
                    Skill newSkill = Instantiate(currSkill);
                    PlayerStats.instance.playerChar.LearnSkill(newSkill);
                }
               else
               {
                    // If the chosen slot already holds a skill, that skill is deleted from the
                    // player before the clone is learned.
                    PlayerStats.instance.playerChar.DeleteSkill(SkillWindowUI.instance.currSkillBox.currSkill);

                    Skill newSkill = Instantiate(currSkill);
                    PlayerStats.instance.playerChar.LearnSkill(newSkill);
               }
               InfoMessageUI.instance.NewMessage("Умение добавлено!");
               PlayerStats.instance.SaveGame();
            }
            else
            {
                InfoMessageUI.instance.NewMessage("Умение уже изучено!");
            }
            // Whether the skill was added or already known, the view returns to the player's skill
            // window and the slots are redrawn.
            SkillWindowUI.instance.OpenAll(false);
            SkillWindowUI.instance.ResetSkillsBoxUI();
        }
    }

    /// <summary>
    /// Each branch compares the stock of the currency named for the current level with its cost. On
    /// success it deducts the cost, unlocks, refreshes every box, saves and returns. Otherwise it
    /// only shows a message naming the missing currency.
    /// </summary>
    public void BuySkill()
    {
        if (currSkill.level < costList.Count)
        {
            switch (costList[currSkill.level].currencyType)
            {
                case SkillCost.CostType.small:
                    if (Inventory.instance.skillSmallSouls >= costList[currSkill.level].cost)
                    {
                        Inventory.instance.skillSmallSouls -= costList[currSkill.level].cost;
                        InfoMessageUI.instance.NewMessage("Умение разблокировано!");
                        unlocked = true;
                        SkillWindowUI.instance.RefreshAllSkillUnlock();
                        PlayerStats.instance.SaveGame();
                        return;
                    }
                    else
                    {
                        InfoMessageUI.instance.NewMessage("Недостаточно незавершенной энергии!");
                        return;
                    }
                case SkillCost.CostType.mid:
                    if (Inventory.instance.skillMidSouls >= costList[currSkill.level].cost)
                    {
                        Inventory.instance.skillMidSouls -= costList[currSkill.level].cost;
                        InfoMessageUI.instance.NewMessage("Умение разблокировано!");
                        unlocked = true;
                        SkillWindowUI.instance.RefreshAllSkillUnlock();
                        PlayerStats.instance.SaveGame();
                        return;
                    }
                    else
                    {
                        InfoMessageUI.instance.NewMessage("Недостаточно стабильной энергии!");
                        return;
                    }
                case SkillCost.CostType.big:
                    if (Inventory.instance.skillBigSouls >= costList[currSkill.level].cost)
                    {
                        Inventory.instance.skillBigSouls -= costList[currSkill.level].cost;
                        InfoMessageUI.instance.NewMessage("Умение разблокировано!");
                        unlocked = true;
                        SkillWindowUI.instance.RefreshAllSkillUnlock();
                        PlayerStats.instance.SaveGame();
                        return;
                    }
                    else
                    {
                        InfoMessageUI.instance.NewMessage("Недостаточно высшей энергии!");
                        return;
                    }
            }
        }
        else
        {
            InfoMessageUI.instance.NewMessage("Максимальный уровень навыка");
        }
    }

    public void OpenUpgradeWindow()
    {
        SkillWindowUI.instance.OpenSkillUpgradeWindow(this);
    }

    /// <summary>
    /// Run from the component's context menu in the editor. It copies the skill name into
    /// skillUnlockID, the save key, and renames the object; for example, skill "Fire" with needLvl
    /// 5 becomes "SkillFirelvl5".
    /// </summary>
    [ContextMenu("GetID")]
    void GetID()
    {
        skillUnlockID = currSkill.skillName;
        name = "Skill" + currSkill.skillName + "lvl" + needLvl;
    }
}
