/*
 * Holds one equipment item's rarity, tier, level and stat rolls, and turns them into displayed
 * numbers, names, prices and saved values. Each stat keeps a random multiplier (mod), and
 * ReloadAllStats rebuilds its count from the base value that GetStatCount derives from tech, rare
 * and whether the stat is the main one. GenerateStats rolls a fresh item in this order: rarity,
 * main stat, one extra stat per rarity step, then price and a localized name. LoadItem and
 * SaveItem persist only level, tech, rare and each stat's type and mod, so counts are rebuilt
 * after loading. Upgrades spend player money, raise the level and add a stat every third level.
 */
using System.Collections.Generic;
using UnityEngine;

public class Item : MonoBehaviour
{
    public string itemName;
    public string generateType;
    public string rareName;
    public string statName;
    public string lastName;
    public string info;
    public string prefabName;
    public ItemType itemType;
    /// <summary>
    /// Rarity tier, 0 to 5 when rolled. It scales every base stat by 1 + 0.2 × rare, sets how many
    /// extra stats GenerateStats adds, and picks the name color.
    /// </summary>
    public int rare;
    /// <summary>
    /// Tier value that drives base stats, mostly quadratically, and the base price formula 15 ×
    /// (tech² + 1).
    /// </summary>
    public int tech;
    /// <summary>
    /// Bounds applied after a random rarity roll. minRare is checked last, so it wins if it is
    /// above maxRare.
    /// </summary>
    public int minRare;
    public int maxRare;
    public bool randomRare;
    public bool randomMain;
    /// <summary>
    /// Main stat. Its count grows with level, unlike the extra stats.
    /// </summary>
    public Stat mainStat;
    /// <summary>
    /// Extra stats. AddStat keeps at most four distinct entries and merges repeats by adding to
    /// mod. The list must exist before generation or loading, because its Count is read.
    /// </summary>
    public List<Stat> stats;
    public int power;
    public Sprite icon;
    /// <summary>
    /// Upgrade level, from 0 up to 12 through UpgradeLevel.
    /// </summary>
    public int level;
    public bool isEquip;
    /// <summary>
    /// Base price from tech. UpgradeLevel multiplies it to get the upgrade cost, and SellItem adds
    /// a rarity bonus.
    /// </summary>
    public int price;

    [System.Serializable]
    public class Stat
    {
        public StatName stat;
        /// <summary>
        /// Displayed value, derived from the base value and mod. It is not saved.
        /// </summary>
        public float count;
        /// <summary>
        /// Random multiplier rolled in 0.70–1.30 by CreateStat. Repeated rolls of the same extra
        /// stat add together, so it can exceed 1.30.
        /// </summary>
        public float mod;
        public enum StatName
        {
            Hp,
            Defence,
            Mana,
            Attack,
            Crit,
            CritDamage,
            Speed,
            HpPercent,
            DefencePercent,
            ManaPercent,
            AttackPercent,
            HpRegen,
            ManaRegen,
        }

        /// <summary>
        /// Casts the integer directly with no range check. Random rolls and saved values come in
        /// through this constructor.
        /// </summary>
        public Stat(int statType)
        {
            stat = (StatName)statType;
        }

