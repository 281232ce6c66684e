using UnityEngine;

public class Fade : MonoBehaviour {

	float start;
	bool fadeIn;
	bool fadeOut;
	float fadeVelocity = 1.0f;

	bool removeCol;

	string nextLevel = string.Empty;

	bool gambi;

	GUITexture fader;
	GUIText fadeText;
	string serverL = "PT";

	
	// Use this for initialization
	void Start () {
		start = 1;
		fadeIn = false;
		fadeOut = true;

		fader = GameObject.Find("blackScreen").GetComponent<GUITexture>();
		fadeText = GameObject.Find("PersonagemGUI").GetComponent<GUIText>();
		
		
		fader.enabled = true;

		serverL = PlayerPrefs.GetString("idioma");

		if(Application.loadedLevelName == "key" || Application.loadedLevelName == "logoIni" || Application.loadedLevelName == "inicio")
		{
			fadeText.enabled = true;

			if(serverL == "ES")
			{
				fadeText.text = "Cargando...";
			}
			else if(serverL == "EN")
			{
				fadeText.text = "Loading...";
			}
		}
	}
	
	// Update is called once per frame
	void Update () {

		if(fadeOut)
		{
			if(fadeIn)
			{
				if(start > 1)
				{
					start = 1;
					fadeOut = false;

					if(!gambi)
					{
						if(Application.loadedLevelName == "inicio" && nextLevel == "key")
						{
							fadeText.enabled = true;
							if(serverL == "ES")
							{
								fadeText.text = "Cargando...";
							}
							else if(serverL == "EN")
							{
								fadeText.text = "Loading...";
							}
						}
						Application.LoadLevel(nextLevel);
					}
					else
					{
						fadeIn = false;

						if(Application.loadedLevelName != "logoIni" || removeCol)
						{
							fadeOut = true;
						}
					}
					
				}
				else
				{
					start += Time.deltaTime * fadeVelocity;
				}
			}
			else
			{
				if(Application.loadedLevelName == "logoIni" && !removeCol)
				{

				}
				else if(Application.loadedLevelName == "key" && GameObject.Find("Menu")!=null && !removeCol)
				{
					if(SaveData.cvl("removeCol") == "sim" && SaveData.cvn("removeColor") == 3) removeCol = true;
				}
				else
				{
					if(fadeText.enabled && start < 0.5f)
					{
						fadeText.enabled = false;
					}

					if(start < 0.1f)
					{
						start = 0.0f;
						fadeOut = false;

						fader.enabled = false;

					}
					else
					{
						start -= Time.deltaTime * fadeVelocity;
					}
				}
			}

			if(fader.enabled == true)
			{
				fader.color = new Color(1, 1, 1, start);
			}
		}
	}

	public void ShowFadeOut()
	{
		fader.enabled = true;
		fadeOut = true;
		fadeIn = false;

		removeCol = true;

		start = 1;
	}

	public void BeginLoadLevel(string lvlName)
	{

		if(fader != null)
		{
			fader.enabled = true;
		}

		if(lvlName == "rebuild" || lvlName == "secret")
		{
			if(lvlName == "secret")
			{
				removeCol = true;
			}

			if(fadeText != null)
			{
				fadeText.enabled = false;
			}

			gambi = true;
			fadeVelocity = 2;
		}
		else
		{
			gambi = false;		
			nextLevel = lvlName;
			fadeVelocity = 1;
		}

		fadeIn = true;
		fadeOut = true;
	}
}
