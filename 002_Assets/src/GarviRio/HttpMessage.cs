/*
 * Pieces for routing and decoding HTTP responses: an attribute tagging a handler class with its
 * URL, a generic envelope of errno, errmsg and data, event args holding the raw text, and the
 * abstract handler base. Text is parsed only when GetData is called, once per call.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;

namespace GarviRio
{
    /// <summary>
    /// 响应协议的处理者，URL 与请求协议的 URL 一致
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class MessageHandlerAttribute : Attribute
    {
        public string URL { get; set; }
    }

    /// <summary>
    /// 服务器返回的统一格式
    /// </summary>
    public class ResponseMessage<T>
    {
        public int errno;
        public string errmsg;
        public T data;
    }

    public class ResponseEventArgs : EventArgs
    {
        public string Text { get; private set; }

        public ResponseEventArgs(string text)
        {
            Text = text;
        }

        public T GetData<T>()
        {
            return JsonConvert.DeserializeObject<T>(Text);
        }
    }

    public abstract class ResponsetHandlerBase
    {
        public string URL
        {
            get { return GetType().GetCustomAttribute<MessageHandlerAttribute>().URL; }
        }

        public abstract void Handle(object sender, ResponseEventArgs response);
    }
}
