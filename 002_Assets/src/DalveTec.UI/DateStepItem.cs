/*
 * Shows one stage of a date as a card: SetDate stores the stage record, its parent date record and
 * the card's position, and Refresh redraws everything from those plus the player's SocialData. The
 * card is locked unless it is the first card or the stage before it is finished. It shows either
 * an open button, or a buy button with the consumed item's icon and amount. Clicks are not handled
 * here; they are passed out through actionOperate with Buy or Play and the stage record, and the
 * owner decides what happens.
 */
using System;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Data;
using DalveTec.Social;

namespace DalveTec.UI
{
	public class DateStepItem : MonoBehaviour
    {
        [UIChild("img_card")]
        public Image dateStepBg;
        [UIChild("img_1")]
        public Image setpNumImage1;
        [UIChild("img_2")]
        public Image setpNumImage2;
        [UIChild("img_3")]
        public Image setpNumImage3;
        [UIChild("img_4")]
        public Image setpNumImage4;
        [UIChild("txt_unlock")]
        public Text lockText;
        [UIChild("txt_story")]
        public Text dateDes;
        [UIChild("red_open")]
        public Transform buyBtnTr;

        [UIChild("img_resources")]
        public Image needItemIcon;
        [UIChild("txt_resources_number2")]
        public Text needItemNum;
        [UIChild("red")]
        public Button redBuyBtn;
        [UIChild("gray")]
        public Transform lockOpenTr;
        [UIChild("blue_open")]
        public Button openButtonTr;

        /// <summary>
        /// Set by the owner after SetDate; both click handlers do nothing while it is null or no
        /// stage has been assigned.
        /// </summary>
        public Action<DateStepOperateStype ,Config.DateStageConfig.Record> actionOperate;


        private Config.DateConfig.Record m_dateInfo;
        private Config.DateStageConfig.Record m_dateStageInfo;

        private int m_index;

        /// <summary>
        /// Binding must come before the listener registration, because both buttons are UIChild
        /// fields filled by it.
        /// </summary>
        private void Awake()
        {
            this.BindUIChildren();
            redBuyBtn.AddClickListener(OnClickBuy);
            openButtonTr.AddClickListener(OnClickOpen);
        }

        public void SetDate(Config.DateStageConfig.Record _dateStage, Config.DateConfig.Record _dateInfo, int _index)
        {
            m_index = _index;
            m_dateStageInfo = _dateStage;
            m_dateInfo = _dateInfo;
            Refresh();
        }
        
        public void Refresh()
        {
            if (m_dateStageInfo!=null)
            {
                // Only the step badge that matches the position is shown; an index outside 0 to 3
                // hides all four.
                setpNumImage1.enabled = (m_index == 0);
                setpNumImage2.enabled = (m_index == 1);
                setpNumImage3.enabled = (m_index == 2);
                setpNumImage4.enabled = (m_index == 3);

                Config.CardConfig.Record cardRecode = Config.CardConfig.FindConfigByid(m_dateStageInfo.card_unlock);
                dateStepBg.ChangeSprite(cardRecode.date_icon.date_icon2);

                SocialData socialData = GameEntry.Data.GetData<SocialData>();
                DateInfo dateInfo = socialData.GetDateInfoByDateId(m_dateInfo.id);
                //LockOrOpen 1.先判断是否购买过 2.再判断前置约会是否完成
                StageInfo currentStageInfo = null;
                StageInfo preStageInfo = null;
                if (dateInfo!=null)
                {
                    currentStageInfo = dateInfo.stageList.Find((StageInfo a) => { return a.id == m_dateStageInfo.id; });
                    preStageInfo = dateInfo.stageList.Find((StageInfo a) =>
                    {
                        // The preceding stage is looked up as this stage's id minus one, so the
                        // stages of a date need consecutive ids; for index 0 the stage itself is
                        // used, though index 0 counts as unlocked anyway. Example: index 2 with id
                        // 1003 checks stage 1002.
                        return a.id == (m_index == 0 ? m_dateStageInfo.id : m_dateStageInfo.id - 1);;
                    });
                }

                bool hasConsume = m_dateStageInfo.consume.itemID != 0;

                bool lockOrOpen = m_index == 0 || (preStageInfo!=null && preStageInfo.state==DateStageState.finished);
                dateStepBg.SetGray( !lockOrOpen);
                lockText.enabled = !lockOrOpen;
                lockOpenTr.SetActive(!lockOrOpen);

                // A stage counts as bought once the server's date record lists it with a
                // non-negative state.
                bool buyOrClick = dateInfo != null && currentStageInfo!=null && (int)currentStageInfo.state>=0;
                //默认第一个自动解锁
                if (m_index == 0 && !buyOrClick)
                {
                    // Sends a purchase for the first stage on every Refresh until the synced data
                    // lists that stage as bought.
                    PurchaseDateStageRequest request = new PurchaseDateStageRequest() {dateId = m_dateInfo.id, stageId = m_dateStageInfo.id};
                    GameEntry.Net.Send(request);
                }
                
                // The open button ignores the lock and shows for bought or free stages; the buy
                // button needs the stage unlocked, not bought and with a cost.
                openButtonTr.SetActive(buyOrClick || !hasConsume);
                buyBtnTr.SetActive( !buyOrClick && lockOrOpen && hasConsume);
                if (!buyOrClick && hasConsume)
                {
                    Config.ItemConfig.Record itemConfig = Config.ItemConfig.FindConfigByid(m_dateStageInfo.consume.itemID);
                    if (itemConfig != null && itemConfig.icon > 0)
                    {
                        needItemIcon.ChangeSprite(itemConfig.icon);
                    }
                    // Shows the amount required by config, not how many the player owns.
                    needItemNum.text = m_dateStageInfo.consume.num + string.Empty;
                }


                dateDes.text = Language.LanguageManager.GetLanguage(m_dateStageInfo.intro+string.Empty);
                dateDes.enabled = lockOrOpen;
            }
        }

        private void OnClickBuy()
        {
            if (actionOperate!=null && m_dateStageInfo!=null)
            {
                actionOperate(DateStepOperateStype.Buy,m_dateStageInfo);
            }
        }

        private void OnClickOpen()
        {
            if (actionOperate != null && m_dateStageInfo != null)
            {
                actionOperate(DateStepOperateStype.Play, m_dateStageInfo);
            }
        }
        /// <summary>
        /// 关闭刷新
        /// </summary>
        public void OnClose()
        {
        }
    }
}
