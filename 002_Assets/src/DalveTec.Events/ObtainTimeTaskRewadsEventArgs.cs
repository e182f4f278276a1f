/*
 * Event for an obtained timed-task reward, carrying the task id and the time id, both set by the
 * constructor. Its id field is spelled EventId.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class ObtainTimeTaskRewadsEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(ObtainTimeTaskRewadsEventArgs).GetHashCode();

        public ObtainTimeTaskRewadsEventArgs(int taskId, int timeId)
        {
            TaskId = taskId;
            TimeId = timeId;
        }

        public override int Id => EventId;

        public int TaskId { get; private set; }
        public int TimeId { get; private set; }

        public override void Clear()
        {
        }
    }
}
