/*
 * Drives a Facebook login/logout button on a menu screen. Awake starts the Facebook SDK. Update
 * waits until the SDK reports ready, or until a 10-second real-time deadline passes. It then picks
 * the logged-in or logged-out layout from the SDK login state, network reachability and the saved
 * "fbLogado" flag. Each frame it also reads and clears the flags raised by the FbController on the
 * same GameObject. Touches on the button's GUITexture start a login or a logout. Login shows a
 * loading panel guarded by a 20-second countdown.
 */
using UnityEngine;
using System.Collections;
using Facebook.Unity;
using System.Collections.Generic;

public class BotaoFB : MonoBehaviour {

	public string nome;
	public string nomeEN;
	public string nomeES;
	public GUIText nomeBotao;

	/// <summary>
	/// True while the touch last examined in the touch loop lies over the button. Together with
	/// ativo, it cancels a press when the finger slides off.
	/// </summary>
	bool tocando;

	/// <summary>
	/// Set when a touch begins on the button. A touch that ends on the button triggers login or
	/// logout only while this is set.
	/// </summary>
	bool ativo;

	/// <summary>
	/// While set, touch input is ignored. Update clears it once real time passes clicadoTime.
	/// </summary>
	bool clicado;

	Animator anim;

	public GameObject audioSrc;

	/// <summary>
	/// Mirrors the last argument given to fbPosBotoes. It selects the layout, whether a tap logs in
	/// or out, and when the button accepts touches.
	/// </summary>
	bool logado;

	/// <summary>
	/// True while the button is being shown for an open config panel in the logged-in state.
	/// </summary>
	bool configStatus;

	float clicadoTime;

	// facebook
	string texto;

	private bool fbInicializado;

	/// <summary>
	/// Real-time deadline for SDK initialization. Past it, Update stops waiting and falls back to
	/// the saved "fbLogado" flag.
	/// </summary>
	private float fbIniciaTmp;

	private bool fbLoginInicia;

	/// <summary>
	/// Countdown in seconds, reset to 20 by fbLoginCarregando(true) and decremented in Update while
	/// fbLoginInicia is set.
	/// </summary>
	private float fbLoginIniciaTmp;

	/// <summary>
	/// Fetched in Start. Update reads its flags every frame, so it relies on Start having run
	/// first.
	/// </summary>
	private FbController clFbController;




	void Awake ()
	{
		if (!FB.IsInitialized) {
			// Initialize the Facebook SDK
			FB.Init (OnInitComplete, OnHideUnity);
		}
		else {
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}
	}
	
	/// <summary>
	/// The loading panel and its timeout are started before the controller is asked to log in.
	/// </summary>
	void CallFBLogin ()
	{
		fbLoginCarregando(true);
		clFbController.CallFBLogin();	
	}

