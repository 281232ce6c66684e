/*
 * Pauses, resumes, resets and scores a song run, and fills in the results screen.
 * OnApplicationPause and PauseGame freeze the music, the intro video and the character animators
 * and bring up the pause controls; UnpauseGame turns landscape autorotation off, keeps the screen
 * awake and plays its states on the pause buttons. ResetGameState returns the spawned notes to
 * their pool and zeroes the lane and score state, then restarts spawning. ShowFinalScreen fills
 * the results panel from those counters, and SubmitScore checks the score against the time values
 * and note counts before saving and sending it. Most UI objects are looked up on each call by
 * GameObject.Find, using names from ResourceLoader.GetCachedString, so a missing object makes Find
 * return null and the GetComponent call after it throw.
 */
using Facebook.Unity;
using DG.Tweening;

using PathologicalGames;

using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;


using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;


using System;
using System.Text;



public partial class GameController : MonoBehaviour {



	/// <summary>
	/// Pauses only a song that is running (IsSongRunning is set while it runs), not restarting, not
	/// over and not already paused; IsPaused is the flag PauseGame sets, so repeated
	/// background events do not pause twice.
	/// </summary>
	void OnApplicationPause(bool pauseStatus){


		// These checks ignore pauseStatus, so a resume event also pauses a running song that is
		// not already paused.
		if (IsSongRunning) {
			if (!IsFinished) {
				if (SongChart.IsLoaded()) {
					if (!IsSongOver) {
						if (!IsPaused) {
							PauseGame ();
						}
					}
				}
			}
		}



		// Time away is tracked only in match mode with mode 1; ShowFinalScreen sets mode to 2, so
		// the tracking stops once results are shown.
		if (IsMatchMode && mode == 1) {
			if (pauseStatus) { //pause = true

				// The moment of going to background; the resume branch measures time away from it,
				// so it must be set before any resume in match mode with mode 1.
				lastPlayedTime = System.DateTime.Now;

			} else { //pause = false

				// Seconds since lastPlayedTime, converted to float through its string form; for
				// example, eight seconds in the background gives 8, which is also added to the
				// static adTimer.
				var timeAway = float.Parse ((System.DateTime.Now - lastPlayedTime).TotalSeconds.ToString ());
				GameController.adTimer += timeAway;

				// With SongSource 3 the message appears when this one absence exceeds 6 s or when
				// adTimer does; starting from 0, three absences of 3 s give adTimer 3, 6 and 9, so
				// the message shows on the third. Other sources call Music.Seek with the time away
				// instead.
				if (SongSource == 3) {
					if (timeAway > 6) {
						//avisar que isso é trapaça!
						DialogManager.ShowMessage (ResourceLoader.GetCachedString(20564), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
					} else if (GameController.adTimer > 6) {
						//avisar que isso é trapaça!
						DialogManager.ShowMessage (ResourceLoader.GetCachedString(20564), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
					}
				} else {
					Music.Seek (timeAway);
				}

			}
		}
	}



	/// <summary>
	/// Order matters here: the overlay and IsPaused are set up first, Music.PausePlayback comes
	/// last, and then DelayRoutine starts as a coroutine on this MonoBehaviour.
	/// </summary>
	private void PauseGame(){


		// Match mode never pauses, a pause already in effect is not repeated, and nothing happens
		// unless IsIntro is set.
		if (IsMatchMode || IsPaused || !IsIntro) {
			return;
		}

		// For SongSource 3 the multiplayer lobby, score and result objects and the Music video are
		// hidden, isGuest is set and isFirstRun is cleared, all before the overlay appears.
		if (SongSource == 3) {
			mpLobbyGO.SetActive (false);
			mpScoreGO.SetActive (false);
			mpResultGO.SetActive (false);
			Music.SetVideoVisible (false);
			isGuest = true;
			isFirstRun = false;
		}

		PlaySound (6);



		// IntroVideo is touched only while IsVideoSkipped is false; OnVideoError sets that flag
		// after a player error, so a failed player is left alone.
		if(!IsVideoSkipped){
			IntroVideo.Pause ();
		}

		// The pause controls are reactivated because CreateDelayRoutine can deactivate
		// pauseControlGO when IsIntro is false.
		if (!pauseControlGO.activeSelf) {
			pauseControlGO.SetActive (true);
		}

		IsPaused = true;

        // While paused the screen may rotate between both landscape orientations and can sleep
        // after 60 seconds; UnpauseGame turns autorotation off and sets NeverSleep.
        UnityEngine.Screen.autorotateToLandscapeLeft = true;
        UnityEngine.Screen.autorotateToLandscapeRight = true;
        UnityEngine.Screen.sleepTimeout = 60;
        IsPaused = true;

		GameObject.Find (ResourceLoader.GetCachedString(20205)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString(18939));
		GameObject.Find (ResourceLoader.GetCachedString(20209)).GetComponent<Animator> ().Play ("botaoShow");
		GameObject.Find (ResourceLoader.GetCachedString(20173)).GetComponent<Animator> ().Play ("botaoShow");

		GameObject.Find (ResourceLoader.GetCachedString(20164)).GetComponent<Animator> ().Play ("botaoShow");

			
		// With IsSpActive set, gotoConfig does not get botaoShow; it gets the state that
		// UnpauseGame plays on the other buttons, and only while its x scale is not 0.
		if (!IsSpActive) {
			GameObject.Find ("gotoConfig").GetComponent<Animator> ().Play ("botaoShow");
		} else {
			if (GameObject.Find ("gotoConfig").transform.localScale.x != 0) {
				GameObject.Find ("gotoConfig").GetComponent<Animator> ().Play (ResourceLoader.GetCachedString(17780));
			}
		}




		GameObject.Find (ResourceLoader.GetCachedString(21464)).transform.localPosition = new Vector3 (0f, 0f, 0f);

		// The four animators are frozen only for selectedSong 1; ResetGameState enables them again
		// under the same condition.
		if (selectedSong == 1) {
			StreakAnimator.enabled = false;
			CharacterAnimator.enabled = false;
			LeftHandAnimator.enabled = false;
			RightHandAnimator.enabled = false;
		}


		Music.PausePlayback ();

		StartCoroutine (DelayRoutine ());


	}

	/// <summary>
	/// Clears Music.pauseForcado and IsDragEnabled, and plays the state 17780 on the buttons that
	/// PauseGame showed with botaoShow.
	/// </summary>
	private void UnpauseGame(){
		Music.pauseForcado = false;

        UnityEngine.Screen.autorotateToLandscapeLeft = false;
        UnityEngine.Screen.autorotateToLandscapeRight = false;

        UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // A pending wait ends here: an animation plays on its object and IsWaiting is cleared, so
        // ResetGameState no longer finds it pending.
        if (IsWaiting) {
			GameObject.Find (ResourceLoader.GetCachedString(21463)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString(21420));
			IsWaiting = false;
		}
		IsDragEnabled = false;
		GameObject.Find (ResourceLoader.GetCachedString(20205)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString(20198));
		GameObject.Find (ResourceLoader.GetCachedString(20209)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString(17780));

		GameObject.Find (ResourceLoader.GetCachedString(20173)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString(17780));

		GameObject.Find (ResourceLoader.GetCachedString(20164)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString(17780));
		



		// gotoConfig is animated only when IsSpActive is false, the same case in which PauseGame
		// showed it with botaoShow.
		if (!IsSpActive) {
			GameObject.Find ("gotoConfig").GetComponent<Animator> ().Play (ResourceLoader.GetCachedString(17780));
		}

	}

	/// <summary>
	/// Polls every half second in unscaled time, so it keeps running when Time.timeScale is 0. It
	/// stops when pauseControlGO reaches local x 0 or when IsIntro becomes true, and it deactivates
	/// the controls only if IsIntro is false. For example, if x is already 0 on entry, the loop is
	/// skipped and the controls are hidden at once unless IsIntro is set.
	/// </summary>
	private IEnumerator CreateDelayRoutine(){
		while (pauseControlGO.transform.localPosition.x != 0) {
			yield return new WaitForSecondsRealtime (0.5f);

			if (IsIntro) {
				break;
			}

		}

		if (!IsIntro) {
			pauseControlGO.SetActive (false);
		}
		yield return null;



	}

	/// <summary>
	/// The system bars routine (DelayedToggleRoutine): records view in IsAdShowing, then shows or
	/// hides the bars after 0.3 s.
	/// </summary>
	private IEnumerator CreateToggleRoutine(bool view){
		// Returns the iterator object itself; bit gives it this controller and IsActive the
		// requested state.
		DelayedToggleRoutine routine = new DelayedToggleRoutine();
		routine.bit = this;
		routine.IsActive = view;
		return routine;
	}


	/// <summary>
	/// The config panel routine (ConfigPanelRoutine): opens the panel after 0.5 s.
	/// </summary>
	private IEnumerator CreateConfigPanelRoutine(){
		return new ConfigPanelRoutine();
	}

	/// <summary>
	/// Only the two cached language codes change anything; any other code leaves every label as it
	/// was. Both branches write to UI Text and legacy GUIText components, and only object 21205 is
	/// checked for null, so any other missing object throws and stops the assignments after it.
	/// </summary>
	private void ApplyLanguage(string idioma){

		if (idioma == ResourceLoader.GetCachedString(16666)) {

			GameObject.Find (ResourceLoader.GetCachedString(21414)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20743);
			GameObject.Find (ResourceLoader.GetCachedString(21389)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20765);
			GameObject.Find (ResourceLoader.GetCachedString(21395)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20759);
			GameObject.Find (ResourceLoader.GetCachedString(21113)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20960);
			GameObject.Find (ResourceLoader.GetCachedString(21071)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20986);
			GameObject.Find (ResourceLoader.GetCachedString(21073)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20983);
			GameObject.Find (ResourceLoader.GetCachedString(19846)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20930);

			GameObject.Find (ResourceLoader.GetCachedString(21040)).GetComponent<GUIText> ().text = ResourceLoader.GetCachedString(20959);
			GameObject.Find (ResourceLoader.GetCachedString(21463)).GetComponent<GUIText> ().text = ResourceLoader.GetCachedString(20905);
			GameObject.Find (ResourceLoader.GetCachedString(21012)).GetComponent<GUIText> ().text = ResourceLoader.GetCachedString(20898);
			GameObject.Find (ResourceLoader.GetCachedString(21235)).GetComponent<GUIText> ().text = ResourceLoader.GetCachedString(20917);

			// Find runs twice here, once to test whether the object exists and once to set its
			// text.
			if (GameObject.Find (ResourceLoader.GetCachedString(21205))!= null){
				GameObject.Find (ResourceLoader.GetCachedString(21205)).GetComponent<GUIText> ().text = ResourceLoader.GetCachedString(20890);
			}

			GameObject.Find (ResourceLoader.GetCachedString(21173)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20576);
			GameObject.Find (ResourceLoader.GetCachedString(21140)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20592);
			GameObject.Find (ResourceLoader.GetCachedString(20855)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20552);
			GameObject.Find (ResourceLoader.GetCachedString(20817)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20559);
			GameObject.Find (ResourceLoader.GetCachedString(20799)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20550);



		} else if (idioma == ResourceLoader.GetCachedString(17779)) {

			// Same objects in the same order as the branch above, each given the cached string for
			// the second language.
			GameObject.Find (ResourceLoader.GetCachedString(21414)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(21425);
			GameObject.Find (ResourceLoader.GetCachedString(21389)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(21381);
			GameObject.Find (ResourceLoader.GetCachedString(21395)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(21100);
			GameObject.Find (ResourceLoader.GetCachedString(21113)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(21109);
			GameObject.Find (ResourceLoader.GetCachedString(21071)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(21081);
			GameObject.Find (ResourceLoader.GetCachedString(21073)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(21034);
			GameObject.Find (ResourceLoader.GetCachedString(19846)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(21029);

			GameObject.Find (ResourceLoader.GetCachedString(21040)).GetComponent<GUIText> ().text = ResourceLoader.GetCachedString(21004);
			GameObject.Find (ResourceLoader.GetCachedString(21463)).GetComponent<GUIText> ().text = ResourceLoader.GetCachedString(21017);
			GameObject.Find (ResourceLoader.GetCachedString(21012)).GetComponent<GUIText> ().text = ResourceLoader.GetCachedString(21216);
			GameObject.Find (ResourceLoader.GetCachedString(21235)).GetComponent<GUIText> ().text = ResourceLoader.GetCachedString(21198);

			if (GameObject.Find (ResourceLoader.GetCachedString(21205))!= null){
				GameObject.Find (ResourceLoader.GetCachedString(21205)).GetComponent<GUIText> ().text = ResourceLoader.GetCachedString(21163);
			}


			GameObject.Find (ResourceLoader.GetCachedString(21173)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(21122);
			GameObject.Find (ResourceLoader.GetCachedString(21140)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20861);
			GameObject.Find (ResourceLoader.GetCachedString(20855)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20827);
			GameObject.Find (ResourceLoader.GetCachedString(20817)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20773);
			GameObject.Find (ResourceLoader.GetCachedString(20799)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(20744);

		}



	}




	//==============================================//
	//-audio
	private void PlaySound(int id)
	{
		// Swaps the clip on the one shared AudioSource and restarts it, so a new sound cuts off
		// the one playing; an id outside sons throws.
		audioSrc.GetComponent<AudioSource> ().clip = sons[id];
		audioSrc.GetComponent<AudioSource> ().Play();

	}	//void audio

	private void PlayErrorSound(){
	
		// Plays on a separate AudioSource, so it does not interrupt a clip started by PlaySound.
		audioErro.GetComponent<AudioSource>().Play();
	
	}







	/// <summary>
	/// Returns a run to its starting state, then starts SpawnRoutine(false) only after every field
	/// below has been reset.
	/// </summary>
	private void ResetGameState(){

		//reset
		if (trackIndex < 175) {
			// For trackIndex below 175 the canvas scaler matches height (1) during play;
			// ShowFinalScreen sets it back to width (0) for the results.
			GameObject.Find (ResourceLoader.GetCachedString(19533)).GetComponent<CanvasScaler> ().matchWidthOrHeight = 1;
		}

		if (IsWaiting) {
			UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
			IsWaiting = false;
		}

		Music.StopPlayback ();


		// activeNotes, missedNotes and hitNotes are handled as parallel lists: each pass uses
		// index 0 of all three and removes it, so if missedNotes or hitNotes is shorter, the
		// indexing or RemoveAt throws. The loop runs until activeNotes is empty.
		for (int ftt = 0; activeNotes.Count > 0; ftt++) {

			// A child with the cached name is destroyed, not pooled, so the note goes back to the
			// pool without it.
			if (activeNotes [0].transform.Find(ResourceLoader.GetCachedString(20104))) {
				Destroy (activeNotes [0].transform.Find(ResourceLoader.GetCachedString(20104)).gameObject);
			}
			if (missedNotes[0].localPosition.x == 100) {
				missedNotes[0].localPosition = new Vector3(0f,0f,0f);
			}
			// Despawn returns the note transform to the named PoolManager pool instead of
			// destroying it.
			PoolManager.Pools[ResourceLoader.GetCachedString(20136)].Despawn (activeNotes [0].transform);
			activeNotes.RemoveAt (0);
			missedNotes.RemoveAt(0);
			hitNotes.RemoveAt (0);
		}	//for/while



		            

		// laneRenderers, the three lane flag arrays, FretRenderers and fretBt all need at least
		// LaneCount entries, or five in the case of fretBt; each fret keeps its x and moves to y
		// 0.032 and z -12.
		for (var jot = 0; jot < LaneCount; jot++) {

			laneRenderers[jot].enabled = false;
			LaneHeld[jot] = false;
			LaneActive[jot] = false;
			LaneAnimating[jot] = false;
			FretRenderers [jot].transform.localPosition = new Vector3(FretRenderers [jot].transform.localPosition.x,0.032f,-12);
			FretRenderers [jot].sprite = fretBt [5];

		}

		// The counters read by ShowFinalScreen and SubmitScore (hits, score, pauseTime and the
		// three time values) restart at zero, so a retry does not carry over the last run's
		// totals.
		nextChartLine = 0;
		hitCount = 0;
		missCount = 0;
		perfectCount = 0;
		Combo = 0;
		score = 0f;
		pauseTime = 0f;
		songTime = 0f;
		fadeTimer = 0f;
		elapsedTime = 0f;

		isAutoPlay = true;
		Music.SetMonoOutput (isAutoPlay);

		// With IsStarted false and uploadStatus 0, ShowFinalScreen shows the default status text
		// instead of an upload code.
		IsStarted = false;
		uploadStatus = 0;
		bestStreak = 0;
		spawnedCount = 0;
		notesHit = 0;
		spNotesHit = 0;
		starCount = 0;
		bonusCount = 0;
		progressImage.sprite = multTxtr[0];
		multiplicador.text = ResourceLoader.GetCachedString(20095);

		if (!IsMatchMode) {
			combo.text = ResourceLoader.GetCachedString(19004);
			pontos.text = ResourceLoader.GetCachedString(19004);
		}






		// Life restarts at 31, and RefreshLifeMeter redraws the meter from that value.
		Life = 31;

		RefreshLifeMeter ();
		IsNoteHeld = false;
		isSongStarted = false;

		spPhraseCount = 0;
		spChainLength = 0;
		PreviousHitCount = 0;
		CurrentHitCount = 0;
		nextNoteIndex = 0;
		ComboStage = 0;
		timeBonus = 0;
		IsSpActive = false;
		resultTimer = 0;
		finalTimer = 0;
		isPendingReset = false;


		isMenuOpen = false;
		ShakeSampleCount = 0;
		ShakeBaseline = 10;
		ShakeArmed = false;
		IsFinalStage = false;
		BeatCount = 0;
		statusText = string.Empty;
		selectedTrack = 0;


		// InputCount restarts at 0; outside match mode, ShowFinalScreen replaces the status text
		// once it exceeds 29.
		InputCount = 0;
		// Enables the four animators that PauseGame disabled for selectedSong 1 and plays their
		// start states.
		if (selectedSong == 1) {
			StreakAnimator.enabled = true;
			CharacterAnimator.enabled = true;
			LeftHandAnimator.enabled = true;
			RightHandAnimator.enabled = true;

			StreakAnimator.Play (ResourceLoader.GetCachedString(19823));
			StreakAnimator.Play (ResourceLoader.GetCachedString(20117));
			LeftHandAnimator.Play (ResourceLoader.GetCachedString(19814));
			RightHandAnimator.Play (ResourceLoader.GetCachedString(19814));
			CharacterAnimator.Play (ResourceLoader.GetCachedString(20120));
		}


		multiplicador.GetComponent<Text>().material = notaCor [13];

		// hitEffects and laneTransforms also need LaneCount entries; each effect gets notaCor[11]
		// and flashColor, and its child particle system is set back to white.
		for (int ikt = 0; ikt < LaneCount; ikt++) {
			hitEffects [ikt].GetComponent<Renderer> ().material = notaCor [11];
			hitEffects [ikt].startColor = flashColor;

			laneTransforms [ikt].transform.Find (ResourceLoader.GetCachedString(18461)).GetComponent<ParticleSystem> ().startColor = new Color (1f, 1f, 1f);
		}

		// Clearing IsSongOver lets OnApplicationPause pause this run again.
		IsSongOver = false;



		SetSectionFlag (0);

		// Only when the first chart value v is at most 12 is the video moved to the truncated
		// value of 12 - (v - 0.75) seconds. For example, v = 4 gives 8.75, which sets time 8; v =
		// 12 gives 0.75, which sets 0; larger values leave the time unchanged.
		if (!IsVideoSkipped) {
			if (SongChart.GetValue (0, 0) <= 12) {

				float d = 0.75f;

				float p = (12 - (SongChart.GetValue (0, 0) - d)) * 1000;
				IntroVideo.time = (int)(p / 1000);
			}
		}


		// mpPanelGO is null-checked, unlike the other panels, and hidden only if it is open.
		if (mpPanelGO != null) {
			if (mpPanelGO.activeSelf) {
				mpPanelGO.SetActive (false);
			}
		}

		StartCoroutine (SpawnRoutine(false));

	}



	/// <summary>
	/// In match mode, mode becomes 2 first, which ends the time-away tracking in
	/// OnApplicationPause.
	/// </summary>
	private void ShowFinalScreen(){
		
			if (IsMatchMode) {

				mode = 2;

				// countdownStarted guards the countdown and both SaveData increments, so calls
				// made while it is set add nothing; saved values 4 and 9 become 5 and 10 once.
				if (!countdownStarted) {

					pendingMessage = ResourceLoader.GetCachedString(19522);
					countdown = 30;

					countdownStarted = true;

					StartCoroutine (BuildCountdownIterator());



					int saveconta = SaveData.GetInt (ResourceLoader.GetCachedString(16802));
					int savecontg = SaveData.GetInt (ResourceLoader.GetCachedString(16824));

					SaveData.SetInt (ResourceLoader.GetCachedString(16802), saveconta + 1);
					SaveData.SetInt (ResourceLoader.GetCachedString(16824), savecontg + 1);
				}
			}


			if (!finalScreenGO.activeSelf) {
				finalScreenGO.SetActive (true);
			}

			finalScreenGO.transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);


			if (canvasGO.activeSelf) {
				canvasGO.SetActive (false);
			}

			if (trackIndex < 175) {
				GameObject.Find (ResourceLoader.GetCachedString(19533)).GetComponent<CanvasScaler> ().matchWidthOrHeight = 0f;
			}


			// With IsSongRunning cleared, OnApplicationPause no longer pauses while results are
			// up.
			IsSongRunning = false;


			// spawnedCount now holds notesHit as a percentage of chart rows, the same expression
			// that SubmitScore stores; with integer values, 137 hits over 200 rows gives 13700 /
			// 200 = 68.
			spawnedCount = notesHit * 100 / SongChart.GetRowCount();


			// For selectedSong 1 one label shows BeatCount and spPhraseCount joined by a cached
			// separator; other songs blank both labels.
			if (selectedSong == 1) {
				GameObject.Find (ResourceLoader.GetCachedString(19550)).GetComponent<Text> ().text = BeatCount + ResourceLoader.GetCachedString(19499) + spPhraseCount;
			} else {
				GameObject.Find (ResourceLoader.GetCachedString(19503)).GetComponent<Text> ().text = string.Empty;
				GameObject.Find (ResourceLoader.GetCachedString(19550)).GetComponent<Text> ().text = string.Empty;
			}




		// While IsStarted is false, uploadStatus 0 shows a default text in white for the current
		// language, and any other value shows a cached prefix followed by the code, such as 3 when
		// SubmitScore found no login.
		if (!IsStarted) {
			if (uploadStatus == 0) {
				GameObject.Find (ResourceLoader.GetCachedString(19512)).GetComponent<Text> ().color = Color.white;

				if (languageCode == ResourceLoader.GetCachedString(16666)) {
					GameObject.Find (ResourceLoader.GetCachedString(19512)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(19504);
				} else if (languageCode == ResourceLoader.GetCachedString(17779)) {
					GameObject.Find (ResourceLoader.GetCachedString(19512)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(19462);
				} else {
					GameObject.Find (ResourceLoader.GetCachedString(19512)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(19705);
				}
			} else {
				GameObject.Find (ResourceLoader.GetCachedString(19512)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(19672) + uploadStatus;
			}
		}

		if (!IsMatchMode) {
				// More than 29 inputs replaces the status text and sets uploadStatus to 6.
				if (InputCount > 29) {
					if (languageCode == ResourceLoader.GetCachedString(16666)) {
					GameObject.Find (ResourceLoader.GetCachedString(19512)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(19674);
					} else if (languageCode == ResourceLoader.GetCachedString(17779)) {
					GameObject.Find (ResourceLoader.GetCachedString(19512)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(19593);
					} else {
					GameObject.Find (ResourceLoader.GetCachedString(19512)).GetComponent<Text> ().text = ResourceLoader.GetCachedString(21344);
					}

					uploadStatus = 6;
				}
			}



				// Both objects move to x 100; HideFinalScreen puts them back at the origin.
				GameObject.Find (ResourceLoader.GetCachedString(21329)).transform.localPosition = new Vector3 (100f, 0f, 0f);
				GameObject.Find (ResourceLoader.GetCachedString(21292)).transform.localPosition = new Vector3 (100f, 0f, 0f);




				GameObject.Find (ResourceLoader.GetCachedString(21305)).transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);


				GameObject.Find (ResourceLoader.GetCachedString(21301)).GetComponent<Text> ().text = SongChart.GetLabel ();

				// The smaller of score and the rounded sum of the three time values is shown.
				if (score <= Mathf.Round(songTime + fadeTimer + elapsedTime)) {
					// For example, a score of 1180.6 against a time sum of 1200.4 shows 1181,
					// while a score of 1234 would show 1200.
					GameObject.Find (ResourceLoader.GetCachedString(21260)).GetComponent<Text> ().text = string.Empty + Mathf.Round(score);
				} else {
					GameObject.Find (ResourceLoader.GetCachedString(21260)).GetComponent<Text> ().text = string.Empty + Mathf.Round(songTime + fadeTimer + elapsedTime);
				}
				GameObject.Find (ResourceLoader.GetCachedString(21255)).GetComponent<Text> ().text = string.Empty + bestStreak;
				// spawnedCount here is the hit percentage computed above.
				GameObject.Find (ResourceLoader.GetCachedString(21279)).GetComponent<Text> ().text = string.Empty + spawnedCount;
				GameObject.Find (ResourceLoader.GetCachedString(21480)).GetComponent<Text> ().text = string.Empty + notesHit;
				GameObject.Find (ResourceLoader.GetCachedString(21476)).GetComponent<Text> ().text = string.Empty + starCount;
				GameObject.Find (ResourceLoader.GetCachedString(21502)).GetComponent<Text> ().text = string.Empty + bonusCount;




		// Outside match mode the continue and quit buttons start disabled, the ad reward button
		// follows Ads.IsAdReady, and the extra-life button ends up enabled either way.
		if (!IsMatchMode) {
			GameObject.Find(ResourceLoader.GetCachedString(19846)).GetComponent<Animator> ().Play(ResourceLoader.GetCachedString(21451));

			ContinueButton.GetComponent<Button> ().interactable = false;
			QuitButton.GetComponent<Button> ().interactable = false;

			if (!Ads.IsAdReady()) {
				AdRewardButton.GetComponent<Button> ().interactable = false;
				ExtraLifeButton.GetComponent<Button> ().interactable = true;
			} else {
				AdRewardButton.GetComponent<Button> ().interactable = true;
			}
			ExtraLifeButton.GetComponent<Button> ().interactable = true;

		}


		// The same IsVideoSkipped guard as in PauseGame.
		if (!IsVideoSkipped) {
			IntroVideo.Pause ();
		}



	}





	/// <summary>
	/// Undoes ShowFinalScreen's placement and deactivates the panel if it is active; canvasGO and
	/// the canvas scaler are left as they are.
	/// </summary>
	private void HideFinalScreen(){
		GameObject.Find (ResourceLoader.GetCachedString(21329)).transform.localPosition = new Vector3 (0f, 0f, 0f);
		GameObject.Find (ResourceLoader.GetCachedString(21292)).transform.localPosition = new Vector3 (0f, 0f, 0f);
		if (finalScreenGO.activeSelf) {
			finalScreenGO.SetActive (false);
		}
	}



	/// <summary>
	/// The score is capped at the rounded sum of the three time values; a gap of more than 20 from
	/// that sum, or a capped score more than 20 over the estimate below, sets uploadStatus to 4 or
	/// 5 and returns before anything is saved or sent.
	/// </summary>
	private void SubmitScore(int vScore, int vSong, string vMode){

		int vHi;
		string isHi = "false";
		bool isCheat = false;

		// Example: with a time sum of 1200, a vScore of 1250 differs by 50 and sets status 4,
		// while 1215 differs by 15, passes, and is capped to vHi 1200 below.
		if (Mathf.Abs(vScore - Mathf.Round(songTime + fadeTimer + elapsedTime)) > 20) {
			isCheat = true;
			uploadStatus = 4;
		}

		if (vScore > Mathf.Round(songTime + fadeTimer + elapsedTime)) {
			vHi = (int)Mathf.Round (songTime + fadeTimer + elapsedTime);
		} else {
			vHi = vScore;
		}

		if (!isCheat) {
			
			// The estimate counts 20 per ordinary hit and 40 per spNotesHit, minus a fixed 300,
			// plus pauseTime. For example, 70 hits with 10 sp hits gives 1200 + 400 - 300 = 1300,
			// so any vHi up to 1320 passes.
			float scoreMin = (notesHit - spNotesHit) * 20;	//notas * 20
			float scoreMin2 = (spNotesHit) * 40;
			float deduct = (6 * 50);			//total / 6 corações * 50 = descontar 50 pontos a cada erro
			float scoreMin3 = scoreMin + scoreMin2 - deduct;
			scoreMin3 += pauseTime;

			if (vHi > Mathf.Round (scoreMin3) + 20) {
				uploadStatus = 5;
				isCheat = true;
			}
		}

		if (isCheat) {
			return;
		}

		// Only a capped score vHi above the saved best for this song and mode is written.
		if (vHi > SaveData.GetInt (ResourceLoader.GetCachedString (17664) + vSong + vMode)) {

			isHi = "true";
			
			// The best is written to both SaveData and ErrorLogger under one key made of a cached
			// prefix, the song number and the mode.
			SaveData.SetInt (ResourceLoader.GetCachedString (17664) + vSong + vMode, vHi);
			ErrorLogger.SetInt(ResourceLoader.GetCachedString (17664) + vSong + vMode, vHi);

			// Each field is followed by the cached separator: song, mode, vHi, bestStreak, hit
			// percentage, notesHit, spNotesHit, starCount and bonusCount; statusText closes the
			// record with no separator after it.
			string scorexmlreg = vSong + ResourceLoader.GetCachedString(18972);
			scorexmlreg += vMode + ResourceLoader.GetCachedString(18972);
			scorexmlreg += vHi + ResourceLoader.GetCachedString(18972);
			scorexmlreg += bestStreak + ResourceLoader.GetCachedString(18972);
			scorexmlreg += (notesHit * 100 / SongChart.GetRowCount()) + ResourceLoader.GetCachedString(18972);
			scorexmlreg += notesHit + ResourceLoader.GetCachedString(18972);
			scorexmlreg += spNotesHit + ResourceLoader.GetCachedString(18972);
			scorexmlreg += starCount + ResourceLoader.GetCachedString(18972);
			scorexmlreg += bonusCount + ResourceLoader.GetCachedString(18972);
			scorexmlreg += statusText;

			SaveData.SetString (ResourceLoader.GetCachedString (18948) + vSong + vMode, scorexmlreg);


			// A random value is stored under a per-mode key in both stores, and then
			// ErrorLogger.Save writes out the ErrorLogger entries.
			string tstDebug = "" + UnityEngine.Random.value;

			SaveData.SetString (ResourceLoader.GetCachedString (21440) + vMode, tstDebug);
			ErrorLogger.SetString (ResourceLoader.GetCachedString (21440) + vMode, tstDebug);

			ErrorLogger.Save ();
		}

		// Sending needs the stored login flag and a positive score; otherwise uploadStatus records
		// why (2 for zero score, 3 for not logged in).
		if (SaveData.GetString ("fbLogado") == "true") {


			// isHi reaches ScoreSubmitRoutine as the string "true" only when the save above ran.
			if (vHi > 0) {
				StartCoroutine (ScoreSubmitRoutine(isHi, vHi, vSong, vMode));
			} else {
				uploadStatus = 2;
			}

		} else {
			uploadStatus = 3;
		}

	}



	/// <summary>
	/// Key 17805 places frets 0 to 2 and moves frets 3 and 4 to x 50 without changing their
	/// rotation. Key 18946 places four frets and moves fret 4 to x 50. Any other key spreads all
	/// five, tilted 334, 348, 0, 11 and 22.75 degrees.
	/// </summary>
	private void UpdateSlotLayout(float posAtual, string modeKey) {
		if (modeKey == ResourceLoader.GetCachedString(17805)) {
			

			FretTransforms [0].transform.parent.position = new Vector3 (-2.6f, 2.23f, -10.97f);
			FretTransforms [0].transform.parent.eulerAngles = new Vector3 (0, 0, 350f);
			FretTransforms [1].transform.parent.position = new Vector3 (0.45f, 2.45f, -10.97f);
			FretTransforms [1].transform.parent.eulerAngles = new Vector3 (0, 0, 0);
			FretTransforms [2].transform.parent.position = new Vector3 (3.55f, 2.45f, -10.97f);
			FretTransforms [2].transform.parent.eulerAngles = new Vector3 (0, 0, 10f);

			FretTransforms [3].transform.parent.position = new Vector3 (50f, 2.43f, -10.97f);
			FretTransforms [4].transform.parent.position = new Vector3 (50f, 2.28f, -10.97f);
		} else {

			if (modeKey == ResourceLoader.GetCachedString(18946)) {
				FretTransforms [0].transform.parent.position = new Vector3 (-3.12f, 1.82f, -10.97f);
				FretTransforms [0].transform.parent.eulerAngles = new Vector3 (0, 0, 334f);
				FretTransforms [1].transform.parent.position = new Vector3 (-0.51f, 2.28f, -10.97f);
				FretTransforms [1].transform.parent.eulerAngles = new Vector3 (0, 0, 348f);
				FretTransforms [2].transform.parent.position = new Vector3 (1.48f, 2.45f, -10.97f);
				FretTransforms [2].transform.parent.eulerAngles = new Vector3 (0, 0, 10f);

				FretTransforms [3].transform.parent.position = new Vector3 (3.85f, 2.43f, -10.97f);
				FretTransforms [3].transform.parent.eulerAngles = new Vector3 (0, 0, 25f);
				FretTransforms [4].transform.parent.position = new Vector3 (50f, 2.28f, -10.97f);
			} else {
				FretTransforms [0].transform.parent.position = new Vector3 (-4.19f, 1.82f, -10.97f);
				FretTransforms [0].transform.parent.eulerAngles = new Vector3 (0, 0, 334f);
				FretTransforms [1].transform.parent.position = new Vector3 (-1.9f, 2.28f, -10.97f);
				FretTransforms [1].transform.parent.eulerAngles = new Vector3 (0, 0, 348f);
				FretTransforms [2].transform.parent.position = new Vector3 (0.45f, 2.45f, -10.97f);
				FretTransforms [2].transform.parent.eulerAngles = new Vector3 (0, 0, 0);

				FretTransforms [3].transform.parent.position = new Vector3 (2.84f, 2.43f, -10.97f);
				FretTransforms [3].transform.parent.eulerAngles = new Vector3 (0, 0, 11f);
				FretTransforms [4].transform.parent.position = new Vector3 (5.17f, 2.28f, -10.97f);
				FretTransforms [4].transform.parent.eulerAngles = new Vector3 (0, 0, 22.75f);
			}
		}

		// posAtual 0 gives y -3.63 and scale (0.1, 0.8), 0.5 gives y -1.815 and scale (0.55, 0.9),
		// and 1 gives y 0 and scale (1, 1).
		GameObject.Find (ResourceLoader.GetCachedString(20357)).transform.localPosition = new Vector3 (0f, -3.63f + 3.63f * posAtual, 0f);
		GameObject.Find (ResourceLoader.GetCachedString(20357)).transform.localScale = new Vector3 (posAtual * 0.9f + 0.1f, posAtual * 0.2f + 0.8f, 1f);

	}


	/// <summary>
	/// After a player error the room object is shown and the video hidden. IsVideoSkipped makes
	/// PauseGame, ResetGameState and ShowFinalScreen leave IntroVideo alone. The handler also
	/// unsubscribes itself, so a later error does not run it again.
	/// </summary>
	private void OnVideoError(VideoPlayer source, string msg)
	{
		mpRoomGO.SetActive (true);
		videoGO.SetActive (false);
		IsVideoSkipped = true;

		IntroVideo.errorReceived -= OnVideoError;
	}




}
