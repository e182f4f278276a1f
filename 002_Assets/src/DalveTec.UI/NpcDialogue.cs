/*
 * NPC speech bubble for the phone call. On init it parents the flashing next-step arrow and the
 * pointer arrow under the auto-sizing background. On show it types the line through the base class
 * and resets its position. MoveUp slides it up when choices appear, and Show puts it back at the
 * position captured at init.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DalveTec.UI.Common;
using GarviRio;
using Config;

namespace DalveTec.UI
{
    public class NpcDialogue : Dialogue
    {
        [UIChild("img_aside_basemap", typeof(SelfAdaption))]
        public SelfAdaption m_selfAdaptationBG;

        [UIChild("txt_aside1", typeof(SelfAdaptionContentSizeFitter))]
        public SelfAdaptionContentSizeFitter m_csfTxt;

        [UIChild("img_aside_basemap")]
        public Image m_imgBG;

        [UIChild("txt_aside1")]
        public Text m_txtNpcSpeak;

        [UIChild("img_arrow_white")]
        public Image m_imgNextStepArrow;

        [UIChild("img_arrow_up")]
        public Image m_imgDialogArrow;

        [UIChild("this")]
        public RectTransform m_rectTransform;

        private Vector2 m_defaultAnchoredPos;

       
        
        protected override void OnInit()
        {
            base.OnInit();

            m_imgNextStepArrow.color = Color.white;
            // Fades from opaque to transparent over 0.5 s and back, looping forever (-1).
            m_imgNextStepArrow.DOFade(0, NEXT_STEP_ARROW_FLASH_DURATION).SetLoops(-1, LoopType.Yoyo);

            // Parented under the background so both arrows follow it as it resizes to the text.
            m_imgNextStepArrow.transform.SetParent(m_selfAdaptationBG.transform);
            m_imgNextStepArrow.rectTransform.SetAnchorAndStayPosition(new Vector2(1, 0), new Vector2(1, 0));
            m_imgDialogArrow.transform.SetParent(m_selfAdaptationBG.transform);
            m_imgDialogArrow.rectTransform.SetAnchorAndStayPosition(new Vector2(0, 1), new Vector2(0, 1));

            m_csfTxt.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            m_selfAdaptationBG.Bind(m_csfTxt);
            // Captured once here, before any MoveUp, as the home position Show returns to.
            m_defaultAnchoredPos = m_rectTransform.anchoredPosition;
            m_txtNpcSpeak.alignByGeometry = false;
        }

       
        public void Show(int npc, string word)
        {
            // The base Show already starts the typing tween, so a missing role only logs and
            // leaves the text running.
            Show(word);

            var roleRecord = RoleConfig.FindConfigByid(npc);
            if (roleRecord == null)
            {
                Debug.LogError(string.Format("找不到role:{0}",npc));
                return;
            }
         
            // The arrow stays hidden until OnShowDialogFinish enables it.
            m_imgNextStepArrow.enabled = false;
            m_rectTransform.anchoredPosition = m_defaultAnchoredPos;
            m_txtNpcSpeak.text = null;
        }

        internal void MoveUp()
        {
            this.SetActive(true);

            // Lifts by half the background height: a 200-unit background moves it up 100 over 0.5
            // s.
            var height = m_imgBG.rectTransform.rect.height / 2;
            var pos = m_defaultAnchoredPos + Vector2.up * height;
            m_rectTransform.DOAnchorPos(pos, 0.5f);
        }
       
        protected override void OnShow()
        {
            ShowDialog(m_txtNpcSpeak, m_word);
        }

        protected override void OnShowDialogFinish()
        {
            base.OnShowDialogFinish();

            m_imgNextStepArrow.enabled = true;
        }

        protected override void OnTaskFinish()
        {
            base.OnTaskFinish();
        }
    }
}
