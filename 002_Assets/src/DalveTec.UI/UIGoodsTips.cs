/*
 * Shows a tooltip popup for an item or a card passed as `userData`. `OnOpen` works out the kind,
 * loads the shared icon prefab asynchronously and, in its callback, fills the name, description
 * and (for items) the stack count. It also creates one `AddressItem` row per drop-way id from the
 * config. Each row looks up its drop-way record and registers its open conditions with the
 * condition system. Clicking the background or any row closes the form. `OnClose` then unregisters
 * every row's conditions and destroys the rows and the icon, so each open rebuilds everything.
 */
using System.Collections;
using System.Collections.Generic;
using Config;
using DarkTonic.MasterAudio;
using GarviRio;
using TGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DalveTec.Conditions;
using DalveTec.Language;
using DalveTec.UI.Public;
using static DalveTec.UIUtility;
using Object = UnityEngine.Object;

namespace DalveTec.UI
{
    public class UIGoodsTips : UGuiForm
    {
        public enum TipsType
        {
            item, 
            card
        }

        /// <summary>
        /// One clickable row for a drop-way record; `SetData` fills it and registers conditions,
        /// and `OnReset` must be called before the row is destroyed.
        /// </summary>
        public class AddressItem : MonoBehaviour
        {
            [UIChild("this")]
            public Button m_button;
            [UIChild("txt_address")]
            public Text m_txtAddress;


            /// <summary>
            /// 装备Item点击事件
            /// </summary>
            public event System.Action<DorpWayConfig.Record> OnItemClickCallBack;


            /// <summary>
            /// Handle returned by the condition system, kept so `OnReset` can unregister exactly
            /// this group.
            /// </summary>
            private ConditionGroup m_conditionGroup;
            private DorpWayConfig.Record m_record;
            private void Awake()
            {
                this.BindUIChildren();
                m_button.onClick.AddListener(OnClickCallBack);
            }

            internal void SetData(int v)
            {
                // If no record exists for the id, the method returns before touching the text or
                // button, and `m_record` stays null, so clicks on the row do nothing.
                m_record = DorpWayConfig.FindConfigByid(v);
                if (m_record == null)
                {
                    return;
                }
                m_txtAddress.text = LanguageManager.GetLanguage(m_record.name + "");
                bool isConditionFinish = true;
                this.m_button.interactable = false;
                // Copies type, param1 and param2 of each configured open condition into the list
                // handed to the condition system.
                var conditions = new List<ConditionInfo>();
                for (int i = 0; i < m_record.open_condition.Count; i++)
                {
                    conditions.Add(new ConditionInfo(m_record.open_condition[i].type, m_record.open_condition[i].param1, m_record.open_condition[i].param2));
                }
                this.m_button.interactable = isConditionFinish;
                // The callback captures the local `isConditionFinish`, and the button's
                // interactable state is set from that variable here and each time the condition
                // system invokes the callback.
                m_conditionGroup = GameEntry.Condition.RegisterEvent(conditions, () =>
                {
                    this.m_button.interactable = isConditionFinish;
                });
            }

            private void OnClickCallBack()
            {
                if (m_record != null)
                {
                    OnItemClickCallBack?.Invoke(m_record);
                }
            }

            internal void OnReset()
            {
                // The group is nulled after logout, so a second call does not unregister again.
                if (m_conditionGroup != null)
                {
                    GameEntry.Condition.LogoutEventCallBack(m_conditionGroup);
                }
                m_record = null;
                m_conditionGroup = null;
            }
        }

        #region 编辑器区域
        [UIChild("img_black")]
        public Image m_imgBg;
        [UIChild("img_white")]
        Image m_imgBg1;
        [UIChild("img_box")]
        public Image m_iconBg;
        [UIChild("img_purple_box")]
        public Image m_countBg;
        [UIChild("txt_name")]
        public Text m_txtName;
        [UIChild("txt_stack")]
        public Text m_txtCount;
        [UIChild("txt_details")]
        public Text m_txtDesc;
        [UIChild("address")]
        public GridLayoutGroup m_gridLayoutGroup;

        /// <summary>
        /// Template row that is cloned once per drop way in `OnOpen`.
        /// </summary>
        [UIChild("address1", 0, false, typeof(AddressItem))]
        public AddressItem m_addressItemProfab;

        [UIChild("txt_get")]
        public Text m_txtTips;
        #endregion

        /// <summary>
        /// Created on the prefab loaded in `OnOpen` and destroyed in `OnReset`, so it is null
        /// whenever the form is closed.
        /// </summary>
        private UIPublicIconItem m_uiPublicIconItem;

        private DBObject m_info;

        /// <summary>
        /// Tracks the cloned rows so `OnReset` can unregister and destroy each one.
        /// </summary>
        private List<AddressItem> m_addressItems = new List<AddressItem>();

