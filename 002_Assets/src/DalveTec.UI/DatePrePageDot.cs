/*
 * Turns one page dot's highlight image on or off to mark whether its page is current.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalveTec.UI
{
    public class DatePrePageDot : MonoBehaviour
    {
        [UIChild("img_dot_red")]
        public Image m_currentPageDot;

        private void Awake()
        {
            this.BindUIChildren();
        }

        public void SetCurrentDot(bool _isCurrent)
        {
            m_currentPageDot.enabled = _isCurrent;
        }
    }
}
