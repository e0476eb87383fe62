/*
 * Checks the game's own classes directly, mostly without the scripted session: Bare resets the
 * statics and the engine host, builds bare GameObjects and steps frames at 60 per second. Each
 * test adds only the components the class under test reads, often inside EngineHost.LoadScene,
 * then calls its methods or trigger handlers and asserts on its statics. Two tests start from a
 * full GameRun instead, where they need a running menu with its services. Every test begins from a
 * reset or a new run, since all of them share the same statics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Bare scenes for rule tests: every game static at its initial value, then nothing in the scene.</summary>
static class Bare
{
    /// <summary>
    /// One frame at 60 per second.
    /// </summary>
    public const float Dt = 1f / 60f;

    public static void Reset()
    {
        // The throwaway run comes first and the host reset after it, so the run leaves its statics
        // set and the reset then empties the scene.
        new GameRun();
        EngineHost.Reset();
    }

    /// <summary>
    /// y and z stay 0; x is a world position, set after the parent is attached.
    /// </summary>
    public static GameObject Obj(string name, int layer = 0, float x = 0, Transform parent = null)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, 0, 0);
        return go;
    }

    /// <summary>
    /// Seconds round to whole frames: 0.15 s is 9 frames, 1.1 s is 66.
    /// </summary>
    public static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.Round(seconds / Dt); i++)
            EngineHost.Frame(Dt);
    }
}

/// <summary>Rules of the game checked on its own classes, mostly in bare scenes.</summary>
public class RulesTests
{
    [Fact]
    public void LevelBandsStayWithin100AtEveryStageAndGoBackToTheFirst()
    {
        Bare.Reset();
        var levels = Bare.Obj("Levels").AddComponent<LevelsConfigurator>();
        // Each group must be non-negative and sum to at most 100; a group summing below 100
        // passes.
        void Bands(string at)
        {
            int[][] bands = {
                new[] { LevelsConfigurator.BLOCK_30_PROB, LevelsConfigurator.BLOCK_15_PROB, LevelsConfigurator.PLAT_FULL_10_PROB, LevelsConfigurator.PLAT_FULL_5_PROB },
                new[] { LevelsConfigurator.HIGH_HEIGHT_PLAT_PROB, LevelsConfigurator.LOW_HEIGHT_PLAT_PROB },
                new[] { LevelsConfigurator.HIGH_DIST_PLAT_PROB, LevelsConfigurator.MID_DIST_PLAT_PROB, LevelsConfigurator.LOW_DIST_PLAT_PROB },
                new[] { LevelsConfigurator.PUMPKIN_PROB, LevelsConfigurator.ZOMBIE_PROB },
                new[] { LevelsConfigurator.ZOMBIE_TYPE_BIOHAZARD_PROB, LevelsConfigurator.ZOMBIE_TYPE_DOCTOR_PROB, LevelsConfigurator.ZOMBIE_TYPE_MAID_PROB,
                    LevelsConfigurator.ZOMBIE_TYPE_MUMMY_PROB, LevelsConfigurator.ZOMBIE_TYPE_NURSE_PROB, LevelsConfigurator.ZOMBIE_TYPE_PIRATE_PROB,
                    LevelsConfigurator.ZOMBIE_TYPE_QUEEN_PROB, LevelsConfigurator.ZOMBIE_TYPE_REPAIRMAN_PROB, LevelsConfigurator.ZOMBIE_TYPE_ROCKMAN_PROB,
                    LevelsConfigurator.ZOMBIE_TYPE_WHITECOLLAR_PROB, LevelsConfigurator.ZOMBIE_TYPE_ZOMBIEBOY_PROB, LevelsConfigurator.ZOMBIE_TYPE_ZOMBIEROBOT_PROB },
                new[] { LevelsConfigurator.STAR_PROB, LevelsConfigurator.MAGNET_PROB, LevelsConfigurator.CROW_PROB,
                    LevelsConfigurator.SCYTHE_RED_PROB, LevelsConfigurator.SCYTHE_BLUE_PROB, LevelsConfigurator.SCYTHE_MAGENTA_PROB },
                new[] { LevelsConfigurator.ROCK_PROB }, new[] { LevelsConfigurator.FORK_PROB }, new[] { LevelsConfigurator.QCUBE_PROB },
                new[] { LevelsConfigurator.PUMPKIN_TYPE_01_PROB }, new[] { LevelsConfigurator.BIG_ZOMBIE_PROB } };
            foreach (var band in bands)
                Assert.True(band.All(p => p >= 0) && band.Sum() <= 100, at + ": " + string.Join("+", band));
        }
        // Stage 1's values: pumpkin 20, zombie 30, and the four block chances 20, 30, 30, 20.
        void First()
        {
            Assert.Equal((20, 30), (LevelsConfigurator.PUMPKIN_PROB, LevelsConfigurator.ZOMBIE_PROB));
            Assert.Equal((20, 30, 30, 20), (LevelsConfigurator.BLOCK_30_PROB, LevelsConfigurator.BLOCK_15_PROB,
                LevelsConfigurator.PLAT_FULL_10_PROB, LevelsConfigurator.PLAT_FULL_5_PROB));
        }
        // Init(1) first, so the baseline is stage 1's values rather than the component's defaults.
        levels.Init(1);
        First();
        for (int stage = 1; stage <= 30; stage++)
        {
            levels.Init(stage);
            Bands("Init(" + stage + ")");
        }
        // After thirty Init calls, Reset must restore stage 1's values; LevelUp is then applied
        // stage by stage from 2, each step building on the last.
        levels.Reset();
        First();
        for (int stage = 2; stage <= 30; stage++)
        {
            levels.LevelUp(stage);
            Bands("LevelUp(" + stage + ")");
        }
        // Clear returns to stage 1's values too, after stage 30 was reached by level-ups.
        levels.Clear();
        First();
    }

    [Fact]
    public void ComboHitsScoreNTimesBaseTimesMultiplierAndCloseAfterHitMinTime()
    {
        Bare.Reset();
        ScoreHandler score = null;
        // The score text must exist before the handler runs, so both are built inside the scene
        // load.
        EngineHost.LoadScene(() =>
        {
            score = Bare.Obj("Score").AddComponent<ScoreHandler>();
            score.textCombo = Bare.Obj("Combo").AddComponent<TextMesh>();
        });
        // Multiplier 2, base 10: combo hit n scores n × 10 × 2, so hits 1 to 3 give 20, 40, 60 =
        // 120.
        ScoreHandler.scoreMultiplier = 2;
        for (int hit = 1; hit <= 3; hit++)
            ScoreHandler.ComputeScore(10, true, Vector3.zero);
        Assert.Equal(20 + 40 + 60, ScoreHandler.currentScore);
        // A hit outside a combo adds base × multiplier, 20, for 140.
        ScoreHandler.ComputeScore(10, false, Vector3.zero);
        Assert.Equal(140, ScoreHandler.currentScore);

        // Just before HIT_MIN_TIME the combo is still open: the text reads x3 and no maximum is
        // recorded yet.
        Bare.Run(ScoreHandler.HIT_MIN_TIME - 0.1f);
        Assert.Equal("x3", score.textCombo.text);
        Assert.Equal((3, 0, 0), (ScoreHandler.currentHitComboCount, ScoreHandler.maxComboCount, ScoreHandler.maxHitComboCount));
        // Once it closes, the count returns to 0, one combo is recorded and its 3 hits become the
        // best.
        Bare.Run(0.2f);
        Assert.Equal((0, 1, 3), (ScoreHandler.currentHitComboCount, ScoreHandler.maxComboCount, ScoreHandler.maxHitComboCount));

        // A new combo counts from 1 again; a single hit is no combo.
        ScoreHandler.ComputeScore(10, true, Vector3.zero);
        // The new combo's first hit scores 1 × 10 × 2 = 20, giving 160.
        Assert.Equal(160, ScoreHandler.currentScore);
        Bare.Run(ScoreHandler.HIT_MIN_TIME + 0.1f);
        Assert.Equal((0, 1, 3), (ScoreHandler.currentHitComboCount, ScoreHandler.maxComboCount, ScoreHandler.maxHitComboCount));
    }

    [Fact]
    public void PoolFetchGivesAtMostCountFreeEnemiesInPoolOrder()
    {
        Bare.Reset();
        EnemyPoolManager pool = null;
        EngineHost.LoadScene(() =>
        {
            pool = Bare.Obj("Pool").AddComponent<EnemyPoolManager>();
            // Every Transform field of the pool gets a prefab under the prefab holder: names
            // starting with zombie get a ZombieHandler, all others a PumpkinHandler.
            foreach (var field in typeof(EnemyPoolManager).GetFields().Where(f => f.FieldType == typeof(Transform)))
            {
                var prefab = Bare.Obj(field.Name, 0, 0, EngineHost.PrefabHolder.transform);
                if (field.Name.StartsWith("zombie")) prefab.AddComponent<ZombieHandler>(); else prefab.AddComponent<PumpkinHandler>();
                field.SetValue(pool, prefab.transform);
            }
        });
        pool.Init();
        // Asking for zero or a negative count returns null, not an empty array.
        Assert.Null(EnemyPoolManager.FetchFreePumpkinsFromPool(0));
        Assert.Null(EnemyPoolManager.FetchFreeZombiesFromPool(-1));

        var pumpkins = EnemyPoolManager.FetchFreePumpkinsFromPool(100);
        Assert.Equal(18, pumpkins.Length);
        // Init clones three rounds of the six pumpkin prefabs, so names cycle 01 to 06 three
        // times.
        Assert.Equal(Enumerable.Range(0, 18).Select(i => "pumpkin0" + (i % 6 + 1) + "Prefab(Clone)"), pumpkins.Select(p => p.name));
        Assert.Equal(pumpkins.Take(3), EnemyPoolManager.FetchFreePumpkinsFromPool(3));
        pumpkins[1].isFree = false;
        // Fetch returns the first free ones in pool order, skipping taken ones: with index 1
        // taken, 3 asked gives indexes 0, 2, 3.
        Assert.Equal(new[] { pumpkins[0], pumpkins[2], pumpkins[3] }, EnemyPoolManager.FetchFreePumpkinsFromPool(3));
        foreach (var p in pumpkins.Skip(3)) p.isFree = false;
        // When fewer are free than asked, only the free ones come back: 5 asked, 2 free.
        Assert.Equal(new[] { pumpkins[0], pumpkins[2] }, EnemyPoolManager.FetchFreePumpkinsFromPool(5));

        var zombies = EnemyPoolManager.FetchFreeZombiesFromPool(36);
        Assert.Equal(Enumerable.Range(0, 36).Select(i => "zombie" + (i % 12 + 1).ToString("00") + "Prefab(Clone)"), zombies.Select(z => z.name));
        zombies[0].isFree = false;
        Assert.Equal(new[] { zombies[1], zombies[2] }, EnemyPoolManager.FetchFreeZombiesFromPool(2));
        // 36 zombies minus the one taken leaves 35, even though 40 were asked.
        Assert.Equal(35, EnemyPoolManager.FetchFreeZombiesFromPool(40).Length);
    }

    [Fact]
    public void GenPointTakesTheFirstPlatformThenOnlyANewSolidOneFurtherOnWhileWaiting()
    {
        Bare.Reset();
        var gen = Bare.Obj("GenPoint").AddComponent<GenPointHandler>();
        // Pieces default to the platform layer; layer and tag can be overridden per piece.
        Collider Piece(string name, float x, int layer = -1, string tag = null)
        {
            var go = Bare.Obj(name, layer < 0 ? StageHandler.PLATFORM : layer, x);
            if (tag != null) go.tag = tag;
            return go.AddComponent<BoxCollider>();
        }
        // In the generator's starting state, the first piece is taken even on layer 0, carrying
        // the floating-platform tag.
        var first = Piece("first", 0, 0, StageHandler.FLOATING_PLAT);
        gen.OnTriggerEnter(first);
        Assert.Equal((GenPointHandler.ENTER_PLATFORM, first.transform), (gen.generatorState, gen.lastPlatformTransform));

        gen.generatorState = GenPointHandler.WAITING;
        // While waiting, a coin, a floating-tagged platform, the same first piece and a platform
        // at x 5 all leave the state and the stored platform alone. The figure runs toward
        // negative x, so 5 is behind and -10 further on.
        foreach (var ignored in new[] { Piece("coin", -10, StageHandler.BONUS_COIN), Piece("floating", -10, -1, StageHandler.FLOATING_PLAT),
                     first, Piece("behind", 5) })
        {
            gen.OnTriggerEnter(ignored);
            Assert.Equal((GenPointHandler.WAITING, first.transform), (gen.generatorState, gen.lastPlatformTransform));
        }
        var next = Piece("next", -10);
        // The same new solid platform is ignored unless the generator is waiting.
        gen.generatorState = GenPointHandler.ENTER_PLATFORM;
        gen.OnTriggerEnter(next);
        Assert.Equal(first.transform, gen.lastPlatformTransform);
        gen.generatorState = GenPointHandler.WAITING;
        gen.OnTriggerEnter(next);
        Assert.Equal((GenPointHandler.ENTER_PLATFORM, next.transform), (gen.generatorState, gen.lastPlatformTransform));
    }

    [Fact]
    public void MissionsUnlockOneAchievementPerCallInIndexOrderAndSaveItsFlag()
    {
        // An Android run is used because by the menu its social gaming is connected; the missions
        // at indexes 0 and 4 are then marked done.
        var game = new GameRun("android").ToMenu();
        Assert.Equal(SocialGaming.CONNECTED, SocialGaming.state);
        LoopHandler.missionsGlobalStatus[4] = 1;
        LoopHandler.missionsGlobalStatus[0] = 1;
        string Key(string id) => SocialGaming.playerIdentifier + "-" + id;
        game.Since();

        // While disconnected, an update unlocks nothing and saves no flag.
        SocialGaming.state = SocialGaming.DISCONNECTED;
        SocialGaming.UpdateSocialGaming();
        Assert.False(PlayerPrefs.HasKey(Key(SocialGaming.RUN_FOR_01_ACH_ID)));
        SocialGaming.state = SocialGaming.CONNECTED;

        // Each connected update unlocks one achievement, lowest index first: index 0 now, index 4
        // on the next call, nothing on the third. Its flag is saved under the player's id, a dash
        // and the achievement id.
        SocialGaming.UpdateSocialGaming();
        Assert.Equal("[play games] achievement unlocked: PLAY_GAMES_ACHIEVEMENT_ID_01\n", game.Since());
        Assert.Equal(1, PlayerPrefs.GetInt(Key(SocialGaming.RUN_FOR_01_ACH_ID)));
        Assert.False(PlayerPrefs.HasKey(Key(SocialGaming.KILL_ZOMBIES_01_ACH_ID)));
        SocialGaming.UpdateSocialGaming();
        Assert.Equal("[play games] achievement unlocked: PLAY_GAMES_ACHIEVEMENT_ID_05\n", game.Since());
        Assert.Equal(1, PlayerPrefs.GetInt(Key(SocialGaming.KILL_ZOMBIES_01_ACH_ID)));
        SocialGaming.UpdateSocialGaming();
        Assert.Equal("", game.Since());
        Assert.Equal(2, SocialGaming.GetUnlockedAchievementsCount());
    }

    [Fact]
    public void MusicFadesOutBeforeItSwapsPausesOrStopsAndPlaysOnlyWhenEnabled()
    {
        Bare.Reset();
        AudioSource music = null;
        EngineHost.LoadScene(() =>
        {
            var audio = Bare.Obj("Audio").AddComponent<AudioManager>();
            audio.ASMusic = music = Bare.Obj("Music").AddComponent<AudioSource>();
            audio.ASSounds = Bare.Obj("Sounds").AddComponent<AudioSource>();
            music.playOnAwake = false;
        });
        var started = new List<string>();
        // Records every clip the host starts, so the test can tell a real restart from a volume
        // change.
        EngineHost.SoundStarted = (source, clip, oneShot) => started.Add(clip.name);
        AudioManager.LoadMenuAssets();
        AudioManager.LoadInGameAssets();

        // A 4 s track, 1 s in: paused it resumes (2.75 s left), stopped it starts over.
        float Left()
        {
            music.Play();
            float t = 0;
            for (; music.isPlaying && t < 5; t += Bare.Dt) EngineHost.Frame(Bare.Dt);
            return t;
        }
        // Four seconds of mono sound at 44100 samples per second.
        music.clip = AudioClip.Create("track", 4 * 44100, 1, 44100, false);
        foreach (var (fade, left) in new (Action, float)[] { (AudioManager.PauseMusic, 2.75f), (AudioManager.StopMusic, 4f) })
        {
            music.volume = 1;
            music.Play();
            Bare.Run(1);
            // Each fade runs about 0.3 s: volume between 0.3 and 0.5 at 0.15 s, then silent,
            // stopped and back to no fade by 0.3 s.
            fade();
            Bare.Run(0.15f);
            Assert.True(music.isPlaying && music.volume is > 0.3f and < 0.5f);
            Bare.Run(0.15f);
            Assert.True(!music.isPlaying && music.volume == 0 && AudioManager.fadeState == AudioManager.NONE);
            Assert.InRange(Left(), left - 0.1f, left + 0.1f);
        }

        // Another clip: fades out, swaps at silence, plays and fades in.
        music.loop = true;
        music.volume = 1;
        started.Clear();
        // A different clip fades out for about half a second, is swapped in while silent, starts
        // quietly and fades in to full by about one second.
        AudioManager.PlayMusic(AudioManager.MENU_MUSIC);
        Bare.Run(0.25f);
        Assert.True(music.clip.name == "track" && music.volume is > 0.4f and < 0.6f);
        Bare.Run(0.3f);
        Assert.True(music.clip.name == "menu_theme_loop" && music.isPlaying && music.volume < 0.2f);
        Assert.Equal(AudioManager.MUSIC_FADE_IN, AudioManager.fadeState);
        Bare.Run(0.5f);
        Assert.True(music.volume == 1 && AudioManager.fadeState == AudioManager.NONE);

        // The same clip dips and comes back, never restarted.
        AudioManager.PlayMusic(AudioManager.MENU_MUSIC);
        Bare.Run(0.25f);
        Assert.True(music.isPlaying && music.volume is > 0.4f and < 0.6f);
        Bare.Run(1);
        Assert.True(music.isPlaying && music.volume == 1 && music.clip.name == "menu_theme_loop");
        // Only one clip was ever started: asking for the clip already playing dips the volume and
        // brings it back without restarting it.
        Assert.Equal(new[] { "menu_theme_loop" }, started);

        // Music off: the clip is swapped but never played.
        LoopHandler.enableMusic = 0;
        music.Stop();
        // With music disabled, the in-game clip is set once the fade ends but never played, and
        // the started list stays unchanged.
        AudioManager.PlayMusic(AudioManager.INGAME_MUSIC);
        Bare.Run(1.1f);
        Assert.True(music.clip.name == "boogie_de_paris_60_loop" && !music.isPlaying && AudioManager.fadeState == AudioManager.NONE);
        Assert.Equal(new[] { "menu_theme_loop" }, started);
    }

    [Fact]
    public void ScytheRangeAndReturnFollowThePowLevelAndMagentaAlwaysReturnsFromFurthest()
    {
        Bare.Reset();
        LoopHandler.enableSound = 0;
        PlayerShotHandler shot = null;
        EngineHost.LoadScene(() =>
        {
            // The player sits at the origin and the scythe flies toward negative x, so furthest is
            // its greatest distance.
            PlayerHandler.objectTransform = Bare.Obj("Player").transform;
            var go = Bare.Obj("Shot", StageHandler.PLAYER_SCYTHE);
            go.AddComponent<BoxCollider>().isTrigger = true;
            shot = go.AddComponent<PlayerShotHandler>();
            shot.trailRenderer = go.AddComponent<TrailRenderer>();
            shot.childTransform = Bare.Obj("Blade", 0, 0, go.transform).transform;
            shot.childTransform.localScale = Vector3.zero;
        });
        // Levels 0 to 3 reach 6 and level 4 reaches 7, none coming back; level 5 reaches 7 and
        // returns; magenta at level 0 reaches 9 and returns.
        foreach (var (level, type, range, returns) in new[] { (0, PlayerShotHandler.TYPE_BASE, 6, false), (3, PlayerShotHandler.TYPE_BASE, 6, false),
                     (4, PlayerShotHandler.TYPE_BASE, 7, false), (5, PlayerShotHandler.TYPE_BASE, 7, true), (0, PlayerShotHandler.TYPE_MAGENTA, 9, true) })
        {
            PlayerHandler.level = level;
            shot.type = type;
            shot.InitElement(Vector3.zero);
            float furthest = 0;
            // At most 180 frames, three seconds, for the shot to become free.
            for (int frame = 0; frame < 180 && !shot.isFree; frame++)
            {
                EngineHost.Frame(Bare.Dt);
                furthest = Mathf.Max(furthest, -shot.transform.position.x);
            }
            var at = "level " + level + ", type " + type;
            Assert.True(shot.isFree, at);
            // A reach may overshoot its range by under 0.3; the shot counts as returned if it ends
            // within 1 of the player.
            Assert.True(furthest >= range && furthest < range + 0.3f, at + ": furthest " + furthest);
            Assert.True(returns == (-shot.transform.position.x <= 1), at + ": ended at " + shot.transform.position.x);
        }
    }

    [Fact]
    public void BigZombieTakesThreeScytheHitsANormalOneAndMagentaKillAtOnce()
    {
        Bare.Reset();
        LoopHandler.enableSound = 0;
        ZombieHandler zombie = null;
        Collider scythe = null;
        EngineHost.LoadScene(() =>
        {
            var go = Bare.Obj("Zombie", StageHandler.ENEMY_ZOMBIE);
            zombie = go.AddComponent<ZombieHandler>();
            zombie.enemyInput = go.AddComponent<EnemyInput>();
            zombie.rcc = go.AddComponent<RaycastCharacterController>();
            zombie.rcc.characterInput = zombie.enemyInput;
            zombie.bc = go.AddComponent<BoxCollider>();
            zombie.enemyAnimator = go.AddComponent<Animator>();
            zombie.sliceFXPrefab = Bare.Obj("Slice", 0, 0, EngineHost.PrefabHolder.transform).transform;
            // The scythe sits far away at x 50; only calling the trigger handler with its collider
            // counts as a hit.
            scythe = Bare.Obj("Scythe", StageHandler.PLAYER_SCYTHE, 50).AddComponent<BoxCollider>();
        });
        // Each count re-inits the zombie, sets it live and feeds hits until it is no longer live,
        // stopping at 5.
        int HitsToKill(bool big)
        {
            zombie.InitElement(big, false);
            zombie.state = ZombieHandler.LIVE;
            int hits = 0;
            for (; zombie.state == ZombieHandler.LIVE && hits < 5; hits++)
                zombie.OnTriggerEnter(scythe);
            return hits;
        }
        Assert.Equal(3, HitsToKill(true));
        Assert.Equal(1, HitsToKill(false));
        // With the magenta scythe enabled, even a big zombie falls to one hit.
        PlayerHandler.scytheTypeEnabled = PlayerHandler.SCYTHE_MAGENTA;
        Assert.Equal(1, HitsToKill(true));
        // The three kills made since the reset count up, and together they add 600 to the score.
        Assert.Equal((3, 600f), (ScoreHandler.enemiesKilledCount, ScoreHandler.currentScore));
    }
}
