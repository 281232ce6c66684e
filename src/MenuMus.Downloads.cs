/*
 * Coroutines that drive menu panel transitions and song and image downloads. The hide routines
 * play exit animations, wait 0.4 s and then scale their panel to zero. DownloadAssetsRoutine opens
 * a progress panel, fetches files one by one through WWW, saves each under persistentDataPath and
 * widens a bar's x scale as it goes. MessageBoxCloseRoutine closes that panel and holds
 * isPreviewing true for about 0.8 s, and every download loop polls that flag once per frame and
 * stops when it sees it. ImageLoadRoutine takes a texture from a disk cache or downloads and
 * caches it, then puts it on a RawImage found by name.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;

public partial class MenuMus : MonoBehaviour
{
    /// <summary>
    /// Hides the config panel and turns off scrolling on the found ScrollRect. configGO is scaled
    /// to zero only after the 0.4 s wait, so the exit animations can play on a visible panel before
    /// it disappears. Started only controls the sound: false plays the audioSrc clip, and true
    /// hides silently.
    /// </summary>
    IEnumerator ConfigHideRoutine(bool Started)
    {
        if (!Started)
        {
            audioSrc.GetComponent<AudioSource>().Play();
        }
        configGO.GetComponent<Animator>().Play(ResourceLoader.GetCachedString(24562));
        GameObject.Find(ResourceLoader.GetCachedString(23964)).GetComponent<Animator>().Play("configSai");
        GameObject.Find(ResourceLoader.GetCachedString(24013)).GetComponent<ScrollRect>().enabled = false;
        yield return new WaitForSeconds(0.4f);
        configGO.transform.localScale = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Does nothing when this object has no Aviso component, and avisoPending then keeps its value.
    /// Otherwise avisoPending is cleared only after the wait, so code reading that flag treats the
    /// notice as pending until the panel is already at zero scale.
    /// </summary>
    IEnumerator AvisoHideRoutine(bool muted)
    {
        if (GetComponent<Aviso>() != null)
        {
            GetComponent<Aviso>().HideNotice();
            if (!muted)
            {
                audioSrc.GetComponent<AudioSource>().Play();
            }
            avisoGO.GetComponent<Animator>().Play(ResourceLoader.GetCachedString(24562));
            GameObject.Find(ResourceLoader.GetCachedString(23657)).GetComponent<Animator>().Play("configSai");
            yield return new WaitForSeconds(0.4f);
            avisoGO.transform.localScale = new Vector3(0, 0, 0);
            avisoPending = false;
        }
    }

    /// <summary>
    /// Locks confirmButtonGO while an animation plays, unlocks it after 0.6 s and then starts
    /// MusicRoutine(true, false).
    /// </summary>
    IEnumerator ButtonEnableRoutine()
    {
        confirmButtonGO.GetComponent<Button>().interactable = false;
        // fadeTimer is an absolute real-time deadline, not a duration: at realtimeSinceStartup
        // 10.0 it becomes 12.0.
        fadeTimer = Time.realtimeSinceStartup + 2f;
        GameObject.Find(ResourceLoader.GetCachedString(30304)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(19363));
        yield return new WaitForSeconds(0.6f);
        confirmButtonGO.GetComponent<Button>().interactable = true;
        StartCoroutine(MusicRoutine(true, false));
    }

    /// <summary>
    /// Sets the download option toggle from mode and saves mode through SaveData.SetInt. The layout
    /// components are turned on only while the list rebuilds and are turned off again after about
    /// 1.5 seconds.
    /// </summary>
    IEnumerator PermissionStateRoutine(int mode)
    {
        // Only mode 1 switches the toggle on, and every other value, 0 or negative included,
        // switches it off. The raw mode is still what SaveData stores below, so a later read can
        // return values other than 0 and 1.
        if (mode == 1)
        {
            GameObject.Find(ResourceLoader.GetCachedString(23855)).GetComponent<Toggle>().isOn = true;
        }
        else
        {
            GameObject.Find(ResourceLoader.GetCachedString(23855)).GetComponent<Toggle>().isOn = false;
        }
        // With ContentSizeFitter and VerticalLayoutGroup enabled, Unity's layout system sizes and
        // places the panel's children during the rebuild. Once they are disabled again, the last
        // computed layout stays fixed.
        downloadPanelGO.GetComponent<ContentSizeFitter>().enabled = true;
        downloadPanelGO.GetComponent<VerticalLayoutGroup>().enabled = true;
        footerGO.GetComponent<Button>().enabled = false;
        footerGO.GetComponent<Button>().enabled = true;
        // Footer and header buttons end up non-interactable, and this routine never gives them
        // back. Only confirmButtonGO is re-enabled, after the first wait.
        footerGO.GetComponent<Button>().interactable = false;
        footerGO.GetComponent<Animator>().Play(ResourceLoader.GetCachedString(19871));
        headerGO.GetComponent<Button>().enabled = false;
        headerGO.GetComponent<Button>().enabled = true;
        headerGO.GetComponent<Button>().interactable = false;
        headerGO.GetComponent<Animator>().Play(ResourceLoader.GetCachedString(19871));
        // The 1.8 s deadline outlasts the routine's three 0.5 s waits, which total 1.5 s.
        fadeTimer = Time.realtimeSinceStartup + 1.8f;
        SaveData.SetInt(ResourceLoader.GetCachedString(23995), mode);
        // GameObject.Find returns null for missing or inactive objects, so the animation is
        // skipped rather than throwing.
        if (GameObject.Find(ResourceLoader.GetCachedString(30332)) != null)
        {
            GameObject.Find(ResourceLoader.GetCachedString(30332)).GetComponent<Animator>().Play("configSai");
        }
        yield return new WaitForSeconds(0.5f);
        RefreshPlaylistLayout();
        confirmButtonGO.GetComponent<Button>().interactable = true;
        yield return new WaitForSeconds(0.5f);
        // Turning listLayoutGO off and on in the same frame runs OnDisable and then OnEnable on it
        // and its active children.
        listLayoutGO.SetActive(false);
        listLayoutGO.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        downloadPanelGO.GetComponent<ContentSizeFitter>().enabled = false;
        downloadPanelGO.GetComponent<VerticalLayoutGroup>().enabled = false;
        emptyStateGO.SetActive(false);
    }

    /// <summary>
    /// Closes the download panel. Screen.sleepTimeout goes back to 60 s, the controls found here
    /// plus exitButton and nextButtonGO become non-interactable, and the progress bar drops to zero
    /// width at once. Nothing here re-enables those buttons.
    /// </summary>
    IEnumerator MessageBoxCloseRoutine(bool skipReset)
    {
        Screen.sleepTimeout = 60;
        isPreviewing = true;
        GameObject.Find(ResourceLoader.GetCachedString(25120)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(20198));
        GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(23445));
        GameObject.Find(ResourceLoader.GetCachedString(24079)).GetComponent<Button>().interactable = false;
        exitButton.GetComponent<Button>().interactable = false;
        nextButtonGO.GetComponent<Button>().interactable = false;
        GameObject.Find(ResourceLoader.GetCachedString(24088)).GetComponent<Button>().interactable = false;
        GameObject.Find(ResourceLoader.GetCachedString(25131)).transform.localScale = new Vector3(0, 1, 1);
        yield return new WaitForSeconds(0.4f);
        clickSoundPlayed = false;
        // musPanel collapses only after the first 0.4 s, once its exit animation has had time to
        // run.
        musPanel.transform.localScale = new Vector3(0, 1, 1);
        yield return new WaitForSeconds(0.4f);
        // With skipReset false, currentIndex returns to 0. With true, the caller's position is
        // kept.
        if (!skipReset)
        {
            currentIndex = 0;
        }
        // A download is cancelled only if one of its loops runs its frame check during these
        // roughly 0.8 s of waits, while isPreviewing is true.
        isPreviewing = false;
    }

    /// <summary>
    /// Downloads a song's files one after another and writes each to persistentDataPath under a
    /// name from SaveData.HashKey. The bar's x scale marks progress. Categories 1 and 4 take four files
    /// and end in ShowRankPanel, and category 2 takes six and ends in LoadSongData. Any other
    /// category gets only the first three and reaches neither call.
    /// </summary>
    IEnumerator DownloadAssetsRoutine(int category, int itemId)
    {
        // Keeps the screen awake during long downloads. MessageBoxCloseRoutine sets the timeout
        // back to 60 seconds.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // The label stays empty unless the user id matches or the category is 1, 2 or 4. The
        // category blocks run later and overwrite it, so category 2 with a matching user shows the
        // category-2 text.
        string label = string.Empty;
        if (cachedUserId == ResourceLoader.GetCachedString(26449))
        {
            label = ResourceLoader.GetCachedString(30327);
            // Two language codes pick their own variants. Any other languageCode keeps the default
            // chosen just above.
            if (languageCode == ResourceLoader.GetCachedString(17779))
            {
                label = ResourceLoader.GetCachedString(30445);
            }
            else if (languageCode == ResourceLoader.GetCachedString(16666))
            {
                label = ResourceLoader.GetCachedString(30351);
            }
        }
        if (category == 1 || category == 4)
        {
            label = ResourceLoader.GetCachedString(29998);
            if (languageCode == ResourceLoader.GetCachedString(17779))
            {
                label = ResourceLoader.GetCachedString(27450);
            }
            else if (languageCode == ResourceLoader.GetCachedString(16666))
            {
                label = ResourceLoader.GetCachedString(27883);
            }
        }
        else if (category == 2)
        {
            label = ResourceLoader.GetCachedString(29967);
            if (languageCode == ResourceLoader.GetCachedString(17779))
            {
                label = ResourceLoader.GetCachedString(30178);
            }
            else if (languageCode == ResourceLoader.GetCachedString(16666))
            {
                label = ResourceLoader.GetCachedString(30171);
            }
        }
        GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = label;
        // This second text depends only on languageCode, never on category or user.
        if (languageCode == ResourceLoader.GetCachedString(16666))
        {
            GameObject.Find(ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25179);
        }
        else
        {
            GameObject.Find(ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25168);
        }
        // Opens the panel at full size and makes its control interactable. MessageBoxCloseRoutine
        // reverses both.
        musPanel.transform.localScale = new Vector3(1, 1, 1);
        GameObject.Find(ResourceLoader.GetCachedString(25120)).GetComponent<Animator>().Play("pauseEsc");
        GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Animator>().Play("sairShow");
        GameObject.Find(ResourceLoader.GetCachedString(24079)).GetComponent<Button>().interactable = true;

        // Each request is awaited inside the loop because the isPreviewing check runs once per
        // frame. That flag is set by MessageBoxCloseRoutine when the panel closes, so closing stops
        // the sequence before any further file is written. Files already saved stay on disk.
        WWW requestOne = new WWW(buildVersion + ResourceLoader.GetCachedString(30140) + itemId + ResourceLoader.GetCachedString(30101));
        while (!requestOne.isDone)
        {
            if (isPreviewing)
            {
                yield break;
            }
            yield return null;
        }
        // A failed request calls SetStatusText(1) and stops. Nothing is written for the failed
        // file, and files saved by earlier steps remain on disk.
        if (!string.IsNullOrEmpty(requestOne.error))
        {
            SetStatusText(1);
            yield break;
        }
        // Each local name hashes a shared prefix, itemId and a suffix per file. The same item
        // therefore always maps to the same paths, and File.WriteAllBytes replaces any existing
        // copy.
        string hashOne = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + itemId + ResourceLoader.GetCachedString(17805));
        string pathOne = Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + hashOne + ResourceLoader.GetCachedString(16449);
        File.WriteAllBytes(pathOne, requestOne.bytes);
        // Categories 1 and 4 advance the bar by 0.05 per small file (0.05, 0.1, 0.15), leaving the
        // rest to the fourth file's live progress. Others step by 0.2 (0.2, 0.4, 0.6), then
        // category 2 goes to 0.75, 0.9 and 1.0. Any other category stops at 0.6 with the panel
        // still open.
        if (category == 1 || category == 4)
        {
            GameObject.Find(ResourceLoader.GetCachedString(25131)).transform.localScale = new Vector3(0.05f, 1, 1);
        }
        else
        {
            GameObject.Find(ResourceLoader.GetCachedString(25131)).transform.localScale = new Vector3(0.2f, 1, 1);
        }

        WWW requestTwo = new WWW(buildVersion + ResourceLoader.GetCachedString(30140) + itemId + ResourceLoader.GetCachedString(29803));
        while (!requestTwo.isDone)
        {
            if (isPreviewing)
            {
                yield break;
            }
            yield return null;
        }
        if (!string.IsNullOrEmpty(requestTwo.error))
        {
            SetStatusText(1);
            yield break;
        }
        string hashTwo = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + itemId + ResourceLoader.GetCachedString(18946));
        string pathTwo = Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + hashTwo + ResourceLoader.GetCachedString(16449);
        File.WriteAllBytes(pathTwo, requestTwo.bytes);
        if (category == 1 || category == 4)
        {
            GameObject.Find(ResourceLoader.GetCachedString(25131)).transform.localScale = new Vector3(0.1f, 1, 1);
        }
        else
        {
            GameObject.Find(ResourceLoader.GetCachedString(25131)).transform.localScale = new Vector3(0.4f, 1, 1);
        }

        WWW requestThree = new WWW(buildVersion + ResourceLoader.GetCachedString(30140) + itemId + ResourceLoader.GetCachedString(29793));
        while (!requestThree.isDone)
        {
            if (isPreviewing)
            {
                yield break;
            }
            yield return null;
        }
        if (!string.IsNullOrEmpty(requestThree.error))
        {
            SetStatusText(1);
            yield break;
        }
        string hashThree = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + itemId + ResourceLoader.GetCachedString(18944));
        string pathThree = Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + hashThree + ResourceLoader.GetCachedString(16449);
        File.WriteAllBytes(pathThree, requestThree.bytes);
        if (category == 1 || category == 4)
        {
            GameObject.Find(ResourceLoader.GetCachedString(25131)).transform.localScale = new Vector3(0.15f, 1, 1);
        }
        else
        {
            GameObject.Find(ResourceLoader.GetCachedString(25131)).transform.localScale = new Vector3(0.6f, 1, 1);
        }

        if (category == 1 || category == 4)
        {
            WWW requestFour = new WWW(buildVersion + ResourceLoader.GetCachedString(30140) + itemId + ResourceLoader.GetCachedString(29799));
            while (!requestFour.isDone)
            {
                // The bar follows live progress only above 0.15, so it never falls back below the
                // value set after the third file. At progress 0.1 it stays at 0.15, and at 0.5 it
                // shows 0.5.
                if (requestFour.progress > 0.15f)
                {
                    GameObject.Find(ResourceLoader.GetCachedString(25131)).transform.localScale = new Vector3(requestFour.progress, 1, 1);
                }
                if (isPreviewing)
                {
                    // The bar is reset only on this path. On the other cancel paths
                    // MessageBoxCloseRoutine has already set it to zero.
                    GameObject.Find(ResourceLoader.GetCachedString(25131)).transform.localScale = new Vector3(0, 1, 1);
                    yield break;
                }
                yield return null;
            }
            if (!string.IsNullOrEmpty(requestFour.error))
            {
                SetStatusText(1);
                yield break;
            }
            // Unlike the other files, this hash has no suffix, only the prefix and itemId.
            string hashFour = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + itemId);
            string pathFour = Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + hashFour + ResourceLoader.GetCachedString(16449);
            File.WriteAllBytes(pathFour, requestFour.bytes);
            // Set before ShowRankPanel. MessageBoxCloseRoutine clears it again after its first
            // wait.
            clickSoundPlayed = true;
            // Reached only when all four files for category 1 or 4 have been written.
            ShowRankPanel();
        }
        else if (category == 2)
        {
            WWW requestFive = new WWW(buildVersion + ResourceLoader.GetCachedString(30140) + itemId + ResourceLoader.GetCachedString(29818));
            while (!requestFive.isDone)
            {
                if (isPreviewing)
                {
                    yield break;
                }
                yield return null;
            }
            if (!string.IsNullOrEmpty(requestFive.error))
            {
                SetStatusText(1);
                yield break;
            }
            string hashFive = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + itemId + ResourceLoader.GetCachedString(29809));
            string pathFive = Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + hashFive + ResourceLoader.GetCachedString(16449);
            File.WriteAllBytes(pathFive, requestFive.bytes);
            GameObject.Find(ResourceLoader.GetCachedString(25131)).transform.localScale = new Vector3(0.75f, 1, 1);

            WWW requestSix = new WWW(buildVersion + ResourceLoader.GetCachedString(30140) + itemId + ResourceLoader.GetCachedString(29813));
            while (!requestSix.isDone)
            {
                if (isPreviewing)
                {
                    yield break;
                }
                yield return null;
            }
            if (!string.IsNullOrEmpty(requestSix.error))
            {
                SetStatusText(1);
                yield break;
            }
            string hashSix = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + itemId + ResourceLoader.GetCachedString(30547));
            string pathSix = Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + hashSix + ResourceLoader.GetCachedString(16449);
            File.WriteAllBytes(pathSix, requestSix.bytes);
            GameObject.Find(ResourceLoader.GetCachedString(25131)).transform.localScale = new Vector3(0.9f, 1, 1);

            WWW requestSeven = new WWW(buildVersion + ResourceLoader.GetCachedString(30140) + itemId + ResourceLoader.GetCachedString(29771));
            while (!requestSeven.isDone)
            {
                if (isPreviewing)
                {
                    yield break;
                }
                yield return null;
            }
            if (!string.IsNullOrEmpty(requestSeven.error))
            {
                SetStatusText(1);
                yield break;
            }
            string hashSeven = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + itemId + ResourceLoader.GetCachedString(17668));
            string pathSeven = Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + hashSeven + ResourceLoader.GetCachedString(16449);
            File.WriteAllBytes(pathSeven, requestSeven.bytes);
            GameObject.Find(ResourceLoader.GetCachedString(25131)).transform.localScale = new Vector3(1, 1, 1);
            // Runs only after all six files for category 2 are on disk and the bar is full.
            LoadSongData(true, false);
        }
    }

    /// <summary>
    /// Both branches key the cache on a hash of a prefix plus folderName and fileName, so the same
    /// pair always finds the same file. With useAltSource false, the URL uses only fileName and its
    /// suffix, but folderName still enters the cache key. Any load error ends the routine quietly
    /// and leaves the target's current texture unchanged.
    /// </summary>
    IEnumerator ImageLoadRoutine(string folderName, string fileName, bool useAltSource, string targetName)
    {
        string cacheName = SaveData.HashKey(ResourceLoader.GetCachedString(29774) + folderName + fileName);
        string cachePath = Application.persistentDataPath + ResourceLoader.GetCachedString(16500) + cacheName + ResourceLoader.GetCachedString(16449);
        if (File.Exists(cachePath))
        {
            WWW cachedLoad = new WWW(ResourceLoader.GetCachedString(16434) + cachePath);
            while (!cachedLoad.isDone)
            {
                yield return null;
            }
            if (!string.IsNullOrEmpty(cachedLoad.error))
            {
                yield break;
            }
            // The target is found by targetName plus a fixed suffix. If that object is missing or
            // inactive, the loaded texture is discarded.
            if (GameObject.Find(targetName + ResourceLoader.GetCachedString(29703)) != null)
            {
                GameObject.Find(targetName + ResourceLoader.GetCachedString(29703)).GetComponent<RawImage>().texture = cachedLoad.texture;
            }
        }
        else
        {
            WWW download;
            if (!useAltSource)
            {
                download = new WWW(buildVersion + ResourceLoader.GetCachedString(29762) + fileName + ResourceLoader.GetCachedString(29818));
            }
            else
            {
                download = new WWW(buildVersion + ResourceLoader.GetCachedString(29758) + folderName + fileName);
            }
            while (!download.isDone)
            {
                yield return null;
            }
            if (!string.IsNullOrEmpty(download.error))
            {
                yield break;
            }
            // The download is cached only when this directory under persistentDataPath already
            // exists. Otherwise the texture is still shown but fetched again next time.
            if (Directory.Exists(Application.persistentDataPath + ResourceLoader.GetCachedString(16440)))
            {
                File.WriteAllBytes(cachePath, download.bytes);
            }
            if (GameObject.Find(targetName + ResourceLoader.GetCachedString(29703)) != null)
            {
                GameObject.Find(targetName + ResourceLoader.GetCachedString(29703)).GetComponent<RawImage>().texture = download.texture;
            }
        }
    }
}
