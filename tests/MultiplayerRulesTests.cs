using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Text.Json;
using BestHTTP.SocketIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules of the multiplayer lobby (roster, countdowns) and of the match's countdowns in the game
// scene, with the scenes that the host builds run in this process. Server messages are handed to
// the socket object as its client hands them on (decoded JSON raised in the frame loop); what the
// game sends shows in the multiplayer server stand-in's log.
public class MultiplayerRulesTests
{
    const BindingFlags Inside = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;

    // The lobby scene of player "7" (name Ana), whose socket talks to the given server.
    static void Lobby(string mpUrl, string data = null)
    {
        Environment.SetEnvironmentVariable("MP_URL", mpUrl);
        Game.UseDataFolder(data ?? Game.NewDataFolder());
        SaveData.SetString("17537", "7");
        SaveData.SetString("19224", "Ana");
        Engine.Output = TextWriter.Null;
        Engine.SceneBuilder = Scenes.Build;
        Engine.LoadScene(Scenes.Lobby);
        Engine.RunFor(0.1f);
    }

    // A test with the multiplayer server stand-in on a free port; what it prints gathers in log.
    static void OnServer(Action<string, StringBuilder> test)
    {
        StringBuilder log = new StringBuilder();
        using Process server = Game.MpServer(out string url, log);
        try
        {
            test(url, log);
        }
        finally
        {
            server.Kill();
        }
    }

    // A server message (JSON, ' for ") on the socket object's event.
    static void Hear(string eventName, string json)
    {
        object socket = typeof(MpSocket).GetField("socket", Inside).GetValue(GameObject.Find("17512").GetComponent<MpSocket>());
        object decoded = typeof(SocketManager).GetMethod("Decode", Inside).Invoke(null, new object[] { JsonDocument.Parse(json.Replace('\'', '"')).RootElement });
        socket.GetType().GetMethod("Raise", Inside).Invoke(socket, new object[] { eventName, new[] { decoded } });
        Engine.RunFor(0.1f);
    }

    // A roster of players "slot:state:socialId:score".
    static void Roster(string status, params string[] players)
    {
        Hear("32061", "{'20498':'22392','22386':'" + status + "','19248':[" + string.Join(",", players.Select(p => p.Split(':')).Select(p =>
            "{'1657':'" + p[0] + "','32036':'" + p[1] + "','19397':'" + p[2] + "','22088':'" + p[3] + "','26080':'n" + p[2] + "','1600':'','1618':''}")) + "]}");
    }

    static string[] Rows()
    {
        return GameObject.Find("22335").transform.Cast<Transform>().Select(t => t.name).ToArray();
    }

    static bool Shown(string name)
    {
        return Engine.Objects.First(o => o.name == name).activeSelf;
    }

    static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    static T Script<T>() where T : Component
    {
        return Engine.Objects.Select(o => o.GetComponent<T>()).First(c => c != null);
    }

    static void Set(object script, string field, object value)
    {
        script.GetType().GetField(field, Inside).SetValue(script, value);
    }

    static object Get(object script, string field)
    {
        return script.GetType().GetField(field, Inside).GetValue(script);
    }

