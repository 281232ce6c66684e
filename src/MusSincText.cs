/*
 * Shows a cached image on this object's GUITexture for the song id stored in SaveData. Start loads
 * the full image. ReloadTexture loads a low-resolution variant by adding a suffix before the file
 * name is hashed. GetLoadResult reports the outcome: 0 until a load finishes, 1 full, 2 low, 3
 * failure.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(GUITexture))]
public class MusSincText : MonoBehaviour {

	Texture2D texto;
	int loadResult;

	void Start () {		
		int songId = SaveData.GetInt (ResourceLoader.GetCachedString (20179));
		if (songId > 0) {
			StartCoroutine (LoadCoverImage (songId, false));
		}
	}

	IEnumerator LoadCoverImage (int imageId, bool lowRes) {
		string qualitySuffix = string.Empty;
		if (lowRes) {
			qualitySuffix = ResourceLoader.GetCachedString (12159);
		}
		string imageFileName = SaveData.HashKey (ResourceLoader.GetCachedString (17664) + imageId + ResourceLoader.GetCachedString (29809) + qualitySuffix);
		WWW textureRequest;
		textureRequest = new WWW (ResourceLoader.GetCachedString (16434) + Application.persistentDataPath + ResourceLoader.GetCachedString (17691) + imageFileName + ResourceLoader.GetCachedString (16449));
		yield return textureRequest;
		if (!string.IsNullOrEmpty (textureRequest.error)){
			Debug.Log(ResourceLoader.GetCachedString (12145) + textureRequest.error);
			loadResult = 3;
			textureRequest.Dispose ();
			yield break;
		}
		// The texture property makes a new texture at each read, so it is read once.
		Texture2D texto1 = textureRequest.texture;
		// An 8×8 texture counts as failure (3) but is still assigned to the GUITexture below.
		if (texto1.width == 8 && texto1.height == 8) {
			loadResult = 3;
		} else {
			if (!lowRes) {
				loadResult = 1;
			} else {
				loadResult = 2;
			}
		}
		Debug.Log(ResourceLoader.GetCachedString (12096) + texto1.width);
		textureRequest.Dispose ();
		this.GetComponent<GUITexture>().texture = texto1;
	}
	public void ReloadTexture(){
		int songId = SaveData.GetInt (ResourceLoader.GetCachedString (20179));
		if (songId > 0) {			
			StartCoroutine (LoadCoverImage (songId, true));
		}
	}
	public int GetLoadResult(){
		return loadResult;
	}
}
