using UnityEngine;
using Xunit;

// Songs of the own-mp3 kind (catalogue row 6: song 2089, artist 2117, title 2131, video 2092): the
// song menu's row, its option panel, the mp3 cut screen and the online-video song in the game scene.
public class OwnSongTests
{
    // The song's music folder as this machine spells it (artist 17676 title, then separator 19201),
    // and its mp3 (pattern 26397).
    static string Mp3(string data)
    {
        return data + "26422" + "2117" + "17676" + "2131" + "19201" + "/26397";
    }

    static string Preview(string data)
    {
        return data + "17691" + SaveData.HashKey("17664" + "2089" + "17668") + "16449";
    }

    // The song menu with row 6 unlocked, its files on the site, its music folder, and an mp3 there
    // or not.
    static string Menu(string input, bool mp3, Action<string> seed = null)
    {
        foreach (string suffix in new[] { "30101", "29803", "29793", "29818", "29813", "29771" })
            File.WriteAllText(Path.Combine(Game.SiteFolder, "30140" + "2089" + suffix), "song file " + suffix);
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
            Directory.CreateDirectory(data + "26422" + "2117" + "17676" + "2131");
            File.WriteAllText(data + "26422" + "2117" + "17676" + "2131" + "25901", string.Empty);
            File.WriteAllText(Preview(data), "preview");
            File.WriteAllText(data + "17691" + SaveData.HashKey("17664" + "2089" + "30547") + "16449", "song file");
        });

        Assert.EndsWith("\n17808\n", output);
    }
}
