/*
 * Drives the defence mode's side features through the running game: each test presets PlayerPrefs
 * keys, starts with MainGame.Start, then clicks, drags and runs frames, asserting on saved keys,
 * active objects and texts found by hierarchy path. The tutorial's place is read back from
 * ruqinGuideIndex, which must climb one step per action. FightTheFirstTrainingStage carries two
 * tests to a training settle screen. Every test ends by requiring that no frame threw an
 * exception.
 */
using UnityEngine;
using Xunit;

/// <summary>The defence mode's extras: its tutorial, the fish book, training, the cheat keys, the arena's book and shop.</summary>
public class DefenceExtrasTests
{
    /// <summary>
    /// Path prefixes: the fish book's content, the info popup inside it, and the arena canvas's
    /// bottom bar.
    /// </summary>
    const string Book = "Canvas/Pop/fishBookPop/content/";
    const string Info = Book + "infoPop/content/";
    const string Down = "Canvas/RuqinCanvas/Down/";

    static int GuideStep() => PlayerPrefs.GetInt("ruqinGuideIndex", 0);

    [Fact]
    public void TheTutorialAdvancesFromTheUnlockToTheMergeInEightSteps()
    {
        TestEngine.Fresh();
        // yutangLevel 2 meets the pond level the unlock demands, so the unlock button works at
        // once and step 1 begins.
        PlayerPrefs.SetInt("guideIndex", 7);
        PlayerPrefs.SetInt("yutangLevel", 2);
        MainGame.Start();
        Transform player = PlayerControl.Instance.transform;
        Vector3 shore = RuqinManager.Instance.ruqinTrans.Find("personEnterPos").position;

        BuildManager.Instance.OpenRuqinUnlock();
        MainGame.Click("Canvas/Pop/ruqinUnlock/content/unlockBtn");
        Assert.Equal(1, GuideStep());
        Assert.True(MainGame.Active("GuideParent/ruqinGuide1"));

        // Standing at the arena's entry point and entering, 3.5 s of travel reach step 2, where
        // only the fight button is pointed at and the buy button stays hidden.
        player.position = shore;
        PlayerControl.Instance.EnterRuqin();
        Engine.Run(3.5f);
        Assert.Equal(2, GuideStep());
        Assert.True(MainGame.Active(Down + "开战/finger"));
        Assert.False(MainGame.Active(Down + "抽卡"));

        // The first fight runs until its settle popup shows, up to 30 s; claiming gives step 3,
        // and going back gives step 4 after 4 s.
        MainGame.Click(Down + "开战");
        MainGame.RunUntilActive("Canvas/RuqinCanvas/Pop/settlePop", 30);
        MainGame.Click("Canvas/RuqinCanvas/Pop/settlePop/content/btn/claimBtn");
        Assert.Equal(3, GuideStep());
        Assert.True(MainGame.Active("Canvas/RuqinCanvas/Top/backBtn/finger"));

        MainGame.Click("Canvas/RuqinCanvas/Top/backBtn");
        Engine.Run(4);
        Assert.Equal(4, GuideStep());
        Assert.True(MainGame.Active("GuideParent/ruqinGuide2"));

        // The level-1 win's captured fish, carried to the pond, jumps in.
        player.position = new Vector3(-8, 0, -2);
        Engine.Run(1.5f);
        Assert.Equal(5, GuideStep());
        Assert.True(MainGame.Active("Canvas/Guide/ruqinGuide3"));

        player.position = shore;
        PlayerControl.Instance.EnterRuqin();
        Engine.Run(3.5f);
        Assert.Equal(6, GuideStep());
        Assert.True(MainGame.Active(Down + "抽卡/finger"));

        // Buying gives step 7, and dragging cell1's fish onto cell0 merges it with the fish there
        // into 咸鱼步兵_2 for step 8.
        MainGame.Click(Down + "抽卡/btn");
        Assert.Equal(7, GuideStep());
        Assert.True(MainGame.Active("Canvas/RuqinCanvas/mergeFinger"));

        MainGame.DragObject("Ruqin/Scene/Format/block0/cell1", "Ruqin/Scene/Format/block0/cell0");
        Engine.Run(0.4f);
        Assert.Equal(8, GuideStep());
        Assert.True(MainGame.Active(Down + "开战/finger/Text"));
        Assert.Equal("咸鱼步兵_2", PlayerPrefs.GetString("formatInfo_0"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheFishBookShowsEachFishsStatsPerStarAndPaysFiveDiamondsOncePerUnlockedFish()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("guideIndex", 7);
        PlayerPrefs.SetInt("unlockRuqin", 1);
        PlayerPrefs.SetInt("unlockRuqinBook", 1);
        // Past level 13, which unlocks 咸鱼弓兵.
        PlayerPrefs.SetInt("ruqinLevel", 14);
        MainGame.Start();

        // 入侵图鉴 lies 5 to the right of and 10 behind the player's start.
        MainGame.Drag(50, -100, 0.6f);
        // Two of the 15 fish are unlocked at this level, and the book lists a cell for each of the
        // 15.
        Assert.Equal("(2/15)", MainGame.Text(Book + "title/percent"));
        Assert.Equal(15, Engine.FindPath(Book + "view/viewport/content").childCount);

        // cell1 is 咸鱼弓兵; next and pre move between its stat pages, so health reads 800, then 450,
        // then 800 again.
        MainGame.Click(Book + "view/viewport/content/cell1/btn");
        Assert.Equal("咸鱼弓兵", MainGame.Text(Info + "title/Text"));
        Assert.Equal("800", MainGame.Text(Info + "infoBg/healthBg/count"));
        MainGame.Click(Info + "next");
        Assert.Equal("450", MainGame.Text(Info + "infoBg/healthBg/count"));
        Assert.Equal("5", MainGame.Text(Info + "infoBg/numberBg/count"));
        Assert.True(MainGame.Active(Info + "barrackCell/star/star1"));
        MainGame.Click(Info + "pre");
        Assert.Equal("800", MainGame.Text(Info + "infoBg/healthBg/count"));

        // Claiming hides the diamond button and the cell's tag on reopening, and the top bar shows
        // 5 diamonds, paid once.
        MainGame.Click(Info + "diamond/claimBtn");
        MainGame.Click(Info + "backBtn");
        MainGame.Click(Book + "view/viewport/content/cell1/btn");
        Assert.False(MainGame.Active(Info + "diamond"));
        Assert.False(MainGame.Active(Book + "view/viewport/content/cell1/tag"));
        Assert.Equal("5", MainGame.Text("Canvas/Top/diamondBg/count"));
        Assert.Empty(Engine.Exceptions);
    }

    // From the top bar's train button: 咸鱼步兵's row, its basic stage (one card against a lone
    // archer), the card on a slot, the fight to its settle.
    static void FightTheFirstTrainingStage()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("guideIndex", 7);
        PlayerPrefs.SetInt("咸鱼弓兵_unlock", 1);
        MainGame.Start();
        MainGame.Click("Canvas/Top/train");
        MainGame.Click("Canvas/Pop/trainPop/content/scroll/view/content/trainCell(Clone)/enterBtn");
        MainGame.Click("Canvas/Pop/trainPop/content/levelPop/content/bg1/btn");
        Engine.Run(1);
        Assert.True(MainGame.Active("Canvas/TrainCanvas"));
        // Placing the only card on slot4 must empty the card grid before the fight starts.
        MainGame.DragObject("Canvas/TrainCanvas/fishGrid/trainBarrackCell(Clone)", "Ruqin/Scene/TrainFormat/slot4");
        Assert.Equal(0, Engine.FindPath("Canvas/TrainCanvas/fishGrid").childCount);
        MainGame.Click("Canvas/TrainCanvas/开战");
        MainGame.RunUntilActive("Canvas/TrainCanvas/settlePop", 30);
    }

    [Fact]
    public void ATrainingWinMarksTheStagePaysFiveDiamondsAndWipesBackToThePond()
    {
        FightTheFirstTrainingStage();
        Assert.True(MainGame.Active("Canvas/TrainCanvas/settlePop/content/winTitle"));
        Assert.Equal("钻石x5", MainGame.Text("Canvas/TrainCanvas/settlePop/content/reward/win/count"));
        // The claim records the stage under 咸鱼步兵_train1 and pays 5 diamonds; a second later the
        // training canvas is gone, the pond's bottom bar is back and the camera follows again.
        MainGame.Click("Canvas/TrainCanvas/settlePop/content/btn/claimBtn");
        Assert.Equal(1, PlayerPrefs.GetInt("咸鱼步兵_train1"));
        Assert.Equal("5", MainGame.Text("Canvas/Top/diamondBg/count"));

        Engine.Run(1);
        Assert.False(MainGame.Active("Canvas/TrainCanvas"));
        Assert.True(MainGame.Active("Canvas/Down"));
        Assert.True(Camera.main.GetComponent<CameraFollower>().enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheTrainingWinsAdButtonWithNoAdLoadedSaysSo()
    {
        FightTheFirstTrainingStage();

        // No ad loaded, as in the first frames after the start (the stand-in's loads never fail).
        TTADManager.Instance.couldShow = false;
        MainGame.Click("Canvas/TrainCanvas/settlePop/content/btn/adBtn");
        Assert.True(MainGame.Tip("广告未加载好"));
        Assert.True(MainGame.Active("Canvas/TrainCanvas/settlePop"));
        // Nothing is paid and the settle popup stays up.
        Assert.Equal("0", MainGame.Text("Canvas/Top/diamondBg/count"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheCheatKeysSkipALevelFillTheBarrackAndCatchAFish()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("unlockRuqin", 1);
        MainGame.Start();

        // Each cheat key acts on the next frame: L raises ruqinLevel from 1 to 2 and relabels the
        // fight button, B fills the barrack to 15 of 100 with slot 14 the last, and V catches one
        // fish into the player's right hand.
        Input.PressKey(KeyCode.L);
        Engine.Step();
        Assert.Equal(2, PlayerPrefs.GetInt("ruqinLevel"));
        Assert.Equal("关卡2", MainGame.Text(Down + "开战/level"));

        Input.PressKey(KeyCode.B);
        Engine.Step();
        Assert.Equal("烈焰鱼_1", PlayerPrefs.GetString("barrackInfo_14"));
        Assert.Equal("<color=#67FF70>15</color>/100", MainGame.Text(Down + "军营/remain"));

        Input.PressKey(KeyCode.V);
        Engine.Step();
        Assert.Equal(1, PlayerPrefs.GetInt("fuluFishCount"));
        Assert.Equal(1, PlayerControl.Instance.rightHand.childCount);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheArenasBookAndShopButtonsOpenTheirPopups()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("unlockRuqin", 1);
        MainGame.Start();
        // EnterRuqin is called directly, and 2.5 s of frames bring up the arena's buttons before
        // the clicks.
        RuqinManager.Instance.EnterRuqin();
        Engine.Run(2.5f);

        MainGame.Click(Down + "图鉴/btn");
        Assert.True(MainGame.Active("Canvas/Pop/fishBookPop"));
        MainGame.Click(Book + "backBtn");
        MainGame.Click(Down + "商店/btn");
        Assert.True(MainGame.Active("Canvas/Pop/ShopPop"));
        Assert.Empty(Engine.Exceptions);
    }
}
