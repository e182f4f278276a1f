using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using DalveTec.UI;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts the stand-in server on a free port and the real GameEntry through the player's launch scene.
    /// Keeps what the game logs (Console.Out and Console.Error) while it runs and passes it on at Dispose.
    /// </summary>
    public sealed class Game : IDisposable
    {
        public const float FrameTime = 1f / 30;
        public GameServer.Server Server { get; }

        private readonly TextWriter m_oldOut = Console.Out;
        private readonly TextWriter m_oldError = Console.Error;
        private readonly StringWriter m_out = new StringWriter();
        private readonly StringWriter m_error = new StringWriter();

        public Game()
        {
            // Synchronized keeps writes from several threads from interleaving in the captured
            // text.
            Console.SetOut(TextWriter.Synchronized(m_out));
            Console.SetError(TextWriter.Synchronized(m_error));
            try
            {
                // GameEntry and the console are process-wide, which is why tests run one at a time
                // (the assembly attribute above). Each Game starts from a reset host.
                Host.Reset();
                // Binding port 0 lets the OS pick a free port. The probe is stopped so the server
                // can bind that port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Server = new GameServer.Server(port, Path.Combine(AppContext.BaseDirectory, "answers"));
                Server.Start();
                UnityPlayer.Launcher.Launch(Server.Url, UnityPlayer.Launcher.FindDataRoot());
            }
            catch
            {
                // A constructor that throws gets no Dispose, so the console is given back here.
                RestoreLog();
                throw;
            }
        }

        /// <summary>No ERROR line in what the game has logged as errors so far.</summary>
        public void AssertNoErrors()
        {
            // Checks the whole error log since this Game started, for "ERROR" anywhere in a line.
            Assert.DoesNotContain("ERROR", m_error.ToString());
        }

        /// <summary>How many requests to the url the game has started so far, by the lines it logs for them.</summary>
        public int Requests(string url)
        {
            // Counts logged lines that hold the marker and end in "/" + url, for example
            // "/User/sync". TrimEnd drops a trailing "\r".
            return m_out.ToString().Split('\n').Count(line => line.Contains("网络请求开始") && line.TrimEnd().EndsWith("/" + url));
        }

        /// <summary>Steps frames until the condition holds, for at most the given real seconds.</summary>
        public void StepUntil(Func<bool> condition, string what, double seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                // The time limit is in real seconds, while each step advances game time by
                // FrameTime. A condition that already holds takes no step.
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what);
                Host.Step(FrameTime);
                // Yields briefly so the server's threads can answer between frames.
                Thread.Sleep(1);
            }
        }

        public void Wait(float gameSeconds)
        {
            // Steps frames without real waiting. Wait(3) is about 90 frames.
            for (float t = 0; t < gameSeconds; t += FrameTime)
            {
                Host.Step(FrameTime);
            }
        }

        /// <summary>Signs in from the Start screen as a player the server already knows, up to the hub.</summary>
        public void EnterHub()
        {
            StepUntil(() => GameEntry.Procedure.CurrentProcedure is DalveTec.Procedures.ProcedureStart && Form<DalveTec.UI.UIStart>() != null
                && Form<DalveTec.UI.UIStart>().m_txtServerCode.text != "", "the Start screen");
            // The account must exist before the start screen is touched to sign in.
            CreateAccount();
            Touch("click", "UIStart/img_basemap");
            StepUntil(() => GameEntry.Procedure.CurrentProcedure is DalveTec.Procedures.ProcedureMain && Form<DalveTec.UI.UIHome>() != null, "the hub", 60);
        }

        /// <summary>Has the server know the SDK's player, as if they had played before.</summary>
        public void CreateAccount()
        {
            using (var http = new HttpClient())
            {
                string body = "{\"guid\":\"" + SZSDKInit.SDK_LOGIN_DATA.guid + "\"}";
                http.PostAsync(Server.Url + "account/create", new StringContent(body)).Result.EnsureSuccessStatusCode();
            }
        }

        public string Touch(string action, string path, string input = "")
        {
            return UnityPlayer.Program.Touch(action, path, input);
        }

        public T Form<T>() where T : UGuiForm
        {
            return GameEntry.UI.GetUIForm<T>();
        }

        /// <summary>The object at a path (a form name and a child path), or null.</summary>
        public GameObject Find(string path)
        {
            return UnityPlayer.Program.Find(path);
        }

        /// <summary>Whether the path leads to an object, drawn or not (its form may be paused behind another).</summary>
        public bool Present(string path)
        {
            return Find(path) != null;
        }

        /// <summary>Whether the object at the path is drawn: there and active in its hierarchy.</summary>
        public bool Shown(string path)
        {
            GameObject found = Find(path);
            return found != null && found.activeInHierarchy;
        }

        /// <summary>The text of the label at a path, which must be there.</summary>
        public string Label(string path)
        {
            GameObject label = Find(path);
            Assert.True(label != null, "no " + path);
            return label.GetComponent<Text>().text;
        }

        /// <summary>Whether a toast (UITips) shows the text.</summary>
        public bool Toast(string text)
        {
            UITips tips = Form<UITips>();
            return tips != null && tips.GetComponentsInChildren<Text>().Any(label => label.text == text);
        }

        public void WaitToast(string text)
        {
            StepUntil(() => Toast(text), "the toast '" + text + "'");
        }

        /// <summary>Handles a server answer to the url as if it had come, without the server.</summary>
        public void Answer(string url, string data)
        {
            // Wraps the data in an answer envelope with errno 0, as a successful answer.
            new HttpChannelHelper().HandleResponse(null, url, "{\"errno\":0,\"errmsg\":\"\",\"data\":" + data + "}");
        }

        /// <summary>Waits until the map's reveals are over (UIUnlock takes the input meanwhile).</summary>
        public void Settle()
        {
            // Gives the unlock reveals 3 s to start before waiting for input to come back.
            Wait(3);
            StepUntil(() => GameEntry.UI.UIEventEnabled, "the map's unlock notices");
        }

        /// <summary>
        /// Waits for UIPlot and clicks the story on until UIPlot closes, holding the given option down where a selection
        /// shows; everyStep runs before each click.
        /// </summary>
        public void PlayStory(int option = 0, Action everyStep = null, string what = "the story")
        {
            string selection = "UIPlot/img_purple_box[" + option + "]";
            StepUntil(() => GameEntry.UI.IsUIOpened<UIPlot>(), what);
            StepUntil(() =>
            {
                // Checked before each click, so the loop ends as soon as UIPlot closes.
                if (!GameEntry.UI.IsUIOpened<UIPlot>())
                {
                    return true;
                }
                everyStep?.Invoke();
                if (Shown(selection))
                {
                    // A selection takes a press instead of a click.
                    Touch("down", selection);
                    Wait(0.5f);
                }
                else
                {
                    Touch("click", "UIPlot/img_scenes");
                    Wait(0.2f);
                }
                return false;
            }, "the end of " + what, 30);
        }

        public void Dispose()
        {
            try
            {
                Host.Reset();
                Server.Dispose();
            }
            finally
            {
                // The console is given back even if the reset or the server's disposal throws.
                RestoreLog();
            }
        }

        /// <summary>Gives the console back and passes on what the game logged.</summary>
        private void RestoreLog()
        {
            Console.SetOut(m_oldOut);
            Console.SetError(m_oldError);
            m_oldOut.Write(m_out.ToString());
            m_oldError.Write(m_error.ToString());
        }
    }
}
