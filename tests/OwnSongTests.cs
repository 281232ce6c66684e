using System.Globalization;
using UnityEngine;
using Xunit;

// Songs of the own-mp3 kind (catalogue row 6: song 2089, artist 2117, title 2131, video 2092): the
// song menu's row, its option panel, the mp3 cut screen and the online-video song in the game scene.
public class OwnSongTests
{
    // The song's music folder as the song menu makes it (artist 17676 title), and its mp3 (pattern
    // 26397) in the folder as this machine spells it (then separator 19201).
    static string Folder(string data)
    {
        return data + "26422" + "2117" + "17676" + "2131";
    }

    static string Mp3(string data)
    {
        return Folder(data) + "19201" + "/26397";
    }

    static string Preview(string data)
    {
        return data + "17691" + SaveData.HashKey("17664" + "2089" + "17668") + "16449";
    }

    // The song menu with row 6 unlocked (its files are on the site), its music folder, and an mp3
    // there or not.
    static string Menu(string input, bool mp3, Action<string> seed = null)
    {
        Game.UseDataFolder(Game.NewDataFolder());
        string data = Application.persistentDataPath;
        SaveData.SetInt("19454", 7);
        Directory.CreateDirectory(Path.GetDirectoryName(Mp3(data)));
        if (mp3)
            File.WriteAllBytes(Mp3(data), new byte[] { 0xFF, 0xFB, 0x90, 0x64 });
        seed?.Invoke(data);
        StringWriter output = new StringWriter();
        Program.Run(new StringReader("wait 2\n" + input), output, Scenes.SongMenu);
        return output.ToString();
    }

    [Fact]
    public void AnOwnRowWithoutItsMp3ButWithAVideoPlaysAsAnOnlineVideoSong()
    {
        string output = Menu("tap 236516/23782\nwait 2\nshow 26073\ntap 24534\nwait 1\nscene\n", false);

        Assert.Contains("26073: 2117\n", output);
        Assert.Contains("scene: 17751\n", output);
        Assert.Contains("Chart Error: False\n", output);
        Assert.Equal(3, SaveData.GetInt("17520"));
        Assert.Equal("2092", SaveData.GetString("25682"));
    }

    [Fact]
    public void WithItsMp3TheRowOpensTheCutScreenWhichCannotReadItHereAndItsErrorBoxDeletesItAndLeaves()
    {
        string output = Menu("tap 236516/23782\nwait 2\nscene\nshow tela\ntap botao\nwait 2\nscene\n", true);

        Assert.Contains("\n17808\ntela/txtSair: 13837\n", output);
        Assert.Equal(1, PlayerPrefs.GetInt("firstTime"));
        Assert.EndsWith("\nsair\n", output);
    }

    // The option panel (the row's button 23637, for a song already cut: its folder, its files and
    // its cut settings 25901 are there): re-edit 24374 opens the cut screen anew.
    [Fact]
    public void TheOptionPanelsReEditReopensTheCutScreen()
    {
        string output = Menu("tap 236516/23637\ntap 24374\nwait 2\nscene\n", true, data =>
        {
            Directory.CreateDirectory(Folder(data));
            File.WriteAllText(Folder(data) + "25901", string.Empty);
            File.WriteAllText(Preview(data), "preview");
            File.WriteAllText(data + "17691" + SaveData.HashKey("17664" + "2089" + "30547") + "16449", "song file");
        });

        Assert.EndsWith("\n17808\n", output);
    }

    // The game scene on song 2089 as an online video (kind 3) of the given id, with the song's
    // five-lane chart downloaded from the site.
    static ytPlayer Video(string id, float seconds)
    {
        Game.UseDataFolder(Game.NewDataFolder());
        SaveData.SetInt("20179", 2089);
        SaveData.SetInt("17520", 3);
        SaveData.SetString("25682", id);
        File.Copy(Path.Combine(Game.SiteFolder, "30140" + "2089" + "29793"), Application.persistentDataPath + "17691" + SaveData.HashKey("17664" + "2089" + "18944") + "16449");
        Engine.Output = TextWriter.Null;
        Engine.SceneBuilder = Scenes.Build;
        Engine.LoadScene(Scenes.GameScene);
        Engine.RunFor(seconds);
        return GameObject.Find("controller").GetComponent<ytPlayer>();
    }

    // The player page loads the video that the site knows (its load bar full), or says that it
    // can't, and the load message and the start button come back. After its first load the page
    // is loaded once more, and no more.
    [Fact]
    public void AnOnlineVideoSongLoadsItsVideoInThePlayerPage()
    {
        Assert.True(Video("2092", 2f).IsPlayerReady());
        Assert.Equal(1f, GameObject.Find("22120").transform.localScale.x);
        StringWriter log = new StringWriter();
        Engine.Output = log;
        Engine.RunFor(3f);
        Assert.DoesNotContain("webview:", log.ToString());

        Assert.True(Video("404", 2f).errorVideo);
        Assert.Equal("22449", GameObject.Find("21205").GetComponent<GUIText>().text);
        Assert.NotNull(GameObject.Find("verticalCutNoVisible"));
    }

    // The page's messages: a bare number is the video's time, "time a,a buffer" both, then the
    // play state and the load progress that the song clock and the load bar read.
    // On a device whose numbers have a decimal comma, as the game's own language has, the page's
    // dotted numbers still read and a seek is sent dotted.
    [Fact]
    public void ThePagesMessagesGiveTheVideoTimeBufferPlayStateAndLoadProgress()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
        try
        {
            PageMessages();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    static void PageMessages()
    {
        ytPlayer player = Video("2092", 1f);
        WebViewObject page = GameObject.Find("WebViewObject").GetComponent<WebViewObject>();
        Musica music = GameObject.Find("controller").GetComponent<Musica>();

        page.Message("12.5");
        Assert.Equal(12.5f, player.GetVideoTime());
        page.Message("3.25a,a7.5");
        Assert.Equal(3.25f, player.GetVideoTime());
        Assert.Equal(7.5f, music.GetBuffer());
        page.Message("isPlaying");
        Assert.True(player.IsPlaying());
        page.Message("isPaused");
        Assert.True(player.pauseForcado);
        Assert.False(player.IsPlaying());
        page.Message("sLoad2.5");
        Assert.Equal(2.5f, music.GetLoadProgress());
        player.SeekTo(1.5f);
        player.ResumePlayback();
        Engine.Frame();
        Assert.InRange(player.GetVideoTime(), 1.5f, 1.6f);
    }
}
