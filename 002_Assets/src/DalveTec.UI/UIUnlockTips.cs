/*
 * Shows an unlock prompt whose redo button opens the UIChapter1 form and closes this one, and
 * brings the UITips form back into focus each time it opens.
 */
using DG.Tweening;
using GameFramework.UI;
using UnityEngine;
using GarviRio;
using UnityEngine.UI;
using DalveTec.Common;

namespace DalveTec.UI
{
    public class UIUnlockTips : UGuiForm
    {
        [UIChild("btn_redo")]
        private Button m_btnRedo;

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);

            m_btnRedo.AddClickListener(() =>
                {
                    GarviRio.UIExt.OpenUIForm<UIChapter1>(GarviRio.GameEntry.UI);
                    Close();
                });
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            GarviRio.UIExt.RefocusUIForm<UITips>(GarviRio.GameEntry.UI);
        }
    }
}
