/*
 * Logs the player in through the Facebook Unity SDK, reads their profile and friend list from the
 * Graph API, and syncs local progress with a remote site. CallFBLogin starts the login, or first
 * probes the site through CheckSiteThenLogin when no network is reported. LoginCallback stores the
 * user id and calls RequestUserProfile, whose callback builds a friend id string, possibly reusing
 * a cached friend file, and starts LoginSyncRoutine. That coroutine posts the local counters,
 * verifies the reply's hash, merges per-cell counts between the server and the local stores, may
 * post merged entries back, and ends in procFinal. Progress shows as the x scale of the "bgLoad"
 * object, and the outcome is reported through the public bool flags.
 */
using System;
using UnityEngine;

using Facebook.Unity;
using Facebook.MiniJSON;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;


/// <summary>
/// Start fills caminhoArquivos and mus, so the login methods must run after Start, and MusList must
/// sit on the same GameObject.
/// </summary>
public class FbController : MonoBehaviour {
    /// <summary>
    /// Base directory for the friend cache file, whose full path is this value plus three cached
    /// strings, built the same way for reading and writing.
    /// </summary>
    private string caminhoArquivos;

    /// <summary>
    /// Maps a friend id to a value. When loaded from the cache file the value is two fields joined
    /// by separator 19203. When rebuilt from the Graph list it is the friend's first name, to which
    /// LoginSyncRoutine may append a server value.
    /// </summary>
    private Dictionary<string, string> friendsFBeGF = new Dictionary<string, string>();
    /// <summary>
    /// Raw entries of the Graph "friends.data" list; each is cast to a dictionary with "id" and
    /// "first_name" keys.
    /// </summary>
    private List<object> friendsFB = new List<object>();

    /// <summary>
    /// deuErro is cleared in RequestUserProfile and set by any profile or sync failure. In this
    /// class deuErroLogin marks an SDK error, deuErroLoginD marks a cancel or an unreachable site,
    /// and logCorreto is set only in procFinal; nothing here resets those three.
    /// </summary>
    public bool deuErro;
    public bool deuErroLogin;
    public bool deuErroLoginD;
    public bool logCorreto;

    /// <summary>
    /// honor is filled from the reply's "honor" field and honorAtual from "honorCheck"; keys are
    /// "HonorOf" + cell + suffix, values are numeric strings read by GetHonor.
    /// </summary>
    private Dictionary<string, string> honor = new Dictionary<string, string>();
    private Dictionary<string, string> honorAtual = new Dictionary<string, string>();

    private string nomeSite = ResourceLoader.GetCachedString(18069);
    private MusList mus;

    /// <summary>
    /// Invariant number format, used when checkEntry parses stored entry fields.
    /// </summary>
    private NumberFormatInfo nfi = CultureInfo.InvariantCulture.NumberFormat;

    void Start() {
        caminhoArquivos = Application.persistentDataPath;

        mus = GetComponent<MusList>();
    }

    /// <summary>
    /// With any reported network the request asks for three read permissions. Otherwise it does not
    /// give up but probes the site first, and that path asks for only two.
    /// </summary>
    public void CallFBLogin() {
        if (Application.internetReachability != NetworkReachability.NotReachable) {
            List<string> perms = new List<string>();

            perms.Add("public_profile");
            perms.Add("email");
            perms.Add("user_friends");

            FB.LogInWithReadPermissions(perms, LoginCallback);
        } else {
            StartCoroutine(CheckSiteThenLogin());
        }
    }

    /// <summary>
    /// Exactly one of three outcomes: an SDK error sets deuErroLogin, a result without a logged-in
    /// user sets deuErroLoginD, and success goes on to the profile request.
    /// </summary>
    void LoginCallback(ILoginResult result) {
        if (result.Error != null) {
            string errorMessage = "Error Response:\n" + result.Error;
            Debug.LogError(errorMessage);
            deuErroLogin = true;
        } else if (!FB.IsLoggedIn) {
            Debug.Log("Login cancelado pelo Player");
            deuErroLoginD = true;
        } else {
            // LoginSyncRoutine later reads the user id back from this SaveData key, not from the
            // result, so this write must come first.
            SaveData.SetString(ResourceLoader.GetCachedString(17537), result.AccessToken.UserId);

            RequestUserProfile();
        }
    }