        public Stat(StatName statType)
        {
            stat = statType;
        }
    }
    public enum ItemType
    {
        Armor,
        Weapon,
        Accessory,
        Trash,
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Rarity must be settled first, because CreateStat and the AddStat loop both read rare. When
    /// randomMain is off, mainStat must already hold a type.
    /// </summary>
    public void GenerateStats()
    {
        if (randomRare)
        {
            // The float roll maps to tiers 0–5 with widths 500, 200, 150, 90, 30 and 30 out of
            // 1000, which is about 50, 20, 15, 9, 3 and 3 percent. For example, a roll of 812.4
            // gives rare 2.
            float rareRoll = Random.Range(0f, 1000f);
            if (rareRoll < 500)
                rare = 0;
            if (rareRoll >= 500 && rareRoll < 700)
                rare = 1;
            if (rareRoll >= 700 && rareRoll < 850)
                rare = 2;
            if (rareRoll >= 850 && rareRoll < 940)
                rare = 3;
            if (rareRoll >= 940 && rareRoll < 970)
                rare = 4;
            if (rareRoll >= 970)
                rare = 5;
            if (rare > maxRare)
                rare = maxRare;
            if (rare < minRare)
                rare = minRare;
        }

        if (randomMain)
        {
            // Integer Range excludes its upper bound, so this picks Hp through ManaPercent.
            // HpRegen and ManaRegen are not rolled as the main stat here.
            mainStat = new Stat(Random.Range(0, (int)Stat.StatName.HpRegen));
        }

        // Replaces mainStat with a fresh object that keeps only the type and rolls a new mod.
        mainStat = CreateStat(true, mainStat.stat);
        // Example: rare 3 gives three AddStat calls. If the same stat comes up twice, it folds
        // into a single entry.
        for (int i = 0; i < rare; i++)
        {
            AddStat();
        }
        price = 15 * (tech * tech + 1);
        ReloadAllStats();
        GenerateName();
    }


    /// <summary>
    /// Returns the main stat's count if the type matches, else the count of the first extra stat of
    /// that type, else 0.
    /// </summary>
    public float GetStat(Stat.StatName findStatName)
    {
        float finalStat = 0;

        if (mainStat.stat == findStatName)
            finalStat = mainStat.count;
        else
        {
            for (int i = 0; i < stats.Count; i++)
            {
                if (stats[i].stat == findStatName)
                {
                    finalStat = stats[i].count;
                    break;
                }
            }
        }

        return finalStat;
    }

    /// <summary>
    /// While the list holds three entries or fewer it adds a random extra stat, so the list tops
    /// out at four. With four entries already present it strengthens one existing entry instead.
    /// </summary>
    public void AddStat()
    {
        if (stats.Count <= 3)
        {
            // The + 1 makes the range include ManaRegen. The loop rerolls until the type differs
            // from the main stat.
            Stat newStat = new Stat(Random.Range(0, (int)Stat.StatName.ManaRegen + 1));

            while (newStat.stat == mainStat.stat)
                newStat = new Stat(Random.Range(0, (int)Stat.StatName.ManaRegen + 1));

            newStat = CreateStat(false, newStat.stat);
            // If the type is already present, the new roll's mod is added to that entry rather
            // than creating a second entry.
            if (FindStat(newStat.stat) != null)
            {
                FindStat(newStat.stat).mod += newStat.mod;
            }
            else
            {
                stats.Add(newStat);
            }
        }
        else
        {
            // Picks an existing entry and reuses only its type. A new mod is rolled and added to
            // the stored entry, which is found again by type.
            Stat findStatToAdd = stats[Random.Range(0, stats.Count)];
            findStatToAdd = CreateStat(false, findStatToAdd.stat);
            FindStat(findStatToAdd.stat).mod += findStatToAdd.mod;
        }
        ReloadAllStats();
    }

    /// <summary>
    /// Appends with no duplicate or size check, then recounts. LoadItem uses it to rebuild saved
    /// extras.
    /// </summary>
    public void SetAddStat(Stat newAddStat)
    {
        stats.Add(newAddStat);
        ReloadAllStats();
    }

    /// <summary>
    /// Recomputes counts from mods, so it must run after any change to tech, rare, level or a mod.
    /// </summary>
    public void ReloadAllStats()
    {
        // The main stat gains 20 percent per level step, and level 0 already counts as one step:
        // count = ceil(base × mod × (1 + 0.2 × (level + 1))). Example: base 14.4, mod 1.0 and
        // level 0 give ceil(17.28) = 18.
        mainStat.count = Mathf.Ceil(GetStatCount(true, mainStat.stat) * mainStat.mod + GetStatCount(true, mainStat.stat) * mainStat.mod * 0.2f * (level + 1));

        for (int i = 0; i < stats.Count; i++)
        {
            // Extra stats ignore level and get a flat + 1. Example: base 6 and mod 1.1 give
            // ceil(7.6) = 8.
            stats[i].count = Mathf.Ceil(GetStatCount(false, stats[i].stat) * stats[i].mod + 1);
        }


    }

