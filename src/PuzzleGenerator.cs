using System;
using System.Collections.Generic;

/// <summary>
/// Makes layouts that can be solved, by playing legal moves backwards from a single marble.
/// </summary>
public class PuzzleGenerator
{
    static readonly int[] DirI = { 1, -1, 0, 0 };
    static readonly int[] DirJ = { 0, 0, 1, -1 };

    Random _Random = new Random();
    int _Dimension;
    bool[,] _Grid;
    List<SaveGame.Cell> _Cells = new List<SaveGame.Cell>();

    /// <summary>
    /// Makes a layout of count marbles on a dimension x dimension board.
    /// </summary>
    public void Generate(int dimension, int count)
    {
        if (count < 1 || count > dimension * dimension)
            throw new ArgumentOutOfRangeException("count");
        _Dimension = dimension;
        for (int attempt = 0; attempt < 1000; attempt++)
        {
            _Grid = new bool[dimension, dimension];
            _Grid[_Random.Next(dimension), _Random.Next(dimension)] = true;
            int n = 1;
            while (n < count && UnplayRandomMove())
                n++;
            if (n == count)
            {
                _Cells.Clear();
                for (int i = 0; i < dimension; i++)
                    for (int j = 0; j < dimension; j++)
                        if (_Grid[i, j])
                            _Cells.Add(new SaveGame.Cell { I = i, J = j });
                return;
            }
        }
        throw new InvalidOperationException("No layout of " + count + " marbles found.");
    }

    /// <summary>
    /// Writes the layout as the level's marbles (ids 0..n-1) with no undo history.
    /// </summary>
    public void Save(SaveGame save)
    {
        var marbles = new SaveGame.MarbleState[_Cells.Count];
        for (int k = 0; k < marbles.Length; k++)
            marbles[k] = new SaveGame.MarbleState { Id = k, I = _Cells[k].I, J = _Cells[k].J, Undoes = new SaveGame.MarbleUndoState[0] };
        save.Marbles = marbles;
        save.Undoes = new SaveGame.UndoState[0];
    }

    bool IsInGrid(int i, int j)
    {
        return i >= 0 && i < _Dimension && j >= 0 && j < _Dimension;
    }

    /// <summary>
    /// Undoes one random legal move, adding a marble: a marble P and every marble after it in
    /// direction d step one cell on (the last must stay in the grid), and the swiped marble is put
    /// back at least one empty cell behind P. Returns false when no move can be undone.
    /// </summary>
    bool UnplayRandomMove()
    {
        var choices = new List<int[]>();
        for (int i = 0; i < _Dimension; i++)
        {
            for (int j = 0; j < _Dimension; j++)
            {
                if (!_Grid[i, j])
                    continue;
                for (int d = 0; d < 4; d++)
                {
                    int li = i, lj = j;
                    for (int si = i + DirI[d], sj = j + DirJ[d]; IsInGrid(si, sj); si += DirI[d], sj += DirJ[d])
                    {
                        if (_Grid[si, sj])
                        {
                            li = si;
                            lj = sj;
                        }
                    }
                    if (!IsInGrid(li + DirI[d], lj + DirJ[d]))
                        continue;
                    for (int t = 1; IsInGrid(i - t * DirI[d], j - t * DirJ[d]) && !_Grid[i - t * DirI[d], j - t * DirJ[d]]; t++)
                        choices.Add(new int[] { i, j, d, t });
                }
            }
        }
        if (choices.Count == 0)
            return false;

        var c = choices[_Random.Next(choices.Count)];
        int di = DirI[c[2]], dj = DirJ[c[2]];
        int ei = c[0], ej = c[1];
        while (IsInGrid(ei + di, ej + dj))
        {
            ei += di;
            ej += dj;
        }
        // From the far end back to P, each marble steps one cell on.
        for (int si = ei, sj = ej; ; si -= di, sj -= dj)
        {
            if (_Grid[si, sj])
            {
                _Grid[si, sj] = false;
                _Grid[si + di, sj + dj] = true;
            }
            if (si == c[0] && sj == c[1])
                break;
        }
        _Grid[c[0] - c[3] * di, c[1] - c[3] * dj] = true;
        return true;
    }
}
