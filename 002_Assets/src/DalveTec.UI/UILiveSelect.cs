/*
 * Runs the level-select panel of a live session from a UILiveParam. It shows the level's name,
 * description, cost, challenge count and up to four visible rewards, and it offers entering,
 * sweeping, buying challenge counts and buying stamina. Entering fires StartLiveEventArgs and
 * closes the panel. Sweeping sends a SweepOnce ResultRequest, and its response opens either the
 * fail form or the reward form. Two coroutines fill the reward slots and challenge buttons after
 * short delays, and OnClose returns pooled items and hides the buttons so the next open starts
 * clean.
 */
using System.Collections;
using System.Collections.Generic;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Components;
using DalveTec.Dungeon;
using DalveTec.Events;
using DalveTec.Language;
using DalveTec.UI.Common.Dungeon;
using DalveTec.UI.Common;
using DalveTec.UI.Common.Public;
using DalveTec.UI.Public;
using DalveTec.UI.Role;

namespace DalveTec.UI
{
    public class UILiveSelect : UGuiForm
    {
        [UIChild("this")] public CanvasGroup m_canvasGroup;
        [UIChild("this")] private Animation m_animation;
        [UIChild("btn_ready")] private Button m_btnReady;
        [UIChild("txt_hp")] public Text m_txtNeedHp;
        [UIChild("btn_today")] private Button m_btnBuyChallengeCount;
        [UIChild("txt_today")] private Text m_txtDungeonCountDes;
        [UIChild("txt_todaynumber")] private Text m_txtDungeonCount;
        [UIChild("txt_taskname1")] private Text m_txtLiveName1;
        [UIChild("txt_task")] private Text m_txtLiveDesc;
        [UIChild("txt_hp1")] public Text m_txtHp;
        [UIChild("btn_hp")] public Button m_btnHp;
        [UIChild("grid_spoils")] private GridLayoutGroup m_gridReward;
        /// <summary>
        /// Template for reward slots. Instances come from the GameObject pool in CreateItems and go
        /// back to it in OnClose.
        /// </summary>
        [UIChild("spoils1", 0, false, typeof(RewardItem))] private RewardItem m_prefabRewardItem;
        [UIChild("btn_instant")] private Button m_btnMop;
        [UIChild("txt_turns")] private Text m_mopTip;
        [UIChild("back")] private Button m_btnBack;

        /// <summary>
        /// Pooled slots for the current open, kept in the same order as rewardConfigs is enumerated
        /// when the slots are shown.
        /// </summary>
        private List<RewardItem> m_rewards = new List<RewardItem>();
        private Config.ChapterConfig.Record m_chapterConfig;
        private Config.DungeonConfig.Record m_dungeonConfig;
        private Config.LevelConfig.Record m_levelConfig;
        private int m_historyStar;
        private int m_histroyScore;
        /// <summary>
        /// Reward records to display, at most four. Because it is a set, adding a record it already
        /// holds does not grow it.
        /// </summary>
        private HashSet<Config.RewardConfig.Record> rewardConfigs = new HashSet<Config.RewardConfig.Record>();
        private UILiveParam m_param;

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_btnHp.SetActive(false);
            m_canvasGroup.blocksRaycasts = true;
            m_canvasGroup.interactable = true;
            // Only acts once OnOpen has set a param that has level info.
            m_btnBuyChallengeCount.AddClickListener(() =>
            {
                if (m_param != null && m_param.m_levelInfo != null)
                {
                    GameEntry.Buy.InquireBuy(BuyCount.BuyCountType.Level, m_param.m_levelInfo.id);
                }
            });
            m_btnHp.onClick.AddListener(() => { GameEntry.Buy.InquireBuy(BuyCount.BuyCountType.DungeonVit, 0); });
            m_btnReady.AddClickListener(DoEnterLevel);
            // Closes through an event rather than directly, so every form subscribed to
            // CloseLiveEventArgs closes, this one included.
            m_btnBack.AddClickListener(() => { GameEntry.Event.Fire(CloseLiveEventArgs.EventID, new CloseLiveEventArgs()); });
            m_btnMop.onClick.AddListener(() =>
            {
                if (m_param != null && m_param.m_levelInfo != null)
                {
                    // A level with a positive rush limit and no challenges left cannot be swept. A
                    // rush of 0 skips this check.
                    if (m_param.m_levelConfig.rush > 0 && m_param.m_levelInfo.challengeTimeLeft == 0)
                    {
                        GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("dungeon_live_insufficient"));
                        return;
                    }
                    // Reports the stored best score and star as the sweep result; the response
                    // comes back through OnSendDungeonResult.
                    ResultRequest request = new ResultRequest
                    {
                        id = m_param.m_levelInfo.id,
                        finalViewer = m_param.m_levelInfo.historyStore,
                        finalStar = m_param.m_levelInfo.historyStar,
                        opType = LevelOperationType.SweepOnce
                    };
                    Debug.Log($"扫荡副本关卡,id:{request.id},star:{m_param.m_levelInfo.historyStar}");
                    GameEntry.Net.Send(request);
                }
            });
            m_txtDungeonCountDes.text = string.Empty;

