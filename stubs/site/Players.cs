// The site stand-in's players: the Facebook login post (site/fbLogin.php) registers or finds the
// player by social id and answers its counters, unlock count and best scores with the checksum
// that the game checks; the score sync post (hidden string 19136) and the score upload of the game
// scene (22018) keep the better bests. They are refused when their check hash is wrong. The
// rankings (song 22173, friends 22227, general 21848) are computed from the kept bests. Hashes are
// the game's own (SaveData.HashKey); the separators of the score lists are the ones the game
// writes ("&", "&&" and hidden string 18974, none when hidden string 19004).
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
    const string EntrySeparator = "19201";
    const string FieldSeparator = "19203";
    // The second field of an entry that the game keeps as a hidden row.
    const string HiddenRow = "31051";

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
            else if (name == "22173")
                reply = SongRanking(players, form);
            else if (name == "22227")
                reply = FriendsRanking(players, form);
            else if (name == "21848")
                reply = GeneralRanking(players, form);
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
        int mode = Mode(form);
        Player player = players.FirstOrDefault(p => p.Id.ToString() == fields[0]);
        int score;
        if (player == null || mode < 0 || !int.TryParse(fields[2], out score) || SaveData.HashKey(string.Join(FieldSeparator, fields)) != Field(form, "19344").ToUpperInvariant())
            return null;
        KeepBest(player, fields[3], mode, score);
        player.Token = Guid.NewGuid().ToString("N");
        return player.Token;
    }

    // The player's best in a song's mode, raised to the score if that is more.
    static void KeepBest(Player player, string song, int mode, int score)
    {
        int[] bests;
        if (!player.Bests.TryGetValue(song, out bests))
            player.Bests[song] = bests = new int[3];
        bests[mode] = Math.Max(bests[mode], score);
    }

    // The mode's index among the game's three modes (their ids), or -1.
    static int Mode(Dictionary<string, string> form)
    {
        return Array.IndexOf(new[] { "17805", "18946", "18944" }, Field(form, "22092"));
    }

    record Entry(Player Player, int Score);

    // The song ranking (the game scene's sync and the song menu's rank panel): song, mode and the
    // asking player; a score sent with it (hashed with the separator 19203) is kept first.
    static string SongRanking(List<Player> players, Dictionary<string, string> form)
    {
        string song = Field(form, "22222");
        int mode = Mode(form);
        string player = Field(form, "19205");
        if (mode < 0)
            return null;
        if (form.ContainsKey("22148"))
        {
            int score;
            if (!int.TryParse(Field(form, "22148"), out score)
                || SaveData.HashKey(string.Join(FieldSeparator, player, score, song, Field(form, "22092"))) != Field(form, "19344").ToUpperInvariant())
                return null;
            Player own = players.FirstOrDefault(p => p.Id.ToString() == player);
            if (own != null)
                KeepBest(own, song, mode, score);
        }
        return Ranking(players.Select(p => new Entry(p, p.Bests.TryGetValue(song, out int[] b) ? b[mode] : 0)), player);
    }

    // "name, social id, score" of each player with a score, best first. Up to 50 entries; a player
    // placed below them gets the 51-entry form that the game reads: the first 39, a hidden entry
    // whose third field is the player's place, the ten places from five above the player's, and a
    // hidden entry (hidden entries pad a shorter window).
    static string Ranking(IEnumerable<Entry> scores, string player)
    {
        List<Entry> ranked = scores.Where(e => e.Score > 0).OrderByDescending(e => e.Score).ThenBy(e => e.Player.Id).ToList();
        Func<Entry, string> line = e => string.Join(FieldSeparator, e.Player.Name, e.Player.Social, e.Score);
        int place = ranked.FindIndex(e => e.Player.Id.ToString() == player) + 1;
        if (place <= 50)
            return string.Join(EntrySeparator, ranked.Take(50).Select(line));
        string hidden = string.Join(FieldSeparator, string.Empty, HiddenRow, place);
        IEnumerable<string> window = ranked.Skip(place - 6).Take(10).Select(line);
        return string.Join(EntrySeparator, ranked.Take(39).Select(line).Append(hidden).Concat(window)
            .Concat(Enumerable.Repeat(hidden, 11 - window.Count())));
    }

    // The players' sums of their bests in a mode, with the asking player.
    static string GeneralRanking(List<Player> players, Dictionary<string, string> form)
    {
        int mode = Mode(form);
        return mode < 0 ? null : Ranking(players.Select(p => new Entry(p, p.Bests.Values.Sum(b => b[mode]))), Field(form, "19451"));
    }

    // The friends' scores in a song, "game id, score", best first: in the mode asked, else the best
    // of the three modes (the game scene asks without one).
    static string FriendsRanking(List<Player> players, Dictionary<string, string> form)
    {
        string[] ids = Field(form, "22233").Split("17032");
        string song = Field(form, "22222");
        int mode = Mode(form);
        return string.Join(EntrySeparator, players.Where(p => ids.Contains(p.Id.ToString()) && p.Bests.ContainsKey(song))
            .Select(p => new Entry(p, mode < 0 ? p.Bests[song].Max() : p.Bests[song][mode]))
            .Where(e => e.Score > 0).OrderByDescending(e => e.Score).Select(e => e.Player.Id + FieldSeparator + e.Score));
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
                for (int mode = 0; mode < 3; mode++)
                    KeepBest(player, song[0], mode, int.Parse(song[mode + 1]));
        player.Token = Guid.NewGuid().ToString("N");
        return player.Token;
    }
}
