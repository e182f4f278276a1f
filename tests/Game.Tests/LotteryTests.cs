using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using DalveTec;
using DalveTec.Card;
using DalveTec.Data;
using DalveTec.Language;
using DalveTec.Procedures;
using DalveTec.UI;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Memory draw (job F1). The stand-in server gives the boxes of Ben, Charlie and Noah; box 0 draws Ben's 1001,
    /// which the player of User/sync owns, box 1 Charlie's new 1101 and box 2 two of Noah's role stars (item 10008).
    /// MemoryConfig[1]: a free draw every 1440 minutes, else price[0] = 100 diamonds; a further pick costs
    /// price[picks made] (50, then 80).
    /// </summary>
    public class LotteryTests
    {
        /// <summary>Collects the ERROR lines of the log while a job runs.</summary>
        private sealed class ErrorLog : IDisposable
        {
            private readonly TextWriter m_old = Console.Error;
            private readonly StringWriter m_text = new StringWriter();

            public ErrorLog()
            {
                Console.SetError(TextWriter.Synchronized(m_text));
            }

            public void AssertClean()
            {
                Assert.DoesNotContain("ERROR", m_text.ToString());
            }

            public void Dispose()
            {
                Console.SetError(m_old);
                m_old.Write(m_text.ToString());
            }
        }

        private static UserData User => GameEntry.Data.GetData<UserData>();

        private static ItemData Items => GameEntry.Data.GetData<ItemData>();

        private static bool Toast(string key)
        {
            string text = LanguageManager.GetLanguage(key);
            return GameEntry.UI.GetUIForm<UITips>().GetComponentsInChildren<Text>().Any(label => label.text == text);
        }

        private static void WaitToast(Game game, string key)
        {
            game.StepUntil(() => Toast(key), "the toast '" + key + "'");
        }

        private static string Label(string path)
        {
            return UnityPlayer.Program.Find(path).GetComponent<Text>().text;
        }

        private static bool Shown(string path)
        {
            GameObject go = UnityPlayer.Program.Find(path);
            return go != null && go.activeInHierarchy;
        }

        private static void SetDiamonds(int count)
        {
            Items.ReplaceItem(new ItemInfo { id = 10002, count = count });
        }

        /// <summary>The statuses of the Card/syncDrawRole answers, as the server echoes each request.</summary>
        private static List<int> RecordSyncDrawRole()
        {
            var statuses = new List<int>();
            GameEntry.Event.Subscribe(CommonEventArgs<SyncDrawRoleResponse>.EventId,
                (sender, e) => statuses.Add(((CommonEventArgs<SyncDrawRoleResponse>)e).data.request.status));
            return statuses;
        }

        private static void OpenLottery(Game game)
        {
            Assert.Equal("ok", game.Touch("click", "UIHome/btn_diary"));
            game.StepUntil(() => GameEntry.UI.IsUIOpened<UIlottery>() && Shown("UIlottery/txt_instructions"), "UIlottery");
        }

        /// <summary>Shown and taking touches.</summary>
        private static bool Clickable(string path)
        {
            return Shown(path) && UnityPlayer.Program.Find(path).GetComponent<Graphic>().raycastTarget;
        }

        /// <summary>A box takes a tap once the boxes have flown in and a pick is left.</summary>
        private static void WaitBox(Game game, int box)
        {
            game.StepUntil(() => Clickable("UIlottery/img_bubble[" + box + "]"), "box " + box);
        }

        private static void StartDraw(Game game)
        {
            Assert.Equal("ok", game.Touch("click", "UIlottery/memoriesbig"));
            WaitBox(game, 0);
            Assert.Equal(3, User.drawCardInfo.Count);
            Assert.Equal(1, User.m_cardPropCount);
        }

        private static void Pick(Game game, int box)
        {
            WaitBox(game, box);
            Assert.Equal("ok", game.Touch("click", "UIlottery/img_bubble[" + box + "]"));
            game.StepUntil(() => User.drawCardInfo[box].status == 0, "the draw of box " + box);
        }

        private static void WaitCard(Game game, string cardName)
        {
            game.StepUntil(() => Shown("UIlotteryCard/txdt_cardname")
                && Label("UIlotteryCard/txdt_cardname") == LanguageManager.GetLanguage(cardName), "the reveal of " + cardName);
        }

        private static void CreateAccount(Game game)
        {
            using (var http = new HttpClient())
            {
                string body = "{\"guid\":\"" + SZSDKInit.SDK_LOGIN_DATA.guid + "\"}";
                http.PostAsync(game.Server.Url + "account/create", new StringContent(body)).Result.EnsureSuccessStatusCode();
            }
        }

        [Fact]
        public void DrawFreeThenPaidFromTheHubPickingBoxesBuyingPicksAndLeaving()
        {
            using (var log = new ErrorLog())
            using (var game = new Game())
            {
                game.EnterHub();
                List<int> statuses = RecordSyncDrawRole();
                RoleData roles = GameEntry.Data.GetData<RoleData>();
                OpenLottery(game);
                Assert.Equal("Free", Label("UIlottery/txt_diamond_big_number"));

                StartDraw(game);
                Assert.Equal(LanguageManager.GetLanguage("select_menory"), Label("UIlottery/txt_instructions"));

                // Ben's 1001 is owned already: shown again, then decompose_menory
                Pick(game, 0);
                WaitCard(game, "card_1001_name");
                game.Touch("click", "UIlotteryCard/img_black");
                WaitToast(game, "decompose_menory");
                Assert.Equal(0, User.m_cardPropCount);

                // a bought pick: Charlie's new 1101 is added, shown, and its star flies to Charlie's file
                Assert.Equal("ok", game.Touch("click", "UIlottery/memories"));
                Pick(game, 1);
                Assert.NotNull(GameEntry.Data.GetData<CardData>().FindCardInfoById(1101));
                WaitCard(game, "card_1101_name");
                game.StepUntil(() => roles.FindRoleInfoByRoleId(2).fileStar == 1 && Label("UIStar/txt_name") == "Charlie", "Charlie's star");
                game.Touch("click", "UIlotteryCard/img_black");

                // another: two role stars of Noah are added as items and fly to Noah's file
                Assert.Equal("ok", game.Touch("click", "UIlottery/memories"));
                Pick(game, 2);
                Assert.Equal(2, Items.GetItemCount(10008));
                game.StepUntil(() => roles.FindRoleInfoByRoleId(3).fileStar == 2, "Noah's stars");
                Assert.Equal("+2", Label("UIlottery/bubble(Clone)[2]/txt_info_number"));

                // all three picked: done ends the draw without asking; the next one is paid
                Assert.Equal("ok", game.Touch("click", "UIlottery/done"));
                game.StepUntil(() => statuses.Contains(0) && Clickable("UIlottery/memoriesbig"), "the end of the draw");
                Assert.Equal("100", Label("UIlottery/txt_diamond_big_number"));

                StartDraw(game);
                Assert.Equal(new List<int> { 1, 0, 1 }, statuses);
                Pick(game, 0);
                WaitCard(game, "card_1001_name");
                game.Touch("click", "UIlotteryCard/img_black");
                Assert.Equal("ok", game.Touch("click", "UIlottery/back"));
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the leave dialog");
                Assert.Equal(LanguageManager.GetLanguage("leave_menory"), Label("UIDialogOkCancle/txt_after"));
                Assert.Equal("ok", game.Touch("click", "UIDialogOkCancle/btn_agree"));
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UIlottery>() && statuses.Count == 4, "leaving the draw");
                Assert.Equal(0, statuses[3]);
                Assert.Empty(User.drawCardInfo);
                log.AssertClean();
            }
        }

        [Fact]
        public void TheFreeDrawComesBackWhenItsTimeRunsOutAndOtherwiseNeedsThePriceInDiamonds()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                User.lastTimeFreeDrawCard = User.CurrentZoneServerStamp - (1440 * 60 - 2) * 1000L;
                SetDiamonds(99);
                OpenLottery(game);
                Assert.Equal("100", Label("UIlottery/txt_diamond_big_number"));
                game.StepUntil(() => Label("UIlottery/txt_time") != "", "the time to the free draw");
                Assert.StartsWith("0:00:0", Label("UIlottery/txt_time"));

                Assert.Equal("ok", game.Touch("click", "UIlottery/memoriesbig"));
                WaitToast(game, "diamond_insufficient");
                game.Wait(1);
                Assert.Empty(User.drawCardInfo);

                game.StepUntil(() => Label("UIlottery/txt_diamond_big_number") == "Free", "the free draw", 5);
                Assert.Equal("00:00:00", Label("UIlottery/txt_time"));
                StartDraw(game);
                Assert.True(User.CurrentZoneServerStamp - User.lastTimeFreeDrawCard < 5000, "the free draw restarts its time");
                Assert.Equal(99, Items.GetItemCount(10002));
            }
        }

        [Fact]
        public void AnotherPickCostsThePriceForThePicksMadeAndNeedsThoseDiamonds()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                OpenLottery(game);
                StartDraw(game);
                Assert.False(Shown("UIlottery/diamond2"));
                Pick(game, 0);
                Assert.Equal("50", Label("UIlottery/txt_diamond_big_number2"));

                SetDiamonds(49);
                Assert.Equal("ok", game.Touch("click", "UIlottery/memories"));
                WaitToast(game, "diamond_insufficient");
                game.Wait(1);
                Assert.Equal(0, User.m_cardPropCount);

                SetDiamonds(50);
                Assert.Equal("ok", game.Touch("click", "UIlottery/memories"));
                game.StepUntil(() => User.m_cardPropCount == 1, "the bought pick");
                Assert.False(Shown("UIlottery/diamond2"));
                Pick(game, 1);
                Assert.Equal("80", Label("UIlottery/txt_diamond_big_number2"));
            }
        }

        [Fact]
        public void LeavingWithAPickLeftIsRefusedWithBoxesLeftAskedAndDuringARequestDelayed()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                List<int> statuses = RecordSyncDrawRole();
                OpenLottery(game);
                game.Touch("click", "UIlottery/memoriesbig");
                game.Touch("click", "UIlottery/memoriesbig");
                WaitToast(game, "network_delay");
                WaitBox(game, 0);
                Assert.Equal(new List<int> { 1 }, statuses);

                Assert.Equal("ok", game.Touch("click", "UIlottery/back"));
                Assert.Equal("ok", game.Touch("click", "UIlottery/done"));
                WaitToast(game, "select_leave_tips_menory");
                Assert.False(GameEntry.UI.IsUIOpened<UIDialogOkCancle>());

                Pick(game, 0);
                WaitCard(game, "card_1001_name");
                game.Touch("click", "UIlotteryCard/img_black");
                Assert.Equal("ok", game.Touch("click", "UIlottery/back"));
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the leave dialog");
                Assert.Equal("ok", game.Touch("click", "UIDialogOkCancle/btn_cancle"));
                game.Wait(1);
                Assert.True(GameEntry.UI.IsUIOpened<UIlottery>());
                Assert.Equal(3, User.drawCardInfo.Count);

                Assert.Equal("ok", game.Touch("click", "UIlottery/done"));
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the leave dialog");
                Assert.Equal("ok", game.Touch("click", "UIDialogOkCancle/btn_agree"));
                game.StepUntil(() => statuses.Count == 2 && Clickable("UIlottery/memoriesbig"), "the end of the draw");
                Assert.Equal(0, statuses[1]);
                Assert.True(GameEntry.UI.IsUIOpened<UIlottery>());
            }
        }

        [Fact]
        public void EnteringTheHubWithAPickLeftReopensTheDraw()
        {
            using (var game = new Game())
            {
                game.StepUntil(() => GameEntry.Procedure.CurrentProcedure is ProcedureStart && game.Form<UIStart>() != null
                    && game.Form<UIStart>().m_txtServerCode.text != "", "the Start screen");
                CreateAccount(game);
                game.Touch("click", "UIStart/img_basemap");
                game.StepUntil(() => GameEntry.Procedure.CurrentProcedure is ProcedurePreload, "the preload");
                // as a User/sync of a player who left the game during a draw
                User.m_cardPropCount = 1;
                User.drawCardInfo = new List<CardRoleStatusInfo>
                {
                    new CardRoleStatusInfo { id = 1, status = 1 },
                    new CardRoleStatusInfo { id = 2, status = 1 },
                    new CardRoleStatusInfo { id = 3, status = 1 },
                };

                game.StepUntil(() => GameEntry.Procedure.CurrentProcedure is ProcedureMain && GameEntry.UI.IsUIOpened<UIlottery>(), "the reopened draw", 60);
                WaitToast(game, "back_menory");
                WaitBox(game, 2);
                Assert.Equal(LanguageManager.GetLanguage("select_menory"), Label("UIlottery/txt_instructions"));
            }
        }

        [Fact]
        public void ThePrizePoolListsThePoolCardsLockedUntilTheirChapterUnlockLevelIsCleared()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                OpenLottery(game);
                Assert.Equal("ok", game.Touch("click", "UIlottery/prize"));
                game.Wait(1);
                Assert.Equal(LanguageManager.GetLanguage("menory_unlock", true, "1 - 1"), Label("UIlottery/txt_group"));
                Transform grid = UnityPlayer.Program.Find("UIlottery/group(Clone)/card").transform;
                Assert.Equal(7, Enumerable.Range(0, grid.childCount).Count(i => grid.GetChild(i).gameObject.activeSelf));

                GameEntry.Data.GetData<LevelData>().FindLevel(1).historyStar = 3;
                Assert.Equal("ok", game.Touch("click", "UIlottery/back"));
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UIlottery>(), "UIlottery closed");
                OpenLottery(game);
                Assert.Equal(LanguageManager.GetLanguage("clear_menory", true, 1), Label("UIlottery/txt_group"));

                // closed while a pick is left
                StartDraw(game);
                Assert.False(Clickable("UIlottery/prize"));
            }
        }
    }
}
