using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the scene classes build with, in place of Unity's scene files: each call finds the object at a
/// path or creates it, so that the parts of a scene can each add what their scripts look up.
/// </summary>
public static class SceneKit
{
    /// <summary>The root object of that name, created when missing.</summary>
    public static Transform Root(string name)
    {
        Transform t = Engine.FindPath(name);
        return t != null && t.parent == null ? t : new GameObject(name).transform;
    }

    /// <summary>The object at a path ("a/b/c") under parent, creating what is missing.</summary>
    public static Transform Node(this Transform parent, string path)
    {
        Transform cur = parent;
        foreach (string name in path.Split('/'))
        {
            Transform next = cur.Find(name);
            if (next == null)
            {
                next = new GameObject(name).transform;
                next.SetParent(cur, false);
            }
            cur = next;
        }
        return cur;
    }

    /// <summary>A prefab: kept outside the scene, as an asset is, and handed to inspector fields.</summary>
    public static Transform Prefab(string name) => Engine.Prefab(name).transform;

    /// <summary>The component of that type on the object, added when missing.</summary>
    public static T Add<T>(this Transform t) where T : Component => t.GetComponent<T>() ?? t.gameObject.AddComponent<T>();

    public static Text Text(this Transform parent, string path, string text = "")
    {
        Text t = parent.Node(path).Add<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(this Transform parent, string path) => parent.Node(path).Add<Image>();

    public static Button Button(this Transform parent, string path)
    {
        Transform t = parent.Node(path);
        t.Add<Image>();
        return t.Add<Button>();
    }

    public static TextMesh TextMesh(this Transform parent, string path) => parent.Node(path).Add<TextMesh>();

    public static Transform At(this Transform t, float x, float y, float z)
    {
        t.localPosition = new Vector3(x, y, z);
        return t;
    }

    public static Transform Inactive(this Transform t)
    {
        t.gameObject.SetActive(false);
        return t;
    }

    /// <summary>A box collider of that size on the object and its layer; a trigger when asked.</summary>
    public static BoxCollider Box(this Transform t, Vector3 size, int layer, bool trigger = false)
    {
        BoxCollider box = t.Add<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        t.gameObject.layer = layer;
        return box;
    }

    /// <summary>A blank placeholder for art: a sprite, clip, texture or material with a name.</summary>
    public static T Blank<T>(string name) where T : Object, new() => new T { name = name };

    public static T[] Blanks<T>(string name, int count) where T : Object, new()
    {
        var all = new T[count];
        for (int i = 0; i < count; i++) all[i] = Blank<T>(name + i);
        return all;
    }
}
