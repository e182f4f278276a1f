/*
 * Plays a reveal sequence for a drawn card, then resets the form and tells the notice queue it is
 * done. A card arrives either as open data or through a card-type notice event. RefreshCardInfo
 * fades in a white overlay, SetCardData fills in rarity, name, background and stars while the
 * overlay is opaque, OnMoveCardStar slides the card in, and CardInfoMoveEnd plays a shine and, for
 * a new card, fires a star reward event. Each step starts from the completion callback of a tween
 * or effect. ResetWindow ends the reveal after a background click, the phone form opening or a
 * ten-second timer.
 */
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using DalveTec.UI.Common.Public;
using DalveTec.Language;
using Config;

namespace DalveTec.UI
{
    public class UIlotteryCard : UGuiForm
    {
        /// <summary>
        /// Payload for a reveal, passed as open data or as a notice parameter and unboxed by a
        /// cast; m_isNew decides the tip slide and the star reward event.
        /// </summary>
        public struct LotteryCardInfo
        {
            public CardInfo m_cardinfo;
            public bool m_isNew;
        }
        [UIChild("img_black")]
        public Image m_cardBgImg;

        [UIChild("img_white")]
        public Image m_cardBgWhiteImg;

        [UIChild("group2")]
        public RectTransform m_cardTr;

        [UIChild("img_orange")]
        public Image m_cardOrange;

        [UIChild("img_purple")]
        public Image m_cardPurple;

        [UIChild("img_blue")]
        public Image m_cardBlue;

        [UIChild("img_green")]
        public Image m_cardGreen;

        [UIChild("txdt_cardname")]
        public Text m_cardName;

        [UIChild("group3")]
        public RectTransform m_newCardTipTr;

        [UIChild("group1")]
        public RectTransform m_newCardBgTr;

        [UIChild("star")]
        public GridLayoutGroup m_starGrid;

        [UIChild("star1", 0, false, typeof(UI.Public.UIPublicIconItem.StarItem))]
        public UI.Public.UIPublicIconItem.StarItem m_cardStar;

        private List<Image> m_raceImage;

        private List<UI.Public.UIPublicIconItem.StarItem> m_starList;

        private LotteryCardInfo m_lotteryCardInfo;

        private Vector3 m_cardEndVector = new Vector3(-240, -338, 0);

        private CardInfo m_cardInfo;

        private Tweener m_cardGroupTween;

