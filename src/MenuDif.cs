/*
 * Returns to the main menu scene through a fade when its button is tapped or Escape is pressed,
 * after picking button textures by saved language.
 */
using UnityEngine;

public class MenuDif : MonoBehaviour 
{
	protected Fade clFade;
	public Texture escolhaES;
	public Texture escolhaEN;
	bool toqueMenu;
	public GameObject audioSrc;
	bool flagFade;
	bool mouseSobre;

	// Use this for initialization
	void Start ()
	{
		if(PlayerPrefs.GetString("Lang") == "pt-br")
		{
			GameObject.Find("btnSimNao").GetComponent<GUITexture>().texture = escolhaES;
		}
		else if(PlayerPrefs.GetString("Lang") == "en")
		{
			GameObject.Find("btnJogar").transform.localScale = new Vector3(1.2f, 1.3f, 0);
			GameObject.Find("btnSimNao").GetComponent<GUITexture>().texture = escolhaEN;
		}
		clFade = GetComponent<Fade>();
		PlayerPrefs.SetFloat("musica", 1);
	}

	// Update is called once per frame
	void Update ()
	{

		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			clFade.BeginLoadLevel("4-MenuPrincipal");
		}
		// Once a load starts, flagFade stops touch handling so touches trigger it at most once.
		if(!flagFade){
			for(int i = 0; i < Input.touchCount;i++)
			{
				Touch toque = Input.GetTouch(i);

				if(GameObject.Find("btnJogar").GetComponent<GUITexture>().HitTest(toque.position))
				{
					mouseSobre = true;
					if (toque.phase == TouchPhase.Began) 
					{
						audioSrc.GetComponent<AudioSource>().Play();
						toqueMenu = true;
					}
					if(toque.phase == TouchPhase.Ended)
					{
						if(toqueMenu)
						{
							flagFade = true;
							clFade.BeginLoadLevel("4-MenuPrincipal");
						}
						toqueMenu = false;
					}
				}else{
					mouseSobre = false;
				}
			}
			
			// mouseSobre reflects only the last touch examined; if it is off the button, a pending
			// press is dropped, so sliding off cancels the tap.
			if(mouseSobre)
			{
			}else{
				if(toqueMenu)
				{
					toqueMenu = false;
				}
			}
		}
	}
}
