using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>The main scene as the player program starts it: registered, loaded, its first frame run.</summary>
static class MainGame
{
    public static void Start()
    {
        GameScenes.Register();
        Engine.LoadScene(0);
        Engine.Step();
    }

    /// <summary>Quits (saving) and starts the game again on the same save folder, after changing the save if asked.</summary>
    public static void Restart(Action changeSave = null)
    {
        Engine.Quit();
        changeSave?.Invoke();
        PlayerPrefs.Save();
        Engine.Reset();
        Start();
    }

    /// <summary>A finger drag from the screen centre by (dx, dy) pixels, held for that long, then released.</summary>
    public static void Drag(float dx, float dy, float seconds)
    {
        var from = new Vector3(375, 400, 0);
        Input.PointerDown(from);
        Engine.Step();
        Input.PointerMove(from + new Vector3(dx, dy, 0));
        Engine.Run(seconds);
        Input.PointerUp();
        Engine.Step();
    }

    /// <summary>The arena as 物种入侵 opens it: RuqinManager.EnterRuqin and its 2.25 s camera move.</summary>
    public static void EnterArena()
    {
        RuqinManager.Instance.EnterRuqin();
        Engine.Run(2.5f);
    }

    /// <summary>A finger held still on one screen point, then moved to another and released.</summary>
    public static void DragScreen(Vector3 from, Vector3 to)
    {
        Input.PointerDown(from);
        Engine.Run(0.2f);
        Input.PointerMove(to);
        Engine.Run(0.2f);
        Input.PointerUp();
        Engine.Step();
    }

    /// <summary>A finger pressed on one object and released on another, each where the camera sees it.</summary>
    public static void DragObject(string from, string to) =>
        DragScreen(Engine.ScreenPoint(Engine.FindPath(from)), Engine.ScreenPoint(Engine.FindPath(to)));

    /// <summary>Whether a tip with that text floats on the canvas.</summary>
    public static bool Tip(string text) =>
        Engine.FindPath("Canvas").GetComponentsInChildren<UnityEngine.UI.Text>().Any(t => t.text == text);

    /// <summary>Runs frames until the object at path is shown, for at most that many seconds.</summary>
    public static void RunUntilActive(string path, float seconds)
    {
        for (float t = 0; t < seconds && !Active(path); t += Engine.FrameTime) Engine.Step();
    }

    /// <summary>Runs that much game time thirty times faster than play (a second a frame).</summary>
    public static void FastForward(float seconds)
    {
        Time.timeScale = 30;
        Engine.Run(seconds / 30);
        Time.timeScale = 1;
    }

    /// <summary>What the game printed (its logs and analytics events) while the action ran.</summary>
    public static string Printed(Action action)
    {
        TextWriter was = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try { action(); }
        finally { Console.SetOut(was); }
        return printed.ToString();
    }

    /// <summary>Presses the button at path; it must be active and interactable.</summary>
    public static void Click(string path) => Xunit.Assert.True(Engine.Click(Engine.FindPath(path)), path);

    public static string Text(string path) => Engine.FindPath(path).GetComponent<UnityEngine.UI.Text>().text;

    public static bool Active(string path) => Engine.FindPath(path).gameObject.activeInHierarchy;
}
