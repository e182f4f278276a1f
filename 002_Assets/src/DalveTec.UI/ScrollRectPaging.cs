/*
 * Snaps a horizontal ScrollRect to evenly spaced pages, with page i at normalized position
 * i/(PageCount-1), so with 5 pages, page 2 is at 0.5. Each Update either advances an eased snap or
 * watches the scroll position. Once the position stops changing between frames after it moved, it
 * rounds to the nearest page and snaps there. SetPage clamps the index, starts the move and raises
 * OnPageChanged only when the index really changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace DalveTec.UI
{
    /// <summary>
    /// 横向分页滚动：挂在 ScrollRect 上，滚动停下后停靠到最近的一页；
    /// 设置 CurrentPageIndex 会滑动到该页。当前页变化时发出 OnPageChanged
    /// </summary>
    public class ScrollRectPaging : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Frame-to-frame changes at or below this count as standing still, so a tiny leftover
        /// drift does not hold off snapping.
        /// </summary>
        private const float POSITION_EPSILON = 0.0001f;

        [SerializeField] private float m_snapDuration = 0.25f;

        private ScrollRect m_scrollRect;
        private int m_pageCount;
        private int m_currentPageIndex;

        private bool m_moving;
        private float m_moveFrom;
        private float m_moveTo;
        private float m_moveTime;

        private float m_lastPosition;
        private bool m_settling;
        private bool m_dragging;

        /// <summary>
        /// 当前页变化，参数为新页码（从 0 开始）
        /// </summary>
        public event Action<int> OnPageChanged;

        public int PageCount
        {
            get { return m_pageCount; }
            set
            {
                m_pageCount = Math.Max(0, value);
                int maxIndex = Math.Max(0, m_pageCount - 1);
                if (m_currentPageIndex > maxIndex)
                {
                    // Shrinking below the current page jumps to the new last page without
                    // animation and raises OnPageChanged.
                    SetPage(maxIndex, false);
                }
                else
                {
                    // 页数变了，下一帧按当前滚动位置重新停靠
                    m_lastPosition = float.NaN;
                }
            }
        }

        public int CurrentPageIndex
        {
            get { return m_currentPageIndex; }
            set { SetPage(value, true); }
        }

        private ScrollRect ScrollRect
        {
            get
            {
                if (m_scrollRect == null)
                {
                    m_scrollRect = GetComponent<ScrollRect>();
                }
                return m_scrollRect;
            }
        }

        private void Awake()
        {
            if (ScrollRect != null)
            {
                m_lastPosition = ScrollRect.horizontalNormalizedPosition;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            m_dragging = true;
            // The user takes over, so a running snap is abandoned wherever it is.
            m_moving = false;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            m_dragging = false;
        }

        private void OnDisable()
        {
            // A disabled component gets no OnEndDrag, so the flag is cleared here; left true, it
            // would block settling after re-enabling.
            m_dragging = false;
        }

        private void SetPage(int index, bool animate)
        {
            // Clamps to 0..PageCount-1, treating 0 pages like 1: for 3 pages, 7 gives 2 and -1
            // gives 0.
            index = Math.Min(Math.Max(index, 0), Math.Max(0, m_pageCount - 1));
            bool changed = index != m_currentPageIndex;
            m_currentPageIndex = index;
            MoveToPage(index, animate);
            if (changed)
            {
                OnPageChanged?.Invoke(index);
            }
        }

        private float GetPagePosition(int index)
        {
            return m_pageCount > 1 ? (float)index / (m_pageCount - 1) : 0f;
        }

        private void MoveToPage(int index, bool animate)
        {
            m_settling = false;
            if (ScrollRect == null)
            {
                return;
            }

            float target = GetPagePosition(index);
            // Inactive or disabled components get no Update, so an animation would never advance;
            // the position jumps at once instead.
            if (!animate || m_snapDuration <= 0f || !isActiveAndEnabled)
            {
                m_moving = false;
                ScrollRect.horizontalNormalizedPosition = target;
                m_lastPosition = target;
                return;
            }

            m_moving = true;
            m_moveFrom = ScrollRect.horizontalNormalizedPosition;
            m_moveTo = target;
            m_moveTime = 0f;
        }

        private void Update()
        {
            if (ScrollRect == null)
            {
                return;
            }

            if (m_moving)
            {
                m_moveTime += Time.deltaTime;
                // Quadratic ease-out: with a 0.25 s duration, after 0.1 s t is 0.4 and eased is
                // 0.64 of the way.
                float t = Math.Min(1f, m_moveTime / m_snapDuration);
                float eased = 1f - (1f - t) * (1f - t);
                float position = m_moveFrom + (m_moveTo - m_moveFrom) * eased;
                ScrollRect.horizontalNormalizedPosition = position;
                m_lastPosition = position;
                if (t >= 1f)
                {
                    m_moving = false;
                }
                return;
            }

            // 被拖动（或被代码改动）后，等滚动停下再停靠到最近的一页
            float current = ScrollRect.horizontalNormalizedPosition;
            // NaN needs its own test, because Math.Abs(current - NaN) > epsilon is false.
            if (m_dragging || float.IsNaN(m_lastPosition) || Math.Abs(current - m_lastPosition) > POSITION_EPSILON)
            {
                m_lastPosition = current;
                m_settling = true;
                return;
            }

            if (m_settling)
            {
                m_settling = false;
                // With 5 pages, 0.6 gives 2.4 and so page 2. Math.Round sends midpoints to the
                // even number, so 3 pages at 0.75 give 1.5 and page 2.
                int nearest = m_pageCount > 1 ? (int)Math.Round(current * (m_pageCount - 1)) : 0;
                SetPage(nearest, true);
            }
        }
    }
}
