/*
 * Builds the one scene on a save folder. An object is made for each controller and window, and
 * their fields are wired to each other and to the prefabs Content keeps. Load resets the engine,
 * seeds Random (fixed when a seed is given) and sets the save path. Between BeginLoad and EndLoad,
 * it runs Content.Build and then Build, so every Content field is ready before Build reads it.
 * Inside Build, Blank fills the empty UI fields of a component with placeholder children. Later
 * lines reparent those children or bind them with Wire, so each Blank call comes before anything
 * that uses the fields it fills.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static Make;
using PriceType = QuestPoint.Price.PriceType;
using CostType = SkillUnlockBox.SkillCost.CostType;

/// <summary>
/// The game's one scene, as Unity would load it: an object for each singleton, wired to each
/// other, every other field a blank placeholder.
/// </summary>
public static class Scene
{
    /// <summary>Builds the scene on a save folder and wakes it, as Unity loads a scene.</summary>
    public static void Load(string saveFolder, int? seed = null)
    {
        Engine.Reset();
        // With a seed, random rolls repeat from run to run; without one, they differ each time.
        UnityEngine.Random.source = seed.HasValue ? new System.Random(seed.Value) : new System.Random();
        Application.persistentDataPath = saveFolder;
        Engine.BeginLoad();
        Content.Build();
        Build();
        Engine.EndLoad();
    }

    private static TextAsset Lang(string file)
    {
        // Reads the language file from the Lang folder next to the program. File.ReadAllText
        // throws if the file is absent, which stops the load.
        return new TextAsset(file, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Lang", file)));
    }

    private static void Build()
    {
        LangController lang = Add<LangController>(Obj("LangController"));
        lang.textRu = Lang("ru.xml");
        lang.textEng = Lang("en.xml");
        Add<Camera>(Obj("Main Camera"));

        ProgressController progress = Add<ProgressController>(Obj("ProgressController"));
        // Box i gets level price i, so ItemBox0 sits at 0 and ItemBox11 at 11.
        progress.levelItemPrices = Content.itemBoxes.Select((box, i) => new ProgressController.LevelItemPrice { levelPrice = i, itemBox = box }).ToList();

        GameObject playerObject = Obj("PlayerStats");
        PlayerStats stats = Add<PlayerStats>(playerObject);
        Add<ColorCorrectionCurves>(playerObject).enabled = false;
        // The hero is an Ally on a child of PlayerStats. It holds two skill slots and is the first
        // member of the team.
        Ally player = Child<Ally>(playerObject, "Player");
        player.funName = "";
        player.allyName = "Герой";
        player.level = 1;
        player.expMax = 185;
        player.maxSkills = 2;
        player.icon = Art("iconPlayer");
        player.charIcon = Art("charPlayer");
        stats.playerChar = player;
        stats.teamAlly.Add(player);
        stats.energyMax = 30;
        stats.saveName = "data";

        Inventory inventory = Add<Inventory>(Obj("Inventory"));
        // Gets a new list holding the first-tier items, not Content's list itself.
        inventory.testItems = Content.firstItems.ToList();

        BuildUI();
        BuildBattle();
        stats.inventory = inventory;

        // Blank runs before showRate is set; showRate is a plain number, which Blank never fills.
        InfoMessageUI info = Blank(Add<InfoMessageUI>(Obj("InfoMessageUI")));
        info.showRate = 2;

        MissionController missions = Blank(Add<MissionController>(Obj("MissionController")));
        missions.prefab = Content.missionBox;
        stats.missionController = missions;
        // contractBar is the hidden object Blank made, so the AddContractMission button sits
        // inside it.
        Wire(Child<Button>(missions.contractBar, "AddContractMission"), missions, "AddContractMission");
        stats.storyUI = BuildStory();
        stats.skillWindow = BuildSkillWindow();

        AdsController ads = Add<AdsController>(Obj("AdsController"));
        ads.playerStats = stats;
        BuildAdsReward();
        Add<IAPController>(Obj("IAPController"));
        Blank(Add<AudioController>(Obj("AudioController")));

        TutorialController tutorials = Blank(Add<TutorialController>(Obj("TutorialController")));
        // Five phases, each with two images named <id>0 and <id>1.
        tutorials.tutorialPhases = new[] { "MapInfo", "AllyTutorial", "UseBattleAlly", "BattleTutorial", "BattleTutorialWithAlly" }
            .Select(id => new TutorialController.TutorialPhase { tutorialID = id, images = Arts(id, 2) }).ToList();
        // Both buttons go under tutorialObj, which Blank created hidden.
        Wire(Child<Button>(tutorials.tutorialObj, "nextSlide"), tutorials, "ShowNextImage");
        Wire(Child<Button>(tutorials.tutorialObj, "closeTutorial"), tutorials, "CloseTutorial");

        AssistentUI assistent = Add<AssistentUI>(Obj("AssistentUI"));
        // One image per ImageName value, with sprite assistent<name>.
        assistent.assistentImages = Enum.GetValues(typeof(AssistentUI.AssistentImage.ImageName)).Cast<AssistentUI.AssistentImage.ImageName>()
            .Select(n => new AssistentUI.AssistentImage { imageName = n, sprite = Art("assistent" + n) }).ToList();
        Blank(assistent);
        // skipButton only exists after Blank, so Wire follows it.
        Wire(assistent.skipButton, assistent, "SkipMessage");

        NewAllyWindow newAlly = Add<NewAllyWindow>(Obj("NewAllyWindow"));
        // heroEffect is in Make's left-empty set, so Blank would skip it. It is made here as a
        // hidden child with a particle system.
        newAlly.heroEffect = Obj("heroEffect", newAlly.gameObject, false);
        Add<ParticleSystem>(newAlly.heroEffect);
        newAlly.backColors = List(6, i => new Color(0.2f * i, 0.2f, 0.5f));
        newAlly.rareColors = List(6, i => new Color(1, 1 - i * 0.2f, 0));
        newAlly.rareText = new List<string> { "C", "B", "A", "S", "SS", "SSS" };
        Blank(newAlly);
        // closeButton is a GameObject that Blank made, so the Button is added onto it here and
        // bound to Close.
        Wire(Add<Button>(newAlly.closeButton), newAlly, "Close");

        ItemWindowUI itemWindow = Add<ItemWindowUI>(Obj("ItemWindowUI"));
        GameObject content = Obj("Content", itemWindow.gameObject, false);
        // Set before Blank, so Blank leaves it alone. The card sits under a hidden Content child.
        itemWindow.itemUI = Content.ItemCard(Obj("itemUI", content));
        Blank(itemWindow);

        BuildStore();
        CraftUI craft = Blank(Add<CraftUI>(Obj("CraftUI")));
        craft.rareCost = 5;
        craft.epicCost = 5;
        craft.legendaryCost = 5;
        AddStoragePlace storage = Blank(Add<AddStoragePlace>(Obj("AddStoragePlace")));
        storage.itemsStorageCostMoney = 2000;
        storage.itemsStorageCostCrystal = 50;
        storage.allyStorageCostMoney = 5000;
        storage.allyStorageCostCrystal = 50;
        // Blank made both buttons as children of AddStoragePlace. They are moved into addWindow,
        // then given Buttons bound to BuyMoney and BuyCrystals.
        storage.moneyButton.transform.SetParent(storage.addWindow.transform);
        storage.crystalButton.transform.SetParent(storage.addWindow.transform);
        Wire(Add<Button>(storage.moneyButton), storage, "BuyMoney");
        Wire(Add<Button>(storage.crystalButton), storage, "BuyCrystals");

        Add<TapController>(Obj("TapController"));
        QuestController quests = Blank(Add<QuestController>(Obj("QuestController")));
        // The first point, the momental one, gets chance 50 and every other point 25.
        quests.questsList = Content.points.Select((p, i) => new QuestController.QuestChance { questPoint = p, chance = i == 0 ? 50 : 25 }).ToList();
        quests.adsPoint = new List<QuestPoint> { Content.adsPoint };
        quests.maxQuests = 5;
        quests.momentalQuestRate = 6;
    }

    /// <summary>
    /// Blank runs first so the panel, windows and anchors exist before the lines below reparent
    /// them. The prefab fields are card types Blank does not fill, so they are set by hand.
    /// </summary>
    private static UIController BuildUI()
    {
        UIController ui = Add<UIController>(Obj("UIController"));
        Blank(ui);
        ui.cardUIPrefab = Content.allyCard;
        ui.itemUIPrefab = Content.itemCard;
        GameObject panel = ui.characterControlPanel;
        // Six equipment slots, slot0 to slot5, each a full item card under the character panel.
        ui.playerEquipedItems = List(6, i => Content.ItemCard(Obj("slot" + i, panel)));
        ui.inventoryAncor.SetParent(panel.transform);
        ui.allyAncor.SetParent(panel.transform);
        ui.speedChangeAncor.SetParent(ui.speedChangeWindow.transform);
        ui.allyStatsUI = Content.AllyCard(Obj("allyStatsUI", ui.allyStatsWindow));
        ui.evolutionAlly = Content.AllyCard(Obj("evolutionAlly", ui.evolutionWindow));
        ui.targetFoodAlly = Content.AllyCard(Obj("targetFoodAlly", ui.evolutionWindow));
        ui.foodAncor.SetParent(ui.evolutionWindow.transform);
        ui.foodAllyButton.transform.SetParent(ui.evolutionWindow.transform);
        Wire(ui.foodAllyButton, ui, "UpAllyStars");
        Label(ui.gameObject, "MapTitle", "mapTitle");
        Label(ui.pauseWindow, "PauseTitle", "pauseTitle");
        // Each pause button is named after the UIController method it calls.
        foreach (string method in new[] { "ClosePauseMenu", "ChangeMusic", "ChangeEffects", "ChangeLanguage", "OpenVk" })
        {
            Wire(Child<Button>(ui.pauseWindow, method), ui, method);
        }
        Label(ui.questControlPanel, "QuestTitle", "questTitle");
        return ui;
    }

    /// <summary>
    /// Makes a Text child with a LocalizedText that points at it and carries the text id.
    /// </summary>
    private static void Label(GameObject parent, string name, string textID)
    {
        Text text = Child<Text>(parent, name);
        LocalizedText label = Add<LocalizedText>(text.gameObject);
        label.targetText = text;
        label.textID = textID;
    }

    /// <summary>
    /// After Blank, the anchors are moved into the prepare, battle and end windows. The end-window
    /// buttons call RestartMission and ExitBattle. Five hidden skill buttons each get an Image, a
    /// Button and a blanked SkillUI.
    /// </summary>
    private static Battle BuildBattle()
    {
        Battle battle = Add<Battle>(Obj("Battle"));
        Blank(battle);
        battle.cardUIPrefab = Content.allyCard;
        battle.rewardPrefab = Content.rewardBox;
        battle.statusPrefab = Content.statusIndicator;
        battle.battleHeroPrefab = Content.battleHero;
        foreach (Transform anchor in new[] { battle.allyAncor, battle.enemyAncor, battle.teamAncor })
        {
            anchor.SetParent(battle.prepareWindow.transform);
        }
        foreach (Transform anchor in new[] { battle.allyTeamBattleAncor, battle.enemyTeamBattleAncor, battle.playerIndicatorAncor, battle.enemyIndicatorAncor })
        {
            anchor.SetParent(battle.battleWindow.transform);
        }
        battle.rewardAncor.SetParent(battle.battleEndWindow.transform);
        battle.restartBattleButton.transform.SetParent(battle.battleEndWindow.transform);
        Wire(battle.restartBattleButton, battle, "RestartMission");
        Wire(Child<Button>(battle.battleEndWindow, "ExitBattle"), battle, "ExitBattle");
        battle.skillButtons = List(5, i =>
        {
            GameObject button = Obj("skill" + i, battle.battleWindow, false);
            Add<Image>(button);
            Add<Button>(button);
            return Blank(Add<SkillUI>(button));
        });
        // The AutoBattle toggle is kept in no field here, only as a child of the battle window.
        Child<Toggle>(battle.battleWindow, "AutoBattle");
        return battle;
    }

    /// <summary>
    /// Rewards grow with level. First clear gives exp 50 + 25 * level, money 25 + 15 * level and an
    /// item at chance 50; later clears give exp 50 + 15 * level and money 25 + 10 * level. For
    /// level 1 that is 75 exp and 40 money first, then 65 and 35. The mission's own button starts
    /// it, and every enemy is a random candidate.
    /// </summary>
    private static StoryMission AddStoryMission(StoryPart part, string id, int level, int energy, List<Enemy> enemies, AssistentText end, Mission start)
    {
        GameObject go = Obj("Mission" + id, part.gameObject);
        Add<Image>(go);
        StoryMission mission = Add<StoryMission>(go);
        Wire(Add<Button>(go), mission, "StartMission");
        mission.missionID = id;
        mission.level = level;
        mission.energyCount = energy;
        mission.randomEnemyCount = 1;
        mission.enemies = enemies;
        mission.randomEnemy = Content.enemies.ToList();
        mission.rewardsFirst = new List<QuestPoint.Price> { Price(PriceType.Exp, 50 + 25 * level), Price(PriceType.Money, 25 + 15 * level), Price(PriceType.Item, -1, 50) };
        mission.rewards = new List<QuestPoint.Price> { Price(PriceType.Exp, 50 + 15 * level), Price(PriceType.Money, 25 + 10 * level) };
        mission.storyPart = part;
        mission.battleBack = Add<IconPack>(go);
        mission.battleBack.sprites = Arts("storyBack" + id, 1);
        mission.endMessage = end;
        mission.startStoryMission = start;
        part.missions.Add(mission);
        return mission;
    }

    /// <summary>
    /// Both chapters start hidden. M1 starts the StoryNextMission mission, and M2 ends chapter one
    /// with its message. Chapter two names chapter one as its previous part and gives M3 and M4
    /// every enemy. Content must have built the enemies, missions and messages first.
    /// </summary>
    private static StoryUI BuildStory()
    {
        StoryUI story = Add<StoryUI>(Obj("StoryUI"));
        StoryPart first = Add<StoryPart>(Obj("Chapter1", story.gameObject, false));
        first.storyPartID = "Chapter1";
        first.storyName = "Глава 1";
        AddStoryMission(first, "M1", 1, 2, new List<Enemy> { Content.enemies[0] }, null, Content.missions["StoryNextMission"]);
        AddStoryMission(first, "M2", 2, 3, new List<Enemy> { Content.enemies[1] }, Content.chapterOneEnd, null);
        StoryPart second = Add<StoryPart>(Obj("Chapter2", story.gameObject, false));
        second.storyPartID = "Chapter2";
        second.storyName = "Глава 2";
        second.previosStory = first;
        AddStoryMission(second, "M3", 3, 3, Content.enemies.ToList(), null, null);
        AddStoryMission(second, "M4", 4, 4, Content.enemies.ToList(), Content.chapterTwoEnd, null);
        story.allStories = new List<StoryPart> { first, second };
        return story;
    }

    /// <summary>
    /// currSkill is looked up in Content.skills, so the name must be one of the four player skills
    /// or the dictionary throws. Level n costs cost * (n + 1): FireBall at 5 costs 5 then 10, and
    /// Rage at 3 costs 3 then 6. Selecting and upgrading are wired to SelectSkill and BuySkill.
    /// </summary>
    private static SkillUnlockBox UnlockBox(GameObject list, string skill, bool unlocked, int needLvl, CostType type, int cost)
    {
        SkillUnlockBox box = Blank(Add<SkillUnlockBox>(Obj("Skill" + skill, list)));
        box.currSkill = Content.skills[skill];
        box.skillUnlockID = skill;
        box.unlocked = unlocked;
        box.needLvl = needLvl;
        box.costList = List(2, level => new SkillUnlockBox.SkillCost { cost = cost * (level + 1), currencyType = type, costIcon = Art("soul" + type) });
        Wire(box.selectSkill, box, "SelectSkill");
        Wire(box.upgrade, box, "BuySkill");
        return box;
    }

    private static SkillWindowUI BuildSkillWindow()
    {
        SkillWindowUI window = Blank(Add<SkillWindowUI>(Obj("SkillWindowUI")));
        // Blank made this window hidden, so it is shown here.
        window.playerSkillsWindow.SetActive(true);
        // Five skill boxes, each with learn cost 2000.
        window.skillBoxUIs = List(5, i =>
        {
            SkillBoxUI box = Add<SkillBoxUI>(Obj("SkillBox" + i, window.playerSkillsWindow));
            box.learnCost = 2000;
            box.emptySkillIcon = Art("emptySkill");
            return Blank(box);
        });
        GameObject list = Obj("SkillList", window.allSkillsWindow);
        window.skillUnlockBoxUI = new List<SkillUnlockBox>
        {
            UnlockBox(list, "FireBall", true, 1, CostType.small, 5),
            UnlockBox(list, "Heal", false, 1, CostType.small, 5),
            UnlockBox(list, "Rage", false, 2, CostType.mid, 3),
            UnlockBox(list, "TargetStrikes", false, 1, CostType.big, 2)
        };
        // Every player skill gets chance 1. The dictionary holds only ownerless skills, so ally
        // and enemy skills never appear.
        window.skillChances = Content.skills.Values.Select(s => new SkillWindowUI.SkillChance { skill = s, chance = 1 }).ToList();
        return window;
    }

    private static void BuildAdsReward()
    {
        AdsRewardUI ads = Blank(Add<AdsRewardUI>(Obj("AdsRewardUI")));
        // The bar's maximum matches the highest tier, 120.
        ads.rewardBar.maxValue = 120;
        ads.adsRewardVariants = Arts("adsReward", 18);
        ads.adsRewardText = Enum.GetNames(typeof(PriceType)).ToList();
        // Tier i pairs with price i: 1 watch gives 10 crystals, 10 give 5000 money, 60 give 3 exp
        // chips and 120 give 100 crystals.
        int[] tiers = { 1, 10, 60, 120 };
        QuestPoint.Price[] prices = { Price(PriceType.Crystals, 10), Price(PriceType.Money, 5000), Price(PriceType.ExpChip, 3), Price(PriceType.Crystals, 100) };
        ads.rewardButtons = List(4, i =>
        {
            Button button = Child<Button>(ads.adsWindow, "reward" + tiers[i]);
            Add<Image>(button.gameObject);
            // Each button starts non-interactable and calls PickUpReward with its tier number as
            // the argument.
            button.interactable = false;
            Wire(button, ads, "PickUpReward", tiers[i]);
            return new AdsRewardUI.RewardsButtons { rewardButton = button, rewardInfo = Child<Text>(button.gameObject, "info"), needWatch = tiers[i], adsPrice = prices[i] };
        });
    }

    /// <summary>
    /// Every item allows five buys a day. Only ally goods carry the ally box as their buy box; all
    /// others get null.
    /// </summary>
    private static ItemStore.ShopItem Goods(string id, ItemStore.ShopItem.ItemCurrency currency, int cost, ItemStore.ShopItem.ItemType type, string addType, int count = 0, string another = "")
    {
        return new ItemStore.ShopItem
        {
            buyItemID = id, currency = currency, cost = cost, currType = type, addType = addType, currCount = count,
            anotherType = another, dailyCount = 5, buyBox = type == ItemStore.ShopItem.ItemType.Ally ? Content.allyBox.gameObject : null
        };
    }

    private static void BuildStore()
    {
        ItemStore store = Blank(Add<ItemStore>(Obj("ItemStore")));
        store.simpleBoxCost = 50;
        store.topBoxCost = 150;
        // topBox is in Make's left-empty set, so Blank leaves it for this line.
        store.topBox = Content.topBox.gameObject;
        ItemStore.ShopItem.ItemCurrency money = ItemStore.ShopItem.ItemCurrency.Money, crystal = ItemStore.ShopItem.ItemCurrency.Crystal,
            heroMoney = ItemStore.ShopItem.ItemCurrency.HeroMoney, another = ItemStore.ShopItem.ItemCurrency.Another;
        ItemStore.ShopItem.ItemType item = ItemStore.ShopItem.ItemType.Item, ally = ItemStore.ShopItem.ItemType.Ally, currency = ItemStore.ShopItem.ItemType.Currency;
        // The entries paid in the Another currency carry an extra type string as their last
        // argument.
        store.allItems = new List<ItemStore.ShopItem>
        {
            Goods("itemSimple", money, 1000, item, "Simple"),
            Goods("itemLegendary", crystal, 100, item, "Legendary"),
            Goods("allySimple", money, 1000, ally, "Simple"),
            Goods("allyNormal", crystal, 200, ally, "Normal"),
            Goods("allyLegendary", another, 1, ally, "Normal", 0, "LegendaryDna"),
            Goods("expChip", money, 500, currency, "ExpChip", 1),
            Goods("expEliteChip", crystal, 20, currency, "ExpEliteChip", 1),
            Goods("skillSmall", money, 800, currency, "SkillSmall", 5),
            Goods("skillMid", another, 10, currency, "SkillMid", 3, "SmallSkill"),
            Goods("skillBig", another, 10, currency, "SkillBig", 1, "MidSkill"),
            Goods("rareCraft", money, 1000, currency, "RareCraft", 5),
            Goods("epicCraft", crystal, 20, currency, "EliteCraft", 5),
            Goods("legendaryCraft", another, 5, currency, "LegendaryCraft", 5, "DnaFull"),
            Goods("dnaFull", another, 10, currency, "DnaFull", 1, "DnaPart"),
            Goods("dnaPart", heroMoney, 10, currency, "DnaPart", 1),
            Goods("missionTicket", money, 300, currency, "MissionTicket", 1),
            Goods("expBoost", crystal, 50, currency, "ExpBust", 3600),
            Goods("moneyBoost", crystal, 50, currency, "MoneyBust", 3600),
            Goods("energy", crystal, 10, currency, "Energy", 20),
            Goods("money", crystal, 10, currency, "Money", 5000)
        };
    }
}
