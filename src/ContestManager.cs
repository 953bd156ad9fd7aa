/*
 * Reads the Contest text resource once, on first use, as a JSON object, and serves the contest's
 * tag line and id from it.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// The current contest, as shipped in Resources/Contest.
/// </summary>
public class ContestManager : AutoSingletonManager<ContestManager>
{
    private Dictionary<string, object> mContest;

    private Dictionary<string, object> Contest
    {
        get
        {
            if (mContest == null) {
                mContest = Json.Deserialize(Resources.Load<TextAsset>("Contest").text) as Dictionary<string, object>;
            }
            return mContest;
        }
    }

    public string getContestTagLine()
    {
        return Contest["tag_line"].ToString();
    }

    public int getUserContestId()
    {
        // Convert.ToInt32 accepts the long that MiniJSON gives for a whole number.
        return Convert.ToInt32(Contest["id"]);
    }
}
