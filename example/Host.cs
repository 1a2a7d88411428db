/*
 * Turns text commands into input changes and frame steps, and prints what is on screen. Start
 * registers the scene builders, loads "Loading" and runs frames; Run splits a line and sends it to
 * one handler, and most handlers then run one frame so the game reacts before the next command.
 * Wait is the only place frames run, and it prints each new loading text as it appears, using
 * shownLoading. Buttons, Click and Show read the live scene, so results depend on which screens
 * are active at that moment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UObject = UnityEngine.Object;

/// <summary>
/// Does Unity's part for the console: starts the engine on the "Loading" scene, runs frames and
/// turns typed commands into taps, swipes, keys and button clicks.
/// </summary>
public static class Host
{
    /// <summary>
    /// Printed once at start and again for any unknown or malformed command.
    /// </summary>
    public const string Help = "commands: wait SECONDS | click BUTTON [VALUE] | buttons | swipe up|down|left|right | drag X | release | tilt X | key NAME down|up | focus off|on | show | scene NAME | quit";
    /// <summary>
    /// Last loading text printed, so a text that stays the same over many frames is printed only
    /// once.
    /// </summary>
    static string shownLoading;

    /// <summary>A fresh start of the game, as launching the app: boots through "Loading" to the main menu.</summary>
    public static void Start()
    {
        Engine.Reset();
        // Registering must come before LoadScene, because scene names are looked up in
        // Engine.scenes.
        Scenes.Register();
        SceneManager.LoadScene("Loading");
        // Runs 2.5 seconds of frames so the boot goes on without a wait command.
        Wait(2.5f);
    }

    public static void Wait(float seconds)
    {
        // The frame count is seconds divided by the frame time, rounded: at a frame time of 0.02,
        // "wait 2.5" runs 125 frames. Zero, negative or less than half a frame runs none, and a
        // quit request stops it early.
        for (int i = (int)Math.Round(seconds / Engine.frameTime); i > 0 && !Application.quitRequested; i--)
        {
            Engine.Frame();
            // Empty text and a repeat of the last printed text are skipped.
            if (Scenes.loadingText != null && Scenes.loadingText.text != "" && Scenes.loadingText.text != shownLoading)
                Console.WriteLine("Loading: " + (shownLoading = Scenes.loadingText.text));
        }
    }

    /// <summary>Runs one command line; false when the game should end.</summary>
    public static bool Run(string line)
    {
        // RemoveEmptyEntries lets repeated spaces through, and a blank line gives no words, which
        // becomes the "" case.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A missing argument (IndexOutOfRange), a bad number (Format) or an unknown key or null
        // value (Argument) prints the help instead of ending the program.
        try
        {
            switch (words.Length == 0 ? "" : words[0])
            {
                case "": break;
                case "wait": Wait(Number(words[1])); break;
                case "click": Click(words[1], words.Length > 2 ? words[2] : null); break;
                case "buttons": Console.WriteLine(string.Join(" ", Buttons().Select(b => b.name))); break;
                case "swipe": Swipe(words[1]); break;
                // X is a fraction of half the screen width from the centre: on an 800-wide screen,
                // "drag 0.5" holds the finger 200 pixels right until "release".
                case "drag": Press(new Vector3(Number(words[1]) * Screen.width / 2, 0)); break;
                case "release": Input.SetMouse(false); Wait(Engine.frameTime); break;
                // Only the sideways component varies; y stays at -1.
                case "tilt": Input.acceleration = new Vector3(Number(words[1]), -1, 0); Wait(Engine.frameTime); break;
                // Key names ignore case; any word but "down" releases the key.
                case "key": Input.SetKey(Enum.Parse<KeyCode>(words[1], true), words[2] == "down"); Wait(Engine.frameTime); break;
                case "focus": Engine.Focus(words[1] == "on"); Wait(Engine.frameTime); break;
                case "show": Show(); break;
                // Two frames let the new scene build and run its first update.
                case "scene": SceneManager.LoadScene(words[1]); Wait(2 * Engine.frameTime); break;
                case "quit": return false;
                default: Console.WriteLine(Help); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Console.WriteLine(Help);
        }
        // False when something during the frames asked to quit, such as the pause screen's Quit
        // button.
        return !Application.quitRequested;
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses under every locale, while "0,5" fails and shows the help.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>The active buttons and sliders that take a click; a shared name gets .1, .2 ...</summary>
    static List<(string name, Selectable control)> Buttons()
    {
        var controls = UObject.FindObjectsOfType<Selectable>().Where(s => s.enabled && s.interactable && (s is Button || s is Slider)).ToList();
        return controls.Select(c =>
        {
            var same = controls.Where(o => o.name == c.name).ToList();
            // Duplicates are numbered by their place in the list: two active "DontShowAgain"
            // buttons become "DontShowAgain.1" and "DontShowAgain.2".
            return (same.Count > 1 ? c.name + "." + (same.IndexOf(c) + 1) : c.name, (Selectable)c);
        }).ToList();
    }

    static void Click(string name, string value)
    {
        // No match gives the default tuple with a null control, which falls to the "no active
        // button" message. A slider with no value passes null to Number, which throws an
        // ArgumentException, so the help is printed.
        var control = Buttons().FirstOrDefault(b => b.name == name).control;
        if (control is Button button) button.onClick.Invoke();
        else if (control is Slider slider) slider.value = Number(value);
        else Console.WriteLine("no active button " + name);
        Wait(Engine.frameTime);
    }

    /// <summary>
    /// Integer division: a width of 801 gives a centre at x 400.
    /// </summary>
    static Vector3 Center => new Vector3(Screen.width / 2, Screen.height / 2);

    /// <summary>A finger down at the centre, then held at the offset.</summary>
    static void Press(Vector3 offset)
    {
        Input.mousePosition = Center;
        Input.SetMouse(true);
        // The press and the move are given separate frames, so the game sees a touch start before
        // it moves.
        Wait(Engine.frameTime);
        Input.mousePosition = Center + offset;
        Wait(Engine.frameTime);
    }

    static void Swipe(string direction)
    {
        var offsets = new Dictionary<string, Vector3> { ["up"] = new Vector3(0, 300), ["down"] = new Vector3(0, -300), ["left"] = new Vector3(-300, 0), ["right"] = new Vector3(300, 0) };
        Press(offsets[direction]);
        // The finger lifts only after the moved position has had a frame.
        Input.SetMouse(false);
        Wait(Engine.frameTime);
    }

    /// <summary>The active screens with their texts, fills and toggles, then the player.</summary>
    static void Show()
    {
        var screens = new List<string>();
        if (Scenes.canvas != null)
            foreach (Transform screen in Scenes.canvas)
                if (screen.gameObject.activeInHierarchy) screens.Add("[" + screen.name + "]\n" + ShowContent(screen));
        // Floating texts come in runs of the same: one line with a count.
        for (int i = 0, n; i < screens.Count; i += n)
        {
            // Counts how many following screens print exactly the same. Three identical score
            // popups print once, as "[ScoreText] x3".
            for (n = 1; i + n < screens.Count && screens[i + n] == screens[i];) n++;
            Console.Write(n == 1 ? screens[i] : screens[i].Replace("]\n", "] x" + n + "\n"));
        }
        var player = GameObject.FindWithTag("Player");
        if (player == null) return;
        var p = player.transform.position;
        var position = string.Format(CultureInfo.InvariantCulture, "x={0:F1} y={1:F1} z={2:F1}", p.x, p.y, p.z);
        // Main's player has a PlayerMotor, while Boulder's tagged object has only a Rigidbody.
        if (player.GetComponent<PlayerMotor>() is PlayerMotor motor && PlayerLevels.instance != null)
        {
            var data = PlayerLevels.instance.playerData;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "player {0} speed={1:F1} | score {2} | gems {3} | crowns {4}",
                position, motor.speed, GameManager.instance.score, data.gems, data.crowns));
        }
        else if (player.GetComponent<Rigidbody>() is Rigidbody body)
            Console.WriteLine("boulder " + position + " velocity=" + body.velocity + " scale=" + player.transform.localScale);
    }

    /// <summary>
    /// Walks the tree depth first, skipping inactive children along with everything under them.
    /// Each child prints the first value that fits: non-empty text, slider value, picture size,
    /// fill amount for names ending in "Fill" or "ProgressBar", then on or off when the image
    /// colour equals Global's true or false colour. Children with no value are still searched.
    /// </summary>
    static string ShowContent(Transform parent)
    {
        var lines = "";
        foreach (Transform child in parent)
        {
            if (!child.gameObject.activeInHierarchy) continue;
            var text = child.GetComponent<TextMeshProUGUI>();
            var image = child.GetComponent<Image>();
            var value = text != null && !string.IsNullOrEmpty(text.text) ? text.text
                : child.GetComponent<Slider>() is Slider slider ? slider.value.ToString("0.0", CultureInfo.InvariantCulture)
                : child.GetComponent<RawImage>()?.texture is Texture2D picture ? "picture of " + picture.data.Length + " bytes"
                : image != null && (child.name.EndsWith("Fill") || child.name == "ProgressBar") ? image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture)
                : image != null && Global.instance != null && image.color.Equals(Global.instance.trueColor) ? "on"
                : image != null && Global.instance != null && image.color.Equals(Global.instance.falseColor) ? "off" : null;
            if (value != null) lines += "  " + child.name + ": " + value + "\n";
            lines += ShowContent(child);
        }
        return lines;
    }
}
