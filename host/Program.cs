// The start of the game on this machine: builds a scene, runs frames and reads one command a line
// from standard input (see README.md) until the end of input, "quit" or the game quits.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Seconds a tap holds its touch down before the release; shake holds its first acceleration
    /// for the same time.
    /// </summary>
    const float HoldTime = 0.1f;
    /// <summary>
    /// Seconds run after most input commands, so that the scripts can react before the next line is
    /// read.
    /// </summary>
    const float SettleTime = 0.3f;

    public static int Main(string[] args)
    {
        // Invariant culture, so that the float parsing in the commands expects a dot as the
        // decimal separator on any machine.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        // The first argument, if given, names the scene to load; with none, the title scene is
        // loaded.
        Run(Console.In, Console.Out, args.Length > 0 ? args[0] : Scenes.Title);
        return 0;
    }

    public static void Run(TextReader input, TextWriter output, string scene)
    {
        Engine.Output = output;
        Engine.Reset();
        Engine.SceneBuilder = Scenes.Build;
        Engine.LoadScene(scene);
        string line;
        // The quit flag is checked before each read, so a quit from the game ends the loop without
        // consuming further input.
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            // Text after '#' is a comment: "tap botao # start" becomes "tap botao", and a line of
            // only a comment is skipped.
            line = line.Split('#')[0].Trim();
            if (line.Length == 0)
                continue;
            // At most three words, so the third keeps its inner spaces: "type campo hello world"
            // gives words[2] = "hello world".
            string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words[0] == "quit")
                break;
            try
            {
                // A missing word, an unparsable number, an unknown object name or an unknown touch
                // phase is reported for that line and the loop goes on; any other exception ends
                // the run.
                Command(words, output);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                output.WriteLine("bad command: " + line + " (" + e.Message + ")");
            }
        }
        // Printed only when the game asked to quit, not after the quit command or the end of
        // input.
        if (Engine.QuitRequested)
            output.WriteLine("quit");
    }

    static void Command(string[] words, TextWriter output)
    {
        switch (words[0])
        {
            case "wait":
                Engine.RunFor(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            // The object is looked up again for the release, so a rename or removal during the
            // hold fails at the release; a tap takes 0.4 s of game time in all.
            case "tap":
                Press(Find(words[1]));
                Engine.RunFor(HoldTime);
                Release(Find(words[1]));
                Engine.RunFor(SettleTime);
                break;
            case "press":
                Press(Find(words[1]));
                break;
            case "release":
                Release(Find(words[1]));
                break;
            case "type":
                InputField field = Find(words[1]).GetComponent<InputField>();
                // The text and the end-edit event are dispatched together, so the listener sees
                // the new text.
                Engine.Dispatch(() =>
                {
                    field.text = words[2];
                    field.onEndEdit.Invoke(words[2]);
                });
                Engine.RunFor(SettleTime);
                break;
            case "keyboard":
                TouchScreenKeyboard.Type(words.Length > 1 ? string.Join(" ", words.Skip(1)) : string.Empty);
                Engine.RunFor(SettleTime);
                break;
            case "page":
                Engine.Dispatch(() => Find(words[1]).GetComponent<WebViewObject>().Message(words[2]));
                Engine.RunFor(SettleTime);
                break;
            case "deeplink":
                Engine.SendMessage(Find(words[1]), "onDeeplink", words[2]);
                Engine.Frame();
                break;
            case "touch":
                // "touch x y phase": because of the three-word split, words[2] holds "y phase", so
                // "touch 100 200 began" sets (100, 200) with Began; the phase name is
                // case-insensitive.
                string[] xy = words[2].Split(' ');
                Input.SetTouch(0, new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(xy[0], CultureInfo.InvariantCulture)),
                    (TouchPhase)Enum.Parse(typeof(TouchPhase), xy[1], true));
                Engine.Frame();
                break;
            case "key":
                Input.PressKey(words[1]);
                Engine.Frame();
                Input.ReleaseKey(words[1]);
                Engine.Frame();
                Engine.RunFor(SettleTime);
                break;
            case "shake":
                // The acceleration goes from +1 on y to -1 on z, and stays at the second value
                // afterwards.
                Input.SetAcceleration(new Vector3(0f, 1f, 0f));
                Engine.RunFor(HoldTime);
                Input.SetAcceleration(new Vector3(0f, 0f, -1f));
                Engine.RunFor(SettleTime);
                break;
            case "pause":
                // Any word other than "on" resumes.
                Engine.Pause(words[1] == "on");
                break;
            case "show":
                // An optional object name limits the listing to texts under that object.
                foreach (string text in Scenes.Texts(words.Length > 1 ? words[1] : null))
                    output.WriteLine(text);
                break;
            case "scene":
                output.WriteLine(Engine.SceneName);
                break;
            default:
                output.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    // A touch that begins on the object, and the pointer-down of its UI handlers.
    static void Press(GameObject go)
    {
        Input.SetTouch(0, Target(go), TouchPhase.Began);
        foreach (IPointerDownHandler handler in go.GetComponents<IPointerDownHandler>())
            Engine.Dispatch(() => handler.OnPointerDown(new PointerEventData()));
        Engine.Frame();
    }

    // The touch ends on the object, and its Button or Toggle is clicked.
    static void Release(GameObject go)
    {
        Input.SetTouch(0, Target(go), TouchPhase.Ended);
        Button button = go.GetComponent<Button>();
        // A disabled or non-interactable Button still gets the ended touch, but no click.
        if (button != null && button.isActiveAndEnabled && button.interactable)
            Engine.Dispatch(button.onClick.Invoke);
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null && toggle.isActiveAndEnabled && toggle.interactable)
            Engine.Dispatch(() => toggle.isOn = !toggle.isOn);
        Engine.Frame();
    }

    static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        // An ArgumentException, so a misspelled name is reported as a bad command.
        if (go == null)
            throw new ArgumentException("no object " + name);
        return go;
    }

    // The centre of the object on screen.
    static Vector2 Target(GameObject go)
    {
        GUITexture texture = go.GetComponent<GUITexture>();
        if (texture != null)
            return texture.GetScreenRect().center;
        // Without a GUITexture, the position is read as viewport units: (0.5, 0.4) on an 800x600
        // screen gives (400, 240).
        Vector3 p = go.transform.position;
        return new Vector2(p.x * Screen.width, p.y * Screen.height);
    }
}
