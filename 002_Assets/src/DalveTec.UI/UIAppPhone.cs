/*
 * Phone call screen that drives a scripted conversation. OnOpen reads the call info, shows the
 * caller's portrait and name, sets up the answer and hang-up buttons and loads a PlayMaker FSM
 * template asynchronously. The FSM then raises show/hide events that this form routes to the NPC
 * bubble, the self bubble and the selection panel. Each shown line records the FSM's active state
 * name in m_evends, and background clicks either finish the current typing or fire
 * FinishStepEventArgs. When the story finishes, progress is sent to the server; the server's reply
 * updates SocialData and closes the form, and OnClose undoes subscriptions, sound, FSM and dialog
 * state.
 */
using DG.Tweening;
using GameFramework.Event;
using GameFramework.Resource;
using System.Collections.Generic;
using DalveTec.Data;
using DalveTec.Language;
using DalveTec.Social;
using DalveTec.UI.Common;
using DalveTec.UI.Common.Managers;
using DalveTec.UI.Common.Public;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Events;

namespace DalveTec.UI
{
    public class UIAppPhone : UGuiForm
    {
        [UIChild("img_ben")]
        public UnityEngine.UI.Image m_image1;

        [UIChild("img_charlie")]
        public UnityEngine.UI.Image m_image2;

        [UIChild("img_noah")]
        public UnityEngine.UI.Image m_image3;

        [UIChild("img_adam")]
        public UnityEngine.UI.Image m_image4;

        [UIChild("img_scenes")]
        public UnityEngine.UI.Image m_imgBg;

        [UIChild("img_black")]
        public UnityEngine.UI.Image m_imageBlack;

        [UIChild("txt_name", 1)]
        public Text m_txtName;

        [UIChild("txt_call")]
        public Text m_txtCalling;

        [UIChild("btn_decline2")]
        public Button m_leftBtnHangUp;

        [UIChild("btn_acdept")]
        public Button m_rightBtnAnswer;

        [UIChild("btn_decline")]
        public Button m_middleBtnHangUp;

        [UIChild("npc", typeof(NpcDialogue))]
        public NpcDialogue m_npcDialogue;

        [UIChild("my", typeof(SelfDialogue))]
        public SelfDialogue m_selfDialogue;

        [UIChild("options", typeof(SelectionPanel))]
        public SelectionPanel m_selectionPanel;

        private DialogInfo m_dialogInfo ;
        private OpenUIType m_curOpenType = OpenUIType.Answer;
        /// <summary>
        /// Set by Dialogue.ShowDialog to whichever bubble is typing, so background clicks know what
        /// to complete.
        /// </summary>
        internal Dialogue m_lastDialog;

        private SocialData m_socialProfile;
        private Config.SocialConfig.Record m_socialConfig;
        private string m_hint;//动画字符串
        private bool m_playAnimation;
        /// <summary>
        /// m_time accumulates frame time; every m_configTime (0.2 s), m_count cycles 1, 2, 3 and
        /// that many dots are appended to m_hint.
        /// </summary>
        private float m_time;
        private float m_configTime = 0.2f;
        private int m_count = 1;
        private PlayMakerFSM m_phoneDialogFsm;
        private int? m_phoneSoundID;//电话铃声音ID
        private PhonedialogInfo m_phonedialogInfo;
        /// <summary>
        /// True only after the current bubble has finished typing; NextStep clears it when it fires
        /// the step event.
        /// </summary>
        private bool m_enableNextStep;
        /// <summary>
        /// State names of the FSM steps shown in this call, in order with duplicates kept; sent to
        /// the server and stored in SocialData.
        /// </summary>
        private List<string> m_evends=new List<string>();

        /// <summary>
        /// Wires background and button clicks and initialises the child bubbles and selection
        /// panel, giving each a reference back to this form.
        /// </summary>
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);

            m_imgBg.raycastTarget = true;
            m_imgBg.AddClickListener(OnBgClickCallBack);
            m_leftBtnHangUp.AddClickListener(OnHangUpPhoneBtnCallBack);
            m_rightBtnAnswer.AddClickListener(OnAnswerPhoneCallBack);
            m_middleBtnHangUp.AddClickListener(OnHangUpPhoneBtnCallBack);

            m_selectionPanel.Init(this);
            m_npcDialogue.Init(this);
            m_selfDialogue.Init(this);
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // Without PhonedialogInfo the form stays open but subscribes to nothing and does no
            // setup.
            PhonedialogInfo args = userData as PhonedialogInfo;
            if (args == null)
            {
                return;
            }
            m_phonedialogInfo = args;

