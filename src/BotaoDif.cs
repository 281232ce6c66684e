/*
 * Difficulty button: a touch that begins and ends on it saves its dificuldade value and fades into
 * the Musicas scene, with the same press, sound and label-language handling as the menu button.
 * After the fade starts, all touch input is ignored.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class BotaoDif : MonoBehaviour
{
	public string nome;
	public string nomeEN;
	public string nomeES;
	public GUIText nomeBotao;
	public string dificuldade;
	bool tocou;
	bool pressionado;
	protected Fade clFade ;
	bool FadeCom;
	Animator anim;
	public GameObject audioSrc;
	// Use this for initialization
	void Start ()
	{
		clFade = GetComponent<Fade> () ;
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
		FadeCom = false;
	}
	// Update is called once per frame
	void Update ()
	{
		if(!FadeCom)
		{
		for (int i = 0; i < Input.touchCount; i++) {
			Touch touch = Input.GetTouch (i);
			if (GetComponent<GUITexture> ().HitTest (touch.position)) {
				tocou = true;
				if (touch.phase == TouchPhase.Began) {
				anim.Play (Valores.Animacoes.BotaoDificuldade);
					pressionado = true;
					audioSrc.GetComponent<AudioSource>().Play();
									
				}
				if (touch.phase == TouchPhase.Ended) {
				
					anim.Play (Valores.Animacoes.BotaoNormal);
					if(pressionado)
					{
					FadeCom = true;
					// Saved under the difficulty key before the level load starts.
					SaveData.SetString(Valores.PalysPrefs.Dificuldade,dificuldade);
					clFade.BeginLoadLevel(Valores.Fases.Musicas);
					}
					pressionado = false;
										
				}
							} else {
								tocou = false;
								}
					}
						// If the last touch is off the button, a pending press is cancelled and
						// the normal animation restored, so sliding off selects nothing.
						if (!tocou) {
									if (pressionado) {
						anim.Play (Valores.Animacoes.BotaoNormal);
						pressionado = false;
						}
						}
		}
					
	}
}
