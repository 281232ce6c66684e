/*
 * Shows an in-house promotional panel as the last-resort ad, and only in one specific scene.
 * StartBannerLoad runs a coroutine that downloads a five-field text file split on '&'. It then
 * fetches or reads from disk a banner image and an icon, fills the panel and wires its buttons,
 * and sets adLoaded. IsBannerReady adds a 15-minute gap between showings and needs a network
 * connection. ShowBanner shows the panel, may add values to saved counters based on the file's
 * timestamp, and reports back through the stored callback when the panel is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;

public class AdGfAds : MonoBehaviour
{

    public delegate void FallbackCallback();
    FallbackCallback CallBackFunction;

    string AdGfAdsMain = "Ad-Gf-Ads-Main";

    string scene = ResourceLoader.GetCachedString(17751);

    GameObject AdGfPanel;
    GameObject AdGfPanelButton1;
    GameObject AdGfPanelButton2;
    Button btnOK;
    Button btnOpenLink;

    string adTryTime;
    TimeSpan tryTimeDifference;
    DateTime tryTimeOrigin;

    string adTimeDownloadRetry;
    TimeSpan timeDifferenceDownloadRetry;
    DateTime originDateDownloadRetry;

    /// <summary>
    /// After a good load it holds five fields: banner object name, icon object name, message text,
    /// link and a timestamp.
    /// </summary>
    string[] datas;

    bool adLoaded = false;

    string bucketURL = "http://storage.example/storage/v1/b/games-pubads";

    void Awake()
    {
        
        // All setup is skipped outside the one matching scene, and the panel objects stay null
        // there.
        if (SceneManager.GetActiveScene().name == scene)
        {
            this.AdGfAdsMain = PlayerPrefs.GetString("AdGfAdsMain");
            this.bucketURL = GameInfo.Http;

            AdGfPanel = GameObject.Find("AdGfPanel");

            AdGfPanelButton1 = GameObject.Find("AdGfPanelButton1");
            btnOK = AdGfPanelButton1.GetComponent<Button>();

            AdGfPanelButton2 = GameObject.Find("AdGfPanelButton2");
            btnOpenLink = AdGfPanelButton2.GetComponent<Button>();

            // The panel is hidden by scaling it to zero rather than deactivating it, so
            // GameObject.Find can still locate it later.
            AdGfPanel.transform.localScale = new Vector3(0, 0, 0);
        }
    }

    public void StartBannerLoad()
    {
        if (SceneManager.GetActiveScene().name == scene)
        {
            StartCoroutine(LoadDataInfo());
        }
    }

    IEnumerator LoadDataInfo() {
        // The t query parameter changes with AdGfAdsMain, so a different value asks for a fresh
        // copy instead of a cached response.
        WWW wwwDataInfo = new WWW(bucketURL + "/o/games-antistress-free.txt?alt=media&t=" + AdGfAdsMain);
        while (!wwwDataInfo.isDone)
            yield return null;

        if (string.IsNullOrEmpty(wwwDataInfo.error))
        {
            if (wwwDataInfo.text != string.Empty)
            {
                datas = (wwwDataInfo.text).Split('&');
                // Any field count other than 5 stops the load, and adLoaded stays false.
                if (datas.Length != 5)
                {
                    yield break;
                }
            }
            else
            {
                yield break;
            }

            // Cache file names come from hashing the object name, so a new banner name in the text
            // file leads to a new download.
            string bannerName = SaveData.HashKey("AdGfPanel" + datas[0]);
            string pathBanner = Application.persistentDataPath + "/" + bannerName + ".dat";

            WWW wwwBanner;
            if (File.Exists(pathBanner) == false)
            {
                wwwBanner = new WWW(bucketURL + "/o/" + datas[0]);
                while (!wwwBanner.isDone)
                    yield return null;

                if (string.IsNullOrEmpty(wwwBanner.error))
                {
                    // The image is only saved to disk when that directory exists. Otherwise it is
                    // still used this session but downloaded again next time.
                    if (Directory.Exists(Application.persistentDataPath + ResourceLoader.GetCachedString(16440)))
                        File.WriteAllBytes(pathBanner, wwwBanner.bytes);
                }
                else
                {
                    yield break;
                }
            }
            else
            {
                wwwBanner = new WWW("file://" + pathBanner);
                while (!wwwBanner.isDone) yield return null;

                if (!string.IsNullOrEmpty(wwwBanner.error))
                {
                    yield break;
                }
            }

            string appIconName = SaveData.HashKey("AdGfPanel" + datas[1]);
            string pathIcon = Application.persistentDataPath + "/" + appIconName + ".dat";

            WWW wwwIcon;
            if (File.Exists(pathIcon) == false)
            {
                wwwIcon = new WWW(bucketURL + "/o/" + datas[1]);
                while (!wwwIcon.isDone)
                    yield return null;

                // The isDone check repeats what the loop above already guaranteed; the error check
                // alone decides whether to continue.
                if (wwwIcon.isDone && string.IsNullOrEmpty(wwwIcon.error))
                {
                    if (Directory.Exists(Application.persistentDataPath + ResourceLoader.GetCachedString(16440)))
                        File.WriteAllBytes(pathIcon, wwwIcon.bytes);
                }
                else
                {
                    yield break;
                }
            }
            else
            {
                wwwIcon = new WWW("file://" + pathIcon);
                while (!wwwIcon.isDone)
                    yield return null;

                if (!string.IsNullOrEmpty(wwwIcon.error))
                {
                    yield break;
                }
            }

            // ADICIONA A IMAGEM NO AD
            GameObject.Find("AdGfPanel").GetComponent<RawImage>().texture = wwwBanner.texture;
            GameObject.Find("AdGfPanelImageIcon").GetComponent<RawImage>().texture = wwwIcon.texture;

            //Show
            GameObject.Find("AdGfPanelImageIcon").transform.localScale = new Vector3(1, 1, 1);

            //Mensagem
            GameObject.Find("AdGfPanelMessage").GetComponent<Text>().text = datas[2];

            // ADICIONA EVENTOS
            btnOK.onClick.AddListener(delegate { HidePanel(); });

            // The closure reads datas[3] when clicked, so it opens the link from the most recently
            // loaded file.
            btnOpenLink.onClick.AddListener(delegate { OpenAdLink(datas[3]); });

            // Set only when every step above succeeded, so IsBannerReady never reports a
            // half-filled panel.
            adLoaded = true;
        }
        else
        {
            yield break;
        }
    }

    /// <summary>
    /// Every exit from the panel goes through here, so the stored callback runs once per close.
    /// </summary>
    void HidePanel() {
        AdGfPanel.transform.localScale = new Vector3(0, 0, 0);
        CallBackFunction();
    }

    void OpenAdLink(string link)
    {
        Application.OpenURL(link);
        HidePanel();
    }

    /// <summary>
    /// Ready needs a loaded panel and a network connection. If a previous showing was recorded, it
    /// also needs more than 15 whole minutes since then. At 15 min 59 s the cast gives 15, which is
    /// not above 15; at 16 minutes the panel is ready. An unparsable stored time leaves
    /// DateTime.MinValue, so the gap is huge and the check passes.
    /// </summary>
    public bool IsBannerReady() {
        bool isReady = false;

        adTryTime = SaveData.GetString("AdTryTime");

        if (adTryTime != string.Empty)
        {
            DateTime.TryParse(adTryTime, out tryTimeOrigin);
            tryTimeDifference = System.DateTime.UtcNow - tryTimeOrigin;

            if ((int)tryTimeDifference.TotalMinutes > 15 && Application.internetReachability != NetworkReachability.NotReachable)
            {
                isReady = adLoaded;
            }
        }
        else
        {
            if (Application.internetReachability != NetworkReachability.NotReachable) {
                isReady = adLoaded;
            }
        }

        return isReady;
    }

    public void ShowBanner(FallbackCallback callback)
    {
        this.CallBackFunction = callback;

        GameObject.Find(ResourceLoader.GetCachedString(16847)).GetComponent<Text>().text = ResourceLoader.GetCachedString(16860);
        // The text from the line above is replaced only while AdGfAdsMain still holds its built-in
        // default.
        if (AdGfAdsMain == "Ad-Gf-Ads-Main")
            GameObject.Find(ResourceLoader.GetCachedString(16847)).GetComponent<Text>().text = ResourceLoader.GetCachedString(16850);

        // Both buttons are hidden until the bookkeeping below finishes, so the panel cannot be
        // closed halfway through.
        AdGfPanelButton1.SetActive(false);
        AdGfPanelButton2.SetActive(false);

        AdGfPanel.transform.localScale = new Vector3(1, 1, 1);

        try
        {
            DateTime timeStamp;
            DateTime.TryParse(datas[4], out timeStamp);
            adTimeDownloadRetry = SaveData.GetString("AdTimeDownloadRetry");
            DateTime.TryParse(adTimeDownloadRetry, out originDateDownloadRetry);
            // Compares the data file's own timestamp with the one stored at the last showing. A
            // missing or unparsable stored value becomes DateTime.MinValue and gives a large
            // positive gap.
            timeDifferenceDownloadRetry = timeStamp - originDateDownloadRetry;
            // With a gap above 14 whole minutes, one saved count goes up by 5 and another by 1.
            // The label then shows the new first count.
            if ((int)timeDifferenceDownloadRetry.TotalMinutes > 14)
            {
                int value = SaveData.GetInt(ResourceLoader.GetCachedString(16802));
                int value2 = SaveData.GetInt(ResourceLoader.GetCachedString(16824));
                SaveData.SetInt(ResourceLoader.GetCachedString(16802), value + 5);
                SaveData.SetInt(ResourceLoader.GetCachedString(16824), value2 + 1);
                GameObject.Find(ResourceLoader.GetCachedString(16816)).GetComponent<Text>().text = string.Empty + SaveData.GetInt(ResourceLoader.GetCachedString(16802));
            }
            // The shown timestamp becomes the baseline, so another showing with the same file
            // gives a gap of 0 and no increment.
            SaveData.SetString("AdTimeDownloadRetry", datas[4]);
            AdGfPanelButton1.SetActive(true);
            AdGfPanelButton2.SetActive(true);
            // Stored in UTC to match the UtcNow subtraction in IsBannerReady.
            SaveData.SetString("AdTryTime", System.DateTime.UtcNow.ToString());
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            // On any failure the panel closes at once, which still runs the caller's callback.
            HidePanel();
            return;
        }
    }
}
