/*
 * Drives a queued dialogue overlay: callers add messages to a shared list, and a coroutine shows
 * the head of that list by fading in the speaker portrait, name and background and typing the
 * localized text with a DOTween text tween. SkipMessage works in two steps keyed on showingText:
 * the first press completes the text at once, and the next press removes the head and then either
 * shows the following message or fades everything out. While a message is up, the skip button and
 * block panel catch raycasts and UIController.instance.isOpen is true.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AssistentUI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake so other scripts, such as the message triggers, can reach the overlay.
    /// </summary>
    public static AssistentUI instance;
    public Image assistentImage;
    public Image textBackground;
    public Image blockPanel;
    public Image background;
    public Text assistentName;
    public Text textPlace;
    public Button skipButton;
    
    public List<AssistentImage> assistentImages;
    /// <summary>
    /// Pending messages; index 0 is the one on screen, and only SkipCor removes it.
    /// </summary>
    public List<AssistMessage> messages;

    /// <summary>
    /// Becomes true when the typing tween completes or the first skip press fills in the text;
    /// SkipMessage reads it to choose between completing and advancing.
    /// </summary>
    public bool showingText;

    private void Awake()
    {
        background.gameObject.SetActive(true);
        instance = this;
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
    /// Returns the sprite of the first entry whose imageName matches, or null when none does;
    /// callers treat null as keeping the current portrait.
    /// </summary>
    public Sprite FindAssistentImage(AssistentImage.ImageName needAssistent)
    {
        Sprite foundSprite = null;

        for (int i = 0; i < assistentImages.Count; i++)
        {
            if(assistentImages[i].imageName == needAssistent)
            {
                foundSprite = assistentImages[i].sprite;
                break;
            }
        }

        return foundSprite;
    }

    /// <summary>
    /// If messages were already queued, the new coroutine shows messages[0], the older head, not
    /// the ones just appended.
    /// </summary>
    public void ShowOneMessage(List<AssistMessage> newMessages)
    {
        for (int i = 0; i < newMessages.Count; i++)
        {
            messages.Add(newMessages[i]);
        }

        ShowMessage();
    }

    public void ShowMessage()
    {
        StartCoroutine(MessageCor());
    }

    IEnumerator MessageCor()
    {
        // A portrait with no sprite is hidden instantly; otherwise it fades in and takes the head
        // owner's sprite when that differs from the current one.
        if(assistentImage.sprite == null)
        {
            assistentImage.DOFade(0, 0);
        }
        else
        {
            assistentImage.DOFade(1, 0.25f);
            if (messages.Count>0 && FindAssistentImage(messages[0].messageOwnerSprite) != null && assistentImage.sprite != FindAssistentImage(messages[0].messageOwnerSprite))
            {
                assistentImage.sprite = FindAssistentImage(messages[0].messageOwnerSprite);
            }
        }

        // Text and name are hidden and the text box dimmed to half before the 0.25 s wait, so the
        // new content appears only after it.
        textPlace.DOFade(0,0);
        assistentName.DOFade(0, 0.1f);
        textBackground.DOFade(0.5f, 0.1f);
        // Messages without needImage fade the background out; with a sprite, the sprite is swapped
        // now and faded in after the wait.
        if(!messages[0].needImage)
        {
            background.DOFade(0, 0.1f);            
        } 
        else if(messages[0].backgroundImg != null)
        {
            background.sprite = messages[0].backgroundImg;
        }
        
        yield return new WaitForSeconds(0.25f);

        if (messages[0].needImage)
        {
            if (messages[0].backgroundImg != null)
            {
                background.DOFade(1, 0.1f);
            }
        }
        skipButton.GetComponent<Image>().raycastTarget = true;
        blockPanel.raycastTarget = true;

        UIController.instance.isOpen = true;

        if (messages.Count > 0)
        {
            if (FindAssistentImage(messages[0].messageOwnerSprite) != null && assistentImage.sprite != FindAssistentImage(messages[0].messageOwnerSprite))
            {
                assistentImage.sprite = FindAssistentImage(messages[0].messageOwnerSprite);
                assistentImage.DOFade(1, 0.25f);
            }

            assistentName.text = messages[0].messageOwner;
            assistentName.DOFade(1, 0.1f);

            textPlace.text = "";
            showingText = false;

            string text = LangController.instance.GetText(messages[0].messageText);

            // Duration grows with length: a 200-character text types in 2 s. On completion the
            // next skip advances instead of completing.
            textPlace.DOText(text, text.Length * 0.01f, true).OnComplete(() => { ChangeShowing() ; });
            textPlace.DOFade(1, 0.1f);
        }
    }
    
    public void SkipMessage()
    {
        if (showingText)
        {
            StartCoroutine(SkipCor());
        } else
        {
            // Pausing the typing tween stops it from overwriting the full text set next.
            textPlace.DOPause();
            textPlace.text = LangController.instance.GetText(messages[0].messageText);
            showingText = true;

        }
    }

    public void ChangeShowing()
    {
        showingText = true;
    }

    IEnumerator SkipCor()
    {
        textPlace.DOPause();
        textPlace.text = "";
        if (messages.Count > 0)
        {
            messages.Remove(messages[0]);
        }

        if (messages.Count > 0)
        {
            ShowMessage();
        }
        else
        {
            // The delay lets the cleared text settle before the overlay fades out.
            yield return new WaitForSeconds(0.1f);

            background.DOFade(0, 0.1f);
            textPlace.DOFade(0, 0.1f);
            assistentName.DOFade(0, 0.1f);
            assistentImage.DOFade(0, 0.1f);
            textBackground.DOFade(0, 0.1f);

            skipButton.GetComponent<Image>().raycastTarget = false;
            blockPanel.raycastTarget = false;

            // Cleared only when the queue is empty, matching the true set in MessageCor.
            UIController.instance.isOpen = false;
        }
    }

    [System.Serializable]
    public class AssistentImage
    {
        public enum ImageName { Reya, EliteEnemy, Samurai, None, RknChan, Yandere }
        public ImageName imageName;
        public Sprite sprite;
    }

    [System.Serializable]
    public class AssistMessage
    {
        public string messageOwner;
        public string messageText;
        public AssistentImage.ImageName messageOwnerSprite;
        public Sprite backgroundImg;
        public bool needImage;

        public AssistMessage(string _text, string _owner, AssistentImage.ImageName _ownerSprite, Sprite _backgroundImg, bool _needImage)
        {
            messageText = _text;
            messageOwner = _owner;
            messageOwnerSprite = _ownerSprite;
            backgroundImg = _backgroundImg;
            needImage = _needImage;
        }
    }
}
