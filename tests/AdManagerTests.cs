/*
 * Checks AdManager's daily caps, shared wait, reward rolls, view counts and interstitial turns.
 * Each test starts with Launch, which clears the scene, sets the unlocked level and calls Init,
 * and Host.Frame runs one Update on every object. Status events are read back through the fields
 * the constructor sets, and saved state is reached through ObscuredPrefs and PlayerPrefs keys.
 * Relaunching is how a test checks what AdManager saved and loads back.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;
using static AdAvialalityStatus;
using static GameLocations;
using static RewardType;

public class AdManagerTests : SceneTest
{
    private AdAvialalityStatus mRewarded;
    private TimeSpan mRewardedLeft;
    private AdAvialalityStatus mRevival;

    public AdManagerTests()
    {
        // Plain assignment replaces any handler an earlier Host or test added, so only these
        // fields record statuses.
        AdManager.OnRewardedVideoStatusChanged = (status, left) => { mRewarded = status; mRewardedLeft = left; };
        AdManager.OnRevivalVideoStatusChanged = (status, left) => mRevival = status;
    }

    // A launch of the game at a level: a new scene, and Init as the game's loader calls it.
    private static AdManager Launch(int level = 0)
    {
        ClearScene();
        // Set before Init, since AdManager reads the unlocked level from here: Launch(41) gives
        // larger rewards than Launch(0).
        ObscuredPrefs.SetInt("lastunlockedlevel", level);
        // After ClearScene this is a new AdManager, holding only what Init reloads from saved
        // prefs.
        AdManager ads = AutoSingletonManager<AdManager>.Instance;
        ads.Init();
        return ads;
    }

    private static void Revivals(AdManager ads, int count)
    {
        for (int i = 0; i < count; i++) {
            ads.UpdateViewCountForRevival();
        }
    }

    [Fact]
    public void Init_StartsTheDayFresh_AndStartsTheAdNetworks()
    {
        AdManager ads = Launch();
        Assert.True(ads.isRewardAvialableForTheDay(0));
        Assert.True(ads.isRevivalAvialableForTheDay(0));
        // The first video and interstitial load during a frame, not within Init.
        Assert.False(ads.IsVideoAdAvailable());
        Host.Frame();
        Assert.True(ads.IsVideoAdAvailable());
        Assert.True(ads.isInterstitialAdCached());
    }

    [Fact]
    public void Counters_AreSavedOnPauseAndQuit_AndRestoredTheSameUtcDay()
    {
        AdManager ads = Launch();
        Revivals(ads, 5);
        ads.gameObject.SendMessage("OnApplicationPause", false);
        Assert.True(Launch().isRevivalAvialableForTheDay(0)); // resuming saves nothing
        ads = Launch();
        Revivals(ads, 5);
        // Pausing with true saves the counters, so the relaunch below sees the five revivals.
        ads.gameObject.SendMessage("OnApplicationPause", true);
        ads = Launch();
        Assert.False(ads.isRevivalAvialableForTheDay(0));
        // Five revivals fill the cap for levels up to 20 but not the larger cap from level 21.
        Assert.True(ads.isRevivalAvialableForTheDay(21));
        Revivals(ads, 5);
        ads.gameObject.SendMessage("OnApplicationQuit");
        Assert.False(Launch().isRevivalAvialableForTheDay(21));
    }

    [Fact]
    public void Counters_FromAnotherUtcDay_AreReset_AtInitAndWhileTheGameRuns()
    {
        AdManager ads = Launch();
        Revivals(ads, 5);
        ads.gameObject.SendMessage("OnApplicationQuit");
        // The last view's time is saved as a DateTime.ToBinary string; backdating it a day makes
        // Init drop the saved counts.
        ObscuredPrefs.SetString("mLastViewTime", DateTime.UtcNow.AddDays(-1).ToBinary().ToString());
        ads = Launch();
        Assert.True(ads.isRevivalAvialableForTheDay(0));
        Revivals(ads, 5);
        Host.Frame();
        Assert.Equal(eQuataForTheDayIsOver, mRevival);
        // The game stays open past UTC midnight: the last view is now yesterday's.
        typeof(AdManager).GetField("mLastViewTime", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ads, DateTime.UtcNow.AddDays(-1));
        // Update checks the last view's UTC day each frame, so this frame resets the counts.
        Host.Frame();
        Assert.Equal(eShowFreeAd, mRevival);
        Assert.True(ads.isRevivalAvialableForTheDay(0));
    }

    [Fact]
    public void RewardedStatus_EveryFrame_FollowsTheLoad_TheWait_AndTheQuota()
    {
        AdManager ads = Launch();
        Host.Frame();
        Assert.Equal(eNoAd, mRewarded); // the first video is still loading
        Host.Frame();
        Assert.Equal(eShowFreeAd, mRewarded); // the day's first video skips the wait
        ads.getRewardInfoForLocation(eEnergyStore);
        Host.Frame();
        Assert.Equal(eWaitTillInterval, mRewarded);
        // The wait after a view is two minutes, less what has already passed.
        Assert.InRange(mRewardedLeft, TimeSpan.FromMinutes(1.9), TimeSpan.FromMinutes(2));
        // The work is in the condition: each check asks for a reward and records a view, until
        // eNone shows both caps are spent; 100 bounds the loop.
        for (int i = 0; i < 100 && ads.getRewardInfoForLocation(eCoinStore).mRewardType != eNone; i++) {
        }
        Host.Frame();
        Assert.Equal(eQuataForTheDayIsOver, mRewarded);
        // With the quota gone there is no wait to count down, so the time left is
        // TimeSpan.MaxValue.
        Assert.Equal(TimeSpan.MaxValue, mRewardedLeft);
    }

    [Fact]
    public void RevivalStatus_EveryFrame_AndTheDailyCapsByLevelTier()
    {
        AdManager ads = Launch();
        Host.Frame();
        Host.Frame();
        Assert.Equal(eShowFreeAd, mRevival);
        ads.UpdateViewCountForRevival();
        Host.Frame();
        Assert.Equal(eWaitTillInterval, mRevival);
        Assert.Equal(eWaitTillInterval, mRewarded); // the wait is shared
        // One plus four makes five revivals, the cap at level 0.
        Revivals(ads, 4);
        Host.Frame();
        Assert.Equal(eQuataForTheDayIsOver, mRevival);
        // Caps by tier, from these counts: 5 revivals up to level 20, 10 from 21 to 40, and from
        // 41 more than 10 but at most 20.
        Assert.False(ads.isRevivalAvialableForTheDay(20));
        Assert.True(ads.isRevivalAvialableForTheDay(21));
        Revivals(ads, 5);
        Assert.False(ads.isRevivalAvialableForTheDay(40));
        Assert.True(ads.isRevivalAvialableForTheDay(41));
        Revivals(ads, 10);
        Assert.False(ads.isRevivalAvialableForTheDay(41));
    }

    [Fact]
    public void RewardForLocation_GivesTheLocationsCurrency_AndRecordsTheView()
    {
        AdManager ads = Launch();
        RewardInfo energy = ads.getRewardInfoForLocation(eEnergyStore);
        // At level 0 the energy store gives a fixed 2 energy, and each call counts as a viewed
        // video.
        Assert.Equal((eEnergy, 2), (energy.mRewardType, energy.mRewardAmount));
        RewardInfo coins = ads.getRewardInfoForLocation(eCoinStore);
        Assert.Equal(eCoin, coins.mRewardType);
        Assert.InRange(coins.mRewardAmount, 10, 30);
        Assert.Equal(2, ads.getTotalViewedVideoCount());
    }

    [Fact]
    public void RewardForLocation_RollsByTier_ClampsToTheDailyCaps_ThenGivesTheOtherCurrency()
    {
        // Level 41 is in the top tier, where a roll gives 4 to 8 energy or 60 to 80 coins.
        AdManager ads = Launch(41);
        RewardInfo reward = ads.getRewardInfoForLocation(eEnergyStore);
        Assert.InRange(reward.mRewardAmount, 4, 8);
        int energy = 0;
        // The increment fetches the next reward after the body adds the current one, so the first
        // non-energy reward stays in reward and the coin loop counts it.
        for (int i = 0; i < 100 && reward.mRewardType == eEnergy; i++, reward = ads.getRewardInfoForLocation(eEnergyStore)) {
            energy += reward.mRewardAmount;
        }
        // Rolls of 4 to 8 still end on exactly 40, so the last one is cut to what the cap leaves:
        // at 36, a roll of 7 gives 4.
        Assert.Equal(40, energy);
        Assert.Equal(eCoin, reward.mRewardType);
        Assert.InRange(reward.mRewardAmount, 60, 80);
        int coins = 0;
        for (int i = 0; i < 100 && reward.mRewardType == eCoin; i++, reward = ads.getRewardInfoForLocation(eCoinStore)) {
            coins += reward.mRewardAmount;
        }
        // Coins are capped at 600 the same way; with both caps spent the reward is eNone and 0.
        Assert.Equal(600, coins);
        Assert.Equal((eNone, 0), (reward.mRewardType, reward.mRewardAmount));
    }

    [Fact]
    public void Preview_LeavesTheDayAlone_AndApplyingPreviews_ReachesTheCapExactly()
    {
        AdManager ads = Launch();
        RewardInfo preview = ads.getNextRewardInfoForLocation(eEnergyStore);
        Assert.Equal((eEnergy, 2), (preview.mRewardType, preview.mRewardAmount));
        Host.Frame();
        Host.Frame();
        Assert.Equal(eShowFreeAd, mRewarded);
        // A preview records no view and starts no wait.
        Assert.Equal(0, ads.getTotalViewedVideoCount());
        int energy = 0;
        for (int i = 0; i < 10 && preview.mRewardType == eEnergy; i++) {
            energy += preview.mRewardAmount;
            // Applying a preview records it: five previews of 2 energy reach the level-0 cap of
            // 10.
            ads.UpdateRewardInfo(preview, eEnergyStore);
            preview = ads.getNextRewardInfoForLocation(eEnergyStore);
        }
        Assert.Equal(10, energy);
        Assert.Equal(eCoin, preview.mRewardType);
        Assert.Equal(5, ads.getTotalViewedVideoCount());
        Host.Frame();
        Assert.Equal(eWaitTillInterval, mRewarded);
        ads.UpdateViewInfo(eCoinStore);
        Assert.Equal(6, ads.getTotalViewedVideoCount());
    }

    [Fact]
    public void DailyQuota_StaysOpenWhileEitherCapIsUnreached_ForTheLevelsTier()
    {
        AdManager ads = Launch(20);
        // Level 20 is still in the lowest tier; once its coin cap is spent, energy rewards are
        // given instead.
        for (int i = 0; i < 100 && ads.getRewardInfoForLocation(eCoinStore).mRewardType == eCoin; i++) {
        }
        Assert.True(ads.isRewardAvialableForTheDay(20)); // coins capped, energy given instead
        for (int i = 0; i < 100 && ads.getRewardInfoForLocation(eCoinStore).mRewardType != eNone; i++) {
        }
        Assert.False(ads.isRewardAvialableForTheDay(20));
        // Level 21 has larger caps, so the same views leave the day open there.
        Assert.True(ads.isRewardAvialableForTheDay(21));
    }

    [Fact]
    public void InterstitialCoins_RollByLevelBand_AndAddUp_WhileTurnsAlternate()
    {
        AdManager ads = Launch(19);
        int first = ads.GetRewardAmountInterstitial();
        Assert.InRange(first, 5, 7);
        // The level is read again on each call, so changing it moves the roll to the next band: 19
        // gives 5 to 7, 20 gives 8 to 15, 40 gives 16 to 34.
        ObscuredPrefs.SetInt("lastunlockedlevel", 20);
        int second = ads.GetRewardAmountInterstitial();
        Assert.InRange(second, 8, 15);
        ObscuredPrefs.SetInt("lastunlockedlevel", 40);
        int third = ads.GetRewardAmountInterstitial();
        Assert.InRange(third, 16, 34);
        // Every roll is added to the running total kept under interstitialCoinsAmount.
        Assert.Equal(first + second + third, ObscuredPrefs.GetInt("interstitialCoinsAmount"));
        Assert.Equal(new[] { true, false, true }, new[] { ads.isInterstitialTurn(), ads.isInterstitialTurn(), ads.isInterstitialTurn() });
    }

    [Fact]
    public void VideoAd_PlaysTheLoadedVideo_ThenLoadsTheNext()
    {
        AdManager ads = Launch();
        bool? rewarded = null;
        ads.ShowVideoAdForLocation(played => rewarded = played);
        // With nothing loaded yet the callback is called at once with false.
        Assert.False(rewarded);
        Host.Frame();
        Assert.True(ads.IsVideoAdAvailable());
        ads.ShowVideoAdForLocation(played => rewarded = played);
        // A loaded video reports true at once and is used up; the next frame loads another.
        Assert.True(rewarded);
        Assert.False(ads.IsVideoAdAvailable());
        Host.Frame();
        Assert.True(ads.IsVideoAdAvailable());
    }

    [Fact]
    public void RewardVideoConfig_IsReadFromTheShippedFile()
    {
        AdManager ads = Launch();
        Assert.True(ads.isRewardVideoEnabledForThisLocation(eLevelMap));
        Assert.False(ads.isRewardVideoEnabledForThisLocation(eOutOfEnergy));
        Assert.Equal(20, ads.getRewardCount(eCoin));
        Assert.Equal(3, ads.getRewardCount(eMoves));
        Assert.Equal(1, ads.getRewardCount(eNone)); // no entry: the default
        Assert.Equal(eEnergy, ads.getProductTypeForRewardVideo(eEnergyStore));
        // Store locations map to a fixed product type, while eLevelMap follows the sequence below.
        Assert.Equal(eMoves, ads.getProductTypeForRewardVideo(eOutOfMoves));
    }

    [Fact]
    public void ProductType_FollowsTheDistributionSequence_ByTodaysViews()
    {
        AdManager ads = Launch();
        // 50, 30 and 20 percent of 20 videos give 10, 6 and 4 turns, dealt out in turn.
        int[] expected = { 0, 1, 2, 0, 1, 2, 0, 1, 2, 0, 1, 2, 0, 1, 0, 1, 0, 0, 0, 0 };
        // Types with turns left are dealt in turn: four rounds of 0, 1, 2 use all 4 of type 2,
        // then 0, 1 twice use up type 1, and the last four are 0.
        foreach (int type in expected) {
            Assert.Equal((RewardType)type, ads.getProductTypeForRewardVideo(eLevelMap));
            ads.updateVideoViewCountForLocation(eLevelMap);
        }
        Assert.Equal(20, ads.getTotalViewedVideoCount());
    }

    [Fact]
    public void ViewCount_FromAnotherDay_StartsAgain()
    {
        AdManager ads = Launch();
        // View records sit under reward_ads as rv_ plus the location name, with a local date
        // string and a count.
        Dictionary<string, object> view = new Dictionary<string, object> { { "day", DateTime.Now.Date.AddDays(-1).ToString() }, { "count", 7 } };
        AutoSingletonManager<GameConfigManager>.Instance.UserAdDisplay = new Dictionary<string, object> {
            { "reward_ads", new Dictionary<string, object> { { "rv_eLevelMap", view } } } };
        // A record from another local day counts as zero views, so the next view makes 1, not 8.
        Assert.Equal(0, ads.getTotalViewedVideoCount());
        ads.updateVideoViewCountForLocation(eLevelMap);
        Assert.Equal(1, ads.getTotalViewedVideoCount());
        // One view today puts the sequence at its second entry, which for eLevelMap is eGoldBar.
        Assert.Equal(eGoldBar, ads.getProductTypeForRewardVideo(eLevelMap));
    }

    [Fact]
    public void RewardVideoAvailable_NeedsAConfiguredLocation_TheInterval_AndTheDailyTotal()
    {
        AdManager ads = Launch();
        Assert.True(ads.isRewardVideoAvailableNew(eCoinStore));
        Assert.False(ads.isRewardVideoAvailableNew(eOutOfEnergy));
        ads.getRewardInfoForLocation(eCoinStore);
        // After a reward the wait blocks every location, not only the one that paid.
        Assert.False(ads.isRewardVideoAvailableNew(eCoinStore));
        Assert.False(ads.isRewardVideoAvailableNew(eLevelMap));
        // The wait is timed from video_view_date, local ticks in PlayerPrefs; backdating it two
        // minutes ends the wait.
        PlayerPrefs.SetString("video_view_date", DateTime.Now.AddMinutes(-2).Ticks.ToString());
        Assert.True(ads.isRewardVideoAvailableNew(eCoinStore));
        // Nineteen more views plus the coin-store view make 20, the day's total for reward videos.
        for (int i = 1; i < 20; i++) {
            ads.updateVideoViewCountForLocation(eLevelMap);
        }
        PlayerPrefs.SetString("video_view_date", DateTime.Now.AddMinutes(-2).Ticks.ToString());
        Assert.False(ads.isRewardVideoAvailableNew(eCoinStore)); // the day's 20 videos are used up
    }

    [Fact]
    public void InterstitialAvailable_SkipsNoAdLevels_AndComesEveryIntervalAtALocation()
    {
        AdManager ads = Launch();
        // Level 2 gets no interstitial, and the coin store gets none at level 10.
        Assert.False(ads.isInterstitialAdAvailable(eLevelMap, 2));
        Assert.False(ads.isInterstitialAdAvailable(eCoinStore, 10));
        List<bool> levelEnds = new List<bool>();
        for (int i = 0; i < 6; i++) {
            levelEnds.Add(ads.isInterstitialAdAvailable(eLevelMap, 10));
            ads.UpdateInterstitialAdUser(eLevelMap);
        }
        Assert.Equal(new[] { true, true, false, false, true, false }, levelEnds);
    }

    [Fact]
    public void Interstitial_IsShownWhenCached_ElseTheNextIsRequested()
    {
        AdManager ads = Launch();
        Host.Frame();
        bool? shown = null;
        ads.displayInterstetialAdAtLocation(eLevelMap, 10, done => shown = done);
        // Showing finishes on the next frame, so the callback has not run yet.
        Assert.Null(shown);
        Host.Frame();
        Assert.True(shown);
        ads.displayInterstetialAdAtLocation(eLevelMap, 10, done => shown = done);
        // The cached ad was used, so this call fails at once and asks for the next, which one
        // frame loads.
        Assert.False(shown);
        Host.Frame();
        Assert.True(ads.isInterstitialAdCached());
        shown = null;
        ads.displayInterstetialAdAtLocation(eLevelMap, 2, done => shown = done);
        // At level 2 no ad is shown and the cached one is kept.
        Assert.False(shown);
        Assert.True(ads.isInterstitialAdCached());
    }

    [Fact]
    public void InterstitialForScene_LoadsOnlyWithNetwork_AndResetCallbacksAreNotCalled()
    {
        AdManager ads = Launch();
        Host.Frame();
        ads.displayInterstetialAdAtLocationScene();
        bool? loaded = null;
        Application.internetReachability = NetworkReachability.NotReachable;
        // Without network no load starts: no callback and nothing cached.
        ads.cacheInterstitialAdScene("scene", done => loaded = done);
        Host.Frame();
        Assert.Null(loaded);
        Assert.False(ads.isInterstitialAdCachedScene(1));
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        ads.cacheInterstitialAdScene("scene", done => loaded = done);
        Host.Frame();
        Assert.True(loaded);
        bool? completed = null;
        ads.displayInterstetialAdAtLocationScene(done => completed = done);
        // Resetting drops the callback given to the display call, so completed stays null.
        ads.ResetAdInterstitialCompletedCallBack();
        loaded = null;
        ads.cacheInterstitialAdScene("scene", done => loaded = done);
        // The load still finishes and caches the ad; only its callback is dropped.
        ads.ResetAdInterstitialAdLoadedCallBack();
        Host.Frame();
        Assert.Null(completed);
        Assert.Null(loaded);
        Assert.True(ads.isInterstitialAdCachedScene(1));
        ads.displayInterstetialAdAtLocationScene();
        ads.cacheInterstitialAd();
        Host.Frame();
        Assert.True(ads.isInterstitialAdCached());
    }
}
