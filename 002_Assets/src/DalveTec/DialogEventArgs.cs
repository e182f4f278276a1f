/*
 * Event types that drive the dialog flow: initialising, finishing a step or a whole dialog,
 * showing and hiding npc talk, self talk and selection lists, and reporting a chosen option. Each
 * one takes EventID from its own type's hash code, and its Id returns that value, so subscribers
 * use the static EventID. Only the selection-display event drops its payload in Clear; the others
 * keep their values.
 */
using GameFramework.Event;
using GarviRio;
namespace DalveTec
{
    namespace Events
    {
        public class FinishDialogEventArgs : GameEventArgs
        {
            public FinishDialogEventArgs()
            {

            }
            /// <summary>
            /// Type hash codes stay the same within one run, which is all that matching a
            /// subscription against a fired event needs.
            /// </summary>
            public  static int EventID { get { return typeof(FinishDialogEventArgs).GetHashCode(); } }
            public override int Id { get { return EventID; } }
            public override void Clear()
            {
                
            }
        }

        /// <summary>
        /// Marks the end of one dialog step, as distinct from FinishDialogEventArgs; it has no
        /// payload.
        /// </summary>
        public class FinishStepDialogEventArgs : GameEventArgs
        {
            public FinishStepDialogEventArgs()
            {

            }
            public static int EventID { get { return typeof(FinishStepDialogEventArgs).GetHashCode(); } }
            public override int Id { get { return EventID; } }
            public override void Clear()
            {

            }
        }
        

        /// <summary>
        /// Has no payload, so listeners cannot tell which npc's talk to hide.
        /// </summary>
        public class HideNpcTalkDialogEventArgs : GameEventArgs
        {
            public HideNpcTalkDialogEventArgs()
            {

            }
            public static int EventID { get { return typeof(HideNpcTalkDialogEventArgs).GetHashCode(); } }
            public override int Id { get { return EventID; } }
            public override void Clear()
            {

            }
        }

        public class HideSelectionDialogEventArgs : GameEventArgs
        {
            public HideSelectionDialogEventArgs()
            {

            }
            public static int EventID { get { return typeof(HideSelectionDialogEventArgs).GetHashCode(); } }
            public override int Id { get { return EventID; } }
            public override void Clear()
            {

            }
        }

        public class HideSelfTalkDialogEventArgs : GameEventArgs
        {
            public HideSelfTalkDialogEventArgs()
            {

            }
            public static int EventID { get { return typeof(HideSelfTalkDialogEventArgs).GetHashCode(); } }
            public override int Id { get { return EventID; } }
            public override void Clear()
            {

            }
        }

        public class InitDialogEventArgs : GameEventArgs
        {
            public InitDialogEventArgs()
            {

            }
            public static int EventID { get { return typeof(InitDialogEventArgs).GetHashCode(); } }
            public override int Id { get { return EventID; } }
            public override void Clear()
            {

            }
        }

        /// <summary>
        /// SelectIndex is passed on without any range check; listeners must match it against the
        /// options they showed.
        /// </summary>
        public class SelectDialogEventArgs : GameEventArgs
        {
            public SelectDialogEventArgs(int selectIndex)
            {
                SelectIndex = selectIndex;
            }
            public static int EventID { get { return typeof(SelectDialogEventArgs).GetHashCode(); } }
            public override int Id { get { return EventID; } }
            public int SelectIndex { get; private set; }
            public override void Clear()
            {

            }
        }

        

        /// <summary>
        /// Carries the npc id, the dialog key and a float wait time, all fixed at construction.
        /// </summary>
        public class ShowNpcTalkDialogEventArgs : GameEventArgs
        {
            public ShowNpcTalkDialogEventArgs(int npc, string dialogID,float time)
            {
                Npc = npc;
                DialogID = dialogID;
                WaitTime = time;
            }
            public static int EventID { get { return typeof(ShowNpcTalkDialogEventArgs).GetHashCode(); } }
            public override int Id { get { return EventID; } }
            public int Npc { get; private set; }
            public string DialogID { get; private set; }
            public float WaitTime { get; private set; }
            public override void Clear()
            {

            }
        }

        /// <summary>
        /// Stores the caller's array reference itself, so later changes to that array are visible
        /// to listeners.
        /// </summary>
        public class ShowSelectionDialogEventArgs : GameEventArgs
        {
            public ShowSelectionDialogEventArgs(string[] selections)
            {
                Selections = selections;
            }
            public static int EventID { get { return typeof(ShowSelectionDialogEventArgs).GetHashCode(); } }
            public override int Id { get { return EventID; } }
            public string[] Selections { get; private set; }
            public override void Clear()
            {
                // Clearing drops the array, so listeners must read Selections before the event is
                // cleared.
                Selections = null;
            }
        }

        public class ShowSelfTalkDialogEventArgs : GameEventArgs
        {
            /// <summary>
            /// npcid defaults to 0 when the caller leaves it out.
            /// </summary>
            public ShowSelfTalkDialogEventArgs(string dialogID,int npcid=0)
            {
                this.NpcId = npcid;
                DialogID = dialogID;
            }
            public static int EventID { get { return typeof(ShowSelfTalkDialogEventArgs).GetHashCode(); } }
            public override int Id { get { return EventID; } }
            public int NpcId { get; private set; }
            public string DialogID { get; private set; }
            public override void Clear()
            {

            }
        }
    }

}
