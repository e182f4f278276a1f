/*
 * Handles the User/sync reply. On error it logs both error codes and stops. Otherwise it loads
 * custom data and each data object from the payload, then fires the sync event that lets the start
 * procedure advance to preload. Last, it requests social, daily task and vitality state.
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
    [MessageHandler(URL = "User/sync")]
    public class SyncHandler : ResponsetHandlerBase
    {
        public SyncHandler()
        {
        }

        public override void Handle(object sender, ResponseEventArgs response)
        {
            var responseMessage = response.GetData<ResponseMessage<SyncResponse>>();
            var eventMag = GameEntry.Event;
            var commonData = new CommonEventArgs<SyncResponse>(responseMessage.errno, responseMessage.errmsg, responseMessage.data);
            if (commonData.HasError())
            {
                Debug.LogWarning($"{URL}错误码:{commonData.data.err?.errno}框架错误码:{commonData.errno}");
                return;
            }
            GameEntry.CustomData.SyncData(commonData.data.customData);

            GameEntry.Data.GetData<Data.UserData>().SyncUserData(commonData.data.UserData);
            GameEntry.Data.GetData<Data.RoleData>().InitData(commonData.data.roleData);
            // The same UserData payload feeds both the user and guide objects, so guide progress
            // comes from that one field.
            GameEntry.Data.GetData<Data.GuideData>().SyncUserData(commonData.data.UserData);
            GameEntry.Data.GetData<Data.LevelData>().SyncLevelData(commonData.data.levelData);
            GameEntry.Data.GetData<Data.ItemData>().SyncItemData(commonData.data.itemData);
            GameEntry.Data.GetData<Data.CardData>().SyncCardData(commonData.data.cardData);
            GameEntry.Data.GetData<Data.DungeonData>().SyncDungeonData(commonData.data.dungeonData);
            
            // Fired only after every data object above is filled, so listeners see synced data.
            eventMag.Fire(CommonEventArgs<SyncResponse>.EventId, commonData);
            
            // Sent after the event, so these follow-up requests go out once the procedure switch
            // has been triggered.
            GameEntry.Net.Send(new Social.SyncRequest() {socialType= SocialType.All});
            GameEntry.Net.Send(new Task.QueryDailyTaskStatusRequest());
            GameEntry.Net.Send(new Task.QueryReceiveVitRequest());
        }
    }
}
