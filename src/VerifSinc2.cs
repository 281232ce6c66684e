/*
 * Runs a repeating pulse whose audio click can be shifted against the visual pulse. Taps on two
 * textures raise or lower an integer offset shown in a label, and a third texture toggles pause.
 * While running, tempo falls from 1 to -0.4 and then restarts, so each cycle lasts 1.4 seconds.
 * The panel follows tempo along x, swells briefly near 0.25, and the click plays once per cycle.
 */
using UnityEngine;

public class VerifSinc2 : MonoBehaviour {

	private Transform painel;
	
	private bool sobe=false;
	private float posPainel=0;
	private float tempo=0;
	private float intervalo=1;
	
	private int qtdToque=0;
	private float bpmEspera=0;
	private Vector3 toqueNaTela;
	private Vector3 toqueNaTelaAux;
	
	private bool onTouchUp = false;
	
	private GUITexture voltaOn;
	private GUITexture on_bpm ;
	private GUITexture off_bpm ;
	private GUIText quantDecBpm ;
	
	private float quantDec ;
	
	private bool paused = false ;
	
	private bool clickPlayed = false ;
	private bool offFlash = false ;
	private bool pulseShown = false ;
	
	private bool click = false ;

	void Start () 
	{
		painel=GameObject.Find("PainelToque").transform;
		voltaOn=GameObject.Find("volta_on").GetComponent<GUITexture>();
		on_bpm=GameObject.Find(ResourceLoader.GetCachedString(15169)).GetComponent<GUITexture>();
		off_bpm=GameObject.Find("Off_bpm").GetComponent<GUITexture>();
		quantDecBpm = GameObject.Find(ResourceLoader.GetCachedString(15194)).GetComponent<GUIText> () ;
		
		// Seconds of click shift per offset step: 0.25 / 12, about 0.0208.
		quantDec = (15f/60f)/12f ;
	}
	
	void Update ()
	{
		if(Input.touchCount == 1){	
			Touch myTouch = Input.GetTouch(0);
			toqueNaTela=myTouch.position;
			onTouchUp=false;
			
			if(myTouch.phase == TouchPhase.Began) {
				toqueNaTelaAux=toqueNaTela;
			}

			if(myTouch.phase == TouchPhase.Ended){
				onTouchUp = true;
			}
		}
			
		if (voltaOn.HitTest (toqueNaTelaAux)) {
			if(voltaOn.HitTest (toqueNaTela)){
				// Pause toggles as soon as the touch lands on the texture, without waiting for
				// release; resetting the start point stops one touch from toggling again.
				toqueNaTelaAux = new Vector3(1000f, 1000f, 0f);
				if(!paused){
					paused = true ;
				}else{
					paused = false ;
				}
			}else{
				toqueNaTelaAux = new Vector3(1000f, 1000f, 0f);
			}
		}
		
		if (on_bpm.HitTest (toqueNaTelaAux)) 
		{
			if(on_bpm.HitTest (toqueNaTela))
			{
				if(onTouchUp){
					toqueNaTelaAux = new Vector3(1000f,1000f,0f);
					quantDecBpm.text = string.Empty+(int.Parse(quantDecBpm.text)+1);
					qtdToque  = int.Parse(quantDecBpm.text);
					// For example, a label of 3 gives bpmEspera 0.0625, so the click below waits
					// until tempo drops under 0.1875.
					bpmEspera = quantDec*float.Parse(quantDecBpm.text);
				}
			}else{
				toqueNaTelaAux = new Vector3(1000f,1000f,0f);
			}
		}
		
		if (off_bpm.HitTest (toqueNaTelaAux)){
			if(off_bpm.HitTest (toqueNaTela)){
				if(onTouchUp){
					toqueNaTelaAux = new Vector3(1000f, 1000f, 0f);
					quantDecBpm.text = string.Empty+(int.Parse(quantDecBpm.text)-1);
					qtdToque  = int.Parse(quantDecBpm.text);
					bpmEspera = quantDec*float.Parse(quantDecBpm.text);
				}
			}else{
				toqueNaTelaAux = new Vector3(1000f, 1000f, 0f);
			}
		}
		
		
		if (!paused) 
		{	

			tempo-=Time.deltaTime;
			// Restarting the cycle clears all three flags so that each event below fires once per
			// cycle.
			if(tempo < -0.4f){
				tempo = intervalo ;
				clickPlayed = false ;
				pulseShown = false ;
				offFlash = false ;
			}

			// The panel is scaled to 1.2 while tempo falls from 0.27 to 0.23. On the first frame
			// tempo starts at 0, so the swell and the reset both run at once.
			if(tempo < (0.27f)){
				if(!pulseShown){
					Debug.Log ("2BPM On") ;
					painel.localScale = new Vector3(1.2f,1.2f,1f) ;
					pulseShown = true ;
				}
			}
			
			if(tempo < (0.23f)){
				if(!offFlash){
					Debug.Log ("2BPM Off") ;
					painel.localScale = new Vector3(1f,1f,1f) ;
					offFlash = true ;
				}
			}

			// Positive offsets play the click after tempo passes 0.25, and negative offsets play
			// it before.
			if(tempo+bpmEspera < (0.25f)){
				if(!clickPlayed){
					GetComponent<AudioSource>().Play () ;
					clickPlayed = true ;
				}
			}
			posPainel=tempo/1f;

			painel.position=new Vector3(posPainel,0.5f,0f);
		}
		
	}
	
}
