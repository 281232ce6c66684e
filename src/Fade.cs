/*
 * Fades a full-screen "blackScreen" texture. While fadeOut is set, the fade logic runs. With
 * fadeIn also set, alpha rises to 1, and then either the stored level loads or, in fade-only mode,
 * the screen fades back out. Otherwise alpha falls to 0 and the texture is disabled. On "logoIni",
 * and on "key" while a Menu object exists, the screen stays black until removeCol is set.
 * BeginLoadLevel starts a fade in.
 */
using UnityEngine;

public class Fade : MonoBehaviour {

	float alpha;
	bool fadeIn;
	bool fadeOut;
	/// <summary>
	/// Alpha change per second: 1 gives about a 1 s fade, 2 about 0.5 s.
	/// </summary>
	float fadeVelocity = 1.0f;

	bool removeCol;

	string nextLevel = string.Empty;

	bool fadeOnly;

	GUITexture fader;
	GUIText fadeText;
	string language = "PT";

	
	// Use this for initialization
	void Start () {
		alpha = 1;
		fadeIn = false;
		// Each scene starts fully black and fading toward clear.
		fadeOut = true;

		fader = GameObject.Find("blackScreen").GetComponent<GUITexture>();
		fadeText = GameObject.Find("PersonagemGUI").GetComponent<GUIText>();
		
		
		fader.enabled = true;

		language = PlayerPrefs.GetString(ResourceLoader.GetCachedString(16874));

		if(Application.loadedLevelName == "key" || Application.loadedLevelName == "logoIni" || Application.loadedLevelName == ResourceLoader.GetCachedString(22746))
		{
			fadeText.enabled = true;

			if(language == ResourceLoader.GetCachedString(17779))
			{
				fadeText.text = "Cargando...";
			}
			else if(language == ResourceLoader.GetCachedString(16666))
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
				if(alpha > 1)
				{
					// Alpha is clamped after overshooting 1, since it grows by a per-frame step.
					alpha = 1;
					fadeOut = false;

					if(!fadeOnly)
					{
						if(Application.loadedLevelName == ResourceLoader.GetCachedString(22746) && nextLevel == "key")
						{
							fadeText.enabled = true;
							if(language == ResourceLoader.GetCachedString(17779))
							{
								fadeText.text = "Cargando...";
							}
							else if(language == ResourceLoader.GetCachedString(16666))
							{
								fadeText.text = "Loading...";
							}
						}
						Application.LoadLevel(nextLevel);
					}
					else
					{
						fadeIn = false;

						// After a fade-only, logoIni stays black unless removeCol is set.
						if(Application.loadedLevelName != "logoIni" || removeCol)
						{
							fadeOut = true;
						}
					}
					
				}
				else
				{
					alpha += Time.deltaTime * fadeVelocity;
				}
			}
			else
			{
				if(Application.loadedLevelName == "logoIni" && !removeCol)
				{

				}
				else if(Application.loadedLevelName == "key" && GameObject.Find("Menu")!=null && !removeCol)
				{
					// Releases the hold only when both saved values match.
					if(SaveData.GetString("removeCol") == "sim" && SaveData.GetInt("removeColor") == 3) removeCol = true;
				}
				else
				{
					if(fadeText.enabled && alpha < 0.5f)
					{
						fadeText.enabled = false;
					}

					// Below 0.1, alpha snaps to 0. At speed 1, that takes about 0.9 s from fully
					// black.
					if(alpha < 0.1f)
					{
						alpha = 0.0f;
						fadeOut = false;

						fader.enabled = false;

					}
					else
					{
						alpha -= Time.deltaTime * fadeVelocity;
					}
				}
			}

			if(fader.enabled == true)
			{
				fader.color = new Color(1, 1, 1, alpha);
			}
		}
	}

	public void ShowFadeOut()
	{
		fader.enabled = true;
		fadeOut = true;
		fadeIn = false;

		removeCol = true;

		alpha = 1;
	}

	/// <summary>
	/// Two cached names mean a fade-only at double speed, and the second also sets removeCol. Any
	/// other name is stored as the level to load after the fade.
	/// </summary>
	public void BeginLoadLevel(string lvlName)
	{

		if(fader != null)
		{
			fader.enabled = true;
		}

		if(lvlName == ResourceLoader.GetCachedString(17483) || lvlName == ResourceLoader.GetCachedString(17484))
		{
			if(lvlName == ResourceLoader.GetCachedString(17484))
			{
				removeCol = true;
			}

			if(fadeText != null)
			{
				fadeText.enabled = false;
			}

			fadeOnly = true;
			fadeVelocity = 2;
		}
		else
		{
			fadeOnly = false;		
			nextLevel = lvlName;
			fadeVelocity = 1;
		}

		fadeIn = true;
		fadeOut = true;
	}
}
