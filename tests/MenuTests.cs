/*
 * Drives the game through GameRun on desktop and Android and checks the splash, the menu, the
 * settings switches, ad removal, more apps, leaderboards and quitting by the text the session
 * prints. Most checks read only what Since returns, so a bare Since call before a step throws away
 * older lines and the next assertion sees just that step's output. Restarts hand the first run's
 * Prefs path to a new GameRun after it quits or ends, so whatever was saved to that file is what
 * the second start loads.
 */
using System;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>The splash, the main menu and the settings, on desktop and Android.</summary>
public class MenuTests
{
    [Theory]
    [InlineData("desktop")]
    [InlineData("android")]
    public void SplashLogoFadesThenMenuShowsWithItsButtonsAndMusic(string platform)
    {
        // Two seconds in, the logo is shown; three more and it is hidden and the menu is up, so
        // each phase lands in its own Since slice.
        var game = new GameRun(platform).Do("wait 2");
        Assert.Contains("shown: splash_logo", game.Since());
        game.Do("wait 3");
        var menu = game.Since();
        Assert.Contains("hidden: splash_logo", menu);
        Assert.Contains("== MENU ==", menu);
        // The Android menu lists one more button, quit, at the end of the same list.
        Assert.Contains(platform == "android" ? "buttons: start, settings, more_games, remove_ads, leaderboards, quit" : "buttons: start, settings, more_games, remove_ads, leaderboards", menu);
        Assert.Contains("music: menu_theme_loop", menu);
    }

    /// <summary>
    /// The settings screen's button list as printed; seeing it confirms the screen is open.
    /// </summary>
    const string Switches = "buttons: back, clear_data, how_to, music, sound";

    /// <summary>
    /// A null prefs path gives a fresh file, while a path from an earlier run resumes its saved
    /// switches. Since is read here, so callers start with an empty slice.
    /// </summary>
    static GameRun ToSettings(string platform = "desktop", string prefs = null)
    {
        var game = new GameRun(platform, 1, prefs).ToMenu().Do("tap settings", "wait 1.5");
        Assert.Contains(Switches, game.Since());
        return game;
    }

    /// <summary>Turns how-to, music and sound off; each shows its off mark.</summary>
    static GameRun SwitchAllOff(GameRun game)
    {
        // The three off marks are checked together in one slice read after all taps.
        game.Do("tap how_to", "wait 0.5", "tap music", "wait 0.5", "tap sound", "wait 0.5");
        var off = game.Since();
        foreach (var mark in new[] { "how_to_off", "music_off", "sound_off" })
            Assert.Contains("shown: " + mark, off);
        // Music off must also stop the scene's music source, not only show the mark.
        Assert.False(game.Session.Scene.Music.isPlaying);
        return game;
    }

    [Fact]
    public void SettingsSwitchesToggleShowTheirOffMarksAndAreKeptAfterARestart()
    {
        var game = SwitchAllOff(ToSettings());
        // "quit" ends this session so the second start can reuse its prefs file.
        game.Do("tap back", "wait 1.5", "quit");
        var back = game.Since();
        Assert.Contains("== MENU ==", back);
        Assert.DoesNotContain("sound: ui_button_pressed", back); // sound is off
        Assert.Equal(LoopHandler.MAIN_STATE, LoopHandler.loopMainState);

        // Output here holds everything since the second start, splash and menu included, so no
        // music or sound line anywhere means both switches came back off.
        var again = ToSettings("desktop", game.Prefs);
        var shown = again.Output;
        foreach (var mark in new[] { "how_to_off", "music_off", "sound_off" })
            Assert.Contains("shown: " + mark, shown);
        Assert.DoesNotContain("music:", shown);
        Assert.DoesNotContain("sound:", shown);
        again.Do("tap music", "wait 1");
        Assert.Contains("hidden: music_off", again.Since());
        Assert.True(again.Session.Scene.Music.isPlaying);
        // Escape leaves settings for the menu, as the back button did.
        again.Do("key escape", "wait 1.5");
        Assert.Contains("== MENU ==", again.Since());
    }

    [Theory]
    [InlineData("desktop")]
    [InlineData("android")]
    public void ClearDataPutsTheSettingsBackOn(string platform)
    {
        var game = SwitchAllOff(ToSettings(platform)).Do("tap clear_data", "wait 1");
        var cleared = game.Since();
        // Only Android prints a confirmation alert, yet on both platforms all three switches end
        // up on and the menu music starts again.
        Assert.Equal(platform == "android", cleared.Contains("[alert] Clear Data - Do you really want to clear all the game's data? [Clear] [No]"));
        foreach (var mark in new[] { "how_to_off", "music_off", "sound_off" })
            Assert.Contains("hidden: " + mark, cleared);
        Assert.Contains("music: menu_theme_loop", cleared);
        game.Do("quit");
        var again = ToSettings(platform, game.Prefs);
        // The cleared settings are also what a restart loads: no music-off mark, menu music
        // playing.
        Assert.DoesNotContain("shown: music_off", again.Output);
        Assert.Contains("music: menu_theme_loop", again.Output);
    }

