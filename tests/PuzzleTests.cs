/*
 * Checks PuzzleGenerator and PuzzleSolver on an 8 × 8 board. Each generated layout must save with
 * ids 0 to count−1 on distinct cells, and it must be solved move by move, with a new solver built
 * from the grid after each move. Play replays each move on a bool grid and asserts that the move
 * was legal, so a solver that proposes a foul, or leaves more than one marble, fails. A second
 * test gives two layouts with no legal move and expects IsSolved to be false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class PuzzleTests
{
    const int Dimension = 8;

    [Theory]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    [InlineData(5)]
    [InlineData(6)]
    [InlineData(7)]
    [InlineData(8)]
    public void GeneratedLayoutsAreSolvedByPlayingTheSolversMoves(int count)
    {
        for (int run = 0; run < 20; run++)
        {
            var generator = new PuzzleGenerator();
            generator.Generate(Dimension, count);
            var save = new SaveGame();
            generator.Save(save);
            Assert.Equal(count, save.Marbles.Length);
            Assert.Equal(Enumerable.Range(0, count), save.Marbles.Select(m => m.Id));

            var grid = new bool[Dimension, Dimension];
            foreach (var m in save.Marbles)
            {
                Assert.False(grid[m.I, m.J]);
                grid[m.I, m.J] = true;
            }

            // Each move must remove exactly one marble, so count−1 moves leave one. Building a
            // solver at every step checks it from every layout along the way, not only the first.
            for (int left = count; left > 1; left--)
            {
                var solver = new PuzzleSolver(Dimension, Cells(grid));
                Assert.True(solver.IsSolved);
                Play(grid, solver.NextMove);
                Assert.Equal(left - 1, Cells(grid).Length);
            }
        }
    }

    [Fact]
    public void LayoutsWithNoLegalMoveAreNotSolved()
    {
        // Side by side, the only possible hit is on the very next cell, which is a foul. The apart
        // pair shares no row and no column.
        var adjacent = new[] { new SaveGame.Cell { I = 3, J = 3 }, new SaveGame.Cell { I = 3, J = 4 } };
        var apart = new[] { new SaveGame.Cell { I = 1, J = 2 }, new SaveGame.Cell { I = 5, J = 6 } };
        Assert.False(new PuzzleSolver(Dimension, adjacent).IsSolved);
        Assert.False(new PuzzleSolver(Dimension, apart).IsSolved);
    }

    /// <summary>
    /// Lists the occupied cells in row-major order, in the form PuzzleSolver takes.
    /// </summary>
    static SaveGame.Cell[] Cells(bool[,] grid)
    {
        var cells = new List<SaveGame.Cell>();
        for (int i = 0; i < Dimension; i++)
            for (int j = 0; j < Dimension; j++)
                if (grid[i, j])
                    cells.Add(new SaveGame.Cell { I = i, J = j });
        return cells.ToArray();
    }

    /// <summary>
    /// Checks the move is legal (a gap and no marble between) and plays it as HintButton.Move does.
    /// </summary>
    static void Play(bool[,] grid, SaveGame.Move move)
    {
        // di and dj are unit steps from the start toward the target. Exactly one of them must be
        // nonzero, so the move runs along a row or a column.
        int di = Math.Sign(move.Target.I - move.Start.I), dj = Math.Sign(move.Target.J - move.Start.J);
        Assert.True((di == 0) != (dj == 0));
        Assert.True(grid[move.Start.I, move.Start.J] && grid[move.Target.I, move.Target.J]);
        // The cell just past the start must be empty, because hitting a marble right beside it is
        // a foul.
        Assert.False(grid[move.Start.I + di, move.Start.J + dj]);
        for (int i = move.Start.I + di, j = move.Start.J + dj; i != move.Target.I || j != move.Target.J; i += di, j += dj)
            Assert.False(grid[i, j]);

        int ci = move.Start.I, cj = move.Start.J;
        grid[ci, cj] = false;
        // Each marble met fills the cell behind it and clears its own cell, so the chain slides on
        // and the last one leaves the board. For example, on one row with marbles at 1, 5 and 7
        // moving right: 1 clears, then 4 fills and 5 clears, then 6 fills and 7 clears, which
        // leaves 4 and 6.
        for (ci += di, cj += dj; ci >= 0 && ci < Dimension && cj >= 0 && cj < Dimension; ci += di, cj += dj)
        {
            if (grid[ci, cj])
            {
                grid[ci - di, cj - dj] = true;
                grid[ci, cj] = false;
            }
        }
    }
}
