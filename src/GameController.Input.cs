/*
 * Turns keyboard keys, touches and device tilt into lane presses for a lane-based rhythm game, and
 * handles the pause-menu and end-of-song buttons. Update gathers every input source into LaneHeld
 * each frame and then passes each lane to SetFretState, which changes the fret's sprite and
 * position only when its state flips. LoseLife, CompleteSpPhrase and ActivateStarPower change
 * life, combo stage and star power, and they read flags shared with the rest of the partial class,
 * such as IsStarted, IsIntro and IsPaused. The button handlers share NextClickTime as a debounce,
 * so a second click within 0.3 s, or 0.8 s for the config button, is ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Surrogates;


public partial class GameController : MonoBehaviour
{
	/// <summary>
	/// Takes 2 from Life while it is above zero, so 40 becomes 38. At zero or below, match mode
	/// starts the marker animation once, with IsStarted blocking a second start; other modes start
	/// MenuRoutine and set IsWaiting. The meter is refreshed on every call, whichever branch ran.
	/// </summary>
	private void LoseLife ()
	{
		if (Life > 0) {
			Life -= 2;
		} else if (IsMatchMode) {
			if (!IsStarted) {
				IsStarted = true;
				StartCoroutine (BuildMarkerAnimationIterator ());
			}
		} else {
			StartCoroutine (MenuRoutine ());
			IsWaiting = true;
		}
		
		RefreshLifeMeter ();
	}
	
	/// <summary>
	/// Maps Life to a tier: above 40 gives 1, 21 to 40 gives 0, and 1 to 20 gives 2. At zero or
	/// below ScoreTier keeps its last value, so Life 30 gives tier 0 and a later Life of 0 still
	/// shows tier 2.
	/// </summary>
	private void RefreshLifeMeter ()
	{	//sprite da marcação		
		if (Life > 40) {
			ScoreTier = 1;
		} else if (Life > 20) {
			ScoreTier = 0;
		} else if (Life > 0) {
			ScoreTier = 2;
		}
		
		if (!IsStarted) { 
			// The track only slides while not started. Z = -10.65 + Life * 0.0575, so 40
			// gives -8.35 and 0 gives -10.65.
			TrackTransform.localPosition = new Vector3 (TrackTransform.localPosition.x, TrackTransform.localPosition.y, -10.65f + ((Life) * 0.0575f)); 
		}
		
		// The marcaTxtr sprite is assigned only when the tier differs from the last call's tier,
		// so an unchanged tier does no work.
		if (PreviousScoreTier != ScoreTier && !IsStarted) {
			ScoreMarkerRenderer.sprite = marcaTxtr [ScoreTier];
		}
		
		// This is stored even after IsStarted is set, so the sprite does not catch up on a tier
		// change that happened while it was frozen.
		PreviousScoreTier = ScoreTier;
	}
	
	private void ActivateStarPower ()
	{
		// Star power starts only after stage 2 is reached, while IsIntro is set, and with
		// IsSongRunning set.
		if (ComboStage <= 1 || !IsIntro || !IsSongRunning) {
			return;
		}
		
		// While restarting or paused, the star-power animation and sound are not played.
		if (!IsFinished && !IsPaused) {
			// Stops StreakAnimator and starts the star-power poses on the character and both
			// hands. The multiplicador label shows the cached prefix followed by twice Combo, so a
			// Combo of 3 shows 6.
			StreakAnimator.enabled = false;
			CharacterAnimator.Play (ResourceLoader.GetCachedString (20120));
			LeftHandAnimator.Play (ResourceLoader.GetCachedString (19948));
			RightHandAnimator.Play (ResourceLoader.GetCachedString (19948));
			multiplicador.GetComponent<Text> ().material = notaCor [14];
			multiplicador.text = ResourceLoader.GetCachedString (20095) + (Combo * 2);
			
			// These two flags are set only here, and only when the pose and sound actually played.
			IsSpActive = true;
			IsFinalStage = true;
			PlaySound (1);
		}
	}
	
	/// <summary>
	/// Runs only when CurrentHitCount equals PreviousHitCount. It then plays the hit animation on
	/// this note's fret and on the frets of any chord partners, plays sound 0 and moves the combo
	/// stage up by one.
	/// </summary>
	private void CompleteSpPhrase (int noteIndex, int lane)
	{
		if (CurrentHitCount != PreviousHitCount) {
			return;
		}
		
		// The first and last rows have no neighbour on one side. Rows with the same time as this
		// note are chords, and their frets animate too.
		if (noteIndex > 0 && noteIndex < SongChart.GetRowCount () - 1) {
			// SongChart rows use column 0 as the note time and column 2 as the lane index. A
			// neighbour row with exactly the same time counts as part of the chord.
			float noteTime = SongChart.GetValue (noteIndex, 0);
			if (SongChart.GetValue (noteIndex - 1, 0) == noteTime) {
				int prevLane = (int)SongChart.GetValue (noteIndex - 1, 2);
				FretTransforms [prevLane].GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (19961));
			}
			if (SongChart.GetValue (noteIndex + 1, 0) == noteTime) {
				int nextLane = (int)SongChart.GetValue (noteIndex + 1, 2);
				FretTransforms [nextLane].GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (19961));
			}
		}
		
		// The lane's Animator is enabled before Play so the hit animation can run even if that
		// animator had been switched off.
		FretTransforms [lane].GetComponent<Animator> ().enabled = true;
		FretTransforms [lane].GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (19961));
		FeedbackAnimator.Play (ResourceLoader.GetCachedString (18584));
		PlaySound (0);
		
		// Both hit counters go back to 0, which keeps them equal, so the guard at the top lets the
		// next phrase through.
		BeatCount++;
		CurrentHitCount = 0;
		PreviousHitCount = 0;
		IsNoteHeld = false;
		
		// The stage stops at 4. A negative stage is never raised here, so it stays negative until
		// other code changes it.
		if (ComboStage >= 4 || ComboStage < 0) {
			return;
		}
		
		// Example: going from stage 1 to 2 plays the character animation and the streak state
		// named with suffix 2. Going from 0 to 1 plays the suffixed state and then a second state
		// on StreakAnimator.
		ComboStage++;
		if (ComboStage == 2) {
			CharacterAnimator.Play (ResourceLoader.GetCachedString (19964));
		}
		StreakAnimator.Play (ResourceLoader.GetCachedString (19958) + ComboStage);
		
		if (ComboStage == 1) {
			StreakAnimator.Play (ResourceLoader.GetCachedString (19915));
		}
	}
	
	/// <summary>
	/// Runs every frame in a fixed order: forced pause, spin angle, intro video, keys, tilt,
	/// touches, pause buttons, special-mode button, and last the frets. Because the frets come
	/// last, every input source has written LaneHeld before any fret changes.
	/// </summary>
	void Update ()
	{
		// A forced pause is undone at once in match mode. Otherwise it opens the pause menu.
		if (Music.pauseForcado) {
			if (IsMatchMode) {
				Music.Resume ();
			} else {
				PauseGame ();
			}
		}
		
		// Adds 2 per unpaused frame and wraps above 360, so 360 goes to 362 and then to 2.
		if (!IsPaused) {
			SpinAngle += 2;
			if (SpinAngle > 360) {
				SpinAngle -= 360;
			}
		}
		
		
		if (!IsVideoSkipped) { 
			
			// Past 70.95 s the intro video jumps back to 12 s and loops that section.
			if (IntroVideo.time > 70.95f) {
				IntroVideo.time = 12; //repete video 
			}
			// IsVideoSynced makes this alignment run once, on the first frame the video has passed
			// 0.1 s.
			if (IntroVideo.time > 0.1f && !IsVideoSynced) {
				
				IsVideoSynced = true;
				
				// Alignment applies only when the first note is at 7.575 s or earlier, since 7.575
				// + 4.425 = 12.
				if (SongChart.GetValue (0, 0) + 4.425f <= 12f) {
					// Worked example: first note at 5 s and 2 s since the video started gives 12 -
					// (9.425 - 3.7) = 6.275 s, scaled to 6275 and back, so it lands on 6.275.
					float timeSync = (12 - ((SongChart.GetValue (0, 0) + 4.425f) - (1.7f + (Time.timeSinceLevelLoad - VideoStartTime)))) * 1000;
					IntroVideo.time = timeSync / 1000;
				}
			}	
		}
		
		
		
		// Keys are read only in GameState 4 while unpaused, before the song ends and with input
		// enabled. For each of the five lane keys, key-down holds the lane and sets AnyKeyDown,
		// and key-up releases it and adds one to InputCount.
		if (!IsPaused && (GameState == 4) && !IsSongOver && IsInputEnabled) {
			
			if (Input.GetKeyDown (ResourceLoader.GetCachedString (17805))) { 					
				AnyKeyDown = true;
				LaneHeld [0] = true;
			} else {
				if (Input.GetKeyUp (ResourceLoader.GetCachedString (17805))) { 
					InputCount += 1;
					LaneHeld [0] = false;
				}
			}
			if (Input.GetKeyDown (ResourceLoader.GetCachedString (19907))) { 
				AnyKeyDown = true;
				LaneHeld [1] = true;
			} else {
				if (Input.GetKeyUp (ResourceLoader.GetCachedString (19907))) { 
					InputCount += 1;
					LaneHeld [1] = false;
				}
			}
			if (Input.GetKeyDown (ResourceLoader.GetCachedString (19909))) { 					
				AnyKeyDown = true;
				LaneHeld [2] = true;
			} else {
				if (Input.GetKeyUp (ResourceLoader.GetCachedString (19909))) { 
					InputCount += 1;
					LaneHeld [2] = false;
				}
			}
			if (Input.GetKeyDown (ResourceLoader.GetCachedString (19911))) { 					
				AnyKeyDown = true;
				LaneHeld [3] = true;
			} else {
				if (Input.GetKeyUp (ResourceLoader.GetCachedString (19911))) { 
					InputCount += 1;
					LaneHeld [3] = false;
				}
			}
			if (Input.GetKeyDown (ResourceLoader.GetCachedString (19929))) { 					
				AnyKeyDown = true;
				LaneHeld [4] = true;
			} else {
				if (Input.GetKeyUp (ResourceLoader.GetCachedString (19929))) { 
					InputCount += 1;
					LaneHeld [4] = false;
				}
			}
			
			// The star-power key adds to InputCount as well. The total is then capped at 100.
			if (Input.GetKeyDown (ResourceLoader.GetCachedString (19931))) {
				InputCount += 1;
				ActivateStarPower ();					
			}
			
			if (InputCount > 100) {
				InputCount = 100;
			}
		}
		
		// Tilt control works only when OptionState is 1, the value the option toggle in the pause
		// menu switches on.
		if (OptionState == 1) { 
			// A ShakeBaseline of 10 skips the comparison until a real baseline is sampled below.
			if (ShakeBaseline != 10f) {
				Vector3 tilt = Input.acceleration;
				
				// A jump of more than 0.5 from the baseline arms the shake first. Only a second
				// jump inside the same window starts star power, so a single jolt does nothing.
				if (Mathf.Abs (tilt.y - ShakeBaseline) > 0.5f) {					
					if (!ShakeArmed) {
						ShakeArmed = true;
					} else {
						ActivateStarPower ();
					}
				}
			}
			
			// Counts 10 frames and resets on the 11th, clearing the armed flag and taking a new
			// baseline. A shake has to come twice within one 11-frame window to start star power.
			if (ShakeSampleCount < 10) {
				ShakeSampleCount++;
			} else {
				ShakeArmed = false;
				ShakeSampleCount = 0;
				
				ShakeBaseline = Input.acceleration.y;
			}
		}	
		
		// While no key press is recorded, every lane is cleared each frame. The touch loop below
		// then sets only the lanes touched this frame.
		if (!AnyKeyDown) {
			for (int i = 0; i < LaneCount; i++) {
				LaneHeld [i] = false; 
			}
		}			    
		
		// 3000, 3000 marks "no touch". The drag check further down treats an x of 2900 or more as
		// no touch.
		TouchPosition = new Vector3 (3000, 3000, 0);
		
		// With several touches, TouchPosition ends as the last touch's position.
		for (int i=0; i<Input.touchCount; i++) {
			// Any touch clears AnyKeyDown, so on the next frame the lanes are reset and rebuilt
			// from the touches alone.
			AnyKeyDown = false; 
			
			Touch touch = Input.GetTouch (i);
			TouchPosition = touch.position;
			
			if ((touch.phase == TouchPhase.Began) || (touch.phase == TouchPhase.Moved) || (touch.phase == TouchPhase.Stationary)) {					
				
				if (!IsPaused && (GameState == 4) && !IsSongOver && !IsSpecialMode && IsInputEnabled) {
					// Turns the screen point into a world point at depth 10 from the main camera,
					// so the bounds below are in world units.
					Vector3 StartTrackCoordinate = Camera.main.ScreenToWorldPoint (new Vector3 (touch.position.x, touch.position.y, 10));
					
					//toque central				
					if ( ((StartTrackCoordinate.y < 3.5f && StartTrackCoordinate.y > 0.1f && StartTrackCoordinate.x > -3f && StartTrackCoordinate.x < 10.5f) || 
					(StartTrackCoordinate.y < 2.4f && StartTrackCoordinate.y > 0.1f && StartTrackCoordinate.x < -3f && StartTrackCoordinate.x > -10.5f))) {							
						 // The star-power zone is made of two world-space rectangles: y 0.1 to 3.5
						 // for x from -3 to 10.5, and y 0.1 to 2.4 for x from -10.5 to -3. A touch
						 // that is held there calls ActivateStarPower on every frame.
						 ActivateStarPower ();
					}
					
					for (int j=0; j<LaneCount; j++) {
						
						// ModeKey picks the layout, and only touches below y 0 count. The first
						// key gives 3 lanes split at -2.2 and 2.6; the second gives 4 lanes split
						// at -4.4, 0 and 4.4; any other value gives 5 lanes split at -5.5, -1.85,
						// 1.85 and 5.5. Example in 5 lanes: x = 3 falls to lane 3.
						if (ModeKey == ResourceLoader.GetCachedString (17805)) {
							if (StartTrackCoordinate.y < 0 && StartTrackCoordinate.x > -9 && StartTrackCoordinate.x < 9) {									
						
								if (StartTrackCoordinate.x < -2.2f) {
									LaneHeld [0] = true;
								} else { 
									if (StartTrackCoordinate.x < +2.6f) {
										LaneHeld [1] = true;
									} else { 
										LaneHeld [2] = true;
									}
								}
							}
							
						} else if (ModeKey == ResourceLoader.GetCachedString (18946)) {
							if (StartTrackCoordinate.y < 0 && StartTrackCoordinate.x > -11 && StartTrackCoordinate.x < 11) {									
						
								if (StartTrackCoordinate.x < -4.4f) {
									LaneHeld [0] = true;
								} else { 
									if (StartTrackCoordinate.x < +0f) {
										LaneHeld [1] = true;
									} else { 
										if (StartTrackCoordinate.x < +4.4f) {
												LaneHeld [2] = true;
										} else {
											LaneHeld [3] = true;
										}
									}
								}
							}
							
						} else {
						
							if (StartTrackCoordinate.y < 0 && StartTrackCoordinate.x > -12 && StartTrackCoordinate.x < 12) {									
						
								if (StartTrackCoordinate.x < -5.5f) {
									LaneHeld [0] = true;
								} else { 
									if (StartTrackCoordinate.x < -1.85f) {
										LaneHeld [1] = true;
									} else { 
										if (StartTrackCoordinate.x < +1.85f) {
											LaneHeld [2] = true;
										} else { 
											if (StartTrackCoordinate.x < +5.5f) {
												LaneHeld [3] = true;
											} else { 
												LaneHeld [4] = true;
											}
										}
									}
								}
							}
						}
					}						
				}
			}
			
			
			// On the pause, song-over and special screens, this records where the touch began and
			// whether it ended. TouchReleased is reset for each touch, so the last touch decides
			// it.
			if (IsPaused || IsSongOver || IsSpecialMode) {
				if (touch.phase == TouchPhase.Began) {
					TouchStartPosition = TouchPosition;		
				} 
				
				TouchReleased = false;
				if (touch.phase == TouchPhase.Ended) {
					TouchReleased = true;
				}
			}			
		}
		
		
		if (IsPaused) { 
			
			if (pauseControlGO.activeSelf == true) {
				
				// Each button works as press-then-release. The touch must begin on the button;
				// sliding off clears TouchStartPosition and cancels the press, and releasing on it
				// after the debounce runs the action. This one resumes play and restarts spawning.
				if (GameObject.Find (ResourceLoader.GetCachedString (20164)).GetComponent<GUITexture> ().HitTest (TouchStartPosition)) {
					if (!GameObject.Find (ResourceLoader.GetCachedString (20164)).GetComponent<GUITexture> ().HitTest (TouchPosition)) { 
						TouchStartPosition = new Vector3 (3000, 3000, 0); 
					}
					if ((TouchReleased) && (NextClickTime < Time.realtimeSinceStartup)) {
						NextClickTime = Time.realtimeSinceStartup + 0.3f;
						StartCoroutine (CreateToggleRoutine (false));	
						TouchStartPosition = new Vector3 (3000, 3000, 0); 
						UnpauseGame ();
						SetSectionFlag (0);
						StartCoroutine (SpawnRoutine (false));				
					}
				}
				
				
				// IsFinished is set before ResetGameState, so ActivateStarPower will not play its
				// effects while the restart runs.
				if (GameObject.Find (ResourceLoader.GetCachedString (20209)).GetComponent<GUITexture> ().HitTest (TouchStartPosition)) {
					if (!GameObject.Find (ResourceLoader.GetCachedString (20209)).GetComponent<GUITexture> ().HitTest (TouchPosition)) { 
						TouchStartPosition = new Vector3 (3000, 3000, 0); 
					}
					if ((TouchReleased) && (NextClickTime < Time.realtimeSinceStartup)) {
						NextClickTime = Time.realtimeSinceStartup + 0.3f;
						StartCoroutine (CreateToggleRoutine (false));	
						TouchStartPosition = new Vector3 (3000, 3000, 0); 
						
						IsPaused = false;
						
						UnpauseGame ();
						
						IsFinished = true;
						
						ResetGameState ();
					}
				}
				
				// Plays the button's animation and loads one of two levels, depending on
				// IsMatchMode.
				if (GameObject.Find (ResourceLoader.GetCachedString (20173)).GetComponent<GUITexture> ().HitTest (TouchStartPosition)) {
					if (!GameObject.Find (ResourceLoader.GetCachedString (20173)).GetComponent<GUITexture> ().HitTest (TouchPosition)) { 
						TouchStartPosition = new Vector3 (3000, 3000, 0); 
					}
					if ((TouchReleased) && (NextClickTime < Time.realtimeSinceStartup)) {
						NextClickTime = Time.realtimeSinceStartup + 0.3f;
						TouchStartPosition = new Vector3 (3000, 3000, 0); 
						
						GameObject.Find (ResourceLoader.GetCachedString (20173)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (17735));
						
						if (!IsMatchMode) {
							FadeController.BeginLoadLevel (ResourceLoader.GetCachedString (16658));
						} else {
							FadeController.BeginLoadLevel (ResourceLoader.GetCachedString (17648));
						}
					}
				}	
				
				
				// Uses a longer 0.8 s debounce. It plays the same exit animation on all four pause
				// buttons before building the config panel.
				if (GameObject.Find ("gotoConfig").GetComponent<GUITexture> ().HitTest (TouchStartPosition)) {
					if (!GameObject.Find ("gotoConfig").GetComponent<GUITexture> ().HitTest (TouchPosition)) { 
						TouchStartPosition = new Vector3 (3000, 3000, 0); 
					}
					if ((TouchReleased) && (NextClickTime < Time.realtimeSinceStartup)) {
						NextClickTime = Time.realtimeSinceStartup + 0.8f;							
						PlaySound (6);
						TouchStartPosition = new Vector3 (3000, 3000, 0); 
						
						GameObject.Find (ResourceLoader.GetCachedString (20209)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (17780));
						GameObject.Find (ResourceLoader.GetCachedString (20173)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (17780));
						GameObject.Find (ResourceLoader.GetCachedString (20164)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (17780));
						GameObject.Find ("gotoConfig").GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (17780));
						
						StartCoroutine (CreateConfigPanelRoutine ());
					}
				}	
				
				if (GameObject.Find (ResourceLoader.GetCachedString (19921)).GetComponent<GUITexture> ().HitTest (TouchStartPosition)) {
					if (!GameObject.Find (ResourceLoader.GetCachedString (19921)).GetComponent<GUITexture> ().HitTest (TouchPosition)) { 
						TouchStartPosition = new Vector3 (3000, 3000, 0); 
					}
					if ((TouchReleased) && (NextClickTime < Time.realtimeSinceStartup)) {
						NextClickTime = Time.realtimeSinceStartup + 0.3f;							
						PlaySound (6);
						TouchStartPosition = new Vector3 (3000, 3000, 0); 
						
						// Only OptionState 1 turns into 2; any other value becomes 1. The label is
						// cleared for 2 and set to a cached text for 1.
						if (OptionState == 1) { 
							GameObject.Find (ResourceLoader.GetCachedString (20079)).GetComponent<GUIText> ().text = string.Empty;
							OptionState = 2;
						} else {
							GameObject.Find (ResourceLoader.GetCachedString (20079)).GetComponent<GUIText> ().text = ResourceLoader.GetCachedString (20093);
							
							OptionState = 1;										
						}						
					}
				} 
			
				// Saves the settings and resumes. The phase key depends on SongSource, and
				// OptionState is saved next to it.
				if (GameObject.Find (ResourceLoader.GetCachedString (19885)).GetComponent<GUITexture> ().HitTest (TouchStartPosition)) {
					if (!GameObject.Find (ResourceLoader.GetCachedString (19885)).GetComponent<GUITexture> ().HitTest (TouchPosition)) { 
						TouchStartPosition = new Vector3 (3000, 3000, 0); 
					}
					if ((TouchReleased) && (NextClickTime < Time.realtimeSinceStartup)) {
						NextClickTime = Time.realtimeSinceStartup + 0.3f;							
						TouchStartPosition = new Vector3 (3000, 3000, 0); 
						PlaySound (6);
						
						GameObject.Find (ResourceLoader.GetCachedString (19885)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (17780));
						GameObject.Find (ResourceLoader.GetCachedString (19878)).GetComponent<Animator> ().Play ("configSai");
						GameObject.Find (ResourceLoader.GetCachedString (19849)).GetComponent<Animator> ().Play ("configSai");
						
						// SongSource 3 stores its phase under a separate key from the other
						// sources.
						if (SongSource != 3) {
							SaveData.SetInt (ResourceLoader.GetCachedString (20336), CurrentPhase);
						} else {
							SaveData.SetInt (ResourceLoader.GetCachedString (20299), CurrentPhase);
						}
						SaveData.SetInt (ResourceLoader.GetCachedString (20373), OptionState);
						
						// Each phase step moves the scroll by 0.02083, so CurrentPhase 3 gives
						// BaseOffset - 0.06249.
						ScrollOffset = BaseOffset - CurrentPhase * 0.02083f;
						
						StartCoroutine (CreateToggleRoutine (false));	
						TouchStartPosition = new Vector3 (3000, 3000, 0); 
						
						UnpauseGame ();
						SetSectionFlag (0);
						StartCoroutine (SpawnRoutine (false));		
					}
				}
			}				
				
			// While paused with dragging enabled, a real touch below y -0.35 or outside x ±14
			// starts CreateToggleRoutine(true). This is skipped while an ad is showing, and it
			// repeats on every frame the touch stays there.
			if (IsPaused && IsDragEnabled && (TouchPosition.x < 2900f))  {	
				Vector3 StartTrackCoordinate = Camera.main.ScreenToWorldPoint (new Vector3 (TouchPosition.x, TouchPosition.y, 10));
				if (StartTrackCoordinate.y < -0.35f || StartTrackCoordinate.x < -14 || StartTrackCoordinate.x > 14) {
					if (!IsAdShowing) {	
						StartCoroutine (CreateToggleRoutine (true));
					} 
				}
			}
		}	
		
		// In special mode with SongSource 3, StartButton uses the same press-then-release pattern
		// to load a level. A null StartButton is skipped.
		if (IsSpecialMode) {
			if (SongSource == 3) {
				if (StartButton != null) {
					if (StartButton.GetComponent<GUITexture>().HitTest (TouchStartPosition)) {
						if (!StartButton.GetComponent<GUITexture>().HitTest (TouchPosition)) {
							TouchStartPosition = new Vector3 (3000, 3000, 0); 
						}
						if (TouchReleased && (NextClickTime < Time.realtimeSinceStartup)) {
							NextClickTime = Time.realtimeSinceStartup + 0.3f;
							TouchStartPosition = new Vector3 (3000, 3000, 0); 
							
							FadeController.BeginLoadLevel (ResourceLoader.GetCachedString (16658));
						}
					}
				}
			}
		}
		
		
		// This is the only place LaneHeld reaches the frets. It runs once per lane, even for lanes
		// whose state has not changed.
		for (int k=0; k<LaneCount; k++) {
			 SetFretState (k, LaneHeld [k]);
		} 
	}
	
	
	/// <summary>
	/// i must be a valid index into LaneActive; nothing here checks it.
	/// </summary>
	public bool IsLaneActive (int i)
	{
		return LaneActive [i];
	}
	
	
	/// <summary>
	/// Does nothing when the lane already has the requested state. A press raises the sprite to y
	/// 0.232, shows that lane's fretBt sprite, sets LaneAnimating and sets a cooldown 0.07 s ahead.
	/// A release lowers it to y 0.032 and shows the shared sprite fretBt[5], so fretBt needs at
	/// least six entries.
	/// </summary>
	private void SetFretState (int fret_nn, bool state)
	{
		
		if (state == IsLaneActive (fret_nn)) {
			return;
		}
	
		if (state) {
			//if pressed
			LaneActive [fret_nn] = true;
			LaneAnimating [fret_nn] = true;
			LaneCooldown [fret_nn] = Time.time + 0.07f;
			
			FretRenderers [fret_nn].transform.localPosition = new Vector3 (FretRenderers [fret_nn].transform.localPosition.x, 0.232f, -12); 
			FretRenderers [fret_nn].sprite = fretBt [fret_nn];
			
		} else {
			//if is not pressed	
			LaneActive [fret_nn] = false;
			
			FretRenderers [fret_nn].transform.localPosition = new Vector3 (FretRenderers [fret_nn].transform.localPosition.x, 0.032f, -12); 
			FretRenderers [fret_nn].sprite = fretBt [5];
		}
	}
	
	/// <summary>
	/// Rounds down to a multiple of GridStep. With a step of 0.25, 1.6 gives 1.5 and -0.1 gives
	/// -0.25. A GridStep of 0 gives a non-finite result.
	/// </summary>
	private float SnapToGrid (float n)
	{
		return (Mathf.Floor (n / GridStep)) * GridStep;
	}	
	
	
	private void RetrySong ()
	{
		// The click sound plays before any guard, so rejected clicks are still heard.
		PlaySound (6);
		
		if (IsPaused) {
			return;
		}
		if (!IsIntro) {
			return;
		}
		// Retrying needs the song to be over and its upload status set (not 0).
		if (!IsSongOver || uploadStatus == 0) {
			return;
		}
		if (NextClickTime < Time.realtimeSinceStartup) {
			NextClickTime = Time.realtimeSinceStartup + 0.3f;
		} else {
			return;
		}
		StartCoroutine (CreateToggleRoutine (false));		
		StartCoroutine (EndGameRoutine(false));
	}	
	
	/// <summary>
	/// Uses the same guards as RetrySong. It closes the toggle panel only if an ad is showing, then
	/// loads a level chosen by IsMatchMode.
	/// </summary>
	private void QuitToMenu ()
	{
		PlaySound (6);
		
		if (IsPaused) {
			return;
		}
		if (!IsIntro) {
			return;
		}
		if (!IsSongOver || uploadStatus == 0 || !(NextClickTime < Time.realtimeSinceStartup)) {
			return;
		}
		NextClickTime = Time.realtimeSinceStartup + 0.3f;
		
		if (IsAdShowing) {
			StartCoroutine (CreateToggleRoutine (false));
		}
		
		if (!IsMatchMode) {
			FadeController.BeginLoadLevel (ResourceLoader.GetCachedString (16658));
		} else {
			FadeController.BeginLoadLevel (ResourceLoader.GetCachedString (17648));
		}
	}	
	
	/// <summary>
	/// Locks the ad and extra-life buttons. If an ad is ready, it adds 5 to the stored ad count and
	/// shows the ad; otherwise it adds 1. The try count goes up by 1 either way, so an ad count of
	/// 2 becomes 7 or 3. Continue and quit are then enabled.
	/// </summary>
	private void ShowRewardedAd ()
	{		
		PlaySound (6);
		
		if (IsPaused) {
			return;
		}
		if (!IsIntro) {
			return;
		}
		if (!IsSongOver || uploadStatus == 0 || !(NextClickTime < Time.realtimeSinceStartup)) {
			return;
		}
		NextClickTime = Time.realtimeSinceStartup + 0.3f;
		
		AdRewardButton.GetComponent<Button> ().interactable = false;
		ExtraLifeButton.GetComponent<Button> ().interactable = false;
		
		int adCount = SaveData.GetInt (ResourceLoader.GetCachedString (16802));
		int tryCount = SaveData.GetInt (ResourceLoader.GetCachedString (16824));
		
		if (Ads.IsAdReady ()) {			
			SaveData.SetInt (ResourceLoader.GetCachedString (16802), adCount + 5);
			SaveData.SetInt (ResourceLoader.GetCachedString (16824), tryCount + 1);
			// The same cached string is used as the save key and as the ad placement that
			// OnAdCompleted checks.
			Ads.ShowAd (OnAdCompleted, ResourceLoader.GetCachedString (16802));
			IsAdShowing = true;
			StartCoroutine (CreateToggleRoutine (false));
		} else {			
			SaveData.SetInt (ResourceLoader.GetCachedString (16802), adCount + 1);
			SaveData.SetInt (ResourceLoader.GetCachedString (16824), tryCount + 1);
		}
		
		ContinueButton.GetComponent<Button> ().interactable = true;
		QuitButton.GetComponent<Button> ().interactable = true;
		GameObject.Find (ResourceLoader.GetCachedString (19846)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (19871));
	}
	
	/// <summary>
	/// Only logs a message, and only when the placement matches and the ad played to the end. It
	/// grants nothing itself.
	/// </summary>
	private void OnAdCompleted (string placement, bool finished)
	{
		if (placement == ResourceLoader.GetCachedString (16802) && finished) {
			Debug.Log (ResourceLoader.GetCachedString (19862));
		}
	}
	
	/// <summary>
	/// Like ShowRewardedAd's no-ad branch, but without the uploadStatus check. Both counters go up
	/// by 1 and the continue and quit buttons are enabled.
	/// </summary>
	private void SkipRewardedAd ()
	{
		PlaySound (6);
		
		if (IsPaused) {
			return;
		}
		if (!IsIntro) {
			return;
		}
		if (!IsSongOver || !(NextClickTime < Time.realtimeSinceStartup)) {
			return;
		}
		NextClickTime = Time.realtimeSinceStartup + 0.3f;
		
		AdRewardButton.GetComponent<Button> ().interactable = false;
		ExtraLifeButton.GetComponent<Button> ().interactable = false;
		
		int adCount = SaveData.GetInt (ResourceLoader.GetCachedString (16802));
		int tryCount = SaveData.GetInt (ResourceLoader.GetCachedString (16824));
		SaveData.SetInt (ResourceLoader.GetCachedString (16802), adCount + 1);
		SaveData.SetInt (ResourceLoader.GetCachedString (16824), tryCount + 1);
		
		ContinueButton.GetComponent<Button> ().interactable = true;
		QuitButton.GetComponent<Button> ().interactable = true;
		GameObject.Find (ResourceLoader.GetCachedString (19846)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (19871));
	}
	
	/// <summary>
	/// Has no state checks, only the debounce. It loads the same level as the match-mode quit.
	/// </summary>
	private void ExitToLobby ()
	{
		PlaySound (6);
		
		if (NextClickTime < Time.realtimeSinceStartup) {
			NextClickTime = Time.realtimeSinceStartup + 0.3f;
			FadeController.BeginLoadLevel (ResourceLoader.GetCachedString (17648));
		}
	}
	
	/// <summary>
	/// Swaps the colours of the two tab images: this one turns grey at 0.3 and the other black,
	/// both at alpha 0.7. HideLinkPanel does the reverse swap.
	/// </summary>
	private void ShowLinkPanel ()
	{	
		PlaySound (6);
		
		if (!(NextClickTime < Time.realtimeSinceStartup)) {
			return;
		}
		NextClickTime = Time.realtimeSinceStartup + 0.3f;
		
		GameObject.Find (ResourceLoader.GetCachedString (18877)).GetComponent<Image> ().color = new Color (0.3f, 0.3f, 0.3f, 0.7f);				

		GameObject.Find (ResourceLoader.GetCachedString (18870)).GetComponent<Image> ().color = new Color (0, 0, 0, 0.7f);
		
		// The getter and setter delegates are created once and then reused by both panel methods
		// for their tweens.
		if (LinkPanelGetter == null) {
			LinkPanelGetter = new DOGetter<Vector2Wrapper> (ReadPanelPos);
		}
		if (LinkPanelSetter == null) {
			LinkPanelSetter = new DOSetter<Vector2Wrapper> (WritePanelPos);
		}
		
		// Slides the link panel to the origin over 0.4 s. HideLinkPanel below moves it back to x
		// 685.
		DOTween.To (LinkPanelGetter, LinkPanelSetter, (Vector2) Vector3.zero, 0.4f);
	}	
	
	/// <summary>
	/// Mirrors ShowLinkPanel: it swaps the tab colours back and tweens the panel to x 685 over 0.4
	/// s, using the same debounce.
	/// </summary>
	private void HideLinkPanel ()
	{	 
		PlaySound (6);
		
		if (!(NextClickTime < Time.realtimeSinceStartup)) {
			return;
		}
		NextClickTime = Time.realtimeSinceStartup + 0.3f;
		
		GameObject.Find (ResourceLoader.GetCachedString (18870)).GetComponent<Image> ().color = new Color (0.3f, 0.3f, 0.3f, 0.7f);
		GameObject.Find (ResourceLoader.GetCachedString (18877)).GetComponent<Image> ().color = new Color (0, 0, 0, 0.7f);				
		
		if (LinkPanelGetter == null) {
			LinkPanelGetter = new DOGetter<Vector2Wrapper> (ReadPanelPos);
		}
		if (LinkPanelSetter == null) {
			LinkPanelSetter = new DOSetter<Vector2Wrapper> (WritePanelPos);
		}
		
		DOTween.To (LinkPanelGetter, LinkPanelSetter, (Vector2) new Vector3 (685, 0, 0), 0.4f);
	}	
}
