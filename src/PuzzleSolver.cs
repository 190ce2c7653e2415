using System;
using System.Collections.Generic;

/// <summary>
/// Finds an order of legal moves that leaves one marble (the move rules of HintButton), by a
/// depth-first search that skips layouts already known to fail.
/// </summary>
public class PuzzleSolver
{
    int _Dimension;
    HashSet<ulong> _Failed;

    /// <summary>
    /// True when some order of legal moves leaves one marble; with one marble or none there is no
    /// move to make and this is false.
    /// </summary>
    public bool IsSolved { get; private set; }

    /// <summary>
    /// The first move of the solution: Start is the marble to swipe, Target the first marble it hits.
    /// </summary>
    public SaveGame.Move NextMove { get; private set; }

    /// <summary>
    /// Solves the layout of the given cells (cells off the grid are ignored) on a board of the given dimension (8 at most).
    /// </summary>
    public PuzzleSolver(int dimension, SaveGame.Cell[] cells)
    {
        if (dimension < 1 || dimension > 8)
            throw new ArgumentOutOfRangeException("dimension");
        _Dimension = dimension;
        _Failed = new HashSet<ulong>();

        ulong grid = 0;
        foreach (var c in cells)
        {
            if (IsInGrid(c.I, c.J))
                grid |= Bit(c.I, c.J);
        }

        if (Count(grid) < 2)
            return;
        foreach (var move in FindMoves(grid))
        {
            if (Solve(Move(grid, move)))
            {
                IsSolved = true;
                NextMove = move;
                break;
            }
        }
    }

    bool Solve(ulong grid)
    {
        if (Count(grid) == 1)
            return true;
        if (_Failed.Contains(grid))
            return false;
        foreach (var move in FindMoves(grid))
        {
            if (Solve(Move(grid, move)))
                return true;
        }
        _Failed.Add(grid);
        return false;
    }

    ulong Bit(int i, int j)
    {
        return 1UL << (i * _Dimension + j);
    }

    bool IsInGrid(int i, int j)
    {
        return i >= 0 && i < _Dimension && j >= 0 && j < _Dimension;
    }

    static int Count(ulong grid)
    {
        int n = 0;
        for (; grid != 0; grid &= grid - 1)
            n++;
        return n;
    }

    /// <summary>
    /// Every pair of marbles on one row or column with at least one empty cell and no marble
    /// between them gives a move each way.
    /// </summary>
    List<SaveGame.Move> FindMoves(ulong grid)
    {
        var marbles = new List<SaveGame.Cell>();
        for (int i = 0; i < _Dimension; i++)
            for (int j = 0; j < _Dimension; j++)
                if ((grid & Bit(i, j)) != 0)
                    marbles.Add(new SaveGame.Cell { I = i, J = j });

        var moves = new List<SaveGame.Move>();
        for (int a = 0; a < marbles.Count - 1; a++)
        {
            for (int b = a + 1; b < marbles.Count; b++)
            {
                var c1 = marbles[a];
                var c2 = marbles[b];
                if ((c1.I == c2.I && Math.Abs(c1.J - c2.J) > 1) || (c1.J == c2.J && Math.Abs(c1.I - c2.I) > 1))
                {
                    if (IsClearBetween(grid, c1, c2))
                    {
                        moves.Add(new SaveGame.Move { Start = c1, Target = c2 });
                        moves.Add(new SaveGame.Move { Start = c2, Target = c1 });
                    }
                }
            }
        }
        return moves;
    }

    bool IsClearBetween(ulong grid, SaveGame.Cell c1, SaveGame.Cell c2)
    {
        int di = Math.Sign(c2.I - c1.I);
        int dj = Math.Sign(c2.J - c1.J);
        for (int i = c1.I + di, j = c1.J + dj; i != c2.I || j != c2.J; i += di, j += dj)
        {
            if ((grid & Bit(i, j)) != 0)
                return false;
        }
        return true;
    }

    /// <summary>
    /// The swiped marble slides; each marble it meets stops the mover beside it and slides on,
    /// until the last one leaves the grid.
    /// </summary>
    ulong Move(ulong grid, SaveGame.Move move)
    {
        int di = Math.Sign(move.Target.I - move.Start.I);
        int dj = Math.Sign(move.Target.J - move.Start.J);
        int i = move.Start.I;
        int j = move.Start.J;
        grid &= ~Bit(i, j);
        while (true)
        {
            i += di;
            j += dj;
            if (!IsInGrid(i, j))
                break;
            if ((grid & Bit(i, j)) != 0)
            {
                grid |= Bit(i - di, j - dj);
                grid &= ~Bit(i, j);
            }
        }
        return grid;
    }
}
