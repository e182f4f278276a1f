/*
 * Shows one card's details form: a header with name, level and stars, above four pages (info,
 * star, evolution, details) selected through a toggle group. OnInit wires the toggles and buttons
 * once, OnOpen takes a CardInfo from userData, subscribes to card, level, star-reward and item
 * events and turns the info page on, and OnClose unsubscribes and resets every panel. m_cardInfo
 * is replaced by each event payload, and m_curPagType decides which page is rebuilt from it. The
 * nested panels draw their data from the config tables and GameEntry data, send level-up, star-up
 * and star-reward requests through GameEntry.Net, and report problems back through the form's
 * ShowHintInfoUI. Clicking the background image folds or unfolds the form with a forward or
 * reversed animation clip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Card;
using DalveTec.Events;
using DalveTec.Language;
using DalveTec.UI.Common.Public;
using DalveTec.UI.Home;
using DalveTec.UI.Home.MainCore;
using WildestDramas.VParticlePlayer;
namespace DalveTec.UI
{
    /// <summary>
    /// The form and its nested panel components share m_cardInfo only through method arguments;
    /// each panel keeps its own copy and config lookups, and the form pushes new data into the
    /// active panel when events arrive.
    /// </summary>
    public class UICardDetails : UGuiForm
    {
        /// <summary>
        /// Records which page last took over the content area; None is set on open and close so
        /// that the first toggle callback does not hit the early return for an unchanged page.
        /// </summary>
        public enum PagType
        {
            None,
            Info,
            Star,
            Evolution,
            Details,
        }

        /// <summary>
        /// Down is the resting layout that OnOpen assumes without moving anything, Up grows the
        /// lower background by MOVENUM, and None restores the size and position saved in OnInit.
        /// </summary>
        public enum MoveType
        {
            None,
            Down,
            Up
        }

        /// <summary>
        /// Animation component that holds the clip named by m_animationName, played forwards to
        /// unfold and backwards to fold when the background image is clicked.
        /// </summary>
        [UIChild("this")] public Animation m_animation;
        [UIChild("img_scenes")] public Image m_imgNpcBg;
        [UIChild("btn_back")] public Button m_returnBtn;
        [UIChild("img_grey")] public Image m_downBg1;
        [UIChild("img_grey_arc")] public Image m_downBg2;
        [UIChild("img_pink_city")] public Image m_downBg3;
        [UIChild("img_pink_up")] public Image m_downBg4;
        [UIChild("img_red_point")] public Image m_redPoint;
        [UIChild("group4", typeof(ToggleGroup))] public ToggleGroup m_toggleGroup;
        [UIChild("tog_info")] public Toggle m_infoToggle;
        [UIChild("txt_info")] public Text m_txtInfo;
        [UIChild("tog_star")] public Toggle m_starToggle;
        [UIChild("txt_star")] public Text m_txtStar;
        [UIChild("tog_evolution")] public Toggle m_evolutionToggle;
        [UIChild("txt_evolution")] public Text m_txtEvolution;
        [UIChild("tog_details")] public Toggle m_detailsToggle;
        [UIChild("txt_details")] public Text m_txtDetails;
        [UIChild("group7", typeof(CardProperty))] public CardProperty m_cardProperty;
        [UIChild("info", 0, false, typeof(CardPropertyInfo))] public CardPropertyInfo m_cardPropertyInfo;
        [UIChild("star", 0, false, typeof(StarPropertyInfo))] public StarPropertyInfo m_starPropertyInfo;
        [UIChild("details", 0, false, typeof(CardDetails))] public CardDetails m_cardDetails;
        [UIChild("evolution", 0, false, typeof(CardEvolution))] public CardEvolution m_cardEvolution;
        [UIChild("group8", false)] public Transform m_txtHintInfoPrefab;
        [UIChild("group9", 0, false, typeof(LeveUpPopUpInfo))] public LeveUpPopUpInfo m_leveUpPopUpInfo;

        /// <summary>
        /// Two children share the name "img_lock"; index 0 is the star page's lock and index 1 is
        /// the evolution page's lock.
        /// </summary>
        [UIChild("img_lock", 0)]
        private Image m_imgLockStar;
        [UIChild("img_lock", 1)]
        private Image m_imgLockEvolve;

        [UIChild("btn_money")] public Button m_btnMoney;
        [UIChild("btn_diamond")] public Button m_btnDiamond;
        [UIChild("txt_money")] public Text m_txtGold;
        [UIChild("txt_diamond")] public Text m_txtDiamond;

        /// <summary>
        /// Label colours for page tabs: white when selected, and the info label's design-time
        /// colour when not.
        /// </summary>
        private Color m_selected;
        private Color m_noSelected;
        private string m_animationName = "UICardDetails_Move";
        private CardInfo m_cardInfo;
        private bool m_unfold;
        private PagType m_curPagType;
        private MoveType m_curMoveType;
        private Data.CardData m_cardProfile;
        private Config.CardConfig.Record m_cardConfig;
        /// <summary>
        /// Size of the first lower background and local position of the second, captured in OnInit
        /// so MoveType.None can put them back after any number of Up and Down moves.
        /// </summary>
        private Vector2 m_vec2;
        private Vector3 m_ver3;
        private UIVfxPlayer uiVfx;
        /// <summary>
        /// Amount added to the height and y position for MoveType.Up and subtracted for Down; one
        /// Up followed by one Down returns both to where they started.
        /// </summary>
        private const int MOVENUM = 304;
        /// <summary>
        /// Runs once per form instance: sets up background layout, binds the four page toggles to
        /// one group, attaches callbacks and describes the currency view shown by the base form.
        /// </summary>
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_btnMoney.SetActive(false);
            m_btnDiamond.SetActive(false);
            m_btnMoney.onClick.AddListener(() =>
            {
                GameEntry.Buy.InquireBuy(1, 0);
            });
            m_btnDiamond.onClick.AddListener(() => { });
            //初始化中间和下方的背景
            m_downBg1.rectTransform.pivot = Vector2.right;
            // Together with the right-edge pivot set just above, this fixes the resting layout;
            // both are set before the snapshot below, so MoveType.None restores this exact layout.
            m_downBg1.rectTransform.anchoredPosition = new Vector2(375, -228);
            m_downBg1.raycastTarget = true;
            m_downBg2.raycastTarget = true;
            m_downBg3.raycastTarget = true;
            m_downBg4.raycastTarget = true;

            // Snapshot taken after the layout is set; PlayUpAnimation(MoveType.None) copies these
            // back on close.
            m_vec2 = m_downBg1.rectTransform.sizeDelta;
            m_ver3 = m_downBg2.transform.localPosition;
            //初始化NPC
            m_imgNpcBg.raycastTarget = true;
            // With switching off disallowed, the group keeps one page selected, so clicking the
            // active tab again does not leave the content area empty.
            m_toggleGroup.allowSwitchOff = false;

            m_infoToggle.image.raycastTarget = true;
            m_starToggle.image.raycastTarget = true;
            m_evolutionToggle.image.raycastTarget = true;
            m_detailsToggle.image.raycastTarget = true;

            // All toggles start off and their listeners are attached only afterwards, so these
            // assignments run no page logic; OnOpen then turns the info page on.
            m_infoToggle.isOn = false;
            m_starToggle.isOn = false;
            m_evolutionToggle.isOn = false;
            m_detailsToggle.isOn = false;

            m_infoToggle.group = m_toggleGroup;
            m_starToggle.group = m_toggleGroup;
            m_evolutionToggle.group = m_toggleGroup;
            m_detailsToggle.group = m_toggleGroup;

            // Each page toggle fires its own callback with true when selected and false when
            // deselected; the callbacks below show, hide, build or reset the matching panel.
            m_infoToggle.onValueChanged.AddListener(OnInfoSelectedCallBack);
            m_starToggle.onValueChanged.AddListener(OnStarSelectedCallBack);
            m_evolutionToggle.onValueChanged.AddListener(OnEvolutionSelectedCallBack);
            m_detailsToggle.onValueChanged.AddListener(OnDetailsSelectedCallBack);

            //添加点击事件
            m_imgNpcBg.AddClickListener(OnNpcClickCallBack);
            m_returnBtn.AddClickListener(OnReturnCallBack);

            m_selected = Color.white;
            // Read before any toggle callback recolours m_txtInfo, so this is the label's design
            // colour.
            m_noSelected = m_txtInfo.color;

            // Currency view settings for the base form: shown on the left side with a gold entry
            // followed by a diamond entry.
            NeedDiamondParam = new UIDiamondParam()
            {
                m_ViewDirection = UIDiamondDirection.Left,
                m_ViewItemList = new List<UIDiamondItem>()
                {
                    UIDiamondItem.Gold,
                    UIDiamondItem.Diamond,
                }
            };
        }
        /// <summary>
        /// Prepares the form for one card: subscriptions, cached config, header data, initial page,
        /// red point and locks, and finally the background sprite load.
        /// </summary>
        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_cardInfo = userData as CardInfo;
            // Without a CardInfo the method returns before subscribing, loading or selecting a
            // page, leaving the form with no card data.
            if (m_cardInfo == null) return;
            // Paired with EndLoadAsset in the sprite callback at the end of this method.
            BeginLoadAsset();
            GameEntry.Event.Subscribe(ItemChangedEventArgs.EventID, OnItemChanged);
            GameEntry.Event.Subscribe(UpdateCardLevelEventArgs.EventId, OnLevelUpCallBack);
            GameEntry.Event.Subscribe(OnStarRewardEventArgs.EventId, OnStarRewardCallBack);
            GameEntry.Event.Subscribe(UpdateCardInfoEventArgs.EventId, OnUpdateCardInfoCallBack);

            // Cached for SetRadPoint and the background click, which both read reward and rarity
            // data from them.
            m_cardProfile = GameEntry.Data.GetData<Data.CardData>();
            m_cardConfig = Config.CardConfig.FindConfigByid(m_cardInfo.id);

            m_unfold = false;
            m_cardProperty.SetData(m_cardInfo);
            // Set directly to Down without moving any image, matching the layout OnInit saved; the
            // info page's PlayUpAnimation(Down) is then a no-op.
            m_curMoveType = MoveType.Down;
            // Clearing the page type makes OnInfoSelectedCallBack build the info page instead of
            // returning early.
            m_curPagType = PagType.None;
            // If the info toggle is already on, assigning true raises no change event, so the
            // callback is invoked by hand to build the page.
            if (m_infoToggle.isOn)
            {
                m_infoToggle.onValueChanged.Invoke(true);
            }
            else
            {
                m_infoToggle.isOn = true;
            }
            
            SetRadPoint();
            // Star and evolution tabs are disabled until their functions unlock; the lock images
            // show exactly when the tabs are disabled.
            m_starToggle.enabled = GameEntry.CustomData.GetCustomData<CustomData.FunctionData>().IsUnlock(Config.FunctionUnlockConfig_Type.upgrade_star);
            m_imgLockStar.enabled = !m_starToggle.enabled;
            m_evolutionToggle.enabled = GameEntry.CustomData.GetCustomData<CustomData.FunctionData>().IsUnlock(Config.FunctionUnlockConfig_Type.evolve);
            m_imgLockEvolve.enabled = !m_evolutionToggle.enabled;
            // Background sprite comes from the card config; EndLoadAsset runs in the load callback
            // so the form's loading state ends once the sprite is in place.
            m_imgNpcBg.ChangeSprite(m_cardConfig.bg.bg2, () =>
            {
                EndLoadAsset();
            });

        }

        protected internal override void OnResume()
        {
            base.OnResume();
        }
        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        /// <summary>
        /// Undoes OnOpen: removes subscriptions, resets every panel, clears card data, turns all
        /// tabs off and restores the lower background layout.
        /// </summary>
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            //取消事件
            GameEntry.Event.Unsubscribe(UpdateCardLevelEventArgs.EventId, OnLevelUpCallBack);
            GameEntry.Event.Unsubscribe(UpdateCardInfoEventArgs.EventId, OnUpdateCardInfoCallBack);
            GameEntry.Event.Unsubscribe(OnStarRewardEventArgs.EventId, OnStarRewardCallBack);
            GameEntry.Event.Unsubscribe(ItemChangedEventArgs.EventID, OnItemChanged);


            //重置UI
            m_cardDetails.OnReset();
            m_cardEvolution.OnReset();
            m_starPropertyInfo.OnReset();
            m_cardPropertyInfo.OnReset();
            m_cardProperty.OnReset();
            // m_cardInfo and m_curPagType are cleared so the next OnOpen starts from an empty
            // state.
            m_cardInfo = null;
            m_curPagType = PagType.None;
            m_txtHintInfoPrefab.SetActive(false);
            m_leveUpPopUpInfo.SetActive(false);


            m_infoToggle.isOn = false;
            m_starToggle.isOn = false;
            m_evolutionToggle.isOn = false;
            m_detailsToggle.isOn = false;
            // Restores the size and position saved in OnInit and leaves m_curMoveType at None
            // until the next OnOpen sets it to Down.
            PlayUpAnimation(MoveType.None);

            // Stops the rarity particles started by an unfold, if any are still playing.
            if (uiVfx != null)
            {
                uiVfx.Stop();
                uiVfx = null;
            }


        }
        private void OnItemChanged(object sender, GameEventArgs e)
        {
        }

        /// <summary>
        /// Shows the red point when at least one star reward is reached but not yet claimed.
        /// Example: star 3 with rewards at 2 and 4 stars; the 4-star reward is skipped as
        /// unreached, and the point shows only if the 2-star reward has not been claimed.
        /// </summary>
        private void SetRadPoint()
        {
            var showRedPoint = false;
            for (int i = 0; i < m_cardConfig.reward.Count; i++)
            {
                if (m_cardInfo.star < m_cardConfig.reward[i].star)
                    continue;
                if (m_cardProfile.CheckStarRewardInfoByStarNum(m_cardInfo.id, m_cardConfig.reward[i].star))
                    continue;
                showRedPoint = true;
                break;
            }
            m_redPoint.SetActive(showRedPoint);
        }
        /// <summary>
        /// Callers pass text already produced by LanguageManager or built from it; the string is
        /// forwarded unchanged as a public tip notice.
        /// </summary>
        internal void ShowHintInfoUI(string languageId)
        {
            GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, languageId);
            
        }

        #region Event CallBack
        /// <summary>
        /// Stores the new CardInfo and refreshes only the page currently shown; with PagType.None
        /// the card is stored and nothing is redrawn.
        /// </summary>
        private void OnUpdateCardInfoCallBack(object sender, GameEventArgs e)
        {
            UpdateCardInfoEventArgs args = e as UpdateCardInfoEventArgs;
            // A payload without CardInfo is ignored and the previous card data is kept.
            if (args.CardInfo != null)
            {
                m_cardInfo = args.CardInfo;
                switch (m_curPagType)
                {
                    case PagType.Info:
                        m_cardPropertyInfo.OnResultCradInfoChangedCallBack(m_cardInfo, this);
                        break;
                    case PagType.Star:
                        // Star page: red point and header first, with the header playing its
                        // new-star effect; UpdataItemCountByCondition must run before SetData,
                        // because SetData resets and rebuilds the material list that the removal
                        // reads.
                        SetRadPoint();
                        m_cardProperty.SetData(m_cardInfo, true);
                        m_starPropertyInfo.UpdataItemCountByCondition();
                        m_starPropertyInfo.SetData(m_cardInfo, this,true);
                        break;
                    case PagType.Evolution:
                        // The evolution page only redraws the header, without the new-star effect.
                        m_cardProperty.SetData(m_cardInfo, false);
                        break;
                    case PagType.Details:
                        // The details page rebuilds its prize and topic items, then the red point
                        // is recomputed because claiming a reward changes it.
                        m_cardDetails.SetData(m_cardInfo, this);
                        SetRadPoint();
                        break;
                }
            }
        }

        /// <summary>
        /// Handles a level-up result; only the info page reacts, the other pages just keep the new
        /// CardInfo.
        /// </summary>
        private void OnLevelUpCallBack(object sender, GameEventArgs e)
        {
            UpdateCardLevelEventArgs args = e as UpdateCardLevelEventArgs;
            if (args.CurCardInfo == null)
            {
                return;
            }
            m_cardInfo = args.CurCardInfo;
            switch (m_curPagType)
            {
                case PagType.Info:
                    // Plays effect 5 under the header's parent, redraws the header and info page,
                    // and shows the level-up popup comparing the old and new card.
                    GameEntry.UI.GetUIForm<UICardDetails>().PlayVfx(5, m_cardProperty.transform.parent);
                    m_cardProperty.SetData(m_cardInfo);
                    m_cardPropertyInfo.OnResultCallBack(m_cardInfo, this);
                    m_leveUpPopUpInfo.SetActive(true);
                    // The popup computes stat gains between old and new level and hides itself
                    // after its own delay.
                    m_leveUpPopUpInfo.SetData(args.OldCardInfo, args.CurCardInfo);
                    break;

            }
        }


        /// <summary>
        /// Shows a notice made of the rewarded item's translated name, a plus sign and the count,
        /// for example a name followed by "+20".
        /// </summary>
        private void OnStarRewardCallBack(object sender, GameEventArgs e)
        {
            OnStarRewardEventArgs args = e as OnStarRewardEventArgs;
            Config.ItemConfig.Record itemConfig = Config.ItemConfig.FindConfigByid(args.ItemId);
            var text = LanguageManager.GetLanguage(itemConfig.name) + "+" + args.ItemCount;
            ShowHintInfoUI(text);
        }
        #endregion


        /// <summary>
        /// Toggles between folded and unfolded state, playing the same clip in either direction,
        /// and tells the currency view whether to show.
        /// </summary>
        private void OnNpcClickCallBack()
        {
            var isShow = false;
            // On the details page the header stays hidden; on other pages the header is shown when
            // folding (m_unfold true before the flip) and hidden when unfolding.
            if (m_curPagType==PagType.Details)
            {
                m_cardProperty.SetActive(false); 
                isShow = false;
            }
            else
            {
                m_cardProperty.SetActive(m_unfold);
    
            }
            // isShow is the state before the flip, so the currency view is shown when folding and
            // hidden when unfolding.
            isShow = m_unfold;
            if (m_unfold)
            {
                m_unfold = false;
                //播放倒放动画
                if (m_animation[m_animationName].time == 0.0f)
                {
                    // A clip at time 0 is moved to its end so that playing at speed -1 runs the
                    // whole clip backwards instead of ending at once.
                    m_animation[m_animationName].time = m_animation[m_animationName].length;
                }
                m_animation[m_animationName].speed = -1f;
                m_animation.Play(m_animationName);
                if (uiVfx != null)
                {
                    uiVfx.Stop();
                    uiVfx = null;
                }
            }
            else
            {
                m_unfold = true;
                //播放正放动画
                if (m_animation[m_animationName].time == m_animation[m_animationName].length)
                {
                    // A clip already at its end is moved back to 0 so forward playback has the
                    // full length to run.
                    m_animation[m_animationName].time = 0;
                }
                m_animation[m_animationName].speed = 1f;
                m_animation.Play(m_animationName);
                // Cards with rarity 4 or above get particle effect 11 on unfold; the uiVfx check
                // stops a second effect from starting, and folding or closing stops it.
                if (m_cardConfig.rare >= 4 && uiVfx == null)
                {
                    //播放粒子
                    uiVfx = GameEntry.UI.GetUIForm<UICardDetails>().PlayVfx(11, m_cardProperty.transform.parent);
                }
            }
            
            // Tells the currency view to show or hide according to isShow.
            GameEntry.Event.Fire(UIDiamondnTempViewEventArgs.EventId, new UIDiamondnTempViewEventArgs() { m_isShow = isShow });
        }

        /// <summary>
        /// Moves the lower background only when the requested type differs from the current one.
        /// Example with a saved height of 600: Up gives 904 and raises the second image by 304;
        /// Down then gives 600 again; None copies the saved values back whatever the current state.
        /// </summary>
        public void PlayUpAnimation(MoveType moveType)
        {
            if (moveType != m_curMoveType)
            {
                m_curMoveType = moveType;
                // Height and y are read from the current layout, so Up and Down are relative moves
                // and must alternate to stay aligned with the saved layout.
                var height = m_downBg1.rectTransform.sizeDelta.y;
                var positionY = m_downBg2.transform.localPosition.y;
                switch (moveType)
                {
                    case MoveType.Up:
                        m_downBg1.rectTransform.sizeDelta = new Vector2(m_downBg1.rectTransform.sizeDelta.x, height + MOVENUM);
                        m_downBg2.transform.localPosition = new Vector3(m_downBg2.transform.localPosition.x, positionY + MOVENUM, 0);
                        break;
                    case MoveType.Down:
                        m_downBg1.rectTransform.sizeDelta = new Vector2(m_downBg1.rectTransform.sizeDelta.x, height - MOVENUM);
                        m_downBg2.transform.localPosition = new Vector3(m_downBg2.transform.localPosition.x, positionY - MOVENUM, 0);
                        break;
                    case MoveType.None:
                        // Restores the OnInit snapshot directly instead of subtracting, so it is
                        // correct after any sequence of moves.
                        m_downBg1.rectTransform.sizeDelta = m_vec2;
                        m_downBg2.transform.localPosition = m_ver3;
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the details panel and hides the header while selected; on first selection grows
        /// the lower background and builds the panel.
        /// </summary>
        private void OnDetailsSelectedCallBack(bool arg0)
        {
            m_txtDetails.color = arg0 ? m_selected : m_noSelected;
            m_cardDetails.SetActive(arg0);
            m_cardProperty.SetActive(!arg0);
            // If this page is already current, only label colour and visibility change above;
            // deselection of the current page therefore does not reset it.
            if (m_curPagType == PagType.Details)
                return;

            m_curPagType = PagType.Details;
            if (arg0)
            {
                // The details page uses the Up layout, while the other three pages use Down.
                PlayUpAnimation(MoveType.Up);
                m_cardDetails.SetData(m_cardInfo, this);
            }
            else
            {
                m_cardDetails.OnReset();
            }
        }

        /// <summary>
        /// Shows or hides the evolution panel; on first selection switches to the Down layout and
        /// passes the card to the panel.
        /// </summary>
        private void OnEvolutionSelectedCallBack(bool arg0)
        {
            m_txtEvolution.color = arg0 ? m_selected : m_noSelected;
            m_cardEvolution.SetActive(arg0);
            if (m_curPagType == PagType.Evolution)
                return;

            m_curPagType = PagType.Evolution;
            if (arg0)
            {
                PlayUpAnimation(MoveType.Down);
                m_cardEvolution.SetData(m_cardInfo);
            }
            else
            {
                m_cardEvolution.OnReset();
            }
        }

        /// <summary>
        /// Shows or hides the star panel; on first selection switches to the Down layout and builds
        /// materials and stat gains for the next star.
        /// </summary>
        private void OnStarSelectedCallBack(bool arg0)
        {
            m_txtStar.color = arg0 ? m_selected : m_noSelected;
            m_starPropertyInfo.SetActive(arg0);
            if (m_curPagType == PagType.Star)
                return;

            m_curPagType = PagType.Star;
            if (arg0)
            {
                PlayUpAnimation(MoveType.Down);
                m_starPropertyInfo.SetData(m_cardInfo, this);
            }
            else
            {
                m_starPropertyInfo.OnReset();
            }
        }

        /// <summary>
        /// Shows or hides the info panel; on first selection switches to the Down layout and builds
        /// level, experience and experience items.
        /// </summary>
        private void OnInfoSelectedCallBack(bool arg0)
        {
            m_txtInfo.color = arg0 ? m_selected : m_noSelected;
            m_cardPropertyInfo.SetActive(arg0);
            if (m_curPagType == PagType.Info)
                return;

            m_curPagType = PagType.Info;
            if (arg0)
            {
                PlayUpAnimation(MoveType.Down);
                m_cardPropertyInfo.SetData(m_cardInfo, this);
            }
            else
            {
                m_cardPropertyInfo.OnReset();
            }
        }

        /// <summary>
        /// Closing the form runs OnClose, which performs all unsubscribing and panel resets.
        /// </summary>
        private void OnReturnCallBack()
        {
            Close();
        }



        #region CardDetails
        /// <summary>
        /// Details page: card story text, a progress bar of reached star rewards, one claimable
        /// prize item per reward and one line per unlockable topic.
        /// </summary>
        public class CardDetails : MonoBehaviour
        {
            [UIChild("img_color")] public Image m_imgBar;
            [UIChild("prize")] public Transform m_prize;
            [UIChild("prize2", 0, false, typeof(PrizeItem))] public PrizeItem m_prizeItem;
            [UIChild("Content")] public Transform m_content;
            [UIChild("reward", 0, false, typeof(DetailsItem))] public DetailsItem m_detailsItem;
            [UIChild("txt_story")] public Text m_txtStory;

            private List<PrizeItem> m_prizeItems = new List<PrizeItem>();
            private List<DetailsItem> m_detailsItems = new List<DetailsItem>();
            private float m_imgWidth;

            private UICardDetails m_uiCardDetails;

            private void Awake()
            {
                this.BindUIChildren();
                // The bar's width, read once from the layout, sets the spacing between prize
                // items.
                m_imgWidth = m_imgBar.rectTransform.sizeDelta.x;
            }
            internal void SetData(CardInfo cardInfo, UICardDetails uiCardDetails)
            {
                if (cardInfo == null)
                    return;

                // Previous items are destroyed first, so calling SetData again does not stack new
                // items on old ones.
                OnReset();
                m_uiCardDetails = uiCardDetails;
                Config.CardConfig.Record cardConfig = Config.CardConfig.FindConfigByid(cardInfo.id);

                m_txtStory.text = LanguageManager.GetLanguage(cardConfig.desc);

                Data.CardData cardProfile = GameEntry.Data.GetData<Data.CardData>();
                int num = 0;
                // Counts rewards whose star threshold the card has reached, claimed or not.
                for (int i = 0; i < cardConfig.reward.Count; i++)
                {
                    if (cardInfo.star >= cardConfig.reward[i].star)
                    {
                        num++;
                    }
                }

                // Fill is reached rewards over all rewards; for example 3 of 5 rewards reached
                // gives 0.6.
                m_imgBar.fillAmount = num / (float)cardConfig.reward.Count;

                // One item per topic id, each placed 126 units below the previous one, starting at
                // the template's position.
                for (int i = 0; i < cardConfig.topic_unlock.Count; i++)
                {
                    DetailsItem detailsItem = Instantiate(m_detailsItem);
                    detailsItem.transform.SetParent(m_content);
                    detailsItem.transform.localScale = Vector3.one;
                    detailsItem.transform.localPosition = new Vector3(m_detailsItem.transform.localPosition.x, m_detailsItem.transform.localPosition.y - i * 126, 0);
                    detailsItem.SetActive(true);
                    detailsItem.SetData(cardInfo.id, cardConfig.topic_unlock[i]);
                    m_detailsItems.Add(detailsItem);
                }

                // Prize items are laid out from the template towards the left, one bar-width share
                // apart.
                for (int i = 0; i < cardConfig.reward.Count; i++)
                {
                    PrizeItem PrizeItem = Instantiate(m_prizeItem);
                    PrizeItem.transform.SetParent(m_prize);
                    PrizeItem.transform.localScale = Vector3.one;
                    // Example: bar width 600 with 4 rewards gives a step of 150, so items sit at
                    // the template x, then 150, 300 and 450 to its left.
                    float num2 = (float)i * (m_imgWidth / cardConfig.reward.Count);
                    PrizeItem.transform.localPosition = new Vector3(m_prizeItem.transform.localPosition.x - num2, m_prizeItem.transform.localPosition.y, 0);
                    PrizeItem.SetActive(true);
                    // Rewards are assigned in reverse, so the last reward sits at the template's
                    // position and the first reward furthest left.
                    PrizeItem.SetData(cardConfig.reward[cardConfig.reward.Count - 1 - i], cardInfo, m_uiCardDetails);
                    m_prizeItems.Add(PrizeItem);
                }
            }

            /// <summary>
            /// Items are destroyed rather than returned to the pool; prize items stop their effects
            /// first so no effect outlives its item.
            /// </summary>
            internal void OnReset()
            {
                for (int i = 0; i < m_detailsItems.Count; i++)
                {
                    Destroy(m_detailsItems[i].gameObject);
                }
                m_detailsItems.Clear();

                for (int i = 0; i < m_prizeItems.Count; i++)
                {
                    m_prizeItems[i].OnReset();
                    Destroy(m_prizeItems[i].gameObject);
                }
                m_prizeItems.Clear();
                m_uiCardDetails = null;
            }
        }

        #region PrizeItem
        /// <summary>
        /// One star-reward slot on the details page: shows the star threshold and reward count,
        /// highlights a claimable reward and sends the claim request when tapped.
        /// </summary>
        public class PrizeItem : MonoBehaviour
        {
            [UIChild("img_prize_gray")] public Image m_imgBg;
            [UIChild("img_star2")] public Image m_imgStar;
            [UIChild("txt_star_number")] public Text m_txtStar;
            [UIChild("img_prize")] public Image m_imgPrize;
            [UIChild("txt_prize_number")] public Text m_txtPrize;

            private int m_star;
            private CardInfo m_cardInfo;
            private Data.CardData m_cardProfile;
            private UICardDetails m_uiCardDetails;
            private UIVfxPlayer m_vfx;
            private void Awake()
            {
                this.BindUIChildren();
                m_imgPrize.raycastTarget = true;
                // The prize image receives raycasts so taps on it call GetRewardCallBack.
                m_imgPrize.AddClickListener(GetRewardCallBack);
            }
            /// <summary>
            /// Caches card, profile and form for the click handler, then shows the threshold and
            /// count.
            /// </summary>
            internal void SetData(Config.CardConfig_Reward rewardObject, CardInfo cardInfo, UICardDetails uiCardDetails)
            {
                m_cardProfile = GameEntry.Data.GetData<Data.CardData>();
                m_uiCardDetails = uiCardDetails;
                m_cardInfo = cardInfo;
                m_star = rewardObject.star;
                m_txtStar.text = m_star + "";
                m_txtPrize.text = rewardObject.count + "";


                // Effect 48 plays only when the card has reached the threshold and the reward is
                // not yet claimed.
                if (m_cardInfo.star >= m_star && !m_cardProfile.CheckStarRewardInfoByStarNum(m_cardInfo.id, m_star))
                {
                   //开启特效
                    m_vfx = GameEntry.UI.GetUIForm<UICardDetails>().PlayVfx(48, m_imgPrize.transform);
                }
            }

            /// <summary>
            /// A claim needs the threshold reached and the reward unclaimed; each failing check
            /// shows its own hint and sends nothing.
            /// </summary>
            private void GetRewardCallBack()
            {
                if (m_cardInfo.star < m_star)
                {
                    m_uiCardDetails.ShowHintInfoUI(LanguageManager.GetLanguage("200008"));
                    return;
                }

                if (m_cardProfile.CheckStarRewardInfoByStarNum(m_cardInfo.id, m_star))
                {
                    m_uiCardDetails.ShowHintInfoUI(LanguageManager.GetLanguage("200009"));
                    return;
                }

                StarRewardRequest request = new StarRewardRequest()
                {
                    id = m_cardInfo.id,
                    star = m_star
                };
                // Sends the claim; this item does not change itself afterwards, the form's event
                // handlers redraw the page.
                GameEntry.Net.Send(request);
            }

            /// <summary>
            /// Stops the claim effect immediately and drops all cached references before the item
            /// is destroyed.
            /// </summary>
            internal void OnReset()
            {
                if (m_vfx != null)
                {
                    m_vfx.StopHard();
                }
                m_vfx = null;
                m_cardInfo = null;
                m_cardProfile = null;
                m_uiCardDetails = null;
            }
        }
        #endregion

        #region DetailsItem
        /// <summary>
        /// One topic line on the details page: composes the unlock description from social config
        /// and shows the unlock condition.
        /// </summary>
        public class DetailsItem : MonoBehaviour
        {
            [UIChild("img_whirt", false)] public Image m_imgBg;
            [UIChild("txt_reward_need1")] public Text m_need1;
            [UIChild("txt_reward_need2", false)] public Text m_need2;
            [UIChild("txt_reward")] public Text m_desc;
            [UIChild("img_icon")] public Image m_icon;
            [UIChild("img_icon_gray")] public Image m_iconGray;
            private void Awake()
            {
                this.BindUIChildren();
            }

            /// <summary>
            /// An unknown social id returns early and leaves the item's template texts in place.
            /// </summary>
            internal void SetData(int cardId, int socialId)
            {
                Config.SocialConfig.Record socialConfig = Config.SocialConfig.FindConfigByid(socialId);
                if (socialConfig == null)
                    return;

                // Trigger type 0 only logs a red warning naming the card and social id; the line
                // is still filled in.
                if (socialConfig.trigger_condition.type==0)
                {
                    Debug.Log(string.Format("卡牌背部话题触发条件为空,卡牌Id:{0},socialId{1},请检查配置", cardId, socialId).RichColor("red"));
                }

                string name = string.Empty;
                // Role 0 means no role name; otherwise the name comes from the role config.
                if (socialConfig.role == 0)
                {
                    name = string.Empty;
                }
                else
                {
                    Config.RoleConfig.Record roleConfig = Config.RoleConfig.FindConfigByid(socialConfig.role);
                    name = LanguageManager.GetLanguage(roleConfig.name);
                }

                string switchName = string.Empty;
                // Types 1, 2 and 3 select a channel label key; any other type leaves the label
                // empty.
                switch (socialConfig.type)
                {
                    case 1:
                        switchName = LanguageManager.GetLanguage("newsfeed");
                        break;

                    case 2:
                        switchName = LanguageManager.GetLanguage("message");
                        break;

                    case 3:
                        switchName = LanguageManager.GetLanguage("telephone");
                        break;
                }

                string descname = LanguageManager.GetLanguage(socialConfig.name);
                // Role name, channel label and topic name fill the "topic_unlock_desc" template in
                // that order.
                string text = LanguageManager.GetLanguage("topic_unlock_desc", true, name, switchName, descname);
                m_desc.text = text;

                // Trigger types 1 to 3 set the condition text, type 2 passing the trigger id into
                // its template; other types leave the condition text unchanged.
                switch (socialConfig.trigger_condition.type)
                {
                    case 1:
                        m_need1.text = LanguageManager.GetLanguage("receive_memory_desc");
                        break;

                    case 2:
                        m_need1.text = LanguageManager.GetLanguage("memory_stars_desc", true, socialConfig.trigger_condition.id);
                        break;

                    case 3:
                        m_need1.text = LanguageManager.GetLanguage("memory_degree_desc");
                        break;
                }
            }
        }
        #endregion

        #endregion

        #region CardEvolution

        public class CardEvolution : MonoBehaviour
        {
            internal void SetData(CardInfo m_cardInfo)
            {
            }

            internal void OnReset()
            {
            }
        }
        #endregion

        #region StarPropertyInfo

        /// <summary>
        /// Star page: current stats, the gain from the next star, required materials and level, and
        /// the star-up button.
        /// </summary>
        public class StarPropertyInfo : MonoBehaviour
        {
            [UIChild("grid_spoils2")] public GridLayoutGroup m_gridLayoutGroup;
            [UIChild("spoils2", 0, false, typeof(MaterialsItem))] public MaterialsItem m_materialsItem;

            [UIChild("txt_creative_number2")] public Text m_txtCreative;
            [UIChild("txt_creative_add")] public Text m_txtCreativeAdd;
            [UIChild("txt_humor_number2")] public Text m_txtHumor;
            [UIChild("txt_humor_add")] public Text m_txtHumorAdd;
            [UIChild("txt_charm_number2")] public Text m_txtCharm;
            [UIChild("txt_charm_add")] public Text m_txtCharmAdd;
            [UIChild("txt_skill_number2")] public Text m_txtSkill;
            [UIChild("txt_skill_add")] public Text m_txtSkillAdd;

            [UIChild("btn_rising")] public Button m_upStarBtn;
            [UIChild("txt_money2")] public Text m_txtMoney;
            [UIChild("txt_level")] public Text m_needLv;

            private List<MaterialsItem> m_materialsItems = new List<MaterialsItem>();
            private List<UpStarInfo> m_upStarInfos = new List<UpStarInfo>();
            private Data.ItemData m_itemProfile;
            private CardInfo m_cardInfo;
            private Config.CardAttrConfig.Record m_curAttConfig;
            private UICardDetails m_uiCardDetails;

            /// <summary>
            /// Holds the effect player of the last material item created with effects on, so
            /// OnReset can stop it.
            /// </summary>
            private UIVfxPlayer m_vfxPlayer;
            private void Awake()
            {
                this.BindUIChildren();
                m_upStarBtn.onClick.AddListener(OnClickUpStarCallBack);
            }
            /// <summary>
            /// Deducts the last star-up's costs from local item data: entry 0 is taken from the
            /// fixed item id 10001 and every other entry from its own id. Example: entries (x, 500)
            /// and (2005, 3) remove 500 of item 10001 and 3 of item 2005.
            /// </summary>
            internal void UpdataItemCountByCondition()
            {
                if (m_upStarInfos != null)
                {
                    for (int i = 0; i < m_upStarInfos.Count; i++)
                    {
                        if (i == 0)
                        {
                            //金币
                            m_itemProfile.RemoveItem(10001, m_upStarInfos[i].Count);
                        }
                        else
                        {
                            m_itemProfile.RemoveItem(m_upStarInfos[i].Id, m_upStarInfos[i].Count);
                        }
                    }
                }
            }
            /// <summary>
            /// Rebuilds everything for the card's current star; isPlayVfx plays effect 16 on each
            /// material icon.
            /// </summary>
            internal void SetData(CardInfo cardInfo, UICardDetails uiCardDetails, bool isPlayVfx = false)
            {
                if (cardInfo == null)
                    return;

                OnReset();
                m_uiCardDetails = uiCardDetails;
                m_cardInfo = cardInfo;
                m_itemProfile = GameEntry.Data.GetData<Data.ItemData>();
                Config.CardConfig.Record cardConfig = Config.CardConfig.FindConfigByid(cardInfo.id);
                Config.CardGrowUpConfig.Record cardGrowUpConfig = Config.CardGrowUpConfig.FindConfigByid(cardInfo.level);
                m_curAttConfig = Config.CardAttrConfig.FindConfigByid(cardInfo.star);
                Config.CardAttrConfig.Record nextAttConfig = Config.CardAttrConfig.FindConfigByid(cardInfo.star + 1);
                // Each stat is ceil(base × growth factor × star factor × stage). Example: base 10,
                // factor 1.5, star factor 1.2, stage 1 gives ceil(18.0) = 18.
                int skill = Mathf.CeilToInt(cardConfig.skill * cardGrowUpConfig.factor * m_curAttConfig.star_factor * cardInfo.stage * 1);
                int humor = Mathf.CeilToInt(cardConfig.humor * cardGrowUpConfig.factor * m_curAttConfig.star_factor * cardInfo.stage * 1);
                int charm = Mathf.CeilToInt(cardConfig.charm * cardGrowUpConfig.factor * m_curAttConfig.star_factor * cardInfo.stage * 1);
                int creative = Mathf.CeilToInt(cardConfig.creative * cardGrowUpConfig.factor * m_curAttConfig.star_factor * cardInfo.stage * 1);

                m_txtCreative.text = "" + creative;
                m_txtHumor.text = "" + humor;
                m_txtCharm.text = "" + charm;
                m_txtSkill.text = "" + skill;

                // No config for the next star shows 0 gains.
                if (nextAttConfig == null)
                {
                    m_txtCreativeAdd.text = "0";
                    m_txtHumorAdd.text = "0";
                    m_txtCharmAdd.text = "0";
                    m_txtSkillAdd.text = "0";
                }
                else
                {
                    // Gain is the next-star value minus the current one. Example: next star factor
                    // 1.5 with the numbers above gives ceil(22.5) = 23, so "+5" is shown.
                    int skill_up = Mathf.CeilToInt(cardConfig.skill * cardGrowUpConfig.factor * nextAttConfig.star_factor * cardInfo.stage * 1) - skill;
                    int humor_up = Mathf.CeilToInt(cardConfig.humor * cardGrowUpConfig.factor * nextAttConfig.star_factor * cardInfo.stage * 1) - humor;
                    int charm_up = Mathf.CeilToInt(cardConfig.charm * cardGrowUpConfig.factor * nextAttConfig.star_factor * cardInfo.stage * 1) - charm;
                    int creative_up = Mathf.CeilToInt(cardConfig.creative * cardGrowUpConfig.factor * nextAttConfig.star_factor * cardInfo.stage * 1) - creative;

                    m_txtCreativeAdd.text = "+" + creative_up;
                    m_txtHumorAdd.text = "+" + humor_up;
                    m_txtCharmAdd.text = "+" + charm_up;
                    m_txtSkillAdd.text = "+" + skill_up;
                }

                // Material list is chosen by the current star: 1 needs the two-star list, up to 4
                // needing the five-star list; any other star leaves the list empty.
                switch (cardInfo.star)
                {
                    case 1:
                        for (int i = 0; i < cardConfig.two_star_material.Count; i++)
                        {
                            m_upStarInfos.Add(CreateUpStarInfo(cardConfig.two_star_material[i].id, cardConfig.two_star_material[i].count));
                        }
                        break;

                    case 2:
                        for (int i = 0; i < cardConfig.three_star_material.Count; i++)
                        {
                            m_upStarInfos.Add(CreateUpStarInfo(cardConfig.three_star_material[i].id, cardConfig.three_star_material[i].count));
                        }
                        break;

                    case 3:
                        for (int i = 0; i < cardConfig.four_star_material.Count; i++)
                        {
                            m_upStarInfos.Add(CreateUpStarInfo(cardConfig.four_star_material[i].id, cardConfig.four_star_material[i].count));
                        }
                        break;

                    case 4:
                        for (int i = 0; i < cardConfig.five_star_material.Count; i++)
                        {
                            m_upStarInfos.Add(CreateUpStarInfo(cardConfig.five_star_material[i].id, cardConfig.five_star_material[i].count));
                        }
                        break;
                }

                // Entry 0 is the money cost shown in m_txtMoney, so grid items are created from
                // index 1.
                for (int i = 1; i < m_upStarInfos.Count; i++)
                {
                    MaterialsItem MaterialsItem = GameEntry.GOPool.GetGameObjectByPrefab<MaterialsItem>(m_materialsItem);
                    MaterialsItem.transform.SetParent(m_gridLayoutGroup.transform);
                    MaterialsItem.transform.localScale = Vector3.one;
                    MaterialsItem.transform.localPosition = Vector3.zero;
                    MaterialsItem.SetActive(true);
                    MaterialsItem.SetData(m_upStarInfos[i]);
                    m_materialsItems.Add(MaterialsItem);
                    if (isPlayVfx)
                    {
                        var uiVfxPlayer = GameEntry.UI.GetUIForm<UICardDetails>().PlayVfx(16, MaterialsItem.m_icon.transform);
                        m_vfxPlayer = uiVfxPlayer;
                    }

                }

                // With an empty list the money text keeps its previous value.
                if (m_upStarInfos.Count > 0)
                {
                    m_txtMoney.text = m_upStarInfos[0].Count + "";
                }

                // Shows the level needed to star up, from the current star's config.
                m_needLv.text = "Level." + m_curAttConfig.star_lv_limit;
            }
            private UpStarInfo CreateUpStarInfo(int id, int count)
            {
                UpStarInfo upStarInfo = new UpStarInfo();
                upStarInfo.Id = id;
                upStarInfo.Count = count;
                return upStarInfo;
            }

            /// <summary>
            /// Checks in order: every material, including entry 0 by its own id, is owned in the
            /// required count; the card level reaches star_lv_limit; and the star is below
            /// rare_max_star. Each failure shows a hint and stops.
            /// </summary>
            private void OnClickUpStarCallBack()
            {
                for (int i = 0; i < m_upStarInfos.Count; i++)
                {
                    if (!m_itemProfile.CheckItemCountById(m_upStarInfos[i].Id, m_upStarInfos[i].Count))
                    {
                        m_uiCardDetails.ShowHintInfoUI(LanguageManager.GetLanguage("200010"));
                        return;
                    }
                }

                if (m_cardInfo.level < m_curAttConfig.star_lv_limit)
                {
                    m_uiCardDetails.ShowHintInfoUI(LanguageManager.GetLanguage("200007"));
                    return;
                }

                if (m_cardInfo.star >= m_curAttConfig.rare_max_star)
                {
                    m_uiCardDetails.ShowHintInfoUI(LanguageManager.GetLanguage("200012"));
                    return;
                }

                // Requests the next star; the form's UpdateCardInfo handler deducts the costs and
                // redraws this page when the new card arrives.
                StarupRequest starRequest = new StarupRequest()
                {
                    id = m_cardInfo.id,
                    star = m_cardInfo.star + 1
                };
                GameEntry.Net.Send(starRequest);
            }

            /// <summary>
            /// Returns material items to the pool, stops the kept effect and clears all cached
            /// state; SetData calls this before rebuilding.
            /// </summary>
            internal void OnReset()
            {
                for (int i = 0; i < m_materialsItems.Count; i++)
                {
                    m_materialsItems[i].OnReset();
                    GameEntry.GOPool.ReleaseObject(m_materialsItems[i].gameObject);
                }
                if (m_vfxPlayer != null)
                {
                    m_vfxPlayer.StopHard();
                    m_vfxPlayer = null;
                }
                m_materialsItems.Clear();
                m_upStarInfos.Clear();
                m_itemProfile = null;
                m_cardInfo = null;
                m_curAttConfig = null;
                m_uiCardDetails = null;
            }
        }
        #endregion

        #region MaterialsItem
        /// <summary>
        /// Material slot on the star page: shows owned over required count and opens item tips when
        /// tapped.
        /// </summary>
        public class MaterialsItem : MonoBehaviour
        {
            [UIChild("img_spoilsicon")] public Image m_icon;
            [UIChild("txt_quantity")] public Text m_txtNum;
            private ItemInfo m_itemInfo;
            private Config.ItemConfig.Record m_config;

            private void Awake()
            {
                this.BindUIChildren();
                m_icon.raycastTarget = true;
                // When the player owns none of the item, a new ItemInfo with count 0 and the
                // configured id is passed to the tips form.
                m_icon.AddClickListener(() =>
                {
                    if (m_itemInfo == null)
                    {
                        ItemInfo itemInfo = new ItemInfo()
                        {
                            id = m_config.id,
                            count = 0,
                        };
                        GameEntry.UI.OpenUIForm<UIGoodsTips>(UIGroup.Default, false, itemInfo);
                    }
                    else
                    {
                        GameEntry.UI.OpenUIForm<UIGoodsTips>(UIGroup.Default, false, m_itemInfo);
                    }

                });
            }

            /// <summary>
            /// Text is owned/required, for example "3/5", or "0/5" when no item info is found.
            /// </summary>
            public void SetData(UpStarInfo upStarInfo)
            {
                Data.ItemData itemProfile = GameEntry.Data.GetData<Data.ItemData>();
                m_config = Config.ItemConfig.FindConfigByid(upStarInfo.Id);
                m_itemInfo = itemProfile.FindItemInfoById(upStarInfo.Id);
                m_icon.ChangeSprite(m_config.icon);
                string curHave = m_itemInfo != null ? m_itemInfo.count.ToString() : "0";
                m_txtNum.text = curHave + "/" + upStarInfo.Count;
            }
            /// <summary>
            /// Only the owned-item reference is cleared; m_config is kept until the next SetData.
            /// </summary>
            internal void OnReset()
            {
                m_itemInfo = null;
            }
        }
        #endregion

        #region CardPropertyInfo
        /// <summary>
        /// Info page: level and experience bar, stats, and four experience items that add
        /// experience locally on tap or hold and send a level-up request.
        /// </summary>
        public class CardPropertyInfo : MonoBehaviour
        {
            [UIChild("grid_spoils")] public GridLayoutGroup m_gridLayoutGroup;
            [UIChild("spoils1", 0, false, typeof(ExpItem))] public ExpItem m_expItem;
            [UIChild("img_pinklv")] public Image m_expBar;
            [UIChild("txt_lv")] public Text m_txtLv;
            [UIChild("txt_exp")] public Text m_txtNum;
            [UIChild("txt_creative_number")] public Text m_txtCreative;
            [UIChild("txt_humor_number")] public Text m_txtHumor;
            [UIChild("txt_charm_number")] public Text m_txtCharm;
            [UIChild("txt_skill_number")] public Text m_txtSkill;

            private List<ExpItem> m_expItems = new List<ExpItem>();
            /// <summary>
            /// Items used locally since the last request, keyed by id with the number used; sent in
            /// the level-up request.
            /// </summary>
            private Dictionary<int, ItemInfo> m_itemInfos = new Dictionary<int, ItemInfo>();

            private CardInfo m_cardInfo;
            private Config.CardConfig.Record m_cardConfig;
            private Config.CardAttrConfig.Record m_attConfig;
            private UICardDetails m_uiCardDetails;
            /// <summary>
            /// Local preview of level and experience, advanced as items are used, while m_cardInfo
            /// keeps the last card data received.
            /// </summary>
            private int m_curLevel;
            private int m_curEXP;
            /// <summary>
            /// m_isRequest blocks further item use until a result arrives; m_isFullLevel blocks it
            /// once the preview reaches the experience cap.
            /// </summary>
            private bool m_isRequest;
            private bool m_isFullLevel;


            /// <summary>
            /// Duration in seconds of the bar animation for each added batch of experience.
            /// </summary>
            private const float Add_EXP_TIME = 0.2f;


            private Coroutine m_coroutine;
            private void Awake()
            {
                this.BindUIChildren();
            }
            /// <summary>
            /// Rebuilds the page from the card; experience is cumulative, and the grow-up record
            /// for level L holds the total needed to finish L.
            /// </summary>
            internal void SetData(CardInfo cardInfo, UICardDetails uiCardDetails = null)
            {
                if (cardInfo == null)
                    return;

                OnReset();
                m_uiCardDetails = uiCardDetails;
                m_cardInfo = cardInfo;
                m_curLevel = cardInfo.level;
                m_curEXP = cardInfo.exp;
                m_attConfig = Config.CardAttrConfig.FindConfigByid(cardInfo.star);
                m_cardConfig = Config.CardConfig.FindConfigByid(cardInfo.id);
                Config.CardGrowUpConfig.Record curGrowUpConfig = null;
                Config.CardGrowUpConfig.Record curGrowUpMaxConfig = Config.CardGrowUpConfig.FindConfigByid(m_curLevel);
                // Level text shows current level over the star's maximum level.
                m_txtLv.text = "Lv" + m_curLevel + "/" + m_attConfig.rare_max_lv;
                // At level 1 the segment starts at 0, so the bar is total experience over the
                // level-1 record.
                if (m_curLevel == 1)
                {
                    m_expBar.fillAmount = ((float)m_curEXP / (float)curGrowUpMaxConfig.exp) * 1;
                    m_txtNum.text = "EXP:" + m_curEXP + "/" + curGrowUpMaxConfig.exp;
                }
                else
                {
                    // Example: records 100 for level 1 and 250 for level 2; a level-2 card with
                    // 160 experience shows 60/150 and a 0.4 bar.
                    curGrowUpConfig = Config.CardGrowUpConfig.FindConfigByid(m_curLevel - 1);

                    // The cap is the record for one below the maximum level; a maximum-level card
                    // exactly at the cap shows a full bar and the last segment's size on both
                    // sides.
                    var maxGrowUpConfig = Config.CardGrowUpConfig.FindConfigByid(m_attConfig.rare_max_lv - 1);
                    if (m_curLevel == m_attConfig.rare_max_lv && m_curEXP == maxGrowUpConfig.exp)
                    {
                        m_expBar.fillAmount = 1;
                        var lastGrowUpConfig = Config.CardGrowUpConfig.FindConfigByid(m_attConfig.rare_max_lv - 2);
                        m_txtNum.text = "EXP:" + (maxGrowUpConfig.exp - lastGrowUpConfig.exp) + "/" + (maxGrowUpConfig.exp - lastGrowUpConfig.exp);

                    }
                    else
                    {
                        m_expBar.fillAmount = ((float)(m_curEXP - curGrowUpConfig.exp) / (float)(curGrowUpMaxConfig.exp - curGrowUpConfig.exp)) * 1;
                        m_txtNum.text = "EXP:" + (m_curEXP - curGrowUpConfig.exp) + "/" + (curGrowUpMaxConfig.exp - curGrowUpConfig.exp);
                    }


                }
                // Stats use the current level's growth factor with the formula the star page uses.
                int skill = Mathf.CeilToInt(m_cardConfig.skill * curGrowUpMaxConfig.factor * m_attConfig.star_factor * cardInfo.stage * 1);
                int humor = Mathf.CeilToInt(m_cardConfig.humor * curGrowUpMaxConfig.factor * m_attConfig.star_factor * cardInfo.stage * 1);
                int charm = Mathf.CeilToInt(m_cardConfig.charm * curGrowUpMaxConfig.factor * m_attConfig.star_factor * cardInfo.stage * 1);
                int creative = Mathf.CeilToInt(m_cardConfig.creative * curGrowUpMaxConfig.factor * m_attConfig.star_factor * cardInfo.stage * 1);

                m_txtCreative.text = "" + creative;
                m_txtHumor.text = "" + humor;
                m_txtCharm.text = "" + charm;
                m_txtSkill.text = "" + skill;

                // Four experience items for indexes 1 to 4, taken from the pool; their events are
                // cleared by ExpItem.OnReset before reuse, so handlers do not stack.
                for (int i = 1; i <= 4; i++)
                {
                    ExpItem expItem = GameEntry.GOPool.GetGameObjectByPrefab<ExpItem>(m_expItem);
                    expItem.transform.SetParent(m_gridLayoutGroup.transform);
                    expItem.transform.localScale = Vector3.one;
                    expItem.transform.localPosition = Vector3.zero;
                    expItem.SetActive(true);
                    expItem.OnAddExpClickCallBack += OnAddExpCallBack;
                    expItem.OnBtnExpDownCallBack += OnClickExpDownCallBack;
                    expItem.OnBtnExpUpCallBack += OnClickExpUpCallBack;
                    expItem.OnBtnExpClickCallBack += OnExpClickCallback;
                    expItem.SetData(i);
                    m_expItems.Add(expItem);
                }
            }


            /// <summary>
            /// Uses one item locally: clamps its experience to the cap, records the use, animates
            /// the bar and advances the preview.
            /// </summary>
            private void OnAddExpCallBack(ExpItem item)
            {
                if (m_isRequest || m_isFullLevel)
                    return;
                if (item.m_itemInfo == null)
                    return;

                if (item.Count == 0)
                    return;

                // The cap is the cumulative experience at the end of the level below the maximum;
                // reaching it shows a hint and uses nothing.
                var maxCurGrowUpConfig = Config.CardGrowUpConfig.FindConfigByid(m_attConfig.rare_max_lv - 1);
                Debug.Log(string.Format("当前经验值{0},当前等级{1}最大等级经验值{2}", m_curEXP, m_curLevel, maxCurGrowUpConfig.exp));
                if (m_curEXP >= maxCurGrowUpConfig.exp)
                {
                    m_uiCardDetails.ShowHintInfoUI(LanguageManager.GetLanguage("200005"));
                    return;
                }

                //计算经验
                int addExp = item.m_addExp;

                // Example: cap 1000, current 950 and an item worth 100 gives addExp 50 and marks
                // the preview full, so later uses return early.
                if (m_curEXP + addExp >= maxCurGrowUpConfig.exp)
                {
                    addExp = maxCurGrowUpConfig.exp - m_curEXP;
                    m_isFullLevel = true;
                }


                // Count drops only in the item's display; the real deduction happens through the
                // request built from m_itemInfos.
                item.Count--;
                AddItemInfos(item.m_itemInfo);
                if (m_coroutine != null)
                {
                    StopCoroutine(m_coroutine);
                    m_coroutine = null;
                }
                // The animation starts from the values before this use, and any running animation
                // is stopped first so two never drive the bar.
                m_coroutine = StartCoroutine(OnAddExp(m_curLevel, m_curEXP, addExp));

                m_curEXP = m_curEXP + addExp;
                UpdateDataInfo(m_curEXP);
            }

            /// <summary>
            /// Every path through the loop breaks, so each call raises m_curLevel by at most one,
            /// and only while below the star's maximum level and at or above the attribute config's
            /// experience for the current level.
            /// </summary>
            private void UpdateDataInfo(int curExp)
            {
                while (true)
                {
                    Config.AttributeConfig.Record config = Config.AttributeConfig.FindConfigByid(m_curLevel);
                    if (config == null)
                        break;
                    if (curExp < config.exp)
                        break;
                    if (m_attConfig.rare_max_lv != m_curLevel)
                    {
                        m_curLevel = m_curLevel + 1;
                        Debug.Log(string.Format("升级:当前等级:{0}", m_curLevel));
                    }
                    break;
                }
            }

            /// <summary>
            /// Animates the bar over Add_EXP_TIME from the segment's current fill towards the added
            /// experience, moving into the next level's segment when the current one fills.
            /// </summary>
            private IEnumerator OnAddExp(int CurLevel, int CurExp, int AddExp)
            {
                int level = CurLevel;
                int addExp = AddExp;
                float time = 0;
                int curExp = 0;
                int allExp = 0;
                float exp = 0;
                int value = 0;

                Config.CardGrowUpConfig.Record curRecord = Config.CardGrowUpConfig.FindConfigByid(level);

                // Converts cumulative experience to the position within the current level, as
                // SetData does.
                if (level == 1)
                {
                    curExp = CurExp;
                    allExp = curRecord.exp;
                }
                else
                {
                    Config.CardGrowUpConfig.Record lastRecord = Config.CardGrowUpConfig.FindConfigByid(level - 1);
                    curExp = CurExp - lastRecord.exp;
                    allExp = curRecord.exp - lastRecord.exp;
                }


                m_expBar.fillAmount = (float)curExp / (float)allExp;
                // Each frame adds the share of addExp matching elapsed time, never more than
                // addExp.
                while (time < Add_EXP_TIME)
                {
                    time += Time.deltaTime;
                    exp = (time / Add_EXP_TIME) * addExp * 1f;
                    exp = Mathf.Min(exp, addExp);
                    value = (int)exp + curExp;
                    m_expBar.fillAmount = ((float)value / (float)allExp) * 1;
                    // Example: segment 60/150 and 120 added; when the value reaches 150 the level
                    // rises, the leftover 60 + 120 − 150 = 30 becomes addExp, the new segment size
                    // is read, and the bar restarts at 0.
                    if (value >= allExp)
                    {
                        // At the level below the maximum a full segment ends the animation with a
                        // full bar and the maximum level text.
                        if (level == m_attConfig.rare_max_lv - 1)
                        {
                            m_expBar.fillAmount = 1;
                            m_txtLv.text = "Lv" + m_attConfig.rare_max_lv + "/" + m_attConfig.rare_max_lv;
                            break;
                        }

                        level++;
                        Config.CardGrowUpConfig.Record lastExp = Config.CardGrowUpConfig.FindConfigByid(level - 1);
                        curRecord = Config.CardGrowUpConfig.FindConfigByid(level);
                        addExp = curExp + addExp - allExp;
                        allExp = curRecord.exp - lastExp.exp;
                        curExp = 0;
                        value = 0;
                        m_expBar.fillAmount = 0;
                    }
                    yield return null;
                    // Level text updates after each frame's yield, so it follows the rollovers
                    // above.
                    m_txtLv.text = "Lv" + level + "/" + m_attConfig.rare_max_lv;
                }
            }

            /// <summary>
            /// Counts uses per id: the first use of an id adds an entry with count 1, later uses
            /// increment it; a null item is ignored.
            /// </summary>
            private void AddItemInfos(ItemInfo item)
            {
                if (item == null)
                    return;

                ItemInfo itemInfo;
                if (m_itemInfos.TryGetValue(item.id, out itemInfo))
                {
                    itemInfo.count++;
                }

                if (itemInfo == null)
                {
                    itemInfo = new ItemInfo()
                    {
                        id = item.id,
                        count = 1
                    };
                    m_itemInfos.Add(itemInfo.id, itemInfo);
                }

            }

            /// <summary>
            /// A short tap uses one item and sends the request at once, unless a request is already
            /// pending.
            /// </summary>
            private void OnExpClickCallback(ExpItem item)
            {
                if (item == null ||
                    m_isRequest)
                    return;
                OnAddExpCallBack(item);
                RequestData(m_cardInfo.id);
            }

            /// <summary>
            /// Sends only when something was used, then blocks further use until OnResultCallBack
            /// or OnResultCradInfoChangedCallBack clears the flag.
            /// </summary>
            private void RequestData(int cardId)
            {
                if (m_itemInfos.Count > 0)
                {
                    List<ItemInfo> itemInfos = new List<ItemInfo>();
                    foreach (var info in m_itemInfos.Values)
                    {
                        itemInfos.Add(info);
                        Debug.Log("itemCount" + info.count);
                    }
                    LevellupRequest request = new LevellupRequest()
                    {
                        id = cardId,
                        items = itemInfos
                    };
                    GameEntry.Net.Send(request);
                    m_isRequest = true;
                    Debug.Log("能否点击" + m_isRequest);
                }
            }
            /// <summary>
            /// Replaces the recorded uses with the ItemInfo objects held by the experience items,
            /// with the counts they carry, and sends them.
            /// </summary>
            internal void OnGuideClickCallback()
            {
                m_itemInfos.Clear();

                for (int i = 0; i < m_expItems.Count; i++)
                {
                    if (m_expItems[i] != null && m_expItems[i].m_itemInfo != null)
                    {
                        m_itemInfos.Add(m_expItems[i].m_itemInfo.id, m_expItems[i].m_itemInfo);
                    }
                }
                RequestData(m_cardInfo.id);
            }
            /// <summary>
            /// On release, unless the last card data is already at the cap, clears the full flag
            /// and sends the uses gathered while held.
            /// </summary>
            private void OnClickExpUpCallBack()
            {
                var maxCurGrowUpConfig = Config.CardGrowUpConfig.FindConfigByid(m_attConfig.rare_max_lv - 1);

                if (m_cardInfo.level == m_attConfig.rare_max_lv && m_cardInfo.exp == maxCurGrowUpConfig.exp)
                {
                    return;
                }

                m_isFullLevel = false;
                RequestData(m_cardInfo.id);
            }

            /// <summary>
            /// On press, unless the preview is already at the cap, clears the recorded uses so a
            /// hold starts a new batch.
            /// </summary>
            private void OnClickExpDownCallBack()
            {

                var maxCurGrowUpConfig = Config.CardGrowUpConfig.FindConfigByid(m_attConfig.rare_max_lv - 1);
                if (m_curLevel == m_attConfig.rare_max_lv && m_curEXP == maxCurGrowUpConfig.exp)
                {
                    return;
                }
                m_itemInfos.Clear();
            }


            /// <summary>
            /// Level-up result: rebuilds from the new card, which also clears the preview and
            /// recorded uses, then unblocks item use.
            /// </summary>
            internal void OnResultCallBack(CardInfo newCardInfo, UICardDetails uiCardDetails)
            {
                if (newCardInfo == null)
                    return;

                SetData(newCardInfo, uiCardDetails);
                m_isRequest = false;
            }

            /// <summary>
            /// Card-changed result: same rebuild and unblock as OnResultCallBack.
            /// </summary>
            internal void OnResultCradInfoChangedCallBack(CardInfo newCardInfo, UICardDetails uiCardDetails)
            {
                if (newCardInfo == null)
                    return;

                SetData(newCardInfo, uiCardDetails);
                m_isRequest = false;
            }

            /// <summary>
            /// Returns experience items to the pool after clearing their events, stops the bar
            /// animation and clears all cached state and flags.
            /// </summary>
            internal void OnReset()
            {
                for (int i = 0; i < m_expItems.Count; i++)
                {
                    m_expItems[i].OnReset();
                    GameEntry.GOPool.ReleaseObject(m_expItems[i].gameObject);
                }
                m_expItems.Clear();
                m_itemInfos.Clear();
                if (m_coroutine != null)
                {
                    StopCoroutine(m_coroutine);
                    m_coroutine = null;
                }

                m_cardInfo = null;
                m_attConfig = null;
                m_uiCardDetails = null;
                m_isRequest = false;
                m_isFullLevel = false;
            }
        }
        #endregion

        #region ExpItem
        /// <summary>
        /// One experience item slot: shows owned count and experience per item and turns pointer
        /// input into tap, press, release and repeated-use events.
        /// </summary>
        public class ExpItem : MonoBehaviour
        {
            public event Action<ExpItem> OnAddExpClickCallBack;
            public event Action OnBtnExpDownCallBack;
            public event Action OnBtnExpUpCallBack;
            public event Action<ExpItem> OnBtnExpClickCallBack;


            [UIChild("img_spoilsicon")] public Image m_icon;
            [UIChild("txt_number")] public Text m_expNum;
            [UIChild("txt_exp_add")] public Text m_addExpNum;

            private Data.ItemData m_itemProfile;
            public ItemInfo m_itemInfo;
            public int m_addExp;

            private int itemId;

            private bool m_starTime;
            private float m_time;

            private float m_downTime;
            /// <summary>
            /// Starts at 1 and is set from item data by SetData.
            /// </summary>
            private int m_count = 1;
            /// <summary>
            /// The setter also writes the count to the label, so local decrements show at once.
            /// </summary>
            public int Count
            {
                get { return m_count; }
                set
                {
                    m_count = value;
                    m_expNum.text = m_count + "";
                }
            }

            /// <summary>
            /// Hold repeat interval, and the longest press-to-click gap still counted as a tap.
            /// </summary>
            private const float INTERVAL_TIME = 0.2f;
            private void Awake()
            {
                this.BindUIChildren();
                // Click, press and release on the icon are handled separately; a hold uses items
                // through Update.
                m_icon.AddListener<ClickListener>(OnClickCallback);
                m_icon.AddListener<DownListener>(OnDownCallBack);
                m_icon.AddListener<UpListener>(OnUpCallBack);
            }
            /// <summary>
            /// Index 1 to 4 gives item ids 2001 to 2004; count comes from the player's item data,
            /// or 0 when none is found.
            /// </summary>
            internal void SetData(int index)
            {
                m_itemProfile = GameEntry.Data.GetData<Data.ItemData>();
                itemId = 2000 + index;
                Config.ItemConfig.Record itemConfig = Config.ItemConfig.FindConfigByid(itemId);
                // The loop overwrites m_addExp each time, so the last use_effect entry's count is
                // used.
                for (int i = 0; i < itemConfig.use_effect.Count; i++)
                {
                    m_addExp = itemConfig.use_effect[i].count;
                }
                m_addExpNum.text = "EXP+" + m_addExp;
                m_itemInfo = m_itemProfile.FindItemInfoById(itemId);
                Count = m_itemInfo == null ? 0 : m_itemInfo.count;
                m_icon.ChangeSprite(itemConfig.icon);
            }

            /// <summary>
            /// A click counts as a tap only within INTERVAL_TIME of the press and with items left.
            /// </summary>
            private void OnClickCallback()
            {
                if (Time.time - m_downTime > INTERVAL_TIME)
                    return;

                if (Count == 0)
                    return;
                Debug.Log("经验点击");
                if (OnBtnExpClickCallBack == null)
                    return;
                OnBtnExpClickCallBack(this);
            }

            /// <summary>
            /// With no items left a notice is shown and neither the press event nor the hold timer
            /// starts; otherwise the press time is recorded and the timer starts.
            /// </summary>
            private void OnDownCallBack()
            {
                if (Count == 0)
                {
                    Debug.Log("数量为空!");
                    GameNotice.Instance.AddNotice( GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("upgrade_item_deficiency"));
                    return;
                }
                    
                if (OnBtnExpDownCallBack != null)
                    OnBtnExpDownCallBack();
                m_downTime = Time.time;
                Debug.Log("经验按下");



                m_time = 0;
                m_starTime = true;

            }

            /// <summary>
            /// Raises the release event and stops the hold timer.
            /// </summary>
            private void OnUpCallBack()
            {
                Debug.Log("经验抬起");
                if (OnBtnExpUpCallBack != null)
                    OnBtnExpUpCallBack();


                m_starTime = false;
                m_time = 0;

            }

            /// <summary>
            /// While held, an item is used each time more than INTERVAL_TIME passes; for example a
            /// one-second hold uses about four items.
            /// </summary>
            private void Update()
            {
                if (m_starTime)
                {
                    m_time += Time.deltaTime;
                    if (m_time > INTERVAL_TIME && Count > 0)
                    {
                        if (OnAddExpClickCallBack != null)
                            OnAddExpClickCallBack(this);

                        m_time = 0;
                    }
                }
            }

            /// <summary>
            /// Clears all event subscribers and the item reference so a pooled item reused by
            /// another page gets no old handlers.
            /// </summary>
            internal void OnReset()
            {
                OnAddExpClickCallBack = null;
                OnBtnExpDownCallBack = null;
                OnBtnExpUpCallBack = null;
                OnBtnExpClickCallBack = null;
                m_itemInfo = null;
            }

        }
        #endregion

        #region CardProperty
        /// <summary>
        /// Header: rarity frame, card name, level and a row of star slots, with an optional effect
        /// on the newest star.
        /// </summary>
        public class CardProperty : MonoBehaviour
        {
            [UIChild("img_orange")] public Image m_orangeImg;
            [UIChild("img_purple")] public Image m_purpleImg;
            [UIChild("img_blue")] public Image m_blueImg;
            [UIChild("img_green")] public Image m_greenImg;
            [UIChild("txdt_cardname")] public Text m_cardName;
            [UIChild("txt_card_lv")] public Text m_lv;
            [UIChild("grid_star")] public GridLayoutGroup m_gridLayoutGroup;
            [UIChild("star", 0, false, typeof(StarItem))] public StarItem m_starItem;

            private CardInfo m_cardInfo;
            private List<StarItem> m_starItems = new List<StarItem>();
            private Coroutine m_coroutine;

            private void Awake()
            {
                this.BindUIChildren();
            }

            internal void SetData(CardInfo cardInfo,bool isPlayVfs=false)
            {
                if (cardInfo == null)
                    return;
                // m_cardInfo is stored before OnReset, which does not clear it, so the delayed
                // effect reads this card.
                m_cardInfo = cardInfo;
                OnReset();
                Config.CardConfig.Record cardConfig = Config.CardConfig.FindConfigByid(cardInfo.id);

                // Exactly one frame shows for rarity 1 to 4; other rarities show none.
                m_orangeImg.SetActive(cardConfig.rare == 4);
                m_purpleImg.SetActive(cardConfig.rare == 3);
                m_blueImg.SetActive(cardConfig.rare == 2);
                m_greenImg.SetActive(cardConfig.rare == 1);

                // Star slot count comes from the attribute config looked up by rarity.
                Config.CardAttrConfig.Record cardAttr = Config.CardAttrConfig.FindConfigByid(cardConfig.rare);
                m_cardName.text = LanguageManager.GetLanguage(cardConfig.name);
                m_lv.text = "Lv." + cardInfo.level;

                // Example: rare_max_star 5 and star 3 gives three full slots and two small ones.
                for (int i = 0; i < cardAttr.rare_max_star; i++)
                {
                    StarItem starItem = GameEntry.GOPool.GetGameObjectByPrefab<StarItem>(m_starItem);
                    starItem.transform.SetParent(m_gridLayoutGroup.transform);
                    starItem.transform.localScale = Vector3.one;
                    starItem.transform.localPosition = Vector3.zero;
                    starItem.SetActive(true);
                    starItem.SetData(i < cardInfo.star);
                    m_starItems.Add(starItem);
                }
                // Plays the effect on the newest star, index star − 1, after a delay.
                if (isPlayVfs )
                {
                    m_coroutine = StartCoroutine(WaitTimePlayVfx(cardInfo.star - 1));
                }
                
            }

            /// <summary>
            /// Waits one second, plays effect 6 on the star slot, then fires a star event with the
            /// card's role, the star reward from the attribute config for the card's star and the
            /// slot's transform.
            /// </summary>
            private IEnumerator WaitTimePlayVfx(int index)
            {
                yield return new WaitForSeconds(1f);
                GameEntry.UI.GetUIForm<UICardDetails>().PlayVfx(6, m_starItems[index].transform);

                Config.CardConfig.Record cardConfig = Config.CardConfig.FindConfigByid(m_cardInfo.id);
                Config.CardAttrConfig.Record cardAttrConfig = Config.CardAttrConfig.FindConfigByid(m_cardInfo.star);
                GameEntry.Event.Fire(UIStarEventArgs.EventId, new UIStarEventArgs()
                {
                    uIStarParam = new UIStarParam()
                    {
                        m_roleID = cardConfig.role,
                        m_starNum = cardAttrConfig.star_reward,
                        m_starStartPos = m_starItems[index].transform
                    }
                });
            }

            /// <summary>
            /// Returns star slots to the pool and stops a pending delayed effect.
            /// </summary>
            internal void OnReset()
            {
                for (int i = 0; i < m_starItems.Count; i++)
                {
                    GameEntry.GOPool.ReleaseObject(m_starItems[i].gameObject);
                }
                m_starItems.Clear();
                if (m_coroutine != null)
                {
                    StopCoroutine(m_coroutine);
                    m_coroutine = null;
                }
                    
            }
        }

        /// <summary>
        /// A star slot showing either its full image or its small image, never both.
        /// </summary>
        public class StarItem : MonoBehaviour
        {
            [UIChild("img_star_small")] public Image m_imgSmall;
            [UIChild("img_star")] public Image m_img;

            private void Awake()
            {
                this.BindUIChildren();
            }

            internal void SetData(bool fullStar)
            {
                m_imgSmall.enabled = !fullStar;
                m_img.enabled = fullStar;
            }
        }
        #endregion

        #region LeveUpPopUpInfo
        /// <summary>
        /// Popup shown after a level-up with stat gains and the level change; it hides itself after
        /// a delay.
        /// </summary>
        public class LeveUpPopUpInfo : MonoBehaviour
        {
            [UIChild("this")] public Animation m_animation;
            [UIChild("txt_creative_up")] public Text m_createTxt;
            [UIChild("txt_humor_up")] public Text m_humorTxt;
            [UIChild("txt_charm_up")] public Text m_charmTxt;
            [UIChild("txt_skill_up")] public Text m_shillTxt;
            [UIChild("txt_lvup")] public Text m_txtLv;
            private Coroutine m_coroutine;
            private void Awake()
            {
                this.BindUIChildren();
            }
            /// <summary>
            /// Gains use the old card's star and stage with the old and new level factors. Example:
            /// base 10, factors 1.5 and 1.6, star factor 1.2, stage 1 gives 18 and ceil(19.2) = 20,
            /// so "+2".
            /// </summary>
            internal void SetData(CardInfo old, CardInfo cur)
            {
                Config.CardConfig.Record cardConfig = Config.CardConfig.FindConfigByid(old.id);
                Config.CardAttrConfig.Record cardAttrConfig = Config.CardAttrConfig.FindConfigByid(old.star);
                Config.CardGrowUpConfig.Record oldGrowUpConfig = Config.CardGrowUpConfig.FindConfigByid(old.level);
                Config.CardGrowUpConfig.Record curGrowUpConfig = Config.CardGrowUpConfig.FindConfigByid(cur.level);
                int skill = Mathf.CeilToInt(cardConfig.skill * oldGrowUpConfig.factor * cardAttrConfig.star_factor * old.stage * 1);
                int humor = Mathf.CeilToInt(cardConfig.humor * oldGrowUpConfig.factor * cardAttrConfig.star_factor * old.stage * 1);
                int charm = Mathf.CeilToInt(cardConfig.charm * oldGrowUpConfig.factor * cardAttrConfig.star_factor * old.stage * 1);
                int creative = Mathf.CeilToInt(cardConfig.creative * oldGrowUpConfig.factor * cardAttrConfig.star_factor * old.stage * 1);

                int skill_Up = Mathf.CeilToInt(cardConfig.skill * curGrowUpConfig.factor * cardAttrConfig.star_factor * old.stage * 1) - skill;
                int humor_Up = Mathf.CeilToInt(cardConfig.humor * curGrowUpConfig.factor * cardAttrConfig.star_factor * old.stage * 1) - humor;
                int charm_Up = Mathf.CeilToInt(cardConfig.charm * curGrowUpConfig.factor * cardAttrConfig.star_factor * old.stage * 1) - charm;
                int creative_Up = Mathf.CeilToInt(cardConfig.creative * curGrowUpConfig.factor * cardAttrConfig.star_factor * old.stage * 1) - creative;
                m_createTxt.text = "+" + creative_Up;
                m_humorTxt.text = "+" + humor_Up;
                m_charmTxt.text = "+" + charm_Up;
                m_shillTxt.text = "+" + skill_Up;
                // Level text reads as old level, ">" then new level.
                m_txtLv.text = "Lv." + old.level + ">Lv." + cur.level;

                m_animation.Play("UICardDetails_LevelUp");
                // Hides the popup 2.5 seconds after the level-up animation starts.
                m_coroutine = StartCoroutine(OnWaitTimeCloseSelf(2.5f));
            }

            private IEnumerator OnWaitTimeCloseSelf(float time)
            {
                yield return new WaitForSeconds(time);
                gameObject.SetActive(false);
            }

            /// <summary>
            /// Stops a pending hide and hides at once.
            /// </summary>
            internal void OnReset()
            {
                if (m_coroutine != null)
                {
                    StopCoroutine(m_coroutine);
                    m_coroutine = null;
                }
                gameObject.SetActive(false);
            }
        }
        #endregion


        #region UpStarInfo
        /// <summary>
        /// Id and count pair for one star-up requirement; in StarPropertyInfo entry 0 is the money
        /// cost and the rest are materials.
        /// </summary>
        public class UpStarInfo
        {
            public UpStarInfo()
            {

            }
            public int Id { get; set; }
            public int Count { get; set; }


        }
        #endregion
    }
}
