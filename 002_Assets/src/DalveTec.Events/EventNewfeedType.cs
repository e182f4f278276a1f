/*
 * Newsfeed event kinds: SendNewfeed is 0 and LeaveNewfeed is 1.
 */
namespace DalveTec.Events
{
    public enum EventNewfeedType
    {
        SendNewfeed,
        LeaveNewfeed,
    }
}
