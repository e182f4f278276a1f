/*
 * Event carrying the GuideConfig record of the next guide step to register. The record is stored
 * as passed, with no null check.
 */
using GameFramework.Event;
using Config;

namespace DalveTec.Events
{
    public class RegisterGuideStepEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(RegisterGuideStepEventArgs).GetHashCode();

        public RegisterGuideStepEventArgs(GuideConfig.Record nextGuide)
        {
            NextGuide = nextGuide;
        }

        public override int Id => EventID;

        public GuideConfig.Record NextGuide { get; private set; }

        public override void Clear()
        {
        }
    }
}