    /// <summary>
    /// Needs a scene object named "bgLoad"; its x scale is reset to 0 here and raised in steps
    /// during the sync.
    /// </summary>
    public void RequestUserProfile() {
        deuErro = false;

        GameObject loadSite = GameObject.Find("bgLoad");
        loadSite.transform.localScale = new Vector3(0, 1, 1);

        FB.API("/me?fields=id,first_name,email,friends", HttpMethod.GET, UserCallBack);
    }

    /// <summary>
    /// Any Graph error only sets deuErro. On success the callback builds amigos, which is either
    /// "found" or the Graph friend ids joined by "&amp;&amp;", stores the name and email, and
    /// starts the sync.
    /// </summary>
    private void UserCallBack(IGraphResult result) {
        if (result.Error != null) {
            deuErro = true;
        } else {
            Dictionary<string, object> profile = result.ResultDictionary as Dictionary<string, object>;

            string fNome;

            if (profile.ContainsKey("first_name")) {
                fNome = profile["first_name"].ToString();
            } else {
                // Without a first name the placeholder "Trainer" is used, so the name stored and
                // sent is not empty in that case.
                fNome = "Trainer";
            }

            string email;

            if (profile.ContainsKey("email")) {
                email = profile["email"].ToString();
            } else {
                email = string.Empty;
            }

            string amigos = string.Empty;
            string trainerName = string.Empty;
            string cacheText = string.Empty;

            // When the profile has no friends key, amigos is "found" and the friend map is left as
            // it was.
            if (profile.ContainsKey("friends")) {
                friendsFB.Clear();

                object achouLista;
                if (profile.TryGetValue("friends", out achouLista)) {
                    // Expects the friends value to be a dictionary whose "data" entry is a list;
                    // another shape makes these casts throw.
                    friendsFB.AddRange((List<object>)((Dictionary<string, object>)achouLista)["data"]);
                }

                if (friendsFBeGF.Count > 0) {
                    friendsFBeGF.Clear();
                }

                // The cache path matches the one LoginSyncRoutine writes after a successful login.
                string contID = SaveData.HashKey(ResourceLoader.GetCachedString(19256));

                if (File.Exists(caminhoArquivos + ResourceLoader.GetCachedString(19255) + contID + ResourceLoader.GetCachedString(16449))) {
                    cacheText = File.ReadAllText(caminhoArquivos + ResourceLoader.GetCachedString(19255) + contID + ResourceLoader.GetCachedString(16449));

                    // Records are split on separator 19201 and each record on 19203. Only records
                    // with exactly three fields are kept, keyed by the first, and a repeated id
                    // would make Dictionary.Add throw.
                    string[] arrayDat = cacheText.Split(new string[] { ResourceLoader.GetCachedString(19201) }, System.StringSplitOptions.None);

                    foreach (string i in arrayDat) {
                        string[] separated = i.Split(new string[] { ResourceLoader.GetCachedString(19203) }, System.StringSplitOptions.None);
                        if (separated.Length == 3) {
                            friendsFBeGF.Add(separated[0], separated[1] + ResourceLoader.GetCachedString(19203) + separated[2]);
                        }
                    }

                    // The cache is reused only when it holds as many entries as the Graph list and
                    // contains every Graph id. Example: cache A,B and Graph A,C have equal counts;
                    // A sets amigos to "found", C is missing, so the map is cleared, amigos
                    // becomes "" and the loop ends, and the rebuild below sends "A&&C".
                    if (friendsFBeGF.Count == friendsFB.Count) {
                        for (int i = 0; i < friendsFB.Count; i++) {
                            Dictionary<string, object> dict = (Dictionary<string, object>)friendsFB[i];

                            if (!friendsFBeGF.ContainsKey(dict["id"].ToString())) {
                                // Setting i to the count ends the loop at the first missing id.
                                i = friendsFB.Count;

                                friendsFBeGF.Clear();
                                amigos = "";
                            } else {
                                amigos = "found";
                            }
                        }
                    } else {
                        friendsFBeGF.Clear();
                    }
                }

                // Reached when no cache file exists, when it was cleared as stale, or when it held
                // no valid records. With no Graph friends at all, amigos is "found".
                if (friendsFBeGF.Count == 0) {
                    if (friendsFB.Count > 0) {
                        friendsFBeGF.Clear();

                        for (int i = 0; i < friendsFB.Count; i++) {
                            if (amigos != "") {
                                amigos += "&&";
                            }

                            Dictionary<string, object> dict = (Dictionary<string, object>)friendsFB[i];

                            trainerName = dict["first_name"].ToString();
                            // Every '&' is removed from the name.
                            trainerName = trainerName.Replace("&", "");
                            trainerName = trainerName.Replace("&&", "");

                            // A repeated Graph id is stored once, but its id is still appended to
                            // amigos each time.
                            if (!friendsFBeGF.ContainsKey(dict["id"].ToString())) {
                                friendsFBeGF.Add(dict["id"].ToString(), trainerName);
                            }

                            amigos += dict["id"].ToString();
                        }
                    } else {
                        amigos = "found";
                    }
                }
            } else {
                amigos = "found";
            }

            if (fNome != string.Empty) {
                SaveData.SetString(ResourceLoader.GetCachedString(19224), fNome);
            }

            if (email != string.Empty) {
                SaveData.SetString("emailFB", email);
            }

            StartCoroutine(LoginSyncRoutine(SaveData.GetString(ResourceLoader.GetCachedString(17537)), email, fNome, amigos));
        }
    }

