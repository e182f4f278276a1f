/*
 * Event carrying the GuideConfigInfo of the guide being triggered. The constructor stores the
 * reference without a null check, and Clear does not reset it.
 */
using GameFramework.Event;
using DalveTec.Guide;

namespace DalveTec.Events
{
    public class GuideTriggerEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(GuideTriggerEventArgs).GetHashCode();

        public GuideTriggerEventArgs(GuideConfigInfo guideInfo)
        {
            CurGuideConfigInfo = guideInfo;
        }

        public override int Id => EventID;

        public GuideConfigInfo CurGuideConfigInfo { get; private set; }

        public override void Clear()
        {
        }
    }
}
