/*
 * Declares two comment kinds for the newsfeed story code: Leave and ReplyComments.
 */
namespace DalveTec.Story.Newsfeed
{
    public enum CommentsType
    {
        Leave,
        ReplyComments,
    }
}