            NeedDiamondParam = new UIDiamondParam
            {
                m_ViewDirection = UIDiamondDirection.Left,
                m_ViewItemList = new List<UIDiamondItem>()
                {
                    UIDiamondItem.DungeonVit,
                    UIDiamondItem.Diamond,
                }
            };
            
        }

        /// <summary>
        /// Uses the same rush check as the sweep button but reads m_param directly. When the check
        /// passes, StartLiveEventArgs makes UILiveScene play its attribute clip and open
        /// UILiveDesc, and then this form closes.
        /// </summary>
        private void DoEnterLevel()
        {
            if (m_param.m_levelConfig.rush > 0 && m_param.m_levelInfo.challengeTimeLeft == 0)
            {
                GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("dungeon_live_insufficient"));
                return;
            }

            GameEntry.Event.Fire(StartLiveEventArgs.EventID, new StartLiveEventArgs());

            Close();
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The cast throws unless userData is a UILiveParam, and every later step reads this
            // param.
            m_param = (UILiveParam) userData;
            GameEntry.Event.Subscribe(CloseLiveEventArgs.EventID, OnCloseLive);
            GameEntry.Event.Subscribe(CommonEventArgs<ResultResponse>.EventId, OnSendDungeonResult);
            GameEntry.Event.Subscribe(UpdateDungeonEventArgs.EventId, OnUpdateDungeonCount);

            m_dungeonConfig = m_param.m_dungeonConfig;
            m_chapterConfig = m_param.m_levelChapterConfig;
            m_levelConfig = m_param.m_levelConfig;
            LevelInfo levelInfo = m_param.m_levelInfo;
            var _userData = GameEntry.Data.GetData<Data.UserData>();
            // Shows stamina as current over limit, with the limit taken from CommonConfig record
            // 1, for example 12/60.
            m_txtHp.text = $"{_userData.CurrentDungeonNeedNum}/{Config.CommonConfig.FindConfigByid(1).init_dungeon.limit_num}";
            // Sweeping is offered only after a best of 2 stars or more. With 0 or 1 star the tip
            // shows instead.
            m_btnMop.SetActive(levelInfo.historyStar > 1);
            m_mopTip.SetActive(levelInfo.historyStar <= 1);

            // Zero when the level has no info.
            m_historyStar = levelInfo == null ? 0 : levelInfo.historyStar;
            m_histroyScore = levelInfo == null ? 0 : levelInfo.historyStore;
            m_txtDungeonCountDes.text = LanguageManager.GetLanguage("dungeon_live_limit");
            m_txtLiveName1.text = string.Empty;
            m_txtLiveDesc.text = string.Empty;

            // Collects up to four visible reward records. The outer loop runs m_levelConfig.reward
            // times and looks up the collection with that same value on each pass. Each inner pass
            // adds visible records until the cap is reached. For example, with reward 3 and six
            // visible records, the first pass adds four and both loops stop.
            int max = 4;
            for (int i = 0; i < m_levelConfig.reward; i++)
            {
                if (rewardConfigs.Count >= max) break;

                var e = Config.RewardConfig.FindConfigBycollection(m_levelConfig.reward);
                // A collection with no records is skipped.
                if (e == null)
                {
                    continue;
                }

                for (int j = 0; j < e.Count; j++)
                {
                    if (rewardConfigs.Count >= max) break;
                    if (e[j].visiable)
                    {
                        rewardConfigs.Add(e[j]);
                    }
                }
            }

            var name = LanguageManager.GetLanguage(m_levelConfig.live_name);
            m_txtLiveName1.text = name;
            var desc = LanguageManager.GetLanguage(m_levelConfig.desc);
            m_txtLiveDesc.text = desc;
            // The open clip runs while the coroutines wait 0.3 s before creating reward slots and
            // 0.4 s before showing the buttons.
            m_animation.Play("UILiveSelect_Open");
            StartCoroutine(CreateItems());
            StartCoroutine(PlayBtnAnimation());
        }

        protected internal override void OnResume()
        {
            base.OnResume();
        }

        protected internal override void OnOpened(object userData)
        {
            base.OnOpened(userData);
            GarviRio.UIExt.RefocusUIForm<UILiveLike>(GameEntry.UI);
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(CloseLiveEventArgs.EventID, OnCloseLive);
            GameEntry.Event.Unsubscribe(CommonEventArgs<ResultResponse>.EventId, OnSendDungeonResult);
            GameEntry.Event.Unsubscribe(UpdateDungeonEventArgs.EventId, OnUpdateDungeonCount);
            // Clears per-open state so the next OnOpen rebuilds the reward set and slots from its
            // own param.
            rewardConfigs.Clear();
            m_chapterConfig = null;
            m_levelConfig = null;
            for (int i = 0; i < m_rewards.Count; i++)
            {
                // Each slot first returns its icon to the pool, and then the slot itself goes
                // back.
                m_rewards[i].OnClose();
                GameEntry.GOPool.ReleaseObject(m_rewards[i].gameObject);
            }

            m_rewards.Clear();

            // Hidden here so they reappear only after PlayBtnAnimation's delay on the next open.
            m_btnReady.SetActive(false);
            m_btnBuyChallengeCount.SetActive(false);
        }

        private IEnumerator PlayBtnAnimation()
        {
            yield return new WaitForSeconds(0.4f);
            m_btnReady.SetActive(true);
            // Cost and challenge text are filled only now. For example, 2 challenges left with a
            // rush of 5 reads 2/5.
            m_txtNeedHp.text = m_param.m_levelConfig.dungeon_cost + string.Empty;
            m_txtDungeonCount.text = m_param.m_levelInfo.challengeTimeLeft + "/" + m_param.m_levelConfig.rush;
            // The buy-count button is clickable and drawn only when no challenges are left. It is
            // active at all only when the level has a rush limit.
            m_btnBuyChallengeCount.enabled = m_param.m_levelInfo.challengeTimeLeft == 0;
            m_btnBuyChallengeCount.targetGraphic.enabled = m_param.m_levelInfo.challengeTimeLeft == 0;
            m_btnBuyChallengeCount.SetActive(m_param.m_levelConfig.rush > 0);
        }

        private IEnumerator CreateItems()
        {
            yield return new WaitForSeconds(0.3f);

            // First creates one pooled slot per record, placed last in the grid with scale and
            // position reset; the slots are still empty at this point.
            for (int i = 0; i < rewardConfigs.Count; i++)
            {
                var reward = GameEntry.GOPool.GetGameObjectByPrefab(m_prefabRewardItem);
                reward.transform.SetParent(m_gridReward.transform);
                reward.transform.SetAsLastSibling();
                reward.transform.localScale = Vector3.one;
                reward.transform.localPosition = Vector3.zero;
                reward.SetActive(true);
                m_rewards.Add(reward);
            }

            // Waits for the end of the frame so the grid can lay out the new slots. Then it shows
            // each record in set order with a 5 ms gap, pairing the i-th record with the i-th
            // slot.
            yield return new WaitForEndOfFrame();
            int index = 0;
            foreach (var config in rewardConfigs)
            {
                m_rewards[index].Show(config);
                index++;
                yield return new WaitForSeconds(0.005f);
            }
        }

        private void OnUpdateDungeonCount(object sender, GameEventArgs e)
        {
            var ne = e as UpdateDungeonEventArgs;
            if (ne == null)
            {
                return;
            }

            // Updates the count text and the buy button's graphic from the pushed level info,
            // while the rush limit still comes from the stored config.
            if (ne.DungeonLevelInfo != null)
            {
                m_txtDungeonCount.text = ne.DungeonLevelInfo.challengeTimeLeft + "/" + m_param.m_levelConfig.rush;
                m_btnBuyChallengeCount.targetGraphic.enabled = ne.DungeonLevelInfo.challengeTimeLeft == 0;
            }
        }

        private void OnCloseLive(object sender, GameEventArgs e)
        {
            Close();
        }

        private void OnSendDungeonResult(object sender, GameEventArgs e)
        {
            CommonEventArgs<ResultResponse> ne = e as CommonEventArgs<ResultResponse>;
            // Only a successful response opens a result form. With 0 stars it opens UILiveFail and
            // returns without closing this form. Any other star count opens UILiveReward with the
            // response and the param, and then this form closes. An error code skips both and just
            // closes.
            if (ne.errno == 0)
            {
                if (ne.data.request.finalStar == 0)
                {
                    GameEntry.UI.OpenUIForm<UILiveFail>(UIGroup.Default, false);
                    return;
                }
                else
                {
                    GameEntry.UI.OpenUIForm<UILiveReward>(UIGroup.Default, false, new UIDungeonRewardData()
                    {
                        resultResponse = ne.data,
                        liveParam = m_param
                    });
                    Debug.Log("打开结算界面");
                }
            }

            Close();
        }

        /// <summary>
        /// Shows one reward record as a pooled UIPublicIconItem child sized to the slot's box
        /// image.
        /// </summary>
        private class RewardItem : MonoBehaviour
        {
            [UIChild("this")] private Animation m_animation;
            [UIChild("img_spoilsicon")] private Image m_imgIcon;
            [UIChild("img_box")] private Image m_imgBg;
            [UIChild("txt_spoilsnumber")] private Text m_txtNumber;
            private Config.RewardConfig.Record m_config;

            private UIPublicIconItem m_publicItemIcon;

            private void Awake()
            {
                this.BindUIChildren();
            }

            internal void Show(Config.RewardConfig.Record rewardConfig)
            {
                // Hides the slot's own number and icon, since the public icon draws the reward.
                m_txtNumber.enabled = false;
                m_imgIcon.enabled = false;
                m_config = rewardConfig;

                // Runs once the icon object is at hand, whether it was just fetched or is being
                // reused.
                System.Action<GameObject> setData = go =>
                {
                    // Only the first fetch parents and resets the icon; later calls reuse it as it
                    // is.
                    if (m_publicItemIcon == null)
                    {
                        m_publicItemIcon = go.GetOrAddComponent<UIPublicIconItem>();
                        m_publicItemIcon.transform.SetParent(this.transform);
                        m_publicItemIcon.transform.localPosition = Vector3.zero;
                        m_publicItemIcon.transform.localScale = Vector3.one;
                    }

                    m_publicItemIcon.SetActive(true);
                    this.gameObject.SetActive(true);
                    DBObject condata = null;
                    // Default type for records that are neither card nor item; those records leave
                    // condata null.
                    RoleCardIconType condType = RoleCardIconType.CardFragmentItemCount;
                    if (m_config != null)
                    {
                        if (m_config.type == Config.RewardConfig_Type.card)
                        {
                            condType = RoleCardIconType.Card;
                            // A card reward is shown as a new card at level 1, stage 1 and star 1,
                            // with no experience.
                            condata = new CardInfo()
                            {
                                id = m_config.parameter,
                                level = 1,
                                exp = 0,
                                stage = 1,
                                star = 1,
                            };
                        }
                        else if (m_config.type == Config.RewardConfig_Type.item)
                        {
                            condType = RoleCardIconType.Material;
                            var item = Config.ItemConfig.FindConfigByid(m_config.parameter);
                            // Item rewards show as materials unless the item is a fragment.
                            if (item.type == Config.ItemConfig_Type.fragment)
                            {
                                condType = RoleCardIconType.CardFragmentItemCount;
                            }

                            // The shown count is the integer mean of the range. For example, min 3
                            // and max 6 give 4.
                            condata = new ItemInfo()
                            {
                                id = m_config.parameter,
                                count = (m_config.num.min + m_config.num.max) / 2,
                            };
                        }
                    }

                    m_publicItemIcon.SetDate(condata, condType);
                    // Forces the box layout to update so its rect size is current before the icon
                    // is scaled to it.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(m_imgBg.rectTransform);
                    m_publicItemIcon.SetScale(m_imgBg.rectTransform.rect.size);
                    m_animation.Play("UILiveSelect_Reward");
                };

                // The first Show loads the icon asynchronously from the pool. Until the callback
                // runs, the slot shows nothing of the reward.
                if (m_publicItemIcon == null)
                {
                    GameEntry.GOPool.GetGameObjectFromAsset("Assets/Prefabs/UI/UIPublicIconItem.prefab",
                        go => { setData.Invoke(go); });
                }
                else
                {
                    setData.Invoke(m_publicItemIcon.gameObject);
                }
            }

            public void OnClose()
            {
                // Returns the icon to the pool and drops the reference, so the next Show fetches a
                // new one.
                if (m_publicItemIcon != null) GameEntry.GOPool.ReleaseObject(m_publicItemIcon.gameObject);
                m_publicItemIcon = null;
            }
        }

        private class KissItem : MonoBehaviour
        {
            [UIChild("this")] private Animation m_animation;

            private void Awake()
            {
                this.BindUIChildren();
            }

            internal void PlayAnimation()
            {
                m_animation.Play("UILiveReward_Kiss");
            }
        }
    }
}
