using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the start program does, in this process: a fresh save file per host, the mail server
/// stand-in on 127.0.0.1, and the game's statics cleared between launches.
/// </summary>
public sealed class GameHost : IDisposable
{
    /// <summary>
    /// Filled through Player.log on each launch. The mail server writes to MailLog instead.
    /// </summary>
    public readonly List<string> Log = new List<string>();
    /// <summary>The mail server's lines: it answers on its own thread, so they are kept apart from Log.</summary>
    public readonly System.Collections.Concurrent.ConcurrentQueue<string> MailLog = new System.Collections.Concurrent.ConcurrentQueue<string>();
    /// <summary>
    /// A new GUID per host keeps saves apart, and Dispose deletes the file.
    /// </summary>
    public readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "mergeplus-test-" + Guid.NewGuid().ToString("N") + ".json");
    public readonly MailServer Mail;

    public GameHost(params Mail[] mail)
    {
        // a phone set to a language that writes 3,99: what the game sends and saves must not change with it
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
        Mail = new MailServer(mail, 0) { Log = MailLog.Enqueue };
        Mail.Start();
    }

    /// <summary>A launch on this host's save; pass serverUrl to point the game elsewhere (e.g. a closed port).</summary>
    public GameHost Launch(string serverUrl = null)
    {
        Player.Reset();
        // The game keeps its singletons in statics. Clearing them makes a relaunch build new ones
        // instead of reusing the last launch's.
        ResetStatics();
        Player.log = line => Log.Add(line);
        GameStart.Start(PrefsPath, serverUrl ?? Mail.Url);
        return this;
    }

    /// <summary>A launch on a save that has done the tutorial (a first launch, GameCourse 1, then a new launch).</summary>
    public GameHost LaunchPlayed(Action<GamePlayerPrefsManager> setup = null)
    {
        Launch();
        // Prefs is the first launch's save. The second launch reads GameCourse 1 and skips the
        // tutorial.
        Prefs.SaveData("GameCourse", 1);
        setup?.Invoke(Prefs);
        return Launch();
    }

    public static GamePlayerPrefsManager Prefs => Singleton<GamePlayerPrefsManager>.Instance;
    public static GameManager Game => Singletion<GameManager>.Instance;
    public static T Page<T>() where T : BaseUIPage => UIManager.Instance.GetPage<T>();
    public static bool Shown<T>() where T : BaseUIPage => Page<T>() != null && Page<T>().isShow;

    /// <summary>
    /// Active and Find both rest on Lookup, and a null from it counts as not there.
    /// </summary>
    public static bool Active(string path) => GameStart.Lookup(path) != null;

    /// <summary>The board's numbers, column by column.</summary>
    public static int[] Board() => Game.mergeItemCtrls.SelectMany(c => c.Select(m => m.Number)).ToArray();

    /// <summary>A board whose tile (c,l) holds 10+5c+l (no two equal) unless set.</summary>
    public static List<List<int>> DistinctBoard(params (int c, int l, int n)[] set)
    {
        // Example: (2,3) holds 10 + 10 + 3 = 23. The board spans 10 to 34 with no repeats.
        List<List<int>> board = Enumerable.Range(0, 5).Select(c => Enumerable.Range(0, 5).Select(l => 10 + 5 * c + l).ToList()).ToList();
        foreach (var t in set) board[t.c][t.l] = t.n;
        return board;
    }

    /// <summary>A saved normal game to resume: DistinctBoard(set) and the given cards.</summary>
    public static Action<GamePlayerPrefsManager> SavedGame(int[] cards, params (int c, int l, int n)[] set) => p =>
    {
        p.SaveData("HaveGame", 1);
        p.SaveData("GameMaxNumber", 5);
        p.SaveData("GameScore", 0);
        p.SaveMergeNumberInfo(DistinctBoard(set));
        p.SaveCardNumberInfo(cards.ToList());
    };

    public void Run(float seconds) => Player.Run(seconds);

    /// <summary>Frames, with the clock running, until the condition holds (for answers over HTTP).</summary>
    public bool RunUntil(Func<bool> done, int timeoutMs = 5000)
    {
        // Real time, not frames: HTTP answers come on other threads, and the 5 ms sleep gives them
        // room. A timeout returns false so the caller asserts.
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done())
        {
            if (clock.ElapsedMilliseconds > timeoutMs) return false;
            Player.Frame();
            System.Threading.Thread.Sleep(5);
        }
        return true;
    }

    public GameObject Find(string path)
    {
        GameObject go = GameStart.Lookup(path);
        Assert.True(go != null, "no active object " + path);
        return go;
    }

    public void Click(string path)
    {
        Assert.True(Player.Click(Find(path)), "not clickable: " + path);
        // One second after each click lets pages open or close.
        Run(1f);
    }

    /// <summary>Drags the front card of the game onto the tile at column, line and lets go there.</summary>
    public void DropCard(int column, int line, float settle = 3f)
    {
        Player.Drag(Game.cardCtrls[0].gameobject, Player.ScreenPosition(Game.mergeItemCtrls[column][line].transform));
        Run(settle);
    }

    /// <summary>A launch on a played save, then Play on the start page: a normal game with its board and cards.</summary>
    public GameHost PlayNormal(Action<GamePlayerPrefsManager> setup = null)
    {
        LaunchPlayed(setup);
        // Both pages open over the start page on launch and would cover the Start button.
        UIManager.Instance.ClosePage<UIGameChallenge>();
        UIManager.Instance.ClosePage<UIGameDailyReward>();
        Click("UIRoot/UIGameStart/Anchors_Down/Button_Start");
        Run(3f);
        return this;
    }

    public string Text(string path) => Find(path).GetComponent<Text>().text;

    public static void ResetStatics()
    {
        // Tests run one at a time because these statics, and the culture set in the constructor,
        // are shared by the whole process.
        foreach (Type t in new[] { typeof(Singletion<GameManager>), typeof(Singletion<GameEntityManager>), typeof(Singletion<TimeReckonManager>), typeof(GameStateManager) })
        {
            t.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        typeof(DynamicUISpriteManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // isStart is an int, so it is set to 0 and not to false.
        typeof(GameLogic).GetField("isStart", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        GameLogic.fromType = FromType.None;
        foreach (FieldInfo f in typeof(GameData).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            // Lists become new empty lists, other value types their default, anything else null.
            f.SetValue(null, f.FieldType == typeof(List<int>) ? new List<int>() : f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        }
    }

    public void Dispose()
    {
        Player.Reset();
        Mail.Dispose();
        File.Delete(PrefsPath);
    }
}
