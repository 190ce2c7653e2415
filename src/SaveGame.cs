/*
 * Holds the game's persistent state and writes it to, or reads it from, either an XML element or a
 * binary stream through the ISavable methods. That state covers score, level, marbles with their
 * own undo entries, undo steps, bought items, selections and a few flags. Each type keeps a dirty
 * flag, and the containers fold their children's flags into IsDirty, so one check on SaveGame
 * reports a change anywhere below it. Every Load ends in SetAsClean, so freshly loaded data reads
 * as unchanged. Binary Save and Load must keep the same field order, while XML Load matches
 * children by element name.
 */
using System;
using Skill.Framework.IO;

[Serializable]
public class SaveGame : ISavable
{
    /// <summary>
    /// Own change flag only; IsDirty adds the children on top of it, so read the property, not this
    /// field, to learn whether anything needs saving.
    /// </summary>
    private bool _IsDirty;
    private Skill.Framework.SafeInt _Score;
    private Skill.Framework.SafeInt _Level;
    private MarbleState[] _Marbles;
    private UndoState[] _Undoes;
    private int[] _Bought;
    private int _SelectedGround;
    private int _SelectedMarble;
    private Skill.Framework.SafeBool _Adv;
    private bool _Comment;
    private Skill.Framework.SafeInt _Cost;

    public bool IsDirty
    {
        get
        {
            // Own flag first; the loops below then ask each non-null marble and undo entry, so a
            // change deep inside, such as in a MarbleUndoState under Marbles[2], makes this true
            // while _IsDirty is still false.
            if (_IsDirty)
                return _IsDirty;
            if (_Marbles != null)
                for (int i = 0; i < _Marbles.Length; i++)
                    if (_Marbles[i] != null && _Marbles[i].IsDirty)
                        return true;
            if (_Undoes != null)
                for (int i = 0; i < _Undoes.Length; i++)
                    if (_Undoes[i] != null && _Undoes[i].IsDirty)
                        return true;
            // Reached only when _IsDirty is false and no child reported a change, so this returns
            // false.
            return _IsDirty;
        }
    }

    public Skill.Framework.SafeInt Score
    {
        get { return _Score; }
        set
        {
            // Assigning an equal value leaves the flag untouched, so setting Score to its current
            // value does not make the save look changed.
            if (_Score != value)
            {
                _Score = value;
                _IsDirty = true;
            }
        }
    }

    public Skill.Framework.SafeInt Level
    {
        get { return _Level; }
        set
        {
            if (_Level != value)
            {
                _Level = value;
                _IsDirty = true;
            }
        }
    }

    public MarbleState[] Marbles
    {
        get { return _Marbles; }
        set
        {
            // Arrays are compared by reference: editing an element in place or storing the same
            // array again does not set the flag here, and a changed MarbleState shows up only
            // through its own IsDirty.
            if (_Marbles != value)
            {
                _Marbles = value;
                _IsDirty = true;
            }
        }
    }

    public UndoState[] Undoes
    {
        get { return _Undoes; }
        set
        {
            if (_Undoes != value)
            {
                _Undoes = value;
                _IsDirty = true;
            }
        }
    }

    public int[] Bought
    {
        get { return _Bought; }
        set
        {
            // Same reference rule as Marbles, but the ints have no flags of their own, so writing
            // into the existing array, for example Bought[3] = 1, goes unnoticed until a different
            // array is assigned.
            if (_Bought != value)
            {
                _Bought = value;
                _IsDirty = true;
            }
        }
    }

    public int SelectedGround
    {
        get { return _SelectedGround; }
        set
        {
            if (_SelectedGround != value)
            {
                _SelectedGround = value;
                _IsDirty = true;
            }
        }
    }

    public int SelectedMarble
    {
        get { return _SelectedMarble; }
        set
        {
            if (_SelectedMarble != value)
            {
                _SelectedMarble = value;
                _IsDirty = true;
            }
        }
    }

