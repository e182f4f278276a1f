/*
 * Shows a tip box for a prerequisite card, with a card icon, a dark close area and a go button,
 * drawn above its window through its own sorting Canvas. Awake wires both clicks to events: the
 * background raises m_actionClickClose, and the button raises m_actionClickButton with the card
 * info built in SetCardIcon. SetData loads the shared icon prefab on first use and fills it, and
 * OnClose closes the icon.
 */
using GarviRio;
using TGame;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Data;
using DalveTec.UI.Public;

namespace DalveTec.UI
{
    public class DateTipsBox : MonoBehaviour
    {
        public event System.Action m_actionClickClose;

        public event System.Action<DBObject> m_actionClickButton;

        [UIChild("go  ")]
        public Button m_goAcquireBtn;
        [UIChild("img_black", typeof(Mask))]
        public Mask m_closeMask;
        [UIChild("img_black")]
        public Image m_closeImag;
        [UIChild("img_box")]
        public Transform m_boxIcon;

        private Config.CardConfig.Record m_cardInfo;
        private UIPublicIconItem m_uiPublic;
        private CardInfo m_tempCardInfo;
        private Canvas m_tipsCanva;

        private void Awake()
        {
            this.BindUIChildren();

            m_closeImag.raycastTarget = true;
            m_closeImag.AddClickListener(() =>
            {
                if (m_actionClickClose != null)
                {
                    m_actionClickClose();
                }
            });

            m_goAcquireBtn.onClick.AddListener(() =>
            {
                if (m_actionClickButton != null)
                {
                    m_actionClickButton(m_tempCardInfo);
                }
            });

            // An override-sorting Canvas plus a GraphicRaycaster let this box sort and take clicks
            // apart from its parent canvas. SetData places it 10 above the window's depth.
            m_tipsCanva = this.gameObject.AddComponent<Canvas>();
            this.gameObject.AddComponent<GraphicRaycaster>();
            m_tipsCanva.overrideSorting = true;
        }

        public void SetData(UGuiForm _window, Config.DateConfig.Record _dateInfo, Config.CardConfig.Record _cardInfo)
        {
            m_tipsCanva.sortingOrder = _window.Depth + 10;
            m_cardInfo = _cardInfo;

            // The icon prefab is loaded only once, through a callback; later calls reuse it. Until
            // that callback fills m_tempCardInfo, the button passes null.
            if (m_uiPublic == null)
            {
                GameEntry.UI.LoadUIPrefab("UIPublicIconItem", (name, go, duraction, userData) =>
                {
                    go.transform.SetParent(m_boxIcon);
                    m_uiPublic = go.AddComponent<UIPublicIconItem>();
                    SetCardIcon(go);
                    Debug.Log("LoadUIPrefab + " + name + ":" + duraction + ":" + userData);
                });
            }
            else
            {
                SetCardIcon(m_uiPublic.gameObject);
            }
        }

        private void SetCardIcon(GameObject _go)
        {
            if (_go != null)
            {
                m_boxIcon.SetActive(true);

                _go.transform.localPosition = Vector3.zero;
                _go.transform.localScale = Vector3.one;
                CardData cardData = GameEntry.Data.GetData<CardData>();
                m_tempCardInfo = cardData.FindCardInfoById(m_cardInfo.id);

                m_uiPublic.m_actionOnClickItem += OnClickItem;
                // When the player lacks the card, a new CardInfo carrying only the id still lets
                // the icon show it. This object is also what the button sends.
                if (m_tempCardInfo == null)
                {
                    m_tempCardInfo = new CardInfo();
                }
                m_tempCardInfo.id = m_cardInfo.id;
                m_uiPublic.SetDate(m_tempCardInfo, RoleCardIconType.DatePre, false);
            }
        }

        private void OnClickItem(DBObject _data)
        {
        }

        public void OnClose()
        {
            if (this.m_uiPublic != null)
            {
                this.m_uiPublic.OnClose();
            }
        }
    }
}
