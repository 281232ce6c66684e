using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game scene's score posts and the song menu's rank panel, run in this process against the
// site stand-in of this test process, whose players file each test writes anew.
public class RankingTests
{
    static readonly string SiteUrl = Environment.GetEnvironmentVariable("SITE_URL");
    static string PlayersFile { get { return Path.Combine(Game.SiteFolder, "players.json"); } }

    static string Player(int id, string name, string bests)
    {
        return "{\"Id\":" + id + ",\"Social\":\"" + (300 + id) + "\",\"Name\":\"" + name + "\",\"Bests\":{" + bests + "}}";
    }

    // Ana (player 1, social id 301) logged in on a new device with five lanes and the cache folder
    // that the title screen makes; the site knows her, with her bests, and the given players.
    static void AnaLoggedIn(string bests, params string[] others)
    {
        File.WriteAllText(PlayersFile, "[" + string.Join(",", others.Prepend(Player(1, "Ana", bests))) + "]");
        Game.UseDataFolder(Game.NewDataFolder());
        typeof(ErrorLogger).TypeInitializer.Invoke(null, null);
        SaveData.SetString("fbLogado", "true");
        SaveData.SetInt("19451", 1);
        SaveData.SetString("17537", "301");
        SaveData.SetString("17712", "18944");
        Directory.CreateDirectory(Application.persistentDataPath + "19255");
    }

    // Song 2516 played with all its 28 notes hit (270 points), up to the results.
    static void PlaySong()
    {
        GameSceneTests.Play("18944", false);
        GameSceneTests.HitNotes(0, 28, true);
        GameSceneTests.UntilClock(11f);
        Engine.RunFor(5.6f);
    }

    // The song menu on this device, with the rank panel of song 2516 opened, then the input.
    static void Menu(string input = "")
    {
        Game.UseDataFolder(Application.persistentDataPath);
        Program.Run(new StringReader("wait 2\ntap 236511/23782\nwait 2\n" + input), TextWriter.Null, Scenes.SongMenu);
    }

    static Text Row(int row, int label)
    {
        return GameObject.Find("31388" + row + label).GetComponent<Text>();
    }

    static string Shown(int row)
    {
        return Row(row, 31087).text + " " + Row(row, 31078).text + " " + Row(row, 31088).text;
    }

    [Fact]
    public void ANewBestIsPostedAndTheSongRankingMarksTheOwnRow()
    {
        AnaLoggedIn("", Player(2, "Bia", "\"2516\":[0,0,300]"));
        PlaySong();

        Assert.Equal("196721", GameObject.Find("19512").GetComponent<Text>().text);
        Assert.Contains("\"2516\":[0,0,270]", File.ReadAllText(PlayersFile));
        Assert.Contains("\"Token\":\"" + SaveData.GetString("19353") + "\"", File.ReadAllText(PlayersFile));
        Menu();
        Assert.Equal("1 Bia 300", Shown(0));
        Assert.Equal("2 Ana 270", Shown(1));
        Assert.Equal(new Color(0.8f, 0, 0), Row(1, 31078).color);
        Assert.NotEqual(new Color(0.8f, 0, 0), Row(0, 31078).color);
    }

    // With the site down during the posts, the score's retry flag and its pending song-ranking
    // entry are kept; the song's rank panel sends both when the site is back.
    [Fact]
    public void APostThatFailedIsSentByTheNextRankPanelOfTheSong()
    {
        AnaLoggedIn("");
        Game.WithSiteDown(PlaySong);
        Assert.Equal("196722", GameObject.Find("19512").GetComponent<Text>().text);
        Assert.Equal(string.Empty, SaveData.GetString("19353"));
        typeof(ErrorLogger).TypeInitializer.Invoke(null, null);
        Assert.Equal(1, ErrorLogger.GetInt("22261" + "2516" + "18944"));

        Menu();
        Assert.Equal("1 Ana 270", Shown(0));
        Assert.Equal(0, ErrorLogger.GetInt("22261" + "2516" + "18944"));
        Assert.Equal(string.Empty, SaveData.GetString("19395" + "2516" + "18944" + "19205" + "1"));
        Assert.Contains("\"2516\":[0,0,270]", File.ReadAllText(PlayersFile));
    }

