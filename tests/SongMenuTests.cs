/*
 * Runs the song menu scene in this process through Menu. Menu gives each test a new data folder,
 * lets the seed write saved values into it, and plays the script after a 2 s wait, returning the
 * printed text. Tests then check that text, SaveData, or scene objects that the run left behind,
 * covering the list, unlocks, the rank panel and play, search, downloads, the day pass,
 * permissions, help pages, multiplayer and the legacy button.
 */
using UnityEngine;
using Xunit;

// The song menu scene that the host builds, run in this process (its catalogue against the site
// stand-in of this test process).
public class SongMenuTests
{
    // The host in this process on the song menu, for a player whose saved values are set first.
    static string Menu(string input, Action<string> seed = null)
    {
        Game.UseDataFolder(Game.NewDataFolder());
        // The seed runs after UseDataFolder, so its SaveData writes land in the folder that the
        // scene will read; it also receives the folder path for making directories.
        seed?.Invoke(Application.persistentDataPath);
        StringWriter output = new StringWriter();
        Program.Run(new StringReader("wait 2\n" + input), output, Scenes.SongMenu);
        return output.ToString();
    }

    [Fact]
    public void TheListShowsTheUnlockedSongsWithTheirBestScores()
    {
        // A best of 321 saved for song 2516 shows up in row 236511.
        string output = Menu("show musObjLista\n", data => SaveData.SetInt("17664" + "2516" + "17805", 321));

        Assert.Contains("musObjLista/236510/30542: 2547\n", output);
        Assert.Contains("musObjLista/236511/30542: 2521\n", output);
        Assert.Contains("musObjLista/236511/30555: 321\n", output);
        // With 19454 unset, row 236514 is absent; the download test sets 19454 to 5 before it taps
        // that row.
        Assert.DoesNotContain("236514", output);
    }

    [Fact]
    public void UnlockingTakesTheSongsStarsOrOffersAnAdForFiveStars()
    {
        // With no stars, 23913 shows 23752 in box 23794, and 24124 then leaves 5 stars in 16802.
        Assert.Contains("23794: 23752\n", Menu("tap 23913\nshow 23794\ntap 24124\nwait 0.5\n"));
        Assert.Equal(5, SaveData.GetInt("16802"));

        // The next song's price is its column 3: 19206 stars here.
        Menu("tap 23913\nwait 1\n", data => SaveData.SetInt("16802", 19205));
        // One star short of the price leaves 16824 at 0.
        Assert.Equal(0, SaveData.GetInt("16824"));
        Menu("tap 23913\nwait 1\n", data => SaveData.SetInt("16802", 19206));
        // The exact price raises 16824 to 1 and spends every star, leaving 0.
        Assert.Equal(1, SaveData.GetInt("16824"));
        Assert.Equal(0, SaveData.GetInt("16802"));
    }

    [Fact]
    public void APickedSongOpensItsRankPanelAndPlayLoadsTheGameWithItsKeys()
    {
        // The panel text 2521 belongs to row 236511, and play then loads scene 17751 and saves
        // 2516 in 20179.
        string output = Menu("tap 236511/23782\nwait 1\nshow 26073\ntap 24534\nwait 1\nscene\n");

        Assert.Contains("26073: 2521\n", output);
        Assert.Contains("scene: 17751\n", output);
        Assert.EndsWith("\n17751\n", output);
        Assert.Equal(2516, SaveData.GetInt("20179"));
    }

    [Fact]
    public void ADeepLinkOpensItsSong()
    {
        // The link opens the same panel text, 2521, that a tap on row 236511 does.
        Assert.Contains("26073: 2521\n", Menu("deeplink 24029 https://rhythm-app.example/mobile/link/239872516\nwait 1\nshow 26073\n"));
    }

    [Fact]
    public void SearchShowsTheSongsThatMatchFromThirteenUnlocks()
    {
        // Thirteen unlocks are set first; the search is run once with 2521 and, after 24410 is
        // tapped twice, again with x.
        string output = Menu("tap 24410\nkeyboard 2521\nwait 1\nshow\ntap 24410\ntap 24410\nkeyboard x\nwait 1\nshow 24405\n",
            data => SaveData.SetInt("19454", 13));
        string[] searches = output.Split("24405/30703: ");

        // The first search echoes its query, leaves 30662 empty and lists only row 236511.
        Assert.StartsWith("307132521\n24405/30662: \n", searches[1]);
        Assert.Contains("musObjLista/236511/30542: 2521\n", searches[1]);
        Assert.DoesNotContain("musObjLista/236510/", searches[1]);
        // The search for x puts 30676 into 30662.
        Assert.StartsWith("30713x\n24405/30662: 30676\n", searches[2]);
    }

    [Fact]
    public void TheConfigToggleSavesItsOptionAndTheBackKeyLeaves()
    {
        // The toggle is tapped, then Escape returns to scene 17759, and the option is left nonzero
        // in 22845.
        string output = Menu("tap 24444\ntap 23867\nkey Escape\nwait 1\nscene\n");

        Assert.NotEqual(0, SaveData.GetInt("22845"));
        Assert.EndsWith("scene: 17759\n17759\n", output);
    }

