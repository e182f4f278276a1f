/*
 * Plays music and sound effects by MusicConfig id through the SoundComponent on the same
 * GameObject, fetched on first use. Music goes to the Music group with a single tracked serial id,
 * and each PlayMusic call that finds a config stops the previous track first. A call with
 * isMainMusic remembers its id and params so ResumeMainMusic can replay them later. Effects go to
 * the Sfx group; PlaySfx returns the serial id that StopSfx needs, or 0 when the id has no config.
 */
using Config;
using GameFramework.Sound;
using UnityGameFramework.Runtime;

namespace DalveTec.Audio
{
    /// <summary>
    /// 按 MusicConfig 的 id 播放音乐和音效
    /// </summary>
    public class AudioComponent : GameFrameworkComponent
    {
        private const string MusicGroup = "Music";
        private const string SfxGroup = "Sfx";

        private SoundComponent m_sound;
        private int? m_musicSerialId;
        private int m_mainMusicId;
        private PlaySoundParams m_mainMusicParams;

        private SoundComponent Sound => m_sound ?? (m_sound = GetComponent<SoundComponent>());

        public void PlayMusic(int musicId, PlaySoundParams playSoundParams, bool isMainMusic = false)
        {
            // Stored before the config lookup, so even an unknown id becomes the main music that
            // ResumeMainMusic retries.
            if (isMainMusic)
            {
                m_mainMusicId = musicId;
                m_mainMusicParams = playSoundParams;
            }
            MusicConfig.Record cfg = MusicConfig.FindConfigByid(musicId);
            if (cfg == null)
            {
                return;
            }
            if (m_musicSerialId.HasValue)
            {
                Sound.StopSound(m_musicSerialId.Value);
            }
            m_musicSerialId = Sound.PlaySound(cfg.resource, MusicGroup, 0, playSoundParams);
        }

        public void ResumeMainMusic()
        {
            if (m_mainMusicParams != null)
            {
                PlayMusic(m_mainMusicId, m_mainMusicParams);
            }
        }

        public int PlaySfx(int sfxId, bool loop = false)
        {
            MusicConfig.Record cfg = MusicConfig.FindConfigByid(sfxId);
            if (cfg == null)
            {
                return 0;
            }
            return Sound.PlaySound(cfg.resource, SfxGroup, 0, new PlaySoundParams { Loop = loop });
        }

        public void StopSfx(int serialId)
        {
            Sound.StopSound(serialId);
        }
    }
}
