/*
 * Lets code attach pointer callbacks to any component without writing a handler class: AddListener
 * finds or adds a listener of the requested kind on that component's GameObject and subscribes the
 * callback. Unity's event system calls the interface method on ClickListener, DownListener or
 * UpListener, which passes the event to NotifyTrigger. NotifyTrigger invokes pointer callbacks
 * first, then parameterless ones, and does nothing while the listener is disabled.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// 指针事件监听：挂在节点上，把点击/按下/抬起转给注册的回调
    /// </summary>
    public abstract class UIListener : MonoBehaviour
    {
        public delegate void UIPointerEventHandler(PointerEventData eventData);
        public delegate void UIVoidEventHandler();

        public event UIPointerEventHandler OnTrigger;
        public event UIVoidEventHandler OnVoidTrigger;

        public static void AddListener<T>(Component comp, UIPointerEventHandler handle) where T : UIListener
        {
            // Repeated calls share one listener per type on that GameObject, so the same delegate
            // added twice runs twice.
            GetOrAdd<T>(comp).OnTrigger += handle;
        }

        public static void AddListener<T>(Component comp, UIVoidEventHandler handle) where T : UIListener
        {
            GetOrAdd<T>(comp).OnVoidTrigger += handle;
        }

        private static T GetOrAdd<T>(Component comp) where T : UIListener
        {
            T listener = comp.GetComponent<T>();
            return listener != null ? listener : comp.gameObject.AddComponent<T>();
        }

        public void NotifyTrigger(PointerEventData eventData)
        {
            if (!enabled)
            {
                return;
            }
            OnTrigger?.Invoke(eventData);
            OnVoidTrigger?.Invoke();
        }
    }

    public class ClickListener : UIListener, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            NotifyTrigger(eventData);
        }
    }

    public class DownListener : UIListener, IPointerDownHandler
    {
        public void OnPointerDown(PointerEventData eventData)
        {
            NotifyTrigger(eventData);
        }
    }

    public class UpListener : UIListener, IPointerUpHandler
    {
        public void OnPointerUp(PointerEventData eventData)
        {
            NotifyTrigger(eventData);
        }
    }
}
