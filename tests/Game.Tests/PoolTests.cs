using System;
using Xunit;

namespace Game.Tests
{
    /// <summary>The fish pool (MainUIs): buying, merging, selling and racing fish, as a player drives them.</summary>
    public class PoolTests
    {
        // A fresh player (500 coins) with its tutorial skipped; merges bring no random bonus, meeting or gift.
        static GameRun Player(int buys)
        {
            var run = GameRun.LoggedIn();
            run.Do("tap _teaching/_btnSkip");
            for (int i = 0; i < buys; i++)
            {
                run.Do("tap _imdBuyBtn");
            }
            return run;
        }

        static void Calm(Action play)
        {
            var server = GameRun.Server;
            double bonus = server.BonusChance, meeting = server.MeetingChance, gift = server.GiftChance;
            server.BonusChance = server.MeetingChance = server.GiftChance = 0;
            try
            {
                play();
            }
            finally
            {
                server.BonusChance = bonus;
                server.MeetingChance = meeting;
                server.GiftChance = gift;
            }
        }

        [Fact]
        public void ImmediateBuyPaysTheRisingPriceUntilCoinsRunShort()
        {
            var run = Player(1);
            var screen = run.Show();
            Assert.Contains("MainUIs/_itemPanel/0/_imgFishNormal <yu1_a>", screen);
            Assert.Contains("_txtUserCoins \"400\"", screen);
            Assert.Contains("MainUIs/_txtPrice \"107\"", screen);

            run.Do("tap _imdBuyBtn");
            run.Do("tap _imdBuyBtn");
            run.Do("tap _imdBuyBtn");
            screen = run.Show();
            Assert.Contains("MainUIs/_itemPanel/3/_imgFishNormal <yu1_a>", screen);
            Assert.Contains("_txtUserCoins \"57\"", screen);
            Assert.DoesNotContain("MainUIs/_imdBuyBtn", screen);
            Assert.Contains("MainUIs/_freeGoldBtn [tap]", screen);
        }

        [Fact]
        public void MergingToANewLevelPaysItsRewardTheDoubleAndTheCertificate() => Calm(() =>
        {
            var run = Player(4);
            run.Do("drag _itemPanel/1 _itemPanel/0");
            Assert.Contains("RewardGetUI2s/_txtDiamond \"钻石 +20 (可提现)\"", run.Show());
            run.Do("tap RewardGetUI2s/_btnClose");
            run.Do("drag _itemPanel/3 _itemPanel/2");
            var screen = run.Show();
            Assert.Contains("MainUIs/_itemPanel/1/_imgFishNormal <yu2_a>", screen);
            Assert.Contains("MainUIs/_itemPanel/3/_imgFishNormal <yu2_a>", screen);
            Assert.DoesNotContain("RewardGetUI2s/", screen);

            run.Do("drag _itemPanel/3 _itemPanel/1");
            screen = run.Show();
            Assert.Contains("MainUIs/_itemPanel/3/_imgFishNormal <yu3_a>", screen);
            Assert.Contains("RewardGetUI2s/_txtDiamond \"钻石 +30 (可提现)\"", screen);
            run.Do("tap RewardGetUI2s/_btnGain");
            screen = run.RunUntil("CertUIs/");
            Assert.Contains("CertUIs/_txtLevel \"Lv.1  小池塘\"", screen);
            Assert.Contains("CertUIs/_txtCoins \"500\"", screen);
            Assert.Contains("_txtUserDiamond \"180\"", screen);
            Assert.Contains("_txtUserCoins \"557\"", screen);
        });

        [Fact]
        public void SellingByDragAddsTheFishValueAndEndsTheDrag()
        {
            var run = Player(1);
            run.Do("drag _itemPanel/0 _sellBtn");
            Assert.Contains("SellPanel/_txtSellFishInfo \"Lv1.小丑鱼\"", run.Show());
            run.Do("tap SellPanel/_imgConfirmBtn");
            Assert.Contains("_txtUserCoins \"450\"", run.Show());

            run.Do("drag _itemPanel/0 _startPanel");
            Assert.DoesNotContain(run.Log, line => line.Contains("鱼不存在"));
        }

        [Fact]
        public void ARacingFishPaysPerLapUntilCalledBack()
        {
            var run = Player(1);
            run.Do("drag _itemPanel/0 _startPanel");
            var screen = run.Show();
            Assert.Contains("MainUIs/_txtFishCount \"1/10\"", screen);
            Assert.Contains("_txtUserGained \"1 /秒\"", screen);
            run.Run(12);
            Assert.Contains("_txtUserCoins \"410\"", run.Show());

            run.Do("tap _itemPanel/0");
            run.Run(10);
            screen = run.Show();
            Assert.Contains("MainUIs/_txtFishCount \"0/10\"", screen);
            Assert.Contains("_txtUserGained \"0 /秒\"", screen);
            Assert.Contains("_txtUserCoins \"410\"", screen);
        }
    }
}
