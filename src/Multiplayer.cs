/*
 * Runs a multiplayer lobby around an MpSocket: Start wires the UI and subscribes to the socket's
 * message, online, chat and room events. Roster updates rebuild a score-sorted player list and
 * choose between an ask-to-play button and a searching status, and a choice phase fills up to five
 * song options. The picked song is downloaded or found locally while SetProgress fills a bar and,
 * past 99 percent, sends one event and sets roomState to 3. One CountdownRoutine, steered by
 * countdownMode, sends a mode-specific event at zero; a start signal in state 3 makes StartSong
 * save the song's settings and load another scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Globalization;
using System;
using DG.Tweening;
using PartaGames.Android;

public class Multiplayer : MonoBehaviour
{
    /// <summary>
    /// Title sprites that ApplyLanguage swaps in for its two handled language codes; with any other
    /// code the scene keeps its own title image.
    /// </summary>
    public Sprite mpTitEN;
    public Sprite mpTitES;
    /// <summary>
    /// Looked up by name in Start and instantiated from gfSocketGO only when no object with that
    /// name exists; LeaveLobbyRoutine and ResetRoutine destroy that object by the same name.
    /// </summary>
    private MpSocket socket;
    /// <summary>
    /// Begins the scene change both when the player leaves the lobby and when StartSong hands over
    /// to the game scene.
    /// </summary>
    protected FadeUI clFade;
    /// <summary>
    /// Prefab for one player row; UpdateRoster names each instance with string 22310 plus its
    /// 1-based position so later updates can find and reuse it.
    /// </summary>
    public GameObject mpRankJogs;
    /// <summary>
    /// Chat line prefabs: mpChatJogs opens a new sender's group and shows the nick, mpChatMJogs
    /// continues the same sender without a nick, and mpChatAJogs is used for messages whose sender
    /// equals string 832.
    /// </summary>
    public GameObject mpChatJogs;
    public GameObject mpChatMJogs;
    public GameObject mpChatAJogs;
    /// <summary>
    /// Avatar used when no cached texture exists for a player, for example when both the download
    /// and the local fallback file are missing.
    /// </summary>
    public Texture mpRankFoto;
    private GameObject homePanel;
    private GameObject playerPanel;
    private GameObject roomPanel;
    /// <summary>
    /// Changed only when SlidePanel shows a panel; hiding a panel leaves this pointing at whatever
    /// was last shown, so callers hide currentPanel before showing another.
    /// </summary>
    private GameObject currentPanel;
    private GameObject playNowButton;
    private GameObject backButton;
    private GameObject chatTabButton;
    private GameObject choicesTabButton;
    private GameObject askPlayButton;
    private GameObject searchingPanel;
    private GameObject matchPanel;
    /// <summary>
    /// Status line under the searching panel; UpdateRoster and AskToPlay overwrite it with a text
    /// chosen by language.
    /// </summary>
    private Text statusText;
    /// <summary>
    /// Repointed during play: Start and ShowLobby bind it to object 881, the choice phase rebinds
    /// it to object 70, and JoinRoomRoutine binds it back to 881.
    /// </summary>
    private Text countdownText;
    private GameObject sendChatButton;
    /// <summary>
    /// Becomes true only when OnMessage receives the message equal to string 32007; it decides
    /// whether the leave event is sent and whether OnOnline reacts while the home panel shows.
    /// </summary>
    private bool isConnected;
    /// <summary>
    /// Realtime deadline 0.5 seconds after the last shown chat line; a further line from the same
    /// sender before it passes adds nothing.
    /// </summary>
    private float chatGroupTime;
    private string lastChatSender;
    /// <summary>
    /// Seconds left for CountdownRoutine; writers set 30 for the lobby and choice phases and 55
    /// after a room is joined.
    /// </summary>
    private int countdown;
    /// <summary>
    /// Set by SendChoice; if still false when the choice countdown ends, CountdownRoutine sends a
    /// default choice.
    /// </summary>
    private bool choiceSent;
    /// <summary>
    /// Guard so that only one CountdownRoutine is started at a time; clearing it does not stop a
    /// running routine, only clearing countdownMode does, at that routine's next tick.
    /// </summary>
    private bool countdownRunning;
    /// <summary>
    /// Round state: 0 in the lobby, 2 during the choice phase, 3 once the song is ready, 4 after
    /// StartSong; UpdateRoster also copies in this player's own state from the roster.
    /// </summary>
    private int roomState;
    /// <summary>
    /// Parsed roster status; 0 and 1 reset the lobby, 5 has its own status text, and an unparsable
    /// value counts as 0.
    /// </summary>
    private int rosterStatus;
    private GameObject chatInput;
    public GameObject gfSocketGO;
    private bool socketCreated;
    /// <summary>
    /// Allows one ask-to-play request per lobby round; UpdateRoster clears it on status 0 or 1 or
    /// when too few players are active.
    /// </summary>
    private bool askPlaySent;
    /// <summary>
    /// True when the room has status 0 and too few active players; chat ask-to-play notices then
    /// blank the countdown text instead of showing a timer.
    /// </summary>
    private bool playingAlone;
    private string userId;
    /// <summary>
    /// Checked every frame by each download stage, which quits silently when it is true; only
    /// PrepareSongRoutine sets it false.
    /// </summary>
    private bool stopDownloads;
    /// <summary>
    /// Song table read by row and column: columns 0 and 1 build the local folder, 4 goes to
    /// PlayerPrefs, 5 holds the song id, 6 and 7 are saved as ints, and 9 to 16 are the remote
    /// settings.
    /// </summary>
    private MusList musList;
    private string storagePath;
    /// <summary>
    /// Set only at the end of LeaveLobbyRoutine, after its half-second wait and the scene load
    /// request.
    /// </summary>
    private bool isLeaving;
    /// <summary>
    /// Row in musList whose column 5 matches the chosen song id; PrepareSongRoutine leaves it at 0
    /// when no row matches.
    /// </summary>
    private int songIndex;
    /// <summary>
    /// Set by PrepareLocalSong when it falls back to mode 3; StartSong then copies columns 9 to 16
    /// into SaveData instead of column 7.
    /// </summary>
    private bool useRemoteSong;
    /// <summary>
    /// Polled flag for musList.CheckReady; PrepareSongRoutine clears it after use so the next song
    /// waits for readiness again.
    /// </summary>
    private bool listReady;
    /// <summary>
    /// Score per roster position, index = position - 1, with -1 meaning no score this update;
    /// UpdateRoster sorts it to order the rows.
    /// </summary>
    private int[] topScores;
    /// <summary>
    /// Number of option refreshes counted at least one second apart while the fifth choice button
    /// is visible; once it exceeds 5 that button is hidden until the next lobby reset.
    /// </summary>
    private int choiceRefreshCount;
    private float choiceRefreshTime;
    /// <summary>
    /// The fifth choice button, also wired to OnChoice4Clicked; its active state decides whether
    /// option index 4 is filled in.
    /// </summary>
    private GameObject fifthChoice;
    /// <summary>
    /// Makes the first plain chat text switch to the chat tab once, without a sound.
    /// </summary>
    private bool chatOpened;
    private bool chatTabActive;
    /// <summary>
    /// Set when a room is joined so SendChoice ignores further clicks; cleared by UpdateRoster on
    /// status 0 or 1.
    /// </summary>
    private bool choiceLocked;
    public GameObject audioSrc;
    private bool storageGranted;
    /// <summary>
    /// Every text choice in this class branches three ways: "PT", string 17779, and anything else.
    /// </summary>
    private string language = "PT";
    /// <summary>
    /// Ten nick colours indexed by sender number minus one, so sender "3" gets (0.53, 0.27, 0); a
    /// sender string must parse to 1 through 10 to pick a colour.
    /// </summary>
    private Color[] nickColors = new Color[] { new Color(0f, 0.5f, 0f, 1f), new Color(0f, 0f, 1f, 1f), new Color(0.53f, 0.27f, 0f, 1f), new Color(1f, 0.44f, 0f, 1f), new Color(0.44f, 0f, 1f, 1f), new Color(0f, 0f, 0f, 1f), new Color(1f, 0f, 0f, 1f), new Color(0.63f, 0.56f, 0.32f, 1f), new Color(1f, 0f, 0.76f, 1f), new Color(0.23f, 0.23f, 0.23f, 1f) };
    /// <summary>
    /// Selects what CountdownRoutine sends when it reaches zero; an empty value makes a running
    /// routine stop at its next tick without sending anything.
    /// </summary>
    private string countdownMode = string.Empty;
    /// <summary>
    /// First entry of the room list from OnRoom; if still empty when the lobby countdown ends,
    /// CountdownRoutine takes socket.roomName instead.
    /// </summary>
    private string roomId = string.Empty;
    /// <summary>
    /// Song ids sent by SendChoice for buttons 0 to 4; OnMessage refills only indices 0 to 3 from
    /// the server's options.
    /// </summary>
    private string[] choices = new string[] { ResourceLoader.GetCachedString(19004), ResourceLoader.GetCachedString(19004), ResourceLoader.GetCachedString(19004), ResourceLoader.GetCachedString(19004), ResourceLoader.GetCachedString(19004) };
    private string serverUrl = ResourceLoader.GetCachedString(18069);
    /// <summary>
    /// Invariant number format so song table and settings numbers parse with a dot as decimal
    /// separator whatever the device culture.
    /// </summary>
    private NumberFormatInfo numberFormat = CultureInfo.InvariantCulture.NumberFormat;
    /// <summary>
    /// One of two cached strings picked in Start from a SaveData value; it is the fourth argument
    /// of every event 32222 this class sends.
    /// </summary>
    private string challengeFlag = ResourceLoader.GetCachedString(20705);
    /// <summary>
    /// Sizes topScores and, plus one, the presence array in UpdateRoster, since roster positions
    /// start at 1.
    /// </summary>
    private int maxPlayers = 10;

    void Start()
    {
        // The screen is kept on because lobby waits, countdowns and downloads can run without any
        // touch input.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        // On screens whose ScreenSettings.aspectRatio exceeds 180 the canvas scaler weighs width
        // and height equally.
        if (ScreenSettings.aspectRatio > 180)
        {
            GameObject.Find(ResourceLoader.GetCachedString(19533)).GetComponent<CanvasScaler>().matchWidthOrHeight = 0.5f;
        }
        // The language must be known before ApplyLanguage and before any handler picks a localized
        // text.
        language = PlayerPrefs.GetString(ResourceLoader.GetCachedString(16874));
        ApplyLanguage(language);

        // The challenge flag is chosen once here from a saved value and reused by both code paths
        // that send event 32222.
        if (SaveData.GetString(ResourceLoader.GetCachedString(17507)) == ResourceLoader.GetCachedString(17528))
        {
            challengeFlag = ResourceLoader.GetCachedString(19004);
        }
        else
        {
            challengeFlag = ResourceLoader.GetCachedString(20705);
        }

        // All round state is reset because the same component can be entered again after leaving
        // or after a song.
        isConnected = false;
        chatGroupTime = 0f;
        lastChatSender = string.Empty;
        countdownMode = string.Empty;
        countdown = 0;
        choiceSent = false;
        countdownRunning = false;
        socketCreated = false;
        askPlaySent = false;
        playingAlone = false;
        stopDownloads = true;
        songIndex = 0;
        listReady = false;
        roomState = 0;
        // The socket object is created only if absent; socketCreated records a fresh connection,
        // which later decides between the home panel and the lobby.
        if (GameObject.Find(ResourceLoader.GetCachedString(17512)) == null)
        {
            GameObject controller = Instantiate(gfSocketGO);
            controller.name = ResourceLoader.GetCachedString(17512);
            socketCreated = true;
        }
        socket = GameObject.Find(ResourceLoader.GetCachedString(17512)).GetComponent<MpSocket>();
        // These four subscriptions are removed again in OnDestroy, so the socket stops calling
        // into this component once it is destroyed.
        socket.mpOnMessage.AddListener(OnMessage);
        socket.mpOnOnline.AddListener(OnOnline);
        socket.mpOnChat.AddListener(OnChat);
        socket.mpOnRoom.AddListener(OnRoom);
        homePanel = GameObject.Find(ResourceLoader.GetCachedString(31976));
        playerPanel = GameObject.Find(ResourceLoader.GetCachedString(31982));
        roomPanel = GameObject.Find(ResourceLoader.GetCachedString(31995));
        playNowButton = GameObject.Find(ResourceLoader.GetCachedString(31988));
        playNowButton.GetComponent<Button>().onClick.AddListener(OnPlayNowClicked);
        backButton = GameObject.Find(ResourceLoader.GetCachedString(31948));
        backButton.GetComponent<Button>().onClick.AddListener(OnBackClicked);
        chatTabButton = GameObject.Find(ResourceLoader.GetCachedString(31941));
        chatTabButton.GetComponent<Button>().onClick.AddListener(OnChatTabClicked);
        choicesTabButton = GameObject.Find(ResourceLoader.GetCachedString(18870));
        choicesTabButton.GetComponent<Button>().onClick.AddListener(OnChoicesTabClicked);
        askPlayButton = GameObject.Find(ResourceLoader.GetCachedString(31966));
        askPlayButton.GetComponent<Button>().onClick.AddListener(OnAskPlayClicked);
        // Hidden until UpdateRoster finds enough active players for this player to ask to play.
        askPlayButton.SetActive(false);
        sendChatButton = GameObject.Find(ResourceLoader.GetCachedString(31913));
        // The lambda reads chatInput when clicked, not now; chatInput is only assigned further
        // down in Start.
        sendChatButton.GetComponent<Button>().onClick.AddListener(() => SendChatMessage(chatInput.GetComponent<InputField>()));
        // Shown only while the chat input holds text, see OnChatInputChanged.
        sendChatButton.SetActive(false);
        // The five choice buttons map to indexes 0 to 4 of choices through the OnChoiceNClicked
        // handlers.
        GameObject.Find(ResourceLoader.GetCachedString(31906)).GetComponent<Button>().onClick.AddListener(OnChoice0Clicked);
        GameObject.Find(ResourceLoader.GetCachedString(31930)).GetComponent<Button>().onClick.AddListener(OnChoice1Clicked);
        GameObject.Find(ResourceLoader.GetCachedString(31922)).GetComponent<Button>().onClick.AddListener(OnChoice2Clicked);
        GameObject.Find(ResourceLoader.GetCachedString(31882)).GetComponent<Button>().onClick.AddListener(OnChoice3Clicked);
        GameObject.Find(ResourceLoader.GetCachedString(31874)).GetComponent<Button>().onClick.AddListener(OnChoice4Clicked);
        searchingPanel = GameObject.Find(ResourceLoader.GetCachedString(24245));
        matchPanel = GameObject.Find(ResourceLoader.GetCachedString(31898));
        chatInput = GameObject.Find(ResourceLoader.GetCachedString(31892));
        statusText = GameObject.Find(ResourceLoader.GetCachedString(866)).GetComponent<Text>();
        countdownText = GameObject.Find(ResourceLoader.GetCachedString(881)).GetComponent<Text>();
        // The match panel stays hidden until a room is joined or a match progress message arrives.
        matchPanel.SetActive(false);
        // This is the same object wired to OnChoice4Clicked above, kept so its visibility can be
        // tested and toggled.
        fifthChoice = GameObject.Find(ResourceLoader.GetCachedString(31874));
        chatInput.GetComponent<InputField>().onEndEdit.AddListener(OnChatEndEdit);
        chatInput.GetComponent<InputField>().onValueChanged.AddListener(OnChatValueChanged);
        clFade = GetComponent<FadeUI>();

        musList = GetComponent<MusList>();
        storagePath = StoragePathResolver.ResolveStoragePath();
        // The storage root has string 21585 removed; PrepareLocalSong appends its own separator
        // and folder to the result.
        storagePath = storagePath.Replace(ResourceLoader.GetCachedString(21585), String.Empty);

        // With a fresh socket the home panel is snapped into view; when the socket already
        // existed, ShowLobby asks the server for the lobby and shows the player panel.
        if (socketCreated)
        {
            SlidePanel(homePanel, true, false);
            SlidePanel(playerPanel, false, false);
            SlidePanel(roomPanel, false, false);
        }
        else
        {
            ShowLobby(String.Empty);
        }

        userId = SaveData.GetString(ResourceLoader.GetCachedString(17537));
        // topScores is sized here, after maxPlayers has its field value, and reset to -1 on every
        // roster update.
        topScores = new int[maxPlayers];
    }

    /// <summary>
    /// Called from Start with an empty mode and from UpdateRoster with string 832; only the first
    /// sends the lobby request and snaps the panels, the second just animates them.
    /// </summary>
    private void ShowLobby(string mode)
    {
        if (mode != ResourceLoader.GetCachedString(832))
        {
            socket.SendEvent(ResourceLoader.GetCachedString(20503), ResourceLoader.GetCachedString(23624), string.Empty, string.Empty, string.Empty, string.Empty);
            SlidePanel(homePanel, false, false);
            SlidePanel(playerPanel, true, false);
            SlidePanel(roomPanel, false, false);
        }
        else
        {
            SlidePanel(homePanel, false, true);
            SlidePanel(playerPanel, true, true);
            SlidePanel(roomPanel, false, true);
        }

        // The choice phase points countdownText at another object, so every return to the lobby
        // points it back at object 881.
        countdownText = GameObject.Find(ResourceLoader.GetCachedString(881)).GetComponent<Text>();
    }

    /// <summary>
    /// The click sound plays on every press, but only the first press of a round sends the request;
    /// UpdateRoster clears askPlaySent when the lobby resets or too few players remain.
    /// </summary>
    private void AskToPlay()
    {
        AudioSource audio = audioSrc.GetComponent<AudioSource>();
        audio.Play();
        if (!askPlaySent)
        {
            askPlaySent = true;
            askPlayButton.SetActive(false);
            matchPanel.SetActive(false);
            searchingPanel.SetActive(true);
            if (language == "PT")
            {
                statusText.text = ResourceLoader.GetCachedString(836);
            }
            else if (language == ResourceLoader.GetCachedString(17779))
            {
                statusText.text = ResourceLoader.GetCachedString(803);
            }
            else
            {
                statusText.text = ResourceLoader.GetCachedString(782);
            }
            // Event 20503 with argument 19206 is the ask-to-play request; the server's answers
            // arrive through OnMessage and OnChat.
            socket.SendEvent(ResourceLoader.GetCachedString(20503), ResourceLoader.GetCachedString(19206), string.Empty, string.Empty, string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Used by both the back and play-now buttons; the sound plays even when a leave is already
    /// under way.
    /// </summary>
    private IEnumerator LeaveLobbyRoutine()
    {
        AudioSource audio = audioSrc.GetComponent<AudioSource>();
        audio.Play();
        // isLeaving is only set after the half-second wait below, so it blocks calls made after
        // the scene load was requested.
        if (isLeaving)
        {
            yield break;
        }
        if (isConnected)
        {
            // The leave event is sent only when OnMessage has marked the connection as made.
            socket.SendEvent(ResourceLoader.GetCachedString(20564), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }
        // The half-second wait lies between sending the leave event and destroying the socket
        // object that sends it.
        yield return new WaitForSeconds(0.5f);
        Destroy(GameObject.Find(ResourceLoader.GetCachedString(17512)));
        // Setting stopDownloads makes any running DownloadRoutine stage quit on its next frame.
        stopDownloads = true;
        clFade.BeginLoadLevel(ResourceLoader.GetCachedString(16658));
        isLeaving = true;
    }

    /// <summary>
    /// Highlights the chat tab and slides object 2696 to x = -188 over 0.4 seconds; ShowChoices
    /// does the mirror image at x = 188.
    /// </summary>
    private void ShowChat(bool playSound)
    {
        if (playSound)
        {
            AudioSource audio = audioSrc.GetComponent<AudioSource>();
            audio.Play();
        }
        chatTabActive = true;

        chatTabButton.GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f, 0.7f);
        choicesTabButton.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);

        // The getter and setter look up object 2696 by name on every tween step instead of caching
        // its RectTransform.
        DOTween.To(() => GameObject.Find(ResourceLoader.GetCachedString(2696)).GetComponent<RectTransform>().anchoredPosition,
            x => GameObject.Find(ResourceLoader.GetCachedString(2696)).GetComponent<RectTransform>().anchoredPosition = x,
            new Vector2(-188f, 0f), 0.4f);
    }

    private void ShowChoices()
    {
        AudioSource audio = audioSrc.GetComponent<AudioSource>();
        audio.Play();
        chatTabActive = false;

        choicesTabButton.GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f, 0.7f);
        chatTabButton.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);

        DOTween.To(() => GameObject.Find(ResourceLoader.GetCachedString(2696)).GetComponent<RectTransform>().anchoredPosition,
            x => GameObject.Find(ResourceLoader.GetCachedString(2696)).GetComponent<RectTransform>().anchoredPosition = x,
            new Vector2(188f, 0f), 0.4f);
    }

    /// <summary>
    /// Clicks are ignored once JoinRoomRoutine has locked the choices; choiceSent stops
    /// CountdownRoutine from sending the default choice at zero.
    /// </summary>
    private void SendChoice(int index)
    {
        if (!choiceLocked)
        {
            audioSrc.GetComponent<AudioSource>().Play();
            socket.SendEvent(ResourceLoader.GetCachedString(20503), ResourceLoader.GetCachedString(20705), choices[index], string.Empty, string.Empty, string.Empty);
            choiceSent = true;
        }
    }

    /// <summary>
    /// A non-empty message is a connection status and is handled on its own; otherwise data is a
    /// server event that passes several filters before anything is changed.
    /// </summary>
    public void OnMessage(object data, string message)
    {
        // Status messages only change the text of object 1003 and then return, whatever the
        // message.
        if (message != string.Empty)
        {
            if (message == ResourceLoader.GetCachedString(32007))
            {
                isConnected = true;
                if (language == "PT")
                {
                    GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(1019);
                }
                else if (language == ResourceLoader.GetCachedString(17779))
                {
                    GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(961);
                }
                else
                {
                    GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(980);
                }
            }
            else if (message == ResourceLoader.GetCachedString(20515))
            {
                if (language == "PT")
                {
                    GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(958);
                }
                else if (language == ResourceLoader.GetCachedString(17779))
                {
                    GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(616);
                }
                else
                {
                    GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(600);
                }
            }
            return;
        }

        // Data whose text form lacks string 20489 is ignored; only then is it cast to a dictionary
        // and its type key 20498 checked.
        if (data.ToString().IndexOf(ResourceLoader.GetCachedString(20489)) == -1)
        {
            return;
        }
        Dictionary<string, object> objData = data as Dictionary<string, object>;
        if (!objData.ContainsKey(ResourceLoader.GetCachedString(20498)))
        {
            return;
        }

        // Type 32017 answers the join: a 20515 value equal to 19004 shows a text and sends event
        // 32222 with the saved value 17712 and challengeFlag.
        if (objData[ResourceLoader.GetCachedString(20498)].ToString() == ResourceLoader.GetCachedString(32017))
        {
            if (objData[ResourceLoader.GetCachedString(20515)].ToString() == ResourceLoader.GetCachedString(19004))
            {
                if (language == "PT")
                {
                    GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(522);
                }
                else if (language == ResourceLoader.GetCachedString(17779))
                {
                    GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(746);
                }
                else
                {
                    GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(714);
                }
                socket.SendEvent(ResourceLoader.GetCachedString(32222), string.Empty, ResourceLoader.GetCachedString(19004), SaveData.GetString(ResourceLoader.GetCachedString(17712)), challengeFlag, string.Empty);
            }
            else
            {
                // Any other 20515 value, recognised or not, ends with the leave event 20564; the
                // three known values only decide the text shown first.
                if (objData[ResourceLoader.GetCachedString(20515)].ToString() == ResourceLoader.GetCachedString(20705))
                {
                    if (language == "PT")
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(685);
                    }
                    else if (language == ResourceLoader.GetCachedString(17779))
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(645);
                    }
                    else
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(377);
                    }
                }
                else if (objData[ResourceLoader.GetCachedString(20515)].ToString() == ResourceLoader.GetCachedString(32682))
                {
                    if (language == "PT")
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(351);
                    }
                    else if (language == ResourceLoader.GetCachedString(17779))
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(266);
                    }
                    else
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(487);
                    }
                }
                else if (objData[ResourceLoader.GetCachedString(20515)].ToString() == ResourceLoader.GetCachedString(23624))
                {
                    if (language == "PT")
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(479);
                    }
                    else if (language == ResourceLoader.GetCachedString(17779))
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(396);
                    }
                    else
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(122);
                    }
                }
                socket.SendEvent(ResourceLoader.GetCachedString(20564), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            }
        }

        // Every remaining branch handles only type 20503, and the kind of event is read from key
        // 19248.
        if (objData[ResourceLoader.GetCachedString(20498)].ToString() != ResourceLoader.GetCachedString(20503))
        {
            return;
        }

        // Kind 20705 is the choice phase; it passes when field 17664 equals 19004 or when
        // roomState is already 2.
        if (objData[ResourceLoader.GetCachedString(19248)].ToString() == ResourceLoader.GetCachedString(20705))
        {
            if (objData[ResourceLoader.GetCachedString(17664)].ToString() == ResourceLoader.GetCachedString(19004) || roomState == 2)
            {
                // A real option payload moves from the player panel to the room panel and starts a
                // 30 second countdown in mode 41, whose zero sends a default choice.
                if (objData[ResourceLoader.GetCachedString(17664)].ToString() != ResourceLoader.GetCachedString(19004))
                {
                    SlidePanel(playerPanel, false, true);
                    SlidePanel(roomPanel, true, true);
                    countdownText = GameObject.Find(ResourceLoader.GetCachedString(70)).GetComponent<Text>();
                    countdown = 30;
                    countdownMode = ResourceLoader.GetCachedString(41);
                    choiceSent = false;
                    // The countdown routine is started only if none is running; a running one
                    // simply keeps ticking with the new count and mode.
                    if (!countdownRunning)
                    {
                        countdownRunning = true;
                        StartCoroutine(CountdownRoutine());
                    }
                    if (objData[ResourceLoader.GetCachedString(17664)].ToString().IndexOf(ResourceLoader.GetCachedString(20489)) != -1)
                    {
                        List<object> options = objData[ResourceLoader.GetCachedString(17664)] as List<object>;
                        // Four options are needed; each one fills button i's two labels from
                        // fields 51 and 26430, clears its third label, and stores field 22222 as
                        // the id SendChoice will send.
                        if (options.Count > 3)
                        {
                            for (int i = 0; i < 4; i++)
                            {
                                Dictionary<string, object> option = (Dictionary<string, object>)options[i];
                                GameObject.Find(ResourceLoader.GetCachedString(34) + i + ResourceLoader.GetCachedString(59)).GetComponent<Text>().text = option[ResourceLoader.GetCachedString(51)].ToString();
                                GameObject.Find(ResourceLoader.GetCachedString(34) + i + ResourceLoader.GetCachedString(11)).GetComponent<Text>().text = option[ResourceLoader.GetCachedString(26430)].ToString();
                                GameObject.Find(ResourceLoader.GetCachedString(34) + i + ResourceLoader.GetCachedString(0)).GetComponent<Text>().text = ResourceLoader.GetCachedString(19004);
                                choices[i] = option[ResourceLoader.GetCachedString(22222)].ToString();
                            }
                            if (fifthChoice.activeSelf)
                            {
                                GameObject.Find(ResourceLoader.GetCachedString(24)).GetComponent<Text>().text = ResourceLoader.GetCachedString(19004);
                                // Refreshes closer than one second apart count once: refreshes at
                                // 10.0, 10.5 and 11.2 seconds raise the count twice, and the sixth
                                // counted refresh hides the fifth button.
                                if (choiceRefreshTime + 1f < Time.realtimeSinceStartup)
                                {
                                    choiceRefreshCount++;
                                    choiceRefreshTime = Time.realtimeSinceStartup;
                                }
                            }
                            if (choiceRefreshCount > 5)
                            {
                                fifthChoice.SetActive(false);
                            }
                        }
                    }
                }
                // roomState becomes 2 in both cases, which is what lets later option updates and
                // the join message through.
                roomState = 2;
            }
        }

        // Kind 32682 is only handled in states 2 and 3: value 19004 in field 20709 joins a room,
        // value 19206 reports how many players are ready.
        if (objData[ResourceLoader.GetCachedString(19248)].ToString() == ResourceLoader.GetCachedString(32682))
        {
            if (roomState == 2 || roomState == 3)
            {
                if (objData[ResourceLoader.GetCachedString(20709)].ToString() == ResourceLoader.GetCachedString(19004))
                {
                    if (objData.ContainsKey(ResourceLoader.GetCachedString(20722)) && objData.ContainsKey(ResourceLoader.GetCachedString(17664)))
                    {
                        // The join is passed the player count from field 20722 and the song id
                        // from field 17664, both as text, and JoinRoomRoutine parses them.
                        StartCoroutine(JoinRoomRoutine(objData[ResourceLoader.GetCachedString(20722)].ToString(), objData[ResourceLoader.GetCachedString(17664)].ToString()));
                    }
                }
                else if (objData[ResourceLoader.GetCachedString(20709)].ToString() == ResourceLoader.GetCachedString(19206) && objData.ContainsKey(ResourceLoader.GetCachedString(20722)) && objData.ContainsKey(ResourceLoader.GetCachedString(20681)))
                {
                    askPlayButton.SetActive(false);
                    searchingPanel.SetActive(false);
                    matchPanel.SetActive(true);
                    // Bring the player panel back if the room panel or home panel is showing, so
                    // the match panel is visible.
                    if (currentPanel != playerPanel)
                    {
                        SlidePanel(currentPanel, false, true);
                        SlidePanel(playerPanel, true, true);
                    }
                    int ready;
                    // An unparsable count shows a fixed text, more than one uses a text with the
                    // number in it, and 0 or 1 uses a third text.
                    if (!int.TryParse(objData[ResourceLoader.GetCachedString(20722)].ToString(), out ready))
                    {
                        if (language == "PT")
                        {
                            GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(20675);
                        }
                        else if (language == ResourceLoader.GetCachedString(17779))
                        {
                            GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(230);
                        }
                        else
                        {
                            GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(202);
                        }
                    }
                    else if (ready > 1)
                    {
                        if (language == "PT")
                        {
                            GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(20695) + ready + ResourceLoader.GetCachedString(20640);
                        }
                        else if (language == ResourceLoader.GetCachedString(17779))
                        {
                            GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(222) + ready + ResourceLoader.GetCachedString(173);
                        }
                        else
                        {
                            GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(166) + ready + ResourceLoader.GetCachedString(181);
                        }
                    }
                    else if (language == "PT")
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(20669);
                    }
                    else if (language == ResourceLoader.GetCachedString(17779))
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(140);
                    }
                    else
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(146);
                    }
                    int total;
                    // With no valid total the bar shrinks to width 2 at x = -79; otherwise integer
                    // math gives width = (total - ready) * 100 / total * 160 / 100.
                    if (!int.TryParse(objData[ResourceLoader.GetCachedString(20681)].ToString(), out total))
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(1913)).GetComponent<RectTransform>().anchoredPosition = new Vector2(-79f, 0f);
                        GameObject.Find(ResourceLoader.GetCachedString(1913)).GetComponent<RectTransform>().sizeDelta = new Vector2(2f, 18f);
                    }
                    else
                    {
                        // Example: total 5 and ready 2 give 3 * 100 / 5 = 60, times 160 / 100 = 96
                        // wide, and x = (96 - 160) / 2 = -32; with nobody ready the width is 160
                        // at x = 0.
                        GameObject.Find(ResourceLoader.GetCachedString(1913)).GetComponent<RectTransform>().anchoredPosition = new Vector2(((total - ready) * 100 / total * 160 / 100 - 160) / 2, 0f);
                        GameObject.Find(ResourceLoader.GetCachedString(1913)).GetComponent<RectTransform>().sizeDelta = new Vector2((total - ready) * 100 / total * 160 / 100, 18f);
                    }
                }
            }
        }

        // Kind 23624 starts the song only in state 3, which SetProgress enters once the song is
        // ready; in any other state it is ignored.
        if (objData[ResourceLoader.GetCachedString(19248)].ToString() != ResourceLoader.GetCachedString(23624) || roomState != 3)
        {
            return;
        }
        // Clearing countdownMode makes the running countdown stop at its next tick before
        // StartSong loads the game scene, and roomState 4 keeps this from running twice.
        countdownRunning = false;
        choiceSent = false;
        countdownMode = string.Empty;
        StartSong();
        roomState = 4;
    }

    /// <summary>
    /// Clearing countdownMode here stops the choice countdown within a second, so by the end of the
    /// 2.5 second wait the routine has ended and a new one can start.
    /// </summary>
    private IEnumerator JoinRoomRoutine(string playerCountText, string songIdText)
    {
        countdownRunning = false;
        choiceSent = false;
        countdownMode = string.Empty;
        // Further choice clicks are ignored until UpdateRoster resets the lobby.
        choiceLocked = true;
        // Every option whose stored id matches the chosen song gets its background turned red at
        // 0.78 alpha, so duplicates are all marked.
        for (int i = 0; i < choices.Length; i++)
        {
            if (choices[i] == songIdText)
            {
                GameObject.Find(ResourceLoader.GetCachedString(34) + i).GetComponent<Image>().color = new Color(1f, 0f, 0f, 0.78f);
            }
        }
        yield return new WaitForSeconds(2.5f);

        askPlayButton.SetActive(false);
        searchingPanel.SetActive(false);
        matchPanel.SetActive(true);
        if (currentPanel != playerPanel)
        {
            SlidePanel(currentPanel, false, true);
            SlidePanel(playerPanel, true, true);
        }
        choiceSent = false;
        countdownText = GameObject.Find(ResourceLoader.GetCachedString(881)).GetComponent<Text>();
        // The 55 second countdown in mode 20711 ends by setting stopDownloads, sending event 2402
        // and hiding the match panel a second later.
        countdown = 55;
        countdownMode = ResourceLoader.GetCachedString(20711);
        if (!countdownRunning)
        {
            countdownRunning = true;
            StartCoroutine(CountdownRoutine());
        }
        int playerCount;
        if (!int.TryParse(playerCountText, out playerCount))
        {
            if (language == "PT")
            {
                GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(20675);
            }
            else if (language == ResourceLoader.GetCachedString(17779))
            {
                GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(230);
            }
            else
            {
                GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(202);
            }
        }
        else if (playerCount > 1)
        {
            if (language == "PT")
            {
                GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(20695) + playerCount + ResourceLoader.GetCachedString(20640);
            }
            else if (language == ResourceLoader.GetCachedString(17779))
            {
                GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(222) + playerCount + ResourceLoader.GetCachedString(173);
            }
            else
            {
                GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(166) + playerCount + ResourceLoader.GetCachedString(181);
            }
        }
        else if (language == "PT")
        {
            GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(20669);
        }
        else if (language == ResourceLoader.GetCachedString(17779))
        {
            GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(140);
        }
        else
        {
            GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(146);
        }
        // Both the ready-players bar 1913 and the download bar 3063 restart from the minimum width
        // of 2 at x = -79.
        GameObject.Find(ResourceLoader.GetCachedString(1913)).GetComponent<RectTransform>().anchoredPosition = new Vector2(-79f, 0f);
        GameObject.Find(ResourceLoader.GetCachedString(1913)).GetComponent<RectTransform>().sizeDelta = new Vector2(2f, 18f);
        GameObject.Find(ResourceLoader.GetCachedString(3063)).GetComponent<RectTransform>().anchoredPosition = new Vector2(-79f, 0f);
        GameObject.Find(ResourceLoader.GetCachedString(3063)).GetComponent<RectTransform>().sizeDelta = new Vector2(2f, 18f);
        int songId;
        // An unparsable song id stops here with no download, so SetProgress is never reached and
        // roomState stays below 3.
        if (!int.TryParse(songIdText, out songId))
        {
            yield break;
        }
        // The start and end values that PrepareLocalSong writes are zeroed first so a previous
        // song's values do not carry over.
        SaveData.SetFloat(ResourceLoader.GetCachedString(19985), 0f);
        SaveData.SetFloat(ResourceLoader.GetCachedString(23677), 0f);
        // Ids below 1000 use download mode 1 and the rest mode 2; for example 850 gives mode 1 and
        // 1200 gives mode 2.
        if (songId < 1000)
        {
            StartCoroutine(PrepareSongRoutine(songId, 1));
        }
        else
        {
            StartCoroutine(PrepareSongRoutine(songId, 2));
        }
    }

    /// <summary>
    /// Only a switch to offline is handled, and it is ignored when no connection was ever made
    /// while the home panel shows.
    /// </summary>
    private void OnOnline(bool online)
    {
        if (online)
        {
            return;
        }
        if (!isConnected && currentPanel == homePanel)
        {
            return;
        }
        // The offline text is the same one OnMessage shows for status message 20515.
        if (language == "PT")
        {
            GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(958);
        }
        else if (language == ResourceLoader.GetCachedString(17779))
        {
            GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(616);
        }
        else
        {
            GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(600);
        }
        // Whatever panel is showing slides away and the home panel slides in.
        if (currentPanel != homePanel)
        {
            SlidePanel(currentPanel, false, true);
            SlidePanel(homePanel, true, true);
        }
    }

    /// <summary>
    /// Chat data needs the sender (19205), nick (1865) and content (1866) keys; without all three
    /// nothing is shown.
    /// </summary>
    private void OnChat(object data)
    {
        string sender = string.Empty;
        string nick = string.Empty;
        string message = string.Empty;
        string type = string.Empty;
        string timer = string.Empty;
        string flag = string.Empty;
        string choiceList = string.Empty;
        Dictionary<string, object> objData = data as Dictionary<string, object>;
        if (objData.ContainsKey(ResourceLoader.GetCachedString(19205)) && objData.ContainsKey(ResourceLoader.GetCachedString(1865)) && objData.ContainsKey(ResourceLoader.GetCachedString(1866)))
        {
            sender = objData[ResourceLoader.GetCachedString(19205)].ToString();
            nick = objData[ResourceLoader.GetCachedString(1865)].ToString();
            // Structured content (its text contains string 20489) carries a system notice or
            // option counts; plain content is an ordinary chat message.
            if (objData[ResourceLoader.GetCachedString(1866)].ToString().IndexOf(ResourceLoader.GetCachedString(20489)) != -1)
            {
                Dictionary<string, object> content = objData[ResourceLoader.GetCachedString(1866)] as Dictionary<string, object>;
                if (content.ContainsKey(ResourceLoader.GetCachedString(19248)))
                {
                    type = content[ResourceLoader.GetCachedString(19248)].ToString();
                }
                if (content.ContainsKey(ResourceLoader.GetCachedString(1870)))
                {
                    timer = content[ResourceLoader.GetCachedString(1870)].ToString();
                }
                if (content.ContainsKey(ResourceLoader.GetCachedString(1860)))
                {
                    flag = content[ResourceLoader.GetCachedString(1860)].ToString();
                }
                if (content.ContainsKey(ResourceLoader.GetCachedString(1883)))
                {
                    choiceList = content[ResourceLoader.GetCachedString(1883)].ToString();
                }
                // Type 19206 is an ask-to-play notice: the flag picks one of two texts appended to
                // the nick, and the timer, unless it equals 19004, is written into countdownText.
                if (type == ResourceLoader.GetCachedString(19206))
                {
                    if (flag == ResourceLoader.GetCachedString(19004))
                    {
                        if (language == "PT")
                        {
                            message = nick + ResourceLoader.GetCachedString(1887);
                        }
                        else if (language == ResourceLoader.GetCachedString(17779))
                        {
                            message = nick + ResourceLoader.GetCachedString(1824);
                        }
                        else
                        {
                            message = nick + ResourceLoader.GetCachedString(1844);
                        }
                    }
                    else if (language == "PT")
                    {
                        message = nick + ResourceLoader.GetCachedString(1817);
                    }
                    else if (language == ResourceLoader.GetCachedString(17779))
                    {
                        message = nick + ResourceLoader.GetCachedString(1814);
                    }
                    else
                    {
                        message = nick + ResourceLoader.GetCachedString(2042);
                    }
                    // When playing alone the countdown text is blanked instead of showing the
                    // other player's timer.
                    if (!playingAlone)
                    {
                        if (timer != ResourceLoader.GetCachedString(19004))
                        {
                            if (language == "PT")
                            {
                                countdownText.text = ResourceLoader.GetCachedString(1994) + timer + ResourceLoader.GetCachedString(1988);
                            }
                            else if (language == ResourceLoader.GetCachedString(17779))
                            {
                                countdownText.text = ResourceLoader.GetCachedString(2005) + timer + ResourceLoader.GetCachedString(1988);
                            }
                            else
                            {
                                countdownText.text = timer + ResourceLoader.GetCachedString(1965);
                            }
                        }
                    }
                    else
                    {
                        countdownText.text = ResourceLoader.GetCachedString(1981);
                    }
                }
                // Type 20705 updates the five option labels during the choice phase; the list
                // needs at least four values, and five while the fifth button is visible.
                if (type == ResourceLoader.GetCachedString(20705) && roomState == 2 && choiceList != ResourceLoader.GetCachedString(19004))
                {
                    List<object> values = content[ResourceLoader.GetCachedString(1883)] as List<object>;
                    for (int i = 0; i < 5; i++)
                    {
                        if (i < 4)
                        {
                            GameObject.Find(ResourceLoader.GetCachedString(34) + i + ResourceLoader.GetCachedString(0)).GetComponent<Text>().text = values[i].ToString();
                        }
                        else if (fifthChoice.activeSelf)
                        {
                            GameObject.Find(ResourceLoader.GetCachedString(34) + i + ResourceLoader.GetCachedString(0)).GetComponent<Text>().text = values[i].ToString();
                        }
                    }
                }
            }
            else
            {
                // The first plain message switches to the chat tab without a sound; later ones
                // leave the tab alone.
                if (!chatOpened)
                {
                    chatOpened = true;
                    ShowChat(false);
                }
                message = objData[ResourceLoader.GetCachedString(1866)].ToString();
            }
        }
        // An empty message covers missing keys, unhandled structured types, and option updates,
        // none of which adds a chat line.
        if (message == string.Empty)
        {
            return;
        }

        bool scrollToEnd = false;
        // The list is scrolled to the newest line only if it was already near the bottom (below
        // 0.1) or exactly at 1, so reading older lines is not interrupted.
        if (GameObject.Find(ResourceLoader.GetCachedString(1969)).GetComponent<ScrollRect>().verticalNormalizedPosition < 0.1f || GameObject.Find(ResourceLoader.GetCachedString(1969)).GetComponent<ScrollRect>().verticalNormalizedPosition == 1f)
        {
            scrollToEnd = true;
        }
        // Messages from sender 832 use the mpChatAJogs line with no nick and no grouping.
        if (sender != ResourceLoader.GetCachedString(832))
        {
            // A new sender opens a group with a coloured nick; the same sender after the 0.5
            // second deadline gets a continuation line; the same sender before it gets no line.
            if (lastChatSender == sender && chatGroupTime < Time.realtimeSinceStartup || lastChatSender != sender)
            {
                GameObject line;
                if (lastChatSender != sender)
                {
                    line = Instantiate(mpChatJogs);
                }
                else
                {
                    line = Instantiate(mpChatMJogs);
                }
                // SetParent keeps the world scale by default, so the local scale is saved and
                // restored to keep the prefab's size under the chat content.
                Vector3 scale = line.transform.localScale;
                line.transform.SetParent(GameObject.Find(ResourceLoader.GetCachedString(1928)).transform);
                line.transform.localScale = scale;
                if (lastChatSender != sender)
                {
                    // The sender is parsed as a 1-based number into nickColors, for example sender
                    // "1" gives (0, 0.5, 0).
                    line.transform.Find(ResourceLoader.GetCachedString(1924)).GetComponent<Text>().color = nickColors[int.Parse(sender) - 1];
                    line.transform.Find(ResourceLoader.GetCachedString(1924)).GetComponent<Text>().text = nick;
                }
                line.transform.Find(ResourceLoader.GetCachedString(1939)).GetComponent<Text>().text = message;
                chatGroupTime = Time.realtimeSinceStartup + 0.5f;
                lastChatSender = sender;
            }
        }
        else
        {
            GameObject line = Instantiate(mpChatAJogs);
            Vector3 scale = line.transform.localScale;
            line.transform.SetParent(GameObject.Find(ResourceLoader.GetCachedString(1928)).transform);
            line.transform.localScale = scale;
            line.transform.Find(ResourceLoader.GetCachedString(1939)).GetComponent<Text>().text = message;
        }
        if (scrollToEnd)
        {
            // Forcing a canvas update first lets the layout include the new line before the 0.4
            // second tween scrolls to 0, the bottom.
            Canvas.ForceUpdateCanvases();
            DOTween.To(() => GameObject.Find(ResourceLoader.GetCachedString(1969)).GetComponent<ScrollRect>().verticalNormalizedPosition,
                x => GameObject.Find(ResourceLoader.GetCachedString(1969)).GetComponent<ScrollRect>().verticalNormalizedPosition = x,
                0f, 0.4f);
        }
    }

    /// <summary>
    /// Room events pass the same structured test as OnMessage; type 22392 is a roster update, and
    /// only types 32203 and 32192 are handled further.
    /// </summary>
    private void OnRoom(object data)
    {
        if (data.ToString().IndexOf(ResourceLoader.GetCachedString(20489)) == -1)
        {
            return;
        }
        Dictionary<string, object> objData = data as Dictionary<string, object>;
        if (!objData.ContainsKey(ResourceLoader.GetCachedString(20498)))
        {
            return;
        }
        if (objData[ResourceLoader.GetCachedString(20498)].ToString() == ResourceLoader.GetCachedString(22392))
        {
            if (objData.ContainsKey(ResourceLoader.GetCachedString(19248)) && objData.ContainsKey(ResourceLoader.GetCachedString(22386)))
            {
                UpdateRoster(objData[ResourceLoader.GetCachedString(19248)] as List<object>, objData[ResourceLoader.GetCachedString(22386)].ToString());
            }
            return;
        }
        if (objData[ResourceLoader.GetCachedString(20498)].ToString() != ResourceLoader.GetCachedString(32203) && objData[ResourceLoader.GetCachedString(20498)].ToString() != ResourceLoader.GetCachedString(32192))
        {
            return;
        }
        // A 20515 value of 19004 means a room was joined: its id is the first list entry, the
        // lobby shows, and the roster for that room is requested.
        if (objData[ResourceLoader.GetCachedString(20515)].ToString() == ResourceLoader.GetCachedString(19004))
        {
            if (objData.ContainsKey(ResourceLoader.GetCachedString(19248)))
            {
                List<object> rooms = objData[ResourceLoader.GetCachedString(19248)] as List<object>;
                roomId = rooms[0].ToString();
                SlidePanel(homePanel, false, true);
                SlidePanel(playerPanel, true, true);
                // The 30 second lobby countdown is reset only when entering mode 1646, so repeated
                // join answers do not restart a running lobby timer.
                if (countdownMode != ResourceLoader.GetCachedString(1646))
                {
                    countdownMode = ResourceLoader.GetCachedString(1646);
                    countdown = 30;
                }
                if (!countdownRunning)
                {
                    countdownRunning = true;
                    StartCoroutine(CountdownRoutine());
                }
                socket.SendEvent(ResourceLoader.GetCachedString(22392), roomId, string.Empty, string.Empty, string.Empty, string.Empty);
            }
            return;
        }
        // For type 32192 the values 19206 and 20705 resend event 32222 with the same arguments as
        // the join answer in OnMessage.
        if (objData[ResourceLoader.GetCachedString(20498)].ToString() == ResourceLoader.GetCachedString(32192))
        {
            if (objData[ResourceLoader.GetCachedString(20515)].ToString() == ResourceLoader.GetCachedString(19206) || objData[ResourceLoader.GetCachedString(20515)].ToString() == ResourceLoader.GetCachedString(20705))
            {
                socket.SendEvent(ResourceLoader.GetCachedString(32222), string.Empty, ResourceLoader.GetCachedString(19004), SaveData.GetString(ResourceLoader.GetCachedString(17712)), challengeFlag, string.Empty);
            }
        }
    }

    /// <summary>
    /// Rebuilds the ranked player rows from the server list and, from the status and this player's
    /// own state, decides which lobby controls and texts show.
    /// </summary>
    public void UpdateRoster(List<object> players, string status)
    {
        if (!int.TryParse(status, out rosterStatus))
        {
            rosterStatus = 0;
        }

        // Status 0 or 1 starts a new lobby round: panels animate back, downloads stop, the ask and
        // choice locks clear and all five option labels are reset.
        if (rosterStatus == 0 || rosterStatus == 1)
        {
            ShowLobby(ResourceLoader.GetCachedString(832));
            stopDownloads = true;
            askPlaySent = false;
            roomState = 0;
            choiceLocked = false;
            // A running lobby countdown (mode 1646) is kept; any other mode is cleared so its
            // routine ends without sending.
            if (countdownMode != ResourceLoader.GetCachedString(1646))
            {
                countdownMode = string.Empty;
            }
            choiceRefreshCount = 0;
            if (!fifthChoice.activeSelf)
            {
                fifthChoice.SetActive(true);
            }
            for (int i = 0; i < 5; i++)
            {
                GameObject.Find(ResourceLoader.GetCachedString(34) + i + ResourceLoader.GetCachedString(0)).GetComponent<Text>().text = ResourceLoader.GetCachedString(19004);
                // Only the first four option backgrounds are reset to black, undoing the red
                // highlight JoinRoomRoutine may have set.
                if (i < 4)
                {
                    GameObject.Find(ResourceLoader.GetCachedString(34) + i).GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.78f);
                }
            }
        }

        // Positions start at 1, so the presence array has maxPlayers + 1 slots and position 10
        // indexes it directly.
        int[] present = new int[maxPlayers + 1];
        int position;
        string avatarFolder = Application.persistentDataPath + ResourceLoader.GetCachedString(19255);
        int activePlayers = 0;
        int playerState = 0;
        int score = 0;
        for (int i = 0; i < maxPlayers; i++)
        {
            topScores[i] = -1;
        }
        for (int i = 0; i < players.Count; i++)
        {
            Dictionary<string, object> player = (Dictionary<string, object>)players[i];
            // A player without a parsable position (field 1657) is skipped entirely and its row
            // will be removed below.
            if (!int.TryParse(player[ResourceLoader.GetCachedString(1657)].ToString(), out position))
            {
                continue;
            }
            if (!int.TryParse(player[ResourceLoader.GetCachedString(32036)].ToString(), out playerState))
            {
                playerState = 0;
            }
            // This player's own state (field 32036, default 0) overrides the reset to 0 above, so
            // roomState follows the server.
            if (player[ResourceLoader.GetCachedString(19397)].ToString() == userId)
            {
                roomState = playerState;
            }
            // Players in states 0 and 1 count as active for deciding whether asking to play is
            // offered.
            if (playerState < 2)
            {
                activePlayers++;
            }
            present[position] = 1;
            // Rows are reused by name and created only for new positions, parented under object
            // 22335 with the prefab's local scale kept.
            if (GameObject.Find(ResourceLoader.GetCachedString(22310) + position) == null)
            {
                GameObject row = Instantiate(mpRankJogs);
                row.name = ResourceLoader.GetCachedString(22310) + position;
                Vector3 scale = row.transform.localScale;
                row.transform.SetParent(GameObject.Find(ResourceLoader.GetCachedString(22335)).transform);
                row.transform.localScale = scale;
            }
            // Only a parsable score is stored; a row with an unparsable score keeps -1 and is left
            // out of the reordering below.
            if (int.TryParse(player[ResourceLoader.GetCachedString(22088)].ToString(), out score))
            {
                topScores[position - 1] = score;
            }
            // Each update starts an avatar load per player; AvatarRoutine returns quickly when the
            // texture is already cached.
            StartCoroutine(AvatarRoutine(player[ResourceLoader.GetCachedString(19397)].ToString(), avatarFolder, position));

            GameObject.Find(ResourceLoader.GetCachedString(22310) + position + ResourceLoader.GetCachedString(22283)).GetComponent<Text>().text = player[ResourceLoader.GetCachedString(26080)].ToString();
            GameObject.Find(ResourceLoader.GetCachedString(22310) + position + ResourceLoader.GetCachedString(22296)).GetComponent<Text>().text = player[ResourceLoader.GetCachedString(22088)].ToString();
            GameObject.Find(ResourceLoader.GetCachedString(22310) + position + ResourceLoader.GetCachedString(1648)).GetComponent<Text>().text = player[ResourceLoader.GetCachedString(1600)].ToString();
            GameObject.Find(ResourceLoader.GetCachedString(22310) + position + ResourceLoader.GetCachedString(1605)).GetComponent<Text>().text = player[ResourceLoader.GetCachedString(1618)].ToString();
        }
        // Rows whose position is not in this update, and any child whose name does not end in a
        // number, are destroyed.
        foreach (Transform child in GameObject.Find(ResourceLoader.GetCachedString(22335)).transform)
        {
            if (int.TryParse(child.name.Replace(ResourceLoader.GetCachedString(22310), String.Empty), out position))
            {
                if (present[position] != 1)
                {
                    Destroy(child.gameObject);
                }
            }
            else
            {
                Destroy(child.gameObject);
            }
        }

        // Pairs of (index, score) are sorted by score ascending and then reversed, giving the
        // highest score first; equal scores have no fixed order.
        int[][] order = new int[maxPlayers][];
        for (int i = 0; i < maxPlayers; i++)
        {
            order[i] = new int[] { i, topScores[i] };
        }
        Array.Sort(order, (a, b) => a[1].CompareTo(b[1]));
        Array.Reverse(order);
        int sibling = 0;
        // Example: topScores starting [120, -1, 300] puts row 3 at sibling index 1 and row 1 at
        // index 2; row 2 with -1 is not moved.
        for (int i = 0; i < order.Length; i++)
        {
            if (order[i][1] != -1 && GameObject.Find(ResourceLoader.GetCachedString(22310) + (order[i][0] + 1)) != null)
            {
                sibling++;
                GameObject.Find(ResourceLoader.GetCachedString(22310) + (order[i][0] + 1)).transform.SetSiblingIndex(sibling);
            }
        }

        // Status 1 starts the lobby countdown if it is not already in mode 1646; choiceSent is
        // cleared for the new round either way.
        if (rosterStatus == 0 || rosterStatus == 1)
        {
            if (choiceSent)
            {
                choiceSent = false;
            }
            if (rosterStatus == 1)
            {
                if (countdownMode != ResourceLoader.GetCachedString(1646))
                {
                    countdown = 30;
                    countdownMode = ResourceLoader.GetCachedString(1646);
                }
                if (!countdownRunning)
                {
                    countdownRunning = true;
                    StartCoroutine(CountdownRoutine());
                }
            }
            // Only a player still in state 0 sees the lobby controls change; players already past
            // that keep their current panels.
            if (roomState == 0)
            {
                // Asking is offered with status 0 and at least two active players, or status 1 and
                // at least nine; for example status 1 with 8 active shows the searching text
                // instead.
                if (rosterStatus == 0 && activePlayers > 1 || rosterStatus == 1 && activePlayers > 8)
                {
                    if (!askPlaySent)
                    {
                        playingAlone = false;
                        askPlayButton.SetActive(true);
                        searchingPanel.SetActive(false);
                        matchPanel.SetActive(false);
                        // Offering the button clears countdownMode, which stops the lobby
                        // countdown at its next tick without sending its event.
                        countdownRunning = false;
                        countdownMode = string.Empty;
                    }
                }
                else
                {
                    // With too few players any earlier request is forgotten, so the player can ask
                    // again once enough players arrive.
                    askPlaySent = false;
                    askPlayButton.SetActive(false);
                    searchingPanel.SetActive(true);
                    matchPanel.SetActive(false);
                    if (rosterStatus == 1)
                    {
                        playingAlone = false;
                        if (language == "PT")
                        {
                            statusText.text = ResourceLoader.GetCachedString(1623);
                        }
                        else if (language == ResourceLoader.GetCachedString(17779))
                        {
                            statusText.text = ResourceLoader.GetCachedString(1539);
                        }
                        else
                        {
                            statusText.text = ResourceLoader.GetCachedString(1779);
                        }
                    }
                    else
                    {
                        // Status 0 with too few players counts as playing alone, which OnChat uses
                        // to blank the countdown text.
                        playingAlone = true;
                        if (language == "PT")
                        {
                            statusText.text = ResourceLoader.GetCachedString(1696);
                        }
                        else if (language == ResourceLoader.GetCachedString(17779))
                        {
                            statusText.text = ResourceLoader.GetCachedString(1352);
                        }
                        else
                        {
                            statusText.text = ResourceLoader.GetCachedString(1308);
                        }
                    }
                }
            }
        }
        else if (rosterStatus == 5)
        {
            if (language == "PT")
            {
                statusText.text = ResourceLoader.GetCachedString(1451);
            }
            else if (language == ResourceLoader.GetCachedString(17779))
            {
                statusText.text = ResourceLoader.GetCachedString(1133);
            }
            else
            {
                statusText.text = ResourceLoader.GetCachedString(1056);
            }
        }
        else if (roomState == 0)
        {
            if (language == "PT")
            {
                statusText.text = ResourceLoader.GetCachedString(1250);
            }
            else if (language == ResourceLoader.GetCachedString(17779))
            {
                statusText.text = ResourceLoader.GetCachedString(1162);
            }
            else
            {
                statusText.text = ResourceLoader.GetCachedString(2901);
            }
        }
    }

    /// <summary>
    /// Loads an avatar once into the GameStatus cache: it downloads by idFB, and on a download
    /// error falls back to a copy saved on an earlier success.
    /// </summary>
    private IEnumerator AvatarRoutine(string idFB, string folder, int slot)
    {
        if (GameStatus.GetCachedTexture(idFB) == null)
        {
            string size = ResourceLoader.GetCachedString(21977);
            // The URL is string 2692, the id, string 21924 and the size string 21977; the
            // coroutine waits a frame at a time until it finishes.
            WWW download = new WWW(ResourceLoader.GetCachedString(2692) + idFB + ResourceLoader.GetCachedString(21924) + size);
            while (!download.isDone)
            {
                yield return null;
            }
            if (!string.IsNullOrEmpty(download.error))
            {
                if (File.Exists(folder + idFB + ResourceLoader.GetCachedString(21941)))
                {
                    // The fallback reads the saved file through WWW with string 16434 in front of
                    // the file path; with no saved file nothing is cached and the default picture
                    // is used.
                    WWW fallback = new WWW(ResourceLoader.GetCachedString(16434) + folder + idFB + ResourceLoader.GetCachedString(21941));
                    while (!fallback.isDone)
                    {
                        yield return null;
                    }
                    GameStatus.CacheTexture(idFB, fallback.texture);
                }
            }
            else
            {
                GameStatus.CacheTexture(idFB, download.texture);
                // A successful download is also written to the avatar folder so a later failed
                // download can use it.
                File.WriteAllBytes(folder + idFB + ResourceLoader.GetCachedString(21941), download.bytes);
            }
        }
        // The row may have been destroyed by a newer roster update during the download, so the
        // photo object is looked up again before use.
        if (GameObject.Find(ResourceLoader.GetCachedString(22310) + slot + ResourceLoader.GetCachedString(21889)) != null)
        {
            Texture photo = GameStatus.GetCachedTexture(idFB);
            if (photo == null)
            {
                photo = mpRankFoto;
            }
            GameObject.Find(ResourceLoader.GetCachedString(22310) + slot + ResourceLoader.GetCachedString(21889)).GetComponent<RawImage>().texture = photo;
        }
    }

    /// <summary>
    /// Sends the field's text as event 32144 without checking it; the callers in this class send
    /// only non-empty text.
    /// </summary>
    public void SendChatMessage(InputField input)
    {
        socket.SendEvent(ResourceLoader.GetCachedString(32144), input.text, string.Empty, string.Empty, string.Empty, string.Empty);
        input.text = string.Empty;
        sendChatButton.SetActive(false);
    }

    /// <summary>
    /// Typing string 3066 into the field sends the message: the keyboard hides, every occurrence is
    /// stripped, and what remains is sent if not empty.
    /// </summary>
    public void OnChatInputChanged(InputField input)
    {
        if (input.text.Contains(ResourceLoader.GetCachedString(3066)))
        {
            input.GetComponent<TouchKeyboardEx>().HideKeyboard();
            input.text = input.text.Replace(ResourceLoader.GetCachedString(3066), String.Empty);
            if (input.text.Length > 0)
            {
                SendChatMessage(input);
            }
        }
        else
        {
            // Otherwise the send button just follows whether the field holds any text.
            if (input.text.Length > 0)
            {
                sendChatButton.SetActive(true);
            }
            else
            {
                sendChatButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Ticks once per second while countdown is above 0 and, when it ends normally, sends the event
    /// for the current countdownMode; if countdown is already 0 the end action runs at once.
    /// </summary>
    private IEnumerator CountdownRoutine()
    {
        while (countdown > 0)
        {
            // An empty mode aborts without any end action; the check runs each second, so clearing
            // the mode stops the routine within about a second.
            if (countdownMode == string.Empty)
            {
                countdownText.text = ResourceLoader.GetCachedString(1981);
                countdownRunning = false;
                yield break;
            }
            if (language == "PT")
            {
                countdownText.text = ResourceLoader.GetCachedString(21782) + countdown;
            }
            else if (language == ResourceLoader.GetCachedString(17779))
            {
                countdownText.text = ResourceLoader.GetCachedString(21998) + countdown;
            }
            else
            {
                countdownText.text = ResourceLoader.GetCachedString(22009) + countdown;
            }
            // Example: starting at 3 shows 3, 2 and 1 at one-second steps and blanks the text
            // after the third second; changing countdown meanwhile changes the remaining time.
            countdown--;
            yield return new WaitForSeconds(1f);
            if (countdown < 1)
            {
                countdownText.text = ResourceLoader.GetCachedString(1981);
            }
        }
        countdownRunning = false;
        // Lobby mode 1646 asks to start the room with event 22392, the room id and 19206, falling
        // back to socket.roomName when no id was received.
        if (countdownMode == ResourceLoader.GetCachedString(1646))
        {
            if (roomId == string.Empty)
            {
                roomId = socket.roomName;
            }
            socket.SendEvent(ResourceLoader.GetCachedString(22392), roomId, ResourceLoader.GetCachedString(19206), string.Empty, string.Empty, string.Empty);
        }
        else if (countdownMode == ResourceLoader.GetCachedString(41))
        {
            // In choice mode 41 a default choice (string 2400) is sent only when the player picked
            // nothing.
            if (!choiceSent)
            {
                socket.SendEvent(ResourceLoader.GetCachedString(20503), ResourceLoader.GetCachedString(20705), ResourceLoader.GetCachedString(2400), string.Empty, string.Empty, string.Empty);
            }
        }
        else if (countdownMode == ResourceLoader.GetCachedString(19522))
        {
            socket.SendEvent(ResourceLoader.GetCachedString(20503), ResourceLoader.GetCachedString(21959), string.Empty, string.Empty, string.Empty, string.Empty);
        }
        else if (countdownMode == ResourceLoader.GetCachedString(20711))
        {
            stopDownloads = true;
            socket.SendEvent(ResourceLoader.GetCachedString(20503), ResourceLoader.GetCachedString(2402), string.Empty, string.Empty, string.Empty, string.Empty);
            yield return new WaitForSeconds(1f);
            matchPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Panels show at y = -71 and hide at y = -400, over 0.8 seconds when animated and at once
    /// otherwise; only showing a panel updates currentPanel.
    /// </summary>
    private void SlidePanel(GameObject panel, bool show, bool animate)
    {
        if (animate)
        {
            if (show)
            {
                currentPanel = panel;
                DOTween.To(() => panel.GetComponent<RectTransform>().anchoredPosition,
                    x => panel.GetComponent<RectTransform>().anchoredPosition = x,
                    new Vector2(0f, -71f), 0.8f);
            }
            else
            {
                DOTween.To(() => panel.GetComponent<RectTransform>().anchoredPosition,
                    x => panel.GetComponent<RectTransform>().anchoredPosition = x,
                    new Vector2(0f, -400f), 0.8f);
            }
        }
        else
        {
            if (show)
            {
                currentPanel = panel;
                panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -71f);
            }
            else
            {
                panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -400f);
            }
        }
    }

    /// <summary>
    /// Detaches the handlers added in Start so the socket no longer calls into this component after
    /// it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        socket.mpOnMessage.RemoveListener(OnMessage);
        socket.mpOnOnline.RemoveListener(OnOnline);
        socket.mpOnChat.RemoveListener(OnChat);
        socket.mpOnRoom.RemoveListener(OnRoom);
    }

    /// <summary>
    /// Maps 0 to 100 onto a 160 wide bar: width = percent * 1.6 and x = (width - 160) / 2, so 40
    /// gives width 64 at x = -48.
    /// </summary>
    private void SetProgress(float percent)
    {
        if (GameObject.Find(ResourceLoader.GetCachedString(3068)) != null)
        {
            GameObject.Find(ResourceLoader.GetCachedString(3063)).GetComponent<RectTransform>().anchoredPosition = new Vector2((percent * 160f / 100f - 160f) / 2f, 0f);
            GameObject.Find(ResourceLoader.GetCachedString(3063)).GetComponent<RectTransform>().sizeDelta = new Vector2(percent * 160f / 100f, 18f);
        }
        // Past 99 percent the readiness event is sent and roomState becomes 3; the state check
        // sends it at most once until UpdateRoster resets the round.
        if (percent > 99f && roomState != 3)
        {
            roomState = 3;
            socket.SendEvent(ResourceLoader.GetCachedString(20503), ResourceLoader.GetCachedString(32682), string.Empty, string.Empty, string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Used after a failed download stage: it leaves the server if connected, destroys the socket
    /// object, then clears every chat line under object 1928, each step half a second apart.
    /// </summary>
    private IEnumerator ResetRoutine()
    {
        if (isConnected)
        {
            socket.SendEvent(ResourceLoader.GetCachedString(20564), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }
        yield return new WaitForSeconds(0.5f);
        Destroy(GameObject.Find(ResourceLoader.GetCachedString(17512)));
        yield return new WaitForSeconds(0.5f);
        foreach (Transform child in GameObject.Find(ResourceLoader.GetCachedString(1928)).transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Copies the chosen row's settings into SaveData and PlayerPrefs and loads scene 17751; any
    /// malformed numeric cell makes the Parse calls throw before the load.
    /// </summary>
    private void StartSong()
    {
        // The component's current vertical position is stored in PlayerPrefs alongside the song
        // settings.
        PlayerPrefs.SetFloat(ResourceLoader.GetCachedString(22722), transform.position.y);
        SaveData.SetInt(ResourceLoader.GetCachedString(20179), int.Parse(musList.GetCell(songIndex, 5), numberFormat));
        // A remote song is stored as mode 3 with columns 9 to 16; a local song stores the mode
        // from column 7 instead.
        if (useRemoteSong)
        {
            SaveData.SetInt(ResourceLoader.GetCachedString(17520), 3);
            SaveData.SetString(ResourceLoader.GetCachedString(25682), musList.GetCell(songIndex, 9));
            SaveData.SetFloat(ResourceLoader.GetCachedString(25644), float.Parse(musList.GetCell(songIndex, 10), numberFormat));
            SaveData.SetInt(ResourceLoader.GetCachedString(25657), int.Parse(musList.GetCell(songIndex, 11), numberFormat));
            SaveData.SetFloat(ResourceLoader.GetCachedString(25651), float.Parse(musList.GetCell(songIndex, 12), numberFormat));
            SaveData.SetString(ResourceLoader.GetCachedString(25613), musList.GetCell(songIndex, 13));
            SaveData.SetFloat(ResourceLoader.GetCachedString(25606), float.Parse(musList.GetCell(songIndex, 14), numberFormat));
            SaveData.SetInt(ResourceLoader.GetCachedString(25618), int.Parse(musList.GetCell(songIndex, 15), numberFormat));
            SaveData.SetFloat(ResourceLoader.GetCachedString(25839), float.Parse(musList.GetCell(songIndex, 16), numberFormat));
        }
        else
        {
            SaveData.SetInt(ResourceLoader.GetCachedString(17520), int.Parse(musList.GetCell(songIndex, 7), numberFormat));
        }
        SaveData.SetInt(ResourceLoader.GetCachedString(19975), int.Parse(musList.GetCell(songIndex, 6), numberFormat));
        PlayerPrefs.SetString(ResourceLoader.GetCachedString(26430), musList.GetCell(songIndex, 4));
        clFade.BeginLoadLevel(ResourceLoader.GetCachedString(17751));
    }

    /// <summary>
    /// Finds the song's row, then either reports ready at once or checks for its downloaded files
    /// and starts DownloadRoutine or PrepareLocalSong.
    /// </summary>
    private IEnumerator PrepareSongRoutine(int songId, int mode)
    {
        stopDownloads = false;
        // Waits frame by frame until musList reports ready, since the row lookup below needs its
        // data.
        while (!listReady)
        {
            if (musList != null)
            {
                listReady = musList.CheckReady();
            }
            yield return null;
        }
        songIndex = 0;
        listReady = false;
        // The loop keeps going after a match, so the last matching row wins; with no match
        // songIndex stays 0.
        for (int i = 0; i < musList.GetRows(); i++)
        {
            if (songId.ToString() == musList.GetCell(i, 5))
            {
                songIndex = i;
            }
        }
        // Songs 1, 31, 53 and 10 need no download and report 100 percent at once.
        if (songId == 1 || songId == 31 || songId == 53 || songId == 10)
        {
            SetProgress(100f);
            yield break;
        }
        string fileId;
        if (mode == 1)
        {
            // Mode 1 is complete when the file keyed by HashKey of string 17664 plus the id
            // exists, the same key the last mode-1 download stage writes.
            fileId = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songId);
            if (!File.Exists(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + fileId + ResourceLoader.GetCachedString(16449)))
            {
                StartCoroutine(DownloadRoutine(songId, mode));
            }
            else
            {
                SetProgress(100f);
            }
            yield break;
        }
        if (mode != 2)
        {
            yield break;
        }
        // Mode 2 checks the key ending in string 17668, which the seventh and last mode-2 stage
        // writes, so an interrupted download is fetched again.
        fileId = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songId + ResourceLoader.GetCachedString(17668));
        if (!File.Exists(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + fileId + ResourceLoader.GetCachedString(16449)))
        {
            StartCoroutine(DownloadRoutine(songId, mode));
        }
        else
        {
            PrepareLocalSong(songId);
        }
    }

    /// <summary>
    /// Fetches the song's files stage by stage from serverUrl; each stage waits frame by frame,
    /// quits silently when stopDownloads is set, and on error starts ResetRoutine and stops.
    /// </summary>
    private IEnumerator DownloadRoutine(int songId, int mode)
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        WWW stage1 = new WWW(serverUrl + ResourceLoader.GetCachedString(30140) + songId + ResourceLoader.GetCachedString(30101));
        while (!stage1.isDone)
        {
            if (stopDownloads) yield break;
            yield return null;
        }
        if (!string.IsNullOrEmpty(stage1.error))
        {
            StartCoroutine(ResetRoutine());
            yield break;
        }
        string stage1Key = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songId + ResourceLoader.GetCachedString(17805));
        // Each stage is saved under persistentDataPath plus string 17691, named by HashKey of
        // string 17664, the id and a stage suffix, with extension 16449.
        File.WriteAllBytes(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + stage1Key + ResourceLoader.GetCachedString(16449), stage1.bytes);
        // The first three stages report 5, 10 and 15 percent in mode 1 and 20, 40 and 60 percent
        // in mode 2.
        SetProgress(mode == 1 ? 5f : 20f);

        WWW stage2 = new WWW(serverUrl + ResourceLoader.GetCachedString(30140) + songId + ResourceLoader.GetCachedString(29803));
        while (!stage2.isDone)
        {
            if (stopDownloads) yield break;
            yield return null;
        }
        if (!string.IsNullOrEmpty(stage2.error))
        {
            StartCoroutine(ResetRoutine());
            yield break;
        }
        string stage2Key = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songId + ResourceLoader.GetCachedString(18946));
        File.WriteAllBytes(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + stage2Key + ResourceLoader.GetCachedString(16449), stage2.bytes);
        SetProgress(mode == 1 ? 10f : 40f);

        WWW stage3 = new WWW(serverUrl + ResourceLoader.GetCachedString(30140) + songId + ResourceLoader.GetCachedString(29793));
        while (!stage3.isDone)
        {
            if (stopDownloads) yield break;
            yield return null;
        }
        if (!string.IsNullOrEmpty(stage3.error))
        {
            StartCoroutine(ResetRoutine());
            yield break;
        }
        string stage3Key = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songId + ResourceLoader.GetCachedString(18944));
        File.WriteAllBytes(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + stage3Key + ResourceLoader.GetCachedString(16449), stage3.bytes);
        SetProgress(mode == 1 ? 15f : 60f);

        if (mode == 1)
        {
            WWW stage4 = new WWW(serverUrl + ResourceLoader.GetCachedString(30140) + songId + ResourceLoader.GetCachedString(29799));
            while (!stage4.isDone)
            {
                // The large mode-1 file reports its own progress once past 15 percent, so a
                // progress of 0.5 shows 50 on the bar.
                if (stage4.progress > 0.15f)
                {
                    SetProgress(stage4.progress * 100f);
                }
                if (stopDownloads) yield break;
                yield return null;
            }
            if (!string.IsNullOrEmpty(stage4.error))
            {
                StartCoroutine(ResetRoutine());
                yield break;
            }
            SetProgress(100f);
            string stage4Key = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songId);
            File.WriteAllBytes(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + stage4Key + ResourceLoader.GetCachedString(16449), stage4.bytes);
        }
        else if (mode == 2)
        {
            WWW stage5 = new WWW(serverUrl + ResourceLoader.GetCachedString(30140) + songId + ResourceLoader.GetCachedString(29818));
            while (!stage5.isDone)
            {
                if (stopDownloads) yield break;
                yield return null;
            }
            if (!string.IsNullOrEmpty(stage5.error))
            {
                StartCoroutine(ResetRoutine());
                yield break;
            }
            string stage5Key = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songId + ResourceLoader.GetCachedString(29809));
            File.WriteAllBytes(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + stage5Key + ResourceLoader.GetCachedString(16449), stage5.bytes);
            SetProgress(75f);

            WWW stage6 = new WWW(serverUrl + ResourceLoader.GetCachedString(30140) + songId + ResourceLoader.GetCachedString(29813));
            while (!stage6.isDone)
            {
                if (stopDownloads) yield break;
                yield return null;
            }
            if (!string.IsNullOrEmpty(stage6.error))
            {
                StartCoroutine(ResetRoutine());
                yield break;
            }
            string stage6Key = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songId + ResourceLoader.GetCachedString(30547));
            File.WriteAllBytes(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + stage6Key + ResourceLoader.GetCachedString(16449), stage6.bytes);
            SetProgress(90f);

            WWW stage7 = new WWW(serverUrl + ResourceLoader.GetCachedString(30140) + songId + ResourceLoader.GetCachedString(29771));
            while (!stage7.isDone)
            {
                if (stopDownloads) yield break;
                yield return null;
            }
            if (!string.IsNullOrEmpty(stage7.error))
            {
                StartCoroutine(ResetRoutine());
                yield break;
            }
            string stage7Key = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songId + ResourceLoader.GetCachedString(17668));
            File.WriteAllBytes(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + stage7Key + ResourceLoader.GetCachedString(16449), stage7.bytes);
            SetProgress(95f);
            PrepareLocalSong(songId);
        }
    }

    /// <summary>
    /// Only rows whose column 7 equals string 20705 go on; for other rows it returns without
    /// raising the bar above its current value.
    /// </summary>
    private void PrepareLocalSong(int songId)
    {
        if (musList.GetCell(songIndex, 7) != ResourceLoader.GetCachedString(20705))
        {
            return;
        }
        // The folder name is columns 0 and 1 joined by string 17676, with string 26420 removed and
        // string 19201 replaced by 19203.
        string folder = musList.GetCell(songIndex, 0) + ResourceLoader.GetCachedString(17676) + musList.GetCell(songIndex, 1);
        folder = folder.Replace(ResourceLoader.GetCachedString(26420), string.Empty);
        folder = folder.Replace(ResourceLoader.GetCachedString(19201), ResourceLoader.GetCachedString(19203));
        // Without the storage permission the song is switched to remote mode 3 and reported ready
        // at once.
        storageGranted = PermissionGranterUnity.IsPermissionGranted(ResourceLoader.GetCachedString(16624));
        if (!storageGranted)
        {
            useRemoteSong = true;
            SaveData.SetInt(ResourceLoader.GetCachedString(17520), 3);
            SetProgress(100f);
            return;
        }
        // A missing folder, no matching file, or a missing settings file each fall back to remote
        // mode 3 only when column 9 is filled; otherwise it returns without reporting progress.
        if (!Directory.Exists(storagePath + ResourceLoader.GetCachedString(26422) + folder))
        {
            if (musList.GetCell(songIndex, 9) != string.Empty)
            {
                useRemoteSong = true;
                SaveData.SetInt(ResourceLoader.GetCachedString(17520), 3);
                SetProgress(100f);
            }
            return;
        }
        string[] files = Directory.GetFiles(storagePath + ResourceLoader.GetCachedString(26422) + folder + ResourceLoader.GetCachedString(19201), ResourceLoader.GetCachedString(26397));
        if (files.Length == 0)
        {
            if (musList.GetCell(songIndex, 9) != string.Empty)
            {
                useRemoteSong = true;
                SaveData.SetInt(ResourceLoader.GetCachedString(17520), 3);
                SetProgress(100f);
            }
            return;
        }
        // The first file found is the default name; a non-empty name in the settings file replaces
        // it.
        string fileName = Path.GetFileName(files[0]);
        if (!File.Exists(storagePath + ResourceLoader.GetCachedString(26422) + folder + ResourceLoader.GetCachedString(25901)))
        {
            if (musList.GetCell(songIndex, 9) != string.Empty)
            {
                useRemoteSong = true;
                SaveData.SetInt(ResourceLoader.GetCachedString(17520), 3);
                SetProgress(100f);
            }
            return;
        }
        string settings = File.ReadAllText(storagePath + ResourceLoader.GetCachedString(26422) + folder + ResourceLoader.GetCachedString(25901));
        // Settings are split into lines on the first character of string 25895 and each line into
        // parts on the first character of string 25877; keys 25879, 26090 and 26080 give start,
        // end and name.
        string[] lines = settings.Split(new char[] { ResourceLoader.GetCachedString(25895)[0] });
        float start = 0f;
        float end = 0f;
        string configuredName = string.Empty;
        for (int i = 0; i < lines.Length; i++)
        {
            string[] parts = lines[i].Split(new char[] { ResourceLoader.GetCachedString(25877)[0] });
            if (parts[0] == ResourceLoader.GetCachedString(25879))
            {
                start = float.Parse(parts[1], numberFormat);
            }
            if (parts[0] == ResourceLoader.GetCachedString(26090))
            {
                end = float.Parse(parts[1], numberFormat);
            }
            if (parts[0] == ResourceLoader.GetCachedString(26080))
            {
                configuredName = parts[1];
            }
        }
        if (configuredName != fileName && configuredName != string.Empty)
        {
            fileName = configuredName;
        }
        // Only after the settings are read are the song id, modes, file path, start and end saved,
        // followed by 100 percent.
        SaveData.SetInt(ResourceLoader.GetCachedString(20179), int.Parse(musList.GetCell(songIndex, 5), numberFormat));
        SaveData.SetInt(ResourceLoader.GetCachedString(17520), int.Parse(musList.GetCell(songIndex, 7), numberFormat));
        SaveData.SetInt(ResourceLoader.GetCachedString(19975), int.Parse(musList.GetCell(songIndex, 6), numberFormat));
        SaveData.SetString(ResourceLoader.GetCachedString(25907), folder + ResourceLoader.GetCachedString(19201) + fileName);
        SaveData.SetFloat(ResourceLoader.GetCachedString(19985), start);
        SaveData.SetFloat(ResourceLoader.GetCachedString(23677), end);
        PlayerPrefs.SetString(ResourceLoader.GetCachedString(26430), musList.GetCell(songIndex, 4));
        SetProgress(100f);
    }

    /// <summary>
    /// Handles two language codes, 17779 and 16666, setting the title sprite and eleven texts; any
    /// other code, including "PT", keeps the texts already in the scene.
    /// </summary>
    private void ApplyLanguage(string current)
    {
        if (current == ResourceLoader.GetCachedString(17779))
        {
            GameObject.Find(ResourceLoader.GetCachedString(3012)).GetComponent<Image>().sprite = mpTitES;
            GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(3034);
            GameObject.Find(ResourceLoader.GetCachedString(3028)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2976);
            GameObject.Find(ResourceLoader.GetCachedString(2982)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2953);
            GameObject.Find(ResourceLoader.GetCachedString(2958)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2974);
            GameObject.Find(ResourceLoader.GetCachedString(2967)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2673);
            GameObject.Find(ResourceLoader.GetCachedString(2625)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2641);
            GameObject.Find(ResourceLoader.GetCachedString(866)).GetComponent<Text>().text = ResourceLoader.GetCachedString(1539);
            GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(230);
            GameObject.Find(ResourceLoader.GetCachedString(2592)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2609);
            GameObject.Find(ResourceLoader.GetCachedString(2612)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2562);
            GameObject.Find(ResourceLoader.GetCachedString(2586)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2795);
        }
        else if (current == ResourceLoader.GetCachedString(16666))
        {
            GameObject.Find(ResourceLoader.GetCachedString(3012)).GetComponent<Image>().sprite = mpTitEN;
            GameObject.Find(ResourceLoader.GetCachedString(1003)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2811);
            GameObject.Find(ResourceLoader.GetCachedString(3028)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2760);
            GameObject.Find(ResourceLoader.GetCachedString(2982)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2766);
            GameObject.Find(ResourceLoader.GetCachedString(2958)).GetComponent<Text>().text = ResourceLoader.GetCachedString(20743);
            GameObject.Find(ResourceLoader.GetCachedString(2967)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2757);
            GameObject.Find(ResourceLoader.GetCachedString(2625)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2768);
            GameObject.Find(ResourceLoader.GetCachedString(866)).GetComponent<Text>().text = ResourceLoader.GetCachedString(1779);
            GameObject.Find(ResourceLoader.GetCachedString(233)).GetComponent<Text>().text = ResourceLoader.GetCachedString(202);
            GameObject.Find(ResourceLoader.GetCachedString(2592)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2734);
            GameObject.Find(ResourceLoader.GetCachedString(2612)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2725);
            GameObject.Find(ResourceLoader.GetCachedString(2586)).GetComponent<Text>().text = ResourceLoader.GetCachedString(2746);
        }
    }

    /// <summary>
    /// Play-now and back both leave the lobby through the same routine.
    /// </summary>
    private void OnPlayNowClicked()
    {
        StartCoroutine(LeaveLobbyRoutine());
    }

    private void OnBackClicked()
    {
        StartCoroutine(LeaveLobbyRoutine());
    }

    private void OnChatTabClicked()
    {
        ShowChat(true);
    }

    private void OnChoicesTabClicked()
    {
        ShowChoices();
    }

    private void OnAskPlayClicked()
    {
        AskToPlay();
    }

    /// <summary>
    /// Each choice button passes its fixed index into choices.
    /// </summary>
    private void OnChoice0Clicked()
    {
        SendChoice(0);
    }

    private void OnChoice1Clicked()
    {
        SendChoice(1);
    }

    private void OnChoice2Clicked()
    {
        SendChoice(2);
    }

    private void OnChoice3Clicked()
    {
        SendChoice(3);
    }

    private void OnChoice4Clicked()
    {
        SendChoice(4);
    }

    /// <summary>
    /// Ending the edit sends only non-empty text, so deselecting an empty field sends nothing.
    /// </summary>
    private void OnChatEndEdit(string text)
    {
        if (text.Length > 0)
        {
            SendChatMessage(chatInput.GetComponent<InputField>());
        }
    }

    /// <summary>
    /// The changed text argument is not used; OnChatInputChanged reads the field's current text
    /// directly.
    /// </summary>
    private void OnChatValueChanged(string text)
    {
        OnChatInputChanged(chatInput.GetComponent<InputField>());
    }
}
