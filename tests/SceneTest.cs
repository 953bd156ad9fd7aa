using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's scene, PlayerPrefs and the network are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty scene with nothing saved and the network up; the log is kept.
/// </summary>
public abstract class SceneTest
{
    protected readonly StringWriter Log = new StringWriter();

    protected SceneTest()
    {
        ClearScene();
        PlayerPrefs.DeleteAll();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        AdManager.OnRewardedVideoStatusChanged = null;
        AdManager.OnRevivalVideoStatusChanged = null;
        Console.SetError(Log);
    }

    protected static void ClearScene()
    {
        foreach (GameObject gameObject in UnityEngine.Object.FindObjectsOfType<GameObject>()) {
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
