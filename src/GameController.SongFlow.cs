/*
 * Runs the song's lifecycle as coroutines: the pre-song countdown, the end of a run, the upload of
 * results and the pause menu. CountdownSequence waits for the intro video and, for song source 3,
 * for the song to load. It then lowers GameState by one on each pass and either hands off to
 * SpawnRoutine or unpauses everything and resumes the music. EndGameRoutine either resets the game
 * or clears the run counters, reports the match result and shows the final screen.
 * ScoreSubmitRoutine posts results with WWW, caches server replies in files and keeps a pending
 * entry when the sync post fails. MenuRoutine pauses play, and DelayRoutine turns dragging on
 * after half a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Video;
using System;
using UnityEngine.Networking;
using System.IO;

public partial class GameController : MonoBehaviour {

	/// <summary>
	/// Each pass shows one countdown number. The loading, room-handshake and extra-wait blocks all
	/// require GameState == 4, so a pass with a lower GameState skips them and only counts down.
	/// isSceneStart selects the longer waits and the room handshake used on a fresh scene.
	/// </summary>
	private IEnumerator CountdownSequence(bool isSceneStart) {
		if (!IsVideoSkipped) {
			// Polls up to 16 times at 0.1 s intervals, so it waits about 1.6 s at most for the
			// intro video to prepare.
			int prepareAttempts = 0;
			while (!IntroVideo.isPrepared && prepareAttempts < 16) {
				prepareAttempts++;
				yield return new WaitForSeconds(0.1f);
			}
			// The count only exceeds 15 when every poll ran. The room view then replaces the
			// video, and IsVideoSkipped stays true, so the pause, seek and play calls further down
			// are all skipped.
			if (prepareAttempts > 15) {
				mpRoomGO.SetActive(true);
				videoGO.SetActive(false);
				IsVideoSkipped = true;
			}
		}
		if (SongSource == 3) {
			// Two deadlines measured from now. After 40 s with no progress the song load is
			// treated as failed. After 18 s, CloseVideo is called once if nothing has loaded yet.
			mpScrollY = Time.realtimeSinceStartup + 40f;
			mpWaitTimer = Time.realtimeSinceStartup + 18f;
			// Each 0.1 s iteration checks the failure exit, then the one-shot close at 18 s, then
			// the match-win exit, and finally updates the progress bar.
			while (!Music.songLoaded) {
				yield return new WaitForSeconds(0.1f);
				// This is the failure exit: either HasVideoError reports a problem, or progress is
				// still zero after the 40 s deadline. The countdown stops here and the start button
				// comes back, so the player can retry.
				if (Music.HasVideoError() || (Music.GetLoadProgress() == 0f && Time.realtimeSinceStartup > mpScrollY)) {
					// The error text depends on languageCode: PT and one other code each get their
					// own string, and any other code gets the default.
					if (languageCode == "PT") {
						GameObject.Find(ResourceLoader.GetCachedString(21205)).GetComponent<GUIText>().text = ResourceLoader.GetCachedString(22500);
					} else if (languageCode == ResourceLoader.GetCachedString(17779)) {
						GameObject.Find(ResourceLoader.GetCachedString(21205)).GetComponent<GUIText>().text = ResourceLoader.GetCachedString(22495);
					} else {
						GameObject.Find(ResourceLoader.GetCachedString(21205)).GetComponent<GUIText>().text = ResourceLoader.GetCachedString(22449);
					}
					StartButton.SetActive(true);
					IsSpecialMode = true;
					// In match mode the room is also sent an event, and the level fades out after
					// a 0.5 s pause.
					if (IsMatchMode) {
						mpSocket.SendEvent(ResourceLoader.GetCachedString(20503), ResourceLoader.GetCachedString(19004), ResourceLoader.GetCachedString(22422), string.Empty, string.Empty, string.Empty);
						yield return new WaitForSeconds(0.5f);
						FadeController.BeginLoadLevel(ResourceLoader.GetCachedString(17648));
					}
					yield break;
				}
				// mpWaitTimer is set to zero after this fires, so the mpWaitTimer > 1f test lets
				// CloseVideo run at most once per load.
				if (Time.realtimeSinceStartup > mpWaitTimer && mpWaitTimer > 1f && Music.GetLoadProgress() == 0f) {
					mpWaitTimer = 0f;
					Music.CloseVideo();
				}
				// When the opponent side has already won in match mode, the room is notified and
				// the scene fades out without starting the song.
				if (IsMatchMode && isMpWinner) {
					mpSocket.SendEvent(ResourceLoader.GetCachedString(20503), ResourceLoader.GetCachedString(19004), string.Empty, string.Empty, string.Empty, string.Empty);
					yield return new WaitForSeconds(0.5f);
					FadeController.BeginLoadLevel(ResourceLoader.GetCachedString(17648));
					yield break;
				}
				// Progress bar width is GetLoadProgress() / 5. For example, a value of 2.5 gives a
				// bar at half scale on the x axis.
				GameObject.Find(ResourceLoader.GetCachedString(22120)).transform.localScale = new Vector3(Music.GetLoadProgress() / 5f, 1f, 1f);
			}
			// Post-load setup runs only while GameState is still 4. While isMpConnected is false,
			// the level fade and the video seek run. The flag is then set true, so a later pass
			// skips them.
			if (GameState == 4) {
				if (!isMpConnected) {
					FadeController.BeginLoadLevel(ResourceLoader.GetCachedString(17483));
				}
				yield return new WaitForSeconds(0.3f);
				mpHostGO.SetActive(false);
				if (!IsVideoSkipped && !isMpConnected) {
					IntroVideo.Pause();
					// The seek only happens when the first chart value is at most 12. Larger
					// values leave the video paused where it was.
					if (SongChart.GetValue(0, 0) <= 12f) {
						float leadTime = 0.75f;
						// For example, if GetValue(0, 0) is 10, the delay is (12 - (10 - 0.75)) *
						// 1000 = 2750 ms. The video time then becomes 2.75.
						float delay = (12f - (SongChart.GetValue(0, 0) - leadTime)) * 1000f;
						IntroVideo.time = delay / 1000f;
					}
				}
				if (!isMpConnected) {
					isMpConnected = true;
				}
				yield return new WaitForSeconds(0.4f);
				isGuest = true;
				isFirstRun = true;
			}
		}
		else if (IsMatchMode && isSceneStart && GameState == 4) {
			// For sources other than 3, a fresh match-mode scene waits 1.5 s and fades before the
			// room handshake below.
			yield return new WaitForSeconds(1.5f);
			FadeController.BeginLoadLevel(ResourceLoader.GetCachedString(17484));
			yield return new WaitForSeconds(0.3f);
		}
		if (IsMatchMode && GameState == 4 && isSceneStart) {
			mpRoomPanelGO.transform.localPosition = new Vector3(0f, 0f, 0f);
			// Sends the room event, then waits in 0.2 s steps for isDone to become true. The
			// countdown stays here for as long as isDone is false.
			mpSocket.SendEvent(ResourceLoader.GetCachedString(20503), ResourceLoader.GetCachedString(20707), string.Empty, string.Empty, string.Empty, string.Empty);
			while (!isDone) {
				yield return new WaitForSeconds(0.2f);
			}
			FadeController.BeginLoadLevel(ResourceLoader.GetCachedString(17484));
			yield return new WaitForSeconds(0.3f);
			mpRoomPanelGO.SetActive(false);
			yield return new WaitForSeconds(0.4f);
		}
		else if (!IsMatchMode && GameState == 4 && isSceneStart) {
			mpRoomPanelGO.SetActive(false);
		}
		// Adds an extra pause before the first number: 1 s on a fresh scene and 0.3 s otherwise,
		// both only at GameState 4.
		if (isSceneStart && GameState == 4) {
			yield return new WaitForSeconds(1f);
		}
		else if (GameState == 4) {
			yield return new WaitForSeconds(0.3f);
		}
		// Counts down by one, shows the new value and plays a tick sound. For example, GameState 4
		// becomes 3 and the text shows "3". At 2 it becomes 1, and the song starts instead of
		// another pass.
		GameState = (GameState - 1);
		regressiva.text = (string.Empty + GameState);
		PlaySound(4);
		yield return new WaitForSeconds(0.8f);
		// While the count is still above 1, control passes to SpawnRoutine and this pass ends.
		if (GameState > 1) {
			StartCoroutine(SpawnRoutine(false));
			yield break;
		}
		// Once the count reaches 1, the source-3 overlays that were hidden during loading or the
		// pause menu are shown again.
		if (SongSource == 3) {
			Music.SetVideoVisible(true);
			mpLobbyGO.SetActive(true);
			mpScoreGO.SetActive(true);
			mpResultGO.SetActive(true);
		}
		yield return new WaitForSeconds(0.1f);
		if (finalScreenGO.activeSelf) {
			finalScreenGO.SetActive(false);
		}
		if (pauseControlGO.activeSelf) {
			pauseControlGO.SetActive(false);
		}
		// Restores the running state. GameState goes back to 4, the value the start-path checks
		// above look for.
		IsInputEnabled = true;
		GameState = 4;
		GameController.IsPaused = false;
		GameController.IsSongOver = false;
		isTransitioning = false;
		// Animators are only driven for selectedSong 1, and the streak animator stays off while
		// IsSpActive is set.
		if (selectedSong == 1) {
			if (!IsSpActive) {
				StreakAnimator.enabled = true;
			}
			CharacterAnimator.enabled = true;
			LeftHandAnimator.enabled = true;
			RightHandAnimator.enabled = true;
		}
		regressiva.text = string.Empty;
		IsFinished = false;
		Music.Resume();
		if (IsMatchMode) {
			mode = 1;
		}
		// The intro video resumes if it is in use. Otherwise a named object is hidden, but only if
		// it can be found.
		if (!IsVideoSkipped) {
			IntroVideo.Play();
		}
		else if (GameObject.Find(ResourceLoader.GetCachedString(18475)) != null) {
			GameObject.Find(ResourceLoader.GetCachedString(18475)).SetActive(false);
		}
	}

	/// <summary>
	/// If showResults is false, this fades out and returns to the reset state. If it is true, it
	/// clears the run counters, reports the result, and shows the final screen.
	/// </summary>
	private IEnumerator EndGameRoutine(bool showResults) {
		// On the reset path, the code fades out, restores the canvas, unpauses and hides the final
		// screen, and ResetGameState runs last.
		if (!showResults) {
			FadeController.BeginLoadLevel(ResourceLoader.GetCachedString(17483));
			yield return new WaitForSeconds(0.3f);
			if (!canvasGO.activeSelf) {
				canvasGO.SetActive(true);
			}
			GameController.IsPaused = false;
			HideFinalScreen();
			IsSongRunning = true;
			IsFinished = true;
			// The screen is kept from sleeping. The success path below sets it to 60 seconds
			// instead.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			ResetGameState();
			yield break;
		}
		// On the results path, every per-run counter and flag is cleared. ShakeBaseline goes back
		// to 10, not to 0.
		IsNoteHeld = false;
		isSongStarted = false;
		spChainLength = 0;
		PreviousHitCount = 0;
		CurrentHitCount = 0;
		nextNoteIndex = 0;
		ComboStage = 0;
		timeBonus = 0;
		IsSpActive = false;
		resultTimer = 0f;
		finalTimer = 0f;
		isPendingReset = false;
		isMenuOpen = false;
		ShakeSampleCount = 0;
		ShakeBaseline = 10f;
		ShakeArmed = false;
		IsFinalStage = false;
		// For selectedSong 1, the four animators are re-enabled and each plays a fixed state.
		if (selectedSong == 1) {
			StreakAnimator.enabled = true;
			CharacterAnimator.enabled = true;
			LeftHandAnimator.enabled = true;
			RightHandAnimator.enabled = true;
			StreakAnimator.Play(ResourceLoader.GetCachedString(19823));
			StreakAnimator.Play(ResourceLoader.GetCachedString(20117));
			LeftHandAnimator.Play(ResourceLoader.GetCachedString(19814));
			RightHandAnimator.Play(ResourceLoader.GetCachedString(19814));
			CharacterAnimator.Play(ResourceLoader.GetCachedString(20120));
		}
		// The multiplier label takes material 13 of notaCor, and its text is a fixed prefix
		// followed by Combo.
		multiplicador.GetComponent<Text>().material = notaCor[13];
		multiplicador.text = ResourceLoader.GetCachedString(20095) + Combo;
		if (SongSource == 3) {
			Music.SetVideoVisible(false);
			mpLobbyGO.SetActive(false);
			mpScoreGO.SetActive(false);
			mpResultGO.SetActive(false);
			isGuest = true;
			isFirstRun = false;
		}
		if (IsMatchMode) {
			// Reports whichever is smaller: score, or the rounded sum of songTime, fadeTimer
			// and elapsedTime. The second value is integer percent progress. For example,
			// notesHit 45 of 60 chart rows gives 75.
			if (score <= Mathf.Round(songTime + fadeTimer + elapsedTime)) {
				mpSocket.SendEvent(ResourceLoader.GetCachedString(22113), Mathf.Round(score).ToString(), bestStreak.ToString(), (notesHit * 100 / SongChart.GetRowCount()).ToString(), string.Empty, string.Empty);
			}
			else {
				// For example, a score of 5000 with a rounded sum of 4800 takes this branch and
				// reports 4800.
				mpSocket.SendEvent(ResourceLoader.GetCachedString(22113), Mathf.Round(songTime + fadeTimer + elapsedTime).ToString(), bestStreak.ToString(), (notesHit * 100 / SongChart.GetRowCount()).ToString(), string.Empty, string.Empty);
			}
		}
		// The final sequence runs as follows: the message appears, a second sound plays 2 s later,
		// and 2 s after that the fade starts. The final screen appears 0.3 s later, and the
		// message is destroyed 1 s after that.
		PlaySound(0);
		Vector3 spawnPosition = new Vector3(0f, 0f, 0f);
		Quaternion spawnRotation = Quaternion.identity;
		GameObject finalMessageInstance = Instantiate<GameObject>(msgFinal, spawnPosition, spawnRotation);
		// For languages other than PT, the message text is replaced. PT keeps the instantiated
		// text.
		if (languageCode != "PT") {
			GameObject.Find(ResourceLoader.GetCachedString(22118)).GetComponent<GUIText>().text = ResourceLoader.GetCachedString(22129);
		}
		yield return new WaitForSeconds(2f);
		PlaySound(1);
		yield return new WaitForSeconds(2f);
		FadeController.BeginLoadLevel(ResourceLoader.GetCachedString(17483));
		yield return new WaitForSeconds(0.3f);
		ShowFinalScreen();
		yield return new WaitForSeconds(1f);
		Destroy(finalMessageInstance.gameObject);
		// Once the final screen is up, the sleep timeout returns to 60 s and section flag 1 is
		// set.
		Screen.sleepTimeout = 60;
		SetSectionFlag(1);
	}

	/// <summary>
	/// The score post and the friends check run only when isNewBest is exactly the string
	/// "true". The sync post always runs. uploadStatus ends as 1 on success and 2 on failure.
	/// </summary>
	private IEnumerator ScoreSubmitRoutine(string isNewBest, int cappedScore, int songId, string modeKey) {
		// playerId is read once and used in every form, in both hashes and in the pending key.
		int playerId = SaveData.GetInt(ResourceLoader.GetCachedString(19451));
		if (isNewBest == "true") {
			string sessionKey = SaveData.GetString(ResourceLoader.GetCachedString(17537));
			int revision = SaveData.GetInt(ResourceLoader.GetCachedString(19454));
			// The score form carries the player's identity, the run statistics and an integer hit
			// percentage computed as notesHit * 100 / row count, so 30 of 40 gives 75.
			WWWForm scoreForm = new WWWForm();
			scoreForm.AddField(ResourceLoader.GetCachedString(19451), playerId);
			scoreForm.AddField(ResourceLoader.GetCachedString(19397), sessionKey);
			scoreForm.AddField(ResourceLoader.GetCachedString(22088), cappedScore);
			scoreForm.AddField(ResourceLoader.GetCachedString(17664), songId);
			scoreForm.AddField(ResourceLoader.GetCachedString(22092), modeKey);
			scoreForm.AddField(ResourceLoader.GetCachedString(19363), revision);
			scoreForm.AddField(ResourceLoader.GetCachedString(22080), bestStreak);
			scoreForm.AddField(ResourceLoader.GetCachedString(22086), notesHit * 100 / SongChart.GetRowCount());
			scoreForm.AddField(ResourceLoader.GetCachedString(22098), notesHit);
			scoreForm.AddField(ResourceLoader.GetCachedString(22060), spNotesHit);
			scoreForm.AddField(ResourceLoader.GetCachedString(22072), starCount);
			scoreForm.AddField(ResourceLoader.GetCachedString(22064), bonusCount);
			scoreForm.AddField(ResourceLoader.GetCachedString(22027), statusText);
			scoreForm.AddField(ResourceLoader.GetCachedString(19331), SaveData.GetString(ResourceLoader.GetCachedString(19353)));
			// The check field hashes playerId, sessionKey, cappedScore, songId, modeKey and
			// revision, joined in that order by one separator. Changing the fields or their order
			// changes the hash.
			scoreForm.AddField(ResourceLoader.GetCachedString(19344), SaveData.HashKey(string.Concat(new object[]
			{
				playerId,
				ResourceLoader.GetCachedString(19203),
				sessionKey,
				ResourceLoader.GetCachedString(19203),
				cappedScore,
				ResourceLoader.GetCachedString(19203),
				songId,
				ResourceLoader.GetCachedString(19203),
				modeKey,
				ResourceLoader.GetCachedString(19203),
				revision
			})));
			WWW scoreRequest = new WWW(textKey + ResourceLoader.GetCachedString(22018), scoreForm);
			yield return scoreRequest;
			// On error, a flag for this song and mode is saved to ErrorLogger and the stored
			// string is cleared. On success, the reply text replaces the stored string.
			if (!string.IsNullOrEmpty(scoreRequest.error)) {
				Debug.Log(scoreRequest.error);
				ErrorLogger.SetInt(ResourceLoader.GetCachedString(22261) + songId + modeKey, 1);
				ErrorLogger.Save();
				SaveData.SetString(ResourceLoader.GetCachedString(19353), string.Empty);
			}
			else {
				SaveData.SetString(ResourceLoader.GetCachedString(19353), scoreRequest.text);
			}
			// The friend IDs come from GameStatus. When there are none, the player's own ID is
			// sent instead.
			string statusValue = GameStatus.JoinFriendIds();
			if (statusValue == string.Empty) {
				statusValue = string.Empty + playerId;
			}
			WWWForm checkForm = new WWWForm();
			checkForm.AddField(ResourceLoader.GetCachedString(22222), songId);
			checkForm.AddField(ResourceLoader.GetCachedString(22233), statusValue);
			WWW checkRequest = new WWW(textKey + ResourceLoader.GetCachedString(22227), checkForm);
			yield return checkRequest;
			if (!string.IsNullOrEmpty(checkRequest.error)) {
				Debug.Log(checkRequest.error);
			}
			else {
				// The reply is cached only when the folder exists. The file name is a hash of a
				// prefix plus songId.
				string fileName = SaveData.HashKey(ResourceLoader.GetCachedString(22147) + songId);
				string folder = Application.persistentDataPath + ResourceLoader.GetCachedString(19255);
				if (Directory.Exists(folder)) {
					File.WriteAllText(folder + fileName + ResourceLoader.GetCachedString(16449), checkRequest.text);
				}
			}
		}
		// The sync post runs on every call, new best or not. Its hash covers playerId,
		// cappedScore, songId and modeKey, without the session key or revision.
		WWWForm syncForm = new WWWForm();
		syncForm.AddField(ResourceLoader.GetCachedString(22222), songId);
		syncForm.AddField(ResourceLoader.GetCachedString(22092), modeKey);
		syncForm.AddField(ResourceLoader.GetCachedString(22148), cappedScore);
		syncForm.AddField(ResourceLoader.GetCachedString(19205), playerId);
		syncForm.AddField(ResourceLoader.GetCachedString(19344), SaveData.HashKey(string.Concat(new object[]
		{
			playerId,
			ResourceLoader.GetCachedString(19203),
			cappedScore,
			ResourceLoader.GetCachedString(19203),
			songId,
			ResourceLoader.GetCachedString(19203),
			modeKey
		})));
		WWW syncRequest = new WWW(textKey + ResourceLoader.GetCachedString(22173), syncForm);
		yield return syncRequest;
		if (!string.IsNullOrEmpty(syncRequest.error)) {
			Debug.Log(syncRequest.error);
			// The pending key combines songId, modeKey and playerId, so each player and track
			// gets its own pending entry.
			string pendingKey = string.Concat(new object[]
			{
				ResourceLoader.GetCachedString(19395),
				songId,
				modeKey,
				ResourceLoader.GetCachedString(19205),
				playerId
			});
			string pending = SaveData.GetString(pendingKey);
			bool storePending = true;
			if (pending != string.Empty) {
				string[] parts = pending.Split(new string[]
				{
					ResourceLoader.GetCachedString(19203)
				}, StringSplitOptions.None);
				// The stored entry has the form playerId, cappedScore, month. A new entry is
				// skipped only when the same player already has one from this month with a
				// cappedScore that is equal or higher. Otherwise the entry is overwritten.
				if (parts.Length > 2 && playerId == int.Parse(parts[0], numberFormat)) {
					// For example, if the same player stored 900 this month, a new 850 is skipped
					// and a new 950 replaces it. An entry from another month, or from another
					// player, is replaced.
					if (DateTime.Now.Month.ToString() == parts[2] && int.Parse(parts[1], numberFormat) >= cappedScore) {
						storePending = false;
					}
				}
			}
			if (storePending) {
				SaveData.SetString(pendingKey, string.Concat(new object[]
				{
					playerId,
					ResourceLoader.GetCachedString(19203),
					cappedScore,
					ResourceLoader.GetCachedString(19203),
					DateTime.Now.Month.ToString()
				}));
			}
			// A sync failure sets uploadStatus to 2, updates the status label if the final screen
			// is open, and ends the routine, so the submit post never runs.
			uploadStatus = 2;
			if (finalScreenGO.activeSelf) {
				GameObject.Find(ResourceLoader.GetCachedString(19512)).GetComponent<Text>().text = ResourceLoader.GetCachedString(21836);
			}
			yield break;
		}
		string syncFileName = SaveData.HashKey(ResourceLoader.GetCachedString(21824) + songId + modeKey);
		string syncFolder = Application.persistentDataPath + ResourceLoader.GetCachedString(19255);
		if (Directory.Exists(syncFolder)) {
			File.WriteAllText(syncFolder + syncFileName + ResourceLoader.GetCachedString(16449), syncRequest.text);
		}
		// Without a new best, the routine finishes here with uploadStatus 1. With a new best,
		// uploadStatus stays unchanged until the submit post below finishes.
		if (isNewBest != "true") {
			uploadStatus = 1;
		}
		if (finalScreenGO.activeSelf) {
			if (isNewBest == "true") {
				GameObject.Find(ResourceLoader.GetCachedString(19512)).GetComponent<Text>().text = ResourceLoader.GetCachedString(21828);
			}
			else {
				GameObject.Find(ResourceLoader.GetCachedString(19512)).GetComponent<Text>().text = ResourceLoader.GetCachedString(20003);
			}
		}
		if (isNewBest != "true") {
			yield break;
		}
		// The submit post for a new best sends modeKey and playerId. Its reply is cached like the
		// others and sets uploadStatus to 1, or to 2 on error.
		WWWForm submitForm = new WWWForm();
		submitForm.AddField(ResourceLoader.GetCachedString(22092), modeKey);
		submitForm.AddField(ResourceLoader.GetCachedString(19451), playerId);
		WWW submitRequest = new WWW(textKey + ResourceLoader.GetCachedString(21848), submitForm);
		yield return submitRequest;
		if (!string.IsNullOrEmpty(submitRequest.error)) {
			Debug.Log(submitRequest.error);
			uploadStatus = 2;
			if (finalScreenGO.activeSelf) {
				GameObject.Find(ResourceLoader.GetCachedString(19512)).GetComponent<Text>().text = ResourceLoader.GetCachedString(21773);
			}
			yield break;
		}
		string submitFileName = SaveData.HashKey(ResourceLoader.GetCachedString(21774) + modeKey);
		string submitFolder = Application.persistentDataPath + ResourceLoader.GetCachedString(19255);
		if (Directory.Exists(submitFolder)) {
			File.WriteAllText(submitFolder + submitFileName + ResourceLoader.GetCachedString(16449), submitRequest.text);
		}
		uploadStatus = 1;
		if (finalScreenGO.activeSelf) {
			GameObject.Find(ResourceLoader.GetCachedString(19512)).GetComponent<Text>().text = ResourceLoader.GetCachedString(20003);
		}
	}

	/// <summary>
	/// Pauses the match: it stops the video and the animators, opens the pause panel, and sets
	/// IsPaused. The menu buttons are re-shown 3 s later.
	/// </summary>
	private IEnumerator MenuRoutine() {
		// Hides the source-3 overlays, which CountdownSequence shows again when the count reaches
		// 1.
		if (SongSource == 3) {
			Music.SetVideoVisible(false);
			mpLobbyGO.SetActive(false);
			mpScoreGO.SetActive(false);
			mpResultGO.SetActive(false);
			isGuest = true;
			isFirstRun = false;
		}
		if (!IsVideoSkipped) {
			IntroVideo.Pause();
		}
		if (selectedSong == 1) {
			StreakAnimator.enabled = false;
			CharacterAnimator.enabled = false;
			LeftHandAnimator.enabled = false;
			RightHandAnimator.enabled = false;
		}
		TouchReleased = false;
		if (!pauseControlGO.activeSelf) {
			pauseControlGO.SetActive(true);
		}
		GameController.IsPaused = true;
		// This object sits at x = 10 while the menu animations play and returns to 0 after the 3 s
		// wait.
		GameObject.Find(ResourceLoader.GetCachedString(21762)).transform.localPosition = new Vector3(10f, 0f, 0f);
		GameObject.Find(ResourceLoader.GetCachedString(20164)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(17780));
		GameObject.Find(ResourceLoader.GetCachedString(20209)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(17780));
		GameObject.Find(ResourceLoader.GetCachedString(20173)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(17780));
		GameObject.Find("gotoConfig").GetComponent<Animator>().Play(ResourceLoader.GetCachedString(17780));
		PlaySound(2);
		GameObject.Find(ResourceLoader.GetCachedString(21463)).GetComponent<GUIText>().enabled = true;
		GameObject.Find(ResourceLoader.GetCachedString(21463)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(21463));
		GameObject.Find(ResourceLoader.GetCachedString(20205)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(18939));
		GameObject.Find(ResourceLoader.GetCachedString(21464)).transform.localPosition = new Vector3(0f, 0f, 0f);
		// Music playback is paused only after the panel and animations are set up.
		Music.PausePlayback();
		// After 3 s, two buttons play their show animation and the sleep timeout is set to 60 s.
		yield return new WaitForSeconds(3f);
		GameObject.Find(ResourceLoader.GetCachedString(21762)).transform.localPosition = new Vector3(0f, 0f, 0f);
		GameObject.Find(ResourceLoader.GetCachedString(20209)).GetComponent<Animator>().Play("botaoShow");
		GameObject.Find(ResourceLoader.GetCachedString(20173)).GetComponent<Animator>().Play("botaoShow");
		Screen.sleepTimeout = 60;
	}

	/// <summary>
	/// Turns dragging on after a fixed 0.5 s delay.
	/// </summary>
	private IEnumerator DelayRoutine() {
		yield return new WaitForSeconds(0.5f);
		IsDragEnabled = true;
	}
}
