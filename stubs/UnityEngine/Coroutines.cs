// Stand-in for UnityEngine (Unity engine): Coroutine, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction, WWW.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Coroutine derives from YieldInstruction; this one does not, so it cannot be passed
    /// where a YieldInstruction is expected.
    /// </summary>
    public sealed class Coroutine
    {
        private static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        internal bool m_done;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private object m_wait;
        private double m_resumeTime;
        private int m_readyFrame;

        private Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_root = routine;
            m_stack.Push(routine);
        }

        // Runs the routine up to its first yield right away, as Unity does.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null.");
                return null;
            }
            GameObject go = owner.m_gameObject;
            if (owner.m_destroyed || go is null || !go.m_live || !go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{go?.name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            s_running.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_running)
            {
                if (c.m_owner == owner && ReferenceEquals(c.m_root, routine))
                {
                    c.m_done = true;
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_running)
            {
                if (ReferenceEquals(c.m_owner, owner))
                {
                    c.m_done = true;
                }
            }
        }

        internal static void Clear() => s_running.Clear();

        internal static void RunFrame()
        {
            int count = s_running.Count;
            for (int i = 0; i < count && i < s_running.Count; i++)
            {
                Coroutine c = s_running[i];
                if (!c.m_done && c.IsReady())
                {
                    c.Advance();
                }
            }
            s_running.RemoveAll(c => c.m_done);
        }

        internal static void RunEndOfFrame()
        {
            foreach (Coroutine c in s_running.ToArray())
            {
                if (!c.m_done && c.m_wait is WaitForEndOfFrame && c.OwnerAlive())
                {
                    c.Advance();
                }
            }
            s_running.RemoveAll(c => c.m_done);
        }

        private bool OwnerAlive()
        {
            if (m_owner.m_destroyed || m_owner.m_gameObject is null || !m_owner.m_gameObject.activeInHierarchy)
            {
                m_done = true;
                return false;
            }
            return true;
        }

        private bool IsReady()
        {
            if (!OwnerAlive() || Engine.FrameCount < m_readyFrame)
            {
                return false;
            }
            switch (m_wait)
            {
                case WaitForSeconds _:
                    return Time.s_time >= m_resumeTime;
                case WaitForEndOfFrame _:
                    return false;
                case Coroutine other:
                    return other.m_done;
                case CustomYieldInstruction custom:
                    try
                    {
                        return !custom.keepWaiting;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, "CustomYieldInstruction.keepWaiting");
                        m_done = true;
                        return false;
                    }
                default:
                    return true;
            }
        }

        private void Advance()
        {
            m_wait = null;
            while (m_stack.Count > 0)
            {
                IEnumerator top = m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, $"coroutine of {m_owner.GetType().Name}");
                    m_done = true;
                    return;
                }
                if (m_done)
                {
                    return;
                }
                if (!moved)
                {
                    m_stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    m_stack.Push(nested);
                    continue;
                }
                m_wait = yielded;
                m_readyFrame = Engine.FrameCount + 1;
                if (yielded is WaitForSeconds seconds)
                {
                    m_resumeTime = Time.s_time + seconds.m_seconds;
                }
                return;
            }
            m_done = true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    /// <summary>
    /// Unity's CustomYieldInstruction implements IEnumerator, with keepWaiting as its MoveNext;
    /// this one does not, so it works only when yielded from a coroutine, where IsReady polls
    /// keepWaiting.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    // Posts postData (or GETs when it is null) in the background; a coroutine yielding it waits until done.
    public sealed class WWW : CustomYieldInstruction
    {
        /// <summary>
        /// Requests give up after 60 seconds here; Unity's WWW has no timeout setting.
        /// </summary>
        private static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        private readonly string m_url;
        private volatile bool m_done;
        private string m_text = string.Empty;
        private string m_error;

        public WWW(string url, byte[] postData)
        {
            m_url = url;
            Task.Run(() => Fetch(postData));
        }

        /// <summary>
        /// Unity's WWW also has isDone, bytes and responseHeaders and is IDisposable; this stub
        /// offers only url, text and error.
        /// </summary>
        public string url => m_url;

        public string text => m_done ? m_text : string.Empty;

        public string error => m_done ? m_error : null;

        public override bool keepWaiting => !m_done;

        private async Task Fetch(byte[] postData)
        {
            try
            {
                HttpResponseMessage response;
                if (postData == null)
                {
                    response = await s_client.GetAsync(m_url).ConfigureAwait(false);
                }
                else
                {
                    var content = new ByteArrayContent(postData);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    response = await s_client.PostAsync(m_url, content).ConfigureAwait(false);
                }
                using (response)
                {
                    m_text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        m_error = $"{(int)response.StatusCode} {response.ReasonPhrase}";
                    }
                }
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
            finally
            {
                m_done = true;
            }
        }
    }
}