    public Skill.Framework.SafeBool Adv
    {
        get { return _Adv; }
        set
        {
            if (_Adv != value)
            {
                _Adv = value;
                _IsDirty = true;
            }
        }
    }

    public bool Comment
    {
        get { return _Comment; }
        set
        {
            if (_Comment != value)
            {
                _Comment = value;
                _IsDirty = true;
            }
        }
    }

    public Skill.Framework.SafeInt Cost
    {
        get { return _Cost; }
        set
        {
            if (_Cost != value)
            {
                _Cost = value;
                _IsDirty = true;
            }
        }
    }

    /// <summary>
    /// Clears this flag and each non-null marble and undo entry, and each MarbleState in turn
    /// clears its MarbleUndoState entries, so IsDirty reads false straight afterwards.
    /// </summary>
    public void SetAsClean()
    {
        _IsDirty = false;
        if (_Marbles != null)
            for (int i = 0; i < _Marbles.Length; i++)
                if (_Marbles[i] != null)
                    _Marbles[i].SetAsClean();
        if (_Undoes != null)
            for (int i = 0; i < _Undoes.Length; i++)
                if (_Undoes[i] != null)
                    _Undoes[i].SetAsClean();
    }

    /// <summary>
    /// Same shape as the factories passed to ReadSavable and ReadSavableArray for the nested types
    /// below.
    /// </summary>
    public static SaveGame CreateSaveGame() { return new SaveGame(); }

    #region Save/Load Methods
    /// <summary>
    /// Writes each field as a named child of e; this order is not needed for reading back, since
    /// the XML Load matches children by name.
    /// </summary>
    public void Save(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlSaveStream stream)
    {
        // SafeInt and SafeBool are written and read as plain values, so the file holds plain numbers
        // and booleans.
        Skill.Framework.IO.XmlElement x_Score = stream.Create("Score", (int)_Score);
        e.AppendChild(x_Score);

        Skill.Framework.IO.XmlElement x_Level = stream.Create("Level", (int)_Level);
        e.AppendChild(x_Level);

        Skill.Framework.IO.XmlElement x_Marbles = stream.Create<MarbleState>("Marbles", _Marbles);
        e.AppendChild(x_Marbles);

        Skill.Framework.IO.XmlElement x_Undoes = stream.Create<UndoState>("Undoes", _Undoes);
        e.AppendChild(x_Undoes);

        Skill.Framework.IO.XmlElement x_Bought = stream.Create("Bought", _Bought);
        e.AppendChild(x_Bought);

        Skill.Framework.IO.XmlElement x_SelectedGround = stream.Create("SelectedGround", _SelectedGround);
        e.AppendChild(x_SelectedGround);

        Skill.Framework.IO.XmlElement x_SelectedMarble = stream.Create("SelectedMarble", _SelectedMarble);
        e.AppendChild(x_SelectedMarble);

        Skill.Framework.IO.XmlElement x_Adv = stream.Create("Adv", (bool)_Adv);
        e.AppendChild(x_Adv);

        Skill.Framework.IO.XmlElement x_Comment = stream.Create("Comment", _Comment);
        e.AppendChild(x_Comment);

        Skill.Framework.IO.XmlElement x_Cost = stream.Create("Cost", (int)_Cost);
        e.AppendChild(x_Cost);
    }

    /// <summary>
    /// Binary data carries no names, so these ten writes are the layout: Score, Level, Marbles,
    /// Undoes, Bought, SelectedGround, SelectedMarble, Adv, Comment, Cost. The binary Load reads in
    /// exactly this order, so a field added or moved here must change there the same way, or every
    /// later value is read from the wrong position.
    /// </summary>
    public void Save(Skill.Framework.IO.BinarySaveStream stream)
    {
        stream.Write((int)_Score);
        stream.Write((int)_Level);
        stream.Write(_Marbles);
        stream.Write(_Undoes);
        stream.Write(_Bought);
        stream.Write(_SelectedGround);
        stream.Write(_SelectedMarble);
        stream.Write((bool)_Adv);
        stream.Write(_Comment);
        stream.Write((int)_Cost);
    }

