using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using System.Collections.Generic;
using System.Globalization;
using System;

public partial class GameController : MonoBehaviour {
    public GameObject nota;

    public Mesh[] notaMesh;

    public GameObject rastroGC;

    /// <summary>
    /// Notes travel from spawnPos toward endPosition, a span of 35.5 units (20 - (-15.5)).
    /// </summary>
    private float travelDuration = -10.6f;

    private float spawnPos = -15.5f;

    private float endPosition = 20f;

    private float trilharDuration;

    /// <summary>
    /// Static fields belong to the type, not the instance, so they keep their values when the scene
    /// reloads and a new controller starts. They must be reset explicitly at the start of a song.
    /// </summary>
    public static int CurrentPhase;

    private List<Transform> alinhamentoTmp;

    private List<Transform> strumsPooling1;

    private List<Transform> strumsPooling2;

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
    /// Static fields belong to the type, not the instance, so this keeps its value into the next
    /// scene load unless it is cleared.
    /// </summary>
    public static bool IsFinished2;

    private bool runShowMsgLag;

    private bool runSetupLag;

    private bool runSequenceLag;

    public GameObject msgFinal;

    /// <summary>
    /// Static fields belong to the type, not the instance, so this keeps its value into the next
    /// scene load unless it is cleared.
    /// </summary>
    public static bool IsAutoMode;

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
    /// Field initializers run when Unity constructs the component, before Awake, so this lookup
    /// happens once per instance.
    /// </summary>
    private string culture = ResourceLoader.GetCachedString(18944);

    private int setupTimeCode;

    private int combLag;

    /// <summary>
    /// Parsing and formatting with the invariant culture keeps "1.5" meaning one and a half even on
    /// devices whose locale uses a comma as the decimal separator.
    /// </summary>
    private NumberFormatInfo numberFormat = CultureInfo.InvariantCulture.NumberFormat;

    private int multLag;

    private int noteLimit = 31;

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

    private Chart theChart;

    private Musica theMusic;

    private Fade theFade;

    private bool[] runSpawn;

    private bool[] pressGE;

    private bool[] scaReact;

    private float[] scaAdd;

    private int spawnQtd;

    private Transform[] spawnLocs;

    private SpriteRenderer[] strIndi;

    private Renderer[] strBody;

    private ParticleSystem[] bdyFire;

    private Transform[] noteBdyLTmp;

    private Animator hitAnimator;

    private Material[] noteMat;

    public Material cinza;

    public Material cinzaEsc;

    public Material corSP;

    private Color spC;

    private Color spCb;

    public Material[] notaCor;

    private bool useNoteColors = true;

    /// <summary>
    /// This is 1/48 as a float, so 48 intervals add up to about 1.
    /// </summary>
    private float tickInterval = 0.020833334f;

    public GameObject audioSrc;

    public GameObject audioErro;

    public AudioClip[] sons;

    private Image mult;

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

    private SpriteRenderer indiSust;

    public Sprite[] multTxtr;

    public Sprite[] marcaTxtr;

    public Texture[] listaTextura;

    private Material mskIndiSust;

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
    /// Field initializers run when Unity constructs the component, before Awake, so this lookup
    /// happens once per instance.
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
    /// Starts empty rather than null, so string operations on it do not throw before a message is
    /// set.
    /// </summary>
    private string finalMessage = string.Empty;

    private int finalScore;

    private int finalPosition;

    private float finalDelay = 10f;

    private bool finalShown;

    private float finalSpeed = 1f;

    private int videoIndex;

    private VideoPlayer videoPlayer;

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

    private bool canRetry = true;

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

    private MpSocket mp;

    private int mpRetries = 3;

    /// <summary>
    /// Starts empty rather than null, so comparisons and concatenation work before a room is
    /// joined.
    /// </summary>
    private string mpRoom = string.Empty;

    private int setMp;

    private bool mpInit;

    private bool mpGtFotoR;

    private bool mpOpenR;

    private GameObject mpItemListRankGO;

    private bool mpView;

    private string[][] mpDadosRkR;

    public GameObject mpObjJog;

    private GameObject[] mpObjJogLag;

    private RectTransform[] mpItemListGRT;

    private RectTransform mpItemListGRT_RANK;

    private Text[] mpPosScore;

    private int[] mpH;

    private int mpMaxPlayers = 10;

    private int mpHCt;

    private bool mpUpdRank;

    private int mpUpdRankIndex;

    private string mpUpdRankID;

    private Text textoMpPos;

    private int[][] mpPos;

    public GameObject mpRankJog;

    private int luvas;

    private bool raiSpawn;

    private bool raiElm;

    private bool raiEst;

    private int adCt;

    private int adLimit;

    /// <summary>
    /// The reference size is 1280 x 720, a 16:9 ratio (1280 / 720 = 1.777...).
    /// </summary>
    private float screenHeight = 720f;

    private float screenWidth = 1280f;

    private AdController adc;

    /// <summary>
    /// Until it is assigned, this holds default(DateTime), which is DateTime.MinValue.
    /// </summary>
    private DateTime dtc;

    private float multVel;

    /// <summary>
    /// Unity creates MonoBehaviours itself through AddComponent or scene loading, so setup belongs
    /// in Awake or Start, not here. The controller must not be created with new.
    /// </summary>
    public GameController()
    {
    }
}
