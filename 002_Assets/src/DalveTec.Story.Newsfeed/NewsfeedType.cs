/*
 * Lists three newsfeed kinds, Txt, Image and ImageTxt, which travel in SendNewsfeedEventArgs.
 */
namespace DalveTec.Story.Newsfeed
{
    public enum NewsfeedType
    {
        Txt,
        Image,
        ImageTxt,
    }
}
