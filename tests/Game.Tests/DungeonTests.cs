/*
 * Plays one dungeon of the level map end to end. It covers opening the dungeon page from the map,
 * the chapter story that unlocks the live levels, playing, sweeping and buying challenges,
 * first-clear rewards, and DungeonData's own merge rules. Most tests first rewrite the login's
 * User/sync answer through ServerState, then go from the hub to the map, to the role's ball and
 * into UIInstance through OpenMap and OpenBensDungeon. Answered instances share the game's using
 * statement and record each response of one kind in arrival order, so tests can read the request
 * behind it. Visibility is checked with Shown, or with Drawn where an image can stay active while
 * its Graphic is off.
 */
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
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Ben's dungeon: DungeonConfig 1, its chapter story level 101 (story 2101, open once level 1 is
    /// cleared) and its live levels 102 (1 dungeon vit, 2 challenges a day) and 103 (6 dungeon vit, more than the 5 that
    /// recover). The player of User/sync has started none of it and owns Ben's cards 1001 and 1003.
    /// </summary>
    public class DungeonTests
    {
        /// <summary>The requests of one kind the game got answers to.</summary>
        private sealed class Answered<TResponse> : IDisposable where TResponse : class
        {
            /// <summary>
            /// Filled by the event handler in arrival order, so index 0 is the answer to the first
            /// request of this kind that the test triggered.
            /// </summary>
            public readonly List<TResponse> Responses = new List<TResponse>();

            public Answered()
            {
                // Subscribing in the constructor catches responses from the moment the using
                // statement starts.
                GameEntry.Event.Subscribe(CommonEventArgs<TResponse>.EventId, OnAnswer);
            }

            private void OnAnswer(object sender, GameFramework.Event.GameEventArgs e)
            {
                Responses.Add(((CommonEventArgs<TResponse>)e).data);
            }

            public void Dispose()
            {
                // The Answered objects are declared after the game in the same using statement, so
                // they are disposed first. The unsubscribe therefore runs before the game is torn
                // down.
                GameEntry.Event.Unsubscribe(CommonEventArgs<TResponse>.EventId, OnAnswer);
            }
        }

        // Shown with its picture on: an Image turned off draws nothing.
        private static bool Drawn(Game game, string path)
        {
            // Both checks are needed: Shown alone passes for lock, like and reward icons whose
            // object stays active while their Graphic is disabled.
            return game.Shown(path) && game.Find(path).GetComponent<Graphic>().enabled;
        }

        private static void OpenMap(Game game)
        {
            // The map is ready only once both the bubble and the role's head are shown. Settle
            // then lets it finish before the next touch.
            Assert.Equal("ok", game.Touch("click", "UIMainButton1/btn_city"));
            game.StepUntil(() => game.Shown("UILevel1/img_bubble") && game.Shown("UILevel1/Ben/img_head"), "the level map with Ben");
            game.Settle();
        }

        // Ben's icon on the map opens his ball, whose instance button opens his dungeon.
        private static void OpenBensDungeon(Game game)
        {
            Assert.Equal("ok", game.Touch("click", "UILevel1/Ben/img_head"));
            // The short waits here and after the form opens give each of them frames to run before
            // the next touch or check.
            game.StepUntil(() => game.Shown("UILevel1/Ben/ball/instance"), "Ben's ball");
            game.Wait(0.3f);
            Assert.Equal("ok", game.Touch("click", "UILevel1/Ben/ball/instance"));
            game.StepUntil(() => GameEntry.UI.IsUIOpened<UIInstance>(), "UIInstance");
            game.Wait(0.1f);
        }

        // The server's User/sync for this game: the shipped answer with the given dungeon levels (and cards, if given).
        private static void ServerState(Game game, string dungeonData, string cardData = null)
        {
            // Starts from the shipped sync.json beside the test binaries and swaps whole arrays,
            // so every other field of the player stays as shipped. Callers set it before EnterHub,
            // so the login's User/sync returns it.
            JObject sync = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "answers", "User", "sync.json")));
            sync["dungeonData"] = JArray.Parse(dungeonData);
            // Without cardData, the shipped cards stay as they are.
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
            // Walks the live flow: the ready button on UILiveSelect, the select button on
            // UILiveDesc, the chosen heads on UILiveNpc, then the live itself.
            game.StepUntil(() => game.Shown("UILiveSelect/btn_ready"), "the ready button");
            Assert.Equal("ok", game.Touch("click", "UILiveSelect/btn_ready"));
            game.StepUntil(() => game.Shown("UILiveDesc/btn_select"), "UILiveDesc");
            game.Wait(0.5f);
            game.Touch("click", "UILiveDesc/btn_select");
            game.StepUntil(() => game.Shown("UILiveNpc/head(Clone)"), "UILiveNpc's cards");
            game.Wait(0.1f);
            // Counts the head clones at indexes 0 to 3, so at most four offered cards can be
            // reported.
            int offered = Enumerable.Range(0, 4).Count(i => game.Shown($"UILiveNpc/head(Clone)[{i}]"));
            // The values are indexes into the offered heads, not card ids. In these tests, index 0
            // is card 1003 and index 1 is card 1001, as the start requests show.
            foreach (int card in cards)
            {
                game.Touch("click", $"UILiveNpc/head(Clone)[{card}]/img_npc");
            }
            game.Touch("click", "UILiveNpc/btn_live");
            // A live runs long, so this step is given a limit of 40.
            game.StepUntil(() => game.Shown("UILive/btn_select"), "the end of the live", 40);
            game.Touch("click", "UILive/btn_select");
            return offered;
        }

        [Fact]
        public void TheChapterStoryOpensOnceLevelOneIsClearedAndItsPlayOpensTheDungeonsLevels()
        {
            using (var game = new Game())
            using (var results = new Answered<DalveTec.Dungeon.ResultResponse>())
            using (var syncs = new Answered<DalveTec.Dungeon.SyncResponse>())
            {
                game.EnterHub();
                OpenMap(game);

                // Level 1 not cleared yet: the page shows the chapter story, its button disabled, and the condition.
                OpenBensDungeon(game);
                Assert.Equal(LanguageManager.GetLanguage("dungeon_1_name"), game.Label("UIInstance/txt_chapter_name"));
                Assert.Equal(LanguageManager.GetLanguage("level_101_name"), game.Label("UIInstance/group4/txt_storyline_name"));
                Assert.Equal(LanguageManager.GetLanguage("70000", 1, 1), game.Label("UIInstance/group4/txt_storyline"));
                // The disabled button takes the touch without opening UIPlot; half a second gives
                // a plot time to open if it were going to.
                Assert.False(game.Find("UIInstance/btn_play_big").GetComponent<Button>().interactable);
                Assert.False(game.Shown("UIInstance/group2"));
                game.Touch("click", "UIInstance/btn_play_big");
                game.Wait(0.5f);
                Assert.False(GameEntry.UI.IsUIOpened<UIPlot>());
                game.Touch("click", "UIInstance/btn_back");
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UIInstance>(), "UIInstance to close");

                // Level 1 cleared: the story is open; playing it sends its result at once and opens the levels.
                game.Touch("click", "UILevel1/img_bubble");
                game.PlayStory();
                game.StepUntil(() => game.Label("UILevel1/txt_show") == "Chapter 1: Going Live 1-2", "the map of level 2");
                game.Settle();
                OpenBensDungeon(game);
                Assert.Equal(LanguageManager.GetLanguage("level_101_desc"), game.Label("UIInstance/group4/txt_storyline"));
                Assert.True(game.Find("UIInstance/btn_play_big").GetComponent<Button>().interactable);
                game.Touch("click", "UIInstance/btn_play_big");
                // The chapter story's result goes out when the play button is pressed, before the
                // story is watched, with 3 stars.
                game.StepUntil(() => results.Responses.Count == 1, "Dungeon/result of the chapter story");
                Assert.True(GameEntry.UI.IsUIOpened<UIPlot>());
                Assert.Equal(new[] { 101, 3 }, new[] { results.Responses[0].request.id, results.Responses[0].request.finalStar });
                game.PlayStory();

                // After the story, Dungeon/sync brings the live levels: group4 hides and the level
                // cards appear.
                game.StepUntil(() => syncs.Responses.Count == 1, "Dungeon/sync");
                game.Wait(0.1f);
                Assert.False(game.Shown("UIInstance/group4"));
                // instance1 is level 102, labelled 1-1, costing 1 and unlocked. instance2 is level
                // 103, costing 6, with its lock drawn.
                Assert.Equal("1-1", game.Label("UIInstance/instance1(Clone)/txt_chapter"));
                Assert.Equal("1", game.Label("UIInstance/instance1(Clone)/txt_hp2"));
                Assert.False(Drawn(game, "UIInstance/instance1(Clone)/img_lock_big"));
                Assert.False(Drawn(game, "UIInstance/instance1(Clone)/img_like"));
                Assert.Equal("6", game.Label("UIInstance/instance2(Clone)/txt_hp2"));
                Assert.True(Drawn(game, "UIInstance/instance2(Clone)/img_lock_big"));
                // The fresh level 102 holds both of its daily challenges.
                Assert.Equal(2, GameEntry.Data.GetData<DungeonData>().GetDungeonLevel(102).challengeTimeLeft);
                Assert.True(game.Shown("UIInstance/chapter2(Clone)/btn_play"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void ADungeonWhoseStoryLevelIsNotOpenYetShowsTheUnlockConditionOnItsFirstPage()
        {
            using (var game = new Game())
            {
                ServerState(game, "[]");
                game.EnterHub();
                OpenMap(game);
                OpenBensDungeon(game);
                Assert.Equal(LanguageManager.GetLanguage("70000", 1, 1), game.Label("UIInstance/group4/txt_storyline"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void ALevelShowsItsRewardsAndChallengesAndPlaysBensCardsToTheRewardThenAgainToAFailure()
        {
            using (var game = new Game())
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
                // The wait lasts until the third reward icon of the set has been built, so the
                // reward list is complete before the asserts.
                game.StepUntil(() => game.Shown("UILiveSelect/btn_ready") && game.Shown("UILiveSelect/spoils1(Clone)[2]/UIPublicIconItem(Clone)"), "the live set of level 102");
                Assert.True(GameEntry.UI.IsUIOpened<UIShadow>() && GameEntry.UI.IsUIOpened<UILiveScene>() && GameEntry.UI.IsUIOpened<UILiveLike>());
                Assert.Equal(LanguageManager.GetLanguage("level_102_live"), game.Label("UILiveSelect/txt_taskname1"));
                Assert.Equal("1", game.Label("UILiveSelect/txt_hp"));
                Assert.Equal("2/2", game.Label("UILiveSelect/txt_todaynumber"));
                Assert.Equal("5/5", game.Label("UILiveSelect/txt_hp1"));
                Assert.False(game.Shown("UILiveSelect/btn_instant"));
                Assert.True(game.Shown("UILiveSelect/txt_turns"));

                // Only Ben's two cards are there; 1003 alone makes three stars.
                Assert.Equal(2, PlayLive(game, 0));
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UILiveReward>(), "UILiveReward");
                // There was exactly one start request: level 102 with card 1003 appended. Its
                // result reports 3 stars.
                Assert.Equal(102, Assert.Single(starts.Responses).request.id);
                Assert.Equal(new List<int> { 1003 }, starts.Responses[0].request.appendCards);
                Assert.Equal(new[] { 102, 3 }, new[] { results.Responses[0].request.id, results.Responses[0].request.finalStar });
                game.StepUntil(() => syncs.Responses.Count == 1 && game.Shown("UILiveReward/btn_again"), "Dungeon/sync and the again button");
                game.StepUntil(() => game.Shown("UILiveReward/spoils1(Clone)[4]/txt_count"), "the rewards");
                // The five reward counts in the order UILiveReward lists them.
                Assert.Equal(new[] { "300", "2", "100", "2", "1" }, Enumerable.Range(0, 5).Select(i => game.Label($"UILiveReward/spoils1(Clone)[{i}]/txt_count")));
                // The card's exp gain is written to its big head as +80.
                game.StepUntil(() => game.Label("UILiveReward/headbig(Clone)/txt_levelup") == "+80", "the card's exp");
                // the SSR card's frame alone; the empty slots show none
                Assert.True(game.Shown("UILiveReward/headbig(Clone)/img_orange") && game.Present("UILiveReward/headbig(Clone)[1]") && !game.Present("UILiveReward/headbig(Clone)[1]/img_orange"));
                LevelInfo level = GameEntry.Data.GetData<DungeonData>().GetDungeonLevel(102);
                // Stars rise from 0 to 3, the two challenges drop to 1, and the first-clear reward
                // now waits to be received.
                Assert.Equal(new[] { 3, 1 }, new[] { level.historyStar, level.challengeTimeLeft });
                Assert.Equal(RewardState.waitReceived, level.firstRewardState);

                // Again with a challenge left: the set again, now with the sweep; 1001 alone is too weak for a star.
                game.Touch("click", "UILiveReward/btn_again");
                game.StepUntil(() => game.Shown("UILiveSelect/btn_ready") && game.Shown("UILiveSelect/spoils1(Clone)[2]/UIPublicIconItem(Clone)"), "the live set again with its rewards");
                Assert.Equal("1/2", game.Label("UILiveSelect/txt_todaynumber"));
                Assert.True(game.Shown("UILiveSelect/btn_instant"));
                // Head index 1 is card 1001. Its live ends at 0 stars and opens UILiveFail instead
                // of UILiveReward.
                PlayLive(game, 1);
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UILiveFail>(), "UILiveFail");
                Assert.Equal(new[] { 102, 0 }, new[] { results.Responses[1].request.id, results.Responses[1].request.finalStar });
                Assert.Equal(new List<int> { 1001 }, starts.Responses[1].request.appendCards);
                game.Touch("click", "UILiveFail/btn_done");
                // Done on the failure closes the live scene and its shadow and leaves UIInstance
                // open beneath them.
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UILiveScene>() && !GameEntry.UI.IsUIOpened<UIShadow>(), "the live to close");
                Assert.True(GameEntry.UI.IsUIOpened<UIInstance>());
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void ALevelNeedsItsDungeonVitThenACardOfTheRole()
        {
            using (var game = new Game())
            {
                // A player who owns none of Ben's cards.
                ServerState(game, StoryPlayed, "[{\"id\":1102,\"star\":1,\"level\":10,\"exp\":5500,\"stage\":1,\"ownRewardStars\":\"\",\"preEventUnlock\":0}]");
                game.EnterHub();
                OpenMap(game);
                OpenBensDungeon(game);

                // 103 costs 6 dungeon vit of the 5 the player has; 102 costs 1, but there is no card of Ben to play it.
                game.Touch("click", "UIInstance/instance2(Clone)/img_touch");
                game.StepUntil(() => game.Toast(LanguageManager.GetLanguage("dugeon_vit_insufficient")), "the dungeon vit toast");
                // Level 102 is affordable, but with no card of the role it toasts instead of
                // opening the live set.
                game.Touch("click", "UIInstance/instance1(Clone)/img_touch");
                game.StepUntil(() => game.Toast(LanguageManager.GetLanguage("Dungeon_NoMemory")), "the no-card toast");
                game.Wait(0.5f);
                Assert.False(GameEntry.UI.IsUIOpened<UILiveSelect>() || GameEntry.UI.IsUIOpened<UILiveScene>());
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void SweepingAThreeStarLevelSendsItsHistoryAndShowsTheRewardUntilNoChallengeIsLeft()
        {
            using (var game = new Game())
            using (var results = new Answered<DalveTec.Dungeon.ResultResponse>())
            using (var syncs = new Answered<DalveTec.Dungeon.SyncResponse>())
            {
                // Level 102 starts with three stars, a stored score of 2648 and one challenge
                // left.
                ServerState(game, "[{\"id\":101,\"historyStar\":3},{\"id\":102,\"historyStar\":3,\"historyStore\":2648,\"challengeTimeLeft\":1,\"firstRewardState\":1},"
                    + "{\"id\":103,\"historyStar\":0,\"challengeTimeLeft\":2}]");
                game.EnterHub();
                OpenMap(game);
                OpenBensDungeon(game);
                // Three stars draw all three likes on the level card.
                Assert.Equal(3, Enumerable.Range(0, 3).Count(i => Drawn(game, $"UIInstance/instance1(Clone)/img_like[{i}]")));

                game.Touch("click", "UIInstance/instance1(Clone)/img_touch");
                game.StepUntil(() => game.Shown("UILiveSelect/btn_ready"), "the live set of level 102");
                // With three stars, the sweep shows and the turns text is hidden.
                Assert.True(game.Shown("UILiveSelect/btn_instant"));
                Assert.False(game.Shown("UILiveSelect/txt_turns"));
                // The sweep sends a result without any live: the stored 2648 as finalViewer, the
                // stored 3 stars, and the SweepOnce operation. No live form opens.
                game.Touch("click", "UILiveSelect/btn_instant");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UILiveReward>(), "UILiveReward of the sweep");
                DalveTec.Dungeon.ResultRequest sweep = Assert.Single(results.Responses).request;
                Assert.Equal(new[] { 102, 2648, 3 }, new[] { sweep.id, sweep.finalViewer, sweep.finalStar });
                Assert.Equal(LevelOperationType.SweepOnce, sweep.opType);
                Assert.False(GameEntry.UI.IsUIOpened<UILiveSelect>() || GameEntry.UI.IsUIOpened<UILive>());
                game.StepUntil(() => game.Shown("UILiveReward/spoils1(Clone)[4]/txt_count") && syncs.Responses.Count == 1, "the rewards and Dungeon/sync");
                // The sweep used the last challenge: 1 - 1 = 0.
                Assert.Equal(0, GameEntry.Data.GetData<DungeonData>().GetDungeonLevel(102).challengeTimeLeft);

                // No challenge left: again closes the live, and the set refuses both the sweep and the live.
                game.StepUntil(() => game.Shown("UILiveReward/btn_again"), "the again button");
                // With none left, again only toasts and closes the live scene.
                game.Touch("click", "UILiveReward/btn_again");
                game.StepUntil(() => game.Toast(LanguageManager.GetLanguage("dungeon_live_insufficient")) && !GameEntry.UI.IsUIOpened<UILiveScene>(), "the toast and the live closed");
                // The wait lets the closing finish before the level card is touched again.
                game.Wait(3);
                game.Touch("click", "UIInstance/instance1(Clone)/img_touch");
                game.StepUntil(() => game.Shown("UILiveSelect/btn_ready"), "the live set of level 102 again");
                // With no challenge left, both the sweep and ready are refused. The result list
                // still holds only the sweep, and UILiveDesc never opens.
                Assert.Equal("0/2", game.Label("UILiveSelect/txt_todaynumber"));
                game.Touch("click", "UILiveSelect/btn_instant");
                game.StepUntil(() => game.Toast(LanguageManager.GetLanguage("dungeon_live_insufficient")), "the sweep's toast");
                game.Touch("click", "UILiveSelect/btn_ready");
                game.Wait(0.5f);
                Assert.Single(results.Responses);
                Assert.True(GameEntry.UI.IsUIOpened<UILiveSelect>());
                Assert.False(GameEntry.UI.IsUIOpened<UILiveDesc>());
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void AWaitingFirstClearRewardIsReceivedOnAPressAndOtherwiseHeldToPreview()
        {
            using (var game = new Game())
            using (var received = new Answered<DalveTec.Dungeon.ReceiveFirstRewardResponse>())
            {
                // Level 102 has two stars and a waiting first-clear reward; level 103 has earned
                // none yet.
                ServerState(game, "[{\"id\":101,\"historyStar\":3},{\"id\":102,\"historyStar\":2,\"challengeTimeLeft\":1,\"firstRewardState\":1},"
                    + "{\"id\":103,\"historyStar\":0,\"challengeTimeLeft\":2}]");
                game.EnterHub();
                int diamonds = GameEntry.Data.GetData<ItemData>().GetItemCount(10002);
                OpenMap(game);
                OpenBensDungeon(game);

                // 103's first-clear reward is not earned yet: holding its icon previews clear_reward 5211.
                Assert.True(Drawn(game, "UIInstance/instance2(Clone)/img_reward"));
                // Holding down on an unearned reward only previews it. The first preview count
                // reads 80, and releasing hides the tip without any request.
                game.Touch("down", "UIInstance/instance2(Clone)/img_reward");
                game.StepUntil(() => game.Shown("UIInstance/group7/UIPublicIconItem(Clone)(Clone)[1]"), "the preview");
                Assert.Equal(LanguageManager.GetLanguage("dungeon_first_ward"), game.Label("UIInstance/group7/txt_first"));
                Assert.Equal("80", game.Label("UIInstance/group7/UIPublicIconItem(Clone)(Clone)[0]/txt_count"));
                game.Touch("up", "UIInstance/instance2(Clone)/img_reward");
                Assert.False(game.Shown("UIInstance/group7"));
                Assert.Empty(received.Responses);

                // 102's waits: a press receives it and shows what came.
                Assert.True(Drawn(game, "UIInstance/instance1(Clone)/img_reward"));
                // Pressing down on a waiting reward sends the receive request at once and shows
                // what came: 50 and 5, with item 10002 up by 50.
                game.Touch("down", "UIInstance/instance1(Clone)/img_reward");
                game.StepUntil(() => received.Responses.Count == 1 && game.Shown("UIInstance/group7/UIPublicIconItem(Clone)(Clone)[1]"), "the received reward");
                Assert.Equal(102, received.Responses[0].request.id);
                Assert.Equal(LanguageManager.GetLanguage("dungeon_get_first_ward"), game.Label("UIInstance/group7/txt_first"));
                Assert.Equal(new[] { "50", "5" }, Enumerable.Range(0, 2).Select(i => game.Label($"UIInstance/group7/UIPublicIconItem(Clone)(Clone)[{i}]/txt_count")));
                Assert.Equal(diamonds + 50, GameEntry.Data.GetData<ItemData>().GetItemCount(10002));
                Assert.Equal(RewardState.finish, GameEntry.Data.GetData<DungeonData>().GetDungeonLevel(102).firstRewardState);
                // Once received, the reward icon on the level card is no longer drawn.
                Assert.False(Drawn(game, "UIInstance/instance1(Clone)/img_reward"));

                // The tip closes on its background; the received icon takes no press any more.
                game.Touch("up", "UIInstance/instance1(Clone)/img_reward");
                game.Touch("click", "UIInstance/group7/img_black");
                Assert.False(game.Shown("UIInstance/group7"));
                // A later press on the received icon sends nothing and opens no tip.
                game.Touch("down", "UIInstance/instance1(Clone)/img_reward");
                game.Wait(0.5f);
                Assert.Single(received.Responses);
                Assert.False(game.Shown("UIInstance/group7"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void AChallengeIsBoughtAtNoneLeftAndCountsOnTheSet()
        {
            using (var game = new Game())
            using (var bought = new Answered<DalveTec.User.SubstitutionResponse>())
            {
                // Level 102 has three stars, no challenge left and a first-clear state already
                // past waiting.
                ServerState(game, "[{\"id\":101,\"historyStar\":3},{\"id\":102,\"historyStar\":3,\"challengeTimeLeft\":0,\"firstRewardState\":2}]");
                game.EnterHub();
                int diamonds = GameEntry.Data.GetData<ItemData>().GetItemCount(10002);
                OpenMap(game);
                OpenBensDungeon(game);
                game.Touch("click", "UIInstance/instance1(Clone)/img_touch");
                game.StepUntil(() => game.Shown("UILiveSelect/btn_today"), "the challenges of level 102");
                Assert.Equal("0/2", game.Label("UILiveSelect/txt_todaynumber"));

                // Store 4 sells one challenge (PayConfig 5: 20 diamonds), bought 0 of 3 times today.
                game.Touch("click", "UILiveSelect/btn_today");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the buy dialog");
                game.Wait(0.1f);
                Assert.Equal(LanguageManager.GetLanguage("buy_tips", 20, LanguageManager.GetLanguage("item_diamond_name"), 1,
                    LanguageManager.GetLanguage("item_dungeon_count_name"), 0, 3), game.Label("UIDialogOkCancle/txt_after"));
                game.Touch("click", "UIDialogOkCancle/btn_agree");
                game.StepUntil(() => bought.Responses.Count == 1 && game.Label("UILiveSelect/txt_todaynumber") == "1/2", "the bought challenge");
                DalveTec.User.SubstitutionRequest request = bought.Responses[0].request;
                // The request names store 4, pay entry 5 and level 102.
                Assert.Equal(new[] { 4, 5, 102 }, new[] { request.storeId, request.payId, request.dungeonId });
                // Zero plus the one bought gives one challenge, and item 10002 drops by the 20
                // price.
                Assert.Equal(1, GameEntry.Data.GetData<DungeonData>().GetDungeonLevel(102).challengeTimeLeft);
                Assert.Equal(diamonds - 20, GameEntry.Data.GetData<ItemData>().GetItemCount(10002));
                string succeed = LanguageManager.GetLanguage("buy_succeed", 1, LanguageManager.GetLanguage("item_dungeon_count_name"));
                // The toast is matched among every Text under UITips, since other toasts may show
                // at the same time.
                game.StepUntil(() => GameEntry.UI.GetUIForm<UITips>().GetComponentsInChildren<Text>().Any(t => t.text == succeed), "the toast");

                // With a challenge left the live goes on, and the buy button takes no touch.
                Assert.False(Drawn(game, "UILiveSelect/btn_today"));
                game.Touch("click", "UILiveSelect/btn_today");
                game.Wait(0.5f);
                Assert.False(GameEntry.UI.IsUIOpened<UIDialogOkCancle>());
                game.Touch("click", "UILiveSelect/btn_ready");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UILiveDesc>(), "UILiveDesc");
                game.AssertNoErrors();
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
                // The shipped state has no level 102 until a sync brings it.
                Assert.Null(data.GetDungeonLevel(102));

                // A sync updates the level the forms already hold and adds the new ones.
                data.SyncDungeonData(new List<LevelInfo>
                {
                    new LevelInfo() { id = 101, historyStar = 3 },
                    new LevelInfo() { id = 102, historyStar = 0, challengeTimeLeft = 2 },
                });
                // The same instance is kept: the sync writes into the existing LevelInfo, so forms
                // that hold it see the new stars.
                Assert.Same(story, data.GetDungeonLevel(101));
                Assert.Equal(3, story.historyStar);
                LevelInfo level = data.GetDungeonLevel(102);
                Assert.Equal(2, level.challengeTimeLeft);
                // NewestLevelID moves to the highest level the sync added, 102. No first-clear
                // award is counted yet.
                Assert.Equal(102, data.NewestLevelID);
                Assert.False(data.HasDungeonFristAward(1));

                // A result sets the history to what was sent, even below the best one, and its first reward waits.
                data.UpdateDungeonHistroy(new DalveTec.Dungeon.ResultResponse() { request = new DalveTec.Dungeon.ResultRequest() { id = 102, finalStar = 3, finalViewer = 500 } });
                data.UpdateDungeonHistroy(new DalveTec.Dungeon.ResultResponse() { request = new DalveTec.Dungeon.ResultRequest() { id = 102, finalStar = 1, finalViewer = 250 } });
                // Worked through: a result of 3 stars and 500, then one of 1 star and 250, leaves
                // 1 and 250.
                Assert.Equal(new[] { 1, 250 }, new[] { level.historyStar, level.historyStore });
                Assert.Equal(RewardState.waitReceived, level.firstRewardState);
                // The result puts one award in waiting, so HasDungeonFristAward(1) turns true
                // while HasDungeonFristAward(2) stays false.
                Assert.True(data.HasDungeonFristAward(1));
                Assert.False(data.HasDungeonFristAward(2));
                data.UpdateDungeonHistroy(new DalveTec.Dungeon.ResultResponse() { request = new DalveTec.Dungeon.ResultRequest() { id = 103, finalStar = 3 } });
                // A result for a level DungeonData does not hold creates no entry.
                Assert.Null(data.GetDungeonLevel(103));

                // A bought challenge adds to the ones left and tells the forms.
                var updates = new List<LevelInfo>();
                GameEntry.Event.Subscribe(DalveTec.Events.UpdateDungeonEventArgs.EventId, (sender, e) => updates.Add(((DalveTec.Events.UpdateDungeonEventArgs)e).DungeonLevelInfo));
                // Adding 1 to the 2 left gives 3. The wait lets the fired event reach the handler,
                // which receives that same LevelInfo once.
                data.UpdataDungeonDataById(102, 1);
                game.Wait(0.1f);
                Assert.Equal(3, level.challengeTimeLeft);
                Assert.Same(level, Assert.Single(updates));
            }
        }
    }
}