        TipsType tipsType;

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Both images receive raycasts, but only the black background has the listener that
            // closes the form.
            m_imgBg.raycastTarget = true;
            m_imgBg1.raycastTarget = true;
            m_imgBg.AddClickListener(OnBgClickCallBack);
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // 是否为卡片或Item
            if (userData is ItemInfo)
            {
                // Any `userData` that is not an `ItemInfo`, including null, is treated as a card
                // here; a null or non-`DBObject` value is then stopped by the check below.
                tipsType = TipsType.item;
            }
            else
            {
                tipsType = TipsType.card;
            }

            m_info = (userData) as DBObject;

            if(m_info == null)
            {
                // Returning here skips the prefab load, so the form opens with no content filled
                // in.
                return;
            }

            // The fill is deferred into this action because `m_uiPublicIconItem` only exists once
            // the asynchronous prefab load completes.
            var code = new System.Action(() =>
            {
                List<int> dropWayConfigs = null;
                if (tipsType == TipsType.item)
                {
                    var itemInfo = (m_info as ItemInfo);
                    var itemConfig = ItemConfig.FindConfigByid(itemInfo.id);
                    // Fragments show as `CardFragment`, materials and plain items as `Material`,
                    // and every other item type keeps `Card`.
                    var type = RoleCardIconType.Card;
                    if (itemConfig.type == ItemConfig_Type.fragment)
                    {
                        type = RoleCardIconType.CardFragment;
                    }
                    if (itemConfig.type == ItemConfig_Type.material || itemConfig.type == ItemConfig_Type.item)
                    {
                        type = RoleCardIconType.Material;
                    }
                    m_uiPublicIconItem.SetDate(itemInfo, type,false);
                    m_txtName.text = LanguageManager.GetLanguage(itemConfig.name);
                    // For example, a count of 5 shows "Stack:5".
                    m_txtCount.text = "Stack:" + itemInfo.count;
                    m_txtDesc.text = LanguageManager.GetLanguage(itemConfig.desc);
                    m_txtTips.SetActive(itemConfig.drop_way.Count > 0);
                    dropWayConfigs = itemConfig.drop_way;
                }
                else
                {
                    var cardInfo = (m_info as CardInfo);
                    var cardConfig = CardConfig.FindConfigByid(cardInfo.id);
                    var type = RoleCardIconType.DatePre;
                    m_uiPublicIconItem.SetDate(cardInfo, type,false);
                    dropWayConfigs = cardConfig.drop_way;
                    m_txtName.text = LanguageManager.GetLanguage(cardConfig.name);
                    m_txtDesc.text = LanguageManager.GetLanguage(cardConfig.desc);
                }
                this.m_txtCount.enabled = tipsType == TipsType.item;
                this.m_countBg.enabled = tipsType == TipsType.item;

                // This later call sets the final state for both kinds, so the tip text is visible
                // exactly when there are no drop ways.
                m_txtTips.SetActive(dropWayConfigs.Count == 0);

                for (int i = 0; i < dropWayConfigs.Count; i++)
                {
                    // Each clone is parented to the grid with its scale and position reset, then
                    // subscribed and filled. It is also recorded for teardown.
                    var item = Object.Instantiate(m_addressItemProfab);
                    item.transform.SetParent(m_gridLayoutGroup.transform);
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;
                    item.SetActive(true);
                    item.OnItemClickCallBack += OnAddressItemClickCallBack;
                    item.SetData(dropWayConfigs[i]);
                    m_addressItems.Add(item);
                }

            });

            // `OnReset` nulls this field on close, so every open loads the prefab again and fills
            // the form inside the load callback.
            if (m_uiPublicIconItem == null)
            {
                GameEntry.UI.LoadUIPrefab("UIPublicIconItem", (name,go,duration, Data) => {
                    go.transform.SetParent(m_iconBg.transform);
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = Vector3.zero;
                    m_uiPublicIconItem = go.AddComponent<UIPublicIconItem>();
                    code();

                    Debug.Log("LoadUIPrefab + "+name+":"+duration+":"+ Data);
                });
            }
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Tears down rows, conditions and the icon so the next open starts from an empty grid.
            OnReset();
        }

        private void OnBgClickCallBack(PointerEventData eventData)
        {
            this.Close();
        }



        private void OnAddressItemClickCallBack(DorpWayConfig.Record record)
        {
            Debug.Log("跳转界面");
            // Any drop-way row click closes the form; the clicked record is not used here.
            this.Close();
        }


        private void OnReset()
        {
            // Each row unregisters its condition group before its GameObject is destroyed; the
            // list is then cleared and the icon and info references dropped.
            for (int i = 0; i < m_addressItems.Count; i++)
            {
                m_addressItems[i].OnReset();
                Destroy(m_addressItems[i].gameObject);
            }
            m_addressItems.Clear();
            if (m_uiPublicIconItem != null)
            {
                Destroy(m_uiPublicIconItem.gameObject);
            }
            m_uiPublicIconItem = null;
            m_info = null;
        }
    }

}
