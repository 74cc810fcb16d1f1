/*
 * Stands in for the player from the command line. Main parses options into Player settings and
 * MainScene.Load arguments, loads the scene, optionally sets a test language, and steps one frame.
 * It then reads standard input one line at a time: each line is echoed, run by Run, and its
 * exception printed instead of ending the loop. Run maps command words onto Player calls and steps
 * a frame after each one except wait and show. Press, Call and Describe find objects by path
 * through Player.Find. Main returns 2 on a bad option and 0 after quit or end of input, saving
 * PlayerPrefs first.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;

/// <summary>
/// Plays the Unity player's part: loads the main scene, then reads one command a line from
/// standard input, steps frames and prints the log.
/// </summary>
public static class Program
{
    /// <summary>
    /// This text is printed for a bad option and for an unknown command.
    /// </summary>
    const string Usage = @"options: [--full] [--prefs DIR] [--server URL] [--platform NAME] [--test-language CODE]
         [--screen WIDTHxHEIGHT] [--store Android|Amazon|iOS]
commands, one a line:
  wait S                  run S seconds of frames
  press PATH              tap the Button (or Toggle) at PATH
  call TYPE.METHOD [ARG]  call a public method of the scene's TYPE component
  key NAME                release a key for a frame (Escape is Android's back)
  touch X Y [X Y ...]     fingers at these screen points (pixels) for a frame
  click X Y               a mouse click (Fire1)
  tilt DEGREES            the device's roll, seen by the accelerometer
  orientation NAME        the device's orientation
  pause / resume          the app goes to the background and comes back
  show PATH               the subtree at PATH
  quit";

    public static int Main(string[] args)
    {
        // Without --full the free edition is built. Prefs default to a "prefs" folder under the
        // working directory.
        bool free = true;
        string prefs = Path.Combine(Environment.CurrentDirectory, "prefs");
        string server = "http://127.0.0.1:8080/";
        LanguageCode? language = null;
        GameSettings.PlatformType store = GameSettings.PlatformType.Android;
        try
        {
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--full": free = false; break;
                    // args[++i] consumes the option's value. An option given as the last argument
                    // throws IndexOutOfRangeException, which the catch below turns into the usage
                    // text.
                    case "--prefs": prefs = args[++i]; break;
                    case "--server": server = args[++i].TrimEnd('/') + "/"; break;
                    case "--platform": Player.Platform = Option<RuntimePlatform>(args[++i]); break;
                    case "--test-language": language = Option<LanguageCode>(args[++i]); break;
                    case "--store": store = Option<GameSettings.PlatformType>(args[++i]); break;
                    case "--screen":
                        // "1280x720" splits into two parts. "1280" or "1280x720x2" fails the
                        // length check, and a part that is not a number fails int.Parse.
                        string[] size = args[++i].Split('x');
                        if (size.Length != 2)
                            throw new FormatException(args[i]);
                        Player.SetScreen(int.Parse(size[0]), int.Parse(size[1]));
                        break;
                    // Any argument not matched above is rejected.
                    default: throw new ArgumentException(args[i]);
                }
            }
        }
        catch (SystemException)
        {
            // IndexOutOfRange, Format, Overflow and Argument exceptions all derive from
            // SystemException, so every parse failure above ends here with exit code 2.
            Console.WriteLine(Usage);
            return 2;
        }

        // The prefs folder is set before the scene is loaded.
        Player.SetPrefsFolder(prefs);
        MainScene.Load(free, server, store);
        if (language != null)
        {
            // GameSettings' inspector fields, read in its Start.
            GameSettings.Instance.enableTestLanguage = true;
            GameSettings.Instance.testLanguage = language.Value;
        }
        // The first frame runs after the test-language fields are set.
        Player.Step();

        string line;
        // Input ends at end of stream or on a line that is "quit" once trimmed.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // Blank lines and lines starting with "#" are skipped without being echoed.
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                continue;
            Console.WriteLine("> " + line.Trim());
            try
            {
                // RemoveEmptyEntries collapses repeated spaces, so "wait   2" yields the two words
                // "wait" and "2".
                Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                // Call's MethodInfo.Invoke wraps a thrown exception in a
                // TargetInvocationException, so the inner message is printed when one exists.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        // The player saves PlayerPrefs when it quits.
        PlayerPrefs.Save();
        return 0;
    }

    static void Run(string[] words)
    {
        // For a one-word command such as "pause", the count is 0 and rest is empty.
        string rest = string.Join(" ", words, 1, words.Length - 1);
        switch (words[0])
        {
            case "wait":
                // wait returns before the Step at the end, so it runs only its own frames; show
                // and unknown commands do the same.
                Player.RunSeconds(Number(words[1]));
                return;
            case "press":
                Press(rest);
                break;
            case "call":
                Call(words[1], string.Join(" ", words, 2, words.Length - 2));
                break;
            case "key":
                // Key names are matched ignoring case; an unknown name throws, and the main loop
                // prints the error.
                Player.ReleaseKey(Enum.Parse<KeyCode>(words[1], true));
                break;
            case "touch":
                // Numbers are taken in pairs, and an odd one at the end is dropped: "touch 1 2 3"
                // gives a single point (1, 2).
                Vector2[] points = new Vector2[(words.Length - 1) / 2];
                for (int i = 0; i < points.Length; i++)
                    points[i] = new Vector2(Number(words[1 + 2 * i]), Number(words[2 + 2 * i]));
                Player.Touch(points);
                break;
            case "click":
                Player.Click(new Vector2(Number(words[1]), Number(words[2])));
                break;
            case "tilt":
                float roll = Number(words[1]) * Mathf.Deg2Rad;
                // A roll r becomes gravity (-sin r, -cos r, 0), which DeviceRotation.Get turns
                // back into a roll of atan2(sin r, cos r) = r. For example, 0 gives (0, -1, 0) and
                // 90 gives (-1, 0, 0).
                Player.SetAcceleration(new Vector3(-Mathf.Sin(roll), -Mathf.Cos(roll), 0));
                break;
            case "orientation":
                Player.SetOrientation(Enum.Parse<DeviceOrientation>(words[1], true));
                break;
            case "pause":
            case "resume":
                // The same call serves both words: true for pause and false for resume.
                Player.Pause(words[0] == "pause");
                break;
            case "show":
                GameObject shown = Player.Find(rest);
                Console.Write(shown == null ? "nothing at " + rest + "\n" : Describe(shown, 0));
                return;
            default:
                Console.WriteLine(Usage);
                return;
        }
        Player.Step();
    }

    // A named value of the enum, any case; anything else is a bad option.
    static T Option<T>(string text) where T : struct, Enum
    {
        // TryParse also accepts bare numbers, so IsDefined rejects a number with no member behind
        // it, such as "99".
        if (!Enum.TryParse(text, true, out T value) || !Enum.IsDefined(value))
            throw new ArgumentException(text);
        return value;
    }

    static float Number(string text)
    {
        // The invariant culture means "0.5" parses the same whatever the machine's locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static void Press(string path)
    {
        GameObject target = Player.Find(path);
        Button button = target != null ? target.GetComponent<Button>() : null;
        Toggle toggle = target != null ? target.GetComponent<Toggle>() : null;
        // A missing or inactive object, or one with neither Button nor Toggle, is only reported.
        if (target == null || !target.activeInHierarchy || (button == null && toggle == null))
            Console.WriteLine("nothing to press at " + path);
        else if (button != null && button.interactable)
            button.onClick.Invoke();
        else if (toggle != null && toggle.interactable)
            toggle.isOn = !toggle.isOn;
    }

    /// <summary>
    /// What an editor-wired button does: a public method of the scene's component of that type,
    /// with no argument or one (a number, true or false, or the path of a GameObject).
    /// </summary>
    static void Call(string typeAndMethod, string arg)
    {
        // A name with no dot gives -1 here, so the Substring calls throw and the main loop prints
        // the error.
        int dot = typeAndMethod.LastIndexOf('.');
        // The project's assembly is searched first, then UnityEngine with the prefix added, so
        // "Camera.Reset" resolves to UnityEngine.Camera.
        Type type = typeof(GameSettings).Assembly.GetType(typeAndMethod.Substring(0, dot))
            ?? typeof(UnityEngine.Object).Assembly.GetType("UnityEngine." + typeAndMethod.Substring(0, dot));
        // Passing true to FindObjectOfType includes inactive objects, so components on hidden
        // menus can still be called.
        UnityEngine.Object component = type == null ? null : UnityEngine.Object.FindObjectOfType(type, true);
        if (component == null)
            throw new ArgumentException("no component " + typeAndMethod.Substring(0, dot) + " in the scene");
        // Everything after the method name is one argument, spaces included, so a path containing
        // spaces stays whole.
        int argCount = arg.Length == 0 ? 0 : 1;
        // The first public instance method with that name wins if it has at least argCount
        // parameters and every parameter beyond them is optional.
        MethodInfo method = Array.Find(type.GetMethods(BindingFlags.Instance | BindingFlags.Public),
            m => m.Name == typeAndMethod.Substring(dot + 1) && m.GetParameters().Length >= argCount
                && Array.TrueForAll(m.GetParameters(), p => p.Position < argCount || p.IsOptional));
        if (method == null)
            throw new ArgumentException("no public method " + typeAndMethod + " taking " + argCount + " argument(s)");
        // Parameters past the one given take their default values.
        object[] args = Array.ConvertAll(method.GetParameters(), p => p.Position < argCount ? Argument(arg, p.ParameterType) : p.DefaultValue);
        // Invoke receives exactly as many values as the method has parameters.
        object result = method.Invoke(component, args);
        // Only a non-void method's result is printed.
        if (method.ReturnType != typeof(void))
            Console.WriteLine(result);
    }

    static object Argument(string arg, Type type)
    {
        // Parameters of type GameObject or any Component type are filled by looking up the
        // argument as a path.
        if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            GameObject target = Player.Find(arg);
            if (target == null)
                throw new ArgumentException("nothing at " + arg);
            return type == typeof(GameObject) ? target : (object)target.GetComponent(type);
        }
        // Any other type is converted with the invariant culture, so "true" becomes a bool and "3"
        // an int.
        return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    static string Describe(GameObject go, int depth)
    {
        StringBuilder text = new StringBuilder();
        // Each level is indented two more spaces, and every line names the object and whether it
        // is active in the hierarchy.
        text.Append(' ', depth * 2).Append(go.name).Append(go.activeInHierarchy ? " [active]" : " [inactive]");
        text.Append(" at ").Append(go.transform.position);
        // Rotation and scale are printed only when they differ from identity and one, which keeps
        // most lines short.
        if (go.transform.rotation != Quaternion.identity)
            text.Append(" rotation ").Append(go.transform.eulerAngles);
        if (go.transform.localScale != Vector3.one)
            text.Append(" scale ").Append(go.transform.localScale);
        if (go.GetComponent<Text>() is Text label)
            text.Append(" text \"").Append(label.text).Append('"');
        if (go.GetComponent<Image>() is Image image)
            text.Append(" colour ").Append(image.color);
        if (go.GetComponent<Renderer>() is Renderer renderer)
            text.Append(" colour ").Append(renderer.material.color);
        // The alpha is printed with two decimals in the invariant culture, so the output reads the
        // same on every locale.
        if (go.GetComponent<CanvasRenderer>() is CanvasRenderer canvas)
            text.Append(" alpha ").Append(canvas.GetAlpha().ToString("0.00", CultureInfo.InvariantCulture));
        if (go.GetComponent<CanvasGroup>() is CanvasGroup group)
            text.Append(" alpha ").Append(group.alpha.ToString("0.00", CultureInfo.InvariantCulture));
        if (go.GetComponent<Toggle>() is Toggle toggle)
            text.Append(toggle.isOn ? " on" : " off");
        if (go.GetComponent<ParticleSystem>() is ParticleSystem particles)
        {
            text.Append(" particles ").Append(particles.particleCount);
            // The emitted position is read only when there is at least one particle, so index
            // particleCount - 1 is never negative.
            if (particles.particleCount > 0)
                text.Append(" last emitted at ").Append(particles.emitted[particles.particleCount - 1].position);
        }
        if (go.GetComponent<GridLayoutGroup>() is GridLayoutGroup grid)
            text.Append(" cell ").Append(grid.cellSize).Append(" spacing ").Append(grid.spacing);
        text.Append('\n');
        // Enumerating a Transform yields its direct children, so the recursion prints the whole
        // subtree depth-first.
        foreach (Transform child in go.transform)
            text.Append(Describe(child.gameObject, depth + 1));
        return text.ToString();
    }
}
