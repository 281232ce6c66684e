using UnityEngine;

public static class DialogManager
{
	// The notice of leaving a match goes to the room through the game's socket (the object of id
	// 17512 that keeps the MpSocket), as the lobby sends it before leaving.
	public static void ShowMessage(string cmd, string data, string uid, string score, string token, string appid)
	{
		GameObject.Find(ResourceLoader.GetCachedString(17512)).GetComponent<MpSocket>().SendEvent(cmd, data, uid, score, token, appid);
	}
}
