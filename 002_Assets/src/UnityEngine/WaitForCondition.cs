/*
 * A coroutine yield that keeps waiting while the given predicate returns false. Unity polls
 * keepWaiting each frame, and a null predicate ends the wait at once.
 */
using System;

namespace UnityEngine
{
    public class WaitForCondition : CustomYieldInstruction
    {
        private Func<bool> m_condition;
        public WaitForCondition(Func<bool> condition)
        {
            m_condition = condition;
        }

        public override bool keepWaiting
        {
            get
            {
                if (m_condition == null)
                    return false;
                return !m_condition();
            }
        }
    }
}
