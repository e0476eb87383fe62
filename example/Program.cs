// The example program: starts the game on the plain engine stand-in and plays it from typed
// commands (see README.md). Options: --platform desktop|android, --seed N, --prefs FILE.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        string platform = "desktop", prefs = "playerprefs.txt";
        // Without --seed the seed is the current tick count, so it differs from run to run.
        int seed = Environment.TickCount;
        // Arguments are taken as name/value pairs, and i + 1 < args.Length keeps a trailing lone
        // name out of the loop for the length check below to reject. An unknown name or a bad
        // value, such as --platform ios or --seed x, returns the usage code at once.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--platform" && (args[i + 1] == "desktop" || args[i + 1] == "android"))
                platform = args[i + 1];
            else if (args[i] == "--seed" && int.TryParse(args[i + 1], out var n))
                seed = n;
            else if (args[i] == "--prefs")
                prefs = args[i + 1];
            else
                return Usage();
        }
        if (args.Length % 2 != 0)
            return Usage();

        var session = new Session(platform, seed, prefs, Console.Out);
        Console.WriteLine("(commands: wait S, tap NAME, key escape, key r, rclick, background, quit)");
        string line;
        // Reading stops when the session reports it has ended or when standard input closes
        // (ReadLine returns null), and Quit runs in both cases.
        while (!session.Ended && (line = Console.ReadLine()) != null)
        {
            if (!session.Run(line))
                Console.WriteLine("(unknown command: " + line.Trim() + ")");
        }
        session.Quit();
        return 0;
    }

    static int Usage()
    {
        Console.Error.WriteLine("usage: dotnet run --project example -- [--platform desktop|android] [--seed N] [--prefs FILE]");
        // Exit code 2 marks bad arguments, while a normal run returns 0.
        return 2;
    }
}
