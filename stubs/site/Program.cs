// Stand-in of the game's web site: a small HTTP server on this machine (the SITE_URL setting,
// default http://127.0.0.1:5080/) that answers the paths that the game requests. A path names a
// file in the files folder (the SITE_FILES setting, default files/ beside this source), whose
// content is the reply: "DadosURL" holds the newest version number of the game; o/ is the house
// ad's bucket, whose images are files by name and whose one text object, the ad's config, is o/config.
// A path ending in "/" is a page of the site, answered empty; the notice pages (regras-app/…) are
// the one page regras-app/page; a player's photo (21983 + social id + …) is the one blank image
// 21983. Songs 2163 and 2089 (downloads of the catalogue) have their three charts under the names
// that the game asks (30140 + song + suffix), and 2163 a blank audio file, 2089 a blank cover and
// two empty files (its cut settings and one whose presence opens the row's option panel). The
// player posts (Facebook login and score sync) are computed from the players kept in players.json
// in the files folder.
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

public static class Site
{
    public static int Main()
    {
        string prefix = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:5080/";
        string files = Environment.GetEnvironmentVariable("SITE_FILES") ?? Path.Combine(SourceFolder(), "files");
        Start(prefix, files);
        Console.WriteLine("site on " + prefix + ", files in " + files);
        Task.Delay(-1).Wait();
        return 0;
    }

    static string SourceFolder([CallerFilePath] string path = "")
    {
        return Path.GetDirectoryName(path);
    }

    public static HttpListener Start(string prefix, string files)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Task.Run(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                Answer(context, files);
            }
        });
        return listener;
    }

    static void Answer(HttpListenerContext context, string files)
    {
        if (context.Request.HttpMethod == "POST")
        {
            Players.Answer(context, files);
            return;
        }
        string name = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/'));
        if (name.StartsWith("o/", StringComparison.Ordinal) && name.EndsWith(".txt", StringComparison.Ordinal))
            name = "o/config";
        else if (name.StartsWith("regras-app/", StringComparison.Ordinal))
            name = "regras-app/page";
        else if (name.StartsWith("21983", StringComparison.Ordinal))
            name = "21983";
        string path = Path.Combine(files, name);
        byte[] body = new byte[0];
        if (name.Length > 0 && !name.Contains("..") && File.Exists(path))
            body = File.ReadAllBytes(path);
        else if (name.EndsWith("/", StringComparison.Ordinal))
            body = new byte[0];
        else
            context.Response.StatusCode = 404;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }
}