            // Subscriptions are made before the FSM exists; every one is removed in OnClose.
            GameEntry.Event.Subscribe(InitStoryEventArgs.EventID, OnInitStory);
            GameEntry.Event.Subscribe(ShowSelfTalkEventArgs.EventID, OnShowSelfTalk);
            GameEntry.Event.Subscribe(ShowNpcTalkEventArgs.EventID, OnShowNpcTalk);
            GameEntry.Event.Subscribe(ShowNarratageEventArgs.EventID, OnShowNarratage);
            GameEntry.Event.Subscribe(ShowSelectionEventArgs.EventID, OnShowSelection);
            GameEntry.Event.Subscribe(ShowNpcEventArgs.EventID, OnShowNpc);
            GameEntry.Event.Subscribe(HideSelfTalkEventArgs.EventID, OnHideSelfTalk);
            GameEntry.Event.Subscribe(HideNpcTalkEventArgs.EventID, OnHideNpcTalk);
            GameEntry.Event.Subscribe(HideNarratageEventArgs.EventID, OnHideNarratage);
            GameEntry.Event.Subscribe(HideSelectionEventArgs.EventID, OnHideSelection);
            GameEntry.Event.Subscribe(HideNpcEventArgs.EventID, OnHideNpc);
            GameEntry.Event.Subscribe(FinishStoryEventArgs.EventID, OnStoryFinished);
            GameEntry.Event.Subscribe(UpdataPhoneEventArgs.EventID, OnServerResultCallBack);

            m_dialogInfo = args.DialogInfo;
            m_curOpenType = args.OpenUIType;
            m_socialProfile = GameEntry.Data.GetData<DalveTec.Data.SocialData>();
            m_socialConfig = Config.SocialConfig.FindConfigByid(m_dialogInfo.socialId);

            Config.RoleConfig.Record roleRecord = Config.RoleConfig.FindConfigByid(m_socialConfig.role);
            // Exactly one of the four portraits is shown when the role id is 1 to 4; any other id
            // hides them all.
            m_image1.SetActive(roleRecord.id == 1);
            m_image2.SetActive(roleRecord.id == 2);
            m_image3.SetActive(roleRecord.id == 3);
            m_image4.SetActive(roleRecord.id == 4);

            m_txtName.text = LanguageManager.GetLanguage(roleRecord.name, true);
            // Cleared so events from an earlier call are not reported again.
            m_evends.Clear();
           
            m_npcDialogue.SetActive(false);
            m_selfDialogue.SetActive(false);
            m_selectionPanel.SetActive(false);
            m_txtCalling.text = string.Empty;
            // Answer mode shows only the middle hang-up button; Lightalk shows hang-up on the left
            // and answer on the right.
            m_middleBtnHangUp.SetActive(m_curOpenType == OpenUIType.Answer);
            m_leftBtnHangUp.SetActive(m_curOpenType == OpenUIType.Lightalk);
            m_rightBtnAnswer.SetActive(m_curOpenType == OpenUIType.Lightalk);
            m_hint = LanguageManager.GetLanguage("telephone_reply", true);//拨打...
            // Starts the dots animation in OnUpdate, which runs until OnClose.
            m_playAnimation = true;           

            var phonrRecord = Config.TelephoneConfig.FindConfigByid(m_socialConfig.dialogue_id);//电话开始触发电话
            // A missing record returns before loading the FSM, closing the tips form or starting
            // the ringtone.
            if (phonrRecord == null)
            {
                Debug.Log(string.Format("socialId:{0}找不到电话id{1}配置请核查配置...", m_socialConfig.id, m_socialConfig.dialogue_id));
                return;
            }

            GameEntry.Resource.LoadAsset(string.Format("Assets/{0}.asset", phonrRecord.sourceResource), typeof(FsmTemplate),
            new LoadAssetCallbacks((assetName, asset, duration, data) =>//调取电话对话
            {
                m_phoneDialogFsm = gameObject.AddComponent<PlayMakerFSM>();
                m_phoneDialogFsm.SetFsmTemplate(asset as FsmTemplate);
                // In Lightalk mode the FSM is held disabled until the answer button enables it.
                if (m_curOpenType != OpenUIType.Answer)
                {
                    m_phoneDialogFsm.enabled = false;
                }
            }));

            if (GameEntry.UI.IsUIOpened<UIAppTips>()) //来电 关闭此引导
            {
                GameEntry.UI.GetUIForm<UIAppTips>().Close();
            }

