using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game from its start, the host program, as a new process on a data folder of its own.
static class Game
{
    public static string NewDataFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    public static string Run(string data, string input, string siteUrl = "http://127.0.0.1:9/", string scene = null,
        IDictionary<string, string> settings = null)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        if (scene != null)
            start.ArgumentList.Add(scene);
        start.Environment["GAME_DATA"] = data;
        start.Environment["SITE_URL"] = siteUrl;
        foreach (var setting in settings ?? new Dictionary<string, string>())
            start.Environment[setting.Key] = setting.Value;
        using Process host = Process.Start(start);
        host.StandardInput.Write(input);
        host.StandardInput.Close();
        string output = host.StandardOutput.ReadToEnd();
        host.WaitForExit();
        return output;
    }

    // The game in this test process talks to the site stand-in on a free port, serving a copy of
    // its files that tests may change.
    public static readonly string SiteFolder = NewDataFolder();

    [ModuleInitializer]
    internal static void StartSite()
    {
        foreach (string file in Directory.GetFiles(SiteFiles, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(SiteFolder, Path.GetRelativePath(SiteFiles, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Site(SiteFolder, out string url);
        Environment.SetEnvironmentVariable("SITE_URL", url);
    }

    // Runs the game in this test process with its site out of reach, then points it back.
    public static void WithSiteDown(Action run)
    {
        string site = Environment.GetEnvironmentVariable("SITE_URL");
        Environment.SetEnvironmentVariable("SITE_URL", "http://127.0.0.1:9/");
        try
        {
            run();
        }
        finally
        {
            Environment.SetEnvironmentVariable("SITE_URL", site);
        }
    }

    // The site stand-in's own files folder.
    public static string SiteFiles { get { return Path.Combine(AppContext.BaseDirectory, "../../../../stubs/site/files"); } }

    // The site stand-in on a free port of this machine, answering the given files.
    public static HttpListener Site(string folder, out string url)
    {
        url = "http://127.0.0.1:" + FreePort() + "/";
        return global::Site.Start(url, folder);
    }

    // The multiplayer server stand-in (stubs/mp, node) on a free port of this machine; what it
    // prints gathers in log.
    public static Process MpServer(out string url, StringBuilder log)
    {
        int port = FreePort();
        url = "http://127.0.0.1:" + port + "/";
        ProcessStartInfo start = new ProcessStartInfo("node", "server.js")
        {
            WorkingDirectory = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/mp"),
            RedirectStandardOutput = true,
        };
        start.Environment["MP_PORT"] = port.ToString();
        Process server = Process.Start(start);
        TaskCompletionSource listening = new TaskCompletionSource();
        server.OutputDataReceived += (sender, e) =>
        {
            lock (log)
                log.AppendLine(e.Data);
            if (e.Data != null && e.Data.StartsWith("listening"))
                listening.TrySetResult();
        };
        server.BeginOutputReadLine();
        listening.Task.Wait(TimeSpan.FromSeconds(10));
        return server;
    }

    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    // Points the engine stand-in of this test process at a data folder, as a new run would.
    public static void UseDataFolder(string data)
    {
        Environment.SetEnvironmentVariable("GAME_DATA", data);
        Engine.Reset();
        Engine.SceneBuilder = name => false;
    }
}
