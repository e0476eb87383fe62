using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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

    // ------------------------------------------------------------------ the test's player

    const float Dt = Session.FrameTime;
    const int Horizon = 90;          // frames it looks ahead (1.5 s)
    bool airJumped;                  // its own jump in the air since it last stood
    int pageWait;                    // frames spent on the current how-to page

    /// <summary>
    /// A test's player: each frame it looks ahead as a person would (trying its moves on what it
    /// sees, World below) and types one command: `key r` at the last good moment before a gap, a
    /// step, a hazard or an enemy it cannot clear otherwise (again in the air from Pow-Lv 2), and
    /// under a question cube; `rclick` while an enemy is in the scythe's reach (unless attack is
    /// false); `tap resume` to turn the how-to pages. Stops early when `until` holds.
    /// </summary>
    public GameRun Play(float seconds, Func<bool> until = null, bool attack = true)
    {
        for (int frame = 0; frame < seconds * 60 && !Session.Ended && !(until?.Invoke() ?? false); frame++)
        {
            var command = Decide(attack);
            if (command != null)
                Do(command);
            else
                Session.Step();
        }
        return this;
    }

    string Decide(bool attack)
    {
        if (LoopHandler.loopMainState != LoopHandler.PLAY_STATE)
            return null;
        if (LoopHandler.gameInPause)
            return Session.Scene.Loop.buttonResume02Renderer.gameObject.activeInHierarchy && ++pageWait % 40 == 0 ? "tap resume" : null;
        var player = PlayerHandler.objectTransform;
        if (player == null || PlayerHandler.state != PlayerHandler.LIVE || StageHandler.stageState != StageHandler.UPDATING)
            return null;
        var rcc = player.GetComponent<RaycastCharacterController>();
        airJumped &= !rcc.IsGrounded;
        var world = new World(player, attack);
        var now = new Body { x = player.position.x, y = player.position.y, vy = rcc.VerticalSpeed, ground = rcc.IsGrounded, air = airJumped };
        if (rcc.IsGrounded || rcc.jump.canDoubleJump && !airJumped)
        {
            // Trouble ahead (a fall, a hit, a wall): jump if a jump now does better than running
            // on and better than any jump a little later; or to reach a question cube.
            int stay = world.Run(now, -1), jumpNow = stay > 2 * Horizon ? 0 : world.Jump(now, 0), later = 0;
            for (int k = 6; k <= 36 && jumpNow > stay && later < jumpNow; k += 6)
                later = Mathf.Max(later, world.Jump(now, k));
            if (jumpNow > stay && (jumpNow > later || stay < 2 * 6) || rcc.IsGrounded && world.CubeAhead(now) && world.Jump(now, 0) > 2 * Horizon)
            {
                airJumped |= !rcc.IsGrounded;
                return "key r";
            }
        }
        return attack && world.Target(now, 0) != null ? (Session.Android ? "tap attack" : "rclick") : null;
    }

    struct Body { public float x, y, vy; public bool ground, air; }

    static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    /// <summary>
    /// What the figure meets ahead (ground, walls, hazards, enemies, question cubes), and how it
    /// moves as the character controller moves it, to try a jump before typing it.
    /// </summary>
    sealed class World
    {
        /// <summary>A hazard: its box frame by frame (a zombie walks at the figure from frame
        /// start, a pumpkin hops), and the scythe hits it takes (0: a rock or a fork).</summary>
        internal sealed class Thing
        {
            public float x0, x1, walk, start;
            public float[] low = new float[Horizon + 1], high = new float[Horizon + 1];
            public int hp;
            public float Near(int frame) => x1 + walk * Mathf.Max(0, frame - start) * Dt;
            public float Speed(int frame) => frame >= start ? walk : 0;
        }

        readonly List<Bounds> ground = new List<Bounds>(), walls = new List<Bounds>(), cubes = new List<Bounds>();
        readonly List<Thing> things = new List<Thing>();
        readonly RaycastCharacterController rcc;
        readonly float reach, jumpSpeed;
        readonly int shotEvery, shotReady;

        public World(Transform player, bool attack)
        {
            rcc = player.GetComponent<RaycastCharacterController>();
            jumpSpeed = Mathf.Sqrt(2 * rcc.gravity * rcc.jump.jumpHeight);
            int level = PlayerHandler.level;
            reach = level >= 10 ? 9 : level >= 7 ? 8 : level >= 4 ? 7 : 6;
            var handler = player.GetComponent<PlayerHandler>();
            float every = Get<float>(handler, "shootTTL");
            shotEvery = (int)Math.Ceiling(every / Dt);
            shotReady = attack ? Mathf.Max(0, (int)Math.Ceiling((every - Get<float>(handler, "shootTimer")) / Dt)) : int.MaxValue;
            foreach (var o in EngineHost.Objects)
            {
                var c = o.collider;
                if (c == null || !c.enabled || !o.activeInHierarchy || c.bounds.max.x < player.position.x - 16 || c.bounds.min.x > player.position.x + 2)
                    continue;
                var b = c.bounds;
                int layer = o.layer;
                if (layer == StageHandler.PLATFORM && !c.isTrigger)
                    walls.Add(b);
                if (layer == StageHandler.PLATFORM && !c.isTrigger || layer == StageHandler.PLATFORM_FLOAT)
                    ground.Add(b);
                if (layer == StageHandler.BONUS_QCUBE && !o.GetComponent<UnBreakableBrick>().bonusObtained)
                    cubes.Add(b);
                if (layer == StageHandler.OBSTACLE)
                    things.Add(Still(b, 0.2f, 0));
                var zombie = layer == StageHandler.ENEMY_ZOMBIE ? o.GetComponent<ZombieHandler>() : null;
                if (zombie != null && !zombie.isFree && zombie.state != ZombieHandler.DEAD)
                {
                    var thing = Still(b, 0.1f, Get<int>(zombie, "hp"));
                    thing.walk = ZombieHandler.X_SPEED;
                    if (zombie.state == ZombieHandler.LIVE && zombie.subState == ZombieHandler.STAY)
                        thing.start = (Get<float>(zombie, "stayTTL") - Get<float>(zombie, "stayTimer")) / Dt;
                    things.Add(thing);
                }
                var pumpkin = layer == StageHandler.ENEMY_PUMPKIN ? o.GetComponent<PumpkinHandler>() : null;
                if (pumpkin != null && !pumpkin.isFree && pumpkin.state != PumpkinHandler.DEAD)
                    things.Add(Hop(pumpkin));
            }
        }

        static Thing Still(Bounds b, float margin, int hp)
        {
            var t = new Thing { x0 = b.min.x - margin, x1 = b.max.x + margin, hp = hp };
            Array.Fill(t.low, b.min.y - margin);
            Array.Fill(t.high, b.max.y + margin);
            return t;
        }

        // Where a pumpkin will be, frame by frame, as PumpkinHandler moves it: it hops 3 units over
        // its place and falls back, squashing and stretching, or pulses in place.
        static Thing Hop(PumpkinHandler p)
        {
            int sub = Get<int>(p, "subState");
            float low = Get<Vector3>(p, "basePos").y, size = Get<Vector3>(p, "baseScale").y, y = p.transform.position.y, scale = p.transform.localScale.y;
            bool hops = p.elementType == PumpkinHandler.PUMPKIN_TYPE_01 && p.state == PumpkinHandler.LIVE;
            var thing = new Thing { x0 = p.transform.position.x - 0.9f, x1 = p.transform.position.x + 0.9f, hp = 1 };
            for (int i = 0; i <= Horizon; i++)
            {
                thing.low[i] = y - 0.2f;
                thing.high[i] = y + (hops ? scale : Mathf.Max(scale, size * 1.3f)) + 0.2f;
                if (!hops)
                    continue;
                if (sub == PumpkinHandler.FALLING && (y -= 5 * Dt * (low + 3 - y)) < low)
                    (y, sub) = (low, PumpkinHandler.READY_TO_JUMP);
                else if (sub == PumpkinHandler.READY_TO_JUMP && (scale -= 4 * Dt) <= size * 0.5f)
                    sub = PumpkinHandler.JUMPING;
                else if (sub == PumpkinHandler.JUMPING && (y += 3 * Dt) > 0 && (scale += 8 * Dt) >= size * 1.4f)
                    sub = PumpkinHandler.END_JUMP;
                else if (sub == PumpkinHandler.END_JUMP)
                {
                    y += 5 * Dt * (low + 3 - y);
                    sub = y > low + 2.9f ? PumpkinHandler.FALLING : sub;
                    scale = Mathf.Max(size, scale - 4 * Dt);
                }
            }
            return thing;
        }

        /// <summary>The best of a jump at frame at, alone or followed by one in the air.</summary>
        public int Jump(Body b, int at)
        {
            int best = Run(b, at);
            for (int second = at + 14; second < at + 45 && b.ground && rcc.jump.canDoubleJump; second += 10)
                best = Mathf.Max(best, Run(b, at, second));
            return best;
        }

        /// <summary>
        /// How the figure fares with jumps at those frames (-1: none), throwing the scythe whenever
        /// it can at an enemy in reach: twice the frames it lives through (Horizon if all), plus one
        /// if no wall stops it on the ground meanwhile.
        /// </summary>
        public int Run(Body b, int jump1, int jump2 = -1)
        {
            int free = 1, nextShot = shotReady;
            var dead = new Dictionary<Thing, int>();   // the frame each enemy falls to the scythe
            var hits = new Dictionary<Thing, int>();
            for (int i = 0; i < Horizon; i++)
            {
                b.vy -= rcc.gravity * Dt;
                bool jump = i == jump1 || i == jump2;
                if (jump && (b.ground || rcc.jump.canDoubleJump && !b.air))
                    (b.air, b.ground, b.vy) = (b.air || !b.ground, false, jumpSpeed);
                float want = b.x - PlayerHandler.X_SPEED * Dt, x = want;
                // Sideways, stopped by the side of a platform above the feet.
                foreach (var w in walls)
                    if (w.max.y > b.y + 0.05f && w.min.y < b.y + 1.95f && w.max.x <= b.x && w.max.x >= x - 0.55f)
                        x = Mathf.Max(x, w.max.x + 0.51f);
                b.x = x;
                // Up, or down onto the highest top under the feet.
                float dy = b.vy * Dt, top = float.NegativeInfinity;
                foreach (var g in ground)
                    if (dy <= 0 && g.max.y <= b.y + 0.05f && g.max.y >= b.y + dy && g.max.x >= b.x - 0.45f && g.min.x <= b.x + 0.45f)
                        top = Mathf.Max(top, g.max.y);
                b.ground = !float.IsNegativeInfinity(top);
                (b.y, b.vy, b.air) = b.ground ? (top, 0, false) : (b.y + dy, b.vy, b.air);
                if (!jump && i >= nextShot && i % 3 == 0 && Target(b, i + 1, dead, 1.4f) is Thing target)
                {
                    hits[target] = hits.GetValueOrDefault(target) + 1;
                    if (hits[target] >= target.hp)
                        dead[target] = i + 4 + (int)Math.Ceiling((b.x - 0.7f - target.Near(i + 1)) / (15 + target.Speed(i + 1)) / Dt);
                    nextShot = i + shotEvery;
                }
                if (b.y < 1 || b.vy < 0 && !b.ground && b.y < PlatformHandler.DEFAULT_Y - 0.5f || things.Any(t => !(dead.TryGetValue(t, out int end) && end <= i + 1)
                    && t.high[i + 1] > b.y && t.low[i + 1] < b.y + 2 && t.Near(i + 1) > b.x - 0.4f && t.x0 < b.x + 0.4f))
                    return 2 * i;
                if (b.ground && b.x > want + 0.01f)
                    free = 0;
            }
            return 2 * Horizon + free;
        }

        /// <summary>
        /// The nearest enemy a scythe thrown now would hit: ahead within its reach, at the height it
        /// flies (1.1 to 2.1 over the feet, less a margin), with no wall between.
        /// </summary>
        public Thing Target(Body b, int frame, Dictionary<Thing, int> dead = null, float margin = 1.1f)
        {
            Thing best = null;
            foreach (var t in things)
            {
                float near = t.Near(frame);
                if (t.hp == 0 || dead != null && dead.ContainsKey(t) || t.x0 > b.x || t.high[frame] < b.y + margin || t.low[frame] > b.y + 3.2f - margin
                    || (b.x - 0.7f - near) / (15 + t.Speed(frame)) > reach / 10 - 0.05f || best != null && near < best.Near(frame))
                    continue;
                if (!walls.Any(w => w.max.y > b.y + 1.1f && w.max.x < b.x && w.max.x > near))
                    best = t;
            }
            return best;
        }

        /// <summary>A question cube over the figure's head within a jump.</summary>
        public bool CubeAhead(Body b) =>
            cubes.Any(c => c.center.x < b.x - 0.6f && c.center.x > b.x - 3f && c.min.y > b.y + 2 && c.min.y < b.y + 4.5f);
    }
}
