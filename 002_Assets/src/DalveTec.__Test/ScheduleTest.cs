/*
 * Test behaviour: each frame the Q key goes down, it logs the game time and starts a job through
 * GameEntry.Schedule.
 */
using DalveTec.Schedule;

using GameFramework;
using GarviRio;
using UnityEngine;

namespace DalveTec.__Test
{
    public class ScheduleTest : MonoBehaviour
    {
        private static Scheduler.OnTickEventHandler gs;

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Q))
            {
                Debug.Log("start:" + Time.time);
                // The callback ignores its isFirst flag; compare each logged tick time with the
                // start time.
                GameEntry.Schedule.StartNew(2, 5, 1, isFirst =>
                {
                    Debug.Log("tick:" + Time.time);
                });
            }
        }
    }
}
