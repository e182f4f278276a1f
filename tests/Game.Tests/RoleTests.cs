/*
 * Drives the running game through Ben's role bios and his dates, starting from the hub and going
 * through the level map to the ball of buttons around his icon. It then checks labels, raycast
 * flags and the data classes against what the server answers produce. Helpers find objects by path
 * or by a depth-first search under the level form. They also rewrite the date and card parts of
 * the sync answers, and play a story while listening for its finish event. Each test builds its
 * own Game in a using block. Every test that uses ServerState calls it before EnterHub.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Config;
using DalveTec;
using DalveTec.Data;
using DalveTec.UI;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Role bios (UIRoleInfo1) and dates (UIDateCard, UIDateStory), from Ben's ball on the level map, on the stand-in
    /// server's starting player (Ben: favour grade 1, one file star; card 1001 owned, 1002 not).
    /// </summary>
    public class RoleTests
    {
        /// <summary>
        /// Evaluated on each access, so every assert reads whatever RoleInfo RoleData holds for
        /// role id 1 at that moment, not one captured earlier.
        /// </summary>
        private static RoleInfo Ben => GameEntry.Data.GetData<RoleData>().FindRoleInfoByRoleId(1);

        private static bool Lit(string path)
        {
            // Reads the Image component's enabled flag rather than whether the object is active,
            // so a dot that is present but unlit reads false.
            return UnityPlayer.Program.Find(path).GetComponent<Image>().enabled;
        }

        // The red point of a button of Ben's ball on the level map (shown or not, the ball open or closed).
        private static bool RedPoint(Game game, string button)
        {
            // Chains three Below searches: Ben under the level form, the button under him, then
            // its img_mark. Below reaches inactive children, which a path lookup may not. If any
            // name is absent, Below yields null and the next call throws NullReferenceException
            // instead of returning false.
            return Below(Below(Below(game.Form<UILevel1>().transform, "Ben"), button), "img_mark").GetComponent<Image>().enabled;
        }

        // The first object of that name below, active or not.
        private static Transform Below(Transform node, string name)
        {
            for (int i = 0; i < node.childCount; i++)
            {
                // Depth-first and pre-order. A child is compared by name before its own subtree is
                // searched, and the next child is tried only when that whole subtree yields
                // nothing. For example, with children A (holding an X) and then X, the X under A
                // is returned.
                Transform found = node.GetChild(i).name == name ? node.GetChild(i) : Below(node.GetChild(i), name);
                if (found != null)
                {
                    return found;
                }
            }
            // Reached when no descendant matches, including a node with no children. The node
            // passed in is never compared itself.
            return null;
        }

        // The server's dates (Social/sync) as the given JSON array, and card 1001's story done or not (User/sync).
        private static void ServerState(Game game, string dates, bool card1001Done)
        {
            // The base answers are read from the answers folder beside the test binaries on every
            // call, so changes never pile up between tests.
            string answers = Path.Combine(AppContext.BaseDirectory, "answers");
            JObject social = JObject.Parse(File.ReadAllText(Path.Combine(answers, "Social", "sync.json")));
            // Only data.dateData is replaced; the rest of the Social/sync answer stays as in the
            // file.
            social["data"]["dateData"] = JArray.Parse(dates);
            game.Server.Answers["Social/sync"] = social.ToString();
            JObject user = JObject.Parse(File.ReadAllText(Path.Combine(answers, "User", "sync.json")));
            // First throws if the base User/sync answer has no card with id 1001. Only that card's
            // preEventUnlock is set, to 1 or 0.
            user["cardData"].First(c => (int)c["id"] == 1001)["preEventUnlock"] = card1001Done ? 1 : 0;
            game.Server.Answers["User/sync"] = user.ToString();
        }

        // Clicks the story on until UIPlot closes, taking the first option where a selection shows.
        private static void PlayStory(Game game, int storyId)
        {
            var finished = new List<int>();
            // Subscribed before the story is played so the finish event raised during play is
            // caught. It is removed right after, so later stories in the same test add nothing
            // here.
            System.EventHandler<GameFramework.Event.GameEventArgs> onFinished = (s, e) => finished.Add(((DalveTec.Events.OnStoryFinishedEventArgs)e).StoryData.id);
            GameEntry.Event.Subscribe(DalveTec.Events.OnStoryFinishedEventArgs.EventID, onFinished);
            game.PlayStory(what: "story " + storyId);
            GameEntry.Event.Unsubscribe(DalveTec.Events.OnStoryFinishedEventArgs.EventID, onFinished);
            // Comparing the whole list fails both when another story finished and when this one
            // finished twice or not at all.
            Assert.Equal(new[] { storyId }, finished);
        }

        // From the hub: the level map, then the named button of Ben's ball.
        private static void OpenBenBall(Game game, string button)
        {
            // Each click is asserted to return "ok", so a missed target fails at the click rather
            // than in a later wait.
            Assert.Equal("ok", game.Touch("click", "UIMainButton1/btn_city"));
            // Waits until the head is shown and UI events are enabled. The fixed wait that follows
            // adds time past that first moment before the click.
            game.StepUntil(() => game.Shown("UILevel1/Ben/img_head") && GameEntry.UI.UIEventEnabled, "Ben on the level map");
            game.Wait(1f);
            Assert.Equal("ok", game.Touch("click", "UILevel1/Ben/img_head"));
            game.StepUntil(() => game.Shown("UILevel1/Ben/" + button), "Ben's ball");
            game.Wait(0.5f);
            Assert.Equal("ok", game.Touch("click", "UILevel1/Ben/" + button));
        }

        /// <summary>
        /// Ben starts at level 1 with one file star. The fifth sticker is refused with the no_star
        /// toast and nothing is opened. The first sticker spends the star: fileStar goes 1 → 0,
        /// file 401 gets place 1, the star label goes from "1" to "0", and the savory label shows
        /// 5.
        /// </summary>
        [Fact]
        public void BiosShowBensFilesAndAStickerOpensWithItsStarsOrSaysNoStar()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                OpenBenBall(game, "roleInfo");
                game.StepUntil(() => game.Shown("UIRoleInfo1/img_sticker"), "the bios with the stickers of Ben's first file");
                game.Wait(1f);
                Assert.Equal("Ben", game.Label("UIRoleInfo1/txt_npcname"));
                Assert.Equal("1", game.Label("UIRoleInfo1/txt_level_heard"));
                Assert.Equal("1", game.Label("UIRoleInfo1/group5/txt_star_number"));

                // Readable while UIRoleInfo1 is up, because RedPoint searches under the level form
                // whether its objects are active or not.
                Assert.True(RedPoint(game, "roleInfo"));

                // the fifth sticker needs three stars
                Assert.Equal("ok", game.Touch("click", "UIRoleInfo1/img_sticker[4]"));
                game.StepUntil(() => game.Toast(DalveTec.Language.LanguageManager.GetLanguage("no_star")), "the toast no_star");
                // The refused sticker left Ben without any file data.
                Assert.Empty(Ben.fileData);

                // the first needs one: Role/openFile, then its keyword and its savory points fly to the stats
                Assert.Equal("ok", game.Touch("click", "UIRoleInfo1/img_sticker[0]"));
                // fileStar falling from 1 to 0 marks the Role/openFile answer as applied, so the
                // file asserts below run only after it.
                game.StepUntil(() => Ben.fileStar == 0, "Role/openFile");
                Assert.Equal(new List<int> { 1 }, Ben.fileData.Single(f => f.id == 401).openedPlaceArr);
                // Both labels are awaited together, so neither is read part-way.
                game.StepUntil(() => game.Shown("UIRoleInfo1/txt_word") && game.Label("UIRoleInfo1/savory/txt_savory") == "5", "the keyword and savory 5");
                Assert.Equal("Record shop", game.Label("UIRoleInfo1/txt_word"));
                Assert.Equal("0", game.Label("UIRoleInfo1/group5/txt_star_number"));
                // The red point that was lit with one star is off now that none remains.
                Assert.False(RedPoint(game, "roleInfo"));
                game.AssertNoErrors();
            }
        }

        /// <summary>
        /// Walks the full date flow for card 1001 and records every response in order. It covers
        /// the card's story, the heart, stage 1 bought without a prompt, and stage 2 bought with a
        /// ticket after a confirmation. The ticket count goes 1 → 0, Ben's favour reaches grade 2,
        /// and the date ends finished.
        /// </summary>
        [Fact]
        public void DatesPlayThePreCardStoryThenTheHeartOpensTheStagesBoughtInOrder()
        {
            using (var game = new Game())
            {
                // Subscribed before EnterHub so every response of the flow is caught, in arrival
                // order. The final assert compares the whole list, so an extra, missing or
                // reordered request fails.
                var sent = new List<string>();
                GameEntry.Event.Subscribe(DalveTec.CommonEventArgs<DalveTec.Social.FinishCardPreEventResponse>.EventId,
                    (s, e) => sent.Add("finishCardPreEvent " + ((DalveTec.CommonEventArgs<DalveTec.Social.FinishCardPreEventResponse>)e).data.request.cardId));
                GameEntry.Event.Subscribe(DalveTec.CommonEventArgs<DalveTec.Social.PurchaseDateStageResponse>.EventId,
                    (s, e) => sent.Add("purchaseDateStage " + ((DalveTec.CommonEventArgs<DalveTec.Social.PurchaseDateStageResponse>)e).data.request.stageId));
                GameEntry.Event.Subscribe(DalveTec.CommonEventArgs<DalveTec.Social.FinishDateStageResponse>.EventId,
                    (s, e) => sent.Add("finishDateStage " + ((DalveTec.CommonEventArgs<DalveTec.Social.FinishDateStageResponse>)e).data.request.stageId));
                game.EnterHub();
                OpenBenBall(game, "date");
                game.StepUntil(() => game.Shown("UIDateCard/date_item(Clone)[1]/txt_unlock"), "Ben's two dates, the second locked");
                Assert.Equal("Ben's Secret Song", game.Label("UIDateCard/txt_date"));
                // The heart's raycastTarget is what this test reads as the heart being open. It is
                // false before card 1001's story.
                Assert.False(UnityPlayer.Program.Find("UIDateCard/heart").GetComponent<Image>().raycastTarget);

                // card 1002 is not owned: the tips box, whose button opens the item tips
                Assert.Equal("ok", game.Touch("click", "UIDateCard/img_card2"));
                Assert.True(game.Shown("UIDateCard/group7"));
                Assert.Equal("ok", game.Touch("click", "UIDateCard/txt_go"));
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIGoodsTips>(), "the item tips");
                // Opening the item tips hides the tips box, so the box is checked only once
                // UIGoodsTips is up.
                Assert.False(game.Shown("UIDateCard/group7"));
                Assert.Equal("ok", game.Touch("click", "UIGoodsTips/img_black"));
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UIGoodsTips>(), "the item tips to close");

                // card 1001 is owned: its story, then the heart opens
                Assert.Equal("ok", game.Touch("click", "UIDateCard/img_card1"));
                PlayStory(game, 3001);
                game.StepUntil(() => UnityPlayer.Program.Find("UIDateCard/heart").GetComponent<Image>().raycastTarget, "the heart to open");
                // CardData now has card 1001's preEventUnlock active, matching the
                // "finishCardPreEvent 1001" entry in sent.
                Assert.Equal(GameBoolenState.active, GameEntry.Data.GetData<CardData>().FindCardInfoById(1001).preEventUnlock);
                Assert.True(game.Shown("UIDateCard/txt_start"));

                // the heart: UIDateStory, stage 1 bought by itself and played
                Assert.Equal("ok", game.Touch("click", "UIDateCard/heart"));
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDateStory>(), "UIDateStory");
                PlayStory(game, 3101);
                game.StepUntil(() => game.Shown("UIDateStory/red"), "stage 2 to buy with a date ticket");
                // Before stage 2: one item 10009 held and Ben's favour exp at 60.
                Assert.Equal(1, GameEntry.Data.GetData<ItemData>().FindItemInfoById(10009).count);
                Assert.Equal(60, Ben.favorData.exp);

                // stage 2: confirm the ticket, its story, and the date is done
                Assert.Equal("ok", game.Touch("click", "UIDateStory/red"));
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the ticket confirmation");
                Assert.Equal("ok", game.Touch("click", "UIDialogOkCancle/btn_agree"));
                PlayStory(game, 3102);
                game.StepUntil(() => GameEntry.Data.GetData<SocialData>().GetDateInfoByDateId(1)?.state == DialogState.finish, "the date to finish");
                // The single ticket was spent on stage 2, leaving a count of 0.
                Assert.Equal(0, GameEntry.Data.GetData<ItemData>().FindItemInfoById(10009).count);
                Assert.Equal(2, Ben.favorData.grade);
                Assert.Equal(new[] { "finishCardPreEvent 1001", "purchaseDateStage 1", "finishDateStage 1", "purchaseDateStage 2", "finishDateStage 2" }, sent);

                Assert.Equal("ok", game.Touch("click", "UIDateStory/back"));
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UIDateStory>(), "UIDateStory to close");
                game.StepUntil(() => game.Shown("UIDateCard/txt_complete") && game.Shown("UIDateCard/date_item(Clone)[1]/heart"), "the first date done, the second open");
                // Playing the date stories sent no Level/result.
                Assert.Equal(0, game.Requests("Level/result"));
                game.AssertNoErrors();
            }
        }

        /// <summary>
        /// Starts from a state where the second date's heart is already shown. Moving the scroll
        /// view to the second page moves the lit page dot, and the view then snaps to the end. Card
        /// 1003's story opens that heart. Clicking it gives the Lack_intimacy toast instead of
        /// UIDateStory, because Ben's favour grade is lower than the heart wants.
        /// </summary>
        [Fact]
        public void TheNextDatePagesInAndItsHeartWantsMoreFavourThanBenHas()
        {
            using (var game = new Game())
            {
                // This date array and the done card 1001 give the start awaited below, with the
                // second date's heart shown.
                ServerState(game, "[{\"id\":1,\"state\":1,\"stageList\":[{\"id\":1,\"state\":1},{\"id\":2,\"state\":1}]}]", true);
                game.EnterHub();
                OpenBenBall(game, "date");
                game.StepUntil(() => game.Shown("UIDateCard/date_item(Clone)[1]/heart"), "the second date open");
                Assert.True(Lit("UIDateCard/reddot/img_dot_red"));
                Assert.False(Lit("UIDateCard/reddot(Clone)/img_dot_red"));

                // a drag to the second page moves the red dot
                UnityPlayer.Program.Find("UIDateCard/date").GetComponent<ScrollRect>().horizontalNormalizedPosition = 0.9f;
                // The scroll position was set straight to 0.9, past halfway between the two pages.
                // The lit dot follows it, and the page then snaps the rest of the way.
                game.StepUntil(() => Lit("UIDateCard/reddot(Clone)/img_dot_red"), "the second page");
                Assert.False(Lit("UIDateCard/reddot/img_dot_red"));
                // Exact float comparison: the snap must land on 1.
                game.StepUntil(() => UnityPlayer.Program.Find("UIDateCard/date").GetComponent<ScrollRect>().horizontalNormalizedPosition == 1f, "the page to snap");

                // its card 1003's story opens the heart, which wants favour grade 3
                Assert.Equal("ok", game.Touch("click", "UIDateCard/date_item(Clone)[1]/img_card1"));
                PlayStory(game, 3003);
                game.StepUntil(() => UnityPlayer.Program.Find("UIDateCard/date_item(Clone)[1]/heart").GetComponent<Image>().raycastTarget, "the heart to open");
                Assert.Equal("ok", game.Touch("click", "UIDateCard/date_item(Clone)[1]/heart"));
                game.StepUntil(() => game.Toast(DalveTec.Language.LanguageManager.GetLanguage("Lack_intimacy")), "the toast Lack_intimacy");
                // The half-second wait gives UIDateStory time to open if it were going to, so its
                // absence is meaningful.
                game.Wait(0.5f);
                Assert.False(GameEntry.UI.IsUIOpened<UIDateStory>());
                game.AssertNoErrors();
            }
        }

        /// <summary>
        /// Stage 1 is bought but not played, so stage 2 shows gray and its red buy button is
        /// hidden. Once stage 1's story ends, stage 2 turns buyable. Buying it with no ticket
        /// brings up the dialog, and agreeing buys nothing and starts no story.
        /// </summary>
        [Fact]
        public void ALaterStageWaitsForTheOneBeforeAndForItsTicket()
        {
            using (var game = new Game())
            {
                // stage 1 bought, not played; its story will give no ticket
                ServerState(game, "[{\"id\":1,\"state\":0,\"stageList\":[{\"id\":1,\"state\":0}]}]", true);
                // Only this one answer is replaced; Social/sync and User/sync come from
                // ServerState.
                game.Server.Answers["Social/finishDateStage"] = "{\"rewards\":[]}";
                var bought = new List<int>();
                // Subscribed before EnterHub so any purchaseDateStage response during the test
                // would be recorded.
                GameEntry.Event.Subscribe(DalveTec.CommonEventArgs<DalveTec.Social.PurchaseDateStageResponse>.EventId,
                    (s, e) => bought.Add(((DalveTec.CommonEventArgs<DalveTec.Social.PurchaseDateStageResponse>)e).data.request.stageId));
                game.EnterHub();
                OpenBenBall(game, "date");
                game.StepUntil(() => game.Shown("UIDateCard/heart"), "the date card");
                Assert.Equal("ok", game.Touch("click", "UIDateCard/heart"));
                game.StepUntil(() => game.Shown("UIDateStory/blue_open"), "UIDateStory");
                game.Wait(0.5f);

                // stage 2 stays locked while stage 1 is not done
                Assert.True(game.Shown("UIDateStory/card2(Clone)[1]/gray"));
                Assert.False(game.Shown("UIDateStory/red"));
                Assert.Equal("ok", game.Touch("click", "UIDateStory/blue_open"));
                PlayStory(game, 3101);
                game.StepUntil(() => game.Shown("UIDateStory/red"), "stage 2 to buy");
                Assert.False(game.Shown("UIDateStory/card2(Clone)[1]/gray"));

                // without a ticket: the dialog (with the text the code picks), and nothing bought
                Assert.Equal("ok", game.Touch("click", "UIDateStory/red"));
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the dialog");
                Assert.Equal(DalveTec.Language.LanguageManager.GetLanguage("Lack_intimacy"), game.Label("UIDialogOkCancle/txt_after"));
                Assert.Equal("ok", game.Touch("click", "UIDialogOkCancle/btn_agree"));
                game.Wait(1f);
                // With no ticket, agreeing produced no purchaseDateStage response and left UIPlot
                // closed.
                Assert.Empty(bought);
                Assert.False(GameEntry.UI.IsUIOpened<UIPlot>());
                game.AssertNoErrors();
            }
        }

        /// <summary>
        /// The FavorConfig values are running totals, not steps. With first = 100 and second = 250,
        /// exp goes 99 (grade 1), then 100 (grade 2), then 260 (grade 3). The last assert holds
        /// only if Ben's exp starts at zero: (first − 1) + 1 + (second − first + 10) = second + 10.
        /// </summary>
        [Fact]
        public void FavourGradesRiseAtTheFavorConfigTotals()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                RoleData roles = GameEntry.Data.GetData<RoleData>();
                // The exp total needed for grade 2 for role 1, read from FavorConfig record 1.
                int firstGrade = FavorConfig.FindConfigByid(1).GetFavorExpRoleId(1);
                int secondGrade = FavorConfig.FindConfigByid(2).GetFavorExpRoleId(1);

                roles.AddFavorInfoByRoleIdAndAddNum(1, firstGrade - 1);
                Assert.Equal(1, Ben.favorData.grade);
                roles.AddFavorInfoByRoleIdAndAddNum(1, 1);
                Assert.Equal(2, Ben.favorData.grade);
                // Jumps past the second threshold by 10 in one call. A single add that crosses a
                // threshold still lands on grade 3.
                roles.AddFavorInfoByRoleIdAndAddNum(1, secondGrade - firstGrade + 10);
                Assert.Equal(3, Ben.favorData.grade);
                Assert.Equal(secondGrade + 10, Ben.favorData.exp);
            }
        }
    }
}