    /// <summary>
    /// Rolls a mod rounded to two decimals and sets a first count without the level term.
    /// ReloadAllStats later overwrites that count.
    /// </summary>
    public Stat CreateStat(bool main, Stat.StatName type)
    {
        Stat newStat = new Stat(type);
        float count = GetStatCount(main, type);

        newStat.mod = (float)System.Math.Round(Random.Range(0.7f, 1.3f), 2);
        newStat.count = Mathf.Ceil(count * newStat.mod);

        return newStat;
    }

    /// <summary>
    /// Base value for a stat type: a tech term times 1 + 0.2 × rare. The tech term uses integer
    /// arithmetic, so division truncates before the float multiply. Example: extra Attack at tech 3
    /// gives 27 / 4 = 6, then 6 × 1.2 = 7.2 at rare 1. A type with no case gives 0.
    /// </summary>
    public float GetStatCount(bool main, Stat.StatName type)
    {
        float count = 0;
        switch (type)
        {
            case Stat.StatName.Attack:
                if (main)
                    count = (3 * tech * tech) * (1 + 0.2f * rare);
                else
                    count = (3 * tech * tech / 4) * (1 + 0.2f * rare);
                break;
            case Stat.StatName.AttackPercent:
                if (main)
                    count = (1 * tech * tech) * (1 + 0.2f * rare);
                else
                    count = (1 * tech * tech / 4) * (1 + 0.2f * rare);
                break;
            case Stat.StatName.Crit:
                // Main Crit reduces to tech. Extra Crit is tech / 2 truncated, so tech 1 gives 0.
                if (main)
                    count = (2 * tech / 2) * (1 + 0.2f * rare);
                else
                    count = (2 * tech / 4) * (1 + 0.2f * rare);
                break;
            case Stat.StatName.CritDamage:
                if (main)
                    count = (1 * tech * tech) * (1 + 0.2f * rare);
                else
                    count = (1 * tech * tech / 4) * (1 + 0.2f * rare);
                break;
            case Stat.StatName.Defence:
                if (main)
                    count = (2 * tech * tech) * (1 + 0.2f * rare);
                else
                    count = (1 * tech * tech) * (1 + 0.2f * rare);
                break;
            case Stat.StatName.DefencePercent:
                if (main)
                    count = (3 * tech * tech / 4) * (1 + 0.2f * rare);
                else
                    count = (1 * tech * tech / 2) * (1 + 0.2f * rare);
                break;
            case Stat.StatName.Hp:
                if (main)
                    count = (25 * tech * tech) * (1 + 0.2f * rare);
                else
                    count = (25 * tech * tech / 4) * (1 + 0.2f * rare);
                break;
            case Stat.StatName.HpPercent:
                if (main)
                    count = (1 * tech * tech) * (1 + 0.2f * rare);
                else
                    count = (1 * tech * tech / 4) * (1 + 0.2f * rare);
                break;
            case Stat.StatName.Mana:
                if (main)
                    count = (2 * tech * tech) * (1 + 0.2f * rare);
                else
                    count = (2 * tech * tech / 4) * (1 + 0.2f * rare);
                break;
            case Stat.StatName.ManaPercent:
                if (main)
                    count = (2 * tech * tech) * (1 + 0.2f * rare);
                else
                    count = (2 * tech * tech / 4) * (1 + 0.2f * rare);
                break;
            case Stat.StatName.Speed:
                if (main)
                    count = (2 * tech) * (1 + 0.2f * rare);
                else
                    count = (2 * tech / 4) * (1 + 0.2f * rare);
                break;

            // HpRegen uses the same formula whether main or extra.
            case Stat.StatName.HpRegen:
                if (main)
                    count = (1 * tech * tech) * (1 + 0.2f * rare);
                else
                    count = (1 * tech * tech) * (1 + 0.2f * rare);
                break;
            case Stat.StatName.ManaRegen:
                // The extra ManaRegen factor is a float, so nothing truncates: tech 3 gives 4.5
                // before the rarity factor.
                if (main)
                    count = (2 * tech) * (1 + 0.2f * rare);
                else
                    count = (1.5f * tech) * (1 + 0.2f * rare);
                break;
        }
        return count;
    }

