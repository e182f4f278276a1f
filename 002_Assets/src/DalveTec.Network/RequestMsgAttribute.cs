/*
 * Class-level attribute giving a request message type its URL string.
 */
using System;

namespace DalveTec.Network
{
    /// <summary>
    /// 请求协议的 URL
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RequestMsgAttribute : Attribute
    {
        public string URL { get; set; }
    }
}
