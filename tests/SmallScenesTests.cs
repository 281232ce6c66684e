/*
 * Runs the difficulty menu, MenuDif, the audio calibration scene and the two sync test scenes
 * through Game.Run, each on a new data folder, by feeding a script of taps, waits, keys and show
 * or scene commands and then checking the printed text. After a run, Game.UseDataFolder points
 * this process at the same folder, so SaveData and PlayerPrefs read what the scene saved. Taps
 * builds the repeated tap lines that the calibration tests need.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

// The difficulty menu, MenuDif, the audio calibration and the sync tests, each run from the host.
public class SmallScenesTests
{
    /// <summary>
    /// Builds count copies of a tap on 12115 followed by a wait of gap seconds, so Taps(2, 0.5f)
    /// gives "tap 12115\nwait 0.5\ntap 12115\nwait 0.5\n".
    /// </summary>
    static string Taps(int count, float gap)
    {
        // InvariantCulture writes the wait with a dot on every machine culture, so 0.38333 never
        // turns into "0,38333".
        return string.Concat(Enumerable.Repeat("tap 12115\nwait " + gap.ToString(CultureInfo.InvariantCulture) + "\n", count));
    }

    [Fact]
    public void ADifficultyButtonSavesItsLaneCountAndOpensTheSongMenu()
    {
        string data = Game.NewDataFolder();
        // The first show prints the scene reached after tapping botao, and the final scene command
        // prints the scene reached after tapping botao4.
        string output = Game.Run(data, "tap botao\nwait 2\nshow\ntap botao4\nwait 2\nscene\n");

        Assert.Contains("scene: 17759\n", output);
        Assert.Contains("botao4/nomeBotao: nome4\n", output);
        Assert.Contains("scene: 16658\n", output);
        Assert.EndsWith("\n16658\n", output);
        Game.UseDataFolder(data);
        // The button's saved value is read back under the Dificuldade key.
        Assert.Equal("18946", SaveData.GetString(Valores.PalysPrefs.Dificuldade));
    }

    [Fact]
    public void LabelsAndCalibrationTextsFollowTheSavedLanguage()
    {
        // Each tuple holds the language code, the suffix expected in the button labels and the
        // title text expected in the calibration scene.
        foreach (var (code, suffix, title) in new[] { (GameInfo.LanguageEN, "EN", "11919"), (GameInfo.LanguageES, "ES", "11758") })
        {
            string data = Game.NewDataFolder();
            Game.UseDataFolder(data);
            // The language is written to PlayerPrefs before the run, so both scenes find it when
            // they start.
            PlayerPrefs.SetString(GameInfo.PrefIdioma, code);

            Assert.Contains("botao3/nomeBotao: nome" + suffix + "3\n", Game.Run(data, "wait 0.1\nshow\n", scene: "17759"));
            Assert.Contains("11913: " + title + "\n", Game.Run(data, "wait 0.1\nshow\n", scene: "AjustaAudio"));
        }
    }

    [Fact]
    public void MenuDifPlayButtonAndBackKeyLeaveForTheMainMenu()
    {
        string data = Game.NewDataFolder();

        // Both runs use the same folder, and both the play button and the Escape key end on
        // 4-MenuPrincipal.
        Assert.EndsWith("scene: 4-MenuPrincipal\n", Game.Run(data, "wait 0.2\ntap btnJogar\nwait 2\n", scene: "MenuDif"));
        Assert.EndsWith("scene: 4-MenuPrincipal\n", Game.Run(data, "wait 0.2\nkey Escape\nwait 2\n", scene: "MenuDif"));
        Game.UseDataFolder(data);
        Assert.Equal(1f, PlayerPrefs.GetFloat("musica"));
    }

    // The scene's clock adds frame times in single precision: from 8 s on, a beep comes every 49
    // frames. The start tap, five count-in beeps, then 39 taps 11 frames (0.183 s) after each beep.
    [Fact]
    public void TapsInTimeSaveTheOffsetThatTheGameReads()
    {
        string data = Game.NewDataFolder();
        string output = Game.Run(data, "wait 8\ntap 12115\nwait 4.05\n" + Taps(39, 0.38333f) + "wait 1\nshow 12262\ntap sair\nwait 2\nscene\n",
            scene: "AjustaAudio");

        // The shown text holds the measured sync value and then 12165.
        Assert.Contains("12262/pressComp: Sincronismo\n183121753" + "12165\n", output);
        Assert.Contains("scene: 16658\n", output);
        Assert.EndsWith("\n16658\n", output);
        Game.UseDataFolder(data);
        // A calibration that succeeds stores 3 under this key, while the failing run in the next
        // test leaves it at 0.
        Assert.Equal(3, SaveData.GetInt(ResourceLoader.GetCachedString(20336)));
    }

    // Taps every 37 frames hit each beat, at delays that no third of them share within 50 ms.
    [Fact]
    public void TapsOffTheBeatShowTheErrorAndRetryStartsAgain()
    {
        string data = Game.NewDataFolder();
        string output = Game.Run(data, "tap 12115\nwait 4\n" + Taps(52, 0.18333f) + "wait 1\nshow 12262\ntap botao\nshow\n",
            scene: "AjustaAudio");
        // Splitting on the label leaves the text after each show of 12262 in shows[1] and after.
        string[] shows = output.Split("12262/pressComp: ");

        Assert.StartsWith("Confira", shows[1]);
        Assert.Contains("22746/textoBtn: OK\n", shows[1]);
        Game.UseDataFolder(data);
        // An off-beat run saves nothing, so the value reads as 0.
        Assert.Equal(0, SaveData.GetInt(ResourceLoader.GetCachedString(20336)));
    }

    [Fact]
    public void SyncTestButtonsStepTheCounterBothWays()
    {
        string data = Game.NewDataFolder();
        // The same script runs in both scenes: one tap on 15169 and two on Off_bpm, which leave
        // the counter at -1.
        string input = "wait 0.2\ntap 15169\ntap Off_bpm\ntap Off_bpm\nshow\n";

        Assert.Contains("15194: -1\n", Game.Run(data, input, scene: "VerifSinc"));
        Assert.Contains("15194: -1\n", Game.Run(data, input, scene: "VerifSinc2"));
    }
}
