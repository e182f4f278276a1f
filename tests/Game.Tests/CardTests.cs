/*
 * Drives a fresh game through touches from the hub into the card library, its fragments tab and a
 * card's details, then checks on-screen labels, toasts, item counts and card data against the
 * fixture described on the class. Each test builds its own Game in a using block, so nothing
 * carries over from one test to the next. The helpers share a fixed path scheme: Click fails on
 * any touch that is not "ok", the Open and Close helpers step frames until the wanted panel opens
 * or closes, and Labels reads a list's texts in child order. The eight UI tests end with
 * AssertNoErrors; the last three call the data classes directly after EnterHub.
 */
using System.Collections.Generic;
using System.Linq;
using DalveTec;
using DalveTec.Data;
using DalveTec.Language;
using DalveTec.UI;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Card library and card details. The player of User/sync owns 1003 (Ben, SSR, 5 stars, level 60,
    /// star rewards 2 and 3 claimed), 1102 (Charlie, level 10, 1 star) and 1001 (Ben, level 1, 1 star), exp items
    /// 2001 x10 and 2002 x5, star crystals 20001 x3, fragments of the owned 1001 and 1102 and of 1201 (enough),
    /// 1202 (enough, but its merge costs more gold than the player has) and 1101 (too few).
    /// </summary>
    public class CardTests
    {
        private const string Library = "UICardLibrary";
        private const string Details = "UICardDetails";

        /// <summary>
        /// Fetched from GameEntry.Data on each access, so every test reads the data of its own game
        /// rather than a value kept from an earlier one.
        /// </summary>
        private static CardData Cards => GameEntry.Data.GetData<CardData>();

        private static ItemData Items => GameEntry.Data.GetData<ItemData>();

        /// <summary>
        /// Collects the label text of each active child named item + "(Clone)", in child order, and
        /// skips inactive clones and children with other names. Each label is looked up by a path
        /// that indexes the clone with n, the number of labels gathered so far, so the list lines
        /// up with what is on screen.
        /// </summary>
        private static List<string> Labels(string listPath, string item, string label)
        {
            Transform list = UnityPlayer.Program.Find(listPath).transform;
            var texts = new List<string>();
            for (int i = 0; i < list.childCount; i++)
            {
                Transform child = list.GetChild(i);
                if (child.gameObject.activeSelf && child.name == item + "(Clone)")
                {
                    texts.Add(UnityPlayer.Program.Find(listPath + "/" + item + "(Clone)[" + texts.Count + "]/" + label).GetComponent<Text>().text);
                }
            }
            return texts;
        }

        /// <summary>
        /// Touch reports its outcome as a string; asserting "ok" here makes a missed or blocked
        /// touch fail at the click rather than at a later check.
        /// </summary>
        private static void Click(Game game, string path)
        {
            Assert.Equal("ok", game.Touch("click", path));
        }

        /// <summary>From the Start screen through the hub's card button to the library.</summary>
        private static void OpenLibrary(Game game)
        {
            game.EnterHub();
            Click(game, "UIMainButton1/btn_card");
            // StepUntil advances frames until the condition holds; the text names what it waits
            // for.
            game.StepUntil(() => GameEntry.UI.IsUIOpened<UICardLibrary>(), "the card library");
        }

        /// <summary>Opens the details of the library's n-th card (All, by rarity: 1003, 1102, 1001).</summary>
        private static void OpenCard(Game game, int index, string tab = null)
        {
            // The index counts cards in the All view, so 0 is 1003 (level 60), 1 is 1102 (level
            // 10) and 2 is 1001 (level 1).
            Click(game, $"{Library}/card(Clone)[{index}]/img_npc");
            game.StepUntil(() => GameEntry.UI.IsUIOpened<UICardDetails>(), "the card details");
            if (tab != null)
            {
                Click(game, $"{Details}/{tab}");
                // Gives the tab 0.1 s of frames before the caller reads what it shows.
                game.Wait(0.1f);
            }
        }

        private static void CloseCard(Game game)
        {
            Click(game, $"{Details}/btn_back");
            game.StepUntil(() => !GameEntry.UI.IsUIOpened<UICardDetails>(), "the library again");
        }

        private static void OpenFragments(Game game)
        {
            Click(game, $"{Library}/tog_fragment");
            game.Wait(0.1f);
        }

        [Fact]
        public void LibraryListsCardsByRarityFiltersByRoleAndOpensACard()
        {
            using (var game = new Game())
            {
                OpenLibrary(game);
                string grid = $"{Library}/grid_card";
                // The All view orders by rarity, so levels 60, 10 and 1 stand for 1003, 1102 and
                // 1001.
                Assert.Equal(new[] { "60", "10", "1" }, Labels(grid, "card", "txt_lv_number"));

                Click(game, $"{Library}/tog_charlie");
                Assert.Equal(new[] { "10" }, Labels(grid, "card", "txt_lv_number"));
                // tog_adam shows the two cards at levels 60 and 1, and tog_noah none; tog_all
                // brings back all three.
                Click(game, $"{Library}/tog_adam");
                Assert.Equal(new[] { "60", "1" }, Labels(grid, "card", "txt_lv_number"));
                Click(game, $"{Library}/tog_noah");
                Assert.Empty(Labels(grid, "card", "txt_lv_number"));
                Click(game, $"{Library}/tog_all");
                Assert.Equal(3, Labels(grid, "card", "txt_lv_number").Count);

                // the library's own btn_money is hidden; the resource bar's gold asks to buy gold for it
                game.StepUntil(() => UnityPlayer.Program.Find("UIDiamond/money/add/img_normal")?.activeInHierarchy == true, "the gold in the resource bar");
                Click(game, "UIDiamond/money/add/img_normal");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the question to buy gold");
                Assert.StartsWith("Spend", game.Label("UIDialogOkCancle/txt_after"));
                Click(game, "UIDialogOkCancle/btn_cancle");
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the question to close");

                // Index 1 is 1102, and its details show its level 10 over a cap of 20.
                OpenCard(game, 1);
                Assert.Equal(LanguageManager.GetLanguage("card_1102_name"), game.Label($"{Details}/txdt_cardname"));
                Assert.Equal("Lv10/20", game.Label($"{Details}/info/txt_lv"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void FragmentsTabResolvesTheOwnedCardsFragmentsAndListsTheOthers()
        {
            using (var game = new Game())
            {
                OpenLibrary(game);
                OpenFragments(game);
                // Opening the tab turns the fragments of the owned cards 1001 and 1102 into 85 of
                // item 10007, which is reported by a toast and then counted in the inventory.
                game.WaitToast(LanguageManager.GetLanguage("Redundant_Menory_Fragment", 85, LanguageManager.GetLanguage("item_star_dust_name")));
                Assert.Equal(85, Items.GetItemCount(10007));
                // Only the fragments of unowned cards stay listed: 1202 and 1201 with 10/10 each,
                // then 1101 with 3/10.
                Assert.Equal(new[] { "10/10", "10/10", "3/10" }, Labels($"{Library}/grid_card", "fragment", "txt_fragment_number"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void FragmentsShowTipsWhenShortAskToMergeAndSynthesiseTheCard()
        {
            using (var game = new Game())
            {
                OpenLibrary(game);
                OpenFragments(game);

                // Index 2 is 1101 with 3 of 10 fragments, so a click opens its item tips instead
                // of a merge question.
                Click(game, $"{Library}/fragment(Clone)[2]/img_npc");
                game.StepUntil(() => UnityPlayer.Program.Find("UIGoodsTips/UIPublicIconItem(Clone)") != null, "the tips of a short fragment");
                Click(game, "UIGoodsTips/img_black");
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UIGoodsTips>(), "the tips to close");

                // Index 0 is 1202: the question names its 50000 gold cost, and agreeing ends in
                // the coin_insufficient toast with no card added.
                Click(game, $"{Library}/fragment(Clone)[0]/img_npc");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the merge question");
                Assert.Equal(LanguageManager.GetLanguage("merge_card", 50000, LanguageManager.GetLanguage("card_1202_name")),
                    game.Label("UIDialogOkCancle/txt_after"));
                Click(game, "UIDialogOkCancle/btn_agree");
                game.WaitToast(LanguageManager.GetLanguage("coin_insufficient"));
                Assert.Null(Cards.FindCardInfoById(1202));

                // Index 1 is 1201, whose merge goes through: the card appears, its fragments 31201
                // fall to 0 and item 10001 ends at 4500.
                Click(game, $"{Library}/fragment(Clone)[1]/img_npc");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the merge question");
                Click(game, "UIDialogOkCancle/btn_agree");
                game.StepUntil(() => Cards.FindCardInfoById(1201) != null, "the merged card");
                game.StepUntil(() => Items.GetItemCount(31201) == 0, "the fragments to go");
                Assert.Equal(4500, Items.GetItemCount(10001));
                // With 1201 merged, only 1202 (10/10) and 1101 (3/10) remain.
                Assert.Equal(new[] { "10/10", "3/10" }, Labels($"{Library}/grid_card", "fragment", "txt_fragment_number"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void ExpItemsLevelUpTheCardByClickOrHoldUpToItsMax()
        {
            using (var game = new Game())
            {
                OpenLibrary(game);
                // Index 2 is 1001 at level 1.
                OpenCard(game, 2);
                string items = $"{Details}/info/grid_spoils";

                // The second exp item is 2002: one click spends one of its 5, leaving 4, and takes
                // the card from level 1 to 2.
                Click(game, $"{items}/spoils1(Clone)[1]/img_spoilsicon");
                game.StepUntil(() => Cards.FindCardInfoById(1001).level == 2, "the level-up answer");
                game.Wait(0.1f);
                Assert.Equal("Lv.1>Lv.2", game.Label($"{Details}/group9/txt_lvup"));
                Assert.Equal(4, Items.GetItemCount(2002));

                // The third exp item is one the fixture gives none of, so pressing it only brings
                // the shortage toast.
                Assert.Equal("ok", game.Touch("down", $"{items}/spoils1(Clone)[2]/img_spoilsicon"));
                game.WaitToast(LanguageManager.GetLanguage("upgrade_item_deficiency"));

                // Holding the first exp item, 2001, for 0.5 s spends 2 of its 10, leaving 8,
                // before the release.
                Assert.Equal("ok", game.Touch("down", $"{items}/spoils1(Clone)[0]/img_spoilsicon"));
                game.Wait(0.5f);
                Assert.Equal("ok", game.Touch("up", $"{items}/spoils1(Clone)[0]/img_spoilsicon"));
                game.StepUntil(() => Items.GetItemCount(2001) == 8, "the held items to be spent");

                CloseCard(game);
                // Card 1003 is already at level 60, so a click brings toast 200005 and spends
                // nothing: 2001 stays at 8.
                OpenCard(game, 0);
                Click(game, $"{items}/spoils1(Clone)[0]/img_spoilsicon");
                game.WaitToast(LanguageManager.GetLanguage("200005"));
                Assert.Equal(8, Items.GetItemCount(2001));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void StarUpNeedsMaterialsLevelAndRoomForAStar()
        {
            using (var game = new Game())
            {
                OpenLibrary(game);
                // The level-1 card 1001 is refused with toast 200007.
                OpenCard(game, 2, "tog_star");
                Click(game, $"{Details}/star/btn_rising");
                game.WaitToast(LanguageManager.GetLanguage("200007"));

                CloseCard(game);
                // The 5-star card 1003 is refused with toast 200012, and its star count stays 5.
                OpenCard(game, 0, "tog_star");
                Click(game, $"{Details}/star/btn_rising");
                game.WaitToast(LanguageManager.GetLanguage("200012"));
                Assert.Equal(5, Cards.FindCardInfoById(1003).star);

                CloseCard(game);
                OpenCard(game, 1, "tog_star");
                // 1102 needs 2 star crystals (3 owned) and 5 of its fragments (5 owned), so it can
                // rise.
                Assert.Equal(new[] { "3/2", "5/5" }, Labels($"{Details}/star/grid_spoils2", "spoils2", "txt_quantity"));
                Click(game, $"{Details}/star/btn_rising");
                // The star-up takes crystals 20001 from 3 to 1, spends all of fragment 31102,
                // raises the card from 1 to 2 stars and leaves item 10001 at 4000; the next star
                // asks for 4 crystals and 10 fragments, shown as 1/4 and 0/10.
                game.StepUntil(() => Items.GetItemCount(20001) == 1, "the star-up answer to spend the materials");
                Assert.Equal(2, Cards.FindCardInfoById(1102).star);
                Assert.Equal(new[] { 4000, 0 }, new[] { Items.GetItemCount(10001), Items.GetItemCount(31102) });
                Assert.Equal(new[] { "1/4", "0/10" }, Labels($"{Details}/star/grid_spoils2", "spoils2", "txt_quantity"));
                // With the materials now short, the second try is refused with toast 200010.
                Click(game, $"{Details}/star/btn_rising");
                game.WaitToast(LanguageManager.GetLanguage("200010"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void StarRewardNeedsItsStarsOnceThenAddsStarDust()
        {
            using (var game = new Game())
            {
                OpenLibrary(game);
                string prize = $"{Details}/details/prize/prize2(Clone)";
                // Card 1001 has 1 star, so the reward at index 3 is refused with toast 200008.
                OpenCard(game, 2, "tog_details");
                Click(game, $"{prize}[3]/img_prize");
                game.WaitToast(LanguageManager.GetLanguage("200008"));

                CloseCard(game);
                OpenCard(game, 0, "tog_details");
                // On 1003, index 3 is the 2-star reward, already claimed, so it is refused with
                // toast 200009.
                Assert.Equal("2", game.Label($"{prize}[3]/txt_star_number"));
                Click(game, $"{prize}[3]/img_prize");
                game.WaitToast(LanguageManager.GetLanguage("200009"));
                // Index 1 is the 4-star reward; 1003 has 5 stars, so the claim adds 30 of item
                // 10007 and records 4 after the earlier 2 and 3.
                Assert.Equal("4", game.Label($"{prize}[1]/txt_star_number"));
                Click(game, $"{prize}[1]/img_prize");
                game.WaitToast(LanguageManager.GetLanguage("item_star_dust_name") + "+30");
                Assert.Equal(30, Items.GetItemCount(10007));
                Assert.Equal("2;3;4", Cards.FindCardInfoById(1003).ownRewardStars);
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void DetailsTellTheStoryAndTheTopicsTheCardUnlocks()
        {
            using (var game = new Game())
            {
                OpenLibrary(game);
                OpenCard(game, 0, "tog_details");
                Assert.Equal(LanguageManager.GetLanguage("card_1003_desc"), game.Label($"{Details}/details/txt_story"));
                string topic = $"{Details}/details/Content/reward(Clone)";
                // The topic line is built from the role, the telephone and a social entry that the
                // card unlocks.
                Assert.Equal(LanguageManager.GetLanguage("topic_unlock_desc", LanguageManager.GetLanguage("role_ben"),
                    LanguageManager.GetLanguage("telephone"), LanguageManager.GetLanguage("social_301_name")), game.Label($"{topic}/txt_reward"));
                Assert.Equal(LanguageManager.GetLanguage("receive_memory_desc"), game.Label($"{topic}/txt_reward_need1"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void GoodsTipsShowTheItemWithItsDropWays()
        {
            using (var game = new Game())
            {
                OpenLibrary(game);
                // In 1102's star tab the first material is the star crystal, of which the player
                // holds 3.
                OpenCard(game, 1, "tog_star");
                Click(game, $"{Details}/star/grid_spoils2/spoils2(Clone)[0]/img_spoilsicon");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIGoodsTips>(), "the tips of a material");
                game.StepUntil(() => UnityPlayer.Program.Find("UIGoodsTips/address1(Clone)") != null, "the drop ways");
                Assert.Equal(LanguageManager.GetLanguage("item_star_crystal_name"), game.Label("UIGoodsTips/txt_name"));
                Assert.Equal(LanguageManager.GetLanguage("item_star_crystal_desc"), game.Label("UIGoodsTips/txt_details"));
                Assert.Equal("Stack:3", game.Label("UIGoodsTips/txt_stack"));
                Assert.Equal(new[] { LanguageManager.GetLanguage("drop_way_3") }, Labels("UIGoodsTips/address", "address1", "txt_address"));
                Assert.NotNull(UnityPlayer.Program.Find("UIGoodsTips/img_box/UIPublicIconItem(Clone)"));
                // Clicking a drop way closes the tips.
                Click(game, "UIGoodsTips/address1(Clone)");
                game.StepUntil(() => !GameEntry.UI.IsUIOpened<UIGoodsTips>(), "a drop way to close the tips");
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void CardExpRaisesTheLevelThroughEveryThresholdItPasses()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // Raising 1001's exp from 0 to 650 takes it from level 1 to 4 at once, past each
                // threshold in between, and the exp is stored as 650.
                Cards.AddCardExp(new List<CardExpInfo> { new CardExpInfo { id = 1001, beforeExp = 0, afterExp = 650 } });
                Assert.Equal(4, Cards.FindCardInfoById(1001).level);
                Assert.Equal(650, Cards.FindCardInfoById(1001).exp);
                // From 650 to 999 no further threshold is passed, so the level stays 4.
                Cards.AddCardExp(new List<CardExpInfo> { new CardExpInfo { id = 1001, beforeExp = 650, afterExp = 999 } });
                Assert.Equal(4, Cards.FindCardInfoById(1001).level);
            }
        }

        [Fact]
        public void StarRewardsAreRecordedOnceAndCountedUpToTheHighest()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // 1003 holds the rewards of stars 2 and 3: 3 counts as claimed and 4 does not, and
                // the count reads 2.
                Assert.True(Cards.CheckStarRewardInfoByStarNum(1003, 3));
                Assert.False(Cards.CheckStarRewardInfoByStarNum(1003, 4));
                Assert.Equal(2, Cards.GetStarRewardInfoNumById(1003));
                Assert.True(Cards.CheckStarRewardInfo(1001));

                // The second identical call adds nothing, so the record reads "2;3;5" with 5
                // stored once, and the count becomes 4.
                Cards.UpdateCardStarRewardInfo(1003, 5);
                Cards.UpdateCardStarRewardInfo(1003, 5);
                Assert.Equal("2;3;5", Cards.FindCardInfoById(1003).ownRewardStars);
                Assert.Equal(4, Cards.GetStarRewardInfoNumById(1003));
            }
        }

        [Fact]
        public void FragmentCountsLeaveOutOwnedCardsAndEmptyStacks()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // The owned cards' fragments are left out, so only those of 1101, 1201 and 1202
                // are listed, sorted by id.
                var fragments = Items.FindItemInfosByType(Config.ItemConfig_Type.fragment).Select(item => item.id).OrderBy(id => id);
                Assert.Equal(new[] { 31101, 31201, 31202 }, fragments);

                // Removing 11 of the 10 held fails and leaves the stack whole; removing all 10
                // succeeds and empties it.
                Assert.False(Items.RemoveItem(31201, 11));
                Assert.True(Items.RemoveItem(31201, 10));
                Assert.False(Items.CheckItemCountById(31201, 1));
                // An emptied stack drops out of the fragment list.
                Assert.Equal(new[] { 31101, 31202 }, Items.FindItemInfosByType(Config.ItemConfig_Type.fragment).Select(item => item.id).OrderBy(id => id));
            }
        }
    }
}
