/*
 * Exercises the GM console and the keyboard debug keys inside a running Game. It covers commands
 * typed or sent from quick buttons, and the new-install switch taking effect at the next login. It
 * also covers keys that raise a toast, a level-up, a card notice and an intimacy notice. Server
 * traffic is observed by subscribing to response events and counting or recording them, and each
 * test ends with AssertNoErrors.
 */
using System.Collections.Generic;
using System.Linq;
using Config;
using DalveTec;
using DalveTec.Account;
using DalveTec.Data;
using DalveTec.GM;
using DalveTec.Language;
using DalveTec.UI;
using DalveTec.User;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DebugTests
    {
        [Fact]
        public void GmConsoleSendsTypedAndQuickCommandsThenResyncs()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                var sent = new List<string>();
                int syncs = 0;
                // Each GM/cmd response adds its command to sent, and each User/sync response
                // increments syncs. The test can then see both a send and the resync that follows
                // it.
                GameEntry.Event.Subscribe(CommonEventArgs<CmdResponse>.EventId,
                    (sender, e) => sent.Add(((CommonEventArgs<CmdResponse>)e).data.request.cmd));
                GameEntry.Event.Subscribe(CommonEventArgs<SyncResponse>.EventId, (sender, e) => syncs++);
                UIGM gm = game.Form<UIGM>();
                // The console panel starts hidden; the trigger image toggles it.
                Assert.False(gm.m_panel.gameObject.activeSelf);
                Assert.Equal("ok", game.Touch("click", "UIGM/img_trigger"));
                Assert.True(gm.m_panel.gameObject.activeSelf);

                // an empty input is not sent; a custom quick button only fills the input
                Assert.Equal("ok", game.Touch("click", "UIGM/btn_send"));
                Assert.Equal("ok", game.Touch("click", "UIGM/btn_expCustom"));
                Assert.Equal("exp;1000", gm.m_inputField.text);

                // Typing and sending produces one GM/cmd and then one User/sync, and afterwards
                // the input is emptied.
                game.Touch("type", "UIGM/InputField", "item;10001;5");
                game.Touch("click", "UIGM/btn_send");
                game.StepUntil(() => sent.Contains("item;10001;5") && syncs == 1, "GM/cmd and User/sync of the typed command");
                Assert.Equal(new[] { "item;10001;5" }, sent);
                Assert.Equal("", gm.m_inputField.text);

                // A quick button sends its own command without the input, adding a second entry
                // and a second sync.
                game.Touch("click", "UIGM/btn_diamond100");
                game.StepUntil(() => syncs == 2, "User/sync after the quick command");
                Assert.Equal(new[] { "item;10001;5", "diamond;100" }, sent);

                game.Touch("click", "UIGM/img_trigger");
                Assert.False(gm.m_panel.gameObject.activeSelf);
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void GmSetNewInstallMakesTheNextLoginSendInstallAgain()
        {
            using (var game = new Game())
            {
                // The start page is ready once its server code text has been filled.
                game.StepUntil(() => game.Form<UIStart>() != null && game.Form<UIStart>().m_txtServerCode.text != "", "the server list");
                int installs = 0;
                GameEntry.Event.Subscribe(CommonEventArgs<InstallResponse>.EventId, (sender, e) => installs++);
                // Touching the start page logs in, and this first login of a fresh install sends
                // account/install once.
                game.Touch("click", "UIStart/img_basemap");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIName>(), "UIName");
                Assert.Equal(1, installs);

                // creating the account logs in again: only a cleared NEW_INSTALL sends account/install again
                game.Touch("click", "UIGM/img_trigger");
                // Pressed before the name is confirmed, so the login that follows account creation
                // counts as a new install.
                Assert.Equal("ok", game.Touch("click", "UIGM/btn_set_new_install"));
                game.Touch("type", "UIName/name", "Ann");
                game.Touch("click", "UIName/but_confirm");
                game.StepUntil(() => GameEntry.Procedure.CurrentProcedure is DalveTec.Procedures.ProcedureForeword, "the prologue");
                Assert.Equal(2, installs);
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void DebugKeysShowAToastALevelUpACardAndAnIntimacyNotice()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                UserData user = GameEntry.Data.GetData<UserData>();
                Assert.Equal(1, user.level);

                // J shows one of a few fixed toast texts, matched here by exact text or by prefix.
                Host.PressKey(KeyCode.J);
                game.StepUntil(() => game.Form<UITips>().GetComponentsInChildren<Text>()
                    .Any(t => t.text == "adadas" || t.text.StartsWith("aaaaaa") || t.text.StartsWith("AAAAAAAAAAA")), "the toast");

                // K raises the player level by one, from 1 to 2, and shows UIUpTips.
                Host.PressKey(KeyCode.K);
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIUpTips>(), "UIUpTips");
                Assert.Equal(2, user.level);

                Host.PressKey(KeyCode.H);
                // H shows the card notice for card 1001, compared through the card's translated
                // name.
                string cardName = LanguageManager.GetLanguage(CardConfig.FindConfigByid(1001).name, true);
                game.StepUntil(() => game.Form<UIlotteryCard>().m_cardName.text == cardName, "the card notice");
                Assert.Equal("ok", game.Touch("click", "UIlotteryCard/img_black"));

                // T picks a toast or an intimacy notice at random: press until the intimacy notice shows
                UIIntimacyTips intimacy = game.Form<UIIntimacyTips>();
                // At most 30 presses, 3 s apart; if the notice never shows, the assert below
                // reports it.
                for (int i = 0; i < 30 && intimacy.m_roleFavorInfo.m_txtName.text != "Ben"; i++)
                {
                    Host.PressKey(KeyCode.T);
                    game.Wait(3f);
                }
                Assert.Equal("Ben", intimacy.m_roleFavorInfo.m_txtName.text);
                Assert.True(intimacy.m_popUpInfo.gameObject.activeSelf);
                game.Wait(3f);
                game.AssertNoErrors();
            }
        }
    }
}
