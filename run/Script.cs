// The input script: wait, tap, key, swipe, click, type and show, one command a line.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Script
{
    /// <summary>
    /// Reads commands until the reader runs out or Engine.QuitRequested turns true; blank lines and
    /// lines starting with # are skipped, and every other line is echoed with a "&gt; " prefix
    /// before it runs.
    /// </summary>
    public static void Play(TextReader input)
    {
        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // The line is split once at the first run of spaces, so parts[0] is the command and
            // the rest, trimmed, is its argument, or an empty string when there is none.
            string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "wait":
                    // Seconds become a count of steps at 60 per second, rounded, so "wait 0.5"
                    // runs 30 steps. Parsing uses the invariant culture so a dot is the decimal
                    // mark everywhere, and a quit request ends the wait early.
                    int frames = (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) * 60);
                    for (int i = 0; i < frames && !Engine.QuitRequested; i++) Engine.Step();
                    break;
                case "tap": Tap(arg); break;
                case "key":
                    // The key name must match a KeyCode member exactly; an unknown name makes
                    // Enum.Parse throw.
                    Engine.PressKey(Enum.Parse<KeyCode>(arg));
                    Engine.Step();
                    break;
                case "swipe": Swipe(arg); break;
                case "click":
                    string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    // Expects x then y after the command; the press and the release at that point
                    // each take one step.
                    Vector3 pos = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
                    Mouse(pos, true);
                    Mouse(pos, false);
                    break;
                case "type": TypeText(arg); break;
                case "show": Show(arg); break;
                default: Console.WriteLine("unknown command: " + parts[0]); break;
            }
        }
    }

    /// <summary>
    /// Each check prints its own reason and returns without stepping, in this order: missing
    /// object, no Button, inactive, no active event system, not interactable or disabled. Only when
    /// all pass is the button selected and its onClick invoked; an exception from a listener goes
    /// to Engine.Report instead of stopping the script, and one step follows.
    /// </summary>
    static void Tap(string path)
    {
        GameObject go = Engine.Find(path);
        if (go == null) { Console.WriteLine("tap: not found " + path); return; }
        Button btn = go.GetComponent<Button>();
        if (btn == null) { Console.WriteLine("tap: no button at " + path); return; }
        if (!go.activeInHierarchy) { Console.WriteLine("tap: inactive " + path); return; }
        if (EventSystem.current == null || !EventSystem.current.isActiveAndEnabled) { Console.WriteLine("tap: UI events off"); return; }
        if (!btn.interactable || !btn.enabled) { Console.WriteLine("tap: not interactable " + path); return; }
        EventSystem.current.SetSelectedGameObject(go);
        try { btn.onClick.Invoke(); }
        catch (Exception e) { Engine.Report(e); }
        Engine.Step();
    }

    static void Swipe(string dir)
    {
        // Starts at the screen centre and drags 200 pixels; "up", "down" and "left" pick their
        // direction and any other word swipes right. Press, move while held and release each take
        // one step.
        Vector3 from = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Vector3 move = dir == "up" ? new Vector3(0, 200, 0) : dir == "down" ? new Vector3(0, -200, 0)
            : dir == "left" ? new Vector3(-200, 0, 0) : new Vector3(200, 0, 0);
        Mouse(from, true);
        Mouse(from + move, true);
        Mouse(from + move, false);
    }

    static void Mouse(Vector3 pos, bool down)
    {
        Engine.SetMouse(pos, down);
        Engine.Step();
    }

    static void TypeText(string arg)
    {
        // The first word is the object path, so a path cannot hold spaces; everything after it,
        // spaces included, becomes the text, and with no text the field is emptied.
        string[] parts = arg.Split(' ', 2);
        GameObject go = Engine.Find(parts[0]);
        InputField field = go == null ? null : go.GetComponent<InputField>();
        if (field == null) { Console.WriteLine("type: no input field at " + parts[0]); return; }
        // The text property is set directly, then one step runs.
        field.text = parts.Length > 1 ? parts[1] : "";
        Engine.Step();
    }

    static void Show(string path)
    {
        GameObject go = Engine.Find(path);
        if (go == null) { Console.WriteLine("show: not found " + path); return; }
        if (!go.activeInHierarchy) { Console.WriteLine("show: inactive " + path); return; }
        // The printed tree starts from the object's own name, not from the full path that was
        // given.
        Show(go.transform, go.name, "");
    }

    /// <summary>
    /// Prints one line per object, indented two spaces per level, then recurses only into children
    /// whose own active flag is set.
    /// </summary>
    static void Show(Transform t, string path, string indent)
    {
        string line = indent + path;
        Text text = t.GetComponent<Text>();
        // Newlines are printed as \n so each object stays on a single line.
        if (text != null) line += " \"" + text.text.Replace("\n", "\\n") + "\"";
        Image image = t.GetComponent<Image>();
        // Fill is shown only when it is not exactly 1, with up to three decimals, so 0.5 prints
        // fill=0.5.
        if (image != null && image.fillAmount != 1) line += " fill=" + image.fillAmount.ToString("0.###", CultureInfo.InvariantCulture);
        Console.WriteLine(line);
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) Show(child, path + "/" + child.name, indent + "  ");
    }
}
