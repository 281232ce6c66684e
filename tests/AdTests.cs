/*
 * Two tests drive AdController inside this process, each on a new data folder, with Engine.Output
 * sent to a StringWriter so that logged lines can be checked. The first test runs twice, once for
 * each way round of the weights in PlayerPrefs "AdmobConfig". The second test sets ADS_NO_FILL, so
 * the house ad is used; it checks the panel's texts, its close and open buttons, and when the ad
 * is ready again after its rest.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The ad broker as the song menu and the game scene use it: added to their object, asked whether
// an ad is ready, then shown with a callback.
public class AdTests
{
    [Fact]
    public void TheWeightsPickTheNetworkWhoseCallbackPassesTheWrittenFlag()
    {
        StringWriter log = new StringWriter();
        Engine.Output = log;
        List<string> calls = new List<string>();
        // The first pass gives the first network all the weight and the second pass gives it none;
        // each pass loads the scene again, so each pass writes its own stretch of the log.
        foreach (string weights in new[] { "AD-100#AD-0", "AD-0#AD-100" })
        {
            Game.UseDataFolder(Game.NewDataFolder());
            PlayerPrefs.SetString("AdmobConfig", weights);
            Engine.LoadScene(ResourceLoader.GetCachedString(16658));
            AdController ads = new GameObject("menu").AddComponent<AdController>();
            Engine.Frame();

            Assert.True(ads.IsAdReady());
            // The callback is added to calls, so the check at the end sees both passes in order.
            ads.ShowAd((name, reward) => calls.Add(name + " " + reward), "stars");
            Engine.RunFor(0.1f);
        }
        Engine.Output = Console.Out;

        Assert.Equal(new[] { "stars False", "stars False" }, calls);
        // The log is split at each "scene: ", so runs[1] and runs[2] hold the output of the first
        // and second pass and runs[0] holds what came before.
        string[] runs = log.ToString().Split("scene: ");
        Assert.Contains("log: Ad Finished. Rewarding player...", runs[1]);
        Assert.Contains("log: RewardedVideo ad did close.", runs[2]);
    }

    [Fact]
    public void WithoutVideoAdsTheHouseAdFromTheSiteRewardsOncePerCampaignAndRestsFifteenMinutes()
    {
        Environment.SetEnvironmentVariable("ADS_NO_FILL", "1");
        // The finally block clears the variable and restores Console.Out even if an assertion
        // fails, so later tests see video ads again and print to the console.
        try
        {
            HouseAd();
        }
        finally
        {
            Environment.SetEnvironmentVariable("ADS_NO_FILL", null);
            Engine.Output = Console.Out;
        }
    }

    static void HouseAd()
    {
        StringWriter log = new StringWriter();
        Engine.Output = log;
        Game.UseDataFolder(Game.NewDataFolder());
        Engine.LoadScene(ResourceLoader.GetCachedString(17751));
        // These are the panel, icon, buttons and texts, named as the controller uses them, and
        // they are built before the controller is added.
        GameObject panel = new GameObject("AdGfPanel", typeof(RectTransform), typeof(RawImage));
        new GameObject("AdGfPanelImageIcon", typeof(RectTransform), typeof(RawImage));
        Button ok = new GameObject("AdGfPanelButton1", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        Button open = new GameObject("AdGfPanelButton2", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        foreach (string name in new[] { "AdGfPanelMessage", "16816", "16847" })
            new GameObject(name, typeof(RectTransform), typeof(Text));
        AdController ads = new GameObject("game").AddComponent<AdController>();
        List<string> calls = new List<string>();
        Engine.RunFor(0.1f);

        Assert.True(ads.IsAdReady());
        ads.ShowAd((name, reward) => calls.Add(name + " " + reward), "revive");
        Assert.Equal(1f, panel.transform.localScale.x);
        Assert.Equal("AdGfPanelMessage", GameObject.Find("AdGfPanelMessage").GetComponent<Text>().text);
        Assert.Equal(2, GameObject.Find("AdGfPanelImageIcon").GetComponent<RawImage>().texture.width);
        // The "5" shown here is the same value that is later read back from SaveData under 16802.
        Assert.Equal("5", GameObject.Find("16816").GetComponent<Text>().text);
        ok.onClick.Invoke();
        Assert.Equal(0f, panel.transform.localScale.x);
        // Closing with ok still gives the reward, but the ad then rests and is not ready.
        Assert.False(ads.IsAdReady());

        // The try time is moved 16 minutes back, one minute past the fifteen-minute rest, so
        // IsAdReady turns true again without waiting.
        SaveData.SetString("AdTryTime", DateTime.UtcNow.AddMinutes(-16).ToString());
        Assert.True(ads.IsAdReady());
        ads.ShowAd((name, reward) => calls.Add(name + " " + reward), "revive");
        open.onClick.Invoke();

        Assert.Equal(new[] { "revive True", "revive True" }, calls);
        Assert.Equal(5, SaveData.GetInt(ResourceLoader.GetCachedString(16802)));
        Assert.Contains("url: https://app.example/\n", log.ToString());
    }
}
