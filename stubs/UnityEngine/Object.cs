// Stand-in for the game engine (UnityEngine): objects, components and their hierarchy, enough for the game's own code to run.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        private string _Name;
        internal bool _Destroyed;

        public virtual string name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null))
            {
                Engine.QueueDestroy(obj);
            }
        }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject)
            {
                return Engine.Clone((GameObject)original);
            }
            if (original is Component)
            {
                var c = (Component)original;
                var go = Engine.Clone(c.gameObject);
                return go._Components[c.gameObject._Components.IndexOf(c)];
            }
            // Unlike Unity, which can clone any engine object such as a material or a scriptable
            // object, this stub throws for anything that is not a game object or a component.
            throw new ArgumentException("Instantiate: only game objects and components can be cloned here.");
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var clone = Instantiate(original);
            var t = clone is GameObject ? ((GameObject)(Object)clone).transform : ((Component)(Object)clone).transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Marks the root of the target's hierarchy as kept, so calling this on a child keeps
            // its whole tree. Unity accepts only root objects and warns on others.
            var go = target is Component ? ((Component)target).gameObject : (GameObject)target;
            go.transform.root.gameObject._Keep = true;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a._Destroyed;
            bool bNull = ReferenceEquals(b, null) || b._Destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object ? this == (Object)other : (other == null && _Destroyed);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// Gives the bare name, where Unity adds the type in parentheses after it.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _Components = new List<Component>();
        internal bool _ActiveSelf = true;
        internal bool _Keep;
        private readonly Transform _Transform;

        public GameObject(string name)
        {
            this.name = name;
            _Transform = new Transform();
            _Transform._GameObject = this;
            _Components.Add(_Transform);
            Engine._Objects.Add(this);
        }

        public Transform transform
        {
            get { return _Transform; }
        }

        public bool activeSelf
        {
            get { return _ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return _ActiveSelf && (_Transform.parent == null || _Transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_ActiveSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            _ActiveSelf = value;
            Engine.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy)
            {
                Engine.Awake(c);
            }
            return c;
        }

        internal void Attach(Component c)
        {
            c._GameObject = this;
            _Components.Add(c);
            Engine.Track(c);
        }

        public T GetComponent<T>()
        {
            foreach (var c in _Components)
            {
                if (c is T && !c._Destroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return _Components.Find(c => type.IsInstanceOfType(c) && !c._Destroyed);
        }

        public T[] GetComponents<T>()
        {
            return _Components.FindAll(c => c is T && !c._Destroyed).ConvertAll(c => (T)(object)c).ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (var c in go._Components)
            {
                if (c is T && !c._Destroyed)
                {
                    list.Add((T)(object)c);
                }
            }
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Collect(go.transform.GetChild(i).gameObject, includeInactive, list);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject _GameObject;

        public GameObject gameObject
        {
            get { return _GameObject; }
        }

        public Transform transform
        {
            get { return _GameObject.transform; }
        }

        public override string name
        {
            get { return _GameObject.name; }
            set { _GameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return _GameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return _GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive game objects are searched too, unlike Unity's GetComponentInParent<T>(),
            // which by default returns only components on active game objects.
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// A script. The loop calls its Awake, Start, Update, LateUpdate, OnEnable, OnDisable and OnDestroy
    /// methods, found by name whatever their access.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool _Awoken;
        internal bool _Started;
        internal Action[] _Messages;

        internal void Send(int message)
        {
            if (_Messages == null)
            {
                _Messages = Engine.BindMessages(this);
            }
            var m = _Messages[message];
            if (m != null)
            {
                try
                {
                    m();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
    }

    public enum Space
    {
        World,
        Self
    }
}
