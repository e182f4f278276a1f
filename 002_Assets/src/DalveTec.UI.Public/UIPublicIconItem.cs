/*
 * A reusable icon that shows either a card or an item. SetDate stores the data and resets every
 * visual through Clear. ShowCard or ShowItem then fills in what the data and the RoleCardIconType
 * style call for: the card face, rarity frame, stars and level, or the item icon, quality colour,
 * fragment mark and count. Init binds the [UIChild] fields and the click listener once. It runs
 * from Awake, SetDate and SetScale, so calls made before Awake still find the fields bound. A
 * click passes the stored data to m_actionOnClickItem and may open UIGoodsTips.
 */
using System;
using System.Collections.Generic;
using Config;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;

namespace DalveTec.UI.Public
{
    /// <summary>
    /// 通用图标（Assets/Prefabs/UI/UIPublicIconItem.prefab）
    /// 卡牌（CardInfo）：卡面、稀有度框，Card 类型另显示星级和等级；
    /// 道具（ItemInfo）：道具图标、品质底色和数量，卡牌碎片显示对应卡牌的卡面、稀有度框和碎片标记。
    /// 点击时回调 m_actionOnClickItem，SetDate 的 showTips 为 true 时还会打开物品详情 UIGoodsTips
    /// </summary>
    public class UIPublicIconItem : MonoBehaviour
    {
        [UIChild("img_bg")]
        private Image m_imgBg;              //底，道具显示品质颜色
        [UIChild("img_icon")]
        private Image m_imgIcon;            //道具图标/卡面
        [UIChild("img_green")]
        private Image m_imgGreen;           //稀有度框 N
        [UIChild("img_blue")]
        private Image m_imgBlue;            //稀有度框 R
        [UIChild("img_purple")]
        private Image m_imgPurple;          //稀有度框 SR
        [UIChild("img_orange")]
        private Image m_imgOrange;          //稀有度框 SSR
        [UIChild("img_fragment")]
        private Image m_imgFragment;        //碎片标记
        [UIChild("txt_count")]
        private Text m_txtCount;            //数量
        [UIChild("txt_lv")]
        private Text m_txtLv;               //卡牌等级
        [UIChild("grid_star")]
        private Transform m_starGrid;
        /// <summary>
        /// The template star is hidden when it is bound and gets a StarItem if it has none. Clones
        /// made from it by Instantiate therefore start out hidden too.
        /// </summary>
        [UIChild("star", 0, false, typeof(StarItem))]
        private StarItem m_starPrefab;

        /// <summary>
        /// 点击图标，参数为当前显示的数据
        /// </summary>
        public Action<DBObject> m_actionOnClickItem;

        /// <summary>
        /// Holds the star clones created so far. The list only grows until OnClose destroys them.
        /// </summary>
        private readonly List<StarItem> m_starItems = new List<StarItem>();
        /// <summary>
        /// This is the last data passed to SetDate, and while it is null clicks do nothing.
        /// </summary>
        private DBObject m_info;
        private RoleCardIconType m_type;
        private bool m_showTips;
        [NonSerialized]
        private bool m_inited;

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// The m_inited guard binds the fields and adds the click listener only once, whichever of
        /// Awake or a public method runs first.
        /// </summary>
        private void Init()
        {
            if (m_inited)
            {
                return;
            }

            m_inited = true;
            this.BindUIChildren();
            this.AddClickListener(OnClickItem);
        }

        /// <summary>
        /// 设置显示的数据
        /// </summary>
        /// <param name="info">CardInfo 或 ItemInfo，为空时什么也不显示</param>
        /// <param name="type">显示样式</param>
        /// <param name="showTips">点击时是否打开物品详情</param>
        public void SetDate(DBObject info, RoleCardIconType type, bool showTips = true)
        {
            Init();
            m_info = info;
            m_type = type;
            m_showTips = showTips;

            // Clear runs before the type checks. As a result, null or any other DBObject leaves a
            // blank icon, and a failed config lookup shows nothing left over from the previous
            // data.
            Clear();
            if (info is CardInfo cardInfo)
            {
                ShowCard(cardInfo);
            }
            else if (info is ItemInfo itemInfo)
            {
                ShowItem(itemInfo);
            }
        }

