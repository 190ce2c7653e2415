// Small working replacement for the maker's framework (Skill.Framework): written from its callers in this repository.
using System;
using System.Collections.Generic;
using UnityEngine;
using Skill.Framework.Audio;

namespace Skill.Framework
{
    /// <summary>
    /// A countdown read each frame. Unset (never begun) or ended, it counts as over.
    /// </summary>
    public struct TimeWatch
    {
        private float _StartTime;
        private float _EndTime;
        private bool _IsEnabled;

        private float Now { get { return Time.time; } }

        public bool IsEnabled { get { return _IsEnabled; } }

        public bool IsOver { get { return !_IsEnabled || Now >= _EndTime; } }

        public bool IsEnabledAndOver { get { return _IsEnabled && Now >= _EndTime; } }

        /// <summary>Share of the time gone, 0 to 1; 0 when not running.</summary>
        public float Percent
        {
            get
            {
                if (!_IsEnabled)
                    return 0;
                float length = _EndTime - _StartTime;
                if (length <= 0)
                    return 1;
                return Mathf.Clamp01((Now - _StartTime) / length);
            }
        }

        public void Begin(float seconds)
        {
            Begin(seconds, false);
        }

        /// <param name="realTime">Not used: time is never scaled here, so game time is real time.</param>
        public void Begin(float seconds, bool realTime)
        {
            _StartTime = Now;
            _EndTime = _StartTime + Mathf.Max(0, seconds);
            _IsEnabled = true;
        }

        public void End()
        {
            _IsEnabled = false;
        }
    }

    internal static class SafeKey
    {
        private static readonly System.Random _Random = new System.Random();

        public static int Next()
        {
            lock (_Random)
                return _Random.Next(1, int.MaxValue);
        }
    }

    /// <summary>
    /// An int kept mixed with a random key so it does not sit plainly in memory. Arithmetic goes
    /// through int.
    /// </summary>
    public struct SafeInt
    {
        private int _Mixed;
        private int _Key;

        public SafeInt(int value)
        {
            _Key = SafeKey.Next();
            _Mixed = value ^ _Key;
        }

        public int Value { get { return _Mixed ^ _Key; } }
        public int MixedValue { get { return _Mixed; } }
        public int Key { get { return _Key; } }

        public static implicit operator int(SafeInt s) { return s.Value; }
        public static implicit operator SafeInt(int value) { return new SafeInt(value); }

        public static bool operator ==(SafeInt a, SafeInt b) { return a.Value == b.Value; }
        public static bool operator !=(SafeInt a, SafeInt b) { return a.Value != b.Value; }
        public static bool operator ==(SafeInt a, int b) { return a.Value == b; }
        public static bool operator !=(SafeInt a, int b) { return a.Value != b; }
        public static SafeInt operator ++(SafeInt s) { return new SafeInt(s.Value + 1); }

        public override bool Equals(object obj) { return obj is SafeInt && ((SafeInt)obj).Value == Value; }
        public override int GetHashCode() { return Value; }
    }

    /// <summary>
    /// A bool kept mixed with a random key so it does not sit plainly in memory.
    /// </summary>
    public struct SafeBool
    {
        private int _Mixed;
        private int _Key;

        public SafeBool(bool value)
        {
            _Key = SafeKey.Next();
            _Mixed = (value ? 1 : 0) ^ _Key;
        }

        public bool Value { get { return (_Mixed ^ _Key) != 0; } }

        public static implicit operator bool(SafeBool s) { return s.Value; }
        public static implicit operator SafeBool(bool value) { return new SafeBool(value); }

        public static bool operator ==(SafeBool a, SafeBool b) { return a.Value == b.Value; }
        public static bool operator !=(SafeBool a, SafeBool b) { return a.Value != b.Value; }

        public override bool Equals(object obj) { return obj is SafeBool && ((SafeBool)obj).Value == Value; }
        public override int GetHashCode() { return Value ? 1 : 0; }
    }

    /// <summary>
    /// A behaviour whose engine messages are virtual; Awake gathers references first.
    /// </summary>
    public class DynamicBehaviour : MonoBehaviour
    {
        protected virtual void GetReferences()
        {
        }

        protected virtual void Awake()
        {
            GetReferences();
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }

    /// <summary>
    /// The scene's one global object: pause state and sounds.
    /// </summary>
    public class Global : DynamicBehaviour
    {
        public static Global Instance { get; private set; }

        public static bool IsGamePaused { get; }

        protected override void Awake()
        {
            Instance = this;
            base.Awake();
        }

        /// <summary>Plays the clip once on the source unless sound is muted.</summary>
        public void PlayOneShot(AudioSource source, AudioClip clip, SoundCategory category)
        {
            if (Settings.Audio.Mute || source == null || clip == null)
                return;
            source.PlayOneShot(clip);
        }
    }

    public static class Settings
    {
        public static class Audio
        {
            public static bool Mute { get; set; }
        }
    }

    public static class Utility
    {
        /// <summary>Sorts the array in place.</summary>
        public static void QuickSort<T>(T[] array, IComparer<T> comparer)
        {
            if (array != null && array.Length > 1)
                QuickSort(array, comparer, 0, array.Length - 1);
        }

        private static void QuickSort<T>(T[] array, IComparer<T> comparer, int low, int high)
        {
            while (low < high)
            {
                T pivot = array[(low + high) / 2];
                int i = low;
                int j = high;
                while (i <= j)
                {
                    while (comparer.Compare(array[i], pivot) < 0)
                        i++;
                    while (comparer.Compare(array[j], pivot) > 0)
                        j--;
                    if (i <= j)
                    {
                        T t = array[i];
                        array[i] = array[j];
                        array[j] = t;
                        i++;
                        j--;
                    }
                }
                // Recurse into the smaller side and loop on the larger one.
                if (j - low < high - i)
                {
                    QuickSort(array, comparer, low, j);
                    low = i;
                }
                else
                {
                    QuickSort(array, comparer, i, high);
                    high = j;
                }
            }
        }

        /// <summary>Destroys every child object of the transform.</summary>
        public static void DestroyChildren(Transform transform)
        {
            if (transform == null)
                return;
            for (int i = transform.childCount - 1; i >= 0; i--)
                UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
        }
    }

    public static class MathHelper
    {
        /// <summary>Distance from the point to the (infinite) line of the ray.</summary>
        public static float DistanceToLine(Ray ray, Vector3 point)
        {
            return Vector3.Cross(ray.direction.normalized, point - ray.origin).magnitude;
        }
    }
}

namespace Skill.Framework.Audio
{
    public enum SoundCategory
    {
        FX
    }
}
