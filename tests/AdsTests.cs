/*
 * Drives a fresh session through Play and checks the ad flow. A tapped ads point pays crystals and
 * ad progress only after Advertisement.FinishNextAd has been called. A reward tier pays once when
 * reached and stays collected across Restart. A purchase with no payment is refused and noted.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class AdsTests
{
    /// <summary>
    /// Adds an ads quest, taps the first active point of type Ads, then lets 0.1 s pass before the
    /// caller checks.
    /// </summary>
    private static Play TapAdsPoint(Play play)
    {
        QuestController.instance.AddAdsQuest();
        return play.Tap(QuestController.instance.activeQuests.Find(p => p.type == QuestPoint.PointType.Ads)).Wait(0.1f);
    }

    [Fact]
    public void AdsPointPaysOnlyForAFinishedVideo()
    {
        Play play = TapAdsPoint(new Play().SkipAssistant());
        Assert.Equal(0, Play.Stats.crystals);
        Assert.Equal(0, Play.Stats.adsProgress);

        Advertisement.FinishNextAd();
        TapAdsPoint(play);
        Assert.Equal(5, Play.Stats.crystals);
        Assert.Equal(1, Play.Stats.adsProgress);
        Assert.Equal("1/120", AdsRewardUI.instance.progressCount.text);
        Assert.True(AdsRewardUI.instance.adsWindow.activeSelf);
    }

    [Fact]
    public void RewardTierPaysOnceWhenReachedAndNotBefore()
    {
        Play play = new Play().SkipAssistant();
        Advertisement.FinishNextAd();
        TapAdsPoint(play);
        int crystals = Play.Stats.crystals;

        // A progress of 1 has not reached the tier of 10, so the command returns a non-null result
        // and no crystals are paid.
        Assert.NotNull(Game.Execute("AdsRewardUI PickUpReward 10"));
        Assert.Equal(crystals, Play.Stats.crystals);

        play.Wait(0.5f).Do("AdsRewardUI PickUpReward 1");
        Assert.Equal(crystals + 10, Play.Stats.crystals);
        Assert.NotNull(Game.Execute("AdsRewardUI PickUpReward 1"));
        Assert.Equal(crystals + 10, Play.Stats.crystals);
        Assert.True(AdsRewardUI.instance.rewardButtons[0].isPickup);

        play.Restart();
        Assert.True(AdsRewardUI.instance.rewardButtons[0].isPickup);
        Assert.Equal(1, Play.Stats.adsProgress);
    }

    [Fact]
    public void PurchaseIsRefusedUnpaid()
    {
        new Play().SkipAssistant().Do("IAPController BuyConsumable");
        Assert.Equal("store: consumable failed (unpaid)", Notes.lines[Notes.lines.Count - 1]);
    }
}
