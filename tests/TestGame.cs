using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts each test from a fresh game: its own data folder, the engine cleared, and the static state of the
// game and the stand-ins set back to how the program starts.
public static class TestGame
{
    public static string DataDir;

    public static void Reset()
    {
        // The last game is torn down first: what its objects save as they go (a dialog closing) stays in its folder.
        EngineHost.Reset();
        DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        // The game's statics back to their defaults (also those with no initializer), then its and the
        // stand-ins' initializers again. Persist first: GameData's initializer loads the save from Persist's folder.
        foreach (Type type in typeof(Global).Assembly.GetTypes()) {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
                if (!field.IsLiteral && !type.ContainsGenericParameters) {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
        }
        typeof(Persist).TypeInitializer.Invoke(null, null);
        foreach (Assembly assembly in new[] { typeof(Global).Assembly, typeof(EngineHost).Assembly }) {
            foreach (Type type in assembly.GetTypes()) {
                if (type.TypeInitializer != null && !type.ContainsGenericParameters) {
                    type.TypeInitializer.Invoke(null, null);
                }
            }
        }
    }

    // A fresh game started as the host starts it: Global made and the front end loaded.
    public static void Start()
    {
        Reset();
        Host.Boot.Start();
    }

    // Frames until done, for at most that many seconds of the clock: the game's billing and sign-in
    // replies come from worker threads.
    public static void WaitFor(Func<bool> done, int seconds = 20)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        bool ok;
        while (!(ok = done()) && DateTime.UtcNow < end) {
            EngineHost.Step();
            System.Threading.Thread.Sleep(1);
        }
        Assert.True(ok, "timed out");
    }

    public static string Cmd(params string[] lines)
    {
        StringWriter output = new StringWriter();
        foreach (string line in lines) {
            Host.Commands.Run(line, output);
        }
        return output.ToString();
    }
}
