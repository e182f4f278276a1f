/*
 * Tests the story player and the level map. Expected lines are computed by walking a story's state
 * template JSON. The line UIPlot shows is read, and a story is played while its typed-out lines
 * are merged into whole ones. Level/result requests are recorded from the call on. The tests cover
 * the prologue and clicks, autoplay and the history panel, and the skip button with its
 * confirmation. They also cover map layout, level results, locked levels and replays, LevelData
 * totals, and how the state machine moves on finish and on selection events.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalveTec.CustomData;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Language;
using DalveTec.Procedures;
using DalveTec.UI;
using GarviRio;
using HutongGames.PlayMaker;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StoryTests
    {
        // The texts a story shows on its way from the start state, taking the given option at a selection.
        private static List<string> StoryLines(int storyId, int option)
        {
            // The story's resource path, from StoryConfig, names an .asset file under the data
            // root that parses as JSON.
            string resource = Config.StoryConfig.FindConfigBystory_id(storyId).resource;
            JObject template = JObject.Parse(File.ReadAllText(Path.Combine(UnityPlayer.Launcher.FindDataRoot(), "Assets", resource + ".asset")));
            // ToDictionary throws if two states share a name.
            var states = template["states"].ToDictionary(s => (string)s["name"]);
            var lines = new List<string>();
            // Without a startState, the walk begins at the first listed state.
            string name = (string)template["startState"] ?? (string)template["states"][0]["name"];
            while (name != null && states.TryGetValue(name, out JToken state))
            {
                // A state without actions adds nothing. Only actions with a non-empty dialogID add
                // a line, so waits and selections add none.
                foreach (JToken action in state["actions"] ?? new JArray())
                {
                    string dialogId = (string)action["fields"]?["dialogID"];
                    if (!string.IsNullOrEmpty(dialogId))
                    {
                        // {name} is replaced with UserData's name, matching what the player sees.
                        lines.Add(LanguageManager.GetLanguage(dialogId).Replace("{name}", GameEntry.Data.GetData<UserData>().name));
                    }
                }
                JToken transitions = state["transitions"];
                // FINISHED wins over a selection. option is zero-based, so option 0 follows
                // SELECT_1 and option 1 follows SELECT_2. A state with neither ends the walk with
                // name null.
                name = (string)transitions?["FINISHED"] ?? (string)transitions?["SELECT_" + (option + 1)];
            }
            return lines;
        }

        private static string ShownLine()
        {
            // The labels are tried in this fixed order, so when two show at once the earlier one
            // is returned.
            foreach (string path in new[] { "UIPlot/txt_aside", "UIPlot/img_think", "UIPlot/txt_myspeak", "UIPlot/txt_npcspeak", "UIPlot/txt_myangry", "UIPlot/txt_npcangry" })
            {
                GameObject label = UnityPlayer.Program.Find(path);
                if (label != null && label.activeInHierarchy && !string.IsNullOrEmpty(label.GetComponent<Text>().text))
                {
                    return label.GetComponent<Text>().text;
                }
            }
            // null when no listed label is active with text, for example before the first line or
            // after UIPlot closes.
            return null;
        }

        // Clicks the scene until UIPlot closes, holding the given option down when a selection shows; returns the lines seen.
        private static List<string> PlayStory(Game game, int option)
        {
            var seen = new List<string>();
            game.PlayStory(option, () =>
            {
                string line = ShownLine();
                // Lines are typed out a few characters at a time, so a text that extends the last
                // one replaces it. A text the last one already starts with is ignored, and
                // anything else is a new line. For example, with "Hel" seen, "Hello" replaces it,
                // "He" is ignored and "Bye" is appended.
                if (line != null && seen.Count > 0 && line.StartsWith(seen[seen.Count - 1]))
                {
                    seen[seen.Count - 1] = line;
                }
                else if (line != null && (seen.Count == 0 || !seen[seen.Count - 1].StartsWith(line)))
                {
                    seen.Add(line);
                }
            });
            return seen;
        }

        private static void OpenMap(Game game)
        {
            Assert.Equal("ok", game.Touch("click", "UIMainButton1/btn_city"));
            // Waits for the bubble, Ben's icon and enabled UI events. The two-second wait that
            // follows adds time past the moment they first appear.
            game.StepUntil(() => UnityPlayer.Program.Find("UILevel1/img_bubble") != null && UnityPlayer.Program.Find("UILevel1/Ben") != null
                && GameEntry.UI.UIEventEnabled, "the level map with its bubble and Ben's icon revealed");
            game.Wait(2f);
        }

        private static void OpenStory(Game game, int storyId)
        {
            // Opens UIPlot directly with a story id, without going through a level.
            UIExt.OpenUIForm<UIPlot>(GameEntry.UI, new UIPlot.StoryData() { id = storyId });
            game.StepUntil(() => ShownLine() != null, "the first line of story " + storyId);
        }

        // The Level/result answers the game handles from now on.
        private static List<DalveTec.Level.ResultRequest> Results()
        {
            var results = new List<DalveTec.Level.ResultRequest>();
            // The subscription lives from this call on, and the returned list fills as responses
            // are handled. Call it before the action whose result is wanted. Each entry is the
            // request carried back in its response.
            GameEntry.Event.Subscribe(DalveTec.CommonEventArgs<DalveTec.Level.ResultResponse>.EventId,
                (sender, e) => results.Add(((DalveTec.CommonEventArgs<DalveTec.Level.ResultResponse>)e).data.request));
            return results;
        }

        /// <summary>
        /// A new player taps the start screen, confirms a name in UIName, and lands in the
        /// prologue. The prologue is the dialog of level config 0, and it shows the same lines as
        /// its template walk with the first option. After it, the hub opens and the story is marked
        /// played in GameData.
        /// </summary>
        [Fact]
        public void NewPlayerPlaysThePrologueToItsEndAndEntersTheHub()
        {
            using (var game = new Game())
            {
                // Waits for a non-empty server code, not just the form, before tapping.
                game.StepUntil(() => game.Form<UIStart>() != null && game.Form<UIStart>().m_txtServerCode.text != "", "the Start screen");
                game.Touch("click", "UIStart/img_basemap");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIName>(), "UIName");
                game.Touch("click", "UIName/but_confirm");
                game.StepUntil(() => GameEntry.Procedure.CurrentProcedure is ProcedureForeword && ShownLine() != null, "the prologue");

                int prologue = Config.LevelConfig.FindConfigByid(0).dialog;
                List<string> seen = PlayStory(game, 0);

                Assert.Equal(StoryLines(prologue, 0), seen);
                game.StepUntil(() => GameEntry.Procedure.CurrentProcedure is ProcedureMain && game.Form<UIHome>() != null, "the hub");
                Assert.True(GameEntry.CustomData.GetCustomData<GameData>().HasPlayedStory(prologue));
            }
        }

        [Fact]
        public void AClickCompletesTheLineThenGoesOnAndAutoPlayGoesOnAloneAndIsRemembered()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                List<string> lines = StoryLines(1001, 0);
                OpenStory(game, 1001);
                // Right after opening, the shown text is not yet the whole first line.
                Assert.NotEqual(lines[0], ShownLine());

                game.Touch("click", "UIPlot/img_scenes");
                game.Wait(0.1f);
                Assert.Equal(lines[0], ShownLine());
                game.Touch("click", "UIPlot/img_scenes");
                // lines[1].StartsWith accepts the second line at any point of its typing. The !=
                // check rules out the first line itself when it happens to be a prefix of the
                // second.
                game.StepUntil(() => ShownLine() != null && lines[1].StartsWith(ShownLine()) && ShownLine() != lines[0], "the second line");

                Assert.Equal("ok", game.Touch("click", "UIPlot/tog_autoplay"));
                // Autoplay is stored in PlayerPrefs under UIPLOT_AUTO_PLAY, which is why it is
                // back on after reopening below.
                Assert.Equal(1, PlayerPrefs.GetInt("UIPLOT_AUTO_PLAY", 0));
                game.StepUntil(() => ShownLine() == lines[2], "the third line without a click", 5);

                Assert.Equal("ok", game.Touch("click", "UIPlot/tog_details"));
                Assert.True(UnityPlayer.Program.Find("UIPlot/img_white").GetComponent<Image>().enabled);
                Assert.Equal(Vector2.zero, ((RectTransform)UnityPlayer.Program.Find("UIPlot/details").transform).anchoredPosition);
                List<string> history = UnityPlayer.Program.Find("UIPlot/details/Content").GetComponentsInChildren<Text>()
                    .Where(t => t.name == "txt_aside2" || t.name == "txt_allspeak").Select(t => t.text).ToList();
                // The history holds exactly the three lines seen so far, in order.
                Assert.Equal(lines.Take(3), history);

                game.Form<UIPlot>().Close();
                game.Wait(0.1f);
                OpenStory(game, 1001);
                Assert.True(UnityPlayer.Program.Find("UIPlot/tog_autoplay").GetComponent<Toggle>().isOn);
                // The details overlay does not carry over to a reopened story.
                Assert.False(UnityPlayer.Program.Find("UIPlot/img_white").GetComponent<Image>().enabled);
            }
        }

        /// <summary>
        /// The skip button shows for a story already played, or for any story once the GM switch is
        /// on. Skipping asks first, and cancelling keeps the story open. A skipped story still
        /// raises the finish event, and played stories are saved through User/syncCustom.
        /// </summary>
        [Fact]
        public void SkipShowsForAPlayedStoryOrWithTheGmSwitchAndAsksFirst()
        {
            using (var game = new Game())
            {
                // GameEntry.AllowSkipStory is static, so the finally resets it for later tests
                // even when an assert here fails.
                try
                {
                    game.EnterHub();
                    var finished = new List<int>();
                    GameEntry.Event.Subscribe(OnStoryFinishedEventArgs.EventID, (s, e) => finished.Add(((OnStoryFinishedEventArgs)e).StoryData.id));

                    var saved = new List<string>();
                    // Only custom data whose hashKey ends in GameData is kept, and its content is
                    // searched for the story id below.
                    GameEntry.Event.Subscribe(DalveTec.CommonEventArgs<DalveTec.User.SyncCustomResponse>.EventId, (s, e) => saved.AddRange(
                        ((DalveTec.CommonEventArgs<DalveTec.User.SyncCustomResponse>)e).data.request.data.Where(c => c.hashKey.EndsWith("GameData")).Select(c => c.content)));

                    OpenStory(game, 1001);
                    Assert.Null(UnityPlayer.Program.Find("UIPlot/btn_end"));
                    PlayStory(game, 1);
                    Assert.True(GameEntry.CustomData.GetCustomData<GameData>().HasPlayedStory(1001));
                    game.StepUntil(() => saved.Any(content => content.Contains("1001")), "User/syncCustom with the played story");

                    OpenStory(game, 1001);
                    Assert.Equal("ok", game.Touch("click", "UIPlot/btn_end"));
                    game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the confirm dialog");
                    Assert.Equal(LanguageManager.GetLanguage("200004"), game.Label("UIDialogOkCancle/txt_after"));
                    game.Touch("click", "UIDialogOkCancle/btn_cancle");
                    game.Wait(0.1f);
                    Assert.True(GameEntry.UI.IsUIOpened<UIPlot>());
                    game.Touch("click", "UIPlot/btn_end");
                    game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the confirm dialog");
                    game.Touch("click", "UIDialogOkCancle/btn_agree");
                    // finished reaching 2 shows the skipped play raised the finish event, as the
                    // one played to its end did.
                    game.StepUntil(() => !GameEntry.UI.IsUIOpened<UIPlot>() && finished.Count == 2, "the skipped story to close");

                    // Story 1003 has not been played, so only the GM switch below makes btn_end
                    // appear, inside the already open UIPlot.
                    OpenStory(game, 1003);
                    Assert.Null(UnityPlayer.Program.Find("UIPlot/btn_end"));
                    game.Touch("click", "UIGM/img_trigger");
                    game.Touch("click", "UIGM/btn_open_skip_story");
                    game.Wait(0.1f);
                    Assert.NotNull(UnityPlayer.Program.Find("UIPlot/btn_end"));
                }
                finally
                {
                    GameEntry.AllowSkipStory = false;
                }
            }
        }

        /// <summary>
        /// The map opens on chapter 1 at level 1-1 of 3. The bubble sits on landmark0 and Ben's
        /// head on landmark1. landmark1 is placed at scene 2's point from the chapter's position
        /// file, 80 lower, and Home closes the map.
        /// </summary>
        [Fact]
        public void CityOpensTheMapOfTheCurrentChapterAndHomeClosesIt()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                OpenMap(game);

                Assert.Equal("Chapter 1: Going Live 1-1", game.Label("UILevel1/txt_show"));
                Assert.Equal("1/3", game.Label("UILevel1/txt_show_number"));
                Assert.NotNull(UnityPlayer.Program.Find("UILevel1/landmark0/img_bubble"));
                Assert.Equal("-2", game.Label("UILevel1/landmark0/txt_hp_samll"));
                Assert.NotNull(UnityPlayer.Program.Find("UILevel1/landmark1/Ben/img_head"));
                // The chapter's position file maps location keys to points, and scene 2's location
                // picks one.
                JToken point = JObject.Parse(File.ReadAllText(Path.Combine(UnityPlayer.Launcher.FindDataRoot(), "Assets", Config.ChapterConfig.FindConfigByid(1).position)))["points"][Config.SceneConfig.FindConfigByid(2).location];
                // A point (300, 500) puts landmark1 at (300, 420, 0).
                Assert.Equal(new Vector3((float)point["x"], (float)point["y"] - 80, 0), UnityPlayer.Program.Find("UILevel1/landmark1").transform.localPosition);

                Assert.Equal("ok", game.Touch("click", "UILevel1/home"));
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UILevel1>(), "the map to close");
            }
        }

        /// <summary>
        /// The bubble of level 1 plays story 1001, whose lines match the template walk. One
        /// Level/result for level 1 with three stars follows. LevelData then moves to level 2, and
        /// the map shows 1-2 with the bubble on landmark1.
        /// </summary>
        [Fact]
        public void AStoryLevelPlaysItsStoryThenSendsTheResultAndTheMapMovesOn()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                OpenMap(game);
                List<DalveTec.Level.ResultRequest> results = Results();

                game.Touch("click", "UILevel1/img_bubble");
                game.StepUntil(() => ShownLine() != null, "the level's story");
                Assert.Equal(StoryLines(1001, 0), PlayStory(game, 0));

                LevelData levels = GameEntry.Data.GetData<LevelData>();
                game.StepUntil(() => levels.NewLevelConfig.id == 2, "Level/result and Level/sync");
                Assert.Equal(3, levels.FindLevel(1).historyStar);
                // Assert.Single fails unless exactly one result came, and returns it for the id
                // check.
                Assert.Equal(1, Assert.Single(results).id);
                Assert.Equal(3, results[0].finalStar);
                game.StepUntil(() => game.Label("UILevel1/txt_show") == "Chapter 1: Going Live 1-2", "the map of level 2");
                Assert.NotNull(UnityPlayer.Program.Find("UILevel1/landmark1/img_bubble"));
            }
        }

        /// <summary>
        /// With no vit, the bubble brings up the 200003 dialog, and agreeing starts no story. After
        /// a sync that makes level 3 current, the bubble opens UIUnlockTips with the subscribers
        /// toast instead. Its redo button then opens the replay list and closes the tips.
        /// </summary>
        [Fact]
        public void ALevelLockedBySubscribersOpensTheTipsAndTooLittleVitAsksToBuy()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                OpenMap(game);
                long now = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                // Recovery is set to end 100 days (100 × 86,400,000 ms) after the server
                // timestamp. With that, CurrentVit reads 0, as asserted below.
                game.Answer("User/sync_simple", "{\"UserData\":{\"id\":10001,\"level\":1,\"name\":\"Player\",\"currExp\":0,\"serverTimeStamp\":" + now
                    + ",\"viRecoverFinishStamp\":" + (now + 86400000L * 100) + ",\"signInInfo\":{\"id\":1,\"status\":0,\"time\":0}}}");
                game.Wait(0.1f);
                Assert.Equal(0, GameEntry.Data.GetData<UserData>().CurrentVit);

                game.Touch("click", "UILevel1/img_bubble");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the vit dialog");
                Assert.Equal(LanguageManager.GetLanguage("200003"), game.Label("UIDialogOkCancle/txt_after"));
                game.Touch("click", "UIDialogOkCancle/btn_agree");
                game.Wait(0.1f);
                Assert.False(GameEntry.UI.IsUIOpened<UIPlot>());

                game.Answer("Level/sync", "{\"list\":[{\"id\":1,\"historyStar\":3},{\"id\":2,\"historyStar\":3},{\"id\":3,\"historyStar\":0}]}");
                game.StepUntil(() => game.Label("UILevel1/txt_show") == "Chapter 1: Going Live 1-3", "the map of level 3");
                game.Touch("click", "UILevel1/img_bubble");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIUnlockTips>(), "UIUnlockTips");
                // The toast text is the UILevel_unlock language entry with 100 passed as its
                // argument.
                game.StepUntil(() => game.Toast(LanguageManager.GetLanguage("UILevel_unlock", true, 100)), "the subscribers toast");
                Assert.False(GameEntry.UI.IsUIOpened<UIPlot>());
                Assert.Equal("ok", game.Touch("click", "UIUnlockTips/btn_redo"));
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIChapter1>() && !GameEntry.UI.IsUIOpened<UIUnlockTips>(), "the replay list from the tips");
            }
        }

        /// <summary>
        /// After a sync with stars 3, 2 and 0, the chapter list shows a paragraph for each of the
        /// first two levels. Level 2 shows two of three likes. Replaying level 1's story sends a
        /// Level/result for it with three stars.
        /// </summary>
        [Fact]
        public void EventsListsTheClearedLevelsAndReplaysAStoryLevelWithItsResult()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                game.Answer("Level/sync", "{\"list\":[{\"id\":1,\"historyStar\":3},{\"id\":2,\"historyStar\":2},{\"id\":3,\"historyStar\":0}]}");
                game.Wait(0.1f);
                // Recorded only after the sync answer, so results hold just the replay's request.
                List<DalveTec.Level.ResultRequest> results = Results();

                Assert.Equal("ok", game.Touch("click", "UIHome/btn_event"));
                game.StepUntil(() => UnityPlayer.Program.Find("UIChapter1/img_chapter") != null, "the chapter list");
                game.Touch("click", "UIChapter1/img_chapter");
                game.StepUntil(() => UnityPlayer.Program.Find("UIChapter1/paragraph(Clone)[1]") != null, "the cleared levels");
                // Level 3 has historyStar 0, so only levels 1 and 2 get a paragraph.
                Assert.Null(UnityPlayer.Program.Find("UIChapter1/paragraph(Clone)[2]"));
                Assert.NotNull(UnityPlayer.Program.Find("UIChapter1/paragraph(Clone)[0]/story"));
                GameObject live = UnityPlayer.Program.Find("UIChapter1/paragraph(Clone)[1]");
                // Level 2's two stars enable the first two of its three img_like_pink images.
                Assert.Equal(new[] { true, true, false }, live.GetComponentsInChildren<Image>().Where(i => i.name == "img_like_pink").Select(i => i.enabled));

                game.Touch("click", "UIChapter1/paragraph(Clone)[0]/img_white");
                game.StepUntil(() => ShownLine() != null, "the replayed story");
                PlayStory(game, 1);
                game.StepUntil(() => results.Count == 1, "Level/result of the replay");
                Assert.Equal(1, results[0].id);
                Assert.Equal(3, results[0].finalStar);
            }
        }

        /// <summary>
        /// Stars in chapter 1 add up: 3 + 2 + 0 = 5, so it is unfinished and a level below three
        /// stars exists. A worse result for level 2 (1 star) keeps its best of 2 but takes the new
        /// viewer count 650. After level 3 is cleared with 3 stars, the chapter is finished at 3 +
        /// 2 + 3 = 8.
        /// </summary>
        [Fact]
        public void LevelDataKeepsTheBestResultAndCountsTheChapterStars()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                LevelData levels = GameEntry.Data.GetData<LevelData>();
                game.Answer("Level/sync", "{\"list\":[{\"id\":1,\"historyStar\":3},{\"id\":2,\"historyStar\":2,\"historyStore\":500},{\"id\":3,\"historyStar\":0}]}");
                // These asserts follow Answer with no step in between, so LevelData has taken the
                // sync by the time Answer returns.
                Assert.Equal(3, levels.NewLevelConfig.id);
                Assert.Equal(1, levels.NewChapterConfig.id);
                Assert.Equal(5, levels.GetChapterTotalStarCount(1));
                Assert.False(levels.GetChapterFinishById(1));
                Assert.True(levels.IsExistNoMeetThreeStar());

                game.Answer("Level/result", "{\"request\":{\"id\":2,\"finalStar\":1,\"finalViewer\":650},\"finalReward\":[]}");
                Assert.Equal(2, levels.FindLevel(2).historyStar);
                // historyStore goes from 500 to 650 while historyStar stays at 2.
                Assert.Equal(650, levels.FindLevel(2).historyStore);
                game.Answer("Level/result", "{\"request\":{\"id\":3,\"finalStar\":3,\"finalViewer\":0},\"finalReward\":[]}");
                game.Answer("Level/sync", "{\"list\":[{\"id\":3,\"historyStar\":3}]}");
                Assert.True(levels.GetChapterFinishById(1));
                Assert.Equal(8, levels.GetChapterTotalStarCount(1));
                Assert.Equal(8, levels.FindChapterInfoById(1).CurrentStar);
            }
        }

        /// <summary>
        /// A hand-built template shows that the machine waits in a narration state until
        /// FinishStep. A select event takes the transition of index + 1, so index 1 goes to Two.
        /// Events fired while in Two are dropped rather than kept for Choice. A wait state moves on
        /// alone after its duration.
        /// </summary>
        [Fact]
        public void FinishedMovesOnASelectionTakesItsTransitionAndALeftStateNoLongerListens()
        {
            using (var game = new Game())
            {
                // Only the event system of ProcedureStart is needed, not the hub.
                game.StepUntil(() => GameEntry.Procedure.CurrentProcedure is ProcedureStart, "ProcedureStart");
                var template = (FsmTemplate)ScriptableObject.CreateInstance(typeof(FsmTemplate));
                // PopulateObject fills the ScriptableObject in place from the same JSON shape the
                // asset files use.
                JsonConvert.PopulateObject(@"{""startState"":""Ask"",""states"":[
                    {""name"":""Ask"",""actions"":[{""type"":""DalveTec.Story.Actions.NarratageAction"",""fields"":{""dialogID"":""story_1001_01""}}],""transitions"":{""FINISHED"":""Choice""}},
                    {""name"":""Choice"",""actions"":[{""type"":""DalveTec.Story.Actions.SelectionAction"",""fields"":{""selections"":[""story_1001_sel_1"",""story_1001_sel_2""]}}],""transitions"":{""SELECT_1"":""One"",""SELECT_2"":""Two""}},
                    {""name"":""One"",""actions"":[{""type"":""DalveTec.Story.Actions.NarratageAction"",""fields"":{""dialogID"":""story_1001_06""}}],""transitions"":{""FINISHED"":""End""}},
                    {""name"":""Two"",""actions"":[{""type"":""DalveTec.Story.Actions.WaitAction"",""fields"":{""duration"":0.5}}],""transitions"":{""FINISHED"":""Choice""}},
                    {""name"":""End"",""actions"":[]}]}", template);
                var fsm = new GameObject("story").AddComponent<PlayMakerFSM>();
                fsm.SetFsmTemplate(template);
                game.Wait(0.1f);
                Assert.Equal("Ask", fsm.ActiveStateName);
                game.Wait(0.5f);
                // Narration alone does not end the step, even after 0.6 seconds.
                Assert.Equal("Ask", fsm.ActiveStateName);

                GameEntry.Event.Fire(FinishStepEventArgs.EventID, new FinishStepEventArgs());
                game.Wait(0.1f);
                Assert.Equal("Choice", fsm.ActiveStateName);

                GameEntry.Event.Fire(SelectEventArgs.EventID, new SelectEventArgs(1));
                game.Wait(0.1f);
                Assert.Equal("Two", fsm.ActiveStateName);
                GameEntry.Event.Fire(SelectEventArgs.EventID, new SelectEventArgs(0));
                GameEntry.Event.Fire(FinishStepEventArgs.EventID, new FinishStepEventArgs());
                game.Wait(0.1f);
                // The select and the finish fired in Two change nothing, since Two has no
                // selection transition and its wait is still running.
                Assert.Equal("Two", fsm.ActiveStateName);
                game.Wait(0.6f);
                // The 0.5-second wait has ended and FINISHED led back to Choice. The earlier
                // select 0 was not kept, so Choice is still active.
                Assert.Equal("Choice", fsm.ActiveStateName);

                GameEntry.Event.Fire(SelectEventArgs.EventID, new SelectEventArgs(0));
                game.Wait(0.1f);
                Assert.Equal("One", fsm.ActiveStateName);
                GameEntry.Event.Fire(FinishStepEventArgs.EventID, new FinishStepEventArgs());
                game.Wait(0.1f);
                Assert.Equal("End", fsm.ActiveStateName);
            }
        }
    }
}
