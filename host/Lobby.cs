// The multiplayer lobby scene (Multiplayer and the scripts on its object): the objects that it
// finds by name, its panels, and the prefabs of the socket object and of the roster and chat rows.
// The labels of a roster row and of a choice are found by names joined from hidden strings, which
// as digits are flat names here: the scene holds them under those names.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static readonly int[] LobbyObjects =
    {
        31976, 31982, 31995, 31988, 31948, 31941, 18870, 31966, 31913, 31906, 31930, 31922, 31882, 31874, 24245, 31898,
        2696, 1913, 3063, 3068, 3012, 22335,
    };

    static readonly int[] LobbyTexts = { 866, 881, 1003, 70, 24, 233, 3028, 2982, 2958, 2967, 2625, 2592, 2612, 2586 };

    static void BuildLobby()
    {
        UI(S(19533), null, 0.5f, 0.5f, typeof(Canvas), typeof(CanvasScaler));
        foreach (int id in LobbyObjects)
            UI(S(id), null, 0.5f, 0.5f);
        foreach (int id in LobbyTexts)
            UI(S(id), null, 0.5f, 0.5f, typeof(Text));
        UI(S(1969), null, 0.5f, 0.5f, typeof(ScrollRect));
        UI(S(1928), null, 0.5f, 0.5f);
        GameObject chat = UI(S(31892), null, 0.5f, 0.1f, typeof(InputField));
        chat.AddComponent<TouchKeyboardEx>();
        for (int i = 0; i < 5; i++)
        {
            UI(S(34) + i, null, 0.5f, 0.5f);
            foreach (int label in new[] { 59, 11, 0 })
                UI(S(34) + i + S(label), null, 0.5f, 0.5f, typeof(Text));
        }
        for (int slot = 1; slot <= 10; slot++)
        {
            foreach (int label in new[] { 22283, 22296, 1648, 1605 })
                UI(S(22310) + slot + S(label), null, 0.5f, 0.5f, typeof(Text));
            UI(S(22310) + slot + S(21889), null, 0.5f, 0.5f, typeof(RawImage));
        }

        GameObject audio = Obj("audioSrc", null, 0f, 0f);
        audio.AddComponent<AudioSource>();
        GameObject lobby = Obj(Lobby, null, 0f, 0f);
        lobby.AddComponent<FadeUI>();
        lobby.AddComponent<MusList>();
        Multiplayer script = lobby.AddComponent<Multiplayer>();
        script.audioSrc = audio;
        script.mpTitEN = new Sprite();
        script.mpTitES = new Sprite();
        script.mpRankFoto = new Texture2D(8, 8);
        script.gfSocketGO = Engine.Prefab(Obj("gfSocket", null, 0f, 0f));
        script.gfSocketGO.AddComponent<MpSocket>();
        script.mpRankJogs = Engine.Prefab(UI("mpRankJogs", null, 0f, 0f));
        script.mpChatJogs = ChatLine("mpChatJogs", true);
        script.mpChatMJogs = ChatLine("mpChatMJogs", false);
        script.mpChatAJogs = ChatLine("mpChatAJogs", false);
    }

    static GameObject ChatLine(string name, bool nick)
    {
        GameObject line = Engine.Prefab(UI(name, null, 0f, 0f));
        if (nick)
            UI(S(1924), line, 0f, 0f, typeof(Text));
        UI(S(1939), line, 0f, 0f, typeof(Text));
        return line;
    }
}
