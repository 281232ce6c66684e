/*
 * Holds the state of the GameController component, a partial MonoBehaviour class:
 * Inspector-assigned prefabs, meshes, materials, sprites, audio clips and UI texts, plus private
 * fields for note lists, lanes, the judging band, scoring, pause, the end screen, ranking,
 * multiplayer and ads. The only method here is an empty constructor. The class's methods share all
 * of this state through the single component instance. Four static fields are shared by every
 * instance and keep their values when a new scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using System.Collections.Generic;
using System.Globalization;
using System;

public partial class GameController : MonoBehaviour {
    /// <summary>
    /// Unity serializes public fields like this one, so the value set in the Inspector or scene is
    /// what the component holds at runtime. A reference left unassigned is null.
    /// </summary>
    public GameObject nota;

    public Mesh[] notaMesh;

    public GameObject rastroGC;

    /// <summary>
    /// The hit band: a note is judged while its z lies between hitZoneEndZ and hitZoneStartZ,
    /// around the judge line at z -12.
    /// </summary>
    private float hitZoneStartZ = -10.6f;

    /// <summary>
    /// With a start of -10.6 and an end of -15.5, the band is 4.9 units deep along z. The judge
    /// line at -12 lies 1.4 units inside the start and 3.5 units before the end, so the band
    /// reaches further past the line on the negative side.
    /// </summary>
    private float hitZoneEndZ = -15.5f;

    private float startX = 20f;

    private float trilharDuration;

    /// <summary>
    /// Being static, this is shared by every GameController and by any script that names the class.
    /// It outlives the scene, so a newly loaded controller sees the last value written until it is
    /// reset.
    /// </summary>
    public static int CurrentPhase;

    /// <summary>
    /// The three note lists have no initializer and stay null until assigned. Any Add or iteration
    /// before that throws a NullReferenceException.
    /// </summary>
    private List<Transform> activeNotes;

    private List<Transform> missedNotes;

    private List<Transform> hitNotes;

    private int lag;

    private int qtdLag;

    private int encLag;

    private int errLag;

    private int songLag;

    private int cloneLag;

    private float timerLag;

    private int backLag;

    private int backMovLag;

    private float invTmpLag;

    private float invTimerLag;

    private float beatTimerLag;

    private float velTimerLag;

    private int runLag;

    private float runTimerLag;

    private float noteReactTimerLag;

    private Vector3 posLTmpLag;

    private Vector3 posRTmpLag;

    private float scaReactTimerLag;

    private float scaAddLag;

    private float axisRotateLag;

    private float bdyVelLag;

    private int mstrXLag;

    private float rotAlturaLag1;

    private float rotAlturaLag2;

    private float rotAlturaLag3;

    private float rotAlturaLag4;

    private float rotAlturaLag5;

    private float rotAlturaLag6;

    private bool runHarmLag;

    private bool runInvLag;

    /// <summary>
    /// This is a public static flag, so other scripts can read or change the pause state without
    /// holding a reference to this component. Like every static field here, it persists across
    /// scene loads.
    /// </summary>
    public static bool IsPaused;

    private bool runShowMsgLag;

    private bool runSetupLag;

    private bool runSequenceLag;

    public GameObject msgFinal;

    /// <summary>
    /// This static flag is shared and kept across scenes in the same way as IsPaused.
    /// </summary>
    public static bool IsSongOver;

    private bool clfticaLag;

    private bool setupSsnaLag;

    private GameObject menuPauseLag;

    private RectTransform arp1Lag;

    private Button arp2Lag;

    public GameObject pauseControlGO;

    private int backTaskLag;

    private float bigNoteReactTimerLag;

    private float timeCodeLag;

    private float hitWindow = 4f;

    /// <summary>
    /// The field initializer runs once per instance when Unity creates the component, before Awake.
    /// The cached-string lookup therefore happens at creation, not on each read of ModeKey.
    /// </summary>
    private string ModeKey = ResourceLoader.GetCachedString(18944);

    private int setupTimeCode;

    private int combLag;

    /// <summary>
    /// This is the invariant culture's format, so numbers parsed or printed with it use a period as
    /// the decimal separator whatever the device locale is.
    /// </summary>
    private NumberFormatInfo numberFormat = CultureInfo.InvariantCulture.NumberFormat;

    private int multLag;

    /// <summary>
    /// Private fields without SerializeField, such as this one and hitWindow, are not shown in the
    /// Inspector. Their declared initializers, here 31, are the values the component starts with.
    /// </summary>
    private int Life = 31;

    private int marcadorLag;

    private int karmaChallengeLag;

    private float harmWindow;

    private int cookieLag;

    private bool runTweening;

    private bool runShtick;

    private int hitLagIndex;

    private int spawnLag1;

    private int spawnLag2;

    private int spawnLag3;

    private int spawnLag4;

    private int spawnLag5;

    public Text multiplicador;

    public Text combo;

    public Text pontos;

    public Text regressiva;

    public Text texto;

    private Chart SongChart;

    private Musica Music;

    private Fade FadeController;

    /// <summary>
    /// The lane arrays are declared without a size and stay null until they are allocated. Indexing
    /// them before then throws.
    /// </summary>
    private bool[] LaneHeld;

    private bool[] LaneActive;

    private bool[] LaneAnimating;

    private float[] LaneCooldown;

    private int LaneCount;

    private Transform[] laneTransforms;

    private SpriteRenderer[] FretRenderers;

    private Renderer[] laneRenderers;

    private ParticleSystem[] hitEffects;

    private Transform[] FretTransforms;

    private Animator hitAnimator;

    private Material[] noteMaterials;

    public Material cinza;

    public Material cinzaEsc;

    public Material corSP;

    private Color baseColor;

    private Color flashColor;

    public Material[] notaCor;

    private bool useNoteColors = true;

    private float GridStep = 0.020833334f;

    public GameObject audioSrc;

    public GameObject audioErro;

    public AudioClip[] sons;

    private Image progressImage;

    private Transform multAnim;

    private Transform comboAnim;

    private Transform barraAnim;

    private RectTransform barraBG;

    private Transform pontoGround;

    private Animator cblz;

    private Animator multz;

    private Animator comblz;

    private Animator corsp;

    private Image barraMark;

    private SpriteRenderer ScoreMarkerRenderer;

    public Sprite[] multTxtr;

    public Sprite[] marcaTxtr;

    public Texture[] listaTextura;

    private Material trackMaterial;

    public Sprite[] fretBt;

    public Sprite[] spriteEtc;

    private GameObject menuCancelarLag;

    private GameObject scrMediaLag;

    private GameObject msgMusicaLag;

    private GameObject checkRotoLag;

    private GameObject conclusaoLag;

    private GameObject msgAutorizarLag;

    private GameObject pauseRotoLag;

    private float awaitInput;

    private string languageCode = "PT";

    private float respawnLag;

    private bool repararLag;

    /// <summary>
    /// This key is filled at construction by the same cached lookup as ModeKey.
    /// </summary>
    private string textKey = ResourceLoader.GetCachedString(18069);

    private int bg_LMI_Lag;

    private int bg_MM_Lag;

    private int bg_MMC_Lag;

    private bool respCkttLag;

    private int fontSizeBase = 14;

    private bool showHud = true;

    private bool allowInput = true;

    private bool reativLag;

    public GameObject finalScreenGO;

    public GameObject canvasGO;

    private bool karma2014postR;

    private bool karma2014sntE;

    private int txtFinalSeqR;

    private int topTenR;

    private int highScoreR;

    private int curPostR;

    private int postR;

    private int maxFaseR;

    private int ratingR;

    private bool saveKarmaR;

    private float cdPostR;

    private float cdTop;

    private float cdFase;

    private bool collectFBDataR;

    private bool karma2014sendRankR;

    private bool checkCaCC;

    private int tempoCaCC;

    private int finalStep;

    /// <summary>
    /// This starts as an empty string rather than null, so length checks and concatenation work
    /// before any message is set.
    /// </summary>
    private string pendingMessage = string.Empty;

    private int finalScore;

    private int finalPosition;

    private float ShakeBaseline = 10f;

    private bool finalShown;

    private float holdTime = 1f;

    private int videoIndex;

    private VideoPlayer IntroVideo;

    public GameObject scrMediaGO;

    private GameObject hammerDir;

    private bool videoEnabled = true;

    private bool clickVideo;

    private float awaitLoad;

    private bool notaOuTempo;

    private int tmpLicMus;

    private bool pausecoolDownSeq;

    private int pauseCount;

    private float vLTP;

    private GameObject loadingPanel;

    private float loadTimer;

    private float loadTimeout;

    private GameObject getFBphotoR;

    private GameObject gtFBfotoR;

    private GameObject LostConnLocR;

    private RectTransform fotoJgd;

    private RectTransform nomeJgd;

    private RectTransform fotoRnk;

    private GameObject LoadingVerRkGO;

    private GameObject LoadingRankGO;

    private bool tryingMP;

    private bool verRank;

    private bool canRestart = true;

    private float idleCD;

    private float idleMpCD;

    private float startTweenR;

    private float retryCoolDown;

    private float rankTimer;

    private float rankRefreshTimer;

    private float rankTweenTimer;

    private bool rankOpen;

    private bool rankLoaded;

    private string sjuR;

    public Texture mpFoto;

    private MpSocket mpSocket;

    /// <summary>
    /// This field differs from GameState, declared further down, only by case. They are two
    /// separate ints, and this one starts at 3 while GameState starts at 0.
    /// </summary>
    private int gameState = 3;

    private string mpRoom = string.Empty;

    private int setMp;

    private bool mpInit;

    private bool mpGtFotoR;

    private bool mpOpenR;

    private GameObject mpItemListRankGO;

    private bool mpView;

    private string[][] mpSongTable;

    public GameObject mpObjJog;

    private GameObject[] mpPlayerGOs;

    private RectTransform[] mpPlayerRects;

    private RectTransform bottomPanel;

    private Text[] mpRankTexts;

    private int[] mpRankScores;

    private int maxRankRows = 10;

    private int loadedCount;

    private bool isMpSearching;

    private int mpRetryCount;

    private string mpUpdRankID;

    private Text mpRankTitle;

    private int[][] mpRankTable;

    public GameObject mpRankJog;

    private int luvas;

    private bool raiSpawn;

    private bool raiElm;

    private bool raiEst;

    private int adCt;

    private int adLimit;

    /// <summary>
    /// The reference size of 1280 by 720 gives an aspect of 1280 / 720, about 1.78, or 16:9.
    /// </summary>
    private float referenceHeight = 720f;

    private float referenceWidth = 1280f;

    private AdController Ads;

    private DateTime lastPlayedTime;

    private float multVel;

    /// <summary>
    /// Each field in a multi-name declaration without an initializer takes the default for its
    /// type, so these floats start at 0.
    /// </summary>
    private float ratio, shakeAmount, alphaValue, trackPosition;

    private int trackIndex;

    private GameObject pauseGO, ContinueButton, QuitButton, AdRewardButton, ExtraLifeButton, menuPanel, mpPanelGO, countdownPanel, mpRoomGO, mpRoomPanelGO, videoGO, mpHostGO, mpLobbyGO, mpResultGO, mpScoreGO, StartButton;

    private RectTransform pausePanelRect, mpLobbyRect, mpResultRect, mpScoreRect;

    private Button pauseButton;

    private Animator StreakAnimator, FeedbackAnimator, CharacterAnimator, LeftHandAnimator, RightHandAnimator;

    private Transform cameraTransform, TrackTransform, comboTransform, trackTransform;

    private float mpSyncTimer, mpLatency, mpScrollX, mpProgress, mpScrollY, mpWaitTimer;

    // Match mode: set in Start when the socket object is in the scene.
    private bool IsMatchMode;

    /// <summary>
    /// This static field is private, yet it is still one value shared by all instances, and it
    /// survives scene reloads.
    /// </summary>
    private static float adTimer;

    private bool isMpFinished, isMpConnected, isMpHost, isMpWinner, finished, isDone, countdownStarted;

    private string mpPlayerName, localName;

    private int mode, countdown, localRank;

    /// <summary>
    /// Options only clear these, so they start true.
    /// </summary>
    private bool IsVideoSkipped = true, canPause = true;

    /// <summary>
    /// Unlike IsVideoSkipped and canPause above, these two start false.
    /// </summary>
    private bool showNotePoints, IsVideoSynced;

    private float VideoStartTime;

    private int SongSource, selectedSong, OptionState, resultIndex, idleTimer;

    private int nextChartLine, GameState;

    private float musicTime, previousMusicTime, BaseOffset, lastBeatTime, ScrollOffset, tutorialTimer, beatTimer, spawnZ, multiplierTimer;

    private bool IsSongRunning, IsFinished, IsIntro, isTransitioning, isConnected, isGuest, isFirstRun, isMenuOpen;

    private int touchCount;

    private float mpTimer, connectTimer, reconnectTimer;

    private int hitCount, missCount, perfectCount, laneIndex, bestStreak, notesHit, spNotesHit, starCount, bonusCount, spawnedCount, Combo, maxStreak, goodCount, levelIndex, selectedTrack, InputCount;

    private float songTime, fadeTimer, elapsedTime, score, pauseTime;

    private string statusText;

    /// <summary>
    /// Starts true, as ResetGameState sets it.
    /// </summary>
    private bool isAutoPlay = true;

    private bool IsStarted, isSongStarted, IsNoteHeld, IsSpActive, IsFinalStage, isPendingReset;

    private int spPhraseCount, spChainLength, nextNoteIndex, CurrentHitCount, PreviousHitCount, ComboStage, BeatCount, timeBonus;

    private float resultTimer, warningTimer, comboTimer, finalTimer, SpinAngle;

    private int ScoreTier, PreviousScoreTier;

    private bool IsWaiting;

    private bool IsInputEnabled, AnyKeyDown, ShakeArmed, IsSpecialMode, TouchReleased, IsDragEnabled, IsAdShowing;

    private float NextClickTime;

    private int ShakeSampleCount, uploadStatus;

    private Vector3 TouchPosition, TouchStartPosition;

    /// <summary>
    /// The getter and setter are DOTween delegate types that read and write a Vector2 through its
    /// surrogate wrapper while a tween runs. Both are null until assigned.
    /// </summary>
    private DG.Tweening.Core.DOGetter<DG.Tweening.Core.Surrogates.Vector2Wrapper> LinkPanelGetter;

    private DG.Tweening.Core.DOSetter<DG.Tweening.Core.Surrogates.Vector2Wrapper> LinkPanelSetter;

    /// <summary>
    /// Unity creates MonoBehaviours itself, through scene loading or AddComponent, and the field
    /// initializers above run at that point. The empty body adds nothing to them.
    /// </summary>
    public GameController()
    {
    }
}