    /// <summary>
    /// Posts the login, then merges progress between the reply and the local stores while moving
    /// the bar from 0.1 to 1. Any request error, non-object reply, missing key or hash mismatch
    /// sets deuErro and ends the routine. A non-integer in a parsed field throws instead, ending it
    /// without a flag.
    /// </summary>
    IEnumerator LoginSyncRoutine(string UserId, string Email, string firstName, string Friends) {
        GameObject.Find("bgLoad").transform.localScale = new Vector3(0.1f, 1, 1);
        // Previous player id, read from the same SaveData key procFinal writes.
        int localPlayerId = SaveData.GetInt(ResourceLoader.GetCachedString(19451));

        WWWForm Form = new WWWForm();
        int Points = SaveData.GetInt(ResourceLoader.GetCachedString(19454));
        int Turns = SaveData.GetInt(ResourceLoader.GetCachedString(16802));
        int Energy = SaveData.GetInt(ResourceLoader.GetCachedString(16824));

        // A stored energy of 0 is raised to 1 both locally and in the form, so the hash below
        // covers the raised value.
        if (Energy == 0) {
            SaveData.SetInt(ResourceLoader.GetCachedString(16824), 1);
            Energy = 1;
        }

        // The server reads these field names with the values exactly as paired here: the user id
        // goes under "strength", the first name under "fbID" and the points under "trainerName".
        Form.AddField("strength", UserId);
        Form.AddField("email", Email);
        Form.AddField("fbID", firstName);
        Form.AddField("device", "GeckoDevice");
        Form.AddField("partyID", localPlayerId);
        Form.AddField("trainerName", Points);

        Form.AddField("savedVida", Turns);
        Form.AddField("savedModo", Energy);

        // A PlayerPrefs "fbReset" of 1 sends one empty "grilla" and clears the flag before the
        // request is made. Otherwise it sends the saved data that an earlier sync stored under key
        // 19353.
        if (PlayerPrefs.GetInt("fbReset") == 1) {
            Form.AddField("grilla", string.Empty);

            PlayerPrefs.SetInt("fbReset", 0);
        } else {
            Form.AddField("grilla", SaveData.GetString(ResourceLoader.GetCachedString(19353)));
        }

        Form.AddField("friends", Friends);

        // The hash covers user id, email, player id, points, turns and energy joined by '&'; the
        // first name and friend list are not part of it.
        Form.AddField("check", SaveData.HashKey(UserId + "&" + Email + "&" + localPlayerId + "&" + Points + "&" + Turns + "&" + Energy));

        WWW LoginRequest = new WWW(nomeSite + "/site/fbLogin.php", Form);

        yield return LoginRequest;

        if (!string.IsNullOrEmpty(LoginRequest.error)) {
            deuErro = true;
            yield break;
        }

        GameObject.Find("bgLoad").transform.localScale = new Vector3(0.15f, 1, 1);
        yield return null;

        IDictionary Response = Json.Deserialize(LoginRequest.text) as IDictionary;

        if (Response == null) {
            deuErro = true;
            yield break;
        }

        // All eleven keys must be present before any is parsed.
        if (!Response.Contains("id") || !Response.Contains("trainerName") || !Response.Contains("honor") || !Response.Contains("honorCheck") || !Response.Contains("partyID") || !Response.Contains("params") || !Response.Contains("deviceIcon") || !Response.Contains("codSite") || !Response.Contains("codGame") || !Response.Contains("savedVida") || !Response.Contains("savedModo")) {
            deuErro = true;
            yield break;
        }

        // Reply fields map to local names as written: "trainerName" gives Version, "partyID" gives
        // Tier, "deviceIcon" the friend values, "codSite" the checksum, "codGame" the saved data,
        // "savedVida" lives and "savedModo" coins.
        int Id = int.Parse(Response["id"].ToString());
        int Version = int.Parse(Response["trainerName"].ToString());
        string Stats = Response["honor"].ToString();
        string Progress = Response["honorCheck"].ToString();
        string Friendships = Response["deviceIcon"].ToString();
        int Tier = int.Parse(Response["partyID"].ToString());
        string Checksum = Response["codSite"].ToString();
        int Status = int.Parse(Response["params"].ToString());
        string SavedData = Response["codGame"].ToString();
        int Lives = int.Parse(Response["savedVida"].ToString());
        int Coins = int.Parse(Response["savedModo"].ToString());

        string ReadyFriends = string.Empty;
        int Index = 0;
        string[] Parts;
        string[] Fields;

        // The friend reply is "&&"-joined records of "id&value", and each value is appended to its
        // friend's entry. Example: map {A:"Ana"} and reply "A&5&&B&7" give A the value "Ana" +
        // separator + "5"; B is ignored. The written line is then A, Ana and 5 joined by
        // separators, the three-field form UserCallBack reads. A record without '&' makes
        // Fields[1] throw.
        if (Friendships != string.Empty && Friendships != "found" && Friendships != ResourceLoader.GetCachedString(19004)) {
            // The file is written only when its directory exists, since File.WriteAllText does not
            // create directories. The write happens before the reply's checksum is verified.
            if (Directory.Exists(caminhoArquivos + ResourceLoader.GetCachedString(19255))) {
                Parts = Friendships.Split(new string[] { "&&" }, System.StringSplitOptions.None);

                Index = 0;
                while (Index < Parts.Length) {
                    Fields = Parts[Index].Split(new string[] { "&" }, System.StringSplitOptions.None);

                    if (friendsFBeGF.ContainsKey(Fields[0])) {
                        friendsFBeGF[Fields[0]] += ResourceLoader.GetCachedString(19203) + Fields[1];
                    }

                    Index += 1;
                }

                // Only entries containing separator 19203 are written; the records are joined by
                // 19201.
                foreach (var kvp in friendsFBeGF) {
                    if (kvp.Value.IndexOf(ResourceLoader.GetCachedString(19203)) != -1) {
                        if (ReadyFriends != string.Empty) {
                            ReadyFriends += ResourceLoader.GetCachedString(19201);
                        }
                        ReadyFriends += kvp.Key + ResourceLoader.GetCachedString(19203) + kvp.Value;
                    }
                }

                string contID = SaveData.HashKey(ResourceLoader.GetCachedString(19256));

                File.WriteAllText(caminhoArquivos + ResourceLoader.GetCachedString(19255) + contID + ResourceLoader.GetCachedString(16449), ReadyFriends);
            }
        }

        // The hash covers id, version, both progress strings, tier and lives, compared
        // case-insensitively; coins are not covered.
        if (SaveData.HashKey(Id + "&" + Version + "&" + Stats + "&" + Progress + "&" + Tier + "&" + Lives).ToUpper() != Checksum.ToUpper()) {
            deuErro = true;
            yield break;
        }

        // If the reply's id differs from its tier, or the id kept by ErrorLogger differs from the
        // tier, server lives and coins overwrite the local ones. Otherwise the server values win
        // only with more coins, or equal coins and more lives. Example: local 5 coins and 2 lives
        // against server 5 and 3 takes the server; server 4 and 9 keeps local.
        if (Id != Tier || ErrorLogger.GetInt(ResourceLoader.GetCachedString(19451)) != Tier) {
            SaveData.SetInt(ResourceLoader.GetCachedString(16802), Lives);
            SaveData.SetInt(ResourceLoader.GetCachedString(16824), Coins);
            SaveData.SetInt(ResourceLoader.GetCachedString(18953), Coins);
        } else if (SaveData.GetInt(ResourceLoader.GetCachedString(16824)) < Coins || (SaveData.GetInt(ResourceLoader.GetCachedString(16824)) == Coins && SaveData.GetInt(ResourceLoader.GetCachedString(16802)) < Lives)) {
            SaveData.SetInt(ResourceLoader.GetCachedString(16824), Coins);
            SaveData.SetInt(ResourceLoader.GetCachedString(18953), Coins);
            SaveData.SetInt(ResourceLoader.GetCachedString(16802), Lives);
        }

        // A status of 1 skips the whole merge and goes straight to procFinal, so SavedData is not
        // stored in that case.
        if (Status == 1) {
            GameObject.Find("bgLoad").transform.localScale = new Vector3(0.4f, 1, 1);
            yield return null;

            procFinal(Id, Version);
            yield break;
        }

        GameObject.Find("bgLoad").transform.localScale = new Vector3(0.2f, 1, 1);
        yield return null;

        if (honor.Count > 0) {
            honor.Clear();
        }

        // Unless Stats equals the sentinel 19004, each "&&" record "cell&a&b&c" must have four
        // fields and adds three keys. A cell seen before is skipped by checking its third key.
        if (Stats != ResourceLoader.GetCachedString(19004)) {
            Parts = Stats.Split(new string[] { "&&" }, System.StringSplitOptions.None);

            for (Index = 0; Index < Parts.Length; Index++) {
                Fields = Parts[Index].Split(new string[] { "&" }, System.StringSplitOptions.None);

                if (!honor.ContainsKey("HonorOf" + Fields[0] + ResourceLoader.GetCachedString(18944))) {
                    honor.Add("HonorOf" + Fields[0] + ResourceLoader.GetCachedString(17805), Fields[1]);
                    honor.Add("HonorOf" + Fields[0] + ResourceLoader.GetCachedString(18946), Fields[2]);
                    honor.Add("HonorOf" + Fields[0] + ResourceLoader.GetCachedString(18944), Fields[3]);
                }
            }
        }

        GameObject.Find("bgLoad").transform.localScale = new Vector3(0.3f, 1, 1);
        yield return null;

        if (honorAtual.Count > 0) {
            honorAtual.Clear();
        }

        if (Progress != ResourceLoader.GetCachedString(19004)) {
            Parts = Progress.Split(new string[] { "&&" }, System.StringSplitOptions.None);

            for (Index = 0; Index < Parts.Length; Index++) {
                Fields = Parts[Index].Split(new string[] { "&" }, System.StringSplitOptions.None);

                if (!honorAtual.ContainsKey("HonorOf" + Fields[0] + ResourceLoader.GetCachedString(18944))) {
                    honorAtual.Add("HonorOf" + Fields[0] + ResourceLoader.GetCachedString(17805), Fields[1]);
                    honorAtual.Add("HonorOf" + Fields[0] + ResourceLoader.GetCachedString(18946), Fields[2]);
                    honorAtual.Add("HonorOf" + Fields[0] + ResourceLoader.GetCachedString(18944), Fields[3]);
                }
            }
        }

        GameObject.Find("bgLoad").transform.localScale = new Vector3(0.35f, 1, 1);
        yield return null;

        // Waits until the music list is ready and loaded, since rows and cells are read from it
        // below.
        while (!mus.CheckReady() || !mus.CheckLoaded()) {
            yield return null;
        }

        // IsNewLevel picks honorAtual in GetHonor; otherwise honor is used.
        bool IsNewLevel = Id != Tier;
        int Target = Version;

        // An ErrorLogger player id of 0 is first set to the reply's tier.
        if (ErrorLogger.GetInt(ResourceLoader.GetCachedString(19451)) == 0) {
            ErrorLogger.SetInt(ResourceLoader.GetCachedString(19451), Tier);
            ErrorLogger.Save();
        }

        string WonEntries = string.Empty;
        string LostEntries = string.Empty;
        string ReplayEntries = string.Empty;
        float Ratio = 0f;
        bool HasError = false;
        int Total;

        // Row count: version 0 gives 4 rows for a matching id and all rows otherwise; any other
        // version is capped at the row count. Example: version 10 with 30 rows gives 10, version
        // 50 gives 30.
        if (Target == 0) {
            if (!IsNewLevel) {
                Total = 4;
            } else {
                Total = mus.GetRows();
            }
        } else if (Target < mus.GetRows()) {
            Total = Target;
        } else {
            Total = mus.GetRows();
        }

        int LocalCountA, LocalCountB, LocalCountC;
        int StoredCountA, StoredCountB, StoredCountC;
        int MaxA, MaxB, MaxC;
        string Entry;

        Index = 0;
        while (Index < Total) {
            // Column 5 of each row is the cell id used in every key below. Local counts come from
            // ErrorLogger and stored counts from the server maps.
            LocalCountA = ErrorLogger.GetInt(ResourceLoader.GetCachedString(17664) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(17805));
            LocalCountB = ErrorLogger.GetInt(ResourceLoader.GetCachedString(17664) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(18946));
            LocalCountC = ErrorLogger.GetInt(ResourceLoader.GetCachedString(17664) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(18944));
            StoredCountA = GetHonor(IsNewLevel, mus.GetCell(Index, 5), ResourceLoader.GetCachedString(17805));
            StoredCountB = GetHonor(IsNewLevel, mus.GetCell(Index, 5), ResourceLoader.GetCachedString(18946));
            StoredCountC = GetHonor(IsNewLevel, mus.GetCell(Index, 5), ResourceLoader.GetCachedString(18944));

            // Every fifth row moves the bar to 0.35 plus up to 0.45. Example: row 10 of 40 gives
            // 10*100/40 = 25 in integer math, so 0.45*25/100 = 0.1125 and a scale of 0.4625. A
            // total of 0 skips the loop, so no division by zero occurs.
            if (Index % 5 == 0) {
                Ratio = 0.45f * (Index * 100 / Total) / 100f;
                GameObject.Find("bgLoad").transform.localScale = new Vector3(0.35f + Ratio, 1, 1);
                yield return null;
            }

            // Only rows whose local sum differs from the server sum are touched.
            if (LocalCountA + LocalCountB + LocalCountC != StoredCountA + StoredCountB + StoredCountC) {
                // Local has counts and the server has none. Each positive local count must pass
                // checkEntry, and the first failure skips the rest; if all pass, the row goes to
                // WonEntries with the local counts.
                if (LocalCountA + LocalCountB + LocalCountC > 0 && StoredCountA + StoredCountB + StoredCountC == 0) {
                    if (LocalCountA > 0 && !checkEntry(mus.GetCell(Index, 5), ResourceLoader.GetCachedString(17805), LocalCountA, ref ReplayEntries)) {
                        HasError = true;
                    }
                    if (!HasError && LocalCountB > 0 && !checkEntry(mus.GetCell(Index, 5), ResourceLoader.GetCachedString(18946), LocalCountB, ref ReplayEntries)) {
                        HasError = true;
                    }
                    if (!HasError && LocalCountC > 0 && !checkEntry(mus.GetCell(Index, 5), ResourceLoader.GetCachedString(18944), LocalCountC, ref ReplayEntries)) {
                        HasError = true;
                    }

                    if (!HasError) {
                        if (WonEntries != string.Empty) {
                            WonEntries += "&&";
                        }
                        WonEntries += mus.GetCell(Index, 5) + "&" + LocalCountA + "&" + LocalCountB + "&" + LocalCountC;
                    }

                    HasError = false;
                } else if (StoredCountA + StoredCountB + StoredCountC > 0) {
                    MaxA = LocalCountA > StoredCountA ? LocalCountA : StoredCountA;
                    MaxB = LocalCountB > StoredCountB ? LocalCountB : StoredCountB;
                    MaxC = LocalCountC > StoredCountC ? LocalCountC : StoredCountC;

                    if (StoredCountA + StoredCountB + StoredCountC < MaxA + MaxB + MaxC) {
                        if (LocalCountA > 0 && LocalCountA == MaxA && StoredCountA != MaxA && !checkEntry(mus.GetCell(Index, 5), ResourceLoader.GetCachedString(17805), LocalCountA, ref ReplayEntries)) {
                            HasError = true;
                        }
                        if (!HasError && LocalCountB > 0 && LocalCountB == MaxB && StoredCountB != MaxB && !checkEntry(mus.GetCell(Index, 5), ResourceLoader.GetCachedString(18946), LocalCountB, ref ReplayEntries)) {
                            HasError = true;
                        }
                        if (!HasError && LocalCountC > 0 && LocalCountC == MaxC && StoredCountC != MaxC && !checkEntry(mus.GetCell(Index, 5), ResourceLoader.GetCachedString(18944), LocalCountC, ref ReplayEntries)) {
                            HasError = true;
                        }

                        if (!HasError) {
                            if (LostEntries != string.Empty) {
                                LostEntries += "&&";
                            }
                            LostEntries += mus.GetCell(Index, 5) + "&" + MaxA + "&" + MaxB + "&" + MaxC;
                        }
                    }

                    HasError = false;

                    // For an existing player, each server count above the local one is written to
                    // both stores. An entry string is also rebuilt under the key checkEntry reads.
                    if (!IsNewLevel) {
                        if (StoredCountA > LocalCountA) {
                            SaveData.SetInt(ResourceLoader.GetCachedString(17664) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(17805), StoredCountA);
                            ErrorLogger.SetInt(ResourceLoader.GetCachedString(17664) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(17805), StoredCountA);
                            Entry = mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(18972);
                            Entry += ResourceLoader.GetCachedString(18963);
                            Entry = Entry + StoredCountA + ResourceLoader.GetCachedString(18964);
                            SaveData.SetString(ResourceLoader.GetCachedString(18948) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(17805), Entry);
                        }
                        if (StoredCountB > LocalCountB) {
                            SaveData.SetInt(ResourceLoader.GetCachedString(17664) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(18946), StoredCountB);
                            ErrorLogger.SetInt(ResourceLoader.GetCachedString(17664) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(18946), StoredCountB);
                            Entry = mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(18972);
                            Entry += ResourceLoader.GetCachedString(19173);
                            Entry = Entry + StoredCountB + ResourceLoader.GetCachedString(18964);
                            SaveData.SetString(ResourceLoader.GetCachedString(18948) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(18946), Entry);
                        }
                        if (StoredCountC > LocalCountC) {
                            SaveData.SetInt(ResourceLoader.GetCachedString(17664) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(18944), StoredCountC);
                            ErrorLogger.SetInt(ResourceLoader.GetCachedString(17664) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(18944), StoredCountC);
                            Entry = mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(18972);
                            Entry += ResourceLoader.GetCachedString(19174);
                            Entry = Entry + StoredCountC + ResourceLoader.GetCachedString(18964);
                            SaveData.SetString(ResourceLoader.GetCachedString(18948) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(18944), Entry);
                        }
                    }

                    // ErrorLogger is saved once per row reaching this branch.
                    ErrorLogger.Save();
                }
            }

            Index += 1;
        }

        // Each empty list is replaced by the sentinel 19004 so the posted fields are never empty.
        if (WonEntries == string.Empty) {
            WonEntries = ResourceLoader.GetCachedString(19004);
        }
        if (LostEntries == string.Empty) {
            LostEntries = ResourceLoader.GetCachedString(19004);
        }
        if (ReplayEntries == string.Empty) {
            ReplayEntries = ResourceLoader.GetCachedString(19004);
        }

        string Summary = WonEntries + ResourceLoader.GetCachedString(18974) + LostEntries;

        GameObject.Find("bgLoad").transform.localScale = new Vector3(0.8f, 1, 1);
        yield return null;

        // The merged summary is posted only if it differs from string 19195 and the ErrorLogger id
        // equals the tier. On success the reply text replaces SavedData.
        if (Summary != ResourceLoader.GetCachedString(19195) && ErrorLogger.GetInt(ResourceLoader.GetCachedString(19451)) == Tier) {
            WWWForm SaveForm = new WWWForm();
            SaveForm.AddField("partyID", Tier);
            SaveForm.AddField(ResourceLoader.GetCachedString(19198), Summary);
            SaveForm.AddField(ResourceLoader.GetCachedString(19190), ReplayEntries);
            SaveForm.AddField("check", SaveData.HashKey(Tier + "&" + Summary + "&" + ReplayEntries));

            WWW SaveRequest = new WWW(nomeSite + ResourceLoader.GetCachedString(19136), SaveForm);
            yield return SaveRequest;

            if (!string.IsNullOrEmpty(SaveRequest.error)) {
                deuErro = true;
                yield break;
            }

            SavedData = SaveRequest.text;
        }

        // Stored under the key sent as "grilla" on the next login.
        SaveData.SetString(ResourceLoader.GetCachedString(19353), SavedData);

        // Same condition as the earlier lives and coins overwrite: every row's counts are replaced
        // with the server "honor" values in both stores, and the bar moves from 0.8 toward 1. The
        // ErrorLogger id is then set to the reply's id, so the next login with that id skips this
        // block.
        if (Id != Tier || ErrorLogger.GetInt(ResourceLoader.GetCachedString(19451)) != Tier) {
            Total = mus.GetRows();

            Index = 0;
            while (Index < Total) {
                if (Index % 5 == 0) {
                    Ratio = 0.2f * (Index * 100 / Total) / 100f;
                    GameObject.Find("bgLoad").transform.localScale = new Vector3(0.8f + Ratio, 1, 1);
                    yield return null;
                }

                StoredCountA = GetHonor(false, mus.GetCell(Index, 5), ResourceLoader.GetCachedString(17805));
                StoredCountB = GetHonor(false, mus.GetCell(Index, 5), ResourceLoader.GetCachedString(18946));
                StoredCountC = GetHonor(false, mus.GetCell(Index, 5), ResourceLoader.GetCachedString(18944));

                SaveData.SetInt(ResourceLoader.GetCachedString(17664) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(17805), StoredCountA);
                ErrorLogger.SetInt(ResourceLoader.GetCachedString(17664) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(17805), StoredCountA);
                SaveData.SetInt(ResourceLoader.GetCachedString(17664) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(18946), StoredCountB);
                ErrorLogger.SetInt(ResourceLoader.GetCachedString(17664) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(18946), StoredCountB);
                SaveData.SetInt(ResourceLoader.GetCachedString(17664) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(18944), StoredCountC);
                ErrorLogger.SetInt(ResourceLoader.GetCachedString(17664) + mus.GetCell(Index, 5) + ResourceLoader.GetCachedString(18944), StoredCountC);

                Index += 1;
            }

            ErrorLogger.SetInt(ResourceLoader.GetCachedString(19451), Id);
            ErrorLogger.Save();
        }

        GameObject.Find("bgLoad").transform.localScale = new Vector3(1, 1, 1);
        yield return null;

        procFinal(Id, Version);
    }

