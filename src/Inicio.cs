/*
 * Runs the start screen of a Unity game. On startup it prepares storage folders and a cache that
 * is wiped weekly, measures the screen and OS API level, picks the UI language, and asks a server
 * for a number that can trigger an update offer. Each frame, Update turns raw touches into taps on
 * GUITexture buttons and drives two overlays, the config panel and the exit/update prompt; whether
 * each is open is kept in the static flags IsConfigOpen and IsExitPromptOpen. Both the Escape key
 * and UpVerifica open the same prompt, and ExitAction tells its buttons what to do. langIdentify
 * rewrites the localized labels and is shared by Start and the language buttons.
 */
using System.Collections;
using UnityEngine;
using System;
using System.IO;
using UnityEngine.Advertisements;
using PartaGames.Android;

public class Inicio : MonoBehaviour {

	/// <summary>
	/// Static, so other scripts can read it and it is not tied to this instance; while true, Update
	/// hit-tests the prompt's Yes/No buttons instead of opening anything new.
	/// </summary>
	public static bool IsExitPromptOpen = false;
	/// <summary>
	/// Checked by UpVerifica, so an update offer is not shown over an open config panel.
	/// </summary>
	public static bool IsConfigOpen = false;

//variaveis de coordenadas do toque
	private Vector3 fp;
	/// <summary>
	/// fp is the position of the current touch, refreshed every frame a finger is down. lp is where
	/// that touch began, or the sentinel (3000, 3000) after a press is cancelled; the sentinel lies
	/// outside every button, so no HitTest matches until a new touch begins.
	/// </summary>
	private Vector3 lp;
	/// <summary>
	/// True only in a frame where the last touch handled in Update has ended, so buttons fire on
	/// release, not on press.
	/// </summary>
	private bool tapCond = false;

	/// <summary>
	/// Day of the month (1 to 31) of the last update offer. PlayerPrefs returns 0 for a missing
	/// key, which matches no day, so the first check is not skipped.
	/// </summary>
	private int lastOfferDay;
	private int versaoGame;
	private string versaoLb;
	/// <summary>
	/// Sets the meaning of the shared prompt: 0 means Yes quits (Escape prompt), and 1 means Yes
	/// opens a store page (update offer). With 2, No also restores the No button label.
	/// </summary>
	public static int ExitAction = 0;

	private string localSdCard;

//audio
	public GameObject audioSrc;

	private bool openBtnVideo = false;

	private float offsetX;
	private float offsetY;
	private float diagonalTela;

	private string emailCont;

	/// <summary>
	/// Realtime before which config open/close taps are ignored.
	/// </summary>
	private float nextConfigTapTime;

	private int verSistemaOp;

	private float sizeX;
	private float sizeY;
	private int largura;
	private int altura;

	private string valorLb = string.Empty;

	/// <summary>
	/// Written by langIdentify, which every language change goes through.
	/// </summary>
	public static string Language = "PT";

	void Awake () {
    
		// An exception from the ad SDK is only logged, so Awake returns normally and the start
		// screen still loads.
		try{
			if (Advertisement.isSupported)
			{
				Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
			}
		}catch(Exception e){
			Debug.LogException(e);
		}
	}

