/*
 * Starts a chosen song from the menu. It checks whether the song's data file exists under
 * persistent storage and starts a download coroutine when it is missing; otherwise it copies the
 * selected music list row into saved settings and then either loads a level or opens the rank
 * panel. LoadSongData is the central step: it finds the cached chart folder, shows an error
 * message when the folder has no chart, and can read a chart name and two float values from a rank
 * file. The play, back, reward and ad buttons share the actionHandled flag: once it is set,
 * further clicks on them only play the click sound. Ad results return through OnAdResult and are
 * routed by placement string. The Facebook invite flow forces portrait and restores landscape in
 * its callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public partial class MenuMus : MonoBehaviour
{
	/// <summary>
	/// Hashes a name for the song and checks whether that file exists. Modes 1 and 4 use the bare
	/// prefix plus index, and mode 2 adds a suffix. A missing file starts a download with the same
	/// mode as its category. An existing file opens the rank panel for modes 1 and 4, or goes on to
	/// LoadSongData for mode 2. Any other mode does nothing.
	/// </summary>
	private void EnsureSongFile(int songIndex, int mode)
	{
		string fileName;
		if (mode == 1 || mode == 4)
		{
			// The file name goes through SaveData.HashKey before the path is built; DeleteCachedSong
			// builds the same path, so both must keep this form.
			fileName = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songIndex);
			if (!File.Exists(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + fileName + ResourceLoader.GetCachedString(16449)))
			{
				StartCoroutine(DownloadSongRoutine(songIndex, mode));
			}
			else
			{
				ShowRankPanel();
			}
		}
		else if (mode == 2)
		{
			// The suffix gives mode 2 a different file from modes 1 and 4 for the same index.
			// LoadSongData checks this same suffixed form for its preview file.
			fileName = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songIndex + ResourceLoader.GetCachedString(17668));
			if (!File.Exists(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + fileName + ResourceLoader.GetCachedString(16449)))
			{
				StartCoroutine(DownloadSongRoutine(songIndex, mode));
			}
			else
			{
				LoadSongData(false, false);
			}
		}
	}

	private IEnumerator IdleRoutine()
	{
		return ButtonEnableRoutine();
	}

	private IEnumerator DownloadStateRoutine(int mode)
	{
		return PermissionStateRoutine(mode);
	}

	private IEnumerator DelayedCloseRoutine(bool skipReset)
	{
		return MessageBoxCloseRoutine(skipReset);
	}

	/// <summary>
	/// DownloadAssetsRoutine takes its arguments in the other order, category first. Callers here
	/// pass the mode as the category.
	/// </summary>
	private IEnumerator DownloadSongRoutine(int itemId, int category)
	{
		return DownloadAssetsRoutine(category, itemId);
	}

	/// <summary>
	/// Only states 1 and 2 pick a message. Any other state writes the empty string, which clears
	/// the status Text.
	/// </summary>
	private void SetStatusText(int state)
	{
		string text = string.Empty;
		// Each state has a default string, which is replaced when languageCode matches one of two
		// cached codes.
		if (state == 1)
		{
			text = ResourceLoader.GetCachedString(25043);
			if (languageCode == ResourceLoader.GetCachedString(17779))
			{
				text = ResourceLoader.GetCachedString(24681);
			}
			else if (languageCode == ResourceLoader.GetCachedString(16666))
			{
				text = ResourceLoader.GetCachedString(24622);
			}
		}
		else if (state == 2)
		{
			text = ResourceLoader.GetCachedString(24804);
			if (languageCode == ResourceLoader.GetCachedString(17779))
			{
				text = ResourceLoader.GetCachedString(24745);
			}
			else if (languageCode == ResourceLoader.GetCachedString(16666))
			{
				text = ResourceLoader.GetCachedString(24727);
			}
		}
		GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = text;
	}

	/// <summary>
	/// Copies cells 5, 7 and 6 of row currentIndex into saved ints and the row's cell 4 into
	/// PlayerPrefs. Any of those three cells that is not an integer under numberFormat throws
	/// before anything else happens. Rows whose cell 7 differs from one cached string stop after
	/// this step.
	/// </summary>
	private void LoadSongData(bool silent, bool forceDefault)
	{
		SaveData.SetInt(ResourceLoader.GetCachedString(20179), int.Parse(musicList.GetCell(currentIndex, 5), numberFormat));
		SaveData.SetInt(ResourceLoader.GetCachedString(17520), int.Parse(musicList.GetCell(currentIndex, 7), numberFormat));
		SaveData.SetInt(ResourceLoader.GetCachedString(19975), int.Parse(musicList.GetCell(currentIndex, 6), numberFormat));
		// Both floats are reset to zero here so a song without a rank file starts from zero. The
		// rank file branch near the end overwrites them.
		SaveData.SetFloat(ResourceLoader.GetCachedString(19985), 0f);
		SaveData.SetFloat(ResourceLoader.GetCachedString(23677), 0f);
		PlayerPrefs.SetString(ResourceLoader.GetCachedString(26430), musicList.GetCell(currentIndex, 4));
		if (musicList.GetCell(currentIndex, 7) != ResourceLoader.GetCachedString(20705))
		{
			return;
		}
		// The folder name is cell 0, a separator and cell 1, followed by one removal and one
		// replacement of cached substrings. The same cacheDirPath is later stored as part of the
		// chart path.
		cacheDirPath = musicList.GetCell(currentIndex, 0) + ResourceLoader.GetCachedString(17676) + musicList.GetCell(currentIndex, 1);
		cacheDirPath = cacheDirPath.Replace(ResourceLoader.GetCachedString(26420), string.Empty);
		cacheDirPath = cacheDirPath.Replace(ResourceLoader.GetCachedString(19201), ResourceLoader.GetCachedString(19203));
		string songFolder = persistentDirPath + ResourceLoader.GetCachedString(26422) + cacheDirPath;
		// With cacheEnabled false the folder is neither created nor scanned, so the song always
		// takes the no chart branch below.
		if (!Directory.Exists(songFolder) && cacheEnabled)
		{
			Directory.CreateDirectory(songFolder);
		}
		string[] files;
		if (cacheEnabled)
		{
			files = Directory.GetFiles(songFolder + ResourceLoader.GetCachedString(19201), ResourceLoader.GetCachedString(26397));
		}
		else
		{
			files = new string[0];
		}
		// No chart file was found. Only the online case with filterMode not 2 and a non-empty cell
		// 9 avoids an error message: it sets isMpReady, overrides the int stored from cell 7 with
		// 3, and opens the rank panel.
		if (files.Length == 0)
		{
			string message = null;
			if (filterMode != 2 && musicList.GetCell(currentIndex, 9) != string.Empty)
			{
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					message = ResourceLoader.GetCachedString(26387);
					if (languageCode == ResourceLoader.GetCachedString(17779))
					{
						message = ResourceLoader.GetCachedString(26507);
					}
					else if (languageCode == ResourceLoader.GetCachedString(16666))
					{
						message = ResourceLoader.GetCachedString(26145);
					}
				}
				else
				{
					// SaveSettings later sees isMpReady and stores cells 9 to 16 of the row
					// instead of cell 7.
					isMpReady = true;
					SaveData.SetInt(ResourceLoader.GetCachedString(17520), 3);
					ShowRankPanel();
				}
			}
			else
			{
				message = ResourceLoader.GetCachedString(26316);
				if (languageCode == ResourceLoader.GetCachedString(17779))
				{
					message = ResourceLoader.GetCachedString(26291);
				}
				else if (languageCode == ResourceLoader.GetCachedString(16666))
				{
					message = ResourceLoader.GetCachedString(25979);
				}
			}
			// message stays null only in the online case above, so the panel update runs just for
			// the two error cases.
			if (message != null)
			{
				GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = message;
				// Setting x scale to 0 hides that object horizontally while keeping its y and z.
				GameObject.Find(ResourceLoader.GetCachedString(25131)).transform.localScale = new Vector3(0f, 1f, 1f);
				GameObject.Find(ResourceLoader.GetCachedString(24088)).GetComponent<Button>().interactable = true;
				// silent leaves the music panel closed. The message text and the first button are
				// still updated.
				if (!silent)
				{
					if (languageCode == ResourceLoader.GetCachedString(16666))
					{
						GameObject.Find(ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25179);
					}
					else
					{
						GameObject.Find(ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25168);
					}
					musPanel.transform.localScale = new Vector3(1f, 1f, 1f);
					GameObject.Find(ResourceLoader.GetCachedString(25120)).GetComponent<Animator>().Play("pauseEsc");
					GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Animator>().Play("sairShow");
					GameObject.Find(ResourceLoader.GetCachedString(24079)).GetComponent<Button>().interactable = true;
				}
			}
			return;
		}
		// Even with a chart present, the suffixed file for cell 5 must exist. If it does not, a
		// mode 2 download starts, and EnsureSongFile's mode 2 path comes back to this method when
		// called again.
		string previewName = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + musicList.GetCell(currentIndex, 5) + ResourceLoader.GetCachedString(17668));
		if (!File.Exists(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + previewName + ResourceLoader.GetCachedString(16449)))
		{
			StartCoroutine(DownloadSongRoutine(int.Parse(musicList.GetCell(currentIndex, 5), numberFormat), 2));
			if (autoOpenNext)
			{
				ToggleOptionPanel(currentIndex, true);
			}
			return;
		}
		// Only the first file returned by the search is used as the chart.
		string chartName = Path.GetFileName(files[0]);
		string rankFile = songFolder + ResourceLoader.GetCachedString(25901);
		// Without a rank file, or with forceDefault, the chart name gets two cached substring
		// replacements. The path and folder are stored and the level loads directly, skipping the
		// rank panel, with both floats left at zero.
		if (!File.Exists(rankFile) || forceDefault)
		{
			if (chartName.Contains(ResourceLoader.GetCachedString(25895)))
			{
				chartName = chartName.Replace(ResourceLoader.GetCachedString(25895), ResourceLoader.GetCachedString(25913));
			}
			if (chartName.Contains(ResourceLoader.GetCachedString(25917)))
			{
				chartName = chartName.Replace(ResourceLoader.GetCachedString(25917), ResourceLoader.GetCachedString(25919));
			}
			SaveData.SetString(ResourceLoader.GetCachedString(25907), cacheDirPath + ResourceLoader.GetCachedString(19201) + chartName);
			SaveData.SetString(ResourceLoader.GetCachedString(25867), chartName);
			SaveData.SetString(ResourceLoader.GetCachedString(25863), cacheDirPath);
			clFade.BeginLoadLevel(ResourceLoader.GetCachedString(17808));
			return;
		}
		string content = File.ReadAllText(rankFile);
		// The rank file is split into lines on the first character of a cached string. The same
		// string is also one of the substrings replaced in the chart name above.
		string[] lines = content.Split(new char[] { ResourceLoader.GetCachedString(25895)[0] });
		float firstValue = 0f;
		float secondValue = 0f;
		string savedName = string.Empty;
		for (int i = 0; i < lines.Length; i++)
		{
			// Each line is split into key and value on the first character of another cached
			// string. A matched key must be followed by a value, because parts[1] is read once the
			// key matches. Repeated keys overwrite, so the last one wins. For example, a line with
			// the first key and value 0.25 sets firstValue to 0.25.
			string[] parts = lines[i].Split(new char[] { ResourceLoader.GetCachedString(25877)[0] });
			if (parts[0] == ResourceLoader.GetCachedString(25879))
			{
				firstValue = float.Parse(parts[1], numberFormat);
			}
			if (parts[0] == ResourceLoader.GetCachedString(26090))
			{
				secondValue = float.Parse(parts[1], numberFormat);
			}
			if (parts[0] == ResourceLoader.GetCachedString(26080))
			{
				savedName = parts[1];
			}
		}
		// A saved name replaces the chart name only when it is non-empty and different from it.
		if (savedName != chartName && savedName != string.Empty)
		{
			chartName = savedName;
		}
		SaveData.SetString(ResourceLoader.GetCachedString(25907), cacheDirPath + ResourceLoader.GetCachedString(19201) + chartName);
		SaveData.SetFloat(ResourceLoader.GetCachedString(19985), firstValue);
		SaveData.SetFloat(ResourceLoader.GetCachedString(23677), secondValue);
		ShowRankPanel();
	}

	/// <summary>
	/// Forwards to ImageLoadRoutine with the arguments reordered, folder name first and url last.
	/// </summary>
	private IEnumerator ShowMessageRoutine(string url, string fileName, bool useAltSource = false, string folderName = "")
	{
		return ImageLoadRoutine(folderName, fileName, useAltSource, url);
	}

	/// <summary>
	/// clickSoundPlayed makes the sound and the close routine run once. Later calls do nothing
	/// while the flag stays true.
	/// </summary>
	private void PlayCloseSound()
	{
		if (!clickSoundPlayed)
		{
			audioSrc.GetComponent<AudioSource>().Play();
			clickSoundPlayed = (true);
			StartCoroutine(DelayedCloseRoutine(false));
		}
	}

	/// <summary>
	/// When an ad is ready, the counter at the first key goes up by 5 and the second counter by 1
	/// before the ad is shown. For example, 7 becomes 12. The close routine starts whether or not
	/// an ad was ready.
	/// </summary>
	private void RewardCoinsClick()
	{
		audioSrc.GetComponent<AudioSource>().Play();
		bool flag = (adController.IsAdReady());
		if (flag)
		{
			int num = (SaveData.GetInt(ResourceLoader.GetCachedString(16802)));
			int num2 = (SaveData.GetInt(ResourceLoader.GetCachedString(16824)));
			SaveData.SetInt(ResourceLoader.GetCachedString(16802), num + 5);
			SaveData.SetInt(ResourceLoader.GetCachedString(16824), num2 + 1);
			GameObject.Find(ResourceLoader.GetCachedString(16816)).GetComponent<Text>().text = (string.Empty + SaveData.GetInt(ResourceLoader.GetCachedString(16802)));
			adPending = (false);
			adRewarded = (false);
			// The ad's placement is the counter's own key string, and OnAdResult receives it as
			// the placement argument.
			adController.ShowAd(new AdController.AdCompletionCallback(OnAdResult), ResourceLoader.GetCachedString(16802));
		}
		StartCoroutine(DelayedCloseRoutine(false));
	}

	private void ShareResultClick()
	{
		audioSrc.GetComponent<AudioSource>().Play();
		// The notice text is cached strings joined with lastSentName, languageCode and cell 5 of
		// the current row.
		ShowNotice(ResourceLoader.GetCachedString(26087) + lastSentName + ResourceLoader.GetCachedString(26098) + languageCode + ResourceLoader.GetCachedString(26061) + musicList.GetCell(currentIndex, 5) + ResourceLoader.GetCachedString(26051));
		StartCoroutine(DelayedCloseRoutine(false));
	}

	private void PlayClickSound()
	{
		audioSrc.GetComponent<AudioSource>().Play();
	}

	/// <summary>
	/// currentIndex of -1 shows the general ranking: menuState becomes 2, and pageIndex is reset
	/// only when menuState was not already 2. Any other index shows the selected song's ranking,
	/// with its title and artist cells and a scene change keyed by cell 5.
	/// </summary>
	private void ShowRankPanel()
	{
		if (currentIndex == -1)
		{
			if (menuState != 2)
			{
				pageIndex = (0);
			}
			menuState = (2);
			GameObject.Find(ResourceLoader.GetCachedString(24470)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(19871));
			GameObject.Find(ResourceLoader.GetCachedString(24162)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(21451));
			string text = (ResourceLoader.GetCachedString(26019));
			string text2 = (ResourceLoader.GetCachedString(26042));
			if (languageCode == ResourceLoader.GetCachedString(17779))
			{
				text2 = (ResourceLoader.GetCachedString(25992));
			}
			else if (languageCode == ResourceLoader.GetCachedString(16666))
			{
				text2 = (ResourceLoader.GetCachedString(26008));
			}
			else if (languageCode == "PT")
			{
				text2 = (ResourceLoader.GetCachedString(26042));
			}
			// If difficulty matches none of the three cached values, the default text set above is
			// kept.
			if (difficulty == ResourceLoader.GetCachedString(18944))
			{
				if (languageCode == ResourceLoader.GetCachedString(17779))
				{
					text = (ResourceLoader.GetCachedString(26019));
				}
				else if (languageCode == ResourceLoader.GetCachedString(16666))
				{
					text = (ResourceLoader.GetCachedString(26007));
				}
				else if (languageCode == "PT")
				{
					text = (ResourceLoader.GetCachedString(26019));
				}
			}
			else if (difficulty == ResourceLoader.GetCachedString(18946))
			{
				if (languageCode == ResourceLoader.GetCachedString(17779))
				{
					text = (ResourceLoader.GetCachedString(25706));
				}
				else if (languageCode == ResourceLoader.GetCachedString(16666))
				{
					text = (ResourceLoader.GetCachedString(25696));
				}
				else if (languageCode == "PT")
				{
					text = (ResourceLoader.GetCachedString(25721));
				}
			}
			else if (difficulty == ResourceLoader.GetCachedString(17805))
			{
				if (languageCode == ResourceLoader.GetCachedString(17779))
				{
					text = (ResourceLoader.GetCachedString(25726));
				}
				else if (languageCode == ResourceLoader.GetCachedString(16666))
				{
					text = (ResourceLoader.GetCachedString(25719));
				}
				else if (languageCode == "PT")
				{
					text = (ResourceLoader.GetCachedString(25726));
				}
			}
			rankContainer.SetActive(true);
			GameObject.Find(ResourceLoader.GetCachedString(25674)).GetComponent<Text>().text = text;
			GameObject.Find(ResourceLoader.GetCachedString(25669)).GetComponent<Text>().text = text2;
			rankPainelGO.transform.localScale = (new Vector3(1f, 1f, 1f));
			rankPainelGO.GetComponent<Animator>().Play(ResourceLoader.GetCachedString(23939));
			GameObject.Find(ResourceLoader.GetCachedString(24524)).GetComponent<Animator>().Play("configShow");
			isRankShowing = (true);
			isRankOpen = (true);
			// This branch passes a fixed cached asset name to the scene change instead of a row
			// cell.
			StartCoroutine(SceneChangeRoutine(ResourceLoader.GetCachedString(19004), false, true));
		}
		else
		{
			// Leaving the general view resets both pageIndex and menuState. Otherwise pageIndex is
			// kept only when it equals maxPageIndex. For example, with maxPageIndex 3, a pageIndex
			// of 3 stays and a pageIndex of 1 becomes 0.
			if (menuState == 2)
			{
				pageIndex = (0);
				menuState = (0);
			}
			if (pageIndex != maxPageIndex)
			{
				pageIndex = (0);
			}
			rankContainer.SetActive(false);
			string text3 = (musicList.GetCell(currentIndex, 5));
			ErrorLogger.GetInt(ResourceLoader.GetCachedString(17664) + text3 + difficulty);
			GameObject.Find(ResourceLoader.GetCachedString(24470)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(21451));
			GameObject.Find(ResourceLoader.GetCachedString(24162)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(19871));
			rankPainelGO.transform.localScale = (new Vector3(1f, 1f, 1f));
			rankPainelGO.GetComponent<Animator>().Play(ResourceLoader.GetCachedString(23939));
			GameObject.Find(ResourceLoader.GetCachedString(24524)).GetComponent<Animator>().Play("configShow");
			GameObject.Find(ResourceLoader.GetCachedString(26073)).GetComponent<Text>().text = (musicList.GetCell(currentIndex, 0));
			GameObject.Find(ResourceLoader.GetCachedString(26069)).GetComponent<Text>().text = (musicList.GetCell(currentIndex, 1));
			isRankShowing = (true);
			isRankOpen = (true);
			// The close routine gets true here. The callers in this file that close after a click
			// pass false.
			StartCoroutine(DelayedCloseRoutine(true));
			StartCoroutine(SceneChangeRoutine(text3, false, true));
		}
	}

	/// <summary>
	/// Passes assetName and isDone on to loadRank.
	/// </summary>
	private IEnumerator SceneChangeRoutine(string assetName, bool isDone, bool showRank)
	{
		return loadRank(assetName, isDone);
	}

	/// <summary>
	/// Returns a RankPhotoLoader object as the coroutine itself, so StartCoroutine drives it. owner
	/// gives it access back into this component.
	/// </summary>
	private IEnumerator LoadRankPhotoRoutine(string photoId, string cachePrefix, int rankIndex, string rankGroup, bool isCurrentPlayer)
	{
		RankPhotoLoader routine = new RankPhotoLoader();
		routine.photoId = photoId;
		routine.isCurrentPlayer = isCurrentPlayer;
		routine.cachePrefix = cachePrefix;
		routine.rankIndex = rankIndex;
		routine.rankGroup = rankGroup;
		routine.owner = this;
		return routine;
	}

	private IEnumerator WaitRoutine()
	{
		AnimateTitleRoutine routine = new AnimateTitleRoutine();
		routine.owner = this;
		return routine;
	}

	private IEnumerator CreateStarShortageRoutine()
	{
		StarShortageRoutine routine = new StarShortageRoutine();
		routine.owner = this;
		return routine;
	}

	/// <summary>
	/// Stores the list scroll position before leaving the scene. While search is open it stores 1,
	/// which is the top of a ScrollRect's normalized range. It then copies row cells into saved
	/// settings and loads the level. Each parsed cell must be numeric under numberFormat, or the
	/// parse throws before isLeavingScene is set and the level load starts.
	/// </summary>
	private void SaveSettings()
	{
		if (isSearchOpen)
		{
			PlayerPrefs.SetFloat(ResourceLoader.GetCachedString(22722), 1f);
		}
		else
		{
			PlayerPrefs.SetFloat(ResourceLoader.GetCachedString(22722), scrollRect.verticalNormalizedPosition);
		}
		SaveData.SetInt(ResourceLoader.GetCachedString(20179), int.Parse(musicList.GetCell(currentIndex, 5), (IFormatProvider)numberFormat));
		// The multiplayer path stores 3 in place of cell 7 and saves cells 9 to 16. Cells 10, 12,
		// 14 and 16 are stored as floats and cells 11 and 15 as ints.
		if (!isMpReady)
		{
			SaveData.SetInt(ResourceLoader.GetCachedString(17520), int.Parse(musicList.GetCell(currentIndex, 7), (IFormatProvider)numberFormat));
		}
		else
		{
			SaveData.SetInt(ResourceLoader.GetCachedString(17520), 3);
			SaveData.SetString(ResourceLoader.GetCachedString(25682), musicList.GetCell(currentIndex, 9));
			SaveData.SetFloat(ResourceLoader.GetCachedString(25644), float.Parse(musicList.GetCell(currentIndex, 10), (IFormatProvider)numberFormat));
			SaveData.SetInt(ResourceLoader.GetCachedString(25657), int.Parse(musicList.GetCell(currentIndex, 11), (IFormatProvider)numberFormat));
			SaveData.SetFloat(ResourceLoader.GetCachedString(25651), float.Parse(musicList.GetCell(currentIndex, 12), (IFormatProvider)numberFormat));
			SaveData.SetString(ResourceLoader.GetCachedString(25613), musicList.GetCell(currentIndex, 13));
			SaveData.SetFloat(ResourceLoader.GetCachedString(25606), float.Parse(musicList.GetCell(currentIndex, 14), (IFormatProvider)numberFormat));
			SaveData.SetInt(ResourceLoader.GetCachedString(25618), int.Parse(musicList.GetCell(currentIndex, 15), (IFormatProvider)numberFormat));
			SaveData.SetFloat(ResourceLoader.GetCachedString(25839), float.Parse(musicList.GetCell(currentIndex, 16), (IFormatProvider)numberFormat));
		}
		SaveData.SetInt(ResourceLoader.GetCachedString(19975), int.Parse(musicList.GetCell(currentIndex, 6), (IFormatProvider)numberFormat));
		PlayerPrefs.SetString(ResourceLoader.GetCachedString(26430), musicList.GetCell(currentIndex, 4));
		isLeavingScene = (true);
		clFade.BeginLoadLevel(ResourceLoader.GetCachedString(17751));
	}

	private IEnumerator ToggleRoutine(bool muteAudio)
	{
		HideRankPanelRoutine routine = new HideRankPanelRoutine();
		routine.muteAudio = muteAudio;
		routine.owner = this;
		return routine;
	}

	/// <summary>
	/// With adWatchedFlag at 1 it saves and locks the buttons. Otherwise it starts WaitRoutine
	/// without setting actionHandled, so the button can be pressed again.
	/// </summary>
	private void OnPlayClick()
	{
		AudioSource component = audioSrc.GetComponent<AudioSource>();
		component.Play();
		if (actionHandled)
		{
			return;
		}
		if (adWatchedFlag == 1)
		{
			SaveSettings();
			actionHandled = true;
		}
		else
		{
			StartCoroutine(WaitRoutine());
		}
	}

	private void OnBackClick()
	{
		audioSrc.GetComponent<AudioSource>().Play();
		if (!actionHandled)
		{
			SaveSettings();
			actionHandled = (true);
		}
	}

	private void OnRewardClick()
	{
		AudioSource component = (audioSrc.GetComponent<AudioSource>());
		component.Play();
		bool flag = (actionHandled);
		if (flag)
		{
			return;
		}
		int num = (SaveData.GetInt(ResourceLoader.GetCachedString(16802)));
		int num2 = (SaveData.GetInt(ResourceLoader.GetCachedString(16824)));
		// A balance above 9 means at least 10 can be spent. For example, a balance of 12 becomes 2
		// and the second counter goes up by 1.
		if (num > 9)
		{
			adWatchedFlag = (1);
			// The UTC time is stored with DateTime.ToString, whose format follows the current
			// culture, so any reader must parse it with that culture.
			SaveData.SetString(ResourceLoader.GetCachedString(25848), DateTime.UtcNow.ToString());
			SaveData.SetInt(ResourceLoader.GetCachedString(20364), adWatchedFlag);
			SaveData.SetInt(ResourceLoader.GetCachedString(16802), num - 10);
			SaveData.SetInt(ResourceLoader.GetCachedString(16824), num2 + 1);
			GameObject.Find(ResourceLoader.GetCachedString(16816)).GetComponent<Text>().text = (string.Empty + SaveData.GetInt(ResourceLoader.GetCachedString(16802)));
			SaveSettings();
			actionHandled = (true);
		}
		else
		{
			// The lock is set even when the balance is too low, so after the shortage routine
			// starts these buttons only play the click sound.
			actionHandled = (true);
			StartCoroutine(CreateStarShortageRoutine());
		}
	}

	/// <summary>
	/// Does nothing if the buttons are locked or no ad is ready. Otherwise it records the flag and
	/// time, hides the banner and locks the buttons before showing the ad. The level load waits for
	/// OnAdResult.
	/// </summary>
	private void OnAdClick()
	{
		AudioSource component = (audioSrc.GetComponent<AudioSource>());
		component.Play();
		bool flag = (actionHandled);
		if (flag)
		{
			return;
		}
		bool flag2 = (adController.IsAdReady());
		if (!flag2)
		{
			return;
		}
		adPending = (true);
		adWatchedFlag = (1);
		SaveData.SetString(ResourceLoader.GetCachedString(25848), DateTime.UtcNow.ToString());
		SaveData.SetInt(ResourceLoader.GetCachedString(20364), adWatchedFlag);
		bannerObject.SetActive(false);
		actionHandled = (true);
		adController.ShowAd(new AdController.AdCompletionCallback(OnAdResult), ResourceLoader.GetCachedString(25845));
	}

	/// <summary>
	/// Routes by placement. The ad button's placement always calls SaveSettings, whether or not the
	/// ad rewarded. The second placement always starts the lobby routine, and a reward also plays
	/// the sound and clears isRankShowing. Any other placement reacts only when the ad rewarded.
	/// </summary>
	private void OnAdResult(string placement, bool rewarded)
	{
		if (placement == ResourceLoader.GetCachedString(25845))
		{
			SaveSettings();
		}
		else if (placement == ResourceLoader.GetCachedString(25793))
		{
			if (rewarded)
			{
				audioSrc.GetComponent<AudioSource>().Play();
				isRankShowing = (false);
			}
			StartCoroutine(CreateShowMpLobbyRoutine());
		}
		else if (rewarded)
		{
			audioSrc.GetComponent<AudioSource>().Play();
			isRankShowing = (false);
		}
	}

	/// <summary>
	/// Plays the click sound and stops there if no Facebook session is logged in. Otherwise it
	/// stores in isDownloading whether the screen was LandscapeLeft, forces portrait, and sends an
	/// app request with one filter string. convFriendsCB restores the matching landscape side.
	/// </summary>
	private void InviteFriends()
	{
		audioSrc.GetComponent<AudioSource>().Play();
		if (!FB.IsLoggedIn)
		{
			return;
		}
		clFade.BeginLoadLevel(ResourceLoader.GetCachedString(17483));
		if (Screen.orientation == ScreenOrientation.LandscapeLeft)
		{
			isDownloading = (true);
		}
		else
		{
			isDownloading = (false);
		}
		Screen.orientation = ScreenOrientation.Portrait;
		string text = (FBconvida);
		List<object> list = (new List<object>());
		list.Add(ResourceLoader.GetCachedString(25823));
		FB.AppRequest(text, null, list, null, null, null, null, new FacebookDelegate<IAppRequestResult>(convFriendsCB));
	}

	/// <summary>
	/// Turns back to the side saved in isDownloading, then allows both landscape sides and auto
	/// rotation before fading out.
	/// </summary>
	private void convFriendsCB(IAppRequestResult result)
	{
		if (isDownloading)
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
		else
		{
			Screen.orientation = ScreenOrientation.LandscapeRight;
		}
		Screen.autorotateToLandscapeLeft = (true);
		Screen.autorotateToLandscapeRight = (true);
		Screen.orientation = ScreenOrientation.AutoRotation;
		clFade.ShowFadeOut();
	}

	private void OnLoginClick()
	{
		AudioSource component = (audioSrc.GetComponent<AudioSource>());
		component.Play();
		// Stores the string "true" under this PlayerPrefs key before leaving the scene for the
		// login level.
		PlayerPrefs.SetString("logaIni", "true");
		isLeavingScene = (true);
		clFade.BeginLoadLevel(ResourceLoader.GetCachedString(22746));
	}

	/// <summary>
	/// Closes the popup if it is open and runs the scene change for nextSceneName with isDone true.
	/// Continue and new game pass false.
	/// </summary>
	private void OnMenuClick()
	{
		audioSrc.GetComponent<AudioSource>().Play();
		bool activeSelf = (popupPanel.activeSelf);
		if (activeSelf)
		{
			popupPanel.SetActive(false);
		}
		StartCoroutine(SceneChangeRoutine(nextSceneName, true, false));
	}

	/// <summary>
	/// Acts only when autoLoadFlag is exactly the string "true", and then sets menuState to 1
	/// before the scene change. New game does the same with menuState 0.
	/// </summary>
	private void OnContinueClick()
	{
		audioSrc.GetComponent<AudioSource>().Play();
		bool flag = (autoLoadFlag == "true");
		if (flag)
		{
			bool activeSelf = (popupPanel.activeSelf);
			if (activeSelf)
			{
				popupPanel.SetActive(false);
			}
			menuState = (1);
			StartCoroutine(SceneChangeRoutine(nextSceneName, false, false));
		}
	}

	private void OnNewGameClick()
	{
		audioSrc.GetComponent<AudioSource>().Play();
		bool flag = (autoLoadFlag == "true");
		if (flag)
		{
			bool activeSelf = (popupPanel.activeSelf);
			if (activeSelf)
			{
				popupPanel.SetActive(false);
			}
			menuState = (0);
			StartCoroutine(SceneChangeRoutine(nextSceneName, false, false));
		}
	}

	/// <summary>
	/// Deletes at most one cached file, because the first deletion returns. Indices of 1000 or more
	/// try the suffixed name first. For example, 1005 tries the suffixed name and then falls back
	/// below.
	/// </summary>
	private void DeleteCachedSong(int songIndex)
	{
		string text;
		if (songIndex >= 1000)
		{
			text = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songIndex + ResourceLoader.GetCachedString(17668));
		}
		else
		{
			text = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songIndex);
		}
		if (File.Exists(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + text + ResourceLoader.GetCachedString(16449)))
		{
			File.Delete(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + text + ResourceLoader.GetCachedString(16449));
			return;
		}
		// The fallback is the unsuffixed name used by EnsureSongFile's modes 1 and 4.
		text = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songIndex);
		if (File.Exists(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + text + ResourceLoader.GetCachedString(16449)))
		{
			File.Delete(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + text + ResourceLoader.GetCachedString(16449));
		}
	}
}