    // Checks the stored entry of a cell; an entry with replays is added to the replay list.
    bool checkEntry(string cell, string suffix, int count, ref string replayEntries) {
        // Returns false only when the stored entry splits on 18972 into exactly ten fields and its
        // count, cell or suffix does not match. An empty entry or any other field count returns
        // true without adding anything. On a match with a positive sixth field, the whole entry is
        // appended using separator 18974.
        string entry = SaveData.GetString(ResourceLoader.GetCachedString(18948) + cell + suffix);

        if (entry != string.Empty) {
            string[] entryParts = entry.Split(new string[] { ResourceLoader.GetCachedString(18972) }, System.StringSplitOptions.None);

            if (entryParts.Length == 10) {
                if (int.Parse(entryParts[2], nfi) == count && entryParts[0] == cell && entryParts[1] == suffix) {
                    if (int.Parse(entryParts[5], nfi) > 0) {
                        if (replayEntries != string.Empty) {
                            replayEntries += ResourceLoader.GetCachedString(18974);
                        }
                        replayEntries += entry;
                    }
                } else {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Hides the bar, shows the id on the label found by string 19437, and stores id and version
    /// under the keys LoginSyncRoutine reads at its start. It then marks the login, loads the
    /// friends cache and sets logCorreto.
    /// </summary>
    void procFinal(int id, int version) {
        GameObject.Find("bgLoad").transform.localScale = new Vector3(0, 1, 1);

        GUIText label = GameObject.Find(ResourceLoader.GetCachedString(19437)).GetComponent<GUIText>();
        label.text = ResourceLoader.GetCachedString(19428) + id;

        SaveData.SetInt(ResourceLoader.GetCachedString(19451), id);
        SaveData.SetInt(ResourceLoader.GetCachedString(19454), version);
        SaveData.SetString("fbLogado", "true");
        GameStatus.LoadFriendsCache();

        logCorreto = true;

        // The UTC time is kept as the DateTime.ToBinary value, which DateTime.FromBinary turns
        // back into a date.
        PlayerPrefs.SetString(
            ResourceLoader.GetCachedString(19405),
            DateTime.UtcNow.ToBinary().ToString()
        );
    }

    /// <summary>
    /// fbCheck true reads honorAtual, false reads honor; a missing key gives 0, and a non-numeric
    /// value makes int.Parse throw.
    /// </summary>
    int GetHonor(bool fbCheck, string songId, string minsType) {
        if (fbCheck) {
            if (honorAtual.ContainsKey("HonorOf" + songId + minsType)) {
                return int.Parse(honorAtual["HonorOf" + songId + minsType]);
            } else {
                return 0;
            }
        } else {
            if (honor.ContainsKey("HonorOf" + songId + minsType)) {
                return int.Parse(honor["HonorOf" + songId + minsType]);
            } else {
                return 0;
            }
        }
    }

    /// <summary>
    /// Polls the site root once per frame until done. On an error it sets deuErroLoginD; otherwise
    /// it logs in asking for only public_profile and email.
    /// </summary>
    IEnumerator CheckSiteThenLogin() {
        WWW ConnectionCheck = new WWW(nomeSite + "/site/");

        while (!ConnectionCheck.isDone) {
            yield return null;
        }

        if (!string.IsNullOrEmpty(ConnectionCheck.error)) {
            deuErroLoginD = true;
        } else {
            List<string> perms = new List<string>();

            perms.Add("public_profile");
            perms.Add("email");

            FB.LogInWithReadPermissions(perms, LoginCallback);
        }
    }
}
