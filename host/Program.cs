/*
 * Runs the game from typed commands. Start reads the command-line switches into StandInSettings,
 * builds the scene with Scene.Build and advances one frame. Main then passes each standard-input
 * line to Run until input ends or Run returns false for quit. Commands only move simulated time
 * through Wait, which steps StandInEngine in fixed FrameStep increments, so key and mouse state
 * set on Input holds for whole frames. The show command prints the labels and buttons of every
 * active screen as text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// The start: plays Unity's part. Builds the scene, runs frames at a fixed step in simulated time
// and turns typed commands (one a line on standard input) into input.
public static class Program
{
    /// <summary>
    /// One simulated frame, 30 per simulated second. Wait turns every duration into a whole number
    /// of frames of this length.
    /// </summary>
    public const float FrameStep = 1f / 30f;

    public static int Main(string[] args)
    {
        // The scene must exist and have run one frame before the first command is read.
        Start(args);
        string line;
        // ReadLine returns null at the end of input, which ends the loop the same way quit does,
        // with exit code 0.
        while ((line = Console.ReadLine()) != null)
        {
            if (!Run(line))
            {
                break;
            }
        }
        return 0;
    }

    public static void Start(string[] args)
    {
        bool autoTest = false;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--debug": StandInSettings.DebugBuild = true; break;
                case "--android": StandInSettings.Android = true; break;
                case "--autotest": autoTest = true; break;
                case "--offline": StandInSettings.Offline = true; break;
                case "--refuse-signin": StandInSettings.SignInRefused = true; break;
                // These options take the next argument as their value, and ++i makes the loop skip
                // that argument.
                case "--ads": StandInSettings.AdResult = args[++i]; break;
                case "--privacy-url": StandInSettings.PrivacyUrl = args[++i]; break;
                case "--data": StandInSettings.PersistentDataPath = args[++i]; break;
                // An unknown option is reported and ignored, and startup goes on.
                default: Console.WriteLine("Unknown option: " + args[i]); break;
            }
        }
        Scene.Build(autoTest);
        // Advances one frame so the newly activated objects have run once before any command
        // arrives.
        Wait(FrameStep);
    }

    public static bool Run(string line)
    {
        // Splits into at most two parts, so the rest keeps its inner spaces: "key LeftArrow 0.5"
        // gives "key" and "LeftArrow 0.5".
        string[] words = line.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        // A blank or all-space line does nothing and keeps the loop running.
        if (words.Length == 0)
        {
            return true;
        }
        string rest = words.Length > 1 ? words[1] : string.Empty;
        switch (words[0])
        {
            case "click":
                // If no active object has this name, Find prints a notice and the click is
                // skipped, but the 0.1 second settle still runs.
                GameObject target = Find(rest);
                if (target)
                {
                    UICamera.SimulateClick(target);
                }
                Wait(0.1f);
                break;
            case "key":
                string[] keyArgs = rest.Split(' ');
                // Keys joined by '+' are pressed together, held, then released together. Names are
                // parsed as KeyCode without regard to case, and a name that is not a KeyCode makes
                // Enum.Parse throw.
                string[] keyNames = keyArgs[0].Split('+');
                foreach (string keyName in keyNames)
                {
                    Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), keyName, true), true);
                }
                // The hold time is the optional second word in seconds and defaults to one frame,
                // e.g. "key Space 0.5" holds for 15 frames.
                Wait(keyArgs.Length > 1 ? float.Parse(keyArgs[1]) : FrameStep);
                foreach (string keyName in keyNames)
                {
                    Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), keyName, true), false);
                }
                Wait(0.1f);
                break;
            case "type":
                // The value after the object name may contain spaces, so a text field can receive
                // a whole sentence.
                string[] typeArgs = rest.Split(new char[] { ' ' }, 2);
                GameObject field = Find(typeArgs[0]);
                // The input is looked up in the children, so the name may point at a parent of the
                // input. A slider must sit on the named object itself.
                UIInput input = field ? field.GetComponentInChildren<UIInput>() : null;
                UISlider slider = field ? field.GetComponent<UISlider>() : null;
                if (input)
                {
                    // Without a value the text field is set to the empty string.
                    input.value = typeArgs.Length > 1 ? typeArgs[1] : string.Empty;
                }
                else if (slider)
                {
                    // A slider always needs a number. If the object has neither an input nor a
                    // slider, nothing is set.
                    slider.value = float.Parse(typeArgs[1]);
                }
                Wait(0.1f);
                break;
            case "drag":
                // The drag starts at the screen centre, using integer halves of the screen size,
                // and only moves horizontally.
                Vector3 position = new Vector3(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2, 0);
                Input.SetMousePosition(position);
                Input.SetMouseButton(0, true);
                Wait(FrameStep);
                // Moves in ten equal steps with one frame each, so "drag 200" sets x offsets of
                // 20, 40, and so on up to 200, then releases after 11 frames of holding.
                for (int i = 1; i <= 10; i++)
                {
                    Input.SetMousePosition(position + new Vector3(float.Parse(rest) * i / 10, 0, 0));
                    Wait(FrameStep);
                }
                Input.SetMouseButton(0, false);
                Wait(0.1f);
                break;
            case "wait":
                Wait(float.Parse(rest));
                break;
            case "show":
                Console.Write(Show());
                break;
            case "quit":
                // Returning false stops Main's read loop.
                return false;
            default:
                // Any unknown command only prints the usage text.
                Console.WriteLine("Commands: click <object>, key <KeyCode>[+<KeyCode>...] [seconds], type <object> <text or slider value>, drag <dx>, wait <seconds>, show, quit");
                break;
        }
        return true;
    }

    public static void Wait(float seconds)
    {
        // Steps while t is below seconds minus a small margin. The margin keeps float error from
        // adding an extra frame: 0.1 gives exactly three steps, and any value of 0.0001 or less
        // gives none.
        for (float t = 0; t < seconds - 0.0001f; t += FrameStep)
        {
            StandInEngine.Step(FrameStep);
        }
    }

    static GameObject Find(string name)
    {
        // GameObject.Find only returns active objects. The name may also be a slash-separated
        // path.
        GameObject found = GameObject.Find(name);
        if (!found)
        {
            Console.WriteLine("No active object named " + name);
        }
        return found;
    }

    // The text stand-in of the renderer: each active screen and the hint with their visible labels and buttons,
    // nothing while no UI camera draws them (the VR UI camera draws them in VR mode).
    public static string Show()
    {
        StringBuilder text = new StringBuilder();
        NGUIManager manager = NGUIManager.Instance();
        // When the manager exists but its camera is disabled outside VR mode, nothing is shown.
        // With no manager, the screens are listed anyway.
        if (manager && !manager.GetComponent<Camera>().enabled && !GameState.IsVRMode())
        {
            return string.Empty;
        }
        // Only screens that are active are found, so hidden screens are left out.
        foreach (NGUIScreen_Base screen in UnityEngine.Object.FindObjectsOfType<NGUIScreen_Base>())
        {
            Show(text, screen.gameObject);
        }
        if (manager && manager.hintHighlight_Parent.activeInHierarchy)
        {
            Show(text, manager.hintHighlight_Parent);
        }
        return text.ToString();
    }

    static void Show(StringBuilder text, GameObject root)
    {
        // Each root prints a bracketed header, then its labels that are not inside buttons, then
        // one "(name) text" line per button.
        text.AppendLine("[" + root.name + "]");
        foreach (UILabel label in root.GetComponentsInChildren<UILabel>())
        {
            // Empty labels are skipped. Labels under a button are skipped here because the button
            // line below prints them.
            if (!string.IsNullOrEmpty(label.text) && !label.GetComponentInParent<UIButton>())
            {
                text.AppendLine("  " + label.name + ": " + label.text);
            }
        }
        foreach (UIButton button in root.GetComponentsInChildren<UIButton>())
        {
            UILabel label = button.GetComponentInChildren<UILabel>();
            // A button prints only its first label in its children, or just its name when it has
            // no label.
            text.AppendLine("  (" + button.name + ")" + (label ? " " + label.text : string.Empty));
        }
    }
}
