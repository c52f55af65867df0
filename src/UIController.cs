/*
 * Drives the game's on-screen interface from one scene object that other code reaches through a
 * static instance: resource bars and counters, time-limited bonus badges, alert dots, inventory
 * and ally card lists, the battle screen, ally evolution and stats windows, and the pause menu.
 * Most list views are rebuilt by destroying every spawned element and instantiating one per entry
 * in Inventory.instance or PlayerStats.instance, so the UI mirrors those collections rather than
 * tracking changes. A shared isOpen flag and the lastOpenedWindow reference coordinate windows:
 * Escape closes the remembered window, and the pause menu opens only while isOpen is false. Battle
 * code and this class call into each other for attack targets and damage positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is usable from other objects' Start onward; if two instances exist, the
    /// one whose Awake ran last wins.
    /// </summary>
    public static UIController instance;
    public Slider hpBar;
    public Text hpCount;
    public Slider manaBar;
    public Text manaCount;
    public Slider expBar;
    public Text levelText;
    public Text moneyText;
    public Text crystalText;
    public Text energyText;
    public Image vignette;
    public GameObject doubleExpObj;
    public Text doubleExpCount;
    public GameObject doubleMoneyObj;
    public Text doubleMoneyCount;

    public GameObject characterControlPanel;
    public GameObject questControlPanel;

    public GameObject alertCharMain;
    public GameObject alertCharWindow;
    public GameObject alertInventory;
    public GameObject alertQuestMain;
    public GameObject alertQuestWindow;
    public Image fadeImage;

    /// <summary>
    /// Only one window is remembered; opening a second one replaces it, so Escape closes only the
    /// most recent.
    /// </summary>
    public GameObject lastOpenedWindow;
    /// <summary>
    /// True while a window, the battle screen or the pause menu is shown; OpenPauseMenu refuses to
    /// open while it is set.
    /// </summary>
    public bool isOpen = false;

    [Header("CharacterController")]
    public Image allyCharIcon;
    public Text playerStats;
    /// <summary>
    /// Slot layout used by RefreshPlayerItems: index 0 weapon, index 1 armor, indices from 2 the
    /// current ally's additional items.
    /// </summary>
    public List<ItemUI> playerEquipedItems;
    public RectTransform allyAncor;
    public AllyCardUI cardUIPrefab;
    public List<AllyCardUI> allyCardUIs;
    public Text maxAllyCount;

    [Header("SpeedController")]
    public RectTransform speedChangeAncor;
    public GameObject speedChangeWindow;
    public List<ItemUI> speedInventoryUIs;

    [Header("BattleController")]
    public GameObject battleWindow;
    public Slider enemyHp;
    public Text enemyHpCount;
    public Image enemySprite;
    public Image battleBackgrounds;
    public Image prepareBackgrounds;
    public Image endBackground;
    public Text combo;
    /// <summary>
    /// Spawned attack targets currently on the battle screen; GenerateAttackButton caps it at 20
    /// entries.
    /// </summary>
    public List<Button> attackButtons;

    [Header("InventoryController")]
    public RectTransform inventoryAncor;
    public ItemUI itemUIPrefab;
    public List<ItemUI> itemUIs;
    public Text itemsCount;

    //ally stats
    [Header("AllyStatsWindow")]
    public GameObject allyStatsWindow;
    public AllyCardUI allyStatsUI;
    public Text allyNameText, allyStoryText, allyMainSkillText, allyPassiveSkillText;
    public Slider allyExpBar;
    public Text allyExpCount, expChipCount, eliteExpChipCount;
    public GameObject SellWindow;
    public Text allyPrice, allyPriceSellWin;
    public Button openAllyInfo;

    //evolution
    [Header("Evolution")]
    public AllyCardUI evolutionAlly;
    public AllyCardUI targetFoodAlly;
    public Text evolutionCostText;
    public Image closeAllyFood;
    public List<AllyCardUI> foodAllies;
    public GameObject evolutionWindow;
    public Transform foodAncor;
    public Button foodAllyButton;

    [Header("Pause")]
    public GameObject pauseWindow;
    public Text langButtonText;
    public Text musicButtonText;
    public Text effectsButtonText;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
    }

    void Update()
    {
        // Escape acts as a universal back key, closing whatever OpenWindow last recorded.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseLastWindow();
        }
    }

    /// <summary>
    /// Rebuilds the inventory grid from scratch each call, so the order and count always match
    /// Inventory.instance.items.
    /// </summary>
    public void RefreshInventory()
    {
        for (int i = 0; i < itemUIs.Count; i++)
        {
            // Destroy removes objects at the end of the frame, so the old cells are only cleared
            // from the list here and vanish before the next frame renders.
            Destroy(itemUIs[i].gameObject);
        }
        itemUIs.Clear();
        for (int i = 0; i < Inventory.instance.items.Count; i++)
        {
            ItemUI itemUI = Instantiate(itemUIPrefab, inventoryAncor);
            itemUIs.Add(itemUI);
            itemUI.LoadUI(Inventory.instance.items[i], ItemUI.OpenType.Inventory);
        }
        // Shows used capacity, for example 7 items with maxItems 20 gives "7/20".
        itemsCount.text = Inventory.instance.items.Count + "/" + Inventory.instance.maxItems;
    }

    public void OpenCharControlPanel()
    {
        // Toggles rather than opens, so the same button both shows and hides the panel.
        characterControlPanel.SetActive(!characterControlPanel.activeSelf);
    }

    public void OpenQuestControlPanel()
    {
        questControlPanel.SetActive(!questControlPanel.activeSelf);
    }

    public void OpenWindow(GameObject openWindow)
    {
        openWindow.SetActive(true);
        // Adds a short 0.25 s bounce of 10% scale as the window appears; this is cosmetic only.
        openWindow.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.25f);
        // Recorded so CloseLastWindow (and Escape) can hide it later.
        lastOpenedWindow = openWindow;
        isOpen = true;
    }

    public void CloseLastWindow()
    {
        if (lastOpenedWindow != null)
        {
            lastOpenedWindow.SetActive(false);
            // The fast-equip window is shown on top of other windows, so it is also closed when
            // the last window closes.
            if (speedChangeWindow.activeSelf)
            {
                CloseSpeedInventory();
            }
        }
        // Cleared even when nothing was open, which also re-enables the pause menu, unless the
        // battle window is shown.
        lastOpenedWindow = null;
        isOpen = battleWindow.activeSelf;
    }

    public void ChangeHp(float currHp, float hpMax)
    {
        // The bar holds a 0 to 1 fraction tweened over 0.2 s; for example 45 of 120 hp moves it to
        // 0.375 while the text reads "45/120".
        hpBar.DOValue(currHp / hpMax, .2f);
        hpCount.text = Mathf.Round(currHp) + "/" + Mathf.Round(hpMax);
    }

    public void ChangeMana(float currMana, float manaMax)
    {
        manaBar.DOValue(currMana / manaMax, .2f);
        manaCount.text = Mathf.Round(currMana) + "/" + Mathf.Round(manaMax);
    }

    public void ChangeExp(float currExp, float expMax)
    {
        // Only the bar changes; there is no numeric experience label in this view.
        expBar.DOValue(currExp / expMax, .2f);
    }

    public void ChangeMoney(int moneyCount)
    {
        moneyText.text = moneyCount.ToString();
    }

    public void ChangeEnergyText()
    {
        // Reads energy straight from PlayerStats instead of taking arguments, so it must be called
        // after the values change.
        energyText.text = PlayerStats.instance.energy + "/" + PlayerStats.instance.energyMax;
    }

    public void ChangeCrystal(int crystalCount)
    {
        crystalText.text = crystalCount.ToString();
    }

    public void ChangeLevel(int level)
    {
        levelText.text = level.ToString();
    }

    public void ChangeDoubleExp(float count)
    {
        // count is in seconds. Each field is padded to two digits, and time.Hours only runs from 0
        // to 23, so whole days are dropped. For example, 90061 s shows "01:01:01". Zero or negative
        // hides the badge instead.
        TimeSpan time = TimeSpan.FromSeconds(count);
        string hours;
        if (time.Hours >= 10)
        {
            hours = time.Hours.ToString();
        }
        else
        {
            hours = "0" + time.Hours.ToString();
        }

        string minutes;
        if (time.Minutes >= 10)
        {
            minutes = time.Minutes.ToString();
        }
        else
        {
            minutes = "0" + time.Minutes.ToString();
        }

        string seconds;
        if (time.Seconds >= 10)
        {
            seconds = time.Seconds.ToString();
        }
        else
        {
            seconds = "0" + time.Seconds.ToString();
        }


        // The time string is built first even when the badge is about to be hidden; only a
        // positive count writes it to the label.
        if (count > 0)
        {
            if(!doubleExpObj.activeSelf)
            {
                doubleExpObj.SetActive(true);
            }
            doubleExpCount.text = hours + ":" + minutes + ":" + seconds;
        }
        else
        {
            if (doubleExpObj.activeSelf)
            {
                doubleExpObj.SetActive(false);
            }
        }
    }

    public void ChangeDoubleMoney(float count)
    {
        // Same two-digit formatting and hide-on-zero rule as ChangeDoubleExp, applied to the money
        // badge.
        TimeSpan time = TimeSpan.FromSeconds(count);
        string hours;
        if (time.Hours >= 10)
        {
            hours = time.Hours.ToString();
        }
        else
        {
            hours = "0" + time.Hours.ToString();
        }

        string minutes;
        if (time.Minutes >= 10)
        {
            minutes = time.Minutes.ToString();
        }
        else
        {
            minutes = "0" + time.Minutes.ToString();
        }

        string seconds;
        if (time.Seconds >= 10)
        {
            seconds = time.Seconds.ToString();
        }
        else
        {
            seconds = "0" + time.Seconds.ToString();
        }


        if (count > 0)
        {
            if (!doubleMoneyObj.activeSelf)
            {
                doubleMoneyObj.SetActive(true);
            }
            doubleMoneyCount.text = hours + ":" + minutes + ":" + seconds;
        }
        else
        {
            if (doubleMoneyObj.activeSelf)
            {
                doubleMoneyObj.SetActive(false);
            }
        }
    }

    public void OpenBattleWindow(bool open)
    {
        battleWindow.SetActive(open);
        // Keeping isOpen equal to the battle window's state blocks the pause menu for the whole
        // battle.
        isOpen = open;
    }

    /// <summary>
    /// Unrecognized alert types do nothing. The main badge is raised only while its panel is
    /// closed, because an open panel already shows the inner badge.
    /// </summary>
    public void AddAlert(string alertType)
    {
        switch (alertType)
        {
            case "Item":
                {
                    if (!characterControlPanel.activeSelf)
                    {
                        alertCharMain.SetActive(true);
                    }
                    alertInventory.SetActive(true);
                    break;
                }
            case "Ally":
                {
                    if (!characterControlPanel.activeSelf)
                    {
                        alertCharMain.SetActive(true);
                    }
                    alertCharWindow.SetActive(true);
                    break;
                }
            case "Quest":
                {
                    if (!questControlPanel.activeSelf)
                    {
                        alertQuestMain.SetActive(true);
                    }
                    alertQuestWindow.SetActive(true);
                    break;
                }
        }
    }

    /// <summary>
    /// Each key clears exactly one badge; unrecognized keys are ignored.
    /// </summary>
    public void DisableAlert(string disableType)
    {
        switch (disableType)
        {
            case "CharMain":
                {
                    alertCharMain.SetActive(false);
                    break;
                }
            case "QuestMain":
                {
                    alertQuestMain.SetActive(false);
                    break;
                }
            case "Item":
                {
                    alertInventory.SetActive(false);
                    break;
                }
            case "Ally":
                {
                    alertCharWindow.SetActive(false);
                    break;
                }
            case "Quest":
                {
                    alertQuestWindow.SetActive(false);
                    break;
                }
        }
    }

    public void RefreshPlayerItems()
    {
        for(int i = 0; i < playerEquipedItems.Count; i++)
        {
            // Cleared first so slots past the current ally's additional items don't keep items
            // from a previously shown ally.
            playerEquipedItems[i].item = null;
        }
        playerEquipedItems[0].item = PlayerStats.instance.currAlly.weapon;
        playerEquipedItems[1].item = PlayerStats.instance.currAlly.armor;
        for (int i = 0; i < PlayerStats.instance.currAlly.additionalItems.Count; i++)
        {
            // Additional items start at slot 2, after the weapon and armor slots.
            playerEquipedItems[2 + i].item = PlayerStats.instance.currAlly.additionalItems[i];
        }
        for (int i = 0; i < playerEquipedItems.Count; i++)
        {
            // Every slot is redrawn, including those left null, so empty slots are refreshed too.
            playerEquipedItems[i].LoadUI(playerEquipedItems[i].item, ItemUI.OpenType.Inventory);
        }
        // Shows ally capacity as owned over maximum, for example "3/10".
        maxAllyCount.text = PlayerStats.instance.allAllies.Count + "/" + PlayerStats.instance.maxAllies;
    }

    public void OpenSpeedInventory()
    {
        speedChangeWindow.SetActive(true);
        // Filled on every open so the list reflects items gained since it was last shown.
        RefreshSpeedInventory();
    }

    public void RefreshSpeedInventory()
    {
        for (int i = 0; i < speedInventoryUIs.Count; i++)
        {
            Destroy(speedInventoryUIs[i].gameObject);
        }
        speedInventoryUIs.Clear();
        for (int i = 0; i < Inventory.instance.items.Count; i++)
        {
            ItemUI itemUI = Instantiate(itemUIPrefab, speedChangeAncor);
            speedInventoryUIs.Add(itemUI);
            // Same rebuild as RefreshInventory, but cells open in FastEquip mode and live under
            // the fast-equip anchor.
            itemUI.LoadUI(Inventory.instance.items[i], ItemUI.OpenType.FastEquip);
        }
        // Also refreshes the equipped slots and stats text, so a fast equip shows its effect
        // immediately.
        GetPlayerStats();
    }

    public void CloseSpeedInventory()
    {
        speedChangeWindow.SetActive(false);
    }

    public void DelAlly()
    {
        // Removes the currently selected ally with false as the second argument, unlike
        // SellCurrAlly, then rebuilds the card list.
        PlayerStats.instance.DestroyAlly(PlayerStats.instance.currAlly, false);
        CreateAlliesCard();
    }

    public void CreateAlliesCard()
    {
        //destroy old cards
        for (int i = 0; i < allyCardUIs.Count; i++)
        {
            Destroy(allyCardUIs[i].gameObject);
        }
        allyCardUIs.Clear();

        //creating new card
        for (int i = 0; i < PlayerStats.instance.allAllies.Count; i++)
        {
            AllyCardUI allyCard = Instantiate(cardUIPrefab, allyAncor);
            allyCard.currAlly = PlayerStats.instance.allAllies[i];
            allyCard.Refresh();
            allyCardUIs.Add(allyCard);
        }
        // After rebuilding, the first card is selected, and GetPlayerStats then shows whichever
        // ally is current.
        allyCardUIs[0].Select();
        GetPlayerStats();
    }

    /// <summary>
    /// Redraws every card and clears all selection highlights without rebuilding the list.
    /// </summary>
    public void RefreshAllies()
    {
        for(int i = 0; i < allyCardUIs.Count; i++)
        {
            allyCardUIs[i].Refresh();
            allyCardUIs[i].Unselect();
        }
    }

    /// <summary>
    /// Used after equipment or ally changes: redraws the equipped slots, each ally card and the
    /// fast-equip list, which in turn calls GetPlayerStats.
    /// </summary>
    public void RefreshItems()
    {
        RefreshPlayerItems();
        for (int i = 0; i < allyCardUIs.Count; i++)
        {
            allyCardUIs[i].Refresh();
        }
        RefreshSpeedInventory();
    }

    public void ChangeEnemyHp(float currHp, float hpMax)
    {
        enemyHp.DOValue(currHp / hpMax, .2f);
        enemyHpCount.text = Mathf.Round(currHp) + "/" + Mathf.Round(hpMax);
    }

    public void GetPlayerStats()
    {
        RefreshPlayerItems();
        playerStats.text = PlayerStats.instance.currAlly.GetAllInfo();
        allyCharIcon.sprite = PlayerStats.instance.currAlly.charIcon;
        // The info button is hidden for the player's own character, so the ally stats window opens
        // only for other allies.
        if(PlayerStats.instance.currAlly == PlayerStats.instance.playerChar)
        {
            openAllyInfo.gameObject.SetActive(false);
        }
        else
        {
            openAllyInfo.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// One sprite is shared by the preparation, battle and end screens so all three match.
    /// </summary>
    public void SetBattleBackground(Sprite newSprite)
    {
        battleBackgrounds.sprite = newSprite;
        prepareBackgrounds.sprite = newSprite;
        endBackground.sprite = newSprite;
    }

    public void GenerateAttackButton()
    {
        // At most 20 targets exist at once; further calls do nothing until some are removed.
        if(attackButtons.Count < 20)
        {
            Button attackButton = Instantiate(Resources.Load<Button>("UI/Target"));
            attackButton.transform.parent = battleWindow.transform;
            // Integer Random.Range excludes its upper bound, so each coordinate lands from -300 to
            // 299 around the battle window's centre.
            attackButton.GetComponent<RectTransform>().localPosition = new Vector3(UnityEngine.Random.Range(-300, 300), UnityEngine.Random.Range(-300, 300));
            attackButton.GetComponent<RectTransform>().localScale = new Vector3(1, 1);
            // On click the attack is applied first, using the button's world position, and then
            // the button is removed.
            attackButton.onClick.AddListener(delegate { Battle.instance.AttackButton(attackButton.transform.position); });
            attackButton.onClick.AddListener(delegate { DeleteAttackButton(attackButton); });
            attackButtons.Add(attackButton);
            // With auto fight on, the new target is used immediately, so it is attacked and
            // removed in the same call that spawned it.
            if(Battle.instance.autoFight)
            {
                Battle.instance.AttackButton(attackButton.transform.position);
                DeleteAttackButton(attackButton);
            }
        }
    }

    public void DeleteAttackButton(Button button)
    {
        attackButtons.Remove(button);
        // The target's local position is stored on Battle before the object is destroyed.
        Battle.instance.lastDamagePos = button.GetComponent<RectTransform>().localPosition;
        Destroy(button.gameObject);
    }

    public void DeleteAllAttackButtons()
    {
        for (int i = 0; i < attackButtons.Count; i++)
        {
            // Clears every target, for example when a battle ends, without recording a damage
            // position.
            Destroy(attackButtons[i].gameObject);
        }
        attackButtons.Clear();
    }

    public void OpenEvolutionWindow()
    {
        evolutionWindow.SetActive(true);
        // Food cards from an earlier opening are discarded before the list is rebuilt for the
        // current ally.
        for(int i = 0; i < foodAllies.Count; i++)
        {
            Destroy(foodAllies[i].gameObject);
        }
        foodAllies.Clear();
        evolutionAlly.currAlly = PlayerStats.instance.currAlly;
        evolutionAlly.Refresh();
        // Below 6 stars the evolve button and a cost are shown; the cost is (stars + 1) × (rare² +
        // 1) × 750, so stars 2 and rare 3 give 3 × 10 × 750 = 22500.
        if(evolutionAlly.currAlly.stars < 6)
        {
            foodAllyButton.gameObject.SetActive(true);
            evolutionCostText.text = ((evolutionAlly.currAlly.stars + 1) * (evolutionAlly.currAlly.rare * evolutionAlly.currAlly.rare + 1) * 750).ToString();
        }
        else
        {
            foodAllyButton.gameObject.SetActive(false);
        }
        // The food slot starts empty and the evolve button disabled until SelectFoodAlly picks a
        // food ally.
        closeAllyFood.gameObject.SetActive(true);
        foodAllyButton.interactable = false;
        

        for (int i = 0; i < PlayerStats.instance.allAllies.Count; i++)
        {
            // A food candidate must be a different ally with the same funName and the same star
            // count as the one being evolved.
            if(evolutionAlly.currAlly != PlayerStats.instance.allAllies[i] && evolutionAlly.currAlly.funName == PlayerStats.instance.allAllies[i].funName && evolutionAlly.currAlly.stars == PlayerStats.instance.allAllies[i].stars)
            {
                AllyCardUI foodCard = Instantiate(cardUIPrefab, foodAncor);
                foodCard.currAlly = PlayerStats.instance.allAllies[i];
                // Marks the card so that clicking it goes through the evolution selection path.
                foodCard.selectType = AllyCardUI.SelectType.Evolution;
                foodCard.Refresh();
                foodAllies.Add(foodCard);
            }
        }
    }

    public void SelectFoodAlly(Ally currAlly)
    {
        // Fills the food slot, hides its empty-slot cover and enables the evolve button.
        targetFoodAlly.currAlly = currAlly;
        targetFoodAlly.Refresh();
        closeAllyFood.gameObject.SetActive(false);
        foodAllyButton.interactable = true;
    }

    public void UpAllyStars()
    {
        // Passes the evolving ally and the chosen food ally, in that order.
        PlayerStats.instance.UpStarsHero(evolutionAlly.currAlly, targetFoodAlly.currAlly);
    }

    public void CloseEvolutionWindow()
    {
        evolutionWindow.SetActive(false);
        // References are cleared so the next opening starts with an empty food slot, then the
        // character view is redrawn.
        targetFoodAlly.currAlly = null;
        evolutionAlly.currAlly = null;
        RefreshItems();
    }

    public void OpenAllyStatsWindow()
    {
        allyStatsWindow.SetActive(true);
        allyStatsUI.currAlly = PlayerStats.instance.currAlly;
        allyNameText.text = PlayerStats.instance.currAlly.allyName;
        allyStoryText.text = PlayerStats.instance.currAlly.allyStory;
        // Static texts are set once on open; values that change, such as experience and chip
        // counts, are set in RefreshAllyStatsWindow.
        allyMainSkillText.text = LangController.instance.GetText("activeSkill")+ LangController.instance.GetText(PlayerStats.instance.currAlly.skillInfo);
        allyPassiveSkillText.text = LangController.instance.GetText("passiveSkill") + LangController.instance.GetText(PlayerStats.instance.currAlly.passiveInfo);
        RefreshAllyStatsWindow();
    }

    public void RefreshAllyStatsWindow()
    {
        allyStatsUI.Refresh();
        // The float cast makes the division fractional, so if both values are integers, 30 of 120
        // gives 0.25 rather than 0.
        allyExpBar.value = (float)allyStatsUI.currAlly.exp / allyStatsUI.currAlly.expMax;
        allyExpCount.text = "Опыт: " + allyStatsUI.currAlly.exp + "/" + allyStatsUI.currAlly.expMax;
        // Each label shows the one chip used per click followed by the number held.
        expChipCount.text = "1 (" + Inventory.instance.expChip + ")";
        eliteExpChipCount.text = "1 (" + Inventory.instance.expEliteChip + ")";
        allyPrice.text = PlayerStats.instance.currAlly.allyCost.ToString();
        allyPriceSellWin.text = PlayerStats.instance.currAlly.allyCost.ToString();
    }

    public void SellCurrAlly()
    {
        // Passes true, unlike DelAlly, then hides the sell and stats windows and rebuilds the ally
        // cards.
        PlayerStats.instance.DestroyAlly(PlayerStats.instance.currAlly, true);
        SellWindow.SetActive(false);
        CloseAllyWindow();
        CreateAlliesCard();
    }

    public void UseChip(bool isElite)
    {
        PlayerStats.instance.UseExpChip(isElite);
        // Redrawn so the new experience and remaining chip counts appear at once.
        RefreshAllyStatsWindow();
    }

    public void CloseAllyWindow()
    {
        allyStatsWindow.SetActive(false);
    }

    public void OpenPauseMenu()
    {
        // Ignored while any window or the battle screen has set isOpen.
        if(!isOpen)
        {
            // The time scale is lowered to 0.05 rather than 0, so the game runs at 5% speed while
            // paused.
            Time.timeScale = 0.05f;
            pauseWindow.SetActive(true);
            // Button labels are refreshed on every opening so they match the current settings and
            // language.
            if(PlayerStats.instance.enableMusic)
            {
                musicButtonText.text = LangController.instance.GetText("musicOn");
            }
            else
            {
                musicButtonText.text = LangController.instance.GetText("musicOff");
            }

            if (PlayerStats.instance.enableEffects)
            {
                effectsButtonText.text = LangController.instance.GetText("effectsOn");
            }
            else
            {
                effectsButtonText.text = LangController.instance.GetText("effectsOff");
            }
            isOpen = true;
        }
    }

    public void ClosePauseMenu()
    {
        // Restores normal speed and clears isOpen, so the pause menu can be opened again.
        Time.timeScale = 1f;
        pauseWindow.SetActive(false);
        isOpen = false;
    }

    public void ChangeLanguage()
    {
        LangController.instance.ChangeLang();
        // The label is read after ChangeLang so it appears in the newly selected language.
        langButtonText.text = LangController.instance.GetText("langButton");
    }

    public void ChangeMusic()
    {
        // Flips the setting, then starts or stops playback and updates the label to match.
        PlayerStats.instance.enableMusic = !PlayerStats.instance.enableMusic;
        if (PlayerStats.instance.enableMusic)
        {
            AudioController.instance.Play();
            musicButtonText.text = LangController.instance.GetText("musicOn");
        }
        else
        {
            AudioController.instance.Stop();
            musicButtonText.text = LangController.instance.GetText("musicOff");
        }
    }

    public void ChangeEffects()
    {
        // Only the setting and its label change here; nothing is started or stopped.
        PlayerStats.instance.enableEffects = !PlayerStats.instance.enableEffects;
        if (PlayerStats.instance.enableEffects)
        {
           effectsButtonText.text = LangController.instance.GetText("effectsOn");
        }
        else
        {
            effectsButtonText.text = LangController.instance.GetText("effectsOff");
        }
    }

    public void OpenVk()
    {
        // Opens a fixed external community page through Application.OpenURL.
        Application.OpenURL("https://community.example/game-group");
    }
}
