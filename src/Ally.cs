/*
 * Holds a hero's stats, equipment, skills and battle triggers; the player character uses the same
 * component. CheckItemStats recomputes every derived stat from level, rarity, stars and the summed
 * item bonuses, with one formula set for PlayerStats.playerChar and another for allies. EquipItem
 * and UnEquipItem move items between the Inventory and the weapon, armor and accessory slots. They
 * then recompute stats, save and re-sort the allies, in that order. AttackTriggers and
 * DamageTriggers roll the trigger statuses during battle and attach statuses to one of the two
 * BattleHero sides.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Ally : MonoBehaviour
{

    public Sprite icon;
    public Sprite charIcon;
    public string funName;
    public string allyName;
    public string info;

    public int power;
    public int rare;
    public int level;
    public int exp;
    public int expMax;
    public int synergy;
    public int stars;

    public float hp;
    public float hpMax;
    public float mana;
    public float manaMax;
    public float attack;
    public float defence;
    public float speed;
    public float critChance;
    public float critDamage;
    public float hpRegen;
    public float manaRegen;
    /// <summary>
    /// These base values are read only by the non-player branch of CheckItemStats.
    /// </summary>
    [Header("Only ally stats")]
    public float hpMaxAlly;
    public float attackAlly;
    public float defenceAlly;
    public float speedAlly;
    public float critChanceAlly;
    public float critDamageAlly;
    public float hpRegenAlly;

    /// <summary>
    /// Overwritten by CheckItemStats for allies, so edits here do not last.
    /// </summary>
    public int allyCost;
    public string allyStory;
    public string skillInfo;
    public string passiveInfo;

    /// <summary>
    /// Accessory slot limit. When all slots are full, equipping replaces the accessory at index 0.
    /// </summary>
    public int maxAdditional = 4;
    public Item weapon;
    public Item armor;

    public List<Item> additionalItems;

    public GameObject attackEffect;

    public List<Skill> skills;
    public int maxSkills;

    public List<TriggerStatus> triggerStatuses;

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void AddExp(int expCount)
    {
        exp = exp + expCount;
    }

    public void EquipItem(Item newItem)
    {
        bool isCorrect = false;
        // Level requirement is tech*5-5. Tech 1 needs level 0 and tech 3 needs level 10. Failing
        // it only shows a message.
        if (newItem.tech * 5 - 5 <= level)
        {
            switch (newItem.itemType)
            {
                case Item.ItemType.Armor:
                    if (armor == null)
                    {
                        armor = newItem;
                        isCorrect = true;
                    }
                    else
                    {
                        // The item already in the slot goes back to the inventory and is marked
                        // unequipped before the new one takes its place.
                        Inventory.instance.PutItem(armor);
                        armor.isEquip = false;
                        armor = newItem;
                        isCorrect = true;
                    }
                    break;
                case Item.ItemType.Weapon:
                    if (weapon == null)
                    {
                        weapon= newItem;
                        isCorrect = true;
                    }
                    else
                    {
                        Inventory.instance.PutItem(weapon);
                        weapon.isEquip = false;
                        weapon = newItem;
                        isCorrect = true;
                    }
                    break;
                case Item.ItemType.Accessory:
                    if (additionalItems.Count < maxAdditional)
                    {
                        additionalItems.Add(newItem);
                        isCorrect = true;
                        Debug.Log("EQUIP ADD");
                    }
                    else
                    {
                        // Only the first accessory is swapped out; the others keep their slots.
                        Inventory.instance.PutItem(additionalItems[0]);
                        additionalItems[0].isEquip = false;
                        additionalItems[0] = newItem;
                        isCorrect = true;
                    }
                    break;
                default:
                    break;
            }

            if (isCorrect)
            {
                // The new item is reparented to this hero, taken out of the inventory and flagged
                // as equipped.
                newItem.transform.parent = transform;
                Inventory.instance.RemoveItem(newItem);
                newItem.isEquip = true;

                if (newItem.itemType != Item.ItemType.Accessory)
                {
                    newItem.name = ("player" + newItem.itemType);
                }
                else
                {
                    // Accessories are named by their slot index, so a replacement at index 0 gets
                    // the suffix 0.
                    for (int i = 0; i < additionalItems.Count; i++)
                    {
                        if (newItem == additionalItems[i])
                        {
                            newItem.name = ("player" + newItem.itemType + i);
                        }
                    }
                }
                // Stats are recomputed before saving, so the save and the sort see the new values.
                CheckItemStats();
                PlayerStats.instance.SaveGame();
                PlayerStats.instance.AllySort();
            }

        }
        else
        {
            InfoMessageUI.instance.NewMessage("Недостаточный уровень!");
        }

    }

    /// <summary>
    /// The armor and weapon cases return the item currently in the slot to the inventory. The
    /// accessory case returns the passed item and renumbers the rest.
    /// </summary>
    public void UnEquipItem(Item item)
    {
        switch (item.itemType)
        {
            case Item.ItemType.Armor:
                Inventory.instance.PutItem(armor);
                armor = null;
                break;
            case Item.ItemType.Weapon:
                Inventory.instance.PutItem(weapon);
                weapon = null;
                break;
            case Item.ItemType.Accessory:
                Inventory.instance.PutItem(item);
                additionalItems.Remove(item);
                // The accessories left are renamed by their new positions.
                for (int i = 0; i < additionalItems.Count; i++)
                {
                    additionalItems[i].name = ("player" + item.itemType + i);
                }
                break;
            default:
                break;
        }
        CheckItemStats();
        item.isEquip = false;
        PlayerStats.instance.SaveGame();
        PlayerStats.instance.AllySort();
    }

    public void CheckItemStats()
    {
        // Each total is the sum of the weapon, armor and all accessories for one stat. An empty
        // slot adds 0.
        float needHp = AddWeaponStat(Item.Stat.StatName.Hp) + AddArmorStat(Item.Stat.StatName.Hp) + AddAdditionalItemsStats(Item.Stat.StatName.Hp);
        float needDef = AddWeaponStat(Item.Stat.StatName.Defence) + AddArmorStat(Item.Stat.StatName.Defence) + AddAdditionalItemsStats(Item.Stat.StatName.Defence);
        float needAtt = AddWeaponStat(Item.Stat.StatName.Attack) + AddArmorStat(Item.Stat.StatName.Attack) + AddAdditionalItemsStats(Item.Stat.StatName.Attack);
        float needMana = AddWeaponStat(Item.Stat.StatName.Mana) + AddArmorStat(Item.Stat.StatName.Mana) + AddAdditionalItemsStats(Item.Stat.StatName.Mana);
        float needSpeed = AddWeaponStat(Item.Stat.StatName.Speed) + AddArmorStat(Item.Stat.StatName.Speed) + AddAdditionalItemsStats(Item.Stat.StatName.Speed);
        float needCrit = AddWeaponStat(Item.Stat.StatName.Crit) + AddArmorStat(Item.Stat.StatName.Crit) + AddAdditionalItemsStats(Item.Stat.StatName.Crit);
        float needCD = AddWeaponStat(Item.Stat.StatName.CritDamage) + AddArmorStat(Item.Stat.StatName.CritDamage) + AddAdditionalItemsStats(Item.Stat.StatName.CritDamage);
        float needHpReg = AddWeaponStat(Item.Stat.StatName.HpRegen) + AddArmorStat(Item.Stat.StatName.HpRegen) + AddAdditionalItemsStats(Item.Stat.StatName.HpRegen);
        float needManaReg = AddWeaponStat(Item.Stat.StatName.ManaRegen) + AddArmorStat(Item.Stat.StatName.ManaRegen) + AddAdditionalItemsStats(Item.Stat.StatName.ManaRegen);

        if (this == PlayerStats.instance.playerChar)
        {
            // Flat totals grow with the square of (level-1), then percent bonuses multiply them.
            // Example: level 3 with no items gives hpMax 120, defence 8, attack 11 and manaMax 9.
            // A 10% HpPercent bonus makes hpMax ceil(132) = 132.
            hpMax = Mathf.Ceil((100 + 5 * (level - 1) * (level - 1) + needHp) * (1 + ((AddWeaponStat(Item.Stat.StatName.HpPercent) + AddArmorStat(Item.Stat.StatName.HpPercent) + AddAdditionalItemsStats(Item.Stat.StatName.HpPercent)) / 100)));
            defence = Mathf.Ceil((6f + 0.5f * (level - 1) * (level - 1) + needDef) * (1 + ((AddWeaponStat(Item.Stat.StatName.DefencePercent) + AddArmorStat(Item.Stat.StatName.DefencePercent) + AddAdditionalItemsStats(Item.Stat.StatName.DefencePercent)) / 100)));
            attack = Mathf.Ceil((7 + (level - 1) * (level - 1) + needAtt) * (1 + ((AddWeaponStat(Item.Stat.StatName.AttackPercent)+ AddArmorStat(Item.Stat.StatName.AttackPercent) + AddAdditionalItemsStats(Item.Stat.StatName.AttackPercent)) / 100)));
            manaMax = Mathf.Ceil((5 + 2 * (level - 1) + needMana) * (1 + ((AddWeaponStat(Item.Stat.StatName.ManaPercent) + AddArmorStat(Item.Stat.StatName.ManaPercent) + AddAdditionalItemsStats(Item.Stat.StatName.ManaPercent)) / 100)));
            hpRegen = Mathf.Ceil(1f + needHpReg);
            manaRegen = Mathf.Ceil(1 + needManaReg);
            speed = 100 + Mathf.Ceil(needSpeed);
            critChance = 5 + Mathf.Ceil(needCrit);
            critDamage= 25 + Mathf.Ceil(needCD);
            // Energy cap grows by 2 per level above 1; level 3 gives 34.
            PlayerStats.instance.energyMax = (30 + (2 * (level - 1)));
            // Current hp is clamped down when the maximum falls, for example after unequipping.
            if(hp > hpMax)
            {
                hp = hpMax;
            }
            UIController.instance.ChangeHp(hp, hpMax);
            UIController.instance.ChangeMana(mana, manaMax);
        }
        else
        {
            // Stars multiply both the base and the level growth by 1+0.2*stars, and rarity scales
            // the growth. Example: hpMaxAlly 100, stars 1, rare 2, level 3, no items: 100*1.2 +
            // 2*4*2*1.2 = 139.2, ceil 140.
            hpMax = Mathf.Ceil((hpMaxAlly * (stars * 0.2f + 1) + 2 * (level - 1) * (level - 1) * rare * (stars * 0.2f + 1) + needHp) * (1 + (AddWeaponStat(Item.Stat.StatName.HpPercent) + AddArmorStat(Item.Stat.StatName.HpPercent) + AddAdditionalItemsStats(Item.Stat.StatName.HpPercent)) / 100));
            defence = Mathf.Ceil((defenceAlly * (stars * 0.2f + 1) + 0.25f * (level - 1) * (level - 1) * rare * (stars * 0.2f + 1) + needDef) * (1 + (AddWeaponStat(Item.Stat.StatName.DefencePercent) + AddArmorStat(Item.Stat.StatName.DefencePercent) + AddAdditionalItemsStats(Item.Stat.StatName.DefencePercent)) / 100));
            attack = Mathf.Ceil((attackAlly * (stars * 0.2f + 1) + 0.5f * (level - 1) * (level - 1) * rare * (stars * 0.2f + 1) + needAtt) * (1 + (AddWeaponStat(Item.Stat.StatName.AttackPercent) + AddArmorStat(Item.Stat.StatName.AttackPercent) + AddAdditionalItemsStats(Item.Stat.StatName.AttackPercent)) / 100));
            // Allies have no mana pool or mana regeneration.
            manaMax = 0;
            hpRegen = Mathf.Ceil(hpRegenAlly + needHpReg);
            manaRegen = 0;
            speed = speedAlly + Mathf.Ceil(needSpeed);
            critChance = critChanceAlly + Mathf.Ceil(needCrit);
            critDamage = critDamageAlly + Mathf.Ceil(needCD);
            // level / 5 is integer division, so it rounds down. Example: rare 2, stars 1, level 12
            // gives 1 + 5*2 + 2 = 13.
            allyCost = (1 + ((rare *rare+1) * (stars * stars+1) + level / 5));
            if (hp > hpMax)
            {
                hp = hpMax;
            }
        }

        // Power is a weighted stat sum divided by 10 and rounded up. Attack counts twice, the
        // second time scaled by crit. Example: critChance 5 and critDamage 25 give a factor of
        // 1.1*1.5 = 1.65.
        power = Mathf.CeilToInt(((hpMax * 1 + defence * 3 + attack * 2 + manaMax * 5 + hpRegen * 5+ manaRegen * 10 +speed*10 + attack * (1 + (critDamage / 100 * 2)) * (1 + (critChance / 100 * 2))) / 10));
    }

    public void LearnSkill(Skill newSkill)
    {
        // At most five skills, whatever maxSkills holds. A skill offered beyond that is neither
        // added nor reparented.
        if (skills.Count < 5)
        {
            skills.Add(newSkill);
            newSkill.transform.parent = transform;
        }
    }

    public void DeleteSkill(Skill delSkill)
    {
        for(int i = 0; i < skills.Count; i++)
        {
            skills.Remove(delSkill);
            Destroy(delSkill.gameObject);
        }
    }

    /// <summary>
    /// Returns 0 when there are no accessories.
    /// </summary>
    public float AddAdditionalItemsStats(Item.Stat.StatName statName)
    {
        float count = 0;
        for (int i = 0; i < additionalItems.Count; i++)
        {
            count += additionalItems[i].GetStat(statName);
        }
        return count;
    }

    public float AddWeaponStat(Item.Stat.StatName statName)
    {
        if (weapon != null)
        {
            return weapon.GetStat(statName);
        }
        else
        {
            return 0;
        }
    }


    public float AddArmorStat(Item.Stat.StatName statName)
    {
        if (armor != null)
        {
            return armor.GetStat(statName);
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// The mana and mana regeneration lines appear only for the player character, whose manaMax is
    /// nonzero.
    /// </summary>
    public string GetAllInfo()
    {
        string allInfo = "";
        allInfo += "Здоровье: " + Mathf.Ceil(hp) +  "/" + hpMax + "\n";
        if (this == PlayerStats.instance.playerChar)
        {
            allInfo += "Мана: " + manaMax + "\n";
        }
        allInfo += "Защита: " + defence + "\n";
        allInfo += "Атака: " + attack + "\n";
        allInfo += "Скорость: " + speed + "\n";
        allInfo += "Шанс крит. удара: " + critChance + "%\n";
        allInfo += "Крит. урон: " + critDamage + "%\n";
        allInfo += "Реген. здоровья: " + hpRegen + "\n";
        if (this == PlayerStats.instance.playerChar)
        {
            allInfo += "Реген. маны: " + manaRegen + "\n";
        }
        return allInfo;
    }

    public void AttackTriggers(Battle.BattleHero attacker, Battle.BattleHero target)
    {
        for(int i = 0; i < triggerStatuses.Count; i++)
        {
            // The integer Random.Range returns 0 to 99, so chance 30 fires 30% of the time, chance
            // 0 never fires and chance 100 always fires.
            if (triggerStatuses[i].triggerType == TriggerStatus.TriggerType.Attack && triggerStatuses[i].chance > Random.Range(0, 100))
            {
                // On attack, negative statuses go to the target and positive ones to the attacker.
                if (triggerStatuses[i].isNegative)
                {
                    target.AddStatuses(new List<Battle.BattleStatus> { new Battle.BattleStatus(triggerStatuses[i].addedStatus.type, triggerStatuses[i].addedStatus.lifeTime, triggerStatuses[i].addedStatus.count, triggerStatuses[i].isNegative) });
                }
                else
                {
                    attacker.AddStatuses(new List<Battle.BattleStatus> { new Battle.BattleStatus(triggerStatuses[i].addedStatus.type, triggerStatuses[i].addedStatus.lifeTime, triggerStatuses[i].addedStatus.count, triggerStatuses[i].isNegative) });
                }
            }
        }
    }

    public void DamageTriggers(Battle.BattleHero attacker, Battle.BattleHero target)
    {
        for (int i = 0; i < triggerStatuses.Count; i++)
        {
            if (triggerStatuses[i].triggerType == TriggerStatus.TriggerType.Defence && triggerStatuses[i].chance > Random.Range(0,100))
            {
                // On the damage side it is reversed: negative statuses go to the attacker and
                // positive ones to the target.
                if (triggerStatuses[i].isNegative)
                {
                    attacker.AddStatuses(new List<Battle.BattleStatus> { new Battle.BattleStatus(triggerStatuses[i].addedStatus.type, triggerStatuses[i].addedStatus.lifeTime, triggerStatuses[i].addedStatus.count, triggerStatuses[i].isNegative) });
                }
                else
                {
                    target.AddStatuses(new List<Battle.BattleStatus> { new Battle.BattleStatus(triggerStatuses[i].addedStatus.type, triggerStatuses[i].addedStatus.lifeTime, triggerStatuses[i].addedStatus.count, triggerStatuses[i].isNegative) });
                }
            }
        }
    }

    /// <summary>
    /// skillNum is an index into skills and must be below skills.Count.
    /// </summary>
    public void UseSkill(int skillNum, Battle.BattleHero currBattleHero)
    {
        skills[skillNum].UseSkill(currBattleHero);
    }

    public void ReloadAllSkills()
    {
        for(int i = 0; i < skills.Count; i++)
        {
            // Only passive skills start reloading here.
            if(skills[i].skillType == Skill.SkillType.Passive)
               skills[i].StartReloadSkill();
        }
    }

    [System.Serializable]
    public class TriggerStatus
    {
        /// <summary>
        /// Only Attack and Defence are checked by the trigger methods in this class.
        /// </summary>
        public enum TriggerType
        {
            Attack,
            Defence,
            Dead,
            Show
        }

        public Battle.BattleStatus addedStatus;
        public bool isNegative;

        public TriggerType triggerType;
        [Range(0, 100)]
        public float chance;
    }
}
