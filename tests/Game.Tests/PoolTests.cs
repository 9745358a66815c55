/*
 * Drives the fish pool end to end through GameRun sessions: taps, drags and waits on the rendered
 * screen text, then checks coins, slots and server-side player fields. Several tests call
 * GameRun.Chances(0, 0, 0, ...) so their outcomes repeat from run to run. Tests that change
 * GameRun.Server flags reset them in finally, because that server object is static and shared by
 * every test. A second GameRun built on the same Profile acts as the same player in a new session,
 * so it sees the server state left by the first.
 */
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The fish pool (MainUIs): buying, merging, selling and racing fish, as a player drives them.</summary>
    public class PoolTests
    {
        /// <summary>
        /// Buying one fish at 100 leaves 400 of 500 coins, and the price moves to 107. Three more
        /// purchases cost 107 + 114 + 122 = 343, leaving 57. The next price is then above 57, so
        /// the buy button is gone and the free-coins button appears in its place.
        /// </summary>
        [Fact]
        public void ImmediateBuyPaysTheRisingPriceUntilCoinsRunShort()
        {
            var run = GameRun.LoggedIn().SkipTutorialAndBuy(1);
            var screen = run.Show();
            Assert.Contains("MainUIs/_itemPanel/0/_imgFishNormal <yu1_a>", screen);
            Assert.Contains("_txtUserCoins \"400\"", screen);
            Assert.Contains("MainUIs/_txtPrice \"107\"", screen);

            run.Do("tap _imdBuyBtn");
            run.Do("tap _imdBuyBtn");
            run.Do("tap _imdBuyBtn");
            // Waiting for the fourth slot to fill makes sure all three taps have been processed
            // before coins are read.
            screen = run.RunUntil("_itemPanel/3/_imgFishNormal <yu1_a>");
            Assert.Contains("MainUIs/_itemPanel/3/_imgFishNormal <yu1_a>", screen);
            Assert.Contains("_txtUserCoins \"57\"", screen);
            Assert.DoesNotContain("MainUIs/_imdBuyBtn", screen);
            Assert.Contains("MainUIs/_freeGoldBtn [tap]", screen);
        }

        /// <summary>
        /// The level-2 and level-3 merges each pay a diamond reward. The second level-2 merge shows
        /// no popup, since that level is already unlocked.
        /// </summary>
        [Fact]
        public void MergingToANewLevelPaysItsRewardTheDoubleAndTheCertificate() => GameRun.Chances(0, 0, 0, () =>
        {
            var run = GameRun.LoggedIn().SkipTutorialAndBuy(4);
            Assert.Contains("RewardGetUI2s/_txtDiamond \"钻石 +20 (可提现)\"", run.Drag(1, "_itemPanel/0", "RewardGetUI2s/_btnClose"));
            run.Do("tap RewardGetUI2s/_btnClose");
            var screen = run.Drag(3, "_itemPanel/2", "_itemPanel/3/_imgFishNormal <yu2_a>");
            Assert.Contains("MainUIs/_itemPanel/1/_imgFishNormal <yu2_a>", screen);
            Assert.DoesNotContain("RewardGetUI2s/", screen);

            screen = run.Drag(3, "_itemPanel/1", "RewardGetUI2s/_btnClose");
            Assert.Contains("MainUIs/_itemPanel/3/_imgFishNormal <yu3_a>", screen);
            Assert.Contains("RewardGetUI2s/_txtDiamond \"钻石 +30 (可提现)\"", screen);
            // Choosing the doubled reward leads on to the certificate popup. Its 500 coins are
            // added to the 57 left after four purchases, giving the 557 checked below.
            run.Do("tap RewardGetUI2s/_btnGain");
            screen = run.RunUntil("CertUIs/");
            Assert.Contains("CertUIs/_txtLevel \"Lv.1  小池塘\"", screen);
            Assert.Contains("CertUIs/_txtCoins \"500\"", screen);
            Assert.Contains("CertUIs/_imgHead <picture>", screen);
            Assert.Contains("_txtUserDiamond \"180\"", screen);
            Assert.Contains("_txtUserCoins \"557\"", screen);
        });

        /// <summary>
        /// A level-1 fish sells for 50 coins: 400 + 50 = 450.
        /// </summary>
        [Fact]
        public void SellingByDragAddsTheFishValueAndEndsTheDrag()
        {
            var run = GameRun.LoggedIn().SkipTutorialAndBuy(1);
            Assert.Contains("SellPanel/_txtSellFishInfo \"Lv1.小丑鱼\"", run.Drag(0, "_sellBtn", "Lv1."));
            run.Do("tap SellPanel/_imgConfirmBtn");
            var screen = run.RunUntil("_txtUserCoins \"450\"", 10);
            Assert.Contains("_txtUserCoins \"450\"", screen);
            Assert.DoesNotContain("MainUIs/_itemPanel/0/", screen);

            // The emptied slot dragged to the lane sends nothing.
            run.Do("drag _itemPanel/0 _startPanel");
            Assert.DoesNotContain(run.Log, line => line.Contains("fish/moving"));
        }

        /// <summary>
        /// With one fish on the lane the income shows 1 per second. After 12 steps the coins have
        /// risen by 10, from 400 to 410.
        /// </summary>
        [Fact]
        public void ARacingFishPaysPerLapUntilCalledBack()
        {
            var run = GameRun.LoggedIn().SkipTutorialAndBuy(1);
            var screen = run.Drag(0, "_startPanel", "_txtFishCount \"1/10\"");
            Assert.Contains("MainUIs/_txtFishCount \"1/10\"", screen);
            Assert.Contains("_txtUserGained \"1 /秒\"", screen);
            run.Run(12);
            Assert.Contains("_txtUserCoins \"410\"", run.Show());

            run.Do("tap _itemPanel/0");
            screen = run.RunUntil("_txtFishCount \"0/10\"", 10);
            Assert.Contains("_txtUserGained \"0 /秒\"", screen);
            // The coin text at the moment of recall is captured, and it must be unchanged 10 steps
            // later, which shows the recalled fish stops earning.
            string coins = Regex.Match(screen, "_txtUserCoins \"[0-9]+\"").Value;
            run.Run(10);
            Assert.Contains(coins, run.Show());
        }

        /// <summary>
        /// Four purchases leave 57 coins. The free video adds 100, giving 157, which brings buying
        /// back.
        /// </summary>
        [Fact]
        public void FreeCoinsByVideoWhenCoinsRunShort()
        {
            var run = GameRun.LoggedIn().SkipTutorialAndBuy(4);
            run.Do("tap _freeGoldBtn");
            var screen = run.RunUntil("已获得免费金币", 10);
            Assert.Contains("_txtUserCoins \"157\"", screen);
            Assert.Contains("MainUIs/_imdBuyBtn [tap]", screen);
            // The next free video waits between timeInterval's min and max (30 and 60 s from the server stand-in).
            var info = run.UserInfo;
            // The interval bounds are private to the user model's type, so they are read by field
            // name through reflection.
            Assert.Equal(new[] { 30, 60 }, new[] { "FreeVdIntervalMin", "FreeVdIntervalMax" }.Select(f => (int)info.GetType().GetField(f).GetValue(info)));
        }

        /// <summary>
        /// After the merge and the swap, one more purchase is confirmed by the price moving from
        /// 122 to 131. The extra Run(1) lets the screen settle before the slots are read.
        /// </summary>
        [Fact]
        public void SwappedFishKeepTheirNewPlaces() => GameRun.Chances(0, 0, 0, () =>
        {
            var run = GameRun.LoggedIn().SkipTutorialAndBuy(3);
            run.Drag(1, "_itemPanel/0", "RewardGetUI2s/_btnClose");
            run.Do("tap RewardGetUI2s/_btnClose");
            run.Do("drag _itemPanel/1 _itemPanel/2");
            run.Do("tap _imdBuyBtn");
            run.RunUntil("_txtPrice \"131\"", 10);
            run.Run(1);
            var screen = run.Show();
            Assert.Contains("MainUIs/_itemPanel/1/_imgFishNormal <yu2_a>", screen);
            Assert.Contains("MainUIs/_itemPanel/2/_imgFishNormal <yu1_a>", screen);

            // The fish bought into the freed place merges with the one swapped away from there.
            Assert.Contains("MainUIs/_itemPanel/0/_imgFishNormal <yu2_a>", run.Drag(0, "_itemPanel/2", "_itemPanel/0/_imgFishNormal <yu2_a>"));
        });

        /// <summary>
        /// The setup builds a level-3 fish the same way as the merge test. Skip closes the
        /// certificate, and the level-3 fish on the lane earns 4 per second. The speed-up doubles
        /// that to 8 while its countdown shows a three-digit number of seconds starting with 1.
        /// </summary>
        [Fact]
        public void SpeedUpByVideoDoublesTheRace() => GameRun.Chances(0, 0, 0, () =>
        {
            var run = GameRun.LoggedIn().SkipTutorialAndBuy(4);
            run.Drag(1, "_itemPanel/0", "RewardGetUI2s/_btnClose");
            run.Do("tap RewardGetUI2s/_btnClose");
            run.Drag(3, "_itemPanel/2", "_itemPanel/3/_imgFishNormal <yu2_a>");
            run.Drag(3, "_itemPanel/1", "RewardGetUI2s/_btnClose");
            run.Do("tap RewardGetUI2s/_btnClose");
            run.Do("tap MainUIs/_btnSkip");
            Assert.Contains("_txtUserGained \"4 /秒\"", run.Drag(3, "_startPanel", "4 /秒"));
            run.Do("tap _speedBtn");
            var screen = run.RunUntil("_speedBtnDo/_txtTime", 10);
            Assert.Matches("MainUIs/_speedBtnDo/_txtTime \"1[0-9]{2}s\"", screen);
            Assert.Contains("_txtUserGained \"8 /秒\"", screen);
        });

        /// <summary>
        /// With IsCheck set, the speed button opens an event panel whose price is one of 20, 40, 60
        /// or 80. After a merge, the server player has no bonus level and no digit id.
        /// </summary>
        [Fact]
        public void InReviewTheSpeedButtonOpensAWeightedRandomEventAndMergesBringNoBonusFish() => GameRun.Chances(1, 0, 0, () =>
        {
            GameRun.Server.IsCheck = 1;
            try
            {
                var run = GameRun.LoggedIn();
                run.Do("tap _speedBtn");
                Assert.Matches("EventUIs/_txtPrice \"(20|40|60|80)\"", run.RunUntil("EventUIs/_txtPrice", 10));
                run.Do("tap EventUIs/_btnClose_Base");
                run.Do("tap _imdBuyBtn");
                run.Do("tap _imdBuyBtn");
                run.Drag(1, "_itemPanel/0", "<yu2_a>");
                var player = run.ServerPlayer();
                Assert.Equal(0, player.GetType().GetField("BonusLevel").GetValue(player));
                Assert.Equal(0, player.GetType().GetField("DigitId").GetValue(player));
            }
            finally
            {
                GameRun.Server.IsCheck = 0;
            }
        });

        /// <summary>
        /// A racing fish earns while the player is away for 100 on the server. A new session on the
        /// same profile offers offline earnings between 100 and 109, and taking the double shows
        /// the doubled tip.
        /// </summary>
        [Fact]
        public void EnteringAfterAnAbsenceOffersTheRaceEarningsAndTheirDouble()
        {
            var run = GameRun.LoggedIn().SkipTutorialAndBuy(1);
            run.Drag(0, "_startPanel", "1 /秒");
            run.AwayOnServer(100);

            var again = new GameRun(run.Profile);
            var screen = again.RunUntil("离线收益");
            Assert.Matches("RewardGetUI2s/_txtRDCount \"10[0-9]\"", screen);
            again.Do("tap RewardGetUI2s/_btnGain");
            Assert.Contains("Tips/_txtTip \"已获得翻倍奖励\"", again.RunUntil("已获得翻倍奖励", 10));
        }

        /// <summary>
        /// Three purchases leave 179 coins. The other session's sale brings them to 229, which
        /// shows the sale reached the server before the first session acts.
        /// </summary>
        [Fact]
        public void ARefusedMergePutsTheDraggedFishBack() => GameRun.Chances(0, 0, 0, () =>
        {
            var run = GameRun.LoggedIn().SkipTutorialAndBuy(3);
            // The same player on a second phone sells the first fish.
            var other = new GameRun(run.Profile);
            other.RunUntil("_itemPanel/0/_imgFishNormal <yu1_a>");
            other.Drag(0, "_sellBtn", "Lv1.");
            other.Do("tap SellPanel/_imgConfirmBtn");
            other.RunUntil("_txtUserCoins \"229\"", 10);

            run.Do("drag _itemPanel/1 _itemPanel/0");
            Assert.Contains("MainUIs/_itemPanel/1/_imgFishNormal <yu1_a>", run.Show());
            Assert.Contains("MainUIs/_itemPanel/2/_imgFishNormal <yu2_a>", run.Drag(2, "_itemPanel/1", "RewardGetUI2s/_btnClose"));
        });

        /// <summary>
        /// Two pool fish and the player's upper limit are set to level 100 directly on the server
        /// player object. A new session loads them, and dragging one onto the other leaves the
        /// level-100 fish in slot 0 instead of merging.
        /// </summary>
        [Fact]
        public void TwoTopLevelFishDoNotMergeAndLaterMergesStillDo() => GameRun.Chances(0, 0, 0, () =>
        {
            var run = GameRun.LoggedIn().SkipTutorialAndBuy(4);
            var player = run.ServerPlayer();
            var pool = (IList)player.GetType().GetField("Pool").GetValue(player);
            for (int i = 0; i < 2; i++)
            {
                pool[i].GetType().GetField("Level").SetValue(pool[i], 100);
            }
            player.GetType().GetField("Upper").SetValue(player, 100);
            var again = new GameRun(run.Profile);
            again.RunUntil("_itemPanel/1/_imgFishNormal <yu100_a>");

            again.Do("drag _itemPanel/0 _itemPanel/1");
            Assert.Contains("MainUIs/_itemPanel/0/_imgFishNormal <yu100_a>", again.Show());
            // Either slot may hold the merged level-2 fish, so a pattern accepts slot 2 or slot 3.
            Assert.Matches("_itemPanel/[23]/_imgFishNormal <yu2_a>", again.Drag(3, "_itemPanel/2", "<yu2_a>"));
        });
    }
}
