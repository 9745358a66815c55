/*
 * Drives the personal center, assets list, settings, sharing, web-page panels and ad calls through
 * GameRun sessions. Most tests begin with Player(), which logs in and closes the popup shown at
 * start. Results are checked on the screen text and in the log of native and web calls. A new
 * GameRun on the same Profile shows what persists between starts. Server flags changed by a test
 * are set back in finally because GameRun.Server is shared static state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Personal center, assets, settings, share, web pages and ads.</summary>
    public class ProfileTests
    {
        /// <summary>
        /// Logs in and closes the WhaleUpUI popup so that later taps reach the main screen.
        /// </summary>
        static GameRun Player()
        {
            var run = GameRun.LoggedIn();
            run.Do("tap WhaleUpUI/_btnClose_Base");
            return run;
        }

        [Fact]
        public void PersonalCenterShowsTheProfileAndKeepsOnlyAnAcceptableSignature()
        {
            // Claiming the sign-in reward first gives 10 diamonds, which the center shows as the
            // 10 = 0 元 line.
            var run = Player();
            run.Do("tap _taskBtn");
            run.RunUntil("RewardGetUI2s/");
            run.Do("tap RewardGetUI2s/_btnClose");
            run.Do("tap TaskUIs/_btnClose");
            run.Do("tap _headBtn");
            var screen = run.Show();
            Assert.Contains("_txtLevel \"Lv.1  小池塘\"", screen);
            Assert.Contains("_txtDiamonds \"10 = <color=#E03434>0 元</color>\"", screen);
            Assert.Matches("_txtPrgress \"已完成 [0-9.]+%\"", screen);
            Assert.Contains("_txtBX \"0\"", screen);
            Assert.Contains("_ifSign \"场主很懒，什么都没有留下\"", screen);

            // Twenty-one repetitions of a two-character string make a 42-character signature,
            // which is rejected as too long.
            run.Do("type _ifSign " + string.Concat(Enumerable.Repeat("很长", 21)));
            run.Do("tap _btnModifySign");
            Assert.Contains("宣言过长", run.Show());
            run.Do("type _ifSign 我爱赌博");
            run.Do("tap _btnModifySign");
            Assert.Contains("屏蔽字符", run.Show());
            run.Do("type _ifSign 你好世界");
            run.Do("tap _btnModifySign");
            Assert.Contains("修改成功！", run.Show());
            run.Do("tap PersonalCenterUIs/_btnClose_Base");
            // Reopening the center proves the accepted signature was kept, not just displayed
            // once.
            run.Do("tap _headBtn");
            Assert.Contains("_ifSign \"你好世界\"", run.Show());
        }

        [Fact]
        public void AssetsListEachCoinOnceAndTheRecordsLeadToTheWallet() => GameRun.Chances(0, 0, 0, () =>
        {
            // Two purchases and one merge unlock a new fish. That produces the coin count of 2 and
            // the unlock record checked below.
            var run = Player().SkipTutorialAndBuy(2);
            run.Drag(1, "_itemPanel/0", "RewardGetUI2s/_btnClose");
            run.Do("tap RewardGetUI2s/_btnClose");
            run.Do("tap _headBtn");
            run.Do("tap _btnPersonAsset");
            run.Do("tap PersonAssetUIs/_btnClose_Base");
            // Closing and reopening the asset panel checks that reopening does not add the items a
            // second time. The list must still hold exactly three names.
            run.Do("tap _btnPersonAsset");
            var screen = run.Show();
            // Items after the first carry a #n suffix in their path, so the pattern counts both
            // forms.
            Assert.Equal(3, Regex.Matches(screen, "_traContent/_prefItem(#[0-9])?/_txtname").Count);
            Assert.Contains("_traContent/_prefItem/_txtCount \"2\"", screen);

            run.Do("tap _traContent/_prefItem/_btnMore");
            screen = run.Show();
            Assert.Contains("_pnlRecord/_txtBxCoins \"2\"", screen);
            Assert.Contains("_pnlRecord/_traContent/_prefItem/_txtTitle \"解锁新鱼\"", screen);
            run.Do("tap _btnBXWallet");
            run.Do("tap _pop/_btnClose");
            // Closing the wallet popup is what opens the wallet page in the browser, as shown by
            // the logged URL.
            Assert.Contains(run.Log, l => l.StartsWith("Application.OpenURL: ") && l.EndsWith("/page/bixiang"));
        });

        [Fact]
        public void SettingsKeepSwitchesAndNameAcrossStartsAndTakeAPickedHead()
        {
            var run = Player();
            run.Do("tap _setupBtn");
            // This switch is read back as off after a restart, while sound, left alone, stays on.
            run.Do("tap _rdMusic");
            run.Do("tap _btnNick");
            run.Do("type _ifNick 赌博大王");
            Assert.Contains("昵称非法", run.Show());
            run.Do("tap _btnNick");
            run.Do("type _ifNick 小鱼儿");
            run.Do("tap SetupUIs/_btnBind");
            run.Do("tap _panelBind/_btnWx");
            run.Do("tap _panelBind/_btnQQ");
            var screen = run.Show();
            Assert.Contains("SetupUIs/_txtNick \"小鱼儿\"", screen);
            Assert.Contains("_panelBind/_txtWx \"已绑定\"", screen);
            Assert.Contains("_panelBind/_txtQQ \"已绑定\"", screen);
            Assert.DoesNotContain("_panelBind/_btnWx", screen);

            string head = Path.Combine(run.Profile, "head.png");
            // The image is written into the profile folder so that the pick command can load it
            // from disk.
            File.WriteAllBytes(head, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg=="));
            run.Do("pick " + head);
            run.Do("tap _btnUpHead");
            object model = run.UserInfo;
            object sprite = model.GetType().GetField("UserHeadSpr").GetValue(model);
            // The head sprite is reached through reflection. Its texture width of 3 shows the
            // picked file replaced the default head.
            object texture = sprite.GetType().GetProperty("texture").GetValue(sprite);
            Assert.Equal(3, texture.GetType().GetProperty("width").GetValue(texture));

            // A fresh session on the same profile checks which settings survive a restart.
            run = new GameRun(run.Profile);
            run.RunUntil("MainUIs/");
            run.Do("tap _setupBtn");
            screen = run.Show();
            Assert.Contains("_txtMusic \"关\"", screen);
            Assert.Contains("_txtSound \"开\"", screen);
            Assert.Contains("SetupUIs/_txtNick \"小鱼儿\"", screen);
        }
        [Fact]
        public void ShareSendsTheScreenshotToEachAppAndShowsTheInviteTextWithACachedPicture()
        {
            var run = Player();
            // Each pass reopens invite and share before tapping one app's button. Closing the
            // share panel after each pass lets the next pass start from the main screen.
            foreach (string button in new[] { "_btnWX", "_btnPYQ", "_btnQQ" })
            {
                run.Do("tap _inviteBtn");
                run.Do("tap InviteUIs/_btnInvite");
                Assert.Contains("ShareUIs/_txtContent \"我在养鱼赚零花钱", run.Show());
                run.Do("tap ShareUIs/_btnShare");
                run.Do("tap _objShareScene/" + button);
                run.Do("tap ShareUIs/_btnClose");
            }
            string shot = Path.Combine(run.Profile, "PrintScreen", "share.jpg");
            // Both WeChat targets share the same screenshot path, told apart only by the second
            // argument, 0 or 1.
            Assert.Contains("java: com.telveto.jujing.ShareTools.WechatShareImage(" + shot + ", 0)", run.Log);
            Assert.Contains("java: com.telveto.jujing.ShareTools.WechatShareImage(" + shot + ", 1)", run.Log);
            Assert.Contains("java: com.telveto.jujing.ShareTools.QQShareImage(" + shot + ")", run.Log);
            Assert.True(File.Exists(shot));

            // After a restart the invite text still appears, reusing the picture kept in the
            // profile.
            run = new GameRun(run.Profile);
            run.RunUntil("MainUIs/");
            run.Do("tap _inviteBtn");
            run.Do("tap InviteUIs/_btnInvite");
            Assert.Contains("ShareUIs/_txtContent \"我在养鱼赚零花钱", run.Show());
        }
        /// <summary>
        /// With the activity flag on, login shows the activity picture over the main screen.
        /// Joining leads to the share panel, and closing that also removes the activity.
        /// </summary>
        [Fact]
        public void TheRegisterActivityOpensOverTheMainScreenAndItsJoinLeadsToTheShare()
        {
            try
            {
                GameRun.Server.RegisterActivity = true;
                var run = GameRun.LoggedIn();
                Assert.Contains("ActivityUI/_imgBg <picture>", run.RunUntil("ActivityUI/_imgBg <picture>"));
                run.Do("tap ActivityUI/_btnJoin");
                Assert.Contains("ShareUIs/_btnShare", run.Show());
                run.Do("tap ShareUIs/_btnClose");
                Assert.DoesNotContain("ActivityUI/", run.Show());
            }
            finally
            {
                GameRun.Server.RegisterActivity = false;
            }
            // Once the flag is reset, a new login shows no activity.
            Assert.DoesNotContain("ActivityUI/", GameRun.LoggedIn().Show());
        }

        [Fact]
        public void RedEnvelopeAndBxValuePagesCloseByTheirSchemesAndOpenAgain()
        {
            var run = Player();
            run.Do("tap _getBtn");
            // The red-envelope button opens a web view whose URL ends in the page path. The panel
            // stays open until the page sends a scheme.
            Assert.Contains(run.Log, l => l.StartsWith("web view: ") && l.EndsWith("/page/redenvelop"));
            Assert.Contains("RedEnvelopUIs/", run.Show());
            run.Do("web closeschema://close");
            Assert.DoesNotContain("RedEnvelopUIs/", run.Show());
            run.Do("tap _getBtn");
            // The share scheme closes the red-envelope panel and opens the share panel in its
            // place.
            run.Do("web shareschema://share");
            var screen = run.Show();
            Assert.DoesNotContain("RedEnvelopUIs/", screen);
            Assert.Contains("ShareUIs/_btnShare", screen);
            run.Do("tap ShareUIs/_btnClose");

            run.Do("tap _headBtn");
            run.Do("tap _btnPersonAsset");
            run.Do("tap _traContent/_prefItem/_btnProblem");
            Assert.Contains("web view: https://static.game.example/html/bxvalue.html?bxvalue=1&xxx", run.Log);
            // Closing the web view alone also removes the value panel, which reopens on the next
            // tap.
            run.Do("webclose");
            Assert.DoesNotContain("BxValueUI/", run.Show());
            run.Do("tap _traContent/_prefItem/_btnProblem");
            Assert.Contains("BxValueUI/", run.Show());
            run.Do("web closeschema://close");
            Assert.DoesNotContain("BxValueUI/", run.Show());
        }
        /// <summary>
        /// With a 60-second gap, the first doubling plays a rewarded video and a second one right
        /// after is refused with a wait tip. With the full-screen chance at 100, closing the task
        /// screen plays a full-screen ad. With no gap but one video per day, the second doubling is
        /// refused for quota and the remaining count shows 0.
        /// </summary>
        [Fact]
        public void RewardedVideosKeepTheirGapAndDailyQuotaBesideTheBannerFloatAndFullScreenAds()
        {
            try
            {
                GameRun.Server.VideoGap = 60;
                GameRun.Server.FullScreenChance = 100;
                var run = DoubledSignIn();
                Assert.Contains(run.Log, l => l.Contains("AdManager.LoadBXMFloatview("));
                Assert.Contains(run.Log, l => l.Contains("AdManager.loadBannerAd("));
                Assert.Contains(run.Log, l => l.Contains("AdManager.ShowRewardVideo()"));
                Assert.Matches("Tips/_txtTip \"不能频繁观看哦，请[0-9]+秒后再试\"", SecondDouble(run));
                run.Do("tap RewardGetUI2s/_btnClose");
                run.Do("tap TaskUIs/_btnClose");
                Assert.Contains(run.Log, l => l.Contains("AdManager.ShowFullScreeVideo_CSJ()"));

                GameRun.Server.VideoGap = 0;
                GameRun.Server.VideosPerDay = 1;
                var screen = SecondDouble(DoubledSignIn());
                Assert.Contains("Tips/_txtTip \"视频次数不足，每日12点、24点重置次数\"", screen);
                Assert.Contains("_txtVideoTimes \"剩余视频次数：0", screen);
            }
            finally
            {
                GameRun.Server.VideoGap = 0;
                GameRun.Server.VideosPerDay = 30;
                GameRun.Server.FullScreenChance = 30;
            }
        }

        /// <summary>
        /// Logs in, claims the sign-in popup with its doubled reward (one video), and returns the
        /// session still on the task screen.
        /// </summary>
        static GameRun DoubledSignIn()
        {
            var run = Player();
            run.Do("tap _taskBtn");
            run.RunUntil("RewardGetUI2s/");
            run.Do("tap RewardGetUI2s/_btnGain");
            Assert.Contains("已获得翻倍奖励", run.RunUntil("已获得翻倍奖励"));
            return run;
        }

        /// <summary>
        /// Taps the operate button on the first task, waits for its reward popup and asks for the
        /// double, returning the screen that follows.
        /// </summary>
        static string SecondDouble(GameRun run)
        {
            run.Do("tap _traTaskPnl/_prefTaskItem/_btnOperate");
            run.RunUntil("RewardGetUI2s/");
            run.Do("tap RewardGetUI2s/_btnGain");
            return run.Show();
        }
    }
}
