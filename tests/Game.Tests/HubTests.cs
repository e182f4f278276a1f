/*
 * Signs in to the game through the Game harness and checks the hub forms, function unlocks and
 * their saves, the tutorial guide, the notice queue, condition groups, the scheduler and the
 * object pool. Each test owns one Game inside a using block. It reaches the hub with EnterHub, or
 * only the Start screen, and then advances time with Wait or StepUntil before reading form
 * children by name. Fired<T> records one event id only while its using block lasts, so a test that
 * must see saves made during sign-in creates it before EnterHub. Grant calls data methods by
 * reflection, including non-public ones, the way server grants reach the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Config;
using DalveTec;
using DalveTec.Conditions;
using DalveTec.CustomData;
using DalveTec.Data;
using DalveTec.Schedule;
using DalveTec.UI;
using DalveTec.UI.Common.Public;
using DalveTec.User;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The hub (UIHome, UIMain1, UIMainButton1, UIDiamond), function unlock, the tutorial guide and the notices,
    /// on the stand-in server's starting player (level 1, guide 1 done, daily task 1 claimable, sign-in locked).
    /// </summary>
    public class HubTests
    {
        /// <summary>Records the events of one id that the game fires.</summary>
        private sealed class Fired<T> : IDisposable where T : GameEventArgs
        {
            /// <summary>
            /// The id is kept so that Dispose unsubscribes from the same event the constructor
            /// subscribed to.
            /// </summary>
            private readonly int m_id;
            /// <summary>
            /// Events are kept in firing order, and tests index them by position, for example
            /// pushed.Events[0] or shown.Events[1].
            /// </summary>
            public readonly List<T> Events = new List<T>();

            public Fired(int id)
            {
                m_id = id;
                // Recording starts here. Events of this id fired before construction are never
                // seen.
                GameEntry.Event.Subscribe(id, OnFired);
            }

            private void OnFired(object sender, GameEventArgs e)
            {
                // The cast assumes every event fired under this id carries args of type T. Any
                // other args type throws InvalidCastException inside the handler.
                Events.Add((T)e);
            }

            public void Dispose()
            {
                // Unsubscribing with the same id and method group removes the handler. After the
                // using block ends, events no longer reach Events.
                GameEntry.Event.Unsubscribe(m_id, OnFired);
            }
        }

        /// <summary>
        /// Read from GameEntry on each access, so it always reflects the live data object rather
        /// than a copy held by the test.
        /// </summary>
        private static UserData User => GameEntry.Data.GetData<UserData>();

        private static FunctionData Functions => GameEntry.CustomData.GetCustomData<FunctionData>();

        /// <summary>What the server grants (exp, favour) reaches the client through these data methods.</summary>
        private static void Grant(object data, string method, params object[] args)
        {
            // The method is looked up by name alone, public or non-public but instance only. The
            // name must match exactly one method, and args must fit its parameters in count and
            // type.
            data.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(data, args);
        }

        /// <summary>The FunctionData that a User/syncCustom request saved.</summary>
        private static FunctionData SavedFunctions(CommonEventArgs<SyncCustomResponse> saved)
        {
            // Single requires the saved request to carry exactly one CustomInfo keyed by
            // FunctionData's full type name. Any SyncCustomResponse seen by a predicate that calls
            // this must include FunctionData, or Single throws.
            CustomInfo info = saved.data.request.data.Single(c => c.hashKey == typeof(FunctionData).FullName);
            // Deserialises the JSON that was sent into a separate FunctionData. Checking it shows
            // what reached the server, independent of the live client object read through
            // Functions.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<FunctionData>(info.content);
        }

        private static Transform Child(Component form, string name, int index = 0)
        {
            return form.transform.FindChild(name, index);
        }

        private static string Text(Component form, string name)
        {
            return Child(form, name).GetComponent<Text>().text;
        }

        private static bool Shown(Component form, string name, int index = 0)
        {
            Transform child = Child(form, name, index);
            // A missing child counts as hidden. activeInHierarchy is false when any parent is
            // inactive, unlike the activeSelf checks used on single nodes elsewhere.
            return child != null && child.gameObject.activeInHierarchy;
        }

        [Fact]
        public void HubShowsThePlayerTheResourceBarAndTheUnlockedButtonsWithRedDotsThatOpenTheirForms()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // Gives the hub forms half a second to fill in from the player data before their
                // texts are read.
                game.Wait(0.5f);

                UIMain1 main = game.Form<UIMain1>();
                Assert.Equal("Player", Text(main, "txt_player_name"));
                Assert.Equal("1", Text(main, "txt_lv"));
                // txt_lv_number shows the subscriber count. It is 0 here, and the notice test sees
                // it reach 150 after an exp grant.
                Assert.Equal("0", Text(main, "txt_lv_number"));

                UIDiamond bar = game.Form<UIDiamond>();
                // On the hub the resource bar shows only vit (hp) and diamonds; money and bread
                // stay hidden.
                Assert.True(Shown(bar, "hp") && Shown(bar, "diamond") && !Shown(bar, "money") && !Shown(bar, "bread"));
                // Vit is shown as current/max. The level-2 tips later show the maximum rising from
                // 60 to 65.
                Assert.Equal("60/60", Text(bar.m_hpValueItem, "txt_value"));
                Assert.Equal("500", Text(bar.m_diamondValueItem, "txt_value"));
                // Adds 20 diamonds through ItemData. The bar must refresh from the item change
                // alone: 500 + 20 gives the 520 checked below.
                GameEntry.Data.GetData<ItemData>().UpdataItemCount(ItemData.DIAMOND_ITEM_ID, 20);
                game.Wait(0.1f);
                Assert.Equal("520", Text(bar.m_diamondValueItem, "txt_value"));

                // unlocked at the start: review story, time task, draw card, daily task; not yet: sign-in (level 1 not cleared)
                UIHome home = game.Form<UIHome>();
                Assert.True(Shown(home, "btn_event") && Shown(home, "btn_bios") && Shown(home, "btn_diary"));
                UIMainButton1 buttons = game.Form<UIMainButton1>();
                Assert.True(Shown(buttons, "btn_city") && Shown(buttons, "btn_card") && Shown(buttons, "button_0", 2));
                Assert.False(Shown(buttons, "button_0", 1));
                Assert.False(Shown(buttons, "btn_home") || Shown(buttons, "btn_ability"));
                // red dots: no live level short of three stars yet, the free draw is due, a daily task reward waits
                Image[] homeDots = home.GetComponentsInChildren<Image>().Where(i => i.name == "img_red_dot").ToArray();
                // GetComponentsInChildren returns the dots in hierarchy order, so this expects
                // only the third dot lit. Reordering the hub's children changes which entry is
                // true.
                Assert.Equal(new[] { false, false, true }, homeDots.Select(i => i.enabled).ToArray());
                // The dot on UIMainButton1 may light later than the hub dots, so this polls rather
                // than asserting at once.
                game.StepUntil(() => Shown(buttons, "img_red_dot", 3), "the daily task red dot");

                Assert.Equal("ok", game.Touch("click", "UIHome/btn_bios"));
                game.StepUntil(() => game.Form<UIHangUp>() != null, "the time task form");
                game.Wait(0.2f);
                // Opening the time task form switches the bar to vit only, so the bar's contents
                // follow the topmost form.
                Assert.True(Shown(bar, "hp") && !Shown(bar, "diamond"));
                // Each form is closed and given a moment so that the next click lands on the hub
                // and not on the open form.
                game.Form<UIHangUp>().Close();
                game.Wait(0.1f);

                // Each form is looked up lazily, because before its click the lookup returns null.
                // StepUntil re-runs it until the form exists.
                var opened = new (string path, Func<UGuiForm> form)[]
                {
                    ("UIHome/btn_event", () => game.Form<UIChapter1>()),
                    ("UIHome/btn_diary", () => game.Form<UIlottery>()),
                    ("UIMainButton1/btn_task/button_0", () => game.Form<UITask>()),
                    ("UIMainButton1/btn_iphone/button_0", () => game.Form<UIApp>()),
                    ("UIMainButton1/btn_city", () => game.Form<UILevel1>()),
                };
                foreach (var (path, form) in opened)
                {
                    Assert.Equal("ok", game.Touch("click", path));
                    game.StepUntil(() => form() != null, path);
                    // Closing before the next click keeps the hub on top, so every path is clicked
                    // from the same starting state.
                    form().Close();
                    game.Wait(0.1f);
                }
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void FunctionsUnlockedOnTheHubAreSavedAndTheMapRevealsTheNewRole()
        {
            using (var game = new Game())
            using (var saved = new Fired<CommonEventArgs<SyncCustomResponse>>(CommonEventArgs<SyncCustomResponse>.EventId))
            {
                game.EnterHub();
                // Waits for a syncCustom whose sent FunctionData already has Ben's file unlocked.
                // Earlier saves without it are skipped by Any.
                game.StepUntil(() => saved.Events.Any(e => SavedFunctions(e).IsUnlock(FunctionUnlockConfig_Type.open_bios_ben)), "Ben's file saved");
                Assert.True(Functions.IsUnlock(FunctionUnlockConfig_Type.open_daily_task));
                Assert.True(Functions.IsUnlock(FunctionUnlockConfig_Type.open_bios_ben));
                // Sign-in needs level 1 cleared, which the starting player has not done, so it
                // stays locked in the live data too.
                Assert.False(Functions.IsUnlock(FunctionUnlockConfig_Type.open_sign_in));

                // Ben's file is new: the map reveals him through UIUnlock, then he is no longer new
                Assert.True(GameEntry.Function.IsNewUnlock(FunctionUnlockConfig_Type.open_bios_ben));
                using (var notices = new Fired<NoticeAddArg>(NoticeAddArg.EventId))
                {
                    Assert.Equal("ok", game.Touch("click", "UIMainButton1/btn_city"));
                    // Visiting the map is what clears the new flag. Polling on the flag waits for
                    // the reveal rather than for a fixed time.
                    game.StepUntil(() => !GameEntry.Function.IsNewUnlock(FunctionUnlockConfig_Type.open_bios_ben), "the reveal of Ben");
                    // Only notices fired inside this using block are recorded, so the Unlock
                    // notice comes from the reveal triggered by the map.
                    Assert.Contains(notices.Events, n => n.noticeContent.m_NnoticeType == GameNotice.NoticeType.Unlock);
                }
                // UIUnlock is still open after the notice block ends, showing the revealed role's
                // name.
                Assert.Equal("Ben", Text(game.Form<UIUnlock>(), "txt_npc_name"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void TheMapOpenedFromTheHubShowsTheVitAndDiamondsInTheResourceBar()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                Assert.Equal("ok", game.Touch("click", "UIMainButton1/btn_city"));
                game.StepUntil(() => game.Form<UILevel1>() != null, "the map");
                game.Settle();
                UIDiamond bar = game.Form<UIDiamond>();
                Assert.True(Shown(bar, "hp") && Shown(bar, "diamond"));
                // The map shows the same vit and diamond values as the hub, with no item change in
                // between.
                Assert.Equal("60/60", Text(bar.m_hpValueItem, "txt_value"));
                Assert.Equal("500", Text(bar.m_diamondValueItem, "txt_value"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void APlayerLevelReachedUnlocksItsFunctionAndSavesIt()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // The recorder is created only after sign-in settles, so the save awaited below is
                // the one caused by the exp grant.
                game.Wait(0.5f);
                Assert.False(Functions.IsUnlock(FunctionUnlockConfig_Type.evolve));
                using (var saved = new Fired<CommonEventArgs<SyncCustomResponse>>(CommonEventArgs<SyncCustomResponse>.EventId))
                {
                    // 300 exp from level 1 lands on level 3. In the notice test, 150 exp reaches
                    // level 2.
                    Grant(User, "AddPlayerExp", 300);
                    // The level changes synchronously inside AddPlayerExp; only the unlock save
                    // needs stepping.
                    Assert.Equal(3, User.level);
                    game.StepUntil(() => saved.Events.Any(e => SavedFunctions(e).IsUnlock(FunctionUnlockConfig_Type.evolve)), "the evolve function saved");
                    Assert.True(Functions.IsUnlock(FunctionUnlockConfig_Type.evolve));
                    // A function unlocked by levelling is flagged as new, the same as one unlocked
                    // at sign-in.
                    Assert.True(GameEntry.Function.IsNewUnlock(FunctionUnlockConfig_Type.evolve));
                    // A different function stays locked at level 3, so reaching a level does not
                    // unlock everything.
                    Assert.False(Functions.IsUnlock(FunctionUnlockConfig_Type.open_dungeon_charlie));
                }
            }
        }

        [Fact]
        public void TheGuideHighlightsItsNodeGoesToTheNextStepOnAClickAndPushesTheFinishedStep()
        {
            using (var game = new Game())
            using (var pushed = new Fired<CommonEventArgs<PushGuideStepResponse>>(CommonEventArgs<PushGuideStepResponse>.EventId))
            {
                game.EnterHub();
                UIHelp help = game.Form<UIHelp>();
                // Expected texts come from the language table, so the checks do not depend on the
                // current language's wording.
                string step1 = LanguageText("guide_2_1");
                game.StepUntil(() => help.m_txtDesc.text == step1, "step 1 of guide 2");
                // While a step is shown, both the dim background and group2 of UIHelp are active.
                Assert.True(help.m_imgBg.gameObject.activeSelf && help.m_group2.gameObject.activeSelf);
                // During step 1 the highlighted btn_task node exists under UIHelp. The click below
                // goes through it and opens UITask underneath.
                Assert.NotNull(help.transform.FindChild("btn_task"));

                Assert.Equal("ok", game.Touch("click", "UIHelp/btn_task/button_0"));
                string step2 = LanguageText("guide_2_2");
                game.StepUntil(() => help.m_txtDesc.text == step2, "step 2 of guide 2");
                Assert.NotNull(game.Form<UITask>());
                // Moving to step 2 removes the highlighted node from UIHelp.
                Assert.Null(help.transform.FindChild("btn_task"));
                // Finishing step 1 pushes nothing; only the end of the whole guide is reported.
                Assert.Empty(pushed.Events);

                // A click on the dim layer ends step 2, which is the guide's last step here.
                Assert.Equal("ok", game.Touch("click", "UIHelp/img_black"));
                game.StepUntil(() => pushed.Events.Count > 0, "User/pushGuideStep");
                // The push names guide 2, and GuideData records it as done once the response
                // arrives.
                Assert.Equal(2, pushed.Events[0].data.request.guideId);
                Assert.True(GameEntry.Data.GetData<GuideData>().FindGuideInfoIsExistById(2));
                // With the guide finished, the dim background is hidden.
                Assert.False(help.m_imgBg.gameObject.activeSelf);
                game.AssertNoErrors();
            }
        }

        private static string LanguageText(string key, params object[] args)
        {
            return DalveTec.Language.LanguageManager.GetLanguage(key, true, args);
        }

        [Fact]
        public void NoticesShowInTheirFormsOneAfterAnother()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                game.Wait(0.5f);
                // References to the notice forms are taken up front. Their children are polled
                // later as each notice reaches its turn.
                UIMain1 main = game.Form<UIMain1>();
                UISubscribers subscribers = game.Form<UISubscribers>();
                UIIntimacyTips intimacy = game.Form<UIIntimacyTips>();
                UIIntimacyUp intimacyUp = game.Form<UIIntimacyUp>();
                UIlotteryCard card = game.Form<UIlotteryCard>();
                UIStar star = game.Form<UIStar>();

                // exp from the server: level 2 (UIUpTips at once) and +150 subscribers
                Grant(User, "AddPlayerExp", 150);
                game.StepUntil(() => game.Form<UIUpTips>() != null, "the level-up tips");
                // The level-up tips compare the max vit of the old and new levels.
                Assert.Equal("60 > 65", Text(game.Form<UIUpTips>(), "txt_hp"));
                Assert.Equal(LanguageText("level", 2), Text(game.Form<UIUpTips>(), "txt_le2"));
                // The subscriber gain pops up after the level-up tips, from the same exp grant.
                game.StepUntil(() => subscribers.m_gradeItem.gameObject.activeSelf, "+150 subscribers");
                Assert.Equal("+150", subscribers.m_gradeItem.m_txtNum.text);

                // meanwhile favour for Ben up a grade, a new card of Noah and a toast wait their turn
                Grant(GameEntry.Data.GetData<RoleData>(), "AddFavorInfoByRoleIdAndAddNum", 1, 120);
                // Card 1201 is one of Noah's, and role 3 is the one whose file stars are checked
                // later.
                GameEntry.Data.GetData<CardData>().AddCard(1201);
                GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, "last");
                game.Wait(0.2f);
                // The favour tips wait while the level-up notices are still running, because the
                // queue shows one notice at a time.
                Assert.False(intimacy.m_roleFavorInfo.gameObject.activeSelf);
                game.StepUntil(() => Text(main, "txt_lv_number") == "150", "the subscribers count");
                Assert.Equal("2", Text(main, "txt_lv"));

                game.StepUntil(() => intimacy.m_roleFavorInfo.gameObject.activeSelf, "the favour tips");
                Assert.Equal("+120", intimacy.m_popUpInfo.m_txtAdd.text);
                Assert.False(intimacyUp.m_group2.gameObject.activeSelf);
                // The grade-up screen follows the favour tips and is shown for Ben only.
                game.StepUntil(() => intimacyUp.m_group2.gameObject.activeSelf, "the favour grade up", 10);
                Assert.Equal("2", intimacyUp.m_txtLv.text);
                Assert.True(intimacyUp.m_imgBen.gameObject.activeSelf && !intimacyUp.m_imgNoah.gameObject.activeSelf);
                game.Wait(0.5f);
                // The new-card notice is still waiting, because UIIntimacyUp stays until its dim
                // layer is clicked below.
                Assert.False(card.m_newCardBgTr.gameObject.activeSelf);
                Assert.Equal("ok", game.Touch("click", "UIIntimacyUp/img_black"));

                game.StepUntil(() => card.m_cardName.text == LanguageText(CardConfig.FindConfigByid(1201).name), "the new card");
                Assert.True(card.m_newCardTipTr.gameObject.activeSelf);
                // The file stars are read before the card notice runs, so the poll detects an
                // increase rather than a fixed value.
                int stars = GameEntry.Data.GetData<RoleData>().FindRoleInfoByRoleId(3).fileStar;
                game.StepUntil(() => GameEntry.Data.GetData<RoleData>().FindRoleInfoByRoleId(3).fileStar > stars, "Noah's file stars", 10);
                Assert.Equal(LanguageText("role_noah"), star.m_roleName.text);

                // The toast was queued last and so is shown last, after every form notice before
                // it.
                game.StepUntil(() => game.Toast("last"), "the last toast", 10);
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void AfterSigningInAgainTheFavourTipsStillShowAndPassTheQueueOn()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // back to the Start screen as the error dialog's buttons do; it shows the last server until the list comes back
                PlayerPrefs.DeleteKey("LAST_SERVER_CODE");
                // Fires the logout event, which returns the game to the Start screen as the error
                // dialog's buttons do.
                GameEntry.Event.Fire(this, new DalveTec.Events.LogoutEventArgs());
                // Polling on the key waits for the server list to come back, because the list
                // writes the last server again.
                game.StepUntil(() => PlayerPrefs.GetString("LAST_SERVER_CODE") != "", "the server list");
                // Signs in a second time with the same Game, so every form is rebuilt after the
                // logout.
                game.EnterHub();
                UIIntimacyTips intimacy = game.Form<UIIntimacyTips>();
                // 10 favour after re-sign-in must still show the tips and then release the toast
                // queued behind them. This shows the queue keeps running in the new session.
                Grant(GameEntry.Data.GetData<RoleData>(), "AddFavorInfoByRoleIdAndAddNum", 1, 10);
                GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, "after the favour");
                game.StepUntil(() => intimacy.m_roleFavorInfo.gameObject.activeSelf, "the favour tips");
                game.StepUntil(() => game.Toast("after the favour"), "the toast after the favour tips", 10);
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void GameNoticeShowsOneNoticeAtATimeAndGroupsFollowingToasts()
        {
            using (var game = new Game())
            {
                // Only the Start screen is needed; GameNotice queues and fires notices without the
                // hub.
                game.StepUntil(() => game.Form<UIStart>() != null, "the Start screen");
                using (var shown = new Fired<NoticeAddArg>(NoticeAddArg.EventId))
                {
                    GameNotice.Instance.AddNotice(GameNotice.NoticeType.Intimacy, "a");
                    GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, "b");
                    GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, "c");
                    GameNotice.Instance.AddNotice(GameNotice.NoticeType.Card, "d");
                    game.Wait(0.1f);
                    // Four notices are queued, but only the first is fired. The rest wait until
                    // NoticeDone.
                    Assert.Equal("a", shown.Events.Single().noticeContent.m_param);

                    GameNotice.Instance.NoticeDone();
                    game.Wait(0.1f);
                    // The two PublicTip notices in a row, b and c, are merged into one event whose
                    // m_param is a list of NoticeGroupInfo.
                    var toasts = (List<GameNotice.NoticeGroupInfo>)shown.Events[1].noticeContent.m_param;
                    Assert.Equal(new object[] { "b", "c" }, toasts.Select(t => t.m_param).ToArray());
                    // The card notice d is not fired together with the group; it still waits for
                    // the next NoticeDone.
                    Assert.Equal(2, shown.Events.Count);

                    GameNotice.Instance.NoticeDone();
                    game.Wait(0.1f);
                    Assert.Equal("d", shown.Events[2].noticeContent.m_param);
                    GameNotice.Instance.NoticeDone();
                    // With the queue empty, NoticeDone fires nothing more, so the count stays at
                    // 3.
                    game.Wait(0.1f);
                    Assert.Equal(3, shown.Events.Count);
                }
            }
        }

        [Fact]
        public void AConditionGroupFiresOnceWhenAllItsConditionsHoldAndAtOnceWithoutAConfigRow()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                game.Wait(0.2f);
                // Level 0 finished holds from the start. Player level 5 does not hold for a
                // level-1 player. Type 99 has no config row.
                var levelZero = new ConditionInfo((int)ConditionListConfig_Type.LevelFinishCondition, "0", 0);
                var upTipsOpen = new ConditionInfo((int)ConditionListConfig_Type.FormOpenCondition, "UIUpTips", 1);
                var levelFive = new ConditionInfo((int)ConditionListConfig_Type.PlayerLevelUpCondition, "5", 0);
                var noRow = new ConditionInfo(99, "0", 0);

                // A list holds only when each of its conditions holds. Here both do while the hub
                // is open.
                Assert.True(GameEntry.Condition.IsConditionFinish(new List<ConditionInfo> { levelZero, new ConditionInfo(8, "UIHome", 1) }));
                Assert.False(GameEntry.Condition.IsConditionFinish(new List<ConditionInfo> { levelZero, levelFive }));
                // In IsConditionFinish, a condition without a config row counts as not finished,
                // unlike RegisterEvent below.
                Assert.False(GameEntry.Condition.IsConditionFinish(new List<ConditionInfo> { levelZero, noRow }));

                int fired = 0;
                // The action runs only once the whole group holds. Right after registering it does
                // not, because UIUpTips is not open.
                GameEntry.Condition.RegisterEvent(new List<ConditionInfo> { levelZero, upTipsOpen }, () => fired++);
                Assert.Equal(0, fired);
                UIExt.OpenUIForm<UIUpTips>(GameEntry.UI, UIGroup.Popup, false, 2);
                game.StepUntil(() => fired == 1, "the group's action");
                game.Form<UIUpTips>().Close();
                // Reopening UIUpTips does not run the action again, because a group fires only
                // once.
                UIExt.OpenUIForm<UIUpTips>(GameEntry.UI, UIGroup.Popup, false, 2);
                game.Wait(0.2f);
                Assert.Equal(1, fired);

                int atOnce = 0;
                // A group whose condition has no config row runs its action synchronously, and
                // RegisterEvent then returns null instead of a handle.
                Assert.Null(GameEntry.Condition.RegisterEvent(new List<ConditionInfo> { noRow }, () => atOnce++));
                Assert.Equal(1, atOnce);
            }
        }

        [Fact]
        public void ASchedulerTicksEveryIntervalAfterItsDelayForItsCountUntilStopped()
        {
            using (var game = new Game())
            {
                game.StepUntil(() => game.Form<UIStart>() != null, "the Start screen");
                var every = new List<bool>();
                var counted = new List<bool>();
                // Repeats every second with no end. The callback gets isFirst = true only on its
                // first tick.
                Scheduler repeating = GameEntry.Schedule.StartNew(1f, isFirst => every.Add(isFirst));
                // Delay 0.5 s, 2 ticks, 1 s interval. The first tick comes at 0.5 + 1 = 1.5 s and
                // the second at 2.5 s.
                GameEntry.Schedule.StartNew(0.5f, 2, 1f, isFirst => counted.Add(isFirst));

                game.Wait(0.9f);
                Assert.Empty(every);
                // At 1.1 s the repeating scheduler has ticked once, at 1 s. The counted one has
                // not, since its first tick is at 1.5 s.
                game.Wait(0.2f);
                Assert.Equal(new[] { true }, every);
                Assert.Empty(counted);
                game.Wait(0.5f);
                Assert.Equal(new[] { true }, counted);
                game.Wait(1.5f);
                // At 3.1 s the repeating scheduler has ticked at 1, 2 and 3 s, and the counted one
                // at 1.5 and 2.5 s.
                Assert.Equal(new[] { true, false, false }, every);
                Assert.Equal(new[] { true, false }, counted);

                GameEntry.Schedule.Stop(repeating);
                // Two more seconds add nothing. The repeating scheduler was stopped, and the
                // counted one has used up its 2 ticks.
                game.Wait(2f);
                Assert.Equal(3, every.Count);
                Assert.Equal(2, counted.Count);
            }
        }

        [Fact]
        public void AnObjectReleasedToThePoolIsHandedOutAgainActive()
        {
            using (var game = new Game())
            {
                game.StepUntil(() => game.Form<UIStart>() != null, "the Start screen");
                var prefab = new GameObject("item");
                GameObject item = GameEntry.GOPool.GetGameObjectByPrefab(prefab);
                GameEntry.GOPool.ReleaseObject(item);
                // Releasing to the pool deactivates the object instead of destroying it.
                Assert.False(item.activeSelf);
                game.Wait(0.1f);
                // The next request for the same prefab hands back the same instance and activates
                // it again.
                Assert.Same(item, GameEntry.GOPool.GetGameObjectByPrefab(prefab));
                Assert.True(item.activeSelf);
            }
        }
    }
}
