/*
 * Counts taps on two textures into an integer label and swings a panel back and forth along x.
 * Update first turns the single touch into a start point and a release flag, then applies taps: a
 * tap counts only if it began and ended on the same texture. The panel then moves between -0.25
 * and 0.25, playing the attached audio and an animation each time it reaches an end.
 */
using UnityEngine;

public class VerifSinc : MonoBehaviour {

	private Transform painel;

	private bool sobe=false;
	private float posPainel=0;
	private float tempo=0;
	private float intervalo=1;

	private Animator anim;
	private Animator animGame ;

	private int qtdToque=0;

	private Vector3 toqueNaTela;
	private Vector3 toqueNaTelaAux;

	private bool onTouchUp = false;

	private GUITexture cima;
	private GUITexture baixo;
	private GUIText textoCount ;

	void Start () 
	{
		painel=GameObject.Find("PainelToque").transform;
		anim=GameObject.Find("telaAnim").GetComponent<Animator>();
		animGame=GameObject.Find("Game_Controller").GetComponent<Animator>();
		cima=GameObject.Find(ResourceLoader.GetCachedString(15169)).GetComponent<GUITexture>();
		baixo=GameObject.Find("Off_bpm").GetComponent<GUITexture>();
		textoCount = GameObject.Find(ResourceLoader.GetCachedString(15194)).GetComponent<GUIText> () ;

	}
	
	void Update ()
	{
		if(Input.touchCount == 1) 
		{	
			Touch myTouch = Input.GetTouch(0);
			toqueNaTela=myTouch.position;
			onTouchUp=false;

			if(myTouch.phase == TouchPhase.Began) {
				// Remembers where the touch began; the hit tests below need both this point and
				// the current one inside a texture.
				toqueNaTelaAux=toqueNaTela;
			}

			if(myTouch.phase == TouchPhase.Ended){
				onTouchUp = true;
			}
		}

		if (cima.HitTest (toqueNaTelaAux)) {
			if(cima.HitTest (toqueNaTela)){
				if(onTouchUp){
					// Moving the start point to 1000,1000 ends this tap so it cannot count twice;
					// the label must hold an integer for the parse to succeed.
					toqueNaTelaAux = new Vector3(1000f, 1000f, 0f);
					textoCount.text=string.Empty+(int.Parse(textoCount.text)+1);
				}
			}else{
				toqueNaTelaAux = new Vector3(1000f, 1000f, 0f);
			}
		}

		if (baixo.HitTest (toqueNaTelaAux)) {
			if(baixo.HitTest (toqueNaTela)){
				if(onTouchUp){
					toqueNaTelaAux = new Vector3(1000f, 1000f, 0f);
					textoCount.text=string.Empty+(int.Parse(textoCount.text)-1);	
				}
			}else{
				toqueNaTelaAux = new Vector3(1000f, 1000f, 0f);
			}
		}

		if(!sobe){
			tempo+=Time.deltaTime;
			if(tempo>=intervalo){
				posPainel=0.25f;
				sobe=true;
				GetComponent<AudioSource>().Play();
				animGame.Play("Tela_Fade");
			}else{
				// Position tracks tempo linearly, e.g. tempo 0.5 with intervalo 1 gives 0.125; on
				// the way back tempo -0.5 gives -0.125.
				posPainel=(tempo*0.25f)/intervalo;
			}
		}else{
			tempo-=Time.deltaTime;
			if(tempo>-intervalo){
				posPainel=(tempo*0.25f)/intervalo;
			}else{
				posPainel=-0.25f;
				sobe=false;
				GetComponent<AudioSource>().Play();
				anim.Play("Tela_Fade");
			}
		}

		painel.position=new Vector3(posPainel,0f,0f);
	}

}
