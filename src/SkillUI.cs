/*
 * Drives one skill button: SetSkill binds a Skill and fills in its icons and mana cost, and two
 * coroutines started on enable poll every frame until the object is disabled. One shows reload
 * progress as the icon fill and turns the cost red when the player's mana is below it. The other
 * times how long the pointer is held and opens the tooltip after a long press. Pointer up closes
 * the tooltip and resets the timer, and a click fires UseSkill only for active skills.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkillUI : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public Skill currSkill;
    public Image icon;
    public Image backIcon;
    public GameObject smallInfo;
    public Text smallInfoText;
    public Text manaCostText;
    bool isPressed;
    float pressTime;
    // Use this for initialization
    void Start ()
    {
      
    }

    /// <summary>
    /// Marks the skill ready and sets reload to its full reloadRate, so the fill in CheckReload
    /// starts at 1. The front icon keeps its old sprite when the skill has none, but the back icon
    /// always takes the skill's sprite, even null.
    /// </summary>
    public void SetSkill(Skill newSkill)
    {
        currSkill = newSkill;
        currSkill.isReady = true;
        currSkill.reload = currSkill.reloadRate;
        if (currSkill.skillIcon != null)
        {
            icon.sprite = currSkill.skillIcon;
        }
        backIcon.sprite = currSkill.skillIcon;
        manaCostText.text = currSkill.manaCost.ToString();
    }
	// Update is called once per frame
	void Update ()
    {
	  
	}

    /// <summary>
    /// Stops both polling coroutines; OnEnable starts a fresh pair, so each enable runs exactly one
    /// of each.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
    }

    void OnEnable()
    {
        StartCoroutine(PressCheck());
        StartCoroutine(CheckReload());
    }

    IEnumerator CheckReload()
    {
        while (true)
        {
            yield return null;
            if(currSkill != null)
            {
                // Fill climbs from 0 to 1 as reload reaches reloadRate; for example, reload 2 of
                // reloadRate 4 shows half the icon.
                icon.fillAmount = currSkill.reload/ currSkill.reloadRate;
                // The cost is read back from the text set in SetSkill rather than from the skill,
                // so that text must hold a plain number.
                if (PlayerStats.instance.playerChar.mana < System.Convert.ToSingle(manaCostText.text))
                {
                    manaCostText.color = Color.red;
                }
                else 
                {
                    manaCostText.color = new Color32(0,198,255,255);
                }
            }
        }
    }

    IEnumerator PressCheck()
    {
        while(true)
        {
            yield return null;
            if(isPressed)
            {
                pressTime += Time.deltaTime;
            }
            // A press longer than 0.3 seconds opens the tooltip of the skill once; pressTime keeps
            // growing until pointer up resets it.
            if(pressTime > 0.3f && currSkill != null)
            {
                if(!smallInfo.activeSelf)
                {
                    OpenSmallInfo();
                }
            }
        }
    }

    public void OpenSmallInfo()
    {
        smallInfo.SetActive(true);
        smallInfoText.text = currSkill.skillInfo;
        smallInfo.transform.SetParent(UIController.instance.transform);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
        if(smallInfo.activeSelf)
        {
            smallInfo.SetActive(false);
            smallInfo.transform.SetParent(this.transform);
        }
        pressTime = 0;
    }

    /// <summary>
    /// Passive skills ignore clicks.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if(currSkill != null)
        {
            if(currSkill.skillType == Skill.SkillType.Active)
            {
                Debug.Log("SKILL BUTTON CLICK");
                currSkill.UseSkill();
            }
        }
    }
}
