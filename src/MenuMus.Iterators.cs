/*
 * The nested classes are hand-written coroutine state machines that MenuMus passes to
 * StartCoroutine. Each MoveNext resumes at the step stored in state. To pause, it sets current to
 * what Unity should wait on (a WaitForSeconds, a web request operation, or null for one frame) and
 * returns true; it returns false when the routine is done. The routines share the owner's UI
 * objects and flags. RankPhotoLoader fills rank rows with photos from a memory cache, a file cache
 * or a download; the other routines play animations, wait a fixed delay, then set texts by
 * languageCode and toggle objects. Dispose ends a routine so no later step runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;
using Facebook.Unity;
using System.IO;


public partial class MenuMus : MonoBehaviour {

    /// <summary>
    /// Loads one photo into a rank row's RawImage. It tries GameStatus's texture cache first, then
    /// a file named cachePrefix + photoId + a suffix, then a download that fills both caches. State
    /// 0 is the first step, 1 waits on the file request, 2 polls the download, and -1 means
    /// finished.
    /// </summary>
    private sealed class RankPhotoLoader : IEnumerator, System.IDisposable, IEnumerator<object> {
        internal string photoId;
        /// <summary>
        /// Set in MoveNext from one of two cached strings, depending on isCurrentPlayer, and
        /// appended to the download URL; any value set by the caller is overwritten.
        /// </summary>
        internal string imageSize;
        internal bool isCurrentPlayer;
        /// <summary>
        /// Path prefix used both for the File.Exists check and for File.WriteAllBytes, so a
        /// successful download is found on disk by the next loader for the same photoId.
        /// </summary>
        internal string cachePrefix;
        internal UnityWebRequest cachedRequest;
        internal UnityWebRequest webRequest;
        internal UnityWebRequestAsyncOperation requestOperation;
        /// <summary>
        /// Combined with two cached strings to build the name of the row object that
        /// GameObject.Find looks up.
        /// </summary>
        internal int rankIndex;
        /// <summary>
        /// Compared with owner.serverUrlBackup in ApplyTexture; when they differ, the result is
        /// dropped unless isCurrentPlayer is set.
        /// </summary>
        internal string rankGroup;
        internal MenuMus owner;
        /// <summary>
        /// What Unity waits on after MoveNext returns true.
        /// </summary>
        internal object current;
        /// <summary>
        /// Set by Dispose; once set, a yielding step no longer stores a resume point, so the next
        /// MoveNext falls to default and ends.
        /// </summary>
        internal bool disposed;
        /// <summary>
        /// 0 before the first step and -1 once finished or while a step runs; any other value is
        /// the step to resume at.
        /// </summary>
        internal int state;

        public bool MoveNext() {
            int resumeState = state;
            // Clearing state before the step runs means a step that returns false, or throws,
            // leaves the routine finished; only a yielding step stores a resume point again.
            state = -1;
            switch (resumeState) {
                case 0:
                    // Memory hit: the photo is applied at once and the routine ends without
                    // yielding, so no frame is spent.
                    if (GameStatus.GetCachedTexture(photoId) != null) {
                        ApplyTexture();
                        return false;
                    }
                    imageSize = ResourceLoader.GetCachedString(21977);
                    if (isCurrentPlayer) {
                        imageSize = ResourceLoader.GetCachedString(28818);
                    }
                    // A file from an earlier download exists, so it is read through
                    // UnityWebRequestTexture with a prefix string before the path; Unity resumes
                    // in case 1 once that request completes.
                    if (File.Exists(cachePrefix + photoId + ResourceLoader.GetCachedString(21941))) {
                        cachedRequest = UnityWebRequestTexture.GetTexture(ResourceLoader.GetCachedString(17787) + cachePrefix + photoId + ResourceLoader.GetCachedString(21941));
                        current = cachedRequest.SendWebRequest();
                        if (!disposed) {
                            state = 1;
                        }
                        return true;
                    }
                    // Neither cache has the photo, so the URL is owner.buildVersion, a cached
                    // string, photoId, another cached string and imageSize. The first poll runs in
                    // this same call.
                    webRequest = UnityWebRequestTexture.GetTexture(owner.buildVersion + ResourceLoader.GetCachedString(21983) + photoId + ResourceLoader.GetCachedString(21924) + imageSize);
                    requestOperation = webRequest.SendWebRequest();
                    return PollDownload();
                case 1:
                    // If the rank panel was deactivated during the load, the texture is neither
                    // cached nor applied.
                    if (!owner.rankPainelGO.activeSelf) {
                        return false;
                    }
                    // On failure the error is only logged; ApplyTexture still runs and, finding
                    // nothing cached, shows owner.rankFoto.
                    if (cachedRequest.isNetworkError || cachedRequest.isHttpError) {
                        Debug.Log(cachedRequest.error);
                    } else {
                        GameStatus.CacheTexture(photoId, DownloadHandlerTexture.GetContent(cachedRequest));
                    }
                    ApplyTexture();
                    return false;
                case 2:
                    return PollDownload();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Called from case 0 right after sending and from case 2 on each later frame; yielding
        /// null means the request is checked once per frame.
        /// </summary>
        private bool PollDownload() {
            if (!requestOperation.isDone) {
                // Once the scene is being left, any download still running is aborted.
                // Polling continues until the operation reports done.
                if (owner.isLeavingScene) {
                    webRequest.Abort();
                }
                current = null;
                if (!disposed) {
                    state = 2;
                }
                return true;
            }
            // Same panel check as case 1: a hidden panel drops the finished download.
            if (!owner.rankPainelGO.activeSelf) {
                return false;
            }
            if (webRequest.isNetworkError || webRequest.isHttpError) {
                Debug.Log(webRequest.error);
            } else {
                GameStatus.CacheTexture(photoId, DownloadHandlerTexture.GetContent(webRequest));
                // The raw downloaded bytes go to the path case 0 checks, so the next load of this
                // photoId takes the file branch. Only a successful download writes the file.
                File.WriteAllBytes(cachePrefix + photoId + ResourceLoader.GetCachedString(21941), webRequest.downloadHandler.data);
            }
            ApplyTexture();
            return false;
        }

        /// <summary>
        /// Puts the cached texture, or owner.rankFoto when none is cached, into the row's RawImage,
        /// and for the current player also into a second RawImage.
        /// </summary>
        private void ApplyTexture() {
            // Skips when the row object no longer exists, or when rankGroup no longer equals
            // owner.serverUrlBackup for another player's photo. For example, rankGroup "A" against
            // "B" drops the result for other players but still applies the current player's photo.
            if (GameObject.Find(ResourceLoader.GetCachedString(31388) + rankIndex + ResourceLoader.GetCachedString(31380)) == null
                || (rankGroup != owner.serverUrlBackup && !isCurrentPlayer)) {
                return;
            }
            Texture texture = GameStatus.GetCachedTexture(photoId);
            if (texture == null) {
                texture = owner.rankFoto;
            }
            // The row object is looked up again by the same name rather than reused from the check
            // above.
            GameObject.Find(ResourceLoader.GetCachedString(31388) + rankIndex + ResourceLoader.GetCachedString(31380)).GetComponent<RawImage>().texture = texture;
            if (isCurrentPlayer) {
                GameObject.Find(ResourceLoader.GetCachedString(31066)).GetComponent<RawImage>().texture = texture;
            }
        }

        object IEnumerator<object>.Current {
            get { return current; }
        }

        object IEnumerator.Current {
            get { return current; }
        }

        /// <summary>
        /// State -1 makes the next MoveNext end, and disposed stops any later step from storing a
        /// resume point.
        /// </summary>
        public void Dispose() {
            disposed = true;
            state = -1;
        }

        /// <summary>
        /// A routine cannot be restarted; a new instance is needed.
        /// </summary>
        public void Reset() {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Shows the title. It matches bannerObject to adController.IsAdReady(), plays one animation,
    /// waits 0.4 s, then plays a second animation and sets a localized text.
    /// </summary>
    private sealed class AnimateTitleRoutine : IEnumerator, System.IDisposable, IEnumerator<object> {
        internal MenuMus owner;
        internal object current;
        internal bool disposed;
        internal int state;

        public bool MoveNext() {
            int resumeState = state;
            state = -1;
            switch (resumeState) {
                case 0:
                    if (owner.adController.IsAdReady()) {
                        // SetActive is called only when the banner's state actually has to change.
                        if (!owner.bannerObject.activeSelf) {
                            owner.bannerObject.SetActive(true);
                        }
                    } else if (owner.bannerObject.activeSelf) {
                        owner.bannerObject.SetActive(false);
                    }
                    GameObject.Find(ResourceLoader.GetCachedString(24470)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(19871));
                    current = new WaitForSeconds(0.4f);
                    if (!disposed) {
                        state = 1;
                    }
                    return true;
                case 1:
                    GameObject.Find(ResourceLoader.GetCachedString(24479)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(21451));
                    // Only three language codes are handled, one of them the literal "PT"; any
                    // other code leaves the text unchanged.
                    if (owner.languageCode == ResourceLoader.GetCachedString(17779)) {
                        GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(31061);
                    } else if (owner.languageCode == ResourceLoader.GetCachedString(16666)) {
                        GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(30983);
                    } else if (owner.languageCode == "PT") {
                        GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<Text>().text = ResourceLoader.GetCachedString(31228);
                    }
                    return false;
                default:
                    return false;
            }
        }

        object IEnumerator<object>.Current {
            get { return current; }
        }

        object IEnumerator.Current {
            get { return current; }
        }

        public void Dispose() {
            disposed = true;
            state = -1;
        }

        public void Reset() {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Starts ToggleRoutine(true) alongside itself and waits 0.4 s. It then fills two texts
    /// according to ad readiness and languageCode and plays the exit prompt's animations.
    /// </summary>
    private sealed class StarShortageRoutine : IEnumerator, System.IDisposable, IEnumerator<object> {
        internal MenuMus owner;
        internal object current;
        internal bool disposed;
        internal int state;

        public bool MoveNext() {
            int resumeState = state;
            state = -1;
            switch (resumeState) {
                case 0:
                    // StartCoroutine runs ToggleRoutine's first step before returning, so both
                    // routines begin in the same frame.
                    owner.StartCoroutine(owner.ToggleRoutine(true));
                    current = new WaitForSeconds(0.4f);
                    if (!disposed) {
                        state = 1;
                    }
                    return true;
                case 1:
                    // currentIndex is set to -1 here, while the hide routines later set it back to
                    // 0.
                    owner.currentIndex = -1;
                    if (owner.adController.IsAdReady()) {
                        // The default text is written first and then overwritten for two language
                        // codes, so any other code keeps the default.
                        GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(23752);
                        if (owner.languageCode == ResourceLoader.GetCachedString(17779)) {
                            GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(23731);
                        } else if (owner.languageCode == ResourceLoader.GetCachedString(16666)) {
                            GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(31184);
                        }
                        // The exit button is made interactable only when an ad is ready; the other
                        // branch leaves it as it was.
                        owner.exitButton.GetComponent<Button>().interactable = true;
                        // In this branch the second text depends on the literal "PT"; in the no-ad
                        // branch it depends on the cached string 16666.
                        if (owner.languageCode == "PT") {
                            GameObject.Find(ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(23149);
                        } else {
                            GameObject.Find(ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(16639);
                        }
                    } else {
                        GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25346);
                        if (owner.languageCode == ResourceLoader.GetCachedString(17779)) {
                            GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25561);
                        } else if (owner.languageCode == ResourceLoader.GetCachedString(16666)) {
                            GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(31134);
                        }
                        if (owner.languageCode == ResourceLoader.GetCachedString(16666)) {
                            GameObject.Find(ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25179);
                        } else {
                            GameObject.Find(ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25168);
                        }
                    }
                    // A zero x scale collapses that object horizontally while leaving it active.
                    GameObject.Find(ResourceLoader.GetCachedString(25131)).transform.localScale = new Vector3(0f, 1f, 1f);
                    owner.musPanel.transform.localScale = new Vector3(1f, 1f, 1f);
                    GameObject.Find(ResourceLoader.GetCachedString(25120)).GetComponent<Animator>().Play("pauseEsc");
                    GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Animator>().Play("sairShow");
                    GameObject.Find(ResourceLoader.GetCachedString(24079)).GetComponent<Button>().interactable = true;
                    // actionHandled is cleared only in this last step, once the prompt is set up.
                    owner.actionHandled = false;
                    return false;
                default:
                    return false;
            }
        }

        object IEnumerator<object>.Current {
            get { return current; }
        }

        object IEnumerator.Current {
            get { return current; }
        }

        public void Dispose() {
            disposed = true;
            state = -1;
        }

        public void Reset() {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Closes the rank panel. It starts the exit animations at once, waits 0.4 s, then hides the
    /// panel by scale and replays an animation on three other objects.
    /// </summary>
    private sealed class HideRankPanelRoutine : IEnumerator, System.IDisposable, IEnumerator<object> {
        internal bool muteAudio;
        internal MenuMus owner;
        internal object current;
        internal bool disposed;
        internal int state;

        public bool MoveNext() {
            int resumeState = state;
            state = -1;
            switch (resumeState) {
                case 0:
                    // isRankOpen is cleared at the start, but the static isRankShowing is cleared
                    // only after the wait, so for 0.4 s the two disagree.
                    owner.isRankOpen = false;
                    if (owner.popupPanel.activeSelf) {
                        owner.popupPanel.SetActive(false);
                    }
                    // muteAudio true skips the click sound.
                    if (!muteAudio) {
                        owner.audioSrc.GetComponent<AudioSource>().Play();
                    }
                    owner.rankPainelGO.GetComponent<Animator>().Play(ResourceLoader.GetCachedString(24562));
                    GameObject.Find(ResourceLoader.GetCachedString(24524)).GetComponent<Animator>().Play("configSai");
                    // Vertical scrolling is switched off while the exit animation plays.
                    GameObject.Find(ResourceLoader.GetCachedString(31414)).GetComponent<ScrollRect>().vertical = false;
                    current = new WaitForSeconds(0.4f);
                    if (!disposed) {
                        state = 1;
                    }
                    return true;
                case 1:
                    // A zero scale hides the panel but leaves it active, so
                    // rankPainelGO.activeSelf stays true and RankPhotoLoader instances do not stop
                    // at their panel check.
                    owner.rankPainelGO.transform.localScale = new Vector3(0f, 0f, 0f);
                    GameObject.Find(ResourceLoader.GetCachedString(24479)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(19871));
                    GameObject.Find(ResourceLoader.GetCachedString(24470)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(19871));
                    GameObject.Find(ResourceLoader.GetCachedString(24162)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(19871));
                    MenuMus.isRankShowing = false;
                    owner.currentIndex = 0;
                    return false;
                default:
                    return false;
            }
        }

        object IEnumerator<object>.Current {
            get { return current; }
        }

        object IEnumerator.Current {
            get { return current; }
        }

        public void Dispose() {
            disposed = true;
            state = -1;
        }

        public void Reset() {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Opens the multiplayer panel. When the no-friends object is showing, it first downloads and
    /// checks a status list, then fades that object out and shows the lobby.
    /// </summary>
    private sealed class OpenMultiplayerRoutine : IEnumerator, System.IDisposable, IEnumerator<object> {
        /// <summary>
        /// Reset on each start, and set to true while parsing when a matching record calls for it
        /// and the player level is outside 1..18.
        /// </summary>
        internal bool isRestricted;
        internal WWW download;
        /// <summary>
        /// The parsed download: one array per '|'-separated record, each holding that record's
        /// ';'-separated fields.
        /// </summary>
        internal string[][] records;
        internal MenuMus owner;
        internal object current;
        internal bool disposed;
        internal int state;

        public bool MoveNext() {
            int resumeState = state;
            state = -1;
            switch (resumeState) {
                case 0:
                    isRestricted = false;
                    owner.multiplayerGO.transform.localScale = new Vector3(1f, 1f, 1f);
                    owner.multiplayerGO.GetComponent<Animator>().Play(ResourceLoader.GetCachedString(23939));
                    owner.mpHeaderGO.GetComponent<Animator>().Play("configShow");
                    // The download happens only when mpNoFriendsGO is active; otherwise ShowLobby
                    // runs at once with isRestricted false.
                    if (owner.mpNoFriendsGO.activeSelf) {
                        owner.mpFriendsGO.SetActive(false);
                        download = new WWW(owner.buildVersion + ResourceLoader.GetCachedString(30813));
                        return PollDownload();
                    }
                    ShowLobby();
                    return false;
                case 1:
                    return PollDownload();
                // Reached 0.5 s after PollDownload started the fade-out.
                case 2:
                    owner.mpNoFriendsGO.SetActive(false);
                    ShowLobby();
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Yields null each frame until the WWW finishes. On an error, or on a record that blocks
        /// entry, it sets the no-friends text and ends with the lobby still hidden; otherwise it
        /// fades the no-friends object and waits 0.5 s before case 2.
        /// </summary>
        private bool PollDownload() {
            if (!download.isDone) {
                current = null;
                if (!disposed) {
                    state = 1;
                }
                return true;
            }
            if (!string.IsNullOrEmpty(download.error)) {
                SetNoFriendsText(30720, 30975, 30881);
                return false;
            }
            // For example, "a;b|c;d" becomes [["a","b"],["c","d"]].
            records = download.text.Split(new char[] { '|' }).Select<string, string[]>(SplitRecord).ToArray();
            for (int i = 0; i < records.Length; i++) {
                // Only the first record is tested against this pair of keys, and a match ends the
                // routine whatever records follow.
                if (i == 0 && records[i][0] == ResourceLoader.GetCachedString(19004) && records[i][1] == ResourceLoader.GetCachedString(20705)) {
                    SetNoFriendsText(30852, 32592, 32751);
                    return false;
                }
                // Only records whose first field equals owner.searchFilterKey are acted on; all
                // others are skipped.
                if (records[i][0] == owner.searchFilterKey) {
                    if (records[i][1] == ResourceLoader.GetCachedString(19206)) {
                        // Restricts players at level 0 or above 18: level 12 is not restricted,
                        // while 0 and 19 are. The loop continues, so a later matching record can
                        // still block entry.
                        if (owner.playerLevel > 18 || owner.playerLevel == 0) {
                            isRestricted = true;
                        }
                    } else if (records[i][1] == ResourceLoader.GetCachedString(20705)) {
                        SetNoFriendsText(30852, 32592, 32751);
                        return false;
                    } else if (records[i][1] == ResourceLoader.GetCachedString(32682)) {
                        SetNoFriendsText(32684, 32372, 32277);
                        return false;
                    }
                }
            }
            // Reached only when no record blocked entry.
            owner.mpNoFriendsGO.GetComponent<Animator>().Play("configSai");
            current = new WaitForSeconds(0.5f);
            if (!disposed) {
                state = 2;
            }
            return true;
        }

        /// <summary>
        /// Writes the default text, then overwrites it for two language codes; other codes keep the
        /// default.
        /// </summary>
        private void SetNoFriendsText(int defaultTextKey, int firstLanguageTextKey, int secondLanguageTextKey) {
            owner.mpNoFriendsGO.GetComponent<Text>().text = ResourceLoader.GetCachedString(defaultTextKey);
            if (owner.languageCode == ResourceLoader.GetCachedString(17779)) {
                owner.mpNoFriendsGO.GetComponent<Text>().text = ResourceLoader.GetCachedString(firstLanguageTextKey);
            } else if (owner.languageCode == ResourceLoader.GetCachedString(16666)) {
                owner.mpNoFriendsGO.GetComponent<Text>().text = ResourceLoader.GetCachedString(secondLanguageTextKey);
            }
        }

        /// <summary>
        /// Shows the friends part if it is hidden, then decides which lobby controls are visible
        /// from autoLoadFlag and adCooldownSeconds.
        /// </summary>
        private void ShowLobby() {
            if (!owner.mpFriendsGO.activeSelf) {
                owner.mpFriendsGO.SetActive(true);
                // Restricted players lose the quick option; unrestricted players keep it, but the
                // join button's Button component is disabled.
                if (isRestricted) {
                    owner.mpQuickGO.SetActive(false);
                } else {
                    owner.mpJoinButton.GetComponent<Button>().enabled = false;
                }
                owner.mpFriendsGO.GetComponent<Animator>().Play("configShow");
            }
            // A plain string comparison: only exactly "true" counts.
            if (owner.autoLoadFlag == "true") {
                owner.mpFacebookGO.SetActive(false);
                owner.mpAvisoFB.SetActive(false);
                // A value of 1 shows join and create. Any other value shows invite and loading,
                // hides the lobby, and shows the ad panel only when an ad is ready.
                if (owner.adCooldownSeconds == 1) {
                    owner.mpJoinGO.SetActive(true);
                    owner.mpCreateGO.SetActive(true);
                    owner.mpInviteGO.SetActive(false);
                    owner.adPanel.SetActive(false);
                    owner.mpLoadingGO.SetActive(false);
                } else {
                    if (owner.adController.IsAdReady()) {
                        if (!owner.adPanel.activeSelf) {
                            owner.adPanel.SetActive(true);
                        }
                    } else if (owner.adPanel.activeSelf) {
                        owner.adPanel.SetActive(false);
                    }
                    owner.mpLobbyGO.SetActive(false);
                    owner.mpInviteGO.SetActive(true);
                    owner.mpLoadingGO.SetActive(true);
                }
            } else {
                // When the flag is not "true", mpFacebookGO and mpAvisoFB are left as they are,
                // while join, create, invite, ad and loading are all hidden.
                owner.mpCreateGO.SetActive(false);
                owner.mpJoinGO.SetActive(false);
                owner.mpInviteGO.SetActive(false);
                owner.adPanel.SetActive(false);
                owner.mpLoadingGO.SetActive(false);
            }
        }

        object IEnumerator<object>.Current {
            get { return current; }
        }

        object IEnumerator.Current {
            get { return current; }
        }

        public void Dispose() {
            disposed = true;
            state = -1;
        }

        public void Reset() {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// No empty entries are removed: "a;;b" gives three fields, and "" gives one empty field.
        /// </summary>
        private static string[] SplitRecord(string record) {
            return record.Split(new char[] { ';' });
        }
    }

    /// <summary>
    /// Two steps: start hiding the multiplayer panel, then after 0.4 s fill in and show the exit
    /// prompt.
    /// </summary>
    private sealed class MpStarShortageRoutine : IEnumerator, System.IDisposable, IEnumerator<object> {
        internal MenuMus owner;
        internal object current;
        internal bool disposed;
        internal int state;

        public bool MoveNext() {
            int resumeState = state;
            state = -1;
            switch (resumeState) {
                case 0:
                    // This matches StarShortageRoutine but uses CreateHideMultiplayerRoutine and a
                    // different text key for the second language. It ends by clearing isMpOpen
                    // instead of actionHandled.
                    owner.StartCoroutine(owner.CreateHideMultiplayerRoutine(true));
                    current = new WaitForSeconds(0.4f);
                    if (!disposed) {
                        state = 1;
                    }
                    return true;
                case 1:
                    owner.currentIndex = -1;
                    if (owner.adController.IsAdReady()) {
                        GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(23752);
                        if (owner.languageCode == ResourceLoader.GetCachedString(17779)) {
                            GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(23731);
                        } else if (owner.languageCode == ResourceLoader.GetCachedString(16666)) {
                            GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25456);
                        }
                        owner.exitButton.GetComponent<Button>().interactable = true;
                        if (owner.languageCode == "PT") {
                            GameObject.Find(ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(23149);
                        } else {
                            GameObject.Find(ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(16639);
                        }
                    } else {
                        GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25346);
                        if (owner.languageCode == ResourceLoader.GetCachedString(17779)) {
                            GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25561);
                        } else if (owner.languageCode == ResourceLoader.GetCachedString(16666)) {
                            GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25489);
                        }
                        if (owner.languageCode == ResourceLoader.GetCachedString(16666)) {
                            GameObject.Find(ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25179);
                        } else {
                            GameObject.Find(ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25168);
                        }
                    }
                    GameObject.Find(ResourceLoader.GetCachedString(25131)).transform.localScale = new Vector3(0f, 1f, 1f);
                    owner.musPanel.transform.localScale = new Vector3(1f, 1f, 1f);
                    GameObject.Find(ResourceLoader.GetCachedString(25120)).GetComponent<Animator>().Play("pauseEsc");
                    GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<Animator>().Play("sairShow");
                    GameObject.Find(ResourceLoader.GetCachedString(24079)).GetComponent<Button>().interactable = true;
                    // isMpOpen is cleared only after the prompt is set up.
                    owner.isMpOpen = false;
                    return false;
                default:
                    return false;
            }
        }

        object IEnumerator<object>.Current {
            get { return current; }
        }

        object IEnumerator.Current {
            get { return current; }
        }

        public void Dispose() {
            disposed = true;
            state = -1;
        }

        public void Reset() {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Closes the multiplayer panel: it plays the exit animations, waits 0.4 s, then sets a zero
    /// scale and resets currentIndex.
    /// </summary>
    private sealed class HideMultiplayerRoutine : IEnumerator, System.IDisposable, IEnumerator<object> {
        internal bool wasOpen;
        internal MenuMus owner;
        internal object current;
        internal bool disposed;
        internal int state;

        public bool MoveNext() {
            int resumeState = state;
            state = -1;
            switch (resumeState) {
                case 0:
                    // wasOpen true skips the click sound.
                    if (!wasOpen) {
                        owner.audioSrc.GetComponent<AudioSource>().Play();
                    }
                    owner.multiplayerGO.GetComponent<Animator>().Play(ResourceLoader.GetCachedString(24562));
                    owner.mpHeaderGO.GetComponent<Animator>().Play("configSai");
                    current = new WaitForSeconds(0.4f);
                    if (!disposed) {
                        state = 1;
                    }
                    return true;
                case 1:
                    // As with the rank panel, a zero scale hides multiplayerGO without
                    // deactivating it.
                    owner.multiplayerGO.transform.localScale = new Vector3(0f, 0f, 0f);
                    owner.currentIndex = 0;
                    return false;
                default:
                    return false;
            }
        }

        object IEnumerator<object>.Current {
            get { return current; }
        }

        object IEnumerator.Current {
            get { return current; }
        }

        public void Dispose() {
            disposed = true;
            state = -1;
        }

        public void Reset() {
            throw new System.NotSupportedException();
        }
    }

    private sealed partial class ShowMpLobbyRoutine : IEnumerator, System.IDisposable, IEnumerator<object> {
        internal MenuMus owner;
        internal object current;
        internal bool disposed;
        internal int state;

        public bool MoveNext() {
            int resumeState = state;
            state = -1;
            switch (resumeState) {
                case 0:
                    // The status object is animated only if it is active, but the 0.6 s wait
                    // happens either way, so the lobby appears after the same delay.
                    if (owner.mpStatusGO.activeSelf) {
                        owner.mpStatusGO.GetComponent<Animator>().Play(ResourceLoader.GetCachedString(19871));
                    }
                    current = new WaitForSeconds(0.6f);
                    if (!disposed) {
                        state = 1;
                    }
                    return true;
                case 1:
                    // The lobby is activated first if needed, because ShowLobby in
                    // OpenMultiplayerRoutine can leave it inactive, and the Animator only plays on
                    // an active object.
                    if (!owner.mpLobbyGO.activeSelf) {
                        owner.mpLobbyGO.SetActive(true);
                    }
                    owner.mpLobbyGO.GetComponent<Animator>().Play(ResourceLoader.GetCachedString(21451));
                    return false;
                default:
                    return false;
            }
        }

        object IEnumerator<object>.Current {
            get { return current; }
        }

        object IEnumerator.Current {
            get { return current; }
        }

        public void Dispose() {
            disposed = true;
            state = -1;
        }

        public void Reset() {
            throw new System.NotSupportedException();
        }
    }
}
