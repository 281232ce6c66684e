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
	bool a;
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
		a = false;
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
					a = true;
					audioSrc.GetComponent<AudioSource>().Play();
									
				}
				if (touch.phase == TouchPhase.Ended) {
				
					anim.Play (Valores.Animacoes.BotaoNormal);
					if(a)
					{
					FadeCom = true;
					SaveData.SetString(Valores.PalysPrefs.Dificuldade,dificuldade);
					clFade.BeginLoadLevel(Valores.Fases.Musicas);
					}
					a = false;
										
				}
							} else {
								tocou = false;
								}
					}
						if (!tocou) {
									if (a) {
						anim.Play (Valores.Animacoes.BotaoNormal);
						a = false;
						}
						}
		}
					
	}
}
