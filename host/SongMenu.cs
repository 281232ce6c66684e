// The song menu scene (MenuMus and the scripts on its object): the objects that its scripts find by
// name, with the components that they get, its panels and the prefabs that it copies. The UI is
// laid out in viewport units like the GUI scenes; UI objects all carry an animator, an image and a
// button, which is what the menu's objects are.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static string S(int id)
    {
        return ResourceLoader.GetCachedString(id);
    }

    static GameObject UI(string name, GameObject parent, float x, float y, params Type[] extra)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
            go.transform.SetParent(parent.transform);
        go.transform.localPosition = new Vector3(x, y, 0f);
        foreach (Type type in new[] { typeof(Animator), typeof(Image), typeof(Button) }.Concat(extra))
            go.AddComponent(type);
        return go;
    }

    // The menu's objects by id, found by name at its start or on its jobs: buttons and panels,
    // texts, toggles, canvases and scroll views.
    static readonly int[] MenuObjects =
    {
        24441, 24444, 24393, 24384, 24410, 24353, 24380, 24374, 24327, 24339, 24524, 24541, 24534, 24480, 24510,
        24456, 24450, 24479, 24470, 24162, 24190, 24137, 24130, 24154, 24148, 24096, 24124, 24116, 24079, 24088, 18863,
        24094, 24297, 24300, 24295, 24305, 24258, 24281, 24286, 24278, 24227, 24222, 23913, 23904, 23883, 23878, 24050,
        24002, 23964, 23657, 23594, 23588, 25131, 25120, 25076, 25791, 30494, 30304, 30332, 31054,
    };

    static readonly int[] MenuTexts =
    {
        24248, 24245, 24205, 23978, 16816, 23794, 25407, 25674, 25669, 26073, 26069, 25729, 27497, 27519, 27483, 27420,
        27522, 27238, 27207, 27172, 27190, 27137, 27370, 27324, 27289, 26962, 26941, 27073, 27055, 27035, 26751, 26677,
        26641, 26837, 28585, 28582, 28599, 28281, 28249, 28189, 28402, 28379, 28334, 28298, 28306, 28002, 28021, 28106,
        28093, 28058, 27745, 27730, 27682, 27710, 31487, 31392, 31420, 31362,
    };

    static readonly int[] MenuToggles = { 23855, 23867, 23860, 23813, 23831, 24039 };

    static void BuildSongMenu()
    {
        foreach (int canvas in new[] { 19533, 22672, 24429, 23562 })
            UI(S(canvas), null, 0.5f, 0.5f, typeof(Canvas), typeof(CanvasScaler));
        foreach (int id in MenuObjects)
            UI(S(id), null, 0.5f, 0.5f);
        foreach (int id in MenuTexts)
            UI(S(id), null, 0.5f, 0.5f, typeof(Text));
        foreach (int id in MenuToggles)
        {
            GameObject toggle = UI(S(id), null, 0.5f, 0.5f, typeof(Toggle));
            toggle.AddComponent<ToggleGF>().checkOn = UI("checkOn", toggle, 0f, 0f);
        }
        GameObject search = UI(S(24405), null, 0.5f, 0.5f);
        UI(S(30703), search, 0f, 0.3f, typeof(Text));
        UI(S(30662), search, 0f, 0f, typeof(Text));
        UI(S(24199), null, 0.5f, 0.5f, typeof(ContentSizeFitter), typeof(VerticalLayoutGroup));
        UI(S(23932), null, 0.5f, 0.5f, typeof(ContentSizeFitter), typeof(VerticalLayoutGroup));
        GameObject list = UI("musObjLista", null, 0.5f, 0.5f);
        UI(S(23893), null, 0.5f, 0.5f, typeof(MYScrollRect));
        UI(S(24013), null, 0.5f, 0.5f, typeof(ScrollRect));
        UI(S(31414), null, 0.5f, 0.5f, typeof(ScrollRect));
        UI(S(23626), null, 0.5f, 0.5f, typeof(Scrollbar));
        UI(S(24029), null, 0f, 0f).AddComponent<UnityDeeplinks>();
        // The own photo of the general ranking, and the labels and photo of the ranking's rows,
        // found by names joined from hidden strings (flat names here).
        UI(S(31066), null, 0.5f, 0.5f, typeof(RawImage));
        for (int row = 0; row <= 50; row++)
        {
            foreach (int label in new[] { 31087, 31078, 31088 })
                UI(S(31388) + row + S(label), null, 0.5f, 0.5f, typeof(Text));
            UI(S(31388) + row + S(31380), null, 0.5f, 0.5f, typeof(RawImage));
        }

        GameObject audio = Obj("audioSrc", null, 0f, 0f);
        audio.AddComponent<AudioSource>();
        // A legacy button with the press feedback of BotaoD.
        GameObject legacy = Button("botaoD", null, 0.1f, 0.1f, 0.1f, 0.1f);
        BotaoD botaoD = legacy.AddComponent<BotaoD>();
        botaoD.nome = "nome";
        botaoD.nomeEN = "nomeEN";
        botaoD.nomeES = "nomeES";
        botaoD.nomeBotao = Text("nomeBotao", legacy, 0f, 0f).GetComponent<GUIText>();
        botaoD.audioSrc = audio;
        GameObject menu = Obj(SongMenu, null, 0f, 0f);
        menu.AddComponent<FadeUI>();
        menu.AddComponent<MusList>();
        menu.AddComponent<FbController>();
        menu.AddComponent<AdController>();
        MenuMus script = menu.AddComponent<MenuMus>();
        script.audioSrc = audio;
        script.musObjLista = list;
        script.musPanel = UI("musPanel", null, 0.5f, 0.5f);
        script.rankPainelGO = UI("rankPainel", null, 0.5f, 0.5f);
        script.configGO = UI("config", null, 0.5f, 0.5f);
        script.avisoGO = UI("aviso", null, 0.5f, 0.5f);
        script.multiplayerGO = UI("multiplayer", null, 0.5f, 0.5f);
        foreach (GameObject panel in new[] { script.rankPainelGO, script.configGO, script.avisoGO, script.multiplayerGO })
            panel.SetActive(false);
        script.rankFoto = new Texture2D(8, 8);
        script.listaTit = new[] { new Sprite(), new Sprite() };
        script.musObjOptSprite = new[] { new Sprite(), new Sprite(), new Sprite() };
        script.buscaMusSpt = new[] { new Sprite(), new Sprite() };

        // Prefabs: a song row, a featured row, a ranking row and the strip under a row.
        script.musObj = Row("musObj");
        UI(S(30542), script.musObj, 0f, 0f, typeof(Text));
        UI(S(30555), script.musObj, 0f, 0f, typeof(Text));
        script.musObjD = Row("musObjD");
        script.rankObj = Engine.Prefab(UI("rankObj", null, 0f, 0f));
        script.musFaixa = Engine.Prefab(UI("musFaixa", null, 0f, 0f));
    }

    static GameObject Row(string name)
    {
        GameObject row = Engine.Prefab(UI(name, null, 0f, 0f));
        UI(S(30580), row, 0f, 0f, typeof(Text));
        UI(S(23782), row, 0f, 0f);
        UI(S(23637), row, 0f, 0f);
        UI(S(23622), row, 0f, 0f);
        return row;
    }
}