    /// <summary>
    /// Returns the first extra stat of that type, or null. The main stat is not searched.
    /// </summary>
    public Stat FindStat(Stat.StatName needStat)
    {
        Stat finalStat = null;

        for (int i = 0; i < stats.Count; i++)
        {
            if (stats[i].stat == needStat)
            {
                finalStat = stats[i];
                break;
            }
        }

        return finalStat;
    }

    /// <summary>
    /// Requires a level below 12 and money of at least price × (level² + 1); with price 75 at level
    /// 2 that costs 375. On success it spends the money, reports mission progress, raises the level
    /// and recounts. On reaching levels 3, 6, 9 and 12 it also adds or strengthens an extra stat.
    /// UpgradeChance is not consulted here.
    /// </summary>
    public bool UpgradeLevel()
    {
        bool isUpgraded = false;

        if (level < 12)
        {
            if (PlayerStats.instance.money >= price * (level * level + 1))
            {
                PlayerStats.instance.SpendMoney(price * (level * level + 1));
                MissionController.instance.AddProgress(1, Mission.MissionType.ItemUpgrade);
                isUpgraded = true;
                Debug.Log("SUCCES UPGRADE");
                level++;
                ReloadAllStats();
                if (level % 3 == 0)
                {
                    AddStat();
                }
            }
            else
            {
                Debug.Log("NOT MONEY");
            }
        }
        // Resets price to its base formula on every call, whatever the outcome.
        price = 15 * (tech * tech + 1);

        return isUpgraded;


    }


    /// <summary>
    /// Pays price + 25 × (rare + 1); with price 75 and rare 3 that is 175. Nothing here removes the
    /// item.
    /// </summary>
    public void SellItem()
    {
        PlayerStats.instance.AddMoney(Mathf.CeilToInt(price + 25 * (rare + 1)));
    }



    /// <summary>
    /// Builds the tooltip text. It starts with the colored name, plus " +level" when the level is
    /// above 0, then a type line, then the main and extra stats one per line. Trash gets no type
    /// line.
    /// </summary>
    public string GetStatsInfo()
    {
        string allInfo = "";

        if (level > 0)
        {
            allInfo = allInfo + GetColoredName() + " +" + level + "\n";
        }
        else
        {
            allInfo = allInfo + GetColoredName() + "\n";
        }

        switch (itemType)
        {
            case ItemType.Accessory:
                allInfo = allInfo + "Тип: Аксессуар \n";
                break;
            case ItemType.Armor:
                allInfo = allInfo + "Тип: Броня \n";
                break;
            case ItemType.Weapon:
                allInfo = allInfo + "Тип: Оружие \n";
                break;
        }

        allInfo = allInfo + GetStatInfo(mainStat);

        for (int i = 0; i < stats.Count; i++)
        {
            allInfo = allInfo + GetStatInfo(stats[i]);
        }



        return allInfo;
    }

    /// <summary>
    /// Percent variants get a % suffix. A type with no case yields an empty string.
    /// </summary>
    public string GetStatInfo(Stat targetStat)
    {
        string statInfo = "";

        switch (targetStat.stat)
        {
            case Stat.StatName.Attack:
                statInfo = "Атака: " + targetStat.count + "\n";
                break;
            case Stat.StatName.AttackPercent:
                statInfo = "Атака: " + targetStat.count + "%" + "\n";
                break;
            case Stat.StatName.Crit:
                statInfo = "Шанс крит. удара: " + targetStat.count + "%" + "\n";
                break;
            case Stat.StatName.CritDamage:
                statInfo = "Крит. урон: " + targetStat.count + "%" + "\n";
                break;
            case Stat.StatName.Defence:
                statInfo = "Защита: " + targetStat.count + "\n";
                break;
            case Stat.StatName.DefencePercent:
                statInfo = "Защита: " + targetStat.count + "%" + "\n";
                break;
            case Stat.StatName.Hp:
                statInfo = "Здоровье: " + targetStat.count + "\n";
                break;
            case Stat.StatName.HpPercent:
                statInfo = "Здоровье: " + targetStat.count + "%" + "\n";
                break;
            case Stat.StatName.Mana:
                statInfo = "Мана: " + targetStat.count + "\n";
                break;
            case Stat.StatName.ManaPercent:
                statInfo = "Мана: " + targetStat.count + "%" + "\n";
                break;
            case Stat.StatName.Speed:
                statInfo = "Скорость: " + targetStat.count + "\n";
                break;
            case Stat.StatName.HpRegen:
                statInfo = "Реген. здоровья: " + targetStat.count + "\n";
                break;
            case Stat.StatName.ManaRegen:
                statInfo = "Реген. маны: " + targetStat.count + "\n";
                break;
        }

        return statInfo;
    }

