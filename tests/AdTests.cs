/*
 * Checks that after TTRealName.RealName has run, the global anti-addiction callback lets play go
 * on while play time remains and requests quit once it reaches zero.
 */
using ByteDance.Union;
using UnityEngine;
using Xunit;

/// <summary>The game's ad and real-name code against the SDK stand-in.</summary>
public class AdTests
{
    [Fact]
    public void AntiAddictionCallbackQuitsWhenNoPlayTimeIsLeft()
    {
        TestEngine.Fresh();
        new GameObject("realName").AddComponent<TTRealName>().RealName();

        LGAbsRealName.GlobalAntiAddictionCallback(new LGAntiAddictionResult { CanPlayTime = 60 });
        Assert.False(Engine.QuitRequested);
        LGAbsRealName.GlobalAntiAddictionCallback(new LGAntiAddictionResult { CanPlayTime = 0 });
        Assert.True(Engine.QuitRequested);
    }
}
