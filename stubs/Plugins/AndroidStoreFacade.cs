// Plain stand-in for the game's Android store helper (AndroidStoreFacade): it would open a Google Play
// address; here it prints the address, on Android only.
public static class AndroidStoreFacade
{
    public static void OpenAndroidStore(string url)
    {
        if (AndroidPlugins.OnDevice) AndroidPlugins.Show("store", "open " + url);
    }
}
