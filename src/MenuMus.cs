/*
 * Drives a music-selection menu scene: Start finds UI objects by name, wires their buttons and
 * toggles to handlers, reads saved settings, and ends by starting the Init coroutine. Update then
 * polls, once per frame, for popup results, finished keyboard searches, deep links, hour-based
 * timers, fresh list data and the Escape key. RefreshPlaylistLayout uses the shared fields
 * currentMusicIndex, permissionState, nextTrackIndex and filterMode to choose between a waiting
 * state, an empty state and a normal state with a total. Most panels are kept active but scaled to
 * zero, so later GameObject.Find calls can still reach their children.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using PartaGames.Android;
using Facebook.Unity;
using System.IO;

public partial class MenuMus : MonoBehaviour {
	protected FadeUI clFade;
	public Sprite[] listaTit;
	public GameObject musList;
	public GameObject musListD;
	private MusList musicList;
	private int currentMusicIndex;
	public GameObject musObjLista;
	public GameObject musObj;
	public GameObject musObjD;
	public Sprite[] musObjOptSprite;
	private GameObject expandPanel;
	private GameObject[] trackItems;
	private GameObject[] musicItems;
	public GameObject musFaixa;
	private int previewIndex;
	private int currentIndex;
	private float fadeTimer;
	public GameObject musPanel;
	private bool isPreviewing;
	private bool clickSoundPlayed;
	private string persistentDirPath;
	private string cacheDirPath;
	private int nextTrackIndex;
	private bool shouldRefresh;
	private int tapCount;
	private int selectedCategory;
	private bool isConfigOpen;
	private int pendingSelection;
	private int pendingSection;
	private bool avisoPending;
	private bool autoOpenNext;
	private bool isHeld;
	private GameObject holdIcon;
	private GameObject activeIcon;
	private GameObject idleIcon;
	private GameObject exitButton;
	private GameObject nextButtonGO;
	private GameObject downloadPanelGO;
	private GameObject waitingGO;
	private GameObject confirmButtonGO;
	private GameObject emptyStateGO;
	private GameObject listLayoutGO;
	private GameObject headerGO;
	private GameObject footerGO;
	public GameObject audioSrc;
	private bool isListLoaded;
	private bool hasNewData;
	private bool isDownloading;
	private int playerLevel;
	private bool isLeavingScene;
	private int permissionState;
	private int adWatchedFlag;
	private string rankName;
	private TimeSpan rankCooldown;
	private DateTime rankTimestamp;
	public GameObject rankPainelGO;
	private GameObject popupPanel;
	private Button rankCloseButton;
	private Button rankShareButton;
	private Button rankBackButton;
	private Button rankNextButton;
	private Button rankFriendsButton;
	private GameObject bannerObject;
	private Button rankPrevButton;
	private Button fbLoginButton;
	private Button rankHelpButton;
	private Button rankInfoButton;
	private Button rankRefreshButton;
	/// <summary>
	/// Static, so its value outlives this component and carries across scene loads; Start sets it
	/// back to false.
	/// </summary>
	public static bool isRankShowing;
	private bool isRankOpen;
	private bool actionHandled;
	public GameObject rankObj;
	private int rankPageIndex;
	private int rankTotalPages;
	private int pageIndex;
	private int maxPageIndex;
	private bool isRankSynced;
	public Texture rankFoto;
	private int rankPhotoIndex;
	private int menuState;
	private GameObject rankContainer;
	private long lastLoginBinary;
	private bool isFbChecked;
	private FbController fbController;
	private int fbRewardCount;
	public GameObject configGO;
	public GameObject avisoGO;
	private int adShownCount;
	private AdController adController;
	private bool adPending;
	private bool adRewarded;
	private int adCooldownSeconds;
	private string adUnitId;
	private TimeSpan adCooldown;
	private DateTime adLastShown;
	public GameObject multiplayerGO;
	private GameObject mpHeaderGO;
	private GameObject mpBackGO;
	private Button mpBackButton;
	private GameObject mpLobbyGO;
	private GameObject mpCreateGO;
	private Button mpCreateButton;
	private GameObject mpJoinGO;
	private Button mpJoinButton;
	private GameObject mpQuickGO;
	private GameObject mpStatusGO;
	private GameObject mpInviteGO;
	private Button mpInviteButton;
	private GameObject adPanel;
	private Button mpRankButton;
	private GameObject mpFacebookGO;
	private Button mpFacebook;
	private GameObject mpFriendsGO;
	private GameObject mpNoFriendsGO;
	private GameObject mpLoadingGO;
	private GameObject mpAvisoFB;
	private bool isMpOpen;
	private bool isMpReady;
	private int filterMode;
	private int deepLinkMusicId;
	private UnityDeeplinks deepLk;
	private MYScrollRect scrollRect;
	private bool cacheEnabled;
	private TouchScreenKeyboard keyboard;
	private bool isSearchOpen;
	private bool searchPending;
	private GameObject searchResultsGO;
	public Sprite[] buscaMusSpt;
	private int lastCategoryIndex = -1;
	private int currentIndex2 = -1;
	/// <summary>
	/// Invariant number format, so the integer cells in the list parse the same way on every device
	/// culture.
	/// </summary>
	private NumberFormatInfo numberFormat = CultureInfo.InvariantCulture.NumberFormat;
	/// <summary>
	/// Both timestamps start at the moment the component is created, so the hour counters in Update
	/// begin at zero.
	/// </summary>
	private DateTime fbLastCheck = DateTime.UtcNow;
	private DateTime lastRefreshTime = DateTime.UtcNow;
	private string cachedUserId = string.Empty;
	/// <summary>
	/// Default used by Start when no saved value exists.
	/// </summary>
	private string difficulty = ResourceLoader.GetCachedString (17805);
	private string userToken = string.Empty;
	private string userSecret = string.Empty;
	private string buildVersion = ResourceLoader.GetCachedString (18069);
	private string languageCode = "PT";
	private string campaignId = string.Empty;
	private string nextSceneName = ResourceLoader.GetCachedString (19004);
	private string serverUrlBackup = ResourceLoader.GetCachedString (19004);
	private int pendingRankId = -1;
	private string FBconvida = ResourceLoader.GetCachedString (22699);
	private string FBconvidaTit = ResourceLoader.GetCachedString (22659);
	private string autoLoadFlag = "false";
	private string lastSentName = string.Empty;
	private string searchFilterKey = ResourceLoader.GetCachedString (20705);
	private bool isFirstLaunch = true;
	private bool isAutoPlay = true;

	/// <summary>
	/// Each Find here needs its target to be active at that moment, so the panels are switched on
	/// first and hidden by scale later. Any reference kept in a field has to be taken before its
	/// object is deactivated.
	/// </summary>
	void Start () {
		// Reset here because a static field is not reset by reloading the scene.
		isRankShowing = false;
		// On screens with this aspect value above 180, two canvases match width and height equally
		// (0.5) and the third leans toward width (0.2).
		if (ScreenSettings.aspectRatio > 180) {
			GameObject.Find (ResourceLoader.GetCachedString (19533)).GetComponent<CanvasScaler> ().matchWidthOrHeight = 0.5f;
			GameObject.Find (ResourceLoader.GetCachedString (22672)).GetComponent<CanvasScaler> ().matchWidthOrHeight = 0.5f;
			GameObject.Find (ResourceLoader.GetCachedString (24429)).GetComponent<CanvasScaler> ().matchWidthOrHeight = 0.2f;
		}
		// Activated so that GameObject.Find, which skips inactive objects, can locate the children
		// of these panels below.
		multiplayerGO.SetActive (true);
		rankPainelGO.SetActive (true);
		configGO.SetActive (true);
		avisoGO.SetActive (true);
		// PlayerPrefs.GetString returns an empty string when the key is missing, and that empty
		// value is passed on to ApplyLanguage.
		languageCode = PlayerPrefs.GetString (ResourceLoader.GetCachedString (16874));
		ApplyLanguage (languageCode);
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		// The screen may dim after 60 seconds without input.
		Screen.sleepTimeout = 60;
		GameObject.Find (ResourceLoader.GetCachedString (24441)).GetComponent<Button> ().onClick.AddListener (OnLeavePressed);
		GameObject.Find (ResourceLoader.GetCachedString (24444)).GetComponent<Button> ().onClick.AddListener (OnConfigPressed);
		GameObject.Find (ResourceLoader.GetCachedString (24393)).GetComponent<Button> ().onClick.AddListener (OnGeneralRankPressed);
		GameObject.Find (ResourceLoader.GetCachedString (24384)).GetComponent<Button> ().onClick.AddListener (OnMultiplayerPressed);
		GameObject.Find (ResourceLoader.GetCachedString (24410)).GetComponent<Button> ().onClick.AddListener (OnSearchPressed);
		// The reference is kept before deactivation, because Find could not locate the object once
		// it is inactive.
		searchResultsGO = GameObject.Find (ResourceLoader.GetCachedString (24405));
		searchResultsGO.SetActive (false);
		holdIcon = GameObject.Find (ResourceLoader.GetCachedString (24353));
		holdIcon.GetComponent<Button> ().onClick.AddListener (OnRedownloadPressed);
		activeIcon = GameObject.Find (ResourceLoader.GetCachedString (24380));
		activeIcon.GetComponent<Button> ().onClick.AddListener (OnOptionClickPressed);
		idleIcon = GameObject.Find (ResourceLoader.GetCachedString (24374));
		idleIcon.GetComponent<Button> ().onClick.AddListener (OnReEditPressed);
		expandPanel = GameObject.Find (ResourceLoader.GetCachedString (24327));
		expandPanel.SetActive (false);
		GameObject.Find (ResourceLoader.GetCachedString (24339)).GetComponent<Button> ().onClick.AddListener (OnOptionClosePressed);
		activeIcon.SetActive (false);
		lastSentName = ResourceLoader.GetCachedString (24549);
		// The Android UI flags are not initialised when running in the Windows editor.
		if (Application.platform != RuntimePlatform.WindowsEditor) {
			AndroidUiFlags.Initialize (false);
		}
		// An empty saved value falls back to the same default used by the field initializer.
		difficulty = SaveData.GetString (ResourceLoader.GetCachedString (17712));
		if (difficulty == string.Empty) {
			difficulty = ResourceLoader.GetCachedString (17805);
		}
		// The same key, built from the prefix and the difficulty, is read from two different
		// stores.
		userToken = SaveData.GetString (ResourceLoader.GetCachedString (21440) + difficulty);
		userSecret = ErrorLogger.GetString (ResourceLoader.GetCachedString (21440) + difficulty);
		autoLoadFlag = SaveData.GetString ("fbLogado");
		fbRewardCount = SaveData.GetInt (ResourceLoader.GetCachedString (19451));
		campaignId = SaveData.GetString (ResourceLoader.GetCachedString (17537));
		// Written only while the key is still empty, so the permission result is recorded on first
		// run and not overwritten later.
		if (PlayerPrefs.GetString (ResourceLoader.GetCachedString (24573)) == string.Empty) {
			PlayerPrefs.SetString (ResourceLoader.GetCachedString (24573), AndroidPermissionChecker.IsPermissionGranted ().ToString ());
		}
		clFade = GetComponent<FadeUI> ();
		musicList = GetComponent<MusList> ();
		fbController = GetComponent<FbController> ();
		adController = GetComponent<AdController> ();
		persistentDirPath = Application.persistentDataPath;
		// The persistent path is shortened by removing one substring, and the result is the base
		// path for the directories below.
		persistentDirPath = persistentDirPath.Replace (ResourceLoader.GetCachedString (21585), string.Empty);
		cacheEnabled = PermissionGranterUnity.IsPermissionGranted (ResourceLoader.GetCachedString (16624));
		// Directories are created only when the permission check passed. The second directory is
		// checked only when the first one was just created, so if the first already exists the
		// second is not checked here.
		if (!Directory.Exists (persistentDirPath + ResourceLoader.GetCachedString (21518)) && cacheEnabled) {
			Directory.CreateDirectory (persistentDirPath + ResourceLoader.GetCachedString (21518));
			if (!Directory.Exists (persistentDirPath + ResourceLoader.GetCachedString (21718))) {
				Directory.CreateDirectory (persistentDirPath + ResourceLoader.GetCachedString (21718));
			}
		}
		// Scale zero hides the rank panel while it stays active, which keeps its children
		// findable. OpenConfigPanel shows the same idea by scaling configGO back to one.
		rankPainelGO.transform.localScale = new Vector3 (0f, 0f, 0f);
		rankPainelGO.GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (24562));
		GameObject.Find (ResourceLoader.GetCachedString (24524)).GetComponent<Animator> ().Play ("configSai");
		rankCloseButton = GameObject.Find (ResourceLoader.GetCachedString (24541)).GetComponent<Button> ();
		rankCloseButton.onClick.AddListener (OnRankClosePressed);
		rankShareButton = GameObject.Find (ResourceLoader.GetCachedString (24534)).GetComponent<Button> ();
		rankShareButton.onClick.AddListener (OnRankPlayPressed);
		rankHelpButton = GameObject.Find (ResourceLoader.GetCachedString (24480)).GetComponent<Button> ();
		rankHelpButton.onClick.AddListener (OnRankReloadPressed);
		rankBackButton = GameObject.Find (ResourceLoader.GetCachedString (24510)).GetComponent<Button> ();
		rankBackButton.onClick.AddListener (OnRankBackPressed);
		rankNextButton = GameObject.Find (ResourceLoader.GetCachedString (24456)).GetComponent<Button> ();
		rankNextButton.onClick.AddListener (OnPayPassPressed);
		rankFriendsButton = GameObject.Find (ResourceLoader.GetCachedString (24450)).GetComponent<Button> ();
		rankFriendsButton.onClick.AddListener (OnAdPassPressed);
		// Uses the same lookup key as rankFriendsButton, so both refer to the same object.
		bannerObject = GameObject.Find (ResourceLoader.GetCachedString (24450));
		GameObject.Find (ResourceLoader.GetCachedString (24479)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (19871));
		GameObject.Find (ResourceLoader.GetCachedString (24470)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (19871));
		GameObject.Find (ResourceLoader.GetCachedString (24162)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (19871));
		popupPanel = GameObject.Find (ResourceLoader.GetCachedString (24190));
		// Deactivated only if it is currently active.
		if (popupPanel.activeSelf) {
			popupPanel.SetActive (false);
		}
		rankInfoButton = GameObject.Find (ResourceLoader.GetCachedString (24137)).GetComponent<Button> ();
		rankInfoButton.onClick.AddListener (OnFriendsTabPressed);
		rankRefreshButton = GameObject.Find (ResourceLoader.GetCachedString (24130)).GetComponent<Button> ();
		rankRefreshButton.onClick.AddListener (OnSongTabPressed);
		rankContainer = GameObject.Find (ResourceLoader.GetCachedString (24154));
		GameObject.Find (ResourceLoader.GetCachedString (24148)).SetActive (false);
		// When already logged in, the last check time is restored from its binary form
		// (DateTime.ToBinary/FromBinary). If the stored text is missing or not a long, the current
		// time is saved instead and becomes the new reference.
		if (FB.IsLoggedIn) {
			long savedLogin;
			if (long.TryParse (PlayerPrefs.GetString (ResourceLoader.GetCachedString (19405)), out savedLogin)) {
				fbLastCheck = DateTime.FromBinary (savedLogin);
			} else {
				PlayerPrefs.SetString (ResourceLoader.GetCachedString (19405), fbLastCheck.ToBinary ().ToString ());
			}
		}
		// With the flag set to "true" the login button is hidden and fbLoginButton stays null.
		// Otherwise the button is wired to OnLoginPressed.
		if (autoLoadFlag == "true") {
			GameObject.Find (ResourceLoader.GetCachedString (24096)).SetActive (false);
		} else {
			fbLoginButton = GameObject.Find (ResourceLoader.GetCachedString (24096)).GetComponent<Button> ();
			fbLoginButton.onClick.AddListener (OnLoginPressed);
		}
		// These four buttons are given listeners but start non-interactable.
		exitButton = GameObject.Find (ResourceLoader.GetCachedString (24124));
		exitButton.GetComponent<Button> ().onClick.AddListener (OnRewardStarsPressed);
		exitButton.GetComponent<Button> ().interactable = false;
		nextButtonGO = GameObject.Find (ResourceLoader.GetCachedString (24116));
		nextButtonGO.GetComponent<Button> ().onClick.AddListener (OnClickSoundPressed);
		nextButtonGO.GetComponent<Button> ().interactable = false;
		GameObject.Find (ResourceLoader.GetCachedString (24079)).GetComponent<Button> ().onClick.AddListener (OnMessageClosePressed);
		GameObject.Find (ResourceLoader.GetCachedString (24079)).GetComponent<Button> ().interactable = false;
		GameObject.Find (ResourceLoader.GetCachedString (24088)).GetComponent<Button> ().onClick.AddListener (OnHelpPressed);
		GameObject.Find (ResourceLoader.GetCachedString (24088)).GetComponent<Button> ().interactable = false;
		// The multiplayer panel is hidden by scale, like the rank panel above.
		multiplayerGO.transform.localScale = new Vector3 (0f, 0f, 0f);
		multiplayerGO.GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (24562));
		mpHeaderGO = GameObject.Find (ResourceLoader.GetCachedString (18863));
		mpHeaderGO.GetComponent<Animator> ().Play ("configSai");
		mpBackGO = GameObject.Find (ResourceLoader.GetCachedString (24094));
		mpBackButton = mpBackGO.GetComponent<Button> ();
		mpBackButton.onClick.AddListener (OnMpBackPressed);
		mpLobbyGO = GameObject.Find (ResourceLoader.GetCachedString (24297));
		mpCreateGO = GameObject.Find (ResourceLoader.GetCachedString (24300));
		mpCreateButton = mpCreateGO.GetComponent<Button> ();
		mpCreateButton.onClick.AddListener (OnMpCreatePressed);
		mpJoinGO = GameObject.Find (ResourceLoader.GetCachedString (24295));
		mpJoinButton = mpJoinGO.GetComponent<Button> ();
		mpJoinButton.onClick.AddListener (OnMpJoinPressed);
		mpQuickGO = GameObject.Find (ResourceLoader.GetCachedString (24305));
		mpStatusGO = GameObject.Find (ResourceLoader.GetCachedString (24258));
		mpInviteGO = GameObject.Find (ResourceLoader.GetCachedString (24281));
		mpInviteButton = mpInviteGO.GetComponent<Button> ();
		mpInviteButton.onClick.AddListener (OnMpPayPassPressed);
		adPanel = GameObject.Find (ResourceLoader.GetCachedString (24286));
		mpRankButton = adPanel.GetComponent<Button> ();
		mpRankButton.onClick.AddListener (OnMpAdPassPressed);
		mpFacebookGO = GameObject.Find (ResourceLoader.GetCachedString (24278));
		mpFacebook = mpFacebookGO.GetComponent<Button> ();
		mpFacebook.onClick.AddListener (OnMpLoginPressed);
		mpFriendsGO = GameObject.Find (ResourceLoader.GetCachedString (24227));
		mpNoFriendsGO = GameObject.Find (ResourceLoader.GetCachedString (24248));
		mpLoadingGO = GameObject.Find (ResourceLoader.GetCachedString (24245));
		mpAvisoFB = GameObject.Find (ResourceLoader.GetCachedString (24205));
		downloadPanelGO = GameObject.Find (ResourceLoader.GetCachedString (24199));
		waitingGO = GameObject.Find (ResourceLoader.GetCachedString (24222));
		confirmButtonGO = GameObject.Find (ResourceLoader.GetCachedString (23913));
		confirmButtonGO.GetComponent<Button> ().onClick.AddListener (OnUnlockPressed);
		emptyStateGO = GameObject.Find (ResourceLoader.GetCachedString (23904));
		listLayoutGO = GameObject.Find (ResourceLoader.GetCachedString (23932));
		headerGO = GameObject.Find (ResourceLoader.GetCachedString (23883));
		footerGO = GameObject.Find (ResourceLoader.GetCachedString (23878));
		scrollRect = GameObject.Find (ResourceLoader.GetCachedString (23893)).GetComponent<MYScrollRect> ();
		scrollRect.onValueChanged.AddListener (OnScrollValueChanged);
		GameObject.Find (ResourceLoader.GetCachedString (23855)).GetComponent<Toggle> ().onValueChanged.AddListener (OnStorageToggleChanged);
		GameObject.Find (ResourceLoader.GetCachedString (23867)).GetComponent<Toggle> ().onValueChanged.AddListener (OnFilterToggleChanged);
		GameObject.Find (ResourceLoader.GetCachedString (23860)).GetComponent<Toggle> ().onValueChanged.AddListener (OnAutoPlayToggleChanged);
		GameObject.Find (ResourceLoader.GetCachedString (23813)).GetComponent<Toggle> ().onValueChanged.AddListener (OnRepeatToggleChanged);
		GameObject.Find (ResourceLoader.GetCachedString (23831)).GetComponent<Toggle> ().onValueChanged.AddListener (OnLoopToggleChanged);
		GameObject.Find (ResourceLoader.GetCachedString (24039)).GetComponent<Toggle> ().onValueChanged.AddListener (OnVolumeToggleChanged);
		GameObject.Find (ResourceLoader.GetCachedString (24050)).GetComponent<Button> ().onClick.AddListener (OnConfigClosePressed);
		// Disabled here and enabled again in OpenConfigPanel, so this list does not scroll while
		// the config panel is closed.
		GameObject.Find (ResourceLoader.GetCachedString (24013)).GetComponent<ScrollRect> ().enabled = false;
		// PlayerPrefs.GetInt returns 0 for a missing key, so with no saved level the toggle stays
		// usable. Example: level 5 disables it, while 0 or 19 leaves it enabled.
		playerLevel = PlayerPrefs.GetInt (ResourceLoader.GetCachedString (22818));
		if (playerLevel < 19 && playerLevel != 0) {
			GameObject.Find (ResourceLoader.GetCachedString (23867)).GetComponent<Toggle> ().interactable = false;
		}
		configGO.transform.localScale = new Vector3 (0f, 0f, 0f);
		configGO.GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (24562));
		avisoGO.transform.localScale = new Vector3 (0f, 0f, 0f);
		avisoGO.GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (24562));
		GameObject.Find (ResourceLoader.GetCachedString (24002)).GetComponent<Button> ().onClick.AddListener (OnNoticeClosePressed);
		// deepLk stays null when the object is absent, and Update checks for null before reading
		// it.
		if (GameObject.Find (ResourceLoader.GetCachedString (24029)) != null) {
			deepLk = GameObject.Find (ResourceLoader.GetCachedString (24029)).GetComponent<UnityDeeplinks> ();
		}
		// Started last, after every field reference above has been assigned.
		StartCoroutine (Init ());
	}

	/// <summary>
	/// Chooses one of three states for the confirm button, the waiting and empty-state objects and
	/// the list padding. The choice depends on the current row, permissionState and nextTrackIndex.
	/// </summary>
	void RefreshPlaylistLayout () {
		VerticalLayoutGroup layout = listLayoutGO.GetComponent<VerticalLayoutGroup> ();
		// An index at or past the row count has no row to show, so the waiting state is used.
		// Update can set currentMusicIndex to exactly the row count.
		if (currentMusicIndex >= musicList.GetRows ()) {
			confirmButtonGO.GetComponent<Button> ().interactable = false;
			waitingGO.SetActive (true);
			emptyStateGO.SetActive (false);
			layout.padding.top = 20;
			layout.padding.bottom = -15;
		} else if (permissionState == 0 && nextTrackIndex == 6) {
			confirmButtonGO.GetComponent<Button> ().interactable = false;
			waitingGO.SetActive (false);
			emptyStateGO.SetActive (true);
			layout.padding.top = 20;
			layout.padding.bottom = 100;
		} else {
			waitingGO.SetActive (false);
			confirmButtonGO.GetComponent<Button> ().interactable = true;
			emptyStateGO.SetActive (false);
			layout.padding.top = 25;
			layout.padding.bottom = -15;
			// && binds tighter than ||, so column 9 only matters when filterMode is not 2. A row
			// that fails the three-part test shows its own column 3 value.
			if (permissionState != 2 || musicList.GetCell (currentMusicIndex, 7) != ResourceLoader.GetCachedString (20705) || musicList.GetCell (currentMusicIndex, 9) != string.Empty && filterMode != 2) {
				GameObject.Find (ResourceLoader.GetCachedString (23978)).GetComponent<Text> ().text = string.Empty + musicList.GetCell (currentMusicIndex, 3);
			} else {
				// The rest handles a row that passes the test. It sums column 3 from the current
				// row forward. The first row that does not pass still adds its value, then ends
				// the loop by setting c to the row count and clears locked. If every remaining row
				// passes, or there is no next row, locked stays true.
				bool locked = false;
				if (currentMusicIndex + 1 < musicList.GetRows ()) {
					int total = 0;
					locked = true;
					if (musicList.GetCell (currentMusicIndex, 7) == ResourceLoader.GetCachedString (20705) && permissionState == 2) {
						if (musicList.GetCell (currentMusicIndex, 9) == string.Empty || filterMode == 2) {
							// Example: rows 3 and 4 pass and row 5 does not, with values 10, 20
							// and 30. The total is 60 and locked is false. int.Parse throws
							// FormatException on a cell that is not an integer.
							for (int c = currentMusicIndex; c < musicList.GetRows (); c++) {
								total += int.Parse (musicList.GetCell (c, 3), numberFormat);
								if (musicList.GetCell (c, 7) == ResourceLoader.GetCachedString (20705) && permissionState == 2 && (musicList.GetCell (c, 9) == string.Empty || filterMode == 2)) {
									continue;
								}
								c = musicList.GetRows ();
								locked = false;
							}
						}
					}
					GameObject.Find (ResourceLoader.GetCachedString (23978)).GetComponent<Text> ().text = string.Empty + total;
				} else {
					locked = true;
				}
				if (locked) {
					confirmButtonGO.GetComponent<Button> ().interactable = false;
					waitingGO.SetActive (true);
					emptyStateGO.SetActive (false);
					layout.padding.top = 20;
					layout.padding.bottom = -15;
				}
			}
			// Runs only in the normal-state branch. When nextTrackIndex is above 6 and
			// permissionState is still 0, it is raised to 1 and saved.
			if (nextTrackIndex > 6 && permissionState == 0) {
				permissionState = 1;
				SaveData.SetInt (ResourceLoader.GetCachedString (23995), permissionState);
			}
		}
	}

	void Update () {
		// While avisoPending is set, the Aviso component is polled each frame. Its musica value is
		// reset to 0 after use, so a chosen option is applied once.
		if (avisoPending) {
			if (GetComponent<Aviso> () != null) {
				if (gameObject.GetComponent<Aviso> ().fechar) {
					StartCoroutine (RunRefreshRoutine (false));
				}
				if (gameObject.GetComponent<Aviso> ().musica > 0) {
					SelectMusicOption (gameObject.GetComponent<Aviso> ().musica, true);
					gameObject.GetComponent<Aviso> ().musica = 0;
				}
			}
		}
		// Waits until the on-screen keyboard closes. Non-empty text scrolls to the top (1 is the
		// top), swaps the search icon to sprite 1, starts the filter and hides the regular items.
		// Empty text closes search. The pending flag is cleared in both cases.
		if (searchPending && !keyboard.active) {
			if (keyboard.text != string.Empty) {
				scrollRect.verticalNormalizedPosition = 1f;
				GameObject.Find (ResourceLoader.GetCachedString (24410)).GetComponent<Image> ().sprite = buscaMusSpt [1];
				StartCoroutine (SearchFilterRoutine (keyboard.text));
				SetMusicItemsActive (false);
			} else {
				isSearchOpen = false;
			}
			searchPending = false;
		}
		// If the value contains the marker, the marker is removed and the rest is parsed as an
		// integer; for example, the marker followed by 42 gives 42. The value is cleared even if
		// it does not parse, so each link is read once.
		if (deepLk != null && deepLk.deepVal != string.Empty) {
			string deepVal = deepLk.deepVal;
			if (deepVal.Contains (ResourceLoader.GetCachedString (23987))) {
				deepVal = deepVal.Replace (ResourceLoader.GetCachedString (23987), string.Empty);
				int linkedId;
				if (int.TryParse (deepVal, out linkedId)) {
					deepLinkMusicId = linkedId;
				}
			}
			deepLk.deepVal = string.Empty;
		}
		// Looks for the id in column 5. When no row matches, the id stays set, so the scan and the
		// PlayerPrefs write repeat every frame until a matching row appears.
		if (deepLinkMusicId > 0) {
			for (int g = 0; g < musicList.GetRows (); g++) {
				if (musicList.GetCell (g, 5) == deepLinkMusicId.ToString ()) {
					SelectMusicOption (g, true);
					deepLinkMusicId = 0;
				}
			}
			PlayerPrefs.SetInt (ResourceLoader.GetCachedString (23945), 0);
		}
		// The casts truncate to whole hours. For example, 5 hours 59 minutes counts as 5, so the
		// profile request first fires after 6 full hours. The profile branch also resets the
		// refresh timer, so the hourly refresh is skipped on that frame.
		TimeSpan sTimes = DateTime.UtcNow - fbLastCheck;
		int sTime = (int)sTimes.TotalHours;
		int sTimeA = (int)(DateTime.UtcNow - lastRefreshTime).TotalHours;
		if (sTime > 5) {
			fbLastCheck = DateTime.UtcNow;
			lastRefreshTime = DateTime.UtcNow;
			if (FB.IsLoggedIn) {
				fbController.RequestUserProfile ();
			}
		} else if (sTimeA > 0) {
			lastRefreshTime = DateTime.UtcNow;
			musicList.Refresh ();
		}
		// Runs once per update of the list, because the atualizado flag is cleared first. A
		// nonzero nextTrackIndex is capped at the row count, and 0 selects row 4, before
		// MusicRoutine restarts.
		if (hasNewData && musicList.atualizado) {
			musicList.atualizado = false;
			if (nextTrackIndex != 0) {
				if (nextTrackIndex <= musicList.GetRows ()) {
					currentMusicIndex = nextTrackIndex;
				} else {
					currentMusicIndex = musicList.GetRows ();
				}
			} else {
				currentMusicIndex = 4;
			}
			StartCoroutine (MusicRoutine (false, false));
		}
		// On Android, Unity reports the back button as KeyCode.Escape.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			LeaveMenu ();
		}
	}

	/// <summary>
	/// Plays the click sound, starts the fade to another scene and sets currentIndex to -1.
	/// </summary>
	void LeaveMenu () {
		AudioSource clickSound = audioSrc.GetComponent<AudioSource> ();
		clickSound.Play ();
		clFade.BeginLoadLevel (ResourceLoader.GetCachedString (17759));
		currentIndex = -1;
	}

	void OpenConfigPanel () {
		currentIndex = -1;
		AudioSource clickSound = audioSrc.GetComponent<AudioSource> ();
		clickSound.Play ();
		// Restores the scale that Start set to zero and re-enables the scroll view that Start
		// disabled.
		configGO.transform.localScale = new Vector3 (1f, 1f, 1f);
		configGO.GetComponent<Animator> ().Play (ResourceLoader.GetCachedString (23939));
		GameObject.Find (ResourceLoader.GetCachedString (24013)).GetComponent<ScrollRect> ().enabled = true;
		GameObject.Find (ResourceLoader.GetCachedString (23964)).GetComponent<Animator> ().Play ("configShow");
	}
}
