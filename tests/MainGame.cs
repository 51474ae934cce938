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

    /// <summary>Quits (saving) and starts the game again on the same save folder, after changing the save if asked.</summary>
    public static void Restart(Action changeSave = null)
    {
        Engine.Quit();
        changeSave?.Invoke();
        PlayerPrefs.Save();
        Engine.Reset();
        Start();
    }

    /// <summary>From now on, what the game prints (events, logs) goes to the returned writer.</summary>
    public static StringWriter Listen()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        return output;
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

    public static string Text(string path) => Engine.FindPath(path).GetComponent<UnityEngine.UI.Text>().text;

    public static bool Active(string path) => Engine.FindPath(path).gameObject.activeInHierarchy;
}
