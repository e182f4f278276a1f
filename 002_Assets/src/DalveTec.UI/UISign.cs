/*
 * Builds a sign-in grid for the current round and sends sign-in requests. Opening subscribes to
 * the sign-in response and fills the grid. The grid holds the SignInConfig records whose round
 * matches the record of the user's m_signId. Each record is shown by a pooled SignItem paired with
 * a pooled UIPublicIconItem at the same list index. The icon prefab is loaded asynchronously once
 * and cached in m_publicItem, so the first build runs inside the load callback. A click on a
 * pending day or on the done button sends an InitiatingSingInTaskRequest, and a successful
 * response rebuilds the grid. Closing returns the pooled items, and destroying the form returns
 * the cached prefab instance.
 */
using GameFramework.Event;
using GarviRio;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Data;
using DalveTec.GOPool;
using DalveTec.Language;
using DalveTec.Task;
using DalveTec.UI.Public;

namespace DalveTec.UI
{
    public class UISign : UGuiForm
    {
        [UIChild("txt_signin")] public Text m_signName;
        [UIChild("img_black")]public Image m_signBk;
        [UIChild("txt_explain")] public Text m_signDes;
        [UIChild("done")] public Button m_signDone;
        [UIChild("sign")] public GridLayoutGroup m_signGrid;
        [UIChild("signbox", typeof(SignItem))] public SignItem m_signItem;

        private UIPublicIconItem m_publicItem;
        private List<SignItem> m_signItemList;
        private List<UIPublicIconItem> m_signPublicItemList;
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The scene's signbox serves only as the pool prefab, so it is hidden and copies are
            // made from it.
            m_signItem.SetActive(false);
            m_signItemList = new List<SignItem>();
            m_signPublicItemList = new List<UIPublicIconItem>();
            m_signDone.onClick.AddListener(OnCloseForm);
            m_signBk.raycastTarget = true;
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            GameEntry.Event.Subscribe(CommonEventArgs<InitiatingSingInTaskResponse>.EventId, OnSignBack);
            OnRefreshSignData();
        }

        private void OnRefreshSignData()
        {
            UserData tempUser = GameEntry.Data.GetData<UserData>();
            Config.SignInConfig.Record currentSignConfig = Config.SignInConfig.FindConfigByid(tempUser.m_signId);
            List<Config.SignInConfig.Record> currentSignList = new List<Config.SignInConfig.Record>();
            // Concatenating string.Empty turns desc into its string form for the language lookup.
            m_signDes.text = LanguageManager.GetLanguage(currentSignConfig.desc + string.Empty);
            // The build is wrapped in a delegate so it can run either at once or after the icon
            // prefab finishes loading.
            var createSign = new Action(() =>
            {
                // Looks up ids 1 to Count and keeps those in the current round. With Count 14 and
                // a current round covering ids 8 to 14, the list gets 7 records in id order. Ids
                // above Count are never visited, and missing ids are skipped.
                for (int i = 0; i < Config.SignInConfig.Count; i++)
                {
                    Config.SignInConfig.Record currentDateRecord = Config.SignInConfig.FindConfigByid(i + 1);
                    if (currentDateRecord != null && currentDateRecord.round == currentSignConfig.round)
                    {
                        currentSignList.Add(currentDateRecord);
                    }
                }
                for (int i = 0; i < currentSignList.Count; i++)
                {
                    SignItem signItem = null;
                    UIPublicIconItem publicItem = null;
                    // m_signItemList and m_signPublicItemList grow in step, so index i always
                    // pairs a day cell with its icon. New pairs are pulled from the pool only past
                    // the current length. Refreshes while open reuse the existing pairs.
                    if (i >= m_signItemList.Count)
                    {
                        signItem = GameEntry.GOPool.GetGameObjectByPrefab<SignItem>(m_signItem);
                        publicItem = GameEntry.GOPool.GetGameObjectByPrefab<UIPublicIconItem>(m_publicItem);
                        signItem.transform.SetParent(m_signGrid.transform);
                        signItem.transform.localPosition = Vector3.zero;
                        signItem.transform.localScale = Vector3.one;
                        signItem.SetActive(true);
                        signItem.m_actionOnClickSign = OnClickSign;
                        m_signItemList.Add(signItem);
                        m_signPublicItemList.Add(publicItem);

                    }
                    else
                    {
                        signItem = m_signItemList[i];
                        publicItem = m_signPublicItemList[i];
                    }
                    // The day label is the position within the round (i + 1), not the record id.
                    signItem.SetData(currentSignList[i], (i + 1), tempUser, publicItem);
                }
            });
            // m_publicItem survives OnClose and is released only in OnDestroy, so only the first
            // open waits for the asset load.
            if (m_publicItem == null)
            {
                GameEntry.GOPool.GetGameObjectFromAsset("Assets/Prefabs/UI/UIPublicIconItem.prefab", delegate(GameObject go)
                {
                    m_publicItem = go.GetOrAddComponent<UIPublicIconItem>();
                    // The loaded instance acts as a template for GetGameObjectByPrefab and stays
                    // hidden. The copies are shown in SetData.
                    m_publicItem.SetActive(false);
                    createSign();
                });
            }
            else
            {
                createSign();
            }
        }

        private void OnSignBack(object sender, GameEventArgs e)
        {
            CommonEventArgs<InitiatingSingInTaskResponse> initsignResponse = e as CommonEventArgs<InitiatingSingInTaskResponse>;
            // Only a response with errno 0 and no data.err rebuilds the grid. A failed response
            // leaves the shown states unchanged.
            if (initsignResponse.errno == 0 && initsignResponse.data.err == null)
            {
                OnRefreshSignData();
            }
        }

