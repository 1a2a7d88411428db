using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Launches the game as the example does, in a folder of its own with its own PlayFab server file,
/// drives it with the example's commands and reads back what it shows, keeps and prints.
/// </summary>
public abstract class GameTest : IDisposable
{
    static readonly string[] settings = { "ADS_FAIL", "FACEBOOK_USER", "FACEBOOK_FRIENDS", "FACEBOOK_CANCEL", "GOOGLE_PLAYER", "GOOGLE_SIGNIN_FAIL" };
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "wheel-game-tests", Guid.NewGuid().ToString("N"));
    protected readonly List<string> exceptions = new List<string>();
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        foreach (var name in settings) Environment(name, null);
        Environment("PLAYFAB_SERVER_FILE", Path.Combine(folder, "server.json"));
        Console.SetOut(output);
        Application.logMessageReceived += Logged;
    }

    void Logged(string text, string stackTrace, LogType type)
    {
        if (type == LogType.Exception) exceptions.Add(text + "\n" + stackTrace);
    }

    /// <summary>A launch of the app on a device, the game's static state as a new process has it.</summary>
    protected void Launch(string device = "phone-1", bool phone = true)
    {
        foreach (var type in typeof(GameManager).Assembly.GetTypes())
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        Application.persistentDataPath = Path.Combine(folder, device);
        SystemInfo.deviceUniqueIdentifier = device;
        Application.isMobilePlatform = phone;
        Host.Start();
    }

    protected void Run(params string[] commands)
    {
        foreach (var command in commands) Host.Run(command);
    }

    /// <summary>Opens the level map and starts a level; the levels before it are set as won.</summary>
    protected void Play(int level)
    {
        for (int i = 0; i < level - 1; i++) Data.gameLevelsStars[i] = 1;
        Run("click Play", "wait 0.5", "click Level" + level);
        Assert.True(GameManager.instance.isGameStarted);
    }

    /// <summary>The first level, answering each tutorial with the input it asks for.</summary>
    protected void PlayThroughTutorials()
    {
        Run("click Play", "wait 0.5", "click Level1");
        foreach (var input in new[] { "drag 0.6", "drag -0.6", "swipe up", "swipe down", "swipe up" })
        {
            Assert.True(Until(() => Motor.isFreezed));
            Run("wait 0.6", input, "release");
        }
    }

    /// <summary>Runs the game until the condition holds or the time is up.</summary>
    protected bool Until(Func<bool> condition, float seconds = 30)
    {
        for (float t = 0; t < seconds && !condition(); t += 0.1f) Host.Wait(0.1f);
        return condition();
    }

    protected string Output => output.ToString();
    protected static PlayerData Data => PlayerLevels.instance.playerData;
    protected static PlayerMotor Motor => GameManager.instance.playerMotor;
    protected static UIManger UI => UIManger.instance;
    protected static int Count(string text, string part) => (text.Length - text.Replace(part, "").Length) / part.Length;
    protected string Server => File.ReadAllText(Path.Combine(folder, "server.json"));
    protected JObject CloudData() => JObject.Parse((string)JObject.Parse(Server)["accounts"].First.First["data"]["_playerData"]);
    protected static void Environment(string name, string value) => System.Environment.SetEnvironmentVariable(name, value);
    protected static GameObject[] Named(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name).Select(t => t.gameObject).ToArray();

    public void Dispose()
    {
        Console.SetOut(console);
        Application.logMessageReceived -= Logged;
        Engine.Reset();
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }
}
