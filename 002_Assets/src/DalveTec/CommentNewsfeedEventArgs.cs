/*
 * Carries a newsfeed comment: the dialog id, comment type, npc id and language key. All four are
 * set once in the constructor and cannot be changed afterward. Clear resets none of them, and the
 * id comes from the type's hash code.
 */
using GameFramework.Event;
using GarviRio;
using DalveTec.Story.Newsfeed;

namespace DalveTec
{
    namespace Events
    {
        public class CommentNewsfeedEventArgs : GameEventArgs
        {
            public CommentNewsfeedEventArgs(int dialogId, CommentsType commentsType, int npcId, string languageId)
            {
                DialogId = dialogId;
                CommentsType = commentsType;
                NpcId = npcId;
                LanguageId = languageId;
            }

            public CommentsType CommentsType { get; private set; }
            public int NpcId { get; private set; }
            public string LanguageId { get; private set; }
            public int DialogId { get; private set; }

            public static int EventID => typeof(CommentNewsfeedEventArgs).GetHashCode();

            public override int Id => EventID;

            public override void Clear()
            {

            }
        }
    }
}
