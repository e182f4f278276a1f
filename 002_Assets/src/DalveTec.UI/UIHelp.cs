/*
 * Runs one tutorial step at a time on top of the other UI forms. A guide trigger event starts a
 * scheduler that polls the target form until the configured highlight node and its event element
 * are ready. SetData then darkens the mask, types the step text and clones the highlighted node
 * above the mask. It rewires the clone's input so that it forwards to the real element. Finishing
 * a step, whether by clicking the clone, clicking the background on non-click steps, hitting the
 * search timeout or closing the form, goes through RegisterConDition. That method tears down the
 * clone, effects, tween and timer, saves progress in GuideData, and fires either the next-step
 * event or the stage-finish event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GameFramework.Event;
using Config;
using cfg;
using DalveTec.Cmd;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Guide;
using DalveTec.Language;
using DalveTec.Res;
using DalveTec.Schedule;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.UI.Common;

namespace DalveTec.UI
{
    /// <summary>
    /// The fields marked UIChild are used from OnInit onward without null checks, so the prefab
    /// must contain those named children.
    /// </summary>
    public class UIHelp : UGuiForm
    {
        //引导组件本体
        [UIChild("img_black")] public Image m_imgBg;

        /// <summary>
        /// Holds the explanation box; its parent becomes m_parent, the coordinate space in which
        /// the highlight clone is placed and repositioned.
        /// </summary>
        [UIChild("group2")] public Transform m_group2;

        //这个箭头和背景需要自适应
        [UIChild("img_black_box")] public Image m_imgTxtBg;

        [UIChild("txt_explain")] public Text m_txtDesc;

        /// <summary>
        /// Bound to m_csfTxt in OnInit so the background box resizes whenever the text's preferred
        /// size changes.
        /// </summary>
        [UIChild("img_black_box", typeof(SelfAdaption))]
            public SelfAdaption m_selfAdaptionBG;
        [UIChild("txt_explain", typeof(SelfAdaptionContentSizeFitter))]
            public SelfAdaptionContentSizeFitter m_csfTxt;

        //寻找节点的 时间 太早查找可能未忙完
        private const float FIND_HIGHT_LIGHTC_NODE_TIME = 20f;

        //查找 的 时间
        private const float FIND_INTERVAL_TIME = 0.01f;
        //计时器
        private float m_findTime;
        /// <summary>
        /// Record of the active step. It is null when no step is running, and OnClose and
        /// OnBgClickCallback check for that.
        /// </summary>
        private Config.GuideConfig.Record m_record;
        /// <summary>
        /// Form whose transform is searched for the highlight node; it comes from the trigger
        /// event's config info.
        /// </summary>
        private UGuiForm m_uguiForm;

        /// <summary>
        /// Progress store; RegisterConDition writes each finished step's id and eventid into it.
        /// </summary>
        private GuideData m_guideProfile;
        /// <summary>
        /// World camera of the root canvas, used for every world-to-screen and screen-to-local
        /// conversion.
        /// </summary>
        private Camera m_camera;
        private Canvas m_canvas;

        //引导特效
        private UIVfxPlayer m_vfx;

        /// <summary>
        /// Captured from the mask's authored colour in OnInit, before anything changes it, so
        /// SetData can restore it.
        /// </summary>
        private Color m_blackColor;
        /// <summary>
        /// Used while the node is being searched for, so the mask stays invisible but still blocks
        /// clicks.
        /// </summary>
        private Color m_lucencyColor;

        //引导的对象
        private Transform m_highlightObject;

        //拷贝的高亮对象
        private GameObject m_copyObject;

        //按钮的子节节 特效播放
        private Transform m_eventHightCopy;

        //承载对象 框架
        private RectTransform m_parent;

        /// <summary>
        /// Sorting order of this form's own canvas; the clone is drawn two above it.
        /// </summary>
        private Canvas m_canvasForm;
        /// <summary>
        /// True from accepting a trigger until RegisterConDition; triggers that arrive meanwhile
        /// are queued instead of shown.
        /// </summary>
        private bool m_guideTrigger;
        /// <summary>
        /// Handle of the polling job. Non-null means a search is running, and a new trigger then
        /// reuses it instead of starting another.
        /// </summary>
        private Scheduler m_timer;
        /// <summary>
        /// Gate for OnUpdate's repositioning: true allows one reposition, after which it is held
        /// false for about FIND_INTERVAL_TIME.
        /// </summary>
        private bool m_isStartFind = true;

        /// <summary>
        /// Set when the search times out; RegisterConDition then re-registers the same record
        /// instead of the next one.
        /// </summary>
        private bool m_timeOutErr = false;

        public UIHelp()
        {
        }

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Makes the full-screen mask catch clicks, so input outside the clone lands in
            // OnBgClickCallback instead of the UI beneath.
            m_imgBg.raycastTarget = true;

            m_imgBg.AddClickListener(OnBgClickCallback);

            m_parent = m_group2.parent as RectTransform;

            m_blackColor = m_imgBg.color;
            m_lucencyColor = Color.clear;

            // A top-centre pivot that keeps the current position means later height changes grow
            // the box and text downward only.
            m_imgTxtBg.rectTransform.SetPivotAndStayPosition(new Vector2(0.5f, 1));
            m_txtDesc.rectTransform.SetPivotAndStayPosition(new Vector2(0.5f, 1f));

            // Only the text is driven by the fitter; the bound SelfAdaption background follows the
            // text's size.
            m_csfTxt.verticalFit = ContentSizeFitter.FitMode.PreferredSize;//m_txtDesc自身刷新，m_selfAdaptionBG跟随刷新
            m_selfAdaptionBG.Bind(m_csfTxt);
            

            m_canvasForm = GetComponent<Canvas>();
            //父节点的 m_canvas
            m_canvas = transform.GetComponent<Canvas>().rootCanvas;
            m_camera = m_canvas.worldCamera;
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Events are subscribed per open and unsubscribed in OnClose, so a closed form
            // receives no triggers.
            GarviRio.GameEntry.Event.Subscribe(OpenUIFormEventArgs.EventId,
                OpenUIFormCallBack);
            GarviRio.GameEntry.Event.Subscribe(GuideTriggerEventArgs.EventID,
                OnGuideTriggerCallback);
            m_guideProfile = GameEntry.Data.GetData<GuideData>();
            // Mask and text stay hidden until a trigger arrives, so an open but idle form shows
            // nothing.
            m_imgBg.SetActive(false);
            m_group2.SetActive(false);

            Debug.Log("打开引导界面".RichColor("red"));
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);

            GarviRio.GameEntry.Event.Unsubscribe(GuideTriggerEventArgs.EventID,
                OnGuideTriggerCallback);

            GarviRio.GameEntry.Event.Unsubscribe(OpenUIFormEventArgs.EventId,
                OpenUIFormCallBack);
            // A step that is still active when the form closes is completed here, so its progress
            // is saved and the follow-up event still fires.
            if (m_record != null)
            {
                RegisterConDition();
            }
        }

        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);

            // Throttles repositioning: after each move, deltaTime accumulates and the next move is
            // allowed once more than 0.01 s has passed. m_findTime is also the search-timeout
            // counter in UpdateFind, and both reset it.
            if (!m_isStartFind)
            {
                m_findTime += Time.deltaTime;
                //隔一段时间更新
                if (m_findTime > FIND_INTERVAL_TIME)
                {
                    m_isStartFind = true;
                }
            }
            // Runs only while a clone exists, keeping it over the original if the original moves,
            // for example in a scrolling list.
            if (m_highlightObject != null && m_copyObject != null
                                          && m_isStartFind)
            {
                //刷新复制UI的遮罩位置
                //将世界坐标，转换为Canvas下的坐标
                var screenPoint = RectTransformUtility.WorldToScreenPoint(m_camera, m_highlightObject.position);
                //再将Canvas下的坐标依照当前RectTransform的轴心点，转换为该轴心点下坐标。
                Vector2 pos;
                // If the conversion fails, the gate stays open and the move is retried next frame.
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_parent, screenPoint, m_camera, out pos))
                {
                    m_copyObject.transform.RectTransform().anchoredPosition = pos;
                    m_isStartFind = false;
                    m_findTime = 0;
                }
            }
        }

        //监听打开 界面的事件
        private void OpenUIFormCallBack(object sender, GameEventArgs e)
        {
            var ne = e as OpenUIFormEventArgs;
            // Every other newly opened form causes the guide to refocus itself, so it stays above
            // that form; these two types are let through on top.
            if (ne.UIForm is UIAppPhone || ne.UIForm is UISign)
            {
                return; //打开手机或则签到系统，引导不用回到前面
            }
            UIExt.RefocusUIForm<UIHelp>(GameEntry.UI);
        }

        private void OnGuideTriggerCallback(object sender, GameEventArgs e)
        {
            var ne = e as GuideTriggerEventArgs;
            if (ne == null)
            {
                return;
            }

            // Only one step is shown at a time; a second trigger is handed to the guide manager's
            // queue and not displayed now.
            if (m_guideTrigger) //如果在触发引导中==
            {
                Debug.Log(($"当前已有引导触发,本引导id:=={ne.CurGuideConfigInfo.GuideRecord.id}=="
                           + $"eventId=={ne.CurGuideConfigInfo.GuideRecord.eventid}=="
                           + "先存储到队列中;").RichColor("blue"));
                GameEntry.Guide.AddTriggerGuided(ne.CurGuideConfigInfo.GuideRecord);
                return;
            }

            Debug.Log($"<color=\"purple\">引导触发: `{("id:" + ne.CurGuideConfigInfo.GuideRecord.id + "步骤id" + ne.CurGuideConfigInfo.GuideRecord.eventid)}`</color>");
            GuideConfigInfo lGuideConfigInfo = ne.CurGuideConfigInfo;

            m_imgBg.SetActive(true);
            // Turns the mask on but transparent: input is blocked during the search, but nothing
            // is dimmed until the node is found.
            m_imgBg.color = m_lucencyColor;
            m_timeOutErr = false;
            m_guideTrigger = true;
            m_uguiForm = lGuideConfigInfo.Form;
            m_record = lGuideConfigInfo.GuideRecord;
            
            //初始化数据
            m_group2.SetActive(false);
            // Restarts the timeout count for the new step.
            m_findTime = 0;
            // 1、网络连接，特殊引导id
            if (m_timer == null)
            {
                // This one record starts its poll through WaitTime, two frames later, instead of
                // immediately.
                if (m_record.id == 6 && m_record.eventid == 3)
                {
                    StartCoroutine(WaitTime());
                }
                else
                {
                    m_timer = GameEntry.Schedule.StartNew(FIND_INTERVAL_TIME, UpdateFind);
                }
            }
        }

        IEnumerator WaitTime()
        {
            // Each yield null waits one frame, so the scheduler starts on the second frame after
            // the trigger.
            yield return null;
            yield return null;
            m_timer = GameEntry.Schedule.StartNew(FIND_INTERVAL_TIME, UpdateFind);
        }
        //跟新 找节节点
        private void UpdateFind(bool isFirst)
        {
            // The counter grows by the interval per tick instead of by real time: a 20 s limit at
            // 0.01 per tick is 2000 ticks, however long those ticks actually take.
            m_findTime += FIND_INTERVAL_TIME;
            // On success the poll stops and is cleared before SetData, so a later trigger can
            // start a fresh one.
            if (ConditionMeet())
            {
                if (m_timer != null)
                {
                    GameEntry.Schedule.Stop(m_timer);
                }

                m_timer = null;
                SetData();
            }

            // After 20 units without success, the step is logged and force-finished with
            // m_timeOutErr set, which makes RegisterConDition retry this same record.
            if (m_findTime > FIND_HIGHT_LIGHTC_NODE_TIME)
            {
                Debug.LogError(
                    $"查找高亮超时:{m_record.highlight_Node.text},第{m_record.highlight_Node.next}个引导,id:`{m_record.id}`-`{m_record.eventid}`");
                m_timeOutErr = true;
                RegisterConDition();
            }
        }

        //查找前面的高亮UI
        private bool ConditionMeet()
        {
            //找到 引导 对象
            Transform H_Guides_Object = m_uguiForm.transform.FindChild(m_record.highlight_Node.text,
                m_record.highlight_Node.next);
            // 找到引道覆盖的挂点
            //当前界面为空
            if (H_Guides_Object == null)
            {
                // Each false return means not yet; the scheduler keeps calling until this returns
                // true or the timeout fires.
                return false;
            }
            //当前的界面没有激活
            if (!H_Guides_Object.gameObject.activeSelf)
            {
                return false;
            }

            //@新手引导的高亮物体
            if (!m_record.click_type)
            {
                //只有光环 没有 点击事件
                m_highlightObject = m_uguiForm.transform.FindChild(m_record.highlight_Node.text,
                    m_record.highlight_Node.next);
                // Steps without a click need only the highlight node to exist and be active; the
                // other checks below apply only to click steps.
                return true;
            }
            //1.1 根据 新手引导的 高亮节点 node_1 挂点 来 查找承载  点击提示的 组件
            Transform eventElement =
                H_Guides_Object.transform.FindChild(m_record.event_Element);
            //1.1.1 挂点不是空 （挂点就是点击事件指向的组件）

            if (eventElement == null)
            {
                return false;
            }

            //1.1.2 挂点激活
            if (!eventElement.gameObject.activeSelf)
            {
                return false;
            }
            //1.2 找到 按钮 引导的画面 所在的面板 是否 激活
            var eventSystemsGameObject = GameObject.Find("EventSystem");
            //1.2.1 面板不存在
            if (eventSystemsGameObject == null)
            {
                // A missing or inactive EventSystem object means no UI input could reach the
                // clone, so the step waits.
                return false;
            }
            //1.2.2 面板没有激活
            if (!eventSystemsGameObject.activeSelf)
            {
                return false;
            }

            //1.3 判断 点击的 挂点 是否处于显示状态
            // 是否接受射线检测，相当于Button的interactable属性，如果活动组件不允许接受射线检测，相当于Button的interactable = false，
            // 1）该Button禁用(即interactable = false)
            // 2）Button不是激活状态(即active = false)
            // 3）所有父物体中，有物体禁用Button，且子物体不会激活该Button。(即父节点物体禁用未验证)
            // 4）当组件isVisibleAndIsNotCulling时，才会检测组件是否接受射线检测，否则是直接关闭射线检测的。
            Graphic eventGraphic = eventElement.GetComponent<Graphic>();
            // An element that ignores raycasts could not receive the forwarded click, so the step
            // waits until it accepts them.
            if (eventGraphic != null)
            {
                if (!eventGraphic.raycastTarget)
                {
                    return false;
                }
            }

            //1.3.1 如果当前挂点正在 播放 动画退出 放弃本次引导组件激活
            Animation animation = eventElement.GetComponent<Animation>();
            if (animation != null)
            {
                // A one-shot animation still playing, such as an entry or exit, makes the step
                // wait until it ends.
                if (animation.wrapMode == WrapMode.Once && animation.isPlaying)
                {
                    return false;
                }
            }

            //1.4 根据类型 不同 寻找
            switch (m_record.trigger_Mode)
            {
                // A ClickListener takes precedence over a Button. If neither is present, the error
                // is logged, the form is closed and the step is reported as not met.
                case GuideConfig_Trigger.click:
                {
                    //1.4.1 如果有点击底层代码
                    if (eventElement.GetComponent<ClickListener>() != null)
                    {
                        ClickListener clickListener = eventElement.GetComponent<ClickListener>();
                        if (!clickListener.gameObject.activeSelf || !clickListener.enabled)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        //1.4.2 如果有点击原组件
                        if (eventElement.GetComponent<Button>() != null)
                        {
                            Button button = eventElement.GetComponent<Button>();
                            if (!button.gameObject.activeSelf || !button.enabled || !button.interactable)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            Debug.LogError("引导点击触发类型，点击类型找不到");
                            Close();
                            return false;
                        }
                    }
                    break;
                }
                // Hold and levelup steps add no check beyond the common ones.
                case GuideConfig_Trigger.hold:
                {
                    break;
                }
                case GuideConfig_Trigger.toggle:
                {
                    // A missing Toggle does not block the step; only a present but inactive or
                    // disabled one does.
                    if (eventElement.GetComponent<Toggle>() != null)
                    {
                        Toggle toggle = eventElement.GetComponent<Toggle>();
                        if (!toggle.gameObject.activeSelf || !toggle.enabled)
                        {
                            return false;
                        }
                    }

                    break;
                }
                case GuideConfig_Trigger.levelup:
                {
                    break;
                }
            }

            //image的位置就是 node_1 挂点的 位置
            //当前引导需要准备 高亮 UI
            m_highlightObject = m_uguiForm.transform.FindChild(m_record.highlight_Node.text,
                m_record.highlight_Node.next);

            // m_highlightObject is set only on a true result, and SetData relies on it being
            // non-null.
            return true;
        }

        private void SetData()
        {
            // Swaps the transparent search colour for the authored dark colour now that the target
            // is known.
            m_imgBg.color = m_blackColor;
            m_group2.SetActive(true);

            m_group2.localPosition = new Vector3(m_record.coordinate.x, m_record.coordinate.y, m_record.coordinate.y);


            string lstr = m_record.txt.GetLanguage();

            // Types the text over length × 0.01 s, never less than 1 s: 50 characters give 0.5,
            // clamped to 1 s, while 300 characters give 3 s. RegisterConDition kills the tween.
            m_tweener = m_txtDesc.DOText(lstr, Mathf.Max(1, lstr.Length * SHOW_TEXT_DURATION_PER_CHAR));

            // Forces the layout to update now, so the fitter and the bound background take their
            // final size this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(m_txtDesc.rectTransform);

            //将世界坐标，转换为Canvas下的坐标
            var screenPoint = RectTransformUtility.WorldToScreenPoint(m_camera, m_highlightObject.position);
            //再将Canvas下的坐标依照当前RectTransform的轴心点，转换为该轴心点下坐标。
            Vector2 pos;
            // Converts the original's world position into m_parent's local space, the same way
            // OnUpdate does.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_parent, screenPoint, m_camera, out pos))
            {
                // 1. m_copyObject的创建，并且赋值基础属性。
                m_copyObject = UnityEngine.Object.Instantiate(m_highlightObject.gameObject);
                m_copyObject.name = m_highlightObject.name;
                m_copyObject.transform.SetParent(m_parent);
                m_copyObject.transform.localScale = Vector3.one;
                m_copyObject.transform.localPosition = Vector3.zero;

                RectTransform rectTransform = m_copyObject.transform.RectTransform();
                // Centre anchors make anchoredPosition equal the converted local point, and the
                // size is copied so the clone covers the original exactly.
                rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                m_copyObject.transform.RectTransform().anchoredPosition = pos;
                m_copyObject.transform.RectTransform()
                    .SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                        m_highlightObject.RectTransform().rect.width);
                m_copyObject.transform.RectTransform()
                    .SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                        m_highlightObject.RectTransform().rect.height);
                //如果 有Canvas 否则不设置层级
                if (m_copyObject.GetComponent<Canvas>() != null)
                {
                    // Two above this form's order puts the clone's canvas above the dark mask.
                    m_copyObject.GetComponent<Canvas>().sortingOrder = m_canvasForm.sortingOrder + 2;
                }

                //如果 原始组件有动画播放动画的 复制体 需要关闭
                if (m_copyObject.GetComponent<Animation>() != null)
                {
                    // Removes the copied Animation so the clone does not replay the original's
                    // animation.
                    UnityEngine.Object.Destroy(m_copyObject.GetComponent<Animation>());
                }
            }


            //2.1 寻找  当前 高亮 image 节点 向扩展点击的 挂点
            //（比如多按钮的情况，高亮的是管理多个节，而点击事件需要让开发人员自己控制）
            //Image所挂载节点  找到当前实际引导处理 挂在节点
            Transform eventElement =
                m_highlightObject.transform.FindChild(m_record.event_Element);

            //2.3 找到 Image副本上的挂载节点
            Transform eventHightCopy =
                m_copyObject.transform.FindChild(m_record.event_Element);
            // Kept so that background clicks can play the tap effect on the clone's event element.
            m_eventHightCopy = eventHightCopy;
            //特效播放图片副本的挂载点
            if (m_record.click_type)
            {
                // Two effects are attached at the configured offset; only the second is stored in
                // m_vfx, which RegisterConDition stops.
                UIVfxPlayer uiVfxPlayer = GameEntry.UI.GetUIForm<UIHelp>().PlayVfx(27, eventHightCopy.transform);
                uiVfxPlayer.transform.localPosition = new Vector3(m_record.location.x, m_record.location.y, 0);
                m_vfx = GameEntry.UI.GetUIForm<UIHelp>().PlayVfx(28, eventHightCopy);

                m_vfx.transform.localPosition = new Vector3(m_record.location.x, m_record.location.y, 0);
            }

            // Steps without a click end here; they finish when the background is clicked.
            if (!m_record.click_type)
            {
                //关注事件的引导 只加特效就可以了
                return;
            }

            //解除生命周期事件，防止和lua冲突
            switch (m_record.trigger_Mode)
            {
                case GuideConfig_Trigger.click:
                {
                    //点击 
                    var clickListener = eventHightCopy.GetComponent<ClickListener>();

                    //生命周期解除
                    if (clickListener != null)
                    {
                        // Removes the ClickListener copied from the original and adds a new one
                        // that forwards the event to the original element's ClickListener and then
                        // finishes the step.
                        UnityEngine.Object.DestroyImmediate(clickListener);

                        eventHightCopy.AddClickListener(eventData =>
                        {
                            Debug.Log("点击");
                            //往上抛点击事件【ClickListener】
                            eventElement.GetComponent<ClickListener>().NotifyTrigger(eventData);
                            RegisterConDition();
                        });
                    }
                    else
                    {
                        // For a plain Button, the clone's runtime listeners are cleared, and a
                        // click invokes the original's onClick and then finishes the step.
                        Button button = eventHightCopy.GetComponent<Button>();
                        if (button != null)
                        {
                            //Button子物体的触发点击事件。

                            button.onClick.RemoveAllListeners();
                            button.onClick.AddListener(() =>
                            {
                                //往上抛点击事件【Button】
                                eventElement.GetComponent<Button>().onClick.Invoke();
                                RegisterConDition();
                            });
                        }
                        else
                        {
                            Debug.LogError("引导点击触发类型，点击类型找不到");
                        }
                    }

                    break;
                }
                // Both copied press listeners are removed; the new ones forward down and up to the
                // original, and only the release finishes the step.
                case GuideConfig_Trigger.hold:
                {
                    //按下
                    var button = eventHightCopy.GetComponent<DownListener>();
                    var toggle = eventHightCopy.GetComponent<UpListener>();

                    //生命周期解除
                    UnityEngine.Object.DestroyImmediate(button);
                    UnityEngine.Object.DestroyImmediate(toggle);

                    eventHightCopy.AddListener<DownListener>(eventData =>
                    {
                        Debug.Log("按下");
                        //往上抛点击事件【ClickListener】
                        eventElement.GetComponent<DownListener>().NotifyTrigger(eventData);
                    });
                    //抬起
                    eventHightCopy.AddListener<UpListener>(eventData =>
                    {
                        Debug.Log("抬起");
                        // The release is still forwarded only when the original element is
                        // non-null; the step is finished either way.
                        if (eventElement != null)
                        {
                            //往上抛点击事件【Button】 小关卡瞄准界面发送抬起事件会导致空指针会导致引导变成  接受消息
                            eventElement.GetComponent<UpListener>().NotifyTrigger(eventData);
                        }

                        RegisterConDition();
                    });
                    break;
                }
                case GuideConfig_Trigger.toggle:
                {
                    // If the original is already on, onValueChanged(true) is invoked directly,
                    // because setting isOn to an unchanged value does not raise it; otherwise isOn
                    // = true raises it.
                    Toggle toggle = eventHightCopy.GetComponent<Toggle>();
                    if (toggle != null)
                    {
                        Debug.Log("单选");
                        toggle.AddClickListener(() =>
                        {
                            Toggle t = eventElement.GetComponent<Toggle>();

                            if (t.isOn)
                            {
                                t.onValueChanged.Invoke(true);
                            }
                            else
                            {
                                t.isOn = true;
                            }

                            RegisterConDition();
                        });
                    }

                    break;
                }
                // The press and click listeners are all stripped. The new click calls
                // UICardDetails' guide callback instead of forwarding to the original element,
                // then finishes the step.
                case GuideConfig_Trigger.levelup:
                {
                    //按下
                    var downListener = eventHightCopy.GetComponent<DownListener>();
                    var upListener = eventHightCopy.GetComponent<UpListener>();
                    //生命周期解除
                    UnityEngine.Object.DestroyImmediate(downListener);
                    UnityEngine.Object.DestroyImmediate(upListener);

                    //点击
                    var clickListener = eventHightCopy.GetComponent<ClickListener>();

                    //生命周期解除
                    if (clickListener != null)
                    {
                        UnityEngine.Object.DestroyImmediate(clickListener);

                        eventHightCopy.AddClickListener(eventData =>
                        {
                            Debug.Log("点击卡牌升级专用");
                            GameEntry.UI.GetUIForm<UICardDetails>().m_cardPropertyInfo.OnGuideClickCallback();

                            RegisterConDition();
                        });
                    }

                    break;
                }
            }
        }

        //条件达成 寻找 生成的  高亮结点
        void RegisterConDition()
        {
            //特效销毁
            if (m_vfx != null)
            {
                // Stops the effect stored by SetData before dropping the reference.
                m_vfx.Stop();
                m_vfx = null;
            }

            if (m_copyObject != null)
            {
                // Destroying the clone also removes the effects and listeners attached under it.
                UnityEngine.Object.Destroy(m_copyObject.gameObject);
                m_copyObject = null;
            }

            m_eventHightCopy = null;


            Debug.Log($"引导结束id{m_record.id}eventId{m_record.eventid}".RichColor("red"));
            // Progress is saved before the next step is looked up, so the current step counts as
            // done even when it timed out.
            m_guideProfile.SetGuideStep(m_record.id, m_record.eventid);
            Config.GuideConfig.Record recordCfg = null;
            //获取下一步引导
            var record = GuideConfig.FindConfigByideventid(m_record.id, m_record.nextId);
            // On timeout, recordCfg holds the current record, so the same step is re-registered
            // instead of advancing; this only happens when a next record exists.
            if (m_timeOutErr) //查找出错
            {
                recordCfg = m_record;
            }

            // The id is saved first because m_record is cleared below and the stage-finish event
            // still needs it.
            var mId = m_record.id;
            m_record = null;
            m_highlightObject = null;
            m_eventHightCopy = null;
            // Holds OnUpdate's repositioning closed until its next interval elapses.
            m_isStartFind = false;
            if (m_tweener != null)
            {
                m_tweener.Kill();
            }
            m_tweener = null;

            if (m_timer != null)
            {
                GameEntry.Schedule.Stop(m_timer);
            }

            m_timer = null;

            // Clears the busy flag so the next trigger is displayed instead of queued.
            m_guideTrigger = false;
            m_group2.SetActive(false);
            m_imgBg.SetActive(false);
            //发布回状态切换信号,最后一个的回调
            if (record != null)
            {
                // A step that timed out is sent again; otherwise the next record is registered.
                if (recordCfg != null)
                {
                    GameEntry.Event.Fire(RegisterGuideStepEventArgs.EventID,
                        new RegisterGuideStepEventArgs(recordCfg));
                }
                else
                {
                    GameEntry.Event.Fire(RegisterGuideStepEventArgs.EventID,
                        new RegisterGuideStepEventArgs(record));
                }
            }
            else
            {
                // Without a next record, the stage is reported finished under the saved id.
                GameEntry.Event.Fire(CurrentGuideStageFinishEventArgs.EventID,
                    new CurrentGuideStageFinishEventArgs(mId));
            }
        }

        //图片事件回调
        private void OnBgClickCallback()
        {
            // Every background click during a click step plays tap effect 27 on the clone's event
            // element, as a hint of where to press.
            if (m_eventHightCopy != null)
            {
                //播放图片 点击特效 特效播放挂点
                UIVfxPlayer uiVfxPlayer = UIExt.GetUIForm<UIHelp>(GameEntry.UI)
                    .PlayVfx(27, m_eventHightCopy.transform);
                uiVfxPlayer.transform.localPosition = new Vector3(m_record.location.x, m_record.location.y, 0);
            }

            // Only steps without a click can be finished by clicking anywhere on the mask.
            if (m_record != null && !m_record.click_type)
            {
                RegisterConDition();
            }
        }
        
        /// <summary>
        /// Seconds of typing per character of step text; SetData clamps the total to at least one
        /// second.
        /// </summary>
        private const float SHOW_TEXT_DURATION_PER_CHAR = 0.01f;
        /// <summary>
        /// Typing tween of the current step's text; it is killed and cleared in RegisterConDition.
        /// </summary>
        private Tweener m_tweener;
    }
}
