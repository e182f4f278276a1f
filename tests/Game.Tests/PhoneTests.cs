/*
 * Drives the phone after sign-in: newsfeed posts and their comments, message chats, calls, the
 * pop-ups announcing them, the Calls tab lock, and SocialData's topic and history bookkeeping. The
 * helpers read the visible texts under a scene path, click with a short wait, and treat the
 * new-message pop-up as proof that Social/sync has arrived. Tests check progress through each
 * topic's eventIds and dialogState, and count server requests through game.Requests. The last two
 * tests call SocialData directly instead of clicking, to pin down its one-topic-per-role and
 * history rules.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalveTec;
using DalveTec.CustomData;
using DalveTec.Data;
using DalveTec.Story.Newsfeed;
using DalveTec.UI;
using GarviRio;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The phone. Social/sync gives Ben's message topic 101, the player's message topic 102,
    /// Ben's newsfeed topic 201, the player's newsfeed topic 202 and Ben's call 301, none started; the Calls tab
    /// unlocks when level 1 is cleared, which the player of User/sync has not done.
    /// </summary>
    public class PhoneTests
    {
        private static SocialData Social => GameEntry.Data.GetData<SocialData>();

        private static SocialCustomData SocialHistory => GameEntry.CustomData.GetCustomData<SocialCustomData>();

        /// <summary>The texts shown below a path, in screen order.</summary>
        private static List<string> Texts(string path)
        {
            // Inactive, disabled and empty texts are left out, so hidden placeholders never appear
            // in the compared lists. GetComponentsInChildren's depth-first order is taken as the
            // order on screen.
            return UnityPlayer.Program.Find(path).GetComponentsInChildren<Text>()
                .Where(text => text.isActiveAndEnabled && !string.IsNullOrEmpty(text.text)).Select(text => text.text).ToList();
        }

        private static void Click(Game game, string path)
        {
            // Each click must report "ok", then waits 0.1 s for the UI to react before the next
            // check.
            Assert.Equal("ok", game.Touch("click", path));
            game.Wait(0.1f);
        }

        /// <summary>Signs in up to the hub and waits for the topics of Social/sync, which pop up the new message first.</summary>
        private static void EnterHub(Game game)
        {
            game.EnterHub();
            // The new-message pop-up is the first visible result of Social/sync, so later steps
            // can rely on the topics being loaded.
            game.StepUntil(() => game.Shown("UIAppTips/message"), "the new message");
        }

        private static void OpenApp(Game game)
        {
            Click(game, "UIMainButton1/btn_iphone/button_0");
            game.StepUntil(() => game.Shown("UIApp/news"), "the phone app");
        }

        private static DialogInfo Message(int socialId) => Social.GetMessageDialogInfoBySocialId(socialId);

        /// <summary>
        /// Single requires exactly one phone topic (301 here) and throws if there is none or more
        /// than one.
        /// </summary>
        private static DialogInfo Call() => Social.GetAllPhoneDialogInfos().Single();

        /// <summary>
        /// Role 1's favour exp. Finishing Ben's chat or call raises it to 20.
        /// </summary>
        private static int BenFavour() => GameEntry.Data.GetData<RoleData>().FindRoleInfoByRoleId(1).favorData.exp;

        [Fact]
        public void NewsfeedPostGetsCommentsAndAChosenReplyAndIsKeptInTheHistory()
        {
            using (var game = new Game())
            {
                // without Ben's post, so that the player's is the only one
                game.Server.Answers["Social/sync"] = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "answers", "Social", "sync.json"))
                    .Replace("{\"dialogState\":0,\"socialId\":201,\"eventIds\":[]},", "");
                EnterHub(game);
                OpenApp(game);
                Assert.False(game.Shown("UIApp/news/sv_news/Content/newsfeed1(Clone)"));

                Click(game, "UIApp/news/btn_add");
                Assert.Equal(new[] { "Post", "Share your debut stream" }, Texts("UIApp/moment"));
                // Save requests are counted from here, so that the check below covers only saves
                // made by posting and replying.
                int saves = game.Requests("User/syncCustom");
                Click(game, "UIApp/moment/sv_moment/Content/box(Clone)/btn_purple");
                // After the post, the moment panel opens again, now with the reply choices.
                game.StepUntil(() => game.Shown("UIApp/moment"), "the reply choices");
                Assert.Equal(new[] { "Player", "My debut stream was a success! Thank you all!", "Charlie", "Next one when?" },
                    Texts("UIApp/news/sv_news/Content/newsfeed1(Clone)"));
                Assert.Equal(new[] { "Post", "Thanks everyone!", "Charlie, stop spamming the chat!" }, Texts("UIApp/moment"));

                // Index [1] picks the second reply box, the one that tells Charlie to stop
                // spamming.
                Click(game, "UIApp/moment/sv_moment/Content/box(Clone)[1]/btn_purple");
                game.StepUntil(() => Texts("UIApp/news").Contains("Can't wait for the next stream!"), "Noah's comment");
                // Progress ends with 4 entries, the first being null. It is polled because Noah's
                // comment arrives after the reply.
                game.StepUntil(() => Social.GetAllUsedNewfeedDialogInfos().Single().eventIds.Count == 4, "the last progress");
                Assert.Equal(new[] { null, "Choice", "Self_sel_2", "Noah_sel_1" }, Social.GetAllUsedNewfeedDialogInfos().Single().eventIds);
                // One pushNewsfeedReply per progress entry: 4 entries, 4 requests.
                Assert.Equal(4, game.Requests("Social/pushNewsfeedReply"));
                Assert.True(game.Requests("User/syncCustom") >= saves + 4);
                NewsfeedHistory history = Social.FindNewsfeedHistorys(202);
                Assert.Equal(NewsfeedType.ImageTxt, history.NewsfeedType);
                // The history items follow the order of the comments shown: Charlie's, the
                // player's reply (ReplyComments), then Noah's.
                Assert.Equal(new[] { 2, 0, 3 }, history.HistoryItems.Select(item => item.NpcId));
                Assert.Equal(CommentsType.ReplyComments, history.HistoryItems[1].CommentsType);

                Click(game, "UIApp/btn_back");
                // Reopening the app rebuilds the post from its history. The unchanged count of 4
                // pushes shows that the replay sends nothing.
                OpenApp(game);
                game.StepUntil(() => game.Shown("UIApp/news/sv_news/Content/newsfeed1(Clone)"), "the posted topic");
                Assert.Equal(new[] { "Player", "My debut stream was a success! Thank you all!", "Charlie", "Next one when?",
                    "Charlie, stop spamming the chat!", "Noah", "Can't wait for the next stream!" },
                    Texts("UIApp/news/sv_news/Content/newsfeed1(Clone)"));
                Assert.Equal(4, game.Requests("Social/pushNewsfeedReply"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void BensNewsfeedPostIsListedTakesAChosenCommentAndIsKeptInTheHistory()
        {
            using (var game = new Game())
            {
                EnterHub(game);
                OpenApp(game);
                // Ben's post is started as soon as the app opens, so its reply choices appear
                // without any click.
                game.StepUntil(() => game.Shown("UIApp/moment"), "the reply choices");
                Assert.Equal(new[] { "Ben", "New mixer in the studio! #soundcheck", "Charlie", "Looks amazing!" },
                    Texts("UIApp/news/sv_news/Content/newsfeed1(Clone)"));
                Assert.Equal(new[] { "Post", "Can I try it?", "Nice gear, Ben." }, Texts("UIApp/moment"));

                Click(game, "UIApp/moment/sv_moment/Content/box(Clone)/btn_purple");
                // Choosing a comment gives 3 progress entries and 3 pushes, and Ben's answer
                // becomes the post's last line.
                game.StepUntil(() => Social.GetAllUsedNewfeedDialogInfos().Single().eventIds.Count == 3, "the reply's progress");
                Assert.Equal(3, game.Requests("Social/pushNewsfeedReply"));
                Assert.Equal("Anytime!", Texts("UIApp/news/sv_news/Content/newsfeed1(Clone)").Last());

                Click(game, "UIApp/btn_back");
                OpenApp(game);
                game.StepUntil(() => game.Shown("UIApp/news/sv_news/Content/newsfeed1(Clone)"), "Ben's post");
                Assert.Equal(new[] { "Ben", "New mixer in the studio! #soundcheck", "Charlie", "Looks amazing!", "Anytime!" },
                    Texts("UIApp/news/sv_news/Content/newsfeed1(Clone)"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void ChatButtonOfBensBallOnTheMapOpensHisMessageTopic()
        {
            using (var game = new Game())
            {
                EnterHub(game);
                Click(game, "UIMainButton1/btn_city");
                // UIEventEnabled is awaited as well, because clicks made while UI events are off
                // would not reach Ben's head.
                game.StepUntil(() => game.Shown("UILevel1/Ben/img_head") && GameEntry.UI.UIEventEnabled, "Ben on the level map");
                game.Wait(1f);
                Click(game, "UILevel1/Ben/img_head");
                // Tapping the head opens Ben's ball, whose chat button then opens his message
                // topic in UIAppMessage.
                game.StepUntil(() => game.Shown("UILevel1/Ben/chat"), "Ben's ball");
                Click(game, "UILevel1/Ben/chat");
                game.StepUntil(() => Texts("UIAppMessage/message").Contains("Hey, ready for tonight?"), "Ben's topic in the chat");
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void MessageChatGoesStepByStepToAChoiceFinishesWithFavourAndIsListedInTheHistory()
        {
            using (var game = new Game())
            {
                EnterHub(game);
                OpenApp(game);
                Click(game, "UIApp/group2/tog_message");
                Assert.Equal(new[] { "Ben", "Hey, ready for tonight?" }, Texts("UIApp/messages/grid_message/messages2(Clone)"));

                Click(game, "UIApp/messages/grid_message/messages2(Clone)/img_white2");
                game.StepUntil(() => game.Shown("UIAppMessage/group2/grid_options/box(Clone)[1]"), "the choices");
                Assert.Equal(new[] { "Ben", "Hey, ready for tonight?" }, Texts("UIAppMessage/message"));
                // Opening the chat records "Start" as the topic's first progress entry.
                Assert.Equal(new[] { "Start" }, Message(101).eventIds);

                Click(game, "UIAppMessage/group2/enter/img_white_down");
                // Pressing the down arrow opens the options panel, img_white3.
                Assert.True(game.Shown("UIAppMessage/img_white3"));
                Click(game, "UIAppMessage/group2/grid_options/box(Clone)[1]/img_purple_box");
                // Picking option [1] only fills the input line. btn_enter sends it.
                Assert.Equal("Any tips?", Texts("UIAppMessage/group2/enter").Single());
                Click(game, "UIAppMessage/group2/enter/btn_enter");
                game.StepUntil(() => Message(101).dialogState == DialogState.finish, "the end of the chat");

                // The chat ends after four entries, and each one is pushed on its own (4
                // requests). The finish reward is claimed once and gives the 20 favour.
                Assert.Equal(new[] { "Start", "Self_sel_2", "Ben_03", "Self_04" }, Message(101).eventIds);
                Assert.Equal(4, game.Requests("Social/pushMessageReply"));
                Assert.Equal(1, game.Requests("Social/soicalFinishReward"));
                Assert.Equal(20, BenFavour());
                Assert.Equal(new[] { "Ben", "Hey, ready for tonight?", "Any tips?", "You'll be great. I'll be watching.", "Thanks, Ben!" },
                    Texts("UIAppMessage/message"));

                Click(game, "UIAppMessage/btn_add");
                string list = "UIAppMessage/group4/sv_history/Content/grid_history/";
                Assert.Equal(new[] { "About tonight's stream", "Ask Ben about his band" }, Texts("UIAppMessage/group4"));
                // The history lists two topics. The first, just finished, is open; the second is
                // locked.
                Assert.False(game.Shown(list + "history1(Clone)[0]/img_history_lock"));
                Assert.True(game.Shown(list + "history1(Clone)[1]/img_history_lock"));
                Click(game, list + "history1(Clone)[1]/img_history_box");
                // Clicking the locked topic keeps the history list open.
                Assert.True(game.Shown("UIAppMessage/group4"));
                Click(game, list + "history1(Clone)[0]/img_history_box");
                // Clicking the finished topic closes the list and replays its lines in the chat.
                Assert.False(game.Shown("UIAppMessage/group4"));
                Assert.Equal(new[] { "Ben", "Hey, ready for tonight?", "Any tips?", "You'll be great. I'll be watching.", "Thanks, Ben!" },
                    Texts("UIAppMessage/message"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void AnsweredCallGoesOnByTapsToItsEndAndIsReported()
        {
            using (var game = new Game())
            {
                EnterHub(game);
                game.Wait(4.5f);
                // The new-message pop-up is still up after 4.5 s and gone by 5.1 s. Only then does
                // the call pop up, one pop-up at a time.
                Assert.True(game.Shown("UIAppTips/message"));
                game.Wait(0.6f);
                Assert.False(game.Shown("UIAppTips/message"));
                game.StepUntil(() => game.Shown("UIAppTips/phone"), "the incoming call");
                Assert.Equal(new[] { "Ben", "Incoming call..." }, Texts("UIAppTips/phone"));

                Click(game, "UIAppTips/phone/btn_acdept");
                Assert.NotNull(game.Form<UIAppPhone>());
                // Answering opens UIAppPhone and closes the pop-up form.
                Assert.False(GameEntry.UI.IsUIOpened<UIAppTips>());
                game.StepUntil(() => Texts("UIAppPhone/npc").Contains("Hello? It's Ben."), "Ben's first line");
                Assert.Equal("Ben", Texts("UIAppPhone/caller").First());
                // Taps on the scene move the call on, one line at a time, until the two answer
                // options appear.
                while (!game.Shown("UIAppPhone/options/grid_options/options1(Clone)[1]"))
                {
                    Click(game, "UIAppPhone/img_scenes");
                    game.Wait(0.5f);
                }
                Assert.Equal(new[] { "I just wanted to say... great job tonight." }, Texts("UIAppPhone/npc"));
                Assert.Equal(new[] { "Thank you, Ben.", "Good night!" }, Texts("UIAppPhone/options"));

                // The option reacts to a "down" touch rather than a click.
                Assert.Equal("ok", game.Touch("down", "UIAppPhone/options/grid_options/options1(Clone)[0]/img_purple_box"));
                game.StepUntil(() => game.Shown("UIAppPhone/my"), "the player's answer");
                // Keeps tapping until the call form closes at the call's end.
                while (game.Form<UIAppPhone>() != null)
                {
                    Click(game, "UIAppPhone/img_scenes");
                    game.Wait(0.5f);
                }
                game.StepUntil(() => Call().dialogState == DialogState.finish, "the reward of the call");

                Assert.Equal(new[] { "Ben_01", "Ben_02", "Ben_03", "Self_04", "Ben_05" }, Call().eventIds);
                Assert.Equal(DialogState.finish, Call().dialogState);
                // The five entries go to the server in one pushPhoneDialog, unlike message chats,
                // which push each step.
                Assert.Equal(1, game.Requests("Social/pushPhoneDialog"));
                Assert.Equal(1, game.Requests("Social/soicalFinishReward"));
                Assert.Equal(20, BenFavour());
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void NewMessageAndCallPopUpOneAtATimeAndNotDuringAChat()
        {
            using (var game = new Game())
            {
                EnterHub(game);
                Assert.Equal(new[] { "Ben", "Hey, ready for tonight?" }, Texts("UIAppTips/message"));
                Assert.False(game.Shown("UIAppTips/phone"));

                Click(game, "UIAppTips/message/img_white_box");
                game.StepUntil(() => game.Form<UIAppMessage>() != null, "the chat");
                game.Wait(6f);
                // While a chat is open no pop-up is shown, even after 6 s, which is longer than
                // the message pop-up lasts.
                Assert.False(GameEntry.UI.IsUIOpened<UIAppTips>());

                Click(game, "UIAppMessage/btn_back");
                // Leaving the chat lets the waiting call pop up.
                game.StepUntil(() => game.Shown("UIAppTips/phone"), "the incoming call");
                Click(game, "UIAppTips/phone/btn_decline");
                Assert.False(GameEntry.UI.IsUIOpened<UIAppTips>());
                Assert.Null(game.Form<UIAppPhone>());
                // Declining closes the pop-up, opens no call and records no progress.
                Assert.Empty(Call().eventIds);
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void CallsTabShowsItsLockWhileMessagesIsOpen()
        {
            using (var game = new Game())
            {
                EnterHub(game);
                OpenApp(game);
                UIApp app = game.Form<UIApp>();
                // Neither tab's page is shown at first; the app opens on the news page.
                Assert.False(game.Shown("UIApp/recents") || game.Shown("UIApp/messages"));
                Assert.True(game.Shown("UIApp/group2/tog_phone/img_lock"));
                // Only the Calls tab shows an enabled lock image, because the telephone function
                // is locked.
                Assert.True(UnityPlayer.Program.Find("UIApp/group2/tog_phone/img_lock").GetComponent<Image>().enabled);
                Assert.False(UnityPlayer.Program.Find("UIApp/group2/tog_message/img_lock").GetComponent<Image>().enabled);

                Click(game, "UIApp/group2/tog_phone");
                Assert.True(game.Shown("UIApp/news"));
                // Tapping the locked tab keeps the news page and leaves its toggle off.
                Assert.False(app.m_togglePhone.isOn);
                Click(game, "UIApp/group2/tog_message");
                Assert.True(app.m_toggleMessage.isOn);
                Assert.False(game.Shown("UIApp/news"));

                // unlocked, as clearing level 1 does, the tab lists the calls under its title
                GameEntry.CustomData.GetCustomData<FunctionData>().UnlockedFunctions.Add(Config.FunctionUnlockConfig_Type.telephone);
                Click(game, "UIApp/btn_back");
                // The app is reopened so that the tabs are rebuilt after the unlock.
                OpenApp(game);
                Click(game, "UIApp/group2/tog_phone");
                Assert.True(game.Shown("UIApp/recents/txt_recents"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void MessageTopicsRunOnePerRoleAndAFinishedOneMovesToTheRolesHistory()
        {
            using (var game = new Game())
            {
                EnterHub(game);
                // Only topic 101 is active, although topic 102 is also loaded.
                Assert.Equal(new[] { 101 }, Social.GetAllMessageDialogInfos().Select(info => info.socialId));
                Assert.True(Social.IsExitDialog(102));
                Social.AddMessageActiveSocial(Message(102));
                // 102 belongs to the same role as 101, so it is not listed while 101 runs: one
                // message topic per role.
                Assert.Equal(new[] { 101 }, Social.GetAllMessageDialogInfos().Select(info => info.socialId));
                Assert.Same(Message(101), Social.FindMessageUnuseByRole(1));
                // The player's unused topics for role 1 still include 102.
                Assert.Equal(new[] { 102 }, Social.FindPlayerUnuseMessageByRole(1).Select(info => info.socialId));
                Assert.Null(Social.FindMessageUnuseByRole(2));

                Social.UpdataMessageData(101, "Start");
                // Once 101 has progress, it is no longer an unused topic of role 1.
                Assert.Null(Social.FindMessageUnuseByRole(1));
                Social.AddMessageHistory(new MessageHistory(101, 1));
                Social.UpdataMessageHistory(101, new MessageHistoryItem(1, "msg_101_01", "Start", 1f));
                // Removing the finished 101 empties the active list. Its history is found through
                // 102, because histories are kept per role.
                Social.RemoveCurrentOldSocialId(Message(101));
                Assert.Empty(Social.GetAllMessageDialogInfos());
                Assert.Equal("msg_101_01", Social.FindFinishMessageHistorysBySocialId(102).Single().MessageHistoryItems.Single().LanguageId);
                // A JSON round trip of SocialCustomData keeps that history, so it survives a save
                // and load.
                var synced = (SocialCustomData)Newtonsoft.Json.JsonConvert.DeserializeObject(SocialHistory.Serialize(), typeof(SocialCustomData));
                Assert.Equal("msg_101_01", synced.FindFinishMessageHistorysBySocialId(102).Single().MessageHistoryItems.Single().LanguageId);

                // With 101 gone, 102 can now become role 1's active topic.
                Social.AddMessageActiveSocial(Message(102));
                Assert.Equal(new[] { 102 }, Social.GetAllMessageDialogInfos().Select(info => info.socialId));
            }
        }

        [Fact]
        public void DialogStateAndNewsfeedProgressFollowTheirTopic()
        {
            using (var game = new Game())
            {
                EnterHub(game);
                // The SocialType must match the topic. Phone against message topic 101 changes
                // nothing, while message finishes it.
                Social.ChangedDialogState(101, SocialType.phone);
                Assert.Equal(DialogState.None, Message(101).dialogState);
                Social.ChangedDialogState(101, SocialType.message);
                Assert.Equal(DialogState.finish, Message(101).dialogState);
                Social.ChangedDialogState(301, SocialType.phone);
                Assert.Equal(DialogState.finish, Call().dialogState);

                Assert.Equal(new[] { 202 }, Social.GetAllUnusedNewfeedDialogInfos().Select(info => info.socialId));
                // A second history for 202 does not replace the first, so the type stays Txt.
                Social.AddNewsfeedHistorys(new NewsfeedHistory(202, 202, NewsfeedType.Txt, 0));
                Social.AddNewsfeedHistorys(new NewsfeedHistory(202, 202, NewsfeedType.Image, 1));
                Assert.Equal(NewsfeedType.Txt, Social.FindNewsfeedHistorys(202).NewsfeedType);
                // Adding a history alone does not mark 202 as used; its first progress entry does.
                Assert.Equal(new[] { 201 }, Social.GetAllUsedNewfeedDialogInfos().Select(info => info.socialId));
                Social.UpdataNewfeedData(202, "Post");
                Assert.Equal(new[] { 201, 202 }, Social.GetAllUsedNewfeedDialogInfos().Select(info => info.socialId));
                Assert.Empty(Social.GetAllUnusedNewfeedDialogInfos());
                // Histories start without items, so the one item added here is the only one.
                Social.AddNewefeedHistoryItem(202, new HistoryItem(2, "feed_202_03", CommentsType.Leave));
                Assert.Equal("feed_202_03", Social.FindNewsfeedHistorys(202).HistoryItems.Single().LanguageId);
            }
        }
    }
}
