using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the engine stand-in afresh, with its own empty save folder.</summary>
static class TestEngine
{
    public static string Fresh()
    {
        string dir = Path.Combine(Path.GetTempPath(), "fishpond-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        // The game's time request goes to a closed local port and fails at once (NewDayTests points it at a server).
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:9");
        Engine.Reset();
        return dir;
    }
}
