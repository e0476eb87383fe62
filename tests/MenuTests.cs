using Xunit;

/// <summary>The menu jobs (issue "Start"), on desktop and Android.</summary>
public class MenuTests
{
    [Theory]
    [InlineData("desktop")]
    [InlineData("android")]
    public void SplashLogoFadesThenMenuShowsWithItsButtonsAndMusic(string platform)
    {
        var game = new GameRun(platform).Do("wait 2");
        Assert.Contains("shown: splash_logo", game.Since());
        game.Do("wait 3");
        var menu = game.Since();
        Assert.Contains("hidden: splash_logo", menu);
        Assert.Contains("== MENU ==", menu);
        Assert.Contains(platform == "android" ? "buttons: start, settings, more_games, remove_ads, leaderboards, quit" : "buttons: start, settings, more_games, remove_ads, leaderboards", menu);
        Assert.Contains("music: menu_theme_loop", menu);
    }
}