	void Start () {
			versaoGame = GameInfo.VersaoGame;
			versaoLb = GameInfo.VersaoGameLb;
			emailCont = GameInfo.Email;

			localSdCard = Application.persistentDataPath;
				// Removing GameInfo.localUser from the persistent path leaves the base folder that
				// criaPastasSd builds on.
				localSdCard = localSdCard.Replace (GameInfo.localUser, String.Empty);

				// Permission is requested only when Android does not ask for a rationale, and
				// folders are created in the callback once it is granted. The check below covers a
				// permission granted on an earlier run.
				if (!PermissionGranterUnity.ShouldShowRequestPermissionRationale (PermissionGranterUnity.WriteExternalStorage))
				{
					PermissionGranterUnity.GrantPermission (PermissionGranterUnity.WriteExternalStorage, (permissionName, bGrantedResult) => {
						if(bGrantedResult)
						{
							criaPastasSd ();
						}
					});
				}
		
				if (Directory.Exists (localSdCard + GameInfo.DeprecatedLocation) == false && PermissionGranterUnity.IsPermissionGranted (PermissionGranterUnity.WriteExternalStorage)) {
					criaPastasSd ();
				}

				// verSistemaOp becomes 1 only on the run that creates this folder.
				if (Directory.Exists (Application.persistentDataPath + GameInfo.cache2) == false) 
				{
					DirectoryInfo NewDir = Directory.CreateDirectory (Application.persistentDataPath + GameInfo.cache2);
					verSistemaOp = 1;
				} 

				if (Directory.Exists (Application.persistentDataPath + GameInfo.cache) == false) {
					DirectoryInfo NewDir = Directory.CreateDirectory (Application.persistentDataPath + GameInfo.cache);
				} else {
					// The wipe date is stored and parsed back in the current culture. If parsing
					// fails, cacheAnterior stays DateTime.MinValue, the age far exceeds 7 days,
					// and the cache is wiped. The cast truncates: 7.9 days gives 7 and the cache
					// is kept, while 8.2 gives 8 and it is wiped.
					string cacheData = SaveData.GetString (GameInfo.cacheDataApagar);
					if (cacheData != String.Empty) {
						DateTime cacheAnterior;
						DateTime.TryParse (cacheData, out cacheAnterior);
						if ((int)(DateTime.UtcNow - cacheAnterior).TotalDays > 7) {
							Directory.Delete (Application.persistentDataPath + GameInfo.cache, true);
							DirectoryInfo NewDir = Directory.CreateDirectory (Application.persistentDataPath + GameInfo.cache);
							SaveData.SetString (GameInfo.cacheDataApagar, DateTime.UtcNow.ToString());
						}
					} else {
						// The first run with an existing cache starts the 7-day count; each wipe
						// starts it again.
						SaveData.SetString (GameInfo.cacheDataApagar, DateTime.UtcNow.ToString());
					}
				}

				if (Directory.Exists (Application.persistentDataPath + GameInfo.temp) == false) {
					DirectoryInfo NewDir = Directory.CreateDirectory (Application.persistentDataPath + GameInfo.temp);
				}

				// Runs concurrently; its results reach ScreenSettings and PlayerPrefs only after
				// its 0.3 s wait.
				StartCoroutine(detectSOVersion());

				GameObject.Find ("configFundo").GetComponent<Animator> ().Play("configSai");

				GameObject.Find ("gotoConfig").GetComponent<Animator> ().Play(GameInfo.TextoBotoSair);

				// Comparing the enum's name with "NotReachable" is the same test as comparing the
				// value. Without a network, the update check never starts this session.
				if (Application.internetReachability.ToString () != "NotReachable") {

					lastOfferDay = PlayerPrefs.GetInt (ResourceLoader.GetCachedString (21703));

					StartCoroutine (UpVerifica ());
				}

				// A stored choice wins. The switch ball is moved for ES and EN, while PT keeps its
				// scene position.
				if (PlayerPrefs.GetString (GameInfo.PrefIdioma) != String.Empty) {

					Language = PlayerPrefs.GetString (GameInfo.PrefIdioma);

					langIdentify (Language);

					if (Language == GameInfo.LanguageES) {
						GameObject.Find (GameInfo.SwitchBall).transform.localPosition = new Vector3 (0.83f, 0.647f, 1.21f);
					} else if (Language == GameInfo.LanguageEN) {
						GameObject.Find (GameInfo.SwitchBall).transform.localPosition = new Vector3 (0.63f, 0.647f, 1.21f);
					}
				} else {

					// With no stored choice, any system language other than Portuguese or Spanish
					// falls back to English.
					if (Application.systemLanguage == SystemLanguage.Portuguese) {
						PlayerPrefs.SetString (GameInfo.PrefIdioma, "PT");
					} else if (Application.systemLanguage == SystemLanguage.Spanish) {
						PlayerPrefs.SetString (GameInfo.PrefIdioma, GameInfo.LanguageES);

						Language = GameInfo.LanguageES;
					} else {
						PlayerPrefs.SetString (GameInfo.PrefIdioma, GameInfo.LanguageEN);

						Language = GameInfo.LanguageEN;
					}

					langIdentify (Language);
				}

				// The score label is written only when the stored count is positive; otherwise the
				// scene text stays.
				if (SaveData.GetInt (GameInfo.SdkChecaConexao) > 0) {

					GameObject.Find (GameInfo.PlayerLevels).GetComponent<GUIText> ().text = GameInfo.ScoreUser + SaveData.GetInt (GameInfo.SdkChecaConexao);
				}

	}

