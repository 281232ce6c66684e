using System.Diagnostics;
using System.Text;
using UnityEngine;
using Xunit;

// The multiplayer lobby scene from the host, two players at once, against the multiplayer server
// stand-in, and their match in the game scene.
public class LobbyTests
{
    // A new data folder with the social id and name that the Facebook login saves.
    static string Player(string socialId, string name)
    {
        string data = Game.NewDataFolder();
        Game.UseDataFolder(data);
        SaveData.SetString("17537", socialId);
        SaveData.SetString("19224", name);
        return data;
    }

    [Fact]
    public void TwoPlayersMeetChatVotePlayTheMatchAndComeBackToTheLobby()
    {
        StringBuilder log = new StringBuilder();
        using Process server = Game.MpServer(out string url, log);
        try
        {
            Dictionary<string, string> settings = new Dictionary<string, string> { { "MP_URL", url } };
            string first = Player("101", "Ana");
            string second = Player("202", "Bia");
            string play = "tap 31966\nwait 3\nshow\ntap 31906\nwait 10\nscene\n";
            // In the game scene the first player touches the five lanes in turn for 20 s from its
            // load, long enough to meet the song's notes however much sooner or later than the other
            // its host started; the other plays nothing. Then the live ranking, the final one, and
            // the lobby after the result countdown.
            string lanes = string.Concat(Enumerable.Repeat("240 440 640 840 1040".Split(' '), 120).SelectMany(x => x)
                .Select(x => $"touch {x} 210 began\ntouch {x} 210 ended\n"));
            string match = "show Competiton\nwait 6\nshow ListFinalScreen\nwait 34\nscene\n";
            // Each shows the vote counts 1 s after its vote; the second starts 2 s after the first.
            play = play.Replace("tap 31906\n", "tap 31906\nwait 1\nshow 3400\n");
            Task<string> other = Task.Run(() => Game.Run(second, "wait 5\n" + play + "wait 13\n" + match, scene: "17648", settings: settings));
            string output = Game.Run(first, "wait 3\ntype 31892 oi\nwait 1\n" + play + lanes + match, scene: "17648", settings: settings);
            string otherOutput = other.Result;

            Assert.Contains("1928/mpChatJogs(Clone)/1939: oi\n", otherOutput);
            Assert.Contains("22310222296: 0\n", output);
            Assert.Contains("34011: song1\n", output);
            Assert.Contains("34011: song1\n", otherOutput);
            // Whichever host votes last sees both votes counted.
            Assert.Contains("3400: 2\n", output + otherOutput);
            Assert.Contains("\n17751\n", output);
            Assert.Contains("\n17751\n", otherOutput);
            // The live ranking's rows go by room slot, which the host that joined first takes.
            Assert.Matches("Competiton/22381[12]/Text: [1-9][0-9]*\n", otherOutput);
            Assert.Matches("Competiton/22381[12]/Text: 0\n", otherOutput);
            // The final ranking's rows go by slot too: the one who scored is first on both.
            string winner = "ListFinalScreen/(22310[12])/mpScore: [1-9][0-9]*\nfinalScreenGO/ListFinalScreen/\\1/mpNumRank: 1\n";
            Assert.Matches(winner, output);
            Assert.Matches(winner, otherOutput);
            Assert.EndsWith("\n17648\n", output);
            Assert.EndsWith("\n17648\n", otherOutput);
            Game.UseDataFolder(first);
            Assert.Equal(19206, SaveData.GetInt("20179"));
        }
        finally
        {
            server.Kill();
        }
    }

    [Fact]
    public void WithoutTheServerTheLobbySaysSoAndBackLeavesForTheSongMenu()
    {
        string output = Game.Run(Game.NewDataFolder(), "wait 2\nshow 1003\ntap 31948\nwait 2\nscene\n", scene: "17648",
            settings: new Dictionary<string, string> { { "MP_URL", "http://127.0.0.1:9/" } });

        Assert.Contains("1003: 600\n", output);
        Assert.EndsWith("\n16658\n", output);
    }
}