        private UIVfxPlayer m_cardStarEffect;

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_cardBgImg.AddClickListener(() =>
            {
                ResetWindow();
            });
            // The order green, blue, purple, orange matches rarity 1 to 4 through index i + 1 in
            // SetCardData.
            m_raceImage = new List<Image>() { m_cardGreen, m_cardBlue, m_cardPurple, m_cardOrange };
            m_starList = new List<UI.Public.UIPublicIconItem.StarItem>();
            m_cardBgWhiteImg.Alpha(0.01f);
            // The slide tween is built once, paused and kept alive by turning off auto-kill, so
            // OnMoveCardStar can restart it for every card.
            m_cardGroupTween = m_cardTr.DOAnchorPos(m_cardEndVector, 1f);
            m_cardGroupTween.Pause();
            m_cardGroupTween.SetAutoKill(false);

        }
        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            GameEntry.Event.Subscribe(NoticeAddArg.EventId, AddNotice);
            GameEntry.Event.Subscribe(OpenUIFormEventArgs.EventId, OnUIOpened);
            m_newCardBgTr.SetActive(false);
            m_newCardTipTr.SetActive(false);
            m_cardTr.SetActive(false);
            if (userData != null)
            {
                RefreshCardInfo((LotteryCardInfo) userData);
            }
        }
        private void RefreshCardInfo(LotteryCardInfo userData)
        {
            m_newCardBgTr.SetActive(true);
            m_newCardTipTr.SetActive(true);
            // Starts the card 1000 units to the right of its end point and the new-card tip 1000
            // units to the left, so both can slide in later.
            m_cardTr.localPosition = m_cardEndVector + new Vector3(1000, 0);
            m_newCardTipTr.SetLocalPositionX(-1000);
            m_lotteryCardInfo = userData;
            m_cardInfo = m_lotteryCardInfo.m_cardinfo;
            var alphaTween = m_cardBgWhiteImg.DOFade(1, 0.3f);
            alphaTween.onComplete = SetCardData;
            // The overlay blocks clicks while the sequence runs; the shine callback in
            // CardInfoMoveEnd or ResetWindow releases it.
            m_cardBgWhiteImg.raycastTarget = true;
            if (GameEntry.UI.IsUIOpened<UIAppPhone>())
            {
                // If the phone form is already open, killing the fade keeps SetCardData from ever
                // running, and the reveal is reset at once.
                alphaTween.Kill();
                ResetWindow();
                Debug.LogWarning("电话已经打开");
            }
        }
        /// <summary>
        /// 设置基础卡片数据
        /// </summary>
        private void SetCardData()
        {
            var config = Config.CardConfig.FindConfigByid(m_cardInfo.id);
            // When no config exists, it logs and returns, so none of the later steps in the
            // sequence run.
            if (config == null)
            {
                Debug.Log("UILottery Card Error" + m_cardInfo.id);
                return;
            }
            if (m_cardInfo != null)
            {
                for (int i = 0; i < m_raceImage.Count; i++)
                {
                    // Enables exactly one rarity image when rare is from 1 to 4, and none
                    // otherwise; rare 3 shows purple at index 2.
                    m_raceImage[i].enabled = config.rare == i + 1;
                }
                m_cardName.text = LanguageManager.GetLanguage(config.name, true);
                m_cardBgImg.enabled = true;
                m_cardBgImg.ChangeSprite(config.bg.bg2);
                //设置卡片星级
                var cardStarConfig = Config.CardAttrConfig.FindConfigByid(config.rare);
                // Reuses star items already in m_starList and takes new ones from the pool for the
                // rest, up to rare_max_star.
                for (int i = 0; i < cardStarConfig.rare_max_star; i++)
                {
                    if (i >= m_starList.Count)
                    {
                        var starItem = GameEntry.GOPool.GetGameObjectByPrefab<UI.Public.UIPublicIconItem.StarItem>(m_cardStar);
                        starItem.SetActive(true);
                        starItem.transform.RectTransform().SetParent(m_starGrid.transform);
                        starItem.transform.RectTransform().localPosition = Vector3.zero;
                        starItem.transform.RectTransform().localScale = Vector3.one;
                        // Only the item at index star - 1 gets true; with star 2 and five slots,
                        // index 1 is marked.
                        starItem.SetData(i == m_cardInfo.star - 1);
                        m_starList.Add(starItem);
                    }
                    else
                    {
                        m_starList[i].SetData(i == m_cardInfo.star - 1);
                    }
                }
            }
            //播放星级特效
            var fadeTween = m_cardBgWhiteImg.DOFade(0.01f, 0.3f);
            // The overlay goes back to near-transparent rather than zero, matching the alpha set
            // in OnInit.
            fadeTween.onComplete = OnMoveCardStar;

        }
        /// <summary>
        /// 卡牌界面移动
        /// </summary>
        void OnMoveCardStar()
        {
            if (m_cardInfo != null)
            {
                if(m_lotteryCardInfo.m_isNew)
                {
                    m_newCardTipTr.DOLocalMoveX(0, 1);
                }
            }
            // Starts effect 15 on the background; it is kept in m_cardStarEffect so ResetWindow
            // can stop it.
            m_cardStarEffect = PlayVfx(15, m_cardBgImg.transform);
            m_cardTr.SetActive(true);
            //开始移动动画
            m_cardGroupTween.Restart(true);
            m_cardGroupTween.PlayForward();
            m_cardGroupTween.onComplete = CardInfoMoveEnd;
        }
        /// <summary>
        /// 卡牌移动结束
        /// </summary>
        void CardInfoMoveEnd()
        {
            var shineVfx = PlayVfx(12, m_cardTr);
            // Everything after the shine happens only when the shine effect reports that it has
            // finished.
            shineVfx.OnFinished += (v) =>
            {
                UIVfxPlayer.Stop(v);
                m_cardBgWhiteImg.raycastTarget = false;
                // Starts the ten-second timer for automatic reset; ResetWindow stops it through
                // StopAllCoroutines if the reveal ends sooner.
                StartCoroutine(WaitResetCardForm());
                if (m_lotteryCardInfo.m_isNew)
                {
                    //抽到新卡牌播放星星特效
                    var config = Config.CardConfig.FindConfigByid(m_lotteryCardInfo.m_cardinfo.id);
                    // The reward amount is looked up in CardAttrConfig by the card's star value,
                    // while SetCardData looks up the same table by rarity.
                    var cardStarConfig = Config.CardAttrConfig.FindConfigByid(m_lotteryCardInfo.m_cardinfo.star);
                    GameEntry.Event.Fire(UIStarEventArgs.EventId, new UIStarEventArgs()
                    {
                        uIStarParam = new UIStarParam()
                        {
                            m_roleID = config.role,
                            m_starNum = cardStarConfig.star_reward,
                            m_starStartPos = m_starGrid.transform,
                        },
                    });
                }
            };
        }
        IEnumerator<WaitForSeconds> WaitResetCardForm()
        {
            yield return new WaitForSeconds(10);
            ResetWindow();
        }
        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(NoticeAddArg.EventId, AddNotice);
            GameEntry.Event.Unsubscribe(OpenUIFormEventArgs.EventId, OnUIOpened);
        }

        private void OnUIOpened(object sender, GameFramework.Event.GameEventArgs e)
        {
            var ne = e as OpenUIFormEventArgs;
            // Any phone form that opens cuts the reveal short.
            if (ne.UIForm is UIAppPhone)
            {
                ResetWindow();
            }
        }
        private void AddNotice(object sender, GameFramework.Event.GameEventArgs e)
        {
            var ne = e as NoticeAddArg;
            if (ne.noticeContent.m_NnoticeType == GameNotice.NoticeType.Card)
            {
                // Lets a new card-type notice start another reveal while this form is open.
                RefreshCardInfo((LotteryCardInfo)ne.noticeContent.m_param);
            }
        }

        /// <summary>
        /// 重置窗口状态
        /// </summary>
        void ResetWindow()
        {
            StopAllCoroutines();
            // Parks the card off to the right, at twice the width of the orange rarity image.
            m_cardTr.localPosition = new Vector3(m_cardOrange.rectTransform.sizeDelta.x * 2, m_cardTr.localPosition.y);
            m_cardTr.SetActive(false);
            m_newCardTipTr.SetLocalPositionX(-1000);
            m_cardBgWhiteImg.raycastTarget = false;
            m_cardBgImg.enabled = false;
            m_cardBgImg.sprite = null;
            if (m_starList != null)
            {
                for (int i = 0; i < m_starList.Count; i++)
                {
                    // Star items go back to the pool and the list is cleared, so the next
                    // SetCardData fetches fresh items.
                    GameEntry.GOPool.ReleaseObject(m_starList[i].gameObject);
                }
                m_starList.Clear();
            }
            UIVfxPlayer.Stop(m_cardStarEffect);
            m_newCardBgTr.SetActive(false);
            m_newCardTipTr.SetActive(false);
            // Every reset signals the notice queue, however the reveal ended.
            GameNotice.Instance.NoticeDone();
        }
        protected internal override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
