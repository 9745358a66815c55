using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class CashInviteTests
    {
        /// <summary>
        /// One static HttpClient serves every Apprentice call, and each call blocks on its result.
        /// </summary>
        static readonly HttpClient _http = new HttpClient();

        static string Uid(GameRun run)
        {
            lock (run.Log)
            {
                // Joins the log and takes the digits of the first "uid=…&" found. For example,
                // "?uid=10086&sign=x" gives "10086". The result is empty when no request carried
                // one.
                return Regex.Match(string.Join("\n", run.Log), @"uid=(\d+)&").Groups[1].Value;
            }
        }

        // A friend opens the player's invite link and, as the new apprentice, signs in once (10 diamonds, 1 to the teacher).
        static string Apprentice(string teacher)
        {
            string page = _http.GetStringAsync($"{GameRun.Server.BaseUrl}/invite?uid={teacher}").Result;
            // The new account's id is the run of digits after the page's new-account label.
            // Signing in as that account pays the teacher.
            string uid = Regex.Match(page, @"新账号 (\d+)").Groups[1].Value;
            _http.PostAsync(GameRun.Server.BaseUrl + "/api/coin/sign", new FormUrlEncodedContent(new Dictionary<string, string> { ["uid"] = uid })).Wait();
            return uid;
        }

        [Fact]
        public void BonusFishScreenShowsFiguresProgressRulesAndRecords()
        {
            var run = GameRun.LoggedIn();
            run.Do("tap _bonusFishBtn");
            var screen = run.Show();
            Assert.Contains("FHFishUIs/_txtMyFish \"0 只\"", screen);
            // A fresh account already shows 1.01% progress, and the progress panel repeats that
            // figure.
            Assert.Contains("FHFishUIs/_txtProgress \"已完成1.01%", screen);
            run.Do("tap _btnProgress");
            Assert.Contains("_pnlProgress/_txtProgress2 \"已完成1.01%", run.Show());
            run.Do("tap _btnMore");
            Assert.Contains("_pnlIntro/_txtRule \"合成高等级的鱼", run.Show());
            var player = run.ServerPlayer();
            // One bonus on the server's player record makes the record list non-empty.
            player.GetType().GetField("BonusCount").SetValue(player, 1);
            run.Do("tap _btnRecord");
            // Dragging the page onto the close button loads the list again, so two
            // /api/bonus/lists requests appear in the log. The record item shows, and the empty
            // marker does not.
            run.Do("drag FHRecordUIs/_pageRect1 FHRecordUIs/_btnClose_Base");
            screen = run.Show();
            Assert.Contains("FHRecordUIs/_btnClose_Base", screen);
            Assert.Contains("FHRecordUIs/_trContent/_prefItem/_txtCount", screen);
            Assert.DoesNotContain("FHRecordUIs/_objNull", screen);
            lock (run.Log)
            {
                Assert.Equal(2, run.Log.FindAll(l => l.EndsWith("/api/bonus/lists")).Count);
            }
        }

        [Fact]
        public void CashOutAsksForThePhoneThenBindsAlipayAndWeChatAndSendsTheChosenTier()
        {
            var run = GameRun.LoggedIn();
            run.Do("tap _cashBtn");
            var screen = run.Show();
            Assert.Contains("CashUIs/_traContent/_prefItem/_txtPrice \"￥0.3\"", screen);
            Assert.Contains("CashUIs/_traContent/_prefItem#5/_txtDesc \"需要连续登录10天\"", screen);
            // The condition line is for the first tier, which needs three days of sign-in against
            // the account's one.
            Assert.Contains("CashUIs/_txtCond \"提现此档位需要连续签到3天（当前1天）\"", screen);
            run.Do("tap _btnAlipay");
            Assert.Contains("_tipPanel/_txtTips \"亲，您还未绑定手机，先绑定手机后才能提现哦。\"", run.Show());
            run.Do("tap _tipPanel/_btnBind");
            var lines = new List<string>();
            // The SMS code is captured the same way AskCode in AccountTests does it. [^4..] keeps
            // the last four characters of the logged line.
            GameRun.Server.Log = line => { lock (lines) { lines.Add(line); } };
            try
            {
                run.Do("type _traPanel/_ifPhone 13800000310");
                run.Do("tap _traPanel/_btnCode");
            }
            finally
            {
                GameRun.Server.Log = _ => { };
            }
            run.Do("type _traPanel/_ifCode " + lines.Find(l => l.StartsWith("SMS code for"))[^4..]);
            run.Do("tap _traPanel/_btnBind");
            // With the phone bound, the first tier is chosen, and Alipay opens its form with that
            // tier's amount.
            run.Do("tap _traContent/_prefItem");
            run.Do("tap _btnAlipay");
            Assert.Contains("_panelAlipay/_txtCash \"提现金额：0.3元\"", run.Show());
            run.Do("type _panelAlipay/_ifAccount pay@example.com");
            run.Do("type _panelAlipay/_ifName 李四");
            run.Do("tap _panelAlipay/_btnSubmit");
            // Submitting with a fresh account's balance gets a balance tip.
            Assert.Contains("\"余额不足\"", run.Show());
            run.Do("tap _btnWechat");
            Assert.Contains("\"微信绑定成功，点击提现\"", run.Show());
            run.Do("tap _traContent/_prefItem#5");
            run.Do("tap _btnWechat");
            // WeChat binds on the first tap. The sixth tier is then refused over its ten-day login
            // rule.
            Assert.Contains("\"连续登录10天后才能提现该档位\"", run.Show());
            run.Do("tap _btnRecord");
            Assert.DoesNotContain("_prefRecordItem", run.Show());
        }

        [Fact]
        public void InvitationsListApprenticesInPagesWithTheirEarningsRulesAndWebPage()
        {
            var run = GameRun.LoggedIn();
            // Eleven direct apprentices plus one apprentice of the first one give 12, so the count
            // covers both levels.
            string uid = Uid(run), first = Apprentice(uid);
            for (int i = 0; i < 10; i++)
            {
                Apprentice(uid);
            }
            string grand = Apprentice(first);
            run.Do("tap _inviteBtn");
            var screen = run.Show();
            Assert.Contains("InviteUIs/_txtAppCount \"徒弟数量 12 人\"", screen);
            Assert.Contains("InviteUIs/_txtStage \"第一阶段x1.1倍加速\"", screen);
            run.Do("tap _btnMore");
            // The first page stops short of item #10, which only appears after the drag loads the
            // next page.
            Assert.DoesNotContain("_prefItem#10", run.Show());
            run.Do("drag _pnlAppList/_pageRect1 _pnlAppList/_btnClose");
            screen = run.Show();
            Assert.Contains("_pnlAppList/_traContent1/_prefItem#10/_txtStage \"当前收益阶段   1阶段\"", screen);
            Assert.Contains($"/_txtNick \"游客{first}\"", screen);
            run.Do("tap _btnApp2");
            screen = run.Show();
            // The second tab lists only the second-level apprentice, as its sole item.
            Assert.Contains($"_pnlAppList/_traContent1/_prefItem/_txtNick \"游客{grand}\"", screen);
            Assert.DoesNotContain("_prefItem#1", screen);
            run.Do("tap _pnlAppList/_btnClose");
            run.Do("tap _btnCashRecord");
            Assert.Contains("_pnlRecord/_traContent1/_prefItem/_txtCash \"￥0.0011\"", run.Show());
            run.Do("tap _pnlRecord/_traContent1/_prefItem/_btnDetail");
            screen = run.Show();
            Assert.Contains($"DetailPanel/_traContent1/_prefItem/_txtNick \"游客{first} <size=20><color=#656265>(Lv.1 徒弟)", screen);
            Assert.Matches("DetailPanel/_traContent1/_prefItem/_txtCash \"￥[0-9.]+\"", screen);
            run.Do("tap _btnWH2");
            Assert.Contains("_popRules/_txtContent \"第一阶段：满1元后自动转入钱包\"", run.Show());
            run.Do("tap _btnRule");
            // The rule button opens a web view on the revenue page. Sending the close URL through
            // the web command shuts it without leaving the tip screen.
            Assert.Contains("web view: https://service.example/api/user/revenue", run.Log);
            run.Do("web closeschema://close");
            Assert.DoesNotContain("InviteTipUIs/", run.Show());
            run.Do("tap _btnRule");
            Assert.Contains("InviteTipUIs/_btnClose_Base", run.Show());
        }

        [Fact]
        public void UpgradeOpensTheChannelHelpBelowStageElevenAndFromThereAsksToBecomeAChannel()
        {
            var run = GameRun.LoggedIn();
            var player = run.ServerPlayer();
            // Stage 0 on the server's player keeps the upgrade button on its help popup.
            player.GetType().GetField("Stage").SetValue(player, 0);
            run.Do("tap _inviteBtn");
            Assert.Contains("InviteUIs/_txtStage \"第一阶段x1.1倍加速\"", run.Show());
            run.Do("tap _btnUpgrade");
            Assert.Contains("_popRules/_txtTitle \"渠道收益\"", run.Show());
            run.Do("tap _popRules/_btnClose");
            run.Do("tap InviteUIs/_btnClose_Base");
            // At stage 11 the same button sends an application. On reopening, the screen shows
            // cumulative channel revenue and no upgrade button.
            player.GetType().GetField("Stage").SetValue(player, 11);
            run.Do("tap _inviteBtn");
            run.Do("tap _btnUpgrade");
            Assert.Contains("Tips/_txtTip \"已发出申请，请等待审批\"", run.Show());
            run.Do("tap InviteUIs/_btnClose_Base");
            run.Do("tap _inviteBtn");
            var screen = run.Show();
            Assert.Contains("InviteUIs/_txtQdHighst_title \"累计渠道收益\"", screen);
            Assert.DoesNotContain("_btnUpgrade", screen);
        }
    }
}
