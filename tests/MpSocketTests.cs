using System.Diagnostics;
using System.Text;
using UnityEngine;
using Xunit;

// The socket client (MpSocket) of the lobby scene that the host builds, run in this process against
// the multiplayer server stand-in (stubs/mp).
public class MpSocketTests
{
    // A player with a saved name and social id: a socket that connects and logs in at its Start,
    // as the one of the lobby scene does; what it hears gathers in heard.
    static MpSocket Player(string name, string socialId, List<string> heard, MpSocket socket = null)
    {
        SaveData.SetString("19224", name);
        SaveData.SetString("17537", socialId);
        socket = socket ?? new GameObject(name).AddComponent<MpSocket>();
        socket.mpOnOnline.AddListener(online => heard.Add("online " + online));
        socket.mpOnMessage.AddListener((message, token) => heard.Add("message " + Describe(message) + token));
        socket.mpOnRoom.AddListener(room => heard.Add("room " + Describe(room)));
        socket.mpOnChat.AddListener(chat => heard.Add("chat " + Describe(chat)));
        socket.mpOnPlay.AddListener(scores => heard.Add("play " + scores));
        WaitFor(() => heard.Any(h => h.StartsWith("message {")));
        return socket;
    }

    static string Describe(object value)
    {
        if (value is Dictionary<string, object> map)
            return "{" + string.Join(",", map.Select(p => p.Key + ":" + Describe(p.Value))) + "}";
        if (value is List<object> list)
            return "[" + string.Join(",", list.Select(Describe)) + "]";
        return value?.ToString();
    }

    // A new player in the lobby (made empty here: each test makes its sockets, as the lobby makes its
    // own from a prefab), with a server stand-in of its own whose log the test reads.
    static void InLobby(Action<Process, StringBuilder> test)
    {
        StringBuilder log = new StringBuilder();
        using Process server = Game.MpServer(out string url, log);
        Environment.SetEnvironmentVariable("MP_URL", url);
        Game.UseDataFolder(Game.NewDataFolder());
        Engine.LoadScene(Scenes.Lobby);
        try
        {
            test(server, log);
        }
        finally
        {
            server.Kill();
        }
    }

    static void WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 300 && !condition(); i++)
            Engine.Frame();
    }

    [Fact]
    public void ConnectsLogsInAndJoinsARoom()
    {
        InLobby((server, log) =>
        {
            List<string> heard = new List<string>();
            MpSocket socket = Player("Ana", "7", heard);
            socket.SendEvent("32222", string.Empty, "19206", "17805", string.Empty, string.Empty);
            WaitFor(() => heard.Any(h => h.StartsWith("room {")));

            Assert.Equal("message 32007", heard[0]);
            Assert.Equal("online True", heard[1]);
            Assert.Equal("message {20498:32017,20515:19004}", heard[2]);
            Assert.Equal("room {19248:[room1],20498:32203,20515:19004}", heard[3]);
            string token = SaveData.HashKey("32001" + "20705" + "0" + "32002").ToLowerInvariant();
            Assert.Contains("got 32044 \"3217232017" + "31848Ana" + "318697" + "318160" + "31813" + token + "31824" + "20705" + "32156\"", log.ToString());
        });
    }

    [Fact]
    public void TwoPlayersGetEachOthersChat()
    {
        InLobby((server, log) =>
        {
            List<string> ana = new List<string>();
            List<string> bia = new List<string>();
            MpSocket first = Player("Ana", "7", ana);
            MpSocket second = Player("Bia", "8", bia);
            first.SendEvent("32144", "oi", string.Empty, string.Empty, string.Empty, string.Empty);
            second.SendEvent("32144", "ola", string.Empty, string.Empty, string.Empty, string.Empty);
            WaitFor(() => ana.Count(h => h.StartsWith("chat")) == 2 && bia.Count(h => h.StartsWith("chat")) == 2);

            Assert.Contains(bia, h => h.StartsWith("chat {") && h.Contains("1865:Ana,1866:oi,"));
            Assert.Contains(ana, h => h.StartsWith("chat {") && h.Contains("1865:Bia,1866:ola,"));
        });
    }

    // Silence for 5 s brings a ping every 5 s; the third unanswered one ends the connection, but not
    // in the game scene.
    [Fact]
    public void AfterThreeUnansweredPingsOutsideTheGameSceneThePlayerLeaves()
    {
        InLobby((server, log) =>
        {
            List<string> heard = new List<string>();
            Player("Ana", "7", heard);
            Process.Start("kill", "-STOP " + server.Id).WaitForExit();
            Engine.LoadScene(ResourceLoader.GetCachedString(17751));
            Engine.RunFor(20f);
            Assert.DoesNotContain("online False", heard);

            Engine.LoadScene(Scenes.SongMenu);
            Engine.RunFor(5.5f);
            Assert.Equal("online False", heard.Last());
            Process.Start("kill", "-CONT " + server.Id).WaitForExit();
            Engine.RunFor(1f);
            Assert.Contains("got 32036 \"19206\"", log.ToString());
            Assert.Contains("got 32044 \"32231\"", log.ToString());
        });
    }
}
