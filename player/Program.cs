// The host's part: loads a scene and lets a person drive it from standard input, one command a line,
// printing what each did. See README.md for the commands.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Takes an optional "--time-server PORT" pair, then the scene, then reads commands until quit
    /// or end of input. It returns 1 only when LoadScene throws ArgumentException, and 0 otherwise.
    /// </summary>
    static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        // Scenes are registered before any lookup or load below.
        GameScenes.Register();
        if (args.Length >= 2 && args[0] == "--time-server")
        {
            // The printed port is whatever TimeServer.Start returns for the number given in
            // args[1].
            Console.WriteLine("time server on 127.0.0.1:" + TimeServer.Start(int.Parse(args[1])));
            // Dropping the two used items puts the scene back at args[0]: "--time-server 9000 Xi1"
            // leaves just "Xi1".
            args = args[2..];
        }
        // With no argument, scene "0" is used. A number is taken as the index directly and
        // anything else is looked up by name, so "2" gives index 2 and "Shooter" gives
        // Engine.SceneIndex("Shooter").
        string scene = args.Length > 0 ? args[0] : "0";
        int index = int.TryParse(scene, out int i) ? i : Engine.SceneIndex(scene);
        Engine.Reset();
        try { Engine.LoadScene(index); }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message);
            return 1;
        }
        // One step runs after loading, before the first command is read.
        Engine.Step();
        Console.WriteLine($"loaded scene {index} ({Engine.LoadedSceneName}); type a command (wait, click, press, move, release, type, key, show, quit)");

        string line;
        // The loop ends at end of input or once Engine.QuitRequested is true, which is checked
        // before each read.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines beginning with # are skipped silently; every other line is
            // echoed after "> " so each result follows its command.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // A command that throws, such as one with a bad number or an unknown key name, prints
            // "error: " and its message, and the next line is read.
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        // When input ends without QuitRequested set, the quit command still runs, just as a typed
        // quit would.
        if (!Engine.QuitRequested) Run("quit");
        return 0;
    }

    static void Run(string line)
    {
        // The split keeps at most two pieces, so everything after the first space is one argument:
        // "type Canvas/Name Big Fish" gives the command type and the argument "Canvas/Name Big
        // Fish". The line is trimmed and never empty here, so parts[0] always exists.
        string[] parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "wait":
                // The invariant culture makes "1.5" mean one and a half seconds under any locale.
                Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                Console.WriteLine($"waited {arg} s (game time {Time.time:F1} s)");
                break;
            case "click":
                // click reports one of three outcomes: no object at the path, a click made, or
                // Engine.Click returning false.
                Transform button = Engine.FindPath(arg);
                if (button == null) Console.WriteLine("no object " + arg);
                else if (Engine.Click(button)) Console.WriteLine("clicked " + arg);
                else Console.WriteLine(arg + " is not an active, interactable button");
                break;
            case "press":
            case "move":
                // Point prints its own "no object" line, so a failed lookup just ends the command.
                if (!Point(arg, out Vector3 point, out GameObject ui)) break;
                // Only press passes on the UI object under the point; move passes only the point.
                if (parts[0] == "press") Input.PointerDown(point, ui);
                else Input.PointerMove(point);
                Engine.Step();
                Console.WriteLine($"{parts[0]} at ({point.x:F0}, {point.y:F0}){(ui != null ? " over UI " + ui.name : "")}");
                break;
            case "release":
                Input.PointerUp();
                Engine.Step();
                Console.WriteLine("released");
                break;
            case "type":
                // The text is split off once, so the first word is the path and the rest, spaces
                // included, is the text; with no text the field is set to "".
                string[] field = arg.Split(' ', 2);
                string typed = field.Length > 1 ? field[1] : "";
                Engine.FindPath(field[0]).GetComponent<InputField>().text = typed;
                Console.WriteLine($"typed \"{typed}\" into {field[0]}");
                break;
            case "key":
                // Key names match KeyCode members ignoring case, so "space" gives KeyCode.Space.
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                Engine.Step();
                Console.WriteLine("pressed key " + arg);
                break;
            case "show":
                Transform t = Engine.FindPath(arg);
                if (t == null) Console.WriteLine("no object " + arg);
                else Show(t, 0);
                break;
            case "quit":
                Engine.Quit();
                Console.WriteLine("quit; saved");
                break;
            default:
                Console.WriteLine("unknown command " + parts[0]);
                break;
        }
    }

    // "X Y" is a screen point; anything else is a path whose object's screen point is taken.
    static bool Point(string arg, out Vector3 point, out GameObject ui)
    {
        // ui stays null for raw coordinates and for failed lookups.
        ui = null;
        string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Only exactly two tokens that both parse as invariant floats count as a point: "120 45.5"
        // gives (120, 45.5, 0), while "120" or "120 x" falls through to the path lookup.
        if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
            && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
        {
            point = new Vector3(x, y, 0);
            return true;
        }
        Transform t = Engine.FindPath(arg);
        // point needs a value before the false return.
        point = Vector3.zero;
        if (t == null)
        {
            Console.WriteLine("no object " + arg);
            return false;
        }
        point = Engine.ScreenPoint(t);
        // ui is set only when Engine.IsUI reports the object as UI, so that press can pass it on.
        if (Engine.IsUI(t)) ui = t.gameObject;
        return true;
    }

    /// <summary>
    /// Prints one line per object, indented two spaces per depth, then recurses through its
    /// children in order, inactive ones included, so the whole subtree shows depth-first.
    /// </summary>
    static void Show(Transform t, int depth)
    {
        var sb = new StringBuilder(new string(' ', depth * 2) + t.name);
        if (!t.gameObject.activeSelf) sb.Append(" [inactive]");
        if (t.GetComponent<Text>() is Text text) sb.Append($" text=\"{text.text}\"");
        if (t.GetComponent<TextMesh>() is TextMesh mesh) sb.Append($" text=\"{mesh.text}\"");
        if (t.GetComponent<Image>() is Image image)
        {
            // A fill is shown only when it is below 1, and a sprite only when one is set.
            if (image.fillAmount < 1) sb.Append($" fill={image.fillAmount:F2}");
            if (image.sprite != null) sb.Append($" sprite={image.sprite.name}");
        }
        if (t.GetComponent<Toggle>() is Toggle toggle) sb.Append(toggle.isOn ? " [on]" : " [off]");
        if (t.GetComponent<Animator>() is Animator anim && anim.LastTrigger != null) sb.Append(" animator=" + anim.LastTrigger);
        if (t.GetComponent<ParticleSystem>() is ParticleSystem ps && ps.isPlaying) sb.Append(" [playing]");
        if (t.GetComponent<AudioSource>() is AudioSource a && a.isPlaying) sb.Append($" [sound {a.clip.name}{(a.mute ? ", muted" : "")}]");
        if (t.GetComponent<Button>() is Button b && !b.interactable) sb.Append(" [not interactable]");
        Vector3 p = t.position, s = t.localScale;
        sb.Append($" ({p.x:F1}, {p.y:F1}, {p.z:F1})");
        // Scale is printed only when it differs from (1, 1, 1).
        if (s != Vector3.one) sb.Append($" scale ({s.x:F2}, {s.y:F2}, {s.z:F2})");
        Console.WriteLine(sb.ToString());
        foreach (Transform child in t.Cast<Transform>()) Show(child, depth + 1);
    }
}
