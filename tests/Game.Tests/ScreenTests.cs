/*
 * Drives the screens opened from the main screen through GameRun sessions and checks their
 * rendered text, tips and request log: sign-in, tasks and achievements, the lottery wheel, the
 * shop and mining. Tests that change GameRun.Server values restore them in finally, because that
 * object is static and shared by every test. Mining also waits on the real clock, since digs end
 * by wall time and not by loop steps.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>Screens reached from the main screen: sign-in, tasks, lottery wheel, shop and mining.</summary>
    public class ScreenTests
    {
        /// <summary>
        /// Doubling from the popup turns 10 diamonds into 20 and removes both the day-cell double
        /// button and the sign item. Closing the popup instead leaves the day marked signed, and
        /// its own double button pays the same 20.
        /// </summary>
        [Fact]
        public void SignInPaysTheDayAndItsDoubleFromThePopupOrFromTheDayCell()
        {
            var run = GameRun.LoggedIn();
            run.Do("tap _taskBtn");
            Assert.Contains("RewardGetUI2s/_txtDiamond \"钻石 +10 (可提现)\"", run.RunUntil("RewardGetUI2s/"));
            run.Do("tap RewardGetUI2s/_btnGain");
            var screen = run.RunUntil("已获得翻倍奖励");
            Assert.Contains("_txtUserDiamond \"20\"", screen);
            Assert.DoesNotContain("_traSignPanel/_prefSignItem/_btnDouble", screen);
            Assert.DoesNotContain("TaskUIs/_prefSignItem", screen);

            run = GameRun.LoggedIn();
            run.Do("tap _taskBtn");
            run.RunUntil("RewardGetUI2s/");
            run.Do("tap RewardGetUI2s/_btnClose");
            Assert.Contains("_traSignPanel/_prefSignItem/_txtDays \"已签\"", run.Show());
            run.Do("tap _traSignPanel/_prefSignItem/_btnDouble");
            Assert.Contains("_txtUserDiamond \"20\"", run.RunUntil("恭喜获得10钻石翻倍奖励"));

            run.Do("tap TaskUIs/_btnClose");
            // Reopening the task screen after signing must not show the popup again or pay twice.
            run.Do("tap _taskBtn");
            run.Run(2);
            screen = run.Show();
            Assert.DoesNotContain("RewardGetUI2s/", screen);
            Assert.Contains("_txtUserDiamond \"20\"", screen);
        }

        [Fact]
        public void TasksAreReceivedAndDoubledAndTheTipDotFollowsThem()
        {
            var run = GameRun.LoggedIn();
            Assert.Contains("MainUIs/_taskTips", run.Show());
            run.Do("tap _taskBtn");
            run.RunUntil("RewardGetUI2s/");
            run.Do("tap RewardGetUI2s/_btnClose");
            // This task's button brings no reward popup, unlike the first task's.
            run.Do("tap _traTaskPnl/_prefTaskItem#1/_btnOperate");
            Assert.DoesNotContain("RewardGetUI2s/", run.Show());

            run.Do("tap _traTaskPnl/_prefTaskItem/_btnOperate");
            Assert.Contains("RewardGetUI2s/_txtDiamond \"钻石 +10 (可提现)\"", run.RunUntil("RewardGetUI2s/"));
            run.Do("tap RewardGetUI2s/_btnGain");
            // The first task's 10 diamonds doubled add 20 to the 10 from sign-in, giving 30.
            var screen = run.RunUntil("已获得翻倍奖励");
            Assert.Contains("_traTaskPnl/_prefTaskItem/_txtGetted", screen);
            Assert.Contains("_txtUserDiamond \"30\"", screen);
            // One extra step gives the main screen time to hide the tip dot once nothing is left
            // to claim.
            run.Run(1);
            Assert.DoesNotContain("MainUIs/_taskTips", run.Show());

            run.Do("tap _tabArchieve");
            screen = run.Show();
            Assert.Contains("_traAchievePnl/_prefTaskItem/_txtTaskString \"解锁5级鱼\"", screen);
            Assert.DoesNotContain("_traTaskPnl/", screen);
            run.Do("tap _tabTask");
            // This task's button switches to the lottery with 5 spins and closes the task screen.
            run.Do("tap _traTaskPnl/_prefTaskItem#5/_btnOperate");
            screen = run.Show();
            Assert.Contains("LotteryUIs/_txtTimes \"5\"", screen);
            Assert.DoesNotContain("TaskUIs/", screen);
            run.Do("tap LotteryUIs/_btnClose_Base");
            run.Do("tap _taskBtn");
            // Counts children of the task screen's parent to make sure reopening tasks does not
            // stack a second TaskUIs.
            var canvas = run.Find("TaskUIs").transform.parent;
            Assert.Single(Enumerable.Range(0, (int)canvas.childCount), i => (string)canvas.GetChild(i).name == "TaskUIs");
        }

        /// <summary>
        /// The T-shirt chance is saved and restored, so this test leaves the shared server as it
        /// found it.
        /// </summary>
        [Fact]
        public void TheWheelSpinsOnceAtATimeForEachPrizeUntilTheInvitePanel()
        {
            var server = GameRun.Server;
            double chance = server.TShirtChance;
            try
            {
                server.TShirtChance = 0;
                var run = GameRun.LoggedIn();
                run.Do("tap _lottoryBtn");
                // Two quick taps on start must send one spin request and use one spin, leaving 4.
                run.Do("tap LotteryUIs/_objStartLot");
                run.Do("tap LotteryUIs/_objStartLot");
                run.Do("tap LotteryUIs/_btnClose_Base");
                Assert.Contains("LotteryUIs/_txtTimes \"4\"", run.Show());
                Assert.Single(run.Log, l => l.Contains("turntable/turntableCoin"));
                // The first pass taps nothing, because the spin started above is still waiting for
                // its prize. The guard of 12 stops the loop if the count never reaches 0.
                for (int spins = 1; !run.Show().Contains("_txtTimes \"0\""); spins++)
                {
                    Assert.True(spins < 12);
                    if (spins > 1)
                    {
                        run.Do("tap LotteryUIs/_objStartLot");
                    }
                    run.RunUntil("RewardGetUI2s/_btnClose ");
                    run.Do("tap RewardGetUI2s/_btnClose");
                }
                Assert.DoesNotContain("_invitePnl/", run.Show());
                // With no spins left, start opens the invite panel instead of spinning.
                run.Do("tap LotteryUIs/_objStartLot");
                Assert.Contains("LotteryUIs/_invitePnl/_btnInvite [tap]", run.Show());

                // A chance of 1 makes the first spin win the T-shirt. Its gain button opens the
                // address page, which the close scheme dismisses.
                server.TShirtChance = 1;
                run = GameRun.LoggedIn();
                run.Do("tap _lottoryBtn");
                run.Do("tap LotteryUIs/_objStartLot");
                Assert.Contains("TShirtGetUI/_txtMark \"填写收货地址", run.RunUntil("TShirtGetUI/"));
                run.Do("tap TShirtGetUI/_btnGain");
                Assert.Contains("LotteryAddressUIs/", run.Show());
                Assert.Contains(run.Log, l => l.EndsWith("/page/address"));
                run.Do("web closeschema://close");
                Assert.DoesNotContain("LotteryAddressUIs/", run.Show());
            }
            finally
            {
                server.TShirtChance = chance;
            }
        }

        [Fact]
        public void TheShopSellsUnlockedLevelsAtTheRisingPriceAndGivesFreeCoinsWhenShort()
        {
            var run = GameRun.LoggedIn();
            run.Do("tap _shopBtn");
            var screen = run.Show();
            // The first level costs 100, and the second item is locked until level 6. Tapping it
            // leaves the 500 coins untouched.
            Assert.Contains("_traItemPanel/_prefItem/_txtPrice \"100\"", screen);
            Assert.Contains("_traItemPanel/_prefItem#1/_txtUnlock \"Lv6.解锁\"", screen);
            run.Do("tap _traItemPanel/_prefItem#1/_btnBuy");
            Assert.Contains("ShopUIs/_txtCoins \"500\"", run.Show());

            // Each purchase is awaited by its next price: 500 − 100 − 107 − 114 = 179, and three
            // fish fill slots 0 to 2.
            foreach (var price in new[] { "107", "114", "122" })
            {
                run.Do("tap _traItemPanel/_prefItem/_btnBuy");
                run.RunUntil("_prefItem/_txtPrice \"" + price + "\"");
            }
            screen = run.Show();
            Assert.Contains("ShopUIs/_txtCoins \"179\"", screen);
            Assert.Contains("MainUIs/_itemPanel/2/_imgFishNormal <yu1_a>", screen);
            // A purchase at 122 leaves 57, so the next tap at 131 shows the shortfall popup. Its
            // free coins add 100, giving 157.
            run.Do("tap _traItemPanel/_prefItem/_btnBuy");
            run.RunUntil("_txtPrice \"131\"");
            run.Do("tap _traItemPanel/_prefItem/_btnBuy");
            Assert.Contains("RewardGetUI2s/_txtTitle \"金币不足\"", run.Show());
            run.Do("tap RewardGetUI2s/_btnFree");
            Assert.Contains("ShopUIs/_txtCoins \"157\"", run.RunUntil("已获得免费金币"));

            run.Do("tap ShopUIs/_btnBitFish");
            Assert.Contains("ShopUIs/_pnlPop/_txtContent \"比特鲸", run.Show());
            run.Do("tap _pnlPop/_btnClose");
            run.Do("tap ShopUIs/_btnBuFish");
            Assert.Contains("ShopUIs/_pnlPop/_txtContent \"趣味捕鱼", run.Show());
        }

        [Fact]
        public void OneMineDigsAtATimeAndPaysItsRewardTwiceWhenDoubled()
        {
            var server = GameRun.Server;
            try
            {
                // A dig length of 2 keeps the real-time wait in Dig short. The first mine's timer
                // shows 1 or 2 seconds depending on when the screen is read.
                server.DigSeconds = 2;
                var run = GameRun.LoggedIn();
                run.Do("tap _bonusFishBtn");
                run.Do("tap FHFishUIs/_btnMine");
                Assert.Contains("_traMinePanl/_prefMineItem/_txtMineReward \"5.00K\"", run.Show());
                run.Do("tap _traMinePanl/_prefMineItem/_btnMine");
                Assert.Matches("MineUIs/_timerMine \"00:00:0[12]\"", run.Show());
                // While one mine digs, another is refused with a tip.
                run.Do("tap _traMinePanl/_prefMineItem#1/_btnMine");
                Assert.Contains("Tips/_txtTip \"已经在采矿了\"", run.Show());
                // The dig ends with the panel open: the tiny mine goes and stays away.
                run.Run(12);
                Assert.DoesNotContain("_imgTinyMine", run.Show());

                // The first mine pays 5.00K. Doubled, that is 10,000, which with the 500 starting
                // coins gives 10.50K.
                Dig(run, "");
                Assert.Contains("RewardGetUI2s/_txtRDCount \"5.00K\"", run.RunUntil("RewardGetUI2s/"));
                run.Do("tap RewardGetUI2s/_btnGain");
                Assert.Contains("_txtUserCoins \"10.50K\"", run.RunUntil("已获得翻倍奖励"));

                // The third mine is started and collected the same way, but its reward is closed
                // instead of doubled. A finished mine then answers with the all-done tip.
                run.Do("tap _traMinePanl/_prefMineItem#2/_btnMine");
                Dig(run, "#2");
                run.RunUntil("RewardGetUI2s/");
                run.Do("tap RewardGetUI2s/_btnClose");
                Assert.Contains("_txtUserDiamond \"200\"", run.Show());
                run.Do("tap _traMinePanl/_prefMineItem#2/_btnAllFinished");
                Assert.Contains("Tips/_txtTip \"已采完\"", run.Show());
            }
            finally
            {
                // null puts the server's dig length back to its own default.
                server.DigSeconds = null;
            }
        }

        // The mine's dig ends on the real clock (the loop runs faster): wait it out, reopen the panel, collect.
        static void Dig(GameRun run, string item)
        {
            // Two seconds matches the DigSeconds of 2 set by the caller.
            System.Threading.Thread.Sleep(2000);
            run.Do("tap MineUIs/_btnClose");
            run.Do("tap FHFishUIs/_btnMine");
            // An empty item string selects the first mine's row, and "#2" selects the third.
            run.Do("tap _traMinePanl/_prefMineItem" + item + "/_btnGet");
        }
    }
}
