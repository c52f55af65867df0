using System;
using System.IO;
using System.Linq;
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

    /// <summary>Clicks through the assistant's messages until it closes.</summary>
    public Play SkipAssistant()
    {
        for (int i = 0; i < 20 && AssistentUI.instance.messages.Count > 0; i++)
        {
            Do("AssistentUI SkipMessage").Wait(0.5f);
        }
        return Wait(0.5f);
    }

    /// <summary>Spawns map points as the quest controller does until one of the type is there.</summary>
    public QuestPoint Point(QuestPoint.PointType type)
    {
        for (int i = 0; i < 200; i++)
        {
            QuestPoint found = QuestController.instance.activeQuests.FirstOrDefault(p => p != null && p.type == type);
            if (found != null)
            {
                return found;
            }
            QuestController.instance.AddNewQuest();
            Wait(0.1f);
        }
        throw new Exception("no " + type + " point");
    }

    public Play Tap(QuestPoint point)
    {
        Vector3 p = point.transform.position;
        return Do(FormattableString.Invariant($"tap {p.x} {p.y}"));
    }

    /// <summary>The info message is queued or on screen.</summary>
    public static bool Told(string message)
    {
        return InfoMessageUI.instance.messages.Contains(message) || InfoMessageUI.instance.messageField.text == message;
    }

    public static PlayerStats Stats { get { return PlayerStats.instance; } }
    public static Ally Player { get { return PlayerStats.instance.playerChar; } }
    public static Inventory Bag { get { return Inventory.instance; } }
}
