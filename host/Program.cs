// The start: does the engine's part (scenes, frames, touches, button presses) and reads typed commands.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Reads one command per line from standard input until input ends or the engine reports it is
    /// quitting. The quit check comes first, so no further line is read once a frame has started a
    /// quit. The exit code is 0 either way.
    /// </summary>
    public static int Main(string[] args)
    {
        Start();
        string line;
        while (!Engine.Quitting && (line = Console.ReadLine()) != null)
        {
            Execute(line);
        }
        return 0;
    }

    /// <summary>Starts the engine on the splash scene.</summary>
    public static void Start()
    {
        // Registration must come before LoadScene, because "Splash" is only a name that
        // Scenes.Register maps to its builder.
        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene("Splash");
    }

    /// <summary>Runs one command: swipe, press, key, wait or show; one that can't be carried out is reported.</summary>
    public static void Execute(string line)
    {
        // A null separator array splits on any whitespace, and RemoveEmptyEntries drops runs of
        // it. So "  swipe 2   3 left" gives four words, and a blank line gives none and is
        // ignored.
        var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        // Any exception from parsing or running is reported as "cannot" followed by the rejoined
        // words, and the read loop goes on. Examples are a missing word (index out of range) or a
        // bad number (format error).
        try
        {
            Run(words);
        }
        catch (Exception e)
        {
            Console.WriteLine("cannot " + string.Join(" ", words) + ": " + e.Message);
        }
    }

    static void Run(string[] words)
    {
        // Arguments are read by position with no count check, so too few words throw and land in
        // Execute's catch. For press, every word from the fourth on is joined into one argument,
        // so "press Menu Show a b" passes "a b".
        switch (words[0])
        {
            case "swipe":
                Swipe(int.Parse(words[1]), int.Parse(words[2]), words[3]);
                break;
            case "press":
                Press(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                break;
            case "key":
                // Enum.Parse without ignoreCase matches the KeyCode name exactly. One frame then
                // runs so the key press is seen by an update.
                Engine.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                Engine.Frame();
                break;
            case "wait":
                // The invariant culture makes "0.5" parse the same under any locale.
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "show":
                Console.Write(Show());
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    static void Wait(float seconds)
    {
        // The wait becomes a whole number of frames. For example, 1 second at a FrameTime of 0.02
        // gives 50 frames. The loop stops early if a frame makes the engine quit.
        int frames = Mathf.RoundToInt(seconds / Engine.FrameTime);
        for (int i = 0; i < frames && !Engine.Quitting; i++)
        {
            Engine.Frame();
        }
    }

    static T Find<T>() where T : Component
    {
        // Returns the first component of type T in Engine.Objects order, or null if there is none.
        // Inactive objects are searched too.
        return Engine.Objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    /// <summary>Touches the marble in cell (i, j) and drags it one and a half cells that way.</summary>
    static void Swipe(int i, int j, string direction)
    {
        var board = Find<GameBoard>();
        // Column j maps to world x and row i to world z, both centred on the board. On a board of
        // dimension 6, cell (0, 0) sits at (-2.5, 0, -2.5) and cell (5, 5) at (2.5, 0, 2.5).
        float half = board.Dimension * 0.5f;
        Vector2 from = Camera.main.WorldToScreenPoint(new Vector3(j + 0.5f - half, 0, i + 0.5f - half));
        // This is the screen length of 1.5 world units along x. Taking the difference of two
        // projected points cancels the camera's offset. The same length is used for the vertical
        // directions.
        Vector2 step = Camera.main.WorldToScreenPoint(new Vector3(1.5f, 0, 0)) - Camera.main.WorldToScreenPoint(Vector3.zero);
        float d = step.x;
        // Any direction word other than left, right or up counts as down.
        var drag = direction == "left" ? new Vector2(-d, 0) : direction == "right" ? new Vector2(d, 0) : direction == "up" ? new Vector2(0, d) : new Vector2(0, -d);
        // The touch begins, moves halfway, reaches the full drag, then ends there. Each phase gets
        // its own frame, so the game's update sees every step separately.
        Engine.Touch(0, from, TouchPhase.Began);
        Engine.Frame();
        Engine.Touch(0, from + drag * 0.5f, TouchPhase.Moved);
        Engine.Frame();
        Engine.Touch(0, from + drag, TouchPhase.Moved);
        Engine.Frame();
        Engine.Touch(0, from + drag, TouchPhase.Ended);
        Engine.Frame();
    }

    /// <summary>A button press: calls that public method of a component of the named, visible object.</summary>
    static void Press(string objectName, string method, string arg)
    {
        // Matches the exact name among objects active in the hierarchy and takes the first.
        var go = Engine.Objects.FirstOrDefault(o => o.name == objectName && o.activeInHierarchy);
        if (go == null)
        {
            Console.WriteLine("press: no visible object " + objectName);
            return;
        }
        foreach (var c in go.GetComponents<Component>())
        {
            // Components are searched in order. The method must be public, have the given name,
            // and take no parameters when there is no argument or exactly one when there is.
            var m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
            if (m != null)
            {
                try
                {
                    // Static methods are invoked with no target. An exception thrown inside the
                    // method is logged, not rethrown, so the command is not reported as "cannot".
                    m.Invoke(m.IsStatic ? null : c, arg == null ? null : new[] { Argument(arg, m.GetParameters()[0].ParameterType) });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError(e.InnerException);
                }
                return;
            }
        }
        Console.WriteLine("press: " + objectName + " has no method " + method);
    }

    static object Argument(string arg, Type type)
    {
        // A Unity object parameter is looked up by name among all Engine.Objects, inactive ones
        // included. First throws if no object has that name. A GameObject parameter gets the
        // object itself; any other gets that object's component of the type, which can be null.
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            var go = Engine.Objects.First(o => o.name == arg);
            return type == typeof(GameObject) ? go : (object)go.GetComponent(type);
        }
        // Any other type is converted with the invariant culture; for example, "3" becomes the int
        // 3.
        return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    /// <summary>The page on top, every visible text, the splash image, the sounds played since the last show, the hint button's fill and the board.</summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        var menu = Find<Menu>();
        if (menu != null)
        {
            sb.AppendLine("page: " + (menu.TopPage == null ? "-" : menu.TopPage.name));
        }
        foreach (var go in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                // Line breaks become " | " so each text stays on a single output line.
                sb.AppendLine(go.name + ": " + text.text.Replace("\n", " | "));
            }
        }
        var splash = Find<Skill.Framework.UI.SplashScreen>();
        if (splash != null && splash.gameObject.activeInHierarchy && splash.Current != null && splash.Current.Image != null)
        {
            // The fractions are rounded to percents; for example, a WidthPercent of 0.75 prints as
            // 75%.
            sb.AppendLine(string.Format("splash: {0} {1}% x {2}%", splash.Current.Image.name, Mathf.RoundToInt(splash.Current.WidthPercent * 100), Mathf.RoundToInt(splash.Current.HeightPercent * 100)));
        }
        if (AudioSource.Played.Count > 0)
        {
            sb.AppendLine("sounds: " + string.Join(" ", AudioSource.Played));
            // Clearing after printing makes each show list only the sounds played since the
            // previous show.
            AudioSource.Played.Clear();
        }
        var hint = Find<HintButton>();
        if (hint != null && hint.gameObject.activeInHierarchy)
        {
            sb.AppendLine("hint: " + hint.Fill.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        }
        var board = Find<GameBoard>();
        if (board != null)
        {
            var cells = board.GetMarblesAsCell(true);
            // Rows are printed from the highest i down, so row 0 is the last board line, just
            // above the column footer. A cell prints O when a returned marble cell has that i and
            // j, and '.' otherwise.
            for (int i = board.Dimension - 1; i >= 0; i--)
            {
                sb.Append(i).Append(' ');
                for (int j = 0; j < board.Dimension; j++)
                {
                    sb.Append(cells.Any(c => c.I == i && c.J == j) ? 'O' : '.');
                }
                sb.AppendLine();
            }
            // The footer concatenates the column numbers; for dimension 6 it is "  012345",
            // indented to line up under the cells.
            sb.Append("  ").AppendLine(string.Concat(Enumerable.Range(0, board.Dimension)));
        }
        return sb.ToString();
    }
}
