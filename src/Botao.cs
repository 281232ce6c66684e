/*
 * Menu button that plays a press animation and sound when touched and, when a touch that began on
 * it ends on it, fades into the Menu scene. Input is ignored while the exit prompt or config panel
 * is open, and once the fade has begun.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class Botao : MonoBehaviour
{
	public string nome;
	public string nomeEN;
	public string nomeES;
	public GUIText nomeBotao;
	bool tocou;
	bool pressionado;
	protected Fade clFade ;
	bool FadeCom;
	Animator anim;
	public GameObject audioSrc;
	bool primeiraVez;
	// Use this for initialization
	void Start ()
	{
		clFade = GetComponent<Fade> () ;
		nomeBotao.text = nome;
		// Spanish or English replaces the default label; any other saved language keeps nome.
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
		FadeCom = false;
		anim.Play(Valores.Animacoes.Animator);
	}
	// Update is called once per frame
	void Update ()
	{
				if (!Inicio.IsExitPromptOpen && !Inicio.IsConfigOpen && !FadeCom) {
						for (int i = 0; i < Input.touchCount; i++) {
								Touch touch = Input.GetTouch (i);
								// tocou is overwritten for each touch, so only the last touch in
								// the list decides whether a pending press survives the check
								// below.
								if (GetComponent<GUITexture> ().HitTest (touch.position)) {
										tocou = true;
										if (touch.phase == TouchPhase.Began) {
												anim.Play (Valores.Animacoes.PressButton);
												pressionado = true;
									audioSrc.GetComponent<AudioSource>().Play();
											
										}
										if (touch.phase == TouchPhase.Ended) {
												anim.Play (Valores.Animacoes.unPressButton);
												if (pressionado) {
														// Setting FadeCom stops all further input, so the
														// level load starts only once.
														FadeCom = true;
														clFade.BeginLoadLevel(Valores.Fases.Menu);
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
				}
	}
}
