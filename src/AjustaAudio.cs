/*
 * Runs a tap-along timing calibration. After a press on the start control, a beep plays every 0.8
 * s. Six warm-up beeps step the on-screen label, and after that each 0.8 s slot records its beep
 * time and its first tap time. Update drives all of this from one running clock, x. After 39 slots
 * it finds the largest group of similar tap delays, converts that group's mean into whole steps
 * and stores the result through SaveData. The restart control then clears all state for another
 * run, and the exit control fades to another level.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AjustaAudio : MonoBehaviour {

	/// <summary>
	/// pressStartPos keeps where the current touch began, so a control reacts only to a press that
	/// started on it.
	/// </summary>
	Vector3 pressStartPos, touchPos;
	bool apertou = false;

	string ling = "PT";//linguagem

	bool primAp = false;
	bool seg = false;

	/// <summary>
	/// x is the number of seconds since the run started, y is when the next beep fires, and yFim is
	/// when the current slot closes.
	/// </summary>
	float y = 0, x = 0;
	float yFim = 0;
	float barra = 0;

	bool finished = false;
	bool saiu = false;

	public GameObject audioSrc;

	/// <summary>
	/// Each 40-entry array is indexed by the slot number dentroDoNum, and a zero entry means
	/// nothing was recorded.
	/// </summary>
	float[] tapTimes,beepTimes, delays;
	int npre = 0, dentroDoNum = 0;

	string resp = string.Empty, print = string.Empty;

	float melCat = 0, total_off = 0;
	/// <summary>
	/// melhotCatNum and melCat hold the size and summed delay of the largest group found so far,
	/// while num_frames_off and total_off count the group being checked.
	/// </summary>
	int melhotCatNum, num_frames_off;

	GUIText teste2;

	Fade fadeScript;

	Animator animBotao;
	Transform barraVerde;

	float tratamento = 0;
	float tratamentoAcaia = 0;

	void Start()
	{
		tratamento = SyncSettings.SincroPlat;
		tratamentoAcaia = SyncSettings.SincroPlatAt;

		ling = PlayerPrefs.GetString (ResourceLoader.GetCachedString (16874));
		linguagem (ling);

		fadeScript = GetComponent<Fade>();

		teste2 = GameObject.Find("textoBtn").GetComponent<GUIText>();

		animBotao = GameObject.Find (ResourceLoader.GetCachedString (12115)).GetComponent<Animator> ();
		barraVerde = GameObject.Find ("barraVerde").transform;

		beepTimes = new float[40];
		tapTimes = new float[40];
		delays = new float[40];

		GameObject.Find ("sair").GetComponent<Animator> ().Play ("botaoShow");

		GameObject.Find("botao").GetComponent<Animator>().Play("botaoShow");

		// A stored PlayerPrefs value replaces the SyncSettings default only when its key exists.
		tratamento = PlayerPrefs.GetFloat ("Tratamento",tratamento);

		tratamentoAcaia = PlayerPrefs.GetFloat ("TratamentoAcaia",tratamentoAcaia);
	}


	void Update ()
	{
		if (saiu == true)
			return;

		// apertou is true only in the frame where the single touch ends, so a release acts once.
		apertou = false;

		if (Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			touchPos = touch.position;

			if (touch.phase == TouchPhase.Began)
			{
				pressStartPos = touch.position;
			}

			if (touch.phase == TouchPhase.Ended)
				apertou = true;
		}
		x += Time.deltaTime;

		if (finished == false)
		{
			// pressStartPos stays at the touch start across frames, so it is moved off-screen
			// right after a hit to make one press count once.
			if (GameObject.Find (ResourceLoader.GetCachedString (12115)).GetComponent<GUITexture> ().HitTest (pressStartPos)) {
				pressStartPos = new Vector3 (1000, 1000, 0);
				// On the first press, the first beep comes 0.2 s later and the first slot ends 0.8
				// s later.
				if (primAp == false) {//inicio
					primAp = true;

					GameObject.Find ("texto").transform.position = new Vector3 (1.5f, 0.1f, 0);

					y = x + 0.2f;
					yFim = x + 0.8f;
				} else if (seg == true) {
					// Only the first tap in a slot is kept, and later taps in the same slot are
					// logged and ignored.
					if (tapTimes [dentroDoNum] == 0) {
						tapTimes [dentroDoNum] = x;
					} else 
					{
						Debug.Log ("Pressionou no meio");
					}
				}
			}

			if (primAp == true) {
				if (x > y){
					GetComponent<AudioSource> ().Play ();
					beepTimes [dentroDoNum] = x;

					// A non-empty label means warm-up. It steps from OK through 1 to 5, one step
					// per beep, so the sixth beep clears it and turns recording on with seg.
					if (teste2.text != string.Empty) {
						if (teste2.text == "OK") 
						{
							GameObject.Find ("sair").GetComponent<Animator> ().Play ("botaoShow");
							GameObject.Find("botao").GetComponent<Animator>().Play("botaoShow");
							teste2.text = "1";
						}
						else if (teste2.text == "1") 
						{
							teste2.text = "2";
						}
						else if (teste2.text == "2") 
						{
							teste2.text = "3";
						}
						else if (teste2.text == "3") 
						{
							teste2.text = "4";
						}
						else if (teste2.text == "4") 
						{
							teste2.text = "5";
						}
						else if (teste2.text == "5") 
						{
							teste2.text = string.Empty;
							seg = true;

							GameObject.Find ("texto2").transform.position = new Vector3 (1.5f, 0.8f, 0);
							GameObject.Find ("barraCar").transform.position = new Vector3 (0, 0, 0);

							barra = 0;
						}

						if (seg == true) 
						{
							// For example, when dentroDoNum is 3 the bar restarts at 3.4 s, and
							// between beeps it grows by the frame time.
							barra = (dentroDoNum + 1) * 0.8f + 0.2f;
						}
					}
				
					y = x + 0.8f;
				}
				else if (seg == true){
					barra += Time.deltaTime;	
				}

				if (seg == true){
					// The x scale reaches 0.8 when barra is 31.8. For example, barra 15.9 gives a
					// scale of 0.4.
					barraVerde.localScale = new Vector3 (barra * 100f / 31.8f * 0.8f / 100f, 0.06f, 1);
				}

				if (x > yFim) {// FIM
					// Slots advance only after warm-up, so every warm-up beep overwrites
					// beepTimes[0]. The last of them is the one kept.
					if (teste2.text == string.Empty) {
						dentroDoNum++;
					}
					
					// This measures slots 0 to 38 before finishing.
					if (dentroDoNum < 39)
						yFim = x + 0.8f;
					else {
						finished = true;

						barraVerde.localScale = new Vector3 (0.8f, 0.06f, 1);

						GameObject.Find (ResourceLoader.GetCachedString (22746)).transform.position = new Vector3 (1, 0, 0);
						GameObject.Find (ResourceLoader.GetCachedString (12262)).transform.position = new Vector3 (0, 0, 0);

						StartCoroutine (ShowButtonsAfterDelay ());

						// Each delay is tap time minus beep time, and a tap before its slot's beep
						// gives a negative delay. npre counts the slots that have both values.
						for (int i = 0; i < 39; i++) {
							if (beepTimes [i] != 0 && tapTimes [i] != 0) {
								delays [i] = tapTimes [i] - beepTimes [i];
								npre++;
							} else 
							{
								delays [i] = 0;
							}
						}

						string texto2 = string.Empty;

						// More than 20 usable slots are needed.
						if (npre > 20) {
							for (int i = 0; i < 39; i++) {
								// For each slot i, this counts the other slots whose delay is
								// within 0.05 s of slot i's delay and sums those delays. A
								// strictly larger count replaces the best, so the first group wins
								// a tie.
								for(int j = 0; j < 39; j++)
								{
									if (i != j && Mathf.Abs(delays[j] - delays[i]) < 0.05f)
									{
										resp = resp + ResourceLoader.GetCachedString (12284) + delays [j];

										total_off += delays [j];
										num_frames_off++;

										if (num_frames_off % 3 == 0)
										{
											resp += "\n";									
										}
									}
								}

								if (num_frames_off > melhotCatNum) {
									print = print + ResourceLoader.GetCachedString (12272) + i + ResourceLoader.GetCachedString (19499) + num_frames_off + ResourceLoader.GetCachedString (19499) + total_off + ResourceLoader.GetCachedString (18974);

									melhotCatNum = num_frames_off;
									melCat = total_off;
								}

								num_frames_off = 0;
								total_off = 0;
								resp = string.Empty;										
							}
					
							// The group must be larger than a third of the usable slots, using
							// integer division. For example, npre 30 needs more than 10.
							if (melhotCatNum > (npre / 3)) 
							{								
								// 0.020833334 is 1/48 s. For example, a mean of 0.25 s gives (0.25
								// − 0.125) / 0.0208333 = 6, so toA is 6. A mean below 0.125 s
								// gives a negative value.
								float offsetSteps = ((melCat / melhotCatNum) - 0.125f) / 0.020833334f;

								int toA = (int)Mathf.Round(offsetSteps);

								SaveData.SetInt (ResourceLoader.GetCachedString (20336), toA);

								texto2 = "Sincronismo";
								if (ling == ResourceLoader.GetCachedString (16666))
									texto2 = "Synchronism";
								else if (ling == ResourceLoader.GetCachedString (17779))
									texto2 = "sincronismo";

								// Shows the mean delay rounded to milliseconds, followed by the
								// step count.
								GameObject.Find ("pressComp").GetComponent<GUIText> ().text = texto2 + "\n" + Mathf.Round (melCat / melhotCatNum * 1000) + ResourceLoader.GetCachedString (12175) + toA + ResourceLoader.GetCachedString (12165);
							} else 
							{
								texto2 = "Confira que o numero de frames pressionados é maior do que 80, o numero de frames em off for maior que 26 e menor que 30";
								if (ling == ResourceLoader.GetCachedString (16666)) {
									texto2 = "Check that the number of pressed frames is greater than 80, the number of off frames is greater than 26 and less than 30";
								} else if (ling == ResourceLoader.GetCachedString (17779)) {
									texto2 = "Verifique que el número de fotogramas presionados sea mayor a 80, el número de fotogramas apagados sea mayor a 26 y menor a 30";
								}
								GameObject.Find ("pressComp").GetComponent<GUIText> ().text = texto2;
							}
						} else 
						{
							texto2 = "Confira que o numero de frames pressionados é maior do que 80, o numero de frames em off for maior que 26 e menor que 30";
							if (ling == ResourceLoader.GetCachedString (16666)) {
								texto2 = "Check that the number of pressed frames is greater than 80, the number of off frames is greater than 26 and less than 30";
							} else if (ling == ResourceLoader.GetCachedString (17779)) {
								texto2 = "Verifique que el número de fotogramas presionados sea mayor a 80, el número de fotogramas apagados sea mayor a 26 y menor a 30";
							}
							GameObject.Find ("pressComp").GetComponent<GUIText> ().text = texto2;
						}
					}
				}

			}
		} else {
			// Once finished, a button needs the press to begin on it. Sliding off moves
			// pressStartPos away and cancels the press, and releasing on the button triggers it.
			if (GameObject.Find ("botao").GetComponent<GUITexture> ().HitTest (pressStartPos)) 
			{
				if (!GameObject.Find ("botao").GetComponent<GUITexture> ().HitTest (touchPos))
				{
					pressStartPos = new Vector3 (3000, 3000, 0);
				}

				if (apertou == true) {
					GameObject.Find ("sair").GetComponent<Animator> ().Play ("botaoShow");
					GameObject.Find ("botao").GetComponent<Animator> ().Play ("botaoShow");

					GameObject.Find (ResourceLoader.GetCachedString (22746)).transform.position = new Vector3 (0, 0, 0);
					GameObject.Find (ResourceLoader.GetCachedString (12262)).transform.position = new Vector3 (1, 0, 0);

					GameObject.Find ("texto2").transform.position = new Vector3 (0.5f, 0.8f, 0);
					GameObject.Find ("barraCar").transform.position = new Vector3 (1, 0, 0);
					GameObject.Find ("texto").transform.position = new Vector3 (0.5f, 0.1f, 0);

					// Setting the label back to OK restarts the warm-up. Zeroing x, y and yFim
					// lets the next press on the start control begin a fresh run.
					teste2.text = "OK";

					primAp = false;
					seg = false;

					dentroDoNum = 0;

					finished = false;

					npre = 0;
					num_frames_off = 0;

					y = 0;
					yFim = 0;
					x = 0;

					melhotCatNum = 0;
					melCat = 0;

					print = string.Empty;
					resp = string.Empty;

					for (int i = 0; i < 40; i++) {
						tapTimes [i] = 0;
						beepTimes [i] = 0;
						delays [i] = 0;
					}

					pressStartPos = new Vector3 (1000, 1000, 0);
				}
			}

			if (GameObject.Find ("sair").GetComponent<GUITexture> ().HitTest (pressStartPos)) {
				if (!GameObject.Find ("sair").GetComponent<GUITexture> ().HitTest (touchPos)) {
					pressStartPos = new Vector3 (3000, 3000, 0);
				}
				if (apertou == true) {
					// saiu makes every later Update return at once, so the level load starts only
					// once.
					saiu = true;
					fadeScript.BeginLoadLevel (ResourceLoader.GetCachedString (16658));
					pressStartPos = new Vector3 (1000, 1000, 0);
				}
			}
		}
	}

	/// <summary>
	/// Plays the show animation on both buttons 1.5 s after the results appear.
	/// </summary>
	IEnumerator ShowButtonsAfterDelay()
	{
		yield return new WaitForSeconds (1.5f);
		GameObject.Find ("sair").GetComponent<Animator> ().Play ("botaoShow");
		GameObject.Find("botao").GetComponent<Animator>().Play("botaoShow");
	}

	/// <summary>
	/// Only two language values change these texts. Any other value leaves the texts as they are.
	/// </summary>
	void linguagem(string s){
		if (s == ResourceLoader.GetCachedString (16666)) 
		{
			GameObject.Find (ResourceLoader.GetCachedString (11913)).GetComponent<GUIText> ().text = ResourceLoader.GetCachedString (11919);
			GameObject.Find ("texto2").GetComponent<GUIText> ().text = "- Touch the screen\n where you see\n an object";
			GameObject.Find ("texto").GetComponent<GUIText> ().text = "- Touch the screen\n at the next frame\n detected";
		} else if (s == ResourceLoader.GetCachedString (17779)) 
		{
			GameObject.Find (ResourceLoader.GetCachedString (11913)).GetComponent<GUIText> ().text = ResourceLoader.GetCachedString (11758);
			GameObject.Find ("texto2").GetComponent<GUIText> ().text = "- Toque la pantalla\n donde ve\n un objeto";
			GameObject.Find ("texto").GetComponent<GUIText> ().text = "- Toque la pantalla\n al siguiente\n fotograma\n detectado";
		}
	}
}
