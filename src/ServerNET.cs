/*
 * Keeps one Socket.IO connection across scene loads and relays its incoming events to serializable
 * UnityEvents that other components subscribe to. Start creates the manager once, registers
 * handlers and opens the connection, and on connect the component emits an identifying event built
 * from saved values and a hashed token. Incoming events call MarkActivity, whose timestamp the
 * heartbeat in Update compares with real time to send status pings and, after repeated unanswered
 * pings, report offline. SendEvent maps command strings to emitted event names and payload
 * formats.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;

/// <summary>
/// Serializable UnityEvent subclasses, so each can be exposed in the Inspector; mpMessage carries a
/// payload and a text message, the others one value.
/// </summary>
[System.Serializable]
public class mpMessage : UnityEvent<System.Object,string>{}
[System.Serializable]
public class mpOnline : UnityEvent<bool>{}
[System.Serializable]
public class mpChat : UnityEvent<System.Object>{}
[System.Serializable]
public class mpRoom : UnityEvent<System.Object>{}
[System.Serializable]
public class mpPlay : UnityEvent<string>{}
[System.Serializable]
public class mpPlayed : UnityEvent<string>{}
[System.Serializable]
public class mpMessageFS : UnityEvent<string>{}

public class MpSocket : MonoBehaviour
{
    /// <summary>
    /// Initialized inline so the handlers can call Invoke without null checks.
    /// </summary>
    public mpMessage mpOnMessage = new mpMessage();
    public mpOnline mpOnOnline = new mpOnline();
    public mpChat mpOnChat = new mpChat();
    public mpRoom mpOnRoom = new mpRoom();
    public mpPlay mpOnPlay = new mpPlay();
    public mpPlayed mpOnPlayed = new mpPlayed();
    public mpMessageFS mpOnMessageFS = new mpMessageFS();

    /// <summary>
    /// Changed only by SendEvent for one command, taking that call's data argument.
    /// </summary>
    public string roomName=string.Empty;
    private Socket socket;
    private int playerId = 0;
    private string uid = "";
    private string playerName = "";
    private string token = "";
    private string appId = "";
    /// <summary>
    /// awaitingStatus, timeLast, timeNow, timeNext and unansweredPings form the heartbeat state
    /// shared by CheckHeartbeat and MarkActivity, and heartbeatActive gates the check.
    /// </summary>
    private bool awaitingStatus = false;
    private float timeLast;
    private bool heartbeatActive = false;
    private float timeNow = 0.0f;
    private float timeNext = 0.0f;
    private int unansweredPings = 0;
    /// <summary>
    /// Guards _Initialize so a second call creates no second manager or duplicate handlers.
    /// </summary>
    private bool didInitialize;

    void Awake()
    {
        // Keeps the connection and its subscriptions alive when scenes change.
        DontDestroyOnLoad(transform.gameObject);
    }
    void Start(){
        
       _Initialize();
        
    }
    void _Initialize()
    {
        if(didInitialize == false){

        SocketOptions options = new SocketOptions();
        // Connect not immediately
        options.AutoConnect = false;

        // With reconnection off, a dropped connection is only reported offline, and nothing in
        // this class opens it again.
        options.Reconnection=false;
        SocketManager manager = new SocketManager(new System.Uri(ResourceLoader.GetCachedString(32098)),options);

        // Delegates to catch events
        socket = manager.Socket;
            
            socket.On(SocketIOEventTypes.Connect, onConnected);
            
            socket.On(SocketIOEventTypes.Disconnect, new SocketIOCallback(onDisconnected));
            socket.On(ResourceLoader.GetCachedString(32044), new SocketIOCallback(onMessage));
            socket.On(ResourceLoader.GetCachedString(32036), new SocketIOCallback(onStatus));
            socket.On(ResourceLoader.GetCachedString(32061), new SocketIOCallback(onRoom));
            socket.On(ResourceLoader.GetCachedString(32048), new SocketIOCallback(onChat));
            socket.On(ResourceLoader.GetCachedString(19945), new SocketIOCallback(onPlay));
            socket.On(ResourceLoader.GetCachedString(22113), new SocketIOCallback(onPlayed));
            socket.On(ResourceLoader.GetCachedString(32055), new SocketIOCallback(onMessageFS));
            socket.On(SocketIOEventTypes.Error, new SocketIOCallback(OnError));


            // Handlers are registered before Open so no early event goes unhandled.
            manager.Open();

            playerId = SaveData.GetInt(ResourceLoader.GetCachedString(19451));
            uid = SaveData.GetString(ResourceLoader.GetCachedString(17537));
            playerName = SaveData.GetString(ResourceLoader.GetCachedString(19224));
            this.appId = ResourceLoader.GetCachedString(20705);

            // Lowercased hash of the app id and saved id between two cached strings, sent on
            // connect and with room commands.
            token = SaveData.HashKey(string.Concat(new object[]{ResourceLoader.GetCachedString(32001), this.appId, playerId, ResourceLoader.GetCachedString(32002)})).ToLower();

            didInitialize = true;
        }
           

        }
    
/// <summary>
/// Resets activity, starts the heartbeat, reports online and at once identifies with the saved
/// name, uid, id, token and app id.
/// </summary>
void onConnected(Socket socketVar,Packet packet, params object[] args)
    {
        MarkActivity();
        heartbeatActive=true;
        mpOnMessage.Invoke(string.Empty,ResourceLoader.GetCachedString(32007));
        mpOnOnline.Invoke(true);
            this.SendEvent(ResourceLoader.GetCachedString(32017), playerName, uid, playerId.ToString(), token, this.appId);
    }
    void onDisconnected(Socket socketVar, Packet packet, params object[] args)
    {
       mpOnOnline.Invoke(false);
    }
	
	
    void OnError(Socket socketVar, Packet packet, params object[] args)
    {
        mpOnMessage.Invoke(string.Empty,ResourceLoader.GetCachedString(20515));
        // Reads args[0], so it expects at least one argument.
        Debug.Log(string.Format(ResourceLoader.GetCachedString(32233), args[0].ToString()));
        mpOnOnline.Invoke(false);
    }
    void onMessage(Socket socketVar, Packet packet, params object[] args)
    {
        MarkActivity();
        mpOnMessage.Invoke(args[0],string.Empty);
    }
	/// <summary>
	/// Runs at most every 2.5 s of real time; with no ping pending and over 5 s since the last
	/// activity it counts a ping, emits it and reports online, and the next tick clears the pending
	/// flag, so pings go out about every 5 s.
	/// </summary>
	void CheckHeartbeat(){
    if(heartbeatActive){
     timeNow= Time.realtimeSinceStartup;
     if(timeNow > timeNext){
     timeNext = timeNow + 2.5f;
     if(!awaitingStatus){
		if(timeNow>timeLast+5){
		unansweredPings++;
		socket.Emit(ResourceLoader.GetCachedString(32036), new object[]{ResourceLoader.GetCachedString(19206)});
		awaitingStatus=true;
        mpOnOnline.Invoke(true);
		}
		return;
        }
		// Outside one named scene, more than two unanswered pings end the heartbeat: with silence
		// from t=0, pings near 5, 10 and 15 s raise the count to 3, so the tick near 17.5 s emits
		// a message and reports offline.
		if(Application.loadedLevelName!=ResourceLoader.GetCachedString(17751) && unansweredPings>2){
        //Offline
        socket.Emit(ResourceLoader.GetCachedString(32044), new object[]{ResourceLoader.GetCachedString(32231)});
     heartbeatActive=false;
        mpOnOnline.Invoke(false);
        }
    awaitingStatus=false;
}
    }
	}
    /// <summary>
    /// Called by every incoming handler except disconnect and error, so any server traffic resets
    /// the idle timer and the unanswered count.
    /// </summary>
    void MarkActivity(){
    timeLast=Time.realtimeSinceStartup;
			unansweredPings=0;
		}
    // Update is called once per frame
    void Update()
    {
       CheckHeartbeat();
    }
    void onStatus(Socket socket, Packet packet, params object[] args)
    {
        MarkActivity();
    }
    void onRoom(Socket socket, Packet packet, params object[] args)
    {
        MarkActivity();
        mpOnRoom.Invoke(args[0]);
    }
    void onChat(Socket socket, Packet packet, params object[] args)
    {
        MarkActivity();
        // Chat is forwarded only when its text contains a cached marker; other chat still counts
        // as activity.
        if(args[0].ToString().IndexOf(ResourceLoader.GetCachedString(20489)) != -1){
            mpOnChat.Invoke(args[0]);
        }

    }
    void onPlay(Socket socket, Packet packet, params object[] args)
    {
        MarkActivity();
        mpOnPlay.Invoke(args[0].ToString());
    }
	void onPlayed(Socket socket, Packet packet, params object[] args)
    {
        MarkActivity();
        mpOnPlayed.Invoke(args[0].ToString());
    }
	void onMessageFS(Socket socket, Packet packet, params object[] args)
    {
		// Listeners are notified before activity is marked, unlike the other handlers.
		mpOnMessageFS.Invoke(args[0].ToString());
		
       MarkActivity();
    }
    /// <summary>
    /// Each command is tested on its own, so one call may emit more than one event; arguments are
    /// joined into the payload strings as-is, score and appid are used only by some commands, and
    /// an unmatched command emits nothing.
    /// </summary>
    public void SendEvent(string cmd, string data, string uid, string score, string token, string appid)
    {

        if (cmd == ResourceLoader.GetCachedString(32203) || cmd == ResourceLoader.GetCachedString(32192) || cmd == ResourceLoader.GetCachedString(32217) || cmd == ResourceLoader.GetCachedString(32222) || cmd == ResourceLoader.GetCachedString(32215) || cmd == ResourceLoader.GetCachedString(22392))
        {
            socket.Emit(ResourceLoader.GetCachedString(32061), new object[] {ResourceLoader.GetCachedString(32172)+cmd+ResourceLoader.GetCachedString(32164)+data+ResourceLoader.GetCachedString(32180)+uid+ResourceLoader.GetCachedString(32140)+score+ResourceLoader.GetCachedString(32132)+token+ResourceLoader.GetCachedString(32156)});
        }
        if (cmd == ResourceLoader.GetCachedString(22392))
        {
            roomName = data;
        }
        if (cmd == ResourceLoader.GetCachedString(32144))
        {
            socket.Emit(ResourceLoader.GetCachedString(32048), new object[]{data});
        }
        if (cmd == ResourceLoader.GetCachedString(32017))
        {
            socket.Emit(ResourceLoader.GetCachedString(32044), new object[] {ResourceLoader.GetCachedString(32172)+cmd+ResourceLoader.GetCachedString(31848)+data+ResourceLoader.GetCachedString(31869)+uid+ResourceLoader.GetCachedString(31816)+score+ResourceLoader.GetCachedString(31813)+token+ResourceLoader.GetCachedString(31824)+appid+ResourceLoader.GetCachedString(32156)});
        }
        if (cmd == ResourceLoader.GetCachedString(20503))
        {
            socket.Emit(ResourceLoader.GetCachedString(32044), new object[] {ResourceLoader.GetCachedString(32172)+cmd+ResourceLoader.GetCachedString(31789)+data+ResourceLoader.GetCachedString(31782)+uid+ResourceLoader.GetCachedString(31792)});
        }
			if (cmd == ResourceLoader.GetCachedString(19945)) {
				socket.Emit(ResourceLoader.GetCachedString(19945), new object[]{data});
			}
			if (cmd == ResourceLoader.GetCachedString(22113)) {
				socket.Emit(ResourceLoader.GetCachedString(22113), new object[]{ResourceLoader.GetCachedString(31797)+data+ResourceLoader.GetCachedString(31756)+uid+ResourceLoader.GetCachedString(31751)+score+ResourceLoader.GetCachedString(31792)});
			}
        if (cmd == ResourceLoader.GetCachedString(20564))
        {
            // Sends the same fixed message that CheckHeartbeat emits before going offline.
            socket.Emit(ResourceLoader.GetCachedString(32044), new object[]{ResourceLoader.GetCachedString(32231)});
        }


    }



    
}
