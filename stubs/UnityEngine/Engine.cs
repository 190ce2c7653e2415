// Stand-in for the game engine (UnityEngine): the player loop, scenes and clones; the host drives it a frame at a time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The engine's own part: the host builds the scenes, feeds input and calls Frame once a frame.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Every Frame passes this fixed step of 0.02 seconds to Time.Advance, unlike Unity, which
        /// measures the real time between frames.
        /// </summary>
        public const float FrameTime = 0.02f;

        internal const int AwakeMessage = 0, StartMessage = 1, UpdateMessage = 2, LateUpdateMessage = 3, EnableMessage = 4, DisableMessage = 5, DestroyMessage = 6;
        private static readonly string[] _MessageNames = { "Awake", "Start", "Update", "LateUpdate", "OnEnable", "OnDisable", "OnDestroy" };
        private static readonly Dictionary<Type, MethodInfo[]> _MessageCache = new Dictionary<Type, MethodInfo[]>();

        internal static readonly List<GameObject> _Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _Behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> _DestroyQueue = new List<Object>();
        private static string _PendingScene;

        /// <summary>Builders of the scenes, by name, run by SceneManager.LoadScene.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        /// <summary>Errors logged so far (Debug.LogError and exceptions thrown by scripts).</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Set by Application.Quit: the host ends its loop.</summary>
        public static bool Quitting { get; internal set; }

        /// <summary>Every live game object, in the order they were made.</summary>
        public static IEnumerable<GameObject> Objects
        {
            get { return _Objects.ToArray(); }
        }

        /// <summary>Runs one frame: input, Start, Update, LateUpdate, destroys, then a pending scene load.</summary>
        public static void Frame()
        {
            Input.BeginFrame();
            for (int i = 0; i < _Behaviours.Count; i++)
            {
                StartIfDue(_Behaviours[i]);
            }
            int count = _Behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                var b = _Behaviours[i];
                if (IsRunning(b))
                {
                    StartIfDue(b);
                    if (IsRunning(b))
                    {
                        b.Send(UpdateMessage);
                    }
                }
            }
            count = _Behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                var b = _Behaviours[i];
                if (b._Started && IsRunning(b))
                {
                    b.Send(LateUpdateMessage);
                }
            }
            EndFrame();
            Time.Advance(FrameTime);
        }

        /// <summary>Loads a scene at once: everything not kept is destroyed, then the scene's builder runs.</summary>
        public static void LoadScene(string name)
        {
            Action builder;
            if (!Scenes.TryGetValue(name, out builder))
            {
                Debug.LogError("Scene not found: " + name);
                return;
            }
            foreach (var go in _Objects.ToArray())
            {
                if (!go.transform.root.gameObject._Keep)
                {
                    QueueDestroy(go);
                }
            }
            ProcessDestroys();
            builder();
        }

        /// <summary>Feeds a touch for the next frame.</summary>
        public static void Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            Input._Pending.Add(new Touch { fingerId = fingerId, position = position, phase = phase });
        }

        /// <summary>Feeds a key press for the next frame.</summary>
        public static void KeyDown(KeyCode key)
        {
            Input._PendingKeys.Add(key);
        }

        /// <summary>Registers an asset for Resources.Load; a game object becomes a prefab, outside every scene.</summary>
        public static void Register(string path, Object asset)
        {
            var go = asset as GameObject;
            if (go != null)
            {
                go._Keep = true;
                go.transform.SetParent(Resources.PrefabRoot.transform, false);
            }
            Resources._Assets[path] = asset;
        }

        /// <summary>Destroys everything and starts the clock, the input and the player prefs again.</summary>
        public static void Reset()
        {
            foreach (var go in _Objects.ToArray())
            {
                QueueDestroy(go);
            }
            ProcessDestroys();
            _Behaviours.Clear();
            _PendingScene = null;
            Scenes.Clear();
            Errors.Clear();
            Quitting = false;
            Resources._Assets.Clear();
            Resources._PrefabRoot = null;
            Input.Clear();
            Time.Reset();
            PlayerPrefs.Reload();
            AudioSource.Played.Clear();
        }

        internal static void RequestScene(string name)
        {
            _PendingScene = name;
        }

        internal static void Track(Component c)
        {
            var b = c as MonoBehaviour;
            if (b != null)
            {
                _Behaviours.Add(b);
            }
        }

        private static bool IsRunning(MonoBehaviour b)
        {
            return !b._Destroyed && b._Awoken && b.enabled && b.gameObject.activeInHierarchy;
        }

        private static void StartIfDue(MonoBehaviour b)
        {
            if (!b._Started && IsRunning(b))
            {
                b._Started = true;
                b.Send(StartMessage);
            }
        }

        internal static void Awake(Component c)
        {
            var b = c as MonoBehaviour;
            if (b != null && !b._Awoken && !b._Destroyed)
            {
                b._Awoken = true;
                b.Send(AwakeMessage);
                if (b.enabled && !b._Destroyed)
                {
                    b.Send(EnableMessage);
                }
            }
        }

        /// <summary>Sends Awake/OnEnable or OnDisable through a subtree whose activity in the hierarchy changed.</summary>
        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive)
            {
                return;
            }
            foreach (var c in go._Components.ToArray())
            {
                var b = c as MonoBehaviour;
                if (b == null || b._Destroyed)
                {
                    continue;
                }
                if (now && !b._Awoken)
                {
                    Awake(b);
                }
                else if (b.enabled && b._Awoken)
                {
                    b.Send(now ? EnableMessage : DisableMessage);
                }
            }
            var t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                var child = t.GetChild(i).gameObject;
                if (child._ActiveSelf)
                {
                    ActivationChanged(child, wasActive);
                }
            }
        }

        internal static Action[] BindMessages(MonoBehaviour b)
        {
            MethodInfo[] methods;
            var type = b.GetType();
            if (!_MessageCache.TryGetValue(type, out methods))
            {
                methods = new MethodInfo[_MessageNames.Length];
                for (int i = 0; i < methods.Length; i++)
                {
                    for (var t = type; t != null && t != typeof(MonoBehaviour) && methods[i] == null; t = t.BaseType)
                    {
                        // Only parameterless methods are looked up, and the Action delegate is
                        // made for each one. A Start that returns IEnumerator, which Unity runs as
                        // a coroutine, makes CreateDelegate throw here because its return type
                        // does not fit Action.
                        methods[i] = t.GetMethod(_MessageNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    }
                }
                _MessageCache[type] = methods;
            }
            var actions = new Action[methods.Length];
            for (int i = 0; i < methods.Length; i++)
            {
                if (methods[i] != null)
                {
                    actions[i] = (Action)Delegate.CreateDelegate(typeof(Action), b, methods[i]);
                }
            }
            return actions;
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!obj._Destroyed && !_DestroyQueue.Contains(obj))
            {
                _DestroyQueue.Add(obj);
            }
        }

        private static void EndFrame()
        {
            ProcessDestroys();
            if (_PendingScene != null)
            {
                var name = _PendingScene;
                _PendingScene = null;
                LoadScene(name);
            }
        }

        private static void ProcessDestroys()
        {
            while (_DestroyQueue.Count > 0)
            {
                var obj = _DestroyQueue[0];
                _DestroyQueue.RemoveAt(0);
                if (obj._Destroyed)
                {
                    continue;
                }
                var go = obj as GameObject;
                var c = obj as Component;
                if (go != null)
                {
                    DestroyTree(go);
                    go.transform.Reparent(null, true);
                }
                else if (c != null)
                {
                    DestroyComponent(c);
                    c.gameObject._Components.Remove(c);
                }
                else
                {
                    obj._Destroyed = true;
                }
            }
            _Behaviours.RemoveAll(b => b._Destroyed);
        }

        private static void DestroyTree(GameObject go)
        {
            var t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                DestroyTree(t.GetChild(i).gameObject);
            }
            foreach (var c in go._Components.ToArray())
            {
                DestroyComponent(c);
            }
            go._Destroyed = true;
            _Objects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            var b = c as MonoBehaviour;
            if (b != null && b._Awoken)
            {
                if (b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.Send(DisableMessage);
                }
                b.Send(DestroyMessage);
            }
            c._Destroyed = true;
        }

        /// <summary>
        /// Clones a game object with its children and components; fields are copied, and references that
        /// lead inside the original point at their copies.
        /// </summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var clone = CloneTree(original, null, map, pairs);
            clone.name = original.name + "(Clone)";
            foreach (var pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            clone._ActiveSelf = false;
            clone.SetActive(original._ActiveSelf);
            return clone;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name);
            copy._ActiveSelf = parent == null ? false : source._ActiveSelf;
            copy.transform.SetParent(parent, false);
            copy.transform._LocalPosition = source.transform._LocalPosition;
            copy.transform._LocalRotation = source.transform._LocalRotation;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source._Components)
            {
                if (c is Transform || c._Destroyed)
                {
                    continue;
                }
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            for (int i = 0; i < source.transform.childCount; i++)
            {
                CloneTree(source.transform.GetChild(i).gameObject, copy.transform, map, pairs);
            }
            return copy;
        }

        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            var behaviour = target as Behaviour;
            if (behaviour != null)
            {
                behaviour.enabled = ((Behaviour)source).enabled;
            }
            // Unlike Unity, which copies only serialized fields, every instance field is copied,
            // whether public or private and serializable or not. This covers each type from the
            // script's own class down to the engine's base classes.
            for (var t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // References to engine objects inside the original, and arrays of engine
                    // objects, are remapped to their copies. Any other reference, such as a List
                    // or a plain class instance, is shared between the original and the clone.
                    // Unity would give the clone its own copy of a serialized list or class.
                    f.SetValue(target, Remap(f.GetValue(source), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            var o = value as Object;
            Object mapped;
            if (o != null && map.TryGetValue(o, out mapped))
            {
                return mapped;
            }
            var array = value as Array;
            if (array != null && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            return value;
        }
    }
}
