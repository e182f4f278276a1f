/*
 * Runs the name-entry form used to create an account. The form is opened with a Login1Request and
 * starts with a random first name from NameConfig. Submitting checks that the name contains only
 * letters, then sends a CreateRequest built from the login request's guid and token. A
 * CreateResponse with errno 0 closes the form, and OnClose removes that subscription.
 */
using System.Text.RegularExpressions;
using GameFramework.Event;

using UnityEngine.UI;
using DalveTec.Account;
using DalveTec.UI.Common.Public;

using UnityEngine;
using GarviRio;
using DalveTec.Language;

namespace DalveTec.UI
{
    public class UIName : UGuiForm
    {
        [UIChild("img_black")] public Image m_blackBg;
        /// 玩家名称
        [UIChild("name")] public InputField m_input;
        /// 随机
        [UIChild("but_random")] public Button m_buttonRandom;
        ///确认
        [UIChild("but_confirm")] public Button m_buttonSubmit;
        private Login1Request m_loginReqData;


        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            this.BindUIChildren();
            // Lets the black background receive raycasts, so clicks cannot reach forms behind it.
            m_blackBg.raycastTarget = true;
            m_buttonSubmit.AddClickListener(OnClickSubmit);
            m_buttonRandom.AddClickListener(OnClickRandom);

            // The field allows up to 20 alphanumeric characters. OnClickSubmit accepts letters
            // only, so typed digits are rejected there.
            m_input.characterLimit = 20;
            m_input.contentType = InputField.ContentType.Alphanumeric;

            (m_input.placeholder as Text).text= LanguageManager.GetLanguage("name_input_text");
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // This is null if the form is opened without a Login1Request, and then submitting
            // sends nothing.
            m_loginReqData = userData as Login1Request;
            m_input.text = RandomName();
            m_input.onValueChanged.AddListener(OnInputValueChange);
            GameEntry.Event.Subscribe(CommonEventArgs<CreateResponse>.EventId, OnUserCreateResponse);
        }
        string RandomName()
        {
            string result = null;
            string firstName = null;
       
                // Unity's integer Random.Range leaves out its upper bound, so this picks an id
                // from 1 to Count. For example, a Count of 50 gives ids 1 to 50, so this assumes
                // the name ids run from 1 without gaps.
                int randomIndex = Random.Range(1, Config.NameConfig.Count + 1);
                var nameRecord = Config.NameConfig.FindConfigByid(randomIndex);
                firstName = nameRecord.first_name;
                result = firstName;
                

            return result;
        }
        
        void OnClickSubmit()
        {
            string name = m_input.text;
            // An empty name shows a prompt, and a name with anything but ASCII letters shows a
            // separate notice. Only a name that passes both checks is sent.
            if (string.IsNullOrEmpty(name))
            {
                GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("name_import"));
                return;
            }
            
            string namePattern = "^[a-zA-Z]+$"; // 声明匹配规则
            Regex r = new Regex(namePattern);
            bool isNameMatch = r.IsMatch(name);
            if (!isNameMatch)
            {
                GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("name_improper"));
                return;
            }
            
            if (m_loginReqData != null)
            {
                var req1 = new CreateRequest()
                {
                    guid = m_loginReqData.guid,
                    gameName = name,
                    token = m_loginReqData.token,
                };
                GameEntry.Net.Send(req1);
            }
        }

        void OnClickRandom()
        {
            m_input.text = RandomName();
        }

        private void OnUserCreateResponse(object sender, GameFramework.Event.GameEventArgs e)
        {
            CommonEventArgs<CreateResponse> ne = e as CommonEventArgs<CreateResponse>;
            // The form closes only on success. On any other errno it stays open for another try.
            if(ne.errno == 0){
                Close();
            }
        }

        private void OnInputValueChange(string _inputValue)
        {
            // The field stops input at 20 characters, so this notice appears when the text reaches
            // that limit.
            if (_inputValue.Length >= 20)
            {
                GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("name_max_character"));
            }
        }

        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(CommonEventArgs<CreateResponse>.EventId, OnUserCreateResponse);
        }

        protected internal override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
