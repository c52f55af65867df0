/*
 * Turns a slot into an item view and its pointer input into two actions. LoadUI copies icon,
 * level, tech number, rarity background and type badge from an Item, or blanks the slot for null.
 * A PressedCheck coroutine polls once per frame and adds up hold time; once the popup opens it
 * clears needWindow, so the click after release is dropped. A tap reaches OpenWindow, which shows
 * the item window or toggles equipping, chosen by whether the speed-change window is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Item slot that opens the item window on a short tap and shows a stat popup after holding for
/// more than 0.3 seconds; an empty slot does neither.
/// </summary>
public class ItemUI : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public Image graphics;
    public Image itemType;
    public Item item;
    public Text levelText;
    public Text techText;

    public List<Sprite> rareColors;
    public List<Color> rareOutlineColors;
    public List<Sprite> itemTypes;
    public Transform starsParent;

    public GameObject smallInfo;
    public Text smallInfoText;

    public ParticleSystem rareEffect;
    public Sprite emptyItem;

    public OpenType openType;
    private Button uiButton;
    private bool isPressed;
    private bool needWindow;
    private float pressTime;

    public enum OpenType
    {
        Inventory,
        FastEquip
    }
    // Start is called before the first frame update
    void Start()
    {
        uiButton = GetComponent<Button>();
        // OnEnable runs before Start and has already launched PressedCheck, so stopping first
        // leaves a single polling coroutine.
        StopAllCoroutines();
        StartCoroutine(PressedCheck());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnDisable()
    {
        // OnEnable starts PressedCheck again when the slot is re-enabled.
        StopAllCoroutines();
    }

    private void OnEnable()
    {
        StartCoroutine(PressedCheck());
    }

    public void LoadUI(Item loadItem, OpenType newOpenType)
    {
        openType = newOpenType;
        if (loadItem != null)
        {
            item = loadItem;
            graphics.sprite = loadItem.icon;
            RefreshUpgrade();
            // Shows tech × 5 − 5, with 0 replaced by 1: tech 1 gives "1", tech 3 gives "10".
            techText.text = ((loadItem.tech * 5) - 5).ToString();

            if (loadItem.tech * 5 - 5 == 0)
            {
                techText.text = "1";
            }

            // rare indexes rareOutlineColors and rareColors, so both lists need an entry for every
            // rarity value in use.
            techText.GetComponent<Outline>().effectColor = rareOutlineColors[loadItem.rare];
            GetComponent<Image>().sprite = rareColors[loadItem.rare];

            switch (item.itemType)
            {
                case Item.ItemType.Weapon:
                    itemType.sprite = itemTypes[0];
                    break;

                case Item.ItemType.Armor:
                    itemType.sprite = itemTypes[1];
                    break;

                case Item.ItemType.Accessory:
                    itemType.sprite = itemTypes[2];
                    break;
            }
            // The empty-slot branch hides the badge with alpha 0, so a filled slot sets alpha back
            // to 1.
            itemType.color = new Color(1, 1, 1, 1);
        }
        else
        {
            item = null;
            graphics.sprite = emptyItem;
            levelText.text = "";
            techText.text = "";
            // The badge is hidden by alpha rather than deactivated, and the slot falls back to the
            // first rarity background.
            itemType.color = new Color(1, 1, 1, 0);
            GetComponent<Image>().sprite = rareColors[0];
        }
    }

    public void OpenWindow()
    {
        // The stored openType is overwritten here, so the value passed to LoadUI does not decide
        // what a tap does.
        if (UIController.instance.speedChangeWindow.activeSelf)
        {
            openType = OpenType.FastEquip;
        }
        else
        {
            openType = OpenType.Inventory;
        }

        switch (openType)
        {
            case OpenType.Inventory:
                if (item != null)
                {
                    ItemWindowUI.instance.currItem = item;
                    ItemWindowUI.instance.OpenWindow(true);
                    AudioController.instance.ButtonClk();
                }
                break;

            case OpenType.FastEquip:
                if (item != null)
                {
                    ItemWindowUI.instance.currItem = item;
                    // Toggles the current state: an equipped item is unequipped and an unequipped
                    // one equipped, then the quick inventory is redrawn.
                    ItemWindowUI.instance.EquipItem(!item.isEquip);
                    UIController.instance.RefreshSpeedInventory();
                }
                break;
        }
    }

    public void OpenSmallInfo()
    {
        smallInfo.SetActive(true);
        smallInfoText.text = item.GetStatsInfo();
        // While shown, the popup sits under the UIController's transform; CloseSmallInfo puts it
        // back under this slot.
        smallInfo.transform.SetParent(UIController.instance.transform);
        // Clearing this stops OnPointerClick, which follows the release, from also opening the
        // window.
        needWindow = false;
    }

    public void PressButton()
    {
        
    }

    IEnumerator PressedCheck()
    {
        while (true)
        {
            // Yielding first makes each check run once per frame, and Time.deltaTime adds up the
            // held time.
            yield return null;
            if (isPressed)
            {     
                pressTime += Time.deltaTime;
                // An empty slot never gets the popup, and the activeSelf check keeps it from being
                // reopened every frame of the hold.
                if (pressTime > 0.3f && item != null)
                {
                    if (!smallInfo.activeSelf)
                    {
                        OpenSmallInfo();
                    }
                }
            }
        }
    }

    public void RefreshUpgrade()
    {
        if (item.level > 0)
        {
            levelText.text = "+" + item.level;
        }
        else
        {
            levelText.text = "";
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
        // Each press arms the tap again; only a long hold clears it.
        needWindow = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
        // Resetting the timer makes every hold count from zero.
        pressTime = 0;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (needWindow)
        {
            OpenWindow();
        }
    }

    public void CloseSmallInfo()
    {
        if (smallInfo.activeSelf)
        {
            smallInfo.SetActive(false);
            smallInfo.transform.SetParent(this.transform);
        }
    }
}
