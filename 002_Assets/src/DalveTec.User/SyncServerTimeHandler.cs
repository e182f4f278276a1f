/*
 * Handles the User/syncServerTime reply by firing its common event and then passing the reply's
 * time stamp to user data. Unlike the sync handler it has no error check. Listeners to the event
 * run before user data holds the new server time.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.Net;
using GarviRio;
using GameFramework.Resource;
using UnityEngine;
using Config;

namespace DalveTec.User
{
    [MessageHandler(URL = "User/syncServerTime")]
    public class SyncServerTimeHandler : ResponsetHandlerBase
    {
        public SyncServerTimeHandler()
        {
        }

        public override void Handle(object sender, ResponseEventArgs response)
        {
            var responseMessage = response.GetData<ResponseMessage<SyncServerTimeResponse>>();
            var eventMag = GameEntry.Event;
            var commonData = new CommonEventArgs<SyncServerTimeResponse>(responseMessage.errno, responseMessage.errmsg, responseMessage.data);
            eventMag.Fire(CommonEventArgs<SyncServerTimeResponse>.EventId, commonData);
            GameEntry.Data.GetData<Data.UserData>().SyncServerTime(responseMessage.data.timeStamp);
        }
    }
}
