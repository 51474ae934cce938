/*
 * Exercises single game components one at a time: each test resets the engine with
 * TestEngine.Fresh, builds only the objects the component reads, sets its public fields, then
 * drives frames with Engine.Step (one frame) or Engine.Run (seconds of frames). Expected values
 * follow from the fixed frame time, so positions, scales and timings are compared exactly or
 * within small ranges. Input.PressKey and Input.PointerDown take the place of the player's keys
 * and presses.
 */
using System;
using BeautifulTransitions.Scripts.Transitions.Components.Screen;
using UnityEngine;
using UnityEngine.EventSystems;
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

        // The first frame puts the mover on positions[0]; each 0.6 s run is longer than moveTime
        // 0.5, so it reaches b and then wraps back to a.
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

        // The action is due after OutTime 0.4 s: it has not run at 0.3 s, has at 0.4 s, and the
        // screen already reports Covered when it runs.
        Engine.Run(0.3f);
        Assert.False(ran);
        Engine.Run(0.1f);
        Assert.True(ran);
        Assert.True(coveredWhenRun);
        // Covered still holds 0.4 s after the action and clears by 0.5 s; after a further InTime,
        // Progress is back to 0.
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

        // The tip rises over its 1 s: one frame short it is still below 100, and the last frame
        // puts it exactly 100 up and destroys it, so the reference then compares equal to null
        // while its last localPosition stays readable.
        Engine.Run(1 - Engine.FrameTime);
        Assert.True(tip != null && tip.localPosition.y < 100);
        Engine.Step();
        Assert.Equal(Vector3.up * 100, tip.localPosition);
        Assert.True(tip == null);
    }

    [Fact]
    public void CameraFollowerClosesASixthOfTheWayEachFrameKeepingItsStartOffset()
    {
        TestEngine.Fresh();
        var target = new GameObject("target").transform;
        var cam = new GameObject("cam").AddComponent<CameraFollower>();
        cam.transform.position = new Vector3(0, 10, -10);
        cam.target = target;
        Engine.Step();

        // The camera starts at (0, 10, -10) from a target at the origin; moving the target 6 on x
        // brings the camera 6 / 6 = 1 in one frame, and five more seconds close the rest to three
        // decimals.
        target.position = new Vector3(6, 0, 0);
        Engine.Step();
        Assert.Equal(new Vector3(1, 10, -10), cam.transform.position);
        Engine.Run(5);
        Assert.Equal(6, cam.transform.position.x, 3);
    }

    [Fact]
    public void OrbitCirclesItsTargetAtItsDistanceRaisedByItsAngleLookingAtIt()
    {
        TestEngine.Fresh();
        var target = new GameObject("target").transform;
        target.position = new Vector3(1, 0, 2);
        var orbit = new GameObject("orbit").AddComponent<Orbit>();
        orbit._orbitTarget = target;
        Engine.Run(1);

        Vector3 p = orbit.transform.position - target.position;
        // After one second the offset has height 10·cos 45° ≈ 7.07 and the same horizontal radius
        // at angle Time.time, so its length is 10 at 45°, and the orbiter faces back along it.
        float flat = 10 * Mathf.Cos(45 * Mathf.Deg2Rad);
        Assert.Equal(new Vector3(Mathf.Cos(Time.time) * flat, flat, Mathf.Sin(Time.time) * flat), p);
        Assert.Equal(-p.normalized, orbit.transform.forward);
    }

    [Fact]
    public void ArrowKeyMovementMovesBySpeedAlongTheHeldArrows()
    {
        TestEngine.Fresh();
        var mover = new GameObject("mover").AddComponent<ArrowKeyMovement>();
        Engine.Step();
        // After a frame with no keys, holding up and left for one frame moves by (-1, 1, 0) · 10 ·
        // FrameTime, 10 units a second on each held axis.
        Input.PressKey(KeyCode.UpArrow);
        Input.PressKey(KeyCode.LeftArrow);
        Engine.Step();
        Assert.Equal(new Vector3(-1, 1, 0) * 10 * Engine.FrameTime, mover.transform.position);
    }

    [Fact]
    public void DOTSToggleUIShowsTheBasicBundleAndLocksItsToggleOff()
    {
        TestEngine.Fresh();
        var go = new GameObject("dotsUi");
        // The object stays inactive while the fields are set, so activating it runs the
        // component's activation with every field in place; it must then show the basic bundle and
        // force the toggle off and non-interactable.
        go.SetActive(false);
        var ui = go.AddComponent<DOTSToggleUI>();
        ui.DOTSBundle = new GameObject("dots");
        ui.BasicBundle = new GameObject("basic");
        ui.BasicBundle.SetActive(false);
        ui.dotsToggle = new GameObject("toggle").AddComponent<Toggle>();
        ui.dotsToggle.isOn = true;
        go.SetActive(true);

        Assert.False(ui.DOTSBundle.activeSelf);
        Assert.True(ui.BasicBundle.activeSelf);
        Assert.False(ui.dotsToggle.interactable);
        Assert.False(ui.dotsToggle.isOn);
    }

    [Fact]
    public void PlayerInputManagerReloadsBuildIndexZeroOnReturn()
    {
        TestEngine.Fresh();
        GameScenes.Register();
        Engine.LoadScene(2);
        var input = new GameObject("input").AddComponent<PlayerInputManager>();
        Engine.Step();
        Input.PressKey(KeyCode.Return);
        Engine.Step();
        // Build index 0 replaces scene 2, and the input object goes with the old scene, so it
        // compares equal to null.
        Assert.Equal(0, Engine.LoadedScene);
        Assert.True(input == null);
    }

    [Fact]
    public void FingerAnima2StartsItsLoopFromTheSameSpotAfterADisableMidTween()
    {
        TestEngine.Fresh();
        var hint = new GameObject("hint");
        var finger = new GameObject("finger").transform;
        finger.SetParent(hint.transform, false);
        finger.localPosition = new Vector3(100, 0, 0);
        hint.AddComponent<FingerAnima2>();
        Engine.Run(0.5f);
        Vector3 half = finger.localPosition;

        // Deactivating half way and reactivating must restart the loop: another 0.5 s lands
        // exactly where the first 0.5 s did.
        hint.SetActive(false);
        hint.SetActive(true);
        Engine.Run(0.5f);
        Assert.Equal(half, finger.localPosition);
    }

    [Fact]
    public void GetAllDerivedTypesFindsEverySubclassButNotTheTypeItself()
    {
        TestEngine.Fresh();
        // GetAllDerivedTypes is an extension on AppDomain; it must list subclasses such as
        // MonoBehaviour and Orbit but not Behaviour itself.
        Type[] types = AppDomain.CurrentDomain.GetAllDerivedTypes(typeof(Behaviour));
        Assert.Contains(typeof(MonoBehaviour), types);
        Assert.Contains(typeof(Orbit), types);
        Assert.DoesNotContain(typeof(Behaviour), types);
    }

    [Fact]
    public void AutoHideUiShrinksAwayFromThePlayerAndGrowsBackNearIt()
    {
        TestEngine.Fresh();
        var player = new GameObject("player").AddComponent<PlayerControl>().transform;
        player.position = new Vector3(10, 0, 0);
        var ui = new GameObject("ui").AddComponent<AutoHideUi>();
        ui.hideDistance = 5;
        // The player stands 10 from the UI, beyond hideDistance 5, so within 0.7 s the UI shrinks
        // to zero; at 2 it grows back to full scale in the same time.
        Engine.Run(0.7f);
        Assert.Equal(Vector3.zero, ui.transform.localScale);

        player.position = new Vector3(2, 0, 0);
        Engine.Run(0.7f);
        Assert.Equal(Vector3.one, ui.transform.localScale);
    }

    [Fact]
    public void TopFollowKeepsToItsTargetsPosition()
    {
        TestEngine.Fresh();
        var target = new GameObject("target").transform;
        var follower = new GameObject("follower").AddComponent<TopFollow>();
        follower.target = target;
        target.position = new Vector3(3, 4, 5);
        Engine.Step();
        Assert.Equal(target.position, follower.transform.position);
    }

    [Fact]
    public void UIPenetrateTellsAPressOnUIFromOneOnTheWorld()
    {
        TestEngine.Fresh();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("UIPenetrate").AddComponent<UIPenetrate>();
        GameObject button = new GameObject("button").AddComponent<Image>().gameObject;
        var point = new Vector3(100, 200, 0);

        // A press given an object counts as over that UI Image; the same screen point with no
        // object counts as a press on the world.
        Input.PointerDown(point, button);
        Assert.True(UIPenetrate.Instance.IsPointerOverUIObject(point));
        Input.PointerDown(point);
        Assert.False(UIPenetrate.Instance.IsPointerOverUIObject(point));
    }
}
