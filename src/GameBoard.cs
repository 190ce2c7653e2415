/*
 * Runs the marble board: it builds the marbles from the saved game, picks a marble by touch, turns
 * a drag or a hint into a slide along one grid axis, and plays the moves over time. A slide pushes
 * the selected marble to the first marble in its path, that marble moves on to the next one, and
 * the last marble leaves the grid. MoveSelected queues timed MoveSchedule entries and starts
 * _MoveTW, Update plays them out, and when the timer ends Update either undoes a foul or checks
 * for a win. Each move stores the ids of the marbles it moved on _UndoStack, and SaveGame writes
 * that stack into SaveGameManager.SaveData. Scoring, hints, undos and the timed challenge all read
 * and change the same SaveData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Skill.Framework.IO;
using Skill.Framework.Managers;
using Skill.Framework.Audio;


/// <summary>
/// Kanalın fiziksel ve bilgisel kısmını yönetir. Mermerlerin hesaplarını yapar.
/// </summary>
public class GameBoard : Skill.Framework.DynamicBehaviour
{

    #region Fields

    /// <summary>
    /// Base score taken for each undo; Undo multiplies it by the selected marble's UndoFactor and
    /// floors the result.
    /// </summary>
    public const int UndoCost = 10;

    /// <summary>
    /// Base hint price per marble still inside the grid; GetMarbleCount also uses it as the upper
    /// limit for the marble count.
    /// </summary>
    public const int HintCost = 20;

    /// <summary>
    /// Points for each marble beyond the last one when a level is won, so a 5-marble level gives 40
    /// before factors.
    /// </summary>
    public const int MarbleScore = 10;

    /// <summary>
    /// Toplam kaç satır kullanılacağını belirtir.
    /// </summary>
    public int Dimension = 8;

    /// <summary>
    /// Mermerlerin hareket hızı
    /// </summary>
    public float Speed = 10f;

    /// <summary>
    /// Oyun alanının geometrik sınırları
    /// </summary>
    public Rect GroundArea = new Rect(-4, -4, 8, 8);

    /// <summary>
    /// Turned on or off in ReloadGround from the Adv flag of the selected ground's data.
    /// </summary>
    public GameObject Adv;

    /// <summary>
    /// Prefab spawned by ShowHitParticle each time a pushed marble is struck.
    /// </summary>
    public GameObject HitParticle;

    /// <summary>
    /// Seviye tamamlama ekranı
    /// </summary>
    public LevelCompletePage LevelComplete;

    /// <summary>
    /// Meydan okuma ekranı
    /// </summary>
    public ChallengePage Challenge;


    /// <summary>
    /// Read in NextLevel: the comment prompt only appears when this says a comment is available.
    /// </summary>
    public CommentChecker CommentChecker;

    /// <summary>
    /// Meydan okumada kullanılan zaman
    /// </summary>
    public TimerHud Timer;

    /// <summary>
    /// Seçili mermeyi gösterir
    /// </summary>
    public SelectedIndicator SelectedIndicator;


    /// <summary>
    /// Mermileri seçme hassasiyeti
    /// </summary>
    public float PickOffset = 2f;

    /// <summary>
    /// Played when a foul is undone, unless the third-foul help screen is shown.
    /// </summary>
    public AudioClip FoulSound;

    /// <summary>
    /// Played with the help screen after three fouls in a row below level 10.
    /// </summary>
    public AudioClip FoulSound2;

    /// <summary>
    /// Played on a win unless GlobalSettings.Mute is set.
    /// </summary>
    public AudioClip WinSound;

    /// <summary>
    /// Oyun Tahtasının alt sınırı
    /// </summary>
    Vector3 _Min;

    /// <summary>
    /// Oyun Tahtasının üst sınırı
    /// </summary>
    Vector3 _Max;

    /// <summary>
    /// Tahtadaki mermiler
    /// </summary>
    List<Marble> _Marbles;

    /// <summary>
    /// Birden fazla mermeyi hareket ettirebilmek için zaman içinde hareketlerin kaydedilmesi gerekir.
    /// </summary>
    List<MoveSchedule> _Moves;

    /// <summary>
    /// Son hamlede hareket eden mermilerin kimliklerini toplar.
    /// </summary>
    List<int> _HelperList;

    /// <summary>
    /// Yapılan Hamleleri geri almak için kullanılan liste.
    /// </summary>
    Stack<SaveGame.UndoState> _UndoStack;

    /// <summary>
    /// Art arda yapılan fauller
    /// </summary>
    int _FoulCount;


    /// <summary>
    /// Fiziksel kuralara kimin uymadığını tesbit eder.
    /// </summary>
    public FoulType Foul { get; private set; }

    /// <summary>
    /// Taşları seçip hareket ettirmeyi sağlar
    /// </summary>
    TouchState _Touch;

    /// <summary>
    /// Ana Kamera
    /// </summary>
    Camera _MainCamera;

    /// <summary>
    /// Sürükle bırak hamlelerini tesbit eder.
    /// </summary>
    DragGestureDetector _DragDetector;

    /// <summary>
    /// Sürüklemenin ilk kaydedildiği nokta
    /// </summary>
    Vector2 _DragStart;

    /// <summary>
    /// Sürüklemenin son kaydedildiği nokta
    /// </summary>
    Vector2 _DragEnd;

    /// <summary>
    /// Mermeleri hareket ettirir
    /// </summary>
    Skill.Framework.TimeWatch _MoveTW;

    /// <summary>
    /// Ekrandaki 3 boyutlu noktanın hesaplanması için kullanılır.
    /// </summary>
    Plane _GroundPlane;

    /// <summary>
    /// Ses kaynağı
    /// </summary>
    AudioSource _Audio;

    /// <summary>
    /// Sıradaki mermenin seçili olduğunu belirtir.
    /// </summary>
    bool _FirstBall;

    /// <summary>
    /// Meydan okumaya devam halinde mi?
    /// </summary>
    bool _Challenge;

    /// <summary>
    /// Meydan okuma zamanı sayacı
    /// </summary>
    float _ChallengeTime;

    /// <summary>
    /// Meydan okumanın ödülü
    /// </summary>
    Skill.Framework.SafeInt _ChallengeReward;

    /// <summary>
    /// Meydan okumanın bedeli
    /// </summary>
    Skill.Framework.SafeInt _ChallengeCost;

    /// <summary>
    /// Hatasız çözülen bulmacaları sayar.
    /// </summary>
    int _NoMistake;

    /// <summary>
    /// Bulmacaya başlarken tahtadaki mermi sayısı
    /// </summary>
    private int _PreBallCount;

    /// <summary>
    /// Oyunun oynanıp oynanamayacağını belirtir.
    /// </summary>
    bool _PlayMode;

    /// <summary>
    /// Kullanılmayan assetleri temizleme sayıcısı
    /// </summary>
    int _UnloadAssets;

    /// <summary>
    /// Yüzey modeli
    /// </summary>
    GameObject _Ground;

    /// <summary>
    /// Seçili mermiyi geri döndürür.
    /// </summary>
    Marble _SelectedMarble;


    #endregion





    /// <summary>
    /// Raised after a reload, after a move ends without a foul, after a challenge times out and
    /// after Undo(true).
    /// </summary>
    public event EventHandler Changed;



    /// <summary>
    /// Setting this also points SelectedIndicator at the marble, so the indicator always matches
    /// the selection.
    /// </summary>
    public Marble SelectedMarble
    {
        get
        {
            return this._SelectedMarble;
        }
        set
        {
            // A marble that still has a queued move cannot be picked; the value becomes null,
            // which clears the selection.
            if (value != null && this._Moves.Count > 0)
            {
                foreach (var item in this._Moves)
                {
                    if (item.Marble == value)
                    {
                        value = null;
                        break;
                    }
                }
            }
            this._SelectedMarble = value;
            this.SelectedIndicator.Target = this._SelectedMarble;

        }
    }

    /// <summary>
    /// Mermilerin hareket halinde olup olmadığını belirtir.
    /// </summary>
    public bool IsMoving
    {
        get
        {
            // True from the time MoveSelected starts the timer until Update calls End on it once
            // it is over.
            return this._MoveTW.IsEnabled;
        }
    }


    protected override void GetReferences()
    {
        base.GetReferences();
        // Camera.main is looked up once here; touch picking and drag projection both depend on it.
        _MainCamera = Camera.main;
        _Audio = this.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Tahtada değişiklik olduğunda olayı tetikler.
    /// </summary>
    private void OnChanged()
    {
        if (Changed!=null)
        {
            Changed(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Tahtanın içinde bulunan mermi sayısı
    /// </summary>
    /// <returns></returns>
    public int NumberOfMarblesInside()
    {
        int count = 0;
        foreach (var marble in this._Marbles)
        {
            if (this.IsInGrid(marble))
                count++;
        }
        return count;
    }

    /// <summary>
    /// Mermilerin konumunu taşı olarak döndürür.
    /// </summary>
    /// <param name="insideGrid">Tahtanın içinde olanlar mı?</param>
    /// <returns></returns>
    public SaveGame.Cell[] GetMarblesAsCell(bool insideGrid)
    {
        List<SaveGame.Cell> l = new List<SaveGame.Cell>();
        foreach (var marble in this._Marbles)
        {
            // When insideGrid is false every marble is returned, including those already pushed
            // off the board.
            if (insideGrid == false || IsInGrid(marble))
                l.Add(marble.AsCell);
        }
        return l.ToArray();
    }

    /// <summary>
    /// Plays one solver move for a price. The move is only made in play mode with no queued moves,
    /// and any hint resets the no-mistake streak.
    /// </summary>
    public void Hint(bool solved,SaveGame.Move move)
    {
        if (!_PlayMode)
            return;
        if (this._Moves.Count > 0)
            return;
        this._NoMistake = 0;
        if (solved)
        {
            // Example: 5 marbles inside with HintFactor 1.5 gives floor(20 * 5 * 1.5) = 150
            // points.
            int cost = Mathf.FloorToInt(GameBoard.HintCost * this.NumberOfMarblesInside() * ItemDatabase.Instance.GetSelectedGroundData().HintFactor);
            if (SaveGameManager.SaveData.Score >= cost)
            {
                SaveGameManager.SaveData.Score -= cost;
                // Set on the field, not the property, so the queued-move check and the indicator
                // update are skipped.
                _SelectedMarble = this.GetMarble(move.Start);
                Vector3 point1 = Vector3.zero;
                Vector3 point2 =  Vector3.zero;
                if (move.Start.I > move.Target.I)
                {
                    point2.z -= 10;
                }
                else if (move.Start.I < move.Target.I)
                {
                    point2.z += 10;
                }
                else if (move.Start.J > move.Target.J)
                {
                    point2.x -= 10;
                }
                else if (move.Start.J < move.Target.J)
                {
                    point2.x += 10;
                }
                this.MoveSelected(point1, point2);
            }
            else
                Menu.ShowNoScore();
            // Saved whether or not the hint was bought.
            SaveGameManager.SaveGame();
        }
        else
            Menu.ShowNoHint();
    }

    #region Unity Events

    protected override void Awake()
    {
        base.Awake();
        // Board bounds centred on the origin; with Dimension 8 they run from -4 to 4 on x and z.
        _Min = new Vector3(Dimension * -0.5f, 0, Dimension * -0.5f);
        _Max = new Vector3(Dimension * 0.5f, 0, Dimension * 0.5f);
        _Marbles = new List<Marble>();
        _HelperList = new List<int>();
        _UndoStack = new Stack<SaveGame.UndoState>();
        _Moves = new List<MoveSchedule>();
        _GroundPlane = new Plane(Vector3.up, Vector3.zero);

        var save = SaveGameManager.SaveData;
        // A new puzzle is generated when there is no level yet or the save holds no marbles, so
        // Start always has marbles to load.
        if (save.Level == 0 || save.Marbles == null || save.Marbles.Length == 0)
        {
            if (save.Level == 0)
            {
                save.Level = 1;
            }
            var gen = new PuzzleGenerator();
            // The marble count comes from the level, so level 1 gets 2 marbles.
            gen.Generate(this.Dimension, GetMarbleCount(save.Level));
            gen.Save(save);
            SaveGameManager.SaveGame();
        }
        this._PlayMode = true;
    }

    /// <summary>
    /// Seviye başına mermi adedini hesaplar
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    private int GetMarbleCount(int level)
    {
        // Each pass raises the level limit by cnt*cnt+3*cnt. Level 1 returns 2; levels 2 to 11
        // return 3 (box becomes 12); levels 12 to 29 return 4 (box becomes 30).
        int cnt = 2;
        int box = 2;
        while (level >= box)
        {
            box += cnt * cnt + 3 * cnt;
            cnt++;
        }
        // The result never goes above 20.
        return Mathf.Min(cnt, HintCost);
    }

    protected override void Start()
    {
        base.Start();
        this._DragDetector = new DragGestureDetector() { Priority = 5, LockTouches = false, FingerCount = 1 };
        // The minimum drag grows with screen size, e.g. 1920+1080 pixels gives 60 pixels.
        this._DragDetector.MinimumDrag = (Screen.width + Screen.height) * 0.02f;
        InputManager.Add(this._DragDetector);
        this._DragDetector.DragStart += new GestureEventHandler(_DragDetector_DragStart);
        this._DragDetector.DragEnd += new GestureEventHandler(_DragDetector_DragEnd);

        // Game first, then ground; the marble count is read only after the reload so _PreBallCount
        // matches the saved puzzle.
        this.ReloadGame();
        this.ReloadGround();
        this._PreBallCount = SaveGameManager.SaveData.Marbles.Length;

        this.SelectedMarble = null;

        if (SaveGameManager.SaveData.Level == 1)
        {
            // Uses the first two marbles in the list, so a level 1 save must hold at least two.
            MoveTutorial.Instance.Show(this._Marbles[0].transform.position,this._Marbles[1].transform.position);
        }

    }

    /// <summary>
    /// Kullanıcı sürükleme işlemini bıraktığında
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    void _DragDetector_DragEnd(object sender, GestureEventArgs args)
    {
        this._DragEnd = args.Positions[0];
        // A marble must already be chosen by touch, and a drag shorter than MinimumDrag is
        // ignored.
        if (this._SelectedMarble != null)
            if (Vector2.Distance(this._DragEnd, this._DragStart) >= this._DragDetector.MinimumDrag)
                this.MoveSelected();
    }

    /// <summary>
    /// Sürükleme işlemini başlattığında
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    void _DragDetector_DragStart(object sender, GestureEventArgs args)
    {
        this._DragStart = args.Positions[0];
    }


    /// <summary>
    /// Verilen noktanın tahta üzerinde olup olmadığını belirtir.
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public bool IsOnBoard(Vector3 position)
    {
        // Uses the grid bounds from Awake, while IsOnGround uses GroundArea, whose Rect y range is
        // treated as z.
        return position.x >= this._Min.x && position.x <= this._Max.x && position.z >= this._Min.z && position.z <= this._Max.z;
    }

    /// <summary>
    /// Verilen noktanın zemin üzerinde olup olmadığını belirtir
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public bool IsOnGround(Vector3 position)
    {
        return position.x >= GroundArea.xMin && position.x <= GroundArea.xMax && position.z >= GroundArea.yMin && position.z <= GroundArea.yMax;
    }

    #endregion


    /// <summary>
    /// Tahtada bulunan bütün mermileri silmek için kullanılır.
    /// </summary>
    private void DestroyMarbles()
    {
        for (int i = 0; i < this._Marbles.Count; i++)
            if (_Marbles[i] != null)
            {
                if (_Marbles[i].IsDestroyed)
                    continue;
                // The marble is detached before Destroy; marbles already flagged as destroyed are
                // skipped, and the list is cleared either way.
                _Marbles[i].transform.parent = null;
                UnityEngine.Object.Destroy(this._Marbles[i].gameObject);
            }
        this._Marbles.Clear();
    }

    /// <summary>
    /// Verilen hücre bilgisindeki mermiyi döndürür.
    /// </summary>
    /// <param name="c"></param>
    /// <returns></returns>
    private Marble GetMarble(SaveGame.Cell c)
    {
        return this.GetMarble(c.I, c.J);
    }

    /// <summary>
    /// Verilen hücre bilgisindeki mermiyi döndürür.
    /// </summary>
    /// <param name="i"></param>
    /// <param name="j"></param>
    /// <returns></returns>
    private Marble GetMarble(int i, int j)
    {
        foreach (var marble in this._Marbles)
        {
            // Linear search that returns the first match; marbles pushed off the board keep
            // outside indices, so lookups inside the grid never find them.
            if (marble.I == i && marble.J == j)
                return marble;
        }
        return null;
    }

    /// <summary>
    /// Verilen mermi bilgisindeki id sine sahip mermiyi döndürür.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private Marble GetMarble(int id)
    {
        foreach (var marble in this._Marbles)
        {
            if (marble.Id == id)
                return marble;
        }
        return null;
    }

    /// <summary>
    /// Verilen mermi bilgisindeki mermi tahtanın içinde mi?
    /// </summary>
    /// <param name="marble"></param>
    /// <returns></returns>
    public bool IsInGrid(Marble marble)
    {
        return IsInGrid(marble.I, marble.J);
    }

    /// <summary>
    /// Verilen hücre bilgisindeki oda tahtanın içinde mi?
    /// </summary>
    /// <param name="i"></param>
    /// <param name="j"></param>
    /// <returns></returns>
    private bool IsInGrid(int i, int j)
    {
        // Valid indices are 0 to Dimension-1 on both axes; anything else counts as off the board.
        return i >= 0 && i < this.Dimension && j >= 0 && j < this.Dimension;
    }

    /// <summary>
    /// Zemini yükler
    /// </summary>
    public void ReloadGround()
    {
        if (_Ground != null)
        {
            UnityEngine.Object.Destroy(_Ground);
        }
        _Ground = null;
        _Ground = GameObject.Instantiate(ItemDatabase.Instance.GetSelectedGroundObject());
        _Ground.transform.position = Vector3.zero;
        _Ground.transform.rotation = Quaternion.identity;
        // Starts the countdown Update uses to call Resources.UnloadUnusedAssets a couple of frames
        // later.
        this._UnloadAssets = 2;

        this.Adv.SetActive(ItemDatabase.Instance.GetSelectedGroundData().Adv);

    }

    /// <summary>
    /// Kayıtlı oyunuyu tekrar yükler
    /// </summary>
    public void ReloadGame()
    {
        var save = SaveGameManager.SaveData;
        this.DestroyMarbles();
        foreach (var marbleState in save.Marbles)
        {
            var marble = this.CreateMarble(marbleState.I, marbleState.J, marbleState.Id);
            // Pushed-out marbles are still created, only hidden, so an undo can bring them back.
            if (!this.IsInGrid(marble))
            {
                marble.Invisible();
            }
            // Each marble gets its own saved undo history, while the board stack below stores
            // which marbles moved in each step.
            marble.LoadUndo(marbleState.Undoes);
        }
        // The saved array is stored oldest first, so pushing in order puts the latest move back on
        // top.
        this._UndoStack.Clear();
        if (save.Undoes != null)
        {
            foreach (var undo in save.Undoes)
            {
                this._UndoStack.Push(undo);
            }
        }
        this._UnloadAssets = 2;

        // Level 2 shows the rotation tutorial plus a solver move hint, and level 3 shows only the
        // move hint.
        if (save.Level == 2)
        {
            RotationTutorial.Instance.Show();
            this.ShowMoveTutorial();
        }
        else if (save.Level == 3)
        {
            this.ShowMoveTutorial();
        }

        this.OnChanged();
    }

    /// <summary>
    /// Yeni bir mermi oluşturur.
    /// </summary>
    /// <param name="i"></param>
    /// <param name="j"></param>
    private Marble  CreateMarble(int i, int j, int id)
    {
        var marble = GameObject.Instantiate(ItemDatabase.Instance.GetSelectedMarbleObject()).GetComponent<Marble>();
        marble.Board = this;
        marble.Id = id;
        marble.Replace(GetPosition(i, j), i, j);
        this._Marbles.Add(marble);

        return marble;
    }

    /// <summary>
    /// Sistem mevcut durumu kayıt eder.
    /// </summary>
    public void SaveGame()
    {
        var save = SaveGameManager.SaveData;
        // The whole marble list is written, including marbles off the board, so ReloadGame can
        // rebuild and hide them.
        save.Marbles = new SaveGame.MarbleState[this._Marbles.Count];
        for (int i = 0; i < this._Marbles.Count; i++)
        {
            Marble marble = this._Marbles[i];
            save.Marbles[i] = new SaveGame.MarbleState { Id = marble.Id, I = marble.I, J = marble.J, Undoes = marble.GetUndoList() };
        }

        var undoes = this._UndoStack.ToArray();

        // Stack.ToArray lists the newest entry first; reversing stores the oldest first, the order
        // ReloadGame pushes back.
        if (undoes.Length > 1)
            Array.Reverse(undoes);
        save.Undoes = undoes;

        SaveGameManager.SaveGame();
    }

    /// <summary>
    /// Kazanılmış mı?
    /// </summary>
    /// <returns></returns>
    private bool IsWin()
    {
        int count = 0;
        foreach (var marble in this._Marbles)
        {
            if (this.IsInGrid(marble))
                count++;
        }
        // The level is won when exactly one marble is left inside the grid.
        return count == 1;
    }

    /// <summary>
    /// İndise göre pozisyonu döndürür.
    /// </summary>
    /// <param name="i"></param>
    /// <param name="j"></param>
    /// <returns></returns>
    private Vector3 GetPosition(int i, int j)
    {
        // Column j sets x and row i sets z at cell centres: with Dimension 8, cell (0,0) is at
        // (-3.5, 0, -3.5) and (7,7) at (3.5, 0, 3.5).
        return new Vector3(this._Min.x + j + 0.5f, 0, this._Min.z + i + 0.5f);
    }

    protected override void Update()
    {
        if (Skill.Framework.Global.IsGamePaused)
            return;
        // The countdown goes 2, 1, 0, -1, so the unload runs once on the third unpaused frame and
        // then stops.
        if (this._UnloadAssets > -1)
        {
            if (this._UnloadAssets == 0)
                Resources.UnloadUnusedAssets();
            this._UnloadAssets--;
        }

        if (this._MoveTW.IsEnabled)
        {
            if (this._MoveTW.IsOver)
            {
                // The timer runs 0.1 s longer than the moves, so each queued move has been sent
                // before this point.
                this._MoveTW.End();

                if (this.Foul != FoulType.None)
                {
                    Menu.ShowFoul(this.Foul);
                    this._FoulCount++;

                    // A foul is undone right away without the full board save; Undo still takes
                    // the undo cost.
                    this.Undo(false);
                    // The help screen replaces the normal foul sound on every third foul in a row,
                    // but only below level 10.
                    if (this._FoulCount >= 3 && SaveGameManager.SaveData.Level<10)
                    {
                        Menu.ShowHelp();
                        Skill.Framework.Global.Instance.PlayOneShot(this._Audio, this.FoulSound2, SoundCategory.FX);
                        this._FoulCount = 0;
                    }
                    else
                        Skill.Framework.Global.Instance.PlayOneShot(this._Audio, this.FoulSound, SoundCategory.FX);
                }
                else
                {
                    int l = SaveGameManager.SaveData.Level;

                    // Levels 2 and 3 hide the move tutorial after a valid move.
                    if (l < 4 && l > 1)
                    {
                        MoveTutorial.Instance.Stop();
                    }

                    this._FoulCount = 0;
                    this.OnChanged();

                    // A win ends any running challenge, stops play and moves to the next level;
                    // otherwise the board is saved after each valid move.
                    if (this.IsWin())
                    {
                        if (this._Challenge)
                        {
                            this._Challenge = false;
                            Timer.End();
                        }
                        this._PlayMode = false;
                        // LevelUp saves the next puzzle before the completion page appears.
                        this.LevelUp();
                        if (!GlobalSettings.MyInstance.Mute)
                            Skill.Framework.Global.Instance.PlayOneShot(this._Audio, this.WinSound, SoundCategory.FX);

                        if (l < 4)
                        {
                            MoveTutorial.Instance.Stop();
                            RotationTutorial.Instance.Hide();
                        }

                    }
                    else
                    {
                        this.SaveGame();
                    }
                }


            }
            else if (this._Moves.Count > 0)
            {
                // The index only advances when a move is not yet due, because RemoveAt moves the
                // next entry into slot i.
                for (int i = 0; i < this._Moves.Count; )
                {
                    var m = this._Moves[i];
                    if (Time.time >= m.StartTime)
                    {
                        this._Moves.RemoveAt(i);
                        m.Marble.GoTo(m.Destination, m.DeltaTime, m.I, m.J);
                        // The first move sent is the dragged marble itself; every later marble is
                        // struck and gets a hit particle.
                        if (!this._FirstBall)
                        {
                            m.Marble.Hit();
                            ShowHitParticle(m.Marble.transform.position, m.Destination);
                        }
                        this._FirstBall = false;
                    }
                    else
                        i++;
                }
            }

        }
        else if (this._PlayMode && Menu.IsHide)
        {
            if (this._Touch == null)
            {
                // Only new free touches are tested, and the first one within PickOffset of a
                // marble becomes the selection touch.
                foreach (TouchState t in InputManager.Instance.GetFreeTouches(TouchPhase.Began))
                {
                    var ray = this._MainCamera.ScreenPointToRay(t.Position);
                    float minDistance = float.MaxValue;
                    Marble minMarble = null;
                    foreach (var m in this._Marbles)
                    {
                        if (this.IsInGrid(m))
                        {
                            // Distance from the touch ray to each marble's position, so the pick
                            // works at any camera angle.
                            var d = Skill.Framework.MathHelper.DistanceToLine(ray, m.transform.position);
                            if (d < minDistance)
                            {
                                minDistance = d;
                                minMarble = m;
                            }
                        }
                    }

                    if (minDistance <= this.PickOffset)
                    {
                        this._Touch = t;
                        this.SelectedMarble = minMarble;
                        break;
                    }

                }
            }
            else if (this._Touch.Phase == TouchPhase.Ended || this._Touch.Phase == TouchPhase.Canceled)
            {
                // Lifting or cancelling the touch clears the selection; a drag that ends first has
                // already moved the marble.
                this._Touch = null;
                this.SelectedMarble = null;
            }
        }

        base.Update();
    }

    private void ShowHitParticle(Vector3 start, Vector3 end)
    {
        // The particle sits half a unit from the struck marble toward where the pusher came from,
        // slightly lowered, and faces away from the destination.
        var dir = (start - end).normalized;
        var point = start + dir * 0.5f;
        point.y -= 0.1f;
        Cache.Spawn(this.HitParticle, point, Quaternion.LookRotation(dir));
    }

    /// <summary>
    /// Meydan okumada mı?
    /// </summary>
    public bool IsInChallenge
    {
        get
        {
            return this._Challenge;
        }
    }


    /// <summary>
    /// Seviye atlar
    /// </summary>
    private void LevelUp()
    {
        var save = SaveGameManager.SaveData;
        if (save.Level == 0)
        {
            save.Level = 1;

        }
        save.Level++;
        // Example: 5 marbles gives rew = 40.
        int rew = GameBoard.MarbleScore * (this._Marbles.Count - 1);
        // Bonus is the scaled reward plus the ground bonus and challenge reward, minus rew. With
        // rew 40, ScoreFactor 1.5, ScoreAdd 5 and no challenge: 60 + 5 + 0 - 40 = 25, so the score
        // rises by 65.
        int bonus = Mathf.FloorToInt(rew * ItemDatabase.Instance.GetSelectedMarbleData().ScoreFactor) + ItemDatabase.Instance.GetSelectedGroundData().ScoreAdd + this._ChallengeReward - rew;
        save.Cost = 0;
        this._ChallengeReward = 0;
        save.Score += rew + bonus;
        var gen = new PuzzleGenerator();
        gen.Generate(this.Dimension, GetMarbleCount(save.Level));
        gen.Save(save);
        SaveGameManager.SaveGame();
        // The page gets the level just finished, because Level was already raised.
        this.LevelComplete.Show(save.Level - 1, rew, bonus);
    }

    /// <summary>
    /// Bir sonraki seviyeye geçer
    /// </summary>
    public void NextLevel()
    {
        // A challenge is offered after more than four NextLevel calls without a hint, if the
        // puzzle has more than four marbles and no marble was added.
        if (this._NoMistake > 4 && SaveGameManager.SaveData.Marbles.Length > 4 && this._PreBallCount == SaveGameManager.SaveData.Marbles.Length)
        {
            this.CreateChallenge();
            // -1 becomes 0 after the increment below, so the streak starts again.
            this._NoMistake = -1;
            _PlayMode = false;
        }
        else
        {
            if (!SaveGameManager.SaveData.Comment && this.CommentChecker.IsCommentAvailable && SaveGameManager.SaveData.Level % 10 == 0)
            {
                Menu.GetComment();
            }
            // More marbles than the last puzzle means this level added a marble.
            if (this._PreBallCount < SaveGameManager.SaveData.Marbles.Length)
            {
                Menu.ShowNewBall();
            }
            this.ReloadGame();
            this._PlayMode = true;
        }
        this._NoMistake++;
        this._PreBallCount = SaveGameManager.SaveData.Marbles.Length;
    }

    /// <summary>
    /// Hatasız bulmaca çözüldüğünde meydan okuma ekranını gösterir.
    /// </summary>
    private void CreateChallenge()
    {
        this._Challenge = true;
        var c = SaveGameManager.SaveData.Marbles.Length;
        // Example: 5 marbles gives 20 seconds, a cost of 100 and a reward of 400.
        this._ChallengeTime = c * (c - 1);
        this._ChallengeCost = c * 2 * GameBoard.MarbleScore;
        this._ChallengeReward = this._ChallengeCost * 4;
        this.Challenge.Show(this._ChallengeTime, this._ChallengeReward.Value, this._ChallengeCost.Value);
    }

    /// <summary>
    /// Meydan okumayı kabul eder.
    /// </summary>
    public void AcceptChallenge()
    {
        this._Challenge = true;
        // The timer starts on acceptance; play stops until the player accepts or rejects.
        this.Timer.Begin(this._ChallengeTime);
        SaveGameManager.SaveData.Cost = this._ChallengeCost;
        SaveGameManager.SaveGame();
        this.ReloadGame();
        this._PlayMode = true;
    }

    /// <summary>
    /// Meydan okumayı reddeder
    /// </summary>
    public void RejectChallenge()
    {
        this._Challenge = false;
        this._ChallengeTime = 0;
        this._ChallengeReward = 0;
        this._ChallengeCost = 0;
        SaveGameManager.SaveData.Cost = 0;
        this._PlayMode = true;
        this.ReloadGame();
    }

    /// <summary>
    /// Meydan okuma zamanı bittiğinde
    /// </summary>
    public void ChallengeTimeEnded()
    {
        if (this._Challenge)
        {
            this._Challenge = false;
            // The cost is taken only on timeout, and the score cannot drop below zero.
            SaveGameManager.SaveData.Score = Mathf.Max(0, SaveGameManager.SaveData.Score - this._ChallengeCost);
            SaveGameManager.SaveData.Cost = 0;
            SaveGameManager.SaveGame();
            this._ChallengeTime = 0;
            this._ChallengeReward = 0;
            this._ChallengeCost = 0;
            Menu.ShowYouLose();


            this.OnChanged();
        }
    }

    /// <summary>
    /// Seçili mermiyi hareket ettirir.
    /// </summary>
    private void MoveSelected()
    {
        if (this.SelectedMarble != null && this._PlayMode)
            if (this.IsInGrid(this.SelectedMarble))
            {

                // Both screen points are projected onto the y = 0 plane, so the drag is measured
                // in board units.
                Ray r1 = this._MainCamera.ScreenPointToRay(this._DragStart);
                Ray r2 = this._MainCamera.ScreenPointToRay(this._DragEnd);
                float d1, d2;
                this._GroundPlane.Raycast(r1, out d1);
                this._GroundPlane.Raycast(r2, out d2);
                var p1 = r1.GetPoint(d1);
                var p2 = r2.GetPoint(d2);
                this.MoveSelected(p1, p2);
            }

    }

    private void MoveSelected(Vector3 p1, Vector3 p2)
    {
        if (this.SelectedMarble != null && this._PlayMode)
        {

            this._FirstBall = true;
            this._HelperList.Clear();
            float dx = Mathf.Abs(p1.x - p2.x);
            float dz = Mathf.Abs(p1.z - p2.z);
            // The larger axis of the drag wins; a tie goes to z.
            if (dx > dz)
            {
                if (p2.x < p1.x)
                    this.MoveSelected(-1, 0);
                else
                    this.MoveSelected(1, 0);
            }
            else
            {
                if (p2.z < p1.z)
                    this.MoveSelected(0, -1);
                else
                    this.MoveSelected(0, 1);
            }
            // Records the ids of every marble the move queued, in push order, as one undo step.
            this._UndoStack.Push(new SaveGame.UndoState { MarbleIds = this._HelperList.ToArray() });
            this.SelectedMarble = null;
        }
    }

    /// <summary>
    /// Seçili mermiyi belirtilen yöne hareket ettirir.
    /// </summary>
    /// <param name="dirX"></param>
    /// <param name="dirZ"></param>
    private void MoveSelected(int dirX, int dirZ)
    {
        if (this._SelectedMarble != null)
        {
            int i = this._SelectedMarble.I;
            int j = this._SelectedMarble.J;
            // A marble right next to the selected one in the drag direction is a TooClose foul;
            // the move still runs and Update undoes it.
            if (this.GetMarble(i + dirZ, j + dirX) != null)
            {
                this.Foul = FoulType.TooClose;
            }

            Marble prev = this._SelectedMarble;
            float startTime = Time.time;
            float dt = 0;
            int marbleCount = 0;
            while (true)
            {
                // dirZ changes the row and dirX the column, matching GetPosition's mapping.
                i += dirZ;
                j += dirX;
                if (this.IsInGrid(i, j))
                {
                    var marble = this.GetMarble(i, j);
                    if (marble != null)
                    {
                        marbleCount++;
                        // The pusher stops in the cell just before the marble it hits, and that
                        // marble then becomes the pusher.
                        var sc = this.Schedule(prev, i - dirZ, j - dirX, startTime);
                        // Each later move starts when the previous one ends, so the marbles move
                        // one after another.
                        startTime += sc.DeltaTime;
                        dt += sc.DeltaTime;
                        prev = marble;
                    }
                }
                else
                {
                    // The last pusher moves to the first cell outside the grid, which takes it off
                    // the board.
                    var sc = this.Schedule(prev, i, j, startTime);
                    dt += sc.DeltaTime;
                    break;
                }

            }


            // Example at Speed 10: a marble three cells from another, which is three cells from
            // the edge, gives dt = 0.3 + 0.3 and a timer of 0.7 s.
            this._MoveTW.Begin(dt + 0.1f, false);

            // A slide that hits no marble and leaves the board is a GoOutSide foul, unless
            // TooClose was already set.
            if (marbleCount == 0 && this.Foul == FoulType.None)
                this.Foul = FoulType.GoOutSide;
        }
    }

    /// <summary>
    /// Hareketi kaydeder
    /// </summary>
    /// <param name="marble"></param>
    /// <param name="i"></param>
    /// <param name="j"></param>
    /// <param name="startTime"></param>
    private MoveSchedule Schedule(Marble marble, int i, int j, float startTime)
    {
        this._HelperList.Add(marble.Id);
        MoveSchedule m = new MoveSchedule();
        m.Marble = marble;
        m.StartTime = startTime;
        m.Destination = this.GetPosition(i, j);
        // Time is the longer axis distance divided by Speed: 3 cells at Speed 10 takes 0.3 s, and
        // a push into the next cell over takes 0.
        m.DeltaTime = Mathf.Max(Mathf.Abs(i - marble.I), Mathf.Abs(j - marble.J)) / this.Speed;
        m.I = i;
        m.J = j;

        this._Moves.Add(m);

        return m;
    }

    /// <summary>
    /// Geri alınabilir mi
    /// </summary>
    public bool HasUndo
    {
        get
        {
            return this._UndoStack.Count > 0;
        }
    }

    /// <summary>
    /// Son hamleyi geri alır
    /// </summary>
    public void Undo(bool save)
    {
        if (!this._PlayMode)
            return;
        if (this._Moves.Count > 0)
            return;
        if (HasUndo)
        {
            // This clears the foul that led to the undo, so the next move starts with no foul.
            this.Foul = FoulType.None;
            if (this._UndoStack.Count > 0)
            {
                var state = this._UndoStack.Pop();
                foreach (var marbleId in state.MarbleIds)
                {
                    var marble = this.GetMarble(marbleId);
                    marble.Undo();
                }
            }
            // Example: UndoFactor 1.5 costs floor(10 * 1.5) = 15, taken even for a foul undo, with
            // the score kept at zero or more.
            int cost = Mathf.FloorToInt(GameBoard.UndoCost * ItemDatabase.Instance.GetSelectedMarbleData().UndoFactor);
            SaveGameManager.SaveData.Score = Mathf.Max(0, SaveGameManager.SaveData.Score - cost);
            // A player undo saves the whole board and raises Changed; the foul path only writes
            // SaveData as it is.
            if (save)
            {
                this.SaveGame();

                this.OnChanged();
            }
            else
                SaveGameManager.SaveGame();
        }
    }



    private void ShowMoveTutorial()
    {
        // Asks the solver for the first move of the inside-grid layout and shows it only when both
        // cells hold a marble.
        PuzzleSolver ps = new PuzzleSolver(Dimension, this.GetMarblesAsCell(true));
        if (ps.IsSolved)
        {
            var move = ps.NextMove;
            var m1 = this.GetMarble(move.Start);
            var m2 = GetMarble(move.Target);
            if (m1 != null && m2 != null)
                MoveTutorial.Instance.Show(m1.transform.position, m2.transform.position);
        }

    }

    /// <summary>
    /// Hareket kaydı ve harekti
    /// </summary>
    private class MoveSchedule
    {
        /// <summary>
        /// Time at which Update sends the marble to Destination and cell I, J over DeltaTime
        /// seconds.
        /// </summary>
        public float StartTime;
        public Marble Marble;
        public Vector3 Destination;
        public float DeltaTime;
        public int I, J;
    }
}
