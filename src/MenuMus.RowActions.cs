/*
 * Handles the song menu's row taps, option panels, search, next-track purchase, storage permission
 * and settings toggles. currentIndex holds the selected row (-1 for none) and currentIndex2 the
 * row whose option panel is open (-1 for none). ToggleOptionPanel, SelectMusicOption and
 * HandleOptionTap share these fields with isHeld to tell a tap from a hold. Row buttons are wired
 * through small handler objects that keep a row index and call back into this class. Permission
 * and filter changes update permissionState or filterMode and then restart a coroutine that
 * rebuilds the list or download state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using PartaGames.Android;

public partial class MenuMus : MonoBehaviour {

    /// <summary>
    /// Clearing currentIndex to -1 marks no song as selected, so the rank panel shows the general
    /// ranking.
    /// </summary>
    void ShowGeneralRanking(){
        currentIndex = -1;
        audioSrc.GetComponent<AudioSource> ().Play ();
        ShowRankPanel ();
    }
    /// <summary>
    /// Clears the selection and plays the click sound, then hands off to the coroutine that opens
    /// multiplayer.
    /// </summary>
    void OpenMultiplayer(){
        currentIndex = -1;
        audioSrc.GetComponent<AudioSource> ().Play ();
        StartCoroutine(CreateOpenMultiplayerRoutine());
    }
    /// <summary>
    /// Setting avisoGO's scale to one gives it full size before its animator plays, so the notice
    /// is drawn rather than collapsed.
    /// </summary>
    void ShowConfigNotice(){
        currentIndex = -1;
        audioSrc.GetComponent<AudioSource> ().Play ();
        avisoGO.transform.localScale = new Vector3 (1, 1, 1);
        avisoGO.GetComponent<Animator>().Play(ResourceLoader.GetCachedString(23939));
        GameObject.Find(ResourceLoader.GetCachedString(23657)).GetComponent<Animator>().Play("configShow");
    }
    /// <summary>
    /// Works as a toggle on isSearchOpen. The first tap opens the on-screen keyboard with empty
    /// text and autocorrection off. The second tap resets the search icon, scrolls to the top (1 is
    /// the top for a vertical normalized position), refilters with an empty query and shows all
    /// items again.
    /// </summary>
    void OpenSearch(){
        if (!isSearchOpen) {
            isSearchOpen = true;
            searchPending = true;
            keyboard = TouchScreenKeyboard.Open ("", TouchScreenKeyboardType.Default, false);
        } else {
            isSearchOpen = false;
            GameObject.Find(ResourceLoader.GetCachedString(24410)).GetComponent<Image> ().sprite = buscaMusSpt [0];
            scrollRect.verticalNormalizedPosition = 1f;
            StartCoroutine (SearchFilterRoutine (""));
            SetMusicItemsActive (true);
        }
    }
    /// <summary>
    /// Decides whether a press on row i is a tap or a hold. It counts as a tap when the row's
    /// ButtonHold object is missing, its hold duration is under 2, i is below 4, or lidx is true.
    /// Otherwise it is a hold, which opens the row's option panel with a click sound. For example,
    /// row 6 with a duration of 2.5 opens the panel, while row 3 with the same duration is
    /// selected.
    /// </summary>
    void SelectMusicOption(int i, bool lidx){
        bool buttonPressed0 = false;
        // The row's child is looked up by a name built from a prefix, the index and a suffix, and
        // each check repeats that lookup.
        if(GameObject.Find(string.Concat(ResourceLoader.GetCachedString(23651), i, ResourceLoader.GetCachedString(23654))) != null){
            if (GameObject.Find(string.Concat(ResourceLoader.GetCachedString(23651), i, ResourceLoader.GetCachedString(23654))).GetComponent<ButtonHold> () != null) {
                if (GameObject.Find(string.Concat(ResourceLoader.GetCachedString(23651), i, ResourceLoader.GetCachedString(23654))).GetComponent<ButtonHold> ().GetHoldDuration () < 2 || i < 4 || lidx) {
                    buttonPressed0 = true;
                } else {
                    isHeld = true;
                    ToggleOptionPanel (i, false);
                }
            } else {
                buttonPressed0 = true;
            }
        } else {
            buttonPressed0 = true;
        }
        if(buttonPressed0){
            isHeld = false;
            // While scrollRect.gfScrollActive is true the tap is dropped, so currentIndex and the
            // saved values stay unchanged.
            if(!scrollRect.gfScrollActive){
                deepLinkMusicId = 0;
                isMpReady = false;
                audioSrc.GetComponent<AudioSource> ().Play();

                currentIndex = i;
                SaveData.SetFloat(ResourceLoader.GetCachedString(19985), 0f);
                SaveData.SetFloat(ResourceLoader.GetCachedString(23677), 0f);
                // The key joins a prefix, the song id in column 5 and difficulty. The value is
                // copied into the ErrorLogger store only when it is nonzero and differs. For
                // example, a saved 3 against a stored 0 writes 3 and saves, while a saved 0 writes
                // nothing.
                int temSelbt = SaveData.GetInt(ResourceLoader.GetCachedString(17664) + musicList.GetCell(currentIndex, 5) + difficulty);
                if(temSelbt != 0 && temSelbt != ErrorLogger.GetInt(ResourceLoader.GetCachedString(17664) + musicList.GetCell(currentIndex, 5) + difficulty)){
                    ErrorLogger.SetInt(ResourceLoader.GetCachedString(17664) + musicList.GetCell(currentIndex, 5) + difficulty, temSelbt);
                    ErrorLogger.Save();
                }
                
                // Column 7 selects the action. One value shows the rank panel, and three others
                // call EnsureSongFile with mode 1, 4 or 2. Any other value leaves only the resets
                // above. int.Parse throws if column 5 is not integer text.
                if(musicList.GetCell(currentIndex, 7) == ResourceLoader.GetCachedString(19004)){
                
                    ShowRankPanel();
                }
                else if(musicList.GetCell(currentIndex, 7) == ResourceLoader.GetCachedString(19206)){
               
                    EnsureSongFile(int.Parse(musicList.GetCell(currentIndex, 5), numberFormat), 1);
                }
                else if(musicList.GetCell(currentIndex, 7) == ResourceLoader.GetCachedString(23624)){
                
                    EnsureSongFile(int.Parse(musicList.GetCell(currentIndex, 5), numberFormat), 4);
                }
                else if(musicList.GetCell(currentIndex, 7) == ResourceLoader.GetCachedString(20705)){
                
                    EnsureSongFile(int.Parse(musicList.GetCell(currentIndex, 5), numberFormat), 2);
                }
            }
        }
    }
    /// <summary>
    /// Debounced on unscaled real time: a call within 0.5 after the last accepted one is ignored.
    /// For example, a call accepted at 10.0 sets fadeTimer to 10.5, so a call at 10.3 does nothing
    /// and one at 10.6 runs. A row other than currentIndex2 opens the panel; the same row closes
    /// it. iscl set to true skips the click sound.
    /// </summary>
    void ToggleOptionPanel(int info, bool iscl){
        if (Time.realtimeSinceStartup > fadeTimer) {
            fadeTimer = Time.realtimeSinceStartup + 0.5f;
            bool con = iscl;
            if (!con) {
                audioSrc.GetComponent<AudioSource> ().Play ();
            }
            if (info != currentIndex2) {
                // Opening the panel turns off isAutoPlay and its button. It also disables the list
                // and scrollbar, so the rows stay put under the panel.
                if (isAutoPlay) {
                    GameObject.Find (ResourceLoader.GetCachedString(24410)).GetComponent<Button> ().interactable = false;
                    isAutoPlay = false;
                }
                scrollRect.enabled = false;
                GameObject.Find (ResourceLoader.GetCachedString(23626)).GetComponent<Scrollbar> ().enabled = false;
                GameObject.Find (ResourceLoader.GetCachedString(23651) + info).transform.Find (ResourceLoader.GetCachedString(23622)).GetComponent<RectTransform> ().sizeDelta = new Vector2 (32f, 32f);
                GameObject.Find (ResourceLoader.GetCachedString(23651) + info).transform.Find (ResourceLoader.GetCachedString(23622)).GetComponent<Image> ().sprite = musObjOptSprite[1];
                
                // SpriteState is a struct, so the button's copy is edited and then assigned back;
                // setting fields on the property result would not change the button.
                SpriteState spt;
                spt = GameObject.Find(ResourceLoader.GetCachedString(23651) + info).transform.Find (ResourceLoader.GetCachedString(23637)).GetComponent<Button> ().spriteState;
                spt.highlightedSprite = musObjOptSprite[1];
                spt.pressedSprite = musObjOptSprite[1];
                GameObject.Find(ResourceLoader.GetCachedString(23651) + info).transform.Find (ResourceLoader.GetCachedString(23637)).GetComponent<Button>().spriteState = spt;
                
                // The two steps reduce to rowY + panelY - 50. For example, panel height 400, panel
                // y 100 and row y -300 give 400 - 100 + 50 = 350, then -300 + 400 - 350 = -250.
                // That y places the panel next to the row.
                float dy = 0.0f;
                dy = downloadPanelGO.GetComponent<RectTransform> ().sizeDelta.y - downloadPanelGO.GetComponent<RectTransform> ().anchoredPosition3D.y + 50;
                dy = GameObject.Find(ResourceLoader.GetCachedString(23651) + info).GetComponent<RectTransform> ().anchoredPosition3D.y + downloadPanelGO.GetComponent<RectTransform> ().sizeDelta.y - dy;
                
                // Null checks let either icon be unassigned. isHeld chooses which one is shown:
                // the hold icon after a long press, the idle icon otherwise.
                if(!isHeld){
                    if (holdIcon != null) {
                        holdIcon.SetActive (false);
                    }
                    if(idleIcon != null){
                        
                        idleIcon.SetActive(true);
                    }
                }else{
                    if (holdIcon != null) {
                        holdIcon.SetActive (true);
                    }
                    if(idleIcon != null){
                        idleIcon.SetActive(false);
                    }
                }
                
                GameObject.Find (ResourceLoader.GetCachedString(23594)).GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (25, dy, 0);
                GameObject.Find (ResourceLoader.GetCachedString(23588)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString(23601));
                // The two canvases swap sorting orders 0 and 1 while the panel is open, and the
                // close branch swaps them back.
                GameObject.Find (ResourceLoader.GetCachedString(23562)).GetComponent<Canvas> ().sortingOrder = 0;
                UnityEngine.GameObject.Find(ResourceLoader.GetCachedString(24429)).GetComponent<UnityEngine.Canvas>().sortingOrder = 1;
                expandPanel.SetActive (true);
                expandPanel.GetComponent<Animator> ().Play (ResourceLoader.GetCachedString(23559));
                // When isFirstLaunch is set, the bar's top offset is -63 while the panel is open
                // and -35 after it closes.
                if (isFirstLaunch) {
                    RectTransform barRT = GameObject.Find (ResourceLoader.GetCachedString(23893)).GetComponent<RectTransform> ();
                    barRT.offsetMin = new Vector2 (barRT.offsetMin.x, 0);
                    barRT.offsetMax = new Vector2 (barRT.offsetMax.x, -63);
                }
                autoOpenNext = true;
                // currentIndex2 records the open row, so the next call for the same row takes the
                // close branch.
                currentIndex2 = info;

            } else {
                // The close branch restores the row's 13 by 45 icon and sprite 0, re-enables
                // scrolling, and clears autoOpenNext, isHeld and currentIndex2.
                GameObject.Find (ResourceLoader.GetCachedString(23651) + info).transform.Find (ResourceLoader.GetCachedString(23622)).GetComponent<RectTransform> ().sizeDelta = new Vector2 (13f, 45f);
                GameObject.Find (ResourceLoader.GetCachedString(23651) + info).transform.Find (ResourceLoader.GetCachedString(23622)).GetComponent<Image> ().sprite = musObjOptSprite[0];

                SpriteState spt;
                spt = GameObject.Find(ResourceLoader.GetCachedString(23651) + info).transform.Find (ResourceLoader.GetCachedString(23637)).GetComponent<Button> ().spriteState;
                spt.highlightedSprite = musObjOptSprite[0];
                spt.pressedSprite = musObjOptSprite[0];
                GameObject.Find(ResourceLoader.GetCachedString(23651) + info).transform.Find (ResourceLoader.GetCachedString(23637)).GetComponent<Button>().spriteState = spt;
                GameObject.Find (ResourceLoader.GetCachedString(23588)).GetComponent<Animator> ().Play (ResourceLoader.GetCachedString(23571));
                expandPanel.GetComponent<Animator> ().Play (ResourceLoader.GetCachedString(23789));
                scrollRect.enabled = true;
                GameObject.Find (ResourceLoader.GetCachedString(23626)).GetComponent<Scrollbar> ().enabled = true;
                GameObject.Find (ResourceLoader.GetCachedString(23562)).GetComponent<Canvas> ().sortingOrder = 1;
                UnityEngine.GameObject.Find(ResourceLoader.GetCachedString(24429)).GetComponent<UnityEngine.Canvas>().sortingOrder = 0;
                if (isFirstLaunch) {
                    GameObject.Find (ResourceLoader.GetCachedString(23893)).GetComponent<RectTransform> ().offsetMin = new Vector2 (GameObject.Find (ResourceLoader.GetCachedString(23893)).GetComponent<RectTransform> ().offsetMin.x, 0);
                    GameObject.Find (ResourceLoader.GetCachedString(23893)).GetComponent<RectTransform> ().offsetMax = new Vector2 (GameObject.Find (ResourceLoader.GetCachedString(23893)).GetComponent<RectTransform> ().offsetMax.x, -35);
                }
                
                autoOpenNext = false;
                isHeld = false;
                currentIndex2 = -1;
            }
        }
    }
    void ShowDurationForTrack(int info){
        // Joins cached columns 1 and 2 of row info into a single notice.
        ShowNotice (musicList.GetCachedCell(info, 1) + musicList.GetCachedCell(info, 2));
    }
    void BindItemClick(GameObject item, int idx){
        // Each handler object keeps its own idx, so every row's listener calls back with a fixed
        // index. Binding the same item twice adds a second listener, and the action then runs
        // twice per tap.
        ItemClickHandler handler = new ItemClickHandler();
        handler.Index = idx;
        handler.Owner = this;
        item.transform.Find(ResourceLoader.GetCachedString(23782)).GetComponent<Button>().onClick.AddListener(handler.RunItemAction);
    }
    void BindItemAltClick(GameObject item, int idx){
        ItemAltClickHandler handler = new ItemAltClickHandler();
        handler.Index = idx;
        handler.Owner = this;
        // Attaches to the same child button whose sprites ToggleOptionPanel swaps, so that button
        // opens and closes the row's panel.
        item.transform.Find(ResourceLoader.GetCachedString(23637)).GetComponent<Button>().onClick.AddListener(handler.RunCategoryAction);
    }
    void BindItemInfoClick(GameObject item, int idx){
        ItemInfoClickHandler handler = new ItemInfoClickHandler();
        handler.Index = idx;
        handler.Owner = this;
        // Uses the same child button as BindItemClick, so if both are bound on one item, a tap
        // runs both actions.
        item.transform.Find(ResourceLoader.GetCachedString(23782)).GetComponent<Button>().onClick.AddListener(handler.RunRemoveAction);
    }
    void HandleOptionTap(int info){
        AudioSource audtmp = audioSrc.GetComponent<AudioSource>();
        audtmp.Play();
        // The song id is read from currentIndex2 before ToggleOptionPanel, because closing the
        // panel resets currentIndex2 to -1.
        int songId = int.Parse(musicList.GetCell(currentIndex2, 5), numberFormat);
        DeleteCachedSong(songId);
        lastCategoryIndex = info;
        // iscl is true because the sound already played above. This closes the panel only when
        // info equals currentIndex2 and the debounce has passed; otherwise it opens a panel for
        // info.
        ToggleOptionPanel(info, true);
        if(GameObject.Find(string.Concat(ResourceLoader.GetCachedString(23651), lastCategoryIndex, ResourceLoader.GetCachedString(23654))) != null){
            // The hold timer is reset before SelectMusicOption, which reads this same ButtonHold's
            // duration to choose between a tap and a hold.
            GameObject.Find(string.Concat(ResourceLoader.GetCachedString(23651), lastCategoryIndex, ResourceLoader.GetCachedString(23654))).GetComponent<ButtonHold>().ResetHoldTimer();
            GameObject.Find(string.Concat(ResourceLoader.GetCachedString(23651), lastCategoryIndex, ResourceLoader.GetCachedString(23802))).GetComponent<Button>().interactable = false;
        }
        SelectMusicOption(info, false);
    }
    /// <summary>
    /// Plays only the click sound; info is ignored.
    /// </summary>
    void PlayClickSound(int info){
        audioSrc.GetComponent<AudioSource> ().Play ();
    }
    void SelectAndRefresh(int info)
    {
            audioSrc.GetComponent<AudioSource> ().Play ();
            currentIndex = info;
            // Sets the selection first, because LoadSongData is called after currentIndex is
            // updated.
            LoadSongData (false, true);
    }
    
    /// <summary>
    /// Tries to buy the track at currentMusicIndex by spending a saved balance against the goal in
    /// column 3. If the row is past the end of the list, only the sound plays.
    /// </summary>
    void UpdateNextTrackUi(){
        AudioSource audtmp = audioSrc.GetComponent<AudioSource>();
        audtmp.Play();
        int row = currentMusicIndex;
        int Rows = musicList.GetRows();
        if (row < Rows) {
            int gotMenu = SaveData.GetInt (ResourceLoader.GetCachedString(16802));
            int gotLevel = SaveData.GetInt (ResourceLoader.GetCachedString(16824));
            int gotGoal = int.Parse (musicList.GetCell (currentMusicIndex, 3), numberFormat);
            int numMus = 1;
            // Some rows pull in the rows that follow. Each next goal is added and counted before
            // the row is tested, so the first row that fails the test is still included. For
            // example, goals 10, 5 (passes) and 8 (fails) give gotGoal 23 and numMus 3.
            if (musicList.GetCell (currentMusicIndex, 7) == ResourceLoader.GetCachedString(20705) && permissionState == 2) {
                if (musicList.GetCell (currentMusicIndex, 9) == "" || filterMode == 2) {
                    for (int k = currentMusicIndex + 1; k < musicList.GetRows (); k++) {
                        gotGoal = gotGoal + int.Parse (musicList.GetCell (k, 3), numberFormat);
                        numMus = numMus + 1;
                        if (musicList.GetCell (k, 7) == ResourceLoader.GetCachedString(20705) && permissionState == 2 && (musicList.GetCell (k, 9) == "" || filterMode == 2)) {
                            continue;
                        }
                        // Setting k to the row count ends the loop after the increment.
                        k = musicList.GetRows ();
                    }
                }
            }
            // For example, a balance of 30 against a goal of 23 sets nextTrackIndex to
            // currentMusicIndex + 3, saves 7, and raises the saved level by one.
            if (gotMenu >= gotGoal) {
                nextTrackIndex = currentMusicIndex + numMus;
                SaveData.SetInt (ResourceLoader.GetCachedString(19454), nextTrackIndex); 
                SaveData.SetInt (ResourceLoader.GetCachedString(16802), gotMenu - gotGoal);
                SaveData.SetInt (ResourceLoader.GetCachedString(16824), gotLevel + 1);
                GameObject.Find (ResourceLoader.GetCachedString(16816)).GetComponent<Text > ().text = "" + SaveData.GetInt (ResourceLoader.GetCachedString(16802));
                StartCoroutine(IdleRoutine());
                return;
            }
            // Too little balance clears the selection and opens the message panel. Its text comes
            // from the ad-ready branch or the other one. In each branch, languageCode picks a
            // default or one of two alternatives for both labels.
            currentIndex = -1;
            if(adController.IsAdReady()){
                
                GameObject.Find (ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(23752);
                if(languageCode == ResourceLoader.GetCachedString(17779)){
                    GameObject.Find (ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(23731);
                }
                else if(languageCode == ResourceLoader.GetCachedString(16666)){
                    GameObject.Find (ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25456);
                }
                // Only the ad-ready branch enables exitButton.
                exitButton.GetComponent<Button>().interactable = true;
                if(languageCode == "PT"){
                    GameObject.Find (ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(23149);
                    
                }
                else{
                    GameObject.Find (ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(16639);
                }
            }
            else{
                GameObject.Find (ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25346);
                if(languageCode == ResourceLoader.GetCachedString(17779)){
                    GameObject.Find (ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25561);
                }
                else if(languageCode == ResourceLoader.GetCachedString(16666)){
                    GameObject.Find (ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25489);
                }
                if(languageCode == ResourceLoader.GetCachedString(16666)){
                    
                    GameObject.Find (ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25179);
                
                }
                else{
                    
                    GameObject.Find (ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25168);
                }
            }
            // An x scale of 0 hides this object while keeping its layout, and musPanel is shown at
            // full scale.
            GameObject.Find (ResourceLoader.GetCachedString(25131)).transform.localScale =  new Vector3(0, 1, 1);      
            musPanel.transform.localScale =  new Vector3(1, 1, 1);
            GameObject.Find (ResourceLoader.GetCachedString(25120)).GetComponent<Animator>().Play("pauseEsc");
            GameObject.Find (ResourceLoader.GetCachedString(23794)).GetComponent<Animator>().Play("sairShow");
            GameObject.Find (ResourceLoader.GetCachedString(24079)).GetComponent<Button>().interactable = true;
        }
    }
    /// <summary>
    /// If access is already granted, this goes straight to DownloadStateRoutine with state 1.
    /// Otherwise the platform dialog answers later through OnPermissionResult.
    /// </summary>
    void RequestStoragePermission(){
        AudioSource audtmp = audioSrc.GetComponent<AudioSource>();
        audtmp.Play();
        if(PermissionGranterUnity.IsPermissionGranted(ResourceLoader.GetCachedString(16624))){
            cacheEnabled = true;
            permissionState = 1;
            StartCoroutine(DownloadStateRoutine(permissionState));
        }else{
            PermissionGranterUnity.GrantPermission(ResourceLoader.GetCachedString(16624), OnPermissionResult);
        }
    }
    /// <summary>
    /// Grant gives state 1 with caching on, and denial gives state 2 with caching off. When the
    /// platform would not show a rationale after a denial, the exit prompt opens too. Both outcomes
    /// restart DownloadStateRoutine.
    /// </summary>
    void OnPermissionResult(string permission, bool granted) {
        bool con = granted;
        if(con){
            cacheEnabled = true;
            permissionState = 1;
        }else{
            if(!PermissionGranterUnity.ShouldShowRequestPermissionRationale(ResourceLoader.GetCachedString(16624))){
                ShowExitPrompt();
            }
            cacheEnabled = false;
            permissionState = 2;
        }
        StartCoroutine(DownloadStateRoutine(permissionState));
    }
    /// <summary>
    /// Sets state 2 and restarts DownloadStateRoutine without asking the platform.
    /// </summary>
    void RetryPermissionRequest(){
        AudioSource audtmp = audioSrc.GetComponent<AudioSource>();
        audtmp.Play();
        permissionState = 2;
        StartCoroutine(DownloadStateRoutine(permissionState));
    }
    /// <summary>
    /// Runs only while hasNewData is set. True asks for access if needed, and the answer arrives in
    /// OnStoragePermissionResult; otherwise it stores 1. False stores 2. Each direct path saves the
    /// state and refilters.
    /// </summary>
    void SetStoragePermissionOption(bool idx0){
        if(hasNewData){
            AudioSource audtmp = audioSrc.GetComponent<AudioSource>();
            audtmp.Play();
            if(idx0 == true){
                if (!PermissionGranterUnity.IsPermissionGranted(ResourceLoader.GetCachedString(16624)))
                {
                    PermissionGranterUnity.GrantPermission(ResourceLoader.GetCachedString(16624), OnStoragePermissionResult);
                }
                else{
                    permissionState = 1;
                    SaveData.SetInt(ResourceLoader.GetCachedString(23995), permissionState); 
                    StartCoroutine(SearchFilterRoutine(""));
                }
            }
            else{
                permissionState = 2;
                SaveData.SetInt(ResourceLoader.GetCachedString(23995), permissionState); 
                StartCoroutine(SearchFilterRoutine(""));
            }
        }
    }
    /// <summary>
    /// Like OnPermissionResult, but it saves the state, turns the settings toggle off on denial,
    /// and refilters the list instead of starting DownloadStateRoutine.
    /// </summary>
    void OnStoragePermissionResult(string permission, bool granted) {
        bool BoolFirm = granted;
        bool con = BoolFirm;
        if(con){
            cacheEnabled = true;
            permissionState = 1;
        }else{
            if(!PermissionGranterUnity.ShouldShowRequestPermissionRationale(ResourceLoader.GetCachedString(16624))){
                ShowExitPrompt();
            }
            cacheEnabled = false;
            permissionState = 2;
            GameObject.Find(ResourceLoader.GetCachedString(23855)).GetComponent<Toggle>().isOn = false;
        }
        SaveData.SetInt(ResourceLoader.GetCachedString(23995), permissionState); 
        StartCoroutine(SearchFilterRoutine(""));
    }
    /// <summary>
    /// Fills the same message panel as UpdateNextTrackUi's failure path. languageCode picks among
    /// three message texts and two button texts, and exitButton is left unchanged.
    /// </summary>
    void ShowExitPrompt(){
        string msg = ResourceLoader.GetCachedString(25144);
        if(languageCode == ResourceLoader.GetCachedString(17779)){
            msg = ResourceLoader.GetCachedString(25257);
        }
        else if(languageCode == ResourceLoader.GetCachedString(16666)){
            msg = ResourceLoader.GetCachedString(24906);
        }
        GameObject.Find (ResourceLoader.GetCachedString(23794)).GetComponent<Text>().text = msg;
        GameObject.Find (ResourceLoader.GetCachedString(25131)).transform.localScale =  new Vector3(0, 1, 1);      
        if(languageCode == ResourceLoader.GetCachedString(16666)){
            GameObject.Find (ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25179);
        }else{
            GameObject.Find (ResourceLoader.GetCachedString(25407)).GetComponent<Text>().text = ResourceLoader.GetCachedString(25168);
        }
        musPanel.transform.localScale =  new Vector3(1, 1, 1);
        GameObject.Find (ResourceLoader.GetCachedString(25120)).GetComponent<Animator>().Play("pauseEsc");
        GameObject.Find (ResourceLoader.GetCachedString(23794)).GetComponent<Animator>().Play("sairShow");
        GameObject.Find (ResourceLoader.GetCachedString(24079)).GetComponent<Button>().interactable = true;
    }
    /// <summary>
    /// Requires hasNewData. True stores 1 and false stores 2. UpdateNextTrackUi treats 2 as letting
    /// rows with a filled column 9 join a purchase run.
    /// </summary>
    void SetFilterMode(bool idx){
        if (hasNewData) {
            AudioSource audtmp = audioSrc.GetComponent<AudioSource>();
            audtmp.Play();
            if (idx) {
                filterMode = 1;
            } else {
                filterMode = 2;
            }
            SaveData.SetInt(ResourceLoader.GetCachedString(22845), filterMode); 
            StartCoroutine(SearchFilterRoutine(""));
        }
    }
    /// <summary>
    /// SaveAutoPlayOption and SaveLoopOption store 2 for true and 1 for false. SaveRepeatOption and
    /// SaveVolumeOption store the reverse, so each reader must use its own key's mapping.
    /// </summary>
    void SaveAutoPlayOption(bool idx){
        if (hasNewData) {
            audioSrc.GetComponent<AudioSource> ().Play ();
            if (idx) {
                SaveData.SetInt (ResourceLoader.GetCachedString(18499), 2);
            } else {
                SaveData.SetInt (ResourceLoader.GetCachedString(18499), 1);
            }
        }
    }
    void SaveRepeatOption(bool idx){
        if (hasNewData) {
            audioSrc.GetComponent<AudioSource> ().Play ();
            if (idx) {
                SaveData.SetInt (ResourceLoader.GetCachedString(18546), 1);
            } else {
                SaveData.SetInt (ResourceLoader.GetCachedString(18546), 2);
            }
        }
    }
    void SaveLoopOption(bool idx){
        if (hasNewData) {
            audioSrc.GetComponent<AudioSource> ().Play ();
            if (idx) {
                SaveData.SetInt (ResourceLoader.GetCachedString(18527), 2);
            } else {
                SaveData.SetInt (ResourceLoader.GetCachedString(18527), 1);
            }
        }
    }
    void SaveVolumeOption(bool idx){
        if (hasNewData) {
            audioSrc.GetComponent<AudioSource> ().Play ();
            if (idx) {
                SaveData.SetInt (ResourceLoader.GetCachedString(18487), 1);
            } else {
                SaveData.SetInt (ResourceLoader.GetCachedString(18487), 2);
            }
        }
    }
    /// <summary>
    /// Returns the routine's enumerator without starting it, so the caller must pass it to
    /// StartCoroutine.
    /// </summary>
    IEnumerator RunStartRoutine(bool tfu){
        return ConfigHideRoutine(tfu);
    }
    IEnumerator RunRefreshRoutine(bool tfu){
        return AvisoHideRoutine(tfu);
    }
    void OnScrollValueChanged(Vector2 pos){
        // Below 0.97 the list has left the top, and 1 is the top. Each crossing plays its
        // animation once and flips isFirstLaunch, so the animation does not replay on every scroll
        // event.
        if (pos.y < 0.97f) {
            if (isFirstLaunch) {
                GameObject.Find(ResourceLoader.GetCachedString(25076)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(25036));
                isFirstLaunch = false;
            }
        } else {
            if (!isFirstLaunch) {
                GameObject.Find(ResourceLoader.GetCachedString(25076)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(25048));
                isFirstLaunch = true;
            }
        }
        // Only when nextTrackIndex is above 12 does the button follow scrolling. It is disabled
        // while gfScrollActive is true and enabled again when that clears or vertical speed drops
        // below 1.
        if (nextTrackIndex > 12) {
            if (scrollRect.gfScrollActive) {
                if (isAutoPlay == true) {
                    GameObject.Find (ResourceLoader.GetCachedString(24410)).GetComponent<Button> ().interactable = false;
                    isAutoPlay = false;
                }
            } else if (isAutoPlay == false) {
                GameObject.Find (ResourceLoader.GetCachedString(24410)).GetComponent<Button> ().interactable = true;
                isAutoPlay = true;
            }
            if (Mathf.Abs (scrollRect.velocity.y) < 1f) {
                if (!isAutoPlay) {
                    GameObject.Find (ResourceLoader.GetCachedString(24410)).GetComponent<Button> ().interactable = true;
                    isAutoPlay = true;
                }
            }
        }
    }

    // The taps on a song row's buttons, each bound to its row.
    class ItemClickHandler {
        internal int Index;
        internal MenuMus Owner;

        /// <summary>
        /// Passes lidx as false, so a long press on a row from index 4 upward can open its panel
        /// instead of selecting it.
        /// </summary>
        internal void RunItemAction() {
            Owner.SelectMusicOption(Index, false);
        }
    }

    class ItemAltClickHandler {
        internal int Index;
        internal MenuMus Owner;

        /// <summary>
        /// Passes iscl as false, so the click sound plays.
        /// </summary>
        internal void RunCategoryAction() {
            Owner.ToggleOptionPanel(Index, false);
        }
    }

    class ItemInfoClickHandler {
        internal int Index;
        internal MenuMus Owner;

        /// <summary>
        /// Shows the notice for this handler's row.
        /// </summary>
        internal void RunRemoveAction() {
            Owner.ShowDurationForTrack(Index);
        }
    }
}
