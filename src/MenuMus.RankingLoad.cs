/*
 * Fills a ranking popup for one asset and difficulty in one of the views selected by menuState (0,
 * 1 or 2). It updates tab visuals and localized headers, then either reads a cached response file
 * or posts a form to the server. Each entry of the response becomes a row object that is created
 * once and reused, and rows are placed one per frame. The coroutine may finish by posting the
 * player's own value back to the server. Shared fields tie successive runs together: rankPageIndex
 * is a token that stops older runs, nextSceneName and rankTotalPages record which list is already
 * shown, and pageIndex carries the visible row count into the next run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;
using System.IO;

public partial class MenuMus : MonoBehaviour
{

    /// <summary>
    /// Must be started with StartCoroutine, because it yields on web requests and waits and places
    /// one row per frame. Passing IsDone true skips the local cache and forces a request. In view 0
    /// IsDone is also forced true when a saved entry exists for this asset, difficulty and
    /// fbRewardCount.
    /// </summary>
    IEnumerator loadRank(string AssetName, bool IsDone)
    {
        // Start time, used to hold the rows back until at least 0.4 seconds have passed since the
        // call.
        float ElapsedTime = UnityEngine.Time.realtimeSinceStartup;

        // Set once the tenth visible row is placed. It then skips the resize at the end, because
        // the row loop has already sized the panel.
        bool IsLoading = false;
        // Set when the cached response used is older than 10 minutes. At the end this enables the
        // image under rankHelpButton.
        bool HasFailed = false;

        // This is a new token for this call. Each row pass compares it with rankPageIndex and
        // stops as soon as a newer call has replaced it.
        rankPageIndex++;
        int Index = rankPageIndex;

        // Only the autoLoadFlag path can keep view 1; any other view except 2 falls back to view
        // 0. For example, autoLoadFlag "false" with menuState 1 gives 0.
        if (autoLoadFlag != "true" && menuState != 2)
        {
            menuState = 0;
        }

        //ranking request o title shown
        if (menuState == 0)
        {
            // View 0 enables one tab image and disables the other, and inverts the two tab label
            // colours. View 1 does the mirror image.
            GameObject.Find(ResourceLoader.GetCachedString(24137)).GetComponent<Image>().enabled = false;
            GameObject.Find(ResourceLoader.GetCachedString(24130)).GetComponent<Image>().enabled = true;

            GameObject.Find(ResourceLoader.GetCachedString(28379)).GetComponent<Text>().color = new Color(0, 0, 0);
            GameObject.Find(ResourceLoader.GetCachedString(28402)).GetComponent<Text>().color = new Color(1, 1, 1);

            // Header text is picked by languageCode among three branches, with different strings
            // on the auto-load path. Any other language code leaves the header text as it was.
            if (autoLoadFlag == "true")
            {

                if (languageCode == ResourceLoader.GetCachedString(17779))
                {
                    GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(29712);
                }
                else if (languageCode == ResourceLoader.GetCachedString(16666))
                {
                    GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(29899);
                }
                else if (languageCode == "PT")
                {
                    GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(29865);
                }
            }
            else
            {

                // Clears the text of the second tab label, whose colour was set just above.
                GameObject.Find(ResourceLoader.GetCachedString(28402)).GetComponent<Text>().text = string.Empty;

                if (languageCode == ResourceLoader.GetCachedString(17779))
                {
                    GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(29825);
                }
                else if (languageCode == ResourceLoader.GetCachedString(16666))
                {
                    GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(31600);
                }
                else if (languageCode == "PT")
                {
                    GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(31533);
                }

            }

        }
        else if (menuState == 1)
        {
            GameObject.Find(ResourceLoader.GetCachedString(24137)).GetComponent<Image>().enabled = true;
            GameObject.Find(ResourceLoader.GetCachedString(24130)).GetComponent<Image>().enabled = false;
            GameObject.Find(ResourceLoader.GetCachedString(28379)).GetComponent<Text>().color = new Color(1, 1, 1);
            GameObject.Find(ResourceLoader.GetCachedString(28402)).GetComponent<Text>().color = new Color(0, 0, 0);


            if (languageCode == ResourceLoader.GetCachedString(17779))
            {
                GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(31513);
            }
            else if (languageCode == ResourceLoader.GetCachedString(16666))
            {
                GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(31728);
            }
            else if (languageCode == "PT")
            {
                GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(31696);
            }

        }
        else if (menuState == 2)
        {
            if (autoLoadFlag == "true")
            {

                if (languageCode == ResourceLoader.GetCachedString(17779))
                {
                    GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(31671);
                }
                else if (languageCode == ResourceLoader.GetCachedString(16666))
                {
                    GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(31352);
                }
                else if (languageCode == "PT")
                {
                    GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(31315);
                }

            }
            else if (languageCode == ResourceLoader.GetCachedString(17779))
            {
                GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(29825);
            }
            else if (languageCode == ResourceLoader.GetCachedString(16666))
            {
                GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(31234);
            }
            else if (languageCode == "PT")
            {
                GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(31533);
            }



            // Runs only while isFbChecked is false. It fills the player summary labels with a
            // localized prefix plus lastLoginBinary formatted with a cached format string. It also
            // clears the rank label, which the row loop fills once the player's own row is found.
            if (!isFbChecked)
            {
                isFbChecked = true;


                GameObject.Find(ResourceLoader.GetCachedString(31487)).GetComponent<Text>().text = string.Empty;

                // Defaults for any language outside the two matched below; this block has no
                // separate "PT" branch.
                string GGCX = ResourceLoader.GetCachedString(31478);
                string periodText = ResourceLoader.GetCachedString(31425);

                if (languageCode == ResourceLoader.GetCachedString(17779))
                {
                    GGCX = ResourceLoader.GetCachedString(31431);
                    periodText = ResourceLoader.GetCachedString(31454);
                }
                else if (languageCode == ResourceLoader.GetCachedString(16666))
                {
                    GGCX = ResourceLoader.GetCachedString(31444);
                    periodText = ResourceLoader.GetCachedString(31404);
                }

                GameObject.Find(ResourceLoader.GetCachedString(31392)).GetComponent<Text>().text = GGCX + lastLoginBinary.ToString(ResourceLoader.GetCachedString(31419));
                GameObject.Find(ResourceLoader.GetCachedString(31420)).GetComponent<Text>().text = periodText;

            }

        }


        // The panel is reset to a fixed size and position before loading. The row loop, or the
        // sizing block after it, later fits it to the rows.
        GameObject.Find(ResourceLoader.GetCachedString(31414)).GetComponent<ScrollRect>().vertical = true;

        popupPanel.transform.localPosition = new Vector3(0, -175, 0);
        popupPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(250, 350);


        // rankPhotoIndex is computed once and then reused as the minimum panel height. It is the
        // bottom-left world corner's y divided by x, times 560, truncated: a corner at (100, 50)
        // gives 0.5 × 560 = 280. A value of 0 is treated as not yet computed and skips both height
        // rules later.
        if (rankPhotoIndex == 0)
        {
            Vector3[] scrollCorner = new Vector3[4];
            GameObject.Find(ResourceLoader.GetCachedString(31414)).GetComponent<RectTransform>().GetWorldCorners(scrollCorner);
            rankPhotoIndex = (int)((scrollCorner[0].y / scrollCorner[0].x) * 560);
        }


        // Loading text. It is disabled again once rows are placed, on an empty response, or after
        // the short wait when nothing is reloaded.
        GameObject.Find(ResourceLoader.GetCachedString(28582)).GetComponent<Text>().enabled = true;

        string Url = string.Empty;

        if (menuState == 0)
        {
            // View 0 only: a stored entry under a key built from AssetName, difficulty and
            // fbRewardCount. Its presence forces a fresh request, and a successful request deletes
            // it.
            Url = SaveData.GetString(ResourceLoader.GetCachedString(19395) + AssetName + difficulty + ResourceLoader.GetCachedString(19205) + fbRewardCount);

            if (SaveData.GetString(ResourceLoader.GetCachedString(19395) + AssetName + difficulty + ResourceLoader.GetCachedString(19205) + fbRewardCount) != string.Empty)
            {
                IsDone = true;
            }
        }

        // Becomes true when the player's value must be posted. In view 1 this happens when the
        // local value replaces or joins the list; in any view it happens when ErrorLogger holds
        // the pending flag at the end.
        bool IsCancelled = false;

        // Reload when the asset changes, a refresh is forced, or the view differs from the one
        // last shown (rankTotalPages holds the menuState of the last list). Otherwise the existing
        // rows are only reshown.
        if (nextSceneName != AssetName || IsDone || rankTotalPages != menuState)
        {
            nextSceneName = AssetName;
            rankTotalPages = menuState;

            // The help button image is hidden while loading and shown again at the end only when a
            // cache older than 10 minutes was used.
            rankHelpButton.GetComponentInParent<Image>().enabled = false;


            serverUrlBackup = AssetName;

            // Retries doubles as the loop counter in the row loops below.
            int Retries = 0;

            // ErrorMessage holds the response body, whether it comes from cache, from the server
            // or is built locally. An empty value means there is nothing to show.
            string ErrorMessage = string.Empty;

            // The cache file name is a hash of a view-specific key. View 1 keys on AssetName only,
            // view 0 on AssetName plus difficulty, and view 2 on difficulty only, so the view 2
            // list is shared across assets.
            string FilePath = SaveData.HashKey(ResourceLoader.GetCachedString(22147) + AssetName);

            // CacheKey is the cache directory under persistentDataPath. It is joined with the
            // hashed name and a suffix to form the file path, and is also passed to
            // LoadRankPhotoRoutine.
            string CacheKey = UnityEngine.Application.persistentDataPath + ResourceLoader.GetCachedString(19255);

            if (menuState == 0)
            {
                FilePath = SaveData.HashKey(ResourceLoader.GetCachedString(21824) + AssetName + difficulty);

            }
            else if (menuState == 2)
            {
                FilePath = SaveData.HashKey(ResourceLoader.GetCachedString(21774) + difficulty);

            }

            int Step = 0;
            int TrackCount = 0;

            // View 2 leaves TrackCount at 0. Elsewhere it is a local value read from ErrorLogger,
            // which view 1 compares with each listed value.
            if (menuState != 2)
            {
                TrackCount = ErrorLogger.GetInt(ResourceLoader.GetCachedString(17664) + AssetName + difficulty);
            }

            // Age of the cache in minutes for this asset, view and difficulty, as reported by
            // GameStatus.
            Step = GameStatus.GetCacheAgeMinutes(AssetName, menuState, difficulty);

            // A cache under 1440 minutes (one day) is used without a request unless IsDone is set.
            // Ages from 11 to 1439 minutes are still used but set HasFailed: a 5-minute cache
            // shows silently, a 30-minute cache shows with the help button.
            if (Step < 1440 && !IsDone && File.Exists(CacheKey + FilePath + ResourceLoader.GetCachedString(16449)))
            {
                ErrorMessage = File.ReadAllText(CacheKey + FilePath + ResourceLoader.GetCachedString(16449));

                if (Step > 10)
                {
                    HasFailed = true;
                }
            }


            // No usable cache: build a POST form whose fields and endpoint depend on the view.
            if (ErrorMessage == string.Empty)
            {
                //create form
                WWWForm RequestForm = new WWWForm();
                string RequestUrl = string.Empty;
                if (menuState != 2)
                {

                    RequestForm.AddField(ResourceLoader.GetCachedString(22222), AssetName);
                }
                if (menuState == 0)
                {
                    RequestForm.AddField(ResourceLoader.GetCachedString(19205), fbRewardCount);

                    // The saved entry splits into [0] the id it was saved for, [1] a value to send
                    // and [2] the month number it was saved in. It is sent only when there are at
                    // least three parts, the id matches and the month is the current one. A hash
                    // of id, value, asset and difficulty goes with it.
                    if (Url != string.Empty)
                    {
                        string[] thisgeninfo = Url.Split(new string[] { ResourceLoader.GetCachedString(19203) }, StringSplitOptions.None);

                        if (thisgeninfo.Length > 2 && fbRewardCount == int.Parse(thisgeninfo[0], numberFormat))
                        {
                            if (System.DateTime.Now.Month.ToString() == thisgeninfo[2])
                            {
                                RequestForm.AddField(ResourceLoader.GetCachedString(22148), thisgeninfo[1]);

                                RequestForm.AddField(ResourceLoader.GetCachedString(19344), SaveData.HashKey("" + fbRewardCount + ResourceLoader.GetCachedString(19203) + thisgeninfo[1] + ResourceLoader.GetCachedString(19203) + AssetName + ResourceLoader.GetCachedString(19203) + difficulty));
                            }
                        }
                    }

                    // Each view posts to its own path appended to buildVersion.
                    RequestUrl = buildVersion + ResourceLoader.GetCachedString(22173);
                    RequestForm.AddField(ResourceLoader.GetCachedString(22092), difficulty);
                }
                else if (menuState == 1)
                {
                    RequestUrl = buildVersion + ResourceLoader.GetCachedString(22227);
                    // View 1 posts the joined friend ids. With no friends it posts the player's
                    // own id alone, so the request still names one id.
                    string idf = GameStatus.JoinFriendIds();

                    if (idf == string.Empty)
                    {
                        idf = string.Empty + fbRewardCount;
                    }

                    RequestForm.AddField(ResourceLoader.GetCachedString(22233), idf);
                    RequestForm.AddField(ResourceLoader.GetCachedString(19451), fbRewardCount);

                    RequestForm.AddField(ResourceLoader.GetCachedString(22092), difficulty);


                    RequestForm.AddField(ResourceLoader.GetCachedString(22088), TrackCount);
                }
                else if (menuState == 2)
                {
                    RequestUrl = buildVersion + ResourceLoader.GetCachedString(21848);
                    RequestForm.AddField(ResourceLoader.GetCachedString(19451), fbRewardCount);
                    RequestForm.AddField(ResourceLoader.GetCachedString(22092), difficulty);
                }

                WWW Request = new WWW(RequestUrl, RequestForm);

                // Wait until the download is done
                yield return Request;


                //checks if it had an error
                if (!string.IsNullOrEmpty(Request.error))
                {
                    // On a failed request, any cache file is used whatever its age. With no cache,
                    // view 1 falls back to a one-row list holding only the player's id and
                    // TrackCount.
                    Debug.Log(Request.error);

                    if (File.Exists(CacheKey + FilePath + ResourceLoader.GetCachedString(16449)))
                    {
                        ErrorMessage = File.ReadAllText(CacheKey + FilePath + ResourceLoader.GetCachedString(16449));
                    }
                    else if (menuState == 1)
                    {
                        ErrorMessage = fbRewardCount + ResourceLoader.GetCachedString(19203) + TrackCount;
                    }
                }
                else
                {
                    // On success the stored view 0 entry is removed, so the next call no longer
                    // forces a refresh for it. The body is written to the cache file only if the
                    // cache directory already exists.
                    if (menuState == 0 && Url != string.Empty)
                    {
                        SaveData.DeleteAltKey(ResourceLoader.GetCachedString(19395) + AssetName + difficulty + ResourceLoader.GetCachedString(19205) + fbRewardCount);
                    }
                    ErrorMessage = Request.text;

                    if (Directory.Exists(CacheKey))
                    {
                        File.WriteAllText(CacheKey + FilePath + ResourceLoader.GetCachedString(16449), ErrorMessage);
                    }
                }

            }

            // Covers view 1 when neither the server nor the cache gave a body: the player's own
            // row is shown alone.
            if (ErrorMessage == string.Empty && menuState == 1)
            {
                ErrorMessage = fbRewardCount + ResourceLoader.GetCachedString(19203) + TrackCount;
            }

            // Wait for a time calculation
            float Volume = UnityEngine.Time.realtimeSinceStartup - ElapsedTime;

            // Keeps at least 0.4 seconds between the call and the rows appearing. After 0.15
            // seconds it waits another 0.25; after 0.5 seconds it does not wait.
            if (Volume < 0.4f)
            {
                Volume = 0.4f - Volume;
                yield return new WaitForSeconds(Volume);
            }

            // The text hidden here is enabled again in views 0 and 2 when the 51-piece layout is
            // detected.
            if (!popupPanel.activeSelf)
            {
                popupPanel.SetActive(true);
                GameObject.Find(ResourceLoader.GetCachedString(31362)).GetComponent<Text>().enabled = false;
            }

            // The panel is moved aside while rows are rebuilt. The sizing steps set its position
            // again when rankPhotoIndex is non-zero.
            popupPanel.GetComponent<RectTransform>().localPosition = new Vector3(-300, 0, 0);

            // Hides the empty-list text that the empty-response branch shows.
            GameObject.Find(ResourceLoader.GetCachedString(28189)).GetComponent<Text>().enabled = false;

            // Resets the picture on each row shown by the previous run to rankFoto before new
            // photos load into the reused rows.
            for (Retries = 0; Retries < pageIndex; Retries++)
            {

                if ((GameObject.Find(ResourceLoader.GetCachedString(31388) + Retries + ResourceLoader.GetCachedString(31380)) != null))
                {
                    GameObject.Find(ResourceLoader.GetCachedString(31388) + Retries + ResourceLoader.GetCachedString(31380)).GetComponent<RawImage>().texture = rankFoto;
                }
            }

            string Version = string.Empty;

            if (ErrorMessage != string.Empty)
            {

                // Rows are split on one separator, and fields within a row on another.
                string[] Files = ErrorMessage.Split(new string[] { ResourceLoader.GetCachedString(19201) }, StringSplitOptions.None);

                // FileIndex is both the row read and the slot it is drawn in, and Total counts
                // visible rows. Loaded and Offset turn FileIndex into the rank number shown
                // (Size). Priority is the player's own row, or -1 if not found.
                int FileIndex = 0;

                int Total = 0;

                int Loaded = 0;

                int Offset = 0;

                int Size = 0;
                bool IsReady = false;
                bool IsPlaying = false;
                bool IsMuted = false;
                int Priority = -1;

                // A body that splits into exactly 51 pieces switches views 0 and 2 to a two-pass
                // order: row 39 onward first, then from row 0.
                if (Files.Length == 51)
                {
                    IsPlaying = true;
                    IsMuted = true;
                }

                // Provisional value; it is replaced by the visible row count after the loop.
                maxPageIndex = Files.Length;

                for (Retries = 0; Retries < Files.Length; Retries++)
                {

                    // Checked before every row because the loop yields each frame. Closing the
                    // ranking hides the panel and overwrites nextSceneName with a fixed cached
                    // string, so the next call no longer matches this asset.
                    if (!isRankOpen)
                    {
                        if (popupPanel.activeSelf)
                        {
                            popupPanel.SetActive(false);
                        }

                        nextSceneName = ResourceLoader.GetCachedString(19004);
                        yield break;
                    }

                    // A newer call has started, so this run stops. pageIndex 0 then makes the
                    // hiding step check all 50 slots.
                    if (rankPageIndex != Index)
                    {
                        pageIndex = 0;
                        yield break;
                    }

                    if (menuState == 0 || menuState == 2)
                    {

                        // First pass of the 51-piece order. Field [2] of row 39 minus 6 becomes
                        // Loaded and Offset becomes 40, so row 39 shows rank Loaded and each later
                        // row one more. For example, a field of 106 gives row 39 rank 100 and row
                        // 40 rank 101.
                        if (IsPlaying)
                        {
                            string[] Names = Files[39].Split(new string[] { ResourceLoader.GetCachedString(19203) }, StringSplitOptions.None);
                            Loaded = int.Parse(Names[2], numberFormat) - 6;
                            FileIndex = 39;
                            Offset = (FileIndex) + 1;

                            GameObject.Find(ResourceLoader.GetCachedString(31362)).GetComponent<Text>().enabled = true;

                            IsPlaying = false;
                        }
                        else if (IsMuted && FileIndex == 50)
                        {
                            FileIndex = 0;
                            Loaded = 0;
                            Offset = 0;
                            IsMuted = false;
                        }
                    }

                    // pendingRankId holds the player's row from the previous run. Its three labels
                    // are set back to black here, clearing the red highlight.
                    if (Retries == pendingRankId && GameObject.Find(ResourceLoader.GetCachedString(31388) + Retries) != null)
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(31388) + Retries + ResourceLoader.GetCachedString(31087)).GetComponent<Text>().color = new Color(0, 0, 0);
                        GameObject.Find(ResourceLoader.GetCachedString(31388) + Retries + ResourceLoader.GetCachedString(31078)).GetComponent<Text>().color = new Color(0, 0, 0);
                        GameObject.Find(ResourceLoader.GetCachedString(31388) + Retries + ResourceLoader.GetCachedString(31088)).GetComponent<Text>().color = new Color(0, 0, 0);
                    }

                    string[] Paths = Files[FileIndex].Split(new string[] { ResourceLoader.GetCachedString(19203) }, StringSplitOptions.None);

                    // Views 0 and 2 expect at least three fields: [0] the text for the name label,
                    // [1] an id matched against campaignId and passed to the photo loader, and [2]
                    // the value shown in the third label.
                    if ((menuState == 0 || menuState == 2) && Paths.Length > 2)
                    {

                        string Token = Paths[0];

                        string Region = Paths[1];

                        string Language = Paths[2];

                        if (Region == campaignId)
                        {
                            Priority = FileIndex;
                        }

                        // Rows whose id equals one cached marker become hidden slots at scale 0.
                        // They use up a position and a rank number but do not count toward Total.
                        if (Region != ResourceLoader.GetCachedString(31051))
                        {
                            // Each row sits 55 units below the previous one, with row 0 at half
                            // the panel height minus 35. With a panel height of 350, row 0 is at y
                            // 140 and row 2 at y 30.
                            Vector3 Position = new Vector3(0, FileIndex * (-55) + (((popupPanel.GetComponent<RectTransform>().sizeDelta.y) / 2) - 35), 0);

                            // Rows are found by name (a prefix plus the index) and created from
                            // rankObj only when absent, so later runs reuse them; a reused row
                            // keeps its earlier position.
                            if ((GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex) == null))
                            {

                                GameObject curObj = (GameObject)Instantiate(rankObj, new Vector3(0, 0, 0), Quaternion.identity);

                                curObj.transform.SetParent(popupPanel.transform);

                                curObj.name = ResourceLoader.GetCachedString(31388) + FileIndex;

                                curObj.transform.localPosition = Position;

                                curObj.transform.localScale = new Vector3(0.85f, 0.85f, 1);
                            }
                            else
                            {

                                GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex).transform.localScale = new Vector3(0.85f, 0.85f, 1);
                            }

                            // In view 2 the player's own row also fills the summary labels and
                            // starts its photo load with the last argument true. Every other row
                            // passes false.
                            if (FileIndex != Priority || menuState != 2)
                            {
                                StartCoroutine(LoadRankPhotoRoutine(Region, CacheKey, FileIndex, AssetName, false));
                            }
                            else if (menuState == 2)
                            {

                                string tcvb = ResourceLoader.GetCachedString(31478);

                                if (languageCode == ResourceLoader.GetCachedString(17779))
                                {
                                    tcvb = ResourceLoader.GetCachedString(31431);
                                }
                                else if (languageCode == ResourceLoader.GetCachedString(16666))
                                {
                                    tcvb = ResourceLoader.GetCachedString(31444);
                                }

                                Size = (Loaded + ((FileIndex - Offset))) + 1;

                                GameObject.Find(ResourceLoader.GetCachedString(31487)).GetComponent<Text>().text = "" + Size;


                                // Longer ranks get a smaller font: over 999 gives 19, over 99
                                // gives 21, over 9 gives 25, and one digit keeps the current size.
                                if (Size > 999)
                                {
                                    GameObject.Find(ResourceLoader.GetCachedString(31487)).GetComponent<Text>().fontSize = 19;
                                }
                                else if (Size > 99)
                                {
                                    GameObject.Find(ResourceLoader.GetCachedString(31487)).GetComponent<Text>().fontSize = 21;
                                }
                                else if (Size > 9)
                                {
                                    GameObject.Find(ResourceLoader.GetCachedString(31487)).GetComponent<Text>().fontSize = 25;
                                }

                                // View 2 parses the value as an integer and formats it with a
                                // cached format string. View 0 shows the value as received.
                                GameObject.Find(ResourceLoader.GetCachedString(31392)).GetComponent<Text>().text = tcvb + int.Parse(Language).ToString(ResourceLoader.GetCachedString(31419));
                                GameObject.Find(ResourceLoader.GetCachedString(31420)).GetComponent<Text>().text = Token;

                                StartCoroutine(LoadRankPhotoRoutine(Region, CacheKey, FileIndex, AssetName, true));
                            }

                            GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex + ResourceLoader.GetCachedString(31078)).GetComponent<Text>().text = Token;

                            if (menuState != 2)
                            {
                                GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex + ResourceLoader.GetCachedString(31088)).GetComponent<Text>().text = Language;
                            }
                            else
                            {
                                GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex + ResourceLoader.GetCachedString(31088)).GetComponent<Text>().text = int.Parse(Language).ToString(ResourceLoader.GetCachedString(31419));
                            }


                            // The rank shown is Loaded + (FileIndex - Offset) + 1. With Loaded and
                            // Offset at 0 this is FileIndex + 1.
                            Size = (Loaded + ((FileIndex - Offset))) + 1;

                            GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex + ResourceLoader.GetCachedString(31087)).GetComponent<Text>().text = "" + Size;

                            // Row label sizes are 16, 19 or 23 for four, three or two digits.
                            if (Size > 999)
                            {
                                GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex + ResourceLoader.GetCachedString(31087)).GetComponent<Text>().fontSize = 16;
                            }
                            else if (Size > 99)
                            {
                                GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex + ResourceLoader.GetCachedString(31087)).GetComponent<Text>().fontSize = 19;
                            }
                            else if (Size > 9)
                            {
                                GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex + ResourceLoader.GetCachedString(31087)).GetComponent<Text>().fontSize = 23;
                            }

                            // Only visible rows raise Total; hidden marker slots advance FileIndex
                            // alone.
                            FileIndex++;
                            Total++;

                        }
                        else
                        {
                            Vector3 Position = new Vector3(0, FileIndex * (-55) + (((popupPanel.GetComponent<RectTransform>().sizeDelta.y) / 2) - 35), 0);

                            if ((GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex) == null))
                            {

                                GameObject curObj = (GameObject)Instantiate(rankObj, new Vector3(0, 0, 0), Quaternion.identity);

                                curObj.transform.SetParent(popupPanel.transform);

                                curObj.name = ResourceLoader.GetCachedString(31388) + FileIndex;

                                curObj.transform.localPosition = Position;

                                curObj.transform.localScale = new Vector3(0, 0, 1);


                            }
                            else
                            {

                                GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex).transform.localScale = new Vector3(0, 0, 1);
                            }

                            FileIndex++;
                        }


                    }
                    else if (menuState == 1)
                    {

                        // View 1 rows hold [0] an id compared with fbRewardCount and [1] the value
                        // shown.
                        string Region = Paths[0];
                        string Language = Paths[1];


                        // The player's own id sets Priority until the player's row has been
                        // placed. After that IsCancelled is true and later rows with that id are
                        // skipped, so the player appears once.
                        if (Region == fbRewardCount.ToString() && !IsCancelled)
                        {
                            Priority = FileIndex;
                        }

                        if ((!IsCancelled || (IsCancelled && Region != fbRewardCount.ToString())))
                        {
                            // Until the player's row is reached, each listed value is compared
                            // with the local TrackCount.
                            if (!IsReady)
                            {
                                int holdTPBTotal = 0;

                                if (int.TryParse(Language, out holdTPBTotal))
                                {
                                    // An integer value whose first character equals a cached
                                    // one-character string is rewritten as the parsed integer. On
                                    // the player's own row this also sets IsCancelled, which leads
                                    // to the post at the end.
                                    if ((Language.Length > 1 && Language.Substring(0, 1) == ResourceLoader.GetCachedString(19004)))
                                    {
                                        if (Region == fbRewardCount.ToString())
                                        {
                                            IsCancelled = true;
                                        }
                                        Language = holdTPBTotal.ToString();
                                    }

                                    // If the local value is higher, the player's own row shows the
                                    // local value instead. Otherwise the player's id and local
                                    // value take this slot, Priority points here, and Retries is
                                    // decreased to give the loop one more iteration. For example,
                                    // TrackCount 500 against a listed 450 puts the player here.
                                    if (TrackCount > holdTPBTotal)
                                    {
                                        if (Region == fbRewardCount.ToString())
                                        {
                                            Language = TrackCount.ToString();
                                            IsCancelled = true;
                                        }
                                        else
                                        {
                                            Region = fbRewardCount.ToString();
                                            Language = TrackCount.ToString();
                                            IsCancelled = true;
                                            Retries--;
                                            Priority = FileIndex;
                                        }
                                    }
                                }

                                // IsReady stops the comparisons once the player's row has been
                                // handled.
                                if ((Region == fbRewardCount.ToString()))
                                {
                                    IsReady = true;
                                }
                            }



                            // The name and photo come from the id that GameStatus.friendIdFB
                            // returns. A row is drawn only when that id is non-empty.
                            Version = GameStatus.friendIdFB(Region);

                            if (Version != string.Empty && Version != null)
                            {
                                Vector3 Position = new Vector3(0, FileIndex * (-55) + (((popupPanel.GetComponent<RectTransform>().sizeDelta.y) / 2) - 35), 0);

                                if ((GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex) == null))
                                {


                                    GameObject curObj = (GameObject)Instantiate(rankObj, new Vector3(0, 0, 0), Quaternion.identity);

                                    curObj.transform.parent = popupPanel.transform;

                                    curObj.name = ResourceLoader.GetCachedString(31388) + FileIndex;

                                    curObj.transform.localPosition = Position;

                                    curObj.transform.localScale = new Vector3(0.85f, 0.85f, 1);
                                }
                                else
                                {

                                    GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex).transform.localScale = new Vector3(0.85f, 0.85f, 1);
                                }


                                StartCoroutine(LoadRankPhotoRoutine(Version, CacheKey, FileIndex, AssetName, false));

                                GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex + ResourceLoader.GetCachedString(31078)).GetComponent<Text>().text = GameStatus.GetFriendName(Version);
                                GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex + ResourceLoader.GetCachedString(31088)).GetComponent<Text>().text = Language;
                                // The rank is FileIndex + 1. From the tenth row (FileIndex 9) on,
                                // the font drops to 23.
                                GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex + ResourceLoader.GetCachedString(31087)).GetComponent<Text>().text = "" + (FileIndex + 1);
                                if ((FileIndex > (8)))
                                {
                                    GameObject.Find(ResourceLoader.GetCachedString(31388) + FileIndex + ResourceLoader.GetCachedString(31087)).GetComponent<Text>().fontSize = 23;
                                }

                                FileIndex++;
                                Total++;
                            }
                        }
                    }



                    // On the tenth visible row the panel is sized for the whole list, so it can
                    // scroll while the remaining rows are still being added one per frame.
                    // IsLoading then skips the resize at the end.
                    if (Total == 10)
                    {
                        IsLoading = true;
                        isRankSynced = false;


                        // The height is the larger of rankPhotoIndex and 55 per piece plus 25.
                        // With 20 pieces that is 1125; if rankPhotoIndex were 1200, the panel
                        // would be 1200 high and centred at y 600.
                        if (rankPhotoIndex > ((Files.Length) * 55 + 25))
                        {
                            popupPanel.GetComponent<RectTransform>().localPosition = new Vector3(0, rankPhotoIndex / 2, 0);

                            popupPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(250, rankPhotoIndex);
                        }
                        else if (rankPhotoIndex != 0)
                        {

                            // Otherwise y is minus half the height: 20 pieces give (-1100 - 25) /
                            // 2 = -562 with integer division. The 51-piece list instead uses a
                            // fixed y of 1408, sizes for 50 rows (2775) and sets isRankSynced.
                            if (Files.Length != 51)
                            {
                                popupPanel.GetComponent<RectTransform>().localPosition = new Vector3(0, (((Files.Length) * (-55)) - 25) / 2, 0);
                            }
                            else
                            {
                                isRankSynced = true;

                                popupPanel.GetComponent<RectTransform>().localPosition = new Vector3(0, 1408, 0);
                            }



                            int sm = Files.Length;

                            if (sm == 51)
                            {
                                sm = 50;
                            }


                            popupPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(250, (sm * 55 + 25));
                        }

                        GameObject.Find(ResourceLoader.GetCachedString(28582)).GetComponent<Text>().enabled = false;
                    }

                    // One row per frame; the close and token checks run between frames.
                    yield return null;
                }

                // isRankSynced marks the 51-piece layout, where a count of 49 is raised to 50.
                if (isRankSynced && Total == 49)
                {
                    Total++;
                }

                // Remembers the player's row for the next run's colour reset and paints its three
                // labels red. Priority stays -1 when the player was not found.
                pendingRankId = Priority;

                if (GameObject.Find(ResourceLoader.GetCachedString(31388) + pendingRankId) != null)
                {
                    GameObject.Find(ResourceLoader.GetCachedString(31388) + pendingRankId + ResourceLoader.GetCachedString(31087)).GetComponent<Text>().color = new Color(0.8f, 0, 0);
                    GameObject.Find(ResourceLoader.GetCachedString(31388) + pendingRankId + ResourceLoader.GetCachedString(31078)).GetComponent<Text>().color = new Color(0.8f, 0, 0);
                    GameObject.Find(ResourceLoader.GetCachedString(31388) + pendingRankId + ResourceLoader.GetCachedString(31088)).GetComponent<Text>().color = new Color(0.8f, 0, 0);
                }

                // pageIndex 0 means no earlier count is known, either on the first run or after a
                // superseded run, so up to 50 slots are checked for hiding.
                if (pageIndex == 0)
                {
                    pageIndex = 50;
                }

                // Rows left over from a longer earlier list are hidden by scaling them to zero.
                // Going from 30 rows to 12 hides rows 12 to 29.
                if (pageIndex > Total)
                {
                    for (Retries = Total; Retries < pageIndex; Retries++)
                    {
                        if (GameObject.Find(ResourceLoader.GetCachedString(31388) + Retries) != null)
                        {
                            GameObject.Find(ResourceLoader.GetCachedString(31388) + Retries).transform.localScale = new Vector3(0, 0, 0);
                        }
                    }
                }

                // pageIndex and maxPageIndex now hold the visible row count, which the next run
                // and the final sizing use.
                pageIndex = Total;

                maxPageIndex = pageIndex;

                GameObject.Find(ResourceLoader.GetCachedString(28582)).GetComponent<Text>().enabled = false;
            }
            else
            {
                // Empty response: show the empty-list text and hide all 50 possible row slots.
                GameObject.Find(ResourceLoader.GetCachedString(28582)).GetComponent<Text>().enabled = false;

                GameObject.Find(ResourceLoader.GetCachedString(28189)).GetComponent<Text>().enabled = true;

                for (Retries = 0; Retries < 50; Retries++)
                {

                    if ((GameObject.Find(ResourceLoader.GetCachedString(31388) + Retries) != null))
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(31388) + Retries).transform.localScale = new Vector3(0, 0, 0);
                    }
                }
            }


            if (menuState == 2 && GameObject.Find(ResourceLoader.GetCachedString(31054)) != null)
            {
                GameObject.Find(ResourceLoader.GetCachedString(31054)).SetActive(false);

            }

            // Recorded again after the load, so a repeat call with the same asset and view takes
            // the quick reshow path below.
            nextSceneName = AssetName;
            rankTotalPages = menuState;


            if (HasFailed)
            {
                rankHelpButton.GetComponentInParent<Image>().enabled = true;
            }

        }
        else
        {

            // The same list is already loaded. The panel is shown again after 0.3 seconds, or
            // hidden with nextSceneName reset if the ranking was closed.
            if (!isRankOpen)
            {
                if (popupPanel.activeSelf)
                {
                    popupPanel.SetActive(false);
                }

                nextSceneName = ResourceLoader.GetCachedString(19004);
                yield break;
            }

            yield return new WaitForSeconds(0.3f);

            if (!popupPanel.activeSelf)
            {
                popupPanel.SetActive(true);
            }


            GameObject.Find(ResourceLoader.GetCachedString(28582)).GetComponent<Text>().enabled = false;

        }



        // Runs when fewer than ten rows became visible or the list was not rebuilt, and sizes the
        // panel from pageIndex. For example, 4 rows give 4 × 55 + 25 = 245; with rankPhotoIndex
        // 280 the panel is 280 high at y 140.
        if (!IsLoading)
        {

            if (rankPhotoIndex > (pageIndex) * 55 + 25)
            {
                popupPanel.GetComponent<RectTransform>().localPosition = new Vector3(0, rankPhotoIndex / 2, 0);

                popupPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(250, rankPhotoIndex);
            }
            else if (rankPhotoIndex != 0)
            {


                // isRankSynced keeps the fixed y of 1408 from the last 51-piece list.
                if (isRankSynced)
                {
                    popupPanel.GetComponent<RectTransform>().localPosition = new Vector3(0, 1408, 0);
                }
                else
                {

                    popupPanel.GetComponent<RectTransform>().localPosition = new Vector3(0, (((pageIndex) * (-55)) - 25) / 2, 0);

                }


                popupPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(250, (pageIndex * 55 + 25));

            }

        }


        // A flag of 1 in ErrorLogger under this asset and difficulty also triggers the post. It is
        // removed only after a post succeeds, so a failed post is tried again on a later call.
        if (ErrorLogger.GetInt(ResourceLoader.GetCachedString(22261) + AssetName + difficulty) == 1)
        {
            IsCancelled = true;
        }

        if (IsCancelled)
        {
            // Frame is read from SaveData under the same key as TrackCount, which came from
            // ErrorLogger instead.
            int Frame = SaveData.GetInt(ResourceLoader.GetCachedString(17664) + AssetName + difficulty);


            WWWForm UploadForm = new WWWForm();

            UploadForm.AddField(ResourceLoader.GetCachedString(19451), fbRewardCount);
            UploadForm.AddField(ResourceLoader.GetCachedString(19397), campaignId);
            UploadForm.AddField(ResourceLoader.GetCachedString(22088), Frame);
            UploadForm.AddField(ResourceLoader.GetCachedString(17664), AssetName);
            UploadForm.AddField(ResourceLoader.GetCachedString(22092), difficulty);
            UploadForm.AddField(ResourceLoader.GetCachedString(19363), nextTrackIndex);

            string Response = SaveData.GetString(ResourceLoader.GetCachedString(18948) + AssetName + difficulty);

            if (Response != string.Empty)
            {
                // The saved detail string is attached only when it splits into exactly ten parts
                // and part [2] equals Frame. Parts [3] to [9] become seven extra fields.
                string[] araysBa = Response.Split(new string[] { ResourceLoader.GetCachedString(18972) }, StringSplitOptions.None);

                if (araysBa.Length == 10 && int.Parse(araysBa[2], numberFormat) == Frame)
                {
                    UploadForm.AddField(ResourceLoader.GetCachedString(22080), araysBa[3]);
                    UploadForm.AddField(ResourceLoader.GetCachedString(22086), araysBa[4]);
                    UploadForm.AddField(ResourceLoader.GetCachedString(22098), araysBa[5]);
                    UploadForm.AddField(ResourceLoader.GetCachedString(22060), araysBa[6]);
                    UploadForm.AddField(ResourceLoader.GetCachedString(22072), araysBa[7]);
                    UploadForm.AddField(ResourceLoader.GetCachedString(22064), araysBa[8]);
                    UploadForm.AddField(ResourceLoader.GetCachedString(22027), araysBa[9]);
                }
            }

            // A hash over id, campaignId, Frame, asset, difficulty and nextTrackIndex, joined with
            // the row field separator, is added after all other fields.
            UploadForm.AddField(ResourceLoader.GetCachedString(19344), SaveData.HashKey("" + fbRewardCount + ResourceLoader.GetCachedString(19203) + campaignId + ResourceLoader.GetCachedString(19203) + Frame + ResourceLoader.GetCachedString(19203) + AssetName + ResourceLoader.GetCachedString(19203) + difficulty + ResourceLoader.GetCachedString(19203) + nextTrackIndex));

            // The post is awaited but its body is never read; only success or failure matters
            // here.
            WWW Download = new WWW(buildVersion + ResourceLoader.GetCachedString(22018), UploadForm);

            yield return Download;


            //checks if it had an error
            if (!string.IsNullOrEmpty(Download.error))
            {
                Debug.Log(Download.error);

            }
            else
            {

                if (ErrorLogger.GetInt(ResourceLoader.GetCachedString(22261) + AssetName + difficulty) == 1)
                {
                    ErrorLogger.Remove(ResourceLoader.GetCachedString(22261) + AssetName + difficulty);
                }
            }


        }

    }
}
