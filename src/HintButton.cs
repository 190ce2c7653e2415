/*
 * Finds a hint for the current board: a move from which a line of moves leaves one marble. The
 * search is depth-first over a private copy of the board in _Grid. Each board change starts a new
 * search, run inline for small boards and on a worker thread otherwise. The fill image shows
 * progress, and Hint passes the result to the board once the fill is full.
 */
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;
using System.Threading;
using System;
using System.Collections.Generic;

public class HintButton : MonoBehaviour
{
	public GameBoard Board;
	public Image Fill;

	/// <summary>
	/// The first move of the line being explored at top level; once _IsSolved is set it is the
	/// hint.
	/// </summary>
	SaveGame.Move _NextMove;
	bool[ , ] _Grid;
	bool _IsSolved;
	bool _IsBusy;
	float _Percent;
	float _SolvePercent;
	Thread _Thread;
	SaveGame.Move[] _Moves;
	SaveGame.Cell[] _Marbles;
	bool _Abort;
	/// <summary>
	/// Set in Awake and when the board changes during a search, so LateUpdate starts a fresh
	/// search.
	/// </summary>
	bool _StartAfterAbort;

	public float Speed = 1;


	void OnDestroy()
	{
		// Makes the worker's move loops break so the thread can exit.
		_Abort = true;
	}


	void Awake()
	{
		Board.Changed += Board_Changed;
		_StartAfterAbort = true;
	}


    void Board_Changed(object sender, EventArgs e)
    {
		if (gameObject.activeInHierarchy && ! Board.IsInChallenge)
		{
			if (_IsBusy)
			{
				// A running thread cannot be restarted, so it is told to stop and LateUpdate
				// begins the new search.
				_Abort = true;
				_StartAfterAbort = true;
			}
			else
			{
				StartSolve();
			}
		}
    }


	void StartSolve()
	{
		_Abort = false;
		_StartAfterAbort = false;

		_IsSolved = false;
		_IsBusy = false;
		_SolvePercent = 0f;
		_Percent = 0;

		int n = Board.NumberOfMarblesInside();
		// With zero or one marble nothing is searched, so _SolvePercent stays 0 and Hint stays
		// blocked.
		if (n > 1)
		{
			// Under ten marbles PuzzleSolver solves on the main thread; larger boards go to a
			// worker thread.
			if (n < 10)
			{
				_IsBusy = false;
				_SolvePercent = 1f;

				PuzzleSolver ps = new PuzzleSolver(Board.Dimension, Board.GetMarblesAsCell(true));
				_IsSolved = ps.IsSolved;
				_NextMove = ps.NextMove;
			}
			else
			{
				_IsBusy = true;
				_SolvePercent = 0;
				_Thread = new System.Threading.Thread(Solve);
				_Thread.Priority = ThreadPriority.Normal;
				_Thread.Start();

				Debug.LogWarning("_Thread.Start");
			}
		}
	}


	void Update()
	{
		if (_Percent < 1)
		{
			// Animates toward the real progress: with Speed 1 and progress 0.5, the bar climbs for
			// half a second, then waits.
			_Percent += Speed * Time.deltaTime;

			if (_Percent > _SolvePercent)
			{
				_Percent = _SolvePercent;
			}

			if (_Percent > 1)
			{
				_Percent = 1;
			}
		}

		Fill.fillAmount = _Percent;
	}


	/// <summary>
	/// Restarts only once the worker has exited, so two searches never share _Grid.
	/// </summary>
	void LateUpdate()
	{
		if (_StartAfterAbort && ! _IsBusy)
		{
			StartSolve();
		}
	}


	public void Hint()
	{
		if ( ! _IsBusy && _Percent >= 1)
		{
			Board.Hint(_IsSolved, _NextMove);
		}
	}


	void Solve()
	{
		_IsBusy = true;
		_Marbles = Board.GetMarblesAsCell(true);
		_Grid = new bool[Board.Dimension, Board.Dimension];
		ResetGrid(_Marbles);

		// Progress is the share of these top-level moves already tried.
		_Moves = FindMoves();
		for (int i = 0; i < _Moves.Length; i ++)
		{
			if (_Abort)
			{
				break;
			}

			_NextMove = _Moves[i];
			Solve(_NextMove);

			if (_IsSolved)
			{
				break;
			}

			ResetGrid(_Marbles);

			if (i == _Moves.Length)
			{
				_SolvePercent = 1f;
			}
			else
			{
				// For example, with 8 moves, after branch 3 fails this is 0.375.
				_SolvePercent = (float)i / _Moves.Length;
			}
		}

		_SolvePercent = 1f;
		_Abort = false;
		_IsBusy = false;
	}


