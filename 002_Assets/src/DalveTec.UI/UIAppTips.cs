/*
 * Shows an incoming social notification as a timed popup, either a text message or a phone call,
 * plus a panel of press-and-hold choice buttons. UIAppTips takes a DialogInfo on open, looks up
 * its social and message config, loads an FSM template, and reads a dialog id from it. It then
 * shows MessageInfo or PhoneInfo and closes itself after a short countdown. Tapping the message
 * opens UIAppMessage, answering opens UIAppPhone and declining just closes. SelectionPanel spawns
 * pooled SelectionItem objects; each fires an event carrying its option index once its hold
 * progress completes.
 */
using System.Collections;
using System.Collections.Generic;
using GarviRio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DalveTec.Events;
using DalveTec.Language;

namespace DalveTec.UI
{
    using Config;

    public class SelectionPanel : MonoBehaviour
    {
        [UIChild("grid_options")] GridLayoutGroup m_gridOptions;

        /// <summary>
        /// Template that pooled choice items are instantiated from; it is bound from the child
        /// named options1.
        /// </summary>
        [UIChild("options1", 0, false, typeof(SelectionItem))]SelectionItem m_prefabSelectionItem;

        private UIAppPhone m_uiAppPhone;
        
        private List<SelectionItem> m_selectionItems;
        /// <summary>
        /// Must run before Show or Clear, because those use the list created here.
        /// </summary>
        public void Init(UIAppPhone uiAppPhone)
        {
            m_uiAppPhone = uiAppPhone;
            m_selectionItems = new List<SelectionItem>();
            this.BindUIChildren();
        }


