using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    public class AccountTests
    {
        // Types the phone and asks for the code; returns the code the server stand-in logs ("" when none came).
        static string AskCode(GameRun run, string form, string phone)
        {
            var lines = new List<string>();
            GameRun.Server.Log = line => { lock (lines) { lines.Add(line); } };
            try
            {
                run.Do($"type {form}/_ifPhone {phone}");
                run.Do($"tap {form}/_btnCode");
            }
            finally
            {
                // Set back to a no-op even when Do's assertion throws, so later runs on the shared
                // server stop adding to this list.
                GameRun.Server.Log = _ => { };
            }
            // The code is the last four characters of the first line for this number. For example,
            // a line ending in 4821 gives "4821". When no line came, as for the refused number
            // below, the result is "".
            string sent = lines.Find(l => l.StartsWith("SMS code for " + phone));
            return sent == null ? "" : sent.Substring(sent.Length - 4);
        }

        /// <summary>
        /// Counts game log lines that end with the path, which are the requests already made to it.
        /// GameRun adds to Log under lock(Log), so the same lock is taken here.
        /// </summary>
        static int Sent(GameRun run, string path)
        {
            lock (run.Log)
            {
                return run.Log.FindAll(l => l.EndsWith(path)).Count;
            }
        }

        // Plays the command (if any), then on until the game has sent one more request to the path.
        static void DoUntilSent(GameRun run, string command, string path)
        {
            // The count is taken before the command, so a request that the command itself starts
            // is seen as new.
            int sent = Sent(run, path);
            if (command != null)
            {
                run.Do(command);
            }
            // Plays in 0.2 s steps until the count moves, for at most 150 steps, which is 30 s of
            // game time. If nothing is sent, it returns without failing.
            for (int i = 0; i < 150 && Sent(run, path) == sent; i++)
            {
                run.Run(0.2f);
            }
        }

        [Fact]
        public void PhoneLoginRefusesAMalformedNumberAndLogsInByTheSmsCode()
        {
            // This setting on the shared server stays on for this test only. The finally resets it
            // to 0 for every later run.
            GameRun.Server.IsCheck = 1;
            try
            {
                var run = new GameRun();
                run.RunUntil("_btnLoginPhone");
                run.Do("tap _tgReadContract");
                run.Do("tap _btnLoginPhone");
                // The five-digit number is refused before any code is logged, so AskCode gets ""
                // and a tip is shown instead.
                Assert.Equal("", AskCode(run, "BindPhoneUIs/_traPanel", "12345"));
                Assert.Contains("Tips/_txtTip \"请输入合法的手机号\"", run.Show());
                string code = AskCode(run, "BindPhoneUIs/_traPanel", "13800000401");
                // The code is typed into the same panel's code field, and the bind button then
                // completes the login.
                run.Do("type _traPanel/_ifCode " + code);
                run.Do("tap BindPhoneUIs/_traPanel/_btnBind");
                // A working login ends on the main screen with the buy button tappable.
                Assert.Contains("MainUIs/_imdBuyBtn [tap]", run.RunUntil("MainUIs/"));
            }
            finally
            {
                GameRun.Server.IsCheck = 0;
            }
        }

        [Fact]
        public void BindingAPhoneInSettingsNeedsTheRightCode()
        {
            var run = GameRun.LoggedIn();
            run.Do("tap _setupBtn");
            run.Do("tap SetupUIs/_btnBind");
            run.Do("tap _panelBind/_btnPhone");
            string code = AskCode(run, "BindPhoneUIs/_traPanel", "13800000402");
            // A code of 0000 is typed in place of the real one, and after the bind the settings
            // bind panel still offers its phone button.
            run.Do("type _traPanel/_ifCode 0000");
            run.Do("tap BindPhoneUIs/_traPanel/_btnBind");
            Assert.Contains("_panelBind/_btnPhone [tap]", run.Show());
            run.Do("type _traPanel/_ifPhone 13800000403");
            run.Do("type _traPanel/_ifCode " + code);
            // The real code is now paired with a different number. The user/phone count stays
            // equal, so the game sends no bind request for that pair.
            int binds = Sent(run, "user/phone");
            run.Do("tap BindPhoneUIs/_traPanel/_btnBind");
            Assert.Equal(binds, Sent(run, "user/phone"));
            // The code field still holds the right code. Going back to the number it was sent to
            // binds, and the panel then shows the phone text in place of the button.
            run.Do("type _traPanel/_ifPhone 13800000402");
            run.Do("tap BindPhoneUIs/_traPanel/_btnBind");
            var screen = run.Show();
            Assert.Contains("_panelBind/_txtPhone", screen);
            Assert.DoesNotContain("_panelBind/_btnPhone", screen);
        }

        [Fact]
        public void WeChatLoginLinksAPhoneWhenTheAccountHasNone()
        {
            var run = new GameRun();
            run.RunUntil("_btnWXLogin");
            run.Do("tap _tgReadContract");
            run.Do("tap _btnWXLogin");
            // A WeChat login for an account without a phone leads to this bind screen before the
            // main screen.
            run.RunUntil("WXBindPhoneUI/");
            string code = AskCode(run, "WXBindPhoneUI", "13800000501");
            run.Do("type WXBindPhoneUI/_ifCode 0000");
            run.Do("tap WXBindPhoneUI/_btnBind");
            Assert.Contains("Tips/_txtTip \"请输入正确的验证码\"", run.Show());
            run.Do("type WXBindPhoneUI/_ifPhone 13800000502");
            run.Do("type WXBindPhoneUI/_ifCode " + code);
            // As in settings, the right code with another number leaves the user/login count
            // unchanged.
            int logins = Sent(run, "user/login");
            run.Do("tap WXBindPhoneUI/_btnBind");
            Assert.Equal(logins, Sent(run, "user/login"));
            run.Do("type WXBindPhoneUI/_ifPhone 13800000501");
            run.Do("tap WXBindPhoneUI/_btnBind");
            var screen = run.RunUntil("MainUIs/");
            Assert.Contains("MainUIs/_imdBuyBtn [tap]", screen);
            Assert.DoesNotContain("WXBindPhoneUI/", screen);
            // The head picture arrives after the main screen does, so the test waits up to 5 more
            // seconds for it.
            Assert.Contains("MainUserInfo/_imgUserHead <picture>", run.RunUntil("_imgUserHead <picture>", 5));
        }

        [Fact]
        public void ContractAndPrivacyPagesOpenFromTheLoginScreenAndFromSettings()
        {
            var run = new GameRun();
            run.RunUntil("_btnContract");
            run.Do("tap _btnContract");
            // Each of the two pages opens only its own panel, and the close button returns to the
            // login screen.
            Assert.Contains("ContractUIs/_objPanelContract \"用户协议\"", run.Show());
            Assert.DoesNotContain("ContractUIs/_objPanelPrivacy", run.Show());
            run.Do("tap ContractUIs/_btnClose_Base");
            run.Do("tap _btnPrivacy");
            Assert.Contains("ContractUIs/_objPanelPrivacy \"隐私政策\"", run.Show());
            Assert.DoesNotContain("ContractUIs/_objPanelContract", run.Show());
            run.Do("tap ContractUIs/_btnClose_Base");
            run.Do("tap _tgReadContract");
            run.Do("tap _btnLoginGuest");
            run.RunUntil("MainUIs/");
            run.Do("tap _setupBtn");
            run.Do("tap SetupUIs/_btnAbout");
            // The same contract panel can also be reached from settings, through About.
            run.Do("tap _panelAbout/_btnTk");
            Assert.Contains("ContractUIs/_objPanelContract", run.Show());
        }

        [Fact]
        public void UpdatePromptDownloadsInstallsOpensThePageOrWaits_AForcedOneQuits()
        {
            try
            {
                // The server advertises 1.0.21 against the 1.0.20 that the finally restores. For
                // this update the cancel button reads as a later-update choice.
                GameRun.Server.NewestVersion = "1.0.21";
                var run = new GameRun();
                var screen = run.RunUntil("UpdateUIs/");
                Assert.Contains("UpdateUIs/_txtNotice \"新版本 1.0.21 已发布\"", screen);
                Assert.Contains("UpdateUIs/_txtBtnCancel \"下次更新\"", screen);
                run.Do("tap UpdateUIs/_btnSkip");
                Assert.Contains(run.Log, l => l.EndsWith("Application.OpenURL: " + GameRun.Server.BaseUrl + "/page/download"));
                run.Do("tap UpdateUIs/_btnUpdate");
                // Two seconds let the download finish. The apk lands in the profile's apk folder,
                // and its install is logged with forward slashes, hence the Replace for Windows
                // paths.
                run.Run(2);
                string apk = Path.Combine(run.Profile, "apk", "深海巨鲸1.0.21.apk");
                Assert.Contains(run.Log, l => l.EndsWith("InstallApk(" + apk.Replace('\\', '/') + ")"));
                Assert.True(File.Exists(apk));
                run.Do("tap UpdateUIs/_btnCancel");
                // Cancelling this update lets the game go on to the login screen.
                Assert.Contains("_btnLoginGuest [tap]", run.RunUntil("_btnLoginGuest"));

                GameRun.Server.NewestVersion = "1.1.0";
                var forced = new GameRun();
                // Going by the assertions, 1.1.0 is treated as a forced update. Cancel becomes
                // quit, the tap logs Application.Quit(0), and login does not show within 5 s.
                Assert.Contains("UpdateUIs/_txtBtnCancel \"退出\"", forced.RunUntil("UpdateUIs/"));
                forced.Do("tap UpdateUIs/_btnCancel");
                Assert.Contains(forced.Log, l => l.EndsWith("Application.Quit(0)"));
                Assert.DoesNotContain("_btnLoginGuest", forced.RunUntil("_btnLoginGuest", 5));
            }
            finally
            {
                GameRun.Server.NewestVersion = "1.0.20";
            }
        }

        [Fact]
        public void HeartbeatShowsNoticeAndMaintenanceAndSyncsCoins()
        {
            try
            {
                GameRun.Server.Notice = "今晚八点更新";
                var run = GameRun.LoggedIn();
                // The notice reaches the game on a heartbeat, and the test waits up to 3 s for it.
                var screen = run.RunUntil("AnnounceUI/_txtAnnounce", 3);
                Assert.Contains("AnnounceUI/_txtAnnounce \"今晚八点更新\"", screen);
                Assert.Contains("AnnounceUI/_txtButton \"我知道了\"", screen);
                GameRun.Server.Notice = null;
                // The game's types live in this run's own load context, so UserInfoModel and
                // ComputeStringInt are reached by reflection and 300 coins are added through the
                // game's model.
                var info = run.Game.GetType("UserInfoModel");
                var coins = run.Game.GetType("ComputeStringInt").GetConstructor(new[] { typeof(string) }).Invoke(new object[] { "300" });
                info.GetMethod("AddCoins").Invoke(run.UserInfo, new[] { coins });
                GameRun.Server.Maintenance = "服务器维护中";
                // Up to 25 s is allowed for the next heartbeat to bring the maintenance text.
                // Closing that screen quits the app.
                screen = run.RunUntil("服务器维护中", 25);
                Assert.Contains("AnnounceUI/_txtButton \"退出\"", screen);
                run.Do("tap AnnounceUI/_btnClose");
                Assert.Contains(run.Log, l => l.EndsWith("Application.Quit(0)"));
                GameRun.Server.Maintenance = null;
                // A new run on the same profile shows 800 coins, which is the login balance of 500
                // plus the 300 added above. So the heartbeat had carried the 300 to the server.
                Assert.Contains("_txtUserCoins \"800\"", new GameRun(run.Profile).RunUntil("_txtUserCoins \""));
            }
            finally
            {
                GameRun.Server.Notice = GameRun.Server.Maintenance = null;
            }
        }

        [Fact]
        public void MedalMarqueeAndGiftFollowTheBestFish()
        {
            var run = GameRun.LoggedIn();
            run.Do("tap _teaching/_btnSkip");
            // Each buy waits for its task/index request, and the merge waits for fish/combine, so
            // the server has the best fish before a new run on the profile shows the marquee and
            // the medal gift.
            DoUntilSent(run, "tap _imdBuyBtn", "task/index");
            DoUntilSent(run, "tap _imdBuyBtn", "task/index");
            DoUntilSent(run, "drag MainUIs/_itemPanel/0 MainUIs/_itemPanel/1", "fish/combine");
            var again = new GameRun(run.Profile);
            Assert.Matches("AnnounceUI/_txtAnnounce \"恭喜 .+ 养成了 .+\"", again.RunUntil("养成了"));
            again.Do("tap _giftBtn");
            Assert.Contains("GiftGetUI/_txtTitle \"勋章礼包\"", again.Show());
        }

        [Fact]
        public void ResumeAfterALongPauseLogsInAgainAndOffersTheOfflineEarningsTwice()
        {
            var run = GameRun.LoggedIn();
            run.Do("tap _teaching/_btnSkip");
            DoUntilSent(run, "tap _imdBuyBtn", "task/index");
            // The bought fish is dragged onto the start panel before the pause.
            run.Do("drag MainUIs/_itemPanel/0 MainUIs/_startPanel");
            // Away right after a heartbeat, so that none comes between the return and the new login.
            DoUntilSent(run, null, "user/heart");
            run.Do("focus off");
            // Half a second of real time passes while the app has no focus.
            Thread.Sleep(500);
            // The app was away 100 s: the game's clock of the focus loss and the server's last sight of the player go back.
            var controller = run.Game.GetType("ApplicationController").GetField("timestamp");
            // timestamp is a static field of ApplicationController. Moving it and the server's
            // LastSeen back 100 s stands for a 100 s absence.
            controller.SetValue(null, (long)controller.GetValue(null) - 100);
            run.AwayOnServer(100);
            run.Do("focus on");
            var screen = run.RunUntil("离线收益");
            // The count must lie between 100 and 199, which fits the 100 s that were set back.
            Assert.Matches("RewardGetUI2s/_txtRDCount \"1[0-9][0-9]\"", screen);
            Assert.Contains("RewardGetUI2s/_txtMoney \"0 ≈", screen);
            run.Do("tap RewardGetUI2s/_btnGain");
            // The doubling tip may need up to 10 s to show after the tap.
            Assert.Contains("Tips/_txtTip \"已获得翻倍奖励\"", run.RunUntil("已获得翻倍奖励", 10));
        }

        [Fact]
        public void LogOutFromSettingsReturnsToTheLoginScreen()
        {
            var run = GameRun.LoggedIn();
            run.Do("tap _setupBtn");
            Assert.Equal(1f, (float)run.Find("_setupBtn").transform.localScale.z);
            run.Do("tap SetupUIs/_btnExit");
            var screen = run.RunUntil("_btnLoginGuest");
            // Logging out shows the login screen again. A new run on the same profile also stops
            // there, so the log-out lasts across a restart.
            Assert.Contains("StartUI/_objLogin/_btnLoginGuest [tap]", screen);
            Assert.DoesNotContain("MainUIs/", screen);
            Assert.DoesNotContain("MainUIs/", new GameRun(run.Profile).RunUntil("_btnLoginGuest"));
        }
    }
}
