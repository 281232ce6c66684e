using System.Diagnostics;
using System.Text;
using UnityEngine;
using Xunit;

// The multiplayer lobby scene from the host, two players at once, against the multiplayer server
// stand-in.
public class LobbyTests
{
    [Fact]
    public void TwoPlayersMeetChatVoteAndStartTheMatch()
    {
        StringBuilder log = new StringBuilder();
        using Process server = Game.MpServer(out string url, log);
        try
        {
            Dictionary<string, string> settings = new Dictionary<string, string> { { "MP_URL", url } };
            string first = Game.NewDataFolder();
            string second = Game.NewDataFolder();
            string play = "tap 31966\nwait 3\nshow\ntap 31906\nwait 10\nscene\n";
            Task<string> other = Task.Run(() => Game.Run(second, "wait 3\n" + play, scene: "17648", settings: settings));
            string output = Game.Run(first, "wait 3\ntype 31892 oi\nwait 1\n" + play, scene: "17648", settings: settings);
            string otherOutput = other.Result;

            Assert.Contains("1928/mpChatJogs(Clone)/1939: oi\n", otherOutput);
            Assert.Contains("22310222296: 0\n", output);
            Assert.Contains("34011: song1\n", output);
            Assert.Contains("34011: song1\n", otherOutput);
            Assert.EndsWith("\n17751\n", output);
            Assert.EndsWith("\n17751\n", otherOutput);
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