            if (m_curOpenType == OpenUIType.Answer)
            {
                // Looping ringtone whose id is kept so that answer, hang-up and close can stop it.
                m_phoneSoundID = GameEntry.Audio.PlaySfx(15, true);//播放电话铃声
            }
        }//OnOpen
        
       
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);

            if (m_phoneSoundID != null)
            {
                GameEntry.Audio.StopSfx(m_phoneSoundID.Value);
                m_phoneSoundID = null;
            }

            if (m_phoneDialogFsm != null)//销毁
            {
                // The FSM component is added on each open, so it is destroyed here to keep one
                // from stacking up per call.
                Destroy(m_phoneDialogFsm);
                m_phoneDialogFsm = null;
            }

            // Listeners are told the phone closed before this form drops its own subscriptions.
            GameEntry.Event.Fire(UIAppPhoneCloseEventArgs.EventID, new UIAppPhoneCloseEventArgs());

            GameEntry.Event.Unsubscribe(UpdataPhoneEventArgs.EventID, OnServerResultCallBack);
            GameEntry.Event.Unsubscribe(InitStoryEventArgs.EventID, OnInitStory);
            GameEntry.Event.Unsubscribe(ShowSelfTalkEventArgs.EventID, OnShowSelfTalk);
            GameEntry.Event.Unsubscribe(ShowNpcTalkEventArgs.EventID, OnShowNpcTalk);
            GameEntry.Event.Unsubscribe(ShowNarratageEventArgs.EventID, OnShowNarratage);
            GameEntry.Event.Unsubscribe(ShowSelectionEventArgs.EventID, OnShowSelection);
            GameEntry.Event.Unsubscribe(ShowNpcEventArgs.EventID, OnShowNpc);
            GameEntry.Event.Unsubscribe(HideSelfTalkEventArgs.EventID, OnHideSelfTalk);
            GameEntry.Event.Unsubscribe(HideNpcTalkEventArgs.EventID, OnHideNpcTalk);
            GameEntry.Event.Unsubscribe(HideNarratageEventArgs.EventID, OnHideNarratage);
            GameEntry.Event.Unsubscribe(HideSelectionEventArgs.EventID, OnHideSelection);
            GameEntry.Event.Unsubscribe(HideNpcEventArgs.EventID, OnHideNpc);
            GameEntry.Event.Unsubscribe(FinishStoryEventArgs.EventID, OnStoryFinished);

            // Uses the stored open info rather than m_curOpenType, so a Lightalk call that was
            // answered still skips NoticeDone.
            if (m_phonedialogInfo.OpenUIType == OpenUIType.Answer)
            {
                GameNotice.Instance.NoticeDone();
            }

            m_lastDialog = null;   
            m_playAnimation = false;
            m_time = 0;
            m_selectionPanel.Clear();
            // Passing false completes any typing without callbacks, so closing does not re-enable
            // the next step.
            m_npcDialogue.CompleteDialog(false);
            m_selfDialogue.CompleteDialog(false);
            m_dialogInfo = null;
            m_socialConfig = null;
            m_evends.Clear();
        }

        private void OnStoryFinished(object sender, GameEventArgs e)//当前message播放完毕
        {
            // A dialog that already lists event ids closes without sending anything to the server.
            if (m_dialogInfo.eventIds.Count > 0)
            {
                Close();
                return;
            }

            PushPhoneDialogRequest request = new PushPhoneDialogRequest()//推送message完成的进度到服务器
            {
                socialId = m_dialogInfo.socialId,
                eventIds = m_evends,
            };
            GameEntry.Net.Send(request);

            // The reward request is sent only when dialogState is not finish.
            if (m_dialogInfo.dialogState != DialogState.finish)//如果是完成了整个social流程,发送消息到服务器
            {
                SoicalFinishRewardRequest soicalFinishRewardRequest = new SoicalFinishRewardRequest()
                {
                    socialId = m_dialogInfo.socialId,
                    socailType = SocialType.phone,
                };
                GameEntry.Net.Send(soicalFinishRewardRequest);
            }
            Debug.Log("对话结束,发送消息到服务器");
        }

        private void OnShowSelection(object sender, GameEventArgs e)
        {
            Debug.Log("显示选择");
            ShowSelectionEventArgs showSelectionEventArgs = e as ShowSelectionEventArgs;
            // The NPC bubble is also lifted by half its background height while the choices show.
            m_selectionPanel.Show(showSelectionEventArgs.Selections);
            m_npcDialogue.MoveUp();
        }

        private void OnHideSelection(object sender, GameEventArgs e)
        {
            m_selectionPanel.Hide();
        }

        private void OnShowNarratage(object sender, GameEventArgs e)
        {

        }

        private void OnHideNarratage(object sender, GameEventArgs e)
        {

        }

        private void OnShowNpc(object sender, GameEventArgs e)
        {

        }

        private void OnHideNpc(object sender, GameEventArgs e)
        {

        }

        private void OnShowNpcTalk(object sender, GameEventArgs e)
        {
            Debug.Log("显示npc说话");
            ShowNpcTalkEventArgs showNpcTalkEventArgs = e as ShowNpcTalkEventArgs;
            // Trimming and then removing every space turns a state named, say, " Npc Talk 2 " into
            // "NpcTalk2" for m_evends.
            string eventStr = m_phoneDialogFsm.ActiveStateName.Trim().Replace(" ", string.Empty);//加入处理过的event
            m_evends.Add(eventStr);
            m_npcDialogue.Show(showNpcTalkEventArgs.Npc, showNpcTalkEventArgs.DialogID);
        }

        private void OnHideNpcTalk(object sender, GameEventArgs e)
        {
            Debug.Log("隐藏npc说话");
            m_npcDialogue.SetActive(false);
        }

        private void OnShowSelfTalk(object sender, GameEventArgs e)
        {
            Debug.Log("显示自己说话");
            ShowSelfTalkEventArgs showSelfTalkEventArgs = e as ShowSelfTalkEventArgs;
            string eventStr = m_phoneDialogFsm.ActiveStateName.Trim().Replace(" ", string.Empty);//加入处理过的event
            m_evends.Add(eventStr);
            m_selfDialogue.Show(showSelfTalkEventArgs.DialogID);
        }

        private void OnHideSelfTalk(object sender, GameEventArgs e)
        {
            Debug.Log("隐藏自己说话");
            m_selfDialogue.SetActive(false);
        }

        private void OnInitStory(object sender, GameEventArgs e) //剧情开始
        {

        }

        private void OnServerResultCallBack(object sender, GameEventArgs e)//服务器返回message
        {
            // The reply is not inspected; the recorded events are stored locally and the form
            // closes.
            m_socialProfile.UpdatePhoneDialogInfos(m_dialogInfo.socialId, m_evends);
            Close();
        }

        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);

            if (m_playAnimation)//来电动画
            {
                m_time += Time.deltaTime;
                // With the 0.2 s threshold and a hint of length 5, the text cycles through lengths
                // 6, 7 and 8, that is one to three trailing dots, changing about five times a
                // second.
                if (m_time > m_configTime)
                {
                    m_time = 0;
                    SetTxtMessageValue(m_count + m_hint.Length);
                    m_count++;
                    if (m_count > 3)
                    {
                        m_count = 1;
                    }
                }

            }
        }

        private void SetTxtMessageValue(int m_stringCount)
        {
            // PadRight only appends when the target length exceeds the hint, so the hint itself is
            // never cut.
            m_txtCalling.text = m_hint.PadRight(m_stringCount, '.');
        }

        private void OnBgClickCallBack()
        {
            // A background click is never a forced step; NextStep decides between completing the
            // typing and advancing.
            NextStep(false);
        }

        private void OnAnswerPhoneCallBack()//接听电话
        {
            Debug.Log("接听电话");
            if (m_phoneSoundID != null)
            {
                GameEntry.Audio.StopSfx(m_phoneSoundID.Value);
                m_phoneSoundID = null;
            }
            m_curOpenType = OpenUIType.Answer;
            // Enables the FSM that has been held disabled since OnOpen, starting the scripted
            // dialogue.
            m_phoneDialogFsm.enabled = true;
            m_middleBtnHangUp.SetActive(m_curOpenType == OpenUIType.Answer);
            m_leftBtnHangUp.SetActive(m_curOpenType == OpenUIType.Lightalk);
            m_rightBtnAnswer.SetActive(m_curOpenType == OpenUIType.Lightalk);
        }

        private void OnHangUpPhoneBtnCallBack()//挂断电话
        {
            Debug.Log("挂断电话");
            if (m_phoneSoundID != null)
            {
                GameEntry.Audio.StopSfx(m_phoneSoundID.Value);
                m_phoneSoundID = null;
            }
            // Closes directly; OnStoryFinished is not involved, so this path sends no progress
            // request.
            Close();
        }

        /// <summary>
        /// The first click while a bubble is still typing completes it with callbacks, which sets
        /// m_enableNextStep through OnEnableNextStep. The next click, or any call with isNextStep
        /// true, clears the flag and fires FinishStepEventArgs.
        /// </summary>
        internal void NextStep(bool isNextStep)
        {
            if (!isNextStep && !m_enableNextStep)
            {
                m_lastDialog?.CompleteDialog(true);
            }
            else
            {
                m_enableNextStep = false;
                GameEntry.Event.Fire(FinishStepEventArgs.EventID, new FinishStepEventArgs());
            }
        }

        /// <summary>
        /// Called from a dialogue's tween onComplete once its text is fully shown.
        /// </summary>
        internal void OnEnableNextStep()
        {
            m_enableNextStep = true;
        }
    }
}
