/*
 * Prepares the gameplay scene once when it starts. It reads timing offsets and screen metrics from
 * static settings and saved flags, finds scene objects by name, and stores them in fields that the
 * rest of the partial class uses. It then sizes the camera viewport, intro video and panels from
 * the aspect value, wires match-mode socket events and button listeners, and lays out the lanes
 * for one of three mode keys. Last, it derives the scroll offset and lead-in time and passes them
 * to music playback, chart loading and the spawn coroutine. GameObject.Find skips inactive
 * objects, so most lookups happen before the objects they reach are hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Events;
using DG.Tweening;

public partial class GameController : MonoBehaviour{

	/// <summary>
	/// Unity runs Start once, before the first Update, so every field set here is ready for
	/// per-frame code. Nothing in this method yields, so playback, chart loading and spawning all
	/// begin in this same frame.
	/// </summary>
	void Start(){
		//Sincroniza
		ratio = SyncSettings.SincroPlat;
		shakeAmount = SyncSettings.SincroPlatAt;
		alphaValue = SyncSettings.SincroYtPlat;

		//Resoluções
		trackPosition = ScreenSettings.tela;
		// trackIndex drives almost every size choice below through threshold comparisons such as
		// 175 to 180, 168 and 200. trackPosition splits layouts at 9.
		trackIndex = ScreenSettings.aspectRatio;

		// The language code comes from PlayerPrefs, while the other saved flags below come from
		// SaveData.
		languageCode = PlayerPrefs.GetString(ResourceLoader.GetCachedString(16874));
		ApplyLanguage(languageCode);
		
		// Outside 175 to 180 inclusive, referenceWidth becomes the screen width scaled to a
		// 720-unit height, because the chain reduces to width*720/height. Example: 1920x1080 gives
		// psPort 150, psLand 2880, conLand 66.67 and conPort 1920, so referenceWidth =
		// 1920*100/150 = 1280. Inside that range referenceWidth keeps its previous value.
		if(trackIndex > 180 || trackIndex < 175){
			float psPort = ScreenSettings.height * 100f / 720f;
			float psLand = ScreenSettings.width * psPort / 100f;
			float conLand = 72000f/ScreenSettings.height;
			float conPort = psLand * conLand / 100f;
			float psLand2 = conPort*100f / psPort;
			referenceWidth = psLand2;
		}

		Debug.Log("Aspect: "+trackIndex+", Heigth: "+referenceHeight+", Width: "+referenceWidth);
		
		// These lookups must run while the objects are still active, since GameObject.Find returns
		// null for inactive ones. Several of these objects are hidden later in this method and are
		// then reachable only through these fields.
		pauseGO = GameObject.Find("gotoChart");
		ContinueButton = GameObject.Find("gotoConfig");
		QuitButton = GameObject.Find("myCanvas");
		AdRewardButton = GameObject.Find("myCanvasBaixo");
		ExtraLifeButton = GameObject.Find("btFullscreen");
		menuPanel = GameObject.Find("mainPanel");
		mpPanelGO = GameObject.Find("pauseControl");
		countdownPanel = GameObject.Find("gotoVideoPanel");
		// countdownPanel's RectTransform is kept because SongSource 3 resizes it to the video area
		// and match mode with other sources moves it to a fixed spot.
		pausePanelRect = countdownPanel.GetComponent<RectTransform>();
		mpRoomGO = GameObject.Find("fullscreenRect");

		// Screens with trackIndex above 200 move the chart button and the multiplier. In match
		// mode the chart button is placed again further down, so that later position wins.
		if(trackIndex > 200){
			pauseGO.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-108f,-42f,0f);
			GameObject.Find("multiplier").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-64.5f,-235.5f,0f);
		}
		
		mpRoomPanelGO = GameObject.Find("ytPlatPrefab");

		// The presence of the socket object (id 17512) turns on match mode. Its socket events are
		// hooked here, so they need that object to exist in the scene.
		if(GameObject.Find(ResourceLoader.GetCachedString(17512)) != null){
			IsMatchMode = true;
			isMpFinished = true;

			mpSocket = GameObject.Find(ResourceLoader.GetCachedString(17512)).GetComponent<MpSocket>();
			
			// Each of the six socket events is routed to its own handler in this class. These
			// listeners are added here and are not removed in this method.
			mpSocket.mpOnMessage.AddListener(HandleMessage);
			mpSocket.mpOnOnline.AddListener(HandleOnlineChanged);
			mpSocket.mpOnPlay.AddListener(HandlePlayerList);
			mpSocket.mpOnPlayed.AddListener(HandleFinalResults);
			mpSocket.mpOnRoom.AddListener(HandleRoomUpdate);
			mpSocket.mpOnMessageFS.AddListener(HandleRowsUpdate);
			
			mpPlayerName = Application.persistentDataPath + "/assets/json/yt-api-key.json";
			
			// pauseGO is placed and then hidden, so it appears at this spot only if other code
			// activates it.
			pauseGO.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(512f,400f,0f);
			pauseGO.SetActive(false);
			
			localName = SaveData.GetString(ResourceLoader.GetCachedString(17537));
			mpRankTitle = GameObject.Find("tituloLabel").GetComponent<Text>();
			bottomPanel = GameObject.Find("goLinkPanel").GetComponent<RectTransform>();
			
			// DOAnchorPos3D starts a DOTween tween that slides the panel to its target over 0.8
			// seconds rather than jumping there. The x target is 20 units further left when
			// trackIndex is above 200.
			if(trackIndex > 200){
				GameObject.Find("linkYtPanel").GetComponent<RectTransform>().DOAnchorPos3D(new Vector3(-213f,312f,0f),0.8f);
			} else {
				GameObject.Find("linkYtPanel").GetComponent<RectTransform>().DOAnchorPos3D(new Vector3(-193f,312f,0f),0.8f);
			}
			
			
			GameObject.Find("playVYtButton").GetComponent<Button>().onClick.AddListener(OnPlayVYtButtonClick);
			GameObject.Find("okButton").GetComponent<Button>().onClick.AddListener(OnOkButtonClick);
			GameObject.Find("btncloseLinkYt").GetComponent<Button>().onClick.AddListener(OnCloseLinkYtButtonClick);
			
			// Assigning a Vector3 to the Vector2 anchoredPosition drops the z value, so only (685,
			// 0) is applied.
			GameObject.Find(ResourceLoader.GetCachedString(18847)).GetComponent<RectTransform>().anchoredPosition = new Vector3(685,0,0);
		} else {
			// Outside match mode these three objects are hidden and no reference to them is kept.
			GameObject.Find("Circle").SetActive(false);
			GameObject.Find("videoYt").SetActive(false);
			GameObject.Find("multiplier").SetActive(false);
		}
		
		// A saved flag of 1 turns the intro video on. With any other value, IsVideoSkipped keeps
		// whatever it held before Start.
		if(SaveData.GetInt(ResourceLoader.GetCachedString(18546)) == 1){
			IsVideoSkipped = false;
		}
		
		SongSource = SaveData.GetInt(ResourceLoader.GetCachedString(17520));

		if(SaveData.GetInt(ResourceLoader.GetCachedString(18499)) == 1){
			canRestart = false;
		}
		// canRestart can only be turned back on here, and only for SongSource 3 or match mode on
		// screens narrower than the listed limits.
		if(!canRestart){
			if(SongSource==3 || IsMatchMode){
				// && binds tighter than ||, so this reads (trackPosition < 9 and trackIndex < 201)
				// or (trackPosition >= 9 and trackIndex < 160). Example: trackPosition 10 with
				// trackIndex 170 fails both parts, so canRestart stays false.
				if(trackPosition < 9 && trackIndex < 201 || trackPosition >= 9 && trackIndex < 160){
					canRestart = true;
				}
			}
		}

		// With pause disabled, the grid objects are hidden here. For that reason the grid
		// placement below runs only when canPause is true, because Find could not reach the hidden
		// grid.
		if(SaveData.GetInt(ResourceLoader.GetCachedString(18527)) == 1){
			canPause = false;
			GameObject.Find("mpTestGrid").SetActive(false);
			GameObject.Find("mpSetFret").SetActive(false);
		}

		if(SaveData.GetInt(ResourceLoader.GetCachedString(18487)) == 1){
			showNotePoints = true;
		}

		// The start time is taken before the video object is created.
		VideoStartTime = Time.timeSinceLevelLoad;
		
		if(IsVideoSkipped){
			IsVideoSkipped = true;
		} else {
			videoGO = Instantiate(scrMediaGO) as GameObject;
			
			// The video width grows with trackIndex while height and depth stay at 70 and 10. The
			// first threshold the value exceeds picks the width: trackIndex 200 passes 197 and
			// gets 136, and trackIndex 150 falls through to 100.
			if(trackIndex > 211){
				videoGO.transform.localScale = new Vector3(144f,70f,10f);
			} else if(trackIndex > 205){
				videoGO.transform.localScale = new Vector3(140f,70f,10f);
			} else if(trackIndex > 197){
				videoGO.transform.localScale = new Vector3(136f,70f,10f);
			} else if(trackIndex > 190){
				videoGO.transform.localScale = new Vector3(131f,70f,10f);
			} else if(trackIndex > 184){
				videoGO.transform.localScale = new Vector3(126f,70f,10f);
			} else if(trackIndex > 177){
				videoGO.transform.localScale = new Vector3(123f,70f,10f);
			} else if(trackIndex > 170){
			} else if(trackIndex > 160){
				videoGO.transform.localScale = new Vector3(114f,70f,10f);
			} else if(trackIndex > 150){
				videoGO.transform.localScale = new Vector3(107f,70f,10f);
			} else {
				videoGO.transform.localScale = new Vector3(100f,70f,10f);
			}
			
			IntroVideo = videoGO.GetComponent<VideoPlayer>();
			// Video player errors go to OnVideoError. Setting frame to 100 moves the playback
			// position to that frame.
			IntroVideo.errorReceived += OnVideoError;
			IntroVideo.frame = 100;
			
			// The fullscreen rect is hidden while the intro video is used. When the video is
			// skipped, the rect stays active and may be rescaled below.
			mpRoomGO.SetActive(false);
		}
		
		// holdTime becomes the camera viewport height below and also feeds the grid position and
		// UpdateSlotLayout. Within each group, the restart-enabled case gets the smaller value.
		// When trackPosition < 9, canRestart is false and trackIndex >= 168, no branch assigns
		// holdTime, so it keeps its earlier value.
		if(trackPosition < 9){
			if(canRestart){
				if(trackIndex < 168){
					holdTime = 0.83f;
					if(IsVideoSkipped){
						mpRoomGO.transform.localScale = new Vector3(135f,72.51f,10f);
					}
				} else {
					holdTime = 0.9f;
				}
			} else {
				if(trackIndex < 168){
					holdTime = 0.9f;
					if(IsVideoSkipped){
						mpRoomGO.transform.localScale = new Vector3(135f,72.51f,10f);
					}
				}
			}
		} else {
			if(canRestart){
				holdTime = 0.6f;
			} else {
				holdTime = 0.7f;
			}
		}

		if(canPause){
			float mp_bt_height_arg = 0.9f;
			float mpTg_ps = -5.69f;
			float mpTg_ty = 52.02f;
			// The grid shifts in proportion to how far holdTime falls below 0.9. At holdTime 0.9
			// the factor is 0, giving y -5.69 and z 31.6. At 0.83 the factor is 100 - 92.22 =
			// 7.78, so y = -5.69 - 4.05 = -9.74 and z = 31.6 - 1.25 = 30.35. At 0.6, y is about
			// -23.03 and z about 26.25.
			float mpGrid_py = mpTg_ps - mpTg_ty*(100-(holdTime*100/mp_bt_height_arg))/100;
			float mpTg_pzs = 31.6f;
			float mpTg_pzy = 16.04f;
			float mpGrid_pz = mpTg_pzs - mpTg_pzy*(100-(holdTime*100/mp_bt_height_arg))/100;
			GameObject.Find("mpTestGrid").transform.localPosition = new Vector3(0f,mpGrid_py,mpGrid_pz);
		}

		// The main camera draws only into the bottom holdTime fraction of the screen, starting
		// from y 0.
		Camera.main.rect = new Rect(0f,0f,1f, holdTime);

		// AndroidUiFlags.Initialize is skipped only in the Windows editor.
		if(Application.platform != RuntimePlatform.WindowsEditor) {
			AndroidUiFlags.Initialize(false);
		}

		// Landscape autorotation is turned off and screen sleep is disabled. Nothing in this
		// method restores either setting.
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

			
			// GetComponent returns null when a component is missing from this GameObject. Music
			// and SongChart are used at the end of Start, so a missing one fails there.
			SongChart = this.GetComponent<Chart>();
			Music = this.GetComponent<Musica>();
			FadeController = this.GetComponent<Fade>();
			Ads = this.GetComponent<AdController>();
			
			// A ytPlayer is added once for SongSource 3; the null check prevents duplicates.
			if(SongSource == 3 && GetComponent<ytPlayer>() == null) {
				this.gameObject.AddComponent<ytPlayer>();
			}
		
		activeNotes = new List<Transform>();
		missedNotes = new List<Transform>();
		
		hitNotes = new List<Transform>();
		
		// LaneCount is fixed at 5 for every mode key. Modes with fewer visible lanes move the
		// spare lane objects aside instead of shrinking these arrays. LaneCooldown is not filled
		// in the loop and starts at the default 0.
		LaneCount = 5;
		LaneHeld = new bool[LaneCount];
		LaneActive = new bool[LaneCount];
		LaneAnimating = new bool[LaneCount];
		LaneCooldown = new float[LaneCount];
		laneTransforms = new Transform[LaneCount];
		FretRenderers = new SpriteRenderer[LaneCount];
		laneRenderers = new Renderer[LaneCount];
		hitEffects = new ParticleSystem[LaneCount];
		FretTransforms = new Transform[LaneCount];
		
		idleTimer = 0;
		
		noteMaterials = new Material[LaneCount];
		
		for(int indUmeca=0;indUmeca < LaneCount;indUmeca++){
			LaneHeld[indUmeca] = false;
			LaneActive[indUmeca] = false;
			LaneAnimating[indUmeca] = false;
			
			// Scene names are 1-based ("fret1" to "fret5") while the arrays are 0-based, so index
			// i reads the objects named i+1. Each lane's cube renderer starts disabled.
			laneTransforms[indUmeca] = GameObject.Find("fret"+(indUmeca+1).ToString()).transform;
			FretRenderers[indUmeca] = GameObject.Find("corFret"+(indUmeca+1).ToString()).GetComponent<SpriteRenderer>();
			noteMaterials[indUmeca] = laneTransforms[indUmeca].GetComponent<Frets>().cor;
			laneRenderers[indUmeca] = laneTransforms[indUmeca].transform.Find("blackcube").GetComponent<Renderer>();
			laneRenderers[indUmeca].enabled = false;
			hitEffects[indUmeca] = laneTransforms[indUmeca].Find("myFireFX").GetComponent<ParticleSystem>();
			FretTransforms[indUmeca] = GameObject.Find("boards"+(indUmeca+1).ToString()+"/sustenidoPai").transform;
		}
		
		progressImage = GameObject.Find("sequenceUmeca").GetComponent<UnityEngine.UI.Image>();
		
		cameraTransform = GameObject.Find("NSsevlongGO").transform;
		TrackTransform = GameObject.Find("NSsevlongUmbraGO").transform;
		
		comboTransform = GameObject.Find("array_start_data").transform;
		// trackTransform ends up as the same Transform as comboTransform, because
		// GetComponent<Transform> returns the object's own Transform.
		trackTransform = comboTransform.GetComponent<Transform>();
		StreakAnimator = comboTransform.GetComponent<Animator>();
		ScoreMarkerRenderer = GameObject.Find("NSsevlongArtGO").GetComponent<SpriteRenderer>();

		// The combo object sits at x 1.35 only on match-mode screens with trackIndex below 168 and
		// trackPosition below 9. Every other case uses x 2.
		if(trackIndex < 168 && trackPosition < 9 && IsMatchMode){
			 GameObject.Find("dataGO/array_start_data").transform.localPosition = new Vector3(1.35f,0,0);
		} else {
			 GameObject.Find("dataGO/array_start_data").transform.localPosition = new Vector3(2f,0,0);
		}
		
		// For SongSource != 3, "tabCover" is kept in mpHostGO and deactivated.
		if(SongSource != 3){
			// "tabCover" is found before it is deactivated, so mpHostGO still holds it afterwards.
			mpHostGO = GameObject.Find("tabCover");
			GameObject.Find("verticalCut").SetActive(false);
			GameObject.Find("spriteEtcSuggest").SetActive(false);
			mpHostGO.SetActive(false);
		} else {
			mpLobbyGO = GameObject.Find("tabCover");
			mpResultGO = GameObject.Find("verticalCut");
			mpScoreGO = GameObject.Find("spriteEtcSuggest");
			
			mpLobbyRect = mpLobbyGO.GetComponent<RectTransform>();
			mpResultRect = mpResultGO.GetComponent<RectTransform>();
			mpScoreRect = mpScoreGO.GetComponent<RectTransform>();
			
			// The video area is mapped from screen pixels to reference units through a percentage.
			// Example: referenceWidth 1280, width 1920 and ytWidth 960 give 50 percent, so
			// mpSyncTimer is 640 and mpLatency = -640 + 640 - 320 = -320. That is the centre x of
			// a panel flush with the left edge.
			float tmp_wid_ds = ScreenSettings.ytWidth*100/ScreenSettings.width;
			mpSyncTimer = referenceWidth*tmp_wid_ds/100;
			mpLatency = (referenceWidth/2)*(-1)+mpSyncTimer-mpSyncTimer/2;
			
			float tmp_hei_ds = ScreenSettings.ytHeight*100/ScreenSettings.height;
			mpScrollX = referenceHeight*tmp_hei_ds/100;
			// mpProgress works out to referenceHeight/2 - mpScrollX/2, the centre y of a panel of
			// height mpScrollX flush with the top. tmp_pos_y then sits 4 units below that area's
			// bottom edge.
			mpProgress = ((referenceHeight/2)*(-1)+mpScrollX-mpScrollX/2)*(-1);
			
			float tmp_pos_y = referenceHeight/2-mpScrollX-4;
			
			mpLobbyRect.localPosition = new Vector3(mpLatency,tmp_pos_y,mpLobbyRect.localPosition.z);
			mpLobbyRect.sizeDelta = new Vector2(mpSyncTimer,10);
			// All three bars take their z value from mpLobbyRect, so they share its depth.
			mpResultRect.localPosition = new Vector3(mpLatency,tmp_pos_y,mpLobbyRect.localPosition.z);
			mpScoreRect.localPosition = new Vector3(mpLatency,tmp_pos_y,mpLobbyRect.localPosition.z);
			
			// The same "tabCover" object is stored again as mpHostGO and placed at the origin
			// while it is still active. These lookups must come before the SetActive(false) calls
			// further down.
			mpHostGO = GameObject.Find("tabCover");
			StartButton = GameObject.Find("verticalCutNoVisible");
			StartButton.SetActive(false);
			mpHostGO.transform.localPosition = new Vector3(0,0,0);
			pausePanelRect.localPosition = new Vector3(mpLatency,mpProgress,0);
			// countdownPanel is stretched over the video area using the same centre x and width as
			// the bars.
			pausePanelRect.sizeDelta = new Vector2(mpSyncTimer,mpScrollX);
			
			countdownPanel.GetComponent<Image>().sprite = spriteEtc[1];
			
			mpLobbyGO.SetActive(false);
			mpScoreGO.SetActive(false);
			mpResultGO.SetActive(false);
		}
		
		// This finds the same object as countdownPanel, and its Button gets the pause listener.
		pauseButton = GameObject.Find("gotoVideoPanel").GetComponent<Button>();
		
		trackMaterial = GameObject.Find("rectangle").GetComponent<Renderer>().material;
		FeedbackAnimator = GameObject.Find("distancePanel").GetComponent<Animator>();
		
		CharacterAnimator = GameObject.Find("strength").GetComponent<Animator>();
		LeftHandAnimator = GameObject.Find("stregth_red").GetComponent<Animator>();
		RightHandAnimator = GameObject.Find("stregthyt").GetComponent<Animator>();
		
		pauseButton.onClick.AddListener(OnPauseButtonClick);
		
		// ModeKey is replaced only by a non-empty saved value.
		if(SaveData.GetString(ResourceLoader.GetCachedString(17712)) != string.Empty){
			ModeKey = SaveData.GetString(ResourceLoader.GetCachedString(17712));
		}
		
		// A CurrentPhase of 0 and an unset key give the same result. SongSource 3 reads its own
		// record key.
		if(SongSource != 3){
			if(SaveData.GetInt(ResourceLoader.GetCachedString(20336)) != 0){
				CurrentPhase = SaveData.GetInt(ResourceLoader.GetCachedString(20336));
			} else {
				CurrentPhase = 0;
			}
		} else {
			if(SaveData.GetInt(ResourceLoader.GetCachedString(20299)) != 0){
				CurrentPhase = SaveData.GetInt(ResourceLoader.GetCachedString(20299));
			} else {
				CurrentPhase = 0;
			}
		}

		GameObject.Find("recordTX").GetComponent<GUIText>().text = "" + CurrentPhase;
		
		// There are three layouts. The first key shows three lanes 3 units apart and parks lanes 3
		// and 4 at x 50. The second shows four lanes 2.75 apart and parks lane 4 at x 50. The
		// default spreads all five lanes 2.5 apart. Labels, part texts and side objects follow the
		// same spacing in each layout.
		if(ModeKey == ResourceLoader.GetCachedString(17805)){
			GameObject.Find("NSsevlongUmbraGO").transform.localPosition = new Vector3(-4.63f,0.86f,-8.925f);
			GameObject.Find("NSsevlongArtGO").transform.localPosition = new Vector3(-5.4f,0.031f,-7.67f);
			GameObject.Find("destino_pontilhado").transform.localPosition = new Vector3(-2.1f,0,0);
			GameObject.Find("linha_destino").transform.localPosition = new Vector3(5.39f,0.031f,-7.67f);
			GameObject.Find("velocidadeTX").transform.localPosition = new Vector3(-4.7f,0,6.4f);
			GameObject.Find("percentoTX").transform.localPosition = new Vector3(4.7f,0,6.4f);

			laneTransforms[0].localPosition = new Vector3(1,0,1.5f);
			laneTransforms[1].localPosition = new Vector3(4,0,1.5f);
			laneTransforms[2].localPosition = new Vector3(7,0,1.5f);
			laneTransforms[3].localPosition = new Vector3(50,0,1.5f);
			laneTransforms[4].localPosition = new Vector3(50,0,1.5f);

			if(showNotePoints){
				GameObject.Find("notePointTX").transform.localPosition = new Vector3(-1.5f,0,6.4f);
				GameObject.Find("notePointTX1").transform.localPosition = new Vector3(1.5f,0,6.4f);
				GameObject.Find("notePointTX3").SetActive(false);
				GameObject.Find("notePointTX2").SetActive(false);
			} else {
				GameObject.Find("notePointTX").SetActive(false);
				GameObject.Find("notePointTX1").SetActive(false);
				GameObject.Find("notePointTX3").SetActive(false);
				GameObject.Find("notePointTX2").SetActive(false);
			}
			GameObject.Find("timeTX").transform.localScale = new Vector3(9.6f,45f,8f);

			GameObject.Find("txtPartTranspasa").transform.localPosition = new Vector3(-3f,0.031f,-12f);
			GameObject.Find("txtPartTranspasa1").transform.localPosition = new Vector3(0f,0.031f,-12f);
			GameObject.Find("txtPartTranspasa2").transform.localPosition = new Vector3(3f,0.031f,-12f);
			GameObject.Find("txtPartTranspasa3").transform.localPosition = new Vector3(50f,0.031f,-12f);
			GameObject.Find("txtPartForte3").transform.localPosition = new Vector3(50f,0.031f,-12f);
			
			GameObject.Find("txtPartTranspasa4").transform.localPosition = new Vector3(-3f,0.032f,-12f);
			GameObject.Find("txtPartTranspasa5").transform.localPosition = new Vector3(0f,0.032f,-12f);
			GameObject.Find("txtPartTranspasa6").transform.localPosition = new Vector3(3f,0.032f,-12f);
			GameObject.Find("txtPartForte1").transform.localPosition = new Vector3(50f,0.032f,-12f);
			GameObject.Find("txtPartForte2").transform.localPosition = new Vector3(50f,0.032f,-12f);

			// UpdateSlotLayout receives the holdTime chosen above, so this call depends on the
			// viewport step running first.
			UpdateSlotLayout(holdTime, ResourceLoader.GetCachedString(17805));

			GameObject.Find("lixoSevlong").transform.position = new Vector3(-5.56f,0,0); 
			GameObject.Find("lixoSevlongD").transform.position = new Vector3(5.56f,0,0); 
		} else if(ModeKey == ResourceLoader.GetCachedString(18946)){
			GameObject.Find("NSsevlongUmbraGO").transform.localPosition = new Vector3(-5.4f,0.86f,-8.925f);
			GameObject.Find("NSsevlongArtGO").transform.localPosition = new Vector3(-6.3f,0.031f,-7.67f);
			GameObject.Find("destino_pontilhado").transform.localPosition = new Vector3(-0.91f,0,0);
			GameObject.Find("linha_destino").transform.localPosition = new Vector3(6.3f,0.031f,-7.67f);
			GameObject.Find("velocidadeTX").transform.localPosition = new Vector3(-5.6f,0,6.4f);
			GameObject.Find("percentoTX").transform.localPosition = new Vector3(5.6f,0,6.4f);
			
			laneTransforms[0].localPosition = new Vector3(-0.125f,0,1.5f);
			laneTransforms[1].localPosition = new Vector3(2.625f,0,1.5f);
			laneTransforms[2].localPosition = new Vector3(5.375f,0,1.5f);
			laneTransforms[3].localPosition = new Vector3(8.125f,0,1.5f);
			laneTransforms[4].localPosition = new Vector3(50,0,1.5f);

			if(showNotePoints){
				GameObject.Find("notePointTX").transform.localPosition = new Vector3(-2.75f,0,6.4f);
				GameObject.Find("notePointTX1").transform.localPosition = new Vector3(0f,0,6.4f);
				GameObject.Find("notePointTX3").transform.localPosition = new Vector3(2.75f,0,6.4f);
				GameObject.Find("notePointTX2").SetActive(false);
			} else {
				GameObject.Find("notePointTX").SetActive(false);
				GameObject.Find("notePointTX1").SetActive(false);
				GameObject.Find("notePointTX3").SetActive(false);
				GameObject.Find("notePointTX2").SetActive(false);
			}
			GameObject.Find("timeTX").transform.localScale = new Vector3(11.5f,45f,8f);

			GameObject.Find("txtPartTranspasa").transform.localPosition = new Vector3(-4.125f,0.031f,-12f);
			GameObject.Find("txtPartTranspasa1").transform.localPosition = new Vector3(-1.375f,0.031f,-12f);
			GameObject.Find("txtPartTranspasa2").transform.localPosition = new Vector3(1.375f,0.031f,-12f);
			GameObject.Find("txtPartTranspasa3").transform.localPosition = new Vector3(4.125f,0.031f,-12f);
			GameObject.Find("txtPartForte3").transform.localPosition = new Vector3(50f,0.031f,-12f);
			
			GameObject.Find("txtPartTranspasa4").transform.localPosition = new Vector3(-4.125f,0.032f,-12f);
			GameObject.Find("txtPartTranspasa5").transform.localPosition = new Vector3(-1.375f,0.032f,-12f);
			GameObject.Find("txtPartTranspasa6").transform.localPosition = new Vector3(1.375f,0.032f,-12f);
			GameObject.Find("txtPartForte1").transform.localPosition = new Vector3(4.125f,0.032f,-12f);
			GameObject.Find("txtPartForte2").transform.localPosition = new Vector3(50f,0.032f,-12f);
			
			UpdateSlotLayout(holdTime, ResourceLoader.GetCachedString(18946));
			GameObject.Find("lixoSevlong").transform.position = new Vector3(-6.5f,0,0); 
			GameObject.Find("lixoSevlongD").transform.position = new Vector3(6.5f,0,0); 
		} else {
			
			GameObject.Find("NSsevlongUmbraGO").transform.localPosition = new Vector3(-6,0.86f,-8.925f);
			GameObject.Find("NSsevlongArtGO").transform.localPosition = new Vector3(-7.01f,0.031f,-7.67f);
			GameObject.Find("destino_pontilhado").transform.localPosition = new Vector3(0,0,0);
			GameObject.Find("linha_destino").transform.localPosition = new Vector3(7.01f,0.031f,-7.67f);
			GameObject.Find("velocidadeTX").transform.localPosition = new Vector3(-6.37f,0,6.4f);
			GameObject.Find("percentoTX").transform.localPosition = new Vector3(6.37f,0,6.4f);

			laneTransforms[0].localPosition = new Vector3(-1f,0,1.5f);
			laneTransforms[1].localPosition = new Vector3(1.5f,0,1.5f);
			laneTransforms[2].localPosition = new Vector3(4.0f,0,1.5f);
			laneTransforms[3].localPosition = new Vector3(6.5f,0,1.5f);
			laneTransforms[4].localPosition = new Vector3(9,0,1.5f);

			if(showNotePoints){
				GameObject.Find("notePointTX").transform.localPosition = new Vector3(-3.75f,0,6.4f);
				GameObject.Find("notePointTX1").transform.localPosition = new Vector3(-1.25f,0,6.4f);
				GameObject.Find("notePointTX3").transform.localPosition = new Vector3(1.25f,0,6.4f);
				GameObject.Find("notePointTX2").transform.localPosition = new Vector3(3.75f,0,6.4f);
			} else {
				GameObject.Find("notePointTX").SetActive(false);
				GameObject.Find("notePointTX1").SetActive(false);
				GameObject.Find("notePointTX3").SetActive(false);
				GameObject.Find("notePointTX2").SetActive(false);
			}
			GameObject.Find("timeTX").transform.localScale = new Vector3(12.7f,45f,8f);

			
			GameObject.Find("txtPartTranspasa").transform.localPosition = new Vector3(-5f,0.031f,-12f);
			GameObject.Find("txtPartTranspasa1").transform.localPosition = new Vector3(-2.5f,0.031f,-12f);
			GameObject.Find("txtPartTranspasa2").transform.localPosition = new Vector3(0f,0.031f,-12f);
			GameObject.Find("txtPartTranspasa3").transform.localPosition = new Vector3(2.5f,0.031f,-12f);
			GameObject.Find("txtPartForte3").transform.localPosition = new Vector3(5f,0.031f,-12f);
			
			GameObject.Find("txtPartTranspasa4").transform.localPosition = new Vector3(-5f,0.032f,-12f);
			GameObject.Find("txtPartTranspasa5").transform.localPosition = new Vector3(-2.5f,0.032f,-12f);
			GameObject.Find("txtPartTranspasa6").transform.localPosition = new Vector3(0,0.032f,-12f);
			GameObject.Find("txtPartForte1").transform.localPosition = new Vector3(2.5f,0.032f,-12f);
			GameObject.Find("txtPartForte2").transform.localPosition = new Vector3(5f,0.032f,-12f);
			

			// The default branch passes its own literal key instead of a cached string.
			UpdateSlotLayout(holdTime, "foofighters");
			GameObject.Find("lixoSevlong").transform.position = new Vector3(-7.2f,0,0); 
			GameObject.Find("lixoSevlongD").transform.position = new Vector3(7.2f,0,0); 
		}
		
		// Any saved value other than 1 hides the combo, side and target objects, including the
		// combo object positioned earlier.
		selectedSong = SaveData.GetInt(ResourceLoader.GetCachedString(19975));
		if(selectedSong != 1){
			GameObject.Find("redCircle").SetActive(false);
			GameObject.Find("dataGO/array_start_data").SetActive(false);
			GameObject.Find("lixoSevlong").SetActive(false);
			GameObject.Find("lixoSevlongD").SetActive(false);
			GameObject.Find("linha_destino").SetActive(false);
			GameObject.Find("documento7").SetActive(false);
		}

		OptionState = SaveData.GetInt(ResourceLoader.GetCachedString(20373));
		// An unset or zero value is treated as 1, so by default the label below gets its text.
		if(OptionState == 0){
			OptionState = 1;
		}
		
		if(OptionState == 1){
			GameObject.Find(ResourceLoader.GetCachedString(20079)).GetComponent<GUIText>().text = ResourceLoader.GetCachedString(20093);
		} else {
			GameObject.Find(ResourceLoader.GetCachedString(20079)).GetComponent<GUIText>().text = ""; 
		}

		regressiva.text = "";
		multiplicador.text = ResourceLoader.GetCachedString(20095);

		
		nextChartLine = 0;
		GameState = 4;

		musicTime = 0;
		bestStreak = 0;
		spawnedCount = 0;
		notesHit = 0;
		spNotesHit = 0;
		starCount = 0;
		bonusCount = 0;
		
		BaseOffset = 2.343f;
		
		// startX and BaseOffset are chosen per mode key: 16 and 2.343, 18 and 2.083, or 20 and
		// 1.875.
		if(ModeKey == ResourceLoader.GetCachedString(17805)){
			startX = 16.0f;
			BaseOffset = 2.343f;
		} else if(ModeKey == ResourceLoader.GetCachedString(18946)){
			startX = 18.0f;
			BaseOffset = 2.083f;
		} else {
			startX = 20.0f;
			BaseOffset = 1.875f;
		}
		
		// For SongSource 3 only alphaValue is subtracted, and the permission check, the pspTX
		// label and the "speed" setting play no part.
		if(SongSource != 3){
			// Without the permission, shakeAmount is subtracted and pspTX gets a single space.
			// With the permission, ratio is subtracted and pspTX gets an empty string.
			if(!AndroidPermissionChecker.IsPermissionGranted()){
				BaseOffset = BaseOffset - shakeAmount;
				
				Debug.Log("VELOCIDADE~:"+BaseOffset);

				GameObject.Find("pspTX").GetComponent<GUIText>().text = " ";
			} else {
				BaseOffset = BaseOffset - ratio;
				
				Debug.Log("VELOCIDADE~1:"+BaseOffset);

				GameObject.Find("pspTX").GetComponent<GUIText>().text = "";
			}
			// Each step of the saved "speed" value lowers BaseOffset by 0.02083, so speed 3 lowers
			// it by 0.0625.
			BaseOffset -= SaveData.GetInt("speed")*0.02083f;
		} else {
			BaseOffset -= alphaValue;
		}
		
		// lastBeatTime is taken before the SongSource 2 "myspeed" addition and before the
		// CurrentPhase term, so tutorialTimer measures only those two later changes.
		lastBeatTime = BaseOffset;
		
		// int.Parse throws if the cached string is not an integer.
		if(SongSource == int.Parse(ResourceLoader.GetCachedString(20705))){
			BaseOffset += SaveData.GetFloat(ResourceLoader.GetCachedString(19985));
		}
		
		// Each CurrentPhase step subtracts another 0.02083, so CurrentPhase 24 lowers ScrollOffset
		// by 0.49992.
		ScrollOffset = BaseOffset - CurrentPhase*0.02083f;
		
		// beatTimer is 96 percent of startX: 15.36, 17.28 or 19.2 for the three modes.
		beatTimer = startX*0.96f;
		
		spawnZ = 24;
		
		GameObject.Find("DocumentioIntroduction").GetComponent<Animator>().Play("melo_dark_fade_animation");
		GameObject.Find("linkToTXPANEL").GetComponent<Animator>().Play("background_animaton_exit");
		GameObject.Find("canvasTX").GetComponent<Animator>().Play("background_animaton_exit");
		GameObject.Find("gotoVideoPanel1").GetComponent<Animator>().Play("background_animaton_exit");
		
		GameObject.Find("gotoConfig").GetComponent<Animator>().Play("background_animaton_exit");
		
		// Outside match mode, the result buttons get their listeners but start out
		// non-interactable.
		if(!IsMatchMode){
			ContinueButton.GetComponent<Button>().onClick.AddListener(OnContinueButtonClick);
			ContinueButton.GetComponent<Button>().interactable = (false);
			
			QuitButton.GetComponent<Button>().onClick.AddListener(OnQuitButtonClick);
			QuitButton.GetComponent<Button>().interactable = (false);
			
			AdRewardButton.GetComponent<Button>().onClick.AddListener(OnAdRewardButtonClick);
			AdRewardButton.GetComponent<Button>().interactable = (false);
			
			ExtraLifeButton.GetComponent<Button>().onClick.AddListener(OnExtraLifeButtonClick);
			ExtraLifeButton.GetComponent<Button>().interactable = (false);
			
			mpPanelGO.SetActive(false);
		} else {
			// pausePanelRect is null-checked here. In match mode with sources other than 3, the
			// countdown panel goes to a fixed anchored spot instead of the video-area sizing used
			// for SongSource 3.
			if(SongSource != 3 && pausePanelRect != null){
				pausePanelRect.anchoredPosition3D = new Vector3(51f,120f,0f);
			}
			menuPanel.SetActive(false);
		}
		
		// These two fields are not looked up in this method and are hidden before play begins.
		finalScreenGO.SetActive(false);
		pauseControlGO.SetActive(false);
		
		// Lead-in time before the chart starts: lastBeatTime minus ScrollOffset, so it grows with
		// the saved record and with the SongSource 2 "myspeed" offset. Example: if lastBeatTime
		// equals ScrollOffset except for CurrentPhase 10, this gives 10*0.02083 = 0.2083.
		tutorialTimer = (ScrollOffset - lastBeatTime)*(-1);
		
		baseColor = new Color(0.5f,1.0f,0.98f,1.0f);
		flashColor = new Color(1.0f,0.5f,0.5f,1.0f);
		
		// IsSongRunning and the section flag are set before playback and spawning begin.
		IsSongRunning = true;
		
		SetSectionFlag(0);
		
		resultIndex = SaveData.GetInt(ResourceLoader.GetCachedString(20179));
		
		// Music and chart get the same resultIndex and SongSource, and the music also gets
		// tutorialTimer as its lead-in. The spawn coroutine starts only after both calls.
		Music.StartPlayback(resultIndex, SongSource, tutorialTimer);

		SongChart.StartLoad(resultIndex, ModeKey, SongSource);
		
		StartCoroutine(SpawnRoutine(true));
	}
}
