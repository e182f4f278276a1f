/*
 * Runs the screen where the player picks up to three cards before a level or dungeon run, then
 * sends the start request and passes the picks to UILive. OnOpen loads the player's cards: all of
 * them for a level, and for any other type only those whose config role equals the param. SetData
 * then builds the paged CardItem grids, the three empty CardItemBig slots and the
 * favourite-attribute toggles. Tapping a list card fills the first empty slot or empties its own
 * slot, and every change reruns OnTheFourPropertyChange, which sums the slotted cards' stats and
 * gates the live button. Sort toggles reorder m_cardConfigs and SortRefresh rebinds the list items
 * in that order. OnClose unsubscribes and OnReset destroys all spawned objects, so the next OnOpen
 * starts empty.
 */
using GameFramework.Event;
using GarviRio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DalveTec.Events;
using DalveTec.Data;
using UnityEngine.EventSystems;
using System;
using Config;

namespace DalveTec.UI
{
    /// <summary>
    /// The form runs OnInit, then OnOpen, OnOpened and OnClose for each showing. Per-showing state
    /// lives in the lists below, and OnReset empties them.
    /// </summary>
    public class UILiveNpc : UGuiForm
    {
        [UIChild("this")]
        public Animation m_animation;
        [UIChild("img_pink")]
        Image m_imgBg1;
        [UIChild("img_gray")]
        Image m_imgBg2;
        [UIChild("txt_demand")]
        public Text m_needAttribute;

        [UIChild("grid_demand")]
        public GridLayoutGroup m_attributeLayoutGroup;
        /// <summary>
        /// Template only. CreateAttributeItem clones it for each favourite attribute, and only the
        /// clones are tracked and destroyed.
        /// </summary>
        [UIChild("demand", 0, false, typeof(AttributeItem))]
        public AttributeItem m_attribute_Prefab;

        [UIChild("btn_live")]
        public Button m_liveBtn;
        [UIChild("headbig", 0, false, typeof(CardItemBig))]
        public CardItemBig m_cardBigItem_Prefab;
        [UIChild("head", 0, false, typeof(CardItem))]
        public CardItem m_cardItem_Prefab;
        [UIChild("charm")]
        public Toggle m_charmTog;
        [UIChild("txt_charmnumber1")]
        public Text m_charmNum;
        [UIChild("img_pinkcharm1")]
        public Image m_charmImg;
        [UIChild("skill")]
        public Toggle m_skillTog;
        [UIChild("txt_skillnumber1")]
        public Text m_skillNum;
        [UIChild("img_pinkskill1")]
        public Image m_skillImg;
        [UIChild("humor")]
        public Toggle m_humorTog;
        [UIChild("txt_humornumber1")]
        public Text m_humorNum;
        [UIChild("img_pinkhumor1")]
        public Image m_humorImg;
        [UIChild("creative")]
        public Toggle m_creativeTog;
        [UIChild("txt_creativenumber1")]
        public Text m_creativeNum;
        [UIChild("img_pinkcreative1")]
        public Image m_creativeImg;
        [UIChild("all")]
        public ToggleGroup m_toggleGroup;
        [UIChild("tog_all")]
        public Toggle m_sortAllBtn;
        [UIChild("tog_charm")]
        public Toggle m_sortCharmBtn;
        [UIChild("tog_skill")]
        public Toggle m_sortSkillBtn;
        [UIChild("tog_humor")]
        public Toggle m_sortHumorBtn;
        [UIChild("tog_creative")]
        public Toggle m_sortCreativeBtn;
        [UIChild("txt_all1")]
        public Text m_txtAll;
        [UIChild("txt_skill1")]
        public Text m_txtSkill;
        [UIChild("txt_charm1")]
        public Text m_txtCharm;
        [UIChild("txt_humor1")]
        public Text m_txtHumor;
        [UIChild("txt_creative1")]
        public Text m_txtCreative;

        [UIChild("grid_headbig")]
        public GridLayoutGroup m_bigGridLayoutGroup;
        /// <summary>
        /// The first page grid. SetData uses it as page 0 and as the template for further pages,
        /// and OnReset keeps it while destroying the copies.
        /// </summary>
        [UIChild("grid_head", typeof(GridLayoutGroupItem))]
        public GridLayoutGroupItem m_gridLayoutGroupItem;
        [UIChild("sv_head")]
        public ScrollRect m_scrollRect;
        [UIChild("sv_head", typeof(ScrollRectPaging))]
        public ScrollRectPaging m_scrollRectPaging;
        /// <summary>
        /// Parent for cloned page grids. Its ContentSizeFitter is removed in OnInit.
        /// </summary>
        [UIChild("Content")]
        Transform m_content;
        [UIChild("group5", typeof(CardTips))]
        public CardTips m_cardTips;

        /// <summary>
        /// Label color for a sort toggle that is off; m_whiteColor marks the toggle that is on.
        /// </summary>
        Color m_redColor = new Color(0.8745098f, 0.078431375f, 0.39607844f, 1);
        Color m_whiteColor = Color.white;

        /// <summary>
        /// Order is skill, charm, humor, creative. A favourite attribute value of 1 maps to
        /// m_toggles[0] (skill) and 4 maps to m_toggles[3] (creative).
        /// </summary>
        Toggle[] m_toggles;

        /// <summary>
        /// Spawned list items in grid order. SortRefresh rebinds item i to the i-th sorted config,
        /// so the card an item shows can change on each sort.
        /// </summary>
        List<CardItem> m_cardItems = new List<CardItem>();
        List<AttributeItem> m_attributeItems = new List<AttributeItem>();
        List<CardItemBig> m_cardItemBigs = new List<CardItemBig>();
        List<GridLayoutGroupItem> m_gridLayoutGroupItems = new List<GridLayoutGroupItem>();

        /// <summary>
        /// Filled in OnOpen in the same order as m_cardConfigs. Only m_cardConfigs is reordered by
        /// sorting, so code maps between the two lists by card id rather than by index.
        /// </summary>
        List<CardInfo> m_cardInfos = new List<CardInfo>();
        List<CardConfig.Record> m_cardConfigs = new List<CardConfig.Record>();

        CardData m_cardProfile;
        UILiveParam m_curLiveType;