	/// <summary>
	/// Callback passed to FB.Init. If init fails, only a log line is written, and Update's
	/// 10-second deadline handles the fallback.
	/// </summary>
	private void OnInitComplete(){
		if (FB.IsInitialized)
		{
			// Signal an app activation App Event
			FB.ActivateApp();
		}
		else
		{
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

	private void OnHideUnity(bool isGameShown)
	{
	}


	// Use this for initialization
	void Start () {
		// facebook

		clFbController = GetComponent<FbController>();
		// For example, if Start runs at 2.5 s of real time, Update gives up waiting for the SDK
		// after 12.5 s.
		fbIniciaTmp = Time.realtimeSinceStartup + 10.0f;

		nomeBotao.text = nome;

		// The stored language value chooses the label. Any value other than the two compared ones
		// keeps the default `nome`.
		if(PlayerPrefs.GetString(ResourceLoader.GetCachedString(16874)) == ResourceLoader.GetCachedString(17779))
		{
			nomeBotao.text = nomeES;
		}
		else if(PlayerPrefs.GetString(ResourceLoader.GetCachedString(16874)) == ResourceLoader.GetCachedString(16666))
		{
			nomeBotao.text = nomeEN;
		}
		
		anim = GetComponent<Animator>();
		tocando = false;
		ativo = false;
		clicado = false;
		// The button starts hidden. Update later reveals it through animaBotoes or fbPosBotoes
		// once the login state is known.
		anim.Play("botaoSai");
	}

	void CallFBLogout()
	{
		// The saved flag is cleared first, so a later offline start is not treated as logged in.
		SaveData.SetString("fbLogado","false");
		
		FB.LogOut();

		fbPosBotoes(false);
	}

	/// <summary>
	/// Switches the shared "botoes" group and this button between two layouts. In the logged-in
	/// layout the button sits at x = 100 and is hidden; the config panel branch in Update moves it
	/// back to x 0.63.
	/// </summary>
	void fbPosBotoes(bool condition)
	{
		logado = condition;
	
		if(condition)
		{
			
			GameObject.Find("botoes").transform.position = new Vector3(0.015f,0.0f,0.0f);
			GameObject.Find("botoes").transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			transform.localPosition = new Vector3(100.0f, 0.15f, 1.1f);
			GameObject.Find("botaoFB/nomeBotao").transform.localPosition = new Vector3(0.108f, 0.29f, 1.11f);			
			GameObject.Find("botaoFB/nomeBotao").GetComponent<GUIText>().text = "Logout";
			GameObject.Find("botaoFB/logoFB").transform.localPosition = new Vector3(-0.35f, 0.01f, 1.11f);
			anim.Play("botaoSai");

		}
		else
		{
		
			GameObject.Find("botoes").transform.position = new Vector3(-0.06f,0.06f,0.0f);
			GameObject.Find("botoes").transform.localScale = new Vector3(0.85f,0.85f,1.0f);
			transform.localPosition = new Vector3(0.63f, 0.22f, 0.6f);
			GameObject.Find("botaoFB/nomeBotao").transform.localPosition = new Vector3(0.108f, 0.29f, 0.61f);
		
			// Only the one compared language value gets "Connect"; every other value gets
			// "Conectar".
			if(PlayerPrefs.GetString(ResourceLoader.GetCachedString(16874)) == ResourceLoader.GetCachedString(16666)) GameObject.Find("botaoFB/nomeBotao").GetComponent<GUIText>().text = "Connect";
			else GameObject.Find("botaoFB/nomeBotao").GetComponent<GUIText>().text = "Conectar";

			GameObject.Find("botaoFB/logoFB").transform.localPosition = new Vector3(-0.35f, 0.01f, 0.61f);
		}
	}
	
	// Update is called once per frame
	void Update () {

		// facebook /////////
		if(!fbInicializado)
		{	
			if(FB.IsInitialized)
			{
				// Latching this flag makes the whole startup block run only once.
				fbInicializado = true;

				if(!FB.IsLoggedIn) // ela nao está logada
				{
					// The SDK is not logged in, but the saved flag says it was. The logged-in
					// layout is shown with cached friends.
					if(SaveData.GetString("fbLogado") == "true")
					{
						fbPosBotoes(true);
						animaBotoes(false);
						GameStatus.LoadFriendsCache(); 
					}
					else
					{
						// The "logaIni" preference triggers one automatic login. It is reset to
						// "false" first, so the automatic login happens only once.
						if(PlayerPrefs.GetString("logaIni") =="true")
						{
							PlayerPrefs.SetString("logaIni","false");
							fbLoginCarregando(true);
							clFbController.CallFBLogin();	
						}
						else
						{
							animaBotoes(true);
						}
					}
				}
				else // ela está logada
				{

					// se está conectada e logada quando o aplicativo abre
					if(Application.internetReachability != NetworkReachability.NotReachable)
			        {
			        	// In the first 30 s of real time after launch, buttons are not laid out
			        	// here. Instead the profile is requested after a 1-second wait. Later than
			        	// that, the logged-in layout is shown directly.
			        	if(Time.realtimeSinceStartup < 30.0f)
			        	{
	        				StartCoroutine(jogDataWaiter());
			        	}
			        	else
			        	{
							fbPosBotoes(true);
							animaBotoes(false);
			        	}
			        }
			        else // se está offline e logada
			        {
						if(SaveData.GetString("fbLogado") == "true") 
						{
							fbPosBotoes(true);
							animaBotoes(false);
							GameStatus.LoadFriendsCache(); 
						}
						else
						{
							animaBotoes(true);
						}
        			}

				}
			}
			else // se não conseguiu inicialziar tem que voltar o botao para o normal, com botao de "login" e botoes de config normal
			{

				// The SDK never became ready before the deadline. Startup is marked done and the
				// saved flag decides the layout.
				if (Time.realtimeSinceStartup > fbIniciaTmp) 
				{
					fbInicializado = true;

					if(SaveData.GetString("fbLogado") == "true")
					{
						fbPosBotoes(true);
						animaBotoes(false);
						GameStatus.LoadFriendsCache(); 
					}
					else
					{
						animaBotoes(true);
					}	
				}
			}	
		}

		if(fbLoginInicia)
		{
			// The login got no answer within the countdown. For example, at 60 fps about 0.0167 is
			// subtracted per frame, so the panel closes about 20 s after it opened.
			if(fbLoginIniciaTmp < 0.0f)
			{
				fbLoginCarregando(false);
				
				fbPosBotoes(false);
				fbLoginInicia = false;
			}
			else
			{
				fbLoginIniciaTmp -= Time.deltaTime;
			}
		}

		// Login error: the loading panel closes and the logged-out layout returns.
		if(clFbController.deuErroLogin)
		{
			clFbController.deuErroLogin = false;
			fbLoginCarregando(false);
			fbPosBotoes(false);
		}

		// Same as above, but the error dialog is also shown.
		if(clFbController.deuErroLoginD)
		{
			clFbController.deuErroLoginD = false;
			msgErro();
			fbLoginCarregando(false);
			fbPosBotoes(false);
		}

		// General error: a full logout runs, which also clears the saved flag.
		if (clFbController.deuErro) 
		{
			Debug.Log("UNITYGF // Facebook: deuErro");
		    clFbController.deuErro = false;
		    fbLoginCarregando(false);
		    
		    CallFBLogout();
		}

		if (clFbController.logCorreto) 
		{
		    // The flag is cleared before the coroutine starts, so each signal runs exactly one
		    // confirmation sequence.
		    clFbController.logCorreto = false;
		    
		    StartCoroutine(fbLogCorreto());
		}

		if(logado)
		{
			// While logged in, the label is forced back to "Logout" every frame, overwriting any
			// other text.
			if(GameObject.Find("botaoFB/nomeBotao").GetComponent<GUIText>().text != "Logout") 
			{
				GameObject.Find("botaoFB/nomeBotao").GetComponent<GUIText>().text = "Logout";
			}
		}


		// When config opens while logged in, the button is shown at depth 1.1. When config closes
		// while logged out, only the position is reset and configStatus stays true.
		if(!configStatus && Inicio.IsConfigOpen && logado)
		{
			configStatus = true;
			anim.Play("botaoShow");
			transform.localPosition = new Vector3(0.63f, 0.22f, 1.1f);
		}
		else if(configStatus && !Inicio.IsConfigOpen)
		{
			if(!logado)
			{
				transform.localPosition = new Vector3(0.63f, 0.22f, 0.6f);
			}
			else
			{
				configStatus = false;
				anim.Play("botaoSai");
			}
		}

		if(clicado && Time.realtimeSinceStartup > clicadoTime)
		{
			clicado = false;
		}
		
		if(!Inicio.IsExitPromptOpen)
		{
			// Touches count only on the main screen while logged out (login), or in the open
			// config panel while logged in (logout).
			if((!Inicio.IsConfigOpen && !logado) || (Inicio.IsConfigOpen && logado))
			{	
				if(!clicado)
				{
					
					// tocando ends up reflecting the last touch examined, so with several touches
					// the last one decides whether a press is cancelled.
					for(int i = 0; i < Input.touchCount; i++)
			    	{
				        Touch touch = Input.GetTouch(i);
						if(GetComponent<GUITexture>().HitTest(touch.position))
						{
							tocando = true;
							if(touch.phase == TouchPhase.Began)
							{
								anim.Play("botaoAu");
								ativo = true;
								audioSrc.GetComponent<AudioSource>().Play();
							}
							if(touch.phase == TouchPhase.Ended)
							{	if(ativo)
								{
									clicado = true;
									
									if(!logado)
									{
										CallFBLogin();
									}
									else
									{
										anim.Play("botaoDi");
										CallFBLogout();
									}
								}
								ativo = false;						
							}
						}
						else
						{
							tocando = false;
						}
			        }
			        // The finger moved off the button after pressing it. The press animation is
			        // undone and no action fires.
			        if((!tocando) && (ativo))
					{
						anim.Play("botaoDi");
						ativo = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows the other menu buttons and hides the loading panel. This button is shown only when
	/// mostraFb is true.
	/// </summary>
	void animaBotoes(bool mostraFb)
	{
		if(mostraFb) anim.Play("botaoShow");
		GameObject.Find("botao").GetComponent<Animator>().Play("botaoShow");
		GameObject.Find("gotoConfig").GetComponent<Animator>().Play("botaoShow");
		GameObject.Find("carregando").GetComponent<Animator>().Play("configSai");

	}

	/// <summary>
	/// Reuses the exit prompt as a one-button error dialog. ExitAction is set to 2, "sairSim" is
	/// moved to x = 100, and "sairNao" is relabelled "OK".
	/// </summary>
	void msgErro()
	{
		Inicio.IsExitPromptOpen = true;
		Inicio.ExitAction = 2;

		GameObject.Find("sairNao/nomeBotao").GetComponent<GUIText>().text = "OK";
		GameObject.Find("sair").transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		GameObject.Find("sairSim").transform.localPosition = new Vector3(100.0f, 0.4f, 1.1f);
		GameObject.Find("sairNao").transform.localPosition = new Vector3(0.72f, 0.4f, 1.1f);

		string msg = "Não foi possível conectar sua conta!\n Verifique sua internet e tente novamente.";
		// The message starts in Portuguese and is replaced when the language matches one of the
		// two cached values.
		if(Inicio.Language == ResourceLoader.GetCachedString(17779)) msg = "No se puede conectar su cuenta!\nVerifique su Internet e intente de nuevo.";
		if(Inicio.Language == ResourceLoader.GetCachedString(16666)) msg = "Cannot connect your account!\nCheck your internet and try again.";
		GameObject.Find("sairMsg").GetComponent<GUIText>().text = msg;

		GameObject.Find("sairFundo").GetComponent<Animator>().Play("pauseEsc");

		GameObject.Find("sairSim").GetComponent<Animator>().Play("botaoShow");
		GameObject.Find("sairNao").GetComponent<Animator>().Play("botaoShow");
		GameObject.Find("sairMsg").GetComponent<Animator>().Play("sairShow");

	}

	/// <summary>
	/// Waits 1 s, then asks the controller for the user profile.
	/// </summary>
	private IEnumerator jogDataWaiter() 
	{
		yield return new WaitForSeconds (1f);
		clFbController.RequestUserProfile();
	}

	/// <summary>
	/// Sequence: hide the panel, then after 0.5 s show it with "connected" text. After 2 s more,
	/// restore the menu and lay out from FB.IsLoggedIn. After another 0.5 s, reset the loading
	/// text. Clearing fbLoginInicia first stops the 20-second timeout from firing mid-sequence.
	/// </summary>
	private IEnumerator fbLogCorreto() 
	{

		fbLoginInicia = false;

		GameObject.Find("carregando").GetComponent<Animator>().Play("configSai");
        yield return new WaitForSeconds(0.5f); 
        GameObject.Find("carregando").GetComponent<Animator>().Play("configShow");
		
		// If the language matches none of the three, texto keeps whatever it held before.
		if(Inicio.Language == "PT") 
		{
			texto = "Conectado ao Facebook!";
		}
		else if(Inicio.Language == ResourceLoader.GetCachedString(17779)) 
		{
			texto = "Conectado a Facebook!";
		}
		else if(Inicio.Language == ResourceLoader.GetCachedString(16666)) 
		{
			texto = "Connected to Facebook!";
		}
		
		GameObject.Find("carregandoTxt").GetComponent<GUIText>().text = texto;

		yield return new WaitForSeconds(2f);

		GameObject.Find("botao").GetComponent<Animator>().Play("botaoShow");
		GameObject.Find("carregando").GetComponent<Animator>().Play("configSai");
		GameObject.Find("gotoConfig").GetComponent<Animator>().Play("botaoShow");

		fbPosBotoes(FB.IsLoggedIn);

		yield return new WaitForSeconds(0.5f);

		
		if(Inicio.Language == "PT") 
		{
			texto = "Carregando...";
		}
		else if(Inicio.Language == ResourceLoader.GetCachedString(17779)) 
		{
			texto = "Cargando...";
		}
		else if(Inicio.Language == ResourceLoader.GetCachedString(16666)) 
		{
			texto = "Loading...";
		}
		
		GameObject.Find("carregandoTxt").GetComponent<GUIText>().text = texto;
	}

	/// <summary>
	/// true shows the loading panel, hides the menu buttons and arms the 20-second timeout. false
	/// reverses the visuals but leaves the timeout flag unchanged.
	/// </summary>
	void fbLoginCarregando(bool modo)
	{

		if(modo) // true
		{
			fbLoginInicia = true;
			fbLoginIniciaTmp = 20.0f;
			
			anim.Play("botaoSai");
			GameObject.Find("botao").GetComponent<Animator>().Play("botaoSai");
			GameObject.Find("carregando").GetComponent<Animator>().Play("configShow");
			GameObject.Find("gotoConfig").GetComponent<Animator>().Play("botaoSai");
		}
		else
		{
			anim.Play("botaoShow");
			GameObject.Find("botao").GetComponent<Animator>().Play("botaoShow");
			GameObject.Find("carregando").GetComponent<Animator>().Play("configSai");
			GameObject.Find("gotoConfig").GetComponent<Animator>().Play("botaoShow");
		}
	}
}
