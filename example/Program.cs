/*
 * Reads an optional seed, prefs file and script path from the arguments, runs a Host over the
 * script file or standard input, and then closes the host.
 */
using System;
using System.IO;

/// <summary>
/// dotnet run --project example -- [--seed N] [--prefs FILE] [SCRIPT]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int? seed = null;
        var prefs = "game.prefs";
        string script = null;
        for (var i = 0; i < args.Length; i++)
        {
            // Any argument that is not a flag is taken as the script path, so when there are
            // several only the last one is used.
            if (args[i] == "--seed") seed = int.Parse(args[++i]);
            else if (args[i] == "--prefs") prefs = args[++i];
            else script = args[i];
        }

        var host = new Host(Console.Out, seed, prefs);
        using (var input = script == null ? Console.In : new StreamReader(script))
            host.Run(input);
        host.Close();
        return 0;
    }
}
