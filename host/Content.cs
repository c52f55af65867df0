/*
 * Builds the game's prefabs in code. The ones src loads by path are registered in
 * Resources.registry, and the rest stay in static fields that Scene.Build reads to wire the scene.
 * Build clears every list first. It then makes skills, allies, enemies, item tiers and boxes, and
 * after them cards, quest points, messages and missions. Each step uses only what an earlier one
 * made: the ally box needs the allies, the fight point needs the enemies, and each quest point
 * needs the tap effect. Scene.Load calls Build before it builds the scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Make;
using Status = Battle.BattleStatus.StatusType;
using PriceType = QuestPoint.Price.PriceType;

/// <summary>
/// The game's prefabs, built in code: the least content that lets every job take its real path,
/// registered under the Resources paths src loads them by.
/// </summary>
public static class Content
{
    /// <summary>
    /// Player skills by name. Only skills made without an owner are stored here, so ally and enemy
    /// skills are left out. Scene reads this for its unlock boxes and skill chances.
    /// </summary>
    public static Dictionary<string, Skill> skills = new Dictionary<string, Skill>();
    /// <summary>
    /// Allies in the order they are made. The one at index 0 gets the larger chance in the ally
    /// box.
    /// </summary>
    public static List<Ally> allies = new List<Ally>();
    /// <summary>
    /// Enemies are kept only here and are not registered by path. The fight point and the story
    /// missions in Scene take them from this list.
    /// </summary>
    public static List<Enemy> enemies = new List<Enemy>();
    /// <summary>
    /// One box per level band, with the index equal to the band: ItemBox0 through ItemBox11. Scene
    /// pairs box i with level price i.
    /// </summary>
    public static List<ItemBox> itemBoxes = new List<ItemBox>();
    /// <summary>
    /// The tech 1 sword, armor and ring. They fill the top box, and Scene copies them into the
    /// inventory's test items.
    /// </summary>
    public static List<Item> firstItems = new List<Item>();
    /// <summary>
    /// Holds first-tier items with rarity 3 to 5. Scene's store takes its game object.
    /// </summary>
    public static ItemBox topBox;
    public static AllyBox allyBox;
    public static List<QuestPoint> points = new List<QuestPoint>();
    /// <summary>
    /// Kept apart from points, so quest chances never include it. Scene hands it to the quest
    /// controller on its own.
    /// </summary>
    public static QuestPoint adsPoint;
    /// <summary>
    /// Set at the top of BuildPoints; every Point call reads it when the point is made.
    /// </summary>
    private static GameObject tapEffect;
    public static AllyCardUI allyCard;
    public static ItemUI itemCard;
    public static MissionBoxUI missionBox;
    public static RewardBoxUI rewardBox;
    public static BattleHeroUI battleHero;
    public static StatusIndicatorUI statusIndicator;
    public static Dictionary<string, Mission> missions = new Dictionary<string, Mission>();
    /// <summary>
    /// Attached by Scene as the end message of story mission M2; chapterTwoEnd goes on M4.
    /// </summary>
    public static AssistentText chapterOneEnd;
    public static AssistentText chapterTwoEnd;

    /// <summary>
    /// A component is stored as its game object, so a lookup for it yields a GameObject; anything
    /// else, such as a bare GameObject, is stored as given.
    /// </summary>
    private static void Register(string path, Object prefab)
    {
        Resources.registry[path] = prefab is Component c ? c.gameObject : prefab;
    }

    public static void Build()
    {
        // Clearing first keeps a second Build from doubling the list entries. The single-object
        // fields further down are simply replaced.
        skills.Clear();
        allies.Clear();
        enemies.Clear();
        itemBoxes.Clear();
        firstItems.Clear();
        points.Clear();
        missions.Clear();

        // Player skills, learned through the skill window and loaded by name.
        SkillPrefab(null, "FireBall", "Огненный шар", Skill.SkillType.Active, Skill.SkillActionType.Attack, 50, 3, 3, Status(Status.BreakArmor, 3, true, 30));
        // Each status comes from Make.Status with chance 100 unless a chance is given. FireBall's
        // armor break lands at 30, and Heal's status is marked not negative.
        SkillPrefab(null, "Heal", "Лечение", Skill.SkillType.Active, Skill.SkillActionType.Heal, 20, 4, 6, Status(Status.Heal, 2, false));
        SkillPrefab(null, "Rage", "Ярость", Skill.SkillType.Active, Skill.SkillActionType.Buff, 0, 3, 8, Status(Status.UpAttack, 3, false));
        SkillPrefab(null, "TargetStrikes", "Точные удары", Skill.SkillType.Passive, Skill.SkillActionType.Another, 0, 0, 10);

        // Ally arguments run hp, attack, defence, speed. The skill status is marked negative
        // unless it is Heal, so Knight's BreakArmor counts as negative and Healer's Heal does not.
        allies.Add(AllyPrefab("Knight", "Рыцарь", 1, 150, 12, 8, 90, "KnifeHit", Status.BreakArmor));
        allies.Add(AllyPrefab("Healer", "Целительница", 2, 110, 8, 5, 110, "MassHeal", Status.Heal));

        // Enemy arguments run hp, defence, attack, speed, an order unlike the allies'. The
        // Bandit's skill carries two statuses: Poison at chance 60 and UnHeal at 40.
        enemies.Add(EnemyPrefab("Slime", 4, 2, 5, 70, new[] { "Зелёный", "Синий" }, "Слизень", "TargetStun", Status(Status.Stun, 2, true)));
        enemies.Add(EnemyPrefab("Bandit", 6, 3, 7, 90, new[] { "Злой", "Хитрый" }, "Бандит", "StrikeAll", Status(Status.Poison, 3, true, 60), Status(Status.UnHeal, 2, true, 40)));

        // Items of every tier, Items/Level<tech * 5 - 5>/<prefabName>, and a box for each level band
        // (box n holds tier n, box 0 the first tier as well).
        List<List<Item>> tiers = new List<List<Item>>();
        // Eleven tiers, tech 1 to 11, each with a sword, an armor and a ring. Tech 1 is registered
        // under Items/Level0 and tech 11 under Items/Level50.
        for (int tech = 1; tech <= 11; tech++)
        {
            tiers.Add(new List<Item>
            {
                ItemPrefab("Sword", Item.ItemType.Weapon, tech, Item.Stat.StatName.Attack, false),
                ItemPrefab("Armor", Item.ItemType.Armor, tech, Item.Stat.StatName.Defence, false),
                ItemPrefab("Ring", Item.ItemType.Accessory, tech, Item.Stat.StatName.Hp, true)
            });
        }
        // This is the same list object as tiers[0], not a copy.
        firstItems = tiers[0];
        // Twelve boxes for bands 0 to 11. Math.Max lifts band 0 to 1, so bands 0 and 1 both take
        // tiers[0]; band 5 takes tiers[4], the tech 5 items. Every band box rolls rarity 0 to 1.
        for (int band = 0; band <= 11; band++)
        {
            itemBoxes.Add(ItemBoxPrefab("ItemBox" + band, tiers[System.Math.Max(band, 1) - 1], 0, 1));
        }
        // Reuses the first-tier items, but with rarity 3 to 5, above every band box.
        topBox = ItemBoxPrefab("TopBox", firstItems, 3, 5);

        allyBox = Add<AllyBox>(Prefab("AllyBox"));
        // The first ally gets chance 60 and every later one 40, so Knight has 60 and Healer 40.
        allyBox.allyChances = allies.Select((a, i) => new AllyBox.AllyChance { ally = a, chance = i == 0 ? 60 : 40 }).ToList();

        // These run after the lists are filled, because BuildPoints reads enemies and Scene later
        // reads the fields these set.
        BuildCards();
        BuildPoints();
        BuildMessages();
        BuildMissions();

        // A Target button with an Image, registered as its game object under UI/Target.
        Button target = Add<Button>(Prefab("Target"));
        Add<Image>(target.gameObject);
        Register("UI/Target", target);

        // Floating text prefab moving at speed 1 and living 1.5 s. It carries a TextMesh and a
        // Renderer and is registered as its game object under GameText.
        GameText gameText = Add<GameText>(Prefab("GameText"));
        gameText.Speed = 1;
        gameText.LifeTime = 1.5f;
        Add<TextMesh>(gameText.gameObject);
        Add<Renderer>(gameText.gameObject);
        Register("GameText", gameText);
    }

    /// <summary>
    /// With no owner, the skill gets its own prefab object, is stored in skills by name and is
    /// registered under Skills/&lt;name&gt;. A later skill with the same name replaces it there.
    /// With an owner, it becomes a child of that object and is neither stored nor registered. The
    /// info text is the title followed by the power, and the icon is icon&lt;name&gt;.
    /// </summary>
    private static Skill SkillPrefab(GameObject owner, string name, string title, Skill.SkillType type, Skill.SkillActionType action, float power, float mana, float reload, params Battle.BattleStatus[] statuses)
    {
        Skill skill = Add<Skill>(owner == null ? Prefab(name) : Obj(name, owner));
        skill.skillName = name;
        skill.skillInfoName = title;
        skill.skillInfo = title + ": сила " + power;
        skill.skillType = type;
        skill.actionType = action;
        skill.skillPower = power;
        skill.manaCost = mana;
        skill.reloadRate = reload;
        // Every skill starts ready at level 1, with levelPowering 5.
        skill.isReady = true;
        skill.level = 1;
        skill.levelPowering = 5;
        skill.skillIcon = Art("icon" + name);
        skill.statuses = statuses.ToList();
        if (owner == null)
        {
            skills[name] = skill;
            Register("Skills/" + name, skill);
        }
        return skill;
    }

    /// <summary>
    /// Makes an ally prefab registered under Ally/&lt;funName&gt;, with crit 10/50, regen 2, exp
    /// cap 185 and room for one skill. skillInfo and passiveInfo hold keys built from names,
    /// skill&lt;skillName&gt; and passive&lt;funName&gt;.
    /// </summary>
    private static Ally AllyPrefab(string funName, string allyName, int rare, float hp, float attack, float defence, float speed, string skillName, Status skillStatus)
    {
        Ally ally = Add<Ally>(Prefab(funName));
        ally.funName = funName;
        ally.allyName = allyName;
        ally.allyStory = allyName + " присоединяется к отряду героя.";
        ally.skillInfo = "skill" + skillName;
        ally.passiveInfo = "passive" + funName;
        ally.rare = rare;
        ally.level = 1;
        ally.expMax = 185;
        ally.hpMaxAlly = hp;
        ally.attackAlly = attack;
        ally.defenceAlly = defence;
        ally.speedAlly = speed;
        ally.critChanceAlly = 10;
        ally.critDamageAlly = 50;
        ally.hpRegenAlly = 2;
        ally.maxSkills = 1;
        ally.icon = Art("icon" + funName);
        ally.charIcon = Art("char" + funName);
        // The one skill is a child of the ally with zero power and mana, reload 6, and a single
        // status lasting 2.
        ally.skills.Add(SkillPrefab(ally.gameObject, skillName, skillName, Skill.SkillType.Active, Skill.SkillActionType.Another, 0, 0, 6, Status(skillStatus, 2, skillStatus != Status.Heal)));
        Register("Ally/" + funName, ally);
        return ally;
    }

    /// <summary>
    /// Makes an enemy prefab that is only returned, not registered. Its one sprite also fills the
    /// variation list. Its name comes from two variant lists: the given first names and the single
    /// last name. Its skill is a child with reload 8 carrying every given status.
    /// </summary>
    private static Enemy EnemyPrefab(string name, float hp, float defence, float attack, float speed, string[] firstNames, string lastName, string skillName, params Battle.BattleStatus[] statuses)
    {
        Enemy enemy = Add<Enemy>(Prefab(name));
        enemy.maxHp = hp;
        enemy.def = defence;
        enemy.attack = attack;
        enemy.speed = speed;
        enemy.critChance = 10;
        enemy.enemySprite = Art("enemy" + name);
        enemy.icon = Art("icon" + name);
        enemy.spritesVariation = new List<Sprite> { enemy.enemySprite };
        enemy.variations = new List<Enemy.NameVariations>
        {
            new Enemy.NameVariations { nameVariants = firstNames.ToList() },
            new Enemy.NameVariations { nameVariants = new List<string> { lastName } }
        };
        enemy.skills.Add(SkillPrefab(enemy.gameObject, skillName, skillName, Skill.SkillType.Active, Skill.SkillActionType.Another, 0, 0, 8, statuses));
        return enemy;
    }

    /// <summary>
    /// The registered path depends on tech: Level plus tech * 5 - 5, so tech 3 becomes
    /// Items/Level10/&lt;name&gt;. Every tier reuses the names Sword, Armor and Ring, so items of
    /// different tiers differ only in tech and path. Rarity may roll from 0 to 5. Only the ring is
    /// built with randomMain true.
    /// </summary>
    private static Item ItemPrefab(string name, Item.ItemType type, int tech, Item.Stat.StatName main, bool randomMain)
    {
        Item item = Add<Item>(Prefab(name));
        item.prefabName = name;
        item.generateType = "";
        item.itemType = type;
        item.tech = tech;
        item.minRare = 0;
        item.maxRare = 5;
        item.randomRare = true;
        item.randomMain = randomMain;
        item.mainStat = new Item.Stat(main);
        item.icon = Art("icon" + name);
        Register("Items/Level" + (tech * 5 - 5) + "/" + name, item);
        return item;
    }

    /// <summary>
    /// Every item gets chance 1, so all are weighted equally. The box is returned, not registered.
    /// </summary>
    private static ItemBox ItemBoxPrefab(string name, List<Item> items, int minRare, int maxRare)
    {
        ItemBox box = Add<ItemBox>(Prefab(name));
        box.itemsMinRare = minRare;
        box.itemsMaxRare = maxRare;
        box.itemChances = items.Select(i => new ItemBox.ItemChance { item = i, chance = 1 }).ToList();
        return box;
    }

    /// <summary>
    /// Image and Button are added before the ItemUI, so the card object carries both; Blank then
    /// fills the rest. Outline color i is (1, 1 - 0.2i, 0): yellow (1,1,0) at index 0, falling to
    /// (1,0,0) at index 5. The six rarity sprites are rare0 to rare5, and the three type sprites
    /// are type0 to type2.
    /// </summary>
    public static ItemUI ItemCard(GameObject go)
    {
        Add<Image>(go);
        Add<Button>(go);
        ItemUI card = Add<ItemUI>(go);
        card.rareColors = Arts("rare", 6);
        card.rareOutlineColors = List(6, i => new Color(1, 1 - i * 0.2f, 0));
        card.itemTypes = Arts("type", 3);
        card.emptyItem = Art("emptyItem");
        return Blank(card);
    }

    /// <summary>
    /// Uses the same six colors as the item card, with labels C to SSS for indices 0 to 5. Six
    /// hidden children, star0 to star5, become the star list.
    /// </summary>
    public static AllyCardUI AllyCard(GameObject go)
    {
        AllyCardUI card = Add<AllyCardUI>(go);
        card.rareBack = Arts("rareBack", 6);
        card.rareColor = List(6, i => new Color(1, 1 - i * 0.2f, 0));
        card.rareText = new List<string> { "C", "B", "A", "S", "SS", "SSS" };
        card.stars = List(6, i => Obj("star" + i, go, false));
        return Blank(card);
    }

    private static void BuildCards()
    {
        allyCard = AllyCard(Prefab("AllyCard"));
        itemCard = ItemCard(Prefab("ItemCard"));

        missionBox = Add<MissionBoxUI>(Prefab("MissionBox"));
        missionBox.rewardIcons = Arts("reward", 18);
        Blank(missionBox);
        // Blank has to run first: it puts the placeholder button into endButton that Wire binds to
        // EndMission on the box.
        Wire(missionBox.endButton, missionBox, "EndMission");

        rewardBox = Add<RewardBoxUI>(Prefab("RewardBox"));
        // The reward box gets 17 icons; the mission box gets 18.
        rewardBox.rewardIcons = Arts("reward", 17);
        Blank(rewardBox);

        battleHero = Add<BattleHeroUI>(Prefab("BattleHero"));
        // skillActivePrefab is its own prefab with a particle system. Blank is told to keep
        // skillActive empty.
        battleHero.skillActivePrefab = Prefab("SkillActive");
        Add<ParticleSystem>(battleHero.skillActivePrefab);
        Blank(battleHero, "skillActive");

        statusIndicator = Add<StatusIndicatorUI>(Prefab("StatusIndicator"));
        // Sixteen indicators: entry i has sprite status<i> and the status enum value i.
        statusIndicator.indicators = List(16, i => new StatusIndicatorUI.ImageType { indicator = Art("status" + i), statusType = (StatusIndicatorUI.ImageType.StatusType)i });
        Blank(statusIndicator);
    }

    /// <summary>
    /// Each point gets a sprite renderer and a collider of radius 0.3 tagged QuestPoint. After the
    /// energy cost and stack come the stack price and then the reward prices.
    /// </summary>
    private static QuestPoint Point(string name, QuestPoint.PointType type, int energy, float stack, QuestPoint.Price stackPrice, params QuestPoint.Price[] prices)
    {
        QuestPoint point = Add<QuestPoint>(Prefab(name));
        point.type = type;
        point.energyCost = energy;
        point.stack = stack;
        point.stackPrice = stackPrice;
        point.missionPrice = prices.ToList();
        Add<SpriteRenderer>(point.gameObject);
        Collider2D collider = Add<Collider2D>(point.gameObject);
        collider.radius = 0.3f;
        collider.tag = "QuestPoint";

        // The effect is read now, so tapEffect must already be set, as BuildPoints does before its
        // first Point call.
        point.effect = tapEffect;
        return point;
    }

    private static void BuildPoints()
    {
        // The tap effect: a sound that plays once and goes.
        tapEffect = Prefab("TapEffect");
        // The effect carries an audio source, clips tap0 and tap1, and an AutoDestroy lifetime of
        // 1.
        Add<AudioSource>(tapEffect);
        Add<AudioLoad>(tapEffect).audioClips = new List<AudioClip> { new AudioClip("tap0"), new AudioClip("tap1") };
        Add<AutoDestroy>(tapEffect).lifeTime = 1;

        // One item price object, chance 30, placed in the momental point's reward list.
        QuestPoint.Price item = Price(PriceType.Item, -1, 30);
        // The momental point costs 1 energy, stacks to 3 and has a stack price of 10 money.
        points.Add(Point("MomentalPoint", QuestPoint.PointType.Momental, 1, 3, Price(PriceType.Money, 10),
            Price(PriceType.Money, 50), Price(PriceType.Exp, 20), Price(PriceType.Crystals, 1, 30), item));
        // The mission and fight points both take a stack price of 0 money at chance 0.
        points.Add(Point("MissionPoint", QuestPoint.PointType.Mission, 2, 5, Price(PriceType.Money, 0, 0),
            Price(PriceType.Money, 100), Price(PriceType.Exp, 40), Price(PriceType.Item, -1, 50)));
        QuestPoint fight = Point("FightPoint", QuestPoint.PointType.Fight, 3, 0, Price(PriceType.Money, 0, 0),
            Price(PriceType.Money, 100), Price(PriceType.Exp, 50), Price(PriceType.Crystals, 2, 50), Price(PriceType.Item, -1, 30));
        // The fight point gets its own copy of the enemy list, 1 to 3 enemies per fight, two
        // battle backgrounds and a levelText child.
        fight.maybeEnemies = enemies.ToList();
        fight.minEnemyCount = 1;
        fight.maxEnemyCount = 3;
        fight.battleBack = Add<IconPack>(fight.gameObject);
        fight.battleBack.sprites = Arts("battleBack", 2);
        fight.levelText = Child<TextMesh>(fight.gameObject, "levelText");
        points.Add(fight);
        // Only a stack price of 5 crystals is given, so this point's reward list is empty. It
        // costs no energy.
        adsPoint = Point("AdsPoint", QuestPoint.PointType.Ads, 0, 0, Price(PriceType.Crystals, 5));
    }

    private static AssistentText Messages(string path, params string[] textIDs)
    {
        // The prefab takes the last path segment as its name, so Messages/Story/ChapterOneEnd
        // becomes ChapterOneEnd.
        AssistentText text = Add<AssistentText>(Prefab(path.Substring(path.LastIndexOf('/') + 1)));
        // Each text id becomes one message, in the order given, all with the same speaker and
        // image.
        text.newMessages = textIDs.Select(id => new AssistentUI.AssistMessage(id, "Рея", AssistentUI.AssistentImage.ImageName.Reya, null, false)).ToList();
        Register(path, text);
        return text;
    }

    private static void BuildMessages()
    {
        Messages("Messages/Info/StartStory", "startStory1", "startStory2");
        Messages("Messages/Info/NewGame", "newGame1");
        Messages("Messages/Info/ComeBack", "comeBack1");
        chapterOneEnd = Messages("Messages/Story/ChapterOneEnd", "storyEnd1");
        chapterTwoEnd = Messages("Messages/Story/ChapterTwoEnd", "storyEnd2");
    }

    /// <summary>
    /// Registered under Mission/&lt;category&gt;/&lt;loadName&gt;, such as Mission/Daily/DailyTap,
    /// and stored in missions by loadName. daily is true only for the Daily category. The final
    /// price always holds the given reward followed by an exp price.
    /// </summary>
    private static Mission MissionPrefab(Mission.MissionCategory category, string loadName, Mission.MissionType type, int max, string info, QuestPoint.Price reward, int exp, string uniqueName = "", Mission next = null)
    {
        Mission mission = Add<Mission>(Prefab(loadName));
        mission.missionCategory = category;
        mission.loadName = loadName;
        mission.missionType = type;
        mission.uniqueName = uniqueName;
        mission.progressMax = max;
        mission.daily = category == Mission.MissionCategory.Daily;
        mission.infoText = info;
        mission.finalPrice = new List<QuestPoint.Price> { reward, Price(PriceType.Exp, exp) };
        mission.nextMission = next;
        missions[loadName] = mission;
        Register("Mission/" + category + "/" + loadName, mission);
        return mission;
    }

    private static void BuildMissions()
    {
        Mission.MissionCategory daily = Mission.MissionCategory.Daily;
        List<Mission> dailies = new List<Mission>
        {
            MissionPrefab(daily, "DailyTap", Mission.MissionType.TapQuests, 3, "Соберите 3 награды на карте", Price(PriceType.Money, 500), 100),
            MissionPrefab(daily, "DailyKill", Mission.MissionType.Kill, 3, "Победите 3 врагов", Price(PriceType.Crystals, 5), 150),
            MissionPrefab(daily, "DailyCraft", Mission.MissionType.ItemCraft, 1, "Создайте предмет", Price(PriceType.RareCraft, 2), 50),
            MissionPrefab(daily, "DailyUpgrade", Mission.MissionType.ItemUpgrade, 1, "Улучшите предмет", Price(PriceType.Money, 300), 50),
            MissionPrefab(daily, "DailyEnergy", Mission.MissionType.Unique, 10, "Потратьте 10 энергии", Price(PriceType.MissionTicket, 1), 50, "Energy"),
            MissionPrefab(daily, "DailyStory", Mission.MissionType.StoryQuest, 1, "Пройдите сюжетное задание", Price(PriceType.SkillSmall, 5), 100)
        };
        // The six dailies go into a LoadPack as game objects, registered under Missions/DailyPack.
        LoadPack pack = Add<LoadPack>(Prefab("DailyPack"));
        pack.pack = dailies.Select(m => m.gameObject).ToList();
        Register("Missions/DailyPack", pack);

        Mission.MissionCategory story = Mission.MissionCategory.Story;
        // StoryKills is built first because StoryNextMission names it as its next mission. Scene
        // later reads StoryNextMission by its load name.
        Mission kills = MissionPrefab(story, "StoryKills", Mission.MissionType.Kill, 5, "Победите 5 врагов", Price(PriceType.Crystals, 10), 200);
        MissionPrefab(story, "StoryNextMission", Mission.MissionType.Unique, 1, "Пройдите вторую миссию главы", Price(PriceType.Money, 1000), 150, "CompliteM2", kills);

        Mission.MissionCategory contract = Mission.MissionCategory.Contract;
        // The contract box holds two missions at chance 50 each and is registered under
        // Missions/ContractBox.
        MissionBox box = Add<MissionBox>(Prefab("ContractBox"));
        box.missionChances = new List<MissionBox.MissionChance>
        {
            new MissionBox.MissionChance { mission = MissionPrefab(contract, "ContractKill", Mission.MissionType.Kill, 10, "Контракт: победите 10 врагов", Price(PriceType.Crystals, 10), 200), chance = 50 },
            new MissionBox.MissionChance { mission = MissionPrefab(contract, "ContractFight", Mission.MissionType.Fight, 3, "Контракт: выиграйте 3 боя", Price(PriceType.Money, 2000), 200), chance = 50 }
        };
        Register("Missions/ContractBox", box);
    }
}
