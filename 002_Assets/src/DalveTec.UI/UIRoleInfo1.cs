/*
 * Shows one role's info screen: the role's portrait, a stat panel (favour bar, file stars and four
 * summed attribute values) and a scrolling list of personal files whose stickers can be opened.
 * OnOpen takes the role id, subscribes to OpenFileResponse events and fills the three panels from
 * RoleData and the config tables. A sticker click sends an OpenFileRequest, marks every sticker
 * busy and records the clicked place per file in m_currentGetStickerDic. The response event then
 * plays that sticker's animation and clears the busy state. The effect chain reports back through
 * RoleFileItem and RoleInfoInfoList to the form, which plays the file's unlock effect once all its
 * visible places are opened; OnClose unsubscribes and returns pooled items.
 */
namespace DalveTec.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Config;
    using DG.Tweening;
    using GameFramework.Event;
    using GarviRio;
    using TGame;
    using UGFExtensions.Await;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using DalveTec;
    using DalveTec.Audio;
    using DalveTec.Common;
    using DalveTec.Common.Events;
    using DalveTec.Conditions;
    using DalveTec.Data;
    using DalveTec.Language;
    using DalveTec.Net;
    using DalveTec.Plot;
    using DalveTec.Role;
    using DalveTec.Script;
    using DalveTec.UI.Common.Public;

    public partial class UIRoleInfo1 : UGuiForm
    {
        /// <summary>
        /// Selected tab; defaults to Background (0) and is not reset in OnClose, so the last chosen
        /// tab is kept the next time the form opens.
        /// </summary>
        private PageBtn m_pageBtn;
        /// <summary>
        /// Role id passed to OnOpen; RefreshData reads it and PlayAddPropEffect passes it on as the
        /// role to check for a finished file.
        /// </summary>
        private int m_chooseRoleId;
        /// <summary>
        /// Maps a personal file id to the place index last clicked in that file. Created on the
        /// first click, overwritten on later clicks and cleared in OnClose; CheckIsOverAllTicker
        /// only reacts to effects whose place matches the entry.
        /// </summary>
        private Dictionary<int, int> m_currentGetStickerDic;
        /// <summary>
        /// Both colours are replaced in OnInit by the colours the two tab labels have in the
        /// layout, so white is only the value before OnInit.
        /// </summary>
        private Color m_toggleSelectBtnTextColor = Color.white;
        private Color m_toggleUnSelectBtnTextColor = Color.white;

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The back button only closes the form; the cleanup runs in OnClose.
            m_backButton.onClick.AddListener(() =>
            {
                Close();
            });
            m_buttonBackgroud.onValueChanged.AddListener(ChangeToggleBackGroud);
            m_personalButton.onValueChanged.AddListener(ChangeTogglePersonal);
            // The background label's starting colour becomes the "selected" colour and the
            // personal label's starting colour the "unselected" one. This only works because it is
            // read here, before RefreshBtn first recolours the labels.
            m_toggleSelectBtnTextColor = m_buttonBackgroudText.color;
            m_toggleUnSelectBtnTextColor = m_personalButtonText.color;
            // These hooks must be set before RefreshData runs, because RoleInfoInfoList copies
            // them into each file item only when that item is first created.
            m_roleInfoList.m_actionPlayEndEffect = PlayAddPropEffect;
            m_roleInfoList.m_actionClickSticker = OnClickSticker;
            // Passed as a getter rather than the object, so file items and stickers can fetch the
            // stat panel when an effect needs to fly to it.
            m_roleInfoList.m_roleViewFuc = () => m_roleViewInfo;
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Subscribing before the data is filled means a response arriving at any point while
            // the form is open is handled.
            OnResigerEvent();
            // userData must be a boxed int. Any other type throws InvalidCastException, and null
            // throws NullReferenceException.
            m_chooseRoleId = (int)userData;
            // Fills all panels from the current role data.
            RefreshData();
        }

        private void RefreshData()
        {
            RoleData roleData = GameEntry.Data.GetData<RoleData>();
            RoleInfo roleInfo = roleData.FindRoleInfoByRoleId(m_chooseRoleId);
            Config.RoleConfig.Record roleConfig = Config.RoleConfig.FindConfigByid(m_chooseRoleId);
            // If either the runtime role record or its config row is missing, nothing is refreshed
            // and the panels keep whatever they showed before.
            if (roleInfo != null && roleConfig != null)
            {
                m_roleIcon.SetRoleIcon(m_chooseRoleId);
                // The stat panel is filled before the file list. Effects started from the list
                // later read its stored attribute values.
                m_roleViewInfo.SetData(roleConfig, roleInfo, this);
                RefreshBtn();
                m_roleInfoList.SetData(roleInfo, roleConfig, this);
            }
        }

        /// <summary>
        /// Updates both tabs from m_pageBtn. Setting isOn raises onValueChanged when the value
        /// changes, which re-enters here through ChangeToggleBackGroud or ChangeTogglePersonal. On
        /// that second pass the values already match, so no further event is raised.
        /// </summary>
        private void RefreshBtn()
        {
            // Fixed values: the background tab is always usable, and the personal tab is always
            // disabled with its lock image shown.
            bool isBackgroundLocked = false;
            bool isPersonalLocked = true;
            m_buttonBackgroud.isOn = m_pageBtn == PageBtn.Background;
            m_personalButton.isOn = m_pageBtn == PageBtn.Personal;
            // Disabling the Toggle component stops it from reacting to clicks while it stays
            // visible.
            m_buttonBackgroud.enabled = !isBackgroundLocked;
            m_personalButton.enabled = !isPersonalLocked;
            m_personalButtonLock.enabled = isPersonalLocked;
            // The active tab's label takes the selected colour and the other label takes the
            // unselected colour.
            m_buttonBackgroudText.color = m_pageBtn == PageBtn.Background ? m_toggleSelectBtnTextColor : m_toggleUnSelectBtnTextColor;
            m_personalButtonText.color = m_pageBtn == PageBtn.Personal ? m_toggleSelectBtnTextColor : m_toggleUnSelectBtnTextColor;
        }

        /// <summary>
        /// Only the "turned on" event changes the page. The matching "turned off" event from the
        /// other toggle in the group is ignored, so each switch is handled once.
        /// </summary>
        private void ChangeToggleBackGroud(bool _isOn)
        {
            if (_isOn)
            {
                m_pageBtn = PageBtn.Background;
                RefreshBtn();
            }
        }

        private void ChangeTogglePersonal(bool _isOn)
        {
            if (_isOn)
            {
                m_pageBtn = PageBtn.Personal;
                RefreshBtn();
            }
        }

        private void OnResigerEvent()
        {
            // Every OpenFileResponse is routed to ReadRoleInfoBack while the form is open;
            // UnResigerEvent in OnClose removes the same handler.
            GameEntry.Event.Subscribe(CommonEventArgs<OpenFileResponse>.EventId, ReadRoleInfoBack);
        }

        private void UnResigerEvent()
        {
            GameEntry.Event.Unsubscribe(CommonEventArgs<OpenFileResponse>.EventId, ReadRoleInfoBack);
        }

        /// <summary>
        /// Handles an open-file response. It plays the sticker animation at the requested place,
        /// clears the busy flag on all stickers, then shows the role's updated star count. The
        /// values come from the request echoed in the response, not from the form's own fields.
        /// </summary>
        private void ReadRoleInfoBack(object sender, GameEventArgs e)
        {
            CommonEventArgs<OpenFileResponse> args = e as CommonEventArgs<OpenFileResponse>;
            RoleData roleData = GameEntry.Data.GetData<RoleData>();
            // The role is looked up by the id in the response, so the star count shown is that
            // role's, even if it differs from m_chooseRoleId.
            RoleInfo roleInfo = roleData.FindRoleInfoByRoleId(args.data.request.roleId);
            if (m_roleInfoList != null)
            {
                RoleInfoInfoList.RoleFileItem fileItem = m_roleInfoList.GetRoleFileItemConfigItemById(args.data.request.roleFileId);
                if (fileItem != null)
                {
                    // Starts the sticker's collect animation. PlayGetAnim on the sticker later
                    // continues the effect chain that ends in PlayAddPropEffect.
                    fileItem.StickerPlayAnim(args.data.request.filePlaceIndex);
                }
                // Re-enables sticker clicks on every file item. OnClickSticker in the list
                // disabled them when the request was sent.
                m_roleInfoList.ResetNettingState();
            }

            if (m_roleViewInfo != null)
            {
                m_roleViewInfo.SetStar(roleInfo.fileStar);
            }
        }

        /// <summary>
        /// Decides whether a file has just been completed and, if so, plays its unlock effect and
        /// re-lays out the list. It returns early while the form is hidden. It only goes on when
        /// the place index whose effect ended is the one last clicked for that file.
        /// </summary>
        private void CheckIsOverAllTicker(int _roleId, int _roleFileId, int _roleFileStickerId)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            RoleData roleData = GameEntry.Data.GetData<RoleData>();
            RoleInfo roleInfo = roleData.FindRoleInfoByRoleId(_roleId);
            PersonalFileConfig.Record fileConfig = PersonalFileConfig.FindConfigByid(_roleFileId);
            // The third argument holds a place index. For example, if place 2 of file 501 was
            // clicked, m_currentGetStickerDic[501] is 2, and only an effect for place 2 of file
            // 501 passes this test.
            if (m_roleInfoList != null && m_currentGetStickerDic.ContainsKey(fileConfig.id) && m_currentGetStickerDic[fileConfig.id] == _roleFileStickerId)
            {
                RoleFileInfo roleFile = roleInfo.fileData.Find(a => a.id == _roleFileId);
                if (roleFile != null)
                {
                    RoleInfoInfoList.RoleFileItem fileItem = m_roleInfoList.GetRoleFileItemConfigItemById(_roleFileId);
                    // The file counts as complete when the number of opened places equals the
                    // number of places the item displays (config places with a star above 0).
                    bool isGetOver = roleFile.openedPlaceArr.Count == fileItem.GetViewPersonPlaceCount;
                    if (isGetOver)
                    {
                        // After the unlock effect, the item has switched to its text size. The
                        // relayout passes _needAnimi = true, so items below slide to their new
                        // positions.
                        fileItem.PlayUnLockEffect(() =>
                        {
                            m_roleInfoList.RefreshRectScrollSize(false, true);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Records which place was clicked in which file. A second click in the same file replaces
        /// the earlier place instead of adding a duplicate key.
        /// </summary>
        private void OnClickSticker(int _roleFileID, int _stickerID)
        {
            if (m_currentGetStickerDic == null)
            {
                m_currentGetStickerDic = new Dictionary<int, int>();
            }

            if (m_currentGetStickerDic.ContainsKey(_roleFileID))
            {
                m_currentGetStickerDic[_roleFileID] = _stickerID;
            }
            else
            {
                m_currentGetStickerDic.Add(_roleFileID, _stickerID);
            }
        }

        /// <summary>
        /// End of the sticker effect chain. It is passed down from OnInit through the list and file
        /// items to each sticker's completion callback.
        /// </summary>
        private void PlayAddPropEffect(PersonalFileConfig.Record _fileConfig, int _placeIndex)
        {
            CheckIsOverAllTicker(m_chooseRoleId, _fileConfig.id, _placeIndex);
        }

        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        protected internal override void OnClose(object userData)
        {
            // Unsubscribes first so no response is handled while the items are being released.
            base.OnClose(userData);
            UnResigerEvent();
            if (m_roleInfoList != null)
            {
                // Returns every file item and its stickers to the object pool. The next SetData
                // therefore starts from an empty list and takes fresh objects.
                m_roleInfoList.DestroyItemList();
            }

            if (m_roleViewInfo != null)
            {
                // Stops a stat-panel effect that may still be playing, so its callback does not
                // run after the form closes.
                m_roleViewInfo.OnClose();
            }

            if (m_currentGetStickerDic != null)
            {
                m_currentGetStickerDic.Clear();
            }
        }

        protected internal override void OnDestroy()
        {
            base.OnDestroy();
            if (m_roleIcon != null)
            {
                // Only clears the portrait's image list; the GameObjects themselves are left
                // alone.
                m_roleIcon.Destroy();
            }
        }

        #region SubClasses
        // 整个角色数据界面的信息
        public class RoleViewInfo : MonoBehaviour
        {
            #region UI Controls

            /// <summary>
            /// Favour progress bar; its fill is set to 0 on Awake and on every SetData before the
            /// new value is tweened in.
            /// </summary>
            [UIChild("img_pink")]
            public UnityEngine.UI.Image m_intimacySlider = null;//好感度进度条

            [UIChild("txt_level_heard")]
            public UnityEngine.UI.Text m_intimacyValue = null;//当前好感度等级

            [UIChild("txt_star_number")]
            public UnityEngine.UI.Text m_startsNumber = null;//文件星级

            /// <summary>
            /// The four attribute items are picked by place type in SetData and GetRoleProp: 1
            /// savory, 2 hot, 3 bitter, 4 sweet.
            /// </summary>
            [UIChild("savory", typeof(RolePropItem))]
            public RolePropItem m_savoryValue = null;//解锁的角色基础属性

            [UIChild("sweet", typeof(RolePropItem))]
            public RolePropItem m_sweetValue = null;//解锁的角色基础属性

            [UIChild("hot", typeof(RolePropItem))]
            public RolePropItem m_hotValue = null;//解锁的角色基础属性

            [UIChild("bitter", typeof(RolePropItem))]
            public RolePropItem m_bitterValue = null;//解锁的角色基础属性

            [UIChild("txt_npcname")]
            public UnityEngine.UI.Text m_roleName = null;//角色名称
            #endregion

            /// <summary>
            /// Cached by SetData; later calls read the file data from here.
            /// </summary>
            private RoleInfo m_roleInfo;//当前选中的角色
            private Config.RoleConfig.Record m_roleConfigInfo;//当前选中的角色配置信息
            /// <summary>
            /// Host form used to parent the visual effect started by PlayEffect.
            /// </summary>
            private UGuiForm m_uguiForm;
            /// <summary>
            /// Only the most recent effect from PlayEffect is kept, so OnClose can stop at most
            /// that one.
            /// </summary>
            private UIVfxPlayer m_unLockEffect;

            // 角色属性值显示
            public class RolePropItem : MonoBehaviour
            {
                #region UI Controls
                [UIChild("*")]
                public UnityEngine.UI.Text m_value; //属性值
                [UIChild("*")]
                public UnityEngine.UI.Image m_icon; //属性ICON
                #endregion

                /// <summary>
                /// Holds the target of the last SetValue, not the number on screen during the
                /// tween. Adding to GetOldValue therefore builds on the final value even while a
                /// count-up is running.
                /// </summary>
                private int m_oldValue;
                public int GetOldValue
                {
                    get { return m_oldValue; }
                }

                void Awake()
                {
                    this.BindUIChildren();
                }
                /// <summary>
                /// 给一个属性设置值
                /// </summary>
                /// <param name="_value"></param>
                public void SetValue(int _value)
                {
                    // Tweens the label to the new number over 0.5 seconds with digit scrambling.
                    // The stored value is updated right away rather than at the end of the tween.
                    m_value.DOText(_value + "", 0.5f, true, ScrambleMode.Numerals);
                    m_oldValue = _value;
                }
            }

            void Awake()
            {
                this.BindUIChildren();
                // Starts the bar empty so the first SetData animates it up from zero.
                m_intimacySlider.fillAmount = 0;
            }

            // 设置当前界面信息
            public void SetData(Config.RoleConfig.Record _roleConfigInfo, RoleInfo _roleInfo, UGuiForm _uguiForm)
            {
                m_roleInfo = _roleInfo;
                m_roleConfigInfo = _roleConfigInfo;
                this.m_uguiForm = _uguiForm;

                // Resetting before DOFillAmount makes the bar animate from empty every time, even
                // when the same role is shown again.
                m_intimacySlider.fillAmount = 0;
                m_roleName.text = LanguageManager.GetLanguage(m_roleConfigInfo.name);

                // Without favour data, or without a FavorConfig row for the grade, the bar stays
                // at 0 and the level text keeps its old value.
                if (_roleInfo.favorData != null)
                {
                    FavorConfig.Record currentFavorConfigInfo = FavorConfig.FindConfigByid(_roleInfo.favorData.grade);
                    if (currentFavorConfigInfo != null)
                    {
                        // Fill is current exp over the exp that grade needs for this role. For
                        // example, 30 exp with 120 needed gives 0.25, tweened over 1 second.
                        float pos = (float)_roleInfo.favorData.exp / (float)currentFavorConfigInfo.GetFavorExpRoleId(_roleConfigInfo.id);
                        m_intimacySlider.DOFillAmount(pos, 1);
                        m_intimacyValue.text = _roleInfo.favorData.grade + "";
                    }
                }

                // Sums place values by type. For example, two opened places of type 2 with values
                // 3 and 5 give tempDic[2] = 8, and the hot value then shows 8.
                Dictionary<int, int> tempDic = new Dictionary<int, int>();

                for (int i = 0; i < m_roleInfo.fileData.Count; i++)
                {
                    PersonalFileConfig.Record fileConfig =
                        Config.PersonalFileConfig.FindConfigByid(m_roleInfo.fileData[i].id);

                    for (int ii = 0; ii < m_roleInfo.fileData[i].openedPlaceArr.Count; ii++)
                    {
                        int placeId = m_roleInfo.fileData[i].openedPlaceArr[ii];

                        // Opened place ids are resolved through the file's own config, so each id
                        // is read in the context of its file.
                        PersonalFileConfig_Place place = fileConfig.GetPlaceByPlaceId(placeId);

                        if (tempDic.ContainsKey(place.type))
                        {
                            tempDic[place.type] += place.value;
                        }
                        else
                        {
                            tempDic.Add(place.type, place.value);
                        }
                    }
                }

                // Types with no opened place show 0. Types other than 1 to 4 are summed but never
                // shown.
                m_savoryValue.SetValue(tempDic.ContainsKey(1) ? tempDic[1] : 0);
                m_hotValue.SetValue(tempDic.ContainsKey(2) ? tempDic[2] : 0);
                m_bitterValue.SetValue(tempDic.ContainsKey(3) ? tempDic[3] : 0);
                m_sweetValue.SetValue(tempDic.ContainsKey(4) ? tempDic[4] : 0);
                SetStar(m_roleInfo.fileStar);
            }

            /// <summary>
            /// Used by SetData and by ReadRoleInfoBack after a file response. The number is tweened
            /// over 0.2 seconds.
            /// </summary>
            public void SetStar(int _star)
            {
                m_startsNumber.DOText(_star + "", 0.2f, true, ScrambleMode.Numerals);
            }

            /// <summary>
            /// Returns null for any type other than 1 to 4.
            /// </summary>
            public RolePropItem GetRoleProp(int _type)
            {
                RolePropItem item = null;
                switch (_type)
                {
                    case 1:
                        item = m_savoryValue;
                        break;
                    case 2:
                        item = m_hotValue;
                        break;
                    case 3:
                        item = m_bitterValue;
                        break;
                    case 4:
                        item = m_sweetValue;
                        break;

                    default:
                        break;
                }

                return item;
            }

            /// <summary>
            /// Adds to the chosen attribute, starting from its stored target value. For example,
            /// stored 8 plus 5 tweens the label to 13. It then plays effect 36 on that attribute's
            /// icon and calls _back when the effect finishes.
            /// </summary>
            public void PlayEffect(int _type, int _addNum, Action _back)
            {
                RolePropItem item = GetRoleProp(_type);

                item.SetValue(item.GetOldValue + _addNum);

                m_unLockEffect = UIVfxPlayer.Play(36, m_uguiForm, item.m_icon.rectTransform);
                // _back may be null; the sticker chain passes null and gets its own completion
                // callback elsewhere.
                m_unLockEffect.OnFinished += (UIVfxPlayer v) =>
                {
                    _back?.Invoke();
                };
            }

            public void OnClose()
            {
                if (m_unLockEffect != null)
                {
                    // Stopping and clearing the reference keeps the finish handler from running
                    // after the form closes.
                    UIVfxPlayer.StopHard(m_unLockEffect);
                    m_unLockEffect = null;
                }
            }
        }

        /// <summary>
        /// 整个角色数据界面中附属文件list信息
        /// </summary>
        public class RoleInfoInfoList : MonoBehaviour
        {
            #region UI Controls
            [UIChild("information")]
            public ScrollRect m_fileScrollRect = null;

            [UIChild("bigflower", typeof(RoleFileItem))]
            public RoleFileItem m_roleFileItem = null;
            #endregion

            /// <summary>
            /// Forwarded from each file item's click hook; null is allowed and then the click does
            /// nothing here.
            /// </summary>
            public Action<Config.PersonalFileConfig.Record> m_actionSelectFileInfo;
            /// <summary>
            /// Spacing applied to every item height. A negative value shrinks closed items and is
            /// added as its absolute value under open ones; see RoleFileItem.SetItemSize.
            /// </summary>
            public float m_ItemDis = -40;

            /// <summary>
            /// File items in config order. The list is reused between SetData calls and emptied
            /// only by DestroyItemList.
            /// </summary>
            private List<RoleFileItem> m_roleFileItemList;
            
            private RoleInfo m_roleInfo;
            private Config.RoleConfig.Record m_roleInfoConfig;



            private UGuiForm m_thisWindow;
            public Func<RoleViewInfo> m_roleViewFuc;
            /// <summary>
            /// Copied into each file item when it is created. Set by the form in OnInit to
            /// PlayAddPropEffect.
            /// </summary>
            public Action<PersonalFileConfig.Record,int> m_actionPlayEndEffect;
            public Action<int,int> m_actionClickSticker;

            void Awake()
            {
                this.BindUIChildren();
                // The template stays hidden; it is only the prefab that pooled copies are taken
                // from.
                m_roleFileItem.SetActive(false);
                m_roleFileItemList = new List<RoleFileItem>();

                RectTransform tr = m_roleFileItem.GetComponent<RectTransform>();
                // A top-centre anchor and pivot let each item be placed with anchoredPosition y =
                // minus the height of the items above it.
                tr.SetAnchorAndStayPosition(new Vector2(0.5f, 1), new Vector2(0.5f, 1));
                tr.SetPivotAndStayPosition(new Vector2(0.5f,1));
            }

            /// <summary>
            /// 传入当前角色，根据当前角色的打开文件刷新附属文件List
            /// </summary>
            /// <param name="_chooseRoleInfo"></param>
            /// <param name="_roleInfoConfig"></param>
            public void SetData(RoleInfo _chooseRoleInfo, RoleConfig.Record _roleInfoConfig,UGuiForm _thisWindow)
            {
                m_roleInfo = _chooseRoleInfo;
                m_roleInfoConfig = _roleInfoConfig;
                m_thisWindow = _thisWindow;
                // A normalized position of 1 is the top of a vertical ScrollRect, so each refresh
                // starts at the top.
                m_fileScrollRect.verticalNormalizedPosition = 1;

                for (int i = 0; i < m_roleInfoConfig.personal_file.Count; i++)
                {
                    RoleFileItem item = null;
                    if (i >= m_roleFileItemList.Count)
                    {
                        item = GameEntry.GOPool.GetGameObjectByPrefab(m_roleFileItem);
                        item.transform.SetParent(m_fileScrollRect.content);
                        // A pooled item starts at local origin; SetPosition relies on this to skip
                        // the slide for new items.
                        item.transform.localPosition = Vector3.zero;
                        item.transform.localScale = Vector3.one;
                        item.m_actionFileItemClick = (Config.PersonalFileConfig.Record a) =>
                        {
                            m_actionSelectFileInfo?.Invoke(a);
                        };
                        item.m_roleViewFuc = m_roleViewFuc;
                        item.m_actionClickSticker = OnClickSticker;
                        item.m_actionPlayEndEffect = m_actionPlayEndEffect;
                        m_roleFileItemList.Add(item);
                    }
                    else
                    {
                        item = m_roleFileItemList[i];
                    }
                    item.SetActive(true);

                    // A config id with no PersonalFileConfig row gives null; RoleFileItem.SetData
                    // then stores it but skips all display work.
                    PersonalFileConfig.Record c1 = Config.PersonalFileConfig.FindConfigByid(m_roleInfoConfig.personal_file[i]);
                    item.SetData(c1,m_roleInfo,_roleInfoConfig,m_ItemDis, _thisWindow);
                }

                for (int i = 0; i < m_roleFileItemList.Count; i++)
                {
                    // Items beyond the role's file count stay pooled but hidden, and RefreshPos
                    // skips them because it only counts active items.
                    m_roleFileItemList[i].SetActive(i<m_roleInfoConfig.personal_file.Count);
                }

                // The list exists from Awake, so this first layout places items without animation.
                RefreshRectScrollSize(true,m_roleFileItemList == null);
            }

            /// <summary>
            /// Marks every sticker in every file busy before passing on the click. This blocks
            /// further requests until ReadRoleInfoBack calls ResetNettingState.
            /// </summary>
            private void OnClickSticker(int personFileId, int placeIndex)
            {
                for (int i = 0; i < m_roleFileItemList.Count; i++)
                {
                    m_roleFileItemList[i].SetStickerNettingState(true);
                }

                m_actionClickSticker?.Invoke(personFileId, placeIndex);
            }

            public void ResetNettingState()
            {
                for (int i = 0; i < m_roleFileItemList.Count; i++)
                {
                    m_roleFileItemList[i].SetStickerNettingState(false);
                }
            }


            /// <summary>
            /// Sets the scroll content height to the total stacked height of the active items. The
            /// second argument chooses whether moved items slide or jump.
            /// </summary>
            public void RefreshRectScrollSize(bool _needLocation = false,bool _needAnimi =false)
            {
                float height = 0;
                float perFileHeight = RefreshPos(out height, _needAnimi);
                m_fileScrollRect.content.sizeDelta = new Vector2(m_fileScrollRect.content.sizeDelta.x, perFileHeight);
            }

            /// <summary>
            /// Waits until the end of the frame so layout has settled, then scrolls so the given
            /// fraction from the top is shown. For example, 0.25 gives a normalized position of
            /// 0.75.
            /// </summary>
            IEnumerator<WaitForEndOfFrame> RefreshRectPoint(float _posPercent)
            {
                yield return new WaitForEndOfFrame();
                m_fileScrollRect.DOVerticalNormalizedPos(1 - _posPercent, 0.5f);
            }

            /// <summary>
            /// Linear search that returns the first item showing the given file id, or null. Hidden
            /// pooled items are searched too.
            /// </summary>
            public RoleFileItem GetRoleFileItemConfigItemById(int _roleFileID)
            {
                RoleFileItem item = null;
                for (int i = 0; i < m_roleFileItemList.Count; i++)
                {
                    if (m_roleFileItemList[i].IsThisRoleFile(_roleFileID))
                    {
                        item = m_roleFileItemList[i];
                        break;
                    }
                }

                return item;
            }

            /// <summary>
            /// Stacks active items top-down and returns the total height. For example, heights 360
            /// and 300 put item 0 at 0 and item 1 at -360, and return 660. The out value is the
            /// bottom edge of the last completed item.
            /// </summary>
            public float RefreshPos(out float currentFileHeight,bool _needAnimi)
            {
                float oldHeight = 0;
                currentFileHeight = 0;
                if (m_roleFileItemList.Count > 0)
                {
                    for (int i = 0; i < m_roleFileItemList.Count; i++)
                    {
                        // activeInHierarchy is false for hidden items and also for every item
                        // while the list itself is inactive; all are skipped then.
                        if (m_roleFileItemList[i].gameObject.activeInHierarchy)
                        {
                            float perHeight = m_roleFileItemList[i].m_size.y;
                            m_roleFileItemList[i].SetPosition(oldHeight, _needAnimi);
                            oldHeight += perHeight;
                            if(m_roleFileItemList[i].m_isGetOver)
                            currentFileHeight = oldHeight;
                        }

                    }
                }

                return oldHeight;
            }


            public void DestroyItemList()
            {
                for (int i = 0; i < m_roleFileItemList.Count; i++)
                {
                    // Stickers must be returned before their parent file item, since they are
                    // pooled separately.
                    m_roleFileItemList[i].ClearStickerData();
                    GameEntry.GOPool.ReleaseObject(m_roleFileItemList[i].gameObject);
                }
                
                // Emptying the list makes the next SetData take every item from the pool again.
                m_roleFileItemList.Clear();
            }

            #region SubClasses
            /// <summary>
            /// One personal file in the list. A locked file shows a lock with its unlock condition,
            /// an unlocked file shows a flower with its stickers, and a completed file shows its
            /// story text. Its height m_size drives the list layout.
            /// </summary>
            public class RoleFileItem : MonoBehaviour
            {
                #region UI Controls
                [UIChild("img_flower")]
                public UnityEngine.UI.Image m_flower = null;

                [UIChild("lock")]
                public Transform m_fileLockSmall = null;

                [UIChild("txt_lock")]
                public UnityEngine.UI.Text m_lockText = null;

                [UIChild("sticker", typeof(StickerItem))]
                public StickerItem m_lockStickerItem = null;

                [UIChild("txt_contents")]
                public UnityEngine.UI.Text m_fileTextContent = null;

                [UIChild("txt_contents", typeof(ContentSizeFitter))]
                public UnityEngine.UI.ContentSizeFitter m_fileTextContentFit = null;
                #endregion

                /// <summary>
                /// Sticker objects in place order, reused between SetData calls until
                /// ClearStickerData returns them to the pool.
                /// </summary>
                private List<StickerItem> m_stickerItemList;
                /// <summary>
                /// The file's places with a star above 0, in slot order. Its count is the number of
                /// places needed to complete the file.
                /// </summary>
                private List<PersonalFileConfig_Place> m_viewPersonPlace;


                public int GetViewPersonPlaceCount
                {
                    get { return m_viewPersonPlace == null ? 0 : m_viewPersonPlace.Count; }
                }

                private PersonalFileConfig.Record m_roleFileInfo;//当前角色的附属文件
                private RoleInfo m_chooseRoleInfo;//当前角色数据
                private RoleConfig.Record m_roleConfig;//当前角色的配置数据
                private UGuiForm m_thisRoleItemWindow;

                /// <summary>
                /// Height used by RefreshPos for stacking; set by SetItemSize.
                /// </summary>
                public Vector2 m_size = new Vector2();
                /// <summary>
                /// True when every displayed place of the file has been opened. RefreshPos reads it
                /// to find the bottom of the last completed file.
                /// </summary>
                public bool m_isGetOver;
                private UIVfxPlayer m_unLockvfx;
                private Tweener m_flowerTweener;
                private Tweener m_contentTextTweener;
                private Tweener m_setPosTweener;

                public Func<RoleViewInfo> m_roleViewFuc;
                public Action<PersonalFileConfig.Record> m_actionFileItemClick;
                public Action<int,int> m_actionClickSticker;
                public Action<PersonalFileConfig.Record, int> m_actionPlayEndEffect;

                /// <summary>
                /// Copied from the list's m_ItemDis in SetData; SetItemSize uses it.
                /// </summary>
                private float m_ItemDis;

                public bool IsThisRoleFile(int _roleFileID)
                {
                    // Reads m_roleFileInfo directly, so it throws if the item was set with a null
                    // record.
                    return m_roleFileInfo.id == _roleFileID;
                }

                void Awake()
                {
                    this.BindUIChildren();
                    this.m_lockStickerItem.SetActive(false);
                    // Top anchor and pivot let the content size fitter grow the text downward
                    // only.
                    m_fileTextContent.rectTransform.SetPivotAndStayPosition(new Vector2(0.5f, 1));
                    m_fileTextContent.rectTransform.SetAnchorAndStayPosition(new Vector2(0.5f, 1),new Vector2(0.5f,1));
                    m_lockText.rectTransform.SetPivotAndStayPosition(new Vector2(0, 1));
                    m_lockText.rectTransform.SetAnchorAndStayPosition(new Vector2(0, 1),new Vector2(0,1));
                    // The fitter sizes the text to its preferred height; SetItemSize reads that
                    // height.
                    m_fileTextContentFit.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

                    m_stickerItemList = new List<StickerItem>();
                    m_viewPersonPlace = new List<PersonalFileConfig_Place>();
                }
                /// <summary>
                /// 设置一个item信息
                /// </summary>
                /// <param name="_fileInfo"></param>
                /// <param name="_chooseRoleInfo"></param>
                public void SetData(Config.PersonalFileConfig.Record _fileInfo, RoleInfo _chooseRoleInfo, Config.RoleConfig.Record _roleConfig, float _dis,UGuiForm _roleInfoWindow)
                {
                    m_ItemDis = _dis;
                    m_roleFileInfo = _fileInfo;
                    m_roleConfig = _roleConfig;
                    m_chooseRoleInfo = _chooseRoleInfo;
                    m_thisRoleItemWindow = _roleInfoWindow;

                    if (m_roleFileInfo != null)
                    {
                        m_fileTextContentFit.enabled = true;
                        m_fileTextContent.text = LanguageManager.GetLanguage(m_roleFileInfo.tale + "");

                        ConditionInfo condition = new ConditionInfo(m_roleFileInfo.unlock_condition.type
                            , m_roleFileInfo.unlock_condition.param1
                            , m_roleFileInfo.unlock_condition.param2);

                        ConditionListConfig.Record c1 =
                            ConditionListConfig.FindConfigBytype((ConditionListConfig_Type)condition.Type);

                        // The condition's first parameter is read as a level id; int.Parse throws
                        // FormatException if it is not an integer.
                        Config.LevelConfig.Record conditionLevel = Config.LevelConfig.FindConfigByid(int.Parse(condition.Param1));
                        if (conditionLevel != null)
                        {
                            // The lock text is filled with the level's chapter and its 1-based
                            // position in that chapter. For example, the third level of chapter 2
                            // gives arguments 2 and 3. Without a matching level the text keeps its
                            // previous value.
                            m_lockText.text = LanguageManager.GetLanguage(c1.name, true, conditionLevel.chapter, LevelConfig.GetChapterLevels(conditionLevel.chapter).FindIndex(levelConfig => levelConfig.id == conditionLevel.id) + 1);
                        }

                        // Rebuilt on every call so a reused item does not keep places from an
                        // earlier file.
                        m_viewPersonPlace = new List<PersonalFileConfig_Place>();

                        // Slots with star 0 are left out. A sticker's place index is its position
                        // in this filtered list plus 1, so if slot 2 is left out, slot 3 gets
                        // index 2.
                        if (m_roleFileInfo.open_place1.star > 0)
                        {
                            m_viewPersonPlace.Add(m_roleFileInfo.open_place1);
                        }

                        if (m_roleFileInfo.open_place2.star > 0)
                        {
                            m_viewPersonPlace.Add(m_roleFileInfo.open_place2);
                        }

                        if (m_roleFileInfo.open_place3.star > 0)
                        {
                            m_viewPersonPlace.Add(m_roleFileInfo.open_place3);
                        }

                        if (m_roleFileInfo.open_place4.star > 0)
                        {
                            m_viewPersonPlace.Add(m_roleFileInfo.open_place4);
                        }

                        if (m_roleFileInfo.open_place5.star > 0)
                        {
                            m_viewPersonPlace.Add(m_roleFileInfo.open_place5);
                        }

                        bool isUnLock = m_roleFileInfo.IsUnLock();
                        RoleFileInfo currentRoleFile =  m_chooseRoleInfo.fileData.Find(a=>a.id ==m_roleFileInfo.id);
                        // A file with no runtime record is never complete. A record with an empty
                        // opened list counts as complete only when the file displays no places.
                        m_isGetOver = currentRoleFile != null && currentRoleFile.openedPlaceArr.Count == GetViewPersonPlaceCount;
                        
                        // The three states do not overlap: locked shows only the lock, unlocked
                        // shows only the flower, and complete shows only the text.
                        m_fileLockSmall.SetActive(!isUnLock);
                        m_flower.SetActive(isUnLock && !m_isGetOver);
                        m_fileTextContent.SetActive(isUnLock && m_isGetOver);

                        // Runs before the stickers are built, so the list can lay out this item as
                        // soon as SetData returns.
                        SetItemSize(m_isGetOver);
                        // Stickers are built only for unlocked, unfinished files. Stickers from an
                        // earlier use stay in their last state until ClearStickerData runs.
                        if (isUnLock && !m_isGetOver)
                        {
                            RefreshKeyWordsItem();
                        }
                    }
                }

                /// <summary>
                /// Places the item _height below the list top. Any running slide is finished first
                /// so two tweens do not fight.
                /// </summary>
                public void SetPosition(float _height,bool _needAnimi)
                {
                    if (m_setPosTweener != null)
                    {
                        m_setPosTweener.Complete();
                    }
                    // A fresh pooled item still at the origin jumps straight into place rather
                    // than sliding down from the top.
                    if (transform.RectTransform().localPosition == Vector3.zero || !_needAnimi)
                    {
                        transform.RectTransform().anchoredPosition = new Vector3(0, -_height, 0);
                    }
                    else
                    {
                        m_setPosTweener =
                            transform.RectTransform().DOAnchorPos(new Vector3(0, -_height, 0), 0.3f);
                    }
                }

                /// <summary>
                /// Plays the collect animation on the first sticker whose place index matches;
                /// nothing happens if none matches.
                /// </summary>
                public void StickerPlayAnim(int _stickerId)
                {
                    for (int i = 0; i < m_stickerItemList.Count; i++)
                    {
                        if (m_stickerItemList[i].IsThisTickerItem(_stickerId))
                        {
                            m_stickerItemList[i].OnPlayGetTickerAnimi();
                            break;
                        }
                    }
                }

                /// <summary>
                /// Sets the busy flag on every sticker of this file; the list calls this for all
                /// files at once.
                /// </summary>
                public void SetStickerNettingState(bool isNetting)
                {
                    for (int i = 0; i < m_stickerItemList.Count; i++)
                    {
                        m_stickerItemList[i].ResetNetState(isNetting);
                    }
                }

                /// <summary>
                /// Shows one sticker per displayed place, reusing stickers by index and taking new
                /// ones from the pool. Stickers are parented to the flower so their config
                /// coordinates are relative to it; extra stickers are hidden.
                /// </summary>
                private void RefreshKeyWordsItem()
                {
                    for (int i = 0; i < m_viewPersonPlace.Count; i++)
                    {
                        StickerItem item = null;
                        if (i >= m_stickerItemList.Count)
                        {
                            item = GameEntry.GOPool.GetGameObjectByPrefab(m_lockStickerItem);
                            item.transform.SetParent(m_flower.rectTransform);
                            item.transform.localPosition = Vector3.zero;
                            item.transform.localScale = Vector3.one;
                            // Hooks are only wired on creation, so a reused sticker keeps the
                            // delegates set when it was first taken.
                            item.m_actionPlayEndEffect = OnStickerPlayEndEffect;
                            item.m_actionClickSticker = m_actionClickSticker;
                            item.m_roleViewFuc = m_roleViewFuc;
                            m_stickerItemList.Add(item);
                        }
                        else
                        {
                            item = m_stickerItemList[i];
                        }

                        item.SetActive(true);
                        // i + 1 gives the 1-based place index that is compared with openedPlaceArr
                        // and sent in OpenFileRequest.
                        item.SetData(m_thisRoleItemWindow,m_roleConfig,m_chooseRoleInfo, m_roleFileInfo, m_viewPersonPlace[i],i+1, m_flower.rectTransform);
                    }

                    for (int i = 0; i < m_stickerItemList.Count; i++)
                    {
                        m_stickerItemList[i].SetActive(m_viewPersonPlace.Count > i);
                    }
                }

                /// <summary>
                /// Adds the file record to the sticker's report and passes it up to the list's
                /// m_actionPlayEndEffect.
                /// </summary>
                private void OnStickerPlayEndEffect(PersonalFileConfig_Place _place , int _placeIndex, RectTransform _rect)
                {
                    m_actionPlayEndEffect?.Invoke(m_roleFileInfo, _placeIndex);
                }


                /// <summary>
                /// Plays effect 37 over the flower and fades the flower out in parallel. When the
                /// effect ends, the item switches to its text, takes the text height and notifies
                /// the caller. It then types the text out over one second.
                /// </summary>
                public void PlayUnLockEffect(Action _playEndBack)
                {
                    m_unLockvfx = UIVfxPlayer.Play(37, m_thisRoleItemWindow, transform);
                    m_unLockvfx.transform.position = m_flower.transform.position;
                    m_unLockvfx.OnFinished += (UIVfxPlayer v) =>
                    {
                        // The size is updated before the callback, so the relayout started by the
                        // form reads the new height.
                        m_fileTextContent.SetActive(true);
                        SetItemSize(true);
                        _playEndBack?.Invoke();
                        // The fitter is off during typing so the box keeps the full text height
                        // instead of growing line by line; it is turned back on when the tween
                        // completes.
                        m_fileTextContentFit.enabled = false;
                        string textContent=m_fileTextContent.text;
                        m_fileTextContent.text = string.Empty;
                        m_contentTextTweener = m_fileTextContent.DOText(textContent, 1, true, ScrambleMode.None);
                        m_contentTextTweener.onComplete = () =>
                        {
                            m_fileTextContentFit.enabled = true;
                        };
                    };

                    // After the 0.3 second fade, alpha goes back to 1 and the flower is hidden, so
                    // a reused item shows an opaque flower next time.
                    m_flowerTweener=m_flower.DOFade(0, 0.3f);
                    m_flowerTweener.onComplete = () =>
                    {
                        m_flower.Alpha(1f);
                        m_flower.SetActive(false);
                    };

                }

                /// <summary>
                /// Stops this item's unlock effect and tweens and returns its stickers to the pool.
                /// Completing the flower tween runs its onComplete, which restores alpha and hides
                /// the flower.
                /// </summary>
                public void ClearStickerData()
                {
                    if (m_unLockvfx != null)
                    {
                        UIVfxPlayer.StopHard(m_unLockvfx);
                        m_unLockvfx = null;
                    }
                    
                    if (m_flowerTweener != null)
                    {
                        m_flowerTweener.Complete();
                    }
                    m_flowerTweener = null;

                    if (m_setPosTweener != null)
                    {
                        m_setPosTweener.Complete();
                    }
                    m_setPosTweener = null;

                    for (int i = 0; i < m_stickerItemList.Count; i++)
                    {
                        GameEntry.GOPool.ReleaseObject(m_stickerItemList[i].gameObject);
                    }
                    m_stickerItemList.Clear();
                }


                /// <summary>
                /// Open height is the text's preferred height plus |m_ItemDis|; for example, 260
                /// with -40 gives 300. Closed size is the flower size plus m_ItemDis; for example,
                /// a 400 by 400 flower gives height 360. The open case keeps the previous width.
                /// </summary>
                public void SetItemSize(bool _isOpen)
                {
                    Vector2 textSize = m_fileTextContent.rectTransform.GetPreferredSize(m_fileTextContentFit); 
                    if (_isOpen)
                    {
                        m_size = new Vector2(m_size.x,textSize.y + Mathf.Abs(m_ItemDis));
                    }
                    else
                    {
                        m_size = m_flower.rectTransform.sizeDelta + new Vector2(0, m_ItemDis);
                    }
                    
                }

            }

            /// <summary>
            /// 附属文件卡片
            /// </summary>
            public class StickerItem : MonoBehaviour
            {
                #region UI Controls
                [UIChild("txt_word")]
                public UnityEngine.UI.Text m_wordText = null;

                [UIChild("sticker2")]
                public UnityEngine.RectTransform m_stickerTr = null;

                [UIChild("img_sticker")]
                public UnityEngine.UI.Image m_stickerBg = null;

                [UIChild("img_attributes")]
                public UnityEngine.UI.Image m_stickerIcon = null;

                [UIChild("img_star")]
                public UnityEngine.UI.Image m_stickerStar = null;

                [UIChild("txt_star_number")]
                public UnityEngine.UI.Text m_starNumber = null;

                [UIChild("this")]
                public UnityEngine.Animation m_stikerItemAnimi = null;
                #endregion
                // 界面变量
                private UGuiForm m_thisRoleWindow;

                // 当前附属文件的附属文件卡片
                private PersonalFileConfig_Place m_personalFilePlace;

                // 当前附属文件
                private PersonalFileConfig.Record m_personalFile;

                // 当前角色的配置信息
                private RoleConfig.Record m_roleConfig;

                // 当前角色的动态数据
                private RoleInfo m_roleInfo;

                /// <summary>
                /// Set while the collect animation runs; PlayGetAnim clears it. While it is set,
                /// clicks are ignored.
                /// </summary>
                public bool m_isPlayingAnimi;
                /// <summary>
                /// Set for every sticker while any open request is pending; see
                /// RoleInfoInfoList.OnClickSticker.
                /// </summary>
                public bool m_isNetting;

                // 用来表示获得特效
                private UIVfxPlayer m_addValueEffect;

                // 用来移动的Tween
                private Tweener m_effectTweenr;

                // 表示获得附属文件的回调函数
                public Func<RoleViewInfo> m_roleViewFuc;
                /// <summary>
                /// Called when the collect effect finishes, or at once if the flying effect could
                /// not be created.
                /// </summary>
                public Action<PersonalFileConfig_Place,int,RectTransform> m_actionPlayEndEffect;

                public Action<int,int> m_actionClickSticker;

                /// <summary>
                /// 1-based index among the file's displayed places.
                /// </summary>
                int m_placeIndex;
                void Awake()
                {
                    this.BindUIChildren();
                    // The keyword is hidden until the place is opened.
                    m_wordText.enabled = false;
                    m_stickerBg.rectTransform.SetPivotAndStayPosition(new Vector2(1,0.5f));
                    m_stickerBg.rectTransform.SetAnchorAndStayPosition(new Vector2(1,0.5f),new Vector2(1,0.5f));
                    m_stickerBg.AddClickListener(OnClickPersonFileStick);
                }

                /// <summary>
                /// 设置一个附属文件的附属卡片信息
                /// </summary>
                /// <param name="_winForm"></param>
                /// <param name="_roleConfig"></param>
                /// <param name="_currentRoleInfo"></param>
                /// <param name="_personalFile"></param>
                /// <param name="_personalFilePlace"></param>
                /// <param name="_parant"></param>
                public void SetData(UGuiForm _winForm, RoleConfig.Record _roleConfig,RoleInfo _currentRoleInfo, PersonalFileConfig.Record _personalFile,  PersonalFileConfig_Place _personalFilePlace,int _index,  RectTransform _parant)
                {
                    this.m_personalFilePlace = _personalFilePlace;
                    this.m_personalFile = _personalFile;
                    this.m_roleConfig = _roleConfig;
                    this.m_thisRoleWindow = _winForm;
                    this.m_placeIndex = _index;

                    this.m_roleInfo = _currentRoleInfo;
                    this.m_isNetting = false;
                    this.m_isPlayingAnimi = false;
                    // Stops a collect animation left over from an earlier use before the entry
                    // animation starts.
                    m_stikerItemAnimi.Stop("UI_UIRoleInfo1_group4_information_Content_sticker_b");

                    this.m_wordText.text = LanguageManager.GetLanguage(m_personalFilePlace.keyword+"");

                    RoleFileInfo currentRoleFileInfo = _currentRoleInfo.fileData.Find(a => a.id == _personalFile.id);

                    // A place is opened when its 1-based index is in the role's opened list for
                    // this file.
                    bool isOpen = currentRoleFileInfo != null && currentRoleFileInfo.openedPlaceArr.Contains(this.m_placeIndex);
                    this.m_stickerTr.SetActive(!isOpen);
                    m_wordText.enabled = isOpen;

                    this.m_starNumber.text = m_personalFilePlace.star + "";

                    int stickerStartIconIndex = 100;
                    // Sprite index is 100 plus the place type; for example, type 2 gives 102.
                    m_stickerIcon.ChangeSprite(stickerStartIconIndex+m_personalFilePlace.type);

                    // Subtracts half of the flower's size from the configured x and y. For
                    // example, a 400 by 400 flower with x 100 and y 300 gives local position
                    // (-100, 100).
                    transform.localPosition = new Vector2(m_personalFilePlace.x - _parant.sizeDelta.x / 2, m_personalFilePlace.y - _parant.sizeDelta.y / 2);

                    m_stikerItemAnimi.Play("UI_UIRoleInfo1_group4_information_Content_sticker_a");
                    
                }

                public bool IsThisTickerItem(int _stickerIndex)
                {
                    return m_placeIndex == _stickerIndex;
                }

                /// <summary>
                /// 点击附属文件的方法
                /// </summary>
                public void OnClickPersonFileStick()
                {
                    // 获取是否能解锁附属文件的方法，如果能就发送OpenFileRequest
                    RoleData roleData = GameEntry.Data.GetData<RoleData>();
                    // The role is read again from RoleData, not from the cached m_roleInfo, so the
                    // star check uses the latest star count.
                    RoleInfo tmpRoleInfo = roleData.FindRoleInfoByRoleId(m_roleInfo.id);
                    // The star check runs first, so the notice shows even while a request is
                    // pending or an animation is playing.
                    if (tmpRoleInfo.fileStar < m_personalFilePlace.star)
                    {
                        GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip,LanguageManager.GetLanguage("no_star"));
                        return;
                    }
                    if(m_isNetting)
                    return;

                    if (m_isPlayingAnimi)
                    {
                        return;
                    }
                    // The request carries the role id, the place index and the file id.
                    // ReadRoleInfoBack uses these values from the response to find this sticker
                    // again.
                    GameEntry.Net.Send(new OpenFileRequest()
                { roleId = m_roleConfig.id, filePlaceIndex = m_placeIndex, roleFileId = m_personalFile.id });

                    // Notifies the list, which marks all stickers busy and records this place in
                    // the form's m_currentGetStickerDic.
                    m_actionClickSticker?.Invoke(m_personalFile.id,m_placeIndex);
                }

                /// <summary>
                /// 播放一个附属文件收集的动画
                /// </summary>
                public void OnPlayGetTickerAnimi()
                {
                    // Blocks clicks on this sticker until PlayGetAnim runs.
                    m_isPlayingAnimi = true;

                    m_stikerItemAnimi.Play("UI_UIRoleInfo1_group4_information_Content_sticker_b");
                }

                public void ResetNetState(bool isNetting)
                {
                    m_isNetting = isNetting;
                }

                /// <summary>
                /// Continues after the collect animation. It shows the keyword and plays effect 34
                /// on the icon, then flies effect 35 along a curve to the matching attribute icon.
                /// On arrival it adds the place value there and reports completion, which the form
                /// uses to check whether the file is finished.
                /// </summary>
                public void PlayGetAnim()
                {
                    m_isPlayingAnimi = false;

                    m_wordText.enabled = true;

                    UIVfxPlayer normalEffect = UIVfxPlayer.Play((int) 34, m_thisRoleWindow, m_stickerIcon.rectTransform);

                    RoleViewInfo tempRoleViewInfo = m_roleViewFuc();
                    m_addValueEffect =  m_thisRoleWindow.PlayVfx(35,m_stickerIcon.rectTransform);

                    // If no flying effect could be created, completion is reported at once and the
                    // attribute value is not increased.
                    if (m_addValueEffect == null)
                    {
                        m_actionPlayEndEffect?.Invoke(m_personalFilePlace, m_placeIndex, m_stickerIcon.rectTransform);
                        return;
                    }

                    Vector3[] path = new Vector3[5];
                    path[0] = m_addValueEffect.transform.position;
                    // The target attribute is chosen by place type, so the type must be 1 to 4 for
                    // an icon to exist.
                    var item = tempRoleViewInfo.GetRoleProp(m_personalFilePlace.type);
                    path[4] = item.m_icon.transform.position;

                    Vector3 center =
                        (item.m_icon.transform.position + m_addValueEffect.transform.position) /
                        2;

                    path[2] = center;
                    // The two quarter points are pushed 0.2 units right and left around the
                    // midpoint, which gives the CatmullRom path a slight S shape.
                    path[1] = ((m_addValueEffect.transform.position + center) / 2) + new Vector3(0.2f, 0, 0);
                    path[3] = ((center + item.m_icon.transform.position) / 2) - new Vector3(0.2f, 0, 0);

                    // Moves the effect along the five points over 0.5 seconds.
                    m_effectTweenr = m_addValueEffect.transform.DOPath(path, 0.5f,PathType.CatmullRom,PathMode.Full3D,10);
                    m_effectTweenr.onComplete = () =>
                    {
                        UIVfxPlayer.StopHard(m_addValueEffect);
                        // Adds the place value to the attribute in the stat panel; the stat panel
                        // plays its own effect with no callback.
                        tempRoleViewInfo.PlayEffect(m_personalFilePlace.type, m_personalFilePlace.value, null);
                        m_actionPlayEndEffect?.Invoke(m_personalFilePlace, m_placeIndex, m_stickerIcon.rectTransform);
                    };
                }

                /// <summary>
                /// Stops the flying effect and finishes its tween. Completing the tween runs its
                /// onComplete, which updates the attribute and reports completion at once.
                /// </summary>
                public void OnClose()
                {
                    if (m_addValueEffect != null)
                    {
                        UIVfxPlayer.StopHard(m_addValueEffect);
                        m_addValueEffect = null;
                    }

                    if (m_effectTweenr != null)
                    {
                        m_effectTweenr.Complete();
                        m_effectTweenr = null;
                    }
                }
            }
            #endregion
            
        }


        // 角色数据界面的头像Icon
        public class RoleFileIcon : MonoBehaviour
        {
            #region UI Controls
            [UIChild("img_ben")]
            public UnityEngine.UI.Image m_imageBen = null;

            [UIChild("img_charlie")]
            public UnityEngine.UI.Image m_imageCharlie = null;

            [UIChild("img_noah")]
            public UnityEngine.UI.Image m_imageNoah = null;

            [UIChild("img_adam")]
            public UnityEngine.UI.Image m_imageAdam = null;
            #endregion

            /// <summary>
            /// Portrait images in a fixed order; the list position plus 1 is the role id each one
            /// represents.
            /// </summary>
            private List<Image> m_roleImageList;
            void Awake()
            {
                this.BindUIChildren();
                m_roleImageList = new List<Image>();
                m_roleImageList.Add(m_imageBen);
                m_roleImageList.Add(m_imageCharlie);
                m_roleImageList.Add(m_imageNoah);
                m_roleImageList.Add(m_imageAdam);
            }

            /// <summary>
            /// Shows only the image whose position plus 1 equals the role id; for example, id 3
            /// shows the third image. Any other id hides all four.
            /// </summary>
            public void SetRoleIcon(int _roleId)
            {
                for (int i = 0; i < m_roleImageList.Count; i++)
                {
                    m_roleImageList[i].enabled = i + 1== _roleId;
                }
            }

            /// <summary>
            /// After this, SetRoleIcon would throw because the list is null.
            /// </summary>
            public void Destroy()
            {
                if(m_roleImageList!=null)
                m_roleImageList.Clear();
                m_roleImageList = null;
            }

        }

        /// <summary>
        /// Tab choice; 0 is the default held by m_pageBtn.
        /// </summary>
        public enum PageBtn
        {
            Background = 0,
            Personal = 1,
        }

        #endregion
    }
}
