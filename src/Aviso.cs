/*
 * Shows notice pages in an embedded web view and turns messages sent back from the page into
 * fields other code can read. Start creates the view and sets its margin; ShowNotice then loads a
 * page under the server's notice path, waiting briefly if the view does not exist yet.
 * OnWebViewMessage sets fechar or musica, or opens an external URL, and HideNotice hides the view
 * and clears fechar.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Globalization;

public class Aviso : MonoBehaviour {
    NumberFormatInfo np = CultureInfo.InvariantCulture.NumberFormat;

	WebViewObject webViewObject;
    public bool fechar;

    public int musica;

     /// <summary>
     /// Checks run in order and the first match wins, so a message containing "voltar" never opens
     /// a link, and one containing "link" is never read as a music choice.
     /// </summary>
     void OnWebViewMessage(string str)
    {
        
        Debug.Log(string.Format("point.js => Unity:{0}", str));
        if (str.Contains("voltar"))
        {
            fechar = true;
        }
        else if (str.Contains("appAviso"))
        {
              Application.OpenURL(str.Replace("appAviso=",string.Empty));
        }
        else if (str.Contains("link"))
        {
            Application.OpenURL(str.Replace("link=",string.Empty));
            fechar = true;
        }
        else if (str.Contains("music="))
        {
             // For "music=7", musica becomes 7 and fechar is set; for "music=x" parsing fails,
             // musica is 0 and the notice stays open.
             if(int.TryParse(str.Replace("music=",string.Empty),out musica)){
                    fechar = true;
            
            }
            else
            {
                musica = 0;
            }
            Debug.Log("numero da musica "+musica);
        }
    }

    void Start()
    {
        StartCoroutine(InitWebView());

    }

    public void ShowNotice(string page)
    {
        StartCoroutine(LoadRegras(GameInfo.Http + "regras-app/"+page));
    }

    IEnumerator InitWebView(){
            webViewObject = new GameObject("AvisoWebView").AddComponent<WebViewObject>();
            webViewObject.Init(
                OnWebViewMessage,
                false,
                string.Empty,
                (str) => Debug.Log(string.Format("CallOnError[{0}]", str)),
                null,
                (str) => Debug.Log(string.Format("CallOnHttpError[{0}]", str)),
                true,
                false,
                null
                );

                // The right margin set below is 14% of this width, e.g. 140 for a width of 1000.
                float large = ScreenSettings.width;
                if(ScreenSettings.fixedDpi)
                {
                    // Scales the width by Screen.dpi over the configured dpi; with dpi 160 on a
                    // 320 dpi screen, 1000 becomes 2000.
                    large = large * 100.0f/(ScreenSettings.dpi*100.0f/Screen.dpi);
                }

                // scroll aviso
                webViewObject.SetMargins(0, 0, (int)large*14/100, 0);
                yield break;
    }
    IEnumerator LoadRegras(string url)
	{
		{
			int attempt = 0;
			// Polls every 0.1 s; the twentieth check gives up after about 1.9 s, and the view is
			// then never made visible.
			while (webViewObject == null)
			{
				attempt++;
				if (attempt >= 20)
				{
					yield break;
				}
				yield return new WaitForSeconds(0.1f);
			}

			if (url.StartsWith("http"))
			{
				webViewObject.LoadURL(url.Replace(" ", "%20"));
			}
			else
			{
				var exts = new string[]{
					".html"
				};
				foreach (var ext in exts)
				{
					var src = url.Replace(".html", ext);
					var streamingPath = Path.Combine(Application.streamingAssetsPath, src);
					var dst = Path.Combine(Application.persistentDataPath, src);
					byte[] result = null;
					// On Android the streaming assets path is a URL that must be read with WWW;
					// elsewhere it is a plain file path.
					if (streamingPath.Contains("://"))
					{  // for Android
						var www = new WWW(streamingPath);
						yield return www;
						result = www.bytes;
					}
					else
					{
						result = System.IO.File.ReadAllBytes(streamingPath);
					}
					// The page is copied into persistent data and loaded from there as a file URL,
					// with spaces escaped.
					System.IO.File.WriteAllBytes(dst, result);
					if (ext == ".html")
					{
						webViewObject.LoadURL("file://" + dst.Replace(" ", "%20"));
						break;
					}
				}
			}
			webViewObject.SetVisibility(true);
			yield break;
		}
	}

    public void HideNotice()
    {
        webViewObject.SetVisibility(false);
        fechar = false;
    }
}
