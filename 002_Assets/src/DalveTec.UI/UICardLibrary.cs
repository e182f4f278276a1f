/*
 * Shows the player's owned cards, or their card fragments, as a scrollable three-column grid that
 * can be filtered by role and is sorted with the highest rarity first. OnOpen loads the card and
 * fragment lists from the data layer, then turns on the card tab and the "all" role toggle. Each
 * role toggle's handler filters and sorts a temp list, rebuilds the pooled grid items from it, and
 * records the current page. Data events and the tab switch re-fire the current page's toggle
 * through ItemTypeChangeRefresh. Clicking a fragment that has enough pieces opens a merge dialog
 * that sends a synthesis request; the compound event then deducts the cost locally and rebuilds
 * the grid.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Config;
using GarviRio;

using GameFramework;
using GameFramework.Event;
using DalveTec.Card;
using DalveTec.Events;
using DalveTec.Data;

using DalveTec.UI;
using DalveTec.Language;
using DalveTec.UI.Common.Public;

namespace DalveTec.UI
{
    public class UICardLibrary : UGuiForm
    {

        /// <summary>
        /// Bound by the UIChild attribute like the other tagged fields; clicking it closes the
        /// form, and OnClose then unsubscribes and resets.
        /// </summary>
        [UIChild("btn_back")]       private Button     m_returnBtn;            
        /// <summary>
        /// Every card the player owns, read from CardData on open and replaced entry by entry when
        /// update events arrive.
        /// </summary>
        List<CardInfo> m_cards = new List<CardInfo>();
        /// <summary>
        /// The filtered and sorted view of m_cards for the current role, which CreateCardItems and
        /// FindCardInfoByIndex read.
        /// </summary>
        List<CardInfo> m_tempCards = new List<CardInfo>();
        /// <summary>
        /// Every fragment-type item held, read from ItemData on open and again after a merge
        /// completes.
        /// </summary>
        List<ItemInfo> m_allItemInfos = new List<ItemInfo>();
        /// <summary>
        /// The filtered and sorted view of m_allItemInfos for the current role, which
        /// CreateCardFragmentItem and FindItemInfoByIndex read.
        /// </summary>
        List<ItemInfo> m_tempItemInfos = new List<ItemInfo>();
        /// <summary>
        /// The role page last chosen, which ItemTypeChangeRefresh uses to re-run that page; None
        /// means no page has been built since the last reset.
        /// </summary>
        PagType m_curPagType;
        /// <summary>
        /// Whether the grid shows cards or fragments; OnReset leaves it unchanged, so it carries
        /// over when the form is reopened.
        /// </summary>
        ItemType m_curItemType;

        /// <summary>
        /// Grid cells now taken from the object pool; ClearData resets them and returns them to the
        /// pool.
        /// </summary>
        List<CardItem> m_cardItems = new List<CardItem>();
        [UIChild("card", 0, false, typeof(CardItem))]
        public CardItem m_cardItemPrefab;
        List<CardFragmentItem> m_cardFragmentItems = new List<CardFragmentItem>();
        [UIChild("fragment", 0, false, typeof(CardFragmentItem))]
        public CardFragmentItem m_cardFragmentItemPrefab;

        //Toggle
        [UIChild("group3", typeof(ToggleGroup))]
        public ToggleGroup m_toggleGroup;
        [UIChild("tog_all")]
        public Toggle m_allToggle;
        [UIChild("tog_adam")]
        public Toggle m_adamToggle;
        [UIChild("tog_noah")]
        public Toggle m_noahToggle;
        [UIChild("tog_charlie")]
        public Toggle m_charlieToggle;
        [UIChild("tog_christian")]
        public Toggle m_christianToggle;
        [UIChild("txt_all")]
        public Text m_txtAll;
        [UIChild("txt_adam")]
        public Text m_txtAdam;
        [UIChild("txt_noah")]
        public Text m_txtNoah;
        [UIChild("txt_charlie")]
        public Text m_txtCharlie;
        [UIChild("txt_christian")]
        public Text m_txtChristian;
        Color m_toggleColor;

        [UIChild("group4", typeof(ToggleGroup))]
        public ToggleGroup m_toggleGroup1;
        [UIChild("tog_my")]
        public Toggle m_cardToggle;
        [UIChild("tog_fragment")]
        public Toggle m_fragmentToggle;
        [UIChild("txt_my")]
        public Text m_txtCard;
        [UIChild("txt_fragment")]
        public Text m_txtCardFragment;
        Color m_cardSelectColor;
        Color m_cardNoSelectColor;

        [UIChild("btn_money")]
        public Button m_btnMoney;
        [UIChild("btn_diamond")]
        public Button m_btnDiamond;
        [UIChild("txt_money")]
        public Text m_txtGold;
        [UIChild("txt_diamond")]
        public Text m_txtDiamond;

        [UIChild("Content")]
        public RectTransform m_content;

        [UIChild("grid_card")]
        public GridLayoutGroup m_gridLayoutGroup;


        CardData m_cardProfile;
        ItemData m_itemProfile;


        /// <summary>
        /// Counts the sprite-load callbacks from card items; OnOpen sets it to 0 and
        /// OnCardItemLoadFinish compares it with the card count.
        /// </summary>
        int m_cardItemLoadCount;

        /// <summary>
        /// Runs once when the form is created: it sets fixed labels, binds the toggles to their
        /// groups and listeners, and stores the text colours the toggles switch between.
        /// </summary>
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Both currency buttons are hidden here, so their listeners only run if something else
            // shows them again.
            this.m_btnMoney.SetActive(false);
            this.m_btnDiamond.SetActive(false);

            this.m_btnMoney.onClick.AddListener(() => { GameEntry.Buy.InquireBuy(1, 0); });
            this.m_btnDiamond.onClick.AddListener(() => { });

            // With the pivot at the top edge, the height SetConent assigns makes the content grow
            // downward, and a zero anchored position shows the first row.
            this.m_content.SetPivotAndStayPosition(Vector2.up);
            m_txtCard.text = "Memories";
            m_txtCardFragment.text = "Fragments";
            m_txtAdam.text     =  "Ben";
            m_txtCharlie.text  =  "Charlie";
            m_txtNoah.text     =  "Noah";
            m_txtChristian.text=  "Adam";

            m_returnBtn.onClick.AddListener(OnReturnClickCallBack);
            // When switch-off is disallowed, one role toggle and one tab toggle stay on, so a page
            // and an item type are always selected after OnOpen.
            m_toggleGroup.allowSwitchOff = false;
            m_toggleGroup1.allowSwitchOff = false;

            //解决射线问题 必须渲染才能有射线
            m_allToggle.image.raycastTarget = true;
            m_adamToggle.image.raycastTarget = true;
            m_noahToggle.image.raycastTarget = true;
            m_charlieToggle.image.raycastTarget = true;
            m_christianToggle.image.raycastTarget = true;
            m_cardToggle.image.raycastTarget = true;
            m_fragmentToggle.image.raycastTarget = true;

            // Every toggle starts off, so the isOn = true calls in OnOpen are real changes and
            // raise onValueChanged.
            m_allToggle.isOn = false;
            m_adamToggle.isOn = false;
            m_noahToggle.isOn = false;
            m_charlieToggle.isOn = false;
            m_christianToggle.isOn = false;
            m_cardToggle.isOn = false;
            m_fragmentToggle.isOn = false;

            m_allToggle.group = m_toggleGroup;
            m_adamToggle.group = m_toggleGroup;
            m_noahToggle.group = m_toggleGroup;
            m_charlieToggle.group = m_toggleGroup;
            m_christianToggle.group = m_toggleGroup;

            m_cardToggle.group = m_toggleGroup1;
            m_fragmentToggle.group = m_toggleGroup1;

            // The designer-set colours are stored so that a deselected label can get its original
            // colour back.
            m_toggleColor = m_txtAll.color;
            m_cardSelectColor = m_txtCard.color;
            // A fixed colour for the tab label that is not selected; the selected colour comes
            // from the designer's value above.
            m_cardNoSelectColor = new Color(142.0f/255.0f, 142.0f / 255.0f, 147.0f / 255.0f);

            m_allToggle.onValueChanged.AddListener(OnToggleAllClickCallBack);
            m_adamToggle.onValueChanged.AddListener(OnToggleAdamClickCallBack);
            m_noahToggle.onValueChanged.AddListener(OnToggleNoahClickCallBack);
            m_charlieToggle.onValueChanged.AddListener(OnToggleCharlieClickCallBack);
            m_christianToggle.onValueChanged.AddListener(OnToggleChristianClickCallBack);
            m_cardToggle.onValueChanged.AddListener(OnToggleCardClickCallBack);
            m_fragmentToggle.onValueChanged.AddListener(OnToggleCardFragmentClickCallBack);

            // Tells the shared currency display to show gold and diamond on the left while this
            // form is open.
            NeedDiamondParam = new UIDiamondParam()
            {
                m_ViewDirection = UIDiamondDirection.Left,
                m_ViewItemList = new List<UIDiamondItem>()
                {
                    UIDiamondItem.Gold,
                    UIDiamondItem.Diamond,
                },
            };
        }

        /// <summary>
        /// Subscribes to the events, loads the data and selects the default tab and page; OnClose
        /// undoes the subscriptions.
        /// </summary>
        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            GameEntry.Event.Subscribe(ItemChangedEventArgs.EventID, OnItemChanged);
            GameEntry.Event.Subscribe(CompoundResolveItemEventArgs.EventID, OnCardFragmentItemClickCallBack);
            GameEntry.Event.Subscribe(UpdateCardLevelEventArgs.EventId, OnUpdateCardLevelCallBack);
            GameEntry.Event.Subscribe(UpdateCardInfoEventArgs.EventId, OnUpdateCardInfoCallBack);

            // The counter is reset before any card item can report a loaded sprite, so the total
            // starts at zero on each open.
            m_cardItemLoadCount = 0;
            m_itemProfile = GameEntry.Data.GetData<global::DalveTec.Data.ItemData>();
            m_cardProfile = GameEntry.Data.GetData<global::DalveTec.Data.CardData>();
            m_allItemInfos = m_itemProfile.FindItemInfosByType(Config.ItemConfig_Type.fragment);
            m_cards = m_cardProfile.GetAllCardInfo();
            // The asset-loading phase only begins when there are cards, because with no cards
            // OnCardItemLoadFinish is never called to end it.
            if (m_cards.Count > 0)
            {
                BeginLoadAsset();
            }

            m_txtCardFragment.color = m_cardNoSelectColor;
            // The tab toggle is set before the role toggle so that m_curItemType is already Card
            // when the "all" handler filters. On first open m_curPagType is None, so the refresh
            // that the tab change starts does nothing and the role toggle builds the grid.
            m_cardToggle.isOn = true;
            m_allToggle.isOn = true;
        }

        protected internal override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Swaps in the updated card by matching id; if no card matches, the list stays as it is,
        /// but the current page is still rebuilt.
        /// </summary>
        void OnUpdateCardLevelCallBack(object sender, GameEventArgs e)
        {
            var ne = e as UpdateCardLevelEventArgs;
            for (int i = 0; i < m_cards.Count; i++)
            {
                if (m_cards[i].id == ne.CurCardInfo.id)
                {
                    m_cards[i] = ne.CurCardInfo;
                    break;
                }
            }
            ItemTypeChangeRefresh();
        }

        /// <summary>
        /// Does the same as the level handler but for a general card-info update: it replaces by id
        /// and then rebuilds the current page.
        /// </summary>
        void OnUpdateCardInfoCallBack(object sender, GameEventArgs e)
        {
            var ne = e as UpdateCardInfoEventArgs;
            for (int i = 0; i < m_cards.Count; i++)
            {
                if (m_cards[i].id == ne.CardInfo.id)
                {
                    m_cards[i] = ne.CardInfo;
                    break;
                }
            }
            ItemTypeChangeRefresh();
        }


        /// <summary>
        /// Runs once per card item whose icon sprite has loaded. When the count reaches the number
        /// of owned cards, the loading phase opened in OnOpen is closed.
        /// </summary>
        void OnCardItemLoadFinish()
        {
            m_cardItemLoadCount++;
            if (m_cardItemLoadCount == m_cards.Count)
            {
                EndLoadAsset();
            }
        }

        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        /// <summary>
        /// Unsubscribes every handler that OnOpen added, then releases the grid items and clears
        /// the card lists and toggle state.
        /// </summary>
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);

            GameEntry.Event.Unsubscribe(ItemChangedEventArgs.EventID, OnItemChanged);
            GameEntry.Event.Unsubscribe(CompoundResolveItemEventArgs.EventID, OnCardFragmentItemClickCallBack);
            GameEntry.Event.Unsubscribe(UpdateCardLevelEventArgs.EventId, OnUpdateCardLevelCallBack);
            GameEntry.Event.Unsubscribe(UpdateCardInfoEventArgs.EventId, OnUpdateCardInfoCallBack);
            
            OnReset();
        }

        void OnItemChanged(object sender, GameEventArgs e)
        {
        }

        void OnReturnClickCallBack()
        {
            Close();
        }

        /// <summary>
        /// The role handlers below differ only in the role number passed to the filter (0 means
        /// every role, 1–4 match CardConfig.role) and in the page they record. Only the "on" edge
        /// filters, rebuilds and records the page; the "off" edge only recolours the label.
        /// </summary>
        void OnToggleAllClickCallBack(bool isSelect)
        {
            m_txtAll.color = isSelect ? Color.white : m_toggleColor;
            if (isSelect)
            {
                ScreenedCardInfosByRole(0);
                OnRefresh();
                m_curPagType = PagType.All;
            }
        }

        void OnToggleAdamClickCallBack(bool isSelect)
        {
            m_txtAdam.color = isSelect ? Color.white : m_toggleColor;
            if (isSelect)
            {
                ScreenedCardInfosByRole(1);
                OnRefresh();
                m_curPagType = PagType.Adam;
            }
        }

        void OnToggleCharlieClickCallBack(bool isSelect)
        {
            m_txtCharlie.color = isSelect ? Color.white : m_toggleColor;
            if (isSelect)
            {

                ScreenedCardInfosByRole(2);
                OnRefresh();
                m_curPagType = PagType.Charlie;
            }
        }

        void OnToggleNoahClickCallBack(bool isSelect)
        {
            m_txtNoah.color = isSelect ? Color.white : m_toggleColor;
            if (isSelect)
            {

                ScreenedCardInfosByRole(3);
                OnRefresh();
                m_curPagType = PagType.Noah;
            }
        }

        void OnToggleChristianClickCallBack(bool isSelect)
        {
            m_txtChristian.color = isSelect ? Color.white : m_toggleColor;
            if (isSelect)
            {

                ScreenedCardInfosByRole(4);
                OnRefresh();
                m_curPagType = PagType.Christiam;
            }
        }

        /// <summary>
        /// A tab change does not rebuild the grid itself. It records the new item type and re-fires
        /// the current role page, which filters the list for that type. The early return skips a
        /// rebuild when the type does not change.
        /// </summary>
        void OnToggleCardClickCallBack(bool isSelect)
        {
            m_txtCard.color = isSelect ? m_cardSelectColor : m_cardNoSelectColor;
            if (isSelect)
            {
                if (m_curItemType == ItemType.Card) { return; }
                m_curItemType = ItemType.Card;
                ItemTypeChangeRefresh();
              
            }
        }

        void OnToggleCardFragmentClickCallBack(bool isSelect)
        {
            m_txtCardFragment.color = isSelect ? m_cardSelectColor : m_cardNoSelectColor;
            if (isSelect)
            {
                if (m_curItemType == ItemType.CardFragment) { return; }
                // The fragment tab also asks ItemData to resolve fragment items before the grid is
                // rebuilt.
                m_itemProfile.RequestResolveItem(ItemConfig_Type.fragment);
                m_curItemType = ItemType.CardFragment;

                ItemTypeChangeRefresh();
            }
        }

        /// <summary>
        /// Re-runs the current role page. Setting isOn to true on a toggle that is already on
        /// raises no onValueChanged, so that case invokes the listeners directly; a toggle that is
        /// off is turned on, and the group then raises the event. With PagType.None nothing
        /// happens.
        /// </summary>
        void ItemTypeChangeRefresh()
        {
            switch (m_curPagType)
            {
                case PagType.None:
                    break;
                case PagType.All:
                    if (m_allToggle.isOn) 
                    {
                        m_allToggle.onValueChanged.Invoke(true);
                    }
                    else
                    {
                        m_allToggle.isOn = true;
                    }
                    
                    break;
                case PagType.Adam:
                    if (m_adamToggle.isOn)
                    {
                        m_adamToggle.onValueChanged.Invoke(true);
                    }
                    else
                    {
                        m_adamToggle.isOn = true;
                    }
                    break;
                case PagType.Noah:
                    if (m_noahToggle.isOn)
                    {
                        m_noahToggle.onValueChanged.Invoke(true);
                    }
                    else
                    {
                        m_noahToggle.isOn = true;
                    }
                    break;
                case PagType.Charlie:
                    if (m_charlieToggle.isOn)
                    {
                        m_charlieToggle.onValueChanged.Invoke(true);
                    }
                    else
                    {
                        m_charlieToggle.isOn = true;
                    }
                    break;
                case PagType.Christiam:
                    if (m_christianToggle.isOn)
                    {
                        m_christianToggle.onValueChanged.Invoke(true);
                    }
                    else
                    {
                        m_christianToggle.isOn = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fills m_tempCards with owned cards whose config role equals role, or with all cards when
        /// role is 0. It then sorts them with rarity descending, then level descending, then id
        /// descending.
        /// </summary>
        void SortCardInfo(int role)
        {
            m_tempCards.Clear();
            for (int i = 0; i < m_cards.Count; i++)
            {
                if (role == 0)
                {
                    m_tempCards.Add(m_cards[i]);
                }
                else
                {
                    var info = CardConfig.FindConfigByid(m_cards[i].id);
                    if (info.role == role)
                    {
                        m_tempCards.Add(m_cards[i]);
                    }
                }
            }

            // Compare returns 1 when the first value is smaller, so larger values come first. For
            // example, rare 4 against rare 2 gives -1, which puts the rare-4 card earlier; with
            // equal rarity, level 10 against level 12 gives 1, which puts the level-12 card
            // earlier.
            m_tempCards.Sort((CardInfo item1, CardInfo item2) =>
            {
                var card1 = CardConfig.FindConfigByid(item1.id);
                var card2 = CardConfig.FindConfigByid(item2.id);
                return Compare(card1.rare, card2.rare, item1.level, item2.level, item1.id, item2.id);
            });
        }

        /// <summary>
        /// Does the same as SortCardInfo for fragments. The card a fragment belongs to is found
        /// through the count of the first use effect in its item config, and that card's role and
        /// rarity decide filtering and order.
        /// </summary>
        void SortCardFragmentInfo(int role)
        {
            m_tempItemInfos.Clear();
            for (int i = 0; i < m_allItemInfos.Count; i++)
            {
                if (role == 0)
                {
                    m_tempItemInfos.Add(m_allItemInfos[i]);
                }
                else
                {
                    var info = ItemConfig.FindConfigByid(m_allItemInfos[i].id);
                    var card = CardConfig.FindConfigByid(info.use_effect[0].count);
                    if (card.role == role)
                    {
                        m_tempItemInfos.Add(m_allItemInfos[i]);
                    }
                }
            }

            m_tempItemInfos.Sort((ItemInfo item1, ItemInfo item2) =>
            {
                var info1 = ItemConfig.FindConfigByid(item1.id);
                var info2 = ItemConfig.FindConfigByid(item2.id);
                var card1 = CardConfig.FindConfigByid(info1.use_effect[0].count);
                var card2 = CardConfig.FindConfigByid(info2.use_effect[0].count);

                // Fragments are ordered by card rarity descending and then by item id descending;
                // the level tie-break is not used here.
                return Compare(card1.rare, card2.rare, item1.id, item2.id);
            });
        }

        /// <summary>
        /// Builds a two-key comparison for List.Sort in which smaller keys sort later: it returns 1
        /// when num1 &lt; num2, returns -1 when num1 &gt; num2, and otherwise decides by num3
        /// against num4 in the same way, with 0 only when both pairs are equal.
        /// </summary>
        int Compare(int num1, int num2, int num3, int num4)
        {
            if (num1 < num2)
            {
                return 1;
            }
            else if (num1 == num2)
            {
                if (num3 < num4)
                {
                    return 1;
                }
                else if (num3 == num4)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Sends the role filter to the list for the current item type; with ItemType.None neither
        /// temp list is refilled.
        /// </summary>
        void ScreenedCardInfosByRole(int role)
        {
            switch (m_curItemType)
            {
                case ItemType.Card:
                    SortCardInfo(role);
                    break;
                case ItemType.CardFragment:
                    SortCardFragmentInfo(role);
                    break;
                case ItemType.None:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads from the filtered and sorted card view, so the same index can give different cards
        /// on different role pages; an index at or past the end gives null.
        /// </summary>
        internal CardInfo FindCardInfoByIndex(int index)
        {
            if (index < m_tempCards.Count)
            {
                return m_tempCards[index];
            }
            return null;
        }

        /// <summary>
        /// Does the same as FindCardInfoByIndex for the filtered fragment view.
        /// </summary>
        internal ItemInfo FindItemInfoByIndex(int index)
        {
            if (index < m_tempItemInfos.Count)
            {
                return m_tempItemInfos[index];
            }
            return null;
        }

        /// <summary>
        /// Builds a three-key comparison with the same descending rule as the four-argument
        /// overload: each pair is checked only when all earlier pairs are equal, and 0 is returned
        /// only when all three pairs are equal.
        /// </summary>
        int Compare(int num1, int num2, int num3, int num4, int num5, int num6)
        {
            if (num1 < num2)
            {
                return 1;
            }
            else if (num1 == num2)
            {
                if (num3 < num4)
                {
                    return 1;
                }
                else if (num3 == num4)
                {
                    if (num5 < num6)
                    {
                        return 1;
                    }
                    else if (num5 == num6)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Releases the old cells, scrolls back to the top and builds cells for the current item
        /// type from its temp list. The row count assumes three cells per row; for example, 7 items
        /// give Ceil(7/3.0) = 3 rows.
        /// </summary>
        void OnRefresh()
        {
            ClearData();
            m_content.anchoredPosition = Vector2.zero;
            if (m_curItemType == ItemType.Card)
            {
                CreateCardItems();
                SetConent(Mathf.Ceil(m_cardItems.Count / 3.0f));
            }

            if (m_curItemType == ItemType.CardFragment)
            {
                CreateCardFragmentItem();
                SetConent(Mathf.Ceil(m_cardFragmentItems.Count / 3.0f));
            }
        }

        /// <summary>
        /// The height works out to row × (cellSize.y + spacing.y). With 3 rows, a cell height of
        /// 300 and spacing of 20, that is 900 + 40 + 20 = 960. With 0 rows it is 0 + (-20) + 20 =
        /// 0. A width of 0 leaves the width set by the anchors.
        /// </summary>
        void SetConent(float row)
        {
            Debug.Log("一共有几行卡牌"+ row);
            float num = row * m_gridLayoutGroup.cellSize.y + (row - 1)*m_gridLayoutGroup.spacing.y + m_gridLayoutGroup.spacing.y;
            m_content.sizeDelta = new Vector2(0, num);
        }

        /// <summary>
        /// Each non-null card in the filtered view gets a pooled cell under the grid, with its
        /// scale and position reset so the layout group can place it. The load callback is attached
        /// before SetData because SetData starts the sprite load that raises it.
        /// </summary>
        void CreateCardItems()
        {
            for (int i =0;i< m_tempCards.Count;i++)
            {
                if (m_tempCards[i] != null)
                {
                    var item = GameEntry.GOPool.GetGameObjectByPrefab<CardItem>(m_cardItemPrefab);
                    item.transform.SetParent(m_gridLayoutGroup.transform);
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;
                    item.SetActive(true);

                    item.OnLoadFinished += OnCardItemLoadFinish;
                    item.SetData(m_tempCards[i]);
                    m_cardItems.Add(item);
                }
            }

         
        }

        /// <summary>
        /// Builds fragment cells the same way. Each cell is given this form so that a click on it
        /// comes back to OnCardFragmentItemClickCallBack.
        /// </summary>
        void CreateCardFragmentItem()
        {
            for (int i = 0; i < m_tempItemInfos.Count; i++)
            {
                if (m_tempItemInfos[i] != null)
                {
                    var item = GameEntry.GOPool.GetGameObjectByPrefab<CardFragmentItem>(m_cardFragmentItemPrefab);
                    item.transform.SetParent(m_gridLayoutGroup.transform);
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;
                    item.SetActive(true);

                    item.SetData(m_tempItemInfos[i],this);
                    m_cardFragmentItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Opens the card details form for a non-null card; null is ignored.
        /// </summary>
        internal void OnCardItemClickCallBack(CardInfo cardInfo)
        {
            if (cardInfo != null)
            {
                GameEntry.UI.OpenUIForm<UICardDetails>(cardInfo);
            }
        }

        /// <summary>
        /// Marks a merge that is waiting for its compound event. It is set when the merge dialog
        /// opens and cleared after the cost is deducted or on reset.
        /// </summary>
        ItemInfo m_itemInfo;
        /// <summary>
        /// When the fragment count is below the number of pieces the card needs, this opens a tips
        /// form; for example, 30 of 50 pieces opens the tips. Otherwise it opens an OK/Cancel
        /// dialog showing the coin cost and the card's localized name. OK sends a synthesis request
        /// only if enough of the merge currency is held, and otherwise shows a notice.
        /// </summary>
        internal void OnCardFragmentItemClickCallBack(ItemInfo info)
        {
            if (info != null)
            {
                var itemCfg = ItemConfig.FindConfigByid(info.id);
                var cardConfig = CardConfig.FindConfigByid(itemCfg.use_effect[0].count);
                if (info.count < cardConfig.piece.num)
                {
                    GameEntry.UI.OpenUIForm<UIGoodsTips>(UIGroup.Default, false, info);
                }
                else
                {
                    m_itemInfo = info;
                    var ok = new System.Action(() =>
                    {
                        bool sufficient = m_itemProfile.CheckItemCountById(cardConfig.piece.coinid, cardConfig.piece.coinnum);
                        if (sufficient)
                        {
                            var request = new CardSynthesisRequest
                            {
                                cardId = cardConfig.id,
                            };
                            GameEntry.Net.Send(request);
                        }
                        else
                        {
                            GameNotice.Instance.AddNotice(global::DalveTec.UI.Common.Public.GameNotice.NoticeType.PublicTip,
                                LanguageManager.GetLanguage("coin_insufficient"));
                        }
                    });
                    GameEntry.UI.OpenUIForm<UIDialogOkCancle>(UIGroup.Popup, false,
                        new UIDialogOkCancle.DialogData("merge_card", new object[]
                        {
                            cardConfig.piece.coinnum,
                            LanguageManager.GetLanguage(cardConfig.name)
                        })
                        {
                            onOK = ok,
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Handles the compound event after a merge. It is ignored unless a merge is waiting. It
        /// deducts the card's piece count of fragments and its coin cost from local item data,
        /// clears the waiting marker, reloads the fragment and card lists, and rebuilds the current
        /// page.
        /// </summary>
        void OnCardFragmentItemClickCallBack(object sender, GameEventArgs e)
        {
            if (m_itemInfo != null)
            {
                var itemCfg = ItemConfig.FindConfigByid(m_itemInfo.id);
                var cardConfig = CardConfig.FindConfigByid(itemCfg.use_effect[0].count);
                GameEntry.Data.GetData<global::DalveTec.Data.ItemData>().RemoveItem(cardConfig.piece.id, cardConfig.piece.num);
                GameEntry.Data.GetData<global::DalveTec.Data.ItemData>().RemoveItem(cardConfig.piece.coinid, cardConfig.piece.coinnum);
                m_itemInfo = null;
                m_allItemInfos = m_itemProfile.FindItemInfosByType(Config.ItemConfig_Type.fragment);
                m_cards = m_cardProfile.GetAllCardInfo();

                ItemTypeChangeRefresh();
            }
        }

        /// <summary>
        /// Each cell is reset before it goes back to the pool, so a reused cell starts without star
        /// objects or old data.
        /// </summary>
        void ClearData()
        {
            for (int i =0;i< m_cardItems.Count;i++)
            {
                m_cardItems[i].OnReset();
                GameEntry.GOPool.ReleaseObject(m_cardItems[i].gameObject);
            }
            m_cardItems.Clear();

            for (int i = 0; i < m_cardFragmentItems.Count; i++)
            {
                m_cardFragmentItems[i].OnReset();
                GameEntry.GOPool.ReleaseObject(m_cardFragmentItems[i].gameObject);
            }
            m_cardFragmentItems.Clear();
        }

        /// <summary>
        /// Called from OnClose: it releases the cells, clears the card lists and turns every toggle
        /// off, so OnOpen's isOn = true calls raise events again next time. PagType.None stops
        /// ItemTypeChangeRefresh until a role toggle is chosen.
        /// </summary>
        void OnReset()
        {
            ClearData();
            m_cards.Clear();
            m_tempCards.Clear();

            m_allToggle.isOn = false;
            m_adamToggle.isOn = false;
            m_noahToggle.isOn = false;
            m_charlieToggle.isOn = false;
            m_christianToggle.isOn = false;
            m_cardToggle.isOn = false;
            m_fragmentToggle.isOn = false;
            m_itemInfo = null;
            m_curPagType = PagType.None;
        }

        /// <summary>
        /// Tells which list the grid shows; None skips filtering in ScreenedCardInfosByRole.
        /// </summary>
        public enum ItemType
        {
            None,
            Card,
            CardFragment

        }

        /// <summary>
        /// Names the role page that ItemTypeChangeRefresh re-fires; None means no page is active.
        /// </summary>
        public enum PagType
        {
            None,
            All,
            Adam,
            Noah,
            Charlie,
            Christiam

        }

        /// <summary>
        /// A grid cell for one card: it shows the level, one rarity frame, a row of stars and the
        /// card icon, and raises OnLoadFinished when the icon sprite has loaded. Clicking the icon
        /// opens the details form.
        /// </summary>
        public class CardItem : MonoBehaviour
        {
            [UIChild("img_npc")]        public Image      m_npcIcon;
            [UIChild("img_purple")]     public Image      m_imgPurple;
            [UIChild("img_orange")]     public Image      m_imgOrange;
            [UIChild("img_blue")]       public Image      m_imgBlue;
            [UIChild("img_green")]      public Image      m_imgGreen;
            [UIChild("grid_star")]      public GridLayoutGroup m_gridLayoutGroup;
            [UIChild("star", 0, true, typeof(StarItem))]
            public StarItem m_star;
            [UIChild("txt_lv_number")]  public Text       m_lv;
            CardInfo m_cardInfo;
            List<StarItem> m_starItems = new List<StarItem>();
            public event System.Action OnLoadFinished;

            void Awake()
            {
                this.BindUIChildren();
                m_npcIcon.AddClickListener(OnIconClickCallBack);
                // The star child acts as a template that is cloned for each star, so it is hidden
                // itself.
                m_star.SetActive(false);
            }

            void OnIconClickCallBack()
            {
                if (m_cardInfo != null)
                {
                    GameEntry.UI.OpenUIForm<UICardDetails>(m_cardInfo);
                }
            }

            /// <summary>
            /// Only the frame whose rarity equals 1–4 is enabled, and any other rarity shows no
            /// frame. The rarity config gives the number of stars; for example, rare_max_star 5
            /// with card star 3 gives three full stars and two small ones.
            /// </summary>
            internal void SetData(CardInfo info)
            {
                this.m_cardInfo = info;
                var cardCfg = CardConfig.FindConfigByid(m_cardInfo.id);
                var rareCfg = CardAttrConfig.FindConfigByid(cardCfg.rare);
                m_lv.text = "" + m_cardInfo.level;
                m_imgOrange.enabled = (cardCfg.rare == 4);
                m_imgPurple.enabled = (cardCfg.rare == 3);
                m_imgBlue.enabled = (cardCfg.rare == 2);
                m_imgGreen.enabled = (cardCfg.rare == 1);

                for (int i = 0; i < rareCfg.rare_max_star; i++)
                {
                    var star = Instantiate(m_star);
                    star.transform.SetParent(m_gridLayoutGroup.transform);
                    star.transform.localScale = Vector3.one;
                    star.transform.localPosition = Vector3.zero;
                    star.SetActive(true);

                    star.SetData(i < m_cardInfo.star);
                    m_starItems.Add(star);
                }

                // The load event is raised from the sprite callback, so OnCardItemLoadFinish
                // counts loads that have finished, not cells created.
                GameEntry.UI.ChangeSprite(m_npcIcon, cardCfg.bg.bg1, () => { OnLoadFinished?.Invoke(); });
            }

            /// <summary>
            /// The star objects are destroyed, not pooled, so that SetData on a reused cell does
            /// not add to stars left from an earlier card.
            /// </summary>
            internal void OnReset()
            {
                for (int i =0;i< m_starItems.Count;i++)
                {
                    Destroy(m_starItems[i].gameObject);
                }
                m_starItems.Clear();
                m_cardInfo = null;
            }
        }

        /// <summary>
        /// A grid cell for one fragment item: it shows the card icon, the rarity frame, the count
        /// against the pieces needed and a fill bar. A click is forwarded to the owning form.
        /// </summary>
        public class CardFragmentItem : MonoBehaviour
        {
            [UIChild("img_npc")]          public Image      m_npcIcon;
            [UIChild("img_purple")]       public Image      m_imgPurple;
            [UIChild("img_orange")]       public Image      m_imgOrange;
            [UIChild("img_blue")]         public Image      m_imgBlue;
            [UIChild("img_green")]        public Image      m_imgGreen;
            [UIChild("img_pink_fargment")]public Image      m_imgBar;
            [UIChild("txt_fragment_number")] public Text    m_txtCount;

            ItemInfo m_itemInfo;
            UICardLibrary m_uiCardLibrary;
            void Awake()
            {
                this.BindUIChildren();
                m_npcIcon.AddClickListener(OnIconClickCallBack);
            }

            void OnIconClickCallBack()
            {
                if (m_itemInfo != null)
                {
                    m_uiCardLibrary.OnCardFragmentItemClickCallBack(m_itemInfo);
                }
            }

            internal void SetData(ItemInfo info, UICardLibrary uiCardLibrary)
            {
                m_uiCardLibrary = uiCardLibrary;
                this.m_itemInfo = info;
                var configInfo = ItemConfig.FindConfigByid(m_itemInfo.id);

                var cardCfg = CardConfig.FindConfigByid(configInfo.use_effect[0].count);
                GameEntry.UI.ChangeSprite(m_npcIcon, cardCfg.bg.bg1);

                m_imgOrange.enabled = (cardCfg.rare == 4);
                m_imgPurple.enabled = (cardCfg.rare == 3);
                m_imgBlue.enabled = (cardCfg.rare == 2);
                m_imgGreen.enabled = (cardCfg.rare == 1);

                // For example, a count of 30 with 50 pieces needed shows "30/50" and a fill of
                // 0.6. The cast to float keeps the division from being integer division, and a
                // count above the requirement gives a fill above 1.
                m_txtCount.text = m_itemInfo.count + "/" + cardCfg.piece.num;

                m_imgBar.fillAmount = (float)m_itemInfo.count / cardCfg.piece.num;
            }

            /// <summary>
            /// Clears the item and the back-reference so that a pooled cell does not forward clicks
            /// for an old item.
            /// </summary>
            internal void OnReset()
            {
                m_itemInfo = null;
                m_uiCardLibrary = null;
            }
        }

        /// <summary>
        /// Shows one star slot as either a full star or a small one, with only one of the two
        /// images enabled at a time.
        /// </summary>
        public class StarItem : MonoBehaviour
        {
            [UIChild("img_star_small")]  public Image m_imgSmall;
            [UIChild("img_star")]       public Image m_star;

            void Awake()
            {
                this.BindUIChildren();
            }

            internal void SetData(bool fullStar)
            {
                m_imgSmall.enabled = !fullStar;
                m_star.enabled = fullStar;
            }
        }

    }
}
