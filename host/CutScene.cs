// The mp3 cut screen (AudioWaveFormVisualizer with Fade, MusSincText on the song's cover): the three
// waveform pictures, the cover, the start/end cursor and its buttons, the titles, and the message
// box (off screen until shown) with its button. Names built from ids use ResourceLoader as the
// scripts do.
using UnityEngine;

public static partial class Scenes
{
    public static readonly string CutScreen = ResourceLoader.GetCachedString(17808);

    static partial void BuildCutScreen()
    {
        GameObject audio = FadeScreen();
        Obj("Main Camera", null, 0f, 0f).AddComponent<Camera>();
        Button("imgIni", null, 0.17f, 0.5f, 0.33f, 0.4f);
        Button("imgFim", null, 0.83f, 0.5f, 0.33f, 0.4f);
        Button(ResourceLoader.GetCachedString(12615), null, 0.1f, 0.85f, 0.15f, 0.2f).AddComponent<MusSincText>();
        Button(ResourceLoader.GetCachedString(23158), null, 0.5f, 0.2f, 0.2f, 0.1f);
        Button("aumentaMusica", null, 0.5f, 0.2f, 0.2f, 0.1f);
        Button(ResourceLoader.GetCachedString(12625), null, 0.5f, 0.85f, 0.2f, 0.1f);
        Button("barraCUT", null, 0.5f, 0.75f, 0.6f, 0.02f);
        Obj("cursorDir", null, 0.5f, 0f);
        foreach (string name in new[] { ResourceLoader.GetCachedString(11473), ResourceLoader.GetCachedString(13308), ResourceLoader.GetCachedString(11913), "txtVInfo" })
            Text(name, null, 0.5f, 0.95f);

        GameObject box = Obj("tela", null, 1f, 0f);
        Obj("pauseBox", box, 0.5f, 0.5f).AddComponent<Animator>();
        Text("txtSair", box, 0.5f, 0.6f).AddComponent<Animator>();
        Text("txtBackNav", Button("botao", box, 0.5f, 0.4f, 0.2f, 0.1f), 0f, 0f);

        GameObject controller = Button("waveform", null, 0.5f, 0.5f, 0.33f, 0.4f);
        controller.AddComponent<AudioSource>();
        controller.AddComponent<Fade>();
        controller.AddComponent<AudioWaveFormVisualizer>();
    }
}