        internal void Clear()
        {
            // Every item goes back to the pool before the list is emptied, so no object is
            // released twice.
            for (int i = 0; i < m_selectionItems.Count; i++)
            {
                GameEntry.GOPool.ReleaseObject(m_selectionItems[i].gameObject);
            }
            
            m_selectionItems.Clear();
        }
        internal void Show(string[] selections)
        {
            gameObject.SetActive(true);
            // New items are appended to any already in the list. Deactivating this GameObject
            // stops the coroutine, so choices not yet spawned are never created.
            StartCoroutine(ShowCo(selections));

        }
        /// <summary>
        /// Staggers the choices by 0.2 seconds each. For three selections, items appear at 0, 0.2
        /// and 0.4 seconds.
        /// </summary>
        private IEnumerator ShowCo(string[] selections)
        {
            for (int i = 0; i < selections.Length; i++)
            {
                CreateSelection(i,selections[i]);
                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// eventId is the option's index in the selections array. The lambda captures it, so each
        /// item reports its own index.
        /// </summary>
        private void CreateSelection(int eventId ,string messageInfo)
        {
            SelectionItem selectionItem = GameEntry.GOPool.GetGameObjectByPrefab<SelectionItem>(m_prefabSelectionItem);

            selectionItem.gameObject.SetActive(true);
            selectionItem.transform.SetParent(m_gridOptions.transform);
            selectionItem.transform.localPosition = Vector3.zero;
            selectionItem.transform.localScale = Vector3.one;

            // SetData clears OnSelect, so handlers left over from an earlier use of a pooled item
            // are dropped before the new one is added.
            selectionItem.SetData(messageInfo);

            selectionItem.OnSelect += () => {
                GameEntry.Event.Fire(SelectEventArgs.EventID, new SelectEventArgs(eventId));
            };
            m_selectionItems.Add(selectionItem);
        }


        /// <summary>
        /// Same as Hide except it leaves the phone's NPC dialogue untouched.
        /// </summary>
        private void OnTaskFinish()
        {
            Clear();
            gameObject.SetActive(false);
        }

        internal void Hide()
        {
            Clear();
            gameObject.SetActive(false);
            // Also hides the NPC dialogue object on the UIAppPhone passed to Init.
            m_uiAppPhone.m_npcDialogue.SetActive(false);
        }
    }


    public class SelectionItem : MonoBehaviour
    {
        [UIChild("img_purple_box")] Image m_imgBG;
        [UIChild("img_pinklv")] Image m_imgSelectProgress;
        [UIChild("txt_options")] Text m_txtSelection;
        public event System.Action OnSelect;

        /// <summary>
        /// Fill target: 1 while the background is pressed, 0 once it is released.
        /// </summary>
        private float m_destProgress;
        private float m_progressVelocity;
        private void Awake()
        {
            this.BindUIChildren();

            m_imgBG.AddListener<DownListener>(() => {
                m_destProgress = 1.0f;
            });
            m_imgBG.AddListener<UpListener>(() => {
                m_destProgress = 0.0f;
            });
        }

        private void Update()
        {

            // SmoothDamp with a 0.3 second smooth time eases the fill toward the target but never
            // quite reaches 1, which is why the check below uses 0.99. Releasing early drains the
            // fill back toward 0.
            m_imgSelectProgress.fillAmount = Mathf.SmoothDamp(m_imgSelectProgress.fillAmount, m_destProgress, ref m_progressVelocity, 0.3f);

            if (m_imgSelectProgress.fillAmount>0.99f)
            {
                OnSelect?.Invoke();
                // Clearing the event makes a selection fire only once per SetData, even while the
                // fill stays above the threshold.
                OnSelect = null;
            }

        }

        internal void SetData(string message)
        {
           m_txtSelection.text = message.GetLanguage();
            // Resets the fill so a reused item doesn't start near the threshold and fire at once.
            m_imgSelectProgress.fillAmount = 0;
            m_destProgress = 0;
            OnSelect = null;
        }
    }


    /// <summary>
    /// Payload for UIAppPhone that pairs how the phone UI was opened with the dialog to play.
    /// </summary>
    public class PhonedialogInfo
    {
        public OpenUIType OpenUIType { get; set; }
        public DialogInfo DialogInfo { get; set; }
    }

    public class UIAppTips:UGuiForm
    {
        [UIChild("message", 0, false, typeof(MessageInfo))]
        public MessageInfo m_messageInfo;

        [UIChild("phone", 0, false, typeof(PhoneInfo))]
        public PhoneInfo m_phoneInfo;

        DialogInfo m_dialogInfo;
        /// <summary>
        /// Seconds the popup stays up before it closes itself.
        /// </summary>
        const int SHOW_TIME = 5;
        /// <summary>
        /// Set only after the asset loads, so the countdown starts from when content appears, not
        /// from OnOpen.
        /// </summary>
        bool m_startTime = false;
        private float m_time;
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_messageInfo.m_imgBg.AddClickListener(OnMessageBgClickCallback);
            
            m_phoneInfo.m_btnNoAnswer.onClick.AddListener(OnNoAnswerBtnCallback);
            m_phoneInfo.m_btnAnswer.onClick.AddListener(OnAnswerBtnCallback);
        }
        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Any other userData returns early: no panel is activated and the countdown never
            // starts.
            m_dialogInfo = userData as DialogInfo;
            if (m_dialogInfo == null)
            {
                return;
            }
            SocialConfig.Record socialRecord =SocialConfig.FindConfigByid(m_dialogInfo.socialId);
            MessageConfig.Record messageRecord = MessageConfig.FindConfigByid(socialRecord.dialogue_id);
            // The asset path is built as Assets/<resource>.asset.
            GameEntry.Resource.LoadAsset($"Assets/{messageRecord.resource}.asset",typeof(FsmTemplate), new GameFramework.Resource.LoadAssetCallbacks((assetName, asset, duration, data) => {
                
                // Temporary component used only to read the template's states; it is destroyed
                // further down in this callback.
                PlayMakerFSM fSMSuit = gameObject.AddComponent<PlayMakerFSM>();
                fSMSuit.SetFsmTemplate(asset as FsmTemplate);
                var state = fSMSuit.FsmStates[0];

                string id = null;
                
                // Scans the first state's actions in order and takes the dialog id of the first
                // self-talk or NPC-talk action. If neither exists, id stays null and MessageInfo
                // falls back to the social record's name.
                for (int i = 0;  i < state.Actions.Length; i++)
                {
                    var action = state.Actions[i] as DalveTec.Story.Dialogs.SelfTalkDialogAction;
                    if (action != null)
                    {
                         id = action.dialogID;
                         break;
                    }
                    var action2 = state.Actions[i] as DalveTec.Story.Dialogs.NpcTalkDialogAction;

                    if (action2 != null)
                    {
                        id = action2.dialogID;
                        break;
                    }
                }

                // Type 2 shows the message panel and type 3 the phone panel. Any other type shows
                // neither, but the countdown still runs.
                m_messageInfo.SetActive(socialRecord.type==2);
                m_phoneInfo.SetActive(socialRecord.type==3);

                if (socialRecord.type==2)
                {
                    m_messageInfo.SetData(socialRecord,id);
                }

                if (socialRecord.type==3)
                {
                    m_phoneInfo.SetData(socialRecord);
                }

                if (fSMSuit!=null)
                {
                    Destroy(fSMSuit);
                }
                m_time = 0;
                m_startTime = true;
            }));
        }


        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            if (m_startTime)
            {
                // Counts with Time.deltaTime rather than the elapsed time passed in.
                m_time += Time.deltaTime;
                if (m_time>SHOW_TIME)
                {
                    m_startTime = false;
                    Close();
                }
            }


        }


        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Resetting the timer and panels makes each open start fresh.
            m_time = 0;
            m_startTime = false;
            m_messageInfo.SetActive(false);
            m_phoneInfo.SetActive(false);
            m_dialogInfo = null;
        }
        private void OnMessageBgClickCallback()
        {
            // Opens the message app first, because Close runs OnClose, which nulls m_dialogInfo.
            GameEntry.UI.OpenUIForm<UIAppMessage>(UIGroup.Default, false, m_dialogInfo);
            Close();

        }

        private IEnumerator WaitTimeCloseUI(float time)
        {
           
            yield return new WaitForSeconds(time);
            Close();
        }

        private void OnNoAnswerBtnCallback()
        {
            Close();
        }


        private void OnAnswerBtnCallback()
        {
            PhonedialogInfo phonedialogInfo = new PhonedialogInfo()
            {
                OpenUIType = OpenUIType.Answer,
                DialogInfo = m_dialogInfo
            };
            // As with the message tap, the payload is built and passed before Close clears
            // m_dialogInfo.
            GameEntry.UI.OpenUIForm<UIAppPhone>(phonedialogInfo);
            Close();
        }
    }

    public class PhoneInfo : MonoBehaviour
    {
        [UIChild("img_white_box")] public Image m_imgBg;
        [UIChild("img_npc_head")] public Image m_imgIcon;
        [UIChild("txt_name1")] public Text m_txtName;
        [UIChild("btn_decline")] public Button m_btnNoAnswer;

        [UIChild("btn_acdept")] public Button m_btnAnswer;

        [UIChild("this")] public Animation m_animation;
        private void Awake()
        {
            this.BindUIChildren();
        }

        internal void SetData(SocialConfig.Record social)
        {
            m_animation.Play("UIAppTips_Show");
            // Icon and name come from the role referenced by the social record.
            RoleConfig.Record record= RoleConfig.FindConfigByid(social.role);

            UIExt.ChangeSprite(m_imgIcon, record.icon, null);
            m_txtName.text = record.name.GetLanguage(); 
        }

    }
    public class MessageInfo : MonoBehaviour
    {
        [UIChild("img_white_box")] public Image m_imgBg;
        [UIChild("img_npc_head")] public Image m_imgIcon;
        [UIChild("txt_message")] public Text m_txtMessage;
        [UIChild("txt_name1")] public Text m_txtName;

        [UIChild("this")] public Animation m_animation;

        private void Awake()
        {
            this.BindUIChildren();
        }
        internal void SetData(SocialConfig.Record record , string languageid)
        {
            m_animation.Play("UIAppTips_Show");
            RoleConfig.Record role = RoleConfig.FindConfigByid(record.role);

            UIExt.ChangeSprite(m_imgIcon, role.icon, null);
            m_txtName.text = role.name.GetLanguage();
            string text = null;

            // A dialog id found in the FSM takes priority over the social record's own name.
            if (languageid!=null)
            {
                text = languageid.GetLanguage();
            }
            else
            {
                text = record.name.GetLanguage();
            }
            // Long messages are cut to 25 characters plus an ellipsis; a 30-character text becomes
            // 28 characters.
            if (text.Length > 25)
            {
                text = text.Substring(0, 25) + "...";
            }
            m_txtMessage.text = text;
            GameEntry.Audio.PlaySfx(13, false);
        }
    }
}
