/*
 * Runs Host through a short session and checks the printed screens and ad messages, and the
 * showinterstatialAd pref left at "0".
 */
using System.IO;
using Xunit;

public class ExampleTests : SceneTest
{
    [Fact]
    public void Example_TakesItsLines_AndPrintsTheScreenAndTheAds()
    {
        StringWriter output = new StringWriter();
        Host host = new Host(output);
        Assert.True(host.Execute("open"));
        Assert.True(host.Execute("type m_mailOrNumber 12345"));
        Assert.True(host.Execute("video eEnergyStore"));
        Assert.True(host.Execute("interstitial eLevelMap 10"));
        Assert.False(host.Execute("quit"));
        string printed = output.ToString();
        Assert.Contains("[m_registrationFormMain]", printed);
        Assert.Contains("m_contextTagLineText: Participate in the contest to win weekly prizes Register Now!", printed);
        Assert.Contains("rewarded video: eShowFreeAd", printed);
        Assert.Contains("reward: 2 eEnergy", printed);
        // The two-minute wait prints as something like "01:59", so its minutes begin with 0.
        Assert.Contains("rewarded video: eWaitTillInterval, 0", printed);
        Assert.Contains("interstitial shown", printed);
        Assert.Equal("0", UnityEngine.PlayerPrefs.GetString("showinterstatialAd"));
    }
}
