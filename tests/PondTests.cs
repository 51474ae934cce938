using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The pond jobs: fish that eat and grow, processing, the worker and the boatman, the cooking buildings.</summary>
public class PondTests
{
    static string TextMesh(string path) => Engine.FindPath(path).GetComponent<TextMesh>().text;

    [Fact]
    public void ACapturedFishKeepsTheSizeItAteToOverARestart()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("fuluFishCount", 1);
        MainGame.Start();

        MainGame.Drag(0, 100, 2.5f);
        // A fish saves its size 3 to 5 s after a bite.
        Engine.Run(6);
        float size = PlayerPrefs.GetFloat("fishFat_2001", 1);
        Assert.True(size > 1);

        MainGame.Restart();
        Assert.Equal(size, FishManager.Instance.allFishFulu[0].localScale.x);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFatCapturedFishIsProcessedIntoItsWeightInFood()
    {
        TestEngine.Fresh();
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
    public void EatenSeaweedQueuesOneRegrowthSaveACell()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("fishCount", 10);
        MainGame.Start();

        MainGame.Drag(0, 100, 8);
        Engine.Run(10);
        int regrowing = Engine.FindPath("SeaweedParent").Cast<Transform>().Count(c => !c.GetComponent<Collider>().enabled);
        Assert.True(regrowing > 0);
        Assert.InRange(SeaweedManager.Instance.seaweedReviveList.Count, 0, regrowing);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheFoodPileIsDrawnAgainstTheWorkersLevel()
    {
        TestEngine.Fresh();
        // Half the level-1 cap of 500.
        ES3.Save("foodCount", 250d);
        MainGame.Start();
        Engine.Step();

        Transform pile = Engine.FindPath("Building/初始加工/FishFood");
        Assert.Equal(7, pile.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheWorkersLoadIsKeptOverARestart()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("cishenLevel", 1);
        ES3.Save("foodCount", 100d);
        MainGame.Start();
        Engine.Run(2);
        Assert.Equal("50/50", TextMesh("Building/walkTop/count"));

        MainGame.Restart();
        Engine.Run(1);
        // Still full, he leaves the rest on the pile.
        Assert.Equal("50/50", TextMesh("Building/walkTop/count"));
        Assert.Equal(50, ES3.Load("foodCount", 0d));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void With烤鱼UnlockedBefore刺身TheWorkerAndTheBoatmanServeIt()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("kaoyuLevel", 1);
        ES3.Save("foodCount", 100d);
        ES3.Save("kaoyuNextCount", 20d);
        MainGame.Start();

        // Both reach 烤鱼's stop in about 10 s.
        Engine.Run(12);
        Assert.Equal(50, ES3.Load("kaoyuCurCount", 0d));
        Assert.Equal(20, ES3.Load("chuanfuCurCount", 0d));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AfterATopLevelBuildingTheNextOneStillOffersItsUpgrade()
    {
        TestEngine.Fresh();
        PlayerPrefs.SetInt("guideIndex", 7);
        PlayerPrefs.SetInt("cishenLevel", 10);
        PlayerPrefs.SetInt("kaoyuLevel", 1);
        MainGame.Start();

        // 刺身 lies 10 to the left and 10 ahead; 烤鱼 15 to the right of it.
        MainGame.Drag(-100, 100, 0.79f);
        Assert.False(MainGame.Active("Canvas/Pop/buildUpgrade/content/upgradeBtn"));
        Engine.Click(Engine.FindPath("Canvas/Pop/buildUpgrade/content/backBtn"));
        Engine.Run(0.2f);
        MainGame.Drag(100, 0, 0.83f);
        Assert.Equal("炭烤烧鱼", MainGame.Text("Canvas/Pop/buildUpgrade/content/title/title"));
        Assert.True(MainGame.Active("Canvas/Pop/buildUpgrade/content/upgradeBtn"));
        Assert.Empty(Engine.Exceptions);
    }
}
