/*
 * Builds a scrolling list of UI entries from the rows of musicList. Init waits for the data,
 * copies saved settings and counters into fields and toggles, then starts MusicRoutine, which
 * creates one entry per row and places extra entries from a second table read with GetCachedCell.
 * MusicRoutine can run again as a refresh that adds only the rows between currentMusicIndex and
 * nextTrackIndex and moves a marker strip to the newest entry. SearchFilterRoutine only shows or
 * hides the entries already stored in trackItems, so it needs MusicRoutine to have filled them
 * first. Fields such as tapCount, selectedCategory, pendingSelection and pendingSection carry
 * state between these coroutines and across refresh passes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public partial class MenuMus : MonoBehaviour
{
	/// <summary>
	/// Everything after the wait loop assumes musicList is readable. MusicRoutine is started from
	/// here without being awaited, so it runs alongside the rest of this coroutine.
	/// </summary>
	IEnumerator Init()
	{
		// Waits one frame at a time until the song data reports ready.
		while (!isListLoaded)
		{
			isListLoaded = musicList.CheckLoaded();
			yield return null;
		}

		nextTrackIndex = SaveData.GetInt(ResourceLoader.GetCachedString(19454));
		permissionState = SaveData.GetInt(ResourceLoader.GetCachedString(23995));
		filterMode = SaveData.GetInt(ResourceLoader.GetCachedString(22845));

		// Without the cache, any stored non-zero state becomes 2. A stored 0 is left for the later
		// check that assigns 1 or 2.
		if (!cacheEnabled && permissionState != 0)
		{
			permissionState = 2;
		}

		// Below 7 the two buttons get their handlers. From 7 up they stay unbound and the
		// empty-state object is hidden instead.
		if (nextTrackIndex < 7)
		{
			headerGO.GetComponent<Button>().onClick.AddListener(delegate { RequestStoragePermission(); });
			footerGO.GetComponent<Button>().onClick.AddListener(delegate { RetryPermissionRequest(); });
		}
		else
		{
			emptyStateGO.SetActive(false);
		}

		// Below 10 the flag is forced to 1 and now is stored as the new start. Otherwise the
		// whole-hour part of the time since the stored value decides the flag: above 23 gives 0, 0
		// to 23 gives 1, and below 0 (a stored time in the future) resets the stored value and
		// gives 0. The cast truncates toward zero, so 30.2 h gives 30 and flag 0, 5.9 h gives 5
		// and flag 1, and -0.5 h gives 0 and still flag 1.
		if (nextTrackIndex < 10)
		{
			adWatchedFlag = 1;
			SaveData.SetString(ResourceLoader.GetCachedString(25848), DateTime.UtcNow.ToString());
		}
		else
		{
			rankName = SaveData.GetString(ResourceLoader.GetCachedString(25848));
			if (rankName != string.Empty)
			{
				// If parsing fails, TryParse leaves rankTimestamp at DateTime.MinValue. The
				// elapsed span is then huge and the flag becomes 0.
				DateTime.TryParse(rankName, out rankTimestamp);
				rankCooldown = DateTime.UtcNow - rankTimestamp;
				if ((int)rankCooldown.TotalHours > 23)
				{
					adWatchedFlag = 0;
				}
				else if ((int)rankCooldown.TotalHours > -1)
				{
					adWatchedFlag = 1;
				}
				else
				{
					SaveData.SetString(ResourceLoader.GetCachedString(25848), ResourceLoader.GetCachedString(30571));
					adWatchedFlag = 0;
				}
			}
			else
			{
				adWatchedFlag = 1;
				SaveData.SetString(ResourceLoader.GetCachedString(25848), DateTime.UtcNow.ToString());
			}
		}
		SaveData.SetInt(ResourceLoader.GetCachedString(20364), adWatchedFlag);

		// Same window logic as above, applied to a second stored time and a second saved flag.
		if (nextTrackIndex < 10)
		{
			adCooldownSeconds = 1;
			SaveData.SetString(ResourceLoader.GetCachedString(25773), DateTime.UtcNow.ToString());
		}
		else
		{
			adUnitId = SaveData.GetString(ResourceLoader.GetCachedString(25773));
			if (adUnitId != string.Empty)
			{
				DateTime.TryParse(adUnitId, out adLastShown);
				adCooldown = DateTime.UtcNow - adLastShown;
				if ((int)adCooldown.TotalHours > 23)
				{
					adCooldownSeconds = 0;
				}
				else if ((int)adCooldown.TotalHours > -1)
				{
					adCooldownSeconds = 1;
				}
				else
				{
					SaveData.SetString(ResourceLoader.GetCachedString(25773), ResourceLoader.GetCachedString(30571));
					adCooldownSeconds = 0;
				}
			}
			else
			{
				adCooldownSeconds = 1;
				SaveData.SetString(ResourceLoader.GetCachedString(25773), DateTime.UtcNow.ToString());
			}
		}
		SaveData.SetInt(ResourceLoader.GetCachedString(25766), adCooldownSeconds);

		// The test is strictly greater than 7, so a stored index of exactly 7 keeps
		// permissionState as read. An unset state is resolved once from cacheEnabled and saved, so
		// later runs skip this block.
		if (nextTrackIndex > 7 && permissionState == 0)
		{
			if (cacheEnabled)
			{
				permissionState = 1;
			}
			else
			{
				permissionState = 2;
			}
			SaveData.SetInt(ResourceLoader.GetCachedString(23995), permissionState);
		}

		// GameObject.Find only returns active objects, so the named button must be active in the
		// scene at this point.
		if (nextTrackIndex < 13)
		{
			GameObject.Find(ResourceLoader.GetCachedString(24410)).GetComponent<Button>().interactable = false;
		}

		GameObject.Find(ResourceLoader.GetCachedString(23964)).GetComponent<Animator>().Play("configSai");

		if (permissionState == 2)
		{
			GameObject.Find(ResourceLoader.GetCachedString(23855)).GetComponent<Toggle>().isOn = false;
		}

		// Each toggle mirrors one saved int. For the second and fourth toggles the mapping is
		// inverted: a stored 1 turns the toggle off and any other value turns it on.
		if (SaveData.GetInt(ResourceLoader.GetCachedString(22845)) != 1)
		{
			GameObject.Find(ResourceLoader.GetCachedString(23867)).GetComponent<Toggle>().isOn = false;
		}
		else
		{
			GameObject.Find(ResourceLoader.GetCachedString(23867)).GetComponent<Toggle>().isOn = true;
		}

		if (SaveData.GetInt(ResourceLoader.GetCachedString(18499)) != 1)
		{
			GameObject.Find(ResourceLoader.GetCachedString(23860)).GetComponent<Toggle>().isOn = true;
		}
		else
		{
			GameObject.Find(ResourceLoader.GetCachedString(23860)).GetComponent<Toggle>().isOn = false;
		}

		if (SaveData.GetInt(ResourceLoader.GetCachedString(18546)) != 1)
		{
			GameObject.Find(ResourceLoader.GetCachedString(23813)).GetComponent<Toggle>().isOn = false;
		}
		else
		{
			GameObject.Find(ResourceLoader.GetCachedString(23813)).GetComponent<Toggle>().isOn = true;
		}

		if (SaveData.GetInt(ResourceLoader.GetCachedString(18527)) != 1)
		{
			GameObject.Find(ResourceLoader.GetCachedString(23831)).GetComponent<Toggle>().isOn = true;
		}
		else
		{
			GameObject.Find(ResourceLoader.GetCachedString(23831)).GetComponent<Toggle>().isOn = false;
		}

		if (SaveData.GetInt(ResourceLoader.GetCachedString(18487)) != 1)
		{
			GameObject.Find(ResourceLoader.GetCachedString(24039)).GetComponent<Toggle>().isOn = false;
		}
		else
		{
			GameObject.Find(ResourceLoader.GetCachedString(24039)).GetComponent<Toggle>().isOn = true;
		}

		// Sets how many rows the first build shows. It uses the saved index capped at GetRows(),
		// or 4 when nothing is saved. With 60 rows, a saved 75 gives 60 and a saved 12 gives 12.
		if (nextTrackIndex != 0)
		{
			if (nextTrackIndex <= musicList.GetRows())
			{
				currentMusicIndex = nextTrackIndex;
			}
			else
			{
				currentMusicIndex = musicList.GetRows();
			}
		}
		else
		{
			currentMusicIndex = 4;
		}

		// trackItems is indexed by musicList row. musicItems is indexed by row of the second table
		// and is created only when that table has rows, which matches MusicRoutine writing to it
		// only while pendingSelection is below GetRowCount().
		trackItems = new GameObject[musicList.GetRows()];

		if (musicList.GetRowCount() > 0)
		{
			musicItems = new GameObject[musicList.GetRowCount()];
		}

		StartCoroutine(MusicRoutine(false, true));

		// The text is set only for a positive saved number; otherwise it keeps its scene value.
		if (SaveData.GetInt(ResourceLoader.GetCachedString(16802)) > 0)
		{
			GameObject.Find(ResourceLoader.GetCachedString(16816)).GetComponent<Text>().text = string.Empty + SaveData.GetInt(ResourceLoader.GetCachedString(16802));
		}

		cachedUserId = Application.internetReachability.ToString();

		// deepLinkMusicId is read half a second later, directly from PlayerPrefs rather than
		// through SaveData.
		yield return new WaitForSeconds(0.5F);

		deepLinkMusicId = PlayerPrefs.GetInt(ResourceLoader.GetCachedString(23945));
	} // Init

	/// <summary>
	/// With isRefresh false, entries 0 to currentMusicIndex-1 are built. With isRefresh true, only
	/// indices from currentMusicIndex up to nextTrackIndex-1 are built, and currentMusicIndex then
	/// advances. useFade drives the clFade progress and fade-out and restores the saved scroll
	/// position.
	/// </summary>
	IEnumerator MusicRoutine(bool isRefresh, bool useFade)
	{
		// The layout components stay on while entries are added and are switched off after a short
		// wait at the end, so the list is sized after the new children exist.
		downloadPanelGO.GetComponent<ContentSizeFitter>().enabled = true;
		downloadPanelGO.GetComponent<VerticalLayoutGroup>().enabled = true;

		int itemCount;
		if (!isRefresh)
		{
			itemCount = currentMusicIndex;
		}
		else
		{
			itemCount = nextTrackIndex;
		}

		// Only the first row whose column 8 matches sets tapCount, because the check needs
		// tapCount 0 and it then becomes 1, 2 or 3. Later calls keep that result. With
		// nextTrackIndex 10, row 8 or 10 gives 1, row 11 gives 2 and row 15 gives 3.
		for (int b = 0; b < musicList.GetRows(); b++)
		{
			if (musicList.GetCell(b, 8) == ResourceLoader.GetCachedString(20705) && tapCount == 0)
			{
				if (b - nextTrackIndex < 1)
				{
					tapCount = 1;
				}
				else if (b - nextTrackIndex == 1)
				{
					tapCount = 2;
				}
				else
				{
					tapCount = 3;
				}
				shouldRefresh = true;
				selectedCategory = b;
			}
		}

		for (int itemIndex = 0; itemIndex < itemCount; itemIndex++)
		{
			// Every tenth index waits 0.05 s and reports progress; index 20 of 80 gives 0.25. The
			// wait comes before the refresh skip below, so skipped indices still pay it.
			if (useFade && itemIndex % 10 == 0)
			{
				yield return new WaitForSeconds(0.05F);
				clFade.SetProgress(itemIndex * 1F / itemCount);
			}

			if (isRefresh && itemIndex < currentMusicIndex)
			{
				continue;
			}

			// An entry already in the scene under this name is not built again, so a repeated pass
			// does not duplicate entries.
			if (GameObject.Find(ResourceLoader.GetCachedString(23651) + itemIndex) != null)
			{
				continue;
			}

			Vector3 pos = new Vector3(0, 0, 0);

			// For tapCount 3, a featured entry for selectedCategory is inserted at the third slot.
			// Decrementing itemIndex before continue makes the loop visit index 2 again, and
			// clearing shouldRefresh makes that visit build the normal row. The featured entry is
			// dropped when the second table's first row has 1 in column 4.
			if (shouldRefresh && itemIndex == 2 && tapCount == 3)
			{
				itemIndex--;

				if (musicList.GetRowCount() > 0)
				{
					int first = 0;
					if (int.TryParse(musicList.GetCachedCell(0, 4), out first) && first == 1)
					{
						shouldRefresh = false;
					}
				}

				if (shouldRefresh)
				{
					GameObject featured = Instantiate(musObjD, new Vector3(0, 0, 0), Quaternion.identity);
					Vector3 featuredScale = featured.transform.localScale;
					featured.transform.SetParent(musObjLista.transform);
					featured.transform.localScale = featuredScale;
					featured.name = ResourceLoader.GetCachedString(30591);
					featured.transform.Find(ResourceLoader.GetCachedString(30580)).GetComponent<Text>().text = musicList.GetCell(selectedCategory, 0) + ResourceLoader.GetCachedString(17676) + musicList.GetCell(selectedCategory, 1);
					StartCoroutine(ShowMessageRoutine(ResourceLoader.GetCachedString(30591), musicList.GetCell(selectedCategory, 4), false, string.Empty));
					// SearchFilterRoutine shows or hides this slot separately when tapCount is 3.
					trackItems[selectedCategory] = featured;
					BindItemClick(featured, selectedCategory);
				}
				shouldRefresh = false;
				continue;
			}

			isConfigOpen = false;
			// && binds tighter than ||. The alternate template is used when column 8 matches the
			// first string, or matches the second string while tapCount is 1.
			if (musicList.GetCell(itemIndex, 8) == ResourceLoader.GetCachedString(19206) || musicList.GetCell(itemIndex, 8) == ResourceLoader.GetCachedString(20705) && tapCount == 1)
			{
				isConfigOpen = true;
			}

			GameObject item;
			if (!isConfigOpen)
			{
				item = Instantiate(musObj, new Vector3(0, 0, 0), Quaternion.identity);
				item.transform.Find(ResourceLoader.GetCachedString(30542)).GetComponent<Text>().text = musicList.GetCell(itemIndex, 0);
				item.transform.Find(ResourceLoader.GetCachedString(30580)).GetComponent<Text>().text = musicList.GetCell(itemIndex, 1);
				item.name = ResourceLoader.GetCachedString(23651) + itemIndex;
			}
			else
			{
				item = Instantiate(musObjD, new Vector3(0, 0, 0), Quaternion.identity);
				item.transform.Find(ResourceLoader.GetCachedString(30580)).GetComponent<Text>().text = musicList.GetCell(itemIndex, 0) + ResourceLoader.GetCachedString(17676) + musicList.GetCell(itemIndex, 1);
				item.name = ResourceLoader.GetCachedString(23651) + itemIndex;
				StartCoroutine(ShowMessageRoutine(ResourceLoader.GetCachedString(23651) + itemIndex, musicList.GetCell(itemIndex, 4), false, string.Empty));
			}

			BindItemClick(item, itemIndex);

			Vector3 scale = item.transform.localScale;
			item.transform.SetParent(musObjLista.transform);
			item.transform.localScale = scale;
			item.transform.localPosition = pos;
			trackItems[itemIndex] = item;

			// The entry is hidden when column 7 matches, permissionState is 2, and column 9 is
			// empty or filterMode is 2. SearchFilterRoutine tests the exact negation of this, so
			// both must change together.
			if (musicList.GetCell(itemIndex, 7) == ResourceLoader.GetCachedString(20705) && permissionState == 2 && (musicList.GetCell(itemIndex, 9) == string.Empty || filterMode == 2))
			{
				trackItems[itemIndex].SetActive(false);
			}

			if (!isConfigOpen)
			{
				// When userToken is empty or differs from userSecret, counts are read from
				// SaveData and each non-zero one is copied into ErrorLogger. Otherwise the
				// ErrorLogger value is shown directly. The key joins a fixed prefix, column 5 and
				// difficulty.
				if (userToken == string.Empty || userToken != userSecret)
				{
					int plays = SaveData.GetInt(ResourceLoader.GetCachedString(17664) + musicList.GetCell(itemIndex, 5) + difficulty);
					if (plays != 0)
					{
						ErrorLogger.SetInt(ResourceLoader.GetCachedString(17664) + musicList.GetCell(itemIndex, 5) + difficulty, plays);
					}

					// This runs only on the pass that builds the final index. If that index was
					// skipped by an earlier continue, nothing is written or saved in this call.
					if (itemIndex + 1 == itemCount)
					{
						if (userToken != string.Empty)
						{
							ErrorLogger.SetString(ResourceLoader.GetCachedString(21440) + difficulty, userToken);
						}
						else
						{
							SaveData.SetString(ResourceLoader.GetCachedString(21440) + difficulty, ResourceLoader.GetCachedString(19206));
							ErrorLogger.SetString(ResourceLoader.GetCachedString(21440) + difficulty, ResourceLoader.GetCachedString(19206));
						}
						ErrorLogger.Save();
					}

					item.transform.Find(ResourceLoader.GetCachedString(30555)).GetComponent<Text>().text = string.Empty + plays;
				}
				else
				{
					item.transform.Find(ResourceLoader.GetCachedString(30555)).GetComponent<Text>().text = string.Empty + ErrorLogger.GetInt(ResourceLoader.GetCachedString(17664) + musicList.GetCell(itemIndex, 5) + difficulty);
				}

				bool skipItem = false;
				string cachedFile = string.Empty;

				// For rows with the column 7 marker, the extra button is enabled only when three
				// things exist: a folder named from columns 0 and 1 under persistentDirPath, a
				// fixed file inside it, and a file named by a hash of column 5 under
				// Application.persistentDataPath. A missing folder is created when cacheEnabled is
				// set, but it still counts as missing this time.
				if (musicList.GetCell(itemIndex, 7) == ResourceLoader.GetCachedString(20705))
				{
					cacheDirPath = musicList.GetCell(itemIndex, 0) + ResourceLoader.GetCachedString(17676) + musicList.GetCell(itemIndex, 1);
					cacheDirPath = cacheDirPath.Replace(ResourceLoader.GetCachedString(26420), string.Empty);
					cacheDirPath = cacheDirPath.Replace(ResourceLoader.GetCachedString(19201), ResourceLoader.GetCachedString(19203));

					if (!Directory.Exists(persistentDirPath + ResourceLoader.GetCachedString(26422) + cacheDirPath))
					{
						if (cacheEnabled)
						{
							Directory.CreateDirectory(persistentDirPath + ResourceLoader.GetCachedString(26422) + cacheDirPath);
						}
						skipItem = true;
					}
					else if (!File.Exists(persistentDirPath + ResourceLoader.GetCachedString(26422) + cacheDirPath + ResourceLoader.GetCachedString(25901)))
					{
						skipItem = true;
					}
					else
					{
						cachedFile = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + musicList.GetCell(itemIndex, 5) + ResourceLoader.GetCachedString(30547));
						if (!File.Exists(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + cachedFile + ResourceLoader.GetCachedString(16449)))
						{
							skipItem = true;
						}
					}
				}

				if (musicList.GetCell(itemIndex, 7) == ResourceLoader.GetCachedString(20705) && !skipItem)
				{
					item.transform.Find(ResourceLoader.GetCachedString(23637)).GetComponent<Button>().interactable = true;
					BindItemAltClick(item, itemIndex);
				}
			}
			else if (userToken == string.Empty || userToken != userSecret)
			{
				// Entries from the alternate template show no count, but they run the same
				// SaveData-to-ErrorLogger copy and final Save.
				int plays = SaveData.GetInt(ResourceLoader.GetCachedString(17664) + musicList.GetCell(itemIndex, 5) + difficulty);
				if (plays != 0)
				{
					ErrorLogger.SetInt(ResourceLoader.GetCachedString(17664) + musicList.GetCell(itemIndex, 5) + difficulty, plays);
				}

				if (itemIndex + 1 == itemCount)
				{
					if (userToken != string.Empty)
					{
						ErrorLogger.SetString(ResourceLoader.GetCachedString(21440) + difficulty, userToken);
					}
					else
					{
						SaveData.SetString(ResourceLoader.GetCachedString(21440) + difficulty, ResourceLoader.GetCachedString(19206));
						ErrorLogger.SetString(ResourceLoader.GetCachedString(21440) + difficulty, ResourceLoader.GetCachedString(19206));
					}
					ErrorLogger.Save();
				}
			}

			// lastLoginBinary adds the ErrorLogger count of every index built in this pass and is
			// not reset here, so repeated calls keep adding to it.
			lastLoginBinary += ErrorLogger.GetInt(ResourceLoader.GetCachedString(17664) + musicList.GetCell(itemIndex, 5) + difficulty);

			// pendingSelection walks the second table across passes, and at most one of its rows
			// is inserted per built entry. A row goes in after the entry whose index equals its
			// column 4, or right away when column 4 is -1. Row 0 with -1 also sets pendingSection
			// to 2 when tapCount is 3, and to 1 otherwise.
			if (pendingSelection < musicList.GetRowCount())
			{
				int position = 0;
				if (int.TryParse(musicList.GetCachedCell(pendingSelection, 4), out position))
				{
					if (pendingSelection == 0 && position == -1)
					{
						if (tapCount == 3)
						{
							pendingSection = 2;
						}
						else
						{
							pendingSection = 1;
						}
					}

					if (itemIndex == position || position == -1)
					{
						item = Instantiate(musObjD, new Vector3(0, 0, 0), Quaternion.identity);
						scale = item.transform.localScale;
						item.transform.SetParent(musObjLista.transform);
						item.transform.localScale = scale;
						item.name = ResourceLoader.GetCachedString(30470) + pendingSelection;
						item.transform.Find(ResourceLoader.GetCachedString(30580)).GetComponent<Text>().text = musicList.GetCachedCell(pendingSelection, 0);
						StartCoroutine(ShowMessageRoutine(ResourceLoader.GetCachedString(30470) + pendingSelection, musicList.GetCachedCell(pendingSelection, 3), true, musicList.GetCachedCell(pendingSelection, 1)));
						musicItems[pendingSelection] = item;
						BindItemInfoClick(item, pendingSelection);
						pendingSelection++;
					}
				}
			}
		}

		// The named object is moved to sibling index 5 or to the end, and pendingSection is
		// cleared so later passes skip this unless it is set again.
		if (pendingSection != 0 && GameObject.Find(ResourceLoader.GetCachedString(30494)) != null)
		{
			if (pendingSection == 1)
			{
				GameObject.Find(ResourceLoader.GetCachedString(30494)).GetComponent<RectTransform>().SetSiblingIndex(5);
			}
			else
			{
				GameObject.Find(ResourceLoader.GetCachedString(30494)).GetComponent<RectTransform>().SetAsLastSibling();
			}
			pendingSection = 0;
		}

		// The refresh moves the marker strip. The old strip under trackItems[previewIndex] is
		// destroyed and a new one is attached to the last entry, so raising nextTrackIndex to 12
		// puts it on entry 11. A previewIndex of 0 means there is no strip to remove.
		if (isRefresh)
		{
			currentMusicIndex = nextTrackIndex;

			if (previewIndex != 0 && trackItems[previewIndex].transform.Find(ResourceLoader.GetCachedString(30697)) != null)
			{
				Destroy(trackItems[previewIndex].transform.Find(ResourceLoader.GetCachedString(30697)).gameObject);
			}

			previewIndex = currentMusicIndex - 1;

			GameObject strip = Instantiate(musFaixa);
			strip.name = ResourceLoader.GetCachedString(30697);
			Vector3 stripScale = strip.transform.localScale;
			strip.transform.SetParent(trackItems[previewIndex].transform);
			strip.transform.localScale = stripScale;
			strip.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(240f, 1f, 0f);
		}

		// listLayoutGO is moved after the new entries before the playlist layout is recomputed.
		listLayoutGO.GetComponent<RectTransform>().SetAsLastSibling();
		RefreshPlaylistLayout();
		hasNewData = true;

		if (useFade)
		{
			clFade.ShowFadeOut();
		}

		yield return new WaitForSeconds(0.1F);

		downloadPanelGO.GetComponent<ContentSizeFitter>().enabled = false;
		downloadPanelGO.GetComponent<VerticalLayoutGroup>().enabled = false;

		// The saved scroll value defaults to 1, the top. A smaller saved value is applied, and
		// only on a faded build.
		if (useFade && PlayerPrefs.GetFloat(ResourceLoader.GetCachedString(22722), 1f) < 1f)
		{
			scrollRect.verticalNormalizedPosition = PlayerPrefs.GetFloat(ResourceLoader.GetCachedString(22722));
		}
	}

	/// <summary>
	/// Filters the entries MusicRoutine built with a case-insensitive substring match on columns 0
	/// and 1; an empty string shows every eligible entry. Entries 0 to currentMusicIndex-1 must
	/// already exist in trackItems.
	/// </summary>
	IEnumerator SearchFilterRoutine(string searchText)
	{
		downloadPanelGO.GetComponent<ContentSizeFitter>().enabled = true;
		downloadPanelGO.GetComponent<VerticalLayoutGroup>().enabled = true;

		bool hasMatches = false;

		for (int b = 0; b < currentMusicIndex; b++)
		{
			// This is the negation of MusicRoutine's hide rule, so entries hidden there stay
			// hidden whatever text is searched.
			if (musicList.GetCell(b, 7) != ResourceLoader.GetCachedString(20705) || permissionState != 2 || musicList.GetCell(b, 9) != string.Empty && filterMode != 2)
			{
				if (searchText != string.Empty)
				{
					if (musicList.GetCell(b, 0).IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) != -1 || musicList.GetCell(b, 1).IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						trackItems[b].SetActive(true);
						hasMatches = true;
					}
					else
					{
						trackItems[b].SetActive(false);
					}
				}
				else
				{
					trackItems[b].SetActive(true);
					hasMatches = true;
				}
			}
			else
			{
				trackItems[b].SetActive(false);
			}
		}

		// With tapCount 3, the featured slot is matched separately, or simply shown again when the
		// search is empty.
		if (searchText != string.Empty && tapCount == 3 && trackItems[selectedCategory] != null)
		{
			if (musicList.GetCell(selectedCategory, 0).IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) != -1 || musicList.GetCell(selectedCategory, 1).IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) != -1)
			{
				trackItems[selectedCategory].SetActive(true);
				hasMatches = true;
			}
			else
			{
				trackItems[selectedCategory].SetActive(false);
			}
		}
		else if (tapCount == 3 && trackItems[selectedCategory] != null)
		{
			trackItems[selectedCategory].SetActive(true);
		}

		// The heading and no-match message are chosen by languageCode, and the results panel
		// replaces listLayoutGO while a search is active.
		if (searchText != string.Empty)
		{
			searchResultsGO.SetActive(true);
			searchResultsGO.transform.Find(ResourceLoader.GetCachedString(30703)).GetComponent<Text>().text = ResourceLoader.GetCachedString(30713) + searchText;
			if (languageCode == ResourceLoader.GetCachedString(16666))
			{
				searchResultsGO.transform.Find(ResourceLoader.GetCachedString(30703)).GetComponent<Text>().text = ResourceLoader.GetCachedString(30710) + searchText;
			}
			listLayoutGO.SetActive(false);

			if (!hasMatches)
			{
				searchResultsGO.transform.Find(ResourceLoader.GetCachedString(30662)).GetComponent<Text>().text = ResourceLoader.GetCachedString(30676);
				if (languageCode == ResourceLoader.GetCachedString(17779))
				{
					searchResultsGO.transform.Find(ResourceLoader.GetCachedString(30662)).GetComponent<Text>().text = ResourceLoader.GetCachedString(30643);
				}
				else if (languageCode == ResourceLoader.GetCachedString(16666))
				{
					searchResultsGO.transform.Find(ResourceLoader.GetCachedString(30662)).GetComponent<Text>().text = ResourceLoader.GetCachedString(30622);
				}
			}
			else
			{
				searchResultsGO.transform.Find(ResourceLoader.GetCachedString(30662)).GetComponent<Text>().text = string.Empty;
			}
		}
		else
		{
			searchResultsGO.SetActive(false);
			listLayoutGO.SetActive(true);
		}

		// The layout is refreshed only when the list is visible, which happens once the search is
		// cleared.
		if (listLayoutGO.activeSelf)
		{
			RefreshPlaylistLayout();
		}

		// As in MusicRoutine, the layout components stay on briefly and are then disabled.
		yield return new WaitForSeconds(0.2F);

		downloadPanelGO.GetComponent<ContentSizeFitter>().enabled = false;
		downloadPanelGO.GetComponent<VerticalLayoutGroup>().enabled = false;
	}
} // MenuMus