    // Below the first 50 the site sends 51 entries: rows 0-38 are the first places, row 39 a hidden
    // entry with the player's place, rows 40-49 the places from five above the player's.
    [Fact]
    public void APlayerBelowTheFirstFiftySeesTheFirst39AndTheTenAroundTheirPlace()
    {
        AnaLoggedIn("\"2516\":[0,0,944]", Enumerable.Range(2, 60).Select(id => Player(id, "P" + id, "\"2516\":[0,0," + (1000 - id) + "]")).ToArray());
        Menu("wait 1\n");

        Assert.Equal("1 P2 998", Shown(0));
        Assert.Equal("39 P40 960", Shown(38));
        Assert.Equal(new Vector3(0, 0, 1), GameObject.Find("3138839").transform.localScale);
        Assert.Equal("50 P51 949", Shown(40));
        Assert.Equal("55 Ana 944", Shown(45));
        Assert.Equal(new Color(0.8f, 0, 0), Row(45, 31078).color);
        Assert.Equal("59 P59 941", Shown(49));
        Assert.True(GameObject.Find("31362").GetComponent<Text>().enabled);
    }

    // A song's ranking is kept for a day: under 10 minutes old it is shown as it is, older it is
    // shown with the reload button, which asks the site again; from a day on the site is asked.
    [Fact]
    public void TheCachedRankingIsShownForADayAndOffersAReloadAfterTenMinutes()
    {
        AnaLoggedIn("", Player(2, "Bia", "\"2516\":[0,0,300]"));
        Menu();
        File.WriteAllText(PlayersFile, File.ReadAllText(PlayersFile).Replace("300", "500"));
        string cache = Application.persistentDataPath + "19255" + SaveData.HashKey("21824" + "2516" + "18944") + "16449";

        Menu();
        Assert.Equal("1 Bia 300", Shown(0));
        Assert.False(GameObject.Find("24480").GetComponent<Image>().enabled);

        File.SetLastWriteTimeUtc(cache, DateTime.UtcNow.AddMinutes(-20));
        Menu();
        Assert.Equal("1 Bia 300", Shown(0));
        Assert.True(GameObject.Find("24480").GetComponent<Image>().enabled);
        Menu("tap 24480\nwait 2\n");
        Assert.Equal("1 Bia 500", Shown(0));

        File.WriteAllText(PlayersFile, File.ReadAllText(PlayersFile).Replace("500", "700"));
        File.SetLastWriteTimeUtc(cache, DateTime.UtcNow.AddDays(-1).AddMinutes(-1));
        Menu();
        Assert.Equal("1 Bia 700", Shown(0));
    }

    // Bia logs in from the rank panel's login button, with Ana as a Facebook friend; Cid, who is
    // not, has the best score.
    [Fact]
    public void TheFriendsRankingHoldsTheFriendsAndTheGeneralOneEveryone()
    {
        File.WriteAllText(PlayersFile, "[" + Player(1, "Ana", "\"2516\":[0,0,270]") + "," + Player(3, "Cid", "\"2516\":[0,0,900]") + "]");
        Dictionary<string, string> settings = new Dictionary<string, string> { { "FB_USER", "302:Bia" }, { "FB_FRIENDS", "301:Ana" } };
        string output = Game.Run(Game.NewDataFolder(), "wait 2\ntap 236511/23782\nwait 1\ntap 24096\nwait 4\ntap botao\nwait 2\ntap botao5\nwait 2.5\n"
            + "tap 236511/23782\nwait 2\ntap 24137\nwait 2\nshow\ntap 24393\nwait 2\nshow\n", SiteUrl, Scenes.SongMenu, settings);
        string[] tabs = output.Split("28599: ");

        Assert.StartsWith("31696\n", tabs[1]);
        Assert.Contains("31388031078: Ana\n31388031088: 270\n", tabs[1]);
        Assert.DoesNotContain("Cid", tabs[1]);
        Assert.StartsWith("31315\n", tabs[2]);
        Assert.Contains("31388031078: Cid\n", tabs[2]);
        Assert.Contains("31388131078: Ana\n", tabs[2]);
    }
}
