/*
 * Plays the reveal of a newly gained ally. AddAlly colours the texts, background and particles by
 * rarity, hides the parts with instant fades and starts ShowHero. ShowHero fades the parts back in
 * stage by stage, schedules EndShow to show the close button, then bobs the icon while the window
 * stays open. Close fades everything out, stops the coroutine and move tweens and hides the
 * window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NewAllyWindow : MonoBehaviour
{
    public static NewAllyWindow instance;
    public Image backImg;
    public Text heroRare;
    public Text heroName;
    public Image heroImg;
    public Image heroBack;
    public GameObject mainWindow;
    public GameObject heroEffect;
    public List<Color> backColors;
    public List<Color> rareColors;
    public List<string> rareText;

    public bool isShow;
    public GameObject closeButton;

    private void Awake()
    {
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

    public void AddAlly(Ally newAlly)
    {
        isShow = true;

        heroName.text = newAlly.allyName;
        // rare indexes rareText, backColors and rareColors, so each list needs an entry per
        // rarity.
        heroRare.text = rareText[newAlly.rare];
        heroBack.color = backColors[newAlly.rare];

        heroEffect.GetComponent<ParticleSystem>().startColor = rareColors[newAlly.rare];
        heroRare.GetComponent<Outline>().effectColor = rareColors[newAlly.rare];
        heroName.GetComponent<Outline>().effectColor = rareColors[newAlly.rare];

        // A zero duration sets alpha 0 at once, so every stage starts from hidden.
        heroBack.DOFade(0, 0);
        heroName.DOFade(0, 0);
        heroRare.DOFade(0, 0);
        heroImg.DOFade(0, 0);

        heroImg.sprite = newAlly.charIcon;
        StartCoroutine(ShowHero());
    }

    IEnumerator ShowHero()
    {
        mainWindow.SetActive(true);
        // Each stage runs only while isShow is set, and EndShow clears it.
        if (isShow)
        {
            backImg.DOFade(1, 0.25f);
        }
        if (isShow)
        {
            // Timeline from the start: background at 0 s, icon and hero back at 0.5 s, effect at
            // 2.5 s, name and rarity at 3.5 s, close button at about 5 s.
            yield return new WaitForSeconds(0.5f);
            heroImg.DOFade(1, 0.1f);
            heroBack.DOFade(1, 4f);
        }

        if (isShow)
        {
            yield return new WaitForSeconds(2f);
            heroEffect.SetActive(true);
        }

        if (isShow)
        {
            yield return new WaitForSeconds(1f);
            heroName.DOFade(1, 0.5f);
            heroRare.DOFade(1, 0.5f);
            heroImg.DOColor(new Color(1, 1, 1), 1.5f);
            // EndShow is scheduled rather than awaited, so isShow is still set at the next check
            // and the bob loop starts.
            Invoke("EndShow", 1.5f);
        }

        if (isShow)
        {
            while (mainWindow.activeSelf)
            {
                // Moves the icon down, then up, by 10; each tween lasts 1.5 s but starts 1 s after
                // the last, and the loop ends once the window is hidden.
                heroImg.rectTransform.DOLocalMoveY(heroImg.rectTransform.localPosition.y - 10, 1.5f);
                yield return new WaitForSeconds(1f);
                heroImg.rectTransform.DOLocalMoveY(heroImg.rectTransform.localPosition.y + 10, 1.5f);
                yield return new WaitForSeconds(1f);
            }
        }
    }

    public void Skip()
    {
        
    }
    public void EndShow()
    {
        if (isShow)
        {
            isShow = false;
            // Clearing isShow lets EndShow act only once per reveal.
            closeButton.SetActive(true);
        }
    }

    public void Close()
    {
        heroBack.DOFade(0, 0.1f);
        heroName.DOFade(0, 0.1f);
        heroRare.DOFade(0, 0.1f);
        backImg.DOFade(0, 0.1f);
        // Returns the icon to black ready for the next reveal and resets its bob position, with
        // the bobbing stopped so that no move tween shifts it again.
        heroImg.DOColor(new Color(0, 0, 0), 0.1f);
        StopAllCoroutines();
        heroImg.rectTransform.DOKill();
        heroImg.rectTransform.localPosition = new Vector3(0,0,0);

        mainWindow.SetActive(false);
        closeButton.SetActive(false);
        heroEffect.SetActive(false);
    }
}
