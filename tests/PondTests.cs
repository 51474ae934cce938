/*
 * Pond and economy tests that drive the main scene through MainGame's drags and clicks. Each test
 * first clears the save with TestEngine.Fresh. It then seeds PlayerPrefs or ES3 before
 * MainGame.Start, because the game reads these values as it loads. Each test ends by checking
 * saved values, Canvas texts or building labels, and that Engine.Exceptions is empty. The helpers
 * read world-space TextMesh labels, gold from ES3, and analytics events in text captured by
 * MainGame.Printed. A clump of seaweed counts as eaten while its y scale is exactly 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The pond and economy jobs, played through the main scene as a player does.</summary>
public class PondTests
{
    /// <summary>
    /// Building labels are world-space TextMesh components, not the Canvas UI Text that
    /// MainGame.Text reads.
    /// </summary>
    static string TextMesh(string path) => Engine.FindPath(path).GetComponent<TextMesh>().text;

    /// <summary>
    /// Gold is kept in ES3 as a double and reads as 0 when never saved.
    /// </summary>
    static double Gold => ES3.Load("goldCount", 0d);

    // How many times the game sent that analytics event.
    static int Events(string printed, string name) => Regex.Matches(printed, @"\[event\] " + name + " ").Count;

    /// <summary>
    /// This is an exact float comparison, so a clump that has started to grow back no longer
    /// counts.
    /// </summary>
    static List<Transform> EatenSeaweed() =>
        Engine.FindPath("SeaweedParent").Cast<Transform>().Where(c => c.localScale.y == 0).ToList();

    [Fact]
    public void DivingFishEatSeaweedThatRegrowsAndFillsThePondBar()
    {
        // The same checks run twice, each time on a fresh save: first without the cuishu buff,
        // then with it.
        foreach (bool cuishu in new[] { false, true })
        {
            TestEngine.Fresh();
            MainGame.Start();
            if (cuishu)
            {
                // The buff is taken before the dive, so the regrowth timed below runs at the
                // buffed rate.
                MainGame.Click("Canvas/Down/buff/cuishu");
                MainGame.Click("Canvas/Pop/UiBuffPop/content/freeBtn");
                Engine.Run(0.2f);
            }
            // The first fish of the flock is kept, to check that it grew and stayed near the
            // player.
            Transform fish = FishManager.Instance.allFish[0];

            // Straight ahead into the water, where the flock eats round the player.
            MainGame.Drag(0, 100, 2.5f);
            // Half a second after release lets the last bites land before the seaweed is counted.
            Engine.Run(0.5f);

            List<Transform> eaten = EatenSeaweed();
            Assert.NotEmpty(eaten);
            // While an eaten clump waits to regrow, its collider stays off.
            Assert.All(eaten, c => Assert.False(c.GetComponent<Collider>().enabled));
            Assert.True(fish.localScale.x > 1);
            Assert.True(Vector3.Distance(fish.position, PlayerControl.Instance.transform.position) < 10);
            // The expected fill is the number of clumps eaten over the first entry of
            // yutangUpgradeExp, compared to four decimals.
            float fill = eaten.Count / GameData.Instance.yutangUpgradeExp[0];
            Assert.Equal(fill, Engine.FindPath("Canvas/Top/levelBg/fill").GetComponent<Image>().fillAmount, 4);
            // The percent text is the fill times 100 with one decimal, so a fill of 0.125 shows as
            // "12.5%".
            Assert.Equal((fill * 100).ToString("F1") + "%", MainGame.Text("Canvas/Top/levelBg/percent"));

            // Regrowth takes 180 s, 90 s with the cuishu buff (fast-forwarded, the save queue lags a few seconds).
            float regrow = cuishu ? 90 : 180;
            // The first step is 175 s (85 s with the buff): nothing may have regrown yet.
            MainGame.FastForward(regrow - 5);
            Assert.Equal(eaten.Count, EatenSeaweed().Count);
            // Twenty more seconds, 195 s (105 s) in total, covers the save lag, so every clump
            // must be back with its collider on.
            MainGame.FastForward(20);
            Assert.Empty(EatenSeaweed());
            Assert.All(eaten, c => Assert.True(c.GetComponent<Collider>().enabled));
            // Pond exp equals the count of clumps eaten, one each, and regrowth leaves it as it
            // was.
            Assert.Equal(eaten.Count, PlayerPrefs.GetFloat("yutangExp"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void ACapturedFishKeepsTheSizeItAteToOverARestart()
    {
        TestEngine.Fresh();
        // The save is given one captured fish, whose size is stored under fishFat_2001.
        PlayerPrefs.SetInt("fuluFishCount", 1);
        MainGame.Start();

        MainGame.Drag(0, 100, 2.5f);
        // A fish saves its size 3 to 5 s after a bite.
        Engine.Run(6);
        // The default of 1 means a size above 1 can only come from a value the fish saved after
        // eating.
        float size = PlayerPrefs.GetFloat("fishFat_2001", 1);
        Assert.True(size > 1);

        MainGame.Restart();
        // After the restart, the captured fish loads at exactly the saved scale.
        Assert.Equal(size, FishManager.Instance.allFishFulu[0].localScale.x);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EatenSeaweedQueuesOneRegrowthSaveACell()
    {
        TestEngine.Fresh();
        // Ten fish in the flock eat many clumps at once, which fills the regrowth queue.
        PlayerPrefs.SetInt("fishCount", 10);
        MainGame.Start();

        MainGame.Drag(0, 100, 8);
        Engine.Run(10);
        // Clumps with their collider off are the ones waiting to regrow.
        int regrowing = Engine.FindPath("SeaweedParent").Cast<Transform>().Count(c => !c.GetComponent<Collider>().enabled);
        Assert.True(regrowing > 0);
        // The queue may already have saved some entries, but it can never hold more than one per
        // regrowing clump.
        Assert.InRange(SeaweedManager.Instance.seaweedReviveList.Count, 0, regrowing);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void UpgradingThePondRaisesItsLevelRebuildsTheSeaweedAndPaysDiamonds()
    {
        TestEngine.Fresh();
        MainGame.Start();
        // This adds exactly the exp the level-1 upgrade requires, so the upgrade button can act.
        YutangManager.Instance.AddExp(GameData.Instance.yutangUpgradeExp[0]);
        Transform seaweed = Engine.FindPath("SeaweedParent");
        Transform oldClump = seaweed.GetChild(0);

        MainGame.Click("Canvas/Top/levelBg/upgrade");
        // At level 1 the second requirement row is hidden, so only the exp is needed.
        Assert.False(MainGame.Active("Canvas/Pop/yutangUpgrade/content/require2"));
        MainGame.Click("Canvas/Pop/yutangUpgrade/content/adBtn");

        Assert.Equal(2, PlayerPrefs.GetInt("yutangLevel"));
        Assert.Equal(0, PlayerPrefs.GetFloat("yutangExp"));
        Assert.Equal("2", MainGame.Text("Canvas/Top/levelBg/level"));
        Assert.Equal("0.0%", MainGame.Text("Canvas/Top/levelBg/percent"));
        // Unity's == returns true for a destroyed object, which shows the old seaweed was replaced
        // rather than kept.
        Assert.True(oldClump == null);
        // The level-2 pond is rebuilt with 840 clumps that use the seaweed1 material.
        Assert.Equal(840, seaweed.childCount);
        Assert.Equal("seaweed1", seaweed.GetChild(0).GetComponent<MeshRenderer>().material.name);
        // This is integer division: a table value of 305 would give 30 diamonds on upgrade.
        int reward = GameData.Instance.yutangUpgradeReward[0] / 10;
        Assert.True(MainGame.Active("Canvas/Pop/yutang"));
        Assert.Equal(reward, PlayerPrefs.GetFloat("diamondCount"));

        // The pop's ad pays nine times more, once.
        string printed = MainGame.Printed(() =>
        {
            MainGame.Click("Canvas/Pop/yutang/content/adBtn");
            Engine.Run(0.5f);
        });
        // The ad adds nine times the first payment, so 30 becomes 300 in total.
        Assert.Equal(reward * 10, PlayerPrefs.GetFloat("diamondCount"));
        Assert.Equal((reward * 10).ToString(), MainGame.Text("Canvas/Top/diamondBg/count"));
        Assert.False(MainGame.Active("Canvas/Pop/yutang"));
        // Each of the three ad events is printed exactly once, so one ad ran.
        foreach (string e in new[] { "gt_ad_button_click", "gt_ad_show", "gt_ad_show_end" }) Assert.Equal(1, Events(printed, e));

        // Level 2 needs ten cleared defence stages.
        YutangManager.Instance.AddExp(GameData.Instance.yutangUpgradeExp[1]);
        // With the level-2 exp added, the upgrade dialog marks the stage requirement as undone.
        MainGame.Click("Canvas/Top/levelBg/upgrade");
        Assert.True(MainGame.Active("Canvas/Pop/yutangUpgrade/content/require2/undone"));
        // The ad button is refused with the tip, and the level stays at 2.
        MainGame.Click("Canvas/Pop/yutangUpgrade/content/adBtn");
        Assert.Equal("条件不满足", MainGame.Text("Canvas/tip(Clone)/Text"));
        Assert.Equal(2, PlayerPrefs.GetInt("yutangLevel"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LandingOnTheProcessingPlantTurnsFatFishIntoFood()
    {
        TestEngine.Fresh();
        // The flock's first fish starts fat, at 1.8, before the scene reads it.
        PlayerPrefs.SetFloat("fishFat_1", 1.8f);
        MainGame.Start();

        // 初始加工 lies 25 to the left and 10 ahead of the start.
        MainGame.Drag(-250, 100, 1.5f);
        // The extra 1.5 s lets the player stop on the plant and the plant process the fish.
        Engine.Run(1.5f);

        // The fat fish yields the full level-1 cap, yurouMax[0]. The top bar and the building
        // label both show that amount through StringUnit.
        double food = GameData.Instance.yurouMax[0];
        Assert.Equal(food, ES3.Load("foodCount", 0d));
        Assert.Equal(Conversion.StringUnit(food), MainGame.Text("Canvas/Top/foodBg/count"));
        Assert.Equal(Conversion.StringUnit(food), TextMesh("Building/初始加工/translate/cur/count"));
        // At least one piece of the food pile on the building is shown.
        Assert.Contains(Engine.FindPath("Building/初始加工/FishFood").Cast<Transform>(), t => t.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFatCapturedFishIsProcessedIntoItsWeightInFood()
    {
        TestEngine.Fresh();
        // One captured fish with a fat of 1.8 has to be processed like the flock's fish.
        PlayerPrefs.SetInt("fuluFishCount", 1);
        PlayerPrefs.SetFloat("fishFat_2001", 1.8f);
        MainGame.Start();

        // 初始加工 lies 25 to the left and 10 ahead of the start.
        MainGame.Drag(-250, 100, 1.5f);
        Engine.Run(1.5f);
        Assert.Equal(GameData.Instance.yurouMax[0], ES3.Load("foodCount", 0d));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFishCaughtDuringPlayEatsAgainstThePondsCapAndIsProcessedIntoFood()
    {
        TestEngine.Fresh();
        MainGame.Start();
        // V is pressed and a second of frames runs before the drags begin.
        Input.PressKey(KeyCode.V);
        Engine.Run(1);

        // A dive, back to the start, then 25 to the left and 4 behind onto 初始加工.
        MainGame.Drag(0, 100, 2.5f);
        MainGame.Drag(0, -100, 2.5f);
        // This 1.41 s drag ends on the plant, 25 to the left and 4 behind the start.
        MainGame.Drag(-250, -40, 1.41f);
        Engine.Run(3);
        // The flock's fish is fat, worth its cap; the caught one adds what it ate of the same cap.
        double cap = GameData.Instance.yurouMax[0];
        // The flock's fat fish gives the cap. The caught fish adds at least 1 more and at most
        // another cap, so food lies between cap + 1 and 2 × cap.
        Assert.InRange(ES3.Load("foodCount", 0d), cap + 1, 2 * cap);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheFoodPileIsDrawnAgainstTheWorkersLevel()
    {
        TestEngine.Fresh();
        // Half the level-1 cap of 500.
        ES3.Save("foodCount", 250d);
        MainGame.Start();
        // A second frame lets the pile be drawn from the loaded amount.
        Engine.Step();

        Transform pile = Engine.FindPath("Building/初始加工/FishFood");
        // Half the cap, 250 of 500, shows 7 pieces of the pile.
        Assert.Equal(7, pile.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BuyingAFishAtTheManagementHouseAddsOneToTheFlock()
    {
        TestEngine.Fresh();
        MainGame.Start();
        // The player is given exactly the first price, so a single purchase brings gold to 0.
        double price = GameData.Instance.yuqunXiaohaoCount[0];
        MoneyManager.Instance.GetMoney(price);

        // A 2.25 s drag ends on the management house and opens its guanli dialog.
        MainGame.Drag(-200, 50, 2.25f);
        MainGame.Click("Canvas/Pop/guanli/content/upgradeBtn");
        // The count rises to 2 in the save, in the manager's list, in FlockBox and in the top bar.
        Assert.Equal(2, PlayerPrefs.GetInt("fishCount"));
        Assert.Equal(2, FishManager.Instance.allFish.Count);
        Assert.Equal(2, Engine.FindPath("FlockBox").childCount);
        Assert.Equal("2", MainGame.Text("Canvas/Top/countBg/count"));
        Assert.Equal(0, Gold);
        Assert.Equal("0", MainGame.Text("Canvas/Top/goldBg/count"));

        // Without the gold for the next one.
        MainGame.Click("Canvas/Pop/guanli/content/upgradeBtn");
        // With 0 gold the purchase is refused: a tip shows, MoneyPop opens and the count stays at
        // 2.
        Assert.Equal("金币不足!", MainGame.Text("Canvas/tip(Clone)/Text"));
        Assert.True(MainGame.Active("Canvas/Pop/MoneyPop"));
        Assert.Equal(2, PlayerPrefs.GetInt("fishCount"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PastTheLastPriceTheManagementHouseSellsFishAtThatPrice()
    {
        TestEngine.Fresh();
        // The next purchase is the table's 50th and last.
        const int prices = 50;
        // With 50 fish saved, the next purchase is priced at yuqunXiaohaoCount[49].
        PlayerPrefs.SetInt("fishCount", prices);
        MainGame.Start();
        double last = GameData.Instance.yuqunXiaohaoCount[prices - 1];
        // Gold for exactly two purchases at the last price, so both end at 0 only if the price
        // stays at the last entry after the table ends.
        MoneyManager.Instance.GetMoney(2 * last);

        MainGame.Drag(-200, 50, 2.25f);
        MainGame.Click("Canvas/Pop/guanli/content/upgradeBtn");
        MainGame.Click("Canvas/Pop/guanli/content/upgradeBtn");
        Assert.Equal(prices + 2, PlayerPrefs.GetInt("fishCount"));
        Assert.Equal(0, Gold);

        // Off the pad and back: it opens again.
        MainGame.Click("Canvas/Pop/guanli/content/backBtn");
        // A short run lets the dialog close before the player moves.
        Engine.Run(0.2f);
        // Stepping off the pad and back onto it reopens the dialog.
        MainGame.Drag(100, 0, 0.5f);
        MainGame.Drag(-100, 0, 0.5f);
        Assert.True(MainGame.Active("Canvas/Pop/guanli"));
        // The price shown for the 53rd fish is still the table's last price.
        Assert.Equal(Conversion.StringUnit(last), MainGame.Text("Canvas/Pop/guanli/content/upgradeBtn/price"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheWorkerCarriesFoodAndTheBoatmanSellsWhatTheKitchenMakes()
    {
        TestEngine.Fresh();
        // Level 1 unlocks 刺身, and 100 food waits on the pile for the worker.
        PlayerPrefs.SetInt("cishenLevel", 1);
        ES3.Save("foodCount", 100d);
        MainGame.Start();

        // FastForward runs 20 s of game time, enough for the worker to empty the pile and the
        // boatman to load.
        MainGame.FastForward(20);
        // A default of 1 means only a saved 0 passes, so the pile was saved empty.
        Assert.Equal(0, ES3.Load("foodCount", 1d));
        Assert.True(ES3.Load("cishenCurCount", 0d) > 0);
        double load = ES3.Load("chuanfuCurCount", 0d);
        Assert.True(load > 0);
        // The boat label shows the load against the boatman's capacity of 50.
        Assert.Equal(Conversion.StringUnit(load) + "/50", TextMesh("Building/boatTop/count"));

        MainGame.FastForward(20);
        // After the next 20 s the whole load has been sold at 15 gold a unit, and the boat is
        // saved empty.
        Assert.Equal(load * 15, Gold);
        Assert.Equal(Conversion.StringUnit(load * 15), MainGame.Text("Canvas/Top/goldBg/count"));
        Assert.Equal(0, ES3.Load("chuanfuCurCount", 1d));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheWorkersLoadIsKeptOverARestart()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("cishenLevel", 1);
        ES3.Save("foodCount", 100d);
        MainGame.Start();
        // Within 2 s the worker has taken a full load of 50 from the 100 on the pile.
        Engine.Run(2);
        Assert.Equal("50/50", TextMesh("Building/walkTop/count"));

        MainGame.Restart();
        Engine.Run(1);
        // Still full, he leaves the rest on the pile.
        Assert.Equal("50/50", TextMesh("Building/walkTop/count"));
        // The load survives the restart. A full worker takes no more, so 50 stays on the pile.
        Assert.Equal(50, ES3.Load("foodCount", 0d));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void With烤鱼UnlockedBefore刺身TheWorkerAndTheBoatmanServeIt()
    {
        TestEngine.Fresh();
        // Only 烤鱼 is unlocked, so the worker and the boatman must use its stop instead of 刺身's.
        PlayerPrefs.SetInt("kaoyuLevel", 1);
        ES3.Save("foodCount", 100d);
        ES3.Save("kaoyuNextCount", 20d);
        MainGame.Start();

        // Both reach 烤鱼's stop in about 10 s.
        Engine.Run(12);
        // The worker's load of 50 goes into 烤鱼's input, and the boatman takes all 20 it had made.
        Assert.Equal(50, ES3.Load("kaoyuCurCount", 0d));
        Assert.Equal(20, ES3.Load("chuanfuCurCount", 0d));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ANearlyFullKitchenCooksNoMoreThanItsInputHolds()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("kaoyuLevel", 1);
        // A cycle of 5 has room for 3 in the store of 250, but only 2 come in.
        ES3.Save("kaoyuCurCount", 2d);
        ES3.Save("kaoyuNextCount", 247d);
        MainGame.Start();

        Engine.Run(5.5f);
        // One cycle can cook at most 3 more (250 − 247). Only 2 are in the input, so the input
        // drops to 0 and the store rises to 249.
        Assert.Equal(0, ES3.Load("kaoyuCurCount", 1d));
        Assert.Equal(249, ES3.Load("kaoyuNextCount", 0d));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ACookingBuildingIsUnlockedProducesAndIsUpgradedWithTheWorkers()
    {
        TestEngine.Fresh();
        // The save starts at tutorial step 7, where the building tutorial begins.
        PlayerPrefs.SetInt("guideIndex", 7);
        MainGame.Start();
        MoneyManager.Instance.GetMoney(10000);
        const string translate = "Building/刺身/Go/translate/";

        // 刺身 lies 10 to the left and 10 ahead.
        MainGame.Drag(-100, 100, 0.79f);
        // Unlocking costs 50 gold (10000 → 9950) and shows the building's cooking view with 5
        // waiting.
        MainGame.Click("Canvas/Pop/buildUnlock/content/unlockBtn");
        Assert.Equal(1, PlayerPrefs.GetInt("cishenLevel"));
        Assert.Equal(9950, Gold);
        Assert.False(MainGame.Active("Building/刺身/Not_Unlock"));
        Assert.Equal("5", TextMesh(translate + "cur"));

        // One fish a cycle of 5 s.
        MainGame.FastForward(4);
        // At 4 s the first 5 s cycle has not ended, so nothing is cooked yet.
        Assert.Equal("5", TextMesh(translate + "cur"));
        MainGame.FastForward(2);
        // At 6 s one fish has been cooked: 4 remain, 1 is in the store, and the info shows 1/50.
        Assert.Equal("4", TextMesh(translate + "cur"));
        Assert.Equal("1", TextMesh(translate + "next"));
        Assert.Equal("1/50", TextMesh("Building/刺身/Go/info/count"));

        // The ice buff halves the cycle from the next one on: 3 at 10 s, 2 at 12.5 s.
        BuffManager.Instance.ShowBuffGuide("ice");
        MainGame.Click("Canvas/Down/buff/ice");
        MainGame.Click("Canvas/Pop/UiBuffPop/content/freeBtn");
        // At 13 s in all, the cycles ended at 5, 10 and 12.5 s, so 2 remain.
        MainGame.FastForward(7);
        Assert.Equal("2", TextMesh(translate + "cur"));
        Assert.Equal("360/分", TextMesh("Building/刺身/Go/info/reward"));

        // Off the pad and back: the upgrade dialog.
        MainGame.Drag(100, 0, 0.5f);
        MainGame.Drag(-100, 0, 0.5f);
        // The upgrade to level 2 costs 100 gold (9950 → 9850).
        MainGame.Click("Canvas/Pop/buildUpgrade/content/upgradeBtn");
        Assert.Equal(2, PlayerPrefs.GetInt("cishenLevel"));
        Assert.Equal("lv.2", MainGame.Text("Canvas/Pop/buildUpgrade/content/bg1/level"));
        Assert.Equal(9850, Gold);
        MainGame.Click("Canvas/Pop/buildUpgrade/content/backBtn");
        Engine.Run(0.2f);

        // On to 码头, 45 to the right: the boatman first, as the guide asks, then the worker.
        MainGame.Drag(100, 0, 2.5f);
        // The two upgrades, the boatman first, cost 200 gold together (9850 → 9650).
        MainGame.Click("Canvas/Pop/personUpgrade/content/bg2/upgradeBtn");
        MainGame.Click("Canvas/Pop/personUpgrade/content/bg1/upgradeBtn");
        Assert.Equal(2, PlayerPrefs.GetInt("chuanfuLevel"));
        Assert.Equal(2, PlayerPrefs.GetInt("banzhuanLevel"));
        Assert.Equal("lv.2", MainGame.Text("Canvas/Pop/personUpgrade/content/bg1/level"));
        Assert.Equal(9650, Gold);

        // Closing it ends the building tutorial: the task bar comes in with its finger.
        Assert.False(MainGame.Active("Canvas/Down/task"));
        MainGame.Click("Canvas/Pop/personUpgrade/content/backBtn");
        Engine.Run(0.2f);
        // Closing the dialog saves cishenGuide as 5 and brings in the task bar, which was hidden
        // up to now.
        Assert.Equal(5, PlayerPrefs.GetInt("cishenGuide"));
        Assert.True(MainGame.Active("Canvas/Down/task/finger"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AfterATopLevelBuildingTheNextOneStillOffersItsUpgrade()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("guideIndex", 7);
        // 刺身 is at level 10, so its dialog shows no upgrade button, while 烤鱼 is at level 1.
        PlayerPrefs.SetInt("cishenLevel", 10);
        PlayerPrefs.SetInt("kaoyuLevel", 1);
        MainGame.Start();

        // 刺身 lies 10 to the left and 10 ahead; 烤鱼 15 to the right of it.
        MainGame.Drag(-100, 100, 0.79f);
        Assert.False(MainGame.Active("Canvas/Pop/buildUpgrade/content/upgradeBtn"));
        MainGame.Click("Canvas/Pop/buildUpgrade/content/backBtn");
        Engine.Run(0.2f);
        // Leaving the first dialog and stepping onto 烤鱼 must still show its upgrade button, so the
        // top-level state does not carry over.
        MainGame.Drag(100, 0, 0.83f);
        Assert.Equal("炭烤烧鱼", MainGame.Text("Canvas/Pop/buildUpgrade/content/title/title"));
        Assert.True(MainGame.Active("Canvas/Pop/buildUpgrade/content/upgradeBtn"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void Before鱼刺客IsUnlockedEveryEpicDrawStillNamesItsThreeCards()
    {
        TestEngine.Fresh();
        // At level 21 only 咸鱼步兵 and 咸鱼弓兵 are unlocked.
        PlayerPrefs.SetInt("ruqinLevel", 21);
        // With the shop's diamond guide marked as done, the draws below cost diamonds.
        PlayerPrefs.SetInt("shopDiamondGuide", 1);
        MainGame.Start();
        MoneyManager.Instance.GetDiamond(1000);
        ShopManager.Instance.OpenShop();
        const string cell = "Canvas/Pop/ShopPop/content/diamondPop/content/cell/cell";

        for (int draw = 0; draw < 10; draw++)
        {
            // The names are blanked before each draw, so only a name written by that draw can
            // pass.
            for (int i = 0; i < 3; i++) Engine.FindPath(cell + i + "/nameBg/Text").GetComponent<Text>().text = "";
            MainGame.Click("Canvas/Pop/ShopPop/content/卡包/史诗卡包/Btn");
            // The 1.2 s lets the pack open before its three cards can be turned.
            Engine.Run(1.2f);
            for (int i = 0; i < 3; i++) MainGame.Click(cell + i + "/btn");
            Engine.Run(1);
            for (int i = 0; i < 3; i++) Assert.NotEqual("", MainGame.Text(cell + i + "/nameBg/Text"));
        }
        Assert.Equal(0, PlayerPrefs.GetFloat("diamondCount"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheShopSellsCardPacksForAdsAndDiamondsAndDiamondsForAds()
    {
        TestEngine.Fresh();
        // The save opens the invasion shop at level 30, and 150 diamonds pay for one epic pack
        // with 50 left over.
        PlayerPrefs.SetInt("unlockRuqin", 1);
        PlayerPrefs.SetInt("unlockRuqinShop", 1);
        PlayerPrefs.SetInt("ruqinLevel", 30);
        MainGame.Start();
        MoneyManager.Instance.GetDiamond(150);
        const string shop = "Canvas/Pop/ShopPop/content/";

        // 入侵商店 lies 10 to the left and 10 behind.
        MainGame.Drag(-100, -100, 0.8f);
        // A 0.8 s drag ends on 入侵商店 and opens the shop.
        Assert.True(MainGame.Active("Canvas/Pop/ShopPop"));

        // 高级卡包: an ad, one card.
        string printed = MainGame.Printed(() =>
        {
            MainGame.Click(shop + "卡包/高级卡包/adBtn");
            Engine.Run(1.5f);
        });
        Assert.Equal(1, Events(printed, "gt_ad_button_click"));
        Assert.Equal(1, Events(printed, "gt_ad_show"));
        // One ad pack is used, which leaves 4 for the day in the save and in the label.
        Assert.Equal(4, PlayerPrefs.GetInt("freePackageCount"));
        Assert.Equal("今日剩余可领取次数:4", MainGame.Text(shop + "卡包/高级卡包/remain"));
        MainGame.Click(shop + "adPop/content/cell/cell0/btn");
        Engine.Run(1);
        string card = MainGame.Text(shop + "adPop/content/cell/cell0/nameBg/Text");
        Assert.NotEqual("", card);
        MainGame.Click(shop + "adPop/content/claimBtn");
        Assert.Equal(card, MainGame.Text("Canvas/Pop/GetFishPop/content/title/Text"));
        // The card is saved in slot 1 as its name followed by an underscore and more.
        Assert.StartsWith(card + "_", PlayerPrefs.GetString("formatInfo_1"));
        MainGame.Click("Canvas/Pop/GetFishPop/content/claimBtn");

        // 史诗卡包: 100 diamonds, three cards turned, one picked.
        MainGame.Click(shop + "卡包/史诗卡包/Btn");
        // The 100 diamonds are spent as soon as the pack is opened, before any card is turned.
        Assert.Equal(50, PlayerPrefs.GetFloat("diamondCount"));
        Engine.Run(1.2f);
        for (int i = 0; i < 3; i++) MainGame.Click(shop + "diamondPop/content/cell/cell" + i + "/btn");
        Engine.Run(1);
        // After all three cards are turned, the third is picked and its name is read before
        // claiming.
        MainGame.Click(shop + "diamondPop/content/cell/cell2/btn");
        card = MainGame.Text(shop + "diamondPop/content/cell/cell2/nameBg/Text");
        MainGame.Click(shop + "diamondPop/content/claimBtn");
        Assert.StartsWith(card + "_", PlayerPrefs.GetString("formatInfo_2"));
        MainGame.Click("Canvas/Pop/GetFishPop/content/claimBtn");

        // Without 100 diamonds nothing is spent.
        MainGame.Click(shop + "卡包/史诗卡包/Btn");
        Assert.Equal("钻石不足", MainGame.Text("Canvas/tip(Clone)/Text"));
        // The refused epic pack leaves the 50 diamonds untouched.
        Assert.Equal(50, PlayerPrefs.GetFloat("diamondCount"));

        // 每日超值: an ad, 30 diamonds.
        printed = MainGame.Printed(() =>
        {
            MainGame.Click(shop + "每日超值/adBtn");
            Engine.Run(0.5f);
        });
        // The ad adds 30 diamonds (50 → 80) and uses one of the day's diamond ads.
        Assert.Equal(80, PlayerPrefs.GetFloat("diamondCount"));
        Assert.Equal(4, PlayerPrefs.GetInt("dailyDiamondRemainCount"));
        foreach (string e in new[] { "gt_ad_button_click", "gt_ad_show", "gt_ad_show_end" }) Assert.Equal(1, Events(printed, e));
        Assert.Empty(Engine.Exceptions);
    }
}
