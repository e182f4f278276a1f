/*
 * Drives a full game session through the sign-in screens with xUnit facts. Each fact builds its
 * own Game in a using block, so every session is disposed when its test ends. Most tests reach the
 * start form through ReachStart, press UI paths with Touch, and advance time with Wait or
 * StepUntil. They then check form fields, the current procedure or data held by GameEntry. The
 * last fact skips the UI and feeds raw JSON answers straight into an HttpChannelHelper, to check
 * which responses raise a CmdResponse event and which of those carry an error.
 */
using DalveTec.Language;
using DalveTec.Procedures;
using DalveTec.UI;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// Steps the game until the start form exists and its server code label is non-empty, which
        /// is the point where the server list has been filled in; the string names what is being
        /// awaited.
        /// </summary>
        private static void ReachStart(Game game)
        {
            game.StepUntil(() => game.Form<UIStart>() != null && game.Form<UIStart>().m_txtServerCode.text != "", "the server list");
        }

        [Fact]
        public void ServerListSelectsTheFirstServerAndAClickSelectsAnother()
        {
            using (var game = new Game())
            {
                ReachStart(game);
                UIStart start = game.Form<UIStart>();
                // The first server of the list is selected as soon as the list has loaded, before
                // any touch.
                Assert.Equal("S1", start.m_txtServerCode.text);

                // Each touch is followed by a short Wait, so the effect of the click is applied
                // before the next step looks it up or reads it.
                Assert.Equal("ok", game.Touch("click", "UIStart/btn_server"));
                game.Wait(0.1f);
                // The [1] suffix picks the second cloned server entry; tapping its range image
                // selects that server and closes the server dialog, as the next two asserts check.
                Assert.Equal("ok", game.Touch("click", "UIStart/group3/server(Clone)[1]/img_range"));
                game.Wait(0.1f);
                Assert.Equal("S2", start.m_txtServerCode.text);
                Assert.False(start.m_serverDialog.gameObject.activeSelf);

                Assert.Equal("ok", game.Touch("click", "UIStart/btn_notice"));
                game.Wait(0.1f);
                Assert.True(start.m_billboard.gameObject.activeSelf);
                Assert.Equal("Welcome to the local server.", GameObject.Find("txt_info").GetComponent<Text>().text);
            }
        }

        [Fact]
        public void ExistingPlayerLogsInPreloadsEveryFormAndReachesTheHub()
        {
            using (var game = new Game())
            {
                game.EnterHub();
                // A fill of exactly 1 on the start form's progress bar shows that preloading every
                // form finished before the hub was entered.
                Assert.Equal(1f, game.Form<UIStart>().m_imgBar.fillAmount);
                Assert.Equal("Player", GameEntry.Data.GetData<DalveTec.Data.UserData>().name);
            }
        }

        [Fact]
        public void NewPlayerNamesTheAccountWithLettersOnlyAndGoesToThePrologue()
        {
            using (var game = new Game())
            {
                ReachStart(game);
                // On this account, tapping the base map opens the naming form instead of going on
                // to the hub.
                game.Touch("click", "UIStart/img_basemap");
                game.StepUntil(() => GameEntry.UI.IsUIOpened<UIName>(), "UIName");

                // Three rejections follow in turn: an empty name, a name containing a digit, and a
                // 21-letter name.
                game.Touch("type", "UIName/name", "");
                game.Touch("click", "UIName/but_confirm");
                game.StepUntil(() => game.Toast(LanguageManager.GetLanguage("name_import")), "the empty name toast");
                game.Touch("type", "UIName/name", "Ann7");
                game.Touch("click", "UIName/but_confirm");
                game.StepUntil(() => game.Toast(LanguageManager.GetLanguage("name_improper")), "the improper name toast");
                // The long-name toast appears on typing alone, with no press of confirm, so the
                // length is checked as the text changes.
                game.Touch("type", "UIName/name", "Abcdefghijklmnopqrstu");
                game.StepUntil(() => game.Toast(LanguageManager.GetLanguage("name_max_character")), "the long name toast");

                // A name of letters only and within the length limit is accepted, and the
                // procedure moves to the prologue.
                game.Touch("type", "UIName/name", "Ann");
                game.Touch("click", "UIName/but_confirm");
                game.StepUntil(() => GameEntry.Procedure.CurrentProcedure is ProcedureForeword, "the prologue");
            }
        }

        [Fact]
        public void SwitchAccountSignsInAsAnotherGuest()
        {
            using (var game = new Game())
            {
                ReachStart(game);
                // The guest id is captured before sign-out, so the comparison shows that the same
                // Touch call signs in again as a different guest.
                double before = SZSDKInit.SDK_LOGIN_DATA.guid;
                Assert.Equal("ok", game.Touch("click", "UIStart/btn_signout"));
                Assert.NotEqual(before, SZSDKInit.SDK_LOGIN_DATA.guid);
            }
        }

        [Fact]
        public void NetworkErrorShowsTheDialogAndBothButtonsGoBackToTheStart()
        {
            // Each button gets a fresh Game, because after the first click the dialog is closed
            // and the procedure has already left the hub.
            foreach (string button in new[] { "btn_agree", "btn_cancle" })
            {
                using (var game = new Game())
                {
                    game.EnterHub();
                    // Disposing the server makes the next request fail; the GM panel is used here
                    // just as a way to send a request.
                    game.Server.Dispose();
                    game.Touch("click", "UIGM/img_trigger");
                    game.Touch("type", "UIGM/InputField", "diamond;1");
                    game.Touch("click", "UIGM/btn_send");
                    game.StepUntil(() => GameEntry.UI.IsUIOpened<UIDialogOkCancle>(), "the error dialog");
                    Assert.Equal("ok", game.Touch("click", "UIDialogOkCancle/" + button));
                    game.StepUntil(() => GameEntry.Procedure.CurrentProcedure is ProcedureStart, "the Start screen");
                }
            }
        }

        [Fact]
        public void ResponsesGoToTheHandlerOfTheirUrlWithTheirErrorsAndUnknownUrlsToNone()
        {
            using (var game = new Game())
            {
                // Only the procedure is awaited, not the server list, because the helper is driven
                // directly rather than through the UI.
                game.StepUntil(() => GameEntry.Procedure.CurrentProcedure is ProcedureStart, "ProcedureStart");
                var received = new System.Collections.Generic.List<DalveTec.CommonEventArgs<DalveTec.GM.CmdResponse>>();
                GameEntry.Event.Subscribe(DalveTec.CommonEventArgs<DalveTec.GM.CmdResponse>.EventId,
                    (sender, e) => received.Add((DalveTec.CommonEventArgs<DalveTec.GM.CmdResponse>)e));
                var helper = new HttpChannelHelper();
                // GetUrl maps the request type to the route GM/cmd, the same route the responses
                // below are given.
                Assert.Equal("GM/cmd", helper.GetUrl(new DalveTec.GM.CmdRequest()));

                // The unknown route GM/nothing raises no event. The next three reach the GM/cmd
                // handler: a success, a top-level errno of 7, and a zero top-level errno whose
                // data holds a nested err with errno -1.
                helper.HandleResponse(null, "GM/nothing", "{\"errno\":0}");
                helper.HandleResponse(null, "GM/cmd", "{\"errno\":0,\"errmsg\":\"\",\"data\":{\"request\":{\"cmd\":\"diamond;1\"}}}");
                helper.HandleResponse(null, "GM/cmd", "{\"errno\":7,\"errmsg\":\"bad\",\"data\":null}");
                helper.HandleResponse(null, "GM/cmd", "{\"errno\":0,\"errmsg\":\"\",\"data\":{\"err\":{\"errno\":-1}}}");
                // The Wait runs game time before counting, so events that are handled after the
                // direct calls return are collected too.
                game.Wait(0.1f);

                // Three events rather than four confirm that GM/nothing was dropped; the indexes
                // follow the call order, and both error forms are reported by HasError.
                Assert.Equal(3, received.Count);
                Assert.Equal("diamond;1", received[0].data.request.cmd);
                Assert.False(received[0].HasError());
                Assert.True(received[1].HasError());
                Assert.True(received[2].HasError());
            }
        }
    }
}
