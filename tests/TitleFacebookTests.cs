/*
 * Runs the title scene through Game.Run with the FB_USER setting as the Facebook user, then checks
 * the printed text, the device's SaveData and the players file that the site rewrites. A login
 * copies the site's stars, counter and bests to a new device, and later logins send the device's
 * higher counters and missing bests back. Two tests aim the game elsewhere: at an unreachable
 * port, and at a local HttpListener that gives one fixed reply.
 */
using System.Net;
using UnityEngine;
using Xunit;

// The title scene's Facebook button, run from the host against the site stand-in of this test
// process, whose players file each test writes anew.
public class TitleFacebookTests
{
    static readonly string SiteUrl = Environment.GetEnvironmentVariable("SITE_URL");
    static string PlayersFile { get { return Path.Combine(Game.SiteFolder, "players.json"); } }

    // Ana (social id 301) is player 40 of the site, with 50 stars, counter 5 and a best of 10 in
    // the first song of the catalogue, 3 lanes.
    static void SiteKnowsAna()
    {
        File.WriteAllText(PlayersFile, "[{\"Id\":40,\"Social\":\"301\",\"Name\":\"Ana\",\"Stars\":50,\"Counter\":5,\"Unlocked\":0,\"Bests\":{\"19206\":[10,0,0]}}]");
    }

    /// <summary>
    /// A null user leaves FB_USER unset, which the cancelled-login test uses, and a null site falls
    /// back to SiteUrl.
    /// </summary>
    static string Run(string data, string input, string user, string site = null)
    {
        Dictionary<string, string> settings = new Dictionary<string, string>();
        if (user != null)
            settings["FB_USER"] = user;
        return Game.Run(data, input, site ?? SiteUrl, null, settings);
    }

    [Fact]
    public void LoginTakesTheSitesCountersAndBestsOnANewDevice()
    {
        SiteKnowsAna();
        string data = Game.NewDataFolder();
        string output = Run(data, "wait 1\ntap botaoFB\nwait 2.5\nshow\n", "301:Ana");

        Assert.Contains("19437: 1942840\n", output);
        Assert.Contains("carregando/carregandoTxt: Conectado ao Facebook!\n", output);
        Game.UseDataFolder(data);
        // The login sets fbLogado to "true" and copies the site's 50 stars, counter 5 and best of
        // 10 for song 19206.
        Assert.Equal("true", SaveData.GetString("fbLogado"));
        Assert.Equal(50, SaveData.GetInt("16802"));
        Assert.Equal(5, SaveData.GetInt("16824"));
        Assert.Equal(10, SaveData.GetInt("17664" + "19206" + "17805"));
    }

    [Fact]
    public void ASecondRunStartsLoggedInAndTheConfigButtonLogsOut()
    {
        SiteKnowsAna();
        string data = Game.NewDataFolder();
        Run(data, "wait 1\ntap botaoFB\nwait 3\n", "301:Ana");
        // The second run has no user but still shows Logout, so it started logged in from saved
        // state; tapping the button shows Conectar and saves fbLogado as "false".
        string output = Run(data, "wait 1\ntap gotoConfig\nshow botaoFB\ntap botaoFB\nshow botaoFB\n", null);

        string[] shows = output.Split("botaoFB/nomeBotao: ");
        Assert.StartsWith("Logout", shows[1]);
        Assert.StartsWith("Conectar", shows[2]);
        Game.UseDataFolder(data);
        Assert.Equal("false", SaveData.GetString("fbLogado"));
    }

    [Fact]
    public void ACancelledLoginShowsTheErrorBoxAndAFailedSyncLogsOut()
    {
        string data = Game.NewDataFolder();
        // With no FB_USER, the login is cancelled and the sair box shows the error.
        Assert.Contains("sair/sairMsg: Não foi possível conectar sua conta!", Run(data, "wait 1\ntap botaoFB\nwait 0.5\nshow sair\n", null));

        // The sync goes to port 9 on the loopback address; the failure is logged as deuErro, and
        // the button returns to Conectar.
        string offline = Run(data, "wait 1\ntap botaoFB\nwait 1\nshow botaoFB\n", "301:Ana", "http://127.0.0.1:9/");
        Assert.Contains("log: UNITYGF // Facebook: deuErro\n", offline);
        Assert.Contains("botaoFB/nomeBotao: Conectar\n", offline);
    }

