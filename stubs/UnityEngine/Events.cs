// Stand-in for UnityEngine (Unity engine): UnityEngine.Events (UnityAction, UnityEvent) and UnityEngine.EventSystems
// (EventSystem, pointer handler interfaces, PointerEventData).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract void ClearListeners();

        /// <summary>
        /// With no persistent listeners in this stub, this clears every listener; in Unity,
        /// RemoveAllListeners removes only the listeners added in code, and listeners set up in the
        /// Inspector stay.
        /// </summary>
        public void RemoveAllListeners() => ClearListeners();
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            if (call != null)
            {
                m_listeners.Add(call);
            }
        }

        // Listeners added while invoking are called from the next Invoke on.
        public void Invoke()
        {
            foreach (UnityAction listener in m_listeners.ToArray())
            {
                listener();
            }
        }

        internal override void ClearListeners() => m_listeners.Clear();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            if (call != null)
            {
                m_listeners.Add(call);
            }
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in m_listeners.ToArray())
            {
                listener(arg0);
            }
        }

        internal override void ClearListeners() => m_listeners.Clear();
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    // EventSystem.current is the last EventSystem that woke up (cleared when it is destroyed).
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        internal override void OnEngineAwake() => current = this;

        internal override void OnEngineEnable()
        {
            if (current == null)
            {
                current = this;
            }
        }

        internal override void OnEngineDestroy()
        {
            if (ReferenceEquals(current, this))
            {
                current = null;
            }
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    // The host builds one per simulated touch and hands it to the handlers of the touched object.
    public class PointerEventData
    {
        /// <summary>
        /// The event system argument is ignored and not kept in this stub, unlike Unity, whose
        /// event data stores the EventSystem it is given.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public GameObject pointerEnter { get; set; }
    }
}
