using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Single behaviours of the game's scripts, each checked on its own. The missions saved with
/// the run's data are covered in FlowTests.
/// </summary>
public class BehaviourTests
{
    /// <summary>At the menu, for a player who switched the how-to pages off in an earlier launch.</summary>
    static GameRun Game(string platform = "desktop")
    {
        var prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllText(prefs, "int howToOn=0\n");
        return new GameRun(platform, 1, prefs).ToMenu();
    }

    static void StepUntil(GameRun game, Func<bool> done)
    {
        for (int i = 0; i < 60 * 60 && !done(); i++)
            game.Session.Step();
        Assert.True(done());
    }

    [Fact]
    public void BasicScytheSoundsBasicAndColoredScytheSoundsSpecial()
    {
        var game = Game().StartRun();
        game.Since();
        var basic = game.Do("rclick", "wait 0.6").Since();
        Assert.Contains("sound: scythe_basic", basic);
        Assert.DoesNotContain("scythe_special", basic);
        // The red scythe a question cube gives, set directly.
        PlayerHandler.scytheTypeEnabled = PlayerHandler.SCYTHE_RED;
        var red = game.Do("rclick", "wait 0.3").Since();
        Assert.Contains("sound: scythe_special", red);
        Assert.DoesNotContain("scythe_basic", red);
    }

    [Fact]
    public void RockTheCrowSwitchedOffIsHarmfulAgainWhenItsPieceIsReused()
    {
        Bare.Reset();
        ElementHandler rock = null;
        EngineHost.LoadScene(() =>
        {
            var go = Bare.Obj("Rock", StageHandler.OBSTACLE);
            go.AddComponent<BoxCollider>().isTrigger = true;
            rock = go.AddComponent<ElementHandler>();
            rock.elementType = ElementHandler.ROCK;
        });
        rock.InitElement();
        // What the crow does to the obstacle it reaches.
        rock.state = ElementHandler.DEAD;
        rock.collider.enabled = false;
        // PlatformHandler's call when the piece comes round again.
        rock.InitElement();
        Assert.True(rock.collider.enabled);
    }

    [Fact]
    public void BackFromARunToTheMenuTheMenuMusicPlaysAgain()
    {
        var game = Game().StartRun().Do("tap pause", "wait 2");
        game.Since();
        var back = game.Do("tap menu", "wait 4").Since();
        Assert.Matches("== MENU ==(.|\n)*music: menu_theme_loop", back);
    }

    [Theory]
    [InlineData(11, "text: Max Pow Lv: 12\n")]
    [InlineData(12, "text: Max Pow Lv: 13 (max)\n")]
    public void GameOverShowsMaxOnlyForTheTopPowLevel(int level, string shown)
    {
        var game = Game().StartRun();
        StepUntil(game, () => PlayerHandler.state == PlayerHandler.DEAD);
        // Deep state set directly: the level the dead player had reached.
        PlayerHandler.level = level;
        StepUntil(game, () => LoopHandler.loopMainState == LoopHandler.GAMEOVER_STATE);
        // The stats show once the "Continue?" offer runs out.
        Assert.Contains(shown, game.Do("wait 10").Since());
    }

    [Fact]
    public void VideoLoadFailingAfterAVideoWasRequestedShowsVideoUnavailable()
    {
        var game = Game("android").StartRun();
        StepUntil(game, () => EngineHost.Find("save_me", false) != null);
        Assert.Contains("[ad] rewarded video played", game.Do("wait 1", "tap save_me").Since());
        StepUntil(game, () => LoopHandler.loopMainState == LoopHandler.PLAY_STATE && PlayerHandler.state == PlayerHandler.LIVE);
        StepUntil(game, () => EngineHost.Find("retry", false) != null);
        // Offline, the next run's video cannot load.
        EngineHost.Reachability = NetworkReachability.NotReachable;
        game.Since();
        Assert.Contains("[alert] Video Unavailable", game.Do("wait 2", "tap retry", "wait 5").Since());
    }

    [Fact]
    public void CrowFliesInAtItsSingleSpeedAndDoesNotDriftWhileSticking()
    {
        // Deep state set directly: a crow and its player in a bare scene.
        Bare.Reset();
        Transform player = null;
        CrowHandler crow = null;
        EngineHost.LoadScene(() =>
        {
            player = Bare.Obj("Player").transform;
            var go = Bare.Obj("Crow", StageHandler.CROW, 0, player);
            crow = go.AddComponent<CrowHandler>();
            crow.crowAnimator = go.AddComponent<Animator>();
            crow.seekerScript = Bare.Obj("Seeker").AddComponent<ObstacleSeeker>();
            crow.playerTransform = player;
        });
        crow.InitElement(player.position);
        var from = crow.transform.position;
        EngineHost.Frame(Bare.Dt);
        Assert.Equal(0.7f * Bare.Dt, Vector3.Distance(from, crow.transform.position), 5);

        // The player moves under the crow: its spot (1.79, 3.55 off) is now less than a step away.
        var spot = new Vector3(1.79f, 3.55f, 0);
        player.position = crow.transform.position - spot + new Vector3(0.01f, 0, 0);
        EngineHost.Frame(Bare.Dt);
        for (int frame = 0; frame < 5; frame++)
        {
            EngineHost.Frame(Bare.Dt);
            Assert.True(Vector3.Distance(player.position + spot, crow.transform.position) < 1e-4f, "frame " + frame);
        }
    }

    [Fact]
    public void FootstepsPlayAgainAfterPauseAndResume()
    {
        var game = Game().StartRun().Do("tap pause", "wait 2");
        var footsteps = PlayerHandler.objectTransform.GetComponent<PlayerHandler>().footstepASource;
        Assert.False(footsteps.isPlaying);
        game.Since();
        Assert.Contains("sound: footsteps", game.Do("tap resume", "wait 1").Since());
        Assert.True(footsteps.isPlaying && !footsteps.mute);
    }
}
