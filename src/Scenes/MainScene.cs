using UnityEngine;

/// <summary>
/// The main scene (build index 0) in its plainest working form: the objects the game's scripts find,
/// count, hit and bind, with the components they get.
/// </summary>
public static partial class MainScene
{
    public static void Build()
    {
    }
}
