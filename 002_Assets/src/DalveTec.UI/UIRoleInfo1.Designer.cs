namespace DalveTec.UI
{
    using GarviRio;
    using UnityEngine;
    using UnityEngine.UI;
    using DalveTec;
    using DalveTec.UI;

    public partial class UIRoleInfo1 : GarviRio.UGuiForm
    {
        #region UI Controls

        [UIChild("group3", typeof(RoleFileIcon))]
        public RoleFileIcon m_roleIcon = null;

        [UIChild("group5", typeof(RoleViewInfo))]
        public RoleViewInfo m_roleViewInfo = null;

        [UIChild("group4", typeof(RoleInfoInfoList))]
        public RoleInfoInfoList m_roleInfoList = null;

        [UIChild("buttons")]
        public UnityEngine.UI.ToggleGroup m_toggleGroup = null;

        [UIChild("background")]
        public UnityEngine.UI.Toggle m_buttonBackgroud = null;

        [UIChild("personal")]
        public UnityEngine.UI.Toggle m_personalButton = null;

        [UIChild("txt_background")]
        public UnityEngine.UI.Text m_buttonBackgroudText = null;

        [UIChild("txt_personal")]
        public UnityEngine.UI.Text m_personalButtonText = null;

        [UIChild("img_lock")]
        public UnityEngine.UI.Image m_personalButtonLock = null;

        [UIChild("back")]
        public UnityEngine.UI.Button m_backButton = null;
        #endregion
    }
}
