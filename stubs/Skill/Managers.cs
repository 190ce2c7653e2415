// Small working replacement for the maker's framework (Skill.Framework.Managers): written from its callers in this repository.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Skill.Framework.Managers
{
    /// <summary>
    /// One finger on the screen, followed from the frame it touches down until the frame after it
    /// lifts (its last phase is then Ended or Canceled).
    /// </summary>
    public class TouchState
    {
        public int FingerId { get; internal set; }
        public Vector2 Position { get; internal set; }
        public TouchPhase Phase { get; internal set; }

        /// <summary>Where the finger touched down.</summary>
        public Vector2 StartPosition { get; internal set; }

        public bool IsOver { get { return Phase == TouchPhase.Ended || Phase == TouchPhase.Canceled; } }
    }

    public class GestureEventArgs : EventArgs
    {
        public Vector2[] Positions { get; private set; }

        public GestureEventArgs(Vector2[] positions)
        {
            Positions = positions;
        }
    }

    public delegate void GestureEventHandler(object sender, GestureEventArgs args);

    /// <summary>
    /// Watches the touches each frame. Detectors of higher Priority see them first. LockTouches is
    /// kept but not acted on: no detector here keeps its touches to itself.
    /// </summary>
    public abstract class GestureDetector
    {
        public int Priority;
        public bool LockTouches;
        public int FingerCount = 1;

        internal abstract void Detect(List<TouchState> touches);
    }

    /// <summary>
    /// A drag of FingerCount fingers: DragStart once a finger has moved MinimumDrag pixels (with
    /// the start positions), DragEnd when a finger lifts after that (with the end positions).
    /// </summary>
    public class DragGestureDetector : GestureDetector
    {
        public float MinimumDrag = 10;

        public event GestureEventHandler DragStart;
        public event GestureEventHandler DragEnd;

        private readonly List<TouchState> _Touches = new List<TouchState>();
        private bool _Dragging;

        internal override void Detect(List<TouchState> touches)
        {
            foreach (TouchState t in touches)
            {
                if (_Touches.Count >= FingerCount)
                    break;
                if (t.Phase == TouchPhase.Began && !_Touches.Contains(t))
                    _Touches.Add(t);
            }
            if (_Touches.Count < FingerCount)
            {
                if (_Touches.Exists(t => t.IsOver))
                    Release();
                return;
            }

            if (!_Dragging)
            {
                foreach (TouchState t in _Touches)
                {
                    if (Vector2.Distance(t.Position, t.StartPosition) >= MinimumDrag)
                    {
                        _Dragging = true;
                        if (DragStart != null)
                            DragStart(this, new GestureEventArgs(_Touches.ConvertAll(s => s.StartPosition).ToArray()));
                        break;
                    }
                }
            }

            if (_Touches.Exists(t => t.IsOver))
            {
                if (_Dragging && DragEnd != null)
                    DragEnd(this, new GestureEventArgs(_Touches.ConvertAll(s => s.Position).ToArray()));
                Release();
            }
        }

        private void Release()
        {
            _Touches.Clear();
            _Dragging = false;
        }
    }

    /// <summary>
    /// Turns the engine's touches into TouchStates each frame and feeds the gesture detectors. The
    /// scene creates it first, so it runs before the game's scripts.
    /// </summary>
    public class InputManager : MonoBehaviour
    {
        public static InputManager Instance { get; private set; }

        private readonly List<GestureDetector> _Detectors = new List<GestureDetector>();
        private readonly List<TouchState> _Touches = new List<TouchState>();

        public static void Add(GestureDetector detector)
        {
            if (Instance == null || detector == null || Instance._Detectors.Contains(detector))
                return;
            // Higher priority first; equal priorities in the order added.
            int index = Instance._Detectors.FindIndex(d => d.Priority < detector.Priority);
            Instance._Detectors.Insert(index < 0 ? Instance._Detectors.Count : index, detector);
        }

        /// <summary>The touches in that phase (no detector keeps any to itself).</summary>
        public TouchState[] GetFreeTouches(TouchPhase phase)
        {
            return _Touches.FindAll(t => t.Phase == phase).ToArray();
        }

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (ReferenceEquals(Instance, this))
                Instance = null;
        }

        void Update()
        {
            // Touches that lifted last frame are gone now; the others are still held.
            _Touches.RemoveAll(t => t.IsOver);
            foreach (TouchState t in _Touches)
                t.Phase = TouchPhase.Stationary;

            foreach (Touch touch in Input.touches)
            {
                TouchState state = _Touches.Find(t => t.FingerId == touch.fingerId);
                if (state == null || touch.phase == TouchPhase.Began)
                {
                    if (state != null)
                    {
                        state.Phase = TouchPhase.Canceled;
                        _Touches.Remove(state);
                    }
                    state = new TouchState() { FingerId = touch.fingerId, StartPosition = touch.position };
                    _Touches.Add(state);
                }
                state.Position = touch.position;
                state.Phase = touch.phase;
            }

            foreach (GestureDetector d in _Detectors.ToArray())
                d.Detect(_Touches);
        }
    }

    public static class Cache
    {
        /// <summary>A copy of the prefab at that pose.</summary>
        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            if (prefab == null)
                return null;
            return UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
    }
}