        /// <summary>
        /// 等比缩放到 size 大小以内
        /// </summary>
        public void SetScale(Vector2 size)
        {
            Init();
            var rectTransform = transform as RectTransform;
            if (rectTransform == null)
            {
                return;
            }

            // rect.size does not include localScale, so repeated calls do not compound.
            Vector2 selfSize = rectTransform.rect.size;
            // Zero or negative sizes return early, which also avoids dividing by zero.
            if (selfSize.x <= 0f || selfSize.y <= 0f || size.x <= 0f || size.y <= 0f)
            {
                return;
            }

            // The scale is uniform. Example: fitting a 200x200 icon into 100x80 takes min(0.5,
            // 0.4) = 0.4.
            float scale = Math.Min(size.x / selfSize.x, size.y / selfSize.y);
            transform.localScale = new Vector3(scale, scale, 1f);
        }

        /// <summary>
        /// 所在界面关闭：清掉数据和点击回调
        /// </summary>
        public void OnClose()
        {
            m_actionOnClickItem = null;
            m_info = null;
            // Clear touches the bound image fields, so it is skipped when Init never ran and those
            // fields are still unset.
            if (m_inited)
            {
                Clear();
            }
            // Stars are destroyed rather than hidden, so the next SetStars creates new ones.
            for (int i = 0; i < m_starItems.Count; i++)
            {
                if (m_starItems[i] != null)
                {
                    Destroy(m_starItems[i].gameObject);
                }
            }
            m_starItems.Clear();
        }

        #region 私有方法

        private void Clear()
        {
            m_imgBg.color = Color.white;
            m_imgIcon.enabled = false;
            SetRare(0);
            m_imgFragment.enabled = false;
            m_txtCount.enabled = false;
            m_txtLv.enabled = false;
            SetStars(0, 0);
        }

        private void ShowCard(CardInfo cardInfo)
        {
            CardConfig.Record cardConfig = CardConfig.FindConfigByid(cardInfo.id);
            if (cardConfig == null)
            {
                Debug.LogError($"UIPublicIconItem:找不到卡牌,id:{cardInfo.id}");
                return;
            }

            ShowCardFace(cardConfig);
            // Stars and level appear only in the Card style; other styles show just the face and
            // the frame.
            if (m_type == RoleCardIconType.Card)
            {
                CardAttrConfig.Record rareConfig = CardAttrConfig.FindConfigByid(cardConfig.rare);
                // The number of stars comes from rare_max_star of the card's rarity record, and
                // the first cardInfo.star of them are lit. A missing rarity record gives no stars.
                SetStars(rareConfig == null ? 0 : rareConfig.rare_max_star, cardInfo.star);
                // A level of 0 or below leaves the level text hidden.
                if (cardInfo.level > 0)
                {
                    m_txtLv.enabled = true;
                    m_txtLv.text = cardInfo.level.ToString();
                }
            }
        }

        private void ShowItem(ItemInfo itemInfo)
        {
            ItemConfig.Record itemConfig = ItemConfig.FindConfigByid(itemInfo.id);
            if (itemConfig == null)
            {
                Debug.LogError($"UIPublicIconItem:找不到道具,id:{itemInfo.id}");
                return;
            }

            // An item counts as a fragment either by its own type or by the display style. Under a
            // fragment style, any item with a use effect that names an existing card is drawn as
            // that card's face.
            bool isFragment = itemConfig.type == ItemConfig_Type.fragment
                || m_type == RoleCardIconType.Fragment
                || m_type == RoleCardIconType.CardFragment
                || m_type == RoleCardIconType.CardFragmentItemCount;
            CardConfig.Record cardConfig = null;
            // The card id is read from the count field of the first use effect.
            if (isFragment && itemConfig.use_effect != null && itemConfig.use_effect.Count > 0)
            {
                //碎片对应的卡牌
                cardConfig = CardConfig.FindConfigByid(itemConfig.use_effect[0].count);
            }

            // When no matching card is found, a fragment falls back to the plain item look.
            if (cardConfig != null)
            {
                ShowCardFace(cardConfig);
                m_imgFragment.enabled = true;
            }
            else
            {
                m_imgBg.color = itemConfig.GetQualityColor();
                // An icon value of 0 leaves the icon hidden over the quality colour.
                if (itemConfig.icon != 0)
                {
                    m_imgIcon.enabled = true;
                    m_imgIcon.ChangeToItemIcon(itemConfig.id);
                }
            }

            //碎片详情（物品详情界面自己显示数量）不显示数量
            if (m_type != RoleCardIconType.CardFragment)
            {
                m_txtCount.enabled = true;
                m_txtCount.text = itemInfo.count.ToString();
            }
        }