    /// <summary>
    /// Fills fields by child element name. Unknown names are ignored, and a field whose element is
    /// absent keeps the value it had before the call, which is the default on a fresh instance.
    /// </summary>
    public void Load(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlLoadStream stream)
    {
        for (Skill.Framework.IO.XmlElement x = e.FirstChild; x != null; x = e.GetNextSibling(x))
        {
            switch (x.Name)
            {
                case "Score": _Score = stream.ReadInt(x); break;
                case "Level": _Level = stream.ReadInt(x); break;
                case "Marbles": _Marbles = stream.ReadSavableArray<MarbleState>(x, MarbleState.CreateMarbleState); break;
                case "Undoes": _Undoes = stream.ReadSavableArray<UndoState>(x, UndoState.CreateUndoState); break;
                case "Bought": _Bought = stream.ReadIntArray(x); break;
                case "SelectedGround": _SelectedGround = stream.ReadInt(x); break;
                case "SelectedMarble": _SelectedMarble = stream.ReadInt(x); break;
                case "Adv": _Adv = stream.ReadBoolean(x); break;
                case "Comment": _Comment = stream.ReadBoolean(x); break;
                case "Cost": _Cost = stream.ReadInt(x); break;
            }
        }
        // Fields are assigned directly, which sets no flag; SetAsClean also clears flags left by
        // edits made before the load, so the object reads as unchanged.
        SetAsClean();
    }

    public void Load(Skill.Framework.IO.BinaryLoadStream stream)
    {
        // Must mirror the binary Save order field for field.
        _Score = stream.ReadInt();
        _Level = stream.ReadInt();
        _Marbles = stream.ReadSavableArray<MarbleState>(MarbleState.CreateMarbleState);
        _Undoes = stream.ReadSavableArray<UndoState>(UndoState.CreateUndoState);
        _Bought = stream.ReadIntArray();
        _SelectedGround = stream.ReadInt();
        _SelectedMarble = stream.ReadInt();
        _Adv = stream.ReadBoolean();
        _Comment = stream.ReadBoolean();
        _Cost = stream.ReadInt();
        SetAsClean();
    }
    #endregion

    /// <summary>
    /// A value type: assignment and property reads make copies with their own dirty flags, so a
    /// change made on a copy is not seen by the original move.
    /// </summary>
    public struct Move : ISavable
    {
        private bool _IsDirty;
        private Cell _Start;
        private Cell _End;
        private Cell _Target;

        public bool IsDirty
        {
            get
            {
                if (_IsDirty)
                    return _IsDirty;
                if (_Start.IsDirty)
                    return true;
                if (_End.IsDirty)
                    return true;
                if (_Target.IsDirty)
                    return true;
                return _IsDirty;
            }
        }

        /// <summary>
        /// Returns a copy of the cell; to change a coordinate, edit a local Cell and assign it
        /// back, which also marks the move dirty.
        /// </summary>
        public Cell Start
        {
            get { return _Start; }
            // Unlike the other setters in this file, these three mark the move dirty on every
            // assignment, even when the new cell equals the old one.
            set { _Start = value; _IsDirty = true; }
        }

        public Cell End
        {
            get { return _End; }
            set { _End = value; _IsDirty = true; }
        }

        public Cell Target
        {
            get { return _Target; }
            set { _Target = value; _IsDirty = true; }
        }

        /// <summary>
        /// Calls SetAsClean on the fields themselves; going through the properties would clear only
        /// returned copies and leave these cells dirty.
        /// </summary>
        public void SetAsClean()
        {
            _IsDirty = false;
            _Start.SetAsClean();
            _End.SetAsClean();
            _Target.SetAsClean();
        }

        public static Move CreateMove() { return new Move(); }

