// The start: does the engine host's part. It sets the player settings, registers the two scenes,
// loads the first one and then reads commands, one a line, from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameHost
{
    readonly TextWriter output;

    public GameHost(TextWriter output) { this.output = output; }

    /// <summary>Starts the game as the phone does: player settings, the first scene, then focus.</summary>
    public void Boot(string dataPath)
    {
        Directory.CreateDirectory(dataPath);
        EngineHost.DataPath = dataPath;
        Application.productName = "Fill Water";
        Application.identifier = "com.example.fillwater";
        Application.version = "1.0";
        Application.platform = RuntimePlatform.Android;
        Scenes.Register();
        SceneManager.LoadScene(Scenes.Loading);
        EngineHost.Frame();
        EngineHost.Focus(true);
    }

    /// <summary>Runs one command; false once the game has ended.</summary>
    public bool Execute(string line)
    {
        // Splits on runs of spaces, so extra spacing is ignored. A blank line does nothing and
        // keeps the session going.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string rest = string.Join(" ", words.Skip(1));
        int n = 1;
        // A trailing number is read as a 1-based index only when the line has at least three
        // words. So "click Retry 2" gives rest "Retry" and n 2, while "wait 2" keeps rest "2". A
        // name whose last word is a number, such as "Star 1", therefore needs an explicit index
        // after it.
        if (words.Length > 2 && int.TryParse(words[^1], out var k)) { n = k; rest = string.Join(" ", words.Skip(1).Take(words.Length - 2)); }
        switch (words[0])
        {
            // Parsed with the invariant culture, so "0.5" means half a second whatever the
            // machine's locale.
            case "wait": EngineHost.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
            case "click": EngineHost.Dispatch(() => Pointer(rest, n, EventTriggerType.PointerDown, EventTriggerType.PointerUp, EventTriggerType.PointerClick)); break;
            case "press": EngineHost.Dispatch(() => Pointer(rest, n, EventTriggerType.PointerDown)); break;
            case "release": EngineHost.Dispatch(() => Pointer(rest, n, EventTriggerType.PointerUp)); break;
            case "focus": EngineHost.Focus(rest == "on"); break;
            case "screen": Screen(); break;
            case "quit": return false;
            default: output.WriteLine("unknown command: " + words[0]); break;
        }
        // Commands other than quit also end the session once the game has set
        // Application.isQuitting.
        return !Application.isQuitting;
    }

    void Pointer(string name, int n, params EventTriggerType[] events)
    {
        // Picks the n-th active object with exactly this name, in the order ActiveObjects yields
        // them. Skip with a count of zero or less skips nothing, so an n below 1 acts as 1.
        var go = EngineHost.ActiveObjects().Where(g => g.name == name).Skip(n - 1).FirstOrDefault();
        if (go == null) { output.WriteLine("no active object named " + name); return; }
        // The screen point comes from Camera.main, which both scenes set by tagging a camera
        // MainCamera.
        var at = RectTransformUtility.WorldToScreenPoint(Camera.main, go.transform.position);
        var data = new PointerEventData { position = at };
        foreach (var e in events)
        {
            // Raw input is fed only for press and release, which pass a single event. A click
            // fires the triggers and the button without touching Input.
            if (e == EventTriggerType.PointerDown && events.Length == 1) Input.Press(at);
            if (e == EventTriggerType.PointerUp && events.Length == 1) Input.Release();
            foreach (var trigger in go.GetComponents<EventTrigger>()) trigger.Fire(e, data);
        }
        var button = go.GetComponent<Button>();
        // onClick runs only for click, after every trigger has fired, and only when the Button is
        // enabled and interactable.
        if (events.Contains(EventTriggerType.PointerClick) && button != null && button.enabled && button.interactable) button.onClick.Invoke();
    }

    void Screen()
    {
        var lines = new List<string>();
        foreach (var go in EngineHost.ActiveObjects())
        {
            // Objects under a disabled Canvas or a panel in its Hide state are left out of the
            // listing.
            if (Hidden(go.transform)) continue;
            var what = new List<string>();
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is Text t && t.enabled && !string.IsNullOrEmpty(t.text)) what.Add("\"" + t.text.Replace("\n", "\\n") + "\"");
                else if (c is Image i && i.enabled && i.sprite != null) what.Add("[" + i.sprite.name + "]");
                else if (c is SpriteRenderer s && s.enabled && s.sprite != null) what.Add("[" + s.sprite.name + "]");
                else if (c is Animator a && a.CurrentState != null) what.Add("<" + a.CurrentState + ">");
                else if (c is Button b && b.enabled && b.interactable) what.Add("(button)");
            }
            if (what.Count > 0) lines.Add(EngineHost.PathOf(go) + " " + string.Join(" ", what));
        }
        // Runs of identical consecutive lines print once with a count, so three equal star lines
        // in a row become one line ending " x3".
        for (int i = 0; i < lines.Count;)
        {
            int j = i;
            while (j < lines.Count && lines[j] == lines[i]) j++;
            output.WriteLine(lines[i] + (j - i > 1 ? " x" + (j - i) : ""));
            i = j;
        }
        output.WriteLine("--");
    }

    static bool Hidden(Transform t)
    {
        // Walks from the object up through every ancestor. Since && binds tighter than ||, either
        // condition at any level hides the object.
        for (; t != null; t = t.parent)
            if (t.GetComponent<Canvas>() is Canvas c && !c.enabled || t.GetComponent<Animator>()?.CurrentState == "Hide") return true;
        return false;
    }

    public static void Main()
    {
        var host = new GameHost(Console.Out);
        // GAME_DATA sets the data folder. Without it the folder is GameData under the working
        // directory, which Boot creates if missing.
        host.Boot(Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "GameData"));
        string line;
        // Stops at end of input or when Execute returns false.
        while ((line = Console.ReadLine()) != null && host.Execute(line)) { }
    }
}
