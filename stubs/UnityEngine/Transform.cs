// Stand-in for UnityEngine (Unity engine): Transform and RectTransform (every GameObject carries a RectTransform).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A parent-child tree of transforms whose world position, rotation and scale are worked out on
    /// each read by walking up the parents; SetParent also makes a game object live and calls
    /// Engine.Activate or Deactivate when its active state in the hierarchy changes.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get => m_parent;
            set => SetParent(value);
        }

        public int childCount => m_children.Count;

        public Transform GetChild(int index) => m_children[index];

        // Children in sibling order; a snapshot, so the loop body may reparent or destroy.
        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        // Local values are kept as they are (the stand-in does not preserve world positions).
        public void SetParent(Transform parent)
        {
            if (parent == m_parent || m_destroyed)
            {
                return;
            }
            for (Transform t = parent; !(t is null); t = t.m_parent)
            {
                if (t == this)
                {
                    Debug.LogError($"SetParent: '{name}' cannot become a child of its own descendant '{parent.name}'.");
                    return;
                }
            }
            GameObject go = m_gameObject;
            bool wasActive = go.m_live && go.activeInHierarchy;
            m_parent?.m_children.Remove(this);
            m_parent = parent;
            parent?.m_children.Add(this);
            if (!(parent is null) && parent.m_gameObject.m_live && !go.m_live)
            {
                Engine.MakeLive(go);
            }
            bool isActive = go.m_live && go.activeInHierarchy;
            if (!wasActive && isActive)
            {
                Engine.Activate(go);
            }
            else if (wasActive && !isActive)
            {
                Engine.Deactivate(go);
            }
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void SetSiblingIndex(int index)
        {
            // A root transform is left alone here, whereas Unity reorders root objects within
            // their scene.
            if (m_parent is null)
            {
                return;
            }
            List<Transform> siblings = m_parent.m_children;
            siblings.Remove(this);
            index = index < 0 ? 0 : (index > siblings.Count ? siblings.Count : index);
            siblings.Insert(index, this);
        }

        public Vector3 localPosition
        {
            get => m_localPosition;
            set => m_localPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_localRotation;
            set => m_localRotation = value;
        }

        public Vector3 localScale
        {
            get => m_localScale;
            set => m_localScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => m_localRotation.ToEuler();
            set => m_localRotation = Quaternion.Euler(value);
        }

        public Quaternion rotation
        {
            get => m_parent is null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        internal Vector3 LossyScale => m_parent is null ? m_localScale : Vector3.Mul(m_parent.LossyScale, m_localScale);

        public Vector3 position
        {
            get
            {
                if (m_parent is null)
                {
                    return m_localPosition;
                }
                return m_parent.position + Quaternion.Rotate(m_parent.rotation, Vector3.Mul(m_parent.LossyScale, m_localPosition));
            }
            set
            {
                if (m_parent is null)
                {
                    m_localPosition = value;
                    return;
                }
                Vector3 rotated = Quaternion.Rotate(Quaternion.Inverse(m_parent.rotation), value - m_parent.position);
                m_localPosition = Vector3.Div(rotated, m_parent.LossyScale);
            }
        }

        public Vector3 forward => Quaternion.Rotate(rotation, new Vector3(0f, 0f, 1f));

        public Vector3 right => Quaternion.Rotate(rotation, new Vector3(1f, 0f, 0f));

        // Space.Self, as Unity's defaults.
        public void Rotate(Vector3 eulers) => m_localRotation = m_localRotation * Quaternion.Euler(eulers);

        public void Translate(Vector3 translation) => position = position + Quaternion.Rotate(rotation, translation);

        internal void CopyValuesFrom(Transform source)
        {
            m_localPosition = source.m_localPosition;
            m_localRotation = source.m_localRotation;
            m_localScale = source.m_localScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1,
        }

        private Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_sizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        // The anchored position is the local position's x and y (anchors are not resolved).
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_localPosition.x, m_localPosition.y);
            set => m_localPosition = new Vector3(value.x, value.y, m_localPosition.z);
        }

        public Vector3 anchoredPosition3D
        {
            get => m_localPosition;
            set => m_localPosition = value;
        }

        public Vector2 sizeDelta
        {
            get => m_sizeDelta;
            set => m_sizeDelta = value;
        }

        public Vector2 anchorMin
        {
            get => m_anchorMin;
            set => m_anchorMin = value;
        }

        public Vector2 anchorMax
        {
            get => m_anchorMax;
            set => m_anchorMax = value;
        }

        public Vector2 pivot
        {
            get => m_pivot;
            set => m_pivot = value;
        }

        /// <summary>
        /// Computed only from anchoredPosition, pivot and sizeDelta, whereas Unity also uses the
        /// anchors and the parent's rect.
        /// </summary>
        public Vector2 offsetMin
        {
            get => anchoredPosition - new Vector2(m_sizeDelta.x * m_pivot.x, m_sizeDelta.y * m_pivot.y);
            set
            {
                Vector2 shift = value - offsetMin;
                m_sizeDelta -= shift;
                anchoredPosition += new Vector2(shift.x * (1f - m_pivot.x), shift.y * (1f - m_pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + new Vector2(m_sizeDelta.x * (1f - m_pivot.x), m_sizeDelta.y * (1f - m_pivot.y));
            set
            {
                Vector2 shift = value - offsetMax;
                m_sizeDelta += shift;
                anchoredPosition += new Vector2(shift.x * m_pivot.x, shift.y * m_pivot.y);
            }
        }

        // Width and height come from sizeDelta.
        public Rect rect => new Rect(-m_pivot.x * m_sizeDelta.x, -m_pivot.y * m_sizeDelta.y, m_sizeDelta.x, m_sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            // Writes sizeDelta directly, which matches Unity only when the anchors coincide on
            // that axis; Unity subtracts the parent's size times the anchor spread.
            if (axis == Axis.Horizontal)
            {
                m_sizeDelta.x = size;
            }
            else
            {
                m_sizeDelta.y = size;
            }
        }

        internal void CopyRectFrom(RectTransform source)
        {
            CopyValuesFrom(source);
            m_anchorMin = source.m_anchorMin;
            m_anchorMax = source.m_anchorMax;
            m_pivot = source.m_pivot;
            m_sizeDelta = source.m_sizeDelta;
        }
    }
}
