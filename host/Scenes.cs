// The scenes that the host builds: for each scene, the objects that its scripts find by name,
// with the components that they get and the inspector fields that they use. GUI elements are
// placed in viewport units (0..1 on screen); hidden panels wait off screen, where the scripts
// move them from. Names built from ids use ResourceLoader as the scripts do.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Scenes
{
    public static readonly string Title = ResourceLoader.GetCachedString(22746);

    public static bool Build(string name)
    {
        if (name == Title)
        {
            BuildTitle();
            return true;
        }
        return false;
    }

    // "path: text" for each active, enabled text on screen, optionally only under one object.
    public static IEnumerable<string> Texts(string under)
    {
        Transform root = under == null ? null : GameObject.Find(under)?.transform;
        foreach (GameObject go in Engine.Objects)
        {
            GUIText text = go.GetComponent<GUIText>();
            Vector3 p = go.transform.position;
            if (text == null || !text.isActiveAndEnabled || p.x < 0 || p.x > 1 || p.y < 0 || p.y > 1)
                continue;
            if (under != null && !Path(go.transform).Contains(root))
                continue;
            yield return string.Join("/", Path(go.transform).Select(t => t.name).Reverse()) + ": " + text.text;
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

    // The title screen (Inicio): start button, config panel, exit and update prompt, fade.
    static void BuildTitle()
    {
        GameObject audio = Obj("audioSrc", null, 0f, 0f);
        audio.AddComponent<AudioSource>();
        GameObject black = Obj("blackScreen", null, 0.5f, 0.5f);
        black.AddComponent<GUITexture>();
        Text("PersonagemGUI", null, 0.5f, 0.1f).GetComponent<GUIText>().enabled = false;

        Text(GameInfo.TextoBTNAvalie, null, 0.5f, 0.05f);
        Text(GameInfo.PlayerLevels, null, 0.1f, 0.95f);
        GameObject fb = Button("botaoFB", null, 0.5f, 0.2f, 0.25f, 0.1f);
        Text("nomeBotao", fb, 0f, 0f);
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

        GameObject carregando = Obj("carregando", null, 10f, 0f);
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
    }
}
