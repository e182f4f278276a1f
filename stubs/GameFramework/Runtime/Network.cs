// Stand-in for UnityGameFramework.Runtime (the Game Framework fork): HTTP networking and its web request events.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using GameFramework.Event;
using GameFramework.Net;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public sealed class NetworkComponent : GameFrameworkComponent
    {
        private static readonly HttpClient s_HttpClient = new HttpClient();
        private readonly Dictionary<string, HttpChannel> m_Channels = new Dictionary<string, HttpChannel>(StringComparer.Ordinal);
        private HttpChannel m_DefaultChannel;

        public IHttpChannel CreateHttpChannel(string name, IHttpChannelHelper helper, bool isDefault)
        {
            if (name == null || helper == null || m_Channels.ContainsKey(name))
            {
                Debug.LogError("Can not create HTTP channel '" + name + "'.");
                return null;
            }

            HttpChannel channel = new HttpChannel(this, helper);
            m_Channels.Add(name, channel);
            if (isDefault)
            {
                m_DefaultChannel = channel;
            }

            return channel;
        }

        public bool HasHttpChannel(string name)
        {
            return name != null && m_Channels.ContainsKey(name);
        }

        public bool DestroyHttpChannel(string name)
        {
            HttpChannel channel;
            if (name == null || !m_Channels.TryGetValue(name, out channel))
            {
                return false;
            }

            m_Channels.Remove(name);
            if (m_DefaultChannel == channel)
            {
                m_DefaultChannel = null;
            }

            return true;
        }

        public void Send<T>(T packet)
        {
            if (m_DefaultChannel == null)
            {
                Debug.LogError("No default HTTP channel to send " + (packet == null ? "null" : packet.GetType().Name) + ".");
                return;
            }

            m_DefaultChannel.Send(packet);
        }

        private void Update()
        {
            foreach (HttpChannel channel in new List<HttpChannel>(m_Channels.Values))
            {
                if (m_Channels.ContainsValue(channel))
                {
                    channel.Update();
                }
            }
        }

        private void FireEvent(GameEventArgs e)
        {
            EventComponent eventComponent = GetComponent<EventComponent>();
            if (eventComponent != null)
            {
                eventComponent.Fire(this, e);
            }
        }

        private static async Task<Reply> Post(string uri, string body, string jwt)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, uri))
                {
                    request.Content = new StringContent(body ?? string.Empty, Encoding.UTF8, "application/json");
                    if (!string.IsNullOrEmpty(jwt))
                    {
                        request.Headers.TryAddWithoutValidation("Authorization", jwt);
                    }

                    using (HttpResponseMessage response = await s_HttpClient.SendAsync(request).ConfigureAwait(false))
                    {
                        string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode)
                        {
                            return new Reply(null, "HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase);
                        }

                        return new Reply(text, null);
                    }
                }
            }
            catch (Exception exception)
            {
                return new Reply(null, exception.Message);
            }
        }

        private struct Reply
        {
            public Reply(string text, string error)
            {
                Text = text;
                Error = error;
            }

            public string Text { get; }

            public string Error { get; }
        }

        private sealed class HttpChannel : IHttpChannel
        {
            private readonly NetworkComponent m_Owner;
            private readonly IHttpChannelHelper m_Helper;
            private readonly Queue<object> m_Packets = new Queue<object>();
            private Task<Reply> m_Request;
            private string m_RequestUrl;
            private string m_RequestUri;

            public HttpChannel(NetworkComponent owner, IHttpChannelHelper helper)
            {
                m_Owner = owner;
                m_Helper = helper;
            }

            public string BaseUrl { get; set; }

            public string jwt { get; set; }

            public void Send<T>(T packet)
            {
                m_Packets.Enqueue(packet);
            }

            public void Update()
            {
                if (m_Request != null)
                {
                    if (!m_Request.IsCompleted)
                    {
                        return;
                    }

                    Reply reply = m_Request.Result;
                    m_Request = null;
                    if (reply.Error != null)
                    {
                        Debug.LogWarning("HTTP request '" + m_RequestUri + "' failed: " + reply.Error);
                        m_Owner.FireEvent(new WebRequestFailureEventArgs(m_RequestUri, reply.Error));
                    }
                    else
                    {
                        m_Owner.FireEvent(new WebRequestSuccessEventArgs(m_RequestUri));
                        try
                        {
                            m_Helper.HandleResponse(this, m_RequestUrl, reply.Text);
                        }
                        catch (Exception exception)
                        {
                            Debug.LogError("Handling the response of '" + m_RequestUri + "' failed: " + exception);
                        }
                    }
                }

                if (m_Request != null || m_Packets.Count == 0)
                {
                    return;
                }

                object packet = m_Packets.Dequeue();
                string body;
                try
                {
                    m_RequestUrl = m_Helper.GetUrl(packet);
                    body = m_Helper.Serialize(packet);
                }
                catch (Exception exception)
                {
                    Debug.LogError("Can not prepare the request for " + (packet == null ? "null" : packet.GetType().Name) + ": " + exception);
                    return;
                }

                m_RequestUri = Join(BaseUrl, m_RequestUrl);
                m_Owner.FireEvent(new WebRequestStartEventArgs(m_RequestUri));
                string uri = m_RequestUri;
                string token = jwt;
                m_Request = Task.Run(() => Post(uri, body, token));
            }

            private static string Join(string baseUrl, string url)
            {
                if (string.IsNullOrEmpty(baseUrl))
                {
                    return url ?? string.Empty;
                }

                return baseUrl.TrimEnd('/') + "/" + (url ?? string.Empty).TrimStart('/');
            }
        }
    }

    /// <summary>
    /// Here these args are raised by the NetworkComponent's HTTP channels and built with new. In
    /// the library, the web request component fires them, takes them from the reference pool
    /// through a static Create, and they also carry a serial id and user data.
    /// </summary>
    public sealed class WebRequestStartEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(WebRequestStartEventArgs).GetHashCode();

        internal WebRequestStartEventArgs(string webRequestUri)
        {
            WebRequestUri = webRequestUri;
        }

        public override int Id
        {
            get { return EventId; }
        }

        public string WebRequestUri { get; private set; }

        public override void Clear()
        {
            WebRequestUri = null;
        }
    }

    /// <summary>
    /// This stub carries only the URI, and the response body goes to the channel helper's
    /// HandleResponse instead. The library's success args also hold a serial id, user data and the
    /// response bytes through GetWebResponseBytes.
    /// </summary>
    public sealed class WebRequestSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(WebRequestSuccessEventArgs).GetHashCode();

        internal WebRequestSuccessEventArgs(string webRequestUri)
        {
            WebRequestUri = webRequestUri;
        }

        public override int Id
        {
            get { return EventId; }
        }

        public string WebRequestUri { get; private set; }

        public override void Clear()
        {
            WebRequestUri = null;
        }
    }

    /// <summary>
    /// The library's failure args also carry a serial id and user data besides the URI and message.
    /// </summary>
    public sealed class WebRequestFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(WebRequestFailureEventArgs).GetHashCode();

        internal WebRequestFailureEventArgs(string webRequestUri, string errorMessage)
        {
            WebRequestUri = webRequestUri;
            ErrorMessage = errorMessage;
        }

        public override int Id
        {
            get { return EventId; }
        }

        public string WebRequestUri { get; private set; }

        public string ErrorMessage { get; private set; }

        public override void Clear()
        {
            WebRequestUri = null;
            ErrorMessage = null;
        }
    }
}
