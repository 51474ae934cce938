/*
 * Tests the Xi1 scene by loading it into a test engine, steering the player with simulated pointer
 * drags and key presses, and checking positions, fish counts, gate colliders and seaweed
 * afterwards. Each test starts from Load, which resets the engine and seeds Random with 1 so every
 * run spawns the same way.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Xi1 runner, driven through its scene.</summary>
public class Xi1Tests
{
    /// <summary>
    /// Resets the engine before registering scenes and loading scene 1, then steps one frame before
    /// looking up Player.
    /// </summary>
    static Transform Load()
    {
        TestEngine.Fresh();
        GameScenes.Register();
        Random.InitState(1);
        Engine.LoadScene(1);
        Engine.Step();
        return Engine.FindPath("Player");
    }

    /// <summary>
    /// Steps after the press so it registers before the move, holds the offset for the given
    /// seconds, and steps again so the release is handled.
    /// </summary>
    static void Drag(float dx, float dy, float seconds)
    {
        Input.PointerDown(new Vector3(375, 400, 0));
        Engine.Step();
        Input.PointerMove(new Vector3(375 + dx, 400 + dy, 0));
        Engine.Run(seconds);
        Input.PointerUp();
        Engine.Step();
    }

    [Fact]
    public void DraggingUpSwimsThePlayerForwardUnderTheJoystick()
    {
        Transform player = Load();
        Input.PointerDown(new Vector3(375, 400, 0));
        Engine.Step();
        Input.PointerMove(new Vector3(375, 900, 0));
        Engine.Run(1);

        // Precision 0 rounds both values to whole numbers, so any z that rounds to 25 passes.
        Assert.Equal(25, player.position.z, 0);
        Assert.Equal(0, player.position.x);
        Assert.True(Engine.FindPath("Canvas/moveBg").gameObject.activeSelf);
        Input.PointerUp();
        Engine.Step();
        Assert.False(Engine.FindPath("Canvas/moveBg").gameObject.activeSelf);
    }

    [Fact]
    public void PassingAGateAppliesItsOperationAndDisablesTheRowsOtherGate()
    {
        Transform player = Load();
        // Left for 0.24 s, then forward through the first row: the school grows to 6 and that
        // row's right blue gate loses its collider.
        Drag(-100, 0, 0.24f);
        Drag(0, 100, 1.4f);
        Assert.Equal(6, Xi1_FishManager.Instance.allFish.Count);
        Assert.False(Engine.FindPath("cellPos").GetChild(0).Find("right/blue").GetComponent<Collider>().enabled);

        // Right, then forward through the next row, which leaves 5 fish.
        Drag(100, 0, 0.48f);
        Drag(0, 100, 2);
        Assert.True(player.position.x > 1 && player.position.z > 81);
        Assert.Equal(5, Xi1_FishManager.Instance.allFish.Count);
        Engine.Step();
        Assert.Equal(5, Engine.FindPath("FlockBox").childCount);
    }

    [Fact]
    public void FishEatTheSeaweedTheyTouch()
    {
        Load();
        Transform seaweed = Engine.FindPath("seaweedParent");
        int stalks = seaweed.childCount;
        Drag(0, 100, 2);
        Engine.Run(0.5f);

        Assert.True(seaweed.childCount < stalks);
        Assert.NotNull(GameObject.Find("leavesPs(Clone)"));
    }

    [Fact]
    public void TheEKeyLinesTheSchoolUpAndSendsItThroughTheLastPatch()
    {
        Load();
        Xi1_FishManager.Instance.GenerateFish(2);
        Transform seaweed = Engine.FindPath("seaweedParent");
        // Counts the stalks beyond z 499, the last patch.
        int lastPatch() => seaweed.Cast<Transform>().Count(t => t.position.z > 499);
        int stalks = lastPatch();

        Input.PressKey(KeyCode.E);
        Engine.Run(1.1f);
        var fish = Xi1_FishManager.Instance.allFish;
        // Sorting the x values makes the check independent of list order.
        Assert.Equal(new[] { -2f, 0, 2 }, fish.Select(f => f.position.x).OrderBy(x => x));
        Assert.All(fish, f => Assert.Equal(0.4f, f.position.y));
        Engine.Run(2);
        Assert.All(fish, f => Assert.True(f.position.z > 600));
        Assert.True(lastPatch() < stalks);
    }
}
