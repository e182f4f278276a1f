/*
 * Button hook that plays its serialized sound effect id once, non-looping, through
 * GameEntry.Audio.
 */
using UnityEngine;
using GarviRio;

namespace DalveTec.Audio
{
    /// <summary>
    /// 按钮点击音效
    /// </summary>
    public class UISfx : MonoBehaviour
    {
        [SerializeField]
        private int m_sfxId;

        public void PlaySfx()
        {
            GameEntry.Audio.PlaySfx(m_sfxId);
        }
    }
}
