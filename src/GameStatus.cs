/*
 * Keeps one GameStatus alive across scenes and holds, in static dictionaries, the friends read
 * from a cache file and an in-memory photo cache by friend id, and it also checks a cache file's
 * age. The first instance to reach Start becomes Instance, records persistentDataPath, survives
 * scene loads and loads the friends; any later one destroys its object. Friends map social id to
 * name and game id to social id, so a name is found from a game id in two steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class GameStatus : MonoBehaviour
{
	private static bool created;
	private static string dataPath;
	private static Dictionary<string, string> friendsFB = new Dictionary<string, string>();
	private static Dictionary<string, string> friendKeyFB = new Dictionary<string, string>();
	private static Dictionary<string, Texture>  friendTexture = new Dictionary<string, Texture>();
	public static GameStatus Instance;
	void Start ()
	{
		dataPath = UnityEngine.Application.persistentDataPath;
		if (created == false){
			Instance = this;
			created = true;
		}else{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(this);
		LoadFriendsCache();
	}
	public static void LoadFriendsCache(){
		string ownGameId = SaveData.GetInt(ResourceLoader.GetCachedString(19451)).ToString();
		string ownSocialId = SaveData.GetString(ResourceLoader.GetCachedString(17537));
		string ownName = SaveData.GetString(ResourceLoader.GetCachedString(19224));
		friendsFB.Clear();
		friendKeyFB.Clear();
		string fileHash = SaveData.HashKey(ResourceLoader.GetCachedString(19256));
		if(File.Exists(GameStatus.dataPath + ResourceLoader.GetCachedString(19255) + fileHash + ResourceLoader.GetCachedString(16449)))
		{
			string text = File.ReadAllText(GameStatus.dataPath + ResourceLoader.GetCachedString(19255) + fileHash + ResourceLoader.GetCachedString(16449));
			string[] array = text.Split(new string[]
			{
				ResourceLoader.GetCachedString(19201)
			}, StringSplitOptions.None);
			for (int i = 0; i < array.Length; i++)
			{
				string[] array2 = array[i].Split(new string[]
				{
					ResourceLoader.GetCachedString(19203)
				}, StringSplitOptions.None);
				if (array2.Length == 3)
				{
					// Dictionary.Add throws on a repeated key, so a social or game id listed twice
					// in the file, or the player's own ids also present in it, ends the load with
					// an ArgumentException.
					friendsFB.Add(array2[0], array2[1]);
					friendKeyFB.Add(array2[2], array2[0]);
				}
			}
		}
		friendsFB.Add(ownSocialId, ownName);
		friendKeyFB.Add(ownGameId, ownSocialId);
	}
	public static string JoinFriendIds(){ 
		string v = string.Empty;
		foreach (KeyValuePair<string, string> valor in friendKeyFB){
			if(v != string.Empty){v += ResourceLoader.GetCachedString(17032); }
			v += valor.Key;
		}
		return v;
	}
	public static string GetFriendNameByGfId(string idFB){ 
		string n = string.Empty;
		if(idFB != null){
			string v;
			if (friendKeyFB.TryGetValue(idFB, out v)) {friendsFB.TryGetValue(v, out n);}
		}
		return n;
	}
	/// <summary>
	/// A null id gives the empty string, but an unknown one gives null, since TryGetValue sets n to
	/// its default on a miss; friendIdFB does the same, and GetFriendNameByGfId gives null when a
	/// known game id's social id has no name.
	/// </summary>
	public static string GetFriendName(string idFB){
		string n = string.Empty; 
		if(idFB != null){
			friendsFB.TryGetValue(idFB, out n);
		}
		return n;
	}
	public static string friendIdFB(string idGF){ //converter idDoJOGO em IDFB
		string n = string.Empty;
		if(idGF != null){
			friendKeyFB.TryGetValue(idGF, out n);
		}
		return n;
	}
//Fotos
	public static void CacheTexture(string friendId, Texture texture)
	{
		if(friendId != null && texture != null){
			if(!friendTexture.ContainsKey(friendId)){
				friendTexture.Add(friendId, texture);
			}
		}
	}
	public static Texture GetCachedTexture(string friendId)
	{
		if(friendId == null)
		{return null;}
		if(friendTexture.ContainsKey(friendId))
		{return friendTexture[friendId];}
		return null;
	}
    //TIME
    public static int GetCacheAgeMinutes(string assetName, int kind, string difficulty) {
        // 1440 is returned when the name is null (kind 2 needs only the difficulty), the file is
        // missing, or the file is a day old or more.
        int v = 1440;
        string fileKey = "";
        if (assetName == null && kind != 2) {
            return v;
        }
        if (kind == 0) {
            fileKey = SaveData.HashKey(ResourceLoader.GetCachedString(21824) + assetName + difficulty);
        } else if (kind == 1) {
            fileKey = SaveData.HashKey(ResourceLoader.GetCachedString(22147) + assetName);
        } else if (kind == 2) {
            fileKey = SaveData.HashKey(ResourceLoader.GetCachedString(21774) + difficulty);
        }
        if (File.Exists(Application.persistentDataPath + ResourceLoader.GetCachedString(19255) + fileKey + ResourceLoader.GetCachedString(16449))) {
            FileInfo fileInfo = new FileInfo(Application.persistentDataPath + ResourceLoader.GetCachedString(19255) + fileKey + ResourceLoader.GetCachedString(16449));
            TimeSpan difference = System.DateTime.UtcNow - fileInfo.LastWriteTimeUtc;
            if(difference.Days == 0) {
               // The cast applies to TotalHours before the multiplication: 2 h 35 min 10 s gives 2
               // × 60 + 35 = 155, seconds are dropped, and a same-day age always stays under 1440.
               v = ((int) difference.TotalHours * 60) + difference.Minutes;
            }
        }
        return v;
    }
}
