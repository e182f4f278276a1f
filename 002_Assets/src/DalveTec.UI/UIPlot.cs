/*
 * Runs a story cutscene screen that a loaded state-machine template drives entirely through game
 * events. OnOpen subscribes to show/hide events for narration, player and NPC speech, choices, NPC
 * portraits, scene backgrounds and camera effects, then loads the story's template asynchronously
 * and attaches it. Each dialog box types its text with a tween and, when typing ends, sets
 * m_enableNextStep. A click or the auto-play timer then fires FinishStepEventArgs so the story
 * advances. Every shown line is also appended to a scrolling history panel. Choices fire
 * SelectEventArgs with the chosen index, and OnClose unsubscribes, clears pooled items, fires the
 * finished event and records the story as played.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GameFramework.Event;
using GameFramework.Resource;
using PlayMaker;
using GarviRio;
using TGame.UI;
using UnityEngine;
using UnityEngine.UI;
using Config;
using DalveTec.CustomData;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Events.StoryActions;
using DalveTec.GamePlay.UI;
using DalveTec.Language;
using DalveTec.Story.Actions;
using DalveTec.UI.Common;

namespace DalveTec.UI
{
    /// <summary>
    /// The form tracks three pieces of shared state: m_lastDialog, the box that most recently
    /// started typing; m_enableNextStep, set when that typing finishes; and m_storyFsm, which
    /// exists only from the asset-load callback until OnClose.
    /// </summary>
    public class UIPlot : UGuiForm
    {
        /// <summary>
        /// Scrolling log of every narration and dialog line shown in this session. Items are pooled
        /// copies of two template children, stacked top-down by a running height counter.
        /// </summary>
        private class HistroyPanel : MonoBehaviour
        {
            /// <summary>
            /// Template for narration entries; its parent is the container that new copies are
            /// attached to.
            /// </summary>
            [UIChild("aside2", 0, false, typeof(HistroyNarratageItem))]
            private HistroyNarratageItem m_prefabNarratageItem;

            [UIChild("allspeak", 0, false, typeof(HistroyDialogItem))]
            private HistroyDialogItem m_prefabDialogItem;

            [UIChild("this")]
            private RectTransform m_rectTransform;

            [UIChild("Content")]
            private RectTransform m_scrollContent;

            private UIPlot m_uiPlot;

            /// <summary>
            /// Running y offset for the next entry, which also becomes the scroll content height.
            /// It starts at 20 as a top margin and is reset to 20 by Clear.
            /// </summary>
            private float m_elementHeights = 20;
            private List<HistroyItem> m_items = new List<HistroyItem>();

            public void Init(UIPlot uiPlot)
            {
                m_uiPlot = uiPlot;
                this.BindUIChildren();
            }

            /// <summary>
            /// Takes a pooled copy of the dialog template and parents it next to the template. It
            /// is given the template's width and height before Init sets up its anchors.
            /// </summary>
            private HistroyDialogItem CreateDialogItem()
            {
                var item = GameEntry.GOPool.GetGameObjectByPrefab(m_prefabDialogItem);
                item.gameObject.SetActive(true);
                item.transform.SetParent(m_prefabDialogItem.transform.parent);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.transform.RectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                    m_prefabDialogItem.transform.RectTransform().rect.width);
                item.transform.RectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                    m_prefabDialogItem.transform.RectTransform().rect.height);
                
                item.Init();
                return item;
            }

            /// <summary>
            /// The entry goes at y = -m_elementHeights, the current bottom of the list. AddItem
            /// then grows the counter by the entry's height and spacing.
            /// </summary>
            internal void AddSelfTalk(string word)
            {
                var item = CreateDialogItem();
                item.ShowSelfTalk(word);
                item.SetPosition(-m_elementHeights);
                AddItem(item);
            }
            
            internal void AddNpcTalk(int npc, string word)
            {
                var item = CreateDialogItem();
                item.ShowNpcTalk(npc, word);
                item.SetPosition(-m_elementHeights);
                AddItem(item);
            }

            /// <summary>
            /// Worked example: the counter starts at 20 and an entry of height 60 is placed at y =
            /// -20. The counter then becomes 20 + 60 + 130 = 210, the next entry goes at -210, and
            /// the content height becomes 210 so the scroll view can reach it.
            /// </summary>
            private void AddItem(HistroyItem item)
            {
                m_items.Add(item);
                m_elementHeights += item.Height;
                m_elementHeights += item.Spacing;
                m_scrollContent.sizeDelta = new Vector2(m_scrollContent.sizeDelta.x, m_elementHeights);
            }

            /// <summary>
            /// Show runs before SetPosition and AddItem because Show forces a layout rebuild.
            /// Without that order, Height would still report the pooled object's old size.
            /// </summary>
            internal void AddNarratage(string word)
            {
                var item = GameEntry.GOPool.GetGameObjectByPrefab(m_prefabNarratageItem);
                item.gameObject.SetActive(true);
                item.transform.SetParent(m_prefabNarratageItem.transform.parent);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.transform.RectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                    m_prefabNarratageItem.transform.RectTransform().rect.width);
                item.transform.RectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                    m_prefabNarratageItem.transform.RectTransform().rect.height);
                
                item.Init();
                item.Show(word);
                item.SetPosition(-m_elementHeights);
                AddItem(item);
            }

            /// <summary>
            /// Hiding moves the panel by (1000, 1000) instead of deactivating it, so its GameObject
            /// stays active while hidden.
            /// </summary>
            internal void SetVisibility(bool visible)
            {
                if (visible)
                {
                    m_rectTransform.anchoredPosition = Vector2.zero;
                }
                else
                {
                    m_rectTransform.anchoredPosition = Vector2.one * 1000;
                }
            }

            /// <summary>
            /// Returns every entry to the pool and restarts the height counter at its initial
            /// 20-unit margin.
            /// </summary>
            internal void Clear()
            {
                m_elementHeights = 20;
                for (int i = 0; i < m_items.Count; i++)
                {
                    GameEntry.GOPool.ReleaseObject(m_items[i].gameObject);
                }

                m_items.Clear();
            }
        }

        /// <summary>
        /// Base for history entries. Height and Spacing tell the panel how far to advance its
        /// counter after each entry.
        /// </summary>
        private abstract class HistroyItem : MonoBehaviour
        {
            [UIChild("this")]
            protected RectTransform m_rectTransform;
            
            public abstract float Height { get; }
            public abstract float Spacing { get; }

            /// <summary>
            /// Pivot (0.5, 1) with anchors stretched across the top edge makes anchoredPosition.y
            /// the distance from the content top to the entry's top. SetPosition passes a negative
            /// y to move entries down.
            /// </summary>
            internal void Init()
            {
                this.BindUIChildren();
                m_rectTransform.SetPivotAndStayPosition(new Vector2(0.5f, 1));
                m_rectTransform.SetAnchorAndStayPosition(new Vector2(0, 1), new Vector2(1, 1));
                OnInit();
            }

            protected virtual void OnInit()
            {
            }

            public void SetPosition(float yPos)
            {
                m_rectTransform.anchoredPosition = new Vector2(0, yPos);
            }
        }

        private class HistroyNarratageItem : HistroyItem
        {
            [UIChild("txt_aside2")]
            private Text m_txtNarratage;

            /// <summary>
            /// Text height after layout. This is valid only once Show has forced the rebuild.
            /// </summary>
            public override float Height => m_txtNarratage.rectTransform.rect.height;

            public override float Spacing => 130;

            internal void Show(string word)
            {
                // The localized string has the {name} token replaced with the current user's name
                // before display.
                m_txtNarratage.text = LanguageManager.GetLanguage(word).Replace("{name}",GameEntry.Data.GetData<UserData>().name);
                // Forces the size to update now rather than at the end of the frame, so Height is
                // correct when AddItem reads it.
                LayoutRebuilder.ForceRebuildLayoutImmediate(m_txtNarratage.rectTransform);
            }
        }
        
        private class HistroyDialogItem : HistroyItem
        {
            [UIChild("txt_allspeak")]
            private Text m_txtDialog;

            [UIChild("img_myname")]
            private Image m_imgMyNameBG;

            [UIChild("txt_name2")]
            private Text m_txtMyName;

            [UIChild("img_npcname")]
            private Image m_imgNpcNameBG;

            [UIChild("txt_npcname2")]
            private Text m_txtNpcName;

            [UIChild("txt_allspeak", typeof(ContentSizeFitter))]
            ContentSizeFitter m_csfText;
            
            public override float Height => m_txtDialog.rectTransform.rect.height;

            public override float Spacing => 130;

            /// <summary>
            /// Vertical preferred-size fitting lets the dialog text grow with its content, which is
            /// what Height reports.
            /// </summary>
            protected override void OnInit()
            {
                base.OnInit();
                m_txtMyName.text = LanguageManager.GetLanguage("player_dialogue_name");
                m_txtDialog.rectTransform.SetPivotAndStayPosition(new Vector2(0.5f, 1));
                m_csfText.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            }

            /// <summary>
            /// Shows the NPC name badge and hides the player badge, since one pooled item type
            /// serves both speakers.
            /// </summary>
            internal void ShowNpcTalk(int npc, string word)
            {
                m_imgMyNameBG.enabled = false;
                m_txtMyName.enabled = false;
                m_imgNpcNameBG.enabled = true;
                m_txtNpcName.enabled = true;
                var config = RoleConfig.FindConfigByid(npc);
                
                // The config colour channels are on a 0–255 scale, so dividing the whole colour by
                // 255 maps them to Unity's 0–1 range. For example, (255, 128, 0, 255) becomes (1,
                // about 0.5, 0, 1).
                m_imgNpcNameBG.color = new Color(config.back_colour.r, config.back_colour.g, config.back_colour.b,
                    255) / 255f;
                m_txtNpcName.color =
                    new Color(config.name_colour.r, config.name_colour.g, config.name_colour.b, 255) / 255f;
                m_txtNpcName.text = LanguageManager.GetLanguage(config.name);
                m_txtDialog.text = LanguageManager.GetLanguage(word).Replace("{name}",GameEntry.Data.GetData<UserData>().name);
                LayoutRebuilder.ForceRebuildLayoutImmediate(m_txtDialog.rectTransform);
            }

            /// <summary>
            /// Shows the player badge, whose text OnInit set from the player_dialogue_name key.
            /// </summary>
            internal void ShowSelfTalk(string word)
            {
                m_imgNpcNameBG.enabled = false;
                m_txtNpcName.enabled = false;
                m_imgMyNameBG.enabled = true;
                m_txtMyName.enabled = true;
                m_txtDialog.text = LanguageManager.GetLanguage(word);
                LayoutRebuilder.ForceRebuildLayoutImmediate(m_txtDialog.rectTransform);
            }
        }

        /// <summary>
        /// Shows up to four choice buttons and makes sure only one can be held at a time.
        /// Confirming a choice fires SelectEventArgs with the button's position in the source
        /// array.
        /// </summary>
        private class SelectionPanel : MonoBehaviour
        {
            [UIChild("options2")]
            GridLayoutGroup m_gridOptions;

            [UIChild("options1", 0, false, typeof(SelectionItem))]
            SelectionItem m_prefabSelectionItem;

            private UIPlot m_uiPlot;
            private List<SelectionItem> m_selectionItems;

            /// <summary>
            /// The item currently being pressed. While it is non-null, presses on other items are
            /// refused through OnBeginSelect.
            /// </summary>
            private SelectionItem m_selectingItem;

            public void Init(UIPlot uiPlot)
            {
                m_uiPlot = uiPlot;
                m_selectionItems = new List<SelectionItem>();
                this.BindUIChildren();
            }

            internal void Clear()
            {
                for (int i = 0; i < m_selectionItems.Count; i++)
                {
                    m_selectionItems[i].Clear();
                    GameEntry.GOPool.ReleaseObject(m_selectionItems[i].gameObject);
                }

                m_selectionItems.Clear();
                m_selectingItem = null;
            }

            /// <summary>
            /// The panel is activated before the coroutine starts, because coroutines cannot run on
            /// an inactive object.
            /// </summary>
            internal void Show(string[] selections)
            {
                gameObject.SetActive(true);
                StartCoroutine(ShowCo(selections));
            }

            /// <summary>
            /// Only indices 0 to 3 are read, so entries past the fourth are ignored. Each created
            /// button waits 0.2 s before the next one appears.
            /// </summary>
            IEnumerator ShowCo(string[] selections)
            {
                if (selections.Length > 0)
                {
                    yield return CreateSelection(0, selections[0]);
                }
                if (selections.Length > 1)
                {
                    yield return CreateSelection(1, selections[1]);
                }
                if (selections.Length > 2)
                {
                    yield return CreateSelection(2, selections[2]);
                }
                if (selections.Length > 3)
                {
                    yield return CreateSelection(3, selections[3]);
                }
            }

            /// <summary>
            /// An empty or null entry returns before the 0.2 s wait, so it adds no delay and no
            /// button. The other buttons keep their original index; for example, ["", "A", "B"]
            /// yields buttons reporting 1 and 2.
            /// </summary>
            IEnumerator CreateSelection(int index, string word)
            {
                if (string.IsNullOrEmpty(word))
                {
                    yield break;
                }

                var item = GameEntry.GOPool.GetGameObjectByPrefab(m_prefabSelectionItem);
                item.gameObject.SetActive(true);
                item.transform.SetParent(m_gridOptions.transform);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.Setup(word);
                // The lambda captures index, so the event carries the array position rather than
                // the button's order on screen.
                item.OnSelect += () =>
                {
                    GameEntry.Event.Fire(SelectEventArgs.EventID, new SelectEventArgs(index));
                };
                // Claims the single-press lock if it is free. The returned false stops the item
                // from filling its progress bar.
                item.OnBeginSelect += () =>
                {
                    if (m_selectingItem == null)
                    {
                        m_selectingItem = item;
                        return true;
                    }

                    return false;
                };
                // Only the holder releases the lock, so releasing a refused button does not free
                // the lock of the one being held.
                item.OnEndSelect += () =>
                {
                    if (item == m_selectingItem)
                    {
                        m_selectingItem = null;
                    }
                };
                m_selectionItems.Add(item);
                yield return new WaitForSeconds(0.2f);
            }

            /// <summary>
            /// Returns the buttons to the pool and also hides whichever dialog box last typed text,
            /// the one that OnShowSelection moved up.
            /// </summary>
            public void Hide()
            {
                Clear();
                this.SetActive(false);
                m_uiPlot.m_lastDialog.SetActive(false);
            }
        }

        /// <summary>
        /// Press-and-hold choice button. Pressing drives m_t toward 1, releasing drives it back
        /// toward 0, and the fill image tracks m_t until it nearly fills and triggers OnSelect.
        /// </summary>
        private class SelectionItem : MonoBehaviour
        {
            [UIChild("img_purple_box")]
            private Image m_imgBG;
          
            [UIChild("img_pinklv")]
            private Image m_imgSelectProgress;

            [UIChild("txt_options")]
            private Text m_txtSelection;
          
            [UIChild("this")]
            private Animation m_animation;

            /// <summary>
            /// Fill rate per second: at 3, a full bar from 0 takes about 0.33 s of holding.
            /// </summary>
            const float SELECTION_SPEED = 3;
            private float m_destT;
            /// <summary>
            /// Current fill progress from 0 to 1; m_destT is the value it moves toward, 1 while
            /// pressed and 0 after release.
            /// </summary>
            private float m_t;
            private bool m_allowSelect;

            public event Func<bool> OnBeginSelect;
            public event Action OnSelect;
            public event Action OnEndSelect;

            /// <summary>
            /// Pointer listeners are added in Awake, which runs once per pooled object. Per-use
            /// handlers go on the events, which Clear removes.
            /// </summary>
            void Awake()
            {
                this.BindUIChildren();
                
                m_imgBG.AddListener<DownListener>(() =>
                {
                    // The target is set to 1 on every press, but m_allowSelect is set only if the
                    // panel grants the lock.
                    m_destT = 1;
                    if (OnBeginSelect?.Invoke() ?? false)
                    {
                        m_allowSelect = true;
                    }
                });
                
                m_imgBG.AddListener<UpListener>(() =>
                {
                    m_allowSelect = false;
                    m_destT = 0;
                    OnEndSelect?.Invoke();
                });
            }

            /// <summary>
            /// When pressed without the lock (target 1 but not allowed), the method returns early
            /// and the bar freezes at its current fill.
            /// </summary>
            private void Update()
            {
                if (!m_allowSelect && m_destT == 1)
                {
                    return;
                }
                
                // Fill is taken from m_t before m_t advances, so the bar trails by one frame.
                // OnSelect fires once the fill passes 0.99.
                m_imgSelectProgress.fillAmount = Mathf.Lerp(0, 1, m_t);
                m_t = Mathf.MoveTowards(m_t, m_destT, SELECTION_SPEED * Time.deltaTime);
                if (m_imgSelectProgress.fillAmount > 0.99f)
                {
                    OnSelect?.Invoke();
                }
            }

            /// <summary>
            /// Resets the progress for reuse from the pool and plays the appear animation.
            /// </summary>
            public void Setup(string text)
            {
                m_txtSelection.text = LanguageManager.GetLanguage(text);
                m_imgSelectProgress.fillAmount = 0;
                m_t = 0;
                
                m_animation.Play("UIPlot_option_show");
            }

            /// <summary>
            /// Drops the handlers added by CreateSelection, so a pooled item reused later does not
            /// also fire for an earlier choice list.
            /// </summary>
            internal void Clear()
            {
                OnBeginSelect = null;
                OnSelect = null;
                OnEndSelect = null;
                m_allowSelect = false;
            }
        }
        
        /// <summary>
        /// Base for the on-screen text boxes. Show stores the text key and activates the box.
        /// ShowDialog types the localized text and, when it finishes, enables the next step on the
        /// owning form.
        /// </summary>
        private abstract class Dialog : MonoBehaviour
        {
            /// <summary>
            /// Typing speed per character; ShowDialog also enforces a 0.5 s minimum.
            /// </summary>
            public const float SHOW_TEXT_DURATION_PER_CHAR = 0.01f;
            public const float NEXT_STEP_ARROW_FLASH_DURATION = 0.5f;

            protected UIPlot m_uiPlot;

            protected string m_word;
            
            public void Init(UIPlot uiPlot)
            {
                m_uiPlot = uiPlot;
                this.BindUIChildren();
                OnInit();
            }

            protected virtual void OnInit()
            {
                
            }

            public void Show(string word)
            {
                m_word = word;
                this.SetActive(true);
                OnShow();
            }

            protected virtual void OnShow()
            {
            }

            /// <summary>
            /// Active typing tween, or null when no text is being typed.
            /// </summary>
            Tweener m_tweener;

            /// <summary>
            /// Worked example: a 30-character line gives max(0.5, 0.3) = 0.5 s, and a 200-character
            /// line gives 2 s. The third DOText argument enables rich-text handling.
            /// </summary>
            protected void ShowDialog(Text text, string dialog)
            {
                text.text = string.Empty;
                dialog = LanguageManager.GetLanguage(dialog);
                dialog = dialog.Replace("{name}",GameEntry.Data.GetData<UserData>().name);
                m_tweener = text.DOText(dialog, Mathf.Max(0.5f, dialog.Length * SHOW_TEXT_DURATION_PER_CHAR), true).SetEase(Ease.Linear);
                // Finishing the tween is the only place in this class that lets the story advance.
                // It also runs the subclass hook that shows the next-step arrow.
                m_tweener.onComplete += () =>
                {
                    m_uiPlot.OnEnableNextStep();
                    OnShowDialogFinish();
                    m_tweener = null;
                };
                // Registers this box as the one that NextStep completes, that selections move up,
                // and that scene exits and dialog shakes act on.
                m_uiPlot.m_lastDialog = this;
            }

            /// <summary>
            /// Jumps the typing to its end. Completing the tween runs its onComplete, so the next
            /// step becomes enabled at once.
            /// </summary>
            public void CompleteDialog()
            {
                if (m_tweener != null)
                    m_tweener.Complete();
                m_tweener = null;
            }

            protected virtual void OnShowDialogFinish()
            {
            }

            /// <summary>
            /// By default this does nothing; the NPC and think boxes override it to slide up when
            /// choices appear.
            /// </summary>
            public virtual void MoveUp()
            {
                
            }
        }
        
        private class NarratageDialog : Dialog
        {
            [UIChild("txt_aside")]
            private Text m_txtNarratage;
            [UIChild("img_arrow_white")]
            private Image m_imgNextStepArrow;

            /// <summary>
            /// The next-step arrow blinks forever by fading to 0 and back every 0.5 s. Show then
            /// only toggles whether it is enabled.
            /// </summary>
            protected override void OnInit()
            {
                base.OnInit();
                m_imgNextStepArrow.color = Color.white;
                m_imgNextStepArrow.DOFade(0, NEXT_STEP_ARROW_FLASH_DURATION).SetLoops(-1, LoopType.Yoyo);
                m_txtNarratage.alignByGeometry = false;
            }

            /// <summary>
            /// Narration types immediately on Show, with no show animation first.
            /// </summary>
            protected override void OnShow()
            {
                base.OnShow();
                m_imgNextStepArrow.enabled = false;
                ShowDialog(m_txtNarratage, m_word);
            }

            protected override void OnShowDialogFinish()
            {
                base.OnShowDialogFinish();
                m_imgNextStepArrow.enabled = true;
            }
        }

        /// <summary>
        /// Player speech box. OnShow only clears the text and plays the show animation. Typing
        /// starts when OnReceiveShowText is called, so the step stays locked until then.
        /// </summary>
        private class SelfDialog : Dialog
        {
            [UIChild("img_speak_box", typeof(SelfAdaption))]
            private SelfAdaption m_selfAdaptionBG;

            [UIChild("txt_myspeak", typeof(SelfAdaptionContentSizeFitter))]
            private SelfAdaptionContentSizeFitter m_csfTxt;
            [UIChild("txt_myspeak")]
            private Text m_txtDialog;
            [UIChild("img_arrow_black")]
            private Image m_imgNextStepArrow;

            [UIChild("txt_name")]
            private Text m_txtName;
            [UIChild("img_myname")]
            private Image m_imgNameBG;

            [UIChild("img_arrow_down")]
            private Image m_imgDialogArraw;

            [UIChild("this")]
            Animation m_animation;
            
            /// <summary>
            /// The name badge, the pointer arrow and the next-step arrow are re-parented onto the
            /// self-sizing background and anchored to its corners, so they follow it as the text
            /// grows.
            /// </summary>
            protected override void OnInit()
            {
                base.OnInit();
                m_imgNextStepArrow.color = Color.white;
                m_imgNextStepArrow.DOFade(0, NEXT_STEP_ARROW_FLASH_DURATION).SetLoops(-1, LoopType.Yoyo);
                
                m_imgDialogArraw.transform.SetParent(m_selfAdaptionBG.transform);
                m_imgDialogArraw.rectTransform.SetAnchorAndStayPosition(new Vector2(0, 0), new Vector2(0, 0));
                m_imgNameBG.transform.SetParent(m_selfAdaptionBG.transform);
                m_imgNameBG.rectTransform.SetAnchorAndStayPosition(new Vector2(1, 1), new Vector2(1, 1));

                m_txtName.transform.SetParent(m_selfAdaptionBG.transform);
                m_txtName.rectTransform.SetAnchorAndStayPosition(new Vector2(1, 1), new Vector2(1, 1));
                m_txtName.text = LanguageManager.GetLanguage("player_dialogue_name");
                
                m_imgNextStepArrow.transform.SetParent(m_selfAdaptionBG.transform);
                m_imgNextStepArrow.rectTransform.SetAnchorAndStayPosition(new Vector2(1, 0), new Vector2(1, 0));
                m_csfTxt.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                // Binds the background to the text's size fitter; the 0.1 argument is passed to
                // SelfAdaption.Bind.
                m_selfAdaptionBG.Bind(m_csfTxt, 0.1f);
                m_txtDialog.alignByGeometry = false;
            }

            protected override void OnShow()
            {
                base.OnShow();
                m_imgNextStepArrow.enabled = false;
                m_txtDialog.text = null;
                m_animation.Play("UIPlot_myspeak_show");
            }

            /// <summary>
            /// Starts typing the stored key. This is the call that eventually lets the story
            /// advance past a player line.
            /// </summary>
            public void OnReceiveShowText()
            {
                Debug.Log($"OnReceiveShowText:{m_word}");
                ShowDialog(m_txtDialog, m_word);
            }

            protected override void OnShowDialogFinish()
            {
                base.OnShowDialogFinish();
                m_imgNextStepArrow.enabled = true;
            }
        }

        /// <summary>
        /// Angry variant of the player box. It has no show animation, so OnShow starts typing at
        /// once.
        /// </summary>
        private class SelfAngryDialog : Dialog
        {
            [UIChild("img_angry_box", typeof(SelfAdaption))]
            private SelfAdaption m_selfAdaptionBG;
            
            [UIChild("txt_myangry", typeof(SelfAdaptionContentSizeFitter))]
            private SelfAdaptionContentSizeFitter m_csfTxt;
            [UIChild("txt_myangry")]
            private Text m_txtDialog;
            [UIChild("img_arrow_black")]
            private Image m_imgNextStepArrow;

            [UIChild("txt_name")]
            private Text m_txtName;
            [UIChild("img_myname")]
            private Image m_imgNameBG;
            
            protected override void OnInit()
            {
                base.OnInit();
                m_imgNextStepArrow.color = Color.white;
                m_imgNextStepArrow.DOFade(0, NEXT_STEP_ARROW_FLASH_DURATION).SetLoops(-1, LoopType.Yoyo);

                m_imgNameBG.transform.SetParent(m_selfAdaptionBG.transform);
                m_imgNameBG.rectTransform.SetAnchorAndStayPosition(new Vector2(1, 1), new Vector2(1, 1));

                m_txtName.transform.SetParent(m_selfAdaptionBG.transform);
                m_txtName.rectTransform.SetAnchorAndStayPosition(new Vector2(1, 1), new Vector2(1, 1));
                // The badge shows the user's own name, whereas SelfDialog shows the localized
                // player_dialogue_name text.
                m_txtName.text = GameEntry.Data.GetData<UserData>().name;
                m_imgNextStepArrow.transform.SetParent(m_selfAdaptionBG.transform);
                m_imgNextStepArrow.rectTransform.SetAnchorAndStayPosition(new Vector2(1, 0), new Vector2(1, 0));
                m_csfTxt.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                m_selfAdaptionBG.Bind(m_csfTxt, 0.1f);
                m_txtDialog.alignByGeometry = false;
            }

            protected override void OnShow()
            {
                base.OnShow();
                m_imgNextStepArrow.enabled = false;
                m_txtDialog.text = null;
                OnReceiveShowText();
            }

            public void OnReceiveShowText()
            {
                Debug.Log($"OnReceiveShowText:{m_word}");
                ShowDialog(m_txtDialog, m_word);
            }

            protected override void OnShowDialogFinish()
            {
                base.OnShowDialogFinish();
                m_imgNextStepArrow.enabled = true;
            }
        }
        
        /// <summary>
        /// NPC speech box, used for the Normal and OutOfSight types. It records its laid-out
        /// position so each Show can restore it after MoveUp has shifted it.
        /// </summary>
        private class NpcDialog : Dialog
        {
            [UIChild("img_speak_box", typeof(SelfAdaption))]
            private SelfAdaption m_selfAdaptationBG;

            [UIChild("img_speak_box")]
            private Image m_imgBG;
            
            [UIChild("txt_npcspeak", typeof(SelfAdaptionContentSizeFitter))]
            private SelfAdaptionContentSizeFitter m_csfContent;
            
            [UIChild("img_npcname")]
            private Image m_imgNameBG;
            [UIChild("img_npcname", typeof(SelfAdaption))]
            private SelfAdaption m_selfAdaptationName;
            [UIChild("txt_npcname", typeof(SelfAdaptionContentSizeFitter))]
            private SelfAdaptionContentSizeFitter m_csfName;
            [UIChild("txt_npcname")]
            private Text m_txtName;
            
            [UIChild("txt_npcspeak")]
            private Text m_txtNpcSpeak;
            
            [UIChild("img_arrow_black")]
            private Image m_imgNextStepArrow;
            
            [UIChild("img_arrow_up")]
            private Image m_imgDialogArrow;

            [UIChild("img_arrow_right")]
            private Image m_imgRightArrow;
            
            [UIChild("this")]
            private RectTransform m_rectTransform;
            
            [UIChild("this")]
            private Animation m_animation;

            Vector2 m_defaultAnchoredPos;
            
            protected override void OnInit()
            {
                base.OnInit();
                m_imgNextStepArrow.color = Color.white;
                m_imgNextStepArrow.DOFade(0, NEXT_STEP_ARROW_FLASH_DURATION).SetLoops(-1, LoopType.Yoyo);
                
                m_imgNameBG.transform.SetParent(m_selfAdaptationBG.transform);
                m_imgNameBG.rectTransform.SetAnchorAndStayPosition(new Vector2(0, 1), new Vector2(0, 1));
                
                m_txtName.transform.SetParent(m_selfAdaptationBG.transform);
                m_txtName.rectTransform.SetAnchorAndStayPosition(new Vector2(0, 1), new Vector2(0, 1));
                
                m_imgNextStepArrow.transform.SetParent(m_selfAdaptationBG.transform);
                m_imgNextStepArrow.rectTransform.SetAnchorAndStayPosition(new Vector2(1, 0), new Vector2(1, 0));
                
                m_imgDialogArrow.transform.SetParent(m_selfAdaptationBG.transform);
                m_imgDialogArrow.rectTransform.SetAnchorAndStayPosition(new Vector2(1, 1), new Vector2(1, 1));
                
                m_imgRightArrow.transform.SetParent(m_selfAdaptationBG.transform);
                m_imgRightArrow.rectTransform.SetAnchorAndStayPosition(new Vector2(1, 1), new Vector2(1, 1));
                
                m_csfContent.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                m_selfAdaptationBG.Bind(m_csfContent, 0.1f);
                
                // The name badge sizes horizontally to the name text, whereas the speech
                // background sizes vertically to the speech text.
                m_csfName.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                m_selfAdaptationName.Bind(m_csfName, 0.1f);

                // Captured after the re-parenting above; Show and MoveUp measure from this
                // position.
                m_defaultAnchoredPos = m_rectTransform.anchoredPosition;
                
                m_txtNpcSpeak.alignByGeometry = false;
            }

            /// <summary>
            /// The base Show runs first to store the key and activate the box. An OutOfSight line
            /// shows the right arrow, and a Normal line shows the upward pointer.
            /// </summary>
            public void Show(int npc, string word, NpcTalkAction.DialogType dialogType)
            {
                Show(word);
                m_imgRightArrow.enabled = dialogType == NpcTalkAction.DialogType.OutOfSight;
                m_imgDialogArrow.enabled = dialogType == NpcTalkAction.DialogType.Normal;
                
                var config = RoleConfig.FindConfigByid(npc);
                // When the role id has no config, an error is logged and the method returns before
                // the name, the position reset, the text clear and the animation.
                if (config == null)
                {
                    Debug.LogError($"找不到role:{npc}");
                    return;
                }

                m_imgNameBG.color = new Color(config.back_colour.r, config.back_colour.g, config.back_colour.b, 255) / 255f;
                m_txtName.color = new Color(config.name_colour.r, config.name_colour.g, config.name_colour.b, 255) / 255f;
                m_txtName.text = LanguageManager.GetLanguage(config.name);

                m_imgNextStepArrow.enabled = false;

                m_rectTransform.anchoredPosition = m_defaultAnchoredPos;
                
                m_txtNpcSpeak.text = null;

                // Animations differ by type. Typing starts later through OnReceiveShowText, not in
                // this method.
                if (dialogType == NpcTalkAction.DialogType.Normal)
                {
                    m_animation.Play("UIPlot_NpcSpeak_Normal");
                }
                else
                {
                    m_animation.Play("UIPlot_NpcSpeak_OutOfSight");
                }
            }

            public void OnReceiveShowText()
            {
                Debug.Log($"OnReceiveShowText:{m_word}");
                ShowDialog(m_txtNpcSpeak, m_word);
            }

            protected override void OnShowDialogFinish()
            {
                base.OnShowDialogFinish();
                m_imgNextStepArrow.enabled = true;
            }

            /// <summary>
            /// Slides the box up by half its background height plus 90 over 0.5 s. For example, a
            /// 200-high background gives 200/2 + 90 = 190 units above the default position.
            /// </summary>
            public override void MoveUp()
            {
                this.SetActive(true);
                var height = m_imgBG.rectTransform.rect.height / 2 + 90;
                var target = m_defaultAnchoredPos + Vector2.up * height;
                m_rectTransform.DOAnchorPos(target, 0.5f);
            }
        }
        
        /// <summary>
        /// Angry NPC box. It has the same name styling as NpcDialog but no arrows or animation, and
        /// it starts typing directly from Show.
        /// </summary>
        private class NpcAngryDialog : Dialog
        {
            [UIChild("img_angry_box2", typeof(SelfAdaption))]
            private SelfAdaption m_selfAdaptationBG;

            [UIChild("img_angry_box2")]
            private Image m_imgBG;
            
            [UIChild("txt_npcangry")]
            private Text m_txtNpcSpeak;
            
            [UIChild("txt_npcangry", typeof(SelfAdaptionContentSizeFitter))]
            private SelfAdaptionContentSizeFitter m_csfContent;

            [UIChild("img_npcname")]
            private Image m_imgNameBG;
            [UIChild("img_npcname", typeof(SelfAdaption))]
            private SelfAdaption m_selfAdaptationName;
            [UIChild("txt_npcname")]
            private Text m_txtName;
            [UIChild("txt_npcname", typeof(SelfAdaptionContentSizeFitter))]
            private SelfAdaptionContentSizeFitter m_csfName;
            
            [UIChild("img_arrow_black")]
            private Image m_imgNextStepArrow;
            
            [UIChild("this")]
            private RectTransform m_rectTransform;
                        
            Vector2 m_defaultAnchoredPos;
            
            protected override void OnInit()
            {
                base.OnInit();
                m_imgNextStepArrow.color = Color.white;
                m_imgNextStepArrow.DOFade(0, NEXT_STEP_ARROW_FLASH_DURATION).SetLoops(-1, LoopType.Yoyo);
                
                m_imgNameBG.transform.SetParent(m_selfAdaptationBG.transform);
                m_imgNameBG.rectTransform.SetAnchorAndStayPosition(new Vector2(0, 1), new Vector2(0, 1));
                
                m_txtName.transform.SetParent(m_selfAdaptationBG.transform);
                m_txtName.rectTransform.SetAnchorAndStayPosition(new Vector2(0, 1), new Vector2(0, 1));
                
                m_imgNextStepArrow.transform.SetParent(m_selfAdaptationBG.transform);
                m_imgNextStepArrow.rectTransform.SetAnchorAndStayPosition(new Vector2(1, 0), new Vector2(1, 0));
                
                m_csfContent.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                m_selfAdaptationBG.Bind(m_csfContent, 0.1f);
                
                m_csfName.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                m_selfAdaptationName.Bind(m_csfName, 0.1f);

                m_defaultAnchoredPos = m_rectTransform.anchoredPosition;
                
                m_txtNpcSpeak.alignByGeometry = false;
            }

            /// <summary>
            /// This overload is what OnShowNpcTalk calls; the base Show(word) inside it stores the
            /// key and activates the box.
            /// </summary>
            public void Show(int npc, string word)
            {
                Show(word);
                
                var config = RoleConfig.FindConfigByid(npc);
                // Same missing-role handling as NpcDialog: typing is skipped, so the step is not
                // enabled by this line.
                if (config == null)
                {
                    Debug.LogError($"找不到role:{npc}");
                    return;
                }
                
                m_imgNameBG.color = new Color(config.back_colour.r, config.back_colour.g, config.back_colour.b, 255) / 255f;
                m_txtName.color = new Color(config.name_colour.r, config.name_colour.g, config.name_colour.b, 255) / 255f;
                m_txtName.text = LanguageManager.GetLanguage(config.name);
                
                
                m_imgNextStepArrow.enabled = false;

                m_rectTransform.anchoredPosition = m_defaultAnchoredPos;
                
                m_txtNpcSpeak.text = null;

                OnReceiveShowText();
            }

            public void OnReceiveShowText()
            {
                Debug.Log($"OnReceiveShowText:{m_word}");
                ShowDialog(m_txtNpcSpeak, m_word);
            }

            protected override void OnShowDialogFinish()
            {
                base.OnShowDialogFinish();
                m_imgNextStepArrow.enabled = true;
            }
            
            /// <summary>
            /// Same lift as NpcDialog: half the background height plus 90, over 0.5 s.
            /// </summary>
            public override void MoveUp()
            {
                this.SetActive(true);
                var height = m_imgBG.rectTransform.rect.height / 2 + 90;
                var target = m_defaultAnchoredPos + Vector2.up * height;
                m_rectTransform.DOAnchorPos(target, 0.5f);
            }
        }

        /// <summary>
        /// Thought bubble for the Think self-talk type. Like SelfDialog, it plays a show animation
        /// and waits for OnReceiveShowText before typing.
        /// </summary>
        private class ThinkDialog : Dialog
        {
            [UIChild("img_think_box", typeof(SelfAdaption))]
            private SelfAdaption m_selfAdaptionBG;
        
            [UIChild("img_think", typeof(SelfAdaptionContentSizeFitter))]
            private SelfAdaptionContentSizeFitter m_csfTxt;
            [UIChild("img_think")]
            private Text m_txtThink;
            [UIChild("img_think_box")]
            private Image m_imgBG;
            [UIChild("img_arrow_black")]
            private Image m_imgNextStepArrow;

            [UIChild("img_bullue")]
            private Image m_imgBubble;
            
            [UIChild("this")]
            Animation m_animation;

            [UIChild("this")]
            RectTransform m_rectTransform;
            
            Vector2 m_defaultAnchoredPos;

            protected override void OnInit()
            {
                base.OnInit();
                m_imgNextStepArrow.color = Color.white;
                m_imgNextStepArrow.DOFade(0, NEXT_STEP_ARROW_FLASH_DURATION).SetLoops(-1, LoopType.Yoyo);
                
                m_imgNextStepArrow.transform.SetParent(m_selfAdaptionBG.transform);
                m_imgNextStepArrow.rectTransform.SetAnchorAndStayPosition(new Vector2(1, 0), new Vector2(1, 0));

                m_imgBubble.transform.SetParent(m_selfAdaptionBG.transform);
                m_imgBubble.rectTransform.SetAnchorAndStayPosition(Vector2.zero, Vector2.zero);
                
                m_csfTxt.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                m_selfAdaptionBG.Bind(m_csfTxt, 0.1f);
                m_txtThink.alignByGeometry = false;
                // Default position is captured after layout setup. OnShow restores it, undoing any
                // earlier MoveUp.
                m_defaultAnchoredPos = m_rectTransform.anchoredPosition;
            }

            protected override void OnShow()
            {
                base.OnShow();
                m_imgNextStepArrow.enabled = false;
                m_txtThink.text = null;
                m_animation.Play("UIPlot_think_show");
                m_rectTransform.anchoredPosition = m_defaultAnchoredPos;
            }

            public void OnReceiveShowText()
            {
                Debug.Log($"OnReceiveShowText:{m_word}");
                ShowDialog(m_txtThink, m_word);
            }

            protected override void OnShowDialogFinish()
            {
                base.OnShowDialogFinish();
                m_imgNextStepArrow.enabled = true;
            }

            /// <summary>
            /// Lifts further than the NPC boxes: half the background height plus 330, so a 200-high
            /// bubble moves 430 units.
            /// </summary>
            public override void MoveUp()
            {
                this.SetActive(true);
                var height = m_imgBG.rectTransform.rect.height / 2 + 330;
                var target = m_defaultAnchoredPos + Vector2.up * height;
                m_rectTransform.DOAnchorPos(target, 0.5f);
            }
        }
        
        /// <summary>
        /// Payload passed to OpenUIForm. id selects the StoryConfig and is saved as played on
        /// close, and the whole object is sent back in OnStoryFinishedEventArgs.
        /// </summary>
        public class StoryData
        {
            public int id;
            public object param;
        }

        /// <summary>
        /// Seconds that auto-play waits after typing finishes before advancing on its own.
        /// </summary>
        public const float AUTO_PLAY_WAIT_DURATION = 1.0f;
        
        [UIChild("details", typeof(HistroyPanel))]
        private HistroyPanel m_histroyPanel;
        [UIChild("aside", typeof(NarratageDialog))]
        private NarratageDialog m_narratageDialog;
        [UIChild("think", typeof(ThinkDialog))]
        private ThinkDialog m_thinkDialog;
        [UIChild("myspeak", typeof(SelfDialog))]
        private SelfDialog m_selfDialog;
        [UIChild("npcspeak", typeof(NpcDialog))]
        private NpcDialog m_npcDialog;
        [UIChild("options", typeof(SelectionPanel))]
        private SelectionPanel m_selectionPanel;
        [UIChild("myangry", typeof(SelfAngryDialog))]
        private SelfAngryDialog m_selfAngryDialog;
        [UIChild("npcangry", typeof(NpcAngryDialog))]
        private NpcAngryDialog m_npcAngryDialog;
        [UIChild("back")]
        private Button m_btnBack;
        [UIChild("txt_title")]
        private Text m_txtTitle;
        [UIChild("img_namebox")]
        private Image m_imgTitleBG;
        [UIChild("img_scenes")]
        private Image m_imgScene;
        [UIChild("img_scenes", typeof(BoundClamper))]
        private BoundClamper m_sceneClamper;
        [UIChild("tog_details")]
        private Toggle m_togDetail;
        [UIChild("tog_autoplay")]
        private Toggle m_togAutoPlay;
        [UIChild("btn_end")]
        private Button m_btnSkip;
        [UIChild("img_white")] 
        private Image m_imgWhite;

        /// <summary>
        /// Created in OnInit in place of the prefab's Image, so that NPC pictures or character
        /// renders can be shown on it.
        /// </summary>
        private RawImage m_imgNpc;

        private PlayMakerFSM m_storyFsm;

        /// <summary>
        /// True only between a box's typing finishing and the next NextStep. Both clicks and
        /// auto-play are gated on it.
        /// </summary>
        private bool m_enableNextStep;

        private float m_autoPlayTimer;
        
        private StoryData storyData;
        /// <summary>
        /// Box that most recently called ShowDialog. It may be null before any line has typed.
        /// </summary>
        private Dialog m_lastDialog;
        /// <summary>
        /// Config of the static NPC picture now shown, used to skip reloading the same NPC. It is
        /// null while a character model is shown.
        /// </summary>
        private RoleConfig.Record m_lastNpc;
        private List<int> m_eventIds = new List<int>();

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);

            // Back and skip both ask for confirmation in a popup, and only its OK closes the form.
            m_btnBack.AddClickListener(() =>
            {
                ClickClose();
            });
            m_btnSkip.AddClickListener(() =>
            {
                ClickClose();
            });

            m_imgScene.type = Image.Type.Simple;
            // A click anywhere on the scene image counts as a tap to advance or to finish the
            // current typing.
            m_imgScene.AddClickListener(() =>
            {
                NextStep(false);
            });
            // Each sub-panel binds its children and receives this form, which they later use for
            // m_lastDialog and OnEnableNextStep.
            m_histroyPanel.Init(this);
            m_narratageDialog.Init(this);
            m_thinkDialog.Init(this);
            m_selfDialog.Init(this);
            m_selfAngryDialog.Init(this);
            m_npcDialog.Init(this);
            m_npcAngryDialog.Init(this);
            m_selectionPanel.Init(this);
            // The white overlay is enabled together with the history view; with raycastTarget set,
            // it intercepts clicks while the history is open.
            m_imgWhite.raycastTarget = true;
            m_togDetail.onValueChanged.AddListener((isOn) =>
            {
                m_histroyPanel.SetVisibility(isOn);
                m_imgWhite.enabled = isOn;
            });
            // Changing auto-play restarts the wait and saves the setting, so it carries over to
            // later stories.
            m_togAutoPlay.onValueChanged.AddListener((isOn) =>
            {
                m_autoPlayTimer = 0;
                PlayerPrefs.SetInt("UIPLOT_AUTO_PLAY", isOn ? 1 : 0);
            });
            m_togAutoPlay.isOn = PlayerPrefs.GetInt("UIPLOT_AUTO_PLAY", 0) == 1;
            // Setting isOn fires no event when the value does not change, so the handler is
            // invoked explicitly to reset the timer and apply the saved state.
            m_togAutoPlay.onValueChanged.Invoke(m_togAutoPlay.isOn);
            // A GameObject can hold only one Graphic, so the Image must be destroyed immediately
            // before a RawImage can be added to the same object.
            Image npc = this.transform.FindChild<Image>("img_npc");
            var npcGo = npc.gameObject;
            DestroyImmediate(npc);
            m_imgNpc = npcGo.AddComponent<RawImage>();
            m_imgNpc.raycastTarget = false;
        }

        void ClickClose()
        {
            UIExt.OpenUIForm<UIDialogOkCancle>(GameEntry.UI, UIGroup.Popup, false,
                new UIDialogOkCancle.DialogData("200004")
                {
                    onOK = () => { Close(); }
                });
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // Without a StoryData payload, the method logs and returns before subscribing to
            // events or loading a story.
            storyData = userData as StoryData;
            if (storyData == null)
            {
                Debug.LogError("使用剧情需要提供一个StoryData");
                return;
            }

            // The story template communicates with this form only through these events. OnClose
            // must unsubscribe the same set in the same way.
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

            GameEntry.Event.Subscribe(EnterSceneEventArgs.EventID, OnEnterScene);
            GameEntry.Event.Subscribe(ExitSceneEventArgs.EventID, OnExitScene);
            GameEntry.Event.Subscribe(ShakeCameraEventArgs.EventID, OnShakeCamera);
            GameEntry.Event.Subscribe(ShakeDialogEventArgs.EventID, OnShakeDialog);
            GameEntry.Event.Subscribe(MoveCameraEventArgs.EventID, OnMoveCamera);
            GameEntry.Event.Subscribe(ScaleNpcEventArgs.EventID, OnScaleNpc);
            GameEntry.Event.Subscribe(AllowSkipStoryEventArgs.EventID, OnAllowSkipStory);

            m_txtTitle.enabled = false;
            m_imgTitleBG.enabled = false;
            // Resets what the previous story may have changed: the NPC scale and the scene alpha,
            // which stays at 0 until a scene fades in.
            m_imgNpc.transform.localScale = Vector3.one;
            m_imgScene.color = new Color(1,1,1,0);
            
            var hasPlayed = GameEntry.CustomData.GetCustomData<GameData>().HasPlayedStory(storyData.id);
            m_btnBack.SetActive(false);
            // Skip is offered for a story already played, when skipping is globally allowed, or in
            // the editor. An AllowSkipStory event can also turn it on later.
            m_btnSkip.SetActive(hasPlayed || GameEntry.AllowSkipStory || Application.isEditor)  ;
            m_togDetail.isOn = false;
            // Invoked explicitly for the same reason as the auto-play toggle: the handler also
            // hides the history panel and the white overlay.
            m_togDetail.onValueChanged.Invoke(false);
            
            m_narratageDialog.SetActive(false);
            m_thinkDialog.SetActive(false);
            m_selfDialog.SetActive(false);
            m_selfAngryDialog.SetActive(false);
            m_npcDialog.SetActive(false);
            m_npcAngryDialog.SetActive(false);
            m_selectionPanel.SetActive(false);
            m_enableNextStep = false;

            m_autoPlayTimer = 0;
            // Called with null arguments to hide the NPC image and any character model left from a
            // previous story.
            OnHideNpc(null,null);
            
            m_eventIds.Clear();
            var storyConfig = StoryConfig.FindConfigBystory_id(storyData.id);
            if (storyConfig == null)
            {
                Debug.LogError($"找不到StoryConfig,id:{storyData.id}");
            }
            // The template path is Assets/ plus the config's resource plus .asset. The FSM
            // component is added only in the load callback, so the story starts whenever loading
            // finishes.
            GameEntry.Resource.LoadAsset($"Assets/{storyConfig.resource}.asset", typeof(FsmTemplate),
                new LoadAssetCallbacks((assetName, asset, duration, data) =>
                {
                    m_storyFsm = gameObject.AddComponent<PlayMakerFSM>();
                    m_storyFsm.SetFsmTemplate(asset as FsmTemplate);
                }));
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Destroying the FSM component stops the story. The null check covers a close that
            // happens before the asset has loaded.
            if (m_storyFsm != null)
            {
                Destroy(m_storyFsm);
                m_storyFsm = null;
            }
            
            // Finishes any running scene tweens so the image is not left mid-move when the form is
            // reused.
            m_imgScene.transform.DOComplete();
            GameEntry.Character.HideCharacter();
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

            GameEntry.Event.Unsubscribe(EnterSceneEventArgs.EventID, OnEnterScene);
            GameEntry.Event.Unsubscribe(ExitSceneEventArgs.EventID, OnExitScene);
            GameEntry.Event.Unsubscribe(ShakeCameraEventArgs.EventID, OnShakeCamera);
            GameEntry.Event.Unsubscribe(ShakeDialogEventArgs.EventID, OnShakeDialog);
            GameEntry.Event.Unsubscribe(MoveCameraEventArgs.EventID, OnMoveCamera);
            GameEntry.Event.Unsubscribe(ScaleNpcEventArgs.EventID, OnScaleNpc);
            GameEntry.Event.Unsubscribe(AllowSkipStoryEventArgs.EventID, OnAllowSkipStory);

            m_selectionPanel.Clear();
            m_histroyPanel.Clear();
            
            // Fired before storyData is cleared, so listeners receive the story that just ended.
            GameEntry.Event.Fire(OnStoryFinishedEventArgs.EventID,
                new OnStoryFinishedEventArgs(storyData) { parameterData = storyData });
            
            GameEntry.Audio.ResumeMainMusic();
            // Marks the story as played, which is what allows Skip to appear the next time it is
            // opened.
            GameEntry.CustomData.GetCustomData<GameData>().SaveStory(storyData.id);
            storyData = null;
        }

        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            // The timer accumulates only while a step is waiting. With the 1 s wait it advances
            // about one second after typing ends, then resets to 0.
            if (m_enableNextStep && m_togAutoPlay.isOn)
            {
                if (m_autoPlayTimer >= AUTO_PLAY_WAIT_DURATION)
                {
                    m_autoPlayTimer = 0;
                    NextStep(false);
                }
                else
                {
                    m_autoPlayTimer += elapseSeconds;
                }
            }
        }

        private void OnAllowSkipStory(object sender, GameEventArgs e)
        {
            m_btnSkip.SetActive(true);
        }
        
        /// <summary>
        /// Called from the typing tween's onComplete in Dialog.ShowDialog.
        /// </summary>
        void OnEnableNextStep()
        {
            m_enableNextStep = true;
        }

        /// <summary>
        /// The first tap while text is still typing only completes it, which enables the step; a
        /// second tap advances. Passing forceNextStep skips that gate.
        /// </summary>
        public void NextStep(bool forceNextStep)
        {
            if (!forceNextStep && !m_enableNextStep)
            {
                m_lastDialog?.CompleteDialog();
                return;
            }

            // The flag is cleared before the event is fired, so a repeated tap cannot advance
            // twice before the next line finishes typing.
            m_enableNextStep = false;
            GameEntry.Event.Fire(FinishStepEventArgs.EventID, new FinishStepEventArgs());
        }

        void OnInitStory(object sender, GameEventArgs e)
        {
            
        }

        void OnShowNarratage(object sender, GameEventArgs e)
        {
            ShowNarratageEventArgs args = e as ShowNarratageEventArgs;
            m_narratageDialog.Show(args.DialogID);
            // Every narration line is appended to the history as it is shown, whether or not the
            // history panel is visible.
            m_histroyPanel.AddNarratage(args.DialogID);
        }

        void OnHideNarratage(object sender, GameEventArgs e)
        {
            m_narratageDialog.SetActive(false);
        }
        
        void OnShowSelfTalk(object sender, GameEventArgs e)
        {
            ShowSelfTalkEventArgs args = e as ShowSelfTalkEventArgs;
            // The Normal, Angry and Think types each use their own box, and the history entry is
            // added after the switch regardless of type.
            switch (args.Type)
            {
                case SelfTalkAction.DialogType.Normal:
                    m_selfDialog.Show(args.DialogID);
                    break;
                case SelfTalkAction.DialogType.Angry:
                    m_selfAngryDialog.Show(args.DialogID);
                    break;
                case SelfTalkAction.DialogType.Think:
                    m_thinkDialog.Show(args.DialogID);
                    break;
            }

            m_histroyPanel.AddSelfTalk(args.DialogID);
        }
        
        /// <summary>
        /// Hides all three player boxes, because the hide event does not say which one is showing.
        /// </summary>
        void OnHideSelfTalk(object sender, GameEventArgs e)
        {
            m_selfDialog.SetActive(false);
            m_selfAngryDialog.SetActive(false);
            m_thinkDialog.SetActive(false);
        }
        
        void OnShowNpcTalk(object sender, GameEventArgs e)
        {
            ShowNpcTalkEventArgs args = e as ShowNpcTalkEventArgs;
            // Normal and OutOfSight share NpcDialog, which tells them apart by the type it
            // receives; Angry uses the separate angry box.
            switch (args.Type)
            {
                case NpcTalkAction.DialogType.Normal:
                case NpcTalkAction.DialogType.OutOfSight:
                    m_npcDialog.Show(args.Npc, args.DialogID, args.Type);
                    break;
                case NpcTalkAction.DialogType.Angry:
                    m_npcAngryDialog.Show(args.Npc, args.DialogID);
                    break;
            }
            
            m_histroyPanel.AddNpcTalk(args.Npc, args.DialogID);
        }

        void OnHideNpcTalk(object sender, GameEventArgs e)
        {
            m_npcDialog.SetActive(false);
            m_npcAngryDialog.SetActive(false);
        }

        /// <summary>
        /// The box that last typed text slides up to make room for the choice buttons.
        /// </summary>
        void OnShowSelection(object sender, GameEventArgs e)
        {
            ShowSelectionEventArgs args = e as ShowSelectionEventArgs;
            m_selectionPanel.Show(args.Selections);
            m_lastDialog.MoveUp();
        }

        void OnHideSelection(object sender, GameEventArgs e)
        {
            // Hide also deactivates the last dialog box that was moved up for the choices.
            m_selectionPanel.Hide();
        }

        void OnStoryFinished(object sender, GameEventArgs e)
        {
            Close();
        }

        void OnShowNpc(object sender, GameEventArgs e)
        {
            ShowNpcEventArgs args = e as ShowNpcEventArgs;
            // A zero NpcModel means a static picture from RoleConfig, and any other value shows a
            // character model through GameEntry.Character.
            if (args.NpcModel == 0)
            {
                // The same NPC as last time is re-shown without reloading its image.
                if (m_lastNpc != null && m_lastNpc.id == args.NpcID)
                {
                    m_imgNpc.SetActive(true);
                    return;
                }
                m_lastNpc = RoleConfig.FindConfigByid(args.NpcID);
                // The image is activated only once the sprite change calls back, so an unloaded
                // picture is never shown.
                m_imgNpc.ChangeSprite(m_lastNpc.image, () =>
                {
                    m_imgNpc.SetActive(true);
                });
                GameEntry.Character.HideCharacter();
            }
            else
            {
                // Forgetting the last static NPC forces a reload if a static picture is requested
                // afterwards.
                m_lastNpc = null;
                GameEntry.Character.ShowCharacter(m_imgNpc, args.NpcModel, args.BodyAction, args.FaceAction, args.MouthAction);
            }
        }

        void OnHideNpc(object sender, GameEventArgs e)
        {
            m_imgNpc.SetActive(false);
            GameEntry.Character.HideCharacter();
        }

        /// <summary>
        /// Everything runs in the sprite-change callback, so sizing and panning use the new image's
        /// real size.
        /// </summary>
        void OnEnterScene(object sender, GameEventArgs e)
        {
            var args = e as EnterSceneEventArgs;
            m_imgScene.ChangeSprite(args.Scene, () =>
            {
                GameEntry.Event.Fire(BeginEnterSceneEventArgs.EventID, new BeginEnterSceneEventArgs());
                m_imgScene.SetNativeSize();
                // The clamper's bounds are rebuilt for the new native size before ClampBound is
                // read, and the clamper is then disabled.
                m_sceneClamper.RebuildLayout();
                m_sceneClamper.enabled = false;

                // Finishes any earlier pan or shake so the new start position is not overwritten
                // by an old tween.
                m_imgScene.transform.DOComplete();

                // The pan runs from one bound to its mirror. For example, with ClampBound.x = 300,
                // a left-to-right move starts at 300 and ends at -300, and a right-to-left move
                // starts at -300 and ends at 300.
                float startPos = m_sceneClamper.ClampBound.x;
                if (args.MoveDirection == EnterSceneEventArgs.Direction.RightToLeft)
                {
                    startPos = -startPos;
                }

                float destPos = -startPos;

                m_imgScene.transform.SetLocalPositionX(startPos);
                Tweener tw = null;
                // Only FadeInFadeOut creates a transition tween; with any other type the pan and
                // title start at once.
                switch (args.TransitionType)
                {
                    case EnterSceneEventArgs.Transition.FadeInFadeOut:
                        m_imgScene.Alpha(0);
                        tw = m_imgScene.DOFade(1, args.TransitionDuration);
                        break;
                }
                if (tw != null)
                    tw.SetEase(args.TransitionEase).OnComplete(() => { OnEnterSceneTransitionFinished(destPos, args); });
                else
                    OnEnterSceneTransitionFinished(destPos, args);
            });
        }

        /// <summary>
        /// Starts the pan after the optional fade, then shows the scene title if one is given.
        /// </summary>
        void OnEnterSceneTransitionFinished(float destPos, EnterSceneEventArgs args)
        {
            m_imgScene.transform.DOLocalMoveX(destPos, args.Duration, false).SetEase(args.Ease).SetDelay(args.Delay);
            if (!string.IsNullOrEmpty(args.SceneName))
            {
                m_imgTitleBG.enabled = true;
                m_imgTitleBG.DOComplete();
                m_imgTitleBG.color = new Color(1, 1, 1, 0);
                // Fades in over 3 s and, with two yoyo loops, back out over 3 s more, so the title
                // shows for 6 s after ShowSceneNameDelay. DOComplete and alpha 0 first reset any
                // earlier title tween.
                m_imgTitleBG.DOFade(1, 3f).SetLoops(2, LoopType.Yoyo).SetDelay(args.ShowSceneNameDelay);
                m_txtTitle.enabled = true;
                m_txtTitle.DOComplete();
                m_txtTitle.color = new Color(1, 1, 1, 0);
                m_txtTitle.text = LanguageManager.GetLanguage(args.SceneName);
                m_txtTitle.DOFade(1, 3f).SetLoops(2, LoopType.Yoyo).SetDelay(args.ShowSceneNameDelay);
            }
        }

        void OnExitScene(object sender, GameEventArgs e)
        {
            var args = e as ExitSceneEventArgs;
            // A zero or negative duration hides the scene at once instead of creating a fade
            // tween.
            if (args.TransitionDuration <= 0)
                m_imgScene.Alpha(0);
            else
                m_imgScene.DOFade(0, args.TransitionDuration).SetEase(args.TransitionEase);

            // Leaving a scene also hides the last typed dialog box and the NPC.
            m_lastDialog?.SetActive(false);
            
            OnHideNpc(null, null);
        }

        void OnShakeCamera(object sender, GameEventArgs e)
        {
            var args = e as ShakeCameraEventArgs;
            // Shakes the scene image's transform. Vibrato is cast to int because DOShakePosition
            // takes an integer vibrato.
            m_imgScene.transform.DOShakePosition(args.Duration, args.Strenth, (int) args.Vibrato, args.Randomness)
                .SetEase(Ease.Linear);
        }
        
        void OnShakeDialog(object sender, GameEventArgs e)
        {
            var args = e as ShakeDialogEventArgs;
            // Shakes only the box that last typed text, and does nothing when none has typed yet.
            m_lastDialog?.transform.DOShakePosition(args.Duration, args.Strenth, (int) args.Vibrato, args.Randomness)
                .SetEase(Ease.Linear);
        }

        void OnMoveCamera(object sender, GameEventArgs e)
        {
            var args = e as MoveCameraEventArgs;
            // Moves the scene image's transform to the given local position after the delay, using
            // the event's ease.
            m_imgScene.transform.DOLocalMove(args.Destination, args.Duration).SetDelay(args.Delay)
                .SetEase(args.Ease);
        }
        
        void OnScaleNpc(object sender, GameEventArgs e)
        {
            var args = e as ScaleNpcEventArgs;
            // Scales whatever the NPC image is showing, whether a picture or a character render.
            // OnOpen resets the scale to 1.
            m_imgNpc.transform.DOScale(args.ToScale, args.Duration).SetDelay(args.Delay)
                .SetEase(args.Ease);
        }
    }
}
