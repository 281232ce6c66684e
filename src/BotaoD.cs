/*
 * Button that animates and plays its own clip when pressed, then ignores touches for 0.3 s after a
 * completed press. Whether it reacts depends on the scene: in Efeito only while the game is paused
 * or the song is over, in Musicas only while no ranking is shown, and in any other scene always.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class BotaoD : MonoBehaviour
{
	public string nome;
	public string nomeEN;
	public string nomeES;
	public GUIText nomeBotao;
	bool tocou;
	bool pressionado;
	bool Block;
	Animator anim;
	public GameObject audioSrc;
	public AudioClip som;
	bool inGame;
	/// <summary>
	/// Defaults to true so scenes other than Efeito and Musicas accept touches without any check.
	/// </summary>
	bool liberado = true;
	bool menuMusica;
	float Timer;
	// Use this for initialization
	void Start ()
	{
		nomeBotao.text = nome;
		if (PlayerPrefs.GetString (Valores.PalysPrefs.Lingua) == Valores.Lingua.Espanhol) {
			nomeBotao.text = nomeES;
		} else {
			if (PlayerPrefs.GetString (Valores.PalysPrefs.Lingua) == Valores.Lingua.Ingles) {
				nomeBotao.text = nomeEN;
			}
		}
		anim = GetComponent<Animator>();
		tocou = false;
		pressionado = false;
		Block = false;
		if (Application.loadedLevelName == Valores.Fases.Efeito) {

			inGame = true;
		}
		if (Application.loadedLevelName == Valores.Fases.Musicas) {
			menuMusica = true;
		}
	}
	// Update is called once per frame
	void Update ()
	{
		if (inGame) {
			if(GameController.IsPaused || GameController.IsSongOver)
			{
				liberado = true;
			}
			else
			{
				liberado = false;
			}

		}
		if (menuMusica) {
			if(MenuMus.isRankShowing)
			{
				liberado = false;
			}
			else
			{
				liberado = true;
			}

		}
		if (liberado) {
			if (!Block) {
					for (int i = 0; i < Input.touchCount; i++) {
							// As in the menu button, the last touch in the list decides tocou, so
							// sliding off cancels a pending press below.
							Touch touch = Input.GetTouch (i);
							if (GetComponent<GUITexture> ().HitTest (touch.position)) {
									tocou = true;
									if (touch.phase == TouchPhase.Began) {
											anim.Play (Valores.Animacoes.PressButton);
											pressionado = true;
											audioSrc.GetComponent<AudioSource> ().clip = som;
											audioSrc.GetComponent<AudioSource> ().Play ();
										
									}
									if (touch.phase == TouchPhase.Ended) {
											if (pressionado) {
													Block = true;
													// Real time keeps the 0.3 s lockout running even if
													// Time.timeScale is zero.
													Timer = Time.realtimeSinceStartup + 0.3f;
											} else {
													// A release without a press that began on this
													// button only resets the animation.
													anim.Play (Valores.Animacoes.unPressButton);
											}
											pressionado = false;
								
									}
							} else {
									tocou = false;
							}
					}
					if (!tocou) {
							if (pressionado) {
									anim.Play (Valores.Animacoes.unPressButton);
									pressionado = false;
							}
					}

			} else {
					// Once the time stamp passes, touches are read again from the next frame.
					if (Timer < Time.realtimeSinceStartup) {
							Block = false;
					}
			}
		}
	}
}