    // Song 2163 (row 4) is a download: its charts and audio come from the site, then its rank panel
    // opens and its chart plays; with the site down the error shows and cancel closes the box.
    [Fact]
    public void ADownloadSongIsFetchedFromTheSiteThenItsRankPanelOpensAndItsChartPlays()
    {
        // Five unlocks make row 236514 available; the tap downloads the song and waits 2 s before
        // the panel is shown.
        string output = Menu("tap 236514/23782\nwait 2\nshow 26073\ntap 24534\nwait 1\n", data => SaveData.SetInt("19454", 5));

        Assert.Contains("26073: 2153\n", output);
        // The stored chart is byte-for-byte the site's file.
        Assert.Equal(File.ReadAllBytes(Path.Combine(Game.SiteFiles, "30140216330101")),
            File.ReadAllBytes(Application.persistentDataPath + "17691" + SaveData.HashKey("17664" + "2163" + "17805") + "16449"));
        Assert.Equal(28, GameObject.Find("controller").GetComponent<Chart>().GetRowCount());

        // With the site down, box 23794 shows 25043 and 24079 closes it, leaving musPanel with an
        // x scale of 0.
        Game.WithSiteDown(() =>
            Assert.Contains("23794: 25043\n", Menu("tap 236514/23782\nwait 1\nshow 23794\ntap 24079\nwait 1\n", data => SaveData.SetInt("19454", 5))));
        Assert.Equal(new Vector3(0, 1, 1), GameObject.Find("musPanel").transform.localScale);
    }

    // From ten unlocks the play pass lasts 24 hours from its stamp; without it, play opens the pay
    // or ad bar instead of the game.
    [Fact]
    public void PlayNeedsTheDayPassFromTenUnlocks()
    {
        string play = "tap 236511/23782\nwait 1\ntap 24534\nwait 1\nscene\n";
        // Stamps 30 hours old keep play on 16658 instead of the game, while 5 hours old let scene
        // 17751 load.
        Assert.EndsWith("\n16658\n", Menu(play, data =>
        {
            SaveData.SetInt("19454", 10);
            SaveData.SetString("25848", DateTime.UtcNow.AddHours(-30).ToString());
        }));
        Assert.EndsWith("\n17751\n", Menu(play, data =>
        {
            SaveData.SetInt("19454", 10);
            SaveData.SetString("25848", DateTime.UtcNow.AddHours(-5).ToString());
        }));
    }

    [Fact]
    public void ADeniedStoragePermissionWithoutRationaleShowsTheExitPrompt()
    {
        // The finally block clears the variable even when the run throws, so later tests do not
        // see denied permissions.
        Environment.SetEnvironmentVariable("DENY_PERMISSIONS", "1");
        try
        {
            Menu("tap 23883\nwait 1\n", data => SaveData.SetInt("19454", 6));
        }
        finally
        {
            Environment.SetEnvironmentVariable("DENY_PERMISSIONS", null);
        }
        // The denied request leaves 2 in 23995 and 25144 in box 23794.
        Assert.Equal(2, SaveData.GetInt("23995"));
        Assert.Equal("25144", GameObject.Find("23794").GetComponent<UnityEngine.UI.Text>().text);
    }

    // The song's music folder (artist 17676 title, then the separator 19201 as this machine spells
    // them) holds no mp3.
    [Fact]
    public void AnOwnSongWithoutItsMp3OffersHelpWhoseNoticeClosesOnThePagesMessage()
    {
        // Six site files for song 7793 are written, each holding only a short text.
        foreach (string suffix in new[] { "30101", "29803", "29793", "29818", "29813", "29771" })
            File.WriteAllText(Path.Combine(Game.SiteFolder, "30140" + "7793" + suffix), "song file " + suffix);
        string output = Menu("wait 3\ntap 23651132/23782\nwait 2\ntap 24088\nwait 1\npage AvisoWebView voltar\nwait 1\n", data =>
        {
            SaveData.SetInt("19454", 133);
            // 133 unlocks are set, and the music folder is made empty, so the song has no mp3.
            Directory.CreateDirectory(data + "26422" + "8080" + "17676" + "7779" + "19201");
        });

        // The help page opens at the site's regras-app path, and the page's voltar message hides
        // AvisoWebView.
        Assert.Contains("webview: " + Environment.GetEnvironmentVariable("SITE_URL") + "regras-app/", output);
        Assert.False(GameObject.Find("AvisoWebView").GetComponent<WebViewObject>().visible);
    }

    [Fact]
    public void MultiplayerNeedsALoginThenCreateOpensTheLobby()
    {
        // Without a login, 24384 shows 24278 but not 24300.
        Menu("tap 24384\nwait 1\n");
        Assert.NotNull(GameObject.Find("24278"));
        Assert.Null(GameObject.Find("24300"));

        // Logged in, create 24300 goes to scene 17648 and saves 28818 in 17507.
        string output = Menu("tap 24384\nwait 1\ntap 24300\nwait 1\nscene\n", data => SaveData.SetString("fbLogado", "true"));
        Assert.EndsWith("\n17648\n", output);
        Assert.Equal("28818", SaveData.GetString("17507"));
    }

    [Fact]
    public void TheLegacyButtonAnswersAPressButNotWhileTheRankPanelShows()
    {
        // A press on botaoD sets its Animator state to PressButton only when the rank panel is
        // closed.
        Menu("press botaoD\n");
        Assert.Equal("PressButton", GameObject.Find("botaoD").GetComponent<Animator>().state);

        Menu("tap 236511/23782\nwait 1\npress botaoD\n");
        Assert.NotEqual("PressButton", GameObject.Find("botaoD").GetComponent<Animator>().state);
    }
}
