/*
 * Shows a live level's preference and score panel, then lets the player go back or start choosing.
 * The outer form receives a UILiveParam on open, passes its level config to the nested GroupAttr,
 * and builds the preference sentence from the level's two favorite attributes. GroupAttr
 * highlights the favored attribute items, fills in attribute values for the user's level, and
 * after a short delay counts the score up toward UserData.lastLevelScore. When the count settles
 * it fires ShowBaseScoreEventArgs once. While open, the form closes on LiveEventArgs or
 * CloseLiveEventArgs and hides the score on ShowLiveDescPlayOverEventArgs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Data;
using DalveTec.Events;

namespace DalveTec.UI
{
    public class UILiveDesc : UGuiForm
    {
        /// <summary>
        /// Attribute panel bound to the "group2" child; Init must run before Show so the fired
        /// score event can carry the owning form.
        /// </summary>
        class GroupAttr : MonoBehaviour
        {
            [UIChild("charm", typeof(AttrItem))]
            AttrItem m_charmItem;
            [UIChild("skill", typeof(AttrItem))]
            AttrItem m_skillItem;
            [UIChild("humor", typeof(AttrItem))]
            AttrItem m_humorItem;
            [UIChild("creative", typeof(AttrItem))]
            AttrItem m_creativeItem;
            [UIChild("number")]
            Transform m_transAttrScore;
            [UIChild("txt_number")]
            Text m_txtAttrScore;
            [UIChild("img_numberline")]
            Image m_line;

            UILiveDesc m_liveDesc;
            /// <summary>
            /// Target the displayed score eases toward; m_currScore is the value shown each frame.
            /// </summary>
            float m_destScore;
            float m_currScore;
            float m_scoreVelocity;//速度，这个是系统提供
            /// <summary>
            /// True means the base score event is not armed: Awake and Show set it so Update stays
            /// silent until DoShowCo arms it.
            /// </summary>
            bool m_firedBaseScore;

            void Awake()
            {
                this.BindUIChildren();
                m_line.type = Image.Type.Filled;
                m_line.fillMethod = Image.FillMethod.Horizontal;
                m_line.fillAmount = 0;
                m_firedBaseScore = true;
                // Array order sets how favorite values map to items in SetAtt: 1 is skill, 2
                // charm, 3 humor, 4 creative.
                m_attItems =new AttrItem[] { m_skillItem, m_charmItem, m_humorItem, m_creativeItem }; 
            }

            void Update()
            {
                // SmoothDamp with a 0.1 second smooth time moves the count toward the target; for
                // example a target of 250 shows "+249" once the value reaches 249.2.
                m_currScore = Mathf.SmoothDamp(m_currScore, m_destScore, ref m_scoreVelocity, 0.1f);
                m_txtAttrScore.text = "+" + Mathf.RoundToInt(m_currScore);

                // Fires once per Show, only after arming, while the number is visible and within 1
                // of the target.
                if (m_firedBaseScore == false)
                {
                    if (m_transAttrScore.gameObject.activeInHierarchy)
                    {
                        if (Mathf.Abs(m_currScore - m_destScore) < 1f)
                        {
                            if (m_firedBaseScore == false)
                            {
                                m_firedBaseScore = true;
                                GameEntry.Event.Fire(ShowBaseScoreEventArgs.EventID, new ShowBaseScoreEventArgs(m_liveDesc, m_txtAttrScore.transform));
                            }
                        }
                    }
                }
            }

            internal void Init(UILiveDesc uiLiveDesc)
            {
                m_liveDesc = uiLiveDesc;
            }

            Config.LevelConfig.Record m_levelConfig;
            
            AttrItem[] m_attItems;
            internal void Show(Config.LevelConfig.Record levelConfig)
            {
                // Disarm and reset the view first so a repeated Show starts from an empty bar and
                // hidden text.
                m_firedBaseScore = true;
                m_line.fillAmount = 0;
                m_txtAttrScore.enabled = false;

                m_levelConfig = levelConfig;
                m_currScore = 0;
                m_destScore = 0;

                gameObject.SetActive(true);
                

                GameEntry.Data.GetData<UserData>().CalcLevelBaseScore(m_levelConfig.id);
                
                List<int > att  = new List<int>()  { m_levelConfig.favorite.favoriteA, m_levelConfig.favorite.favoriteB };
                SetAtt(att);

                // Stopping earlier coroutines keeps a previous reveal from arming the event or
                // setting the target mid-sequence.
                StopAllCoroutines();
                StartCoroutine(DoShowCo());
            }

            void SetAtt(List<int> att)
            {
                for (int i = 0; i < m_attItems.Length; i++)
                {
                    m_attItems[i].m_toggle.isOn = false;
                }

                if (null == att)
                {
                    return;
                }
                // Expects each favorite to be 1 to 4, used as a one-based index into m_attItems;
                // an empty list leaves every toggle off.
                for (int i = 0; i < att.Count; i++)
                {
                    m_attItems[att[i]-1].m_toggle.isOn = true;
                }
            }

            IEnumerator DoShowCo()
            {
                // Attribute values come from the user's current level, not from the level config
                // passed to Show.
                Config.AttributeConfig.Record attrConfig = Config.AttributeConfig.FindConfigByid(GameEntry.Data.GetData<UserData>().level);

                m_charmItem.m_txtValue.text = attrConfig.charm.ToString();
                m_skillItem.m_txtValue.text = attrConfig.skill.ToString();
                m_humorItem.m_txtValue.text = attrConfig.humor.ToString();
                m_creativeItem.m_txtValue.text = attrConfig.creative.ToString();

                yield return new WaitForSeconds(0.3f);

                // After the 0.3 second delay the event is armed, the number shown and the target
                // set, so Update starts counting from 0.
                m_firedBaseScore = false;
                SetAttrScoreView(true);
                m_txtAttrScore.enabled = true;
                m_destScore = GameEntry.Data.GetData<UserData>().lastLevelScore;
                // DOTween fills the line to full over 0.15 seconds while the number counts up.
                m_line.DOFillAmount(1, 0.15f);

                yield return new WaitForSeconds(0.3f);
            }

            public void SetAttrScoreView(bool _isView)
            {
                m_transAttrScore.SetActive(_isView);
            }
        }

        /// <summary>
        /// Display-only attribute cell: child 0 supplies the value text and the toggle on the
        /// object itself marks a favored attribute.
        /// </summary>
        class AttrItem : MonoBehaviour
        {
            [UIChild(0)]
            public Text m_txtValue;
            [UIChild("this")]
            public Toggle m_toggle;

            void Awake()
            {
                this.BindUIChildren();
                // Turning off interaction leaves the toggle state to SetAtt alone.
                m_toggle.interactable = false;
            }
        }

        [UIChild("group2", typeof(GroupAttr))]
        GroupAttr m_transAttr;
        [UIChild("btn_back")]
        Button m_btnBack;
        [UIChild("btn_select")]
        Button m_btnSelect;
        [UIChild("txt_sentence1")]
        Text m_txtDesc1;

        Config.LevelConfig.Record m_levelConfig;
        string m_descs;
        UILiveParam m_param;

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Gives the panel its owning form so ShowBaseScoreEventArgs can name it as the sender.
            m_transAttr.Init(this);

            m_btnBack.AddClickListener(() =>
            {
                // Back asks for confirmation; on OK the CloseLiveEventArgs is handled by
                // OnCloseLive while this form is open.
                UIExt.OpenUIForm<UIDialogOkCancle>(GameEntry.UI, UIGroup.Popup, false, new UIDialogOkCancle.DialogData("200004")
                {
                    onOK = () =>
                    {
                        GameEntry.Event.Fire(CloseLiveEventArgs.EventID, new CloseLiveEventArgs());
                    }
                });
            });

            m_btnSelect.AddClickListener(() =>
            {
                Debug.Log("开始选择");
                // FireNow dispatches the event at once, before Close runs on the next line.
                GameEntry.Event.FireNow(LiveNpcEventArgs.EventID, new LiveNpcEventArgs());
                Close();
            });
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be a UILiveParam, or the cast throws.
            m_param = (UILiveParam)userData;
            m_levelConfig = m_param.m_levelConfig;
            GameEntry.Event.Subscribe(LiveEventArgs.EventID, OnLiveOpen);
            GameEntry.Event.Subscribe(CloseLiveEventArgs.EventID, OnCloseLive);
            GameEntry.Event.Subscribe(ShowLiveDescPlayOverEventArgs.EventID, OnPlayOverLiveNumber);

            // Show runs after the subscriptions, so the panel's reveal starts with the handlers
            // already in place.
            m_transAttr.Show(m_levelConfig);
            //初始偏好好感度
            var descA = Language.LanguageManager.GetLanguage("AttrType0" + m_levelConfig.favorite.favoriteA);
            // Favorite values become language keys, e.g. favoriteB 3 gives "AttrType03", and both
            // texts fill the "200001" template.
            var descB = Language.LanguageManager.GetLanguage("AttrType0" + m_levelConfig.favorite.favoriteB);
            m_descs = Language.LanguageManager.GetLanguage("200001", true, descA, descB);
            m_txtDesc1.DOText(m_descs, 0.1f);

        }

        protected internal override void OnOpened(object userData)
        {
            base.OnOpened(userData);
            UIExt.RefocusUIForm<UILiveLike>(GameEntry.UI);
            StartCoroutine(WaitTime());
        }

        IEnumerator WaitTime()
        {
            yield return  new WaitForSeconds(2.5f);
        }
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Each subscription from OnOpen is removed here, so a closed form receives none of
            // these events.
            GameEntry.Event.Unsubscribe(LiveEventArgs.EventID, OnLiveOpen);
            GameEntry.Event.Unsubscribe(CloseLiveEventArgs.EventID, OnCloseLive);
            GameEntry.Event.Unsubscribe(ShowLiveDescPlayOverEventArgs.EventID, OnPlayOverLiveNumber);

            m_descs = null;
        }

        void OnLiveOpen(object sender,GameEventArgs e)
        {
            Close();
        }

        void OnCloseLive(object sender, GameEventArgs e)
        {
            Close();
        }

        void OnPlayOverLiveNumber(object sender, GameEventArgs e)
        {
            if (m_transAttr != null)
            {
                // Hides the score number, which also stops Update from firing the base score event
                // while hidden.
                m_transAttr.SetAttrScoreView(false);
            }
        }
    }
}
