using UnityEngine;
using Xunit;

/// <summary>The start: the main scene, every Init, the top bar, saving and walking onto a building.</summary>
public class StartTests
{
    [Fact]
    public void TheGameStartsAndTheTopBarShowsTheSavedMoney()
    {
        TestEngine.Fresh();
        MainGame.Start();
        MoneyManager.Instance.GetMoney(1500);
        MoneyManager.Instance.GetDiamond(7);

        MainGame.Restart();

        Assert.Empty(Engine.Exceptions);
        Assert.Equal(Conversion.StringUnit(1500d), MainGame.Text("Canvas/Top/goldBg/count"));
        Assert.Equal("7", MainGame.Text("Canvas/Top/diamondBg/count"));
        Assert.Equal("1", MainGame.Text("Canvas/Top/countBg/count"));
    }

    [Fact]
    public void ADragMovesThePlayerAndReleasingOnABuildingOpensItsDialog()
    {
        TestEngine.Fresh();
        MainGame.Start();
        Transform player = PlayerControl.Instance.transform;
        Vector3 start = player.position;

        // 管理 lies 40 to the left and 10 ahead of the player's start.
        MainGame.Drag(-200, 50, 2.25f);

        Assert.True(Vector3.Distance(player.position, start) > 30);
        Assert.True(MainGame.Active("Canvas/Pop/guanli"));
        Assert.Empty(Engine.Exceptions);
    }
}
