/*
 * Loads an audio file, checks its first two bytes before decoding it as MPEG, and draws its
 * waveform across three textures shown side by side. It then lets the user drag a cursor to pick
 * cut start and end offsets, which are saved for another scene. Start either begins LoadFile
 * directly or, when the PlayerPrefs flag firstTime equals 1, shows a notice whose button restarts
 * loading. LoadFile waits on a MusSincText component before calling RenderWaveform, which reads
 * cut points and clip format from a settings file and plots nine segments around the cut. Update
 * turns single touches into button presses and cursor drags, and AdvanceCutStep moves cutCounter
 * from 0 to 1 to 2, re-rendering around the cut end at the last step.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;             // NumberFormatInfo
using System.IO;

public class AudioWaveFormVisualizer : MonoBehaviour
{

    /// <summary>
    /// Seconds of audio spanned by one texture's width; RenderWaveform replaces it from the
    /// settings file and multiplies it by rate and channels to size the segments.
    /// </summary>
    public int duracao = 15;
    /// <summary>
    /// Together with numChannels this is the format the stored cut points were measured in; the
    /// settings file overwrites both, and RenderWaveform rescales the cut points when the loaded
    /// clip differs.
    /// </summary>
    int samplingRate = 44100;                                       // The number of samples to read per second
    int numChannels = 2;
    int texWidth = 400;                                             // The width of the waveform (x axis)
    int texHeight = 225;                                             // The height of the waveform (y axis)
    public bool geraImg = false;                       // Determines whether or not to create a png file of the waveform.
    public bool geraImgF = false;
    public Color backgroundColor = Color.black;                     // The background color of the waveform texture
    public Color waveformColor = Color.red;                         // The waveform color
    /// <summary>
    /// RenderWaveform resets it to clip.samples times clip.channels, the count of interleaved
    /// values; any index at or past it is drawn as a flat line.
    /// </summary>
    int maxSamples = 1024 * 2;                      // The total number of samples in the AudioClip

    /// <summary>
    /// Filled once in Start from backgroundColor, so changing backgroundColor after Start does not
    /// affect later renders.
    /// </summary>
    Color[] clearColorArray;                                            // Clears the texture
    /// <summary>
    /// Shown by the "imgIni" object and receives the first three segments, the ones before the cut
    /// point.
    /// </summary>
    Texture2D cleanTex;                                             // The actual texture that we write our waveform pixels to
    /// <summary>
    /// Attached to this object's own GUITexture; receives the middle three segments, starting at
    /// the cut point.
    /// </summary>
    Texture2D focusTex;
    /// <summary>
    /// Attached to "imgFim"; receives the last three segments.
    /// </summary>
    Texture2D utilTex;                                              // For some image manipulation
    /// <summary>
    /// Buffer of telaInter interleaved values, refilled by clip.GetData once per segment.
    /// </summary>
    float[] sampleInfo;                                             // The actual data
    /// <summary>
    /// Ends up as the plain file path, which Update deletes when the invalid-file notice's button
    /// is pressed.
    /// </summary>
    String dir = String.Empty;                                      // Where the loaded Mp3 is stored.  Set in the LoadFile() method
    Fade fade;


    public int tmpInicio = 0;                                       // Start sample of the cut
    /// <summary>
    /// End of the cut as an interleaved index; when it exceeds maxSamples the render stops and the
    /// "select a music" notice appears.
    /// </summary>
    public int tmpFinal = 0;

    /// <summary>
    /// Current touch position in screen pixels, updated on every frame with exactly one touch.
    /// </summary>
    private Vector3 mouse;
    /// <summary>
    /// Where the current touch began; a release counts only for the control hit here, and sliding
    /// off moves it to (3000,3000) to cancel the press.
    /// </summary>
    private Vector3 mousectr;
    /// <summary>
    /// True only on the frame a touch ends; cleared at the end of each single-touch frame.
    /// </summary>
    private bool clickBool;
    /// <summary>
    /// Latch set when a button fires so later releases do nothing; LoadFile clears it.
    /// </summary>
    private bool click2Bool;

    /// <summary>
    /// What the notice button does: 0 deletes the loaded file and leaves, 1 hides the notice and
    /// starts LoadFile again.
    /// </summary>
    private int cutUseCase = 0;
    /// <summary>
    /// realtimeSinceStartup of the latest cursor drag; the confirm controls reappear 3 seconds
    /// after it.
    /// </summary>
    private float tempoParSai = 0;
    /// <summary>
    /// Whether the confirm controls are currently shown, so each show or hide animation plays once
    /// per change.
    /// </summary>
    private bool piscaBotao = false;
    /// <summary>
    /// Latch against a second confirmation within a cut step; AdvanceCutStep clears it on entering
    /// the next step.
    /// </summary>
    private bool setTempoBool = false;
    /// <summary>
    /// Seconds chosen by the cursor in step 1; RenderWaveform turns it into samples for the end
    /// view.
    /// </summary>
    private float cutInicio = 0;
    /// <summary>
    /// Seconds chosen by the cursor in step 2, saved with cutInicio on confirmation.
    /// </summary>
    private float cutFim = 0;
    /// <summary>
    /// Ten sample boundaries with the cut point at index 3, forming nine segments of telaInter
    /// values.
    /// </summary>
    private int[] cutSplitArr;
    private int cutI = 0;
    /// <summary>
    /// Cut step: 0 before editing, 1 choosing the start, 2 choosing the end.
    /// </summary>
    private int cutCounter = 0;
    private float cutStartSamples = 0;
    /// <summary>
    /// Shift added to sampleInfo indices when a boundary lies outside the clip; zero otherwise.
    /// </summary>
    private int dataOffset = 0;
    /// <summary>
    /// Set by the failure path in RenderWaveform; from then on Update no longer re-shows the
    /// confirm controls.
    /// </summary>
    private bool clickGerar = false;
    /// <summary>
    /// Persistent data path with a cached substring removed; the cut result file is written here.
    /// </summary>
    private string currDir;
    /// <summary>
    /// Segment length in interleaved values, one third of a texture's span.
    /// </summary>
    private int telaInter = 0;
    /// <summary>
    /// Set by the failure path in RenderWaveform; disables all cut-step touch handling in Update.
    /// </summary>
    private bool diminuiMus = false;
    /// <summary>
    /// "ES" and "EN" select hard-coded texts; any other value keeps the cached-string texts.
    /// </summary>
    private string linguagem = "PT";
    /// <summary>
    /// Invariant culture, so int.Parse of settings values does not depend on the device locale.
    /// </summary>
    private NumberFormatInfo numberFormat = CultureInfo.InvariantCulture.NumberFormat;

    // Use this for initialization
    void Start()
    {
        // Read before any label is set because textoLang and every text branch below compare
        // against it.
        linguagem = PlayerPrefs.GetString(ResourceLoader.GetCachedString(16874));
        textoLang(linguagem);

        fade = GetComponent<Fade>();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;


        // All three textures share one size, so the x mapping in RenderWaveform, texWidth times
        // offset over totalSamples, fits each of them.
        cleanTex = new Texture2D(texWidth, texHeight);
        focusTex = new Texture2D(texWidth, texHeight);
        utilTex = new Texture2D(texWidth, texHeight);

        GameObject.Find("imgIni").GetComponent<GUITexture>().texture = cleanTex;
        GetComponent<GUITexture>().texture = focusTex;
        GameObject.Find("imgFim").GetComponent<GUITexture>().texture = utilTex;

        // Must exist before RenderWaveform runs, since it clears all three textures with this
        // array.
        clearColorArray = new Color[texWidth * texHeight];
        for (int i = 0; i < clearColorArray.Length; ++i)
        {
            clearColorArray[i] = backgroundColor;
        }

        //Texto Cortar MP3
        string textoCortarMP3 = string.Empty;
        textoCortarMP3 = ResourceLoader.GetCachedString(11306);
        // Same pattern throughout: a cached string is the default text and "ES" or "EN" replaces
        // it.
        if (linguagem == "ES")
        {
            textoCortarMP3 = "Corta MP3";
        }
        else if (linguagem == "EN")
        {
            textoCortarMP3 = "Cut MP3";
        }

        GameObject.Find(ResourceLoader.GetCachedString(11473)).GetComponent<GUIText>().text = textoCortarMP3;

        //Aviso memoria
        if (PlayerPrefs.GetInt("firstTime") == 1)
        {
            // Reached when firstTime is 1; in this class it is set to 1 just before loading and to
            // 2 once a render finishes or the scene is left, so 1 means the last load did not
            // complete and a notice is shown instead. A memory warning is added when reported
            // system memory is under 550.
            if (SystemInfo.systemMemorySize < 550)
            {
                textoCortarMP3 = ResourceLoader.GetCachedString(11427);
                if (linguagem == "ES")
                {
                    textoCortarMP3 = "¡Atencion!";
                }
                else if (linguagem == "EN")
                {
                    textoCortarMP3 = "Attention";
                }

                GameObject.Find(ResourceLoader.GetCachedString(13308)).GetComponent<GUIText>().text = textoCortarMP3 + "! " + SystemInfo.systemMemorySize + " GB RAM";
            }

            textoCortarMP3 = ResourceLoader.GetCachedString(13249);
            if (linguagem == "ES")
            {
                textoCortarMP3 = "Seleccione una canción";
            }
            else if (linguagem == "EN")
            {
                textoCortarMP3 = "Select a music";
            }

            GameObject.Find("txtSair").GetComponent<GUIText>().text = textoCortarMP3;

            // Makes the notice button restart loading rather than delete the file.
            cutUseCase = 1;

            textoCortarMP3 = ResourceLoader.GetCachedString(12979);
            if (linguagem == "ES")
            {
                textoCortarMP3 = "Atras";
            }
            else if (linguagem == "EN")
            {
                textoCortarMP3 = "Go back";
            }

            GameObject.Find("txtBackNav").GetComponent<GUIText>().text = textoCortarMP3;


            // Moving "tela" to the origin and playing these animations shows the notice; Update
            // reverses this in case 1.
            GameObject.Find("tela").transform.position = new Vector3(0, 0, 0);
            GameObject.Find("pauseBox").GetComponent<Animator>().Play("pauseEsc");
            GameObject.Find("txtSair").GetComponent<Animator>().Play("sairShow");

            GameObject.Find("botao").GetComponent<Animator>().Play("botaoShow");
        }
        else
        {
            // Written and saved before loading so an interrupted load is detected on the next
            // Start.
            PlayerPrefs.SetInt("firstTime", 1);
            PlayerPrefs.Save();

            StartCoroutine(LoadFile());
        }
    }
        
    /// <summary>
    /// Coroutine: fetches the audio through WWW, yields each frame until done, then either decodes
    /// it into the AudioSource and waits for MusSincText, or shows the invalid-file notice.
    /// </summary>
    IEnumerator LoadFile()
    {
        string musFile;
        WWW wwwBegin2;

        // Reopens button handling in Update, since this also runs when the notice button restarts
        // loading.
        click2Bool = false;
        if (!geraImg)
        {
            currDir = Application.persistentDataPath;
            currDir = currDir.Replace(ResourceLoader.GetCachedString(21585), "");
            musFile = SaveData.GetString(ResourceLoader.GetCachedString(25907));

            // WWW needs a URL, so a cached prefix goes before the path; dir is then reset to the
            // plain path used by File.Delete in Update.
            dir = ResourceLoader.GetCachedString(16434) + currDir + ResourceLoader.GetCachedString(26422) + musFile;

            wwwBegin2 = new WWW(dir);

            dir = currDir + ResourceLoader.GetCachedString(26422) + musFile;
        }
        else
        {
            //Mp3Inteiro:
            wwwBegin2 = new WWW(ResourceLoader.GetCachedString(14238));

            //Esconde a caixa azul
            GameObject.Find(ResourceLoader.GetCachedString(12615)).transform.position = new Vector3(100, 100, 0);

            // In image mode a fixed source is loaded and two objects are moved to (100,100), away
            // from the view.
            GameObject.Find(ResourceLoader.GetCachedString(23158)).transform.position = new Vector3(100, 100, 0);
        }

        // Polling isDone once per frame keeps the scene running while the download completes.
        while (!wwwBegin2.isDone)
        {
            yield return null;
        }

        //Decide se eh mp3 ou nao
        byte[] byteBegin = new byte[2];
        // With fewer than two bytes both stay zero, so the check below fails and the invalid-file
        // notice appears.
        if (wwwBegin2.bytes.Length >= 2)
        {
            byteBegin[0] = wwwBegin2.bytes[0];
            byteBegin[1] = wwwBegin2.bytes[1];
        }

        // Only data starting with one of these two byte pairs is decoded as MPEG.
        if ((byteBegin[0].ToString("X") == "FF" && byteBegin[1].ToString("X") == "FB") || (byteBegin[0].ToString("X") == "49" && byteBegin[1].ToString("X") == "44"))
        {
            // Decoded as a 2D, non-streamed clip.
            GetComponent<AudioSource>().clip = wwwBegin2.GetAudioClip(false, false, AudioType.MPEG);

            string textoCortarMP3 = ResourceLoader.GetCachedString(13936);
            if (linguagem == "ES")
            {
                textoCortarMP3 = "Carga MP3";
            }
            else if (linguagem == "EN")
            {
                textoCortarMP3 = "Loading MP3";
            }
            GameObject.Find(ResourceLoader.GetCachedString(11473)).GetComponent<GUIText>().text = textoCortarMP3;

            // In geraImgF mode the MusSincText texture is reloaded and the end-edit view is drawn
            // at once, without waiting.
            if (geraImgF)
            {
                GameObject.Find(ResourceLoader.GetCachedString(12615)).GetComponent<MusSincText>().ReloadTexture();
                //Render MP3
                RenderWaveform(GetComponent<AudioSource>().clip, true);

            }
            else
            {
                // Otherwise MusSincText is polled each frame: 1 renders the start view, 3 deletes
                // the settings file and leaves, anything else keeps waiting.
                while (true)
                {
                    if (GameObject.Find(ResourceLoader.GetCachedString(12615)).GetComponent<MusSincText>().GetLoadResult() == 1)
                    {
                        RenderWaveform(GetComponent<AudioSource>().clip, false);

                        break;
                    }

                    if (GameObject.Find(ResourceLoader.GetCachedString(12615)).GetComponent<MusSincText>().GetLoadResult() == 3)
                    {
                        DeleteSettingsAndLeave(SaveData.GetInt(ResourceLoader.GetCachedString(20179)));
                        yield break;
                    }

                    yield return null;
                }
            }
        }
        else
        {
            string textoCortarMP3 = ResourceLoader.GetCachedString(13837);
            if (linguagem == "ES")
            {
                textoCortarMP3 = "Extensión no Valido";
            }
            else if (linguagem == "EN")
            {
                textoCortarMP3 = "Ext. invalid";
            }

            GameObject.Find("txtSair").GetComponent<GUIText>().text = textoCortarMP3;
            // Case 0 makes the notice button delete the loaded file and leave.
            cutUseCase = 0;

            textoCortarMP3 = ResourceLoader.GetCachedString(12539);
            if (linguagem == "ES")
            {
                textoCortarMP3 = "Atras";
            }
            else if (linguagem == "EN")
            {
                textoCortarMP3 = "Go back";
            }

            GameObject.Find("txtBackNav").GetComponent<GUIText>().text = textoCortarMP3;

            GameObject.Find("tela").transform.position = new Vector3(0, 0, 0);
            GameObject.Find("pauseBox").GetComponent<Animator>().Play("pauseEsc");
            GameObject.Find("txtSair").GetComponent<Animator>().Play("sairShow");
            GameObject.Find("botao").GetComponent<Animator>().Play("botaoShow");
        }
    }

    //Renders the waveform of the MP3
    void RenderWaveform(AudioClip clip, bool editMp3 = false)
    {
        //Le os valores do corte
        if (!geraImg)
        {
            // The settings file name is a hash of a prefix, the stored song id and a suffix; a
            // missing file makes File.ReadAllText throw before anything is drawn.
            string nomeArq = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + SaveData.GetInt(ResourceLoader.GetCachedString(20179)) + ResourceLoader.GetCachedString(17668));
            string caminhoArq = Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + nomeArq + ResourceLoader.GetCachedString(16449);
            string conteudo = File.ReadAllText(caminhoArq);

            // Each line is split into key and value at the first char of a cached separator;
            // unmatched keys are ignored, and a repeated key keeps its last value.
            foreach (string linha in conteudo.Split(ResourceLoader.GetCachedString(25895)[0]))
            {
                string[] valores = linha.Split(ResourceLoader.GetCachedString(25877)[0]);

                if (valores[0] == ResourceLoader.GetCachedString(12262))
                {
                    tmpFinal = int.Parse(valores[1], numberFormat);
                }
                if (valores[0] == ResourceLoader.GetCachedString(22746))
                {
                    tmpInicio = int.Parse(valores[1], numberFormat);
                }
                if (valores[0] == ResourceLoader.GetCachedString(12959))
                {
                    samplingRate = int.Parse(valores[1], numberFormat);
                }
                if (valores[0] == ResourceLoader.GetCachedString(12946))
                {
                    numChannels = int.Parse(valores[1], numberFormat);
                }
                // Duration comes from a different key in end-edit mode than in start mode.
                if (!editMp3)
                {
                    if (valores[0] == ResourceLoader.GetCachedString(12650))
                    {
                        duracao = int.Parse(valores[1], numberFormat);
                    }
                }
                else if (valores[0] == ResourceLoader.GetCachedString(12643))
                {
                    duracao = int.Parse(valores[1], numberFormat);
                }
            }
        }

        // Example: a 30 s stereo 44100 Hz clip has 1,323,000 frames, so 2,646,000 values.
        maxSamples = clip.samples * clip.channels;
        // Interleaved values spanned by one texture: 15 s, 2 channels, 44100 Hz gives 1,323,000.
        int totalSamples = duracao * clip.channels * clip.frequency;

        if (geraImg)
        {
            Debug.Log(ResourceLoader.GetCachedString(12664) + maxSamples + ResourceLoader.GetCachedString(12658) + totalSamples + ResourceLoader.GetCachedString(12622) + clip.frequency);
        }
        // All three textures are cleared first so pixels from an earlier render do not remain.
        cleanTex.SetPixels(clearColorArray, 0);
        focusTex.SetPixels(clearColorArray, 0);
        utilTex.SetPixels(clearColorArray, 0);

        // Cut points are rescaled through seconds: tmpInicio 882000 at 2 channels and 44100 Hz is
        // 10 s, which becomes 480000 for a mono 48000 Hz clip.
        if (clip.channels != numChannels || clip.frequency != samplingRate)
        {
            float conversion = 0;
            conversion = (float)tmpInicio / numChannels / samplingRate;
            conversion = conversion * clip.channels * clip.frequency;
            tmpInicio = (int)conversion;
            conversion = 0;
            conversion = (float)tmpFinal / numChannels / samplingRate;
            conversion = conversion * clip.channels * clip.frequency;
            tmpFinal = (int)conversion;
        }

        if (editMp3)
        {
            // Seconds to interleaved values: 2.5 s at 44100 Hz stereo gives 220500.
            cutStartSamples = cutInicio * clip.frequency * clip.channels;
        }
        
        // An end past the clip stops here: cut controls are hidden or deactivated, further cut
        // touches are blocked, and the notice appears with its button set to delete and leave.
        if (tmpFinal > maxSamples)
        {
            GameObject.Find(ResourceLoader.GetCachedString(12615)).SetActive(false);

            GameObject.Find(ResourceLoader.GetCachedString(12625)).GetComponent<Animator>().Play("stopCutAnim");

            GameObject.Find(ResourceLoader.GetCachedString(11913)).GetComponent<GUIText>().text = string.Empty;
            GameObject.Find("barraCUT").SetActive(false);
            GameObject.Find(ResourceLoader.GetCachedString(23158)).SetActive(false);
            clickGerar = true;
            diminuiMus = true;

            cutUseCase = 0;

            string textoCortarMP3 = ResourceLoader.GetCachedString(12591);
            if (linguagem == "ES")
            {
                textoCortarMP3 = "Seleccione una canción";
            }
            else if (linguagem == "EN")
            {
                textoCortarMP3 = "Select a music";
            }

            GameObject.Find("txtSair").GetComponent<GUIText>().text = textoCortarMP3;

            textoCortarMP3 = ResourceLoader.GetCachedString(12539);
            if (linguagem == "ES")
            {
                textoCortarMP3 = "Atras";
            }
            else if (linguagem == "EN")
            {
                textoCortarMP3 = "Go back";
            }

            GameObject.Find("txtBackNav").GetComponent<GUIText>().text = textoCortarMP3;

            GameObject.Find("tela").transform.position = new Vector3(0, 0, 0);
            GameObject.Find("pauseBox").GetComponent<Animator>().Play("pauseEsc");
            GameObject.Find("txtSair").GetComponent<Animator>().Play("sairShow");
            GameObject.Find("botao").GetComponent<Animator>().Play("botaoShow");

            // Marks loading as finished so the next Start does not show the interrupted-load
            // notice.
            PlayerPrefs.SetInt("firstTime", 2);
            PlayerPrefs.Save();

        }
        else
        {
            // Integer division: 1,323,000 / 3 gives 441,000 values per segment with the defaults.
            telaInter = duracao * clip.frequency * clip.channels / 3;
            // Created only on the first render; the end-edit render rewrites the same ten slots.
            if (cutCounter == 0)
            {
                cutSplitArr = new int[10];
            }

            if (!editMp3)
            {
                // Start mode places the cut start at the centre boundary.
                cutI = tmpInicio;
            }
            else
            {
                // When editing the end, the window is placed so its centre segment starts
                // cutStartSamples before the cut end.
                cutI = tmpFinal - (int)cutStartSamples;
            }

            //1.
            for (int j = -3; j < 7; j++)
            {
                // Boundaries run from cutI - 3*telaInter to cutI + 6*telaInter; with cutI 882000
                // and telaInter 441000 the first is -441000 and index 3 is 882000.
                cutSplitArr[j + 3] = telaInter * j + cutI;
            }

            //2.
            sampleInfo = new float[telaInter];
            // lenArr is 9: the last boundary only closes segment 8 and is never drawn from.
            int lenArr = cutSplitArr.Length - 1;
            int i;
            // 225 / 2 gives 112, the pixel height one half of the drawing uses.
            int halfTexHeight = texHeight / 2;
            int LOffset = 0;
            bool fimCorte = false;
            int cntCutEnd = 0;
            // 0.1 s of interleaved values, 8820 at 44100 Hz stereo; fimJanela, the last 2 s, is
            // 176400.
            int silenceRunLimit = (int)(0.1f * clip.frequency * clip.channels);
            int fimJanela = 2 * clip.frequency * clip.channels;

            if (geraImg)
            {
                // In image mode even-index samples are lifted into the upper half, odd ones stay
                // in the lower half.
                LOffset = halfTexHeight;
            }

            Texture2D targetTex;
            for (int k = 0; k < cutSplitArr.Length; k++)
            {
                //2.1
                if (cutSplitArr[k] < 0 || cutSplitArr[k] > maxSamples)
                {
                    // Before the clip, dataOffset equals the negative boundary, so the index j -
                    // boundary + dataOffset reduces to j in a buffer filled from frame 0; past the
                    // end GetData is skipped, and every j there is drawn flat anyway.
                    dataOffset = cutSplitArr[k];

                    if (cutSplitArr[k] < maxSamples)
                    {
                        clip.GetData(sampleInfo, 0);
                    }
                }
                else
                {
                    // Inside the clip the buffer starts at the boundary, so the index is just the
                    // offset within the segment.
                    dataOffset = 0;

                    // GetData takes a frame offset, so the interleaved index is divided by the
                    // clip's channel count.
                    clip.GetData(sampleInfo, cutSplitArr[k] / clip.channels);
                }

                //2.2
                if (k < lenArr)
                {
                    // Position inside the texture: segments 0-2, 3-5 and 6-8 each start at 0, 1
                    // and 2 segment widths.
                    if (k < 3)
                    {
                        i = k * telaInter;
                    }
                    else if (k < 6)
                    {
                        i = (k - 3) * telaInter;
                    }
                    else
                    {
                        i = (k - 6) * telaInter;
                    }

                    //Escolhe a textura de destino
                    if (k < 3)
                    {
                        targetTex = cleanTex;
                    }
                    else if (k < 6)
                    {
                        targetTex = focusTex;
                    }
                    else
                    {
                        targetTex = utilTex;
                    }

                    // x = texWidth * (offset + i) / totalSamples; offset 0 in segment 4 gives 400
                    // * 441000 / 1323000 = 133.
                    for (int j = cutSplitArr[k]; j < cutSplitArr[k + 1]; j++)
                    {

                        // Indices at or below 0, at or past maxSamples, or after trailing silence
                        // is found are drawn flat at row 56 (112 / 2).
                        if (j > 0 && j < maxSamples && !fimCorte)
                        {
                            //Pausa tratamento
                            if (j > maxSamples - fimJanela)
                            {
                                // In the last 2 s, values below 0.01 extend a run and louder ones
                                // reset it; the run carries across segments, and once it exceeds
                                // silenceRunLimit no more real samples are drawn.
                                if (sampleInfo[j - cutSplitArr[k] + dataOffset] < 0.01f)
                                {
                                    cntCutEnd++;

                                    if (cntCutEnd > silenceRunLimit)
                                    {
                                        fimCorte = true;
                                    }
                                }
                                else
                                {
                                    cntCutEnd = 0;

                                }
                            }

                            // The extra increment skips the following odd index, so after the
                            // first plotted index only even indices are drawn.
                            if (j % 2 == 0)
                            {
                                // Row = 112 * (value + 1) / 2 maps -1..1 onto 0..112; a value of 0
                                // gives row 56, plus LOffset in image mode.
                                targetTex.SetPixel(texWidth * (j - cutSplitArr[k] + i) / totalSamples, (int)(halfTexHeight * (sampleInfo[j - cutSplitArr[k] + dataOffset] + 1) / 2) + LOffset, waveformColor);
                                j++;
                            }
                            else
                            {
                                targetTex.SetPixel(texWidth * (j - cutSplitArr[k] + i) / totalSamples, (int)(halfTexHeight * (sampleInfo[j - cutSplitArr[k] + dataOffset] + 1) / 2), waveformColor);
                            }
                        }
                        else
                        {
                            targetTex.SetPixel(texWidth * (j - cutSplitArr[k] + i) / totalSamples, (int)(halfTexHeight / 2f), waveformColor);
                        }
                    }
                }

            }

            // Apply uploads the pixel edits; until then the changes are not displayed.
            cleanTex.Apply();
            focusTex.Apply();
            utilTex.Apply();

            //Salva imagem focusTex
            if (geraImg)
            {
                // Only focusTex, the segments from the cut point on, is written, to a path
                // relative to the working directory.
                string gerImg = "waveform2.png";
                File.WriteAllBytes(gerImg, focusTex.EncodeToPNG());
            }


            // Only the first render ends loading: it clears the interrupted-load flag and calls
            // fade.ShowFadeOut.
            if (cutCounter == 0)
            {
                PlayerPrefs.SetInt("firstTime", 2);
                PlayerPrefs.Save();

                fade.ShowFadeOut();
            }


        }

    }

    /// <summary>
    /// Button and drag handling runs only on frames with exactly one touch; the timer block at the
    /// end runs every frame.
    /// </summary>
    void Update()
    {


        int touchCount = Input.touchCount;

        if (touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            mouse = touch.position;

            // The press position is kept so a release counts for the control where the finger went
            // down.
            if (touch.phase == TouchPhase.Began)
            {
                mousectr = mouse;

            }

            if (touch.phase == TouchPhase.Ended)
            {
                clickBool = true;
            }

            if (!click2Bool)
            {

                if (GameObject.Find("botao").GetComponent<GUITexture>().HitTest(mousectr))
                {


                    // Sliding off the button cancels the press until a new touch begins.
                    if (!GameObject.Find("botao").GetComponent<GUITexture>().HitTest(mouse))
                    {
                        mousectr = new Vector3(3000, 3000, 0);
                    }

                    if (clickBool)
                    {
                        click2Bool = true;

                        if (cutUseCase == 0)
                        {
                            Debug.Log("Clique 0 " + dir);
                            // Case 0 deletes the loaded file at dir, when present, before leaving.
                            if (File.Exists(dir))
                            {
                                File.Delete(dir);
                            }
                            GameObject.Find("botao").GetComponent<Animator>().Play(ResourceLoader.GetCachedString(17735));
                            fade.BeginLoadLevel("sair");
                        }
                        else if (cutUseCase == 1)
                        {
                            Debug.Log("Clique 1");
                            GameObject.Find(ResourceLoader.GetCachedString(13308)).GetComponent<GUIText>().text = string.Empty;
                            // Case 1 reverses the notice display from Start and loads again;
                            // click2Bool stays set until LoadFile clears it.
                            GameObject.Find("tela").transform.position = new Vector3(1, 0, 0);
                            GameObject.Find("pauseBox").GetComponent<Animator>().Play("voltaEscAnim");

                            //IMG
                            GameObject.Find("txtSair").GetComponent<Animator>().Play(ResourceLoader.GetCachedString(23445));
                            GameObject.Find("botao").GetComponent<Animator>().Play("stopCutAnim");

                            StartCoroutine(LoadFile());
                        }
                    }
                }
            }

            if (!diminuiMus)
            {
                if (cutCounter == 0)
                {
                    //Setar duracao do corte manualmente
                    if (!click2Bool)
                    {
                        if (GameObject.Find("aumentaMusica").GetComponent<GUITexture>().HitTest(mousectr))
                        {

                            if (!GameObject.Find("aumentaMusica").GetComponent<GUITexture>().HitTest(mouse))
                            {
                                mousectr = new Vector3(3000, 3000, 0);
                            }

                            if (clickBool)
                            {
                                click2Bool = true;
                                GameObject.Find("aumentaMusica").GetComponent<Animator>().Play(ResourceLoader.GetCachedString(17735));
                                // The move from step 0 to 1 happens inside AdvanceCutStep after
                                // its short wait.
                                StartCoroutine(AdvanceCutStep());
                            }
                        }
                    }
                }
                else if (cutCounter == 1 || cutCounter == 2)
                {
                    // Touches below world y 0 (at depth 10) drag the cursor; other touches are
                    // checked against the confirm button.
                    Vector3 mouseWord = Camera.main.ScreenToWorldPoint(new Vector3(mouse.x, mouse.y, 10));

                    if (mouseWord.y < 0)
                    {
                        // Each drag refreshes the timestamp, keeping the confirm controls hidden.
                        tempoParSai = Time.realtimeSinceStartup;

                        float dragDeltaX = touch.deltaPosition.x;
                        float cursorX = GameObject.Find("cursorDir").transform.position.x;

                        // 0.0005 world units per pixel of finger motion, then clamped to
                        // -0.5..1.5.
                        GameObject.Find("cursorDir").transform.position = new Vector3(cursorX + (dragDeltaX * 0.0005f), 0, 0);

                        if (GameObject.Find("cursorDir").transform.position.x < -0.5)
                        {
                            GameObject.Find("cursorDir").transform.position = new Vector3(-0.5f, 0, 0);
                        }
                        else if (GameObject.Find("cursorDir").transform.position.x > 1.5)
                        {
                            GameObject.Find("cursorDir").transform.position = new Vector3(1.5f, 0, 0);
                        }

                        // Reduces to duracao * x - duracao / 2: with duracao 15, x 0.5 gives 0 s,
                        // 1.5 gives 15 s and -0.5 gives -15 s.
                        float cortarSeg = duracao / 2f * (GameObject.Find("cursorDir").transform.position.x * 100f / 0.5f) / 100f - duracao / 2f; // 0.5 = padrao - varia de acordo com o tamanho da barra em si usada como limitador
                        if (cutCounter == 1)
                        {
                            cutInicio = cortarSeg;
                        }
                        else if (cutCounter == 2)
                        {
                            cutFim = cortarSeg;
                        }

                    }
                    else
                    {
                        if (!setTempoBool)
                        {
                            if (GameObject.Find(ResourceLoader.GetCachedString(12625)).GetComponent<GUITexture>().HitTest(mousectr))
                            {

                                if (!GameObject.Find(ResourceLoader.GetCachedString(12625)).GetComponent<GUITexture>().HitTest(mouse))
                                {
                                    mousectr = new Vector3(3000, 3000, 0);
                                }

                                if (clickBool)
                                {
                                    if (cutCounter == 1)
                                    {
                                        setTempoBool = true;
                                        GameObject.Find(ResourceLoader.GetCachedString(12625)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(17735));
                                        StartCoroutine(AdvanceCutStep());

                                    }
                                    else if (cutCounter == 2)
                                    {
                                        setTempoBool = true;
                                        GameObject.Find(ResourceLoader.GetCachedString(12625)).GetComponent<Animator>().Play(ResourceLoader.GetCachedString(17735));

                                        // Confirming step 2 stores both offsets in SaveData,
                                        // writes them with a stored string into a text file in
                                        // currDir and changes level; setTempoBool stays set.
                                        SaveData.SetFloat(ResourceLoader.GetCachedString(19985), cutInicio);
                                        SaveData.SetFloat(ResourceLoader.GetCachedString(23677), cutFim);
                                        string txtCutTmp2 = ResourceLoader.GetCachedString(12427) + cutInicio + ResourceLoader.GetCachedString(12417) + cutFim + ResourceLoader.GetCachedString(12441) + SaveData.GetString(ResourceLoader.GetCachedString(25867));
                                        File.WriteAllText(currDir + ResourceLoader.GetCachedString(26422) + SaveData.GetString(ResourceLoader.GetCachedString(25863)) + ResourceLoader.GetCachedString(25901), txtCutTmp2);
                                        fade.BeginLoadLevel(ResourceLoader.GetCachedString(17751));
                                    }

                                }
                            }
                        }

                        // A touch beginning outside the drag area zeroes the timestamp, so the
                        // confirm controls show on the next check.
                        if (touch.phase == TouchPhase.Began)
                        {
                            tempoParSai = 0;
                        }
                    }

                }
            }

            // Cleared on each single-touch frame so one release counts only once.
            clickBool = false;

        }


        if (cutCounter == 1 || cutCounter == 2)
        {
            // 3 seconds after the last drag the confirm controls are shown once; a newer drag
            // hides them once.
            if (tempoParSai + 3 < Time.realtimeSinceStartup)
            {
                if (!piscaBotao)
                {

                    if (!clickGerar)
                    {
                        GameObject.Find(ResourceLoader.GetCachedString(12625)).GetComponent<Animator>().Play("botaoShow");
                        GameObject.Find(ResourceLoader.GetCachedString(11913)).GetComponent<GUIText>().enabled = true;
                        GameObject.Find("barraCUT").GetComponent<GUITexture>().enabled = true;

                    }
                    piscaBotao = true;

                }
            }
            else
            {
                if (piscaBotao)
                {

                    GameObject.Find(ResourceLoader.GetCachedString(12625)).GetComponent<Animator>().Play("stopCutAnim");
                    GameObject.Find(ResourceLoader.GetCachedString(11913)).GetComponent<GUIText>().enabled = false;
                    GameObject.Find("barraCUT").GetComponent<GUITexture>().enabled = false;
                    piscaBotao = false;

                }
            }
        }

    }

    /// <summary>
    /// Sets a "generating" label, calls fade.BeginLoadLevel and waits 0.3 s before advancing
    /// cutCounter; from step 2 on nothing happens after the wait.
    /// </summary>
    IEnumerator AdvanceCutStep()
    {
        string textoGeranndoMus = ResourceLoader.GetCachedString(13787);
        if (linguagem == "ES")
        {
            textoGeranndoMus = "Generando música";
        }
        else if (linguagem == "EN")
        {
            textoGeranndoMus = "Generating music";
        }

        GameObject.Find(ResourceLoader.GetCachedString(11473)).GetComponent<GUIText>().text = textoGeranndoMus;

        fade.BeginLoadLevel(ResourceLoader.GetCachedString(17483));
        yield return new WaitForSeconds(0.3f);

        // Step 0 to 1 hides an object and opens start selection.
        if (cutCounter == 0)
        {
            GameObject.Find(ResourceLoader.GetCachedString(23158)).SetActive(false);
            cutCounter = 1;
            setTempoBool = false;
        }
        else if (cutCounter == 1)
        {
            string textoCortarMP3 = ResourceLoader.GetCachedString(13734);
            if (linguagem == "ES")
            {
                textoCortarMP3 = "Selecciona el Fin";
            }
            else if (linguagem == "EN")
            {
                textoCortarMP3 = "Choose ending";
            }

            cutCounter = 2;
            setTempoBool = false;
            GameObject.Find(ResourceLoader.GetCachedString(11913)).GetComponent<GUIText>().enabled = true;
            GameObject.Find("barraCUT").GetComponent<GUITexture>().enabled = true;
            GameObject.Find(ResourceLoader.GetCachedString(11913)).GetComponent<GUIText>().text = textoCortarMP3;

            // Cursor x 0.5 maps to 0 s, so end selection starts with no offset.
            GameObject.Find("cursorDir").transform.position = new Vector3(0.5f, 0, 0);

            GameObject.Find(ResourceLoader.GetCachedString(12615)).GetComponent<MusSincText>().ReloadTexture();

            // Polls MusSincText each frame: 2 draws the view around the cut end, 3 gives up and
            // leaves.
            while (true)
            {

                if (GameObject.Find(ResourceLoader.GetCachedString(12615)).GetComponent<MusSincText>().GetLoadResult() == 2)
                {
                    RenderWaveform(GetComponent<AudioSource>().clip, true);
                    yield break;
                }

                if (GameObject.Find(ResourceLoader.GetCachedString(12615)).GetComponent<MusSincText>().GetLoadResult() == 3)
                {
                    DeleteSettingsAndLeave(SaveData.GetInt(ResourceLoader.GetCachedString(20179)));
                    yield break;
                }

                yield return null;
            }
        }

    }

    /// <summary>
    /// Deletes the hashed settings file for songId when it exists, marks loading finished and
    /// changes to the "sair" level.
    /// </summary>
    void DeleteSettingsAndLeave(int songId)
    {
        string file2m;
        // Ids under 1000 are hashed without the suffix; others include it, matching the name
        // RenderWaveform reads.
        if (songId < 1000)
        {
            file2m = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songId);
        }
        else
        {
            file2m = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + songId + ResourceLoader.GetCachedString(17668));
        }

        bool fileExists = File.Exists(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + file2m + ResourceLoader.GetCachedString(16449));

        if (fileExists)
        {
            File.Delete(Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + file2m + ResourceLoader.GetCachedString(16449));
        }

        PlayerPrefs.SetInt("firstTime", 2);
        PlayerPrefs.Save();

        fade.BeginLoadLevel("sair");
    }

    /// <summary>
    /// Only "ES" and "EN" change the three labels; any other code leaves the scene's text as it is.
    /// </summary>
    void textoLang(string textoStr)
    {
        if (textoStr == "ES") //espanhol
        {
            GameObject.Find("txtVInfo").GetComponent<GUIText>().text = "Versión 1.6.9";
            GameObject.Find(ResourceLoader.GetCachedString(11913)).GetComponent<GUIText>().text = "Carga música";
            GameObject.Find("txtSair").GetComponent<GUIText>().text = "Seleccione una canción";

        }
        else
        {
            if (textoStr == "EN")
            {
                GameObject.Find("txtVInfo").GetComponent<GUIText>().text = ResourceLoader.GetCachedString(14102);
                GameObject.Find(ResourceLoader.GetCachedString(11913)).GetComponent<GUIText>().text = ResourceLoader.GetCachedString(14256);
                GameObject.Find("txtSair").GetComponent<GUIText>().text = "Select a music";
            }
        }
    }

}
