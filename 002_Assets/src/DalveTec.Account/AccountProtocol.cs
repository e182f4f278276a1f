/*
 * Turns replies from the account endpoints into game events and drives the sign-in chain. Every
 * handler reads the reply as a ResponseMessage of its own payload type and fires a CommonEventArgs
 * of that type, so listeners subscribe per payload type rather than per URL. When the auth1
 * reply's errno is 0, its handler builds a device description and sends a Login1Request on the
 * same channel that delivered the reply, carrying the account and token it just received. The
 * login1 handler then keeps the returned jwt on that channel and records the user id and guid in
 * UserData.
 */
using GameFramework.Event;
using GameFramework.Net;
using System.Text;
using GarviRio;
using UnityEngine;
using DalveTec.Card;
using DalveTec.Data;
using DalveTec.UI.MenuCommon;

namespace DalveTec.Account
{
    /// <summary>
    /// /account/auth1 用户token校验接口
    /// </summary>
    [MessageHandler(URL = "account/auth1")]
    public class Auth1Handler : ResponsetHandlerBase
    {
        /// <summary>
        /// Fires the auth result event before anything else, so listeners see failures as well as
        /// successes; the follow-up login is sent only afterwards.
        /// </summary>
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var rsp = response.GetData<ResponseMessage<Auth1Response>>();
            GameEntry.Event.Fire(this, CommonEventArgs<Auth1Response>.EventId,
                new CommonEventArgs<Auth1Response>(rsp.errno, rsp.errmsg, rsp.data));
            
            // Only the outer errno is checked here, not the err object inside the payload, so a
            // reply with errno 0 always goes on to login.
            if (rsp.errno == 0)
            {
                StringBuilder stringBuilder = null;
                int systemType = 3;
                string networkName = null;
                // Only carrier data and local network get a label; any other reachability leaves
                // networkName null, which interpolates as an empty value and gives "network:|".
                switch (Application.internetReachability)
                {
                    case NetworkReachability.ReachableViaCarrierDataNetwork:
                        networkName = "4G";
                        break;
                    case NetworkReachability.ReachableViaLocalAreaNetwork:
                        networkName = "wifi";
                        break;
                    default:
                        break;
                }

                // Every field ends with "|", e.g.
                // "device:Model|debug:false|os:3|width:1920|height:1080|memory:4096|network:wifi|deviceId:abc|";
                // the debug and os values are fixed.
                stringBuilder = new StringBuilder();
                stringBuilder.Append($"device:{SystemInfo.deviceModel}|");
                stringBuilder.Append($"debug:false" + "|");
                stringBuilder.Append($"os:{systemType}|");
                stringBuilder.Append($"width:{Screen.currentResolution.width}|");
                stringBuilder.Append($"height:{Screen.currentResolution.height}|");
                stringBuilder.Append($"memory:{SystemInfo.systemMemorySize}|");
                stringBuilder.Append($"network:{networkName}|");
                stringBuilder.Append($"deviceId:{AppsFlyerInit.Get_Device_ID()}|");
                Debug.Log(("device info:" + stringBuilder).RichColor("yellow"));


                Login1Request request = new Login1Request()
                {
                    guid = rsp.data.account,
                    token = rsp.data.token,
                    deviceInfo = stringBuilder == null ? null : stringBuilder.ToString()
                };

                // A sender of any type other than IHttpChannel throws InvalidCastException here,
                // after the event has already fired.
                var c = ((IHttpChannel) sender);
                c.Send(request);
            }
        }
    }
    
    
    /// <summary>
    /// /account/create
    /// </summary>
    [MessageHandler(URL = "account/create")]
    public class CreateHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var rsp = response.GetData<ResponseMessage<CreateResponse>>();

            // Uses the sender as the event source, whereas Auth1Handler passes itself.
            GameEntry.Event.Fire(sender,
                 CommonEventArgs<CreateResponse>.EventId,
                 new CommonEventArgs<CreateResponse>(rsp.errno, rsp.errmsg,
                     rsp.data));
        }
    }

    
    /// <summary>
    /// /account/install
    /// </summary>
    [MessageHandler(URL = "account/install")]
    public class InstallHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var rsp = response.GetData<ResponseMessage<InstallResponse>>();

            GameEntry.Event.Fire(sender,
                CommonEventArgs<InstallResponse>.EventId,
                new CommonEventArgs<InstallResponse>(rsp.errno, rsp.errmsg,
                    rsp.data));
        }
    }
        
    /// <summary>
    /// /account/login1
    /// </summary>
    [MessageHandler(URL = "account/login1")]
    public class Login1Handler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var rsp = response.GetData<ResponseMessage<Login1Response>>();

            GameEntry.Event.Fire(sender,
                CommonEventArgs<Login1Response>.EventId,
                new CommonEventArgs<Login1Response>(rsp.errno, rsp.errmsg,
                    rsp.data));
            
            if (rsp.errno == 0)
            {
                var c = ((IHttpChannel) sender);
                // The jwt is stored only when errno is 0.
                c.jwt = rsp.data.jwt;
            }
            var ed = GameEntry.Data.GetData<UserData>();
            // HasError also checks the payload's own err, so a reply can set the jwt above yet
            // still skip the UserData update here.
            var error = new CommonEventArgs<Login1Response>(rsp.errno, rsp.errmsg, rsp.data).HasError();
            if (!error)
            {
                // The guid comes from the request echoed back in the response.
                ed.SetUserID(rsp.data.userId, rsp.data.request.guid);
            }
        }
    }
}
