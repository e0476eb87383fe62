using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs started with `tap start` and driven with the typed commands, mostly by the test's
/// player (GameRun.Play); each on a seed where the run gets to what it checks.
/// </summary>
public class RunTests
{
    static GameRun Run(int seed, string prefs = null) => new GameRun("desktop", seed, prefs).ToMenu().StartRun();

    // Plays (or, hands off, lets the run go on) until the program prints text; what it printed.
    static string Until(GameRun game, string text, float seconds = 60, bool handsOff = false)
    {
        int from = game.Output.Length;
        bool Printed() => game.Output.IndexOf(text, from, StringComparison.Ordinal) >= 0;
        if (handsOff)
            for (int i = 0; i < seconds * 60 && !Printed(); i++)
                game.Session.Step();
        else
            game.Play(seconds, Printed);
        Assert.True(Printed(), "never printed: " + text);
        return game.Output.Substring(from);
    }

    // A new user taps through the five how-to pages of the first run.
    static GameRun TurnPages(GameRun game)
    {
        for (int i = 0; i < 5; i++)
            game.Do("tap resume", "wait 0.4");
        return game;
    }

    static IEnumerable<T> Live<T>() where T : Component =>
        EngineHost.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null);

    static Transform Player => PlayerHandler.objectTransform;

    [Fact]
    public void StartTapDropsSoulAndFigureShowsStartTextThenPlayerRunsWithHud()
    {
        var game = new GameRun("desktop", 1).ToMenu();
        game.Since();
        game.Do("tap start", "wait 2");
        var soul = EngineHost.Find("SoulFx", false).transform;
        var figure = EngineHost.Find("Ragdoll", false).transform;
        Assert.Equal(figure.position.y + 1, soul.position.y, 1);
        // Let go, the figure falls; half a second after it meets a start block it gives way to the player.
        game.Do("wait 1.4");
        Assert.False(soul.gameObject.activeInHierarchy);
        Assert.True(!figure.rigidbody.isKinematic && figure.rigidbody.useGravity);
        float touched = 0;
        for (int i = 0; i < 100 && figure.gameObject.activeInHierarchy; i++, game.Do("wait 0.05"))
        {
            Assert.Null(Player);
            touched += figure.position.y < PlatformHandler.DEFAULT_Y ? 0.05f : 0;
        }
        Assert.InRange(touched, 0.45f, 0.6f);
        game.Do("wait 0.1");
        Assert.InRange(Player.position.x, -3, -2);
        Assert.Equal(PlatformHandler.DEFAULT_Y, Player.position.y, 3);
        Assert.Equal(StageHandler.UPDATING, StageHandler.stageState);
        Assert.Matches("== PLAY ==.*sound: descending_soul.*stage 1: theme red.*text: Get ready.*text: Run!.*sound: bonus_crow.*sound: player_jump",
            game.Since().Replace("\n", " "));
        game.Play(6);
        Assert.Matches(@"hud: \d+ pts \| \d+ m \| \d+ coins \| Pow-Lv\.1", game.Since());
    }

    // Flat ground ahead with nothing on it: a safe place to try a jump or a throw.
    static bool Clear(float ahead)
    {
        var p = Player.position;
        int hazards = (1 << StageHandler.ENEMY_ZOMBIE) | (1 << StageHandler.ENEMY_PUMPKIN) | (1 << StageHandler.OBSTACLE);
        return Player.GetComponent<RaycastCharacterController>().IsGrounded && !Physics.CheckCapsule(p + new Vector3(1, 1, 0), p - new Vector3(ahead, -1, 0), 1.5f, hazards)
            && Enumerable.Range(0, (int)ahead).All(d => Physics.Raycast(p + new Vector3(-d, 0.1f, 0), Vector3.down, out _, 0.2f, 1 << StageHandler.PLATFORM));
    }

    // A jump typed where it is safe (and again after a moment): how high it got, the jump sounds.
    static (float rise, int sounds) Jump(GameRun game, string command, bool again)
    {
        game.Play(20, () => Clear(8));
        float y = Player.position.y;
        game.Since();
        game.Do(command, "wait 0.3");
        if (again)
            game.Do(command, "wait 0.3");
        return (Player.position.y - y, Regex.Matches(game.Since(), "sound: player_jump").Count);
    }

    [Fact]
    public void PlayerRunsToMinusXCameraFollowsDistanceGrowsDoubleJumpOnlyFromPowLv2()
    {
        var game = Run(38).Play(4);
        float x = Player.position.x;
        game.Since();
        game.Play(3);
        Assert.InRange(x - Player.position.x, 13, 15.5f);
        Assert.InRange(Player.position.x - Camera.main.transform.position.x, 2.5f, 3.5f);
        var dist = Regex.Matches(game.Since(), @"\| (\d+) m \|").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        Assert.True(dist.Length == 3 && dist[0] < dist[1] && dist[1] < dist[2]);
        // Pow-Lv 1: R and the jump button jump once; R again in the air does nothing.
        Assert.Equal(1, Jump(game, "key r", false).sounds);
        Assert.Equal(1, Jump(game, "tap jump", false).sounds);
        var once = Jump(game, "key r", true);
        Assert.Equal(1, once.sounds);
        Until(game, "| Pow-Lv.2");
        var twice = Jump(game, "key r", true);
        Assert.Equal(2, twice.sounds);
        Assert.True(twice.rise > once.rise + 2);
    }

    // A basic scythe thrown on a clear way (from that level on): how far ahead of the player it got,
    // and how far it came back.
    static (float far, float back) Throw(GameRun game, string command, int level = 0)
    {
        game.Play(60, () => Clear(10) && PlayerHandler.level >= level && PlayerHandler.scytheTypeEnabled == PlayerHandler.SCYTHE_BASIC && !Live<PlayerShotHandler>().Any());
        game.Since();
        game.Do(command);
        Assert.Contains("sound: scythe_basic", game.Since());
        var shot = Live<PlayerShotHandler>().Single().transform;
        float far = 0, least = shot.position.x;
        for (int i = 0; i < 200 && shot.gameObject.activeInHierarchy; i++, game.Do("wait 0.02"))
        {
            far = Mathf.Max(far, Player.position.x - shot.position.x);
            least = Mathf.Min(least, shot.position.x);
        }
        return (far, shot.position.x - least);
    }

    [Fact]
    public void RightClickOrAttackThrowsScytheThatKillsReachesFurtherAndReturnsBigZombieTakesThree()
    {
        var game = Run(38).Play(4);
        var near = Throw(game, "rclick");
        Assert.InRange(near.far, 5.9f, 6.3f);
        Assert.Equal(0, near.back);
        Assert.InRange(Throw(game, "tap attack").far, 5.9f, 6.3f);
        // A hit: 200 points, the kill sound, the effects.
        float score = ScoreHandler.currentScore;
        Assert.Contains("sound: kill_pumpkin", Until(game, "text: +200 pts"));
        Assert.Equal(1, ScoreHandler.enemiesKilledCount);
        Assert.Equal(score + 200, ScoreHandler.currentScore, 0);
        Assert.NotNull(EngineHost.Find("FxSlice(Clone)", false));
        // A big zombie takes three hits: two that only hurt it (the same sound), then the kill.
        game.Play(60, () => Live<ZombieHandler>().Any(z => z.transform.localScale.x > 1.5f && z.state == ZombieHandler.LIVE));
        var big = Live<ZombieHandler>().First(z => z.transform.localScale.x > 1.5f);
        int kills = ScoreHandler.enemiesKilledCount;
        game.Since();
        game.Play(10, () => big.state == ZombieHandler.DEAD);
        Assert.Equal(ZombieHandler.DEAD, big.state);
        Assert.Equal(2, Regex.Matches(game.Since(), "sound: kill_pumpkin").Count - (ScoreHandler.enemiesKilledCount - kills));
        // At Pow-Lv 6 it reaches further and comes back.
        var far = Throw(game, "rclick", 5);
        Assert.InRange(PlayerHandler.level, 5, 6);
        Assert.InRange(far.far, 6.9f, 7.3f);
        Assert.True(far.back > 3);
    }

    [Fact]
    public void GeneratorLaysPooledPiecesWithGapsStepsHazardsAndBonusesAndFreesPassedOnes()
    {
        var game = Run(14).Play(4);
        var stage = game.Session.Scene.Loop.stageScript;
        var pools = stage.block30List.Concat(stage.block15List).Concat(stage.platformFull10List).Concat(stage.platformFull5List).ToArray();
        var live = pools.Where(p => p.platformState == PlatformHandler.LIVE).ToHashSet();
        var end = live.OrderBy(p => p.transform.position.x).First().collider.bounds;
        var gaps = new List<float>();
        var heights = new HashSet<float>();
        var seen = new HashSet<string>();
        var laid = new List<PlatformHandler>();
        game.Play(30, () =>
        {
            foreach (var piece in pools)
            {
                var box = piece.collider.bounds;
                if (piece.platformState == PlatformHandler.LIVE && live.Add(piece))
                {
                    // Laid when the generator point meets the last piece, next to it or past a gap;
                    // the widest gap only once LevelsConfigurator allows it (not on the first stage).
                    Assert.InRange(stage.genPointScript.transform.position.x, end.max.x - 1, end.max.x + 0.6f);
                    gaps.Add(end.min.x - box.max.x);
                    Assert.True(gaps.Last() < StageHandler.PLATFORM_DIST_HIGH || LevelsConfigurator.HIGH_DIST_PLAT_PROB > 0);
                    heights.Add(piece.transform.localPosition.y);
                    end = box;
                    laid.Add(piece);
                }
                else if (piece.platformState == PlatformHandler.DEAD && live.Remove(piece))
                    Assert.True(box.min.x > Camera.main.transform.position.x && !piece.gameObject.activeInHierarchy);
            }
            foreach (var o in Time.frameCount % 20 > 0 ? new GameObject[0] : EngineHost.Objects.Where(o => o.activeInHierarchy && o.layer >= StageHandler.ENEMY_ZOMBIE && o.layer <= StageHandler.BONUS_QCUBE))
                seen.Add(o.name.Replace("(Clone)", "").TrimEnd("0123456789".ToCharArray()));
            return false;
        });
        Assert.True(laid.Count > laid.Distinct().Count());
        Assert.All(gaps, g => Assert.Contains(g, new[] { 0, StageHandler.PLATFORM_DIST_MID, StageHandler.PLATFORM_DIST_HIGH }));
        Assert.Contains(StageHandler.PLATFORM_DIST_MID, gaps);
        Assert.Equal(new[] { 0, StageHandler.PLATFORM_Y_POS_02 }, heights.OrderBy(h => h));
        Assert.Subset(seen, new HashSet<string> { "Rock", "Fork", "Coin", "Zombie", "Pumpkin", "QCube" });
    }

    // What the zombies and pumpkins of a run do until `enough`: zombies wait, walk at the player
    // (+x), are stopped (by what), fall; pumpkins hop or pulse. Also the first zombie that fell.
    static (HashSet<string>, ZombieHandler) Watch(GameRun game, Func<HashSet<string>, bool> enough)
    {
        var seen = new HashSet<string>();
        ZombieHandler fallen = null;
        var waitedAt = new Dictionary<ZombieHandler, float>();
        var walkers = new HashSet<ZombieHandler>();
        var pumpkins = new Dictionary<PumpkinHandler, (float low, float high, float small, float big)>();
        game.Play(40, () =>
        {
            foreach (var z in Live<ZombieHandler>())
            {
                float x = z.transform.position.x;
                Assert.True(z.state != ZombieHandler.NONE || !z.GetComponentInChildren<SkinnedMeshRenderer>().isVisible);
                if (z.state == ZombieHandler.NONE && waitedAt.Remove(z))
                    walkers.Remove(z);
                if (z.state != ZombieHandler.LIVE)
                    continue;
                if (z.subState == ZombieHandler.STAY && waitedAt.TryAdd(z, x))
                    seen.Add("waits");
                else if (z.subState == ZombieHandler.STAY && walkers.Remove(z))
                    seen.Add("stopped by " + Live<Collider>().Where(c => c.gameObject.layer == StageHandler.OBSTACLE
                        || c.gameObject.layer == StageHandler.ENEMY_ZOMBIE && c.transform.position.x > x).FirstOrDefault(c => c.bounds.Intersects(z.collider.bounds))?.name);
                else if (z.subState == ZombieHandler.WALK && waitedAt.ContainsKey(z) && walkers.Add(z) && x > waitedAt[z])
                    seen.Add("walks at the player");
                if (z.transform.position.y < 0 && seen.Add("falls"))
                    fallen = z;
            }
            foreach (var p in Live<PumpkinHandler>().Where(p => p.state == PumpkinHandler.LIVE))
            {
                float y = p.transform.position.y, scale = p.transform.localScale.y;
                var was = pumpkins.TryGetValue(p, out var w) ? w : (low: y, high: y, small: scale, big: scale);
                var now = pumpkins[p] = (Mathf.Min(was.low, y), Mathf.Max(was.high, y), Mathf.Min(was.small, scale), Mathf.Max(was.big, scale));
                if (p.elementType == PumpkinHandler.PUMPKIN_TYPE_01 && now.high - now.low > 2.5f)
                    seen.Add("pumpkin hops");
                if (p.elementType == PumpkinHandler.PUMPKIN_TYPE_02 && now.high == now.low && now.small < 0.8f && now.big > 1.5f)
                    seen.Add("pumpkin pulses");
            }
            return enough(seen);
        });
        return (seen, fallen);
    }

    [Fact]
    public void ZombiesWaitWalkStopAtObstaclesQueueAndDieInPitsPumpkinsHopOrPulse()
    {
        var (seen, _) = Watch(Run(223).Play(4), s => s.Contains("stopped by Zombie02(Clone)"));
        Assert.Subset(seen, new HashSet<string> { "waits", "walks at the player", "stopped by Rock", "stopped by Zombie02(Clone)", "pumpkin hops", "pumpkin pulses" });
        // One that walks into a pit falls and is put away, unhurt by any scythe.
        var game = Run(11).Play(4);
        var (_, fallen) = Watch(game, s => s.Contains("falls"));
        game.Do("wait 1");
        Assert.True(fallen.isFree && !fallen.gameObject.activeSelf);
        Assert.Equal(1, fallen.transform.localScale.y);
    }

    [Fact]
    public void CoinAddsTenPointsAndShowsCounterMagnetPullsCoins()
    {
        var game = Run(14);
        Assert.Matches("sound: bonus_coin\n(.*\n)*text: 1 Coins", Until(game, "sound: bonus_magnet"));
        Assert.Equal(200 * ScoreHandler.enemiesKilledCount + 10 * ScoreHandler.coinsCollectedCount, ScoreHandler.currentScore);
        // The magnet: coins near the player fly to it.
        Assert.Contains("text: You got a Magnet!", game.Do("wait 0.1").Since());
        Assert.NotNull(EngineHost.Find("MagnetField", false));
        var start = new Dictionary<BonusHandler, Vector3>();
        float pulled = 0;
        game.Play(3, () =>
        {
            foreach (var coin in Live<BonusHandler>().Where(b => b.bonusType == BonusHandler.BONUS_COIN && b.state == BonusHandler.LIVE))
                pulled = Mathf.Max(pulled, Vector3.Distance(start.TryAdd(coin, coin.transform.position) ? coin.transform.position : start[coin], coin.transform.position));
            return false;
        });
        Assert.True(pulled > 2);
    }

    [Fact]
    public void CoinsRaisePowLvWithTextsPowersAndEnergyBarUpToDoubleScore()
    {
        var game = Run(22);
        var bar = game.Session.Scene.Loop.energyBarForegroundRenderer.transform;
        float full = 0;
        game.Play(30, () => (full = Mathf.Max(full, bar.localScale.x)) > 0 && PlayerHandler.level == 1);
        Assert.InRange(full, 1.1f, 1.25f);
        Assert.Equal(20, ScoreHandler.coinsCollectedCount);
        Assert.Equal(0, game.Do("wait 0.05").Session.Scene.Loop.energyBarForegroundRenderer.transform.localScale.x, 2);
        Until(game, "text: Double-Score!!", 70);
        Assert.Equal(90, ScoreHandler.coinsCollectedCount);
        // From now on each coin and each kill counts twice.
        float score = ScoreHandler.currentScore;
        int kills = ScoreHandler.enemiesKilledCount;
        game.Play(10, () => ScoreHandler.coinsCollectedCount > 91);
        Assert.Equal(score + 20 * (ScoreHandler.coinsCollectedCount - 90) + 400 * (ScoreHandler.enemiesKilledCount - kills), ScoreHandler.currentScore);
        string[] powers = { "Double-Jump!", "The Hat (extra life)", "More rapid attacks!", "Extra attack range!", "Boomerang effect!", "More rapid attacks!", "Extra attack range!", "Double-Score!!" };
        Assert.Matches(string.Concat(powers.Select((p, i) => $"text: Pow-Lv Up!\ntext: {Regex.Escape(p)}(.|\n)*hud: .*Pow-Lv.{i + 2}(.|\n)*")), game.Output);
    }

    [Fact]
    public void QuestionCubeBouncesAndGivesStarCrowOrScytheWithTextSoundAndEffect()
    {
        var game = Run(211);
        var kinds = new List<string>();
        string[] scythes = { "", "Red-Scythe", "Blue-Scythe", "Violet-Scythe" };
        int[] ammo = { 0, PlayerHandler.MAX_RED_SCYTHE_SHOOTS, PlayerHandler.MAX_BLUE_SCYTHE_SHOOTS, PlayerHandler.MAX_MAGENTA_SCYTHE_SHOOTS };
        while (kinds.Distinct().Count() < 5)
        {
            var got = Until(game, "text: You got a ");
            var kind = Regex.Match(got, "You got a (.*)!").Groups[1].Value;
            kinds.Add(kind);
            Assert.Contains("sound: qcube_hit", got);
            // The cube the player jumped into bounces (stretches), then goes.
            var cube = Live<UnBreakableBrick>().Single(c => c.bonusObtained).transform;
            float stretch = 0;
            game.Play(0.2f, () => (stretch = Mathf.Max(stretch, cube.localScale.y)) < 0);
            Assert.InRange(stretch, 1.25f, 1.4f);
            if (kind == "Star")
                Assert.True(got.Contains("sound: bonus_star") && PlayerHandler.invincibilityGO.activeSelf);
            else if (kind == "Crow")
            {
                // The crow flies to an obstacle ahead and takes it away.
                Assert.Contains("sound: bonus_crow", got);
                game.Play(14, () => Live<ElementHandler>().Any(e => e.state == ElementHandler.DEAD && !e.collider.enabled));
                Assert.Contains(Live<ElementHandler>(), e => e.state == ElementHandler.DEAD && !e.collider.enabled);
            }
            else
            {
                // Its icon shows; it throws with the special sound while its shots last.
                Assert.Contains("shown: scythe_icon", game.Output);
                Assert.True(game.Session.Scene.Loop.iconScytheRenderer.gameObject.activeInHierarchy);
                Assert.Equal(kind, scythes[PlayerHandler.scytheTypeEnabled]);
                int shots = ammo[PlayerHandler.scytheTypeEnabled];
                Assert.InRange(PlayerHandler.currentScytheShoots, shots - 1, shots);
                Until(game, "sound: scythe_special");
                Assert.True(PlayerHandler.currentScytheShoots < shots);
            }
            game.Play(1);
            Assert.False(cube.gameObject.activeInHierarchy);
        }
        Assert.Equal(new[] { "Red-Scythe", "Violet-Scythe", "Crow", "Blue-Scythe", "Star" }, kinds.Distinct());
    }

    [Fact]
    public void FromPowLv3HatIsWornAndAHitKnocksItOffWithInvincibilityInsteadOfDeath()
    {
        var game = Run(38);
        Until(game, "shown: hat");
        Assert.Equal(2, PlayerHandler.level);
        Assert.Contains("text: The Hat (extra life)", game.Do("wait 0.1").Since());
        // Hands off: the figure runs into the next hazard.
        var hit = Until(game, "sound: bonus_star", 5, true);
        Assert.DoesNotContain("player_death", hit);
        Assert.Equal(PlayerHandler.LIVE, PlayerHandler.state);
        Assert.True(PlayerHandler.invincibilityGO.activeSelf);
        // The hat flies off and is gone; the invincibility wears off and the run goes on.
        Until(game, "hidden: hat", 8);
        game.Play(4);
        Assert.False(PlayerHandler.invincibilityGO.activeSelf);
        Assert.Equal(PlayerHandler.LIVE, PlayerHandler.state);
    }

    [Fact]
    public void RecordLineMarksBestAndEvery15sStageRisesWithThemeAndCameraTilt()
    {
        // A first run, hands off: no record yet, the line says 0 m; the run ends at a zombie.
        var first = TurnPages(Run(1)).Do("wait 8");
        Assert.Contains("text: 0 m", first.Output);
        Assert.Contains("== GAME OVER ==", first.Output);
        int best = (int)ScoreHandler.distTraveled;
        // The next launch: the line stands at the best distance, its text shows as it comes into view.
        var game = Run(2, first.Prefs);
        Until(game, $"text: {best} m", 10);
        var record = EngineHost.Find("TextDist", false).transform.parent;
        Assert.Equal(-(best + 2f), record.position.x, 2);
        Assert.Equal(Camera.main.transform.parent.position.y, record.position.y, 2);
        int rocks = LevelsConfigurator.ROCK_PROB, zombies = LevelsConfigurator.ZOMBIE_PROB, gaps = LevelsConfigurator.HIGH_DIST_PLAT_PROB;
        Until(game, "stage 2: theme orange", 25);
        float at = Time.time;
        Assert.True(LevelsConfigurator.ROCK_PROB > rocks && LevelsConfigurator.ZOMBIE_PROB > zombies && LevelsConfigurator.HIGH_DIST_PLAT_PROB > gaps);
        var third = Until(game, "stage 3: theme green", 16);
        Assert.Equal(15, Time.time - at, 1);
        // The camera leans 4 degrees either way (or straightens) in about four seconds.
        game.Play(4.5f);
        Assert.Equal(third.Contains("tilts left") ? 356 : third.Contains("tilts right") ? 4 : 0, Camera.main.transform.parent.localEulerAngles.z, 1);
    }

    [Fact]
    public void ScorePopUpsShowAtKillsThenFadeAndKillsInARowScoreNoCombo()
    {
        var game = Run(2);
        var popup = ScoreHandler.textScoreTransform;
        Until(game, "text: +200 pts");
        // Over the enemy killed, big, then shrinking and fading away.
        var enemy = Live<ZombieHandler>().Where(z => z.state == ZombieHandler.DEAD).Select(z => z.transform.position)
            .Concat(Live<PumpkinHandler>().Where(p => p.state == PumpkinHandler.DEAD).Select(p => p.transform.position)).Single();
        Assert.Equal(enemy + Vector3.up, popup.position);
        Assert.InRange(popup.localScale.x, 4, 4.5f);
        float least = 9;
        game.Play(20, () => (least = Mathf.Min(least, popup.localScale.x)) < 0 || !popup.gameObject.activeSelf);
        Assert.False(popup.gameObject.activeSelf);
        Assert.True(least < 1);
        // Coins pop up their 10 points too; kills in a row each add a plain 200 (no combo counted).
        game.Play(20);
        Assert.Contains("text: +10 pts", game.Output);
        Assert.Equal(200 * ScoreHandler.enemiesKilledCount + 10 * ScoreHandler.coinsCollectedCount, ScoreHandler.currentScore);
        Assert.True(ScoreHandler.maxHitComboCount == 0 && !game.Output.Contains("text: x"));
    }

    [Fact]
    public void FirstRunOfALaunchPausesOnEachHowToPageUntilResumeLaterRunsAndHowToOffDoNot()
    {
        var game = Run(1);
        var pages = game.Session.Scene.Loop.howToManagerScript.pages.Select(p => p.GetComponent<TextMesh>().text).ToArray();
        Assert.Equal(LoopHandler.HOW_TO_COUNT, pages.Length);
        float x = Player.position.x;
        foreach (var page in pages)
        {
            var shown = game.Do("wait 1").Since();
            Assert.Contains("text: " + page, shown);
            Assert.DoesNotContain("hud:", shown);
            Assert.True(LoopHandler.gameInPause && Player.position.x == x);
            game.Do("tap resume", "wait 0.3");
        }
        var run = game.Do("wait 1.5").Since();
        Assert.Contains("buttons: pause, jump, attack", run);
        Assert.Contains("hud: ", run);
        Assert.True(Player.position.x < x - 5);
        // The next run of the launch goes straight on.
        Until(game, "buttons: menu, retry", 30, true);
        game.Do("tap retry");
        Assert.DoesNotContain("How to play", Until(game, "hud: ", 30, true));
        // A later launch, how-to switched off in the settings: no pages either.
        var off = new GameRun("desktop", 1, game.Prefs).ToMenu().Do("tap settings", "wait 1.5", "tap how_to", "wait 0.5", "tap back", "wait 1.5");
        Assert.Contains("shown: how_to_off", off.Output);
        off.StartRun().Do("wait 1.5");
        Assert.DoesNotContain("How to play", off.Output);
        Assert.Contains("hud: ", off.Output);
    }

    [Theory]
    [InlineData(1, "Zombie")]
    [InlineData(2, "Pumpkin")]
    [InlineData(36, "Rock")]
    [InlineData(16, "Fork")]
    [InlineData(7, "pit")]
    public void EnemyRockForkOrGapKillsPlayerWithoutHatAndEndsRun(int seed, string what)
    {
        var game = TurnPages(Run(seed));
        game.Since();
        // Hands off: the figure runs on until something kills it.
        string hit = null;
        for (int i = 0; i < 1800 && PlayerHandler.state == PlayerHandler.LIVE; i++, game.Do("wait 0.01"))
        {
            var body = new Bounds(Player.position + Vector3.up, new Vector3(0.8f, 2, 0.8f));
            hit = Live<Collider>().Where(c => c.gameObject.layer >= StageHandler.ENEMY_ZOMBIE && c.gameObject.layer <= StageHandler.OBSTACLE)
                .FirstOrDefault(c => c.bounds.Intersects(body))?.name ?? "pit";
        }
        Assert.StartsWith(what, hit);
        Assert.Equal(what == "pit" ? PlayerHandler.PIT : PlayerHandler.MONSTER, PlayerHandler.causeOfDeath);
        Until(game, "== GAME OVER ==", 30, true);
        Assert.True(what == "pit" || game.Since().Contains("sound: player_death"));
    }
}