	void ResetGrid(SaveGame.Cell[] marbles)
	{
		for (int i = 0; i < Board.Dimension; i ++)
		{
			for (int j = 0; j < Board.Dimension; j ++)
			{
				_Grid[i, j] = false;
			}
		}

		foreach (SaveGame.Cell c in marbles)
		{
			if (IsInGrid(c.I, c.J))
			{
				_Grid[c.I, c.J] = true;
			}
		}
	}


	bool IsInGrid(int i, int j)
	{
		return (i >= 0 && i < Board.Dimension) && (j >= 0 && j < Board.Dimension);
	}


	void DoMove(SaveGame.Move m)
	{
		if (m.Start.I == m.Target.I)
		{
			if (m.Start.J < m.Target.J)
			{
				Move(m.Start, 0, 1);
			}
			else
			{
				Move(m.Start, 0, -1);
			}
		}
		else
		{
			if (m.Start.I < m.Target.I)
			{
				Move(m.Start, 1, 0);
			}
			else
			{
				Move(m.Start, -1, 0);
			}
		}
	}


	/// <summary>
	/// The marble slides until it leaves the grid. On meeting a marble it stops just before it, and
	/// that marble moves on, so the last one in line leaves the board. For A . B . . moving right,
	/// A ends in the second cell and B is removed.
	/// </summary>
	void Move(SaveGame.Cell marble, int dirI, int dirJ)
	{
		int i = marble.I;
		int j = marble.J;

		_Grid[i, j] = false;

		while (true)
		{
			i += dirI;
			j += dirJ;

			if ( ! IsInGrid(i, j))
			{
				break;
			}

			if (_Grid[i, j])
			{
				_Grid[i - dirI, j - dirJ] = true;
				_Grid[i      , j      ] = false;
			}
		}
	}


	/// <summary>
	/// Applies m and then tries each move from the new position, restoring the snapshot taken after
	/// m between branches.
	/// </summary>
	void Solve(SaveGame.Move m)
	{
		DoMove(m);
		CheckSolved();

		if (_IsSolved)
		{
			return;
		}

		SaveGame.Cell[] marbles = GetMarbles();
		SaveGame.Move[] moves = FindMoves();
		for (int i = 0; i < moves.Length; i ++)
		{
			if (_Abort)
			{
				break;
			}

			Solve(moves[i]);

			if (_IsSolved)
			{
				return;
			}

			ResetGrid(marbles);
		}
	}


	void CheckSolved()
	{
		// Each move removes one marble, so a single marble left is the goal.
		_IsSolved = GetMarbles().Length == 1;
	}


	SaveGame.Cell[] GetMarbles()
	{
		List<SaveGame.Cell> l = new List<SaveGame.Cell>();

		for (int i = 0; i < Board.Dimension; i ++)
		{
			for (int j = 0; j < Board.Dimension; j ++)
			{
				if (_Grid[i, j])
				{
					l.Add(new SaveGame.Cell { I = i, J = j });
				}
			}
		}

		return l.ToArray();
	}


    SaveGame.Move[] FindMoves()
	{
		List<SaveGame.Move> ms = new List<SaveGame.Move>();

		SaveGame.Cell[] marbles = GetMarbles();

		if (marbles.Length > 1)
		{
			for (int i = 0; i < marbles.Length - 1; i ++)
			{
				for (int j = 1; j < marbles.Length; j ++)
				{
					// Only non-adjacent pairs that share a row or column. Each pair with a clear
					// path gives a move in both directions.
					if ( (marbles[i].I == marbles[j].I && Mathf.Abs(marbles[i].J - marbles[j].J) > 1)
					  || (marbles[i].J == marbles[j].J && Mathf.Abs(marbles[i].I - marbles[j].I) > 1))
					{
						if (IsClearBetween(marbles[i], marbles[j]))
						{
							ms.Add(new SaveGame.Move { Start = marbles[i], Target = marbles[j] });
							ms.Add(new SaveGame.Move { Start = marbles[j], Target = marbles[i] });
						}
					}
				}
			}
		}

		return ms.ToArray();
	}


	/// <summary>
	/// Checks only the cells strictly between the two, and returns true for cells that share no
	/// line.
	/// </summary>
	bool IsClearBetween(SaveGame.Cell c1, SaveGame.Cell c2)
	{
		if (c1.I == c2.I)
		{
			int step = c1.J > c2.J ? -1 : 1;
			int j = c1.J + step;

			while (j != c2.J)
			{
				if (_Grid[c1.I, j])
				{
					return false;
				}

				j += step;
			}
		}
		else
		if (c1.J == c2.J)
		{
			int step = c1.I > c2.I ? -1 : 1;
			int i = c1.I + step;

			while (i != c2.I)
			{
				if (_Grid[i, c1.J])
				{
					return false;
				}

				i += step;
			}
		}

		return true;
	}
}