        /// <summary>
        /// Horizontal gap in pixels between page grids. It is used both for the content width and
        /// for each page's x position.
        /// </summary>
        float m_offset = 40;

        /// <summary>
        /// Sets up wiring that stays the same between openings: sort toggles, the live button and
        /// the page template's layout.
        /// </summary>
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);

            m_imgBg1.raycastTarget = true;
            m_imgBg2.raycastTarget = true;
            // Removing the fitter stops it from overriding the content width that SetData sets by
            // hand from the page count.
            Destroy(m_content.GetComponent<ContentSizeFitter>());

            // The show clip is played explicitly in OnOpened.
            m_animation.playAutomatically = false;

            // All sort toggles start off; SetData turns on the "all" toggle at each opening.
            m_sortAllBtn.isOn = false;
            m_sortAllBtn.image.raycastTarget = true;

            m_sortCharmBtn.isOn = false;
            m_sortCharmBtn.image.raycastTarget = true;
            m_sortSkillBtn.isOn = false;
            m_sortSkillBtn.image.raycastTarget = true;
            m_sortHumorBtn.isOn = false;
            m_sortHumorBtn.image.raycastTarget = true;
            m_sortCreativeBtn.isOn = false;
            m_sortCreativeBtn.image.raycastTarget = true;

            // Sharing one ToggleGroup keeps a single sort mode selected at a time.
            m_sortAllBtn.group = m_toggleGroup;
            m_sortCharmBtn.group = m_toggleGroup;
            m_sortSkillBtn.group = m_toggleGroup;
            m_sortHumorBtn.group = m_toggleGroup;
            m_sortCreativeBtn.group = m_toggleGroup;

            m_sortAllBtn.onValueChanged.AddListener(OnAllBtnSelectCallBack);
            m_sortCharmBtn.onValueChanged.AddListener(OnCharmBtnSelectCallBack);
            m_sortSkillBtn.onValueChanged.AddListener(OnSkillBtnSelectCallBack);
            m_sortHumorBtn.onValueChanged.AddListener(OnHumorBtnSelectCallBack);
            m_sortCreativeBtn.onValueChanged.AddListener(OnCreativeBtnSelectCallBack);

            // These four toggles only display the level's favourite attributes, so they are not
            // interactable.
            m_skillTog.interactable = false;
            m_charmTog.interactable = false;
            m_creativeTog.interactable = false;
            m_humorTog.interactable = false;

            m_toggles = new Toggle[] { m_skillTog, m_charmTog, m_humorTog, m_creativeTog };

            m_liveBtn.onClick.AddListener(OnClickLiveBtn);

            // The anchors span the parent's full height at its left edge, with a left-middle
            // pivot. A sizeDelta of (w, 0) therefore gives a full-height page w wide, and
            // anchoredPosition.x places it from the left.
            m_gridLayoutGroupItem.m_rectTransform.anchorMin = Vector2.zero;
            m_gridLayoutGroupItem.m_rectTransform.anchorMax = new Vector2(0, 1);
            m_gridLayoutGroupItem.m_rectTransform.pivot = new Vector2(0, 0.5f);