    static bool RunUntil(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++)
            Engine.Frame();
        return condition();
    }

    static string Step(string step, string arg = "")
    {
        return "got 32044 \"3217220503" + "31789" + step + "31782" + arg + "31792\"";
    }

    static int Count(StringBuilder log, string line)
    {
        lock (log)
            return log.ToString().Split('\n').Count(l => l.TrimEnd() == line);
    }

    [Fact]
    public void TheRosterSortsByScoreDropsAbsentSlotsAndOffersToPlayByTheRule()
    {
        Lobby("http://127.0.0.1:9/");

        // Own entry (social id 7) in slot 2; three in the lobby, nobody asked yet.
        Roster("0", "1:0:8:30", "2:0:7:10", "3:0:9:20");
        Assert.Equal(new[] { "223101", "223103", "223102" }, Rows());
        Assert.True(Shown("31966"));

        // Slot 1 left and slot 3 is in a match: alone among the active players.
        Roster("0", "2:0:7:10", "3:2:9:40");
        Assert.Equal(new[] { "223103", "223102" }, Rows());
        Assert.False(Shown("31966"));
        Assert.True(Shown("24245"));
        Assert.Equal("1308", Text("866"));

        // Three active, but the own entry has asked already.
        Roster("0", "2:1:7:10", "3:0:9:20", "4:0:5:0");
        Assert.False(Shown("31966"));

        // While the room counts down (status 1) only more than eight active players are offered to play.
        Roster("1", "2:0:7:10", "3:0:9:20", "4:0:5:0");
        Assert.False(Shown("31966"));
        Assert.Equal("1779", Text("866"));
        Roster("1", Enumerable.Range(1, 9).Select(slot => slot + ":0:" + (slot == 2 ? 7 : slot + 10) + ":" + slot).ToArray());
        Assert.True(Shown("31966"));
        Assert.Equal("223109", Rows()[0]);

        Roster("5", "2:0:7:10");
        Assert.Equal("1056", Text("866"));
    }

    // Each lobby countdown at zero: the room's sends the room again, the vote's sends "no vote"
    // unless a choice was sent, the match's (waiting for the song files) gives up and hides the
    // match panel.
    [Fact]
    public void AtZeroEachLobbyCountdownSendsItsStep()
    {
        OnServer((url, log) =>
        {
            Lobby(url);
            Multiplayer lobby = Script<Multiplayer>();
            Assert.True(RunUntil(() => log.ToString().Contains("got 32061 \"3217222392"), 10f));
            string again = "got 32061 \"3217222392" + "32164room1" + "3218019206" + "32140" + "32132" + "32156\"";
            Assert.Equal(0, Count(log, again));
            Assert.StartsWith("22009", Text("881"));

            Set(lobby, "countdown", 1);
            Assert.True(RunUntil(() => Count(log, again) == 1, 3f));
            Assert.Equal("1981", Text("881"));

            string vote = "{'20498':'20503','19248':'20705','17664':[" + string.Join(",", new[] { "1", "31", "53", "10" }
                .Select(id => "{'51':'" + id + "','26430':'song" + id + "','22222':'" + id + "'}")) + "]}";
            Hear("32044", "{'20498':'20503','19248':'20705','17664':'19004'}");
            Hear("32044", vote);
            Assert.StartsWith("22009", Text("70"));
            Set(lobby, "countdown", 1);
            Assert.True(RunUntil(() => Count(log, Step("20705", "2400")) == 1, 3f));

            Hear("32044", vote);
            GameObject.Find("31930").GetComponent<Button>().onClick.Invoke();
            Set(lobby, "countdown", 1);
            Engine.RunFor(2.5f);
            Assert.Equal(1, Count(log, Step("20705", "31")));
            Assert.Equal(1, Count(log, Step("20705", "2400")));

            Hear("32044", "{'20498':'20503','19248':'32682','20709':'19004','20722':'2','17664':'1'}");
            Assert.True(RunUntil(() => (string)Get(lobby, "countdownMode") == "20711", 4f));
            Assert.True(Shown("31898"));
            Set(lobby, "countdown", 1);
            Assert.True(RunUntil(() => Count(log, Step("2402")) == 1, 3f));
            Engine.RunFor(1.1f);
            Assert.False(Shown("31898"));

            // A roster of status 0 while the vote counts down ends that countdown; the room's next
            // countdown runs.
            Hear("32044", "{'20498':'20503','19248':'20705','17664':'19004'}");
            Hear("32044", vote);
            Roster("0", "1:1:7:0");
            Engine.RunFor(1.1f);
            Roster("1", "1:1:7:0");
            Set(lobby, "countdown", 1);
            Assert.True(RunUntil(() => Count(log, again) == 2, 3f));
        });
    }

    // The game scene's wait for the other players (started by the server's "waiting" message) sends
    // its step at zero; a player left alone (the room closed before the song) wins: it leaves the
    // countdown at its next tick and goes back to the lobby.
    [Fact]
    public void TheMatchWaitInTheGameSceneSendsItsStepAtZeroAndAWinnerGoesBackToTheLobby()
    {
        OnServer((url, log) =>
        {
            Lobby(url);
            Assert.True(RunUntil(() => log.ToString().Contains("got 32061 \"3217222392"), 10f));
            GameSceneTests.Play(newPlayer: false);
            GameController game = Script<GameController>();
            string wait = "{'20498':'20503','19248':'error','20709':'19206','20722':'1','20681':'2'}";

            Hear("32044", wait);
            Engine.RunFor(1f);
            Assert.StartsWith("22009", GameObject.Find("21791").GetComponent<GUIText>().text);
            Set(game, "countdown", 1);
            Assert.True(RunUntil(() => Count(log, Step("20614")) == 1, 3f));
            Assert.False((bool)Get(game, "countdownStarted"));

            Hear("32044", wait);
            Hear("32061", "{'20498':'22392','19248':'room1','22386':'close'}");
            Assert.True(RunUntil(() => Engine.SceneName == Scenes.Lobby, 3f));
            Assert.Equal(1, Count(log, Step("19004")));
        });
    }

    // A player who leaves the room from its lobby (the back button, in its own host) is gone from
    // the other's roster, who is then alone.
    [Fact]
    public void APlayerLeavingShowsInTheOthersRoster()
    {
        OnServer((url, log) =>
        {
            string other = Game.NewDataFolder();
            Game.UseDataFolder(other);
            SaveData.SetString("17537", "8");
            SaveData.SetString("19224", "Bia");
            Lobby(url);
            Task<string> leaving = Task.Run(() => Game.Run(other, "wait 6\ntap 31948\nwait 2\n", scene: "17648",
                settings: new Dictionary<string, string> { { "MP_URL", url } }));

            Assert.True(RunUntil(() => Rows().Length == 2, 15f));
            Assert.True(Shown("31966"));
            Assert.True(RunUntil(() => Rows().Length == 1, 15f));
            Assert.False(Shown("31966"));
            Assert.Equal("1308", Text("866"));
            Assert.Contains("scene: 16658\n", leaving.Result);
        });
    }
}
