/*
 * Wraps one run of the game for the tests: it redirects standard output and error into buffers,
 * boots a GameHost on a data folder, feeds it text commands and, on Dispose, restores the console
 * and clears the test hooks. Parallel runs are turned off for the assembly because the console,
 * the statics and the environment variables it touches are shared by the whole process.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game through the start's host, in a fresh data folder, and keeps what it printed.</summary>
public class TestGame : IDisposable
{
    public readonly string Data;
    public readonly StringWriter Output = new StringWriter();
    /// <summary>What the game logged (Debug.Log goes to standard error).</summary>
    public readonly StringWriter Log = new StringWriter();
    readonly TextWriter oldOut = Console.Out, oldErr = Console.Error;
    GameHost host;

    public TestGame(string data = null)
    {
        // A new unique temp folder by default; passing an earlier folder reopens its saves.
        Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Console.SetOut(Output);
        Console.SetError(Log);
    }

    /// <summary>Starts the game as a new launch of the app would, with every static forgotten.</summary>
    public TestGame Boot()
    {
        // Sets every static field of the game's assembly back to its default, except consts and
        // readonly fields, which cannot be assigned.
        foreach (var type in typeof(FillWater).Assembly.GetTypes())
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        EngineHost.Reset();
        Application.isQuitting = false;
        RewardBasedVideoAd.ResetForRun();
        PlayGamesPlatform.ResetForRun();
        host = new GameHost(Output);
        host.Boot(Data);
        return this;
    }

    public TestGame Run(params string[] commands)
    {
        foreach (var c in commands) host.Execute(c);
        return this;
    }

    /// <summary>What the screen shows now.</summary>
    public string Screen()
    {
        // Only the text the screen command prints after this point is returned.
        int start = Output.GetStringBuilder().Length;
        host.Execute("screen");
        return Output.ToString().Substring(start);
    }

    /// <summary>
    /// First throws if no active object with this name has a T.
    /// </summary>
    public T Find<T>(string name) where T : Component =>
        EngineHost.ActiveObjects().Where(g => g.name == name).Select(g => g.GetComponent<T>()).First(c => c != null);

    public void Dispose()
    {
        // The data folder is left in place so that a later TestGame can reopen it.
        Console.SetOut(oldOut);
        Console.SetError(oldErr);
        UnityPurchasing.ClearReceiptsForTest();
        Firebase.Database.FirebaseDatabase.HeldForTest = null;
        Firebase.Auth.FirebaseAuth.RefusedForTest = false;
        Environment.SetEnvironmentVariable("FIREBASE_DATABASE", null);
        Environment.SetEnvironmentVariable("ONLINE_URL", null);
    }
}
