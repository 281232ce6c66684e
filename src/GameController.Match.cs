/*
 * Turns multiplayer socket events into match UI and flow. Six listeners (message, online status,
 * player list, final results, room and rows) feed the handlers below. HandleRowsUpdate runs once
 * and builds the ranking rows and the per-slot arrays (mpPlayerGOs, mpPlayerRects, mpRankTexts,
 * mpRankScores). HandlePlayerList and HandleFinalResults later index those arrays by a 1-based
 * slot number taken from the message. A room close, a disconnect or certain error messages lead
 * either to ResetToLobby, which moves the panels back, detaches the listeners and restores the
 * menu, or to a level load through FadeController.
 */
using DG.Tweening;
using DG.Tweening.Core.Surrogates;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public partial class GameController : MonoBehaviour
{


    #region FECHAMENTO COMPLETO
    
        /// <summary>
        /// Removes the same six listeners that ResetToLobby and the mode 2 branch of
        /// HandleRoomUpdate remove.
        /// </summary>
        private void OnDestroy()
        {
            // Listeners are removed only while IsMatchMode is set; ResetToLobby clears the flag
            // after removing them itself, so nothing is removed twice.
            if (IsMatchMode)
            {
                mpSocket.mpOnMessage.RemoveListener(HandleMessage);
                mpSocket.mpOnOnline.RemoveListener(HandleOnlineChanged);
                mpSocket.mpOnPlay.RemoveListener(HandlePlayerList);
                mpSocket.mpOnPlayed.RemoveListener(HandleFinalResults);
                mpSocket.mpOnRoom.RemoveListener(HandleRoomUpdate);
                mpSocket.mpOnMessageFS.RemoveListener(HandleRowsUpdate);
            }

        }

        /// <summary>
        /// Tweens the panels back to their positions over 0.8 seconds, leaves match mode, detaches
        /// every socket listener and destroys the ViewListener object. It then shows the menu with
        /// its four buttons wired but not interactable, and resets the panel found by the cached
        /// name.
        /// </summary>
        private void ResetToLobby()
        {
            if (bottomPanel != null)
                bottomPanel.DOAnchorPos3D(new Vector3(-450, -426.5f, 0), 0.8f);

            if (GameObject.Find("Icon_match_assets_all") != null)
            {
                // Long tracks (trackIndex above 200) shift the icon 20 units further left. For
                // example, trackIndex 201 moves it to x -213 instead of -193.
                if (trackIndex > 200)
                    GameObject.Find("Icon_match_assets_all").GetComponent<RectTransform>().DOAnchorPos3D(new Vector3(-213, 450, 0), 0.8f);
                else
                    GameObject.Find("Icon_match_assets_all").GetComponent<RectTransform>().DOAnchorPos3D(new Vector3(-193, 450, 0), 0.8f);
            }

            if (pauseGO != null)
            {
                if (!pauseGO.activeSelf)
                {
                    pauseGO.SetActive(true);
                }
                // The pause button is activated before tweening. For long tracks it sits 30 units
                // further left, at x -108 instead of -78.
                if (trackIndex > 200)
                    pauseGO.GetComponent<RectTransform>().DOAnchorPos3D(new Vector3(-108, -42, 0), 0.8f);
                else
                    pauseGO.GetComponent<RectTransform>().DOAnchorPos3D(new Vector3(-78, -42, 0), 0.8f);

            }

            // When SongSource is 3 the pause panel keeps its current position.
            if (SongSource != 3 && pausePanelRect != null)
            {
                pausePanelRect.DOAnchorPos3D(new Vector3(51, -48.5f, 0), 0.8f);
            }

            if (mpPanelGO != null)
            {
                if (trackIndex > 200)
                    mpPanelGO.GetComponent<RectTransform>().DOAnchorPos3D(new Vector3(-327, 315, 0), 0.8f);
                else
                    mpPanelGO.GetComponent<RectTransform>().DOAnchorPos3D(new Vector3(-307, 315, 0), 0.8f);
            }

            IsMatchMode = false;

            mpSocket.mpOnMessage.RemoveListener(HandleMessage);
            mpSocket.mpOnOnline.RemoveListener(HandleOnlineChanged);
            mpSocket.mpOnPlay.RemoveListener(HandlePlayerList);
            mpSocket.mpOnPlayed.RemoveListener(HandleFinalResults);
            mpSocket.mpOnRoom.RemoveListener(HandleRoomUpdate);
            mpSocket.mpOnMessageFS.RemoveListener(HandleRowsUpdate);

            if (GameObject.Find("ViewListener") != null)
                Destroy(GameObject.Find("ViewListener"));

            menuPanel.SetActive(true);
            ContinueButton.SetActive(true);
            QuitButton.SetActive(true);
            AdRewardButton.SetActive(true);
            ExtraLifeButton.SetActive(true);

            // Each handler is attached while its button is left non-interactable, so clicks do
            // nothing until interactable is set back to true.
            ContinueButton.GetComponent<Button>().onClick.AddListener(OnContinueButtonClick);
            ContinueButton.GetComponent<Button>().interactable = false;
            QuitButton.GetComponent<Button>().onClick.AddListener(OnQuitButtonClick);
            QuitButton.GetComponent<Button>().interactable = false;
            AdRewardButton.GetComponent<Button>().onClick.AddListener(OnAdRewardButtonClick);
            AdRewardButton.GetComponent<Button>().interactable = false;
            ExtraLifeButton.GetComponent<Button>().onClick.AddListener(OnExtraLifeButtonClick);
            ExtraLifeButton.GetComponent<Button>().interactable = false;

            // GameObject.Find only returns active objects, so the final screen is switched on
            // before the two lookups below and switched off again afterwards.
            if (!finalScreenGO.activeSelf)
            {
                finalScreenGO.SetActive(true);
            }

            GameObject.Find(ResourceLoader.GetCachedString(18847)).GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
            GameObject.Find(ResourceLoader.GetCachedString(18539)).SetActive(false);
            finalScreenGO.SetActive(false);
        }

        #endregion


        #region FASE 2x2 E EXCECOES
    
        /// <summary>
        /// A non-empty arg2 is treated as a plain text message: only "matchPeers:busy" is logged,
        /// and every other text is ignored. Otherwise arg1's string form must contain a marker, and
        /// arg1 must be a dictionary whose key 20498 holds the expected value before any field is
        /// read.
        /// </summary>
        private void HandleMessage(object arg1, string arg2)
        {
            if (arg2 != string.Empty)
            {
                if (arg2 == "matchPeers:busy")
                {
                    Debug.Log("BUSY!!!!!!!!!!1");
                }
                return;
            }
            if (arg1.ToString().IndexOf(ResourceLoader.GetCachedString(20489)) == -1)
            {
                return;
            }
            Dictionary<string, object> dictionary = arg1 as Dictionary<string, object>;
            if (!dictionary.ContainsKey(ResourceLoader.GetCachedString(20498)) || !(dictionary[ResourceLoader.GetCachedString(20498)].ToString() == ResourceLoader.GetCachedString(20503)))
            {
                return;
            }
            // Error messages are acted on only while gameState is 3 and the match is not finished.
            if ((dictionary[ResourceLoader.GetCachedString(19248)].ToString() == "error") && ((gameState == 3) && !finished))
            {
                if (dictionary[ResourceLoader.GetCachedString(20709)].ToString() == ResourceLoader.GetCachedString(19206))
                {
                    // The countdown starts at 40 and is started only once, however many of these
                    // errors arrive.
                    if (!countdownStarted)
                    {
                        countdown = 40;
                        pendingMessage = ResourceLoader.GetCachedString(20711);
                        countdownStarted = true;
                        base.StartCoroutine(BuildCountdownIterator());
                    }

                    // The waiting text shows a count only when it parses and is above 1. For
                    // example, a value of 2 gives "Waiting for player: 2/3".
                    if (dictionary.ContainsKey(ResourceLoader.GetCachedString(20722)) && dictionary.ContainsKey(ResourceLoader.GetCachedString(20681)))
                    {
                        int value;
                        if (!int.TryParse(dictionary[ResourceLoader.GetCachedString(20722)].ToString(), out value))
                        {
                            GameObject.Find("txtWaitingPlayer").GetComponent<GUIText>().text = "Waiting for player";
                        }
                        else if (value > 1)
                        {
                            GameObject.Find("txtWaitingPlayer").GetComponent<GUIText>().text = "Waiting for player: " + value + "/3";
                        }
                        else
                        {
                            GameObject.Find("txtWaitingPlayer").GetComponent<GUIText>().text = "Waiting for player";
                        }
                        int num3;
                        if (!int.TryParse(dictionary[ResourceLoader.GetCachedString(20681)].ToString(), out num3))
                        {
                            GameObject.Find("nBar1").transform.localScale = new Vector3(0.01f, 1f, 1f);
                        }
                        else
                        {
                            // The bar's x scale is the fraction (total − waiting) / total. For
                            // example, total 4 with 1 waiting gives 0.75, and a total that fails
                            // to parse gives 0.01.
                            GameObject.Find("nBar1").transform.localScale = new Vector3((((float)(num3 - value)) / ((float)num3)), 1f, 1f);
                        }
                    }
                }
                else if (dictionary[ResourceLoader.GetCachedString(20709)].ToString() == ResourceLoader.GetCachedString(20705))
                {
                    FadeController.BeginLoadLevel(ResourceLoader.GetCachedString(17648));
                }
            }
            // This check runs independently of the error branch. A forced result ends play by
            // moving gameState from 3 to 4 and setting isDone.
            if (dictionary[ResourceLoader.GetCachedString(19248)].ToString() == "playForcedResult" && gameState == 3)
            {
                isDone = true;
                gameState = 4;
            }
        }

        /// <summary>
        /// Builds the ranking once: isMpHost is set on the first call and later calls do nothing.
        /// Rows are split on '|' and fields on ';'. Field 0 is compared with localName, and field 1
        /// is a 1-based slot used as an array index, so it must lie between 1 and maxRankRows.
        /// </summary>
        private void HandleRowsUpdate(string msg)
        {
            if (!isMpHost)
            {
                isMpHost = true;
                mpSongTable = msg.Split(new char[] { '|' }).Select(SplitBySemicolon).ToArray();
                mpPlayerGOs = new GameObject[maxRankRows];
                mpPlayerRects = new RectTransform[maxRankRows];
                mpRankTexts = new Text[maxRankRows];
                mpRankScores = new int[maxRankRows];
                // -1 marks an empty slot; each slot that gets a row is set to 0. Empty slots
                // therefore sort below every real score in HandleFinalResults.
                for (int i = 0; i < maxRankRows; i++)
                {
                    mpRankScores[i] = -1;
                }
                for (int j = 0; j < mpSongTable.Length; j++)
                {
                    int num2;
                    if (!int.TryParse(mpSongTable[j][1], out num2))
                    {
                        continue;
                    }
                    GameObject obj2 = Instantiate<GameObject>(mpObjJog);
                    obj2.transform.SetParent(GameObject.Find("Competiton").transform);
                    // Rows stack 118 units apart from y 318. For example, row 0 sits at 318 and
                    // row 2 at 82.
                    obj2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(620f, (float)(318 - (j * 118)), 0f);
                    obj2.transform.localRotation = Quaternion.identity;
                    obj2.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
                    obj2.name = ResourceLoader.GetCachedString(22381) + num2;
                    // Each row is looked up by its new name straight after creation to fill the
                    // slot arrays, including the child "Text" used for the score.
                    mpPlayerGOs[num2 - 1] = GameObject.Find(ResourceLoader.GetCachedString(22381) + num2);
                    mpPlayerRects[num2 - 1] = GameObject.Find(ResourceLoader.GetCachedString(22381) + num2).GetComponent<RectTransform>();
                    mpRankTexts[num2 - 1] = GameObject.Find(ResourceLoader.GetCachedString(22381) + num2 + "/Text").GetComponent<Text>();
                    base.StartCoroutine(BuildAvatarIterator(mpSongTable[j][0], mpSongTable[j][1], false));
                    mpRankScores[num2 - 1] = 0;
                    loadedCount++;
                    if (mpSongTable[j][0] != localName)
                    {
                        continue;
                    }
                    localRank = num2;
                    // When the local player is in row 3 or later, the bottom panel moves to x -664
                    // and up with the row. For example, row 3 gives y -426.5 and row 4 gives y
                    // -308.5.
                    if (j > 2)
                    {
                        bottomPanel.anchoredPosition3D = new Vector3(-664f, -426.5f + ((j - 3) * 118), 0f);
                    }
                }

                // The title is the local slot, a cached separator and the count of rows loaded.
                mpRankTitle.text = localRank + ResourceLoader.GetCachedString(19201) + loadedCount;
            }
        }


        /// <summary>
        /// Acts only on a room dictionary whose key 20498 holds the expected value, that contains
        /// key 19248, and whose key 22386 is "close" or the cached value. Then mode decides: below
        /// 1 it marks a win, 1 returns to the lobby, and 2 either loads a level or detaches the
        /// listeners. Any other mode does nothing.
        /// </summary>
        private void HandleRoomUpdate(object arg1)
        {
            if (arg1.ToString().IndexOf(ResourceLoader.GetCachedString(20489)) == -1)
            {
                return;
            }
            Dictionary<string, object> dictionary = arg1 as Dictionary<string, object>;
            if (!dictionary.ContainsKey(ResourceLoader.GetCachedString(20498)))
            {
                return;
            }
            if (!(dictionary[ResourceLoader.GetCachedString(20498)].ToString() == ResourceLoader.GetCachedString(22392)) || !dictionary.ContainsKey(ResourceLoader.GetCachedString(19248)) || !dictionary.ContainsKey(ResourceLoader.GetCachedString(22386)) || (!(dictionary[ResourceLoader.GetCachedString(22386)].ToString() == "close") && !(dictionary[ResourceLoader.GetCachedString(22386)].ToString() == ResourceLoader.GetCachedString(19206))))
            {
                return;
            }
            if (mode < 1)
            {
                isMpWinner = true;
                return;
            }
            if (mode == 1)
            {
                ResetToLobby();
                return;
            }
            if (mode == 2)
            {
                // When the match is finished the level is loaded; otherwise, while ViewListener
                // exists, the listeners are detached without leaving match mode.
                if (isMpFinished)
                {
                    FadeController.BeginLoadLevel(ResourceLoader.GetCachedString(17648));
                }
                else if (GameObject.Find("ViewListener") != null)
                {
                    mpSocket.mpOnMessage.RemoveListener(HandleMessage);
                    mpSocket.mpOnOnline.RemoveListener(HandleOnlineChanged);
                    mpSocket.mpOnPlay.RemoveListener(HandlePlayerList);
                    mpSocket.mpOnPlayed.RemoveListener(HandleFinalResults);
                    mpSocket.mpOnRoom.RemoveListener(HandleRoomUpdate);
                    mpSocket.mpOnMessageFS.RemoveListener(HandleRowsUpdate);
                    Destroy(GameObject.Find("ViewListener"));
                }
            }
        }

        /// <summary>
        /// Only a disconnect (false) acts. It clears isMpFinished, so a later room close in mode 2
        /// detaches the listeners instead of loading a level. In mode 1 it returns to the lobby.
        /// </summary>
        private void HandleOnlineChanged(bool status)
        {
            if (!status)
            {
                isMpFinished = false;
                if (mode == 1)
                {
                    ResetToLobby();
                    Debug.Log("DISCONNECTED!!!!!!!!!!1");
                }
            }
        }

        #region REFRESH ROOM AND OPPONENT

        /// <summary>
        /// Each '|' row is "slot;score". For example, "1;250|2;180" sets mpRankScores[0] to 250 and
        /// [1] to 180. Rows that fail to parse are skipped. The slot arrays must already exist from
        /// HandleRowsUpdate.
        /// </summary>
        private void HandlePlayerList(string msg)
        {
            string[][] stringArray2 = msg.Split(new char[] { '|' }).Select(SplitBySemicolon).ToArray();
            for (int index = 0; index < stringArray2.Length; index++)
            {
                int num2;
                if (!int.TryParse(stringArray2[index][0], out num2))
                {
                    continue;
                }
                int num3;
                if (!int.TryParse(stringArray2[index][1], out num3))
                {
                    continue;
                }
                mpRankScores[num2 - 1] = num3;
                if (mpRankTexts[num2 - 1] != null)
                {
                    mpRankTexts[num2 - 1].text = stringArray2[index][1];
                }
            }
            // When not searching, the retry counter resets and a ranking refresh coroutine starts;
            // while searching, each update only increments mpRetryCount.
            if (!isMpSearching)
            {
                mpRetryCount = 0;
                base.StartCoroutine(BuildUpdateIterator());
            }
            else
            {
                mpRetryCount++;
            }
        }


        /// <summary>
        /// Each builder creates one of the nested iterator classes and hands it this controller.
        /// Nothing runs until StartCoroutine drives the iterator.
        /// </summary>
        private IEnumerator BuildMarkerAnimationIterator()
        {
            GameController.MarcaAnimationRoutine local1 = new MarcaAnimationRoutine();
            local1.Controller = this;
            return local1;
        }

        private IEnumerator BuildUpdateIterator()
        {
            GameController.RefreshRankingRoutine local1 = new RefreshRankingRoutine();
            local1.Controller = this;
            return local1;
        }

        private IEnumerator BuildCountdownIterator()
        {
            GameController.CountdownIterator local1 = new CountdownIterator();
            local1.Controller = this;
            return local1;
        }

        /// <summary>
        /// idFB goes to idFB, colorID to TargetName and pinguin to IsPlayerPhoto. HandleRowsUpdate
        /// passes false with the row's name and slot, and HandleFinalResults passes true with field
        /// 4 and the slot.
        /// </summary>
        private IEnumerator BuildAvatarIterator(string idFB, string colorID, bool pinguin)
        {
            GameController.AvatarIterator local1 = new AvatarIterator();
            local1.idFB = idFB;
            local1.IsPlayerPhoto = pinguin;
            local1.TargetName = colorID;
            local1.Controller = this;
            GameController.AvatarIterator local = local1;
            return local;
        }

        /// <summary>
        /// Handles one player per message with ';' fields: 0 is the slot, 1 the score, 4 the avatar
        /// source and 5 the rank text. On first use the final screen is activated at x 1800, off to
        /// the side.
        /// </summary>
        private void HandleFinalResults(string msg)
        {
            string[] fs = msg.Split(new char[] { ';' });
            if (!finalScreenGO.activeSelf)
            {
                finalScreenGO.SetActive(true);
                finalScreenGO.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(1800f, 0f, 0f);
            }
            int num;
            Vector3 vector;
            if (!int.TryParse(fs[0], out num))
            {
                return;
            }
            // A result row is created once per slot, named by the cached prefix plus the slot. Its
            // scale is saved and restored around SetParent because SetParent keeps the world
            // transform by default, which would change the local scale.
            if ((GameObject.Find(ResourceLoader.GetCachedString(22310) + num) == null) && (GameObject.Find("ListFinalScreen") != null))
            {
                GameObject obj2 = Instantiate<GameObject>(mpRankJog);
                obj2.name = ResourceLoader.GetCachedString(22310) + num;
                vector = obj2.transform.localScale;
                obj2.transform.SetParent(GameObject.Find("ListFinalScreen").transform);
                obj2.transform.localScale = vector;
                obj2.transform.localPosition = new Vector3(0f, 0f, 0f);
                obj2.transform.localRotation = Quaternion.identity;
            }
            if (GameObject.Find("ListFinalScreen") != null)
            {
                base.StartCoroutine(this.BuildAvatarIterator(fs[4], num.ToString(), true));
                int num2;
                // The slot's score and its two texts are updated only when field 1 parses as an
                // integer.
                if (int.TryParse(fs[1], out num2))
                {
                    this.mpRankScores[num - 1] = num2;
                    GameObject.Find(ResourceLoader.GetCachedString(22310) + num + "/mpScoreRank").GetComponent<Text>().text = fs[5];
                    GameObject.Find(ResourceLoader.GetCachedString(22310) + num + "/mpScore").GetComponent<Text>().text = fs[1];
                }
            }
            // Builds [slotIndex, score] pairs, sorts them ascending by score and reverses them to
            // get descending order. For example, scores [120, -1, 300] give slot 3, slot 1, slot
            // 2. Array.Sort is unstable, so equal scores have no fixed order.
            int[][] source = new int[maxRankRows][];
            for (int i = 0; i < maxRankRows; i++)
            {
                int[] local2 = new int[] { i, this.mpRankScores[i] };
                source[i] = local2;
            }
            System.Array.Sort<int[]>(source, CompareByScore);
            System.Array.Reverse(source);
            int num3 = 0;
            // Slots without a result row are skipped, so rank numbers count only shown rows and
            // start at 1.
            for (int index = 0; index < source.Length; index++)
            {
                if (GameObject.Find(ResourceLoader.GetCachedString(22310) + (source[index][0] + 1)) == null)
                {
                    continue;
                }
                num3++;
                GameObject.Find(ResourceLoader.GetCachedString(22310) + (source[index][0] + 1) + "/mpNumRank").GetComponent<Text>().text = num3.ToString();
                // The sibling index follows the rank number, so the list order on screen matches
                // the ranking.
                GameObject.Find(ResourceLoader.GetCachedString(22310) + (source[index][0] + 1)).transform.SetSiblingIndex(num3);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Each button handler forwards to a method elsewhere in this class.
        /// </summary>
        private void OnPlayVYtButtonClick()
        {
            ShowLinkPanel();
        }

        private void OnOkButtonClick()
        {
            HideLinkPanel();
        }

        private void OnCloseLinkYtButtonClick()
        {
            ExitToLobby();
        }

        private void OnPauseButtonClick()
        {
            PauseGame();
        }

        private void OnContinueButtonClick()
        {
            RetrySong();
        }

        private void OnQuitButtonClick()
        {
            QuitToMenu();
        }

        private void OnAdRewardButtonClick()
        {
            ShowRewardedAd();
        }

        private void OnExtraLifeButtonClick()
        {
            SkipRewardedAd();
        }

        /// <summary>
        /// Reads and writes the anchored position of the same panel that ResetToLobby resets to
        /// zero. Conversion between Vector2 and DOTween's Vector2Wrapper is implicit.
        /// </summary>
        private static Vector2Wrapper ReadPanelPos()
        {
            return GameObject.Find(ResourceLoader.GetCachedString(18847)).GetComponent<RectTransform>().anchoredPosition;
        }

        private static void WritePanelPos(Vector2Wrapper value)
        {
            GameObject.Find(ResourceLoader.GetCachedString(18847)).GetComponent<RectTransform>().anchoredPosition = value;
        }

        /// <summary>
        /// Used with Select to turn each '|' row into its ';' fields.
        /// </summary>
        private static string[] SplitBySemicolon(string x)
        {
            return x.Split(new char[] { ';' });
        }

        /// <summary>
        /// Orders pairs ascending by their score in element 1; callers reverse the result for
        /// descending order.
        /// </summary>
        private static int CompareByScore(int[] a, int[] b)
        {
            return a[1].CompareTo(b[1]);
        }

}