        private void OnCloseForm()
        {
            // The done button also sends a sign-in request before closing the form.
            OnClickSign();
            Close();
        }

        private void OnClickSign()
        {
            // The request carries no day or id. The user data is read here only for the log line.
            UserData tempUser = GameEntry.Data.GetData<UserData>();

            InitiatingSingInTaskRequest signRequest = new InitiatingSingInTaskRequest();
            GameEntry.Net.Send(signRequest);

            Debug.Log("Sign " + tempUser.m_signId);
        }

        /// <summary>
        /// All pooled cells and icons go back to the pool and the lists are cleared, so the next
        /// open pulls fresh pairs starting at index 0.
        /// </summary>
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            if (m_signPublicItemList != null)
            {
                for (int i = 0; i < m_signPublicItemList.Count; i++)
                {
                    GameEntry.GOPool.ReleaseObject(m_signPublicItemList[i].gameObject);
                }
                m_signPublicItemList.Clear();
            }

            if (m_signItemList != null)
            {
                for (int i = 0; i < m_signItemList.Count; i++)
                {
                    GameEntry.GOPool.ReleaseObject(m_signItemList[i].gameObject);
                }
                m_signItemList.Clear();
            }
            GameEntry.Event.Unsubscribe(CommonEventArgs<InitiatingSingInTaskResponse>.EventId,OnSignBack);
        }

        protected internal override void OnDestroy()
        {
            base.OnDestroy();
            if (m_publicItem != null)
            {
                GameEntry.GOPool.ReleaseObject(m_publicItem.gameObject);
            }
        }
        /// <summary>
        /// One day cell, bound to a SignInConfig record and an externally supplied icon item by
        /// SetData.
        /// </summary>
        public class SignItem : MonoBehaviour
        {
            [UIChild("img_goods")] public Image m_signItemTr;
            [UIChild("img_box_pink")] public Image m_signPinkBox;
            [UIChild("img_scroll")] public Image m_signLeftUpBg;
            [UIChild("txt_number")] public Text m_signItemNumber;
            [UIChild("txt_date")] public Text m_signDay;
            [UIChild("img_choice")] public Image m_signGetOver;
            
            private Config.SignInConfig.Record m_signData;
            public Action m_actionOnClickSign;
            
            private void Awake()
            {
                // Pooled copies are not forms, so the UIChild fields are bound here in Awake.
                this.BindUIChildren();
                // The goods image is hidden and only its rect serves as parent and size for the
                // icon item.
                m_signItemTr.enabled = false;
                // A pink box click forwards to m_actionOnClickSign, which UISign sets to its
                // request sender.
                m_signPinkBox.AddClickListener(OnClickSign);
            }

            public void SetData(Config.SignInConfig.Record _signData,int _day,UserData _tempUser,UIPublicIconItem _iconItem)
            {
               
                m_signData = _signData;
                if (m_signData != null)
                {

                    _iconItem.transform.SetParent(m_signItemTr.rectTransform);
                    _iconItem.transform.localPosition = Vector3.zero;
                    _iconItem.transform.localScale = Vector3.one;
                    // Sizes the icon to the goods rect it is parented under.
                    _iconItem.SetScale(m_signItemTr.rectTransform.rect.size);
                    _iconItem.SetActive(true);
                    m_signItemNumber.enabled = false;
                    m_signDay.text = _day+string.Empty;
                    // Example with m_signId 3. With m_signState 0, ids 1 to 3 show the check mark.
                    // With m_signState 1, only ids 1 and 2 are checked and id 3 shows the pink box
                    // with a pink banner. Id 4 and above show neither and get a grey banner.
                    bool SignComplete = (m_signData.id < _tempUser.m_signId) || (m_signData.id == _tempUser.m_signId && _tempUser.m_signState == 0);
                    bool UnSign = m_signData.id == _tempUser.m_signId && _tempUser.m_signState > 0;
                    m_signGetOver.enabled = SignComplete;
                    m_signPinkBox.enabled = UnSign;
                    // Channel values 0 to 255 are divided by 255 to get Unity's 0 to 1 colour
                    // range.
                    m_signLeftUpBg.color = UnSign ? new Color(255 / 255f, 37 / 255f, 112 / 255f) : new Color(176 / 255f, 175 / 255f, 174 / 255f);
                    DBObject data = null;
                    RoleCardIconType iconType = RoleCardIconType.Card;
                    // Only the first reward entry is displayed, so the collection must hold at
                    // least one entry.
                    var rewardItems = Config.RewardConfig.FindConfigBycollection(_signData.reward);
                    if (rewardItems[0].type == Config.RewardConfig_Type.item)
                    {
                        // The shown count is num.max truncated to int.
                        data = new ItemInfo {id = rewardItems[0].parameter, count = (int) rewardItems[0].num.max};
                        iconType = RoleCardIconType.SignMaterial;
                        var itemConfig = Config.ItemConfig.FindConfigByid(data.id);
                        // Fragment items use their own icon type, which differs from plain
                        // materials.
                        if (itemConfig.type == Config.ItemConfig_Type.fragment)
                        {
                            iconType = RoleCardIconType.CardFragmentItemCount;
                        }
                    }
                    else if (rewardItems[0].type == Config.RewardConfig_Type.card)
                    {
                        // Card rewards are previewed as a level 1, star 1, stage 1 card.
                        data = new CardInfo() {id = rewardItems[0].parameter, level = 1, star = 1, stage = 1};
                        iconType = RoleCardIconType.Card;
                    }
                    // A reward that is neither an item nor a card reaches here with null data and
                    // the Card icon type.
                    _iconItem.SetDate(data, iconType, false);
                }
            }

            public void OnClickSign()
            {
                m_actionOnClickSign?.Invoke();
            }
        }
    }
}
