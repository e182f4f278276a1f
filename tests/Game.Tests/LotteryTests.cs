/*
 * Exercises the memory draw screen end to end from the hub: opening it, starting free or paid
 * draws, picking boxes, buying extra picks and leaving. Static helpers read user and item data
 * through GameEntry, set the diamond count directly, and wrap the recurring UI steps. Each of
 * those steps waits with StepUntil for a visible, touchable element before acting.
 * RecordSyncDrawRole subscribes to Card/syncDrawRole answers, so tests can check the sequence of
 * statuses the client sent, where 1 starts a draw and 0 ends it. Some tests write user fields
 * directly to put the client into a given state, such as a free draw about to return or an
 * unfinished draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Memory draw. The stand-in server gives the boxes of Ben, Charlie and Noah; box 0 draws Ben's 1001,
    /// which the player of User/sync owns, box 1 Charlie's new 1101 and box 2 two of Noah's role stars (item 10008).
    /// MemoryConfig[1]: a free draw every 1440 minutes, else price[0] = 100 diamonds; a further pick costs
    /// price[picks made] (50, then 80).
    /// </summary>
    public class LotteryTests
    {
        private static UserData User => GameEntry.Data.GetData<UserData>();

        private static ItemData Items => GameEntry.Data.GetData<ItemData>();

        /// <summary>
        /// Sets item 10002, the diamonds the draw prices are paid in, to an exact count through
        /// ReplaceItem, so price checks can sit just below or at a price.
        /// </summary>
        private static void SetDiamonds(int count)
        {
            Items.ReplaceItem(new ItemInfo { id = 10002, count = count });
        }

        /// <summary>The statuses of the Card/syncDrawRole answers, as the server echoes each request.</summary>
        private static List<int> RecordSyncDrawRole()
        {
            var statuses = new List<int>();
            // Each answer appends the status echoed from its request, so the list records in order
            // the requests the client sent while the test runs.
            GameEntry.Event.Subscribe(CommonEventArgs<SyncDrawRoleResponse>.EventId,
                (sender, e) => statuses.Add(((CommonEventArgs<SyncDrawRoleResponse>)e).data.request.status));
            return statuses;
        }

        private static void OpenLottery(Game game)
        {
            Assert.Equal("ok", game.Touch("click", "UIHome/btn_diary"));
            // Waiting also for the instructions label to be shown means the form has finished
            // opening, not merely been registered as opened.
            game.StepUntil(() => GameEntry.UI.IsUIOpened<UIlottery>() && game.Shown("UIlottery/txt_instructions"), "UIlottery");
        }

        /// <summary>Shown and taking touches.</summary>
        private static bool Clickable(Game game, string path)
        {
            // A graphic with raycastTarget off is drawn but receives no touches, so Shown alone
            // would not tell whether a tap can land.
            return game.Shown(path) && game.Find(path).GetComponent<Graphic>().raycastTarget;
        }

        /// <summary>A box takes a tap once the boxes have flown in and a pick is left.</summary>
        private static void WaitBox(Game game, int box)
        {
            game.StepUntil(() => Clickable(game, "UIlottery/img_bubble[" + box + "]"), "box " + box);
        }

        private static void StartDraw(Game game)
        {
            // After a start there are three box entries in drawCardInfo and one pick in
            // m_cardPropCount, the number of picks left.
            Assert.Equal("ok", game.Touch("click", "UIlottery/memoriesbig"));
            WaitBox(game, 0);
            Assert.Equal(3, User.drawCardInfo.Count);
            Assert.Equal(1, User.m_cardPropCount);
        }

        private static void Pick(Game game, int box)
        {
            WaitBox(game, box);
            Assert.Equal("ok", game.Touch("click", "UIlottery/img_bubble[" + box + "]"));
            // A box's status drops to 0 once its draw has been answered, so this wait shows the
            // server reply has been applied.
            game.StepUntil(() => User.drawCardInfo[box].status == 0, "the draw of box " + box);
        }

        private static void WaitCard(Game game, string cardName)
        {
            // The card name is compared with the localized text of the key, so the check does not
            // depend on the current language.
            game.StepUntil(() => game.Shown("UIlotteryCard/txdt_cardname")
                && game.Label("UIlotteryCard/txdt_cardname") == LanguageManager.GetLanguage(cardName), "the reveal of " + cardName);
        }

        [Fact]
        public void DrawFreeThenPaidFromTheHubPickingBoxesBuyingPicksAndLeaving()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                List<int> statuses = RecordSyncDrawRole();
                RoleData roles = GameEntry.Data.GetData<RoleData>();
                OpenLottery(game);
                // This account's first draw is free, so the price label reads Free instead of a
                // diamond amount.
                Assert.Equal("Free", game.Label("UIlottery/txt_diamond_big_number"));

                StartDraw(game);
                Assert.Equal(LanguageManager.GetLanguage("select_menory"), game.Label("UIlottery/txt_instructions"));

                // Ben's 1001 is owned already: shown again, then decompose_menory
                Pick(game, 0);
                // Card 1001 is already owned: it is still revealed, and closing the reveal shows
                // the decompose_menory toast instead of adding a copy.
                WaitCard(game, "card_1001_name");
                game.Touch("click", "UIlotteryCard/img_black");
                game.WaitToast(LanguageManager.GetLanguage("decompose_menory"));
                // The one pick is spent, so m_cardPropCount falls to 0.
                Assert.Equal(0, User.m_cardPropCount);

                // a bought pick: Charlie's new 1101 is added, shown, and its star flies to Charlie's file
                Assert.Equal("ok", game.Touch("click", "UIlottery/memories"));
                Pick(game, 1);
                Assert.NotNull(GameEntry.Data.GetData<CardData>().FindCardInfoById(1101));
                WaitCard(game, "card_1101_name");
                // The new star is checked both in role data, where role 2's fileStar becomes 1,
                // and on the star popup's name label.
                game.StepUntil(() => roles.FindRoleInfoByRoleId(2).fileStar == 1 && game.Label("UIStar/txt_name") == "Charlie", "Charlie's star");
                game.Touch("click", "UIlotteryCard/img_black");

                // another: two role stars of Noah are added as items and fly to Noah's file
                Assert.Equal("ok", game.Touch("click", "UIlottery/memories"));
                Pick(game, 2);
                // Role stars arrive as two of item 10008, and role 3's fileStar follows the same
                // count of 2.
                Assert.Equal(2, Items.GetItemCount(10008));
                game.StepUntil(() => roles.FindRoleInfoByRoleId(3).fileStar == 2, "Noah's stars");
                Assert.Equal("+2", game.Label("UIlottery/bubble(Clone)[2]/txt_info_number"));

                // all three picked: done ends the draw without asking; the next one is paid
                Assert.Equal("ok", game.Touch("click", "UIlottery/done"));
                // With every box picked, done sends status 0 without a confirmation dialog, and
                // the big start button becomes tappable again.
                game.StepUntil(() => statuses.Contains(0) && Clickable(game, "UIlottery/memoriesbig"), "the end of the draw");
                // The next draw costs the 100 diamonds of price[0], because the free draw was just
                // used.
                Assert.Equal("100", game.Label("UIlottery/txt_diamond_big_number"));

                StartDraw(game);
                // The statuses so far are 1 from the first start, 0 from done and 1 from this
                // second start.
                Assert.Equal(new List<int> { 1, 0, 1 }, statuses);
                Pick(game, 0);
                WaitCard(game, "card_1001_name");
                game.Touch("click", "UIlotteryCard/img_black");
                // Here boxes 1 and 2 are still unpicked, so back asks for confirmation with the
                // leave_menory text instead of leaving at once.
                Assert.Equal("ok", game.Touch("click", "UIlottery/back"));
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the leave dialog");
                Assert.Equal(LanguageManager.GetLanguage("leave_menory"), game.Label("UIDialogOkCancle/txt_after"));
                Assert.Equal("ok", game.Touch("click", "UIDialogOkCancle/btn_agree"));
                // Agreeing closes the form and sends a fourth status of 0; drawCardInfo is then
                // emptied.
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UIlottery>() && statuses.Count == 4, "leaving the draw");
                Assert.Equal(0, statuses[3]);
                Assert.Empty(User.drawCardInfo);
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void TheFreeDrawComesBackWhenItsTimeRunsOutAndOtherwiseNeedsThePriceInDiamonds()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // Sets the last free draw to 2 seconds short of the 1440-minute window: (1440 * 60
                // - 2) * 1000 = 86,398,000 ms before the current server stamp.
                User.lastTimeFreeDrawCard = User.CurrentZoneServerStamp - (1440 * 60 - 2) * 1000L;
                // 99 diamonds is one short of the 100 price, so the paid start is refused with
                // diamond_insufficient and no boxes are created.
                SetDiamonds(99);
                OpenLottery(game);
                Assert.Equal("100", game.Label("UIlottery/txt_diamond_big_number"));
                game.StepUntil(() => game.Label("UIlottery/txt_time") != "", "the time to the free draw");
                // With about 2 seconds left, the countdown text starts with 0:00:0, the hour
                // written with a single digit.
                Assert.StartsWith("0:00:0", game.Label("UIlottery/txt_time"));

                Assert.Equal("ok", game.Touch("click", "UIlottery/memoriesbig"));
                game.WaitToast(LanguageManager.GetLanguage("diamond_insufficient"));
                game.Wait(1);
                Assert.Empty(User.drawCardInfo);

                // Once the window has passed, the price label flips to Free while the timer text
                // becomes 00:00:00.
                game.StepUntil(() => game.Label("UIlottery/txt_diamond_big_number") == "Free", "the free draw", 5);
                Assert.Equal("00:00:00", game.Label("UIlottery/txt_time"));
                StartDraw(game);
                // Starting the free draw resets lastTimeFreeDrawCard to less than 5000 ms before
                // now, and the 99 diamonds are left untouched.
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
                // The price of a further pick stays hidden while a pick is still available.
                Assert.False(game.Shown("UIlottery/diamond2"));
                Pick(game, 0);
                // After one pick, a further pick costs price[1] = 50, one pick having been made.
                Assert.Equal("50", game.Label("UIlottery/txt_diamond_big_number2"));

                // 49 is one below the 50 price, so buying is refused with a toast and
                // m_cardPropCount stays 0.
                SetDiamonds(49);
                Assert.Equal("ok", game.Touch("click", "UIlottery/memories"));
                game.WaitToast(LanguageManager.GetLanguage("diamond_insufficient"));
                game.Wait(1);
                Assert.Equal(0, User.m_cardPropCount);

                // Exactly 50 diamonds is enough, so the same purchase now grants a pick.
                SetDiamonds(50);
                Assert.Equal("ok", game.Touch("click", "UIlottery/memories"));
                game.StepUntil(() => User.m_cardPropCount == 1, "the bought pick");
                Assert.False(game.Shown("UIlottery/diamond2"));
                Pick(game, 1);
                // After the second pick the label moves to price[2] = 80.
                Assert.Equal("80", game.Label("UIlottery/txt_diamond_big_number2"));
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
                // The second tap lands while the first start request is still pending; it is
                // refused with network_delay, and statuses holds a single 1, so just one request
                // was sent.
                game.Touch("click", "UIlottery/memoriesbig");
                game.WaitToast(LanguageManager.GetLanguage("network_delay"));
                WaitBox(game, 0);
                Assert.Equal(new List<int> { 1 }, statuses);

                // With a pick still left, back and done both refuse to leave; the
                // select_leave_tips_menory toast shows and no leave dialog opens.
                Assert.Equal("ok", game.Touch("click", "UIlottery/back"));
                Assert.Equal("ok", game.Touch("click", "UIlottery/done"));
                game.WaitToast(LanguageManager.GetLanguage("select_leave_tips_menory"));
                Assert.False(GameEntry.UI.IsUIOpened<UIDialogOkCancle>());

                Pick(game, 0);
                WaitCard(game, "card_1001_name");
                game.Touch("click", "UIlotteryCard/img_black");
                // Now the pick is spent but two boxes remain, so back asks for confirmation.
                Assert.Equal("ok", game.Touch("click", "UIlottery/back"));
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the leave dialog");
                // Cancelling keeps the draw form open and all three box entries in place.
                Assert.Equal("ok", game.Touch("click", "UIDialogOkCancle/btn_cancle"));
                game.Wait(1);
                Assert.True(GameEntry.UI.IsUIOpened<UIlottery>());
                Assert.Equal(3, User.drawCardInfo.Count);

                // Done also asks while boxes remain; agreeing sends status 0 and returns the form
                // to its idle state instead of closing it.
                Assert.Equal("ok", game.Touch("click", "UIlottery/done"));
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the leave dialog");
                Assert.Equal("ok", game.Touch("click", "UIDialogOkCancle/btn_agree"));
                game.StepUntil(() => statuses.Count == 2 && Clickable(game, "UIlottery/memoriesbig"), "the end of the draw");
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
                game.CreateAccount();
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

                // Reaching ProcedureMain with the draw form open shows that entering the hub
                // reopened the unfinished draw by itself.
                game.StepUntil(() => GameEntry.Procedure.CurrentProcedure is ProcedureMain && GameEntry.UI.IsUIOpened<UIlottery>(), "the reopened draw", 60);
                // The back_menory toast announces the return, and box 2 becoming tappable shows
                // that every box has flown in.
                game.WaitToast(LanguageManager.GetLanguage("back_menory"));
                WaitBox(game, 2);
                Assert.Equal(LanguageManager.GetLanguage("select_menory"), game.Label("UIlottery/txt_instructions"));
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
                // Before level 1 is cleared, the group label reads menory_unlock formatted with "1
                // - 1", and seven cards of the pool are active in the grid.
                Assert.Equal(LanguageManager.GetLanguage("menory_unlock", true, "1 - 1"), game.Label("UIlottery/txt_group"));
                Transform grid = UnityPlayer.Program.Find("UIlottery/group(Clone)/card").transform;
                Assert.Equal(7, Enumerable.Range(0, grid.childCount).Count(i => grid.GetChild(i).gameObject.activeSelf));

                // Setting historyStar of level 1 to 3 counts the level as cleared; after
                // reopening, the label reads clear_menory with chapter 1.
                GameEntry.Data.GetData<LevelData>().FindLevel(1).historyStar = 3;
                Assert.Equal("ok", game.Touch("click", "UIlottery/back"));
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UIlottery>(), "UIlottery closed");
                OpenLottery(game);
                Assert.Equal(LanguageManager.GetLanguage("clear_menory", true, 1), game.Label("UIlottery/txt_group"));

                // closed while a pick is left
                StartDraw(game);
                // While a pick is left, the prize button no longer takes touches.
                Assert.False(Clickable(game, "UIlottery/prize"));
            }
        }
    }
}
