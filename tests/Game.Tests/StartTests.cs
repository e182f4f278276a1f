/*
 * Checks startup. A config table loads from the data root and finds records by id. The launch
 * reaches the start procedure with its side forms and the server list. UIStart binds its typed
 * children, inactive ones included. ItemData adds counts and refuses removals larger than it
 * holds.
 */
using System.IO;
using Config;
using DalveTec.Data;
using DalveTec.Procedures;
using DalveTec.UI;
using GarviRio;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Runs without a Game: ItemConfig is loaded straight from the JSON under the data root. An
        /// id absent from the table (-5) gives null rather than throwing.
        /// </summary>
        [Fact]
        public void ConfigTableLoadsAndFindsARecordById()
        {
            string json = File.ReadAllText(Path.Combine(UnityPlayer.Launcher.FindDataRoot(), "Assets/Data/Configs/ItemConfig.json"));
            ItemConfig.Load(json);
            Assert.Equal(ItemData.DIAMOND_ITEM_ID, ItemConfig.FindConfigByid(ItemData.DIAMOND_ITEM_ID).id);
            Assert.Null(ItemConfig.FindConfigByid(-5));
        }

        [Fact]
        public void LaunchLoadsTheTablesAndOpensTheStartScreenWithTheServerList()
        {
            using (var game = new Game())
            {
                game.StepUntil(() => GameEntry.Procedure.CurrentProcedure is ProcedureStart && game.Form<UIStart>() != null, "the Start screen");
                Assert.NotNull(LevelConfig.FindConfigByid(1));
                // The tips, reconnect and GM forms are already open when the start screen shows.
                Assert.True(GameEntry.UI.IsUIOpened<UITips>() && GameEntry.UI.IsUIOpened<UIReconnect>() && GameEntry.UI.IsUIOpened<UIGM>());

                UIStart start = game.Form<UIStart>();
                // The server list arrives after UIStart opens, so its code is awaited before the
                // name is read.
                game.StepUntil(() => start.m_txtServerCode.text == "S1", "the server list");
                Assert.Equal("Local", start.m_txtServerName.text);
            }
        }

        [Fact]
        public void UIChildBindsTypedChildrenAndSetsTheirActiveState()
        {
            using (var game = new Game())
            {
                game.StepUntil(() => game.Form<UIStart>() != null, "the Start screen");
                UIStart start = game.Form<UIStart>();
                Assert.Equal("img_basemap", start.m_bgBtn.name);
                Assert.Equal("group3", start.m_serverDialog.name);
                // The server dialog was bound while its object is inactive, so the binding does
                // not depend on active state.
                Assert.False(start.m_serverDialog.gameObject.activeSelf);

                game.StepUntil(() => start.m_txtServerCode.text == "S1", "the server list");
                Assert.Equal("ok", game.Touch("click", "UIStart/btn_server"));
                game.Wait(0.1f);
                Assert.True(start.m_serverDialog.gameObject.activeSelf);
                Assert.Equal("server", start.m_serverDialog.m_prefab_ServerItem.name);
            }
        }

        [Fact]
        public void ItemDataAddsAndRefusesToRemoveMoreThanItHolds()
        {
            using (var game = new Game())
            {
                game.StepUntil(() => GameEntry.Procedure.CurrentProcedure is ProcedureStart, "ProcedureStart");
                ItemData items = GameEntry.Data.GetData<ItemData>();
                // Two updates add up: 5 + 3 = 8 gold.
                items.UpdataItemCount(ItemData.GOLD_ITEM_ID, 5);
                items.UpdataItemCount(ItemData.GOLD_ITEM_ID, 3);
                // Removing 9 fails and then removing 8 succeeds. So a failed removal takes
                // nothing, and removing exactly the held count is allowed.
                Assert.False(items.RemoveItem(ItemData.GOLD_ITEM_ID, 9));
                Assert.True(items.RemoveItem(ItemData.GOLD_ITEM_ID, 8));
                // No diamonds were added, so removing even one is refused.
                Assert.False(items.RemoveItem(ItemData.DIAMOND_ITEM_ID, 1));
            }
        }
    }
}
