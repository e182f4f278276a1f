/*
 * Drives the game from the hub and checks daily features: it touches UI paths, steps frames until
 * a condition holds, then reads forms, data objects and item balances. Tests build a Game in a
 * using block. Some first replace an entry in game.Server.Answers, so that the request fired later
 * in the test receives crafted JSON. Request payloads are caught by subscribing to the response
 * event before the triggering touch and unsubscribing after the asserts. Balances are compared
 * before and after an action through Count, and server time is moved through SetServerHour.
 */
using System;
using System.IO;
using System.Linq;
using DalveTec;
using DalveTec.CustomData;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Language;
using DalveTec.Task;
using DalveTec.UI;
using DalveTec.User;
using GameFramework.Event;
using GarviRio;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Daily play from the hub: sign-in, timed task, stamina, daily tasks, buying, time and custom-data sync.
    /// </summary>
    public class DailyTests
    {
        /// <summary>
        /// Path of the stamina bar's add button; the buying tests touch it to start the purchase
        /// flow.
        /// </summary>
        private const string HpItem = "UIDiamond/hp/add/img_normal";

        /// <summary>
        /// Looked up on every access, so it returns whatever ItemData GameEntry.Data holds at that
        /// moment, including in a second Game.
        /// </summary>
        private static ItemData Items => GameEntry.Data.GetData<ItemData>();

        /// <summary>The item count, read through the balance check the game uses.</summary>
        private static int Count(int itemId)
        {
            // Counts upward while the balance check still accepts count + 1. With 3 items it
            // checks 1, 2 and 3 as true and 4 as false, returning 3. With none it stops after one
            // call and returns 0. It makes one check per item held, so the cost grows with the
            // balance.
            int count = 0;
            while (Items.CheckItemCountById(itemId, count + 1))
            {
                count++;
            }
            return count;
        }

        /// <summary>What the story level's result does to the map: level 1 cleared, LevelFinishEventArgs fired.</summary>
        private static void ClearFirstLevel()
        {
            // The star is set before the event fires, so any handler that reads level 1 already
            // finds it cleared.
            GameEntry.Data.GetData<LevelData>().FindLevel(1).historyStar = 3;
            GameEntry.Event.Fire(LevelFinishEventArgs.EventID, new LevelFinishEventArgs(1));
        }

        [Fact]
        public void SignInOpensOnItsUnlockAndTodaysBoxGivesTheRewardAndClearsTheRedDot()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // Before level 1 is cleared, the sign-in button has no red dot to show.
                Assert.False(game.Present("UIMainButton1/btn_sign/button_0"));
                ClearFirstLevel();
                // Index [6] is the seventh signbox clone, so the wait lasts until all seven days
                // are built, not just until the form opens.
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UISign>() && game.Present("UISign/sign/signbox(Clone)[6]"), "UISign with the round's seven days");
                Assert.True(game.Present("UIMainButton1/btn_sign/button_0/img_red_dot"));
                Assert.Equal(LanguageManager.GetLanguage("620001"), game.Form<UISign>().m_signDes.text);

                int gold = Count(ItemData.GOLD_ITEM_ID);
                // The first signbox's pink box is today's. Touch answers "ok" for a touch that was
                // taken; the repeat touch below expects anything else once the box is claimed.
                Assert.Equal("ok", game.Touch("click", "UISign/sign/signbox(Clone)/img_box_pink"));
                string toast = LanguageManager.GetLanguage("sign_in_reward", true, LanguageManager.GetLanguage("item_gold_name"), 1000);
                // The toast text is built the same way the game builds it: the gold item's name
                // and the amount 1000.
                game.StepUntil(() => game.Toast(toast), "the sign-in reward toast");
                Assert.Equal(gold + 1000, Count(ItemData.GOLD_ITEM_ID));
                Assert.Equal(0, GameEntry.Data.GetData<UserData>().m_signState);
                // Stepped rather than asserted at once, because the dot has to go off on the hub
                // after the claim.
                game.StepUntil(() => !game.Present("UIMainButton1/btn_sign/button_0/img_red_dot"), "the red dot off");
                Assert.NotEqual("ok", game.Touch("click", "UISign/sign/signbox(Clone)/img_box_pink"));

                game.Touch("click", "UISign/done");
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UISign>(), "UISign closed");
                // The form must reopen from its own button too, which exists now that level 1 is
                // cleared.
                Assert.Equal("ok", game.Touch("click", "UIMainButton1/btn_sign/button_0"));
                game.StepUntil(() => game.Present("UISign/sign/signbox(Clone)[6]"), "UISign from its button");
            }
        }

        [Fact]
        public void TimedTaskStartsWhenAffordableAndARunningOneCountsDownToItsRewards()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // The home form's bios button opens UIHangUp; its star and time choices live under
                // group3.
                game.Touch("click", "UIHome/btn_bios");
                game.StepUntil(() => game.Present("UIHangUp/group3/time/time1"), "the idle task choice");
                UIHangUp hangUp = game.Form<UIHangUp>();
                Assert.Equal("30", hangUp.m_timeItem1.m_txtTime.text);
                Assert.True(game.Present("UIHangUp/group3/time/time4/img_time_lock"));

                // Touching the lock on a locked star only raises the level-condition toast; the
                // form stays open.
                game.Touch("click", "UIHangUp/group3/star/star3/img_star_cock");
                game.StepUntil(() => game.Toast(LanguageManager.GetLanguage("condition_player_level", true, "3", "")), "the locked star's toast");

                // Starting with time choice 3 opens the low-stamina confirm dialog instead of
                // sending a start request, and cancel leaves the form as it was.
                game.Touch("click", "UIHangUp/group3/time/time3");
                game.Touch("click", "UIHangUp/group3/btn_start");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the low stamina dialog");
                Assert.Equal(LanguageManager.GetLanguage("200003"), game.Label("UIDialogOkCancle/txt_after"));
                game.Touch("click", "UIDialogOkCancle/btn_cancle");

                // Holds the request echoed in the start response. The handler is attached before
                // the start touch so the response cannot arrive unseen, and detached after the
                // asserts.
                InitiatingTimedTaskRequest sent = null;
                EventHandler<GameEventArgs> onStarted = (s, e) => sent = ((CommonEventArgs<InitiatingTimedTaskResponse>)e).data.request;
                GameEntry.Event.Subscribe(CommonEventArgs<InitiatingTimedTaskResponse>.EventId, onStarted);
                game.Touch("click", "UIHangUp/group3/star/star2");
                game.Touch("click", "UIHangUp/group3/time/time1");
                game.Touch("click", "UIHangUp/group3/btn_start");
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UIHangUp>(), "the started task closing the form");
                // The last picks were star 2 and time 1, and the request carries taskId 2 and
                // timeId 1.
                Assert.Equal(2, sent.taskId);
                Assert.Equal(1, sent.timeId);
                GameEntry.Event.Unsubscribe(CommonEventArgs<InitiatingTimedTaskResponse>.EventId, onStarted);

                // the server now holds a 30-minute task ending in 2 s (the client adds the duration once more)
                long end = DateTimeOffset.UtcNow.AddMinutes(-30).AddSeconds(2).ToUnixTimeMilliseconds();
                // Replacing the query answer makes the next opening of the form find a running
                // task instead of offering a new one.
                game.Server.Answers["Task/queryTimedTask"] = "{\"taskId\":2,\"timeId\":1,\"endTime\":" + end + "}";
                game.Touch("click", "UIHome/btn_bios");
                // With a task running, the form opens on group5, and group3 stays hidden, as
                // checked below.
                game.StepUntil(() => game.Present("UIHangUp/group5/img_time_box"), "the running task");
                // The end lies about 2 s ahead once the client adds the 30 minutes, so the timer
                // reaches 00:01 within about a second.
                game.StepUntil(() => hangUp.m_group5.m_txtTimer.text == "00:01", "the countdown");
                Assert.False(game.Present("UIHangUp/group3"));
                // The predicate touches the box on every step. The touch therefore repeats until
                // the countdown has ended and the second reward clone in group6 appears.
                game.StepUntil(() =>
                {
                    game.Touch("click", "UIHangUp/group5/img_time_box");
                    return game.Present("UIHangUp/group6/Content/rewardgoods/rewardgoods1(Clone)[1]");
                }, "the task's rewards");
                // The first reward clone's count reads 300.
                Assert.Equal("300", game.Label("UIHangUp/group6/Content/rewardgoods/rewardgoods1(Clone)/txt_number"));
                game.Touch("click", "UIHangUp/group6/img_black");
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UIHangUp>(), "the form closed");
            }
        }

        /// <summary>Puts the server clock at the given UTC hour of today.</summary>
        private static void SetServerHour(int hour)
        {
            // UtcNow.Date keeps the Utc kind, so the DateTimeOffset has a zero offset. Hour 6
            // gives today's 06:00 UTC in Unix milliseconds, which is handed to SyncServerTime as
            // if the server had answered.
            DateTime at = DateTime.UtcNow.Date.AddHours(hour);
            GameEntry.Data.GetData<UserData>().SyncServerTime(new DateTimeOffset(at).ToUnixTimeMilliseconds());
        }

        [Fact]
        public void StaminaButtonShowsInsideAWindowAndItsClickShowsTheAmount()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // Hour 6 lies inside window 0, which the form below shows as 0:00 to 12:00. The
                // wait gives the hub time to re-evaluate the button.
                SetServerHour(6);
                game.Wait(5);
                game.StepUntil(() => game.Present("UIMainButton1/btn_hp"), "the stamina button");
                game.Touch("click", "UIMainButton1/btn_hp");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIGetHP>(), "UIGetHP");
                UIGetHP getHp = game.Form<UIGetHP>();
                // The form shows the amount 30 and the window's bounds 0:00 and - 12:00.
                Assert.Equal("30", getHp.m_txtHpNum.text);
                Assert.Equal("0:00", getHp.m_txtStart.text);
                Assert.Equal("- 12:00", getHp.m_txtEnd.text);
                // Window 0 already counts as received once the form is open. After the next wait,
                // the hub no longer shows the button.
                Assert.True(GameEntry.Data.GetData<TaskData>().CheckVitReceiveById(0));
                game.Wait(5.5f);
                Assert.False(game.Present("UIMainButton1/btn_hp"));
                game.Touch("click", "UIGetHP/img_white");
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UIGetHP>(), "UIGetHP closed");
            }
        }

        [Fact]
        public void StaminaWindowsShowNoButtonOutsideThemOrWhenTaken()
        {
            var window = new ReceiveVit(0, 30, new DateTime(2026, 1, 1, 0, 0, 0), new DateTime(2026, 1, 1, 12, 0, 0), 80);
            // The window's end is inclusive: exactly 12:00:00 is inside, and one second later is
            // not.
            Assert.True(window.IsTimeRange(new DateTime(2026, 1, 1, 12, 0, 0)));
            Assert.False(window.IsTimeRange(new DateTime(2026, 1, 1, 12, 0, 1)));

            using (var game = new Game())
            {
                // The answer lists window 1 as already taken. The step waits until TaskData has
                // loaded that list.
                game.Server.Answers["Task/queryReceiveVit"] = "{\"dailyVitList\":[1]}";
                game.EnterHub();
                game.StepUntil(() => GameEntry.Data.GetData<TaskData>().CheckVitReceiveById(1), "the taken windows");
                // Hours 18 and 23 each get a 6 s wait so the hub can refresh; at neither does a
                // button show.
                SetServerHour(18);
                game.Wait(6);
                Assert.False(game.Present("UIMainButton1/btn_hp"));
                SetServerHour(23);
                game.Wait(6);
                Assert.False(game.Present("UIMainButton1/btn_hp"));
                // Back at hour 6, the untaken window 0 brings the button back.
                SetServerHour(6);
                game.Wait(6);
                Assert.True(game.Present("UIMainButton1/btn_hp"));
            }
        }

        [Fact]
        public void DailyTasksListTheirStateAndAFinishedOnesClaimGivesItsReward()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // The task red dot shows once the hub has the day's task state.
                game.StepUntil(() => game.Present("UIMainButton1/btn_task/button_0/img_red_dot"), "the task red dot");
                game.Touch("click", "UIMainButton1/btn_task/button_0");
                // [2] is the third clone, so the wait lasts until all three tasks are listed.
                game.StepUntil(() => game.Present("UITask/scroll_task/content/item(Clone)[2]"), "the three tasks");
                UITask task = game.Form<UITask>();
                // The day and week activity totals read 10 and 20.
                Assert.Equal("10", task.m_txtDayActive.text);
                Assert.Equal("20", task.m_txtWeekActive.text);
                Assert.Equal(LanguageManager.GetLanguage("daily_task_1"), game.Label("UITask/scroll_task/content/item(Clone)/txt_name"));
                Assert.Equal("1/1", game.Label("UITask/scroll_task/content/item(Clone)/txt_progress"));
                // The second task is already received: its received mark shows and its claim
                // button is gone.
                Assert.True(game.Present("UITask/scroll_task/content/item(Clone)[1]/img_received"));
                Assert.False(game.Present("UITask/scroll_task/content/item(Clone)[1]/btn_receive"));

                int gold = Count(ItemData.GOLD_ITEM_ID);
                // The third task's button is present, yet touching it moves no gold. The
                // half-second wait gives any reply time to land before the compare.
                game.Touch("click", "UITask/scroll_task/content/item(Clone)[2]/btn_receive");
                game.Wait(0.5f);
                Assert.Equal(gold, Count(ItemData.GOLD_ITEM_ID));

                // The first task reads 1/1, so its claim pays 300 gold, seen both in the toast and
                // in the balance.
                game.Touch("click", "UITask/scroll_task/content/item(Clone)/btn_receive");
                game.StepUntil(() => game.Toast(LanguageManager.GetLanguage("item_gold_name") + " x300"), "the reward toast");
                Assert.Equal(gold + 300, Count(ItemData.GOLD_ITEM_ID));
                game.Touch("click", "UITask/btn_close");
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UITask>(), "UITask closed");
            }
        }

        [Fact]
        public void BuyingStaminaFromTheBarAsksTheStatusShowsThePriceAndPaysInDiamonds()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // Read before the touch so the 50-diamond price can be checked after the purchase.
                int diamonds = Count(ItemData.DIAMOND_ITEM_ID);
                game.StepUntil(() => game.Present(HpItem), "the stamina item");
                Assert.Equal("ok", game.Touch("click", HpItem));
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the buy dialog");
                // The tip is formatted with the price, the currency name, the amount, the item
                // name and two more counts. The success toast below reuses the amount 60 and the
                // item name.
                string tips = LanguageManager.GetLanguage("buy_tips", true, 50, LanguageManager.GetLanguage("item_diamond_name"), 60, LanguageManager.GetLanguage("item_vit_name"), 1, 5);
                Assert.Equal(tips, game.Label("UIDialogOkCancle/txt_after"));

                game.Touch("click", "UIDialogOkCancle/btn_agree");
                game.StepUntil(() => game.Toast(LanguageManager.GetLanguage("buy_succeed", 60, LanguageManager.GetLanguage("item_vit_name"))), "the bought toast");
                // The purchase costs exactly 50 diamonds.
                Assert.Equal(diamonds - 50, Count(ItemData.DIAMOND_ITEM_ID));
            }
        }

        [Fact]
        public void APurchaseAtTheLimitOnlySaysSo()
        {
            using (var game = new Game())
            {
                // With five purchases already counted, the client stops at a toast. The
                // half-second wait below makes sure no buy dialog opens late.
                game.Server.Answers["User/queryPurchaseStatus"] = "{\"currentPurchaseTimes\":5,\"payId\":3}";
                game.EnterHub();
                game.StepUntil(() => game.Present(HpItem), "the stamina item");
                Assert.Equal("ok", game.Touch("click", HpItem));
                game.StepUntil(() => game.Toast(LanguageManager.GetLanguage("bug_limit")), "the limit toast");
                game.Wait(0.5f);
                Assert.False(GameEntry.UI.IsUIOpened<UIDialogOkCancle>());
            }
        }

        [Fact]
        public void TooFewDiamondsStopGoldButNotStaminaWhoseCheckIsSkipped()
        {
            using (var game = new Game())
            {
                // The answer holds one entry for each storeId, 1 and 2, each with no purchases
                // made yet.
                game.Server.Answers["User/queryPurchaseStatus"] = "{\"$answerBy\":\"storeId\",\"1\":{\"currentPurchaseTimes\":0,\"payId\":1},\"2\":{\"currentPurchaseTimes\":0,\"payId\":3}}";
                game.EnterHub();
                // Removing all but 100 leaves exactly 100 diamonds: for example, 500 held minus
                // 400 removed.
                Items.RemoveItem(ItemData.DIAMOND_ITEM_ID, Count(ItemData.DIAMOND_ITEM_ID) - 100);

                // gold costs 200 diamonds: the client's balance check refuses it
                // the bar's gold beside the card library (the card area's form, opened as its own tests do)
                UIExt.OpenUIForm<UICardLibrary>(GameEntry.UI);
                game.StepUntil(() => game.Present("UIDiamond/money/add/img_normal"), "the gold item");
                Assert.Equal("ok", game.Touch("click", "UIDiamond/money/add/img_normal"));
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the gold dialog");
                game.Touch("click", "UIDialogOkCancle/btn_agree");
                game.StepUntil(() => game.Toast(LanguageManager.GetLanguage("buy_failure", LanguageManager.GetLanguage("item_gold_name"))), "the failure toast");
                // Refused on the client, so the balance stays at 100.
                Assert.Equal(100, Count(ItemData.DIAMOND_ITEM_ID));
                // Closing the card library returns to the hub's bar, where the stamina item is
                // touched next.
                game.Form<UICardLibrary>().Close();

                // stamina (50 diamonds) skips the check: the server decides
                game.StepUntil(() => game.Present(HpItem), "the stamina item");
                game.Touch("click", HpItem);
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the stamina dialog");
                game.Touch("click", "UIDialogOkCancle/btn_agree");
                game.StepUntil(() => game.Toast(LanguageManager.GetLanguage("buy_succeed", 60, LanguageManager.GetLanguage("item_vit_name"))), "the bought toast");
                // 100 minus the 50-diamond price leaves 50, showing that the purchase went through
                // without the client's balance check.
                Assert.Equal(50, Count(ItemData.DIAMOND_ITEM_ID));
            }
        }

        [Fact]
        public void ComingBackToTheForegroundAsksTheServerTimeAndUserDataTakesItsDifference()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                UserData user = GameEntry.Data.GetData<UserData>();
                // Right after login, the zone server time tracks the local clock within a minute.
                Assert.True(Math.Abs((user.CurrentZoneServerTime - DateTime.Now).TotalSeconds) < 60);

                long ahead = DateTimeOffset.UtcNow.AddHours(2).ToUnixTimeMilliseconds();
                game.Server.Answers["User/syncServerTime"] = "{\"timeStamp\":" + ahead + "}";
                // Pausing and resuming the host makes the client ask User/syncServerTime, which
                // now answers two hours ahead.
                Host.Pause(true);
                Host.Pause(false);
                // Stepping until the gap passes 100 minutes tolerates frames before the answer
                // arrives. The next assert narrows the gap to 2 h within a minute.
                game.StepUntil(() => (user.CurrentZoneServerTime - DateTime.Now).TotalMinutes > 100, "the server time");
                Assert.True(Math.Abs((user.CurrentZoneServerTime - DateTime.Now.AddHours(2)).TotalSeconds) < 60);
            }
        }

        [Fact]
        public void SavedCustomDataGoesUpWholeAndComesBackWithTheNextSync()
        {
            // Declared outside the first Game so the captured request survives that game's
            // disposal and seeds the second one.
            SyncCustomRequest saved = null;
            using (var game = new Game())
            {
                game.EnterHub();
                EventHandler<GameEventArgs> onSaved = (s, e) => saved = ((CommonEventArgs<SyncCustomResponse>)e).data.request;
                GameEntry.Event.Subscribe(CommonEventArgs<SyncCustomResponse>.EventId, onSaved);
                // Saving story 1000 triggers an upload. The step waits for a request in which some
                // blob's content contains 1000.
                GameEntry.CustomData.GetCustomData<GameData>().SaveStory(1000);
                game.StepUntil(() => saved != null && saved.data.Any(info => info.content.Contains("1000")), "the saved blobs");
                GameEntry.Event.Unsubscribe(CommonEventArgs<SyncCustomResponse>.EventId, onSaved);
            }
            // An order-independent compare: the upload carries exactly three blobs, keyed by the
            // full names of the three custom data types.
            Assert.Equal(new[] { typeof(FunctionData).FullName, typeof(GameData).FullName, typeof(SocialCustomData).FullName }.OrderBy(n => n),
                saved.data.Select(info => info.hashKey).OrderBy(n => n));

            using (var game = new Game())
            {
                // The second game starts from the shipped sync answer, with customData replaced by
                // the uploaded blobs. HasPlayedStory then shows that the saved story came back
                // through login.
                JObject sync = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "answers", "User", "sync.json")));
                sync["customData"] = JArray.FromObject(saved.data);
                game.Server.Answers["User/sync"] = sync.ToString();
                game.EnterHub();
                Assert.True(GameEntry.CustomData.GetCustomData<GameData>().HasPlayedStory(1000));
            }
        }
    }
}
