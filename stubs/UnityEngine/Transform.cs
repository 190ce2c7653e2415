// Stand-in for the game engine (UnityEngine): a transform's pose and its place in the hierarchy (no scale).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 _LocalPosition;
        internal Quaternion _LocalRotation = Quaternion.identity;
        private Transform _Parent;
        private readonly List<Transform> _Children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 position
        {
            get { return _Parent == null ? _LocalPosition : _Parent.rotation * _LocalPosition + _Parent.position; }
            set { _LocalPosition = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * (value - _Parent.position); }
        }

        public Quaternion rotation
        {
            get { return _Parent == null ? _LocalRotation : _Parent.rotation * _LocalRotation; }
            set { _LocalRotation = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * value; }
        }

        public Transform parent
        {
            get { return _Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return _Parent == null ? this : _Parent.root; }
        }

        public int childCount
        {
            get { return _Children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws ArgumentOutOfRangeException from the list here, where
            // Unity throws a UnityException saying the child is out of bounds.
            return _Children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            Reparent(parent, worldPositionStays);
            Engine.ActivationChanged(gameObject, was);
        }

        internal void Reparent(Transform parent, bool worldPositionStays)
        {
            var p = position;
            var r = rotation;
            if (_Parent != null)
            {
                _Parent._Children.Remove(this);
            }
            _Parent = parent;
            if (parent != null)
            {
                parent._Children.Add(this);
            }
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
        }

        public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self)
            {
                _LocalRotation = _LocalRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }
    }
}
