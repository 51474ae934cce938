/*
 * Builds a GameData component whose Config holds the workbook bytes read from the test output
 * folder, then runs Init. The test checks each parsed table's length and first value, and the
 * first and last task types.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>GameData.Init reading the shipped workbook through a Config asset.</summary>
public class GameDataTests
{
    [Fact]
    public void InitFillsEveryTableFromTheShippedWorkbook()
    {
        TestEngine.Fresh();
        var data = new GameObject("GameData").AddComponent<GameData>();
        data.Config = ScriptableObject.CreateInstance<Config>();
        // The workbook must be copied next to the test assembly.
        data.Config.GameData = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "GameData.xlsx"));

        GameData.Instance.Init();

        Array[] tables =
        {
            data.yutangUpgradeExp, data.yutangUpgradeReward, data.shuicaoExp, data.shuicaoTizhong, data.shuicaoHealth,
            data.yuqunXiaohaoCount, data.yurouMax, data.banzhuanCount, data.banzhuanUpgradePrice, data.jiagongMax,
            data.chuanfuCount, data.chuanfuUpgradePrice, data.cishenXiaolv, data.cishenMax, data.cishenUpgradePrice,
            data.zhuyuXiaolv, data.zhuyuMax, data.zhuyuUpgradePrice, data.kaoyuXiaolv, data.kaoyuMax,
            data.kaoyuUpgradePrice, data.taskDiamond, data.taskParam,
        };
        // These lengths and first values follow the order of the tables array.
        Assert.Equal(new[] { 20, 20, 21, 21, 21, 50, 6, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 29, 29 },
            tables.Select(t => t.Length));
        // The first value of every table is read as a double, so tables of any numeric type
        // compare alike.
        Assert.Equal(new double[] { 100, 100, 1, 10, 100, 10, 100, 50, 100, 500, 50, 100, 1, 50, 100, 20, 1000, 5000, 5, 250, 1000, 10, 100 },
            tables.Select(t => Convert.ToDouble(t.GetValue(0))));
        Assert.Equal(29, data.taskType.Length);
        Assert.Equal("GetWool", data.taskType[0]);
        Assert.Equal("PassBattle", data.taskType[28]);
    }
}
