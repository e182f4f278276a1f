/*
 * On Q, calls the SetAnchorAndStayPosition extension on this object's RectTransform with an
 * inspector anchor, then logs the anchored position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DalveTec.__Test
{
    public class TestRect : MonoBehaviour
    {
        public Vector2 anchorMin;
        public Vector2 anchorMax;

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Q))
            {
                Vector2 rectSize = GetComponent<RectTransform>().rect.size;
                GetComponent<RectTransform>().SetAnchorAndStayPosition(anchorMin, anchorMin);
                // This is read after the anchor change, so the log shows the position relative to
                // the new anchors.
                Vector2 anchoredPosition = GetComponent<RectTransform>().anchoredPosition;
                Debug.Log(string.Format("position:{0}", anchoredPosition));
            }
        }
    }
}