        #region Save/Load Methods
        public void Save(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlSaveStream stream)
        {
            Skill.Framework.IO.XmlElement x_Start = stream.Create<Cell>("Start", _Start);
            e.AppendChild(x_Start);

            Skill.Framework.IO.XmlElement x_End = stream.Create<Cell>("End", _End);
            e.AppendChild(x_End);

            Skill.Framework.IO.XmlElement x_Target = stream.Create<Cell>("Target", _Target);
            e.AppendChild(x_Target);
        }

        public void Save(Skill.Framework.IO.BinarySaveStream stream)
        {
            // Start, End, Target is the binary layout that the binary Load below reads back in the
            // same order.
            stream.Write(_Start);
            stream.Write(_End);
            stream.Write(_Target);
        }

        public void Load(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlLoadStream stream)
        {
            for (Skill.Framework.IO.XmlElement x = e.FirstChild; x != null; x = e.GetNextSibling(x))
            {
                switch (x.Name)
                {
                    case "Start": _Start = stream.ReadSavable<Cell>(x, Cell.CreateCell); break;
                    case "End": _End = stream.ReadSavable<Cell>(x, Cell.CreateCell); break;
                    case "Target": _Target = stream.ReadSavable<Cell>(x, Cell.CreateCell); break;
                }
            }
            SetAsClean();
        }

        public void Load(Skill.Framework.IO.BinaryLoadStream stream)
        {
            _Start = stream.ReadSavable<Cell>(Cell.CreateCell);
            _End = stream.ReadSavable<Cell>(Cell.CreateCell);
            _Target = stream.ReadSavable<Cell>(Cell.CreateCell);
            SetAsClean();
        }
        #endregion
    }

    /// <summary>
    /// A coordinate pair with a change flag; as a struct it is copied on assignment, so the flag
    /// travels with each copy.
    /// </summary>
    public struct Cell : ISavable
    {
        private bool _IsDirty;
        private int _I;
        private int _J;

        public bool IsDirty { get { return _IsDirty; } }

        public int I { get { return _I; } set { if (_I != value) { _I = value; _IsDirty = true; } } }

        public int J { get { return _J; } set { if (_J != value) { _J = value; _IsDirty = true; } } }

        public void SetAsClean()
        {
            _IsDirty = false;
        }

        public static Cell CreateCell() { return new Cell(); }

        #region Save/Load Methods
        public void Save(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlSaveStream stream)
        {
            Skill.Framework.IO.XmlElement x_I = stream.Create("I", _I);
            e.AppendChild(x_I);

            Skill.Framework.IO.XmlElement x_J = stream.Create("J", _J);
            e.AppendChild(x_J);
        }

        public void Save(Skill.Framework.IO.BinarySaveStream stream)
        {
            stream.Write(_I);
            stream.Write(_J);
        }

        public void Load(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlLoadStream stream)
        {
            for (Skill.Framework.IO.XmlElement x = e.FirstChild; x != null; x = e.GetNextSibling(x))
            {
                switch (x.Name)
                {
                    case "I": _I = stream.ReadInt(x); break;
                    case "J": _J = stream.ReadInt(x); break;
                }
            }
            SetAsClean();
        }

        public void Load(Skill.Framework.IO.BinaryLoadStream stream)
        {
            _I = stream.ReadInt();
            _J = stream.ReadInt();
            SetAsClean();
        }
        #endregion
    }

    [Serializable]
    public class MarbleState : ISavable
    {
        private bool _IsDirty;
        private int _Id;
        private int _I;
        private int _J;
        private MarbleUndoState[] _Undoes;

        public bool IsDirty
        {
            get
            {
                if (_IsDirty)
                    return _IsDirty;
                // A change in any non-null undo entry makes the marble dirty, and SaveGame.IsDirty
                // then picks it up through its Marbles loop.
                if (_Undoes != null)
                    for (int i = 0; i < _Undoes.Length; i++)
                        if (_Undoes[i] != null && _Undoes[i].IsDirty)
                            return true;
                return _IsDirty;
            }
        }

