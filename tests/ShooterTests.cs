/*
 * Tests for the shooting scene, loaded on its own as scene 2 with the gold seeded first. Walk
 * holds a drag from the screen centre straight up, which moves the player forward. With release
 * set to false, the finger stays down so the moving state can be checked. The tests read position,
 * lock markers, Animator triggers and gold from ES3 and the top bar.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The shooting prototype, driven through its scene.</summary>
public class ShooterTests
{
    static Transform Load(double gold)
    {
        TestEngine.Fresh();
        // Gold is saved before the scene loads, so the top bar starts with it.
        ES3.Save("goldCount", gold);
        GameScenes.Register();
        Engine.LoadScene(2);
        Engine.Step();
        return Engine.FindPath("Player");
    }

    // Forward (+z) at 5 units a second, for that long.
    static void Walk(float seconds, bool release = true)
    {
        Input.PointerDown(new Vector3(375, 400, 0));
        Engine.Step();
        Input.PointerMove(new Vector3(375, 500, 0));
        Engine.Run(seconds);
        if (!release) return;
        Input.PointerUp();
        Engine.Step();
    }

    [Fact]
    public void DraggingMovesThePlayerAndLocksTheNearestEnemyInRange()
    {
        Transform player = Load(0);
        Walk(1, false);

        // 1 s at 5 units a second puts the player at z = 5, compared with no decimals.
        Assert.Equal(5, player.position.z, 0);
        Assert.True(Engine.FindPath("Canvas/moveBg").gameObject.activeSelf);
        // Only the nearest enemy in range, enemy0, shows its lock.
        Assert.True(Engine.FindPath("Enemies/enemy0/lock").gameObject.activeSelf);
        Assert.False(Engine.FindPath("Enemies/enemy1/lock").gameObject.activeSelf);
    }

    [Fact]
    public void ReleasedInRangeThePlayerShootsPayingTenAShot()
    {
        Transform player = Load(1000);
        Assert.Equal(Conversion.StringUnit(1000d), Engine.FindPath("Canvas/Top/goldBg/count").GetComponent<Text>().text);
        Walk(1);
        Engine.Run(0.5f);

        Assert.Equal("shoot", player.GetComponent<Animator>().LastTrigger);
        Assert.StartsWith("reaction", Engine.FindPath("Enemies/enemy0").GetComponent<Animator>().LastTrigger);
        // After 1.5 s in all, four shots at 10 each take 1000 down to 960.
        Assert.Equal(960, ES3.Load("goldCount", 0d));
        Assert.Equal("960", Engine.FindPath("Canvas/Top/goldBg/count").GetComponent<Text>().text);
    }

    [Fact]
    public void AKilledEnemyDropsGoldThatPaysWhenWalkedInto()
    {
        Load(0);
        Walk(1);
        Engine.Run(4);
        Transform enemy = Engine.FindPath("Enemies/enemy0");
        Assert.Equal("Untagged", enemy.tag);
        Assert.Equal("death", enemy.GetComponent<Animator>().LastTrigger);
        // The dropped coins are found as Untagged objects that carry a GoldCell.
        GoldCell[] gold = GameObject.FindGameObjectsWithTag("Untagged").Select(g => g.GetComponent<GoldCell>()).Where(g => g != null).ToArray();
        Assert.InRange(gold.Length, 5, 7);

        Walk(1.2f);
        // Walking 1.2 s further collects every coin, and each is destroyed.
        Assert.All(gold, g => Assert.True(g == null));
        // The gold gained equals the sum of the coins' moneyCount, to three decimals.
        Assert.Equal(gold.Sum(g => (double)g.moneyCount), ES3.Load("goldCount", 0d), 3);
    }
}
