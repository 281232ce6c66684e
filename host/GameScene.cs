// The game scene (GameController with Chart, Musica, Fade and the ad broker): the board (frets,
// lane boards, track markers), the note pool and prefabs, the HUD canvas, the pause panel (hidden
// off screen; its config part sits one screen to the right of its buttons), the result screen and
// the house-ad panel. Names built from ids use ResourceLoader as the scripts do.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using PathologicalGames;

public static partial class Scenes
{
    static string Gs(int id)
    {
        return ResourceLoader.GetCachedString(id);
    }

    // A UI object with a RectTransform and the given components.
    static GameObject GameUI(string name, GameObject parent, float x, float y, params Type[] components)
    {
        GameObject go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        if (parent != null)
            go.transform.SetParent(parent.transform);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    static T[] Several<T>(int count, Func<int, T> make)
    {
        return Enumerable.Range(0, count).Select(make).ToArray();
    }

    static partial void BuildGameScene()
    {
        GameObject audio = FadeScreen();
        Obj("Main Camera", null, 0f, 0f).AddComponent<Camera>();
        Obj(Gs(20136), null, 0f, 0f).AddComponent<SpawnPool>();

        // The board: five frets with their effects, the lane boards, the track markers.
        for (int i = 1; i <= 5; i++)
        {
            GameObject fret = Obj("fret" + i, null, 0f, 0f);
            fret.AddComponent<Frets>().cor = new Material { name = "cor" + i };
            Obj("blackcube", fret, 0f, 0f).AddComponent<Renderer>();
            GameObject fire = Obj("myFireFX", fret, 0f, 0f);
            fire.AddComponent<ParticleSystem>();
            fire.AddComponent<Renderer>();
            Obj(Gs(18461), fret, 0f, 0f).AddComponent<ParticleSystem>();
            Obj("corFret" + i, null, 0f, 0f).AddComponent<SpriteRenderer>();
            Obj("sustenidoPai", Obj("boards" + i, null, 0f, 0f), 0f, 0f).AddComponent<Animator>();
        }
        foreach (string name in new[] { "mpTestGrid", "mpSetFret", "destino_pontilhado", "linha_destino", "velocidadeTX", "percentoTX",
            "notePointTX", "notePointTX1", "notePointTX2", "notePointTX3", "timeTX", "lixoSevlong", "lixoSevlongD", "redCircle",
            "documento7", "NSsevlongUmbraGO", "Circle", "videoYt", "fullscreenRect",
            "ytPlatPrefab", Gs(20357), Gs(18574) })
            Obj(name, null, 0f, 0f);
        foreach (string part in new[] { "txtPartTranspasa", "txtPartTranspasa1", "txtPartTranspasa2", "txtPartTranspasa3", "txtPartTranspasa4",
            "txtPartTranspasa5", "txtPartTranspasa6", "txtPartForte1", "txtPartForte2", "txtPartForte3" })
            Obj(part, null, 0f, 0f);
        GameObject marker = Obj("NSsevlongGO", null, 0f, 0f);
        marker.AddComponent<TextMesh>();
        marker.AddComponent<Animation>();
        GameObject streak = Obj("array_start_data", Obj("dataGO", null, 0f, 0f), 0f, 0f);
        streak.AddComponent<Animator>();
        streak.AddComponent<SpriteRenderer>();
        Obj("NSsevlongArtGO", null, 0f, 0f).AddComponent<SpriteRenderer>();
        Obj("rectangle", null, 0f, 0f).AddComponent<Renderer>().material = new Material { name = "rectangle" };
        foreach (string name in new[] { "distancePanel", "stregth_red", "stregthyt", "DocumentioIntroduction", "linkToTXPANEL", "canvasTX", "gotoVideoPanel1" })
            Obj(name, null, 0f, 0f).AddComponent<Animator>();
        GameObject strength = Obj("strength", null, 0f, 0f);
        strength.AddComponent<Animator>();
        strength.AddComponent<Renderer>();
        Text("pspTX", null, 0.3f, 0.05f);

        // Prefabs: kept under an inactive holder, so that only their copies are in play.
        GameObject prefabs = Obj("prefabs", null, 0f, 0f);
        prefabs.SetActive(false);
        Mesh[] meshes = { new Mesh { name = Gs(20153) }, new Mesh { name = "notaSP" } };
        GameObject note = Obj("nota", prefabs, 0f, 0f);
        note.AddComponent<Nota>();
        GameObject noteMesh = Obj(Gs(20130), note, 0f, 0f);
        noteMesh.AddComponent<MeshFilter>().mesh = meshes[0];
        noteMesh.AddComponent<Renderer>();
        GameObject trail = Obj("rastro", prefabs, 0f, 0f);
        trail.AddComponent<Renderer>();
        GameObject message = Obj("msgFinal", prefabs, 0f, 0f);
        Text(Gs(22118), message, 0.5f, 0.6f);
        Obj("video", prefabs, 0f, 0f).AddComponent<VideoPlayer>();

        // The HUD canvas: score, streak, multiplier, countdown, the offset and the pause button.
        GameObject canvas = GameUI("canvas", null, 0f, 0f);
        Text multiplier = GameUI("multiplicador", canvas, 0.9f, 0.7f, typeof(Text)).GetComponent<Text>();
        Text combo = GameUI("combo", canvas, 0.9f, 0.8f, typeof(Text)).GetComponent<Text>();
        Text points = GameUI("pontos", canvas, 0.9f, 0.9f, typeof(Text)).GetComponent<Text>();
        Text countdown = GameUI("regressiva", canvas, 0.5f, 0.5f, typeof(Text)).GetComponent<Text>();
        GameUI("sequenceUmeca", canvas, 0.9f, 0.6f, typeof(Image));
        GameUI("gotoVideoPanel", canvas, 0.05f, 0.9f, typeof(Button), typeof(Image));
        GameUI("gotoChart", canvas, 0.1f, 0.9f);
        GameUI("multiplier", canvas, 0.8f, 0.7f);
        GameUI("pauseControl", canvas, 0.5f, 0.9f);
        GameUI("mainPanel", canvas, 0.5f, 0.5f);
        Text("recordTX", canvas, 0.05f, 0.05f);
        // The video's frame (its panels, the start button that comes back after a failed load),
        // the load bar and the load message.
        foreach (string name in new[] { "tabCover", "verticalCut", "spriteEtcSuggest", "verticalCutNoVisible" })
            GameUI(name, canvas, 0.5f, 0.5f);
        Obj(Gs(22120), null, 0.5f, 0.3f);
        Text(Gs(21205), null, 0.5f, 0.35f);

        // The result buttons' object is also the pause menu's config button (the scripts find it as
        // both).
        GameObject config = Button("gotoConfig", null, 0.93f, 0.9f, 0.08f, 0.12f);
        config.AddComponent<Button>();

        // The pause panel: resume, and restart and quit (in their own holder); the fail message; the
        // config part one screen to the right: tilt toggle, the sync +/- buttons and OK.
        GameObject pause = Obj("pauseControlGO", null, 0f, 0f);
        Obj(Gs(20205), pause, 0f, 0f).AddComponent<Animator>();
        GameObject panel = Obj(Gs(21464), pause, 10f, 0f);
        Button(Gs(20164), panel, 0.5f, 0.65f, 0.2f, 0.1f);
        GameObject restartQuit = Obj(Gs(21762), panel, 0f, 0f);
        Button(Gs(20209), restartQuit, 0.5f, 0.5f, 0.2f, 0.1f);
        Button(Gs(20173), restartQuit, 0.5f, 0.35f, 0.2f, 0.1f);
        GameObject fail = Text(Gs(21463), panel, 0.5f, 0.8f);
        fail.AddComponent<Animator>();
        fail.GetComponent<GUIText>().enabled = false;
        foreach (int id in new[] { 21040, 21012, 21235 })
            Text(Gs(id), panel, 0.5f, 0.9f);
        Obj(Gs(19878), panel, 1.5f, 0.5f).AddComponent<Animator>();
        Obj(Gs(19849), panel, 1.5f, 0.5f).AddComponent<Animator>();
        Button(Gs(19921), panel, 1.3f, 0.35f, 0.15f, 0.1f);
        Text(Gs(20079), panel, 1.3f, 0.25f);
        Text("ValorInicial", panel, 1.5f, 0.6f).GetComponent<GUIText>().text = "0";
        foreach (bool plus in new[] { true, false })
        {
            BotaoSinc sync = Button(plus ? "mais" : "menos", panel, plus ? 1.65f : 1.35f, 0.6f, 0.1f, 0.15f).AddComponent<BotaoSinc>();
            sync.mais = plus;
            sync.audioSrc = audio;
        }
        Button(Gs(19885), panel, 1.7f, 0.35f, 0.15f, 0.1f);

        // The result screen: title, score, streak, percent, notes, stars, bonus, status; the
        // buttons continue, +5 stars for an ad and +1 star; the scene's labels.
        GameObject results = GameUI("finalScreenGO", null, 0f, 0f);
        GameUI(Gs(21329), results, 0f, 0f);
        GameUI(Gs(21292), results, 0f, 0f);
        GameUI(Gs(21305), results, 0f, 0f);
        int[] resultTexts = { 21301, 21260, 21255, 21279, 21480, 21476, 21502, 19512, 19550, 19503 };
        for (int i = 0; i < resultTexts.Length; i++)
            GameUI(Gs(resultTexts[i]), results, 0.5f, 0.9f - 0.07f * i, typeof(Text));
        GameObject resultButtons = GameUI(Gs(19846), results, 0f, 0f, typeof(Animator), typeof(Text));
        GameUI("myCanvas", resultButtons, 0.2f, 0.15f, typeof(Button));
        GameUI("myCanvasBaixo", resultButtons, 0.5f, 0.15f, typeof(Button));
        GameUI("btFullscreen", resultButtons, 0.8f, 0.15f, typeof(Button));
        foreach (int id in new[] { 21414, 21389, 21395, 21113, 21071, 21073, 21173, 21140, 20855, 20817, 20799 })
            GameUI(Gs(id), results, 0.1f, 0.95f, typeof(Text));

        // The house ad's panel.
        GameObject ad = GameUI("AdGfPanel", null, 0.5f, 0.5f, typeof(RawImage));
        GameUI("AdGfPanelImageIcon", ad, -0.2f, 0f, typeof(RawImage));
        GameUI("AdGfPanelButton1", ad, -0.1f, -0.2f, typeof(Button));
        GameUI("AdGfPanelButton2", ad, 0.1f, -0.2f, typeof(Button));
        foreach (string name in new[] { "AdGfPanelMessage", Gs(16816), Gs(16847) })
            GameUI(name, ad, 0f, 0.1f, typeof(Text));

        // The match (when the socket object is in the scene): the live ranking's rows under
        // "Competiton" with its title, the wait for players, the final ranking's list on the result
        // screen, and the panels that the match moves; the rows' photos are found by flat names
        // joined from ids.
        GameObject ranking = GameUI("Competiton", null, 0f, 0f);
        GameUI("tituloLabel", null, 0.5f, 0.95f, typeof(Text));
        foreach (string name in new[] { "goLinkPanel", "linkYtPanel", Gs(18847), Gs(18539), "nBar1" })
            GameUI(name, null, 0f, 0f);
        foreach (string name in new[] { "playVYtButton", "okButton", "btncloseLinkYt" })
            GameUI(name, null, 0f, 0f, typeof(Button));
        Text("txtWaitingPlayer", null, 0.5f, 0.5f);
        Text(Gs(21791), null, 0.5f, 0.45f);
        GameUI("ListFinalScreen", results, 0f, 0f);
        for (int n = 1; n <= 10; n++)
        {
            GameUI(Gs(22381) + n + Gs(21896), null, 0f, 0f, typeof(RawImage));
            GameUI(Gs(22310) + n + Gs(21889), results, 0f, 0f, typeof(RawImage));
        }
        GameObject row = GameUI("mpObjJog", prefabs, 0f, 0f);
        GameUI("Text", row, 0f, 0f, typeof(Text));
        GameObject rankRow = GameUI("mpRankJog", prefabs, 0f, 0f);
        foreach (string name in new[] { "mpScoreRank", "mpScore", "mpNumRank" })
            GameUI(name, rankRow, 0f, 0f, typeof(Text));

        GameObject errorAudio = Obj("audioErro", null, 0f, 0f);
        errorAudio.AddComponent<AudioSource>();
        GameObject controller = Obj("controller", null, 0f, 0f);
        controller.AddComponent<AudioSource>();
        controller.AddComponent<Chart>();
        controller.AddComponent<Musica>();
        controller.AddComponent<Fade>();
        controller.AddComponent<AdController>();
        GameController game = controller.AddComponent<GameController>();
        game.nota = note;
        game.rastroGC = trail;
        game.msgFinal = message;
        game.scrMediaGO = prefabs.transform.Find("video").gameObject;
        game.notaMesh = meshes;
        game.multTxtr = Several(11, i => new Sprite { name = "mult" + i });
        game.marcaTxtr = Several(4, i => new Sprite { name = "marca" + i });
        game.fretBt = Several(6, i => new Sprite { name = "fret" + i });
        game.spriteEtc = Several(2, i => new Sprite { name = "etc" + i });
        game.sons = Several(8, i => new AudioClip { name = "som" + i });
        game.listaTextura = new Texture[0];
        game.notaCor = Several(15, i => new Material { name = "notaCor" + i });
        game.corSP = new Material { name = "corSP" };
        game.cinza = new Material { name = "cinza" };
        game.multiplicador = multiplier;
        game.combo = combo;
        game.pontos = points;
        game.regressiva = countdown;
        game.finalScreenGO = results;
        game.pauseControlGO = pause;
        game.canvasGO = canvas;
        game.audioSrc = audio;
        game.audioErro = errorAudio;
        game.mpObjJog = row;
        game.mpRankJog = rankRow;
        game.mpFoto = new Texture2D(8, 8);
    }
}
