using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the game in this process as the host does: its own player prefs file and language, a new
/// program start for each run, commands as typed.
/// </summary>
static class Session
{
    static string _Prefs;

    /// <summary>Starts the program; a new player prefs file unless keepPrefs. The save can be set up before the game scene loads.</summary>
    public static void Start(string lang = "en_US.UTF-8", bool keepPrefs = false)
    {
        if (!keepPrefs || _Prefs == null)
        {
            _Prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
        }
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", _Prefs);
        Environment.SetEnvironmentVariable("LANG", lang);
        // A new process would load the save again.
        typeof(SaveGameManager).GetField("_SaveData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Program.Start();
    }

    /// <summary>Starts at the given level and score, with these marbles (row, column) on the board; help and splash passed.</summary>
    public static void StartLevel(int level, int score, params int[] cells)
    {
        Start();
        var save = SaveGameManager.SaveData;
        save.Level = level;
        save.Score = score;
        if (cells.Length > 0)
        {
            save.Marbles = Enumerable.Range(0, cells.Length / 2).Select(k => new SaveGame.MarbleState { Id = k, I = cells[2 * k], J = cells[2 * k + 1] }).ToArray();
        }
        Run("wait 2.5");
    }

    /// <summary>Runs the commands and returns what was printed.</summary>
    public static string Run(params string[] commands)
    {
        var output = new StringWriter();
        var old = Console.Out;
        Console.SetOut(output);
        try
        {
            foreach (var c in commands)
            {
                Program.Execute(c);
            }
        }
        finally
        {
            Console.SetOut(old);
        }
        Assert.Empty(Engine.Errors);
        return output.ToString();
    }

    public static string Show()
    {
        return Program.Show();
    }

    /// <summary>The marbles on the board, as the show command draws them.</summary>
    public static SaveGame.Cell[] Board()
    {
        var cells = new List<SaveGame.Cell>();
        foreach (var row in Show().Split('\n').Where(l => l.Length > 2 && char.IsDigit(l[0]) && l[1] == ' '))
        {
            for (int j = 2; j < row.Length; j++)
            {
                if (row[j] == 'O')
                {
                    cells.Add(new SaveGame.Cell { I = row[0] - '0', J = j - 2 });
                }
            }
        }
        return cells.ToArray();
    }

    public static string Grid()
    {
        return string.Join(" ", Board().OrderBy(c => c.I).ThenBy(c => c.J).Select(c => c.I + "," + c.J));
    }

    /// <summary>Plays the solver's next move as a swipe and lets it roll.</summary>
    public static string PlayMove()
    {
        var move = new PuzzleSolver(8, Board()).NextMove;
        string dir = move.Target.I > move.Start.I ? "up" : move.Target.I < move.Start.I ? "down" : move.Target.J > move.Start.J ? "right" : "left";
        return Run(string.Format("swipe {0} {1} {2}", move.Start.I, move.Start.J, dir), "wait 1");
    }

    /// <summary>Solves the level on the board without a hint and goes on to the next one.</summary>
    public static void PlayLevel()
    {
        while (Board().Length > 1)
        {
            PlayMove();
        }
        Run("press LevelCompletePage Next", "wait 0.1");
    }
}
