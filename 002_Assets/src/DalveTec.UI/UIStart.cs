/*
 * This code runs the start screen. Each time the form opens, it posts a JSON request to the
 * resource game server URL and reads the reply into a server list and a message list. It then
 * selects either the server whose code is stored under LAST_SERVER_CODE or the first one, and
 * creates an HTTP channel named "GameServer" whose base URL is that server's url. The nested
 * ServerDialog builds pooled ServerItem rows and reports clicks through
 * OnSelectServerItemCallBack, which leads back to SelectServer, while Billboard shows the first
 * message. A background click fires ClickLoginEventArgs, loading events fill the progress bar, and
 * auth or login errors turn UI input back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GameFramework.Net;
using DG.Tweening;
using GameFramework.Event;
using Newtonsoft.Json;
using GarviRio;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using DalveTec.Account;
using DalveTec.Data;
using Config;
using DalveTec.Events;
using DalveTec.Language;
using DalveTec.UI.Effects;

namespace DalveTec.UI
{
    public class UIStart : UGuiForm
    {
        /// <summary>
        /// The request body sent by RequestWebData; Json.NET uses these field names as the JSON
        /// keys, so renaming a field changes what is sent.
        /// </summary>
        public class WebRequest
        {
            /// <summary>
            /// RequestWebData never assigns this, so it is serialized as 0.
            /// </summary>
            public long timestamp;
            public string sign;
            public string action;
            public WebRequestData data;
        }

        public class WebRequestData
        {
            public int gameAppId;
            public string guid;
            public int langId;
            public string channel;
        }

        /// <summary>
        /// The reply shape that RequestWebData deserializes; fields missing from the JSON stay null
        /// or 0.
        /// </summary>
        public class WebResponse
        {
            public int code;
            public string message;
            public WebResponseData data;
        }

        public class WebResponseData
        {
            /// <summary>
            /// If this is null, OnGetServerDataFinished discards the whole response, so the server
            /// button and a later login click behave as if no data had arrived.
            /// </summary>
            public List<WebResponseServerData> gameServerList;
            public List<WebResponseMessageData> gameMessageList;
        }

        public class WebResponseServerData
        {
            public int gameAppId;
            public string gameServerCode;
            public string gameServerName;
            public string url;
            /// <summary>
            /// Json.NET maps a JSON number to the enum value with the same number.
            /// </summary>
            public GameServerState gameServerState;
        }

        public class WebResponseMessageData
        {
            public string messageName;
            public WebResponseMessageDataBody messageBody;
        }

        public class WebResponseMessageDataBody
        {
            public int languageID;
            public string title;
            public string content;
        }

        /// <summary>
        /// Of these values, only Recommand is tested, in ServerItem.SetData, where it turns on the
        /// yellow star.
        /// </summary>
        public enum GameServerState
        {
            Normal = 1,
            Recommand = 2,
            Hot = 3,
            Maintain = 4,
            Expectation = 5,
        }

        public class ServerDialog : MonoBehaviour
        {
            /// <summary>
            /// content
            /// </summary>
            [UIChild("Content")]
            public RectTransform m_content;

            /// <summary>
            /// 服务器Item预设
            /// </summary>
            [UIChild("server", 0, false, typeof(ServerItem))]
            public ServerItem m_prefab_ServerItem;

            /// <summary>
            /// With raycasts on, this panel image catches clicks on the dialog body so they do not
            /// reach objects underneath.
            /// </summary>
            [UIChild("img_white")]
            private Image m_imgContent;

            /// <summary>
            /// Rows currently taken from the object pool; SetData and OnReset return them to the
            /// pool and empty this list.
            /// </summary>
            private List<ServerItem> m_serverItems = new List<ServerItem>();

            public event Action<ServerItem> OnSelectServerItemCallBack;

            /// <summary>
            /// The top-stretch anchors and top pivot set below make a row's anchoredPosition y
            /// measure downward from the top of the content.
            /// </summary>
            void Awake()
            {
                this.BindUIChildren();

                m_imgContent.raycastTarget = true;

                m_prefab_ServerItem.transform.RectTransform().anchorMin = new Vector2(0,1);
                m_prefab_ServerItem.transform.RectTransform().anchorMax = new Vector2(1, 1);
                m_prefab_ServerItem.transform.RectTransform().pivot = new Vector2(0.5f, 1);
                //ServerItem大小在prefab预设里已经确定，冇必要ContentSizeFitter
                Destroy(m_content.GetComponent<ContentSizeFitter>());
            }

            /// <summary>
            /// On a null or empty list this returns at once and leaves the old rows in place.
            /// Otherwise it releases the old rows and stacks one new row per server, 109 units
            /// apart. For example, three servers get y positions 0, -109 and -218, and the content
            /// height becomes 327.
            /// </summary>
            internal void SetData(List<WebResponseServerData> list)
            {
                if (list == null || list.Count == 0)
                {
                    return;
                }

                for (int i = 0; i < m_serverItems.Count; i++)
                {
                    GameEntry.GOPool.ReleaseObject(m_serverItems[i].gameObject);
                }
                m_serverItems.Clear();

                int deltaHeight = 0;

                for (int i = 0; i < list.Count; i++)
                {
                    ServerItem item = GameEntry.GOPool.GetGameObjectByPrefab(m_prefab_ServerItem);
                    item.SetActive(true);
                    item.transform.SetParent(m_prefab_ServerItem.transform.parent);
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;
                    // deltaHeight still holds the height of the rows placed so far, so this puts
                    // the row directly below the previous one.
                    item.transform.RectTransform().anchoredPosition = new Vector3(0, -deltaHeight);
                    item.transform.RectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_prefab_ServerItem.transform.RectTransform().rect.width);
                    item.transform.RectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_prefab_ServerItem.transform.RectTransform().rect.height);

                    // The listener sits on the child image m_bg, so OnServerItemClick has to
                    // search upward for the ServerItem.
                    UGUIExtend.AddClickListener(item.m_bg, OnServerItemClick);

                    // This is the row's index in the list, not its server code.
                    item.ServerId = i;
                    item.SetData(list[i]);

                    // The spacing does not depend on the prefab height copied above, so the two
                    // values must match or rows will overlap or leave gaps.
                    deltaHeight += 109; //Server_item_height = 109 固定

                    m_serverItems.Add(item);
                }

                // The scroll content height is set to match the stacked rows, because the
                // ContentSizeFitter was removed in Awake.
                m_content.sizeDelta = new Vector2(m_content.sizeDelta.x, deltaHeight);
            }

            void OnServerItemClick(UnityEngine.EventSystems.PointerEventData e)
            {
                // pointerEnter is the object under the pointer, which may be a child of the row,
                // so the search goes up through its parents.
                ServerItem item = e.pointerEnter.GetComponentInParent<ServerItem>();

                if (item != null)
                {
                    if (OnSelectServerItemCallBack != null)
                    {
                        OnSelectServerItemCallBack(item);
                    }
                }
            }

            /// <summary>
            /// Clears each row's server data before returning it to the pool, so a reused row
            /// carries no stale ServerInfo.
            /// </summary>
            internal void OnReset()
            {
                foreach (var item in m_serverItems)
                {
                    item.OnReset();
                    GameEntry.GOPool.ReleaseObject(item.gameObject);
                }
                m_serverItems.Clear();
            }
        }

        public class SigninDialog : MonoBehaviour
        {
            [UIChild("username")]
            public InputField m_userName;
            [UIChild("password")]
            public InputField m_password;
            [UIChild("btn_signin")]
            public Button m_singinBtn;

            [UIChild("btn_cancle")]
            public Button m_closeSigninDialog;

            /// <summary>
            /// Both buttons call this callback, so SetData must run before either is clicked, or
            /// Invoke throws a NullReferenceException.
            /// </summary>
            private Action m_action;

            private string userName;
            void Awake()
            {
                this.BindUIChildren();

                m_closeSigninDialog.onClick.AddListener(OnClickCloseBtn);
                m_singinBtn.onClick.AddListener(OnClickSinginBtn);
            }

            /// <summary>
            /// A non-empty user name is saved under ACCOUNT before the callback runs, so the
            /// callback can read the new value. GUIDEID is cleared after the dialog is hidden.
            /// </summary>
            private void OnClickSinginBtn()
            {
                if (!string.IsNullOrEmpty(m_userName.text))
                {
                    PlayerPrefs.SetString("ACCOUNT", m_userName.text);
                }
                m_action.Invoke();
                this.gameObject.SetActive(false);
                PlayerPrefs.SetString("GUIDEID", string.Empty);
            }

            private void OnClickCloseBtn()
            {
                m_action.Invoke();
                this.gameObject.SetActive(false);
            }

            /// <summary>
            /// Fills the name field with the stored ACCOUNT value, or null if none is stored, and
            /// keeps the callback for both buttons.
            /// </summary>
            internal void SetData(Action action)
            {
                m_action = action;
                userName = PlayerPrefs.GetString("ACCOUNT",null);
                m_userName.text = userName;
            }
        }

        public class ServerItem : MonoBehaviour
        {
            [UIChild("img_range")]
            public Image m_bg;

            [UIChild("txt_erver3")]
            public Text m_serverId;

            [UIChild("txt_servername2")]
            public Text m_serverName;

            [UIChild("txt_lv")]
            public Text m_playerLv;

            [UIChild("img_yellowstar")]
            public Image img_y;

            [UIChild("img_greenstar")]
            public Image img_g;

            [UIChild("img_players")]
            public Image img_p;

            /// <summary>
            /// SetData sets this and OnReset clears it; a row click passes it to
            /// UIStart.SelectServer.
            /// </summary>
            public WebResponseServerData ServerInfo { get; private set; }
            public int ServerId { get; set; }

            void Awake()
            {
                this.BindUIChildren();

                m_bg.raycastTarget = true;
            }

            /// <summary>
            /// Shows the server code and name, turns on the yellow star only for Recommand servers,
            /// always hides the green star and player icon, and leaves the level text empty.
            /// </summary>
            internal void SetData(UIStart.WebResponseServerData serverData)
            {
                this.ServerInfo = serverData;


                img_y.SetActive(serverData.gameServerState == GameServerState.Recommand);
                img_g.SetActive(false);
                img_p.SetActive(false);

                m_serverId.text = serverData.gameServerCode;
                m_serverName.text = serverData.gameServerName;
                m_playerLv.text = string.Empty;

            }

            internal void OnReset()
            {
                this.ServerInfo = null;
            }
        }

        /// <summary>
        /// Shows the notice text in a scroll view. Clicking the black background hides it, and the
        /// white content image catches clicks so that a click on the text does not hide it.
        /// </summary>
        public class Billboard : MonoBehaviour
        {
            [UIChild("img_black")]
            private Image m_imgBG;

            [UIChild("txt_info")]
            private Text m_txtContent;

            [UIChild("img_white")]
            private Image m_imgContent;

            [UIChild("sv_notice")]
            private ScrollRect m_scrollRect;

            /// <summary>
            /// The fitter grows the text to its preferred height. Anchoring and pivoting it at the
            /// top, without moving it, makes that growth go downward.
            /// </summary>
            void Awake()
            {
                this.BindUIChildren();

                m_imgContent.raycastTarget = true;

                m_imgBG.AddClickListener(() =>
                {
                    this.gameObject.SetActive(false);
                });

                var fitter = m_txtContent.gameObject.AddComponent<ContentSizeFitter>();
                fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

                float min = m_txtContent.rectTransform.anchorMin.x;
                float max = m_txtContent.rectTransform.anchorMax.x;
                m_txtContent.rectTransform.SetAnchorAndStayPosition(new Vector2(min, 1), new Vector2(max, 1));
                m_txtContent.rectTransform.SetPivotAndStayPosition(new Vector2(0.5f, 1));
            }

            /// <summary>
            /// Does nothing if there are no messages; otherwise it shows only the first message's
            /// content.
            /// </summary>
            internal void Show(WebResponseData data)
            {
                if (data == null || data.gameMessageList == null)
                {
                    return;
                }

                if (data.gameMessageList.Count == 0)
                {
                    return;
                }

                this.gameObject.SetActive(true);

                m_txtContent.text = data.gameMessageList[0].messageBody.content;
                // Forces the layout to rebuild now, so the fitter has already resized the text
                // before its height is read on the next line.
                LayoutRebuilder.ForceRebuildLayoutImmediate(m_txtContent.rectTransform);
                // The scroll content covers the text plus its offset from the top. For example, a
                // 400-high text at anchored y -20 gives a content height of 420.
                m_scrollRect.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_txtContent.rectTransform.rect.height - m_txtContent.rectTransform.anchoredPosition.y);
            }
        }

        /// <summary>
        /// Clicking this background image calls OnClickLogin.
        /// </summary>
        [UIChild("img_basemap")]
        public Image m_bgBtn;

        [UIChild("btn_server")]
        public Button m_serverDialogBtn;

        [UIChild("txt_server1")]
        public Text m_txtServerCode;

        [UIChild("txt_servername1")]
        public Text m_txtServerName;

        /// <summary>
        /// This button does not open SigninDialog; OnClickSigninBtn calls SZSDKInit.switchAccount.
        /// </summary>
        [UIChild("btn_signout")]
        public Button m_signinDialogBtn;

        [UIChild("txt_sign")]
        public Text m_signinTxt;

        [UIChild("txt_out")]
        public Text m_signinTxt1;

        /// <summary>
        /// Server弹出框
        /// </summary>
        [UIChild("group3", 0, false, typeof(ServerDialog))]
        public ServerDialog m_serverDialog;


        /// <summary>
        /// 登录/切换账号弹出框
        /// </summary>
        [UIChild("group4", 0, false, typeof(SigninDialog))]
        public SigninDialog m_signinDialog;

        [UIChild("txt_start")]
        public Text m_txtStart;

        [UIChild("txt_version")]
        public Text m_versions;

        /// <summary>
        /// 进度条
        /// </summary>
        [UIChild("group5")]
        public Transform m_barGroup;

        [UIChild("img_pinklv")]
        public Image m_imgBar;

        [UIChild("group6", typeof(Billboard))]
        public Billboard m_billboard;

        [UIChild("btn_notice")]
        public Button m_btnNotice;

        /// <summary>
        /// OnInit creates this full-size transparent image. While it is active it blocks login
        /// clicks, and clicking it closes the server dialog.
        /// </summary>
        private Image m_maskBtn;

        /// <summary>
        /// Red marks the server labels while the server dialog is open, and dark grey is their
        /// normal color.
        /// </summary>
        Color m_redColor = new Color(223 / 255f, 20 / 255f, 101 / 255f, 255 / 255f);
        Color m_blackColor = new Color(38 / 255f, 38 / 255f, 38 / 255f, 255 / 255f);
        /// <summary>
        /// True only while the dialog is open after OnClickServerBtn; OnClickMaskBtn closes the
        /// dialog only when this is set.
        /// </summary>
        private bool m_clickServerDialogBtn;

        /// <summary>
        /// The selected server; its url becomes the channel's BaseUrl, and a successful login
        /// copies it into UserData.
        /// </summary>
        private UIStart.WebResponseServerData m_curServerInfo;

        private IHttpChannel m_httpChannel;

        /// <summary>
        /// Null means no usable server data: OnClickLogin then retries the request, and
        /// OnClickServerBtn does nothing.
        /// </summary>
        private WebResponse m_webResponse;

        /// <summary>
        /// Set while RequestWebData waits for its reply, so OnClickLogin does not start a second
        /// request at the same time.
        /// </summary>
        private bool m_requestingServerData;

        /// <summary>
        /// Builds the mask as a stretched, fully transparent Image; Unity images take raycasts by
        /// default, so the mask can catch clicks without being seen.
        /// </summary>
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);

            var go = new GameObject("Mask");
            // The form must have at least two children, or GetChild(1) throws.
            go.transform.SetParent(this.transform.GetChild(1).transform);
            go.transform.SetAsLastSibling();

            var rt = go.AddComponent<RectTransform>();
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = rt.offsetMax = Vector2.zero;
            go.transform.localPosition = Vector3.zero;
            m_maskBtn = go.AddComponent<Image>();
            m_maskBtn.color = new Color(0, 0, 0, 0);
            m_maskBtn.AddClickListener(OnClickMaskBtn);
            m_maskBtn.SetActive(false);

            m_bgBtn.AddClickListener(OnClickLogin);
            m_serverDialog.OnSelectServerItemCallBack += OnSelectServerItemCallBack;

            // Making the dialogs the last siblings draws them above the earlier children of their
            // parent.
            m_serverDialog.transform.SetAsLastSibling();
            m_signinDialog.transform.SetAsLastSibling();
            m_serverDialogBtn.onClick.AddListener(OnClickServerBtn);
            m_signinDialogBtn.onClick.AddListener(OnClickSigninBtn);

            m_txtServerCode.text = string.Empty;
            m_txtServerName.text = string.Empty;




            m_txtStart.color = Color.white;
            // The start text fades from full alpha to 0 over 2 seconds and back again, looping
            // forever.
            m_txtStart.DOFade(0, 2).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InCubic);

            m_btnNotice.AddClickListener(() =>
            {
                m_billboard.gameObject.SetActive(true);
            });
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // These subscriptions are removed in OnClose; every handler added here must be removed
            // there.
            GameEntry.Event.Subscribe(LoadingUIEventArgs.EventID, OnLoadUICallback);
            GameEntry.Event.Subscribe(CommonEventArgs<Auth1Response>.EventId, OnAuthResponse);
            GameEntry.Event.Subscribe(CommonEventArgs<Login1Response>.EventId, OnLoginResponse);

            m_imgBar.fillAmount = 0;
            m_barGroup.SetActive(false);
            m_billboard.SetActive(false);

            m_versions.text = Application.version;
            m_versions.text += $".{GameEntry.Resource.InternalResourceVersion}";

            m_txtStart.color = Color.white;

            // Server data is requested again every time the form opens.
            StartCoroutine(RequestWebData());
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(LoadingUIEventArgs.EventID, OnLoadUICallback);
            GameEntry.Event.Unsubscribe(CommonEventArgs<Auth1Response>.EventId, OnAuthResponse);
            GameEntry.Event.Unsubscribe(CommonEventArgs<Login1Response>.EventId, OnLoginResponse);

            OnReset();
        }

        protected internal override void OnResume()
        {
            base.OnResume();
            // Input was turned off by OnClickLogin, so it is turned back on when this form becomes
            // active again.
            GameEntry.UI.EnableUIEvent();
        }

        /// <summary>
        /// Serializes the request with Json.NET, encodes it as UTF-8 and sends it with WWW, which
        /// posts when given a body. The coroutine yields until the reply arrives.
        /// </summary>
        IEnumerator RequestWebData()
        {
            m_requestingServerData = true;

            string guid = SZSDKInit.SDK_LOGIN_DATA.guid.ToString();

            var req = new WebRequest()
            {
                sign = "YOUR_SIGN_KEY",
                action = "clientWebData",
                data = new WebRequestData()
                {
                    gameAppId = SZSDKInit.GAME_ID,
                    langId = (int)LanguageManager.CurrentLanguage,
                    guid = guid,
                    channel = GameEntry.Resource.ChangeName
                }
            };

            string reqString = JsonConvert.SerializeObject(req);
            byte[] reqData = Encoding.UTF8.GetBytes(reqString);


            WWW www = new WWW(GameEntry.Resource.GameServerUrl, reqData);

            yield return www;

            // The flag is cleared before the error check, so a failed request can be retried by a
            // later background click.
            m_requestingServerData = false;

            //允许选择服务器 etc
            GameEntry.UI.EnableUIEvent();

            // On a network error this exits without touching m_webResponse.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning($"请求WebData失败:{www.error},url:{www.url}");
                yield break;
            }

            // The catch also covers exceptions thrown inside OnGetServerDataFinished, and in both
            // cases the raw reply text is logged.
            try
            {
                m_webResponse = JsonConvert.DeserializeObject<WebResponse>(www.text);
                OnGetServerDataFinished();
            }
            catch (Exception)
            {
                Debug.LogError($"解析WebData失败:{www.text}");
            }
        }

        /// <summary>
        /// Chooses the stored server if it is still listed, otherwise the first server. For
        /// example, stored "S2" with list S1, S2 picks S2; stored "S9" picks S1. An empty list only
        /// logs a warning and shows no notice.
        /// </summary>
        private void OnGetServerDataFinished()
        {
            if (m_webResponse == null || m_webResponse.data == null || m_webResponse.data.gameServerList == null)
            {
                // Clearing the response here keeps the rule that a non-null m_webResponse always
                // has a server list.
                m_webResponse = null;
                return;
            }

            WebResponseServerData last = null;
            string lastServerCode = PlayerPrefs.GetString("LAST_SERVER_CODE", null);
            if (!string.IsNullOrEmpty(lastServerCode))
            {
                last = m_webResponse.data.gameServerList.Find(serverData =>
                {
                    return serverData.gameServerCode == lastServerCode;
                });
            }
            if (last == null && m_webResponse.data.gameServerList.Count > 0)
            {
                last = m_webResponse.data.gameServerList[0];
            }

            if (last == null)
            {
                Debug.LogWarning($"选择服务器失败");
                return;
            }

            SelectServer(last);

            m_billboard.Show(m_webResponse.data);
        }

        void OnLoadUICallback(object sender, GameEventArgs e)
        {
            LoadingUIEventArgs ue = e as LoadingUIEventArgs;
            if (ue != null)
            {
                m_txtStart.SetActive(false);
                m_barGroup.SetActive(true);
                // Moves the bar to the current share of the load; for example, 3 of 12 gives 0.25.
                // Once this is above 0, login and account-switch clicks are ignored.
                m_imgBar.fillAmount = ((float)ue.CurCount) / ue.AllCount;
            }
        }

        /// <summary>
        /// Closes the dialog and mask and puts the label colors back, then applies the selection
        /// the same way as the automatic choice.
        /// </summary>
        void OnSelectServerItemCallBack(ServerItem serverItem)
        {
            if (serverItem != null)
            {
                m_serverDialog.SetActive(false);
                m_maskBtn.SetActive(false);

                ChangeTextColor(m_txtServerCode, false);
                ChangeTextColor(m_txtServerName, false);

                SelectServer(serverItem.ServerInfo);
            }

        }

        /// <summary>
        /// Saves the code so the next start selects this server again, updates the labels and
        /// replaces the HTTP channel. serverInfo must not be null.
        /// </summary>
        private void SelectServer(UIStart.WebResponseServerData serverInfo)
        {
            PlayerPrefs.SetString("LAST_SERVER_CODE", serverInfo.gameServerCode);

            m_curServerInfo = serverInfo;
            m_txtServerCode.text = $"{m_curServerInfo.gameServerCode}";
            m_txtServerName.text = $"{m_curServerInfo.gameServerName}";

            Debug.Log($"选择服务器:{m_txtServerCode.text}-{m_txtServerName.text}");

            InitHttpChannel();
        }

        /// <summary>
        /// An error turns input back on after OnClickLogin turned it off. On success the selected
        /// server is stored in UserData for later code to use.
        /// </summary>
        void OnLoginResponse(object sender, GameEventArgs e)
        {
            var ce = e as CommonEventArgs<Login1Response>;

            if (ce.HasError())
            {
                GameEntry.UI.EnableUIEvent();
            }
            else
            {
                GameEntry.Data.GetData<UserData>().CurrentServerInfo = this.m_curServerInfo;
            }

        }

        void OnAuthResponse(object sender, GameEventArgs e)
        {
            var ce = e as CommonEventArgs<Auth1Response>;

            if (ce.HasError())
            {
                GameEntry.UI.EnableUIEvent();
            }
        }

        /// <summary>
        /// The checks run in order. With no data and no request pending, a click only retries the
        /// request. With the mask open or loading already begun, the click is ignored. Otherwise
        /// input is turned off and the login event is fired.
        /// </summary>
        void OnClickLogin()
        {
            if (m_webResponse == null && !m_requestingServerData)
            {
                StartCoroutine(RequestWebData());
                return;
            }

            if (m_maskBtn.isActiveAndEnabled)
            {
                return;
            }

            if (m_imgBar.fillAmount > 0)
            {
                return;
            }

            GameEntry.UI.DisableUIEvent();

            //开始登录，发送登录请求
            GameEntry.Event.Fire(ClickLoginEventArgs.EventID, new ClickLoginEventArgs());
        }

        /// <summary>
        /// Destroys any existing "GameServer" channel first, so selecting a new server replaces the
        /// channel instead of adding a second one with the same name.
        /// </summary>
        bool InitHttpChannel()
        {
            if (GameEntry.Net.HasHttpChannel("GameServer"))
            {
                GameEntry.Net.DestroyHttpChannel("GameServer");
            }

            this.m_httpChannel = GameEntry.Net.CreateHttpChannel("GameServer", new HttpChannelHelper(), true);

            if (this.m_httpChannel == null)
            {
                Debug.LogWarning("InitHttpChanel失败");
                return false;
            }

            // m_curServerInfo must be set before this call; SelectServer sets it just before.
            m_httpChannel.BaseUrl = m_curServerInfo.url;
            return true;

        }

        #region 选服务器UI

        /// <summary>
        /// Closes the dialog and returns its rows to the pool only if the server button opened it.
        /// </summary>
        void OnClickMaskBtn()
        {
            if (m_clickServerDialogBtn)
            {
                m_clickServerDialogBtn = false;

                ChangeTextColor(m_txtServerCode, false);
                ChangeTextColor(m_txtServerName, false);

                m_serverDialog.SetActive(false);
                m_serverDialog.OnReset();
                m_maskBtn.SetActive(false);
            }
        }

        /// <summary>
        /// Each opening builds the rows again from the stored list and turns the labels red until
        /// the dialog closes.
        /// </summary>
        void OnClickServerBtn()
        {
            if (this.m_webResponse == null)
            {
                return;
            }

            m_maskBtn.SetActive(true);
            m_clickServerDialogBtn = true;
            m_serverDialog.SetActive(true);
            // The list is not null here, because OnGetServerDataFinished clears m_webResponse
            // whenever the list is missing.
            m_serverDialog.SetData(m_webResponse.data.gameServerList);

            ChangeTextColor(m_txtServerCode, true);
            ChangeTextColor(m_txtServerName, true);
        }

        #endregion

        #region 切换账号UI

        /// <summary>
        /// Switching accounts is blocked once the loading bar has started.
        /// </summary>
        void OnClickSigninBtn()
        {
            if (m_imgBar.fillAmount > 0)
            {
                return;
            }

            SZSDKInit.switchAccount();
        }


        #endregion

        private void ChangeTextColor(Text text, bool isChange)
        {
            text.color = isChange ? m_redColor : m_blackColor;
        }

        /// <summary>
        /// Stops any pending request and puts back the pre-loading look: start text shown, bar
        /// empty and hidden, mask and dialog rows cleared.
        /// </summary>
        private void OnReset()
        {
            StopAllCoroutines();
            m_txtStart.SetActive(true);
            m_imgBar.fillAmount = 0;
            m_maskBtn.SetActive(false);
            m_clickServerDialogBtn = false;
            m_serverDialog.OnReset();
            m_barGroup.SetActive(false);
        }

        protected internal override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the handler added in OnInit.
            m_serverDialog.OnSelectServerItemCallBack -= OnSelectServerItemCallBack;
        }
    }
}
