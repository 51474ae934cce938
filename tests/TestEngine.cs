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
        Engine.Reset();
        return dir;
    }
}
