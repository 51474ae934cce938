/*
 * Two tests that put yesterday's day of year in the save and then start the main scene. They step
 * frames until the game's date request reaches the local TimeServer through HTTP_PROXY and the
 * saved DayOfYear changes. The first test starts the server before the game, so the first request
 * succeeds. The second test starts it after, so the first request fails and only the retry can
 * succeed. Each finally block stops the server and clears the process-wide proxy, even when a step
 * throws.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Xunit;

/// <summary>The new day: TimeManager asks the local time server for the date and resets the daily counters.</summary>
public class NewDayTests
{
    [Fact]
    public void OnANewDayTheDailyCountersAreResetAndThePlayDayCounted()
    {
        TestEngine.Fresh();
        int port = TimeServer.Start(0);
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
        // On 1 January this is 365 or 366, which still differs from today.
        int yesterday = DateTime.Now.AddDays(-1).DayOfYear;
        // Each counter is seeded away from the value the reset gives it (5, 5, 3), and the play
        // day starts one short.
        PlayerPrefs.SetInt("DayOfYear", yesterday);
        PlayerPrefs.SetInt("freePackageCount", 0);
        PlayerPrefs.SetInt("dailyDiamondRemainCount", 1);
        PlayerPrefs.SetInt("boneRemainCount", 0);
        PlayerPrefs.SetInt("CurPlayDay", 4);
        try
        {
            MainGame.Start();
            // The reply arrives in real time, not game time, so a wall-clock limit bounds the loop
            // instead of a frame count.
            var clock = Stopwatch.StartNew();
            while (PlayerPrefs.GetInt("DayOfYear") == yesterday && clock.Elapsed.TotalSeconds < 10) Engine.Step();
        }
        finally
        {
            TimeServer.Stop();
            Environment.SetEnvironmentVariable("HTTP_PROXY", null);
        }

        // If the loop ran out of time, this is the assertion that fails.
        Assert.Equal(DateTime.Now.DayOfYear, PlayerPrefs.GetInt("DayOfYear"));
        Assert.Equal(5, PlayerPrefs.GetInt("freePackageCount"));
        Assert.Equal(5, PlayerPrefs.GetInt("dailyDiamondRemainCount"));
        Assert.Equal(3, PlayerPrefs.GetInt("boneRemainCount"));
        Assert.Equal(5, PlayerPrefs.GetInt("CurPlayDay"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ThePlayTimeCountsOnFromTheNewDaysReset()
    {
        TestEngine.Fresh();
        int yesterday = DateTime.Now.AddDays(-1).DayOfYear;
        PlayerPrefs.SetInt("DayOfYear", yesterday);
        // Starting from 58, a value of 1 to 3 after 2 s shows the timer restarted at the reset
        // instead of counting on.
        PlayerPrefs.SetFloat("CurPlayTime", 58);
        // The play time is read at the start; the date request fails (a closed port) and is asked again 5 s later.
        MainGame.Start();
        // The server is only up after Start, so the first request fails and the 15 s limit must
        // cover the retry 5 s later.
        int port = TimeServer.Start(0);
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
        try
        {
            var clock = Stopwatch.StartNew();
            while (PlayerPrefs.GetInt("DayOfYear") == yesterday && clock.Elapsed.TotalSeconds < 15) Engine.Step();
        }
        finally
        {
            TimeServer.Stop();
            Environment.SetEnvironmentVariable("HTTP_PROXY", null);
        }

        Engine.Run(2);
        Assert.InRange(PlayerPrefs.GetFloat("CurPlayTime"), 1, 3);
        Assert.Empty(Engine.Exceptions);
    }
}
