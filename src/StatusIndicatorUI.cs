/*
 * Shows one battle status as an icon with its remaining time and stack count. LoadStatus maps the
 * status type to a sprite by comparing enum names. A coroutine then refreshes the timer and count
 * each frame until lifeTime runs out. The object destroys itself when time runs out, when no
 * sprite matches, or when it is disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class StatusIndicatorUI : MonoBehaviour
{
    [System.Serializable]
    public class ImageType
    {
        public enum StatusType { BreakArmor, BreakAttack, Slow, Poison, Stun, UpAttack, UpArmor, Immunity, Invicible, Shield, Fast, Heal, ManaRegen, UnHeal, CounterAttack, AntiBuff }
        public Sprite indicator;
        public StatusType statusType;
    }

    public List<ImageType> indicators;
    public Image image;
    public Text timer;
    public Text countText;
    public Battle.BattleStatus currStatusInfo;
    // Use this for initialization
    void Start ()
    {
      
    }


	// Update is called once per frame
	void Update ()
    {
	 
	}

    public void LoadStatus(Battle.BattleStatus newStatus)
    {
        ImageType newType = null;
        for (int i = 0; i < indicators.Count; i++)
        {
            // Types are matched by name because the status's enum is a different type from
            // StatusType. A status with no same-named entry gets no indicator.
            if(newStatus.type.ToString() == indicators[i].statusType.ToString())
            {
                newType = indicators[i];
                break;
            }
        }

        if (newType != null)
        {
            image.sprite = newType.indicator;
            currStatusInfo = newStatus;
            StartCoroutine(ChangeTimer());
        }
        else
        {
            Destroy(gameObject);
        }
    }

    IEnumerator ChangeTimer()
    {
        yield return null;
        while (currStatusInfo != null)
        {
            yield return null;
            // Rounded to whole seconds; for example, 2.6 shows 3.
            timer.text = Mathf.Round(currStatusInfo.lifeTime).ToString();
            // The count is shown only for two or more stacks; a single stack leaves it blank.
            if(currStatusInfo.count > 1)
            {
                countText.text = currStatusInfo.count.ToString();
            }
            else
            {
                countText.text = "";
            }
            if (currStatusInfo.lifeTime <= 0)
            {
                currStatusInfo = null;
            }
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// A hidden indicator is destroyed rather than kept for reuse.
    /// </summary>
    void OnDisable()
    {
        Destroy(gameObject);
    }
}
