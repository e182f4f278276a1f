/*
 * Player's own speech bubble, mirroring the NPC bubble. On init it attaches the name tag, pointer
 * and flashing next-step arrow to the auto-sizing background, then types each line through the
 * base ShowDialog.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DalveTec.Data;
using DalveTec.UI.Common;

namespace DalveTec.UI
{
    public class SelfDialogue : Dialogue
    {

        [UIChild("img_aside_basemap", typeof(SelfAdaption))]
        public SelfAdaption m_selfAdaptionBG;

        [UIChild("txt_aside1", typeof(SelfAdaptionContentSizeFitter))]
        public SelfAdaptionContentSizeFitter m_csfTxt;

        [UIChild("txt_aside1")]
        public Text m_txtDialog;

        [UIChild("img_arrow_white")]
        public Image m_imgNextStepArrow;

        [UIChild("txt_name", false)]
        public Text m_txtName;

        [UIChild("img_myname", false)]
        public Image m_imgNameBG;

        [UIChild("img_arrow_down")]
        public Image m_imgDialogArraw;

        protected override void OnInit()
        {
            base.OnInit();

            m_imgNextStepArrow.color = Color.white;
            // Endless 0.5 s yoyo fade of the next-step arrow.
            m_imgNextStepArrow.DOFade(0, NEXT_STEP_ARROW_FLASH_DURATION).SetLoops(-1, LoopType.Yoyo);

            m_imgDialogArraw.transform.SetParent(m_selfAdaptionBG.transform);
            // The pointer arrow is pinned to the bottom-left, the name tag and its background to
            // the top-right, and the next-step arrow to the bottom-right of the background.
            m_imgDialogArraw.rectTransform.SetAnchorAndStayPosition(new Vector2(0, 0), new Vector2(0, 0));

            m_imgNameBG.transform.SetParent(m_selfAdaptionBG.transform);
            m_imgNameBG.rectTransform.SetAnchorAndStayPosition(new Vector2(1, 1), new Vector2(1, 1));

            m_txtName.transform.SetParent(m_selfAdaptionBG.transform);
            m_txtName.rectTransform.SetAnchorAndStayPosition(new Vector2(1, 1), new Vector2(1, 1));

            m_imgNextStepArrow.transform.SetParent(m_selfAdaptionBG.transform);
            m_imgNextStepArrow.rectTransform.SetAnchorAndStayPosition(new Vector2(1, 0), new Vector2(1, 0));

            // Preferred-size vertical fit lets the text grow with its content, and binding it
            // makes the background follow that size.
            m_csfTxt.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            m_selfAdaptionBG.Bind(m_csfTxt);
            m_txtDialog.alignByGeometry = false;
        }

        protected override void OnShow()
        {
           
            ShowDialog(m_txtDialog, m_word);
        }

        protected override void OnShowDialogFinish()
        {
            base.OnShowDialogFinish();

            // Shown once typing finishes, signalling that a click now advances.
            m_imgNextStepArrow.enabled = true;
        }
    }
}
