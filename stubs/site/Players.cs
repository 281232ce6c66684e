// The site stand-in's players: the Facebook login post (site/fbLogin.php) registers or finds the
// player by social id and answers its counters, unlock count and best scores with the checksum
// that the game checks; the score sync post (hidden string 19136) and the score upload of the game
// scene (22018) keep the better bests. They are refused when their check hash is wrong. Hashes are the game's own (SaveData.HashKey); the
// separators of the score lists are the ones the game writes ("&", "&&" and hidden string 18974,
// none when hidden string 19004).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

public static class Players
{
    const string None = "19004";
    const string ListSeparator = "18974";

    public class Player
    {
        public int Id { get; set; }
        public string Social { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public int Stars { get; set; }
        public int Counter { get; set; }
        public int Unlocked { get; set; }
        public string Token { get; set; }
        public Dictionary<string, int[]> Bests { get; set; } = new Dictionary<string, int[]>();
    }

    static readonly object gate = new object();

    public static void Answer(HttpListenerContext context, string files)
    {
        string name = context.Request.Url.AbsolutePath.TrimStart('/');
        Dictionary<string, string> form;
        using (StreamReader reader = new StreamReader(context.Request.InputStream))
            form = reader.ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split('=', 2))
                .ToDictionary(f => Uri.UnescapeDataString(f[0].Replace('+', ' ')), f => f.Length > 1 ? Uri.UnescapeDataString(f[1].Replace('+', ' ')) : string.Empty);
        string reply = null;
        lock (gate)
        {
            string path = Path.Combine(files, "players.json");
            List<Player> players = File.Exists(path) ? JsonSerializer.Deserialize<List<Player>>(File.ReadAllText(path)) : new List<Player>();
            if (name == "site/fbLogin.php")
                reply = Login(players, form);
            else if (name == "19136")
                reply = Sync(players, form);
            else if (name == "22018")
                reply = Upload(players, form);
            if (reply != null)
                File.WriteAllText(path, JsonSerializer.Serialize(players));
        }
        byte[] body = Encoding.UTF8.GetBytes(reply ?? string.Empty);
        if (reply == null)
            context.Response.StatusCode = 400;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    static string Field(Dictionary<string, string> form, string name)
    {
        string value;
        return form.TryGetValue(name, out value) ? value : string.Empty;
    }

    static int Number(Dictionary<string, string> form, string name)
    {
        int value;
        return int.TryParse(Field(form, name), out value) ? value : 0;
    }

    static string Login(List<Player> players, Dictionary<string, string> form)
    {
        string social = Field(form, "strength");
        int party = Number(form, "partyID");
        int unlocked = Number(form, "trainerName");
        int stars = Number(form, "savedVida");
        int counter = Number(form, "savedModo");
        string check = string.Join("&", social, Field(form, "email"), party, unlocked, stars, counter);
        if (social.Length == 0 || SaveData.HashKey(check) != Field(form, "check").ToUpperInvariant())
            return null;
        Player player = players.FirstOrDefault(p => p.Social == social);
        if (player == null)
        {
            player = new Player { Id = players.Count == 0 ? 1 : players.Max(p => p.Id) + 1, Social = social, Stars = stars, Counter = counter };
            players.Add(player);
        }
        player.Name = Field(form, "fbID");
        player.Email = Field(form, "email");
        player.Unlocked = Math.Max(player.Unlocked, unlocked);
        // The site keeps the counters that are further on: more of the counter, then more stars.
        if (counter > player.Counter || (counter == player.Counter && stars > player.Stars))
        {
            player.Counter = counter;
            player.Stars = stars;
        }
        player.Token = Guid.NewGuid().ToString("N");
        string honor = Bests(player);
        string friends = Field(form, "friends");
        if (friends != "found" && friends.Length > 0)
        {
            string[] known = friends.Split("&&").Select(id => players.FirstOrDefault(p => p.Social == id)).Where(p => p != null)
                .Select(p => p.Social + "&" + p.Id).ToArray();
            friends = known.Length == 0 ? None : string.Join("&&", known);
        }
        // The account's id comes back as partyID too: the game takes the site's counters and bests
        // when it differs from the id that the device last synced.
        string codSite = SaveData.HashKey(string.Join("&", player.Id, player.Unlocked, honor, honor, player.Id, player.Stars));
        return JsonSerializer.Serialize(new Dictionary<string, object>
        {
            { "id", player.Id }, { "trainerName", player.Unlocked }, { "partyID", player.Id }, { "params", 0 },
            { "savedVida", player.Stars }, { "savedModo", player.Counter }, { "honor", honor }, { "honorCheck", honor },
            { "deviceIcon", friends }, { "codSite", codSite }, { "codGame", player.Token },
        });
    }

    // "song&a&b&c&&…" of the player's bests in the three modes, or None.
    static string Bests(Player player)
    {
        return player.Bests.Count == 0 ? None : string.Join("&&", player.Bests.Select(b => b.Key + "&" + string.Join("&", b.Value)));
    }

    // A new best of the game scene: player, social id, score, song, difficulty (the mode's id) and
    // unlock count, hashed with the separator 19203; the reply is the player's new token.
    static string Upload(List<Player> players, Dictionary<string, string> form)
    {
        string[] fields = { Field(form, "19451"), Field(form, "19397"), Field(form, "22088"), Field(form, "17664"), Field(form, "22092"), Field(form, "19363") };
        int mode = Array.IndexOf(new[] { "17805", "18946", "18944" }, fields[4]);
        Player player = players.FirstOrDefault(p => p.Id.ToString() == fields[0]);
        int score;
        if (player == null || mode < 0 || !int.TryParse(fields[2], out score) || SaveData.HashKey(string.Join("19203", fields)) != Field(form, "19344").ToUpperInvariant())
            return null;
        int[] bests;
        if (!player.Bests.TryGetValue(fields[3], out bests))
            player.Bests[fields[3]] = bests = new int[3];
        bests[mode] = Math.Max(bests[mode], score);
        player.Token = Guid.NewGuid().ToString("N");
        return player.Token;
    }

    static string Sync(List<Player> players, Dictionary<string, string> form)
    {
        int party = Number(form, "partyID");
        string summary = Field(form, "19198");
        string check = string.Join("&", party, summary, Field(form, "19190"));
        Player player = players.FirstOrDefault(p => p.Id == party);
        if (player == null || SaveData.HashKey(check) != Field(form, "check").ToUpperInvariant())
            return null;
        foreach (string list in summary.Split(ListSeparator).Where(l => l != None))
            foreach (string[] song in list.Split("&&").Select(s => s.Split('&')).Where(s => s.Length == 4))
            {
                int[] bests;
                if (!player.Bests.TryGetValue(song[0], out bests))
                    player.Bests[song[0]] = bests = new int[3];
                for (int mode = 0; mode < 3; mode++)
                    bests[mode] = Math.Max(bests[mode], int.Parse(song[mode + 1]));
            }
        player.Token = Guid.NewGuid().ToString("N");
        return player.Token;
    }
}
