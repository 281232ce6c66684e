// The scenes that the host builds: for each scene, the objects that its scripts find by name,
// with the components that they get and the inspector fields that they use. GUI elements are
// placed in viewport units (0..1 on screen); hidden panels wait off screen, where the scripts
// move them from. Names built from ids use ResourceLoader as the scripts do.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    public static readonly string Title = ResourceLoader.GetCachedString(22746);
    public static readonly string Difficulty = ResourceLoader.GetCachedString(17759);
    public static readonly string SongMenu = ResourceLoader.GetCachedString(16658);
    public static readonly string Lobby = ResourceLoader.GetCachedString(17648);
    public static readonly string GameScene = ResourceLoader.GetCachedString(17751);

    public static bool Build(string name)
    {
        if (name == Title)
            BuildTitle();
        else if (name == Difficulty)
            BuildDifficulty();
        else if (name == SongMenu)
            BuildSongMenu();
        else if (name == Lobby)
            BuildLobby();
        else if (name == GameScene)
            BuildGameScene();
        else if (name == CutScreen)
            BuildCutScreen();
        else if (name == "MenuDif")
            BuildMenuDif();
        else if (name == "AjustaAudio")
            BuildCalibration();
        else if (name == "VerifSinc" || name == "VerifSinc2")
            BuildSyncTest(name == "VerifSinc2");
        else
            return false;
        return true;
    }

    // The game scene's builder, in host/GameScene.cs.
    static partial void BuildGameScene();

    // The mp3 cut screen's builder, in host/CutScene.cs.
    static partial void BuildCutScreen();

    // "path: text" for each active, enabled text on screen, optionally only under one object.
    public static IEnumerable<string> Texts(string under)
    {
        Transform root = under == null ? null : GameObject.Find(under)?.transform;
        foreach (GameObject go in Engine.Objects)
        {
            GUIText text = go.GetComponent<GUIText>();
            Text uiText = go.GetComponent<Text>();
            InputField field = go.GetComponent<InputField>();
            Behaviour shown = (Behaviour)text ?? (Behaviour)uiText ?? field;
            Vector3 p = go.transform.position;
            if (shown == null || !shown.isActiveAndEnabled || p.x < 0 || p.x > 1 || p.y < 0 || p.y > 1 || go.transform.lossyScale.x == 0)
                continue;
            if (under != null && !Path(go.transform).Contains(root))
                continue;
            string shownText = text != null ? text.text : uiText != null ? uiText.text : field.text;
            yield return string.Join("/", Path(go.transform).Select(t => t.name).Reverse()) + ": " + shownText;
        }
    }

    static IEnumerable<Transform> Path(Transform t)
    {
        for (; t != null; t = t.parent)
            yield return t;
    }

    static GameObject Obj(string name, GameObject parent, float x, float y)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    static GameObject Text(string name, GameObject parent, float x, float y)
    {
        GameObject go = Obj(name, parent, x, y);
        go.AddComponent<GUIText>();
        return go;
    }

    // A button: a textured rectangle of w by h screen fractions, with an animator.
    static GameObject Button(string name, GameObject parent, float x, float y, float w, float h)
    {
        GameObject go = Obj(name, parent, x, y);
        go.transform.localScale = new Vector3(w, h, 1f);
        go.AddComponent<GUITexture>();
        go.AddComponent<Animator>();
        return go;
    }

    // What Fade finds (the black overlay and the loading text) and the button click's audio source.
    static GameObject FadeScreen()
    {
        GameObject audio = Obj("audioSrc", null, 0f, 0f);
        audio.AddComponent<AudioSource>();
        GameObject black = Obj("blackScreen", null, 0.5f, 0.5f);
        black.AddComponent<GUITexture>();
        Text("PersonagemGUI", null, 0.5f, 0.1f).GetComponent<GUIText>().enabled = false;
        return audio;
    }

    // The title screen (Inicio): start button, config panel, exit and update prompt, fade.
    static void BuildTitle()
    {
        GameObject audio = FadeScreen();

        Text(GameInfo.TextoBTNAvalie, null, 0.5f, 0.05f);
        Text(GameInfo.PlayerLevels, null, 0.1f, 0.95f);
        GameObject fb = Button("botaoFB", null, 0.5f, 0.2f, 0.25f, 0.1f);
        Text("nomeBotao", fb, 0f, 0f);
        Obj("logoFB", fb, -0.35f, 0f);
        Obj("botoes", null, 0f, 0f);
        Obj("bgLoad", null, 0.5f, 0.02f);
        Text(ResourceLoader.GetCachedString(19437), null, 0.5f, 0.97f);
        Button("gotoConfig", null, 0.93f, 0.9f, 0.08f, 0.12f);
        Obj("configFundo", null, 0.5f, 0.5f).AddComponent<Animator>();
        Obj(ResourceLoader.GetCachedString(21683), null, 0.5f, 0.5f).AddComponent<Animator>();

        GameObject config = Obj("configManual", null, 10f, 0f);
        Button("configSairBtn", config, 0.9f, 0.85f, 0.08f, 0.12f);
        Button("langPTTargetConfigBtn", config, 0.43f, 0.65f, 0.15f, 0.1f);
        Button("langENTargetConfigBtn", config, 0.63f, 0.65f, 0.15f, 0.1f);
        Button("langESTargetConfigBtn", config, 0.83f, 0.65f, 0.15f, 0.1f);
        Obj(GameInfo.SwitchBall, config, 0.43f, 0.647f);
        Text(GameInfo.TextQtdVideosLow, config, 0.5f, 0.45f);
        Text(GameInfo.TextScreensLow, config, 0.5f, 0.35f);
        Text(GameInfo.TextScreensHigh, config, 0.5f, 0.3f);
        Text(ResourceLoader.GetCachedString(23269), config, 0.5f, 0.2f);

        GameObject carregando = Obj("carregando", null, 0f, 0f);
        carregando.AddComponent<Animator>();
        Text("carregandoTxt", carregando, 0.5f, 0.5f);

        Obj("sairFundo", null, 0.5f, 0.5f).AddComponent<Animator>();
        GameObject sair = Obj("sair", null, 10f, 0f);
        Button("sairSim", sair, 0.28f, 0.5f, 0.2f, 0.1f);
        GameObject nao = Button("sairNao", sair, 0.72f, 0.5f, 0.2f, 0.1f);
        Text("nomeBotao", nao, 0f, 0f);
        Text("sairMsg", sair, 0.5f, 0.62f).AddComponent<Animator>();

        GameObject start = Button("botao", null, 0.5f, 0.4f, 0.25f, 0.12f);
        Text("nomeBotao", start, 0f, 0f);
        start.AddComponent<Fade>();
        Botao botao = start.AddComponent<Botao>();
        botao.nome = "nome";
        botao.nomeEN = "nomeEN";
        botao.nomeES = "nomeES";
        botao.nomeBotao = start.transform.Find("nomeBotao").GetComponent<GUIText>();
        botao.audioSrc = audio;

        Obj("controller", null, 0f, 0f).AddComponent<Inicio>().audioSrc = audio;
        // The friends cache that the rankings read, kept from here on.
        Obj("gameStatus", null, 0f, 0f).AddComponent<GameStatus>();

        // The Facebook button: its login syncs with the site, reading the song catalogue beside it.
        fb.AddComponent<MusList>();
        fb.AddComponent<FbController>();
        BotaoFB botaoFB = fb.AddComponent<BotaoFB>();
        botaoFB.nome = "Conectar";
        botaoFB.nomeEN = "Connect";
        botaoFB.nomeES = "Conectar";
        botaoFB.nomeBotao = fb.transform.Find("nomeBotao").GetComponent<GUIText>();
        botaoFB.audioSrc = audio;
    }

    // The difficulty menu: a button for each lane count (3, 4, 5), each with its own fade.
    static void BuildDifficulty()
    {
        GameObject audio = FadeScreen();
        int[] difficulties = { 17805, 18946, 18944 };
        for (int i = 0; i < difficulties.Length; i++)
        {
            GameObject button = Button("botao" + (i + 3), null, 0.5f, 0.7f - 0.2f * i, 0.3f, 0.12f);
            Text("nomeBotao", button, 0f, 0f);
            button.AddComponent<Fade>();
            BotaoDif botao = button.AddComponent<BotaoDif>();
            botao.nome = "nome" + (i + 3);
            botao.nomeEN = "nomeEN" + (i + 3);
            botao.nomeES = "nomeES" + (i + 3);
            botao.nomeBotao = button.transform.Find("nomeBotao").GetComponent<GUIText>();
            botao.dificuldade = ResourceLoader.GetCachedString(difficulties[i]);
            botao.audioSrc = audio;
        }
    }

    // MenuDif's screen: the choice picture and the play button.
    static void BuildMenuDif()
    {
        GameObject audio = FadeScreen();
        Button("btnSimNao", null, 0.5f, 0.6f, 0.4f, 0.2f);
        Button("btnJogar", null, 0.5f, 0.3f, 0.25f, 0.12f);
        GameObject controller = Obj("controller", null, 0f, 0f);
        controller.AddComponent<Fade>();
        MenuDif menu = controller.AddComponent<MenuDif>();
        menu.audioSrc = audio;
        menu.escolhaES = new Texture { name = "escolhaES" };
        menu.escolhaEN = new Texture { name = "escolhaEN" };
    }

    // The audio calibration (AjustaAudio): the tap panel, the progress bar, the result panel
    // (off screen until the end), retry and exit.
    static void BuildCalibration()
    {
        GameObject audio = FadeScreen();
        Text(ResourceLoader.GetCachedString(11913), null, 0.5f, 0.95f);
        Text("texto", null, 0.5f, 0.1f);
        Text("texto2", null, 0.5f, 0.8f);
        GameObject bar = Obj("barraCar", null, 1f, 0f);
        Obj("barraVerde", bar, 0.1f, 0.6f);
        GameObject panel = Obj(ResourceLoader.GetCachedString(22746), null, 0f, 0f);
        Button(ResourceLoader.GetCachedString(12115), panel, 0.5f, 0.45f, 0.3f, 0.25f);
        Text("textoBtn", panel, 0.5f, 0.45f).GetComponent<GUIText>().text = "OK";
        GameObject result = Obj(ResourceLoader.GetCachedString(12262), null, 1f, 0f);
        Text("pressComp", result, 0.5f, 0.5f);
        Button("botao", null, 0.3f, 0.25f, 0.2f, 0.1f);
        Button("sair", null, 0.7f, 0.25f, 0.2f, 0.1f);

        GameObject controller = Obj("controller", null, 0f, 0f);
        controller.AddComponent<AudioSource>();
        controller.AddComponent<Fade>();
        controller.AddComponent<AjustaAudio>().audioSrc = audio;
    }

    // The sync tests (VerifSinc, VerifSinc2): the moving panel, the +/- buttons and their counter.
    static void BuildSyncTest(bool second)
    {
        Obj("PainelToque", null, 0f, 0.5f);
        Obj("telaAnim", null, 0.5f, 0.5f).AddComponent<Animator>();
        Button(ResourceLoader.GetCachedString(15169), null, 0.85f, 0.65f, 0.1f, 0.15f);
        Button("Off_bpm", null, 0.85f, 0.35f, 0.1f, 0.15f);
        Text(ResourceLoader.GetCachedString(15194), null, 0.85f, 0.5f).GetComponent<GUIText>().text = "0";
        Button("volta_on", null, 0.1f, 0.1f, 0.1f, 0.15f);

        GameObject controller = Obj("Game_Controller", null, 0f, 0f);
        controller.AddComponent<Animator>();
        controller.AddComponent<AudioSource>();
        if (second)
            controller.AddComponent<VerifSinc2>();
        else
            controller.AddComponent<VerifSinc>();
    }


}
