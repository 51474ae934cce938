/*
 * Drives the main scene and checks the pond game's economy from start to finish. Each test resets
 * state with TestEngine.Fresh, seeds PlayerPrefs or ES3 before MainGame.Start, then clicks UI
 * paths, drags the player and advances simulated time with Engine.Run or MainGame.FastForward.
 * Results are read back from on-screen texts, which objects are active, PlayerPrefs, and analytics
 * lines captured by MainGame.Printed. MainGame.Restart reloads the scene with the saved state.
 * Every test ends by asserting that Engine.Exceptions stayed empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The pond's economy through the main scene: buffs, money and bone popups, settings, tasks,
/// the offline reward, the tutorial, the cheats and the play-time events.</summary>
public class EconomyTests
{
    // One rewarded ad for that placement: asked for, shown and ended once each, so its handler ran once.
    static void AssertOneAd(string printed, string position)
    {
        // Each pattern is the event name, a space, then anything up to an ad_position field
        // holding exactly this placement. Assert.Single fails if the handler fired twice as well
        // as if it never fired.
        foreach (string e in new[] { "gt_ad_button_click", "gt_ad_show", "gt_ad_show_end" })
            Assert.Single(Regex.Matches(printed, e + " .*\"ad_position\": \"" + position + "\""));
    }

    [Fact]
    public void ADownBuffIsFreeOnceThenPaidByAnAdAndExpDoublesPondXp()
    {
        TestEngine.Fresh();
        MainGame.Start();

        MainGame.Click("Canvas/Down/buff/exp");
        Assert.True(MainGame.Active("Canvas/Pop/UiBuffPop/content/contentImage/exp"));
        // The first use of a buff offers the free button, so no ad is needed.
        MainGame.Click("Canvas/Pop/UiBuffPop/content/freeBtn");
        Engine.Run(1.1f);
        // "09:59" after 1.1 s shows a 600 s buff counting down in whole seconds.
        Assert.Equal("09:59", MainGame.Text("Canvas/Down/buff/exp/time"));

        // Dive: the fish follow and each bite eats a whole clump at level 1 (1 XP, doubled).
        MainGame.Drag(0, 200, 2.5f);
        // A clump counts as eaten once its collider is disabled; passing true also counts inactive
        // clumps.
        int eaten = Engine.FindPath("SeaweedParent").GetComponentsInChildren<Collider>(true).Count(c => !c.enabled);
        Assert.True(eaten > 0);
        // The fill is XP over 100 at level 1, checked to 4 decimal places. For example, 3 clumps
        // give 3 × 2 = 6 XP, so the fill is 0.06.
        Assert.Equal(2f * eaten / 100, Engine.FindPath("Canvas/Top/levelBg/fill").GetComponent<UnityEngine.UI.Image>().fillAmount, 4);

        // After the first grant, the free button is gone and the only way to pay is through the
        // ad.
        MainGame.FastForward(300);
        MainGame.Click("Canvas/Down/buff/exp");
        Assert.False(MainGame.Active("Canvas/Pop/UiBuffPop/content/freeBtn"));
        AssertOneAd(MainGame.Printed(() => MainGame.Click("Canvas/Pop/UiBuffPop/content/adBtn")), "Buff_exp");
        // The ad restarts the stored duration at the full 600 s.
        Assert.Equal(600, PlayerPrefs.GetInt("buffTime_exp"));
        Assert.False(MainGame.Active("Canvas/Pop/UiBuffPop"));
        // The regrant runs its full 600 s; the first grant's countdown does not end it early.
        MainGame.FastForward(400);
        // The regrant came about 303.6 s after the first grant, so the first grant's 600 s would
        // have ended about 296 s into these 400 s. The particles are still on, so the regrant's
        // own timer is what counts.
        Assert.True(MainGame.Active("Canvas/Down/buff/exp/ps"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AResumeEndsABuffThatRanOutOfflineAndKeepsThePopupsCloseDelay()
    {
        TestEngine.Fresh();
        // Marks the ice buff's guide as seen.
        PlayerPrefs.SetInt("buffGuide_ice", 1);
        MainGame.Start();
        Engine.Run(1);
        MainGame.Click("Canvas/Down/buff/ice");
        MainGame.Click("Canvas/Pop/UiBuffPop/content/freeBtn");

        // Away for longer than the ice buff's 300 s, leaving within the popup's 0.1 s close delay.
        Engine.Pause(true);
        // The timestamp is written while paused, in DateTime.ToBinary form, so the resume sees an
        // absence of 400 s. That is longer than the ice buff's 300 s.
        PlayerPrefs.SetString("offlineTime", DateTime.Now.AddSeconds(-400).ToBinary().ToString());
        Engine.Pause(false);
        // The 1.5 s let the popup's delayed close finish after the resume.
        Engine.Run(1.5f);

        // The trail is the ice buff's effect, so it being off means the buff ended.
        Assert.False(MainGame.Active("WalkMan/trail"));
        // The open-popup counter is back to zero, so the delayed close still ran across the pause.
        Assert.Equal(0, MainManager.Instance.popCount);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AWaterPickupOpensItsTopBuffAfterOneAndAHalfSeconds()
    {
        TestEngine.Fresh();
        MainGame.Start();
        MainGame.Drag(0, 200, 2.5f);
        Transform player = PlayerControl.Instance.transform;
        // A woniu pickup beside the swimming player, as WaterBuffManager spawns one.
        Transform pickup = UnityEngine.Object.Instantiate(WaterBuffManager.Instance.buffGos[2]).transform;
        pickup.GetComponent<WaterBuffCell>().type = "woniu";
        pickup.position = player.position + new Vector3(3, 0, 0);
        // Registering the pickup in buffTransList is what lets the manager notice the player
        // reaching it.
        WaterBuffManager.Instance.buffTransList.Add(pickup);

        MainGame.Drag(0, 0, 0);
        // The checks at 1.4 s and then 1.6 s bracket the 1.5 s delay before the popup opens.
        Engine.Run(1.4f);
        Assert.False(MainGame.Active("Canvas/Pop/WaterBuffPop"));
        Engine.Run(0.2f);
        Assert.True(MainGame.Active("Canvas/Pop/WaterBuffPop/content/contentImage/woniu"));

        MainGame.Click("Canvas/Pop/WaterBuffPop/content/freeBtn");
        // No time passes after the click, so the woniu buff shows its full 300 s.
        Assert.Equal("05:00", MainGame.Text("Canvas/Top/buff/woniu/time"));
        // Unity's overloaded == makes a destroyed object equal null, so the pickup was destroyed.
        Assert.True(pickup == null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheMoneyPopupsAdPaysGoldAndTheFishIsBoughtOnlyOnceItCanBePaid()
    {
        TestEngine.Fresh();
        MainGame.Start();
        MainGame.Drag(-200, 50, 2.25f);

        // With 0 gold the purchase fails: the gold stays at 0, the fish count keeps its default of
        // 1, and MoneyPop offers 3000.
        MainGame.Click("Canvas/Pop/guanli/content/upgradeBtn");
        Assert.Equal("0", MainGame.Text("Canvas/Top/goldBg/count"));
        Assert.Equal(1, PlayerPrefs.GetInt("fishCount", 1));
        Assert.Equal("立即获得金币+" + Conversion.StringUnit(3000d), MainGame.Text("Canvas/Pop/MoneyPop/content/reward"));

        AssertOneAd(MainGame.Printed(() => MainGame.Click("Canvas/Pop/MoneyPop/content/adBtn")), "金币补足");
        Assert.Equal(Conversion.StringUnit(3000d), MainGame.Text("Canvas/Top/goldBg/count"));
        Assert.False(MainGame.Active("Canvas/Pop/MoneyPop"));

        MainGame.Click("Canvas/Pop/guanli/content/upgradeBtn");
        // 3000 − 2990 shows that the second fish costs 10 gold.
        Assert.Equal(Conversion.StringUnit(2990d), MainGame.Text("Canvas/Top/goldBg/count"));
        Assert.Equal(2, PlayerPrefs.GetInt("fishCount", 1));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheBonePopupsAdPaysBonesOncePerClaimAndBonesAreSpentOnlyWhenTheyCover()
    {
        TestEngine.Fresh();
        // Unlocks the invasion mode, skips the bone tip guide and sets the pond to level 3.
        PlayerPrefs.SetInt("unlockRuqin", 1);
        PlayerPrefs.SetInt("boneTipGuide", 1);
        PlayerPrefs.SetInt("yutangLevel", 3);
        MainGame.Start();
        // What the walk from the 物种入侵 pad ends in: the defence canvas comes up.
        RuqinManager.Instance.EnterRuqin();
        Engine.Run(2.5f);
        const string buy = "Canvas/RuqinCanvas/Down/抽卡/btn";

        // With 0 bones the draw fails: formatInfo_1 keeps its default, and the popup shows 3
        // claims left for the day.
        MainGame.Click(buy);
        Assert.Equal("0", MainGame.Text("Canvas/Top/boneBg/count"));
        Assert.Equal("null_1", PlayerPrefs.GetString("formatInfo_1", "null_1"));
        Assert.Equal("今日剩余领取次数:3", MainGame.Text("Canvas/Pop/BonePop/content/remain"));

        AssertOneAd(MainGame.Printed(() => MainGame.Click("Canvas/Pop/BonePop/content/adBtn")), "鱼骨补足");
        // One ad claim pays 600 bones and uses up one of the three daily claims.
        Assert.Equal("600", MainGame.Text("Canvas/Top/boneBg/count"));
        Assert.Equal(2, PlayerPrefs.GetInt("boneRemainCount"));
        Assert.False(MainGame.Active("Canvas/Pop/BonePop"));

        MainGame.Click(buy);
        // 600 − 500 shows that a draw costs 100 bones, and a card is now stored in formatInfo_1.
        Assert.Equal("500", MainGame.Text("Canvas/Top/boneBg/count"));
        Assert.NotEqual("null_1", PlayerPrefs.GetString("formatInfo_1", "null_1"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SettingsSwitchPersistAndSilenceSoundsAndVibration()
    {
        TestEngine.Fresh();
        MainGame.Start();
        const string pop = "Canvas/Pop/SettingPop/content/";
        // A local function, so each call queries the AudioSources under Managers again.
        AudioSource[] Sounds() => Engine.FindPath("Managers").GetComponentsInChildren<AudioSource>();

        MainGame.Click("Canvas/Top/setting");
        MainGame.Click(pop + "music/Button");
        MainGame.Click(pop + "haptic/Button");
        // The counts are taken after both switches are off. Closing the popup must then add no
        // vibration and no new sound.
        int vibrations = Handheld.VibrateCount, sounds = Sounds().Length;
        MainGame.Click(pop + "back");
        Assert.Equal(vibrations, Handheld.VibrateCount);
        Assert.Equal(sounds, Sounds().Length);

        // After the reload both switches still read off, so they persisted.
        MainGame.Restart();
        foreach (string s in new[] { "music", "haptic" })
        {
            Assert.False(Engine.FindPath(pop + s + "/open").gameObject.activeSelf);
            Assert.True(Engine.FindPath(pop + s + "/close").gameObject.activeSelf);
        }
        // The remaining music source is muted.
        Assert.True(Assert.Single(Sounds()).mute);
        MainGame.Click("Canvas/Top/setting");
        MainGame.Click(pop + "haptic/Button");
        // Turning haptics back on stores 1, and closing the popup then vibrates exactly once.
        Assert.Equal(1, PlayerPrefs.GetInt("haptic"));
        MainGame.Click(pop + "back");
        Assert.Equal(1, Handheld.VibrateCount - vibrations);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheTaskBarShowsTheCurrentTasksProgressAndAClaimPaysAndMovesOn()
    {
        TestEngine.Fresh();
        // Sets chuanfuLevel to 2 and meat collected to 100.
        PlayerPrefs.SetInt("chuanfuLevel", 2);
        ES3.Save("taskYurou", 100d);
        MainGame.Start();
        Engine.Run(0.2f);

        // The meat task is full at 100/100, so its claim button shows, with a reward of 10
        // diamonds.
        Assert.Equal("获取鱼肉(100/100)", MainGame.Text("Canvas/Down/task/content"));
        Assert.Equal("x10", MainGame.Text("Canvas/Down/task/reward"));
        Assert.True(MainGame.Active("Canvas/Down/task/claim"));

        MainGame.Click("Canvas/Down/task/fill");
        Engine.Run(0.2f);
        Assert.Equal("10", MainGame.Text("Canvas/Top/diamondBg/count"));
        // After the claim the bar moves to the next task, fish count at 1/5, which is not yet
        // claimable.
        Assert.Equal("鱼群数量达到(1/5)", MainGame.Text("Canvas/Down/task/content"));
        Assert.False(MainGame.Active("Canvas/Down/task/claim"));
        // Clicking an unfinished task pays nothing; diamonds stay at 10.
        MainGame.Click("Canvas/Down/task/fill");
        Assert.Equal("10", MainGame.Text("Canvas/Top/diamondBg/count"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheOfflineRewardShowsTheTimeAwayAndPaysOnceOrDoubleThroughAnAd()
    {
        TestEngine.Fresh();
        // A local function, so the same ten-minute absence can be seeded again for the restart.
        void TenMinutesAgo() => PlayerPrefs.SetString("offlineTime", DateTime.Now.AddMinutes(-10).ToBinary().ToString());
        TenMinutesAgo();
        MainGame.Start();

        // One fish: 100 meat a fish, /10 * 15 * 10 minutes / 5.
        Assert.StartsWith("00:10:", MainGame.Text("Canvas/Pop/OfflinePop/content/offlineTime"));
        // 1 × 100 / 10 × 15 × 10 / 5 = 300.
        Assert.Equal("300", MainGame.Text("Canvas/Pop/OfflinePop/content/reward"));
        MainGame.Click("Canvas/Pop/OfflinePop/content/backBtn");
        // Closing with the back button pays the shown reward once.
        Assert.Equal("300", MainGame.Text("Canvas/Top/goldBg/count"));

        MainGame.Restart(TenMinutesAgo);
        AssertOneAd(MainGame.Printed(() => MainGame.Click("Canvas/Pop/OfflinePop/content/adBtn")), "双倍离线");
        // 300 from the first visit plus double 300 through the ad gives 900.
        Assert.Equal("900", MainGame.Text("Canvas/Top/goldBg/count"));
        Assert.False(MainGame.Active("Canvas/Pop/OfflinePop"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheTutorialStartsAtItsFirstHintOpensTheCookingBuildingsAtStepFiveAndTheirIncomeShows()
    {
        TestEngine.Fresh();
        MainGame.Start();
        // A fresh save starts at guide step 1 with both its world hint and its canvas hint on.
        Assert.Equal(1, PlayerPrefs.GetInt("guideIndex"));
        Assert.True(MainGame.Active("GuideParent/guide1") && MainGame.Active("Canvas/Guide/guide1"));
        MainGame.Drag(-100, 100, 0.8f);
        // Before step 5, walking this way does not open the building unlock.
        Assert.False(MainGame.Active("Canvas/Pop/buildUnlock"));

        // Step 5: the fish have grown fat twice and the player has come back ashore.
        MainGame.Restart(() => PlayerPrefs.SetInt("guideIndex", 5));
        // Gives 150 gold to pay for the unlock.
        MoneyManager.Instance.GetMoney(150);
        MainGame.Drag(-250, 100, 1.5f);
        // Coming ashore at step 5 moves the guide to step 6.
        Assert.Equal(6, PlayerPrefs.GetInt("guideIndex"));
        Assert.True(MainGame.Active("Canvas/Guide/guide6"));
        MainGame.Drag(200, 0, 0.85f);
        MainGame.Click("Canvas/Pop/buildUnlock/content/unlockBtn");
        Assert.Equal(7, PlayerPrefs.GetInt("guideIndex"));
        Assert.False(MainGame.Active("Canvas/Guide/guide6"));
        // The income shows on the top bar: rate 1 (2 at level 2) every 5 s, times 15, a minute.
        Assert.Equal("180/m", MainGame.Text("Canvas/Top/goldBg/reward/count"));
        Engine.Run(0.2f);
        MainGame.Drag(0, 0, 0);
        MainGame.Click("Canvas/Pop/buildUpgrade/content/upgradeBtn");
        // Level 2 doubles the rate to 2, so 2 × 12 × 15 = 360.
        Assert.Equal("360/m", MainGame.Text("Canvas/Top/goldBg/reward/count"));
        MainGame.Restart();
        // The income rate is still 360 after a reload, so the upgrade persisted.
        Assert.Equal("360/m", MainGame.Text("Canvas/Top/goldBg/reward/count"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheCheatButtonsAndKeysDoWhatTheirHandlersSay()
    {
        TestEngine.Fresh();
        MainGame.Start();
        const string cheat = "Canvas/Cheat/";
        MainGame.Click(cheat + "gold");
        MainGame.Click(cheat + "diamond");
        MainGame.Click(cheat + "bone");
        Assert.Equal(Conversion.StringUnit(1e8), MainGame.Text("Canvas/Top/goldBg/count"));
        Assert.Equal(Conversion.StringUnit(1000d), MainGame.Text("Canvas/Top/diamondBg/count"));
        Assert.Equal(Conversion.StringUnit(2000d), MainGame.Text("Canvas/Top/boneBg/count"));

        // Going down from level 1 stays at 1; going up then reaches 2, and going down again
        // returns to 1.
        MainGame.Click(cheat + "yutangDown");
        Assert.Equal("1", MainGame.Text("Canvas/Top/levelBg/level"));
        MainGame.Click(cheat + "yutangUp");
        Assert.Equal("2", MainGame.Text("Canvas/Top/levelBg/level"));
        MainGame.Click(cheat + "yutangDown");
        Assert.Equal(1, PlayerPrefs.GetInt("yutangLevel"));
        Transform clump = Engine.FindPath("SeaweedParent").GetChild(0);
        MainGame.Click(cheat + "shuicao");
        // The shuicao cheat destroys the seaweed clumps.
        Assert.True(clump == null);

        // Non-numeric input leaves ruqinLevel at its default of 1; "4" then sets it.
        Engine.FindPath(cheat + "input").GetComponent<UnityEngine.UI.InputField>().text = "x";
        MainGame.Click(cheat + "level");
        Assert.Equal(1, PlayerPrefs.GetInt("ruqinLevel", 1));
        Engine.FindPath(cheat + "input").GetComponent<UnityEngine.UI.InputField>().text = "4";
        MainGame.Click(cheat + "level");
        Assert.Equal(4, PlayerPrefs.GetInt("ruqinLevel"));

        Input.PressKey(KeyCode.F);
        Engine.Step();
        // F adds one fish, shown both in the top count and in the FishCell objects under FlockBox.
        Assert.Equal("2", MainGame.Text("Canvas/Top/countBg/count"));
        Assert.Equal(2, Engine.FindPath("FlockBox").GetComponentsInChildren<FishCell>().Length);
        Input.PressKey(KeyCode.Z);
        Engine.Step();
        // Z raises the pond one level and opens its popup.
        Assert.True(MainGame.Active("Canvas/Pop/yutang"));
        Assert.Equal(2, PlayerPrefs.GetInt("yutangLevel"));
        Assert.Equal("2", MainGame.Text("Canvas/Top/levelBg/level"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EachMinuteOfPlayPrintsTheOnlineTimeEventAndBattleMinutesTheirOwn()
    {
        TestEngine.Fresh();
        // Both counters are seeded just short of a whole minute, 60 s and 120 s, so they cross it
        // within 2.1 s, giving playTime 1 and 2.
        PlayerPrefs.SetFloat("CurPlayTime", 58);
        PlayerPrefs.SetFloat("CurPlayBattleTime", 119);
        string printed = MainGame.Printed(() =>
        {
            MainGame.Start();
            Engine.Run(2.1f);
        });
        Assert.Single(Regex.Matches(printed, "online_time \\{\"playTime\":\"1\""));

        // Past x 45 counts as the battle side.
        printed = MainGame.Printed(() =>
        {
            MainGame.Drag(200, 0, 3f);
            Engine.Run(1);
        });
        Assert.Single(Regex.Matches(printed, "online_battle_time \\{\"playTime\":\"2\""));
        // While on the battle side, only the battle counter runs, so no online_time event is
        // printed.
        Assert.DoesNotMatch("online_time", printed);
        Assert.Empty(Engine.Exceptions);
    }
}
