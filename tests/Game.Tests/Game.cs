using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using GarviRio;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts the stand-in server on a free port and the real GameEntry through the player's launch scene.
    /// </summary>
    public sealed class Game : IDisposable
    {
        public const float FrameTime = 1f / 30;
        public GameServer.Server Server { get; }

        public Game()
        {
            Host.Reset();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new GameServer.Server(port, Path.Combine(AppContext.BaseDirectory, "answers"));
            Server.Start();
            UnityPlayer.Launcher.Launch(Server.Url, UnityPlayer.Launcher.FindDataRoot());
        }

        /// <summary>Steps frames until the condition holds, for at most the given real seconds.</summary>
        public void StepUntil(Func<bool> condition, string what, double seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what);
                Host.Step(FrameTime);
                Thread.Sleep(1);
            }
        }

        public void Wait(float gameSeconds)
        {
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
            using (var http = new HttpClient())
            {
                string body = "{\"guid\":\"" + SZSDKInit.SDK_LOGIN_DATA.guid + "\"}";
                http.PostAsync(Server.Url + "account/create", new StringContent(body)).Result.EnsureSuccessStatusCode();
            }
            Touch("click", "UIStart/img_basemap");
            StepUntil(() => GameEntry.Procedure.CurrentProcedure is DalveTec.Procedures.ProcedureMain && Form<DalveTec.UI.UIHome>() != null, "the hub", 60);
        }

        public string Touch(string action, string path, string input = "")
        {
            return UnityPlayer.Program.Touch(action, path, input);
        }

        public T Form<T>() where T : UGuiForm
        {
            return GameEntry.UI.GetUIForm<T>();
        }

        public void Dispose()
        {
            Host.Reset();
            Server.Dispose();
        }
    }
}
