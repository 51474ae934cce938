using System;
using System.IO;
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

    /// <summary>Quits (saving) and starts the game again on the same save folder.</summary>
    public static void Restart()
    {
        Engine.Quit();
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

    public static string Text(string path) => Engine.FindPath(path).GetComponent<UnityEngine.UI.Text>().text;

    public static bool Active(string path) => Engine.FindPath(path).gameObject.activeInHierarchy;
}