	/// <summary>
	/// Directory.CreateDirectory does nothing for a folder that already exists, so the two calls
	/// from Start do not conflict.
	/// </summary>
	private void criaPastasSd () {
		DirectoryInfo NewDir = Directory.CreateDirectory (localSdCard + GameInfo.DeprecatedLocation);

		if (Directory.Exists (localSdCard + GameInfo.localResumo) == false) 
		{
			Directory.CreateDirectory (localSdCard + GameInfo.localResumo);
		}
	}

	IEnumerator detectSOVersion(){
		int processadores = SystemInfo.processorCount;
		offsetX = 0f;
		offsetY = 0f;
		diagonalTela = 0f;
		float currentDpi = Screen.dpi;
		// Flags start with false. Below API 19 they are set again with true at the end.
		AndroidUiFlags.Initialize (false);

		yield return new WaitForSeconds (0.3f);

		int versaoAndroid = 0;
		// Outside the Windows editor, the level is read from the two characters after "API-" in
		// SystemInfo.operatingSystem; for example, "API-28" gives 28. A failed parse leaves 0, and
		// in the editor it stays 0. Both cases lead to shader version 2 and the late true flag
		// call.
		if (Application.platform != RuntimePlatform.WindowsEditor) {
			versaoAndroid = 0;
			String systemOpStr = SystemInfo.operatingSystem;
			int validaVersaoSO = systemOpStr.IndexOf ("API-");

			int.TryParse(systemOpStr.Substring(validaVersaoSO+4,2), out versaoAndroid);

			PlayerPrefs.SetInt (GameInfo.versao, versaoAndroid);
		}

		// A width below 2 means the screen is not measured yet; once a real width is stored, later
		// runs skip this block.
		if (ScreenSettings.width < 2) {
			// With fixed DPI, the target caps the real DPI and is never raised above it.
			if (ScreenSettings.fixedDpi && ScreenSettings.targetDpi < Screen.dpi) {
				currentDpi = ScreenSettings.targetDpi;
			}
			ScreenSettings.dpi = currentDpi;
			// Diagonal in inches is sqrt(w² + h²) / dpi. For example, 1080×1920 at 480 dpi gives
			// sqrt(4852800) ≈ 2202.9, and 2202.9 / 480 ≈ 4.59.
			float screenSize1 = Screen.width * Screen.width;
			float screenSize2 = Screen.height * Screen.height;
			float screenSize3 = screenSize1 + screenSize2;
			screenSize3 = Mathf.Sqrt (screenSize3);
			screenSize3 = screenSize3 / currentDpi;
			diagonalTela = screenSize3;
			ScreenSettings.tela = diagonalTela;
			// Three size tiers by diagonal (over 9, over 4.9, the rest), each scaled by dpi/160.
			// The 4.59-inch case above falls in the last tier: 204×3 = 612 by 111×3 = 333.
			if (diagonalTela > 9) {
				sizeX = 400.0f * (currentDpi / 160);	
				sizeY = 220.0f * (currentDpi / 160);
			} else if (diagonalTela > 4.9f) {
				sizeX = 214.0f * (currentDpi / 160);	
				sizeY = 118.0f * (currentDpi / 160);
			} else {
				sizeX = 204.0f * (currentDpi / 160);	
				sizeY = 111.0f * (currentDpi / 160);	
			}
			largura = Screen.width;
			altura = Screen.height;
			ScreenSettings.ytWidth = sizeX;
			ScreenSettings.ytHeight = sizeY;
			ScreenSettings.width = largura;
			ScreenSettings.height = altura;
			// Width over height times 100, floored: 1080/1920 gives 56.
			ScreenSettings.aspectRatio = (int)Mathf.Floor ((float)largura / (float)altura * 100f);

			// The shader level is chosen once, while the stored value is still 0. Version 1 needs
			// a diagonal over 4.1 inches, API above 18 and more than two processors.
			if (SaveData.GetInt (GameInfo.shaderVersion) == 0) {

				if (diagonalTela > 4.1f && versaoAndroid > 18 && processadores > 2) {
					SaveData.SetInt (GameInfo.shaderVersion, 1);
				} else {
					SaveData.SetInt (GameInfo.shaderVersion, 2);
				}
			}

		}
			
		if (versaoAndroid < 19) {
			AndroidUiFlags.Initialize (true);
		}
	}

