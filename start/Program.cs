// The start: plays the Unity player's part for Merge Plus. It builds scene 0 (LogoCtrl, with the values
// its Inspector would hold) and scene 1 (GameLogic), runs frames at a fixed step and takes typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Console host that builds the two scenes, drives frames through Player, and turns typed commands
/// into clicks, drags, pauses and screen dumps.
/// </summary>
public static class GameStart
{
    public const string Help = "commands: run <seconds> | click <path> | drag <path> <x> <y> | background | foreground | screen [path prefix] | help | quit";

    public static int Main(string[] args)
    {
        string prefs = "mergeplus.prefs.json", mail = null, server = null;
        // Arguments come in flag and value pairs; unknown flags and a trailing flag without a
        // value are ignored.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--prefs") prefs = args[i + 1];
            else if (args[i] == "--mail") mail = args[i + 1];
            else if (args[i] == "--server") server = args[i + 1];
        }
        MailServer mailServer = null;
        // Without --server, a local MailServer is started from the --mail argument, or with no
        // mails, and its URL is used as the server.
        if (server == null)
        {
            mailServer = mail != null ? new MailServer(mail, 0) : new MailServer(new Mail[0], 0);
            mailServer.Start();
            server = mailServer.Url;
        }
        realTime = true;
        Start(prefs, server);
        Console.WriteLine(Help);
        string line;
        // Commands are read until the input ends or quit is typed.
        while ((line = Console.ReadLine()) != null && Command(line, Console.Out)) { }
        // Only a server started here is disposed.
        mailServer?.Dispose();
        return 0;
    }

    /// <summary>Frames keep pace with the clock (as the player does) when typed at; tests run them at once.</summary>
    public static bool realTime;

    public static void Run(float seconds)
    {
        // Runs whole frames of Player.frameStep, and a partial step still runs a frame: 1 second
        // at a 0.3 step runs 4 frames.
        for (float t = 0; t < seconds; t += Player.frameStep)
        {
            Player.Frame();
            // In real time, each frame sleeps for its step length, truncated to whole
            // milliseconds.
            if (realTime) System.Threading.Thread.Sleep((int)(Player.frameStep * 1000));
        }
    }

    /// <summary>Loads scene 0 and runs until the logo has given way to scene 1.</summary>
    public static void Start(string prefsPath, string serverUrl)
    {
        Player.prefsPath = prefsPath;
        GameStaticData.ServerUrl = serverUrl;
        // Registered so that Player can build scenes by index.
        Player.sceneLoader = BuildScene;
        BuildScene(0);
        Run(2f);
    }

    public static void BuildScene(int index)
    {
        if (index == 0)
        {
            GameObject logo = new GameObject("Logo");
            new GameObject("Background").transform.SetParent(logo.transform);
            // A hidden child, also named Logo, sits beside Background; both get an Image before
            // LogoCtrl is added.
            GameObject template = new GameObject("Logo");
            template.transform.SetParent(logo.transform);
            template.SetActive(false);
            foreach (Transform t in new[] { logo.transform.Find("Background"), template.transform })
            {
                t.gameObject.AddComponent<Image>();
            }
            LogoCtrl ctrl = logo.AddComponent<LogoCtrl>();
            ctrl.logoDatas = new List<LogoData> { new LogoData() };
            ctrl.logoAnimationData = new LogoAnimationData { animationTimes = 1f, isUseScale = true, startScale = Vector3.one * 0.8f };
        }
        else if (index == 1)
        {
            new GameObject("GameLogic").AddComponent<GameLogic>();
        }
    }

    /// <summary>Runs one typed command; false on quit.</summary>
    public static bool Command(string line, TextWriter output)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        int pathEnd = words[0] == "drag" ? words.Length - 2 : words.Length; // a path may hold spaces ("Scroll View")
        // Words between the command and any trailing coordinates are joined back into one path:
        // "drag A B C 1 2" becomes drag, "A B C", 1, 2.
        if (pathEnd > 2) words = new[] { words[0], string.Join(" ", words[1..pathEnd]) }.Concat(words[pathEnd..]).ToArray();
        switch (words[0])
        {
            case "quit":
                return false;
            case "run":
                float seconds = 1f;
                // A bare run means one second; a value that does not parse prints the help.
                if (words.Length > 1 && !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) goto default;
                Run(seconds);
                break;
            case "click":
            case "drag":
                float x = 0f, y = 0f;
                // A drag needs a path and two numbers in invariant culture; otherwise the help is
                // printed.
                if (words[0] == "drag" && (words.Length < 4 || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    || !float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out y))) goto default;
                GameObject go = words.Length > 1 ? Lookup(words[1]) : null;
                if (go == null)
                {
                    output.WriteLine("no active object " + (words.Length > 1 ? words[1] : ""));
                    break;
                }
                if (words[0] == "click") Player.Click(go);
                else Player.Drag(go, new Vector2(x, y));
                // Each click or drag is followed by a second of frames, so its effects play out.
                Run(1f);
                break;
            case "background":
                Player.Pause(true);
                Run(0.5f);
                break;
            case "foreground":
                Player.Pause(false);
                Run(0.5f);
                break;
            case "screen":
                output.Write(Screen(words.Length > 1 ? words[1] : ""));
                break;
            default:
                output.WriteLine(Help);
                break;
        }
        return true;
    }

    /// <summary>The active object at a path such as UIRoot/UIGameStart/Anchors_Down/Button_Start; name[i] is the i-th
    /// child of that name (nothing is made by looking).</summary>
    public static GameObject Lookup(string path)
    {
        string[] names = path.Split('/');
        // Among active roots with the first name, the last one in Player.Roots wins.
        Transform cur = Player.Roots().Where(r => r.name == names[0] && r.activeInHierarchy).Select(r => r.transform).LastOrDefault();
        for (int i = 1; i < names.Length && cur != null; i++)
        {
            Transform next = null;
            for (int c = 0; c < cur.childCount; c++)
            {
                Transform child = cur.GetChild(c);
                // A child matches by its indexed label, such as Item[1], even when inactive, or by
                // plain name only when active; the last match wins.
                if (Label(child) == names[i] || (child.name == names[i] && child.gameObject.activeSelf)) next = child;
            }
            // An inactive match ends the walk with no result.
            cur = next != null && next.gameObject.activeSelf ? next : null;
        }
        return cur != null ? cur.gameObject : null;
    }

    /// <summary>A child's name, with [i] when siblings share it.</summary>
    private static string Label(Transform t)
    {
        if (t.parent == null) return t.name;
        int index = 0, count = 0;
        for (int c = 0; c < t.parent.childCount; c++)
        {
            Transform sibling = t.parent.GetChild(c);
            if (sibling.name != t.name) continue;
            if (sibling == t) index = count;
            count++;
        }
        // Only duplicated names get an index, counted among same-named siblings: the second of
        // three Item children is Item[1].
        return count > 1 ? t.name + "[" + index + "]" : t.name;
    }

    /// <summary>Every active object: path, screen position, text, sprite, button.</summary>
    public static string Screen(string prefix)
    {
        StringBuilder sb = new StringBuilder();
        foreach (GameObject root in Player.Roots())
        {
            if (root.activeSelf) Describe(root.transform, root.name, prefix, sb);
        }
        return sb.ToString();
    }

    private static void Describe(Transform t, string path, string prefix, StringBuilder sb)
    {
        // A branch is descended while its path lies under the prefix or still leads toward it, but
        // it is printed only once the path starts with the prefix.
        if (path.StartsWith(prefix, StringComparison.Ordinal) || prefix.StartsWith(path, StringComparison.Ordinal))
        {
            if (path.StartsWith(prefix, StringComparison.Ordinal))
            {
                Vector2 pos = Player.ScreenPosition(t);
                sb.Append(path).Append(" @").Append((int)pos.x).Append(',').Append((int)pos.y);
                Text text = t.gameObject.GetComponents<Text>().FirstOrDefault();
                // Line breaks are escaped, so each object stays on one output line.
                if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" text=\"").Append(text.text.Replace("\n", "\\n")).Append('"');
                Image image = t.gameObject.GetComponents<Image>().FirstOrDefault();
                if (image != null && image.sprite != null) sb.Append(" sprite=").Append(image.sprite.name);
                Button button = t.gameObject.GetComponents<Button>().FirstOrDefault();
                if (button != null) sb.Append(button.enabled ? " [button]" : " [button off]");
                sb.AppendLine();
            }
            for (int c = 0; c < t.childCount; c++)
            {
                Transform child = t.GetChild(c);
                // Only active children are walked, so everything under an inactive object is left
                // out.
                if (child.gameObject.activeSelf) Describe(child, path + "/" + Label(child), prefix, sb);
            }
        }
    }
}
