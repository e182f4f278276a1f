/*
 * Loading progress event with a total count and a current count, both set by the constructor
 * without checks. A receiver that computes a ratio must handle an AllCount of 0.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class LoadingUIEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(LoadingUIEventArgs).GetHashCode();

        public LoadingUIEventArgs(int allCount, int curCount)
        {
            AllCount = allCount;
            CurCount = curCount;
        }

        public override int Id => EventID;

        public int AllCount { get; private set; }
        public int CurCount { get; private set; }

        public override void Clear()
        {
        }
    }
}