    /// <summary>
    /// Wraps the joined name parts in a rich-text color tag chosen by rarity. A rare outside 0–5
    /// returns an empty string.
    /// </summary>
    public string GetColoredName()
    {
        string coloredName = "";
        string itemFullName = "";
        if (statName != "")
        {
            itemFullName = rareName + " " + statName + " " + itemName + " " + lastName;
        }
        else
        {
            itemFullName = rareName + " " + itemName + " " + lastName;
        }

        switch (rare)
        {
            case 0:
                coloredName = "<color=gray>" + itemFullName + "</color>";
                break;
            case 1:
                coloredName = "<color=green>" + itemFullName + "</color>";
                break;
            case 2:
                coloredName = "<color=#008AE6>" + itemFullName + "</color>";
                break;
            case 3:
                coloredName = "<color=#8B008B>" + itemFullName + "</color>";
                break;
            case 4:
                coloredName = "<color=#FF6F18>" + itemFullName + "</color>";
                break;
            case 5:
                coloredName = "<color=#FF0000>" + itemFullName + "</color>";
                break;
        }


        return coloredName;
    }

    /// <summary>
    /// Success roll for the current level. It always succeeds at levels 0 and 1, then drops from 95
    /// to 5 percent by level 10, and level 11 gets 7 percent through a 0–999 roll. Any other level
    /// fails.
    /// </summary>
    public bool UpgradeChance()
    {
        bool success = false;
        switch (level)
        {
            case 0:
                success = true;
                break;
            case 1:
                success = true;
                break;
            case 2:
                if (Random.Range(0, 100) < 95)
                    success = true;
                break;
            case 3:
                if (Random.Range(0, 100) < 90)
                    success = true;
                break;
            case 4:
                if (Random.Range(0, 100) < 80)
                    success = true;
                break;
            case 5:
                if (Random.Range(0, 100) < 70)
                    success = true;
                break;
            case 6:
                if (Random.Range(0, 100) < 60)
                    success = true;
                break;
            case 7:
                if (Random.Range(0, 100) < 40)
                    success = true;
                break;
            case 8:
                if (Random.Range(0, 100) < 20)
                    success = true;
                break;
            case 9:
                if (Random.Range(0, 100) < 10)
                    success = true;
                break;
            case 10:
                if (Random.Range(0, 100) < 5)
                    success = true;
                break;
            case 11:
                if (Random.Range(0, 1000) < 70)
                    success = true;
                break;
        }
        return success;
    }

    /// <summary>
    /// Restores an item from given values. The list is assigned by reference, not copied. Price and
    /// counts are recomputed, and a new name is generated only when the rarity name is empty.
    /// </summary>
    public void LoadItem(string _name, int _level, int _tech, int _rare, Stat _mainStat, List<Stat> _addStats, string _rareName, string _lastName, string _statName)
    {

        itemName = _name;
        level = _level;
        tech = _tech;
        rare = _rare;
        rareName = _rareName;
        lastName = _lastName;
        statName = _statName;
        mainStat = _mainStat;
        stats = _addStats;
        ReloadAllStats();
        price = 15 * (tech * tech + 1);
        if (_rareName == "")
        {
            GenerateName();
        }
    }

