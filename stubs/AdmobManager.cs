// Stand-in for the game's wrapper of the AdMob interstitial network, which can't be had here: it
// pretends to load and show interstitials and calls back as the network would. Nothing is shown.
using System;
using UnityEngine;

public class AdmobManager : MonoBehaviour
{
    private bool mIsLoading;
    private bool mIsLoaded;
    private bool mIsShowing;
    private Action<bool> mAdLoaded;
    private Action<bool> mAdCompleted;

    public void InitAdManager() { RequestInterstitial(null, null); }

    public void RequestInterstitial(string adID, Action<bool> adLoaded)
    {
        mIsLoading = true;
        mAdLoaded = adLoaded;
    }

    public bool IsInterstatitalAdAvailable() { return mIsLoaded; }

    /// <summary>Shows the loaded ad once; it closes on the next frame. With none loaded, calls back false.</summary>
    public void ShowInterstatialAd(Action<bool> adCompleted)
    {
        if (!mIsLoaded)
        {
            if (adCompleted != null) adCompleted(false);
            return;
        }
        mIsLoaded = false;
        mIsShowing = true;
        mAdCompleted = adCompleted;
    }

    public void ResetAdInterstitialCompletedCallBack() { mAdCompleted = null; }

    public void ResetAdInterstitialAdLoadedCallBack() { mAdLoaded = null; }

    // The network answers on the next frame: a requested ad has loaded, a shown one has closed.
    private void Update()
    {
        if (mIsLoading)
        {
            mIsLoading = false;
            mIsLoaded = true;
            if (mAdLoaded != null) mAdLoaded(true);
        }
        if (mIsShowing)
        {
            mIsShowing = false;
            if (mAdCompleted != null) mAdCompleted(true);
        }
    }
}