    // Once the device has synced the account, the counters further on stay: here the device's.
    [Fact]
    public void CountersFurtherOnThanTheSitesStayAndReachTheSite()
    {
        SiteKnowsAna();
        string data = Game.NewDataFolder();
        Run(data, "wait 1\ntap botaoFB\nwait 3\n", "301:Ana");
        Game.UseDataFolder(data);
        // The device's counter is raised to 9, above the site's 5, before the logout and the new
        // login.
        SaveData.SetInt("16824", 9);
        Run(data, "wait 1\ntap gotoConfig\ntap botaoFB\ntap configSairBtn\ntap botaoFB\nwait 3\n", "301:Ana");

        Game.UseDataFolder(data);
        Assert.Equal(9, SaveData.GetInt("16824"));
        // The device keeps 9, and the site's record now has Counter 9.
        Assert.Contains("\"Counter\":9", File.ReadAllText(PlayersFile));
    }

    // A synced device's bests that the site lacks are sent at the next login, also past a song
    // whose kept entry does not match its best (here the first, 19206).
    [Fact]
    public void ASongWhoseEntryFailsItsCheckDoesNotHoldBackTheNextSongsBest()
    {
        File.WriteAllText(PlayersFile, "[{\"Id\":40,\"Social\":\"301\",\"Name\":\"Ana\"}]");
        string data = Game.NewDataFolder();
        Run(data, "wait 1\ntap botaoFB\nwait 3\n", "301:Ana");
        Game.UseDataFolder(data);
        Type store = StoreTests.Reload();
        // The bests are written straight into a freshly loaded ErrorLogger store and saved to its
        // file: 12 for 19206 and 20 for 2516.
        StoreTests.Call(store, "SetInt", "17664" + "19206" + "17805", 12);
        StoreTests.Call(store, "SetInt", "17664" + "2516" + "17805", 20);
        StoreTests.Call(store, "Save");
        // The kept entry for 19206 is joined with 18972 and gives 99, which does not match the
        // best of 12.
        SaveData.SetString("18948" + "19206" + "17805", string.Join("18972", "19206", "17805", "99", "0", "0", "0", "0", "0", "0", "0"));
        Run(data, "wait 1\ntap gotoConfig\ntap botaoFB\ntap configSairBtn\ntap botaoFB\nwait 3\n", "301:Ana");

        // The site receives only the best for 2516.
        Assert.Contains("\"Bests\":{\"2516\":[20,0,0]}", File.ReadAllText(PlayersFile));
    }

    [Fact]
    public void ALoginReplyWithAWrongChecksumLogsOut()
    {
        using HttpListener site = new HttpListener();
        // Game.FreePort supplies the port for a listener on the loopback address.
        string url = "http://127.0.0.1:" + Game.FreePort() + "/";
        site.Prefixes.Add(url);
        site.Start();
        Task.Run(() =>
        {
            // Every request gets this same body, which this test's login must reject.
            byte[] reply = System.Text.Encoding.UTF8.GetBytes("{\"id\":1,\"trainerName\":0,\"partyID\":1,\"params\":0,\"savedVida\":0,\"savedModo\":1," +
                "\"honor\":\"19004\",\"honorCheck\":\"19004\",\"deviceIcon\":\"found\",\"codSite\":\"0\",\"codGame\":\"t\"}");
            while (site.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = site.GetContext();
                }
                catch (HttpListenerException)
                {
                    // A HttpListenerException from GetContext ends the loop once the listener
                    // stops at the test's end.
                    return;
                }
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        });
        string data = Game.NewDataFolder();
        string output = Run(data, "wait 1\ntap botaoFB\nwait 1\n", "301:Ana", url);

        Assert.Contains("log: UNITYGF // Facebook: deuErro\n", output);
        Game.UseDataFolder(data);
        // The rejected reply is logged as deuErro and leaves fbLogado saved as "false".
        Assert.Equal("false", SaveData.GetString("fbLogado"));
    }
}
