/*
 * Plays whole sessions through GameRun: each test starts a run on a platform, sends typed commands
 * with Do, and checks the printed text that Since hands back since its previous call, together
 * with static game state such as LoopHandler.loopMainState and ScoreHandler.distTraveled. WaitFor
 * and Until advance the session one Step at a time, counting 60 steps per second of budget, and
 * fail the test if their text or condition never comes. Some tests pass one run's Prefs file to a
 * new GameRun to check what carries over between launches. Others set engine or ad state directly
 * to reach failure paths.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Pause, game over, continue, missions and ads, through the example's scene and its typed
/// commands. Runs are lost by doing nothing: the figure runs into a hazard or a pit.
/// </summary>
public class FlowTests
{
    // A new user taps through the how-to pages of the first run.
    static GameRun SkipHowTo(GameRun game)
    {
        // Taps resume for as long as an object named resume can be found, at most eight times. A
        // run with no how-to pages passes straight through, and a button that never goes away
        // cannot hang the test.
        for (int i = 0; i < 8 && EngineHost.Find("resume", false) != null; i++)
            game.Do("tap resume", "wait 0.5");
        return game;
    }

    // Lets frames pass until the program prints text (what a player waits to see).
    static GameRun WaitFor(GameRun game, string text, float seconds = 40)
    {
        // Only text printed after this call counts, so an earlier copy of the same line cannot end
        // the wait at once.
        int from = game.Output.Length;
        // The default of 40 seconds gives 2400 steps.
        for (int i = 0; i < seconds * 60 && game.Output.IndexOf(text, from, StringComparison.Ordinal) < 0; i++)
            game.Session.Step();
        Assert.True(game.Output.IndexOf(text, from, StringComparison.Ordinal) >= 0, "never printed: " + text);
        return game;
    }

    /// <summary>
    /// Same budget as WaitFor, 600 steps by default. The condition is checked again after the loop,
    /// so running out of steps fails the test instead of returning quietly.
    /// </summary>
    static void Until(GameRun game, Func<bool> done, float seconds = 10)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++)
            game.Session.Step();
        Assert.True(done());
    }

    /// <summary>
    /// Compared element by element with Assert.Equal, so a single active object that moves, or a
    /// change in the order of EngineHost.Objects, fails the freeze check.
    /// </summary>
    static Vector3[] Positions() => EngineHost.Objects.Where(o => o.activeInHierarchy).Select(o => o.transform.position).ToArray();

    [Fact]
    public void PauseByButtonEscapeOrBackgroundFreezesTheRunThenResumesOrGoesToMenu()
    {
        var game = SkipHowTo(new GameRun().ToMenu().StartRun()).Do("wait 0.5");
        var music = game.Session.Scene.Music;
        // Three ways in and out: the pause button, Escape both ways, and backgrounding resumed
        // with a tap. Each pass starts from where the previous one left off.
        foreach (var (pause, resume) in new[] { ("tap pause", "tap resume"), ("key escape", "key escape"), ("background", "tap resume") })
        {
            game.Since();
            game.Do(pause, "wait 1");
            // The snapshot is taken one second into the pause. Equality after two more seconds
            // shows that nothing moved meanwhile.
            var frozen = Positions();
            float dist = ScoreHandler.distTraveled, x = PlayerHandler.objectTransform.position.x;
            game.Do("wait 2");
            var paused = game.Since();
            Assert.Contains("== PAUSE ==", paused);
            Assert.Contains("text: Paused", paused);
            Assert.Contains("buttons: menu, resume", paused);
            Assert.DoesNotContain("hud:", paused);
            Assert.False(music.isPlaying);
            Assert.Equal(frozen, Positions());
            game.Do(resume, "wait 0.7");
            var resumed = game.Since();
            Assert.Contains("== PLAY ==", resumed);
            Assert.Contains("music: boogie_de_paris_60_loop", resumed);
            // On from where it stopped.
            Assert.InRange(PlayerHandler.objectTransform.position.x, x - 5, x - 0.5f);
            Assert.InRange(ScoreHandler.distTraveled, dist, dist + 5);
        }
        game.Do("tap pause", "wait 1", "tap menu", "wait 3");
        var menu = game.Since();
        Assert.Contains("== MENU ==", menu);
        Assert.Contains("music: menu_theme_loop", menu);
        Assert.Contains("buttons: start, settings", menu);
        Assert.Equal(LoopHandler.MAIN_STATE, LoopHandler.loopMainState);
    }

    [Fact]
    public void GameOverShowsTheStatsSavesTheBestDistanceAndPostsBothLeaderboards()
    {
        var game = SkipHowTo(new GameRun("android").ToMenu().StartRun());
        Assert.Contains("text: 0 m", game.Since());
        WaitFor(game, "buttons: menu, retry");
        var over = game.Since();
        // Both values are truncated to int, for example 12.8 m shows as 12.
        int dist = (int)ScoreHandler.distTraveled, score = (int)ScoreHandler.currentScore;
        Assert.True(dist > 5);
        Assert.Contains("text: Max Pow Lv: 1", over);
        Assert.Contains("text: Coins Collected: " + ScoreHandler.coinsCollectedCount, over);
        Assert.Contains("text: Enemies Killed: 0", over);
        Assert.Contains("text: Distance: " + dist + " m", over);
        // Only the distance bonus is added to the shown score, for example a score of 40 and a
        // distance of 12 give "Score: 64 pts".
        Assert.Contains("text: Score: " + (score + dist * 2) + " pts", over);
        game.Do("tap menu", "wait 3", "tap leaderboards", "wait 1");
        // The first leaderboard gets the score without the distance bonus, the second gets the
        // distance.
        Assert.Contains("[play games] leaderboards: PLAY_GAMES_LEADERBOARD_ID_01: " + score + ", PLAY_GAMES_LEADERBOARD_ID_02: " + dist, game.Since());

        // The next launch puts the record line at the best distance.
        var next = SkipHowTo(new GameRun("android", 2, game.Prefs).ToMenu().StartRun());
        WaitFor(next, "text: " + dist + " m", 5);
        // With the record at 12 m the TextDist object stands at x = -14, checked to 2 decimal
        // places.
        Assert.Equal(-(dist + 2f), EngineHost.Find("TextDist", false).transform.position.x, 2);
    }

    [Theory]
    [InlineData("desktop")]
    [InlineData("android")]
    public void FirstDeathOffersContinueThenThePlayerDropsBackInvincibleOnce(string platform)
    {
        var game = SkipHowTo(new GameRun(platform).ToMenu().StartRun());
        WaitFor(game, "buttons: save_me").Do("wait 1");
        Assert.Contains("text: Continue?", game.Since());
        var bar = game.Session.Scene.Loop.saveTimeBarMeshFilter.transform;
        // One second into the offer the countdown bar's x scale is still between 1 and 11. Once
        // the offer runs out the next test finds it at exactly 0.
        Assert.InRange(bar.localScale.x, 1f, 11f);
        game.Do("tap save_me", "wait 1");
        var saved = game.Since();
        if (platform == "android")
            Assert.Contains("[ad] rewarded video played (Default), reward 1", saved.Split("== PLAY ==")[0]);
        else
            Assert.DoesNotContain("[ad]", game.Output);
        Assert.Contains("== PLAY ==", saved);
        // The player drops from above the camera, invincible for a while.
        Until(game, () => PlayerHandler.objectTransform != null && PlayerHandler.objectTransform.gameObject.activeInHierarchy);
        Assert.True(PlayerHandler.objectTransform.position.y > Camera.main.transform.position.y);
        game.Do("wait 0.1");
        // Checked only 0.1 s after the drop, while the invincibility object should still be shown.
        Assert.True(PlayerHandler.invincibilityGO.activeInHierarchy);
        float dist = ScoreHandler.distTraveled;
        game.Do("wait 2");
        Assert.Equal(LoopHandler.PLAY_STATE, LoopHandler.loopMainState);
        Assert.True(ScoreHandler.distTraveled > dist);
        // A second death offers no continue.
        WaitFor(game, "== GAME OVER ==");
        WaitFor(game, "buttons: menu, retry");
        var end = game.Since();
        // Assert.Contains is case-sensitive, so "You are dead!" here and "You are Dead!" after a
        // countdown runs out are different texts.
        Assert.Contains("text: You are dead!", end);
        Assert.DoesNotContain("save_me", end);
    }

    [Fact]
    public void WhenTheCountdownRunsOutRetryStartsANewRunAndMenuGoesBackToTheMainMenu()
    {
        var game = SkipHowTo(new GameRun().ToMenu().StartRun());
        WaitFor(game, "buttons: save_me");
        game.Since();
        WaitFor(game, "buttons: menu, retry");
        var over = game.Since();
        Assert.Contains("text: You are Dead!", over);
        Assert.Equal(0, game.Session.Scene.Loop.saveTimeBarMeshFilter.transform.localScale.x);

        game.Do("tap retry");
        var retry = WaitFor(game, "hud: ").Since();
        Assert.Contains("== PLAY ==", retry);
        Assert.Contains("sound: descending_soul", retry);
        Assert.Contains("text: Get ready...", retry);
        // A fresh run: no score, no coins, back at the start.
        var hud = retry.Substring(retry.IndexOf("hud: "));
        // Taken from the first HUD line after the retry, so it is the new run's first reading.
        Assert.StartsWith("hud: 0 pts | ", hud);
        Assert.Contains(" m | 0 coins | Pow-Lv.1", hud.Split('\n')[0]);
        // A fresh run's distance lies between -3 and 2.
        Assert.InRange(ScoreHandler.distTraveled, -3, 2);

        WaitFor(game, "buttons: save_me");
        // The second run also gets a continue offer, and lets it run out.
        WaitFor(game, "buttons: menu, retry").Since();
        game.Do("tap menu", "wait 3");
        var menu = game.Since();
        Assert.Contains("== MENU ==", menu);
        Assert.Contains("music: menu_theme_loop", menu);
        // The desktop menu, which the test with ads removed on Android compares against: there
        // remove_ads is gone and quit appears.
        Assert.Contains("buttons: start, settings, more_games, remove_ads, leaderboards", menu);
    }

    static string[] AdLines(string output) =>
        output.Split('\n').Where(l => l.StartsWith("[ad] ")).Select(l => l.Substring(5).Trim()).ToArray();

    [Fact]
    public void OnAndroidTheBannerFollowsTheTransitionsAndOneInterstitialShowsPerInterval()
    {
        var game = new GameRun("android").ToMenu();
        Assert.Empty(AdLines(game.Output));
        // Start: banner and interstitial; 15 s into the run the banner hides; game over shows it.
        SkipHowTo(game.StartRun());
        WaitFor(game, "buttons: menu, retry");
        // Menu hides it; the next start shows it, with no interstitial before INTERSTITIAL_TTL.
        game.Do("tap menu", "wait 3", "tap start", "wait 3");
        // The whole list must match, so any extra ad line fails, such as a second interstitial on
        // the second start.
        Assert.Equal(new[] { "banner shown (bottom centre)", "interstitial shown (AdMob)", "banner hidden", "banner shown (bottom centre)",
            "banner hidden", "banner shown (bottom centre)" }, AdLines(game.Output));
    }

    [Fact]
    public void AfterRemoveAdsOnDesktopTheSamePrefsShowNoAdsOnAndroid()
    {
        var desktop = new GameRun().ToMenu().Do("tap remove_ads", "wait 1");
        Assert.True(LoopHandler.adsRemoved);
        var game = SkipHowTo(new GameRun("android", 1, desktop.Prefs).ToMenu().StartRun());
        // No video to continue by: it takes 150 coins.
        WaitFor(game, "text: Need 150+ Coins!");
        game.Do("tap save_me", "wait 1");
        // Tapping with too few coins leaves the loop in its game-over state.
        Assert.Equal(LoopHandler.GAMEOVER_STATE, LoopHandler.loopMainState);
        WaitFor(game, "buttons: menu, retry").Do("tap retry", "wait 5", "tap pause", "wait 1", "tap menu", "wait 3");
        Assert.Contains("buttons: start, settings, more_games, leaderboards, quit", game.Since());
        // Quitting asks instead of showing an interstitial.
        game.Do("key escape", "wait 1");
        Assert.Contains("[alert] Quit Game", game.Output);
        // Checked over the whole output, so not even a banner may have shown on Android with these
        // prefs.
        Assert.Empty(AdLines(game.Output));
    }

    [Fact]
    public void MusicFadesBetweenScreensSoundsFollowEventsAndTheSettingsSilenceBoth()
    {
        var game = new GameRun().ToMenu();
        var music = game.Session.Scene.Music;
        Assert.Contains("music: menu_theme_loop", game.Output);
        // Leaving the menu fades its music out, then the in-game music fades in.
        game.Do("tap start");
        Until(game, () => music.volume < 1);
        // The fade-out has begun but the menu music is still above half volume and playing.
        Assert.True(music.volume > 0.5f && music.isPlaying);
        WaitFor(game, "music: boogie_de_paris_60_loop");
        // The in-game track starts quiet and reaches full volume within one more second.
        Assert.True(music.volume < 0.5f);
        game.Do("wait 1");
        Assert.Equal(1f, music.volume);
        SkipHowTo(game.Do("wait 8"));
        WaitFor(game, "buttons: menu, retry");
        Assert.True(music.isPlaying && music.clip.name == "boogie_de_paris_60_loop");
        foreach (var sfx in new[] { "ui_button_pressed", "descending_soul", "player_jump", "bonus_coin", "player_death" })
            Assert.Contains("sound: " + sfx, game.Output);
        game.Do("tap menu");
        WaitFor(game, "music: menu_theme_loop").Do("wait 2");

        // Music and sound are switched off in turn. The music must stop at once, before the next
        // run.
        game.Do("tap settings", "wait 1", "tap music", "wait 1", "tap sound", "wait 1", "tap back", "wait 1");
        Assert.False(music.isPlaying);
        game.Since();
        game.Do("tap start", "wait 9");
        WaitFor(game, "buttons: menu, retry").Do("tap menu", "wait 3");
        var silent = game.Since();
        Assert.Contains("== GAME OVER ==", silent);
        Assert.DoesNotContain("music:", silent);
        // The footsteps play on awake, whatever the setting.
        Assert.DoesNotMatch("sound: (?!footsteps)", silent);
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void WithNoVideoCachedTheContinueIsAShareOnAndroid()
    {
        var game = SkipHowTo(new GameRun("android").ToMenu().StartRun());
        // The run's video is used up elsewhere (in play the game ignores its events).
        Prime31.ChartboostAndroid.showRewardedVideo("Default");
        WaitFor(game, "buttons: save_me").Do("wait 1");
        Assert.Contains("text: Share on Google+", game.Since());
        // The cast comes after the addition, so the fraction of the distance counts: 40 + 12.7 * 2
        // = 65.4 gives 65.
        int score = (int)(ScoreHandler.currentScore + ScoreHandler.distTraveled * 2);
        game.Do("tap save_me", "wait 1");
        var shared = game.Since();
        Assert.Contains("[share] I just got " + score + "pts", shared);
        Assert.Contains("== PLAY ==", shared);
        Assert.DoesNotContain("[ad] rewarded video", shared);
    }

    [Fact]
    public void WhenTheOfferedVideoFailsToLoadTheCountdownGoesOnToRetryAndMenu()
    {
        var game = SkipHowTo(new GameRun("android").ToMenu().StartRun());
        WaitFor(game, "text: Watch a few-sec Video-Ad!");
        // The cached video expires before it is shown.
        typeof(Prime31.ChartboostAndroid).GetField("cachedAds", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        game.Do("wait 1", "tap save_me", "wait 1");
        Assert.Contains("[alert] Video Unavailable", game.Since());
        // A longer budget of 15 s covers the alert plus the rest of the countdown.
        WaitFor(game, "buttons: menu, retry", 15).Do("tap menu", "wait 3");
        Assert.Contains("== MENU ==", game.Since());
    }

    static string[] Unlocked(string frame) =>
        frame.Split('\n').Where(l => l.StartsWith("[play games] achievement unlocked: ")).Select(l => l.Substring(l.Length - 2)).ToArray();

    [Fact]
    public void MissionsReachedInARunAreSavedWithItsDataThenUnlockAchievementsOnePerFrameOnAndroidAndStayDone()
    {
        // 200 m, 25 kills and 50 coins on desktop, where no one signs in.
        var game = SkipHowTo(new GameRun("desktop", 36).ToMenu().StartRun());
        // Holds the collection itself, so the condition below only sees missions that the game
        // sets in place.
        var done = LoopHandler.missionsGlobalStatus;
        // The three missions 0, 4 and 7 are done when their flags add up to 3.
        game.Play(90, () => done[0] + done[4] + done[7] == 3);
        Assert.Equal(new[] { 1, 0, 0, 0, 1, 0, 0, 1, 0, 0, 0 }, done);
        Assert.True(ScoreHandler.distTraveled >= 200 && ScoreHandler.enemiesKilledCount >= 25 && ScoreHandler.coinsCollectedCount >= 50);
        // Saved with the run's data at game over.
        Assert.DoesNotContain("missionsGlobalStatus-0=1", System.IO.File.ReadAllText(game.Prefs));
        WaitFor(game, "buttons: save_me");
        var saved = System.IO.File.ReadAllText(game.Prefs);
        Assert.All(new[] { 0, 4, 7 }, n => Assert.Contains("int missionsGlobalStatus-" + n + "=1", saved));
        Assert.DoesNotContain("achievement", game.Output);

        // Signed in on Android, the next run unlocks their achievements, one a frame.
        var android = new GameRun("android", 1, game.Prefs).ToMenu().Do("tap start");
        Until(android, () => StageHandler.stageState == StageHandler.UPDATING, 12);
        android.Since();
        // Four single frames, each with its own slice of output. The suffixes 01, 05 and 08 are
        // the mission numbers 0, 4 and 7 plus one.
        var frames = Enumerable.Range(0, 4).Select(_ => Unlocked(android.Do("wait 0.0167").Since())).ToArray();
        Assert.Equal(new[] { "01", "05", "08" }, frames.SelectMany(f => f));
        // The first three frames have exactly one unlock each, which leaves none for the fourth.
        Assert.All(frames.Take(3), f => Assert.Single(f));
        WaitFor(SkipHowTo(android), "buttons: save_me");

        // Both kept after a restart: nothing is unlocked again.
        var next = new GameRun("android", 1, game.Prefs).ToMenu();
        Assert.Equal(new[] { 1, 0, 0, 0, 1, 0, 0, 1, 0, 0, 0 }, LoopHandler.missionsGlobalStatus);
        // The achievement flags read back after the restart: three set, RUN_FOR_02 not.
        Assert.Equal((1, 1, 1, 0), (SocialGaming.RUN_FOR_01, SocialGaming.KILL_ZOMBIES_01, SocialGaming.COLLECT_COINS_01, SocialGaming.RUN_FOR_02));
        SkipHowTo(next.StartRun()).Do("wait 1");
        Assert.DoesNotContain("achievement", next.Output);
    }
}
