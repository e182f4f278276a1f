/*
 * Frame-driven timers: ScheduleComponent adds Time.deltaTime to its own clock on each Update and
 * fires a Scheduler once the clock reaches its due time. The first tick comes delay + interval
 * seconds after StartNew, and later ticks every interval. A positive count removes the scheduler
 * after that many ticks, while 0 or less repeats until Stop. Only the first tick passes true to
 * the callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalveTec.Schedule
{
    /// <summary>
    /// 定时器：延迟 delay 秒后每 interval 秒触发一次，共 count 次（count 小于等于 0 为不限次数）
    /// </summary>
    public class Scheduler
    {
        public delegate void OnTickEventHandler(bool isFirst);

        internal float m_interval;
        internal int m_count;
        internal float m_nextTime;
        internal bool m_isFirst = true;
        internal OnTickEventHandler m_onTick;
    }

    public class ScheduleComponent : GameFrameworkComponent
    {
        private readonly List<Scheduler> m_schedulers = new List<Scheduler>();
        private float m_time;

        public Scheduler StartNew(float interval, Scheduler.OnTickEventHandler onTick)
        {
            return StartNew(interval, 0, 0, onTick);
        }

        public Scheduler StartNew(float interval, int count, float delay, Scheduler.OnTickEventHandler onTick)
        {
            var scheduler = new Scheduler
            {
                m_interval = interval,
                m_count = count,
                m_nextTime = m_time + delay + interval,
                m_onTick = onTick
            };
            m_schedulers.Add(scheduler);
            return scheduler;
        }

        public void Stop(Scheduler scheduler)
        {
            if (scheduler != null)
            {
                m_schedulers.Remove(scheduler);
            }
        }

        private void Update()
        {
            m_time += Time.deltaTime;
            // Loops over a copy so callbacks may start or stop schedulers; the Contains check
            // skips any scheduler stopped earlier in this frame.
            foreach (Scheduler scheduler in m_schedulers.ToArray())
            {
                if (m_time < scheduler.m_nextTime || !m_schedulers.Contains(scheduler))
                {
                    continue;
                }
                // The due time advances by one interval, so a scheduler ticks at most once per
                // frame and catches up on later frames.
                scheduler.m_nextTime += scheduler.m_interval;
                bool isFirst = scheduler.m_isFirst;
                scheduler.m_isFirst = false;
                if (scheduler.m_count > 0 && --scheduler.m_count == 0)
                {
                    m_schedulers.Remove(scheduler);
                }
                scheduler.m_onTick(isFirst);
            }
        }
    }
}
