/*
 * Implements the framework's HTTP channel helper: an outgoing packet gets a URL from its type's
 * RequestMsgAttribute, falling back to the bare type name, plus a JSON body, while incoming text
 * is routed by URL to a handler object. Handlers are discovered by reflection over this assembly
 * on the first response and kept in a static map shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GameFramework.Net;
using Newtonsoft.Json;
using UnityEngine;
using DalveTec.Network;

namespace GarviRio
{
    /// <summary>
    /// 请求按 [RequestMsg] 取 URL，用 JSON 序列化；响应交给 [MessageHandler] 同 URL 的处理者
    /// </summary>
    public class HttpChannelHelper : IHttpChannelHelper
    {
        private static Dictionary<string, ResponsetHandlerBase> s_handlers;

        public string GetUrl(object packet)
        {
            RequestMsgAttribute attr = packet.GetType().GetCustomAttribute<RequestMsgAttribute>();
            return attr != null ? attr.URL : packet.GetType().Name;
        }

        public string Serialize(object packet)
        {
            return JsonConvert.SerializeObject(packet);
        }

        public void HandleResponse(IHttpChannel channel, string url, string responseText)
        {
            if (s_handlers == null)
            {
                s_handlers = new Dictionary<string, ResponsetHandlerBase>();
                foreach (Type type in typeof(HttpChannelHelper).Assembly.GetTypes())
                {
                    MessageHandlerAttribute attr = type.GetCustomAttribute<MessageHandlerAttribute>();
                    if (attr != null && type.IsSubclassOf(typeof(ResponsetHandlerBase)))
                    {
                        // Needs a parameterless constructor; if two handlers share a URL, the one
                        // later in GetTypes order wins.
                        s_handlers[attr.URL] = (ResponsetHandlerBase)Activator.CreateInstance(type);
                    }
                }
            }

            ResponsetHandlerBase handler;
            if (!s_handlers.TryGetValue(url, out handler))
            {
                Debug.LogWarning($"没有处理 {url} 的 MessageHandler");
                return;
            }
            handler.Handle(channel, new ResponseEventArgs(responseText));
        }
    }
}
