using BeautifulTransitions.Scripts.Transitions.Components.Screen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The stand-alone components, each put on an object with frames run.</summary>
public class ComponentTests
{
    [Fact]
    public void DemoTargetMoverStepsThroughItsPositionsAndWrapsRound()
    {
        TestEngine.Fresh();
        var a = new GameObject("a").transform;
        var b = new GameObject("b").transform;
        b.position = new Vector3(5, 0, 0);
        var mover = new GameObject("mover").AddComponent<DemoTargetMover>();
        mover.positions = new[] { a, b };
        mover.moveTime = 0.5f;

        Engine.Step();
        Assert.Equal(a.position, mover.transform.position);
        Engine.Run(0.6f);
        Assert.Equal(b.position, mover.transform.position);
        Engine.Run(0.6f);
        Assert.Equal(a.position, mover.transform.position);
    }

    [Fact]
    public void WipeEffectRunsItsActionUnderTheCoveredScreenAndUncoversHalfASecondLater()
    {
        TestEngine.Fresh();
        var go = new GameObject("wipe");
        var screen = go.AddComponent<WipeScreen>();
        screen.OutTime = 0.4f;
        var wipe = go.AddComponent<WipeEffect>();
        wipe.wipeScreen = screen;
        wipe.overlayTexture = new Texture2D();
        wipe.wipeTexture = new Texture2D();
        Engine.Step();
        bool ran = false, coveredWhenRun = false;
        wipe.StartWipe(() => { ran = true; coveredWhenRun = screen.Covered; });

        Engine.Run(0.3f);
        Assert.False(ran);
        Engine.Run(0.1f);
        Assert.True(ran);
        Assert.True(coveredWhenRun);
        Engine.Run(0.4f);
        Assert.True(screen.Covered);
        Engine.Run(0.1f);
        Assert.False(screen.Covered);
        Engine.Run(screen.InTime);
        Assert.Equal(0, screen.Progress);
    }

    [Fact]
    public void TipPopRisesTheTipInItsTimeThenDestroysIt()
    {
        TestEngine.Fresh();
        new GameObject("Canvas");
        GameObject prefab = Engine.Prefab("tip");
        prefab.AddComponent<Text>();
        Resources.Register("tip", prefab);
        TipPop.GenerateTip("+5", 1f);
        Transform tip = GameObject.Find("tip(Clone)").transform;

        Engine.Run(1 - Engine.FrameTime);
        Assert.True(tip != null && tip.localPosition.y < 100);
        Engine.Step();
        Assert.Equal(Vector3.up * 100, tip.localPosition);
        Assert.True(tip == null);
    }
}
