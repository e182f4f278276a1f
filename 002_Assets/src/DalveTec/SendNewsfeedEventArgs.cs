/*
 * Carries one newsfeed post to its listeners: the dialog id, the post type, whether options
 * follow, the npc, an image id and a language key. Every value is set in the constructor and
 * read-only afterward. Clear resets nothing, and the event id comes from the type's hash code.
 */
using GameFramework.Event;
using GarviRio;
using DalveTec.Story.Newsfeed;

namespace DalveTec
{
    namespace Events
    {
        public class SendNewsfeedEventArgs : GameEventArgs
        {
            public SendNewsfeedEventArgs(int dialogId, NewsfeedType newsfeedType, bool isSelect, int npcId, int imgId, string languageId)
            {
                DialogId = dialogId;
                NewsfeedType = newsfeedType;
                // The constructor's isSelect argument is exposed as IsExistSelect.
                IsExistSelect = isSelect;
                NpcId = npcId;
                ImgId = imgId;
                LanguageId = languageId;
            }

            public int DialogId { get; private set; }
            public NewsfeedType NewsfeedType { get; private set; }
            public bool IsExistSelect { get; private set; }
            public int NpcId { get; private set; }
            public int ImgId { get; private set; }
            public string LanguageId { get; private set; }

            public static int EventID => typeof(SendNewsfeedEventArgs).GetHashCode();

            public override int Id => EventID;

            public override void Clear()
            {

            }
        }
    }
}
