using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalveTec;
using DalveTec.Data;
using DalveTec.Language;
using DalveTec.UI;
using GarviRio;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Ben's dungeon (jobs D1 to D5): DungeonConfig 1, its chapter story level 101 (story 2101, open once level 1 is
    /// cleared) and its live levels 102 (1 dungeon vit, 2 challenges a day) and 103 (6 dungeon vit, more than the 5 that
    /// recover). The player of User/sync has started none of it and owns Ben's cards 1001 and 1003.
    /// </summary>
    public class DungeonTests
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

        /// <summary>The requests of one kind the game got answers to.</summary>
        private sealed class Answered<TResponse> : IDisposable where TResponse : class
        {
            public readonly List<TResponse> Responses = new List<TResponse>();

            public Answered()
            {
                GameEntry.Event.Subscribe(CommonEventArgs<TResponse>.EventId, OnAnswer);
            }

            private void OnAnswer(object sender, GameFramework.Event.GameEventArgs e)
            {
                Responses.Add(((CommonEventArgs<TResponse>)e).data);
            }

            public void Dispose()
            {
                GameEntry.Event.Unsubscribe(CommonEventArgs<TResponse>.EventId, OnAnswer);
            }
        }

        private static GameObject Find(string path)
        {
            return UnityPlayer.Program.Find(path);
        }

        private static bool Shown(string path)
        {
            GameObject found = Find(path);
            return found != null && found.activeInHierarchy;
        }

        // Shown with its picture on: an Image turned off draws nothing.
        private static bool Drawn(string path)
        {
            return Shown(path) && Find(path).GetComponent<Graphic>().enabled;
        }

        private static string Label(string path)
        {
            GameObject label = Find(path);
            Assert.True(label != null, "no " + path);
            return label.GetComponent<Text>().text;
        }

        private static bool Toast(string key)
        {
            string text = LanguageManager.GetLanguage(key);
            return GameEntry.UI.GetUIForm<UITips>().GetComponentsInChildren<Text>().Any(label => label.text == text);
        }

        // Waits until the map's reveals are over (UIUnlock takes the input meanwhile).
        private static void Settle(Game game)
        {
            game.Wait(3);
            game.StepUntil(() => GameEntry.UI.UIEventEnabled, "the map's unlock notices");
        }

        // Clicks a story through to its end, taking the first option at a selection.
        private static void PlayStory(Game game)
        {
            game.StepUntil(() => GameEntry.UI.IsUIOpened<UIPlot>(), "the story");
            game.StepUntil(() =>
            {
                if (!GameEntry.UI.IsUIOpened<UIPlot>())
                {
                    return true;
                }
                if (Shown("UIPlot/img_purple_box"))
                {
                    game.Touch("down", "UIPlot/img_purple_box");
                    game.Wait(0.5f);
                }
                else
                {
                    game.Touch("click", "UIPlot/img_scenes");
                    game.Wait(0.2f);
                }
                return false;
            }, "the end of the story", 30);
        }

        private static void OpenMap(Game game)
        {
            Assert.Equal("ok", game.Touch("click", "UIMainButton1/btn_city"));
            game.StepUntil(() => Shown("UILevel1/img_bubble") && Shown("UILevel1/Ben/img_head"), "the level map with Ben");
            Settle(game);
        }

        // Ben's icon on the map opens his ball, whose instance button opens his dungeon.
        private static void OpenBensDungeon(Game game)
        {
            Assert.Equal("ok", game.Touch("click", "UILevel1/Ben/img_head"));
            game.StepUntil(() => Shown("UILevel1/Ben/ball/instance"), "Ben's ball");
            game.Wait(0.3f);
            Assert.Equal("ok", game.Touch("click", "UILevel1/Ben/ball/instance"));
            game.StepUntil(() => GameEntry.UI.IsUIOpened<UIInstance>(), "UIInstance");
            game.Wait(0.1f);
        }

        // The server's User/sync for this game: the shipped answer with the given dungeon levels (and cards, if given).
        private static void ServerState(Game game, string dungeonData, string cardData = null)
        {
            JObject sync = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "answers", "User", "sync.json")));
            sync["dungeonData"] = JArray.Parse(dungeonData);
            if (cardData != null)
            {
                sync["cardData"] = JArray.Parse(cardData);
            }
            game.Server.Answers["User/sync"] = sync.ToString();
        }

        // Ben's chapter story played: level 102 open with both of its challenges, 103 open.
        private const string StoryPlayed = "[{\"id\":101,\"historyStar\":3},{\"id\":102,\"historyStar\":0,\"challengeTimeLeft\":2},"
            + "{\"id\":103,\"historyStar\":0,\"challengeTimeLeft\":2}]";

        // Runs the open live set with the given cards of UILiveNpc up to the result; returns how many cards it offered.
        private static int PlayLive(Game game, params int[] cards)
        {
            game.StepUntil(() => Shown("UILiveSelect/btn_ready"), "the ready button");
            Assert.Equal("ok", game.Touch("click", "UILiveSelect/btn_ready"));
            game.StepUntil(() => Shown("UILiveDesc/btn_select"), "UILiveDesc");
            game.Wait(0.5f);
            game.Touch("click", "UILiveDesc/btn_select");
            game.StepUntil(() => Shown("UILiveNpc/head(Clone)"), "UILiveNpc's cards");
            game.Wait(0.1f);
            int offered = Enumerable.Range(0, 4).Count(i => Shown($"UILiveNpc/head(Clone)[{i}]"));
            foreach (int card in cards)
            {
                game.Touch("click", $"UILiveNpc/head(Clone)[{card}]/img_npc");
            }
            game.Touch("click", "UILiveNpc/btn_live");
            game.StepUntil(() => Shown("UILive/btn_select"), "the end of the live", 40);
            game.Touch("click", "UILive/btn_select");
            return offered;
        }

        [Fact]
        public void TheChapterStoryOpensOnceLevelOneIsClearedAndItsPlayOpensTheDungeonsLevels()
        {
            using (var game = new Game())
            using (var log = new ErrorLog())
            using (var results = new Answered<DalveTec.Dungeon.ResultResponse>())
            using (var syncs = new Answered<DalveTec.Dungeon.SyncResponse>())
            {
                game.EnterHub();
                OpenMap(game);

                // Level 1 not cleared yet: the page shows the chapter story, its button disabled, and the condition.
                OpenBensDungeon(game);
                Assert.Equal(LanguageManager.GetLanguage("dungeon_1_name"), Label("UIInstance/txt_chapter_name"));
                Assert.Equal(LanguageManager.GetLanguage("level_101_name"), Label("UIInstance/group4/txt_storyline_name"));
                Assert.Equal(LanguageManager.GetLanguage("70000", 1, 1), Label("UIInstance/group4/txt_storyline"));
                Assert.False(Find("UIInstance/btn_play_big").GetComponent<Button>().interactable);
                Assert.False(Shown("UIInstance/group2"));
                game.Touch("click", "UIInstance/btn_play_big");
                game.Wait(0.5f);
                Assert.False(GameEntry.UI.IsUIOpened<UIPlot>());
                game.Touch("click", "UIInstance/btn_back");
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UIInstance>(), "UIInstance to close");

                // Level 1 cleared: the story is open; playing it sends its result at once and opens the levels.
                game.Touch("click", "UILevel1/img_bubble");
                PlayStory(game);
                game.StepUntil(() => Label("UILevel1/txt_show") == "Chapter 1: Going Live 1-2", "the map of level 2");
                Settle(game);
                OpenBensDungeon(game);
                Assert.Equal(LanguageManager.GetLanguage("level_101_desc"), Label("UIInstance/group4/txt_storyline"));
                Assert.True(Find("UIInstance/btn_play_big").GetComponent<Button>().interactable);
                game.Touch("click", "UIInstance/btn_play_big");
                game.StepUntil(() => results.Responses.Count == 1, "Dungeon/result of the chapter story");
                Assert.True(GameEntry.UI.IsUIOpened<UIPlot>());
                Assert.Equal(new[] { 101, 3 }, new[] { results.Responses[0].request.id, results.Responses[0].request.finalStar });
                PlayStory(game);

                game.StepUntil(() => syncs.Responses.Count == 1, "Dungeon/sync");
                game.Wait(0.1f);
                Assert.False(Shown("UIInstance/group4"));
                Assert.Equal("1-1", Label("UIInstance/instance1(Clone)/txt_chapter"));
                Assert.Equal("1", Label("UIInstance/instance1(Clone)/txt_hp2"));
                Assert.False(Drawn("UIInstance/instance1(Clone)/img_lock_big"));
                Assert.False(Drawn("UIInstance/instance1(Clone)/img_like"));
                Assert.Equal("6", Label("UIInstance/instance2(Clone)/txt_hp2"));
                Assert.True(Drawn("UIInstance/instance2(Clone)/img_lock_big"));
                Assert.Equal(2, GameEntry.Data.GetData<DungeonData>().GetDungeonLevel(102).challengeTimeLeft);
                Assert.True(Shown("UIInstance/chapter2(Clone)/btn_play"));
                log.AssertClean();
            }
        }

        [Fact]
        public void ALevelShowsItsRewardsAndChallengesAndPlaysBensCardsToTheRewardThenAgainToAFailure()
        {
            using (var game = new Game())
            using (var log = new ErrorLog())
            using (var starts = new Answered<DalveTec.Dungeon.StartResponse>())
            using (var results = new Answered<DalveTec.Dungeon.ResultResponse>())
            using (var syncs = new Answered<DalveTec.Dungeon.SyncResponse>())
            {
                ServerState(game, StoryPlayed);
                game.EnterHub();
                OpenMap(game);
                OpenBensDungeon(game);

                // The live set of 102 with its rewards (RewardConfig 5202) and both challenges; no sweep before two stars.
                game.Touch("click", "UIInstance/instance1(Clone)/img_touch");
                game.StepUntil(() => Shown("UILiveSelect/btn_ready") && Shown("UILiveSelect/spoils1(Clone)[2]/UIPublicIconItem(Clone)"), "the live set of level 102");
                Assert.True(GameEntry.UI.IsUIOpened<UIShadow>() && GameEntry.UI.IsUIOpened<UILiveScene>() && GameEntry.UI.IsUIOpened<UILiveLike>());
                Assert.Equal(LanguageManager.GetLanguage("level_102_live"), Label("UILiveSelect/txt_taskname1"));
                Assert.Equal("1", Label("UILiveSelect/txt_hp"));
                Assert.Equal("2/2", Label("UILiveSelect/txt_todaynumber"));
                Assert.Equal("5/5", Label("UILiveSelect/txt_hp1"));
                Assert.False(Shown("UILiveSelect/btn_instant"));
                Assert.True(Shown("UILiveSelect/txt_turns"));

                // Only Ben's two cards are there; 1003 alone makes three stars.
                Assert.Equal(2, PlayLive(game, 0));
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UILiveReward>(), "UILiveReward");
                Assert.Equal(102, Assert.Single(starts.Responses).request.id);
                Assert.Equal(new List<int> { 1003 }, starts.Responses[0].request.appendCards);
                Assert.Equal(new[] { 102, 3 }, new[] { results.Responses[0].request.id, results.Responses[0].request.finalStar });
                game.StepUntil(() => syncs.Responses.Count == 1 && Shown("UILiveReward/btn_again"), "Dungeon/sync and the again button");
                game.StepUntil(() => Shown("UILiveReward/spoils1(Clone)[4]/txt_count"), "the rewards");
                Assert.Equal(new[] { "300", "2", "100", "2", "1" }, Enumerable.Range(0, 5).Select(i => Label($"UILiveReward/spoils1(Clone)[{i}]/txt_count")));
                game.StepUntil(() => Label("UILiveReward/headbig(Clone)/txt_levelup") == "+80", "the card's exp");
                LevelInfo level = GameEntry.Data.GetData<DungeonData>().GetDungeonLevel(102);
                Assert.Equal(new[] { 3, 1 }, new[] { level.historyStar, level.challengeTimeLeft });
                Assert.Equal(RewardState.waitReceived, level.firstRewardState);

                // Again with a challenge left: the set again, now with the sweep; 1001 alone is too weak for a star.
                game.Touch("click", "UILiveReward/btn_again");
                game.StepUntil(() => Shown("UILiveSelect/btn_ready") && Shown("UILiveSelect/spoils1(Clone)[2]/UIPublicIconItem(Clone)"), "the live set again with its rewards");
                Assert.Equal("1/2", Label("UILiveSelect/txt_todaynumber"));
                Assert.True(Shown("UILiveSelect/btn_instant"));
                PlayLive(game, 1);
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UILiveFail>(), "UILiveFail");
                Assert.Equal(new[] { 102, 0 }, new[] { results.Responses[1].request.id, results.Responses[1].request.finalStar });
                Assert.Equal(new List<int> { 1001 }, starts.Responses[1].request.appendCards);
                game.Touch("click", "UILiveFail/btn_done");
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UILiveScene>() && !GameEntry.UI.IsUIOpened<UIShadow>(), "the live to close");
                Assert.True(GameEntry.UI.IsUIOpened<UIInstance>());
                log.AssertClean();
            }
        }

        [Fact]
        public void ALevelNeedsItsDungeonVitThenACardOfTheRole()
        {
            using (var game = new Game())
            using (var log = new ErrorLog())
            {
                // A player who owns none of Ben's cards.
                ServerState(game, StoryPlayed, "[{\"id\":1102,\"star\":1,\"level\":10,\"exp\":5500,\"stage\":1,\"ownRewardStars\":\"\",\"preEventUnlock\":0}]");
                game.EnterHub();
                OpenMap(game);
                OpenBensDungeon(game);

                // 103 costs 6 dungeon vit of the 5 the player has; 102 costs 1, but there is no card of Ben to play it.
                game.Touch("click", "UIInstance/instance2(Clone)/img_touch");
                game.StepUntil(() => Toast("dugeon_vit_insufficient"), "the dungeon vit toast");
                game.Touch("click", "UIInstance/instance1(Clone)/img_touch");
                game.StepUntil(() => Toast("Dungeon_NoMemory"), "the no-card toast");
                game.Wait(0.5f);
                Assert.False(GameEntry.UI.IsUIOpened<UILiveSelect>() || GameEntry.UI.IsUIOpened<UILiveScene>());
                log.AssertClean();
            }
        }

        [Fact]
        public void SweepingAThreeStarLevelSendsItsHistoryAndShowsTheRewardUntilNoChallengeIsLeft()
        {
            using (var game = new Game())
            using (var log = new ErrorLog())
            using (var results = new Answered<DalveTec.Dungeon.ResultResponse>())
            using (var syncs = new Answered<DalveTec.Dungeon.SyncResponse>())
            {
                ServerState(game, "[{\"id\":101,\"historyStar\":3},{\"id\":102,\"historyStar\":3,\"historyStore\":2648,\"challengeTimeLeft\":1,\"firstRewardState\":1},"
                    + "{\"id\":103,\"historyStar\":0,\"challengeTimeLeft\":2}]");
                game.EnterHub();
                OpenMap(game);
                OpenBensDungeon(game);
                Assert.Equal(3, Enumerable.Range(0, 3).Count(i => Drawn($"UIInstance/instance1(Clone)/img_like[{i}]")));

                game.Touch("click", "UIInstance/instance1(Clone)/img_touch");
                game.StepUntil(() => Shown("UILiveSelect/btn_ready"), "the live set of level 102");
                Assert.True(Shown("UILiveSelect/btn_instant"));
                Assert.False(Shown("UILiveSelect/txt_turns"));
                game.Touch("click", "UILiveSelect/btn_instant");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UILiveReward>(), "UILiveReward of the sweep");
                DalveTec.Dungeon.ResultRequest sweep = Assert.Single(results.Responses).request;
                Assert.Equal(new[] { 102, 2648, 3 }, new[] { sweep.id, sweep.finalViewer, sweep.finalStar });
                Assert.Equal(LevelOperationType.SweepOnce, sweep.opType);
                Assert.False(GameEntry.UI.IsUIOpened<UILiveSelect>() || GameEntry.UI.IsUIOpened<UILive>());
                game.StepUntil(() => Shown("UILiveReward/spoils1(Clone)[4]/txt_count") && syncs.Responses.Count == 1, "the rewards and Dungeon/sync");
                Assert.Equal(0, GameEntry.Data.GetData<DungeonData>().GetDungeonLevel(102).challengeTimeLeft);

                // No challenge left: again closes the live, and the set refuses both the sweep and the live.
                game.StepUntil(() => Shown("UILiveReward/btn_again"), "the again button");
                game.Touch("click", "UILiveReward/btn_again");
                game.StepUntil(() => Toast("dungeon_live_insufficient") && !GameEntry.UI.IsUIOpened<UILiveScene>(), "the toast and the live closed");
                game.Wait(3);
                game.Touch("click", "UIInstance/instance1(Clone)/img_touch");
                game.StepUntil(() => Shown("UILiveSelect/btn_ready"), "the live set of level 102 again");
                Assert.Equal("0/2", Label("UILiveSelect/txt_todaynumber"));
                game.Touch("click", "UILiveSelect/btn_instant");
                game.StepUntil(() => Toast("dungeon_live_insufficient"), "the sweep's toast");
                game.Touch("click", "UILiveSelect/btn_ready");
                game.Wait(0.5f);
                Assert.Single(results.Responses);
                Assert.True(GameEntry.UI.IsUIOpened<UILiveSelect>());
                Assert.False(GameEntry.UI.IsUIOpened<UILiveDesc>());
                log.AssertClean();
            }
        }

        [Fact]
        public void AWaitingFirstClearRewardIsReceivedOnAPressAndOtherwiseHeldToPreview()
        {
            using (var game = new Game())
            using (var log = new ErrorLog())
            using (var received = new Answered<DalveTec.Dungeon.ReceiveFirstRewardResponse>())
            {
                ServerState(game, "[{\"id\":101,\"historyStar\":3},{\"id\":102,\"historyStar\":2,\"challengeTimeLeft\":1,\"firstRewardState\":1},"
                    + "{\"id\":103,\"historyStar\":0,\"challengeTimeLeft\":2}]");
                game.EnterHub();
                int diamonds = GameEntry.Data.GetData<ItemData>().GetItemCount(10002);
                OpenMap(game);
                OpenBensDungeon(game);

                // 103's first-clear reward is not earned yet: holding its icon previews clear_reward 5211.
                Assert.True(Drawn("UIInstance/instance2(Clone)/img_reward"));
                game.Touch("down", "UIInstance/instance2(Clone)/img_reward");
                game.StepUntil(() => Shown("UIInstance/group7/UIPublicIconItem(Clone)(Clone)[1]"), "the preview");
                Assert.Equal(LanguageManager.GetLanguage("dungeon_first_ward"), Label("UIInstance/group7/txt_first"));
                Assert.Equal("80", Label("UIInstance/group7/UIPublicIconItem(Clone)(Clone)[0]/txt_count"));
                game.Touch("up", "UIInstance/instance2(Clone)/img_reward");
                Assert.False(Shown("UIInstance/group7"));
                Assert.Empty(received.Responses);

                // 102's waits: a press receives it and shows what came.
                Assert.True(Drawn("UIInstance/instance1(Clone)/img_reward"));
                game.Touch("down", "UIInstance/instance1(Clone)/img_reward");
                game.StepUntil(() => received.Responses.Count == 1 && Shown("UIInstance/group7/UIPublicIconItem(Clone)(Clone)[1]"), "the received reward");
                Assert.Equal(102, received.Responses[0].request.id);
                Assert.Equal(LanguageManager.GetLanguage("dungeon_get_first_ward"), Label("UIInstance/group7/txt_first"));
                Assert.Equal(new[] { "50", "5" }, Enumerable.Range(0, 2).Select(i => Label($"UIInstance/group7/UIPublicIconItem(Clone)(Clone)[{i}]/txt_count")));
                Assert.Equal(diamonds + 50, GameEntry.Data.GetData<ItemData>().GetItemCount(10002));
                Assert.Equal(RewardState.finish, GameEntry.Data.GetData<DungeonData>().GetDungeonLevel(102).firstRewardState);
                Assert.False(Drawn("UIInstance/instance1(Clone)/img_reward"));

                // The tip closes on its background; the received icon takes no press any more.
                game.Touch("up", "UIInstance/instance1(Clone)/img_reward");
                game.Touch("click", "UIInstance/group7/img_black");
                Assert.False(Shown("UIInstance/group7"));
                game.Touch("down", "UIInstance/instance1(Clone)/img_reward");
                game.Wait(0.5f);
                Assert.Single(received.Responses);
                Assert.False(Shown("UIInstance/group7"));
                log.AssertClean();
            }
        }

        [Fact]
        public void AChallengeIsBoughtAtNoneLeftAndCountsOnTheSet()
        {
            using (var game = new Game())
            using (var log = new ErrorLog())
            using (var bought = new Answered<DalveTec.User.SubstitutionResponse>())
            {
                ServerState(game, "[{\"id\":101,\"historyStar\":3},{\"id\":102,\"historyStar\":3,\"challengeTimeLeft\":0,\"firstRewardState\":2}]");
                game.EnterHub();
                int diamonds = GameEntry.Data.GetData<ItemData>().GetItemCount(10002);
                OpenMap(game);
                OpenBensDungeon(game);
                game.Touch("click", "UIInstance/instance1(Clone)/img_touch");
                game.StepUntil(() => Shown("UILiveSelect/btn_today"), "the challenges of level 102");
                Assert.Equal("0/2", Label("UILiveSelect/txt_todaynumber"));

                // Store 4 sells one challenge (PayConfig 5: 20 diamonds), bought 0 of 3 times today.
                game.Touch("click", "UILiveSelect/btn_today");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the buy dialog");
                game.Wait(0.1f);
                Assert.Equal(LanguageManager.GetLanguage("buy_tips", 20, LanguageManager.GetLanguage("item_diamond_name"), 1,
                    LanguageManager.GetLanguage("item_dungeon_count_name"), 0, 3), Label("UIDialogOkCancle/txt_after"));
                game.Touch("click", "UIDialogOkCancle/btn_agree");
                game.StepUntil(() => bought.Responses.Count == 1 && Label("UILiveSelect/txt_todaynumber") == "1/2", "the bought challenge");
                DalveTec.User.SubstitutionRequest request = bought.Responses[0].request;
                Assert.Equal(new[] { 4, 5, 102 }, new[] { request.storeId, request.payId, request.dungeonId });
                Assert.Equal(1, GameEntry.Data.GetData<DungeonData>().GetDungeonLevel(102).challengeTimeLeft);
                Assert.Equal(diamonds - 20, GameEntry.Data.GetData<ItemData>().GetItemCount(10002));
                string succeed = LanguageManager.GetLanguage("buy_succeed", 1, LanguageManager.GetLanguage("item_dungeon_count_name"));
                game.StepUntil(() => GameEntry.UI.GetUIForm<UITips>().GetComponentsInChildren<Text>().Any(t => t.text == succeed), "the toast");

                // With a challenge left the live goes on, and the buy button takes no touch.
                Assert.False(Drawn("UILiveSelect/btn_today"));
                game.Touch("click", "UILiveSelect/btn_today");
                game.Wait(0.5f);
                Assert.False(GameEntry.UI.IsUIOpened<UIDialogOkCancle>());
                game.Touch("click", "UILiveSelect/btn_ready");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UILiveDesc>(), "UILiveDesc");
                log.AssertClean();
            }
        }

        [Fact]
        public void DungeonDataKeepsItsLevelsMergesSyncsAndCountsBoughtChallenges()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                var data = GameEntry.Data.GetData<DungeonData>();
                LevelInfo story = data.GetDungeonLevel(101);
                Assert.Null(data.GetDungeonLevel(102));

                // A sync updates the level the forms already hold and adds the new ones.
                data.SyncDungeonData(new List<LevelInfo>
                {
                    new LevelInfo() { id = 101, historyStar = 3 },
                    new LevelInfo() { id = 102, historyStar = 0, challengeTimeLeft = 2 },
                });
                Assert.Same(story, data.GetDungeonLevel(101));
                Assert.Equal(3, story.historyStar);
                LevelInfo level = data.GetDungeonLevel(102);
                Assert.Equal(2, level.challengeTimeLeft);
                Assert.Equal(102, data.NewestLevelID);
                Assert.False(data.HasDungeonFristAward(1));

                // A result sets the history to what was sent, even below the best one, and its first reward waits.
                data.UpdateDungeonHistroy(new DalveTec.Dungeon.ResultResponse() { request = new DalveTec.Dungeon.ResultRequest() { id = 102, finalStar = 3, finalViewer = 500 } });
                data.UpdateDungeonHistroy(new DalveTec.Dungeon.ResultResponse() { request = new DalveTec.Dungeon.ResultRequest() { id = 102, finalStar = 1, finalViewer = 250 } });
                Assert.Equal(new[] { 1, 250 }, new[] { level.historyStar, level.historyStore });
                Assert.Equal(RewardState.waitReceived, level.firstRewardState);
                Assert.True(data.HasDungeonFristAward(1));
                Assert.False(data.HasDungeonFristAward(2));
                data.UpdateDungeonHistroy(new DalveTec.Dungeon.ResultResponse() { request = new DalveTec.Dungeon.ResultRequest() { id = 103, finalStar = 3 } });
                Assert.Null(data.GetDungeonLevel(103));

                // A bought challenge adds to the ones left and tells the forms.
                var updates = new List<LevelInfo>();
                GameEntry.Event.Subscribe(DalveTec.Events.UpdateDungeonEventArgs.EventId, (sender, e) => updates.Add(((DalveTec.Events.UpdateDungeonEventArgs)e).DungeonLevelInfo));
                data.UpdataDungeonDataById(102, 1);
                game.Wait(0.1f);
                Assert.Equal(3, level.challengeTimeLeft);
                Assert.Same(level, Assert.Single(updates));
            }
        }
    }
}
