using System;
using System.IO;
using System.Linq;
using DalveTec.UI;
using GarviRio;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class ScratchD8Tests
    {
        private readonly ITestOutputHelper m_out;
        public ScratchD8Tests(ITestOutputHelper o) { m_out = o; }

        private static void P(float s) { for (float t = 0; t < s; t += Game.FrameTime) { UnityEngine.Host.Step(Game.FrameTime); System.Threading.Thread.Sleep(2); } }

        [Fact]
        public void Scratch()
        {
            var err = new StringWriter();
            var old = Console.Error;
            Console.SetError(err);
            try
            {
            using (var game = new Game())
            {
                JObject sync = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "answers", "User", "sync.json")));
                sync["dungeonData"] = JArray.Parse("[{\"id\":101,\"historyStar\":3},{\"id\":102,\"historyStar\":3,\"historyStore\":2648,\"challengeTimeLeft\":2,\"firstRewardState\":1},{\"id\":103,\"historyStar\":0,\"challengeTimeLeft\":2}]");
                game.Server.Answers["User/sync"] = sync.ToString();
                game.EnterHub();
                game.Touch("click", "UIMainButton1/btn_city");
                P(8);
                game.Touch("click", "UILevel1/Ben/img_head"); P(1);
                game.Touch("click", "UILevel1/Ben/ball/instance"); P(1);
                for (int k = 0; k < 2; k++)
                {
                    m_out.WriteLine(game.Touch("click", "UIInstance/instance1(Clone)/img_touch")); P(2);
                    m_out.WriteLine(game.Touch("click", "UILiveSelect/btn_instant")); P(4);
                    m_out.WriteLine(game.Touch("click", "UILiveReward/btn_done")); P(40);
                }
                m_out.WriteLine(UnityPlayer.Program.Screen());
            }
            }
            finally { Console.SetError(old); m_out.WriteLine(err.ToString()); }
        }
    }
}
