// Stand-in for UnityEngine.Transform and UnityEngine.RectTransform: the hierarchy, with positions, rotations and scales.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root => _parent == null ? this : _parent.root;

        public int childCount => children.Count;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 up => rotation * Vector3.up;

        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        /// <summary>
        /// The translation is added in parent space. Unity's Translate defaults to Space.Self and
        /// turns the translation by this transform's rotation first.
        /// </summary>
        public void Translate(Vector3 translation)
        {
            localPosition += translation;
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z));
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }

        public void Rotate(float x, float y, float z)
        {
            Rotate(new Vector3(x, y, z));
        }

        #region Hierarchy

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, this))
            {
                return;
            }
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            if (_parent != null)
            {
                _parent.children.Remove(this);
            }
            else
            {
                GameObject.roots.Remove(gameObject);
            }
            _parent = parent;
            if (_parent != null)
            {
                _parent.children.Add(this);
            }
            else if (!gameObject.destroyed)
            {
                GameObject.roots.Add(gameObject);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (gameObject.destroyed)
            {
                return;
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (nowActive && !wasActive)
            {
                gameObject.Activate();
            }
            else if (wasActive && !nowActive)
            {
                bool own = gameObject.activeSelf;
                gameObject.activeSelf = true;
                _parent = null;
                gameObject.Deactivate();
                _parent = parent;
                gameObject.activeSelf = own;
            }
        }

        /// <summary>Hands the hierarchy over to the transform that replaces this one.</summary>
        internal void MoveTo(Transform other)
        {
            other._parent = _parent;
            if (_parent != null)
            {
                _parent.children[_parent.children.IndexOf(this)] = other;
            }
            foreach (Transform child in children)
            {
                child._parent = other;
                other.children.Add(child);
            }
            other.localPosition = localPosition;
            other.localRotation = localRotation;
            other.localScale = localScale;
            children.Clear();
            destroyed = true;
        }

        /// <summary>
        /// Out of range, a growing object creates children named "Item" plus their index until the
        /// index exists; on any other object List throws ArgumentOutOfRangeException. Unity throws
        /// a UnityException instead.
        /// </summary>
        public Transform GetChild(int index)
        {
            if (index >= children.Count && gameObject.grows)
            {
                while (children.Count <= index)
                {
                    Grow("Item" + children.Count);
                }
            }
            return children[index];
        }

        /// <summary>The child at that path ("A/B/C"); on an object that grows, the missing part of the path is created.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = current.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (next == null)
                {
                    if (!current.gameObject.grows)
                    {
                        return null;
                    }
                    // Unity returns null here in any case.
                    next = current.Grow(part);
                }
                current = next;
            }
            return current;
        }

        /// <summary>
        /// The place a prefab's layout gives a grown element, which the stand-in does not know: each element grown
        /// gets a spot of its own below the screen (one a slot, 100 units apart, its children placed from it), so that
        /// no two elements lie on each other and a raycast at one finds it, as it would in the prefab.
        /// </summary>
        internal int placeholderSlot;
        private static int _placeholderSlots;

        private Transform Grow(string childName)
        {
            var child = new GameObject(childName, true, true);
            child.transform.SetParent(this, false);
            child.transform.placeholderSlot = ++_placeholderSlots;
            child.transform.localPosition = new Vector3(0f, -100f * (child.transform.placeholderSlot - placeholderSlot));
            return child.transform;
        }

        public Transform FindChild(string n)
        {
            return Find(n);
        }

        public int GetSiblingIndex()
        {
            return _parent == null ? GameObject.roots.IndexOf(gameObject) : _parent.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // A root's sibling index is left unchanged, though Unity reorders root objects in the
            // scene as well.
            if (_parent == null)
            {
                return;
            }
            _parent.children.Remove(this);
            _parent.children.Insert(Mathf.Clamp(index, 0, _parent.children.Count), this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        #endregion
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            // This is simply localPosition, ignoring anchors and parent size. In Unity,
            // anchoredPosition is measured from the anchors, not from the parent's pivot.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>
        /// The size is sizeDelta alone and anchors are ignored. Unity adds the parent's size times
        /// (anchorMax - anchorMin), so stretched anchors give a different rect.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                Vector2 max = offsetMax;
                sizeDelta = max - value;
                anchoredPosition = value + Vector2.Scale(sizeDelta, pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 min = offsetMin;
                sizeDelta = value - min;
                anchoredPosition = min + Vector2.Scale(sizeDelta, pivot);
            }
        }

        /// <summary>
        /// Only sizeDelta changes, which matches Unity only while anchorMin equals anchorMax.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 s = sizeDelta;
            s[(int)axis] = size;
            sizeDelta = s;
        }

        internal void CopyLayout(RectTransform other)
        {
            anchorMin = other.anchorMin;
            anchorMax = other.anchorMax;
            pivot = other.pivot;
            sizeDelta = other.sizeDelta;
        }
    }
}
