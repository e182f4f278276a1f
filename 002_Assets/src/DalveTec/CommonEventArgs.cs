/*
 * Event arguments carrying a reply's errno, errmsg and payload, fired by the protocol handlers.
 * Each payload type gets its own event id, so a subscriber to CommonEventArgs<Login1Response>
 * receives only login replies.
 */
using GameFramework.Event;
using UnityEngine;

namespace DalveTec
{
    /// <summary>
    /// 通用协议返回事件参数
    /// </summary>
    public sealed class CommonEventArgs<T> : GameEventArgs
    {
        /// <summary>
        /// Each closed generic type has its own static field, so
        /// CommonEventArgs&lt;Auth1Response&gt; and CommonEventArgs&lt;CreateResponse&gt; take
        /// their ids from different Type hashes.
        /// </summary>
        public static readonly int EventId = typeof(CommonEventArgs<T>).GetHashCode();
        public override int Id => EventId;

        public CommonEventArgs(int errno, string errmsg, T data)
        {
            this.errno = errno;
            this.errmsg = errmsg;
            this.data = data;
        }

        public override void Clear()
        {
            errno = 0;
            errmsg = default;
            data = default;
        }

        public int errno { get; set; }
        public string errmsg { get; set; }
        public T data { get; set; }

        /// <summary>
        /// 是否为错误响应 
        /// </summary>
        /// <returns></returns>
        public bool HasError()
        {
            // The framework errno is checked first; the payload's err counts only when data is a
            // ResBase and its err is not null.
            if (errno != 0) return true;
            if (data is ResBase res)
            {
                if (res.err != null && res.err.errno != 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
