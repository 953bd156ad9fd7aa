// Stand-in for the game's wrapper of the Supersonic rewarded-video network, which can't be had
// here: it pretends to load and play videos and calls back as the network would. Nothing is shown.
using System;
using UnityEngine;

public class SupersonicAdManager : MonoBehaviour
{
    private bool mIsLoading;
    private bool mIsLoaded;

    public void InitAdManager() { mIsLoading = true; }

    // A load ends on the next frame, as the network answers later.
    private void Update()
    {
        if (mIsLoading) mIsLoaded = true;
        mIsLoading = false;
    }

    public bool IsVideoAdAvailable() { return mIsLoaded; }

    /// <summary>Plays the loaded video and calls back true, false when none is loaded, then loads the next.</summary>
    public void ShowVideoAd(Action<bool> onAdRewarded)
    {
        bool played = mIsLoaded;
        mIsLoaded = false;
        mIsLoading = true;
        if (onAdRewarded != null) onAdRewarded(played);
    }
}
