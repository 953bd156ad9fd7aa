using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// The ad config shipped in Resources/AdConfig, and the player's ad-display records, kept in
/// PlayerPrefs as JSON so that they last across launches (null while nothing is stored).
/// </summary>
public class GameConfigManager : AutoSingletonManager<GameConfigManager>
{
    private Dictionary<string, object> mAdConfig;

    public Dictionary<string, object> AdConfig
    {
        get
        {
            if (mAdConfig == null) {
                mAdConfig = Json.Deserialize(Resources.Load<TextAsset>("AdConfig").text) as Dictionary<string, object>;
            }
            return mAdConfig;
        }
    }

    /// <summary>
    /// Minutes to wait between two reward videos.
    /// </summary>
    public int getVideoInterval()
    {
        return Convert.ToInt32(AdConfig["videoInterval"]);
    }

    public Dictionary<string, object> UserAdDisplay
    {
        get { return GetUserRecord("UserAdDisplay"); }
        set { PlayerPrefs.SetString("UserAdDisplay", Json.Serialize(value)); }
    }

    public Dictionary<string, object> UserInterstitialAdDisplay
    {
        get { return GetUserRecord("UserInterstitialAdDisplay"); }
        set { PlayerPrefs.SetString("UserInterstitialAdDisplay", Json.Serialize(value)); }
    }

    private Dictionary<string, object> GetUserRecord(string key)
    {
        if (!PlayerPrefs.HasKey(key)) {
            return null;
        }
        return Json.Deserialize(PlayerPrefs.GetString(key)) as Dictionary<string, object>;
    }
}
