using UnityEngine;

/// <summary>
/// The build settings' scene list: each scene the game has, in build order, built by a class of its own.
/// </summary>
public static class GameScenes
{
    public static void Register()
    {
        Engine.RegisterScene("Main", MainScene.Build);
        Engine.RegisterScene("Xi1", Xi1Scene.Build);
        Engine.RegisterScene("Shooter", ShooterScene.Build);
    }
}
