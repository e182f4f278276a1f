/*
 * Carries a reward item id and count; both have public setters, so a listener can change them. Its
 * static id property is named EventId and comes from the type's hash code.
 */
using GameFramework.Event;
using GarviRio;
using UnityEngine;

namespace DalveTec
{
    namespace Events
    {
	    public class OnStarRewardEventArgs : GameEventArgs
	    {
		    public OnStarRewardEventArgs(int id, int count)
		    {
			    ItemId = id;
			    ItemCount = count;
		    }

		    public int ItemId { get; set; }

		    public int ItemCount { get; set; }

		    public static int EventId
		    {
			    get { return typeof(OnStarRewardEventArgs).GetHashCode(); }
		    }

		    public override int Id
		    {
			    get { return EventId; }
		    }

		    public override void Clear()
		    {
		    }
	    }
    }
}