        public int Id
        {
            get { return _Id; }
            set
            {
                if (_Id != value)
                {
                    _Id = value;
                    _IsDirty = true;
                }
            }
        }

        public int I
        {
            get { return _I; }
            set
            {
                if (_I != value)
                {
                    _I = value;
                    _IsDirty = true;
                }
            }
        }

        public int J
        {
            get { return _J; }
            set
            {
                if (_J != value)
                {
                    _J = value;
                    _IsDirty = true;
                }
            }
        }

        public MarbleUndoState[] Undoes
        {
            get { return _Undoes; }
            set
            {
                // Reference comparison, as in SaveGame.Marbles; edits to existing entries are
                // reported through their own flags instead.
                if (_Undoes != value)
                {
                    _Undoes = value;
                    _IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Also clears each undo entry, so the whole marble subtree reads clean.
        /// </summary>
        public void SetAsClean()
        {
            _IsDirty = false;
            if (_Undoes != null)
                for (int i = 0; i < _Undoes.Length; i++)
                    if (_Undoes[i] != null)
                        _Undoes[i].SetAsClean();
        }

        public static MarbleState CreateMarbleState() { return new MarbleState(); }

        #region Save/Load Methods
        public void Save(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlSaveStream stream)
        {
            Skill.Framework.IO.XmlElement x_Id = stream.Create("Id", _Id);
            e.AppendChild(x_Id);

            Skill.Framework.IO.XmlElement x_I = stream.Create("I", _I);
            e.AppendChild(x_I);

            Skill.Framework.IO.XmlElement x_J = stream.Create("J", _J);
            e.AppendChild(x_J);

            Skill.Framework.IO.XmlElement x_Undoes = stream.Create<MarbleUndoState>("Undoes", _Undoes);
            e.AppendChild(x_Undoes);
        }

        public void Save(Skill.Framework.IO.BinarySaveStream stream)
        {
            // Id, I, J, Undoes is the order the binary Load reads back.
            stream.Write(_Id);
            stream.Write(_I);
            stream.Write(_J);
            stream.Write(_Undoes);
        }

        public void Load(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlLoadStream stream)
        {
            for (Skill.Framework.IO.XmlElement x = e.FirstChild; x != null; x = e.GetNextSibling(x))
            {
                switch (x.Name)
                {
                    case "Id": _Id = stream.ReadInt(x); break;
                    case "I": _I = stream.ReadInt(x); break;
                    case "J": _J = stream.ReadInt(x); break;
                    case "Undoes": _Undoes = stream.ReadSavableArray<MarbleUndoState>(x, MarbleUndoState.CreateMarbleUndoState); break;
                }
            }
            SetAsClean();
        }

        public void Load(Skill.Framework.IO.BinaryLoadStream stream)
        {
            _Id = stream.ReadInt();
            _I = stream.ReadInt();
            _J = stream.ReadInt();
            _Undoes = stream.ReadSavableArray<MarbleUndoState>(MarbleUndoState.CreateMarbleUndoState);
            SetAsClean();
        }
        #endregion
    }

    [Serializable]
    public class MarbleUndoState : ISavable
    {
        private bool _IsDirty;
        private int _I;
        private int _J;
        private UnityEngine.Vector3 _Position;
        private UnityEngine.Quaternion _Rotation;

        public bool IsDirty { get { return _IsDirty; } }

        public int I
        {
            get { return _I; }
            set
            {
                if (_I != value)
                {
                    _I = value;
                    _IsDirty = true;
                }
            }
        }

        public int J
        {
            get { return _J; }
            set
            {
                if (_J != value)
                {
                    _J = value;
                    _IsDirty = true;
                }
            }
        }

        public UnityEngine.Vector3 Position
        {
            get { return _Position; }
            set
            {
                // Unity's Vector3 inequality is approximate, and so is Quaternion's below, so a
                // change smaller than their tolerance does not set the flag.
                if (_Position != value)
                {
                    _Position = value;
                    _IsDirty = true;
                }
            }
        }

        public UnityEngine.Quaternion Rotation
        {
            get { return _Rotation; }
            set
            {
                if (_Rotation != value)
                {
                    _Rotation = value;
                    _IsDirty = true;
                }
            }
        }

        public void SetAsClean()
        {
            _IsDirty = false;
        }

        public static MarbleUndoState CreateMarbleUndoState() { return new MarbleUndoState(); }

        #region Save/Load Methods
        public void Save(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlSaveStream stream)
        {
            Skill.Framework.IO.XmlElement x_I = stream.Create("I", _I);
            e.AppendChild(x_I);

            Skill.Framework.IO.XmlElement x_J = stream.Create("J", _J);
            e.AppendChild(x_J);

            Skill.Framework.IO.XmlElement x_Position = stream.Create("Position", _Position);
            e.AppendChild(x_Position);

            Skill.Framework.IO.XmlElement x_Rotation = stream.Create("Rotation", _Rotation);
            e.AppendChild(x_Rotation);
        }

        public void Save(Skill.Framework.IO.BinarySaveStream stream)
        {
            // The binary Load reads I, J, Position, Rotation in this same order.
            stream.Write(_I);
            stream.Write(_J);
            stream.Write(_Position);
            stream.Write(_Rotation);
        }

        public void Load(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlLoadStream stream)
        {
            for (Skill.Framework.IO.XmlElement x = e.FirstChild; x != null; x = e.GetNextSibling(x))
            {
                switch (x.Name)
                {
                    case "I": _I = stream.ReadInt(x); break;
                    case "J": _J = stream.ReadInt(x); break;
                    case "Position": _Position = stream.ReadVector3(x); break;
                    case "Rotation": _Rotation = stream.ReadQuaternion(x); break;
                }
            }
            SetAsClean();
        }

        public void Load(Skill.Framework.IO.BinaryLoadStream stream)
        {
            _I = stream.ReadInt();
            _J = stream.ReadInt();
            _Position = stream.ReadVector3();
            _Rotation = stream.ReadQuaternion();
            SetAsClean();
        }
        #endregion
    }

    /// <summary>
    /// One undo step holding an int array of marble ids; it has no nested savables, so IsDirty is
    /// just its own flag.
    /// </summary>
    [Serializable]
    public class UndoState : ISavable
    {
        private bool _IsDirty;
        private int[] _MarbleIds;

        public bool IsDirty { get { return _IsDirty; } }

        public int[] MarbleIds
        {
            get { return _MarbleIds; }
            set
            {
                // Reference comparison: writing into the existing array leaves the flag unchanged;
                // assign a new array to mark the step dirty.
                if (_MarbleIds != value)
                {
                    _MarbleIds = value;
                    _IsDirty = true;
                }
            }
        }

        public void SetAsClean()
        {
            _IsDirty = false;
        }

        public static UndoState CreateUndoState() { return new UndoState(); }

        #region Save/Load Methods
        public void Save(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlSaveStream stream)
        {
            Skill.Framework.IO.XmlElement x_MarbleIds = stream.Create("MarbleIds", _MarbleIds);
            e.AppendChild(x_MarbleIds);
        }

        public void Save(Skill.Framework.IO.BinarySaveStream stream)
        {
            stream.Write(_MarbleIds);
        }

        public void Load(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlLoadStream stream)
        {
            for (Skill.Framework.IO.XmlElement x = e.FirstChild; x != null; x = e.GetNextSibling(x))
            {
                switch (x.Name)
                {
                    // Any other element name is skipped; without a MarbleIds element the field
                    // keeps its previous value.
                    case "MarbleIds": _MarbleIds = stream.ReadIntArray(x); break;
                }
            }
            SetAsClean();
        }

        public void Load(Skill.Framework.IO.BinaryLoadStream stream)
        {
            _MarbleIds = stream.ReadIntArray();
            SetAsClean();
        }
        #endregion
    }
}