            m_gridLayoutGroupItem.m_gridLayoutGroup.padding.left = 50;
            m_gridLayoutGroupItem.m_gridLayoutGroup.spacing = new Vector2(30, 30);
        }

        /// <summary>
        /// Loads the cards this run may use and builds the screen, holding the asset-loading state
        /// until every card sprite is set.
        /// </summary>
        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // userData must be a UILiveParam; any other type throws here.
            m_curLiveType = (UILiveParam)userData;

            // Start responses arrive as events after OnClickLiveBtn sends its request. They are
            // unsubscribed in OnClose.
            GameEntry.Event.Subscribe(CommonEventArgs<DalveTec.Level.StartResponse>.EventId, OnSendResultCallBack);
            GameEntry.Event.Subscribe(CommonEventArgs<DalveTec.Dungeon.StartResponse>.EventId, OnSendDungeonResultCallBack);
            GameEntry.Event.Subscribe(CloseLiveEventArgs.EventID, OnCloseLive);

            m_cardProfile = GameEntry.Data.GetData<CardData>();
            m_cardInfos = new List<CardInfo>();

            // A level offers every card. Other types keep only cards whose config role equals the
            // integer value of param.
            if (m_curLiveType.m_curLiveType == UILiveType.level)
            {
                m_cardInfos = m_cardProfile.GetAllCardInfo();
                for (int i = 0; i < m_cardInfos.Count; i++)
                {
                    // Adds to m_cardConfigs rather than replacing it, which relies on OnReset
                    // having cleared it at the previous close.
                    m_cardConfigs.Add(CardConfig.FindConfigByid(m_cardInfos[i].id));
                }
            }
            else
            {
                List<CardInfo> list = m_cardProfile.GetAllCardInfo();
                for (int i = 0; i < list.Count; i++)
                {
                    CardConfig.Record config = CardConfig.FindConfigByid(list[i].id);
                    if ((int)m_curLiveType.param == config.role)
                    {
                        m_cardInfos.Add(list[i]);
                        m_cardConfigs.Add(config);
                    }
                }
            }

            var record = m_curLiveType.m_levelConfig;
            // The level's two favourite attributes. Each must be 1 to 4, because
            // SetFourPropertiesTendency uses value - 1 to index m_toggles.
            List<int> att = new List<int>() { record.favorite.favoriteA, record.favorite.favoriteB };

            // BeginLoadAsset pairs with EndLoadAsset. SetData's callback runs EndLoadAsset once
            // every card sprite has loaded, or at once when there are no cards.
            BeginLoadAsset();

            SetData(att, m_cardInfos, m_cardConfigs, () => 
            {
                EndLoadAsset();
            });
        }

        /// <summary>
        /// Plays the show clip, then reveals the favourite icons one by one.
        /// </summary>
        protected internal override void OnOpened(object userData)
        {
            base.OnOpened(userData);

            m_animation.Play("UILiveNpc_Show");

            var record = m_curLiveType.m_levelConfig;
            List<int> att = new List<int>() { record.favorite.favoriteA, record.favorite.favoriteB };

            // The favourites are rebuilt from the same level config that OnOpen read.
            StartCoroutine(WaitTimeShowBtn(att));

            // Brings the UILiveLike form back into focus after this one opens.
            UIExt.RefocusUIForm<UILiveLike>(GameEntry.UI);
        }

        /// <summary>
        /// Creates one AttributeItem per favourite, with delays. With two favourites, the icons
        /// appear 0.8 s and 1.0 s after the start; a third would come at 1.2 s.
        /// </summary>
        private IEnumerator WaitTimeShowBtn(List<int> att)
        {
            yield return new WaitForSeconds(0.8f);

            for (int i = 0; i < att.Count; i++)
            {
                CreateAttributeItem(att[i]);

                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// Unsubscribes before OnReset, so no start response reaches the form after its lists are
        /// cleared.
        /// </summary>
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);

            GameEntry.Event.Unsubscribe(CommonEventArgs<DalveTec.Level.StartResponse>.EventId, OnSendResultCallBack);
            GameEntry.Event.Unsubscribe(CommonEventArgs<DalveTec.Dungeon.StartResponse>.EventId, OnSendDungeonResultCallBack);
            GameEntry.Event.Unsubscribe(CloseLiveEventArgs.EventID, OnCloseLive);

            OnReset();
        }

        /// <summary>
        /// Closes the form whenever a CloseLiveEventArgs event fires while it is open.
        /// </summary>
        void OnCloseLive(object sender, GameEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Builds the screen for one opening: slots, attribute toggles, paged card list and initial
        /// sort. cardInfos and config must be parallel lists of equal length, since card i is bound
        /// to config[i]. onFinish runs once all card sprites report loaded.
        /// </summary>
        void SetData(List<int> att, List<CardInfo> cardInfos, List<CardConfig.Record> config, Action onFinish)
        {
            CreateCardItemBig();

            m_cardTips.SetData(att);
            SetFourPropertiesTendency(att);

            OnTheFourPropertyChange();

            // Nothing is slotted yet, so the live button starts disabled. OnTheFourPropertyChange
            // re-enables it once a slot holds a card with stats.
            m_liveBtn.interactable = false;

            // With no cards there is no page to build and no sprite callback will come, so
            // onFinish runs here.
            if (cardInfos.Count <= 0)
            {
                onFinish?.Invoke();
                return;
            }
            // Eight cards per page: 8 cards give 1 page, 9 give 2, and 17 give 3.
            int page = Mathf.CeilToInt(cardInfos.Count / 8f);

            m_scrollRect.normalizedPosition = Vector2.zero;
            // Content width is one page width plus one 40 px gap per page. For example, with
            // CardWidth 750 and 2 pages it is 2 * 40 + 2 * 750 = 1580.
            m_scrollRect.content.sizeDelta = new Vector2(page * m_offset + page * m_gridLayoutGroupItem.CardWidth, m_scrollRect.content.sizeDelta.y);
            m_scrollRectPaging.PageCount = page;

            // The template grid becomes page 0; only pages 1 and up are cloned.
            m_gridLayoutGroupItems.Add(m_gridLayoutGroupItem);

            for (int i = 1; i < page; i++)
            {
                GridLayoutGroupItem item = Instantiate(m_gridLayoutGroupItem);

                item.transform.SetParent(m_content);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;

                m_gridLayoutGroupItems.Add(item);
            }

            for (int i = 0; i < m_gridLayoutGroupItems.Count; i++)
            {
                // Page i sits at x = i * (CardWidth + 40), so page 1 starts 40 px after page 0
                // ends. A height of 0 with the stretched anchors means full parent height.
                m_gridLayoutGroupItems[i].m_rectTransform.sizeDelta = new Vector2(m_gridLayoutGroupItem.CardWidth, 0);
                m_gridLayoutGroupItems[i].m_rectTransform.anchoredPosition = new Vector3(m_gridLayoutGroupItems[i].m_rectTransform.sizeDelta.x * i + i * m_offset, 0);
            }

            // index is the current page. loadCount counts sprite callbacks, so onFinish fires only
            // after the last card has loaded, whatever order the loads finish in.
            int index = 0;
            int loadCount = 0;
            for (int i = 0; i < cardInfos.Count; i++)
            {
                var card = Instantiate(m_cardItem_Prefab);
                card.SetActive(true);

                card.OnDownCallBack += OnDownCallBack;
                card.OnClickCallBack += OnClickCallBack;
                card.OnUpCallBack += OnUpCallBack;

                card.SetData(cardInfos[i], config[i], () =>
                {
                    loadCount++;
                    if (loadCount == cardInfos.Count)
                    {
                        onFinish?.Invoke();
                    }
                });

                // A card goes into the current page while that page has fewer than nine children,
                // otherwise into the next page; index only moves forward.
                if (m_gridLayoutGroupItems[index].IsAddCardItem)
                {
                    m_gridLayoutGroupItems[index].AddCardItem(card);
                }
                else
                {
                    m_gridLayoutGroupItems[++index].AddCardItem(card);
                }

                m_cardItems.Add(card);
            }

            if(cardInfos.Count == 0)
            {
                onFinish?.Invoke();
            }

            m_scrollRectPaging.PageCount = page;
            // Setting isOn fires onValueChanged only when the value changes. The explicit Invoke
            // makes sure the sum sort and label color are applied even when the toggle was already
            // on from an earlier opening.
            m_sortAllBtn.isOn = true;
            if (m_sortAllBtn.isOn)
            {
                m_sortAllBtn.onValueChanged.Invoke(true);
            }
            else
            {
                m_sortAllBtn.isOn = true;
            }
        }

        /// <summary>
        /// Releasing a card hides the stat tip shown by a long press.
        /// </summary>
        private void OnUpCallBack()
        {
            m_cardTips.SetActive(false);
        }

        /// <summary>
        /// Toggles a card in or out of the three slots. A selected card clears the slot holding its
        /// id. An unselected card takes the first empty slot and is ignored when all three are
        /// full. Either change recomputes the totals.
        /// </summary>
        private void OnClickCallBack(CardItem item)
        {
            if (item.IsSelect)
            {
                item.IsSelect = false;
                var index = GetCardItemIndex(item);
                // No slot holds this card's id, so the card stays deselected and the totals are
                // not recomputed.
                if (index < 0) return;

                m_cardItemBigs[index].SetData(null);
                OnTheFourPropertyChange();
                return;
            }

            var bigIndex = IsCardCanSelect();
            if (bigIndex < 0) return;

            m_cardItemBigs[bigIndex].SetData(item.CardInfo);
            item.IsSelect = true;

            OnTheFourPropertyChange();
        }

        /// <summary>
        /// Runs after a press longer than 0.5 s (see CardItem.Update) and shows the tip with the
        /// card's four stats near the card. Cards right of x = 300 shift the tip 475 px left
        /// instead of 280. For example, x = 400 gives tip x = -75 and x = 100 gives -180, both 210
        /// px lower.
        /// </summary>
        private void OnDownCallBack(CardItem obj)
        {
            m_cardTips.SetActive(true);
            if(obj.transform.localPosition.x > 300)
            {
                m_cardTips.transform.RectTransform().anchoredPosition = new Vector2(obj.transform.localPosition.x - 475, obj.transform.localPosition.y - 210);
            }
            else
            {
                m_cardTips.transform.RectTransform().anchoredPosition = new Vector2(obj.transform.localPosition.x - 280, obj.transform.localPosition.y - 210);
            }
            
            m_cardTips.ShowScore(obj.m_charm, obj.m_skill, obj.m_humor, obj.m_creative);
        }

        /// <summary>
        /// Clears all four attribute toggles, then turns on one per value in att, mapping 1..4 to
        /// skill, charm, humor and creative through m_toggles. A null list leaves all four off, and
        /// a value outside 1..4 throws.
        /// </summary>
        void SetFourPropertiesTendency(List<int> att = null)
        {
            for (int i = 0; i < m_toggles.Length; i++)
            {
                m_toggles[i].isOn = false;
            }

            if (att == null)
            {
                return;
            }
            for (int i = 0; i < att.Count; i++)
            {
                m_toggles[att[i] - 1].isOn = true;
                // Raises onValueChanged(true) explicitly, in addition to any event raised by
                // setting isOn.
                m_toggles[att[i] - 1].onValueChanged.Invoke(true);
            }
        }

        /// <summary>
        /// Creates the three empty slots, which cap how many cards can be picked. Clicking a slot's
        /// image empties it.
        /// </summary>
        void CreateCardItemBig()
        {
            for (int i = 0; i < 3; i++)
            {
                var item = Instantiate(m_cardBigItem_Prefab);
                item.SetActive(true);
                item.transform.SetParent(m_bigGridLayoutGroup.transform);
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;

                item.m_img.AddClickListener(OnCardItemBigClickCallBack);
                item.SetData(null);

                m_cardItemBigs.Add(item);
            }
        }

        /// <summary>
        /// Clicking a filled slot empties it and clears the mark on the matching list card. Clicks
        /// on an empty slot, or outside any CardItemBig, do nothing.
        /// </summary>
        private void OnCardItemBigClickCallBack(PointerEventData e)
        {
            // pointerEnter is the object under the pointer. GetComponentInParent also checks that
            // object itself, so a click on the image or any of its children finds the slot.
            var item = e.pointerEnter.GetComponentInParent<CardItemBig>();
            if (item == null) return;
            if (!item.Selected) return;
            var child = GetCardItemByCardId(item.CardInfo.id);
            if(child != null)
            {
                child.IsSelect = false;
            }

            item.SetData(null);

            OnTheFourPropertyChange();
        }

        /// <summary>
        /// Linear search by card id; the first match wins, and null means no list item holds that
        /// id. Items cleared by OnReset have no CardInfo and are skipped.
        /// </summary>
        private CardItem GetCardItemByCardId(int id)
        {
            for (int i = 0; i < m_cardItems.Count; i++)
            {
                if (m_cardItems[i].CardInfo != null && m_cardItems[i].CardInfo.id == id)
                {
                    return m_cardItems[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Stats live on CardItem, not on the slot, so each filled slot's card is looked up in the
        /// list by id. For example, slots with charm 10 and 20 and skill 5 and 0 show 30 and 5. The
        /// live button turns on only when the four totals add up to more than zero, so empty slots
        /// or all-zero cards keep it off.
        /// </summary>
        private void OnTheFourPropertyChange()
        {
            int charm = 0;
            int skill = 0;
            int humor = 0;
            int creative = 0;

            for (int i = 0; i < m_cardItemBigs.Count; i++)
            {
                if (m_cardItemBigs[i].Selected && m_cardItemBigs[i].CardInfo != null)
                {
                    charm += GetCardItemByCardId(m_cardItemBigs[i].CardInfo.id).m_charm;
                    skill += GetCardItemByCardId(m_cardItemBigs[i].CardInfo.id).m_skill;
                    humor += GetCardItemByCardId(m_cardItemBigs[i].CardInfo.id).m_humor;
                    creative += GetCardItemByCardId(m_cardItemBigs[i].CardInfo.id).m_creative;
                }
            }

            m_charmNum.text = charm.ToString();
            m_skillNum.text = skill.ToString();
            m_humorNum.text = humor.ToString();
            m_creativeNum.text = creative.ToString();

            m_liveBtn.interactable = charm + skill + humor + creative > 0;
        }

        /// <summary>
        /// Clones the attribute template under the demand grid and records it so OnReset can
        /// destroy it.
        /// </summary>
        void CreateAttributeItem(int index)
        {
            var item = Instantiate(m_attribute_Prefab);
            item.SetActive(true);
            item.transform.SetParent(m_attributeLayoutGroup.transform);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;

            item.SetData(index);

            m_attributeItems.Add(item);
        }

        /// <summary>
        /// Sorts by the sum of the four stats. It runs for both on and off, so switching the toggle
        /// off also re-sorts; only the label color depends on isSelect.
        /// </summary>
        private void OnAllBtnSelectCallBack(bool isSelect)
        {
            m_txtAll.color = isSelect ? m_whiteColor : m_redColor;
            // Only m_cardConfigs is reordered. Stats are read from the list items by id, because
            // the configs do not carry the computed values.
            m_cardConfigs.Sort((card1, card2) =>
            {
                int num1 = GetCardItemByCardId(card1.id).m_sum;
                int num2 = GetCardItemByCardId(card2.id).m_sum;

                return Compare(num1, num2, card1.rare, card2.rare);
            });

            SortRefresh();
        }

        /// <summary>
        /// Comparer for List.Sort that orders by num1/num2 descending, then by rarity (num3/num4)
        /// descending. Sums of 50 and 70 return 1, so the 70 card comes first; equal sums with rare
        /// 2 and 4 put the rare-4 card first. Ties on both return 0, and List.Sort is not stable,
        /// so tied cards may swap.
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
                else if (num3 > num4)
                {
                    return -1;
                }
            }
            else if (num1 > num2)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Same as the sum sort, but keyed on charm.
        /// </summary>
        private void OnCharmBtnSelectCallBack(bool isSelect)
        {
            m_txtCharm.color = isSelect ? m_whiteColor : m_redColor;
            m_cardConfigs.Sort((card1, card2) =>
            {
                var num1 = GetCardItemByCardId(card1.id).m_charm;
                var num2 = GetCardItemByCardId(card2.id).m_charm;

                return Compare(num1, num2, card1.rare, card2.rare);
            });

            SortRefresh();
        }

        /// <summary>
        /// Same as the sum sort, but keyed on skill.
        /// </summary>
        private void OnSkillBtnSelectCallBack(bool isSelect)
        {
            m_txtSkill.color = isSelect ? m_whiteColor : m_redColor;
            m_cardConfigs.Sort((card1, card2) =>
            {
                var num1 = GetCardItemByCardId(card1.id).m_skill;
                var num2 = GetCardItemByCardId(card2.id).m_skill;

                return Compare(num1, num2, card1.rare, card2.rare);
            });

            SortRefresh();
        }

        /// <summary>
        /// Same as the sum sort, but keyed on humor.
        /// </summary>
        private void OnHumorBtnSelectCallBack(bool isSelect)
        {
            m_txtHumor.color = isSelect ? m_whiteColor : m_redColor;
            m_cardConfigs.Sort((card1, card2) =>
            {
                var num1 = GetCardItemByCardId(card1.id).m_humor;
                var num2 = GetCardItemByCardId(card2.id).m_humor;

                return Compare(num1, num2, card1.rare, card2.rare);
            });
            SortRefresh();
        }

        /// <summary>
        /// Same as the sum sort, but keyed on creative.
        /// </summary>
        private void OnCreativeBtnSelectCallBack(bool isSelect)
        {
            m_txtCreative.color = isSelect ? m_whiteColor : m_redColor;
            m_cardConfigs.Sort((card1, card2) =>
            {
                var num1 = GetCardItemByCardId(card1.id).m_creative;
                var num2 = GetCardItemByCardId(card2.id).m_creative;

                return Compare(num1, num2, card1.rare, card2.rare);
            });

            SortRefresh();
        }

        /// <summary>
        /// Returns the index of the first empty slot, or -1 when all three hold a card, so slots
        /// fill from the left.
        /// </summary>
        private int IsCardCanSelect()
        {
            for (int i = 0; i < m_cardItemBigs.Count; i++)
            {
                if (!m_cardItemBigs[i].Selected)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Finds the slot holding the item's card id, or returns -1. Empty slots are skipped by the
        /// null check.
        /// </summary>
        private int GetCardItemIndex(CardItem item)
        {
            for (int i = 0; i < m_cardItemBigs.Count; i++)
            {
                if(m_cardItemBigs[i].CardInfo != null && m_cardItemBigs[i].CardInfo.id == item.CardInfo.id)
                {
                    return i;
                }
            }

            return -1;
        }
        /// <summary>
        /// Maps a sorted config back to its CardInfo by id, since m_cardInfos keeps its original
        /// order. Returns null when no card has that id.
        /// </summary>
        private CardInfo GetCardInfoById(int id)
        {
            for(int i = 0; i < m_cardInfos.Count; i++)
            {
                if(m_cardInfos[i].id == id)
                {
                    return m_cardInfos[i];
                }
            }

            return null;
        }
        /// <summary>
        /// Rebinds list item i to the i-th config in the new order. OnReset clears each item's
        /// selection mark, so the second pass re-marks items whose card sits in a filled slot. Both
        /// loops rely on m_cardConfigs, m_cardInfos and m_cardItems having the same count.
        /// </summary>
        private void SortRefresh()
        {
            for (int i = 0; i < m_cardConfigs.Count; i++)
            {
                m_cardItems[i].OnReset();
                // onFinish is null here, so these sprite changes do not feed the load counter that
                // SetData used at open time.
                m_cardItems[i].SetData(GetCardInfoById(m_cardConfigs[i].id), m_cardConfigs[i], null);
            }

            for (int i = 0; i < m_cardInfos.Count; i++)
            {
                for (int j = 0; j < m_cardItemBigs.Count; j++)
                {
                    // Selected is tested first, so an empty slot's null CardInfo is never read.
                    if(m_cardItemBigs[j].Selected && m_cardItemBigs[j].CardInfo.id == m_cardItems[i].CardInfo.id)
                    {
                        m_cardItems[i].IsSelect = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Empties per-opening state after close by destroying the spawned slots, list cards,
        /// attribute icons and page copies.
        /// </summary>
        void OnReset()
        {
            m_cardConfigs.Clear();
            m_cardInfos.Clear();

            for (int i = 0; i < m_cardItemBigs.Count; i++)
            {
                Destroy(m_cardItemBigs[i].gameObject);
            }
            m_cardItemBigs.Clear();

            for (int i = 0; i < m_cardItems.Count; i++)
            {
                Destroy(m_cardItems[i].gameObject);
            }
            m_cardItems.Clear();

            for (int i = 0; i < m_attributeItems.Count; i++)
            {
                Destroy(m_attributeItems[i].gameObject);
            }
            m_attributeItems.Clear();

            // Starts at 1 because page 0 is the form's own template grid, which must survive for
            // the next SetData. Its card children were already destroyed with m_cardItems.
            for (int i = 1; i < m_gridLayoutGroupItems.Count; i++)
            {
                Destroy(m_gridLayoutGroupItems[i].gameObject);
            }
            m_gridLayoutGroupItems.Clear();

            m_cardProfile = null;
        }

        /// <summary>
        /// Ids of the filled slots, in slot order from left to right.
        /// </summary>
        List<int> GetSelectedCardIds()
        {
            List<int> ids = new List<int>();
            for (int i = 0; i < m_cardItemBigs.Count; i++)
            {
                if (m_cardItemBigs[i].Selected)
                {
                    ids.Add(m_cardItemBigs[i].CardInfo.id);
                }
            }
            return ids;
        }

        /// <summary>
        /// Records the picks on CardData and sends a start request for the level or dungeon id. The
        /// form stays open until the matching response event arrives. A type that is neither level
        /// nor dungeon sends nothing.
        /// </summary>
        void OnClickLiveBtn()
        {
            Debug.Log("发送消息到服务器");
            List<int> ids = GetSelectedCardIds();

            m_cardProfile.SetSelectedCard(ids);

            if (m_curLiveType.m_curLiveType == UILiveType.level)
            {
                DalveTec.Level.StartRequest m = new DalveTec.Level.StartRequest
                {
                    id = m_curLiveType.m_levelConfig.id,
                    opType = LevelOperationType.Noraml,
                    appendCards = ids
                };
                GameEntry.Net.Send(m);
            }
            else if(m_curLiveType.m_curLiveType == UILiveType.dungeon)
            {
                DalveTec.Dungeon.StartRequest m = new DalveTec.Dungeon.StartRequest
                {
                    id = m_curLiveType.m_levelConfig.id,
                    appendCards = ids
                };
                GameEntry.Net.Send(m);
            }
        }

        /// <summary>
        /// Same slot walk as GetSelectedCardIds, but returns the CardInfo objects that UILive
        /// receives.
        /// </summary>
        List<CardInfo> GetSelectedCardInfos()
        {
            List<CardInfo> cardInfos = new List<CardInfo>();
            for (int i = 0; i < m_cardItemBigs.Count; i++)
            {
                if (m_cardItemBigs[i].Selected)
                {
                    cardInfos.Add(m_cardItemBigs[i].CardInfo);
                }
            }
            return cardInfos;
        }

        /// <summary>
        /// On errno 0, opens UILive with the picked cards attached to the shared param and closes
        /// this form. Any other errno leaves the form open with its selection intact.
        /// </summary>
        void OnSendResultCallBack(object sender, GameEventArgs e)
        {
            CommonEventArgs<DalveTec.Level.StartResponse> response = e as CommonEventArgs<DalveTec.Level.StartResponse>;
            if (response.errno == 0)
            {
                m_curLiveType.m_liveNeedCardInfo = GetSelectedCardInfos();
                GameEntry.UI.OpenUIForm<UILive>(UIGroup.Default, false, m_curLiveType);
                Close();
            }
        }

        /// <summary>
        /// Dungeon counterpart of OnSendResultCallBack, with the same success path.
        /// </summary>
        void OnSendDungeonResultCallBack(object sender, GameEventArgs e)
        {
            CommonEventArgs<DalveTec.Dungeon.StartResponse> response = e as CommonEventArgs<DalveTec.Dungeon.StartResponse>;
            if (response.errno == 0)
            {
                m_curLiveType.m_liveNeedCardInfo = GetSelectedCardInfos();
                GameEntry.UI.OpenUIForm<UILive>(UIGroup.Default, false, m_curLiveType);
                Close();
            }
        }

        /// <summary>
        /// One favourite-attribute icon. SetData picks sprite 100 + value, so attribute 2 uses
        /// sprite 102, then plays the reveal clip.
        /// </summary>
        public class AttributeItem : MonoBehaviour
        {
            [UIChild("img_demand")]
            public Image m_icon;
            [UIChild("this")]
            public Animation m_animation;

            Coroutine m_coroutine;

            private void Awake()
            {
                this.BindUIChildren();
            }

            internal void SetData(int icon)
            {
                m_icon.ChangeSprite(100 + icon, null);

                if (m_coroutine != null)
                {
                    StopCoroutine(m_coroutine);
                    m_coroutine = null;
                }

                m_animation.Play("UILiveReward_Kiss");
            }
        }
        /// <summary>
        /// One of the three pick slots. Selected is set true when SetData gets a card, and CardInfo
        /// then holds that card. SetData(null) empties the slot and hides its art, frames and
        /// level.
        /// </summary>
        public class CardItemBig : MonoBehaviour
        {
            bool m_selected;

            [UIChild("allhead")]
            public Transform m_selectedGroup;
            [UIChild("img_npc")]
            public Image m_img;
            [UIChild("img_purple")]
            public Image m_imgPurple;
            [UIChild("img_orange")]
            public Image m_imgOrange;
            [UIChild("img_blue")]
            public Image m_imgBlue;
            [UIChild("img_green")]
            public Image m_imgGreen;
            [UIChild("txt_lv_number")]
            public Text m_lv;
            [UIChild("grid_star")]
            public GridLayoutGroup m_gridLayoutGroup;
            [UIChild("star", 0, false, typeof(StarItem))]
            public StarItem m_starItemPrefab;

            CardInfo m_cardInfo;
            CardConfig.Record m_cardConfig;

            public bool Selected { get { return m_selected; } set { m_selected = value; } }

            public CardInfo CardInfo { get { return m_cardInfo; } set { m_cardInfo = value; } }

            List<StarItem> m_stars = new List<StarItem>();
            private void Awake()
            {
                this.BindUIChildren();
                m_img.raycastTarget = true;
            }

            /// <summary>
            /// True while the slot has no card.
            /// </summary>
            internal bool IsClick()
            {
                return CardInfo == null;
            }

            /// <summary>
            /// Old stars are destroyed first, so repeated calls do not pile up. The frame follows
            /// rarity: 1 green, 2 blue, 3 purple, 4 orange; any other value shows none.
            /// </summary>
            internal void SetData(CardInfo cardInfo)
            {
                for (int i = 0; i < m_stars.Count; i++)
                {
                    Destroy(m_stars[i].gameObject);
                }
                m_stars.Clear();

                if(cardInfo == null)
                {
                    m_cardInfo = null;
                    m_cardConfig = null;
                    Selected = false;
                    this.m_img.enabled = false;
                    m_imgOrange.enabled = false;
                    m_imgPurple.enabled = false;
                    m_imgBlue.enabled = false;
                    m_imgGreen.enabled = false;
                    m_lv.text = string.Empty;
                    return;
                }

                m_img.enabled = true;
                m_cardInfo = cardInfo;
                Selected = true;

                m_cardConfig = CardConfig.FindConfigByid(m_cardInfo.id);
                m_imgOrange.enabled = m_cardConfig.rare == 4;
                m_imgPurple.enabled = m_cardConfig.rare == 3;
                m_imgBlue.enabled = m_cardConfig.rare == 2;
                m_imgGreen.enabled = m_cardConfig.rare == 1;

                m_lv.text = m_cardInfo.level.ToString();
                m_img.ChangeSprite(m_cardConfig.bg.bg1, null);

                // The star count comes from the rarity's max stars, and the first cardInfo.star of
                // them are full. For example, max 5 with star 3 shows 3 full and 2 small.
                var record = CardAttrConfig.FindConfigByid(m_cardConfig.rare);
                for (int i = 0; i < record.rare_max_star; i++)
                {
                    StarItem item = Instantiate(m_starItemPrefab);
                    item.SetActive(true);

                    item.transform.SetParent(m_gridLayoutGroup.transform);
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;

                    item.SetData(i < cardInfo.star);

                    m_stars.Add(item);
                }
            }

            /// <summary>
            /// Clears the data and stars without hiding the images, unlike SetData(null).
            /// </summary>
            internal void OnReset()
            {
                m_cardInfo = null;
                m_cardConfig = null;

                for (int i = 0; i < m_stars.Count; i++)
                {
                    Destroy(m_stars[i].gameObject);
                }
                m_stars.Clear();

                Selected = false;
            }
        }

        /// <summary>
        /// One page of the card list, placed and sized by SetData.
        /// </summary>
        public class GridLayoutGroupItem : MonoBehaviour
        {
            [UIChild("this")]
            public GridLayoutGroup m_gridLayoutGroup;
            [UIChild("this")]
            public RectTransform m_rectTransform;

            /// <summary>
            /// Resets spacing and size on each instance, including clones; SetData then sets each
            /// page's final size and position.
            /// </summary>
            private void Awake()
            {
                this.BindUIChildren();

                m_gridLayoutGroup.spacing = new Vector2(30, 0);
                m_rectTransform.sizeDelta = new Vector2(0, 0);
                m_rectTransform.anchoredPosition = Vector2.zero;
            }
            /// <summary>
            /// A page accepts cards while it has fewer than nine children.
            /// </summary>
            internal bool IsAddCardItem
            {
                get
                {
                    return m_gridLayoutGroup.transform.childCount < 9;
                }
            }
            /// <summary>
            /// Page width is four cells with half the spacing each, plus 90. For example, cell
            /// width 150 and spacing 30 give (150 + 15) * 4 + 90 = 750.
            /// </summary>
            internal float CardWidth
            {
                get
                {
                    return (m_gridLayoutGroup.cellSize.x + m_gridLayoutGroup.spacing.x / 2) * 4 + 90;
                }
            }

            /// <summary>
            /// Null is ignored. Scale and position are reset after reparenting so the layout group
            /// places the card.
            /// </summary>
            public void AddCardItem(CardItem item)
            {
                if (item == null) return;

                item.transform.SetParent(m_gridLayoutGroup.transform);
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// One card in the scrolling list. It holds the card's computed stats, which the form reads
        /// by id for totals, sorting and tips. It turns pointer input into click, release and
        /// long-press events.
        /// </summary>
        public class CardItem : MonoBehaviour
        {
            [UIChild("img_npc")]
            public Image m_img;
            [UIChild("txt_lv_number2")]
            public Text m_lv;
            [UIChild("grid_star1")]
            public GridLayoutGroup m_gridLayoutGroup;
            [UIChild("star1", 0, false, typeof(StarItem))]
            public StarItem m_starItemPrefab;
            [UIChild("img_selected", false)]
            public Image m_imgSelected;
            [UIChild("img_purple2")]
            public Image m_imgPurple;
            [UIChild("img_orange2")]
            public Image m_imgOrange;
            [UIChild("img_blue2")]
            public Image m_imgBlue;
            [UIChild("img_green2")]
            public Image m_imgGreen;

            bool m_isSelect;

            List<StarItem> m_stars = new List<StarItem>();

            CardConfig.Record m_cardConfig;
            public int m_skill;
            public int m_charm;
            public int m_humor;
            public int m_creative;
            public int m_sum;
            CardInfo m_cardInfo;

            /// <summary>
            /// Press timer: m_time counts up while m_isDown is true, and the long press fires once
            /// m_time passes m_downTime (0.5 s).
            /// </summary>
            float m_time;
            bool m_isDown;
            float m_downTime = 0.5f;

            public event Action<CardItem> OnDownCallBack;
            public event Action<CardItem> OnClickCallBack;
            public event Action OnUpCallBack;

            /// <summary>
            /// Setting it also shows or hides the selected overlay.
            /// </summary>
            public bool IsSelect
            {
                get
                {
                    return m_isSelect;
                }
                set
                {
                    m_isSelect = value;
                    m_imgSelected.SetActive(m_isSelect);
                }
            }
            public CardInfo CardInfo
            {
                get
                {
                    return m_cardInfo;
                }
                set
                {
                    m_cardInfo = value;
                }
            }

            private void Awake()
            {
                this.BindUIChildren();
                m_img.raycastTarget = true;
                // A press restarts the timer; Update then fires OnDownCallBack once if the press
                // lasts over 0.5 s.
                m_img.AddListener<DownListener>(() =>
                {
                    m_time = 0;
                    m_isDown = true;
                });

                // Release stops the timer before it can fire and tells the form to hide the tip.
                m_img.AddListener<UpListener>(() =>
                {
                    m_isDown = false;
                    OnUpCallBack?.Invoke();
                });

                m_img.AddListener<ClickListener>(() =>
                {
                    OnClickCallBack?.Invoke(this);
                });
            }

            /// <summary>
            /// At 60 fps, about 31 frames pass before m_time exceeds 0.5 and OnDownCallBack runs.
            /// m_isDown is then cleared, so it runs only once per press.
            /// </summary>
            private void Update()
            {
                if (m_isDown)
                {
                    m_time += Time.deltaTime;
                    if (m_time > m_downTime)
                    {
                        OnDownCallBack?.Invoke(this);
                        m_isDown = false;
                    }
                }
            }

            /// <summary>
            /// A null cardInfo returns at once, keeping the old data and never calling onFinish.
            /// onFinish goes to ChangeSprite, so the caller hears when this card's art is set.
            /// Stars and frames follow the same rules as CardItemBig, and the stats are recomputed
            /// before the selection mark is cleared.
            /// </summary>
            internal void SetData(CardInfo cardInfo, CardConfig.Record record, Action onFinish)
            {
                if (cardInfo == null) return;

                m_cardConfig = record;
                m_cardInfo = cardInfo;

                for (int i = 0; i < m_stars.Count; i++)
                {
                    Destroy(m_stars[i].gameObject);
                }
                m_stars.Clear();

                m_imgOrange.enabled = m_cardConfig.rare == 4;
                m_imgPurple.enabled = m_cardConfig.rare == 3;
                m_imgBlue.enabled = m_cardConfig.rare == 2;
                m_imgGreen.enabled = m_cardConfig.rare == 1;

                m_lv.text = m_cardInfo.level.ToString();
                m_img.ChangeSprite(m_cardConfig.bg.bg1, onFinish);
                var record1 = CardAttrConfig.FindConfigByid(m_cardConfig.rare);
                for (int i = 0; i < record1.rare_max_star; i++)
                {
                    StarItem item = Instantiate(m_starItemPrefab);
                    item.SetActive(true);

                    item.transform.SetParent(m_gridLayoutGroup.transform);
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;

                    item.SetData(i < cardInfo.star);

                    m_stars.Add(item);
                }

                SetCardData();

                IsSelect = false;
            }

            /// <summary>
            /// Each stat is base * level factor * star factor * stage factor, rounded up. The star
            /// and stage factors both come from CardAttrConfig, keyed by star and by stage. For
            /// example, base 10 with factors 1.2, 1.5 and 1.1 gives 19.8, shown as 20. m_sum adds
            /// the four results for the "all" sort.
            /// </summary>
            private void SetCardData()
            {
                var growUpConfig = CardGrowUpConfig.FindConfigByid(m_cardInfo.level);
                var record = CardAttrConfig.FindConfigByid(m_cardInfo.star);
                var record1 = CardAttrConfig.FindConfigByid(m_cardInfo.stage);

                m_skill = Mathf.CeilToInt(m_cardConfig.skill * growUpConfig.factor * record.star_factor * record1.stage_factor * 1f);
                m_humor = Mathf.CeilToInt(m_cardConfig.humor * growUpConfig.factor * record.star_factor * record1.stage_factor * 1f);
                m_charm = Mathf.CeilToInt(m_cardConfig.charm * growUpConfig.factor * record.star_factor * record1.stage_factor * 1f);
                m_creative = Mathf.CeilToInt(m_cardConfig.creative * growUpConfig.factor * record.star_factor * record1.stage_factor * 1f);

                m_sum = m_skill + m_humor + m_charm + m_creative;
            }

            /// <summary>
            /// Zeroes the stats and drops the card, so SortRefresh can rebind the item.
            /// </summary>
            internal void OnReset()
            {
                m_skill = 0;
                m_charm = 0;
                m_creative = 0;
                m_humor = 0;
                m_sum = 0;

                m_cardInfo = null;
                m_cardConfig = null;

                for (int i = 0; i < m_stars.Count; i++)
                {
                    Destroy(m_stars[i].gameObject);
                }
                m_stars.Clear();

                IsSelect = false;
            }

            /// <summary>
            /// Drops the form's handlers, so this item holds no references to the form once
            /// destroyed.
            /// </summary>
            private void OnDestroy()
            {
                OnDownCallBack = null;
                OnUpCallBack = null;
                OnClickCallBack = null;
            }
        }

        /// <summary>
        /// A star slot that shows either the full star image or the small empty one.
        /// </summary>
        public class StarItem : MonoBehaviour
        {
            [UIChild(0)]
            public Image m_imgSmall;
            [UIChild(1)]
            public Image m_star;

            private void Awake()
            {
                this.BindUIChildren();
            }

            internal void SetData(bool fullStar)
            {
                m_imgSmall.enabled = !fullStar;
                m_star.enabled = fullStar;
            }
        }

        /// <summary>
        /// Long-press popup showing one card's four stats, in charm, skill, humor, creative order.
        /// </summary>
        public class CardTips : MonoBehaviour
        {
            [UIChild("img_pinkcharm")]
            public Image m_charmImg;
            [UIChild("txt_charmnumber2")]
            public Text m_charmNum;

            [UIChild("img_pinkskill")]
            public Image m_skillImg;
            [UIChild("txt_skillnumber2")]
            public Text m_skillNum;

            [UIChild("img_pinkhumor")]
            public Image m_humorImg;
            [UIChild("txt_humornumber2")]
            public Text m_humorNum;

            [UIChild("img_pinkcreative")]
            public Image m_creativeImg;
            [UIChild("txt_creativenumber2")]
            public Text m_creativeNum;

            public Image[] m_imgs;

            private void Awake()
            {
                this.BindUIChildren();

                m_imgs = new Image[] { m_charmImg, m_skillImg, m_humorImg, m_creativeImg };
            }

            /// <summary>
            /// Shows the first list.Count icons of m_imgs, whatever values the list holds, so two
            /// favourites always show the charm and skill icons; more than four entries would
            /// throw. The tip itself stays hidden until a long press.
            /// </summary>
            internal void SetData(List<int> list)
            {
                for (int i = 0; i < m_imgs.Length; i++)
                {
                    m_imgs[i].SetActive(false);
                }

                for (int i = 0; i < list.Count; i++)
                {
                    m_imgs[i].SetActive(true);
                }
                this.SetActive(false);
            }

            /// <summary>
            /// Writes only the numbers; the icons stay as SetData left them.
            /// </summary>
            internal void ShowScore(int charm, int skill, int humor, int creative)
            {
                m_charmNum.text = charm + string.Empty;
                m_skillNum.text = skill + string.Empty;
                m_humorNum.text = humor + string.Empty;
                m_creativeNum.text = creative + string.Empty;
            }
        }
    }
}
