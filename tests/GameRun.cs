using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game keeps its state in statics: one session at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One start of the example program: the same scene, driven with the same typed commands, its
/// output kept. A fresh PlayerPrefs file per test unless one is handed in (a restart).
/// </summary>
public sealed class GameRun
{
    readonly StringWriter output = new StringWriter();
    int mark;
    public readonly Session Session;
    public readonly string Prefs;

    public GameRun(string platform = "desktop", int seed = 1, string prefs = null)
    {
        Prefs = prefs ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".txt");
        Session = new Session(platform, seed, Prefs, output);
    }

    public string Output => output.ToString();

    /// <summary>What was printed since the last call.</summary>
    public string Since()
    {
        var all = output.ToString();
        var part = all.Substring(mark);
        mark = all.Length;
        return part;
    }

    public GameRun Do(params string[] commands)
    {
        foreach (var command in commands)
            Assert.True(Session.Run(command), "unknown command " + command);
        return this;
    }

    /// <summary>From the splash to the main menu.</summary>
    public GameRun ToMenu()
    {
        Do("wait 5");
        Assert.Equal(LoopHandler.MAIN_STATE, LoopHandler.loopMainState);
        return this;
    }

    /// <summary>From the menu into a running stage, the player on screen.</summary>
    public GameRun StartRun()
    {
        Do("tap start", "wait 9");
        Assert.Equal(StageHandler.UPDATING, StageHandler.stageState);
        return this;
    }

    /// <summary>
    /// A test's player: each frame it looks ahead of the figure and types what a person would,
    /// `key r` before a gap, a wall or a hazard, `rclick` at an enemy in range. Stops early when
    /// `until` holds.
    /// </summary>
    public GameRun Play(float seconds, Func<bool> until = null, bool attack = true)
    {
        float shotTimer = 0;
        for (int frame = 0; frame < seconds * 60 && !Session.Ended; frame++)
        {
            if (until != null && until())
                return this;
            var player = PlayerHandler.objectTransform;
            if (player != null && PlayerHandler.state == PlayerHandler.LIVE && LoopHandler.loopMainState == LoopHandler.PLAY_STATE
                && !LoopHandler.gameInPause)
            {
                var feet = player.position;
                shotTimer += Session.FrameTime;
                if (attack && shotTimer > 0.3f && EnemyAhead(feet, 9))
                {
                    shotTimer = 0;
                    Do("rclick");
                    continue;
                }
                if (NeedJump(feet))
                {
                    Do("key r");
                    continue;
                }
            }
            Session.Step();
        }
        return this;
    }

    static bool EnemyAhead(Vector3 feet, float range)
    {
        return Colliders(feet.x - range, feet.x, StageHandler.ENEMY_ZOMBIE, StageHandler.ENEMY_PUMPKIN)
            .Any(c => c.bounds.max.y > feet.y - 1 && c.bounds.min.y < feet.y + 3);
    }

    static bool NeedJump(Vector3 feet)
    {
        var ground = (1 << StageHandler.PLATFORM) | (1 << StageHandler.PLATFORM_FLOAT);
        // A gap: no ground a little ahead of the figure.
        bool gap = !Physics.Raycast(new Vector3(feet.x - 1.2f, feet.y + 0.5f, feet.z), Vector3.down, out _, 3f, ground);
        // A wall or a hazard right ahead.
        bool wall = Physics.Raycast(new Vector3(feet.x, feet.y + 0.5f, feet.z), Vector3.left, out _, 1.5f, 1 << StageHandler.PLATFORM);
        bool hazard = Colliders(feet.x - 2.2f, feet.x, StageHandler.OBSTACLE, StageHandler.ENEMY_PUMPKIN, StageHandler.ENEMY_ZOMBIE)
            .Any(c => c.bounds.max.y > feet.y + 0.1f && c.bounds.min.y < feet.y + 2);
        var rcc = PlayerHandler.objectTransform.GetComponent<RaycastCharacterController>();
        return (gap || wall || hazard) && rcc.IsGrounded;
    }

    static System.Collections.Generic.IEnumerable<Collider> Colliders(float minX, float maxX, params int[] layers)
    {
        return EngineHost.Objects
            .Where(o => o.activeInHierarchy && layers.Contains(o.layer) && o.collider != null && o.collider.enabled)
            .Select(o => o.collider)
            .Where(c => c.bounds.max.x >= minX && c.bounds.min.x <= maxX);
    }
}
