/*
 * Embeds a web page video player in a web view and exposes it to the game as a media player. Start
 * sizes the view from ScreenSettings, registers a callback that turns each string from the page
 * into state, and loads the player page through LoadUrl. That state covers position, buffer,
 * duration, ready, error and pause flags. Public methods send script to the page or read back this
 * state, so they need Start to have created the view first. After the first http page load, the
 * page is reloaded once and the video script is sent again.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class ytPlayer : MonoBehaviour
{
		private WebViewObject webViewObject;
		private bool playerReady = false;
		private float currentPos;
		/// <summary>
		/// Stays at 1000 until a duration message arrives.
		/// </summary>
		private float dur = 1000f;
		
		private string ytUrl = GameInfo.Http + "services/ytPlayer/player.html";
		private string baseUrl = GameInfo.Http + "services/ytPlayer/";
		/// <summary>
		/// Script built by LoadVideo and resent by the delayed routines; it is empty until
		/// LoadVideo runs.
		/// </summary>
		private string ytFunction = "";
		public bool pauseForcado = false;
		
		private string currentUrl = "";
		
		private bool playWithTouch=false;
		
		//Configuracoes Player
		NumberFormatInfo provider = CultureInfo.InvariantCulture.NumberFormat;
		public bool songLoaded;
		public float sLoad = 0;
		private string videoId = string.Empty;
		public float buffer = 0;
		public bool errorVideo;
		public bool reserva = false;
		private bool baseUrlLoaded = false;
		private bool playerReloaded = false;
		
		public bool enableWKWebView = false;
		
		/// <summary>
		/// Counts isPlay messages that arrive while playWithTouch is false; the second such message
		/// raises pauseForcado and restarts the count.
		/// </summary>
		private int unPaused = 0;
		
		private float screenWidth;//x margin = screenWidth - videoWidth
		private float videoWidth;
		private float screenHeight;//y margin = screenHeight - videoHeight
		private float videoHeight;
		private float dpi;


		//___________________________________ Funcoes Iniciais _____________________________________//

		IEnumerator Start ()
		{
			if (PlayerPrefs.GetString("partTwo") == "true") {
				enableWKWebView = true;
			}
			
			Debug.Log("enableWKWebView "+enableWKWebView);
			
			{

				screenWidth = ScreenSettings.width;
				videoWidth = ScreenSettings.ytWidth;
				screenHeight = ScreenSettings.height;
				videoHeight = ScreenSettings.ytHeight;
				dpi = ScreenSettings.dpi;
				// Rescales each size by Screen.dpi / ScreenSettings.dpi, e.g. 1000 set at 160 dpi
				// on a 320 dpi screen becomes 2000.
				if (ScreenSettings.fixedDpi)
				{
					screenWidth = screenWidth * 100.0f / (ScreenSettings.dpi * 100.0f / Screen.dpi);
					videoWidth = videoWidth * 100.0f / (ScreenSettings.dpi * 100.0f / Screen.dpi);
					screenHeight = screenHeight * 100.0f / (ScreenSettings.dpi * 100.0f / Screen.dpi);
					videoHeight = videoHeight * 100.0f / (ScreenSettings.dpi * 100.0f / Screen.dpi);
				}
				webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
				webViewObject.Init((msg) =>
				{
						// A bare number is the play position. When parsing fails, TryParse writes
						// 0 to currentPos, so other messages leave it at 0 unless the pair branch
						// sets it.
						if(float.TryParse(msg,NumberStyles.Float,provider,out currentPos)){
						}else{
								Debug.Log(msg);
								if(msg.Contains("a,a")){
									// Position and buffer joined by a,a, e.g. 12.5a,a30 gives
									// currentPos 12.5 and buffer 30.
									string[] info = msg.Split(new string[] { "a,a" },System.StringSplitOptions.None);

									currentPos = float.Parse(info[0],provider);
									buffer = float.Parse(info[1],provider);
								}else

								if(msg=="isPlaying"){
									playWithTouch = true;
								}else
								if(msg=="isStoped"){
									playWithTouch = false;
								}else
								if(msg=="isPlay"){
									if(playWithTouch){
										pauseForcado = true;
										playWithTouch=false;
										unPaused=0;
									}else{
											unPaused++;
											if (unPaused > 1) {
													pauseForcado = true;
													unPaused = 0;
											}

									}
								}else
								if(msg=="isPaused"){
									pauseForcado = true;
									playWithTouch=false;
								}else
								if(msg=="on"){
									ytBrowserActive(true);
									playerReady = true;
								}else
								if(msg=="OnError"){
									errorVideo = true;
								}else
								if(msg.Contains(ResourceLoader.GetCachedString(17828))){
									dur = float.Parse(msg.Replace(ResourceLoader.GetCachedString(15088),string.Empty),provider);
								}else
								if(msg.Contains(ResourceLoader.GetCachedString(15050))){
									buffer = float.Parse(msg.Replace(ResourceLoader.GetCachedString(15043),string.Empty),provider);
								}else
								if(msg.Contains("sLoad")){
									sLoad = float.Parse(msg.Replace("sLoad",string.Empty),provider);
								}else
								if(msg.Contains(ResourceLoader.GetCachedString(15056))){
									dur = float.Parse(msg.Replace(ResourceLoader.GetCachedString(15021),string.Empty),provider);
									ytBrowserActive(false);
									// Moves the gap to the right and bottom, instead of the left
									// and top used at creation.
									webViewObject.SetMargins(0,0,(int)screenWidth -(int)videoWidth,(int)screenHeight -(int)videoHeight);
									songLoaded = true;
								}else
								if(msg=="onError"){

								}else
								if(msg.Contains(ResourceLoader.GetCachedString(15037))){
										setParameters (msg.Replace(ResourceLoader.GetCachedString(15031),string.Empty));
								}else
								if(msg=="PlayBack"){
												reserva = true;
								}
						}
				}, true, string.Empty, (msg)=> { Debug.Log(string.Format("CallFromJS[{0}]", msg));
				}, null, x => {
						Debug.Log (string.Format ("webView:{0}", x));
						// After the first page load whose URL held "http": it hides the view,
						// sends the current time and a time shifted by 30 days, then reloads the
						// player once.
						if(currentUrl.Contains("http") && !playerReloaded){
								playerReloaded = true;
								ytBrowserActive(false);
								long now = (long)System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1)).TotalMilliseconds;
								// Subtracting an epoch moved 30 days earlier adds 2,592,000,000 ms
								// to the current time.
								long shifted = (long)System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1).AddDays(-30d)).TotalMilliseconds;
								webViewObject.EvaluateJS(ResourceLoader.GetCachedString(14701) + shifted + ResourceLoader.GetCachedString(14650) + now + ResourceLoader.GetCachedString(14601));
								StartCoroutine(DelayedScriptRoutine());
						}
				}, enableWKWebView, true, null);
				// cf. https://github.com/gree/unity-webview/issues/189
				webViewObject.SetMargins((int)screenWidth -(int)videoWidth,(int)screenHeight -(int)videoHeight,0,0);

				StartCoroutine(LoadUrl(ytUrl));
		}
			// Start ends at once; the page loads inside the LoadUrl coroutine.
			yield break;
}
	
// 	cf. https://stackoverflow.com/questions/31955514/open-webpage-in-unity
		IEnumerator LoadUrl(string url)
	{
				// Non-http URLs show the view right away, while http loads stay hidden until a
				// page message shows them.
				if (!url.Contains("http")) {
					webViewObject.SetVisibility(true);
				}
				
				currentUrl=url;
				
				// URLs with the cached prefix load directly after one substring swap. Others are
				// copied from streaming assets to persistent data and loaded from there as a file
				// URL.
				if (url.StartsWith(ResourceLoader.GetCachedString(18069))) {
						webViewObject.LoadURL(url.Replace(ResourceLoader.GetCachedString(17771), ResourceLoader.GetCachedString(17773)));
				} else {
						string[] fileArray = new string[]{"Assets/Players/web"};

						foreach (string fileArrayItem in fileArray) {

								// fileArray holds one entry equal to the searched text, so the
								// name is unchanged and the loop runs once before its break.
								string replaceFileName = url.Replace ("Assets/Players/web", fileArrayItem);
								var src = System.IO.Path.Combine (Application.streamingAssetsPath, replaceFileName);
								var dst = System.IO.Path.Combine (Application.persistentDataPath, replaceFileName);
					byte[] result = null;

								// Paths with a scheme cannot be read with the file APIs, so WWW
								// fetches them instead.
								if (src.Contains ("://")) {
									var www = new WWW (src);
										yield return www;
										result = www.bytes;
								} else {
										result = System.IO.File.ReadAllBytes (src);
								}

								// The copy replaces any earlier copy each time LoadUrl runs.
								System.IO.File.WriteAllBytes (dst, result);

							if(fileArrayItem=="Assets/Players/web"){
								webViewObject.LoadURL("file://" + dst.Replace(ResourceLoader.GetCachedString(17771), ResourceLoader.GetCachedString(17773)));
								break;
							}

				}
	}
		}

	private void ytBrowserActive(bool onOff)
	{
		webViewObject.SetVisibility(onOff);
	}

		public void ReloadScript()
		{
			webViewObject.EvaluateJS(ytFunction.Replace(ResourceLoader.GetCachedString(15321), ResourceLoader.GetCachedString(15312)));
		}

		/// <summary>
		/// Waits 0.5 s, reloads the player page, then after 1 s more resends ytFunction to the
		/// reloaded page.
		/// </summary>
		IEnumerator DelayedScriptRoutine()
		{
			yield return new WaitForSeconds(0.5f);
			StartCoroutine(LoadUrl(ytUrl));
			yield return new WaitForSeconds(1f);
			webViewObject.EvaluateJS(ytFunction);
		}

		IEnumerator DelayedEvaluateRoutine()
		{
			yield return new WaitForSeconds(1f);
			webViewObject.EvaluateJS(ytFunction);
		}

		public float GetVideoTime()
		{
			return currentPos;
		}
		
		/// <summary>
		/// Sends the script at once and again 1 s later through DelayedEvaluateRoutine.
		/// </summary>
		public void LoadVideo(string id,int idMatch,string idUrl,int time)
		{
			videoId = id;		
			ytFunction = ResourceLoader.GetCachedString(15274) + id + ResourceLoader.GetCachedString(15271) + idMatch + ResourceLoader.GetCachedString(15288) + idUrl + ResourceLoader.GetCachedString(15271) + time + ResourceLoader.GetCachedString(15293);

			webViewObject.EvaluateJS (ytFunction);
			StartCoroutine (DelayedEvaluateRoutine());
		}
		
		public void StartPlayback()
		{
			webViewObject.EvaluateJS(ResourceLoader.GetCachedString(15294));
		}

		public void StopPlayback()
		{
			webViewObject.EvaluateJS(ResourceLoader.GetCachedString(15235));
		}

		public void SuspendPlayback()
		{
			if (webViewObject != null)
			{
				webViewObject.EvaluateJS(ResourceLoader.GetCachedString(14952));
			}
		}

   		public void SeekTo(float position)
		{
			if (webViewObject != null)
			{
				// The invariant format writes 12.5 as 12.5, never 12,5.
				webViewObject.EvaluateJS (ResourceLoader.GetCachedString(14972) + position.ToString(provider) + ResourceLoader.GetCachedString(15293));
			}
		}

		public void ResumePlayback()
		{
			if (webViewObject != null)
			{
				webViewObject.EvaluateJS(ResourceLoader.GetCachedString(14914));
			}
		}

		/// <summary>
		/// Returns the flag set by isPlaying and cleared by isStoped or isPaused messages.
		/// </summary>
		public bool IsPlaying()
		{
			return playWithTouch;
		}
		
		public float GetDuration()
		{
			return dur;
		}

		public bool IsPlayerReady()
		{
			return playerReady;
		}

		/// <summary>
		/// Showing the view also moves it to the top-left placement used once a song has loaded.
		/// </summary>
		public void ApplyVisibility(bool onOff)
		{
			if (onOff)
			{
				webViewObject.SetMargins(0,0,(int)screenWidth -(int)videoWidth,(int)screenHeight -(int)videoHeight);
			}
			webViewObject.SetVisibility(onOff);
		}

		private void setParameters(string parameters)
		{
			// Two cached values are ignored outright. Otherwise the base URL plus the video id
			// loads at most once, and never after songLoaded.
			if (parameters == ResourceLoader.GetCachedString(14884) || parameters == ResourceLoader.GetCachedString(21977))
			{
				return;
			}
			if (songLoaded || baseUrlLoaded)
			{
				return;
			}
			webViewObject.SetVisibility(false);
			StartCoroutine(LoadUrl(baseUrl + videoId));
			baseUrlLoaded = true;
		}

		/// <summary>
		/// Each pause notification suspends playback; nothing here resumes it.
		/// </summary>
		void OnApplicationPause()
		{
			SuspendPlayback();
		}
	}
