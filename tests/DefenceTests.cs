/*
 * Plays the defence mode end to end through the running game: unlocking it, travelling to the
 * arena and back, buying fish with bones, moving them between formation cells and the barrack, and
 * fighting battles to their settle screens. Line-ups and resources are preset as PlayerPrefs keys
 * before MainGame.Start, and results are read back from those keys (formatInfo_i for cell i,
 * barrackInfo_i for barrack slot i, "null_1" marking an empty place), from texts and from the
 * scene. Drags run between screen points of cells and cards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>The defence mode: unlock, the arena, buying, arranging, the barrack and the battle.</summary>
public class DefenceTests
{
    /// <summary>
    /// Cells of the player's formation block, found by path; CellPoint is where such a cell shows
    /// on screen, the start or end of a drag.
    /// </summary>
    static Transform Cell(int i) => Engine.FindPath("Ruqin/Scene/Format/block0/cell" + i);

    static Vector3 CellPoint(int i) => Engine.ScreenPoint(Cell(i));

    /// <summary>
    /// The fish object a cell holds, as its FormatCell records it.
    /// </summary>
    static Transform FishOn(int i) => Cell(i).GetComponent<FormatCell>().fish;

    /// <summary>
    /// Counts FormatFish components anywhere under the parent, so a cell holding several fish
    /// counts each one.
    /// </summary>
    static int Units(string parent) => Engine.FindPath(parent).GetComponentsInChildren<FormatFish>().Length;

    [Fact]
    public void 解锁入侵RefusesBelowPondLevelTwoAndUnlocksFromIt()
    {
        TestEngine.Fresh();
        MainGame.Start();
        Transform unlockBtn = Engine.FindPath("Canvas/Pop/ruqinUnlock/content/unlockBtn");

        // 解锁入侵 lies 25 to the left and 10 below the player's start.
        MainGame.Drag(-250, -100, 1.5f);
        Engine.Click(unlockBtn);
        Assert.True(MainGame.Tip("鱼塘等级达到2级后开放"));
        Assert.Equal(0, PlayerPrefs.GetInt("unlockRuqin", 0));

        Engine.Click(Engine.FindPath("Canvas/Pop/ruqinUnlock/content/backBtn"));
        Engine.Run(0.2f);
        // Raising yutangLevel in the prefs and a short still drag before clicking again are
        // enough: unlockRuqin and ruqinLevel turn 1, the bone counter appears and the unlock
        // building is hidden.
        PlayerPrefs.SetInt("yutangLevel", 2);
        MainGame.Drag(0, 0, 0.1f);
        Engine.Click(unlockBtn);

        Assert.Equal(1, PlayerPrefs.GetInt("unlockRuqin", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("ruqinLevel", 0));
        Assert.True(MainGame.Active("Canvas/Top/boneBg"));
        Assert.False(MainGame.Active("Building/解锁入侵"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void 物种入侵TakesThePlayerToTheArenaAndBackBringsThemHome()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("unlockRuqin", 1);
        MainGame.Start();
        Transform camera = Camera.main.transform;

        MainGame.Drag(-250, -100, 1.5f);
        // 9.5 s of frames bring the camera to ruqinCamera1Pos within 0.01 and swap the pond's
        // bottom bar for the arena's.
        Engine.Run(9.5f);
        Assert.True(Vector3.Distance(RuqinManager.Instance.ruqinCamera1Pos.position, camera.position) < 0.01f);
        Assert.True(MainGame.Active("Canvas/RuqinCanvas/Top/backBtn"));
        Assert.False(MainGame.Active("Canvas/Down"));
        Assert.Equal("关卡1", MainGame.Text("Canvas/RuqinCanvas/Down/开战/level"));

        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Top/backBtn"));
        // Five seconds after back, the camera shares the player's x and z again and the player
        // stands at height 0.
        Engine.Run(5);
        Assert.False(MainGame.Active("Canvas/RuqinCanvas"));
        Assert.True(MainGame.Active("Canvas/Down"));
        Vector3 player = PlayerControl.Instance.transform.position;
        Assert.True(Vector3.Distance(new Vector3(player.x, camera.position.y, player.z), camera.position) < 0.01f);
        Assert.True(player.x < 100 && Mathf.Abs(player.y) < 0.01f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BackingOutOfABattleShowsTheGiftCounterAgain()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("treasureCount", 1);
        MainGame.Start();
        MainGame.EnterArena();

        // Starting the fight hides the gift counter that treasureCount 1 shows; backing out of the
        // PK view must bring it back.
        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Down/开战"));
        Assert.False(MainGame.Active("Canvas/Top/gift"));
        MainGame.Click("Canvas/RuqinCanvas/Top/PK/backBtn");
        Assert.True(MainGame.Active("Canvas/Top/gift"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BuyingAFishSpendsBonesAndFillsACellThenTheBarrack()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetFloat("boneCount", 250);
        PlayerPrefs.SetString("formatInfo_1", "咸鱼步兵_1");
        PlayerPrefs.SetString("formatInfo_2", "咸鱼步兵_1");
        MainGame.Start();
        MainGame.EnterArena();
        Transform buy = Engine.FindPath("Canvas/RuqinCanvas/Down/抽卡/btn");

        // Cells 1 and 2 are preset and cell 0 starts with a fish, so the first buy lands on cell 3
        // (4 fish in SelfFish) and the second, with the formation full, on barrack slot 0. Each
        // buy costs 100 bones, 250 down to 50, and adds 3 to choukaFill.
        Engine.Click(buy);
        Assert.Equal("咸鱼步兵_1", PlayerPrefs.GetString("formatInfo_3"));
        Assert.Equal(4, Engine.FindPath("Ruqin/Scene/SelfFish").childCount);
        Assert.Equal("3/100", MainGame.Text("Canvas/RuqinCanvas/Down/抽卡/fillText"));

        Engine.Click(buy);
        Assert.Equal("咸鱼步兵_1", PlayerPrefs.GetString("barrackInfo_0"));
        Assert.Equal("50", MainGame.Text("Canvas/Top/boneBg/count"));
        Assert.Equal(6, PlayerPrefs.GetInt("choukaFill"));

        // With 50 bones left, below the price of 100, the third buy is refused with a tip and
        // changes neither bones, barrack nor choukaFill.
        Engine.Click(buy);
        Assert.True(MainGame.Tip("鱼骨不足"));
        Assert.Equal(50, PlayerPrefs.GetFloat("boneCount"));
        Assert.Equal("null_1", PlayerPrefs.GetString("barrackInfo_1", "null_1"));
        Assert.Equal(6, PlayerPrefs.GetInt("choukaFill"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFullBarrackRefusesABoughtOrADroppedFishAndBothAreKept()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetFloat("boneCount", 100);
        for (int i = 0; i < 4; i++) PlayerPrefs.SetString("formatInfo_" + i, "咸鱼弓兵_1");
        for (int i = 0; i < 100; i++) PlayerPrefs.SetString("barrackInfo_" + i, "咸鱼盾兵_1");
        MainGame.Start();
        MainGame.EnterArena();

        // Formation and all 100 barrack slots are full, so even with 100 bones, enough for a buy,
        // it is refused and nothing is spent or counted.
        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Down/抽卡/btn"));
        Assert.True(MainGame.Tip("空间不足"));
        Assert.Equal("100", MainGame.Text("Canvas/Top/boneBg/count"));
        Assert.Equal(0, PlayerPrefs.GetInt("choukaFill"));

        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Down/军营/btn"));
        Engine.Run(1.5f);
        // Dropping cell 3's fish below the barrack line with no room left returns it to cell 3,
        // saved and placed there, with no fish lost or added.
        MainGame.DragScreen(CellPoint(3), new Vector3(375, 300, 0));
        Assert.Equal("咸鱼弓兵_1", PlayerPrefs.GetString("formatInfo_3"));
        Assert.Equal(Cell(3).position, FishOn(3).position);
        Assert.Equal(4, Engine.FindPath("Ruqin/Scene/SelfFish").childCount);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DraggingAFishMergesSwapsMovesOrStoresIt()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetString("formatInfo_1", "咸鱼步兵_1");
        PlayerPrefs.SetString("formatInfo_2", "咸鱼弓兵_1");
        MainGame.Start();
        MainGame.EnterArena();

        // Cell 1's 咸鱼步兵_1 onto cell 0's fish of the same kind and star merges into 咸鱼步兵_2, checked
        // after 0.5 s, leaving cell 1 empty and two fish in the scene.
        MainGame.DragScreen(CellPoint(1), CellPoint(0));
        Engine.Run(0.5f);
        Assert.Equal("咸鱼步兵_2", PlayerPrefs.GetString("formatInfo_0"));
        Assert.Equal("null_1", PlayerPrefs.GetString("formatInfo_1"));
        Assert.True(FishOn(0).Find("star2").gameObject.activeSelf);
        Assert.Equal(2, Engine.FindPath("Ruqin/Scene/SelfFish").childCount);

        // A different kind swaps: the 咸鱼弓兵_1 and the 咸鱼步兵_2 trade cells, each fish moved onto its
        // new cell.
        MainGame.DragScreen(CellPoint(2), CellPoint(0));
        Assert.Equal("咸鱼弓兵_1", PlayerPrefs.GetString("formatInfo_0"));
        Assert.Equal("咸鱼步兵_2", PlayerPrefs.GetString("formatInfo_2"));
        Assert.StartsWith("咸鱼弓兵", FishOn(0).name);
        Assert.Equal(Cell(2).position, FishOn(2).position);

        // Onto an empty cell the fish moves, and its old cell becomes null_1.
        MainGame.DragScreen(CellPoint(2), CellPoint(3));
        Assert.Equal("咸鱼步兵_2", PlayerPrefs.GetString("formatInfo_3"));
        Assert.Equal("null_1", PlayerPrefs.GetString("formatInfo_2"));
        Assert.Equal(Cell(3).position, FishOn(3).position);

        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Down/军营/btn"));
        Engine.Run(1.5f);
        // Below the barrack line (screen y 400) the fish goes into the barrack.
        MainGame.DragScreen(CellPoint(3), new Vector3(375, 300, 0));
        Assert.Equal("咸鱼步兵_2", PlayerPrefs.GetString("barrackInfo_0"));
        Assert.Equal("null_1", PlayerPrefs.GetString("formatInfo_3"));
        Assert.Equal("1/100", MainGame.Text("Canvas/RuqinCanvas/Pop/barrackPop/Text"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABarrackUnitDraggedOntoTheFormationMergesSwapsOrMoves()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetString("formatInfo_2", "咸鱼弓兵_1");
        PlayerPrefs.SetString("barrackInfo_0", "咸鱼步兵_1");
        PlayerPrefs.SetString("barrackInfo_1", "咸鱼弓兵_2");
        PlayerPrefs.SetString("barrackInfo_2", "咸鱼盾兵_1");
        MainGame.Start();
        MainGame.EnterArena();
        Assert.Equal("<color=#67FF70>3</color>/100", MainGame.Text("Canvas/RuqinCanvas/Down/军营/remain"));
        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Down/军营/btn"));
        Engine.Run(1.5f);
        Assert.Equal("3/100", MainGame.Text("Canvas/RuqinCanvas/Pop/barrackPop/Text"));
        Transform cards = Engine.FindPath("Canvas/RuqinCanvas/Pop/barrackPop/grid/Viewport/Content");
        // The screen point of the card that shows the given barrack slot.
        Vector3 Card(int slot) => Engine.ScreenPoint(cards.GetComponentsInChildren<BarrackCell>().First(c => c.barrackIndex == slot).transform);

        // Same kind and star merge: slot 0's 咸鱼步兵_1 onto cell 0 gives 咸鱼步兵_2 and frees the slot,
        // leaving 2 of 100.
        MainGame.DragScreen(Card(0), CellPoint(0));
        Engine.Run(0.5f);
        Assert.Equal("咸鱼步兵_2", PlayerPrefs.GetString("formatInfo_0"));
        Assert.Equal("null_1", PlayerPrefs.GetString("barrackInfo_0"));
        Assert.True(FishOn(0).Find("star2").gameObject.activeSelf);
        Assert.Equal("2/100", MainGame.Text("Canvas/RuqinCanvas/Pop/barrackPop/Text"));

        // A 咸鱼弓兵_2 onto a 咸鱼弓兵_1 does not merge but swaps, the star-2 fish going to cell 2 and the
        // star-1 one to slot 1.
        MainGame.DragScreen(Card(1), CellPoint(2));
        Assert.Equal("咸鱼弓兵_2", PlayerPrefs.GetString("formatInfo_2"));
        Assert.Equal("咸鱼弓兵_1", PlayerPrefs.GetString("barrackInfo_1"));
        Assert.True(FishOn(2).Find("star2").gameObject.activeSelf);

        // That star-1 card onto empty cell 1 moves there and empties slot 1.
        MainGame.DragScreen(Card(1), CellPoint(1));
        Assert.Equal("咸鱼弓兵_1", PlayerPrefs.GetString("formatInfo_1"));
        Assert.Equal("null_1", PlayerPrefs.GetString("barrackInfo_1"));
        Assert.Equal(Cell(1).position, FishOn(1).position);
        Assert.Equal("1/100", MainGame.Text("Canvas/RuqinCanvas/Pop/barrackPop/Text"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABattleIsFoughtToTheEndAndTheWinIsClaimed()
    {
        TestEngine.Fresh();
        MainGame.Start();
        MainGame.EnterArena();

        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Down/开战"));
        Engine.Run(0.5f);
        // Three of the player's fish face one enemy, so the bar fills to 3 / (3 + 1) = 0.75.
        Assert.Equal("3", MainGame.Text("Canvas/RuqinCanvas/Top/PK/self/count"));
        Assert.Equal("1", MainGame.Text("Canvas/RuqinCanvas/Top/PK/enemy/count"));
        Assert.Equal(0.75f, Engine.FindPath("Canvas/RuqinCanvas/Top/PK/fillBg/fill").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
        // After 8 s the enemy is gone and the win shows; ruqinLevel is already 2 before the claim,
        // and level 1's win offers no ad button.
        Engine.Run(8);
        Assert.Equal(0, Units("Ruqin/Scene/EnemyFish"));
        Assert.Equal("0", MainGame.Text("Canvas/RuqinCanvas/Top/PK/enemy/count"));
        Assert.True(MainGame.Active("Canvas/RuqinCanvas/Pop/settlePop/content/winTitle"));
        Assert.True(MainGame.Active("Canvas/RuqinCanvas/Pop/settlePop/content/reward/fish"));
        Assert.False(MainGame.Active("Canvas/RuqinCanvas/Pop/settlePop/content/btn/adBtn"));
        Assert.Equal(2, PlayerPrefs.GetInt("ruqinLevel"));

        // Claiming pays 5 diamonds, puts the captured fish in the player's right hand and sets the
        // arena up for level 2 with 3 against 1 again.
        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Pop/settlePop/content/btn/claimBtn"));
        Assert.Equal("5", MainGame.Text("Canvas/Top/diamondBg/count"));
        Assert.Equal(1, PlayerControl.Instance.rightHand.childCount);
        Assert.Equal(3, Units("Ruqin/Scene/SelfFish"));
        Assert.Equal(1, Units("Ruqin/Scene/EnemyFish"));
        Assert.Equal("关卡2", MainGame.Text("Canvas/RuqinCanvas/Down/开战/level"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AtLevelFiveTheTreasureIsWonAndTheAdDoublesTheReward()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("ruqinInit", 1);
        PlayerPrefs.SetInt("ruqinLevel", 5);
        PlayerPrefs.SetString("formatInfo_0", "咸鱼步兵_3");
        MainGame.Start();
        MainGame.EnterArena();

        // At level 5 a 咸鱼步兵_3 wins within 10 s with the treasure among the rewards, counted as 1;
        // the ad claim doubles both, to 10 diamonds and a gift count of 2, and closes the popup.
        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Down/开战"));
        Engine.Run(10);
        Assert.True(MainGame.Active("Canvas/RuqinCanvas/Pop/settlePop/content/reward/gift"));
        Assert.Equal(1, PlayerPrefs.GetInt("treasureCount"));

        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Pop/settlePop/content/btn/adBtn"));
        Assert.Equal("10", MainGame.Text("Canvas/Top/diamondBg/count"));
        Assert.Equal("2", MainGame.Text("Canvas/Top/gift/count"));
        Assert.True(MainGame.Active("Canvas/Top/gift"));
        Assert.False(MainGame.Active("Canvas/RuqinCanvas/Pop/settlePop"));
        Assert.Equal("关卡6", MainGame.Text("Canvas/RuqinCanvas/Down/开战/level"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public async Task AtLevelTwentyThe刺客sDashAndTheBattleRunsOn()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("ruqinInit", 1);
        PlayerPrefs.SetInt("ruqinLevel", 20);
        PlayerPrefs.SetString("formatInfo_0", "咸鱼步兵_3");
        MainGame.Start();
        MainGame.EnterArena();

        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Down/开战"));
        // The dash steps aside until the 刺客 stands clear of the other fish; frames that never end fail here.
        Task frames = Task.Run(() => Engine.Run(3));
        // If Engine.Run never returns, WhenAny yields the 60 s delay task instead and Assert.Same
        // fails.
        Assert.Same(frames, await Task.WhenAny(frames, Task.Delay(TimeSpan.FromSeconds(60))));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnArrowReachesTheStandingFishItFliesAt()
    {
        TestEngine.Fresh();
        MainGame.Start();
        MainGame.EnterArena();
        Transform enemy = Engine.FindPath("Ruqin/Scene/EnemyFish").GetComponentInChildren<FormatFish>().transform;
        // An arrow leaves 0.5 above its archer, here 10 from the enemy.
        Transform arrow = new GameObject("arrow").transform;
        arrow.position = enemy.position + new Vector3(-10, 0.5f, 0);
        bool hit = false;

        // One second of frames must bring the arrow onto the enemy and run the callback.
        arrow.gameObject.AddComponent<BulletAttack>().MoveToTarget(arrow, enemy, () => hit = true);
        Engine.Run(1);
        Assert.True(hit);
    }

    [Fact]
    public void AMagesBeamHitsTheEnemiesAheadOfItAndNoneBehind()
    {
        TestEngine.Fresh();
        MainGame.Start();
        MainGame.EnterArena();
        FormatFish self = Engine.FindPath("Ruqin/Scene/SelfFish").GetComponentInChildren<FormatFish>();
        Transform enemy = Engine.FindPath("Ruqin/Scene/EnemyFish").GetComponentInChildren<FormatFish>().transform;
        // Counts the hit effects the beam leaves under psParent.
        int Hits() => RuqinManager.Instance.psParent.Cast<Transform>().Count(t => t.name == "attackPs3_4(Clone)");
        void Beam(float x)
        {
            Transform beam = new GameObject("beam").transform;
            beam.position = enemy.position + new Vector3(x, 0, 0);
            beam.forward = Vector3.right;
            beam.gameObject.AddComponent<FashiAttack>().Init(1, self, 4);
        }

        // A beam 5 to the left facing +x has the enemy ahead and hits once; one 5 to the right
        // faces away, so the count stays 1.
        Beam(-5);
        Assert.Equal(1, Hits());
        Beam(5);
        Assert.Equal(1, Hits());
    }

    [Fact]
    public void AKnightFrozenInItsChargeEndsTheCharge()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("ruqinInit", 1);
        PlayerPrefs.SetString("formatInfo_0", "鱼骑士_1");
        MainGame.Start();
        MainGame.EnterArena();
        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Down/开战"));
        FormatFish knight = FishOn(0).GetComponentInChildren<FormatFish>();
        Collider body = knight.GetComponent<Collider>();

        // On its first contact the knight charges: its body turns a trigger, and a second later it dashes.
        for (float t = 0; t < 10 && !body.isTrigger; t += Engine.FrameTime) Engine.Step();
        Engine.Run(1.5f);
        knight.OnFrozen();
        // 3.5 s after the freeze the body is solid again and the charge effect qishiPs2 is gone.
        Engine.Run(3.5f);
        Assert.False(body.isTrigger);
        Assert.True(knight.transform.Find("qishiPs2(Clone)") == null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFishFrozenThenStunnedStrikesAtItsOwnRateOnceBothWearOff()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("ruqinInit", 1);
        // The healers find no other kind to heal and stand still while the enemy 步兵 strikes them.
        PlayerPrefs.SetString("formatInfo_0", "鱼奶妈_1");
        MainGame.Start();
        MainGame.EnterArena();
        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Down/开战"));
        Engine.Run(8);
        FormatFish enemy = Engine.FindPath("Ruqin/Scene/EnemyFish").GetComponentInChildren<FormatFish>();

        // Freeze, one second, then a stun on top; 6 s later the enemy must be striking again at
        // its own rate.
        enemy.OnFrozen();
        Engine.Run(1);
        enemy.OnDizz();
        Engine.Run(6);
        // Each strike's effect lasts 3 s: at 1.1 strikes a second, three in the 3 s since the stun wore off.
        Assert.InRange(RuqinManager.Instance.psParent.Cast<Transform>().Count(t => t.name == "attackPs0(Clone)"), 2, 4);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void A寒冰鱼WhoseSkillTargetDiesBeforeTheShotFightsOn()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("ruqinInit", 1);
        PlayerPrefs.SetInt("ruqinLevel", 15);
        PlayerPrefs.SetString("formatInfo_0", "寒冰鱼_1");
        MainGame.Start();
        MainGame.EnterArena();
        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Down/开战"));
        // Two of the three fall at once, so enemies are left when the third's sixth turn, its skill, comes.
        FormatFish[] ice = FishOn(0).GetComponentsInChildren<FormatFish>();
        ice[1].OnAttack(99999);
        ice[2].OnAttack(99999);
        Transform weapon = ice[0].transform.Find("fish/武器");

        // Only the skill swings the weapon this low; its target, the nearest enemy, dies before the shot.
        for (float t = 0; t < 15 && weapon.localPosition.y > -0.6f; t += Engine.FrameTime) Engine.Step();
        Engine.FindPath("Ruqin/Scene/EnemyFish").GetComponentsInChildren<FormatFish>()
            .OrderBy(f => Vector3.Distance(f.transform.position, ice[0].transform.position)).First().OnAttack(99999);
        bool swung = false;
        // Over the next second the weapon must still rise above 1 in some frame, the check coming
        // before each Step: the fish fights on without its target.
        for (float t = 0; t < 1; t += Engine.FrameTime, Engine.Step()) swung |= weapon.localPosition.y > 1;
        Assert.True(swung);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALostBattlePaysOneBone()
    {
        TestEngine.Fresh();
        // Every fish of the line-up was put into the barrack.
        PlayerPrefs.SetInt("ruqinInit", 1);
        MainGame.Start();
        MainGame.EnterArena();

        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Down/开战"));
        // With no fish in the line-up the battle is lost within 1.5 s; the fail button pays one
        // bone, leaves ruqinLevel at 1, and one enemy stands in the arena.
        Engine.Run(1.5f);
        Assert.True(MainGame.Active("Canvas/RuqinCanvas/Pop/settlePop/content/failTitle"));
        Engine.Click(Engine.FindPath("Canvas/RuqinCanvas/Pop/settlePop/content/failBtn"));

        Assert.Equal("1", MainGame.Text("Canvas/Top/boneBg/count"));
        Assert.Equal(1, PlayerPrefs.GetInt("ruqinLevel", 1));
        Assert.Equal(1, Units("Ruqin/Scene/EnemyFish"));
        Assert.Empty(Engine.Exceptions);
    }
}
