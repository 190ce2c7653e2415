using System.Collections.Generic;
using UnityEngine;
using Skill.Framework.Audio;

/// <summary>
/// One marble on the board: its cell, its rolling and its own undo history.
/// </summary>
public class Marble : MonoBehaviour
{
    /// <summary>
    /// Played when another marble hits this one.
    /// </summary>
    public AudioClip HitSound;

    /// <summary>
    /// Radius used to turn the distance rolled into an angle.
    /// </summary>
    public float Radius = 0.5f;

    public GameBoard Board { get; set; }

    public int Id { get; set; }

    public int I { get; private set; }

    public int J { get; private set; }

    public bool IsDestroyed { get; private set; }

    List<SaveGame.MarbleUndoState> _Undoes;
    AudioSource _Audio;
    bool _Moving;
    Vector3 _From;
    Vector3 _To;
    Quaternion _StartRotation;
    Vector3 _Axis;
    float _Duration;
    float _Elapsed;

    /// <summary>
    /// The marble's cell.
    /// </summary>
    public SaveGame.Cell AsCell
    {
        get
        {
            return new SaveGame.Cell { I = this.I, J = this.J };
        }
    }

    void Awake()
    {
        _Audio = GetComponent<AudioSource>();
    }

    void OnDestroy()
    {
        IsDestroyed = true;
    }

    /// <summary>
    /// Places the marble in a cell at once.
    /// </summary>
    public void Replace(Vector3 position, int i, int j)
    {
        _Moving = false;
        I = i;
        J = j;
        transform.position = position;
    }

    /// <summary>
    /// Keeps the current state for undo, takes the new cell and rolls to the destination in the time given.
    /// </summary>
    public void GoTo(Vector3 destination, float seconds, int i, int j)
    {
        if (_Undoes == null)
            _Undoes = new List<SaveGame.MarbleUndoState>();
        _Undoes.Add(new SaveGame.MarbleUndoState { I = this.I, J = this.J, Position = transform.position, Rotation = transform.rotation });
        I = i;
        J = j;
        _From = transform.position;
        _To = destination;
        _StartRotation = transform.rotation;
        _Axis = Vector3.Cross(Vector3.up, _To - _From).normalized;
        _Duration = seconds;
        _Elapsed = 0;
        _Moving = true;
        if (seconds <= 0)
            Roll(1);
    }

    void Update()
    {
        if (_Moving)
        {
            _Elapsed += Time.deltaTime;
            Roll(Mathf.Clamp01(_Elapsed / _Duration));
        }
    }

    /// <summary>
    /// Sets the pose at the given part (0 to 1) of the way; at the end, hides the marble if it left the grid.
    /// </summary>
    void Roll(float t)
    {
        transform.position = Vector3.Lerp(_From, _To, t);
        float angle = Vector3.Distance(_From, transform.position) / Radius * Mathf.Rad2Deg;
        if (_Axis.sqrMagnitude > 0)
            transform.rotation = Quaternion.AngleAxis(angle, _Axis) * _StartRotation;
        if (t >= 1)
        {
            _Moving = false;
            if (Board != null && !Board.IsInGrid(this))
                gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the hit sound.
    /// </summary>
    public void Hit()
    {
        if (_Audio == null)
            _Audio = GetComponent<AudioSource>();
        if (_Audio != null && HitSound != null && Skill.Framework.Global.Instance != null)
            Skill.Framework.Global.Instance.PlayOneShot(_Audio, HitSound, SoundCategory.FX);
    }

    /// <summary>
    /// Hides the marble.
    /// </summary>
    public void Invisible()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Goes back one step of its history at once and shows itself.
    /// </summary>
    public void Undo()
    {
        if (_Undoes == null || _Undoes.Count == 0)
            return;
        var state = _Undoes[_Undoes.Count - 1];
        _Undoes.RemoveAt(_Undoes.Count - 1);
        Replace(state.Position, state.I, state.J);
        transform.rotation = state.Rotation;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The history, oldest first.
    /// </summary>
    public SaveGame.MarbleUndoState[] GetUndoList()
    {
        if (_Undoes == null)
            return new SaveGame.MarbleUndoState[0];
        return _Undoes.ToArray();
    }

    /// <summary>
    /// Replaces the history (oldest first).
    /// </summary>
    public void LoadUndo(SaveGame.MarbleUndoState[] list)
    {
        _Undoes = new List<SaveGame.MarbleUndoState>();
        if (list != null)
            _Undoes.AddRange(list);
    }
}
