/*
 * Tracks a daily budget of rewarded-video coins, energy and revivals, restores it from
 * ObscuredPrefs for the same UTC day, and on each frame reports reward and revival video
 * availability through two static events. Reward amounts come from level tiers based on the
 * "lastunlockedlevel" preference and are clamped to per-day caps. A reward is either committed at
 * once by getRewardInfoForLocation, or previewed by getNextRewardInfoForLocation and committed
 * later by UpdateRewardInfo. Videos go to SupersonicAdManager and interstitials to AdmobManager,
 * while per-location enablement, view counts, distributions and interstitial intervals come from
 * GameConfigManager's AdConfig and user ad dictionaries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AdManager : AutoSingletonManager<AdManager> {

    /// <summary>
    /// Raised from Update on every frame with the rewarded-video status and the time left until the
    /// two-minute gap since the last view ends. The time is negative once the gap has passed; for
    /// example, 3 minutes after a view it is -1:00.
    /// </summary>
    public static System.Action<AdAvialalityStatus, TimeSpan> OnRewardedVideoStatusChanged;
    /// <summary>
    /// Works like the rewarded-video event, but the quota it reports is the daily revival count
    /// from getMaxRematchView. Both events measure the gap from the same mLastViewTime.
    /// </summary>
    public static System.Action<AdAvialalityStatus, TimeSpan> OnRevivalVideoStatusChanged;
	/// <summary>
	/// Coins granted from reward videos during the current UTC day; compared with getMaxCoinsPerDay
	/// and saved under "mTotalCoins".
	/// </summary>
	private int mTotalCoins;
	/// <summary>
	/// Energy granted from reward videos today; compared with getMaxEnergyPerDay.
	/// </summary>
	private int mTotalEnergy;
	/// <summary>
	/// UTC time of the most recent counted view. Its Date decides when Update rolls the counters
	/// over, and it also starts the wait between views. Before Init or Reset it is
	/// default(DateTime), whose date never equals today, so the first Update resets the counters
	/// and creates mRewardInfo.
	/// </summary>
	private DateTime mLastViewTime;
	private int mNextViewInterval;
	/// <summary>
	/// Minimum minutes between views, set to 2 by Init and Reset. mMaxTimeInterval holds the same
	/// value as a TimeSpan, so the two must be changed together.
	/// </summary>
	private int mMaxNextViewInterval;
	/// <summary>
	/// While false, a video is offered regardless of the gap since mLastViewTime.
	/// </summary>
	private bool mHasViewedAnyVideoForTheDay;
	private TimeSpan mMaxTimeInterval;
	private bool mIsShowingIntersitialAds;
	private int mTotalRevivals;
	/// <summary>
	/// One shared instance, returned by both reward getters and overwritten on each call. A
	/// RewardInfo returned earlier changes when either getter runs again, so read its fields before
	/// the next call. It exists only after Init or Reset.
	/// </summary>
	private RewardInfo mRewardInfo;

    public bool isShowingIntersitialAds
    {
		get {  return mIsShowingIntersitialAds; }
    }

    /// <summary>
    /// Defaults to true; it is only stored and exposed here.
    /// </summary>
    private bool mCanShowInterstitialAdsInMapScene = true;

    public bool canShowInterstitialAdsInMapScene
    {
        get { return mCanShowInterstitialAdsInMapScene; }
        set { mCanShowInterstitialAdsInMapScene = value; }
    }

    private void Awake()
    {
        // Keeps this manager, and its in-memory daily counters, alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        // Polled every frame, so listeners receive a status on each frame. When the quota is over,
        // the remaining time is TimeSpan.MaxValue. A new UTC day resets the counters, as Init does.
        if (mLastViewTime.Date != DateTime.UtcNow.Date) {
            Reset ();
        }
        CheckVideoViewStatus();
        CheckRevivalViewStatus();
    }

    void OnApplicationQuit()
    {
		// Clears the "showinterstatialAd" flag before the counters are saved.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("showinterstatialAd", false);
        SaveUserRewardStatus();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Counters are saved only when the app is paused, not when it resumes.
        if (pauseStatus)
        {
            SaveUserRewardStatus();
        }
    }

	public void Init(){
		// Defaults are set first, so when no saved state exists the counters start at zero.
		mTotalCoins = 0;
		mTotalEnergy = 0;
		mTotalRevivals = 0;
		mMaxNextViewInterval = 2; //2 mins
		mRewardInfo = new RewardInfo ();
		mHasViewedAnyVideoForTheDay = false;
		mLastViewTime = DateTime.UtcNow;
		mMaxTimeInterval = new System.TimeSpan(0,mMaxNextViewInterval,0);
		// Overwrites the defaults with saved counters when they belong to today's UTC date; for
		// any other date, GetUserRewardStatus calls Reset.
		GetUserRewardStatus ();
		// Both ad networks are initialised after the counters are ready. In this class,
		// AdmobManager serves interstitials and SupersonicAdManager serves reward videos.
		AutoSingletonManager<AdmobManager>.Instance.InitAdManager ();
		AutoSingletonManager<SupersonicAdManager>.Instance.InitAdManager ();
	}

	/// <summary>
	/// Key in plain PlayerPrefs, not ObscuredPrefs. It holds the local-time ticks of the last
	/// per-location view, written by updateVideoViewCountForLocation and read by
	/// isRewardVideoAvailableNew.
	/// </summary>
	private string PreferenceKeyViewTime = "video_view_date";
	/// <summary>
	/// Starts a new day with zeroed counters, a fresh RewardInfo and the two-minute gap.
	/// mLastViewTime is set to now, so Update does not reset again until the UTC date changes.
	/// Because the viewed flag is false, a video is offered at once. Nothing is written to
	/// ObscuredPrefs here; the zeros are saved on the next pause or quit.
	/// </summary>
	void Reset(){
		mTotalCoins = 0;
		mTotalEnergy = 0;
		mTotalRevivals = 0;
		mMaxNextViewInterval = 2; //2 mins
		mRewardInfo = new RewardInfo ();
		mHasViewedAnyVideoForTheDay = false;
		mLastViewTime = DateTime.UtcNow;
		mMaxTimeInterval = new System.TimeSpan(0,mMaxNextViewInterval,0);
		DontDestroyOnLoad(gameObject);
	}

	void SaveUserRewardStatus(){
		DebugUtility.Log ("SaveUserRewardStatus ****** ");
		// ToBinary keeps the DateTime Kind, so the UTC value read back by FromBinary compares
		// correctly with DateTime.UtcNow.Date.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("mLastViewTime",mLastViewTime.ToBinary().ToString());
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("mTotalCoins", mTotalCoins);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("mTotalEnergy", mTotalEnergy);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("mTotalRevivals", mTotalRevivals);
		// The flag is stored as 1 or 0 through SetInt, and GetUserRewardStatus treats only 1 as
		// true.
		int viewVideoForDay = mHasViewedAnyVideoForTheDay ? 1 : 0;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("mHasViewedAnyVideoForTheDay",viewVideoForDay);
	}

	void GetUserRewardStatus(){
		DebugUtility.Log ("GetUserRewardStatus ******");
		// State is restored only when a stored time string longer than one character exists;
		// otherwise Init's zero defaults stay. A stored value that is not a number makes
		// Convert.ToInt64 throw.
		if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString ("mLastViewTime").Length > 1) { 
			mLastViewTime = DateTime.FromBinary (Convert.ToInt64 (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString ("mLastViewTime")));
			DebugUtility.Log ("GetUserRewardStatus ****** mLastViewTime " + mLastViewTime);
			// Counters are restored only for the same UTC date. For example, a save made yesterday
			// leads to Reset, so yesterday's 200 coins do not block today's rewards.
			if(mLastViewTime.Date == DateTime.UtcNow.Date){
				DebugUtility.Log ("GetUserRewardStatus ------ SAME DATE ");
				mTotalCoins = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("mTotalCoins");
				mTotalEnergy = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("mTotalEnergy");
				mTotalRevivals = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("mTotalRevivals");
				int viewVideoForDay =  CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("mHasViewedAnyVideoForTheDay");
				mHasViewedAnyVideoForTheDay = viewVideoForDay == 1;
			}else{
				DebugUtility.Log ("GetUserRewardStatus ****** NOT SAME DATE ");
				Reset();
			}
		}
	}

	private void CheckVideoViewStatus(){
				// The quota check comes first. For example, at level 10 with 200 coins and 10
				// energy already granted, no later check runs.
				if(isRewardAvialableForTheDay (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt ("lastunlockedlevel"))==false){
				if (OnRewardedVideoStatusChanged != null) {

                    OnRewardedVideoStatusChanged (AdAvialalityStatus.eQuataForTheDayIsOver, TimeSpan.MaxValue);
                }
                return;
            }

            // Elapsed time since the last counted view. With a 2-minute mMaxTimeInterval, 30
            // seconds elapsed gives a remaining time of 1:30.
            TimeSpan timeInterval = DateTime.UtcNow.Subtract (mLastViewTime);
		    TimeSpan remainingTime = mMaxTimeInterval - timeInterval;
            // A free ad is offered when two minutes have passed or nothing was viewed today, but
            // only if Supersonic reports a loaded video. When none is loaded, control falls
            // through to the eNoAd branch.
            if (timeInterval.TotalMinutes > mMaxNextViewInterval || !mHasViewedAnyVideoForTheDay){
                if(AutoSingletonManager<SupersonicAdManager>.Instance.IsVideoAdAvailable()){
                    if (OnRewardedVideoStatusChanged != null) {
				        OnRewardedVideoStatusChanged(AdAvialalityStatus.eShowFreeAd, remainingTime);
                    }
                    return;

                }
			} 
            
            // Reached only when no free ad was sent. It sends eNoAd when no video is loaded,
            // otherwise eWaitTillInterval, because a loaded video at this point means a view
            // happened today within the last two minutes.
            if(AutoSingletonManager<SupersonicAdManager>.Instance.IsVideoAdAvailable()==false){
                if (OnRewardedVideoStatusChanged != null) {
			        OnRewardedVideoStatusChanged (AdAvialalityStatus.eNoAd,remainingTime);
                }
            } else {
                if(timeInterval.TotalMinutes> mMaxNextViewInterval == false){
                    if (OnRewardedVideoStatusChanged != null) {
		                OnRewardedVideoStatusChanged (AdAvialalityStatus.eWaitTillInterval,remainingTime);
                    }
                }
            }
	}

    /// <summary>
    /// Mirrors CheckVideoViewStatus, using the revival count as the quota. Both checks share
    /// mLastViewTime and mHasViewedAnyVideoForTheDay, so a coin or energy view also starts the
    /// two-minute wait for revivals, and a revival view starts it for rewards.
    /// </summary>
    private void CheckRevivalViewStatus()
    {
        if (isRevivalAvialableForTheDay(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("lastunlockedlevel")) == false)
        {
            if (OnRevivalVideoStatusChanged != null)
            {
                OnRevivalVideoStatusChanged(AdAvialalityStatus.eQuataForTheDayIsOver, TimeSpan.MaxValue);
            }
            return;
        }

        TimeSpan timeInterval = DateTime.UtcNow.Subtract (mLastViewTime);
        TimeSpan remainingTime = mMaxTimeInterval - timeInterval;
        if (timeInterval.TotalMinutes > mMaxNextViewInterval || !mHasViewedAnyVideoForTheDay)
        {
            if (AutoSingletonManager<SupersonicAdManager>.Instance.IsVideoAdAvailable()) {
                if (OnRevivalVideoStatusChanged != null)
                {
                    OnRevivalVideoStatusChanged(AdAvialalityStatus.eShowFreeAd, remainingTime);
                }
                return;

            }
		}

		if(AutoSingletonManager<SupersonicAdManager>.Instance.IsVideoAdAvailable()==false)
		{
            if (OnRevivalVideoStatusChanged != null)
            {
                OnRevivalVideoStatusChanged(AdAvialalityStatus.eNoAd, remainingTime);
            }
		}
		else
		{
			if(timeInterval.TotalMinutes > mMaxNextViewInterval == false){
				if (OnRevivalVideoStatusChanged != null) {
                    OnRevivalVideoStatusChanged(AdAvialalityStatus.eWaitTillInterval, remainingTime);
				}
         	}
      	}
    }



    /// <summary>
    /// Lower bound of the random energy reward by level tier: 2 up to level 40, 4 above.
    /// </summary>
    private int getMinRandEnergy(int currentLevel) {
        int minEnergy = 2;
        if (currentLevel <= 20) {
            minEnergy = 2;
        } else if (currentLevel > 20 && currentLevel <= 40) {
            minEnergy = 2;
        } else if (currentLevel > 40) {
            minEnergy = 4;
        }
        return minEnergy;
    }

    /// <summary>
    /// Upper bound of the random energy reward: 2 up to level 20, 4 for levels 21 to 40, 8 above.
    /// Callers add 1 because the int Random.Range excludes its maximum, so level 30 yields 2 to 4.
    /// </summary>
    private int getMaxRandEnergy(int currentLevel) {
        int maxEnergy = 2;
        if (currentLevel <= 20) {
            maxEnergy = 2;
        } else if (currentLevel > 20 && currentLevel <= 40) {
            maxEnergy = 4;
        } else if (currentLevel > 40) {
            maxEnergy = 8;
        }
        return maxEnergy;
    }

    /// <summary>
    /// Lower bound of the random coin reward: 10, 30 or 60 for levels up to 20, 21 to 40, and above
    /// 40.
    /// </summary>
    private int getMinRandCoin(int currentLevel) {
        int mincoin = 10;
        if (currentLevel <= 20) {
            mincoin = 10;
        } else if (currentLevel > 20 && currentLevel <= 40) {
            mincoin = 30;
        } else if (currentLevel > 40) {
            mincoin = 60;
        }
        return mincoin;
    }

    /// <summary>
    /// Upper bound of the random coin reward: 30, 60 or 80 for the same tiers. At level 50 a coin
    /// reward is drawn from 60 to 80 inclusive.
    /// </summary>
    private int getMaxRandCoin(int currentLevel) {
        int maxcoin = 30;
        if (currentLevel <= 20) {
            maxcoin = 30;
        } else if (currentLevel > 20 && currentLevel <= 40) {
            maxcoin = 60;
        } else if (currentLevel > 40) {
            maxcoin = 80;
        }
        return maxcoin;
    }

    /// <summary>
    /// Daily energy cap: 10, 20 or 40 for the three tiers. The branches cover every int, so the
    /// initial 5 is always replaced.
    /// </summary>
    private int getMaxEnergyPerDay(int currentLevel) {
		int energy = 5;
		if (currentLevel <= 20) {
			energy = 10;
		} else if (currentLevel > 20 && currentLevel <= 40) {
			energy = 20;
		} else if (currentLevel > 40) {
			energy = 40;
		}
		return energy;
	}

	/// <summary>
	/// Daily coin cap: 200, 400 or 600 for the three tiers.
	/// </summary>
	private int getMaxCoinsPerDay(int currentLevel) {
		int coin = 200;
		if (currentLevel <= 20) {
			coin = 200;
        } else if (currentLevel > 20 && currentLevel <= 40) {
			coin = 400;
		} else if (currentLevel > 40) {
			coin = 600;
		}
		return coin;
	}

    /// <summary>
    /// Daily revival limit used by isRevivalAvialableForTheDay: 5, 10 or 20 for the three tiers.
    /// </summary>
    private int getMaxRematchView(int currentLevel) {
        int rematchView = 5;
        if (currentLevel <= 20) {
            rematchView = 5;
        } else if (currentLevel > 20 && currentLevel <= 40) {
            rematchView = 10;
        } else if (currentLevel > 40) {
            rematchView = 20;
        }
        return rematchView;
    }

	/// <summary>
	/// Records today's view under "reward_ads" / "rv_" + location (another day's count starts
	/// again) and the view time for isRewardVideoAvailableNew.
	/// </summary>
	public void updateVideoViewCountForLocation(GameLocations location){
		// A null UserAdDisplay is replaced by a new dictionary, which is stored back at the end.
		Dictionary<string, object> userData = AutoSingletonManager<GameConfigManager>.Instance.UserAdDisplay ?? new Dictionary<string, object> ();
		object rewardAds = null;
		userData.TryGetValue ("reward_ads", out rewardAds);
		// The as-casts mean a "reward_ads" or location entry that is not a dictionary is treated
		// as absent and overwritten.
		Dictionary<string, object> rewardAdsData = rewardAds as Dictionary<string, object> ?? new Dictionary<string, object> ();
		// Days are compared as the text of the local date's ToString. The readers
		// getViewCountForLocation, getTotalViewedVideoCount and isRewardVideoAvailableNew build
		// the same string.
		string today = DateTime.Now.Date.ToString ();
		string locationKey = "rv_" + location.ToString ();
		object adObj = null;
		rewardAdsData.TryGetValue (locationKey, out adObj);
		Dictionary<string, object> lastView = adObj as Dictionary<string, object>;
		// The count continues only within the same day. A stored {day: today, count: 2} becomes 3,
		// while an earlier stored day restarts at 1. A stored entry without "day" or "count" makes
		// the indexer throw.
		int count = lastView != null && lastView ["day"].ToString () == today ? Convert.ToInt32 (lastView ["count"]) : 0;
		rewardAdsData [locationKey] = new Dictionary<string, object> { { "day", today }, { "count", count + 1 } };
		userData ["reward_ads"] = rewardAdsData;
		AutoSingletonManager<GameConfigManager>.Instance.UserAdDisplay = userData;
		// Local-time ticks saved as text; isRewardVideoAvailableNew rebuilds a DateTime from them
		// to measure the video interval.
		PlayerPrefs.SetString (PreferenceKeyViewTime, DateTime.Now.Ticks.ToString ());
	}

	/// <summary>
	/// Counts a revival and starts the shared two-minute wait. It does not touch the per-location
	/// counts in UserAdDisplay.
	/// </summary>
	public void UpdateViewCountForRevival()
	{
		mTotalRevivals++;
		mLastViewTime = DateTime.UtcNow;
		mHasViewedAnyVideoForTheDay = true;
		DebugUtility.Log ("mTotalRevivals " + mTotalRevivals);
	}

	/// <summary>
	/// Chooses a reward and commits it at once: the amount is added to today's totals, the view
	/// time is set, and the location count is increased. When both coins and energy are at their
	/// caps, it returns eNone with 0 and records nothing.
	/// </summary>
	public RewardInfo getRewardInfoForLocation (GameLocations location)
	{

		int currentLevel=CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("lastunlockedlevel");
		int maxCoins = getMaxCoinsPerDay (currentLevel);
		int maxEnergy = getMaxEnergyPerDay (currentLevel);
		DebugUtility.Log ("maxCoins " + maxCoins + " maxEnergy " + maxEnergy);
		RewardType rewardType = RewardType.eNone;
		int rewardAmount = 0;
		bool checkForEnergyfirst = true;
		// The energy store prefers energy, the coin store prefers coins, and the level map picks
		// at random. Any other location keeps the energy-first default.
		if (location == GameLocations.eEnergyStore) {
			//check for energy first
			checkForEnergyfirst = true;
		} else if (location == GameLocations.eCoinStore) {
			checkForEnergyfirst = false;
		} else if (location == GameLocations.eLevelMap) {
			// Random.Range with ints excludes the maximum, so randValue is 0 or 1, giving an even
			// split.
			int randValue = UnityEngine.Random.Range (0, 2);
			//check for coins on energy
			if (randValue == 1) {
				checkForEnergyfirst = true;
			} else {
				checkForEnergyfirst = false;
			}
		}
		DebugUtility.Log ("checkForEnergyfirst " + checkForEnergyfirst);
		// The preferred resource is used while it is under its cap; the other resource is tried
		// only when the preferred one is capped.
		if (checkForEnergyfirst) {
			if (mTotalEnergy < maxEnergy) {
				rewardAmount = UnityEngine.Random.Range (getMinRandEnergy(currentLevel), getMaxRandEnergy(currentLevel) + 1); 
				// Clamp to the cap. At level 10 with 9 energy granted and a roll of 2, the amount
				// becomes 10 - 9 = 1 and the total reaches exactly 10.
				if (mTotalEnergy + rewardAmount >= maxEnergy) {
					rewardAmount = maxEnergy - mTotalEnergy;
				}
				mTotalEnergy = mTotalEnergy + rewardAmount;
				rewardType = RewardType.eEnergy;
			} else if (mTotalCoins < maxCoins) {
				rewardAmount = UnityEngine.Random.Range (getMinRandCoin(currentLevel), getMaxRandCoin(currentLevel) + 1); 
				if (mTotalCoins + rewardAmount >= maxCoins) {
					rewardAmount = maxCoins - mTotalCoins;
				}
				mTotalCoins = mTotalCoins + rewardAmount;
				rewardType = RewardType.eCoin;
			} 
		} else {
			if (mTotalCoins < maxCoins) {
				rewardAmount = UnityEngine.Random.Range (getMinRandCoin(currentLevel), getMaxRandCoin(currentLevel) + 1);
				DebugUtility.Log ("check for coins " + rewardAmount);
				if (mTotalCoins + rewardAmount >= maxCoins) {
					rewardAmount = maxCoins - mTotalCoins;
				}
				DebugUtility.Log ("add coins " + mTotalCoins + " rewardAmount " + rewardAmount);
				mTotalCoins = mTotalCoins + rewardAmount;
				rewardType = RewardType.eCoin;
			} else if (mTotalEnergy < maxEnergy) {
				rewardAmount = UnityEngine.Random.Range (getMinRandEnergy(currentLevel), getMaxRandEnergy(currentLevel) + 1); 
				DebugUtility.Log ("check for energy " + rewardAmount);
				if (mTotalEnergy + rewardAmount >= maxEnergy) {
					rewardAmount = maxEnergy - mTotalEnergy;
				}
				DebugUtility.Log ("add energy " + mTotalCoins + " rewardAmount " + rewardAmount);
				mTotalEnergy = mTotalEnergy + rewardAmount;
				rewardType = RewardType.eEnergy;
			} 
		}
		mRewardInfo.mRewardType = rewardType;
		mRewardInfo.mRewardAmount = rewardAmount;

		DebugUtility.Log ("mRewardType " + mRewardInfo.mRewardType.ToString() + " rewardAmount " + rewardAmount);

		// Only a real reward counts as a view; an eNone result leaves the wait timer and
		// per-location counts unchanged.
		if (mRewardInfo.mRewardType != RewardType.eNone) { 
			mLastViewTime = DateTime.UtcNow;
			mHasViewedAnyVideoForTheDay = true;
			updateVideoViewCountForLocation (location);
		}
		DebugUtility.Log ("count coin " + mTotalCoins + " energy "+ mTotalEnergy );

		return mRewardInfo;
	}

    /// <summary>
    /// Gets the reward amount interstitial.
    /// </summary>
    /// <returns>The reward amount interstitial.</returns>
    public int GetRewardAmountInterstitial() {

        // Interstitial coin reward by tier. The boundaries here are below 20 and below 40, rather
        // than the up-to-20 and up-to-40 of the video tiers. The rewards are 5 to 7, 8 to 15, or
        // 16 to 34 coins, because the int Random.Range excludes its maximum.
        int rewardAmount = 0;
        int currentLevel = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("lastunlockedlevel");
        if (currentLevel < 20) {
            rewardAmount = UnityEngine.Random.Range(5, 8);
        } else if (currentLevel < 40) {
            rewardAmount = UnityEngine.Random.Range(8, 16);
        } else {
            rewardAmount = UnityEngine.Random.Range(16, 35);
        }
        // Each call adds the amount to the running "interstitialCoinsAmount" total, which starts
        // at 0 when the key is missing.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("interstitialCoinsAmount", CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("interstitialCoinsAmount", 0) + rewardAmount);
        return rewardAmount;
    }


    /// <summary>
    /// Determines whether this instance is interstitial turn.
    /// </summary>
    /// <returns><c>true</c> if this instance is interstitial turn; otherwise, <c>false</c>.</returns>
    public bool isInterstitialTurn() {
        // The first call ever seeds true. Each call then returns the stored value and flips it, so
        // results alternate true, false, true across calls and across sessions.
        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("interstitialTurnCount") == false) {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("interstitialTurnCount", true);
        }
        bool turnCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("interstitialTurnCount");
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("interstitialTurnCount", !turnCount);
        return turnCount;
    }

    /// <summary>
    /// Gets the max limit for interstitial.
    /// </summary>
    /// <returns>The max limit for interstitial.</returns>
    private int GetMaxLimitForInterstitial() {
        // Interstitial limit by level tier: 50, 100 or 200.
        int maxLimit = 100;
        int currentLevel = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("lastunlockedlevel");
        if (currentLevel <= 20) {
            maxLimit = 50;
        } else if (currentLevel > 20 && currentLevel <= 40) {
            maxLimit = 100;
        } else if (currentLevel > 40) {
            maxLimit = 200;
        }
        return maxLimit;
    }

	/// <summary>
	/// Only forwards to Supersonic with the callback; no daily counter changes here. The counters
	/// change only through UpdateViewInfo, UpdateRewardInfo, getRewardInfoForLocation or
	/// UpdateViewCountForRevival.
	/// </summary>
	public void ShowVideoAdForLocation(Action<bool>onAdRewardedSuccessCallBack=null){
                AutoSingletonManager<SupersonicAdManager>.Instance.ShowVideoAd(onAdRewardedSuccessCallBack);
                return;
     }

     /// <summary>
     /// Records a view without granting coins or energy: it starts the two-minute wait, marks today
     /// as viewed, and increases the location's count.
     /// </summary>
     public void UpdateViewInfo(GameLocations location){
				mLastViewTime = DateTime.UtcNow;
				mHasViewedAnyVideoForTheDay = true;
				updateVideoViewCountForLocation (location);
	}

	/// <summary>
	/// Uses the same selection and clamping as getRewardInfoForLocation, but commits nothing:
	/// totals, view time and location counts stay unchanged. Pass the result to UpdateRewardInfo to
	/// commit it. For the level map the coin flip repeats on each call, so two previews can differ.
	/// </summary>
	public RewardInfo getNextRewardInfoForLocation (GameLocations location)
	{
		
		int currentLevel=CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("lastunlockedlevel");
		int maxCoins = getMaxCoinsPerDay (currentLevel);
		int maxEnergy = getMaxEnergyPerDay (currentLevel);
		RewardType rewardType = RewardType.eNone;
		int rewardAmount = 0;
		bool checkForEnergyfirst = true;
		if (location == GameLocations.eEnergyStore) {
			//check for energy first
			checkForEnergyfirst = true;
		} else if (location == GameLocations.eCoinStore) {
			checkForEnergyfirst = false;
		} else if (location == GameLocations.eLevelMap) {
			int randValue = UnityEngine.Random.Range (0, 2);
			//check for coins on energy
			if (randValue == 1) {
				checkForEnergyfirst = true;
			} else {
				checkForEnergyfirst = false;
			}
		}
		if (checkForEnergyfirst) {
			if (mTotalEnergy < maxEnergy) {
				rewardAmount = UnityEngine.Random.Range (getMinRandEnergy(currentLevel), getMaxRandEnergy(currentLevel) + 1); 
				if (mTotalEnergy + rewardAmount >= maxEnergy) {
					rewardAmount = maxEnergy - mTotalEnergy;
				}
				rewardType = RewardType.eEnergy;
			} else if (mTotalCoins < maxCoins) {
				rewardAmount = UnityEngine.Random.Range (getMinRandCoin(currentLevel), getMaxRandCoin(currentLevel) + 1); 
				if (mTotalCoins + rewardAmount >= maxCoins) {
					rewardAmount = maxCoins - mTotalCoins;
				}
				rewardType = RewardType.eCoin;
			} 
		} else {
			if (mTotalCoins < maxCoins) {
				rewardAmount = UnityEngine.Random.Range (getMinRandCoin(currentLevel), getMaxRandCoin(currentLevel) + 1);
				if (mTotalCoins + rewardAmount >= maxCoins) {
					rewardAmount = maxCoins - mTotalCoins;
				}
				rewardType = RewardType.eCoin;
			} else if (mTotalEnergy < maxEnergy) {
				rewardAmount = UnityEngine.Random.Range (getMinRandEnergy(currentLevel), getMaxRandEnergy(currentLevel) + 1); 
				if (mTotalEnergy + rewardAmount >= maxEnergy) {
					rewardAmount = maxEnergy - mTotalEnergy;
				}
				rewardType = RewardType.eEnergy;
			} 
		}

		mRewardInfo.mRewardType = rewardType;
		mRewardInfo.mRewardAmount = rewardAmount;
		
		DebugUtility.Log ("count coin " + mTotalCoins + " energy "+ mTotalEnergy );
		
		return mRewardInfo;
	}

    public bool IsVideoAdAvailable() {
        return AutoSingletonManager<SupersonicAdManager>.Instance.IsVideoAdAvailable();
    }

    /// <summary>
    /// Commits a previewed reward by adding its amount, as given, to the matching total; the cap
    /// clamp was applied when the preview was built. Only eEnergy and eCoin change totals, but any
    /// type other than eNone records the view for the location.
    /// </summary>
    public void UpdateRewardInfo(RewardInfo rewardInfo,GameLocations location) {
        if (rewardInfo.mRewardType == RewardType.eEnergy) {
            mTotalEnergy += rewardInfo.mRewardAmount;
        } else if (rewardInfo.mRewardType == RewardType.eCoin) {
            mTotalCoins += rewardInfo.mRewardAmount;
        }
        if (rewardInfo.mRewardType != RewardType.eNone) {
            mLastViewTime = DateTime.UtcNow;
            mHasViewedAnyVideoForTheDay = true;
            updateVideoViewCountForLocation(location);
        }
    }

	/// <summary>
	/// True while either coins or energy is below its daily cap. For example, at level 45 the caps
	/// are 600 coins and 40 energy, so 600 coins with 39 energy still returns true.
	/// </summary>
	public bool isRewardAvialableForTheDay(int currentLevel){
		bool rewardAvialable = false;
		int maxCoins = getMaxCoinsPerDay (currentLevel);
		int maxEnergy = getMaxEnergyPerDay (currentLevel);
		if (mTotalCoins < maxCoins) {
			rewardAvialable = true;
		}else if (mTotalEnergy < maxEnergy) {
			rewardAvialable = true;
		}
		return rewardAvialable;
	}

    /// <summary>
    /// True while today's revivals are below getMaxRematchView, for example under 5 at level 20.
    /// </summary>
    public bool isRevivalAvialableForTheDay(int currentLevel)
    {
        bool rewardAvialable = false;
        int totalRevivalAllowed = getMaxRematchView (currentLevel);
        if (mTotalRevivals < totalRevivalAllowed)
        {
            rewardAvialable = true;
        }
        return rewardAvialable;
    }



	/// <summary>
	/// Returns today's view count for a location listed in AdConfig "reward_video_ads". It returns
	/// 0 when the location is not listed, has no stored entry, or has a stored day that is not
	/// today. The loop does not stop at a match, so with duplicate entries the last match sets the
	/// result.
	/// </summary>
	private int getViewCountForLocation (GameLocations location)
	{
		int viewCount = 0;
		List<object> propertiesForLocation = AutoSingletonManager<GameConfigManager>.Instance.AdConfig ["reward_video_ads"] as List<object>;
		
		for (int i = 0; i < propertiesForLocation.Count; i++) {
			Dictionary<string, object> sourceDict = propertiesForLocation [i] as Dictionary<string, object>;
			GameLocations locationFromDB = (GameLocations)Convert.ToInt32 (sourceDict ["location"]);
			if (locationFromDB == location) {
				Dictionary<string, object>  userData=null;
				try{
					userData = AutoSingletonManager<GameConfigManager>.Instance.UserAdDisplay;
				}catch{
				}
				
				// A missing UserAdDisplay is replaced by a dictionary whose "reward_ads" is null,
				// and that dictionary is stored back. The later cast then yields null and the
				// count stays 0.
				if (userData == null) {
					userData = new Dictionary<string, object> ();
					userData.Add ("reward_ads", null);
					AutoSingletonManager<GameConfigManager>.Instance.UserAdDisplay = userData;
				}
				Dictionary<string, object> rewardAdsData = null;
				try{
					// The cast sits in a try, so a missing key or a non-dictionary value leaves
					// rewardAdsData null.
					rewardAdsData = (Dictionary<string,object>) userData["reward_ads"];
				}catch{
				}
				if (rewardAdsData != null) {
					if(rewardAdsData.ContainsKey("rv_"+location.ToString())){
						Dictionary<string, object> adObj = rewardAdsData["rv_"+location.ToString()] as Dictionary<string,object>;
						DateTime currentDate = DateTime.Now;
						string loadedDate = adObj["day"].ToString();
						int loadedCount = Convert.ToInt32 (adObj ["count"]);
						// Uses the same same-day test as updateVideoViewCountForLocation; a count
						// saved on another day reads as 0.
						if(loadedDate != currentDate.Date.ToString()){
							loadedCount = 0;	
						}
						viewCount = loadedCount;
					}
				}
			}
				
		}
		return viewCount;
		
	}

    /// <summary>
    /// Returns the "distribution" list of the first matching entry, or a new empty list when no
    /// entry matches. A value that is not a list comes back as null from the as-cast.
    /// </summary>
    private List<object> getDistributionForLocation (GameLocations location)
    {

        List<object> propertiesForLocation = AutoSingletonManager<GameConfigManager>.Instance.AdConfig ["reward_video_ads"] as List<object>;

        for (int i = 0; i < propertiesForLocation.Count; i++) {
            Dictionary<string, object> sourceDict = propertiesForLocation [i] as Dictionary<string, object>;
            GameLocations locationFromDB = (GameLocations)Convert.ToInt32 (sourceDict ["location"]);
            if (locationFromDB == location) {
                return sourceDict ["distribution"] as List<object>;
            }

        }

        return new List<object> ();
    }

    /// <summary>
    /// A failure reading "no_ad_levels" falls back to an empty list. Entries are compared through
    /// Convert.ToInt32, so numbers stored as long or double still match.
    /// </summary>
    private bool isLevelExistInNoAdLevel(int level) {
        bool isLevelExist = false;
        List<object> noAdLevels = new List<object>();
        try {
            noAdLevels = AutoSingletonManager<GameConfigManager>.Instance.AdConfig ["no_ad_levels"] as List<object>;
        } catch {
            noAdLevels = new List<object>();
        }
        for (int i = 0; i < noAdLevels.Count; i++) {
            if (level == Convert.ToInt32(noAdLevels[i])) {
                isLevelExist = true;
                break;
            }
        }
        return isLevelExist;
    }

    /// <summary>
    /// Keeps the per-location interstitial counter under "user_in_ad_dis" / "in_" + location. An
    /// existing entry is increased and stored as a long. A missing entry, or missing user data, is
    /// created with count 0, so the first call creates the record and later calls raise it to 1, 2,
    /// 3 and so on.
    /// </summary>
    private void updateInterstitialAdConfig(GameLocations location){
	
				Dictionary<string, object> userDataObj=null;
				try{
						userDataObj = AutoSingletonManager<GameConfigManager>.Instance.UserInterstitialAdDisplay;
				}catch{
				}
				
				if (userDataObj != null) {
		string locationStr="in_"+location.ToString();
						Dictionary<string, object> userAdDisDataObj = userDataObj["user_in_ad_dis"] as Dictionary<string, object>;
						if(userAdDisDataObj.ContainsKey(locationStr)){
								Dictionary<string, object> locationObj = userAdDisDataObj[locationStr] as Dictionary<string, object>;
								long loadedCount = Convert.ToInt64(locationObj["count"]);
				loadedCount++;
				locationObj["count"] = loadedCount;
				userAdDisDataObj[locationStr] = locationObj;
								userDataObj["user_in_ad_dis"] = userAdDisDataObj;
				AutoSingletonManager<GameConfigManager>.Instance.UserInterstitialAdDisplay = userDataObj;
			}else{
							Dictionary<string, object> locationObj = new Dictionary<string, object>();
							locationObj.Add("count",0);
				userAdDisDataObj.Add(locationStr , locationObj);
				userDataObj["user_in_ad_dis"] = userAdDisDataObj;
				AutoSingletonManager<GameConfigManager>.Instance.UserInterstitialAdDisplay = userDataObj;
			}
		}else{
						Dictionary<string, object> locationObj = new Dictionary<string, object>();
						locationObj.Add("count",0);
						Dictionary<string, object> userAdDisDataObj = new Dictionary<string, object>();
						string locationStr="in_"+location.ToString();
						userAdDisDataObj.Add(locationStr , locationObj);
						Dictionary<string, object> userAdDisObj = new Dictionary<string, object>();
						userAdDisObj.Add("user_in_ad_dis",userAdDisDataObj);
						AutoSingletonManager<GameConfigManager>.Instance.UserInterstitialAdDisplay = userAdDisObj;
				}
		
	}

    public void UpdateInterstitialAdUser(GameLocations loc) {
        updateInterstitialAdConfig(loc);
    }

    /// <summary>
    /// Reads the per-type reward count from AdConfig "rewards", indexed by the enum's integer
    /// value. A missing list, an index outside the list, or a non-numeric item falls back to
    /// defaults: 3 for coins, 2 for moves, and 1 for gold bars, energy and any other type.
    /// </summary>
    public int getRewardCount(RewardType type) {
        List<object> reward = null;
        int rewardCount = 3;
        try {
            reward = AutoSingletonManager<GameConfigManager>.Instance.AdConfig["rewards"] as List<object>;
        } catch {

        }
        if (reward != null) {
            try {
                // For example, a "rewards" list of [5, 2] and a type whose integer value is 1
                // gives 2. A value of 2 is out of range and takes the default.
                rewardCount= Convert.ToInt32(reward[Convert.ToInt32(type)]);
            } catch {
                switch (type) {
                    case RewardType.eCoin:
                        rewardCount = 3;
                        break;
                    case RewardType.eGoldBar:
                        rewardCount = 1;
                        break;
                    case RewardType.eEnergy:
                        rewardCount = 1;
                        break;
                    case RewardType.eMoves:
                        rewardCount = 2;
                        break;
                    default:
                        rewardCount = 1;
                        break;
                }
            }
        } else {
            switch (type) {
                case RewardType.eCoin:
                    rewardCount = 3;
                    break;
                case RewardType.eGoldBar:
                    rewardCount = 1;
                    break;
                case RewardType.eEnergy:
                    rewardCount = 1;
                    break;
                case RewardType.eMoves:
                    rewardCount = 2;
                    break;
                default:
                    rewardCount = 1;
                    break;
            }
        }
        return rewardCount;
    }

	/// <summary>
	/// Picks the reward type for a location's next video. It lays out a round-robin schedule of
	/// distribution entries sized by their percentages, then reads the slot at today's view count
	/// for that location.
	/// </summary>
	public RewardType getProductTypeForRewardVideo (GameLocations location)
	{
		int[] distributionForLocation=new int[4];
		int viewCount = getViewCountForLocation (location);
		List<object> distributionObject=getDistributionForLocation(location);
		List<object> percentages=new List<object>();

		// Each entry's percentage is kept by entry index i, and distributionForLocation maps the
		// entry's priority to i. Priorities must lie between 0 and 3, and there can be at most
		// four entries, or the four-element arrays overflow.
		for (int i = 0; i < distributionObject.Count; i++) {
            Dictionary<string, object> sourceDict = distributionObject [i] as Dictionary<string, object>;
            int priority = Convert.ToInt32 (sourceDict ["priority"]);
			percentages.Add ( Convert.ToInt32 (sourceDict ["percentage"]));
			distributionForLocation[priority] = i;
		}
	
		// The schedule is scaled by AdConfig "totalVideos", or by 100 when that value cannot be
		// read.
		int totalVideoCount = 100;
		try{
			totalVideoCount = Convert.ToInt32 (AutoSingletonManager<GameConfigManager>.Instance.AdConfig ["totalVideos"]);
		}catch{
		}
		int[] slotCounts = new int[4];
		for (int i=0; i<percentages.Count; i++) {
						float value = Convert.ToInt32 (percentages [i]);
						float view = (value / 100f) * totalVideoCount;
						// Each entry gets ceil(percentage / 100 * totalVideos) slots; with 10
						// videos, 70% and 30% give 7 and 3.
						slotCounts [i] = Mathf.CeilToInt (view);
				}

		// Each pass of i1 visits slots 0, 1, 2 and 3 in turn and appends a slot while it has count
		// left, repeating until every slot is used. With counts 7 and 3, the sequence is
		// 0,1,0,1,0,1,0,0,0,0.
		List<object> sequence=new List<object>();
		bool isAllSpent=true;
		do{
			for(int i1=0; i1<viewCount+100; i1++){
				int checkCount=slotCounts[i1 % 4];
				if(checkCount>0){
					sequence.Add(i1 % 4);
					checkCount--;
					slotCounts[i1 % 4]=checkCount;
				}
			}
			isAllSpent=true;
			for(int i2=0; i2<slotCounts.Length; i2++){
				if(slotCounts[i2]>0){
					isAllSpent=false;
					break;
				}
			}
		}while(isAllSpent==false);
	
		// sequence[viewCount] picks today's slot, for example 1 for the fourth view in the example
		// above. A viewCount at or beyond the sequence length throws. The slot is then looked up
		// as a priority in distributionForLocation, and the entry index found there is cast to
		// RewardType.
		int slot = Convert.ToInt32(sequence [viewCount]);
		return (RewardType)distributionForLocation [slot];
	}



	/// <summary>
	/// True when any "reward_video_ads" entry names the location. False when the config cannot be
	/// read or lists no such location.
	/// </summary>
	public bool isRewardVideoEnabledForThisLocation (GameLocations location)
	{
		bool isEnabled = false;
		List<object> propertiesForLocation = null;
		try{
			propertiesForLocation = AutoSingletonManager<GameConfigManager>.Instance.AdConfig ["reward_video_ads"] as List<object>;
		}catch{

		}
		if (propertiesForLocation != null) {
				for (int i = 0; i < propertiesForLocation.Count; i++) {
		    		Dictionary<string, object> sourceDict = propertiesForLocation [i] as Dictionary<string, object>;
			    	GameLocations locationFromDB = (GameLocations)Convert.ToInt32 (sourceDict ["location"]);
				if (locationFromDB == location) {
					isEnabled = true;
					break;
					}
					
				}
		}
		return isEnabled;
	}

	/// <summary>
	/// Sums today's counts over five fixed locations; counts for other GameLocations values, and
	/// counts from earlier days, are left out. A missing UserAdDisplay is seeded the same way as in
	/// getViewCountForLocation.
	/// </summary>
	public int getTotalViewedVideoCount ()
	{
		int totalViewd=0;
		Dictionary<string, object>  userData=null;
		try{
			userData = AutoSingletonManager<GameConfigManager>.Instance.UserAdDisplay;
		}catch{
		}
		
		if (userData == null) {
			userData = new Dictionary<string, object> ();
			userData.Add ("reward_ads", null);
			AutoSingletonManager<GameConfigManager>.Instance.UserAdDisplay = userData;
		}
		Dictionary<string, object> rewardAdsData = null;
		try{
			rewardAdsData = (Dictionary<string,object>) userData["reward_ads"];
		}catch{
		}
		if (rewardAdsData != null) {
			Dictionary<string, object> adObj=new Dictionary<string, object>();

				GameLocations [] locations=new GameLocations[]{GameLocations.eCoinStore,GameLocations.eEnergyStore,GameLocations.eLevelMap,GameLocations.eOutOfMoves,GameLocations.eOutOfEnergy};
				for(int i = 0; i<locations.Length; i++){
						if(rewardAdsData.ContainsKey("rv_"+locations[i].ToString())){
								adObj = rewardAdsData["rv_"+locations[i].ToString()] as Dictionary<string,object>;
								DateTime currentDate = DateTime.Now;
								string loadedDate = adObj["day"].ToString();
								if(loadedDate == currentDate.Date.ToString()){
										int loadedCount = Convert.ToInt32 (adObj ["count"]);
										totalViewd += loadedCount;
								}
						}
				}
		}else{
			totalViewd = 0;
		}
		return totalViewd;
	}
	
	/// <summary>
	/// A video is available only when all of these hold: today's total across locations is below
	/// "totalVideos" (100 if unreadable), the location appears in "reward_video_ads", and either no
	/// view time is stored under PreferenceKeyViewTime or at least getVideoInterval() minutes have
	/// passed since it. Every other case reaches the final false.
	/// </summary>
	public bool isRewardVideoAvailableNew (GameLocations location)
	{
			int totalVideoCount = 100;
			try{
		     	totalVideoCount = Convert.ToInt32 (AutoSingletonManager<GameConfigManager>.Instance.AdConfig ["totalVideos"]);
		    }catch{
			}
			// For example, with totalVideos at 10 and 10 views summed today, the method returns
			// false before the location is examined.
			if (totalVideoCount > getTotalViewedVideoCount ()) {
					List<object> propertiesForLocation = null;
					try{
						propertiesForLocation = AutoSingletonManager<GameConfigManager>.Instance.AdConfig ["reward_video_ads"] as List<object>;
					}catch{
					
					}
					if (propertiesForLocation != null) {
							for (int i = 0; i < propertiesForLocation.Count; i++) {
							    Dictionary<string, object> sourceDict = propertiesForLocation [i] as Dictionary<string, object>;
								    GameLocations locationFromDB = (GameLocations)Convert.ToInt32 (sourceDict ["location"]);
								    if (locationFromDB == location) {
										Dictionary<string, object>  userData=null;
										try{
												userData = AutoSingletonManager<GameConfigManager>.Instance.UserAdDisplay;
										}catch{
										}
				
										if (userData == null) {
											userData = new Dictionary<string, object> ();
											userData.Add ("reward_ads", null);
											AutoSingletonManager<GameConfigManager>.Instance.UserAdDisplay = userData;
										}
										Dictionary<string, object> rewardAdsData = null;
										try{
												rewardAdsData = (Dictionary<string,object>) userData["reward_ads"];
										}catch{
										}
										if (rewardAdsData != null) {
												if(rewardAdsData.ContainsKey("rv_"+location.ToString())){
													Dictionary<string, object> adObj = rewardAdsData["rv_"+location.ToString()] as Dictionary<string,object>;
													DateTime currentDate = DateTime.Now;
													string loadedDate = adObj["day"].ToString();
													if(loadedDate == currentDate.Date.ToString()){
														int loadedCount = Convert.ToInt32 (adObj ["count"]);
														// The interval is measured in local time, matching
														// the ticks written with DateTime.Now. "empty" is
														// the default returned when the key has never been
														// written, which means no view has happened yet.
														string dateString = PlayerPrefs.GetString(PreferenceKeyViewTime, "empty");
														if (dateString == "empty") { 
				   						 									return true;
																											}
                                                        DateTime dateTime = new DateTime(Convert.ToInt64(dateString));
                                                        DateTime currentTime = DateTime.Now;
                                                        TimeSpan timeInterval = currentTime.Subtract (dateTime);
														// If the interval has not passed in this branch, the
														// loop moves on to the remaining entries. The method
														// then ends in false unless another entry for the
														// same location succeeds.
														if(timeInterval.TotalMinutes>= AutoSingletonManager<GameConfigManager>.Instance.getVideoInterval()){
														return true;
														}
													}else {
		   						 								string dateString = PlayerPrefs.GetString(PreferenceKeyViewTime, "empty");
		  		  											if (dateString == "empty") {    					
		   						 									return true;
																	}
         						                                   DateTime dateTime = new DateTime(Convert.ToInt64(dateString));
                                                                   DateTime currentTime = DateTime.Now;
                                                                   TimeSpan timeInterval = currentTime.Subtract(dateTime);
																	if(timeInterval.TotalMinutes>= AutoSingletonManager<GameConfigManager>.Instance.getVideoInterval()){
   					   	   										return true;
																	}
															}
		
											}else{
	   						 									string dateString = PlayerPrefs.GetString(PreferenceKeyViewTime, "empty");
  		  											if (dateString == "empty") {    					
   						 									return true;
															}
         						                                   DateTime dateTime = new DateTime(Convert.ToInt64(dateString));
                                                                   DateTime currentTime = DateTime.Now;
                                                                   TimeSpan timeInterval = currentTime.Subtract(dateTime);
																	if(timeInterval.TotalMinutes>= AutoSingletonManager<GameConfigManager>.Instance.getVideoInterval()){
   					   	   										return true;
																	}
															return false;
											}
									}else{
	   						 							string dateString = PlayerPrefs.GetString(PreferenceKeyViewTime, "empty");
  		  									if (dateString == "empty") {    					
   						 								return true;
														}
         						                                   DateTime dateTime = new DateTime(Convert.ToInt64(dateString));
                                                                   DateTime currentTime = DateTime.Now;
                                                                   TimeSpan timeInterval = currentTime.Subtract(dateTime);
																	if(timeInterval.TotalMinutes>= AutoSingletonManager<GameConfigManager>.Instance.getVideoInterval()){
   					   	   										return true;
																	}
															return false;
									}
							}
					}
		      	}
			}
				return false;
    }
	

    public bool isInterstitialAdCached(){
        return AutoSingletonManager<AdmobManager>.Instance.IsInterstatitalAdAvailable();
    }

	/// <summary>
	/// Starts loading an interstitial with no ad id and no callback.
	/// </summary>
	public void cacheInterstitialAd(){
		AutoSingletonManager<AdmobManager>.Instance.RequestInterstitial (null, null);
    }

    public bool isInterstitialAdCachedScene(int scenNumber){
        return AutoSingletonManager<AdmobManager>.Instance.IsInterstatitalAdAvailable();
    }

    public void ResetAdInterstitialCompletedCallBack(){
        AutoSingletonManager<AdmobManager>.Instance.ResetAdInterstitialCompletedCallBack();
    }

    public void ResetAdInterstitialAdLoadedCallBack(){
        AutoSingletonManager<AdmobManager>.Instance.ResetAdInterstitialAdLoadedCallBack();
    }

    public void displayInterstetialAdAtLocationScene(Action<bool> adDisplayCompleted = null){
        AutoSingletonManager<AdmobManager>.Instance.ShowInterstatialAd(adDisplayCompleted);
    }

    public void cacheInterstitialAdScene(string adID, Action<bool> adLoadedCallBack){
			// Requests an ad only when the device reports network reachability. When offline,
			// nothing is requested and adLoadedCallBack is never invoked.
			if(Application.internetReachability != NetworkReachability.NotReachable){
					DebugUtility.Log("Net is connected");
					AutoSingletonManager<AdmobManager>.Instance.RequestInterstitial(adID, adLoadedCallBack);
			}
    }

	/// <summary>
	/// Shows an interstitial only when isInterstitialAdAvailable allows it and one is already
	/// loaded. If it is allowed but not loaded, a load is started and false is reported at once.
	/// The per-location counter does not advance here; only UpdateInterstitialAdUser advances it.
	/// </summary>
	public void displayInterstetialAdAtLocation(GameLocations location, int levelnumber, Action<bool> adDisplayCompleted=null){

				DebugUtility.Log ("displayInterstetialAdAtLocation at loc " + location.ToString() + " level " + levelnumber);

				if (isInterstitialAdAvailable (location, levelnumber)) {
					if (isInterstitialAdCached ()) {
						AutoSingletonManager<AdmobManager>.Instance.ShowInterstatialAd (adDisplayCompleted);
					} else {
						DebugUtility.Log ("displayInterstetialAdAtLocation adNot Cached *****************");
						AutoSingletonManager<AdmobManager>.Instance.RequestInterstitial (null, null);

						if (adDisplayCompleted != null) {
							adDisplayCompleted (false);
						}
					}
				} else {
					DebugUtility.Log ("Could not load interstatial at loc " + location.ToString() + " level " + levelnumber);
					if (adDisplayCompleted != null) {
						adDisplayCompleted (false);
					}
					
				}
	}
	
	/// <summary>
	/// Decides from config and the user's counter. A level in "no_ad_levels", missing
	/// "interstitial_ads" config, or an unlisted location gives false. A listed location with no
	/// user data, or no record for that location, gives true. The first matching entry decides the
	/// result.
	/// </summary>
	public bool isInterstitialAdAvailable (GameLocations location, int inLevel)
	{
		bool isLevelExist=isLevelExistInNoAdLevel(inLevel);
		DebugUtility.Log("isInterstitialAdAvailable isLevelExistInNoAdLevel " + isLevelExist);
		if(isLevelExist){
			return false;
		}
		List<object> propertiesForLocation = null;
		try{
			propertiesForLocation = AutoSingletonManager<GameConfigManager>.Instance.AdConfig ["interstitial_ads"] as List<object>;
		}catch{
		}
		
		DebugUtility.Log("isInterstitialAdAvailable units "  + propertiesForLocation);
		if (propertiesForLocation != null) {	
				for (int i = 0; i < propertiesForLocation.Count; i++) {
		    		Dictionary<string, object> sourceDict = propertiesForLocation [i] as Dictionary<string, object>;
			    	GameLocations locationFromDB = (GameLocations)Convert.ToInt32 (sourceDict ["location"]);
			    	if (locationFromDB == location) {
						// The interval defaults to 1, which allows every call, when "interval" is
						// missing or unreadable. A configured 0 makes the modulo below throw
						// DivideByZeroException.
						int adInterval = 1;
						try{
								adInterval = Convert.ToInt32 (sourceDict ["interval"]);
						}catch{
						}
                        Dictionary<string, object> sourceObj = null;
                        try
                        {
                            sourceObj = AutoSingletonManager<GameConfigManager>.Instance.UserInterstitialAdDisplay;
                        }
                        catch
                        {

                        }
						DebugUtility.Log("isInterstitialAdAvailable adInterval " + adInterval);
						if(sourceObj != null){ // Own Data is Available
								Dictionary<string, object> userDataObj = sourceObj["user_in_ad_dis"] as Dictionary<string,object>;
								Dictionary<string, object> locationObj=null;
								try{
										locationObj = userDataObj["in_"+location.ToString()] as Dictionary<string,object>;
								}catch{
								}
								if(locationObj != null){
										long currentCount = Convert.ToInt64(locationObj["count"]);
										// An ad is allowed only on multiples of the interval. With
										// interval 3 and counts kept by
										// updateInterstitialAdConfig, counts 0 and 3 allow it,
										// while 1, 2, 4 and 5 do not.
										if((currentCount % adInterval) != 0){
												return false;
										}
										return true;

								}else{
										return true;
								}
						}else{
								return true;
						}
				}
			}
		}else{
				return false;
		}
		return false;
	}

}
