/*
 * Keeps a live table and a cached table of music-list strings, read by index through accessors.
 * Start reads a stored version and two saved ints from PlayerPrefs. It then either rebuilds the
 * table and starts an online refresh, or loads a saved list file when one exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public partial class MusList : MonoBehaviour {

	private string[,] table;
	private string[,] cachedTable;
	private string[,] spareTable;

	private int rowCount;
	private int localVersion;
	private int savedIndex;
	private int savedPosition;

	private bool isReady;
	private bool isLoaded;

	public bool atualizado = false;
	private bool forceReload;

	private int LatestVersion = 384;

	private string serverUrl = ResourceLoader.GetCachedString (18069);

	private void Start(){

		serverUrl = GameInfo.Http;

		localVersion = PlayerPrefs.GetInt (ResourceLoader.GetCachedString (2305));

		savedIndex = PlayerPrefs.GetInt (ResourceLoader.GetCachedString (2331));

		savedPosition = PlayerPrefs.GetInt (ResourceLoader.GetCachedString (2325));

		// PlayerPrefs.GetInt returns 0 for a missing key, so a first run takes this branch. Any
		// stored version up to 384 also takes it, so only a newer stored version reaches the file
		// check.
		if (LatestVersion >= localVersion || forceReload) {
			BuildTable ();
			StartCoroutine (RefreshRoutine ());
			return;
		}

		string fileName;
		if (!forceReload) {
			fileName = SaveData.HashKey (ResourceLoader.GetCachedString (2542));
		} else {
			fileName = SaveData.HashKey (ResourceLoader.GetCachedString (2534));
		}

		if (File.Exists (Application.persistentDataPath + ResourceLoader.GetCachedString (17691) + fileName + ResourceLoader.GetCachedString (16449))) {
			StartCoroutine (LoadListFileRoutine (true));
			return;
		}

		// With no saved file, the stored version is reset to 0 before rebuilding and refreshing.
		PlayerPrefs.SetInt (ResourceLoader.GetCachedString (2305), 0);
		localVersion = 0;

		BuildTable ();
		Refresh ();
	}

	//Atualizo a lista online
	public void Refresh(){
		StartCoroutine (RefreshRoutine ());
	}

	private IEnumerator RefreshRoutine(){
		return MusicFetchRoutine ();
	}

	/// <summary>
	/// Gives an empty string until cachedTable exists; indices go straight into the array.
	/// </summary>
	public string GetCachedCell(int x, int y){

		if (cachedTable != null) {
			return cachedTable [x, y];
		} else {
			return string.Empty;
		}
	}

	/// <summary>
	/// rowCount counts only once cachedTable is set.
	/// </summary>
	public int GetRowCount(){
		if (cachedTable != null) {
			return rowCount;
		} else {
			return 0;
		}
	}

	public string GetCell(int linha, int coluna){
		return table [linha, coluna];
	}

	public int GetRows(){
		return table.GetLength (0);
	}

	public bool CheckReady(){
		return isReady;
	}

	public bool CheckLoaded(){
		return isLoaded;
	}
}
