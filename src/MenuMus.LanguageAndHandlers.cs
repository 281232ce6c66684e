/*
 * Drives part of the music menu's multiplayer flow and on-screen text. Small factory methods build
 * the coroutine objects that StartCoroutine runs. A multiplayer pass is granted either by spending
 * 10 stored coins or by showing an ad, and two further paths store a value and start a fade to
 * another scene. ApplyLanguage rewrites the visible labels for one of two mode strings: one branch
 * uses Spanish literals and the other English ones. The isMpOpen flag is shared by both pass
 * paths: each checks it first, and it is set once a pass is granted or an ad starts. The
 * parameterless On...Pressed and On...ToggleChanged handlers at the end each forward to one method
 * or routine of this class.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

using Facebook.Unity;

public partial class MenuMus : MonoBehaviour {
	
	/// <summary>
	/// Builds the iterator object by hand and gives it this instance as owner before returning it.
	/// Calling this method runs none of the routine's steps: the caller must pass the result to
	/// StartCoroutine before Unity advances the enumerator.
	/// </summary>
	private IEnumerator CreateOpenMultiplayerRoutine(){
		OpenMultiplayerRoutine rotina = new OpenMultiplayerRoutine();
		rotina.owner = this;
		return rotina;
	}
	
	/// <summary>
	/// Same factory pattern as the others. BuyMultiplayerPass starts this routine when fewer than
	/// 10 coins are stored.
	/// </summary>
	private IEnumerator CreateMpStarShortageRoutine(){
		MpStarShortageRoutine rotina = new MpStarShortageRoutine();
		rotina.owner = this;
		return rotina;
	}
	
	/// <summary>
	/// wasOpen is copied onto the routine object before it is returned, so the routine keeps the
	/// value passed at creation even if other state changes later. OnMpBackPressed passes false.
	/// </summary>
	private IEnumerator CreateHideMultiplayerRoutine(bool wasOpen){
		HideMultiplayerRoutine rotina = new HideMultiplayerRoutine();
		rotina.wasOpen = wasOpen;
		rotina.owner = this;
		return rotina;
	}
	
	//toca o som e salva qual tela vai entrar
	private void PlayAndStoreValue(string valor){
		// Plays the click through the AudioSource found on audioSrc, then hands off to
		// SaveLoginValue, which stores the value and starts the scene fade. The Create and Join
		// buttons both come through here, each with a different cached value.
		audioSrc.GetComponent<AudioSource>().Play();
		SaveLoginValue(valor);
	}
	
	//troca moedas pela recompensa
	private void BuyMultiplayerPass(){
		// Returns before any sound or save when a pass is already active, so a repeated tap cannot
		// charge coins twice.
		if(isMpOpen){
			return;
		}
		
		//faz o som
		audioSrc.GetComponent<AudioSource>().Play();
		
		// Both stored values go through SaveData.GetInt, so this method relies on that helper to turn
		// whatever is stored under each key into an int.
		int moedas = SaveData.GetInt(ResourceLoader.GetCachedString(16802));
		// The coin key and the counter key are each read once here, and the same two keys are
		// written below.
		int contador = SaveData.GetInt(ResourceLoader.GetCachedString(16824));
		
		// Needs at least 10 coins. With 12 stored, the balance becomes 2 and the counter goes
		// from, say, 3 to 4. With 9 stored, nothing is written and the shortage routine starts
		// instead.
		if(moedas > 9){
			// The current UTC time and a cooldown of 1 are saved before the coins are taken. This
			// is the same pair of writes that WatchAdForMultiplayerPass makes, so either reward
			// path records the claim in the same way.
			adCooldownSeconds = 1;
			SaveData.SetString(ResourceLoader.GetCachedString(25773), DateTime.UtcNow.ToString());
			SaveData.SetInt(ResourceLoader.GetCachedString(25766), adCooldownSeconds);
			SaveData.SetInt(ResourceLoader.GetCachedString(16802), moedas - 10);
			SaveData.SetInt(ResourceLoader.GetCachedString(16824), contador + 1);
			
			// The label is refreshed by reading the value back from SaveData rather than by using
			// moedas - 10, so it shows what was actually stored. GameObject.Find must locate the
			// label, or GetComponent throws and the lobby routine below never starts.
			GameObject.Find(ResourceLoader.GetCachedString(16816)).GetComponent<UnityEngine.UI.Text>().text = "" + SaveData.GetInt(ResourceLoader.GetCachedString(16802));
			
			// StartCoroutine runs the routine up to its first yield immediately, so that first
			// step still sees isMpOpen as false. The flag is set right after this call returns.
			StartCoroutine(CreateShowMpLobbyRoutine());
			isMpOpen = true;
		}else{
			StartCoroutine(CreateMpStarShortageRoutine());
		}
	}//fim BuyMultiplayerPass
	
	//mostra o anuncio pela recompensa
	private void WatchAdForMultiplayerPass(){
		//faz o som
		audioSrc.GetComponent<AudioSource>().Play();
		
		// Unlike BuyMultiplayerPass, the click sound here plays before the lock and readiness
		// checks, so it still plays when the tap is ignored.
		if(isMpOpen){
			return;
		}
		
		// When no ad is ready, the tap is dropped without saving anything or setting isMpOpen, so
		// the player can tap again later.
		if(!adController.IsAdReady()){
			return;
		}
		
		// adRewarded, the timestamp and the cooldown are all recorded before ShowAd is called.
		// They are therefore already saved by the time adController reports back through
		// OnAdResult, whatever the outcome.
		adRewarded = true;
		adCooldownSeconds = 1;
		SaveData.SetString(ResourceLoader.GetCachedString(25773), DateTime.UtcNow.ToString());
		SaveData.SetInt(ResourceLoader.GetCachedString(25766), adCooldownSeconds);
		
		adPanel.SetActive(false);
		// isMpOpen is set before the ad is shown, so both pass buttons return early while the ad
		// is on screen.
		isMpOpen = true;
		
		// OnAdResult is wrapped in an AdController.AdCompletionCallback delegate and passed
		// together with a cached string. The result handling happens in that callback, not here.
		adController.ShowAd(new AdController.AdCompletionCallback(OnAdResult), ResourceLoader.GetCachedString(25793));
	}//fim WatchAdForMultiplayerPass
	
	/// <summary>
	/// Writes its flag with PlayerPrefs directly, while the other saves in this file go through
	/// SaveData. It then marks the scene as being left and starts the fade.
	/// </summary>
	private void mpFacebookBt(){
		//faz o som
		audioSrc.GetComponent<AudioSource>().Play();
		
		// The text "true" is stored rather than an int or bool, so any reader of this key has to
		// compare strings.
		PlayerPrefs.SetString("logaIni", "true");
		isLeavingScene = true;
		
		//controla troca de tela
		clFade.BeginLoadLevel(ResourceLoader.GetCachedString(22746));
	}
	
	/// <summary>
	/// The chosen screen is saved before the fade starts, so the next scene can read which screen
	/// to open. isLeavingScene is set on this path and on the social login path alike.
	/// </summary>
	private void SaveLoginValue(string valores){
		//salva qual tela vai entrar
		string camposNome = ResourceLoader.GetCachedString(17507);
		
		// The field name comes from the string cache. The value is stored under it as text, so the
		// scene that loads next can read it with the same cached key.
		SaveData.SetString(camposNome, valores);
		isLeavingScene = true;
		
		//controla troca de tela
		clFade.BeginLoadLevel(ResourceLoader.GetCachedString(17648));
	}
	
	/// <summary>
	/// Factory for the lobby routine that BuyMultiplayerPass starts once coins are taken. It
	/// follows the same owner-assignment pattern as the other factories.
	/// </summary>
	private IEnumerator CreateShowMpLobbyRoutine(){
		ShowMpLobbyRoutine rotina = new ShowMpLobbyRoutine();
		rotina.owner = this;
		return rotina;
	}
	
	//desliga as plaquetas
	private void SetMusicItemsActive(bool b)
	{
		// The row count gates the whole loop. With zero rows nothing is changed, even when b is
		// true, so items already hidden stay hidden.
		int tamCounterMus = musicList.GetRowCount();
		
		if(tamCounterMus > 0){
			// Every entry of musicItems is changed, and its length does not depend on the row
			// count. News slots past the shown rows hold no row.
			for(int x=0; x<musicItems.Length; x++){
				// Null slots in musicItems are skipped, so an empty array entry does not throw.
				if(musicItems[x] != null) musicItems[x].SetActive(b);
			}//fim de for
		}
	}
	
	/// <summary>
	/// ShowConfigNotice runs first and avisoPending is set before the message is handed to the
	/// Aviso component.
	/// </summary>
	private void ShowNotice(string mensagem){
		ShowConfigNotice();
		avisoPending = true;
		
		// The Aviso component is added only when none is found. Later calls reuse that instance,
		// so this method never adds a second one.
		if(GetComponent<Aviso>() == null){
			gameObject.AddComponent<Aviso>();
		}
		
		gameObject.GetComponent<Aviso>().ShowNotice(mensagem);
	}
	
	/// <summary>
	/// modeGame is compared with two cached strings. Any other value, null included, matches
	/// neither branch and leaves every label and both FBconvida fields unchanged.
	/// </summary>
	private void ApplyLanguage(string modeGame){
		// The title image takes listaTit[1] here and listaTit[2] in the other branch, so listaTit
		// needs at least three entries.
		if(modeGame == ResourceLoader.GetCachedString(17779)){
			GameObject.Find(ResourceLoader.GetCachedString(25791)).GetComponent<UnityEngine.UI.Image>().sprite = listaTit[1];
			
			// Each GameObject.Find must return an active object. Otherwise GetComponent throws a
			// NullReferenceException, and every later label in the branch keeps its old text.
			GameObject.Find(ResourceLoader.GetCachedString(25729)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(25745);
			GameObject.Find(ResourceLoader.GetCachedString(27497)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27495);
			GameObject.Find(ResourceLoader.GetCachedString(27519)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27468);
			GameObject.Find(ResourceLoader.GetCachedString(27483)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27474);
			GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27450);
			GameObject.Find(ResourceLoader.GetCachedString(27420)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27414);
			GameObject.Find(ResourceLoader.GetCachedString(27522)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27543);
			GameObject.Find(ResourceLoader.GetCachedString(27238)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27215);
			GameObject.Find(ResourceLoader.GetCachedString(27207)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27180);
			GameObject.Find(ResourceLoader.GetCachedString(27172)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(23197);
			GameObject.Find(ResourceLoader.GetCachedString(25407)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(16639);
			// This label gets the same cached text as the first text label of this branch. The
			// other branch pairs these two labels in the same way.
			GameObject.Find(ResourceLoader.GetCachedString(27190)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(25745);
			GameObject.Find(ResourceLoader.GetCachedString(27137)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27163);
			GameObject.Find(ResourceLoader.GetCachedString(27370)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27367);
			GameObject.Find(ResourceLoader.GetCachedString(27324)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27319);
			GameObject.Find(ResourceLoader.GetCachedString(27289)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27283);
			GameObject.Find(ResourceLoader.GetCachedString(26962)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(26913);
			GameObject.Find(ResourceLoader.GetCachedString(26941)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(26891);
			GameObject.Find(ResourceLoader.GetCachedString(27073)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27089);
			GameObject.Find(ResourceLoader.GetCachedString(27055)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27070);
			GameObject.Find(ResourceLoader.GetCachedString(27035)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(26729);
			GameObject.Find(ResourceLoader.GetCachedString(26751)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(26700);
			GameObject.Find(ResourceLoader.GetCachedString(26677)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(26638);
			GameObject.Find(ResourceLoader.GetCachedString(26641)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(26861);
			GameObject.Find(ResourceLoader.GetCachedString(26837)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(26798);
			
			//--
			FBconvida = ResourceLoader.GetCachedString(28647);
			// FBconvida and FBconvidaTit are kept in fields instead of being written to a label.
			// Code that reads them later gets the text of whichever branch ran last.
			FBconvidaTit = ResourceLoader.GetCachedString(28632);
			
			GameObject.Find(ResourceLoader.GetCachedString(28585)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(23243);
			// A literal is written here instead of a cached string. The other branch writes the
			// English literal to the same label.
			GameObject.Find(ResourceLoader.GetCachedString(28582)).GetComponent<UnityEngine.UI.Text>().text = "Cargando...";
			GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28545);
			GameObject.Find(ResourceLoader.GetCachedString(28281)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28232);
			GameObject.Find(ResourceLoader.GetCachedString(28249)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28242);
			GameObject.Find(ResourceLoader.GetCachedString(28189)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28182);
			GameObject.Find(ResourceLoader.GetCachedString(28402)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28354);
			GameObject.Find(ResourceLoader.GetCachedString(28379)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28374);
			GameObject.Find(ResourceLoader.GetCachedString(28334)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28351);
			GameObject.Find(ResourceLoader.GetCachedString(28298)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28315);
			// Two separate labels receive the same cached text, and the second branch repeats this
			// pairing.
			GameObject.Find(ResourceLoader.GetCachedString(28306)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28315);
			GameObject.Find(ResourceLoader.GetCachedString(28002)).GetComponent<UnityEngine.UI.Text>().text = "Conectar";
			// This label reuses a cached text already given to an earlier label in this branch.
			GameObject.Find(ResourceLoader.GetCachedString(28021)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27468);
			GameObject.Find(ResourceLoader.GetCachedString(24245)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27980);
			GameObject.Find(ResourceLoader.GetCachedString(24205)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27942);
			GameObject.Find(ResourceLoader.GetCachedString(24248)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28153);
			GameObject.Find(ResourceLoader.GetCachedString(28106)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28122);
			GameObject.Find(ResourceLoader.GetCachedString(28093)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28047);
			GameObject.Find(ResourceLoader.GetCachedString(28058)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27752);
			GameObject.Find(ResourceLoader.GetCachedString(27745)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27774);
			GameObject.Find(ResourceLoader.GetCachedString(27730)).GetComponent<UnityEngine.UI.Text>().text = "Conectar";
			// The last two labels of this group both repeat the text given to the first label of
			// the group.
			GameObject.Find(ResourceLoader.GetCachedString(27682)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(23243);
			GameObject.Find(ResourceLoader.GetCachedString(27710)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(23243);
			
		}else if(modeGame == ResourceLoader.GetCachedString(16666)){
			// Sets the same target names in the same order as the first branch, so a label added
			// to one branch has to be added to the other as well.
			GameObject.Find(ResourceLoader.GetCachedString(25791)).GetComponent<UnityEngine.UI.Image>().sprite = listaTit[2];
			
			GameObject.Find(ResourceLoader.GetCachedString(25729)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(22864);
			// This label gets the same cached text in both branches, as does the one set a few
			// lines further down.
			GameObject.Find(ResourceLoader.GetCachedString(27497)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27495);
			GameObject.Find(ResourceLoader.GetCachedString(27519)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27661);
			GameObject.Find(ResourceLoader.GetCachedString(27483)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27673);
			GameObject.Find(ResourceLoader.GetCachedString(23794)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27883);
			GameObject.Find(ResourceLoader.GetCachedString(27420)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27895);
			GameObject.Find(ResourceLoader.GetCachedString(27522)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27792);
			GameObject.Find(ResourceLoader.GetCachedString(27238)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29548);
			GameObject.Find(ResourceLoader.GetCachedString(27207)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29539);
			GameObject.Find(ResourceLoader.GetCachedString(27172)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(16635);
			GameObject.Find(ResourceLoader.GetCachedString(25407)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(16639);
			GameObject.Find(ResourceLoader.GetCachedString(27190)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(22864);
			GameObject.Find(ResourceLoader.GetCachedString(27137)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29542);
			GameObject.Find(ResourceLoader.GetCachedString(27370)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29552);
			GameObject.Find(ResourceLoader.GetCachedString(27324)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29490);
			GameObject.Find(ResourceLoader.GetCachedString(27289)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29443);
			GameObject.Find(ResourceLoader.GetCachedString(26962)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29646);
			GameObject.Find(ResourceLoader.GetCachedString(26941)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29660);
			GameObject.Find(ResourceLoader.GetCachedString(27073)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29592);
			GameObject.Find(ResourceLoader.GetCachedString(27055)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29292);
			GameObject.Find(ResourceLoader.GetCachedString(27035)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29301);
			GameObject.Find(ResourceLoader.GetCachedString(26751)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29275);
			GameObject.Find(ResourceLoader.GetCachedString(26677)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29196);
			GameObject.Find(ResourceLoader.GetCachedString(26641)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29215);
			GameObject.Find(ResourceLoader.GetCachedString(26837)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29384);
			
			//--
			FBconvida = ResourceLoader.GetCachedString(28991);
			FBconvidaTit = ResourceLoader.GetCachedString(29161);
			
			GameObject.Find(ResourceLoader.GetCachedString(28585)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(23185);
			GameObject.Find(ResourceLoader.GetCachedString(28582)).GetComponent<UnityEngine.UI.Text>().text = "Loading...";
			GameObject.Find(ResourceLoader.GetCachedString(28599)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29158);
			GameObject.Find(ResourceLoader.GetCachedString(28281)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29127);
			GameObject.Find(ResourceLoader.GetCachedString(28249)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29140);
			GameObject.Find(ResourceLoader.GetCachedString(28189)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(29082);
			GameObject.Find(ResourceLoader.GetCachedString(28402)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28779);
			GameObject.Find(ResourceLoader.GetCachedString(28379)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28771);
			GameObject.Find(ResourceLoader.GetCachedString(28334)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28795);
			GameObject.Find(ResourceLoader.GetCachedString(28298)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28747);
			GameObject.Find(ResourceLoader.GetCachedString(28306)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28747);
			GameObject.Find(ResourceLoader.GetCachedString(28002)).GetComponent<UnityEngine.UI.Text>().text = "Connect";
			GameObject.Find(ResourceLoader.GetCachedString(28021)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(27661);
			GameObject.Find(ResourceLoader.GetCachedString(24245)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28739);
			GameObject.Find(ResourceLoader.GetCachedString(24205)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28732);
			GameObject.Find(ResourceLoader.GetCachedString(24248)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28922);
			GameObject.Find(ResourceLoader.GetCachedString(28106)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28874);
			GameObject.Find(ResourceLoader.GetCachedString(28093)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28840);
			GameObject.Find(ResourceLoader.GetCachedString(28058)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28836);
			GameObject.Find(ResourceLoader.GetCachedString(27745)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(28860);
			GameObject.Find(ResourceLoader.GetCachedString(27730)).GetComponent<UnityEngine.UI.Text>().text = "Connect";
			GameObject.Find(ResourceLoader.GetCachedString(27682)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(23185);
			GameObject.Find(ResourceLoader.GetCachedString(27710)).GetComponent<UnityEngine.UI.Text>().text = ResourceLoader.GetCachedString(23185);
		}
	}//fim ApplyLanguage
	static MenuMus()
	{
	}
	
	private void OnLeavePressed(){
		LeaveMenu();
	}
	
	private void OnConfigPressed(){
		OpenConfigPanel();
	}
	
	private void OnGeneralRankPressed(){
		ShowGeneralRanking();
	}
	
	private void OnMultiplayerPressed(){
		OpenMultiplayer();
	}
	
	private void OnSearchPressed(){
		OpenSearch();
	}
	
	/// <summary>
	/// The redownload, option-click, re-edit and option-close handlers all act on currentIndex2.
	/// That index has to point at the chosen item before any of their buttons is tapped.
	/// </summary>
	private void OnRedownloadPressed(){
		HandleOptionTap(currentIndex2);
	}
	
	private void OnOptionClickPressed(){
		PlayClickSound(currentIndex2);
	}
	
	private void OnReEditPressed(){
		SelectAndRefresh(currentIndex2);
	}
	
	private void OnOptionClosePressed(){
		ToggleOptionPanel(currentIndex2, false);
	}
	
	/// <summary>
	/// Starts the routine that ToggleRoutine(false) returns. Its work after the first yield happens
	/// on later frames.
	/// </summary>
	private void OnRankClosePressed(){
		StartCoroutine(ToggleRoutine(false));
	}
	
	private void OnRankPlayPressed(){
		OnPlayClick();
	}
	
	private void OnRankReloadPressed(){
		OnMenuClick();
	}
	
	private void OnRankBackPressed(){
		OnBackClick();
	}
	
	private void OnPayPassPressed(){
		OnRewardClick();
	}
	
	private void OnAdPassPressed(){
		OnAdClick();
	}
	
	private void OnFriendsTabPressed(){
		OnContinueClick();
	}
	
	private void OnSongTabPressed(){
		OnNewGameClick();
	}
	
	private void OnLoginPressed(){
		OnLoginClick();
	}
	
	private void OnRewardStarsPressed(){
		RewardCoinsClick();
	}
	
	private void OnClickSoundPressed(){
		PlayClickSound();
	}
	
	private void OnMessageClosePressed(){
		PlayCloseSound();
	}
	
	private void OnHelpPressed(){
		ShareResultClick();
	}
	
	/// <summary>
	/// This handler and OnRankClosePressed both pass false, so the UI always starts them as
	/// closing routines.
	/// </summary>
	private void OnMpBackPressed(){
		// Starts the hide routine with wasOpen set to false. It does not change isMpOpen here.
		StartCoroutine(CreateHideMultiplayerRoutine(false));
	}
	
	private void OnMpCreatePressed(){
		// Create and Join differ only in the cached value stored before the scene fade.
		PlayAndStoreValue(ResourceLoader.GetCachedString(28818));
	}
	
	private void OnMpJoinPressed(){
		PlayAndStoreValue(ResourceLoader.GetCachedString(17528));
	}
	
	private void OnMpPayPassPressed(){
		// The pay button in the multiplayer panel goes through the same isMpOpen lock and 10-coin
		// check as the other pass path.
		BuyMultiplayerPass();
	}
	
	private void OnMpAdPassPressed(){
		// Goes through the same ad readiness check; if no ad is ready, the tap only plays the
		// click sound.
		WatchAdForMultiplayerPass();
	}
	
	private void OnMpLoginPressed(){
		mpFacebookBt();
	}
	
	private void OnUnlockPressed(){
		UpdateNextTrackUi();
	}
	
	private void OnStorageToggleChanged(bool ligado){
		// The value forwarded is the isOn of the toggle found by name, not the event argument.
		// That toggle must be present in the scene when the event fires.
		SetStoragePermissionOption(GameObject.Find(ResourceLoader.GetCachedString(23855)).GetComponent<UnityEngine.UI.Toggle>().isOn);
	}
	
	private void OnFilterToggleChanged(bool ligado){
		SetFilterMode(GameObject.Find(ResourceLoader.GetCachedString(23867)).GetComponent<UnityEngine.UI.Toggle>().isOn);
	}
	
	private void OnAutoPlayToggleChanged(bool ligado){
		SaveAutoPlayOption(GameObject.Find(ResourceLoader.GetCachedString(23860)).GetComponent<UnityEngine.UI.Toggle>().isOn);
	}
	
	private void OnRepeatToggleChanged(bool ligado){
		SaveRepeatOption(GameObject.Find(ResourceLoader.GetCachedString(23813)).GetComponent<UnityEngine.UI.Toggle>().isOn);
	}
	
	private void OnLoopToggleChanged(bool ligado){
		SaveLoopOption(GameObject.Find(ResourceLoader.GetCachedString(23831)).GetComponent<UnityEngine.UI.Toggle>().isOn);
	}
	
	private void OnVolumeToggleChanged(bool ligado){
		// Like the other toggle handlers, it forwards the isOn of the toggle found by name.
		SaveVolumeOption(GameObject.Find(ResourceLoader.GetCachedString(24039)).GetComponent<UnityEngine.UI.Toggle>().isOn);
	}
	
	private void OnConfigClosePressed(){
		// Starts the routine RunStartRoutine(false) returns rather than closing the panel in this
		// call. Steps after its first yield run on later frames.
		StartCoroutine(RunStartRoutine(false));
	}
	
	private void OnNoticeClosePressed(){
		// Closes the notice through RunRefreshRoutine(false), started as a coroutine in the same
		// way as the config close handler.
		StartCoroutine(RunRefreshRoutine(false));
	}

}//fim class MenuMus
