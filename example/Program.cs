using System;
using UnityEngine;

/// <summary>
/// Starts the game in the console. Options: --save DIR (the save folder), --device ID (the phone's
/// id at the PlayFab stand-in), --server FILE (the PlayFab stand-in's accounts), --input phone|desktop
/// (swipe and tilt, or keys). Then reads one command a line; see Host.Help.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--save": Application.persistentDataPath = args[i + 1]; break;
                case "--device": SystemInfo.deviceUniqueIdentifier = args[i + 1]; break;
                case "--server": Environment.SetEnvironmentVariable("PLAYFAB_SERVER_FILE", args[i + 1]); break;
                case "--input": Application.isMobilePlatform = args[i + 1] != "desktop"; break;
            }
        }
        Host.Start();
        Console.WriteLine(Host.Help);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            if (!Host.Run(line)) break;
        }
    }
}
