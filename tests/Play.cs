using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A test's game: the host's scene on a save folder of its own, run and played through the
/// host's commands. The engine is one static world, so tests run one at a time.
/// </summary>
public class Play
{
    public readonly string folder;

    public Play(string folder = null, int seed = 1)
    {
        this.folder = folder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Scene.Load(this.folder, seed);
        Engine.onException = e => throw new Exception("game error", e);
        Game.Run(1);
    }

    /// <summary>A second start of the game on the same save folder.</summary>
    public Play Restart()
    {
        return new Play(folder, 2);
    }

    public Play Do(string command)
    {
        Assert.Null(Game.Execute(command));
        return this;
    }

    public Play Wait(float seconds)
    {
        Game.Run(seconds);
        return this;
    }

    public static PlayerStats Stats { get { return PlayerStats.instance; } }
}
