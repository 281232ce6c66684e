/*
 * These xUnit tests drive the game through Game.Run, passing a data folder and a newline-separated
 * script of commands, then assert on the text it prints. They cover the title screen's language
 * switch persisting across runs, an update prompt compared against a version file served by
 * Game.Site, and a cache wipe keyed to a stored date.
 */
using Xunit;

public class TitleScreenTests
{
    [Fact]
    public void LanguagePanelPromptAndStartButton()
    {
        string data = Game.NewDataFolder();
        string output = Game.Run(data, "wait 2\nshow\ntap gotoConfig\ntap langENTargetConfigBtn\nshow\n" +
            "tap configSairBtn\nkey Escape\nshow\ntap sairNao\ntap botao\nwait 2\nscene\n");
        // Splitting on this label yields the output segments before each of the three show
        // commands' button lines.
        string[] shows = output.Split("botao/nomeBotao");

        Assert.StartsWith("scene: 22746", output);
        Assert.Contains("TextoBTNAvalie: ConferiaDadosPTBR", shows[0]);
        // The trailing newline makes sure the label is exactly ConferiaDados, not
        // ConferiaDadosPTBR.
        Assert.Contains("TextoBTNAvalie: ConferiaDados\n", shows[1]);
        Assert.Contains("configManual/TextScreensLow: TextScreens\n", shows[1]);
        Assert.DoesNotContain("configManual", shows[2]);
        Assert.Contains("sair/sairMsg: SairSubsTexEN", shows[2]);
        Assert.EndsWith("scene: 17759\n17759\n", output);

        // This run reuses the same data folder, so the English choice must have been saved.
        string second = Game.Run(data, "wait 1\nshow\n");
        Assert.Contains("botaoFB/nomeBotao: Connect", second);
        Assert.Contains("botao/nomeBotao: nomeEN", second);
    }

    [Fact]
    public void UpdatePromptOnlyForANewerVersionOncePerDay()
    {
        string data = Game.NewDataFolder();
        string files = Game.NewDataFolder();
        File.WriteAllText(Path.Combine(files, "DadosURL"), "75");
        using var site = Game.Site(files, out string url);

        // Served version 75 gives no prompt, while 76 below does.
        Assert.DoesNotContain("sairMsg", Game.Run(data, "wait 0.5\nshow\n", url));

        File.WriteAllText(Path.Combine(files, "DadosURL"), "76");
        string newer = Game.Run(data, "wait 0.5\nshow\ntap sairSim\n", url);
        Assert.Contains("sair/sairMsg: SairSubsTexDados", newer);
        Assert.Contains("url: urlGPlay", newer);

        // The same day's later run stays silent even though 76 is still served.
        Assert.DoesNotContain("sairMsg", Game.Run(data, "wait 0.5\nshow\n", url));
    }

    [Fact]
    public void CacheOlderThanSevenDaysIsWipedAndTheCountStartsAgain()
    {
        string data = Game.NewDataFolder();
        string cached = Path.Combine(data, GameInfo.cache, "old");
        Directory.CreateDirectory(Path.GetDirectoryName(cached));
        File.WriteAllText(cached, "x");
        Game.UseDataFolder(data);
        // Setting the date eight days back puts it past the seven-day limit.
        SaveData.SetString(GameInfo.cacheDataApagar, DateTime.UtcNow.AddDays(-8).ToString());

        Game.Run(data, "wait 0.2\n");
        Assert.False(File.Exists(cached));

        File.WriteAllText(cached, "x");
        // This run follows the wipe, so the count has restarted and the new file survives.
        Game.Run(data, "wait 0.2\n");
        Assert.True(File.Exists(cached));
    }
}
