using UnityEngine;

/// <summary>
/// The fade of the scenes built with the engine's UI (the song menu and the lobby): an overlay that
/// lifts when the scene opens or ShowFadeOut() is called, shows the loading progress given to
/// SetProgress(), and on BeginLoadLevel(scene) covers the scene and loads it; the fade-only name
/// (id 17483) covers and lifts without loading.
/// </summary>
public class FadeUI : MonoBehaviour
{
	// The overlay's opacity (1 covers the scene) and the progress shown on it.
	public float alpha = 1f;
	public float progress;
	bool covering;
	string nextScene;

	public void BeginLoadLevel(string scene)
	{
		nextScene = scene == ResourceLoader.GetCachedString(17483) ? null : scene;
		covering = true;
	}

	public void ShowFadeOut()
	{
		covering = false;
	}

	public void SetProgress(float value)
	{
		progress = value;
	}

	void Update()
	{
		alpha = Mathf.Clamp01(alpha + (covering ? 2f : -2f) * Time.deltaTime);
		if (covering && alpha >= 1f)
		{
			covering = false;
			if (nextScene != null)
				Application.LoadLevel(nextScene);
		}
	}
}