    /// <summary>
    /// Reads values written by SaveItem under the same key prefix; PlayerPrefs returns 0 for
    /// missing keys. Extras are appended through SetAddStat, so an existing stats list grows rather
    /// than being replaced. Names are not read here.
    /// </summary>
    public void LoadItem(string key)
    {
        level = PlayerPrefs.GetInt(key + "lvl");
        tech = PlayerPrefs.GetInt(key + "tech");
        rare = PlayerPrefs.GetInt(key + "rare");

        mainStat = new Stat(PlayerPrefs.GetInt(key + "mainType"));
        mainStat.mod = PlayerPrefs.GetFloat(key + "mainMod");

        int statCount = PlayerPrefs.GetInt(key + "addCount");
        for (int i = 0; i < statCount; i++)
        {
            Stat addStat = new Stat(PlayerPrefs.GetInt(key + "addType" + i));
            addStat.mod = PlayerPrefs.GetFloat(key + "addMod" + i);
            SetAddStat(addStat);
        }

        ReloadAllStats();
        price = 15 * (tech * tech + 1);
    }

    /// <summary>
    /// Writes level, tech, rare and each stat's type and mod. Counts, names and price are rebuilt
    /// on load. Each key is the prefix plus a suffix, with the extra stat's index appended for
    /// extras, e.g. prefix + "addType0".
    /// </summary>
    public void SaveItem(string key)
    {
        PlayerPrefs.SetInt(key + "lvl", level);
        PlayerPrefs.SetInt(key + "tech", tech);
        PlayerPrefs.SetInt(key + "rare", rare);
        // Item Stat
        PlayerPrefs.SetInt(key + "mainType", (int)mainStat.stat);
        PlayerPrefs.SetFloat(key + "mainMod", mainStat.mod);
        PlayerPrefs.SetInt(key + "addCount", stats.Count);
        for (int i = 0; i < stats.Count; i++)
        {
            PlayerPrefs.SetInt(key + "addType" + i, (int)stats[i].stat);
            PlayerPrefs.SetFloat(key + "addMod" + i, stats[i].mod);
        }
    }

    /// <summary>
    /// Looks up localized parts: the base name from prefabName, one of 26 last-name entries, a
    /// rarity name from generateType and rare, and a stat word from one random extra stat. Percent
    /// and flat variants share the same word. With no extras, statName keeps its earlier value.
    /// </summary>
    public void GenerateName()
    {
        itemName = LangController.instance.GetText("item" + prefabName);
        lastName = LangController.instance.GetText("last" + Random.Range(0, 26));
        rareName = LangController.instance.GetText("rare" + generateType + rare);
        string addStatName = "";
        if (stats.Count > 0)
        {
            switch (stats[Random.Range(0, stats.Count)].stat)
            {
                case Stat.StatName.Attack:
                    addStatName = "Attack";
                    break;
                case Stat.StatName.AttackPercent:
                    addStatName = "Attack";
                    break;
                case Stat.StatName.Crit:
                    addStatName = "Crit";
                    break;
                case Stat.StatName.CritDamage:
                    addStatName = "CritDamage";
                    break;
                case Stat.StatName.Defence:
                    addStatName = "Defence";
                    break;
                case Stat.StatName.DefencePercent:
                    addStatName = "Defence";
                    break;
                case Stat.StatName.Hp:
                    addStatName = "Hp";
                    break;
                case Stat.StatName.HpPercent:
                    addStatName = "Hp";
                    break;
                case Stat.StatName.Mana:
                    addStatName = "Mp";
                    break;
                case Stat.StatName.ManaPercent:
                    addStatName = "Mp";
                    break;
                case Stat.StatName.Speed:
                    addStatName = "Speed";
                    break;
                case Stat.StatName.HpRegen:
                    addStatName = "RegenHp";
                    break;
                case Stat.StatName.ManaRegen:
                    addStatName = "RegenMp";
                    break;
            }
            statName = LangController.instance.GetText("stat" + generateType + addStatName);
        }
    }
}
