// The host's part that the Unity player plays: it starts the game on its first scene and takes the
// player's input as typed commands, one a line, until quit, the game's Quit or the input's end.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// One frame at 60 per second; every command that moves the game on runs frames of this length,
    /// and wait turns seconds into a count of them.
    /// </summary>
    private const float FrameTime = 1f / 60f;
    private const string Usage = "Commands: load SCENE, click X Y, mana, esc, press BUTTON, send OBJECT METHOD [true|false], wait SECONDS, show, quit";
    /// <summary>
    /// Set by End, through the quit command or Application.quitting; once true, Main stops reading
    /// and a running wait stops early.
    /// </summary>
    private static bool ended;

    public static void Main()
    {
        Boot();
        string line;
        // A null line means the input has ended, so the loop stops there even without a quit.
        while (!ended && (line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    /// <summary>
    /// Starts the game as the player does: the build's first scene is level1.
    /// </summary>
    public static void Boot()
    {
        ended = false;
        // Removing End before adding it keeps one subscription when Boot runs more than once.
        Application.quitting -= End;
        Application.quitting += End;
        // Builders must be registered before Engine.Boot loads level1 by name, since Engine.Load
        // looks the name up in its scene dictionary.
        Scenes.Register();
        Engine.Boot("level1");
    }

    /// <summary>
    /// Runs one command; false once the game has ended.
    /// </summary>
    public static bool Run(string line)
    {
        // Runs of spaces give no empty entries, so a blank line yields an empty array and
        // FirstOrDefault gives null, which the first case ignores.
        string[] args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (args.FirstOrDefault())
            {
                case null:
                    break;
                case "quit":
                    End();
                    break;
                case "load":
                    // LoadScene only marks the scene as pending; the frame after it builds the
                    // scene at its end, so the new objects exist when the command returns.
                    SceneManager.LoadScene(args[1]);
                    Engine.Frame(FrameTime);
                    break;
                case "click":
                    // Sets where the click lands, then holds Fire1 for one frame; "click 1.5 2"
                    // gives the point (1.5, 2, 0).
                    Input.mousePosition = new Vector3(Number(args[1]), Number(args[2]), 0f);
                    Press("Fire1");
                    break;
                case "mana":
                    Press("StartMana");
                    break;
                case "esc":
                    Press(KeyCode.Escape.ToString());
                    break;
                case "press":
                    // Find sees only active objects, and ?. turns a missing object into a null
                    // button, so both cases reach the message below.
                    var button = GameObject.Find(args[1])?.GetComponent<Button>();
                    if (button == null)
                    {
                        Console.WriteLine("No button " + args[1] + " to press.");
                        break;
                    }
                    button.onClick.Invoke();
                    Engine.Frame(FrameTime);
                    break;
                case "send":
                    var target = GameObject.Find(args[1]);
                    if (target == null)
                    {
                        Console.WriteLine("No active object " + args[1] + ".");
                        break;
                    }
                    if (args.Length > 3)
                    {
                        // bool.Parse takes true or false in any letter case; any other word throws
                        // FormatException and prints the usage.
                        target.SendMessage(args[2], bool.Parse(args[3]));
                    }
                    else
                    {
                        target.SendMessage(args[2]);
                    }
                    Engine.Frame(FrameTime);
                    break;
                case "wait":
                    // Rounds seconds to whole frames: wait 0.5 gives 0.5 × 60 = 30 frames, while
                    // wait 0.005 gives 0.3, which rounds to 0 and runs none; a negative time runs
                    // none either.
                    for (int i = (int)Math.Round(Number(args[1]) / FrameTime); i > 0 && !ended; i--)
                    {
                        Engine.Frame(FrameTime);
                    }
                    break;
                case "show":
                    Show();
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            Console.WriteLine(Usage);
        }
        // ended may have been set during this command's frames through Application.quitting, so it
        // is read after the switch.
        return !ended;
    }

    /// <summary>
    /// Input.pressed is cleared at the end of each Frame, so the button or key is down for exactly
    /// this one frame.
    /// </summary>
    private static void Press(string buttonOrKey)
    {
        Input.Press(buttonOrKey);
        Engine.Frame(FrameTime);
    }

    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    private static void End()
    {
        ended = true;
    }

    // Each active object, with what a player would see or hear of it.
    private static void Show()
    {
        Console.WriteLine("Scene " + SceneManager.GetActiveScene().name + ":");
        // Engine.Objects holds scene objects only, since Engine.Prefab takes assets out of it, so
        // prefabs are never listed.
        foreach (var obj in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            var seen = new List<string> { obj.name + " [" + obj.tag + "] " + obj.transform.position };
            var animator = obj.GetComponent<Animator>();
            if (animator != null)
            {
                // The stub Animator's text is its last played state followed by the names of its
                // bools that are true.
                seen.Add("animator: " + animator);
            }
            if (obj.GetComponent<Text>() != null)
            {
                seen.Add("text: \"" + obj.GetComponent<Text>().text + "\"");
            }
            if (obj.GetComponent<Image>() != null)
            {
                // ?. leaves the text after "sprite: " empty when the Image has no sprite.
                seen.Add("sprite: " + obj.GetComponent<Image>().sprite?.name);
            }
            if (obj.GetComponent<ParticleSystem>() != null)
            {
                seen.Add("emission: " + obj.GetComponent<ParticleSystem>().emissionRate);
            }
            // Comparing with true turns a missing AudioSource, where ?. gives null, into not
            // playing.
            if (obj.GetComponent<AudioSource>()?.isPlaying == true)
            {
                seen.Add("playing");
            }
            Console.WriteLine("  " + string.Join(", ", seen));
        }
    }
}