        private void ShowCardFace(CardConfig.Record cardConfig)
        {
            SetRare(cardConfig.rare);
            // Without bg data only the rarity frame is shown.
            if (cardConfig.bg != null)
            {
                m_imgIcon.enabled = true;
                m_imgIcon.ChangeSprite(cardConfig.bg.bg1);
            }
        }

        /// <summary>
        /// At most one frame is enabled, and a value that matches none of the four hides them all.
        /// </summary>
        private void SetRare(int rare)
        {
            m_imgGreen.enabled = rare == (int)CardConfig_Rare.N;
            m_imgBlue.enabled = rare == (int)CardConfig_Rare.R;
            m_imgPurple.enabled = rare == (int)CardConfig_Rare.SR;
            m_imgOrange.enabled = rare == (int)CardConfig_Rare.SSR;
        }

        /// <summary>
        /// 显示 maxStar 颗星，前 star 颗点亮
        /// </summary>
        private void SetStars(int maxStar, int star)
        {
            // Only the missing stars are created. Example: with 5 existing stars, maxStar 3 and
            // star 2 shows three stars, lights the first two and hides the other two.
            for (int i = m_starItems.Count; i < maxStar; i++)
            {
                StarItem starItem = Instantiate(m_starPrefab);
                // SetParent keeps world position by default, so the local position and scale are
                // reset afterwards.
                starItem.transform.SetParent(m_starGrid);
                starItem.transform.localPosition = Vector3.zero;
                starItem.transform.localScale = Vector3.one;
                m_starItems.Add(starItem);
            }

            for (int i = 0; i < m_starItems.Count; i++)
            {
                bool show = i < maxStar;
                m_starItems[i].SetActive(show);
                if (show)
                {
                    m_starItems[i].SetData(i < star);
                }
            }
        }

        private void OnClickItem()
        {
            if (m_info == null)
            {
                return;
            }

            // The callback runs first. Then, if m_showTips is set, the tips form opens in the
            // Default group with the data as user data.
            m_actionOnClickItem?.Invoke(m_info);
            if (m_showTips)
            {
                GameEntry.UI.OpenUIForm<UIGoodsTips>(UIGroup.Default, false, m_info);
            }
        }

        #endregion

        /// <summary>
        /// 星级中的一颗星
        /// </summary>
        public class StarItem : MonoBehaviour
        {
            [UIChild("img_star_small")]
            private Image m_imgSmall;       //未点亮
            [UIChild("img_star")]
            private Image m_imgStar;        //点亮
            [NonSerialized]
            private bool m_inited;

            private void Awake()
            {
                Init();
            }

            /// <summary>
            /// SetData calls Init as well, so a star that is set before its Awake has run still has
            /// its images bound.
            /// </summary>
            private void Init()
            {
                if (m_inited)
                {
                    return;
                }

                m_inited = true;
                this.BindUIChildren();
            }

            public void SetData(bool fullStar)
            {
                Init();
                // The two images are exclusive: an unlit star shows img_star_small and a lit one
                // shows img_star.
                m_imgSmall.enabled = !fullStar;
                m_imgStar.enabled = fullStar;
            }
        }
    }
}