    static float X(string button) => EngineHost.Find(button, false).transform.position.x;

    [Fact]
    public void RemoveAdsOnDesktopRemovesThemAtOnceAndTheButtonsCloseUp()
    {
        // spread is the gap between the two outer buttons and more the centre one's x, both taken
        // before ads are removed.
        var game = new GameRun().ToMenu().Do("wait 1");
        float spread = Math.Abs(X("leaderboards") - X("settings")), more = X("more_games");
        game.Since();
        game.Do("tap remove_ads", "wait 1");
        // Removing "\r" makes the check independent of line endings, and the trailing "\n" proves
        // the list ends right after leaderboards.
        Assert.Contains("buttons: start, settings, more_games, leaderboards\n", game.Since().Replace("\r", ""));
        Assert.True(LoopHandler.adsRemoved);
        Assert.True(Math.Abs(X("leaderboards") - X("settings")) < spread - 0.01f);
        Assert.NotEqual(more, X("more_games"));
        // The middle button is recentred between the outer two, to three decimals.
        Assert.Equal((X("leaderboards") + X("settings")) / 2, X("more_games"), 3);
        game.Do("tap settings", "wait 1.5", "quit");
        Assert.Contains("== SETTINGS ==", game.Since());

        // A restart on the same prefs keeps the ads removed: the menu prints the shorter list.
        var again = new GameRun("desktop", 1, game.Prefs).ToMenu();
        Assert.Contains("buttons: start, settings, more_games, leaderboards\n", again.Output.Replace("\r", ""));
    }

    [Fact]
    public void RemoveAdsOnAndroidAsksThenBillingAnswersUnpaidAndAdsStay()
    {
        var game = new GameRun("android").ToMenu().Do("wait 1");
        game.Since();
        game.Do("tap remove_ads", "wait 1");
        var bought = game.Since();
        int alert = bought.IndexOf("[alert] Remove Ads? - Remove all Ads from the game now! [Remove!] [Cancel]");
        int billing = bought.IndexOf("[billing] purchase of halloweenscarecrow_remove.ads not completed: no payment made");
        int failed = bought.IndexOf("[alert] Purchase Failed - Your recent purchase has failed! Please try later. [Ok]");
        // The three messages must appear in this order; the whole slice is the failure message.
        Assert.True(alert >= 0 && billing > alert && failed > billing, bought);
        Assert.False(LoopHandler.adsRemoved);
        Assert.DoesNotContain("buttons:", bought); // remove_ads stays
    }

    [Fact]
    public void MoreGamesOnAndroidShowsTheCachedMoreAppsAd()
    {
        var game = new GameRun("android").ToMenu().Do("wait 1");
        Assert.True(ChartboostAndroid.hasCachedMoreApps("Default")); // cached when the menu came
        game.Since();
        game.Do("tap more_games", "wait 1");
        Assert.Contains("[ad] more apps page shown (Default)", game.Since());
        Assert.True(ChartboostAndroid.hasCachedMoreApps("Default")); // the next one
    }

    [Fact]
    public void LeaderboardsOnAndroidShowTheSignedInPlayersScoresAndAchievements()
    {
        var game = new GameRun("android").ToMenu().Do("wait 1");
        // By one second after the menu, the player is already signed in.
        Assert.Contains("[play games] signed in as local-player", game.Since());
        game.Do("tap leaderboards", "wait 1");
        var shown = game.Since();
        Assert.Contains("[play games] leaderboards:", shown);
        Assert.Contains("[play games] achievements:", shown);
        Assert.True(SocialGaming.IsPlayerAuthenticated());
    }

    [Fact]
    public void QuitOnDesktopHasNoButtonAndEscapeEndsTheGameSavingThePrefs()
    {
        // Music is switched off in settings before escape returns to the menu.
        var game = ToSettings().Do("tap music", "wait 0.5", "key escape", "wait 1.5");
        Assert.Contains("== MENU ==", game.Since());
        game.Do("tap quit");
        // Desktop has no quit button, so the tap finds nothing; escape from the menu is how the
        // session ends.
        Assert.Contains("(nothing called 'quit' is on screen)", game.Since());
        game.Do("key escape");
        Assert.True(game.Session.Ended);
        Assert.Contains("(the game has ended)", game.Since());
        // The music switch, never saved by the game itself, was saved when the game ended.
        var again = new GameRun("desktop", 1, game.Prefs).ToMenu().Do("wait 1");
        Assert.DoesNotContain("music:", again.Output);
    }

    [Fact]
    public void QuitOnAndroidShowsAnInterstitialWhileAdsAreOn()
    {
        var game = new GameRun("android").ToMenu().Do("wait 1");
        game.Since();
        // With ads still on, escape on Android shows an interstitial and, in this slice, no quit
        // alert.
        game.Do("key escape", "wait 1");
        var quit = game.Since();
        Assert.Contains("[ad] AppBrain interstitial shown", quit);
        Assert.DoesNotContain("[alert] Quit Game", quit);
    }
}
