/*
 * Handles the User/syncCustom reply by wrapping its errno, message and data in a common event and
 * firing it. There is no error check, so subscribers must inspect errno themselves.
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
    [MessageHandler(URL = "User/syncCustom")]
    public class SyncCustomHandler : ResponsetHandlerBase
    {
        public SyncCustomHandler()
        {
        }

        public override void Handle(object sender, ResponseEventArgs response)
        {
            var responseMessage = response.GetData<ResponseMessage<SyncCustomResponse>>();
            var eventMag = GameEntry.Event;
            var commonData = new CommonEventArgs<SyncCustomResponse>(responseMessage.errno, responseMessage.errmsg, responseMessage.data);
            eventMag.Fire(CommonEventArgs<SyncCustomResponse>.EventId, commonData);
        }
    }
}
