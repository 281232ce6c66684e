/*
 * Two coroutines keep a list file up to date in persistent storage and load it into the
 * component's tables. MusicFetchRoutine asks the server for a version number. If that number is
 * newer than both LatestVersion and localVersion, or forceReload is set, it downloads a file,
 * saves it under a hashed name, records the version in PlayerPrefs and starts LoadListFileRoutine.
 * LoadListFileRoutine reads that file back and decrypts it unless forceReload is set. It then
 * parses the XML into cachedTable, PlayerPrefs settings and table. forceReload must not change
 * between the two routines, because it picks both the remote file and the local file name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System;
using System.Xml;
using System.IO;


public partial class MusList : MonoBehaviour {

	IEnumerator MusicFetchRoutine () {

		// The current minute acts as a throttle: the server is asked only when savedPosition
		// differs from it or the reachability string matches a fixed value, and the minute is
		// saved before the request.
		int lastMinute = DateTime.Now.Minute;
		if (savedPosition != lastMinute || Application.internetReachability.ToString () == ResourceLoader.GetCachedString (21752)) {
			PlayerPrefs.SetInt (ResourceLoader.GetCachedString (2325), lastMinute);
			WWW versionRequest = new WWW (serverUrl + ResourceLoader.GetCachedString (10641));
			// The request is polled once per frame; on an error isLoaded is still raised so the
			// load ends.
			while (!versionRequest.isDone)
				yield return null;
			if (!string.IsNullOrEmpty (versionRequest.error))
				isLoaded = true;
			else { //checa se existe versão nova
				int parsedValue;
				int remoteVersion;
				// A non-numeric body such as "abc" gives 0, which normally fails the version check
				// below unless forceReload is set.
				if(int.TryParse(versionRequest.text, out parsedValue))
					remoteVersion = int.Parse(versionRequest.text);
				else
					remoteVersion = 0;
				// Example: remote 7, LatestVersion 5, localVersion 6 downloads; remote 6 with
				// localVersion 6 skips and just sets isLoaded.
				if ((remoteVersion > LatestVersion && remoteVersion > localVersion) || forceReload) {
					WWW bytesRequest;
					if (!forceReload) {
						bytesRequest = new WWW (serverUrl + ResourceLoader.GetCachedString (10304));
					} else {
						bytesRequest = new WWW (serverUrl + ResourceLoader.GetCachedString (10290));
					}
					while (!bytesRequest.isDone)
						yield return null;
					if (!string.IsNullOrEmpty (bytesRequest.error))
						isLoaded = true;
					else {
						string fileSuffix;
						if (!forceReload) {
							fileSuffix = SaveData.HashKey (ResourceLoader.GetCachedString (2542));
						} else {
							fileSuffix = SaveData.HashKey (ResourceLoader.GetCachedString (2534));
						}
						// LoadListFileRoutine rebuilds exactly this path from the same pieces, so
						// both places must change together.
						string savePath = Application.persistentDataPath + ResourceLoader.GetCachedString (17691) + fileSuffix + ResourceLoader.GetCachedString (16449);
						File.WriteAllBytes (savePath, bytesRequest.bytes);
						PlayerPrefs.SetInt (ResourceLoader.GetCachedString (19382), 1);
						// The version is stored before loading so LoadListFileRoutine's savedIndex
						// < localVersion test sees the new value.
						PlayerPrefs.SetInt (ResourceLoader.GetCachedString (2305), remoteVersion);
						localVersion = remoteVersion;
						// Passing false makes a successful parse set isLoaded and atualizado
						// instead of starting RefreshRoutine.
						StartCoroutine (LoadListFileRoutine (false));
					}
				} else {
					isLoaded = true;
				}
			}
		} else {
			isLoaded = true;
		}
	}
	IEnumerator LoadListFileRoutine(bool force){
		// Stays 0 when the file is missing, lacks either marker string or has no list node, which
		// leads to the fallback at the end.
		int configValid = 0;
		string configText = string.Empty;
		XmlDocument configDocument = new XmlDocument ();
		// A null resolver keeps the parser from fetching external resources such as DTDs.
		configDocument.XmlResolver = null;
		string cacheFileName;
		if (!forceReload)
			cacheFileName = SaveData.HashKey (ResourceLoader.GetCachedString (2542));
		else
			cacheFileName = SaveData.HashKey (ResourceLoader.GetCachedString (2534));
		if (File.Exists (Application.persistentDataPath + ResourceLoader.GetCachedString (17691) + cacheFileName + ResourceLoader.GetCachedString (16449))) {
			// The local file is read through WWW with a URL prefix and polled each frame until
			// done.
			WWW configRequest = new WWW (ResourceLoader.GetCachedString (16434) + Application.persistentDataPath + ResourceLoader.GetCachedString (17691) + cacheFileName + ResourceLoader.GetCachedString (16449));
			while (!configRequest.isDone)
				yield return null;

			configText = configRequest.text;
			string configContent = string.Empty;
			// The regular file is decrypted with DesCipher and a fixed key; the forced variant is
			// used as plain text.
			if (!forceReload) {
				string key = ResourceLoader.GetCachedString (17901);
				DesCipher cipher = new DesCipher ();
				cipher.DecryptStringFromBytes (configText, key, out configContent);
			} else {
				configContent = configText;
			}

			if (configContent.Contains (ResourceLoader.GetCachedString (10469)) && configContent.Contains (ResourceLoader.GetCachedString (10483))) {
				configDocument.LoadXml(configContent);
				// The document's last child is treated as the root; its children are matched by
				// name, and for a repeated name the last one wins.
				XmlNode que = configDocument.LastChild;
				XmlNode qn = null;
				XmlNode cacheNode = null;
				XmlNode ev = null;
				if (que.HasChildNodes) {
					for (int i = 0; i < que.ChildNodes.Count; i++) {
						if (que.ChildNodes [i].Name == ResourceLoader.GetCachedString (17918))
							qn = que.ChildNodes [i];
						else if (que.ChildNodes [i].Name == ResourceLoader.GetCachedString (10443))
							cacheNode = que.ChildNodes [i];
						else if (que.ChildNodes [i].Name == ResourceLoader.GetCachedString (10433))
							ev = que.ChildNodes [i];
					}
				}
				// cachedTable is sized for every child, but only children whose attribute equals
				// the matching PlayerPrefs string, or the fixed value also accepted below, are
				// copied, counted by rowCount. Example: 10 children, 3 matching gives rowCount 3
				// with rows 3–9 left null; column 5 is never filled.
				if (cacheNode != null && cacheNode.Name == ResourceLoader.GetCachedString (10443) && cacheNode.ChildNodes.Count > 0) {
					cachedTable = new string[cacheNode.ChildNodes.Count, 6];
					rowCount = 0;
					for (int i = 0; i < cacheNode.ChildNodes.Count; i++) {
						if (cacheNode.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (16874)].Value == PlayerPrefs.GetString (ResourceLoader.GetCachedString (16874)) || cacheNode.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (16874)].Value == ResourceLoader.GetCachedString (10438)) {
							cachedTable [rowCount, 0] = cacheNode.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10458)].Value;
							cachedTable [rowCount, 1] = cacheNode.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10462)].Value;
							cachedTable [rowCount, 2] = cacheNode.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10454)].Value;
							cachedTable [rowCount, 3] = cacheNode.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (29809)].Value;
							cachedTable [rowCount, 4] = cacheNode.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10410)].Value;
							rowCount++;
						}
					}
				}
				if (ev != null && ev.Name == ResourceLoader.GetCachedString (10433)) {
					// Settings are applied only when savedIndex is behind localVersion or on a
					// forced load; if any entry applied, localVersion is stored afterwards.
					if (savedIndex < localVersion || forceReload) {
						if (ev.ChildNodes.Count > 0) {
							spareTable = new string[ev.ChildNodes.Count, 6];
							bool doEven = false;
							bool dtmesg = false;
							for (int i = 0; i < ev.ChildNodes.Count; i++) {
								// An entry applies when its uppercased platform attribute names
								// the running Android or iPhone platform, or equals the value
								// accepted for every platform.
								if (Application.platform == RuntimePlatform.Android && ev.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10414)].Value.ToUpper () == ResourceLoader.GetCachedString (10403)) {
									doEven = true;
								} else if (Application.platform == RuntimePlatform.IPhonePlayer && ev.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10414)].Value.ToUpper () == ResourceLoader.GetCachedString (10427)) {
									doEven = true;
								} else if (ev.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10414)].Value.ToUpper () == ResourceLoader.GetCachedString (10438)) {
									doEven = true;
								} else
									doEven = false;
								if (doEven) {
									dtmesg = true;
									// The type attribute picks SetInt, SetString or SetFloat under
									// the key attribute; values that fail int or float parsing and
									// unknown types are skipped.
									if (ev.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (20498)].Value == ResourceLoader.GetCachedString (10431)) {
										int intValue;
										if (int.TryParse (ev.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10419)].Value, out intValue))
											PlayerPrefs.SetInt (ev.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (19418)].Value, intValue);
									} else if (ev.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (20498)].Value == ResourceLoader.GetCachedString (10377))
										PlayerPrefs.SetString (ev.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (19418)].Value, ev.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10419)].Value);
									else {
										float floatValue;
										if (ev.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (20498)].Value == ResourceLoader.GetCachedString (10382) && float.TryParse (ev.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10419)].Value, out floatValue))
											PlayerPrefs.SetFloat (ev.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (19418)].Value, floatValue);
									}
								}
							}
							if (dtmesg)
								PlayerPrefs.SetInt (ResourceLoader.GetCachedString (2331), localVersion);
						}
					}
				}
				if (qn == null || qn.Name != ResourceLoader.GetCachedString (17918)) {
					configValid = 0;
				} else {
					configValid = 1;
				}
				if (configValid == 1) {
					// Each list child gives one 17-column row: column 2 is a fixed string, columns
					// 4 and 8 fall back to defaults when absent, and every other attribute is read
					// without a null check, so each child must carry it.
					table = new string[qn.ChildNodes.Count, 17];
					for (int i = 0; i < qn.ChildNodes.Count; i++) {
						table [i, 0] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (19395)].Value;
						table [i, 1] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (18946)].Value;
						table [i, 2] = ResourceLoader.GetCachedString (19004);
						table [i, 3] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (20709)].Value;
						if (qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (29809)] != null)
							table [i, 4] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (29809)].Value;
						else
							table [i, 4] = string.Empty;
						table [i, 5] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (2400)].Value;
						table [i, 6] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (19907)].Value;
						table [i, 7] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (20498)].Value;
						if (qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10372)] != null)
							table [i, 8] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10372)].Value;
						else
							table [i, 8] = ResourceLoader.GetCachedString (19004);
						table [i, 9] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10393)].Value;
						table [i, 10] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10397)].Value;
						table [i, 11] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10384)].Value;
						table [i, 12] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (10391)].Value;
						table [i, 13] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (12138)].Value;
						table [i, 14] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (12142)].Value;
						table [i, 15] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (12133)].Value;
						table [i, 16] = qn.ChildNodes.Item (i).Attributes [ResourceLoader.GetCachedString (12152)].Value;
					}
					// With force, RefreshRoutine continues the work and isLoaded is not set here.
					isReady = true;
					if (force)
						StartCoroutine (RefreshRoutine ());
					else {
						isLoaded = true;
						atualizado = true;
					}
				}
			} else {
				configValid = 0;
			}
		}
		// Fallback: the stored version is reset to 0 in PlayerPrefs, the table comes from
		// BuildTable, and isLoaded is raised.
		if (configValid == 0) {
			PlayerPrefs.SetInt (ResourceLoader.GetCachedString (2305), 0);
			BuildTable ();
			isLoaded = true;
		}
	}
}