	void Update() {

		// Each pass overwrites fp and tapCond, so the last touch in the list decides the frame,
		// and lp changes only when a touch begins. With no touches, fp and lp keep their last
		// values and tapCond stays false.
		tapCond = false;
		int i = 0;
		while (i < Input.touchCount) {
			Touch myTouch = Input.GetTouch (i);

			fp = myTouch.position;

			if (myTouch.phase == TouchPhase.Began) {
				lp = fp;
			}

			tapCond = false;

			if (myTouch.phase == TouchPhase.Ended) {
				tapCond = true;
			}
			i++;
		}

		//toca botao config
		if (IsExitPromptOpen == false && IsConfigOpen == false) {
			// Press-then-release pattern, repeated for every button: lp inside means the touch
			// began here. If the finger is now outside, lp becomes the sentinel and the press is
			// cancelled; a release still inside fires the action.
			if (GameObject.Find ("gotoConfig").GetComponent<GUITexture> ().HitTest (lp)) {

				if (GameObject.Find ("gotoConfig").GetComponent<GUITexture> ().HitTest (fp) == false) {
					lp = new Vector3 (3000, 3000, 0);
				}

				if (tapCond == true) {
					// nextConfigTapTime blocks a second open or close within 0.5 s, so one tap
					// cannot open and then close the panel.
					if (Time.realtimeSinceStartup > nextConfigTapTime) {
						audioSrc.GetComponent<AudioSource> ().Play ();

						IsConfigOpen = true;

						nextConfigTapTime = Time.realtimeSinceStartup + 0.5f;

						// Moving the panel to the origin makes it visible before its show
						// animation plays.
						GameObject.Find ("configManual").transform.position = new Vector3 (0, 0, 0);

						GameObject.Find ("gotoConfig").GetComponent<Animator> ().Play(GameInfo.TextoBotoSair);

						GameObject.Find (ResourceLoader.GetCachedString (21683)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (18939));

						GameObject.Find ("configFundo").GetComponent<Animator> ().Play("configShow");
					}
				}
			}
		} else {
			//toca sair
			if (GameObject.Find ("configSairBtn").GetComponent<GUITexture> ().HitTest (lp)) {
				// This branch runs while either overlay is open, so the close and language buttons
				// are hit-tested whenever IsConfigOpen or IsExitPromptOpen is true.
				if (GameObject.Find ("configSairBtn").GetComponent<GUITexture> ().HitTest (fp) == false) {
					lp = new Vector3 (3000, 3000, 0);
				}

				if (tapCond == true) {
					if (Time.realtimeSinceStartup > nextConfigTapTime) {
						audioSrc.GetComponent<AudioSource> ().Play ();

						IsConfigOpen = false;

						// The panel leaves after 0.3 s so the close animation can play. The 0.5 s
						// cooldown is longer, so a reopen always comes after this pending move.
						StartCoroutine (MoveOffScreenAfter ("configManual", 0.3f));

						nextConfigTapTime = Time.realtimeSinceStartup + 0.5f;

						GameObject.Find ("gotoConfig").GetComponent<Animator> ().Play ("botaoShow");

						GameObject.Find (ResourceLoader.GetCachedString (21683)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (20198));

						GameObject.Find ("configFundo").GetComponent<Animator> ().Play("configSai");
					}
				}
			}

			// Language buttons have no cooldown. Each one saves the code, relabels the UI and
			// moves the switch ball to x 0.43 (PT), 0.63 (EN) or 0.83 (ES), the same positions
			// Start uses.
			if (GameObject.Find ("langPTTargetConfigBtn").GetComponent<GUITexture> ().HitTest (lp)) {
				if (GameObject.Find ("langPTTargetConfigBtn").GetComponent<GUITexture> ().HitTest (fp) == false) {
					lp = new Vector3 (3000, 3000, 0);
				}
				if (tapCond == true) {
					audioSrc.GetComponent<AudioSource> ().Play ();

					PlayerPrefs.SetString (GameInfo.PrefIdioma, "PT");
					langIdentify ("PT");
					GameObject.Find (GameInfo.SwitchBall).transform.localPosition = new Vector3 (0.43f, 0.647f, 1.21f);
				}
			}
			if (GameObject.Find ("langENTargetConfigBtn").GetComponent<GUITexture> ().HitTest (lp)) {
				if (GameObject.Find ("langENTargetConfigBtn").GetComponent<GUITexture> ().HitTest (fp) == false) {
					lp = new Vector3 (3000, 3000, 0);
				}
				if (tapCond == true) {
					audioSrc.GetComponent<AudioSource> ().Play ();

					PlayerPrefs.SetString (GameInfo.PrefIdioma, GameInfo.LanguageEN);
					langIdentify (GameInfo.LanguageEN);
					GameObject.Find (GameInfo.SwitchBall).transform.localPosition = new Vector3 (0.63f, 0.647f, 1.21f);
				}
			}

			if (GameObject.Find ("langESTargetConfigBtn").GetComponent<GUITexture> ().HitTest (lp)) {
				if (GameObject.Find ("langESTargetConfigBtn").GetComponent<GUITexture> ().HitTest (fp) == false) {
					lp = new Vector3 (3000, 3000, 0);
				}
				if (tapCond == true) {
					audioSrc.GetComponent<AudioSource> ().Play ();

					PlayerPrefs.SetString (GameInfo.PrefIdioma, GameInfo.LanguageES);
					langIdentify (GameInfo.LanguageES);
					GameObject.Find (GameInfo.SwitchBall).transform.localPosition = new Vector3 (0.83f, 0.647f, 1.21f);
				}
			}

		}

		// ao pressionar esc ou voltar na config direciona para a aba no sair
		if (IsExitPromptOpen == false && IsConfigOpen == false) {
			if (IsConfigOpen == false) {
				// Escape opens the prompt with ExitAction 0, with its buttons at height 0.5. The
				// message defaults to the PT text unless Language is ES or EN.
				if (Input.GetKeyDown (KeyCode.Escape)) {
					IsExitPromptOpen = true;

					ExitAction = 0;

					GameObject.Find ("sair").transform.localPosition = new Vector3 (0, 0, 0);

					GameObject.Find ("sairSim").transform.localPosition = new Vector3 (0.28f, 0.5f, 1.1f);

					GameObject.Find ("sairNao").transform.localPosition = new Vector3 (0.72f, 0.5f, 1.1f);

					valorLb = GameInfo.SairSubsTex;

					if(Language == GameInfo.LanguageES){
						valorLb = ResourceLoader.GetCachedString (23366);
					}else if(Language == GameInfo.LanguageEN){
						valorLb = GameInfo.SairSubsTexEN;
					}

					GameObject.Find ("sairMsg").GetComponent<GUIText> ().text = valorLb;

					GameObject.Find ("sairFundo").GetComponent<Animator> ().Play ("pauseEsc");

					GameObject.Find ("sairSim").GetComponent<Animator> ().Play ("botaoShow");

					GameObject.Find ("sairNao").GetComponent<Animator> ().Play ("botaoShow");

					GameObject.Find ("sairMsg").GetComponent<Animator> ().Play ("sairShow");

				}
			}
		} else {

			if (GameObject.Find ("sairSim").GetComponent<GUITexture> ().HitTest (lp)) {
				if (GameObject.Find ("sairSim").GetComponent<GUITexture> ().HitTest (fp) == false) {
					lp = new Vector3 (3000, 3000, 0);
				}
			
				if (tapCond == true) {
				
					// With ExitAction 0, Yes quits. With 1, it opens GameInfo.urlMediaPadApp when
					// the server sent 1000, or GameInfo.urlGPlay otherwise, then closes the
					// prompt. Any other value makes Yes do nothing.
					if (ExitAction == 0) {

						Application.Quit ();

					} else if (ExitAction == 1) {

						if(openBtnVideo == false){
							Application.OpenURL(GameInfo.urlGPlay);
						}else{
							Application.OpenURL(GameInfo.urlMediaPadApp);
						}
						
						IsExitPromptOpen = false;

						// The sentinel stops the finished press from matching buttons in later
						// frames, after the prompt is gone.
						lp = new Vector3 (3000, 3000, 0);

						GameObject.Find ("sairFundo").GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (20198));
						GameObject.Find ("sairSim").GetComponent<Animator> ().Play (GameInfo.TextoBotoSair);
						GameObject.Find ("sairNao").GetComponent<Animator> ().Play (GameInfo.TextoBotoSair);
						GameObject.Find ("sairMsg").GetComponent<Animator> ().Play ("sairOut");
					}
				}
			}

			if (GameObject.Find ("sairNao").GetComponent<GUITexture> ().HitTest (lp)) {
				if (GameObject.Find ("sairNao").GetComponent<GUITexture> ().HitTest (fp) == false) {
					lp = new Vector3 (3000, 3000, 0);
				}

				if (tapCond == true) {
					// No closes the prompt for every ExitAction value. With 2 it also rewrites the
					// No label: the PT text for PT, and the shared text otherwise.
					IsExitPromptOpen = false;

					lp = new Vector3 (3000, 3000, 0);

					GameObject.Find ("sairFundo").GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (20198));
					GameObject.Find ("sairSim").GetComponent<Animator> ().Play (GameInfo.TextoBotoSair);
					GameObject.Find ("sairNao").GetComponent<Animator> ().Play (GameInfo.TextoBotoSair);
					GameObject.Find ("sairMsg").GetComponent<Animator> ().Play ("sairOut");

					if (ExitAction == 2) {
						if (Language == "PT") {
							GameObject.Find ("sairNao/nomeBotao").GetComponent<GUIText> ().text = GameInfo.TextBtnNaoPTBR;
						} else {
							GameObject.Find ("sairNao/nomeBotao").GetComponent<GUIText> ().text = GameInfo.TextBtnNao;
						}
					}
				}
			}


		}
	}

	/// <summary>
	/// The version label joins versaoLb, a localized text and emailCont, so Start must read those
	/// before the first call. A code matching none of the three branches changes no text but is
	/// still stored in Language.
	/// </summary>
	private void langIdentify(string minhaLang){
		if (minhaLang == "PT") {
			GameObject.Find (GameInfo.TextoBTNAvalie).GetComponent<GUIText>().text = GameInfo.ConferiaDadosPTBR;
			GameObject.Find ("botaoFB/nomeBotao").GetComponent<GUIText>().text = "Conectar";
			GameObject.Find (GameInfo.TextQtdVideosLow).GetComponent<GUIText>().text = versaoLb + GameInfo.ConferiaDadosPTBRHigh + emailCont;

			GameObject.Find (GameInfo.TextScreensLow).GetComponent<GUIText>().text = GameInfo.TextScreensPTBR;
			GameObject.Find (GameInfo.TextScreensHigh).GetComponent<GUIText>().text = GameInfo.TextScreensPTBRHigh;

			GameObject.Find (ResourceLoader.GetCachedString (23269)).GetComponent<GUIText>().text = ResourceLoader.GetCachedString (23287);

			GameObject.Find ("sairNao/nomeBotao").GetComponent<GUIText>().text = GameInfo.TextBtnNaoPTBR;

			GameObject.Find ("sairMsg").GetComponent<GUIText>().text = GameInfo.SairSubsTex;

			GameObject.Find ("carregandoTxt").GetComponent<GUIText>().text = "Carregando...";
		} else if(minhaLang == GameInfo.LanguageES){  
			GameObject.Find (GameInfo.TextoBTNAvalie).GetComponent<GUIText>().text = GameInfo.ConferiaDadosES;
			GameObject.Find ("botaoFB/nomeBotao").GetComponent<GUIText>().text = "Conectar";
			GameObject.Find (GameInfo.TextQtdVideosLow).GetComponent<GUIText>().text = versaoLb + GameInfo.ConferiaDadosHighES + emailCont;

			GameObject.Find (GameInfo.TextScreensLow).GetComponent<GUIText>().text = GameInfo.TextScreensES;
			GameObject.Find (GameInfo.TextScreensHigh).GetComponent<GUIText>().text = GameInfo.TextScreensPTBRHigh;

			GameObject.Find (ResourceLoader.GetCachedString (23269)).GetComponent<GUIText>().text = ResourceLoader.GetCachedString (23197);

			GameObject.Find ("sairNao/nomeBotao").GetComponent<GUIText>().text = GameInfo.TextBtnNao;

			GameObject.Find ("sairMsg").GetComponent<GUIText>().text = ResourceLoader.GetCachedString (23366);

			GameObject.Find ("carregandoTxt").GetComponent<GUIText>().text = "Cargando...";

		} else if (minhaLang == GameInfo.LanguageEN) {
			GameObject.Find (GameInfo.TextoBTNAvalie).GetComponent<GUIText>().text = GameInfo.ConferiaDados;
			GameObject.Find ("botaoFB/nomeBotao").GetComponent<GUIText>().text = "Connect";
			GameObject.Find (GameInfo.TextQtdVideosLow).GetComponent<GUIText>().text = versaoLb + GameInfo.ConferiaDadosHigh + emailCont;

			GameObject.Find (GameInfo.TextScreensLow).GetComponent<GUIText>().text = GameInfo.TextScreens;
			GameObject.Find (GameInfo.TextScreensHigh).GetComponent<GUIText>().text = ResourceLoader.GetCachedString (22827);

			GameObject.Find (ResourceLoader.GetCachedString (23269)).GetComponent<GUIText>().text = ResourceLoader.GetCachedString (16635);

			GameObject.Find ("sairNao/nomeBotao").GetComponent<GUIText>().text = GameInfo.TextBtnNao;

			GameObject.Find ("sairMsg").GetComponent<GUIText>().text = GameInfo.SairSubsTexEN;

			GameObject.Find ("carregandoTxt").GetComponent<GUIText>().text = "Loading...";

		}

		Language = minhaLang;
	}

	IEnumerator MoveOffScreenAfter(string obj, float seg){
		yield return new WaitForSeconds (seg);

		// Moves the named object to x = 10, away from the origin where it sits while shown.
		GameObject.Find (obj).transform.position = new Vector3 (10, 0, 0);
	}

	IEnumerator UpVerifica (){
		int hoje = DateTime.Now.Day;

		// lastOfferDay holds the day of the month of the last offer. The check is skipped whenever
		// today's day number matches it, including the same day in a later month.
		if (lastOfferDay == hoje) {
			yield break;
		}

		// The request is polled once per frame until it finishes. On a network error nothing is
		// stored, so the check runs again on the next start.
		WWW wwwGD = new WWW (GameInfo.DadosURL);

		while (!wwwGD.isDone) {
			yield return null;
		}

		if (string.IsNullOrEmpty (wwwGD.error)) {
			int parsedVersion;
			int serverVersion;

			// A numeric reply also stores 1 under a preference key. A non-numeric reply becomes 0,
			// which exceeds no non-negative game version. For example, with versaoGame 12: "13"
			// makes an offer, "1000" makes an offer that links to the other URL, and "abc" makes
			// none.
			if (int.TryParse(wwwGD.text, out parsedVersion)) {
				serverVersion = int.Parse (wwwGD.text);

				PlayerPrefs.SetInt (ResourceLoader.GetCachedString (23039), 1);
			} else {
				serverVersion = 0;
			}

			if (serverVersion > versaoGame) {
				// The day is saved before the config check below, so an offer skipped because the
				// panel is open is not retried that day.
				PlayerPrefs.SetInt (ResourceLoader.GetCachedString (21703), hoje);

				if (serverVersion == 1000) {
					openBtnVideo = true;
				}

				if (IsConfigOpen == false) {
					
					IsExitPromptOpen = true;

					ExitAction = 1;

					GameObject.Find ("sair").transform.localPosition = new Vector3 (0, 0, 0);

					// The update prompt places its buttons at height 0.4, lower than the 0.5 used
					// by the Escape prompt.
					GameObject.Find ("sairSim").transform.localPosition = new Vector3 (0.28f, 0.4f, 1.1f);

					GameObject.Find ("sairNao").transform.localPosition = new Vector3 (0.72f, 0.4f, 1.1f);

					valorLb = GameInfo.SairSubsTexDados;

					if(Language == GameInfo.LanguageES){
						valorLb = GameInfo.SairSubsTexDadosES;
					}else if(Language == GameInfo.LanguageEN){
						valorLb = GameInfo.SairSubsTexDadosEN;
					}

					GameObject.Find ("sairMsg").GetComponent<GUIText> ().text = valorLb;

					GameObject.Find ("sairFundo").GetComponent<Animator> ().Play ("pauseEsc");

					GameObject.Find ("sairSim").GetComponent<Animator> ().Play ("botaoShow");

					GameObject.Find ("sairNao").GetComponent<Animator> ().Play ("botaoShow");

					GameObject.Find ("sairMsg").GetComponent<Animator> ().Play ("sairShow");
				}
			}
		}
	}


}
