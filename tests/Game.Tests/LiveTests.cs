/*
 * Drives chapter 1's live-stream level end to end through a Game harness that taps named UI paths,
 * plays stories, stubs server answers and raises events, then checks labels, open forms and the
 * requests the client sent. The long scenario test goes from the map bubble through the attribute
 * check, the choice of cards and the live itself, to the rewards and the closing level sync. Other
 * tests cover backing out, failing with no star and having too little vit. Further tests isolate
 * the score, star, card-stat and slot rules. Each test creates and disposes its own Game and must
 * call EnterHub before any helper, and LiveClosed is polled until every live form is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Config;
using DalveTec;
using DalveTec.Data;
using DalveTec.Language;
using DalveTec.UI;
using DalveTec.User;
using GarviRio;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Live-stream levels. Level 2 of chapter 1 is the live level: viewer 600, charm ×1.5, creative ×0.5, the
    /// others ×1, pre-live story 1002. The player of User/sync is level 1 (all four attributes 10) and owns 1003 (level
    /// 60, 5 stars), 1102 (level 10, 1 star) and 1001 (level 1, 1 star).
    /// </summary>
    public class LiveTests
    {
        /// <summary>
        /// Taps the city button on the main screen, waits until the level bubble exists, then calls
        /// Settle before returning so the caller's next tap lands on the map.
        /// </summary>
        private static void OpenMap(Game game)
        {
            Assert.Equal("ok", game.Touch("click", "UIMainButton1/btn_city"));
            game.StepUntil(() => game.Present("UILevel1/img_bubble"), "the level map");
            game.Settle();
        }

        // The live set of level 2 as UILevel1 opens it, for the rules of a single form.
        private static UILiveParam Level2()
        {
            // Built straight from the config tables rather than from LevelData, so no Level/sync
            // answer is needed before a form opens with it; LevelInfo carries only the id.
            return new UILiveParam()
            {
                m_curLiveType = UILiveType.level,
                m_levelChapterConfig = ChapterConfig.FindConfigByid(1),
                m_levelConfig = LevelConfig.FindConfigByid(2),
                m_levelInfo = new LevelInfo() { id = 2 },
            };
        }

        // Opens the live set of level 2 the way UILevel1 does, the player having cleared level 1.
        private static void OpenLiveSet(Game game)
        {
            // Stubs the level sync so level 1 has 3 stars and level 2 none; the 0.1 s wait lets
            // that answer reach LevelData before its NewChapterConfig, NewLevelConfig and
            // NewLevelInfo are read into the param.
            game.Answer("Level/sync", "{\"list\":[{\"id\":1,\"historyStar\":3},{\"id\":2,\"historyStar\":0}]}");
            game.Wait(0.1f);
            LevelData levels = GameEntry.Data.GetData<LevelData>();
            var param = new UILiveParam() { m_curLiveType = UILiveType.level, m_levelChapterConfig = levels.NewChapterConfig, m_levelConfig = levels.NewLevelConfig, m_levelInfo = levels.NewLevelInfo };
            // All four forms get the same param; only UISelect is waited on, because callers tap
            // its ready button next.
            UIExt.OpenUIForm<UIShadow>(GameEntry.UI);
            UIExt.OpenUIForm<UILiveScene>(GameEntry.UI, UIGroup.Default, false, param);
            UIExt.OpenUIForm<UISelect>(GameEntry.UI, UIGroup.Default, false, param);
            UIExt.OpenUIForm<UILiveLike>(GameEntry.UI, UIGroup.Default, false, param);
            game.StepUntil(() => GameEntry.UI.IsUIOpened<UISelect>(), "the live set");
        }

        /// <summary>
        /// True only when none of these eight live forms is open, so polling it after a close also
        /// catches a form left behind; UIReward is checked on its own where it matters.
        /// </summary>
        private static bool LiveClosed()
        {
            return !GameEntry.UI.IsUIOpened<UIShadow>() && !GameEntry.UI.IsUIOpened<UILiveScene>() && !GameEntry.UI.IsUIOpened<UISelect>()
                && !GameEntry.UI.IsUIOpened<UILiveLike>() && !GameEntry.UI.IsUIOpened<UILiveDesc>() && !GameEntry.UI.IsUIOpened<UILiveNpc>()
                && !GameEntry.UI.IsUIOpened<UILive>() && !GameEntry.UI.IsUIOpened<UILiveFail>();
        }

        [Fact]
        public void ALiveLevelGoesFromItsBubbleThroughCardsAndAGiftToTheStarRewards()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // Keeps the request behind every Level/result and Level/start answer, so the test
                // can check what the client sent and not only what it showed.
                var results = new List<DalveTec.Level.ResultRequest>();
                GameEntry.Event.Subscribe(CommonEventArgs<DalveTec.Level.ResultResponse>.EventId,
                    (sender, e) => results.Add(((CommonEventArgs<DalveTec.Level.ResultResponse>)e).data.request));
                var starts = new List<DalveTec.Level.StartRequest>();
                GameEntry.Event.Subscribe(CommonEventArgs<DalveTec.Level.StartResponse>.EventId,
                    (sender, e) => starts.Add(((CommonEventArgs<DalveTec.Level.StartResponse>)e).data.request));

                // Level 1 (a story) first, then the bubble of level 2 plays the pre-live story and opens the live set.
                OpenMap(game);
                // The first bubble is level 1's story; once it plays through, the map moves to
                // 1-2, and the second tap plays level 2's pre-live story before the live set
                // opens.
                game.Touch("click", "UILevel1/img_bubble");
                game.PlayStory();
                game.StepUntil(() => game.Label("UILevel1/txt_show") == "Chapter 1: Going Live 1-2", "the map of level 2");
                game.Settle();
                game.Touch("click", "UILevel1/img_bubble");
                game.PlayStory();
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UISelect>(), "the live set");
                Assert.True(GameEntry.UI.IsUIOpened<UIShadow>() && GameEntry.UI.IsUIOpened<UILiveScene>() && GameEntry.UI.IsUIOpened<UILiveLike>());
                Assert.Equal(LanguageManager.GetLanguage("level_2_live"), game.Label("UISelect/txt_taskname1"));
                // Pressing the third like marker shows its reward of 30; lifting the finger hides
                // the popup again.
                game.Touch("down", "UILiveLike/like(Clone)[2]/image_3");
                Assert.Equal("30", game.Label("UILiveLike/group2/spoils1(Clone)/txt_spoilsnumber1"));
                game.Touch("up", "UILiveLike/like(Clone)[2]/image_3");
                Assert.False(game.Present("UILiveLike/group2"));

                // The level's attributes, its two favourites and the base score 1.5×10 + 10 + 10 + 0.5×10.
                game.Touch("click", "UISelect/btn_ready");
                // Both conditions are polled together: the number node must be present and read
                // +40 before the attribute labels are checked.
                game.StepUntil(() => game.Present("UILiveDesc/number") && game.Label("UILiveDesc/txt_number") == "+40", "the base score");
                Assert.Equal("10", game.Label("UILiveDesc/charm/text_0"));
                // Only charm and skill, the level's two favourites, have their toggles on; humor
                // stays off.
                Assert.True(UnityPlayer.Program.Find("UILiveDesc/charm").GetComponent<Toggle>().isOn);
                Assert.True(UnityPlayer.Program.Find("UILiveDesc/skill").GetComponent<Toggle>().isOn);
                Assert.False(UnityPlayer.Program.Find("UILiveDesc/humor").GetComponent<Toggle>().isOn);
                // The same 40 must reach the like bar, shown there without the plus sign.
                game.StepUntil(() => game.Label("UILiveLike/txt_number") == "40", "the base score on the like bar");

                // The owned cards, strongest first; a held card shows its stats; two clicks fill two slots.
                game.Touch("click", "UILiveDesc/btn_select");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UILiveNpc>(), "UILiveNpc after the scene's animation");
                game.Wait(0.1f);
                // Levels 60, 10 and 1 belong to 1003, 1102 and 1001, so the list is strongest
                // first.
                Assert.Equal(new[] { "60", "10", "1" }, Enumerable.Range(0, 3).Select(i => game.Label($"UILiveNpc/head(Clone)[{i}]/txt_lv_number2")));
                Button live = UnityPlayer.Program.Find("UILiveNpc/btn_live").GetComponent<Button>();
                // With no slot filled the live button stays disabled.
                Assert.False(live.interactable);
                // A press held 0.6 s opens 1102's stats: 60/50/90/60 × 1.45 gives 87, 72.5, 130.5
                // and 87, shown as 87, 73, 131 and 87.
                game.Touch("down", "UILiveNpc/head(Clone)[1]/img_npc");
                game.Wait(0.6f);
                Assert.Equal(new[] { "87", "73", "131", "87" }, new[] { "charm", "skill", "humor", "creative" }.Select(a => game.Label($"UILiveNpc/group5/txt_{a}number2")));
                game.Touch("up", "UILiveNpc/head(Clone)[1]/img_npc");
                Assert.False(game.Present("UILiveNpc/group5"));
                game.Touch("click", "UILiveNpc/head(Clone)[1]/img_npc");
                game.Touch("click", "UILiveNpc/head(Clone)[2]/img_npc");
                // The charm total sums the chosen cards, 87 from 1102 plus 60 from 1001 = 147, and
                // with cards chosen the button is enabled.
                Assert.Equal("147", game.Label("UILiveNpc/txt_charmnumber1"));
                Assert.True(live.interactable);

                game.Touch("click", "UILiveNpc/btn_live");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UILive>(), "UILive after Level/start");
                // Exactly one Level/start went out, listing the cards in the order they were
                // clicked.
                Assert.Equal(new List<int> { 1102, 1001 }, Assert.Single(starts).appendCards);
                Assert.False(GameEntry.UI.IsUIOpened<UILiveNpc>());

                // Two cards: the timer runs 2 × init_time (4 s); comments come in, and a tapped gift adds 5% of the 600 viewers.
                game.Wait(4);
                // After 4 s the greed bar is about half full; the range allows for the size of the
                // simulated frame steps.
                Assert.InRange(UnityPlayer.Program.Find("UILive/img_greedbar").GetComponent<Image>().fillAmount, 0.45f, 0.55f);
                // Gifts appear only after some time, so the test waits for the red dot; a chat
                // entry must be shown by then.
                game.StepUntil(() => game.Present("UILive/group2/gift(Clone)/img_reddot"), "a gift");
                Assert.True(game.Present("UILive/grid_chat/chat(Clone)"));
                game.Touch("click", "UILive/group2/gift(Clone)/img_reddot");
                // 30 viewers is 5% of the level's 600.
                game.StepUntil(() => game.Label("UILive/txt_score") == "+30", "the gift's viewers");
                game.StepUntil(() => game.Present("UILive/btn_select"), "the end of the live", 40);
                // The like bar ends on the final viewer count.
                Assert.Equal("624", game.Label("UILiveLike/txt_number"));

                // 40 + 379 (1102) + 175 (1001) + 30 = 624 of 600: three stars, all three star rewards and the cards' exp.
                game.Touch("click", "UILive/btn_select");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIReward>(), "UIReward after Level/result");
                // Two results: the first was sent when level 1's story was cleared, the second is
                // level 2's live.
                Assert.Equal(new[] { 1, 2 }, results.Select(r => r.id));
                DalveTec.Level.ResultRequest result = results[1];
                // 624 / 600 = 1.04, at or above the full share, so three stars, and LevelData
                // keeps 3 as level 2's best.
                Assert.Equal(new[] { 2, 624, 3 }, new[] { result.id, result.finalViewer, result.finalStar });
                Assert.Equal(3, GameEntry.Data.GetData<LevelData>().FindLevel(2).historyStar);
                game.StepUntil(() => game.Present("UIReward/btn_done"), "the done button", 40);
                // Each of the three star rewards shows its amount, and all three have their good1
                // node.
                Assert.Equal(new[] { "200", "3", "30" }, Enumerable.Range(0, 3).Select(i => game.Label($"UIReward/spoils1(Clone)[{i}]/spoils2(Clone)/txt_spoilsnumber1")));
                Assert.Equal(3, Enumerable.Range(0, 3).Count(i => game.Present($"UIReward/spoils1(Clone)[{i}]/spoils2(Clone)/good1")));
                // Waits for the second card's exp text; both cards gained +100, 1102 going from
                // level 10 to 11 and 1001 from 1 to 2.
                game.StepUntil(() => game.Label("UIReward/headbig(Clone)[1]/txt_levelup") == "+100", "the cards' exp");
                Assert.Equal(new[] { "11", "2" }, Enumerable.Range(0, 2).Select(i => game.Label($"UIReward/headbig(Clone)[{i}]/txt_cardgradebig")));
                Assert.Equal("+100", game.Label("UIReward/headbig(Clone)[0]/txt_levelup"));

                // Done closes the live; LevelFinish has the map sync the levels again.
                int syncs = 0;
                // Subscribed only now, so the count starts at the done tap and the wait below
                // expects it to reach one.
                GameEntry.Event.Subscribe(CommonEventArgs<DalveTec.Level.SyncResponse>.EventId, (sender, e) => syncs++);
                game.Touch("click", "UIReward/btn_done");
                game.StepUntil(() => LiveClosed() && !GameEntry.UI.IsUIOpened<UIReward>(), "the live to close");
                game.StepUntil(() => syncs == 1, "Level/sync after LevelFinish");
                // The map is back with its bubble, and the run must end without errors recorded by
                // the harness.
                Assert.True(game.Present("UILevel1/img_bubble"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void BackFromTheAttributesAsksFirstAndThenClosesTheLive()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                OpenLiveSet(game);
                game.Touch("click", "UISelect/btn_ready");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UILiveDesc>(), "UILiveDesc");
                // The first back only asks, with text 200004; cancel must leave both the
                // attributes and the scene open.
                game.Touch("click", "UILiveDesc/btn_back");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the confirm dialog");
                Assert.Equal(LanguageManager.GetLanguage("200004"), game.Label("UIDialogOkCancle/txt_after"));
                game.Touch("click", "UIDialogOkCancle/btn_cancle");
                game.Wait(0.5f);
                Assert.True(GameEntry.UI.IsUIOpened<UILiveDesc>() && GameEntry.UI.IsUIOpened<UILiveScene>());

                // A second back, agreed this time, must close every live form.
                game.Touch("click", "UILiveDesc/btn_back");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the confirm dialog again");
                game.Touch("click", "UIDialogOkCancle/btn_agree");
                game.StepUntil(LiveClosed, "the live to close");
            }
        }

        [Fact]
        public void NoStarOpensUILiveFailWhoseDoneClosesTheLive()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                var results = new List<DalveTec.Level.ResultRequest>();
                GameEntry.Event.Subscribe(CommonEventArgs<DalveTec.Level.ResultResponse>.EventId,
                    (sender, e) => results.Add(((CommonEventArgs<DalveTec.Level.ResultResponse>)e).data.request));
                OpenLiveSet(game);
                game.Touch("click", "UISelect/btn_ready");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UILiveDesc>(), "UILiveDesc");
                game.Touch("click", "UILiveDesc/btn_select");
                game.StepUntil(() => game.Present("UILiveNpc/head(Clone)[2]"), "the cards");
                // Only 1001, the third row, is chosen.
                game.Touch("click", "UILiveNpc/head(Clone)[2]/img_npc");
                game.Touch("click", "UILiveNpc/btn_live");
                game.StepUntil(() => game.Present("UILive/btn_select"), "the end of the live", 40);

                // 40 + 175 (1001) = 215 of 600 even with a gift (+30) is under 60%.
                game.Touch("click", "UILive/btn_select");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UILiveFail>(), "UILiveFail");
                // The result is still sent, with 0 stars: 215 + 30 = 245 of 600 is about 41%. No
                // reward form opens and level 2's best stays 0.
                Assert.Equal(0, Assert.Single(results).finalStar);
                Assert.False(GameEntry.UI.IsUIOpened<UIReward>());
                Assert.Equal(0, GameEntry.Data.GetData<LevelData>().FindLevel(2).historyStar);
                game.Touch("click", "UILiveFail/btn_done");
                game.StepUntil(LiveClosed, "the live to close");
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void TooLittleVitForAFirstClearAsksToBuyVit()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                OpenMap(game);
                var inquiries = new List<int>();
                GameEntry.Event.Subscribe(CommonEventArgs<QueryPurchaseStatusResponse>.EventId,
                    (sender, e) => inquiries.Add(((CommonEventArgs<QueryPurchaseStatusResponse>)e).data.request.storeId));
                // Makes level 2 the next level, as OpenLiveSet does.
                game.Answer("Level/sync", "{\"list\":[{\"id\":1,\"historyStar\":3},{\"id\":2,\"historyStar\":0}]}");
                // Puts the vit recovery finish 58 × 300000 ms after the server stamp, which leaves
                // CurrentVit at 2 as asserted below.
                long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                game.Answer("User/sync_simple", "{\"UserData\":{\"id\":10001,\"level\":1,\"name\":\"Player\",\"currExp\":0,\"serverTimeStamp\":" + now
                    + ",\"viRecoverFinishStamp\":" + (now + 300000L * 58) + ",\"signInInfo\":{\"id\":1,\"status\":0,\"time\":0}}}");
                game.StepUntil(() => game.Label("UILevel1/txt_show") == "Chapter 1: Going Live 1-2", "the map of level 2");
                game.Settle();
                Assert.Equal(2, GameEntry.Data.GetData<UserData>().CurrentVit);

                // With too little vit the bubble opens the 200003 dialog, and neither the pre-live
                // story nor the live set opens.
                game.Touch("click", "UILevel1/img_bubble");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the vit dialog");
                Assert.Equal(LanguageManager.GetLanguage("200003"), game.Label("UIDialogOkCancle/txt_after"));
                Assert.False(GameEntry.UI.IsUIOpened<UIPlot>() || GameEntry.UI.IsUIOpened<UISelect>());
                game.Touch("click", "UIDialogOkCancle/btn_agree");
                // Agreeing must send exactly one purchase status query, for store 2.
                game.StepUntil(() => inquiries.Count > 0, "User/queryPurchaseStatus");
                Assert.Equal(new[] { 2 }, inquiries);
            }
        }

        [Fact]
        public void TheBaseScoreIsTheLevelFactorsTimesThePlayersAttributes()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                UserData user = GameEntry.Data.GetData<UserData>();
                // At player level 1 every attribute is 10, so level 2 scores 15 + 10 + 10 + 5 =
                // 40.
                user.CalcLevelBaseScore(2);
                Assert.Equal(1.5f * 10 + 10 + 10 + 0.5f * 10, user.lastLevelScore);
                // At level 3 each attribute is 20 here, so the score doubles to 80; AddLevelScore
                // adds to the stored score, giving 80 + 5 = 85.
                user.level = 3;
                user.CalcLevelBaseScore(2);
                Assert.Equal(1.5f * 20 + 20 + 20 + 0.5f * 20, user.lastLevelScore);
                user.AddLevelScore(5);
                Assert.Equal(85f, user.lastLevelScore);
            }
        }

        [Fact]
        public void StarsAreSixtyEightyAndAHundredPercentOfTheLevelsViewers()
        {
            // GetStart is private, so it is called by reflection on a UILive built without opening
            // it as a form.
            MethodInfo stars = typeof(UILive).GetMethod("GetStart", BindingFlags.NonPublic | BindingFlags.Instance);
            var live = new UILive();
            // Each boundary counts as reached: 0.59 gives no star, 0.6 one, 0.8 two and 1 three.
            // Shares above 1, such as 1.5, stay at 3.
            int[] got = new[] { 0f, 0.59f, 0.6f, 0.79f, 0.8f, 0.99f, 1f, 1.5f }.Select(share => (int)stars.Invoke(live, new object[] { share })).ToArray();
            Assert.Equal(new[] { 0, 0, 1, 1, 2, 2, 3, 3 }, got);
        }

        [Fact]
        public void ACardsStatsAreItsConfigTimesItsLevelStarAndStageFactors()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // Opened alone with Level2's param, without the rest of the live set.
                UIExt.OpenUIForm<UILiveNpc>(GameEntry.UI, UIGroup.Default, false, Level2());
                game.StepUntil(() => game.Present("UILiveNpc/head(Clone)[2]"), "the cards");
                var stats = new List<string[]>();
                for (int i = 0; i < 3; i++)
                {
                    // Each card's popup needs a press held 0.6 s, and releasing hides it before
                    // the next card is pressed.
                    game.Touch("down", $"UILiveNpc/head(Clone)[{i}]/img_npc");
                    game.Wait(0.6f);
                    stats.Add(new[] { "charm", "skill", "humor", "creative" }.Select(a => game.Label($"UILiveNpc/group5/txt_{a}number2")).ToArray());
                    game.Touch("up", $"UILiveNpc/head(Clone)[{i}]/img_npc");
                }
                // 1003: 140/110/80/80 × 3.95 (level 60) × 1.5 (5 stars); 1102: 60/50/90/60 × 1.45 (level 10); 1001: as configured.
                Assert.Equal(new[] { "830", "652", "474", "474" }, stats[0]);
                // Halves round up: 829.5 shows as 830 and 651.75 as 652 for 1003, and 72.5 as 73
                // and 130.5 as 131 for 1102.
                Assert.Equal(new[] { "87", "73", "131", "87" }, stats[1]);
                Assert.Equal(new[] { "60", "40", "30", "30" }, stats[2]);
            }
        }

        [Fact]
        public void UILiveNpcSortsByTheTogglesAndFillsAtMostThreeSlotsThatAClickFreesAgain()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // Adds 1101 as a fourth card, one more than the three slots.
                GameEntry.Data.GetData<CardData>().AddCard(1101, false);
                UIExt.OpenUIForm<UILiveNpc>(GameEntry.UI, UIGroup.Default, false, Level2());
                game.StepUntil(() => game.Present("UILiveNpc/head(Clone)[3]"), "the cards");
                // Each entry reads level/card id, the id taken from the CardItem behind the row.
                Func<string[]> order = () => Enumerable.Range(0, 4).Select(i => game.Label($"UILiveNpc/head(Clone)[{i}]/txt_lv_number2")
                    + "/" + UnityPlayer.Program.Find($"UILiveNpc/head(Clone)[{i}]").GetComponent<UILiveNpc.CardItem>().CardInfo.id).ToArray();

                // By the sum first; 1001 and 1101 (both rare 2, both 160 in all) part by humor (30/60) and by charm (60/40).
                Assert.Equal(new[] { "60/1003", "10/1102" }, order().Take(2));
                // Only the tied pair swaps under either toggle; 1003 and 1102 stay first because
                // their sums are higher.
                game.Touch("click", "UILiveNpc/tog_humor");
                Assert.Equal(new[] { "60/1003", "10/1102", "1/1101", "1/1001" }, order());
                game.Touch("click", "UILiveNpc/tog_charm");
                Assert.Equal(new[] { "60/1003", "10/1102", "1/1001", "1/1101" }, order());

                Button live = UnityPlayer.Program.Find("UILiveNpc/btn_live").GetComponent<Button>();
                // Clicking all four rows fills the three slots in list order; the fourth click
                // leaves 1101 unselected.
                for (int i = 0; i < 4; i++)
                {
                    game.Touch("click", $"UILiveNpc/head(Clone)[{i}]/img_npc");
                }
                Func<string[]> slots = () => Enumerable.Range(0, 3).Select(i => game.Label($"UILiveNpc/headbig(Clone)[{i}]/txt_lv_number")).ToArray();
                Assert.Equal(new[] { "60", "10", "1" }, slots());
                Assert.False(game.Present("UILiveNpc/head(Clone)[3]/img_selected"));
                Assert.True(live.interactable);

                // A selected card clicked again frees its slot; a filled slot clicked frees it and its card.
                game.Touch("click", "UILiveNpc/head(Clone)[1]/img_npc");
                Assert.Equal(new[] { "60", "", "1" }, slots());
                // The freed middle slot is the first empty one, so 1101 goes there and not after
                // the filled ones.
                game.Touch("click", "UILiveNpc/head(Clone)[3]/img_npc");
                Assert.Equal(new[] { "60", "1", "1" }, slots());
                // Freeing slot 0 also clears the selected mark on 1003's row.
                game.Touch("click", "UILiveNpc/headbig(Clone)[0]/img_npc");
                Assert.Equal(new[] { "", "1", "1" }, slots());
                Assert.False(game.Present("UILiveNpc/head(Clone)[0]/img_selected"));
                game.Touch("click", "UILiveNpc/headbig(Clone)[1]/img_npc");
                game.Touch("click", "UILiveNpc/headbig(Clone)[2]/img_npc");
                // With every slot empty again the live button is disabled.
                Assert.False(live.interactable);
            }
        }
    }
}
