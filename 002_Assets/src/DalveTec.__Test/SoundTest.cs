/*
 * Keyboard test for music playback through GameEntry.Audio. Q and W each play a looping track by
 * number, with different third arguments. E asks the audio component to resume the main music.
 */
using GameFramework;
using GameFramework.Sound;
using GarviRio;
using UnityEngine;

namespace DalveTec.__Test
{
    public class SoundTest : MonoBehaviour
    {
        private int bgmID;

        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.Q))
            {
                GameEntry.Audio.PlayMusic(1, new PlaySoundParams {Loop = true}, true);
            }

            // Same call as Q, but with track 2 and false as the last argument, for comparison with
            // Q.
            if (Input.GetKeyDown(KeyCode.W))
            {
                GameEntry.Audio.PlayMusic(2, new PlaySoundParams {Loop = true}, false);
            }

            if (Input.GetKeyDown(KeyCode.E))
            {
                GameEntry.Audio.ResumeMainMusic();
            }
        }
    }
}
