/*
 * Popup that shows one received card with a rarity frame, its level, an NPC image and a row of
 * stars. It closes on a click on the dark mask, when a UIAppPhone form opens while it is up, or
 * right after opening if a UIAppPhone form is already open. CardItem builds star clones from a
 * template on each show and destroys them again on close.
 */
using Config;
using GameFramework.Event;
using GarviRio;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DalveTec.UI
{
    /// <summary>
    /// 恭喜获得界面
    /// </summary>
    public class UIGet : UGuiForm
    {
        [UIChild("img_black")]
        Image m_imgMask;
        [UIChild("card", typeof(CardItem))]
        CardItem m_card;
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_imgMask.AddClickListener(()=> {
                Close();
            });
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be a CardInfo, since Show reads its id, level and star.
            CardInfo info = userData as CardInfo;
            m_card.Show(info);
            // The subscription is made before the UIAppPhone check, and OnClose removes it.
            GameEntry.Event.Subscribe(UGuiForm.OpenUIFormEventArgs.EventId, OnUIOpened);
            if (GameEntry.UI.IsUIOpened<UIAppPhone>())
            {
                Close();
            }
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            m_card.Clear();
            GameEntry.Event.Unsubscribe(UGuiForm.OpenUIFormEventArgs.EventId, OnUIOpened);
        }

        /// <summary>
        /// Only an opening UIAppPhone closes this popup; other forms that open are ignored.
        /// </summary>
        void OnUIOpened(object sender, GameEventArgs e)
        {
            UGuiForm.OpenUIFormEventArgs args = e as UGuiForm.OpenUIFormEventArgs;
            if (args.UIForm is UIAppPhone)
            {
                Close();
            }
        }

        /// <summary>
        /// 卡片
        /// </summary>
        class CardItem : MonoBehaviour
        {
            [UIChild("img_npc")]
            public Image m_npcIcon;
            [UIChild("img_purple")]
            public Image m_imgPurple;
            [UIChild("img_orange")]
            public Image m_imgOrange;
            [UIChild("img_blue")]
            public Image m_imgBlue;
            [UIChild("img_green")]
            public Image m_imgGreen;
            [UIChild("star", 0, false, typeof(StarItem))]
            StarItem m_prefabStar;
            [UIChild("txt_lv_number")]
            public Text m_lv;

            Config.CardConfig.Record m_cardConfig;

            List<StarItem> m_stars = new List<StarItem>();
            private void Awake()
            {
                this.BindUIChildren();
            }

            internal void Show(CardInfo cardInfo)
            {
                // Removes the stars from any earlier Show so that repeated opens do not stack
                // rows.
                Clear();
                m_cardConfig = Config.CardConfig.FindConfigByid(cardInfo.id);
                // A rare value of 1 to 4 selects one of the four frames; any other value leaves
                // all four hidden.
                m_imgOrange.SetActive(m_cardConfig.rare == 4); // 橙
                m_imgPurple.SetActive(m_cardConfig.rare == 3); // 紫
                m_imgBlue.SetActive(m_cardConfig.rare == 2); // 蓝
                m_imgGreen.SetActive(m_cardConfig.rare == 1); // 绿

                m_lv.text = cardInfo.level.ToString();
                m_npcIcon.ChangeSprite(m_cardConfig.bg.bg1);
                Config.CardAttrConfig.Record cardAttributeConfig = Config.CardAttrConfig.FindConfigByid(m_cardConfig.rare);
                // The star count comes from CardAttrConfig looked up by rarity, and the first
                // cardInfo.star of them are full. With rare_max_star 5 and star 3, the row has
                // three full stars and two half stars.
                for (int i = 0; i < cardAttributeConfig.rare_max_star; i++)
                {
                    // Clones are parented beside the template with unit scale and zero local
                    // position. The template itself is never added to m_stars, so Clear never
                    // destroys it.
                    StarItem instantiate = Instantiate<StarItem>(m_prefabStar);
                    instantiate.transform.SetParent(m_prefabStar.transform.parent);
                    instantiate.transform.localScale = Vector3.one;
                    instantiate.transform.localPosition = Vector3.zero;
                    instantiate.SetActive(true);
                    if(i < cardInfo.star)
                    {
                        instantiate.ShowFull();
                    }
                    else
                    {
                        instantiate.ShowHalf();
                    }
                    m_stars.Add(instantiate);
                }
            }

            public void Clear()
            {
                for (int i = 0; i < m_stars.Count; i++)
                {
                    Destroy(m_stars[i].gameObject);
                }
                m_stars.Clear();
            }
        }

        /// <summary>
        /// 星星
        /// </summary>
        class StarItem : MonoBehaviour
        {
            [UIChild("img_star_small")]
            Image m_imgStarHalf;
            [UIChild("img_star")]
            Image m_imgStar;
            private void Awake()
            {
                this.BindUIChildren();
            }

            /// <summary>
            /// Each star shows exactly one of its two images.
            /// </summary>
            internal void ShowFull()
            {
                m_imgStarHalf.SetActive(false);
                m_imgStar.SetActive(true);
            }

            internal void ShowHalf()
            {
                m_imgStarHalf.SetActive(true);
                m_imgStar.SetActive(false);
            }
        }
    }
}
