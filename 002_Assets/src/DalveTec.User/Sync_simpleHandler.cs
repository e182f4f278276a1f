/*
 * Handles the User/sync_simple reply. An error is logged with the payload and framework codes and
 * the reply is dropped. Otherwise only the user data object is refreshed before the event fires,
 * so listeners read the updated user data.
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
    [MessageHandler(URL = "User/sync_simple")]
    public class Sync_simpleHandler : ResponsetHandlerBase
    {
        public Sync_simpleHandler()
        {
        }

        public override void Handle(object sender, ResponseEventArgs response)
        {
            var responseMessage = response.GetData<ResponseMessage<Sync_simpleResponse>>();
            var eventMag = GameEntry.Event;
            var commonData = new CommonEventArgs<Sync_simpleResponse>(responseMessage.errno, responseMessage.errmsg, responseMessage.data);
            if (commonData.HasError())
            {
                // The null-conditional keeps this log from throwing when the payload carries no
                // error object.
                Debug.LogWarning($"{URL}错误码:{commonData.data.err?.errno}框架错误码:{commonData.errno}");
                return;
            }

            GameEntry.Data.GetData<Data.UserData>().SyncUserData(commonData.data.UserData);


            eventMag.Fire(CommonEventArgs<Sync_simpleResponse>.EventId, commonData);
        }
    }
}
