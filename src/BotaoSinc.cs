using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Touch button that changes GameController.CurrentPhase by one for each completed tap on it and
/// shows the new value in the "ValorInicial" text.
/// </summary>
public class BotaoSinc : MonoBehaviour {
	
	private bool pressionado;
	private bool ativado;
	private bool clicado;

	//Objeto Animator do Botão
	private Animator botaoAnim;
	
	public bool mais;

	//público para os sons
	public GameObject audioSrc; 
	public AudioClip som; 

	GUIText valor;

	// Use this for initialization
	void Start () {
		
		//Guarda referência ao Component Animator do Botão
		botaoAnim = GetComponent<Animator> ();
		
		//seta pressionado e ativado para falso
		pressionado = false;
		ativado = false;
		//seta clicado para falso
		clicado = false;

		//encontra o valor no Texto Inicial
		valor = GameObject.Find ("ValorInicial").GetComponent<GUIText> ();
	}
	
	// Update is called once per frame
	void Update () {

		// Touches are read only once GameController.IsPaused is true.
		if (GameController.IsPaused == true && !ativado) {

			//Caso algum toque ocorra
			//Input.touchCount se refere ao número atual de toques na tela
			for (int i = 0; i < Input.touchCount; i++) {
				// With several touches, each one overwrites pressionado, so the last touch in the
				// loop decides it for this frame.
				Touch touch = Input.GetTouch (i);
				
				//Caso o toque seja dentro do GUITexture do Botão
				if (GetComponent<GUITexture>().HitTest(touch.position)){
					
					//seta pressionado para verdadeiro
					pressionado = true;

					//Caso o toque tenha começado
					if(touch.phase == TouchPhase.Began){
						
						//da Play na anim de bt. apertado
						botaoAnim.Play("botao_apertado");

						//começou o toque neste botão
						clicado = true;
						
						//dispara o áudio
						audioSrc.GetComponent<AudioSource>().clip = som;
						audioSrc.GetComponent<AudioSource>().Play();
					}
					
					//Caso o toque tenha parado
					if(touch.phase == TouchPhase.Ended){
						
						//Caso antes tenha havido o Began neste botão
						if(clicado == true){
							
							//caso seja + o botão
							if(mais == true){
								// The limits keep the value in [-16, 16]: at 16, pressing + leaves
								// it at 16.
								if(GameController.CurrentPhase < 16){
									
									GameController.CurrentPhase+= 1;
								}
							}
							else{
								if(GameController.CurrentPhase > -16){
									
									GameController.CurrentPhase-= 1;
								}
							}
							
							
							valor.text = "" + GameController.CurrentPhase;
							botaoAnim.Play("botao_normal");
						}
						else{
							
							//da Play na anim de bt. normal
							botaoAnim.Play("botao_normal");
						}
						
						//termina a leitura de toque neste botão
						clicado = false;
						
					}
				}
				//Se o toque não foi dentro do GUITexture do botão
				else{
					//seta pressionado para falso
					pressionado = false;

				}
			}
			
			
			//verifica se não foi pressionado
			if(!pressionado){
				
				//verifica se está clicado, se estiver é porque o botão foi solto fora dele, ativa o bt normal
				if(clicado){
					
					// A touch that began here but is no longer on the button resets the animation
					// without changing the value.
					botaoAnim.Play ("botao_normal");
					
					//desativa o botão	
					clicado = false;
				}
			}
		}

	}
}
