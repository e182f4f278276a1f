/*
 * Runs an in-game debug command panel. A trigger image shows or hides the command group, and the
 * text in the input field is sent to the server as a `CmdRequest`. Quick buttons either fill that
 * field and send it at once, or only fill it so the value can be edited before pressing send.
 * While the form is open it listens for `CmdResponse` events. On success it clears the field and
 * sends a `SyncRequest`. Two more buttons set the story-skip flag and delete a stored preference
 * key.
 */
using DarkTonic.MasterAudio;
using GameFramework;
using GameFramework.Event;
using System;
using GarviRio;
using TGame;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.User;
using DalveTec.GM;
using Config;
using static DalveTec.UIUtility;
using Object = UnityEngine.Object;
using DalveTec.Events;

namespace DalveTec.UI
{
    public class UIGM : UGuiForm
    {
        // 编辑器区域
        [UIChild("img_trigger")]
        public Image m_imgTrigger;
        [UIChild("group1")]
        public Transform m_panel;

        [UIChild("InputField")]
        public InputField m_inputField;
        [UIChild("btn_send")]
        public Button m_btnSend;

        [UIChild("btn_diamond10")]
        public Button m_btnDiamond10;
        [UIChild("btn_diamond100")]
        public Button m_btnDiamond100;
        [UIChild("btn_diamond1000")]
        public Button m_btnDiamond1000;
        [UIChild("btn_diamondCustom")]
        public Button m_btnDiamondCustom;


        [UIChild("btn_gold10")]
        public Button m_btnGold10;
        [UIChild("btn_gold100")]
        public Button m_btnGold100;
        [UIChild("btn_gold1000")]
        public Button m_btnGold1000;
        [UIChild("btn_goldCustom")]
        public Button m_btnGoldCustom;

        [UIChild("btn_exp10")]
        public Button m_btnExp10;
        [UIChild("btn_exp100")]
        public Button m_btnExp100;
        [UIChild("btn_exp1000")]
        public Button m_btnExp1000;
        [UIChild("btn_expCustom")]
        public Button m_btnExpCustom;
        [UIChild("btn_addItemCustom")]
        public Button m_btnAddItemCustom;

        [UIChild("btn_open_skip_story")]
        public Button m_btnOpenSkipStory;

        [UIChild("btn_set_new_install")]
        public Button m_btnSetNewInstall;

        // Code 区域

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The command group starts hidden, so only the trigger image is visible until it is
            // tapped.
            m_panel.SetActive(false);
            m_imgTrigger.AddClickListener(() =>
            {
                TogglePanel();
            });

            m_btnSend.AddClickListener(() =>
            {
                // Only the send button checks for empty text; the quick buttons skip this check
                // because the codes they write are never empty.
                if (!string.IsNullOrEmpty(m_inputField.text))
                {
                    SendCode();
                }
            });

            // 快捷指令

            m_btnDiamond10.AddClickListener(OnSetGMCode("diamond;10"));
            m_btnDiamond100.AddClickListener(OnSetGMCode("diamond;100"));
            m_btnDiamond1000.AddClickListener(OnSetGMCode("diamond;1000"));
            // With autoSend false, this button only puts "diamond;1000" in the field, and the user
            // presses send after editing the value.
            m_btnDiamondCustom.AddClickListener(OnSetGMCode("diamond;1000", false));


            m_btnGold10.AddClickListener(OnSetGMCode("coin;10"));
            m_btnGold100.AddClickListener(OnSetGMCode("coin;100"));
            m_btnGold1000.AddClickListener(OnSetGMCode("coin;1000"));
            m_btnGoldCustom.AddClickListener(OnSetGMCode("coin;1000", false));


            m_btnExp10.AddClickListener(OnSetGMCode("exp;10"));
            m_btnExp100.AddClickListener(OnSetGMCode("exp;100"));
            m_btnExp1000.AddClickListener(OnSetGMCode("exp;1000"));
            m_btnExpCustom.AddClickListener(OnSetGMCode("exp;1000", false));

            // Fills an item command template for the user to edit; nothing is sent until the send
            // button is pressed.
            m_btnAddItemCustom.AddClickListener(OnSetGMCode("item;id;1", false));

            m_btnOpenSkipStory.AddClickListener(() =>
            {
                // The flag is set before the event fires, so any listener that reads
                // `GameEntry.AllowSkipStory` while handling the event already sees true.
                GameEntry.AllowSkipStory = true;

                GameEntry.Event.Fire(AllowSkipStoryEventArgs.EventID, new AllowSkipStoryEventArgs());
            });

            m_btnSetNewInstall.AddClickListener(() =>
            {
                PlayerPrefs.DeleteKey("NEW_INSTALL");
            });



        }

        void TogglePanel()
        {
            m_panel.SetActive(!m_panel.gameObject.activeSelf);
        }

        #region 生命周期

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The handler is attached only while the form is open, and `OnClose` removes the same
            // delegate, so responses that arrive while it is closed are ignored.
            GameEntry.Event.Subscribe(CommonEventArgs<CmdResponse>.EventId, OnReceiveCmdResponse);
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(CommonEventArgs<CmdResponse>.EventId, OnReceiveCmdResponse);
        }

        #endregion

        #region 成功返回

        void OnReceiveCmdResponse(object sender, GameEventArgs e)
        {
            var args = e as CommonEventArgs<CmdResponse>;
            // A zero errno clears the field and asks for a sync; any other errno leaves the
            // command text in place so it can be corrected and sent again.
            if (args.errno == 0)
            {
                m_inputField.text = null;
                GameEntry.Net.Send<SyncRequest>(new SyncRequest());
            }
        }

        #endregion

        #region 辅助函数

        /// <summary>
        /// Returns a click handler that captures `code` and `autoSend`. For example, "coin;100"
        /// with the default writes that text into the field and sends one request per click.
        /// </summary>
        UIListener.UIVoidEventHandler OnSetGMCode(string code, bool autoSend = true)
        {
            return () =>
            {
                m_inputField.text = code;
                if (autoSend)
                {
                    SendCode();
                }
            };
        }

        void SendCode()
        {
            // Sends whatever the field holds at call time, which is why the quick handlers write
            // the field before calling this.
            GameEntry.Net.Send<CmdRequest>(new CmdRequest()
            {
                cmd = m_inputField.text
            });
        }
        #endregion
    }
}
