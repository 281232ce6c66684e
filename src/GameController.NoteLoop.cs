using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.Video;
using PathologicalGames;

public partial class GameController : MonoBehaviour {
	void SpawnNote(int line, int type, float sustain, int sp){
		bool spSet = false;
		float x = 0f;
		if(type == 0){
			if(ModeKey == ResourceLoader.GetCachedString(17805)){
				x = -3f;
			}else if(ModeKey == ResourceLoader.GetCachedString(18946)){
				x = -4.1f;
			}else{
				x = -5f;
			}
		}else if(type == 1){
			if(ModeKey == ResourceLoader.GetCachedString(17805)){
				x = 0f;
			}else if(ModeKey == ResourceLoader.GetCachedString(18946)){
				x = -1.375f;
			}else{
				x = -2.5f;
			}
		}else if(type == 2){
			if(ModeKey == ResourceLoader.GetCachedString(17805)){
				x = 3f;
			}else if(ModeKey == ResourceLoader.GetCachedString(18946)){
				x = 1.375f;
			}else{
				x = 0f;
			}
		}else if(type == 3){
			if(ModeKey == ResourceLoader.GetCachedString(18946)){
				x = 4.1f;
			}else{
				x = 2.5f;
			}
		}else if(type == 4){
			x = 5f;
		}//X position	
		Vector3 position = new Vector3(x, 0.1f, spawnZ);
		Quaternion rotation = Quaternion.identity;//Standard note position and rotation
		Transform notaInstance;//Variable to store spawned note
		notaInstance = PoolManager.Pools[ResourceLoader.GetCachedString(20136)].Spawn(nota.transform, position, rotation);//Spawn note prefab
		SpawnTrail(notaInstance, sustain, type);//Add sustain rastro to note
		Nota nt = notaInstance.GetComponent<Nota>();//Grab note script
		nt.qNota = type;//Tell note what it is
		nt.acertada = 0;//Set note as missing
		nt.acertRastro = 0;
		nt.status = 0;//Not activated
		// An acertRastro value of 3 marks a note with no sustain. The hold logic only runs for
		// notes whose chart sustain is above zero, so this note never enters it.
		if(sustain == 0f) nt.acertRastro = 3;//No rastro/sustain so automatically set correct as done
		missedNotes.Add(notaInstance.transform.Find(ResourceLoader.GetCachedString(20130)));//Put transform of mesh into list for mesh changes
		// Only one song index uses sp notes. For every other song the note falls through to the
		// normal mesh and color below.
		if((sp == 1)&&(selectedSong == 1)){//Line contains sp
			// nextNoteIndex holds the sequence already consumed by a hit or miss. Notes that join
			// that sequence while it is in progress keep the plain look.
			if((!isSongStarted)||(isSongStarted && nextNoteIndex != spPhraseCount)){//Note is not part of chart or another note is already set as sp for one line
				(missedNotes[missedNotes.Count - 1]).GetComponent<MeshFilter>().mesh = notaMesh[1];//Change mesh
				(missedNotes[missedNotes.Count - 1]).GetComponent<Renderer>().material = notaCor[type + 5];//Change color
			}
			// spChainLength counts sp notes on consecutive lines. It restarts at 0 on the first
			// line without sp, so the second note of a chain gets notaSP 2.
			spChainLength++;//Count how many times sp changed on current line
			nt.notaSP = spChainLength;//Save sp count on line
			spSet = true;//There's an sp on this line
			// Looks ahead one line to decide the chain role. 4 is a lone sp note, 1 starts a
			// chain, 2 continues it and 3 closes it. Hit handling branches on these values.
			if(line + 1 < SongChart.GetRowCount()){//Look for next line to connect SP set
				if((int)SongChart.GetValue(line + 1, 3) == 0){//No sp on next line
					if(!isSongStarted){//Not part of chart
						nt.notaSPab = 4;//Sp notes will be connected with particle
						// spPhraseCount is the running sequence id. It only grows when a new chain
						// or lone note begins, so all notes of one chain share the same notaSPseq.
						spPhraseCount++;//Sp sequence
					}else{
						nt.notaSPab = 3;//Sp notes are not connected
					}
				}else{
					if(!isSongStarted){//Not part of chart
						nt.notaSPab = 1;//Start connection
						isSongStarted = true;
						spPhraseCount++;//Sp sequence
					}else{
						nt.notaSPab = 2;//Sp notes are connected
					}
				}
			}
			nt.notaSPseq = spPhraseCount;//Sequence to be used in SP count
		}
		if(!spSet){//No sp activated on that line
			// The base mesh is swapped back only when the pooled note still carries another mesh,
			// because a reused note may keep the sp mesh from its last use.
			if((missedNotes[missedNotes.Count - 1]).GetComponent<MeshFilter>().mesh.name != ResourceLoader.GetCachedString(20153)){//Last note mesh was with sp
				(missedNotes[missedNotes.Count - 1]).GetComponent<MeshFilter>().mesh = notaMesh[0];//Mesh that was just added to list
			}
			(missedNotes[missedNotes.Count - 1]).GetComponent<Renderer>().material = notaCor[type];//Set color
			nt.notaSP = 0;//Not an sp
			nt.notaSPab = 0;
			// Clearing isSongStarted here ends any open chain. The next sp line then starts a new
			// sequence.
			isSongStarted = false;//End of possible sp chart
			spChainLength = 0;
		}
		(missedNotes[missedNotes.Count - 1]).transform.eulerAngles = new Vector3(0f, 0f, 0f);
		// The chart line number is encoded in the name and parsed back in FixedUpdate. Changing
		// this format breaks that parse.
		notaInstance.name = ResourceLoader.GetCachedString(20151) + line;//Set new note line
		// activeNotes, missedNotes and hitNotes are parallel lists. Every spawn adds exactly one
		// entry to each, and every removal removes from all three at the same index.
		activeNotes.Add(notaInstance);//Add note to list
	}
	/// <summary>
	/// Builds the sustain trail for a note. It must add exactly one hitNotes entry per call, even
	/// when there is no sustain.
	/// </summary>
	void SpawnTrail(Transform note, float sustain, int type){//Add sustain to note
		float sustainCalc = sustain;
		if(sustainCalc == 0){//No sustain
			// The null keeps hitNotes aligned by index with activeNotes and missedNotes.
			hitNotes.Add(null);//Add null to sustain list
			return;//Leave the function
		}
		Vector3 position = Vector3.zero;//Standard sustain position
		Quaternion rotation = Quaternion.identity;//Standard rotation
		Transform rastroInstance;//Variable to store spawned sustain
		rastroInstance = PoolManager.Pools[ResourceLoader.GetCachedString(20136)].Spawn(rastroGC.transform, position, rotation);//Spawn sustain object
		float rastroCalc = 0f;//Variable to change scale calculation
		rastroCalc = beatTimer * sustain;//Multiply sustain time with a constant
		// This is the number of scoring steps in the hold, after 8 grid steps are subtracted. For
		// example, a sustain of 10 × GridStep gives 2. Short sustains round to 0 or below, and the
		// hold code then awards no tick points.
		note.GetComponent<Nota>().rastroQtd = (int)Mathf.Round(sustain / GridStep - 8f);
		// Trail length in world units is sustain times beatTimer. The same product is used later
		// as spCC to decide when the note and trail have fully left the screen.
		rastroInstance.localScale = new Vector3(0.2f, rastroCalc, 0f);//New scale calculated
		rastroInstance.Rotate(90f, 0f, 0f);//Rotate to show sustain horizontally
		rastroInstance.parent = note.transform;//Link sustain object to the object containing the note
		// Placing the center at half the length makes the trail start at the note and extend
		// behind it.
		rastroInstance.localPosition = new Vector3(0f, -0.07f, rastroInstance.localScale.y / 2f);//Follow the note from below
		rastroInstance.GetComponent<Renderer>().material = noteMaterials[type];//Rastro color changes to match note color
		rastroInstance.name = ResourceLoader.GetCachedString(20104);//Change name
		hitNotes.Add(rastroInstance);//Add it to sustain list (all sustain lists are ordered to match notes)
	}
	/// <summary>
	/// The actual countdown runs inside CountdownSequence; this returns it for StartCoroutine.
	/// </summary>
	IEnumerator SpawnRoutine(bool isSceneStart){
		return CountdownSequence(isSceneStart);
	}
	void SetSectionFlag(int section){
		if(section == 1){
			IsIntro = true;
		}else{
			IsIntro = false;
		}
	}
	void FixedUpdate () {
		// touchCount 99 is a sentinel for "all textures applied". Until then, one texture from
		// listaTextura is set per fixed step, and afterwards the named object is hidden once.
		if(touchCount != 99){//Replace art textures
			if(touchCount < listaTextura.Length){
				Material replaceMat = trackMaterial;
				string replaceTex = ResourceLoader.GetCachedString(20097);
				Texture replacementText = listaTextura[touchCount];
				replaceMat.SetTexture(replaceTex, replacementText);
				touchCount++;
			}else{
				touchCount = 99;
				GameObject.Find(ResourceLoader.GetCachedString(18574)).SetActive(false);
			}
		}
		if(isGuest){//Fade panel
			if(isFirstRun){
				// mpTimer moves between 0 and 1 in steps of 0.02, so a full open or close takes 50
				// fixed steps. isFirstRun chooses the direction for the next run.
				mpTimer = mpTimer + 0.02f;
				if(mpTimer > 1.0f){
					mpTimer = 1.0f;
					isGuest = false;
					isFirstRun = false;
				}
			}else{
				mpTimer = mpTimer - 0.02f;
				if(mpTimer < 0f){
					mpTimer = 0f;
					isGuest = false;
					isFirstRun = true;
				}
			}
			// At mpTimer 0 the panel's x offset is mpLatency − mpSyncTimer. At 1 it is mpLatency.
			// Values in between interpolate linearly.
			pausePanelRect.localPosition = new Vector3(((mpSyncTimer - mpSyncTimer * mpTimer / 1f - mpLatency) * -1), mpProgress, 0f);//"Open" panel
		}
		if(IsSongRunning && !IsFinished && SongChart.IsLoaded()){//Song started, game started
			musicTime = Music.GetDisplayTime();//Grab current music time
			if(SongSource == 3){//Training Mode
				// Only in difficulty 3 does the saved percent bar move. It is recomputed only when
				// the player drags it, to avoid rebuilding the rect every step.
				if(connectTimer != Music.GetBuffer()){//Percent changed, songbar was moved
					connectTimer = Music.GetBuffer();//Replace last value with the added value
					// Both bars are left-anchored: width = fraction × total width, and x is
					// shifted so the left edge stays put. At fraction 0 the width is 0; at 1 the
					// bar fills mpLobbyRect.
					mpResultRect.transform.localPosition = new Vector3(((mpLobbyRect.sizeDelta.x / 2f - connectTimer * (mpLobbyRect.sizeDelta.x / 2f) - mpLobbyRect.transform.localPosition.x) * -1), mpResultRect.transform.localPosition.y, mpResultRect.transform.localPosition.z);//Move songbar position
					mpResultRect.sizeDelta = new Vector2((connectTimer * mpLobbyRect.sizeDelta.x), 10f);//Move songbar size
				}
				reconnectTimer = Music.GetDisplayTime() / SongChart.GetStep();//Calculate new time based on song time/duration of song
				mpScoreRect.transform.localPosition = new Vector3(((mpLobbyRect.sizeDelta.x / 2f - reconnectTimer * (mpLobbyRect.sizeDelta.x / 2f) - mpLobbyRect.transform.localPosition.x) * -1), mpScoreRect.transform.localPosition.y, mpScoreRect.transform.localPosition.z);//Move songbar position
				mpScoreRect.sizeDelta = new Vector2((reconnectTimer * mpLobbyRect.sizeDelta.x), 10f);//Move songbar size
			}
			// The music clock may report the same time, to two decimals, on consecutive fixed
			// steps, or it may jump ahead. Nudging by one GridStep keeps note motion steady.
			// Without this, notes would stall or lurch.
			if((Mathf.Round(musicTime * 100)/100) == (Mathf.Round(previousMusicTime * 100)/100)){//Same time at two digits as previous frame
				musicTime = musicTime + GridStep;
			}else if((musicTime - previousMusicTime) > 0.03){//Difference bigger than 0.03
				musicTime = musicTime - GridStep;
			}
			previousMusicTime = musicTime;//Time of previous frame
			if(!IsIntro && musicTime > 1f && !IsSongOver){
				SetSectionFlag(1);
			}
			// ytImediato is latched once the song is loaded and the first chart note lies more
			// than 4 seconds beyond ytSincro.
			if (Music.songLoaded && !Music.ytImediato && SongChart.GetValue(0, 0) - Music.ytSincro > 4f) {
				Music.ytImediato = true;
			}
			if(nextChartLine < SongChart.GetRowCount()){//Current line is lower then total lines
				if(activeNotes.Count < SongChart.GetRowCount()){//Theres still lines to show that weren't spawned yet
					// At most 4 lines spawn per step. Any further due lines are picked up on the
					// following steps, so nothing is skipped, but a dense burst can appear up to a
					// few steps late.
					for(int line = 0; line < 4; line++){//Spawn at most 4 lines per frame
						// A line spawns once the song time plus lead time (0.1 + ScrollOffset)
						// passes its chart time. Its z position is then driven from the time
						// difference below.
						if((musicTime + 0.1f + ScrollOffset) > SongChart.GetValue(nextChartLine, 0)){//Line time is going to show
							SpawnNote(nextChartLine, (int)SongChart.GetValue(nextChartLine, 2), SongChart.GetValue(nextChartLine, 1), (int)SongChart.GetValue(nextChartLine, 3));//Add note to line, Type, Sustain, Note is SP
							nextChartLine++;//Next line prepare
							if(nextChartLine >= SongChart.GetRowCount()){//Check if line that will be spawned next is larger then total lines
								break;
							}
						}else{
							break;
						}
					}
				}
			}else{//Every note has already been spawned
				if(activeNotes.Count == 0){//No lines active, music is finishing
					// The section flag drops a second before the end. The finish logic below runs
					// only once, because IsSongOver is set inside it.
					if(musicTime + 1f > SongChart.GetStep() && !isTransitioning){//Music is almost finished
						SetSectionFlag(0);
					}
					if(musicTime + ScrollOffset > SongChart.GetStep() && !IsSongOver){//End of music, executed only once
						IsSongOver = true;
						SetSectionFlag(0);
						Music.StopPlayback();//Stop music
						// The score is rounded and parsed back to int with numberFormat. It is
						// only submitted when InputCount is under 30 and IsStarted is false.
						if(InputCount < 30 && !IsStarted) SubmitScore(int.Parse(string.Empty + Mathf.Round(score), numberFormat), resultIndex, ModeKey);//Send score
						StartCoroutine(EndGameRoutine(true));//Show winning panel
					}
				}
			}
			if(IsSpActive && resultTimer == 0f){
				// The power level is only granted when ComboStage sp sequences have been completed
				// beyond those already spent (timeBonus). Each activation adds its level to
				// timeBonus so the same sequences cannot be spent twice.
				if(ComboStage <= spPhraseCount && ComboStage + timeBonus <= spPhraseCount){
					if(ComboStage == 2){//Sp2 (7.5 sec)
						warningTimer = 7.5f;
						// resultTimer is the song time at which sp ends. warningTimer counts the
						// same span down separately in the branch below. Either one running out
						// ends sp mode.
						resultTimer = musicTime + 7.5f;
						timeBonus = timeBonus + 2;
					}else if(ComboStage == 3){//Sp3 (11.25 sec)
						warningTimer = 11.25f;
						resultTimer = musicTime + 11.25f;
						timeBonus = timeBonus + 3;
					}else if(ComboStage == 4){//Sp4 (15 sec)
						warningTimer = 15f;
						resultTimer = musicTime + 15f;
						timeBonus = timeBonus + 4;
					}
					if(resultTimer != 0f){//Sp was activated, lane effects change to sp color
						for(int i=0;i<LaneCount;i++){
							hitEffects[i].GetComponent<Renderer>().material = notaCor[12];
							hitEffects[i].startColor = baseColor;
							laneTransforms[i].transform.Find(ResourceLoader.GetCachedString(18461)).GetComponent<ParticleSystem>().startColor = new Color(0.47f, 0.78f, 1f, 1f);
						}
					}
					// ComboStage is cleared even when no level 2 to 4 matched, so a request with
					// another value is simply dropped.
					ComboStage = 0;
				}
				comboTimer = musicTime;
			}else if(IsSpActive){//sp moding
				// Only the time elapsed since the last step is subtracted, so warningTimer tracks
				// real song time even when steps are uneven.
				warningTimer = warningTimer - (musicTime - comboTimer);//Reduce sp time
				comboTimer = musicTime;
			}
			for(int i=0;i<activeNotes.Count;i++){
				Nota noteScript = activeNotes[i].GetComponent<Nota>();
				int x = noteScript.qNota;//Lane of the note, goes from 0 to 4
				int l = int.Parse(activeNotes[i].name.Replace(ResourceLoader.GetCachedString(20151), string.Empty));//Line
				// The positive value is how far past its chart time the note is. It is snapped to
				// the grid before being turned into a z position.
				float xNota = musicTime + ScrollOffset - SongChart.GetValue(l, 0);//Time difference
				xNota = SnapToGrid (xNota);
				// z = spawnZ − (elapsed / GridStep) × (startX / 50). For example, with startX
				// 50, a note two grid steps early sits at spawnZ + 2, and one exactly on time
				// sits at spawnZ.
				multiplierTimer = spawnZ + xNota / GridStep * (startX / 50f) * -1;//Note position according to time left for the note to arrive to reception
				if (selectedSong == 1) {
					// Once a sequence is consumed (nextNoteIndex set by a hit during sp or by a
					// miss), its remaining notes revert to plain notes and stop counting toward
					// sp.
					if(nextNoteIndex != 0 && noteScript.notaSPseq == nextNoteIndex){//This note belongs to the current sequence
						missedNotes [i].GetComponent<MeshFilter>().mesh = notaMesh [0];
						if(!IsSpActive) (missedNotes [i]).GetComponent<Renderer>().material = notaCor [x];
						noteScript.notaSP = 0;//This note is already off, reset its value
					}
					if(IsSpActive){//Sp is on, decrease rectangle
						if(resultTimer >= musicTime && warningTimer > 0f){
							if(IsFinalStage){//Change music only once
								if(resultTimer - musicTime < 7f && CharacterAnimator.GetComponent<Renderer>().enabled){
									IsFinalStage = false;
									CharacterAnimator.Play (ResourceLoader.GetCachedString(20120));
								}else if(!CharacterAnimator.GetComponent<Renderer>().enabled){
									IsFinalStage = false;
								}
							}
							// xSP is the remaining sp time as a percent of 15 seconds. It goes
							// above 100 never, because the longest level is 15 s.
							float xSP = (resultTimer - musicTime) * 100f / 15f;
							// At 100 % the track bar is at z −5.38 with scale 2.38. At 0 % it
							// shrinks to z −8.01 with scale 0.12.
							float yR = 2.63f * xSP / 100f - 8.01f;
							float zR = 2.26f * xSP / 100f + 0.12f;
							trackTransform.localScale = new Vector3(trackTransform.localScale.x, zR, trackTransform.localScale.z);//Scale is changed according to remaining time
							trackTransform.localPosition = new Vector3(trackTransform.localPosition.x, trackTransform.localPosition.y, yR);//Position is changed according to remaining time
							if(!isPendingReset){//Rectangle behind sp text reaching or not 100 to reverse the colors
								// finalTimer ping-pongs between about 0 and 100 in 0.2 steps, so
								// each half of the pulse takes about 500 fixed steps.
								finalTimer = finalTimer + 0.2f;
							}else{
								finalTimer = finalTimer - 0.2f;
							}
							if(finalTimer > 100f && !isPendingReset){//Reaching more than 100, reverse colors
								isPendingReset = true;
							}else if(finalTimer < 0.2f && isPendingReset){//Still reversing but became less than zero, reverse colors again
								isPendingReset = false;
							}
							// Color runs from (240, 236, 251, 158)/255 at finalTimer 0 to pure
							// white, fully opaque, at 100.
							comboTransform.GetComponent<SpriteRenderer>().color = new Color((15f/255f * finalTimer / 100f) + (240f / 255f), (19f/255f * finalTimer / 100f) + (236f / 255f), (4f/255f * finalTimer / 100f) + (251f / 255f), (97f/255f * finalTimer / 100f) + (158f / 255f));
							// status 1 records that this note has already been recolored for sp,
							// so the material is set once and not every step.
							if(noteScript.status == 0){//Status of note is off, change to sp mode
								noteScript.status = 1;//Status is changed to sp on
								if(noteScript.notaSP > 0){//Sp note
									missedNotes [i].GetComponent<MeshFilter>().mesh = notaMesh [0];
								}
								(missedNotes [i]).GetComponent<Renderer>().material = notaCor [10];//Notes mesh material is moved to sp color
								// Sustains already released or missed (acertRastro 2) keep their
								// grey.
								if(SongChart.GetValue(l, 1) > 0f && noteScript.acertRastro != 2) (hitNotes[i]).GetComponent<Renderer>().material = corSP;//Sp sustain color
							}
						}else{//Sp will be turned off
							for(int x2=0;x2<LaneCount;x2++){
								hitEffects[x2].GetComponent<Renderer>().material = notaCor[11];//Lane material is moved to normal color
								hitEffects[x2].startColor = flashColor;
								laneTransforms[x2].transform.Find(ResourceLoader.GetCachedString(18461)).GetComponent<ParticleSystem>().startColor = new Color(1f , 1f , 1f);
							}
							IsFinalStage = false;
							StreakAnimator.enabled = true;
							StreakAnimator.Play (ResourceLoader.GetCachedString(20117));//Animation to make sp disappear
							StreakAnimator.Play (ResourceLoader.GetCachedString(19823));
							LeftHandAnimator.Play (ResourceLoader.GetCachedString(19814));
							RightHandAnimator.Play (ResourceLoader.GetCachedString(19814));
							(multiplicador.GetComponent<Text>()).material = notaCor [13];
							// The multiplier label drops back to the normal multiplier once sp
							// ends. It shows only the prefix at multiplier 1.
							if(Combo != 1){
								multiplicador.text = ResourceLoader.GetCachedString(20095) + Combo;
							}else{
								multiplicador.text = ResourceLoader.GetCachedString(20095);
							}
							IsSpActive = false;
							resultTimer = 0f;
						}
					}else if(noteScript.status == 1){//Sp mode is off and last note this note saw was on
						if(noteScript.notaSP > 0){//Sp Note
							missedNotes [i].GetComponent<MeshFilter>().mesh = notaMesh [1];//Set mesh to sp mode
							(missedNotes [i]).GetComponent<Renderer>().material = notaCor [x + 5];//Set color to sp mode
						}else{//Not sp mode
							(missedNotes [i]).GetComponent<Renderer>().material = notaCor [x];//Set color
						}
						if(SongChart.GetValue(l, 1) > 0f){//Has sustain
							if(noteScript.acertRastro == 2){//Sustain is done
								(hitNotes[i]).GetComponent<Renderer>().material = cinza;
							}else{
								(hitNotes[i]).GetComponent<Renderer>().material = noteMaterials[x];//Normal sustain color
							}
						}
						noteScript.status = 0;//Status is changed back to sp off
					}
				}
				// Notes only move toward the hit line, with z decreasing. zDif is negative, so the
				// trail is shifted and shortened by the same amount, and its far end stays in
				// place while the front is consumed.
				if(activeNotes[i].position.z > multiplierTimer){//Moves to reception
					float zDif = multiplierTimer - activeNotes [i].position.z;
					activeNotes [i].position = new Vector3 (activeNotes [i].position.x, activeNotes [i].position.y, multiplierTimer);
					if(noteScript.notaSP > 0){
						activeNotes [i].Find(ResourceLoader.GetCachedString(20130)).localEulerAngles = new Vector3(0f, SpinAngle, 0f);
					}
					if(activeNotes [i].position.z < -12f && SongChart.GetValue(l, 1) > 0f){//Time to move sustain
						hitNotes [i].localPosition = new Vector3 (hitNotes [i].localPosition.x, hitNotes [i].localPosition.y, hitNotes [i].localPosition.z - zDif / 2f);
						// The trail scale is clamped at 0 so it never flips to a negative length.
						if(hitNotes[i].localScale.y + zDif > 0f){
							hitNotes[i].localScale = new Vector3 (hitNotes[i].localScale.x, hitNotes[i].localScale.y + zDif, hitNotes[i].localScale.z);//Sustain gets smaller
						}else{
							hitNotes[i].localScale = new Vector3 (hitNotes[i].localScale.x, 0f, hitNotes[i].localScale.z);
						}
					}
				}
				bool inHitZone = false;
				// The hit zone is the z band between hitZoneEndZ and hitZoneStartZ. A note already
				// hit (acertada 1) is not judged again.
				if (activeNotes [i].position.z < hitZoneStartZ) {//Note reaches the reception area
					if (activeNotes [i].position.z > hitZoneEndZ && noteScript.acertada != 1) {//Note is inside the hit area
						inHitZone = true;
						// LaneAnimating is a pending press. Consuming it here means the timeout
						// loop at the end of the step will not count the press as a miss.
						if (LaneAnimating [x]) {//Lane was pressed
							// laneIndex 1 to 3 chooses which score bucket gets points and whether
							// the hit counts as perfect (1) or not (2 and 3).
							laneIndex = Random.Range (1, 4);
							hitEffects [x].Play ();//Note hit
							LaneAnimating [x] = false;
							missedNotes [i].localPosition = new Vector3 (100f, 0f, 0f);//Note mesh disappears
							noteScript.acertada = 1;//Hit a note
							hitCount++;//Hit number increases
							if(selectedSong == 1){//On sp count how many notes hit
								if(noteScript.notaSP > 0){
									if(!IsSpActive){//Count for sp notes in a sequence
										CurrentHitCount++;
										// The chain role set at spawn drives sp counting. Only
										// chains and lone sp notes hit in order reach
										// CompleteSpPhrase.
										if(noteScript.notaSPab == 1){//This note was where the sequence began
											IsNoteHeld = true;
											if(PreviousHitCount == 2){
												CompleteSpPhrase(l, x);
											}
										}else if(noteScript.notaSPab == 3 && IsNoteHeld||noteScript.notaSPab == 4){
											PreviousHitCount = noteScript.notaSP;
											CompleteSpPhrase(l, x);
										}else if(noteScript.notaSPab == 3 && !IsNoteHeld){
											if(noteScript.notaSP == 2){
												PreviousHitCount = 2;
												CurrentHitCount = 1;
											}
										}else{
											if(PreviousHitCount != 0){
												CompleteSpPhrase(l, x);
											}
										}
									}else{
										// A hit on an sp note while sp is already on consumes its
										// whole sequence, so the rest of the chain turns back into
										// plain notes.
										nextNoteIndex = noteScript.notaSPseq;
									}
								}else if(IsNoteHeld){//Not SP, reset
									CurrentHitCount = 0;
									PreviousHitCount = 0;
									IsNoteHeld = false;
								}
							}
							if(laneIndex > 1){
								missCount++;
							}else{
								perfectCount++;
							}
							if(hitCount == 50){//Hits 50 notes
								if(SongSource != 3){
									if(languageCode == ResourceLoader.GetCachedString(16666)){
										cameraTransform.GetComponent<TextMesh>().text = ResourceLoader.GetCachedString(19826);
									}else{
										cameraTransform.GetComponent<TextMesh>().text = ResourceLoader.GetCachedString(19778);
									}
								}else{
									if(languageCode == ResourceLoader.GetCachedString(16666)){
										cameraTransform.GetComponent<TextMesh>().text = ResourceLoader.GetCachedString(19799);
									}else{
										cameraTransform.GetComponent<TextMesh>().text = ResourceLoader.GetCachedString(19758);
									}
								}
								cameraTransform.GetComponent<Animation>().Play();//Animation
							}
							if (hitCount % 100 == 0) {//Hits 100/200/300... notes
								if(SongSource != 3){
									if(languageCode == ResourceLoader.GetCachedString(16666)){
										cameraTransform.GetComponent<TextMesh>().text = hitCount + ResourceLoader.GetCachedString(19769);
									}else{
										cameraTransform.GetComponent<TextMesh>().text = hitCount + ResourceLoader.GetCachedString(19767);
									}
								}else{
									if(languageCode == ResourceLoader.GetCachedString(16666)){
										cameraTransform.GetComponent<TextMesh>().text = hitCount + ResourceLoader.GetCachedString(19718);
									}else{
										cameraTransform.GetComponent<TextMesh>().text = hitCount + ResourceLoader.GetCachedString(19743);
									}
								}
								cameraTransform.GetComponent<Animation>().Play();//Animation
							}
							if(IsSpActive){
								if(selectedTrack == 0){
									// When two chart lines share a time, the earlier line number
									// is logged, so a chord is recorded once.
									if(SongChart.GetValue(l, 0) == SongChart.GetValue(l - 1, 0)){
										statusText = statusText + ResourceLoader.GetCachedString(19201) + (l - 1);
									}else{
										statusText = statusText + ResourceLoader.GetCachedString(19201) + l;
									}
								}
								if(l > selectedTrack){
									selectedTrack = l;
								}
							}else if(selectedTrack != 0){
								statusText = statusText + ResourceLoader.GetCachedString(19203) + selectedTrack;
								selectedTrack = 0;
							}
							// Points per hit depend on the streak tier: 1 to 10, 11 to 20, 21 to
							// 30 and 31 or more. Both counters must agree on the tier. Every
							// amount is doubled while sp is running.
							if(hitCount < 11 && missCount + perfectCount < 11){
								if(laneIndex == 1){
									if(!IsSpActive){
										songTime = songTime + 2f;
										fadeTimer = fadeTimer + 3f;
									}else if(resultTimer >= musicTime && warningTimer > 0f){
										songTime = songTime + 4f;
										fadeTimer = fadeTimer + 6f;
									}
								}else if(laneIndex == 2){
									if(!IsSpActive){
										songTime++;
										elapsedTime = elapsedTime + 4f;
									}else if(resultTimer >= musicTime && warningTimer > 0f){
										songTime = songTime + 2f;
										elapsedTime = elapsedTime + 8f;
									}
								}else if(laneIndex == 3){
									if(!IsSpActive){
										elapsedTime = elapsedTime + 3f;
										fadeTimer = fadeTimer + 2f;
									}else if(resultTimer >= musicTime && warningTimer > 0f){
										elapsedTime = elapsedTime + 6f;
										fadeTimer = fadeTimer + 4f;
									}
								}
								if(!IsSpActive){
									score = score + 5f;
								}else if(resultTimer >= musicTime && warningTimer > 0f){
									score = score + 10f;
								}
							}else if(hitCount < 21 && missCount + perfectCount < 21){
								if(laneIndex == 1){
									if(!IsSpActive){
										songTime = songTime + 4f;
										fadeTimer = fadeTimer + 6f;
									}else if(resultTimer >= musicTime && warningTimer > 0f){
										songTime = songTime + 8f;
										fadeTimer = fadeTimer + 12f;
									}
								}else if(laneIndex == 2){
									if(!IsSpActive){
										songTime = songTime + 7f;
										elapsedTime = elapsedTime + 3f;
									}else if(resultTimer >= musicTime && warningTimer > 0f){
										songTime = songTime + 14f;
										elapsedTime = elapsedTime + 6f;
									}
								}else if(laneIndex == 3){
									if(!IsSpActive){
										elapsedTime = elapsedTime + 5f;
										fadeTimer = fadeTimer + 5f;
									}else if(resultTimer >= musicTime && warningTimer > 0f){
										elapsedTime = elapsedTime + 10f;
										fadeTimer = fadeTimer + 10f;
									}
								}
								if(!IsSpActive){
									score = score + 10f;
								}else if(resultTimer >= musicTime && warningTimer > 0f){
									score = score + 20f;
								}
							}else if(hitCount < 31 && missCount + perfectCount < 31){
								if(laneIndex == 1){
									if(!IsSpActive){
										songTime = songTime + 11f;
										fadeTimer = fadeTimer + 4f;
									}else if(resultTimer >= musicTime && warningTimer > 0f){
										songTime = songTime + 22f;
										fadeTimer = fadeTimer + 8f;
									}
								}else if(laneIndex == 2){
									if(!IsSpActive){
										songTime = songTime + 2f;
										elapsedTime = elapsedTime + 13f;
									}else if(resultTimer >= musicTime && warningTimer > 0f){
										songTime = songTime + 4f;
										elapsedTime = elapsedTime + 26f;
									}
								}else if(laneIndex == 3){
									if(!IsSpActive){
										elapsedTime = elapsedTime + 8f;
										fadeTimer = fadeTimer + 7f;
									}else if(resultTimer >= musicTime && warningTimer > 0f){
										elapsedTime = elapsedTime + 16f;
										fadeTimer = fadeTimer + 14f;
									}
								}
								if(!IsSpActive){
									score = score + 15f;
								}else if(resultTimer >= musicTime && warningTimer > 0f){
									score = score + 30f;
								}
							}else if(hitCount > 30 && missCount + perfectCount > 30){
								if(laneIndex == 1){
									if(!IsSpActive){
										songTime = songTime + 8f;
										fadeTimer = fadeTimer + 12f;
									}else if(resultTimer >= musicTime && warningTimer > 0f){
										songTime = songTime + 16f;
										fadeTimer = fadeTimer + 24f;
									}
								}else if(laneIndex == 2){
									if(!IsSpActive){
										songTime = songTime + 9f;
										elapsedTime = elapsedTime + 11f;
									}else if(resultTimer >= musicTime && warningTimer > 0f){
										songTime = songTime + 18f;
										elapsedTime = elapsedTime + 22f;
									}
								}else if(laneIndex == 3){
									if(!IsSpActive){
										elapsedTime = elapsedTime + 4f;
										fadeTimer = fadeTimer + 16f;
									}else if(resultTimer >= musicTime && warningTimer > 0f){
										elapsedTime = elapsedTime + 8f;
										fadeTimer = fadeTimer + 32f;
									}
								}
								if(!IsSpActive){
									score = score + 20f;
								}else if(resultTimer >= musicTime && warningTimer > 0f){
									score = score + 40f;
								}
							}
							// bestStreak keeps the best streak. It only rises, and it takes the
							// smaller streak counter when the two disagree.
							if (bestStreak < hitCount) {
								if (hitCount == missCount + perfectCount) {
									bestStreak = hitCount;
								} else if (hitCount > missCount + perfectCount) {
									bestStreak = missCount + perfectCount;
								}
							}
							notesHit++;
							if(IsSpActive){//Counts how many notes hit in sp mode
								spNotesHit++;
							}
							// Life is capped at 60.
							if(Life < 60){
								Life = Life + 1;
							}
							RefreshLifeMeter();
							if(!isAutoPlay){
								isAutoPlay = true;
								// SetMonoOutput is only called on a state change, not on every hit.
								Music.SetMonoOutput(isAutoPlay);//Send current state to player
							}
						}
					}
				}
				if(!inHitZone){
					float spCC = SongChart.GetValue(l, 1) * beatTimer;//Rastro size
					if (noteScript.acertada == 0){
						// A note is marked missed once, the first step its z passes hitZoneEndZ
						// without a hit. The streak then resets and an sp sequence in progress is
						// abandoned.
						if (activeNotes [i].position.z < hitZoneEndZ) {//First time note passed the line
							if (SongChart.GetValue(l, 1) > 0f) {//This note contains sustain
								(hitNotes[i]).GetComponent<Renderer>().material = cinza;
							}
							noteScript.acertada = 2;//Missed
							hitCount = 0;//Reset combo
							missCount = 0;
							perfectCount = 0;
							bonusCount++;
							LoseLife ();
							if (isAutoPlay) {
								isAutoPlay = false;
								Music.SetMonoOutput(isAutoPlay);//Send current state to player
							}
							if(selectedSong == 1 && noteScript.notaSP > 0){//Sp note missed, restart sp counting
								nextNoteIndex = noteScript.notaSPseq;
								IsNoteHeld = false;
								CurrentHitCount = 0;
								PreviousHitCount = 0;
							}
						}
					}else if(noteScript.acertada == 1 && noteScript.acertRastro != 2 && SongChart.GetValue(l, 1) > 0f){//Rastro is working
						if(IsLaneActive(noteScript.qNota)){//Lane is being pressed
							if(noteScript.acertRastro == 0){//1st time the rastro is held
								noteScript.acertRastro = 1;
								laneRenderers [x].enabled = true;//Sustain holding particles
							}else{
								float rastroNt = noteScript.rastroAnt;//Get previous rastro distance
								// dR is how far the note moved since the last recorded position,
								// rounded to hundredths. On the first tick rastroAnt is 0, so dR
								// is set to one grid line (startX / 50).
								float dR = Mathf.Round((rastroNt - activeNotes [i].position.z) * 100) / 100;//Distance since previous frame
								int rR = 0;
								if(noteScript.rastroAnt == 0f){
									dR = startX / 50f;
								}
								if (noteScript.rastroAnt != 0f && dR > 0) {
									if (activeNotes [i].position.z < -12.5) {
										if (hitNotes [i].localScale.y > 0.7f && noteScript.rastroQtd > 0) {
											// rR is the number of grid lines travelled since the
											// last tick, capped by the remaining rastroQtd, so a
											// hold never pays out more ticks than were set at
											// spawn.
											rR = (int)Mathf.Round (dR / (startX / 50f));//How many lines were travelled
											laneIndex = Random.Range (1, 4);
											if (rR > noteScript.rastroQtd) {//Limit points to total rastroQtd
												rR = noteScript.rastroQtd;
											}
											noteScript.rastroQtd -= rR;
											if (hitCount < 11 && missCount + perfectCount < 11) {
												// Hold ticks are worth 0.01 to 0.04 per line
												// depending on streak tier. They add to score
												// and to one bucket chosen by laneIndex.
												hitWindow = rR * 0.01f;
												score = score + rR * 0.01f;
											} else if (hitCount < 21 && missCount + perfectCount < 21) {
												hitWindow = rR * 0.02f;
												score = score + rR * 0.02f;
											} else if (hitCount < 31 && missCount + perfectCount < 31) {
												hitWindow = rR * 0.03f;
												score = score + rR * 0.03f;
											} else if (hitCount > 30 && missCount + perfectCount > 30) {
												hitWindow = rR * 0.04f;
												score = score + rR * 0.04f;
											}
											pauseTime = pauseTime + hitWindow;
											if(laneIndex == 1){
												songTime = songTime + hitWindow;
											}else if(laneIndex == 2){
												fadeTimer = fadeTimer + hitWindow;
											}else if(laneIndex == 3){
												elapsedTime = elapsedTime + hitWindow;
											}
										}
									}
								}
								noteScript.rastroAnt = activeNotes [i].position.z;//Record current distance for the next frame
							}
						} else if (noteScript.acertRastro == 1) {//Rastro released
							laneRenderers [x].enabled = false;
							noteScript.acertRastro = 2;//Rastro done(miss)
							(hitNotes[i]).GetComponent<Renderer>().material = cinza;
						}
						// A trail shorter than 0.1 counts as fully held.
						if ((hitNotes [i]).localScale.y < 0.1f && noteScript.acertRastro != 2) {//Rastro traveled all the way
							laneRenderers [x].enabled = false;
							noteScript.acertRastro = 2;//Rastro done(correct)
						}
					}
					// A note is removed only when its trail's far end is also past z −19, so long
					// sustains stay visible until they are off screen.
					if (activeNotes [i].transform.position.z + spCC < -19f) {//End of the screen, note can be removed
						missedNotes [i].localPosition = new Vector3 (0f, 0f, 0f);//Mesh back to its original position
						// The note mesh is reset before despawn, because a hit moved it to x 100
						// and the pool reuses the object as is.
						PoolManager.Pools[ResourceLoader.GetCachedString(20136)].Despawn(activeNotes [i]);//Despawn Note from pool to be reused later
						if (spCC > 0f) {
							Destroy ((hitNotes [i]).gameObject);//Destroy sustain object
						}
						activeNotes.RemoveAt (i);//Remove note from list
						missedNotes.RemoveAt (i);//Remove mesh from list
						hitNotes.RemoveAt (i);//Remove sustain from list
						// i is stepped back so the next note, which now has index i, is not
						// skipped.
						i--;
					}
				}
				// The combo text is only rewritten when the streak changes. It shows the smaller
				// of the two streak counters.
				if (hitCount != goodCount && !IsMatchMode) {
					if (hitCount == missCount + perfectCount) {
						combo.text = ResourceLoader.GetCachedString(17771) + hitCount;
					} else if (hitCount > missCount + perfectCount) {
						combo.text = ResourceLoader.GetCachedString(17771) + (missCount + perfectCount);
					}
				}
				goodCount = hitCount;
				if (hitCount < 11 && missCount + perfectCount < 11) {//Multiplier
					// Sprite index fills up in tier 1 (hit 10 gives index 10), counts down in tier
					// 2 (20 − hit, so 11 gives 9) and fills up again in tier 3 (hit − 20, so 21
					// gives 1). The multiplier steps up on the last hit of each tier.
					progressImage.sprite = multTxtr [hitCount];
					Combo = 1;
					if (hitCount == 10) {
						Combo = 2;
					}
				} else if (hitCount < 21 && missCount + perfectCount < 21) {
					progressImage.sprite = multTxtr [20 - hitCount];
					Combo = 2;
					if (hitCount == 20) {
						Combo = 3;
					}
				} else if (hitCount < 31 && missCount + perfectCount < 31) {
					progressImage.sprite = multTxtr [hitCount - 20];
					Combo = 3;
					if (hitCount == 30) {
						Combo = 4;
					}
				} else if (hitCount > 30 && missCount + perfectCount > 30 && Combo != 4) {
					progressImage.sprite = multTxtr [10];
					Combo = 4;
				}
				if(maxStreak != Combo){//Change text only if multiplier is different
					if(Combo != 1){
						if(!IsSpActive){
							multiplicador.text = ResourceLoader.GetCachedString(20095) + Combo;
						}else{
							// While sp is on, the displayed multiplier is doubled to match the
							// doubled points.
							multiplicador.text = ResourceLoader.GetCachedString(20095) + (Combo * 2);
						}
					}else{
						if(!IsSpActive){
							multiplicador.text = ResourceLoader.GetCachedString(20095);
						}else{
							multiplicador.text = ResourceLoader.GetCachedString(19732);
						}
					}
				}
				maxStreak = Combo;
				if (levelIndex != Mathf.Round (score)) {//Only changes if score is different
					if(!IsMatchMode){
						// The score shown is the smaller of score and the sum of the three
						// buckets.
						if (Mathf.Round (score) > Mathf.Round (songTime + fadeTimer + elapsedTime)) {
							pontos.text = string.Empty + Mathf.Round (songTime + fadeTimer + elapsedTime);
						} else {
							pontos.text = string.Empty + Mathf.Round (score);
						}
					}else{
						mpSocket.SendEvent(ResourceLoader.GetCachedString(19945), Mathf.Round (score).ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
					}
				}
				levelIndex = (int)Mathf.Round (score);
			}
			for(int i=0;i<LaneCount;i++){//Lane press timeout
				// A press stays pending until LaneCooldown passes. If no note consumed it by then,
				// it counts as a miss and the streak breaks.
				if(LaneCooldown[i] < Time.time){
					if(LaneAnimating[i]){//Press without a note
						hitCount = 0;//Miss combo
						missCount = 0;
						perfectCount = 0;
						starCount++;
						LoseLife ();
						PlayErrorSound();
						if(isAutoPlay){
							isAutoPlay = false;
							Music.SetMonoOutput(isAutoPlay);//Send current state to player
						}
					}
					LaneAnimating[i] = false;
				}
			}
		}else if(SongChart.IsCacheCleared()){
			if (!isConnected) {//Do not repeat
				isConnected = true;
				FadeController.BeginLoadLevel(ResourceLoader.GetCachedString(16658));
			}
		}
	}
}
