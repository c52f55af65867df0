/*
 * Manages Unity Ads: interstitial ads on a cooldown, a banner that follows the battle state, and
 * rewarded videos. Awake reads the banner preference from playerStats and starts a 90-second
 * cooldown before the first interstitial. It also starts a loop that re-checks the banner every 20
 * seconds. ShowAds plays an interstitial only once the cooldown has ended, then restarts it. A
 * finished rewarded video raises PlayerStats.adsProgress, capped at 120, and opens the AdsRewardUI
 * window.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsController : MonoBehaviour
{

    public static AdsController instance;
    public PlayerStats playerStats;

    private bool isReady;

    public bool isShowBanner;

    public QuestPoint.Price videoReward;

    void Awake()
    {
        instance = this;
        // Read once here. Later changes reach the banner loop only by setting isShowBanner.
        isShowBanner = !playerStats.isHideSmallAds;
        // isReady stays false until this coroutine ends, so ShowAds does nothing for the first 90
        // seconds.
        StartCoroutine(Waiting(90));
        Advertisement.Initialize("YOUR_GAME_ID");
        StartCoroutine(ShowBannerWhenReady());                                                                           
    }
    // Use this for initialization

    void Start()
    {

    }

    private void Update()
    {

    }

    public void ShowAds()
    {
        if (isReady)
        {
            isReady = false;
            Advertisement.Show();
            // Each shown interstitial starts a new 90-second wait before the next one is allowed.
            StartCoroutine(Waiting(90));
        }
    }

    IEnumerator Waiting(float needWait)
    {
        yield return new WaitForSeconds(needWait);
        isReady = true;
    }

    IEnumerator ShowBannerWhenReady()
    {
        while (true)
        {
            // Polls every half second until the banner placement reports ready, then switches to
            // the 20-second cycle.
            if (!Advertisement.IsReady("banner"))
            {
                yield return new WaitForSeconds(0.5f);
                continue;
            }
            if (isShowBanner)
            {
                // The banner is shown only outside a fight and hidden during one.
                if (!Battle.instance.isFight)
                {
                    Advertisement.Banner.Show("banner");
                }
                else
                {
                    Advertisement.Banner.Hide();
                }
            }
            else
            {
                Advertisement.Banner.Hide();
            }
            yield return new WaitForSeconds(20);
        }
           
    }


    public void HideAds()
    {
        Advertisement.Banner.Hide();
    }


    public void ReShowAds()
    {
        if(isShowBanner)
            Advertisement.Banner.Show("banner");
    }

    //Video reward

    public void ShowVideoAds()
    {
        ShowAd();
    }

    public void ShowAd(string zone = "")
    {
        // An empty zone name is turned into null before the readiness check and the show call.
        if (zone == "")
            zone = null;

        ShowOptions options = new ShowOptions();
        options.resultCallback = AdCallbackHandler;
        
        // If the ad is not ready, nothing is shown and the callback never runs, so no progress or
        // reward is given.
        if (Advertisement.IsReady(zone))
        {
            Advertisement.Show(zone, options);
        }

    }

    void AdCallbackHandler(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Ad Finished. Rewarding player...");
                // Progress stops at 120, the same total that AdsRewardUI shows as "/120".
                if (PlayerStats.instance.adsProgress < 120)
                {
                    PlayerStats.instance.adsProgress += 1;
                }
                AdsRewardUI.instance.OpenGetReward(videoReward);

                break;
            case ShowResult.Skipped:
                Debug.Log("Ad skipped. Son, I am dissapointed in you");
                break;
            case ShowResult.Failed:
                Debug.Log("I swear this has never happened to me before");
                break;
        }
    }

    IEnumerator WaitForAd()
    {
        // Saves the current time scale and freezes time. After one frame it waits while an ad is
        // showing, then restores the saved scale.
        float currentTimeScale = Time.timeScale;
        Time.timeScale = 0f;

        yield return null;

        while (Advertisement.isShowing)
            yield return null;

        Time.timeScale = currentTimeScale;
    }
}
