/*
 * Plays logged-in runs through the fish pool's events and reads the results off the screen text.
 * Most tests run inside GameRun.Chances, which fixes the server's odds of a bonus fish, a mystery
 * upgrade and a gift box on each merge, so a merge's outcome is known in advance. AtLevel3 is a
 * shared setup that merges bought fish up to level 3. Diamonds builds the diamond label that tests
 * look for. Some tests restart on the same profile to check what the game keeps across a start.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>What happens around the fish pool: chests, drifting events, gift boxes, bonus fish, the mystery upgrade, the tutorial.</summary>
    public class PoolEventTests
    {
        // Level 3 reached (drifting events unlocked), popups closed: 150 diamonds (unlocks 20 + 30, certificate 100).
        static GameRun AtLevel3()
        {
            // Fish are bought into slots 0 to 3. The merged fish stays in the slot it was dragged
            // from, so 1 onto 0 and 3 onto 2 leave level-2 fish in slots 1 and 3. Then 3 onto 1
            // makes level 3.
            var run = GameRun.LoggedIn().SkipTutorialAndBuy(4);
            run.Drag(1, "_itemPanel/0", "RewardGetUI2s/_btnClose");
            run.Do("tap RewardGetUI2s/_btnClose");
            run.Drag(3, "_itemPanel/2", "_itemPanel/3/_imgFishNormal <yu2_a>");
            run.Drag(3, "_itemPanel/1", "RewardGetUI2s/_btnClose");
            run.Do("tap RewardGetUI2s/_btnClose");
            run.RunUntil("CertUIs/_btnClose_Base");
            run.Do("tap CertUIs/_btnClose_Base");
            return run;
        }

        static string Diamonds(int n) => $"_txtUserDiamond \"{n}\"";

        [Fact]
        public void AChestFliesByOpensToItsRewardAndDoublesByVideo()
        {
            var run = GameRun.LoggedIn();
            // A chest may take up to 70 s to fly by.
            run.RunUntil("_chestPanel/_prefChest", 70);
            run.Do("tap _chestPanel/_prefChest");
            var screen = run.RunUntil("ChestRewardUI/_btnDouble");
            Assert.DoesNotContain("_chestPanel/_prefChest", screen);
            // A diamond chest adds its diamonds; a crystal or coin chest shows its amount and adds none.
            var diamonds = Regex.Match(screen, "ChestRewardUI/_txtDiamondReward \"钻石 \\+(\\d+) \\(可提现\\)\"");
            // A chest that is not a diamond chest gives n = 0. The label must then still read 0,
            // and doubling keeps it at 0.
            int n = diamonds.Success ? int.Parse(diamonds.Groups[1].Value) : 0;
            Assert.True(n > 0 || Regex.IsMatch(screen, "ChestRewardUI/_txtRewardCount \"[0-9.]+\""), screen);
            Assert.Contains(Diamonds(n), screen);

            run.Do("tap ChestRewardUI/_btnDouble");
            screen = run.RunUntil("已获得翻倍奖励");
            Assert.Contains("Tips/_txtTip \"已获得翻倍奖励\"", screen);
            // The doubling video pays the same diamonds again, for 2 × n in total, and closes the
            // reward screen.
            Assert.Contains(Diamonds(2 * n), screen);
            Assert.DoesNotContain("ChestRewardUI/", screen);
        }

        [Fact]
        public void AChestLeftUnopenedIsThereOnTheNextStartAfterAnAbsence()
        {
            var first = GameRun.LoggedIn();
            first.RunUntil("_chestPanel/_prefChest", 70);
            // The last visit the game noted was 90 s ago: a chest interval (60 s) has passed since.
            long seen = (long)(DateTime.Now - new DateTime(1970, 1, 1, 8, 0, 0)).TotalSeconds - 90;
            // LastOnline is appended to the profile's PlayerPrefs file as a tab-separated line of
            // key, s and value. A new start on that profile reads it as the previous visit.
            File.AppendAllLines(Path.Combine(first.Profile, "PlayerPrefs.txt"), new[] { "LastOnline\ts\t" + seen });
            var screen = new GameRun(first.Profile).RunUntil("MainUIs/");
            Assert.Contains("MainUIs/_chestPanel/_prefChest [tap]", screen);
        }

        [Fact]
        public void DriftingEventsClearFreeByVideoOrForDiamondsAndSpeedTheFishUp() => GameRun.Chances(0, 0, 0, () =>
        {
            var run = AtLevel3();
            // The speed timer must be absent before any event is cleared.
            Assert.DoesNotContain("_speedBtnDo/_txtTime", run.Show());
            run.RunUntil("EventMgr/_traEventPanl/_prefItem [tap]", 70);
            run.Do("tap EventMgr/_traEventPanl/_prefItem");
            run.Do("tap EventUIs/_btnFree");
            var screen = run.RunUntil("_speedBtnDo/_txtTime");
            // Clearing by video starts a speed-up of at least 10 s, shown as two or more digits,
            // and the diamond balance stays at 150.
            Assert.Matches("MainUIs/_speedBtnDo/_txtTime \"[1-9][0-9]+s\"", screen);
            Assert.Contains(Diamonds(150), screen);
            Assert.DoesNotContain("EventUIs/", screen);

            run.RunUntil("EventMgr/_traEventPanl/_prefItem [tap]", 70);
            run.Do("tap EventMgr/_traEventPanl/_prefItem");
            screen = run.Show();
            // The price is read off the screen, so the check holds whatever the server asks. For
            // example, a price of 30 leaves 120.
            int price = int.Parse(Regex.Match(screen, "EventUIs/_txtPrice \"(\\d+)\"").Groups[1].Value);
            run.Do("tap EventUIs/_btnClear");
            screen = run.Show();
            Assert.Contains(Diamonds(150 - price), screen);
            Assert.DoesNotContain("EventUIs/", screen);
            Assert.DoesNotContain("EventMgr/_traEventPanl/_prefItem", screen);
        });
            /// <summary>
            /// A gift-box chance of 1 makes the first merge drop a box on the pool.
            /// </summary>
            [Fact]
        public void AGiftBoxOnThePoolOpensForAFishOrForDiamondsByVideo() => GameRun.Chances(0, 0, 1, () =>
        {
            var run = GameRun.LoggedIn().SkipTutorialAndBuy(4);
            run.Drag(1, "_itemPanel/0", "_itemPanel/_prefGiftBox [tap]");
            run.Do("tap RewardGetUI2s/_btnClose");
            run.Do("tap _itemPanel/_prefGiftBox");
            var screen = run.Show();
            // A diamond box is still on the pool after the first tap. A fish box has already
            // opened into a fish.
            if (screen.Contains("_itemPanel/_prefGiftBox"))
            {
                // A diamond box opens on the first tap and pays after a video.
                run.Do("tap _itemPanel/_prefGiftBox");
                Assert.Contains("ChestRewardUI/_txtDiamondReward \"钻石 +188 (可提现)\"", run.Show());
                run.Do("tap ChestRewardUI/_btnVideo");
                // The expected 208 is the 20 diamonds paid for reaching level 2 plus the box's
                // 188.
                screen = run.RunUntil(Diamonds(20 + 188));
                Assert.Contains(Diamonds(20 + 188), screen);
                Assert.DoesNotContain("_itemPanel/_prefGiftBox", screen);
            }
            else
            {
                // A fish box leaves a level-1 fish in the freed slot, which merges like any other.
                Assert.Contains("MainUIs/_itemPanel/0/_imgFishNormal <yu2_a>", run.Drag(0, "_itemPanel/2", "_itemPanel/0/_imgFishNormal <yu2_a>"));
            }
            // Both kinds of box send the addGift request, which is logged with the game's API
            // address.
            Assert.Contains("发起Post请求，URL：https://game-api.example/api/fish/addGift", run.Log);
        });

        [Fact]
        public void AFishBoxTheServerRefusesStaysAndOpensOnALaterTap() => GameRun.Chances(0, 0, 1, () =>
        {
            var run = GameRun.LoggedIn().SkipTutorialAndBuy(4);
            run.Drag(1, "_itemPanel/0", "_itemPanel/_prefGiftBox [tap]");
            var player = run.ServerPlayer();
            // Gifts is the server player's list of boxes. The first box becomes a single level-1
            // fish box.
            var gifts = (IList)player.GetType().GetField("Gifts").GetValue(player);
            // The box made a level-1 fish box, seen on the next start.
            var gift = gifts[0];
            gift.GetType().GetField("Type").SetValue(gift, 1);
            gift.GetType().GetField("Num").SetValue(gift, 1);
            var again = new GameRun(run.Profile);
            // The box is kept across a start: a new run on the profile shows it on the pool.
            again.RunUntil("_itemPanel/_prefGiftBox [tap]");
            // Refused once (the server has lost the box), it stays and opens on a later tap.
            gifts.Clear();
            again.Do("tap _itemPanel/_prefGiftBox");
            Assert.Contains("MainUIs/_itemPanel/_prefGiftBox [tap]", again.RunUntil("礼盒不存在", 10));
            // Putting the same gift object back lets the next tap open it into a level-1 fish in
            // slot 3.
            gifts.Add(gift);
            again.Do("tap _itemPanel/_prefGiftBox");
            var screen = again.RunUntil("_itemPanel/3/_imgFishNormal <yu1_a>", 10);
            Assert.Contains("MainUIs/_itemPanel/3/_imgFishNormal <yu1_a>", screen);
            Assert.DoesNotContain("_prefGiftBox", screen);
        });

        [Fact]
        public void TheWhalesRedFishCountsDownThenPaysItsDiamonds() => GameRun.Chances(0, 0, 0, () =>
        {
            var run = GameRun.LoggedIn();
            run.RunUntil("WhaleUpUI/_btnAdventrue");
            run.Do("tap WhaleUpUI/_btnAdventrue");
            // The whale's adventure puts a red fish in slot 0 with a countdown of 1 to 4 s. The
            // test then waits up to 15 s for its reward.
            Assert.Matches("MainUIs/_itemPanel/0/_txtDigitTime \"00:00:0[1-4]\"", run.Show());
            var screen = run.RunUntil("RewardGetUI2s/_txtTitle", 15);
            Assert.Contains("RewardGetUI2s/_txtTitle \"获得限时分红鲸收益\"", screen);
            int n = int.Parse(Regex.Match(screen, "RewardGetUI2s/_txtDiamondCount \"\\+ (\\d+)\"").Groups[1].Value);
            // The diamond payout must lie between 100 and 1000, and the balance must show that
            // same amount.
            Assert.InRange(n, 100, 1000);
            Assert.Contains(Diamonds(n), screen);
        });

        [Fact]
        public void AMysteryUpgradeAfterAMergeRaisesTheFishOneLevelByVideo() => GameRun.Chances(0, 1, 0, () =>
        {
            var run = GameRun.LoggedIn().SkipTutorialAndBuy(4);
            run.Drag(1, "_itemPanel/0", "RewardGetUI2s/_btnClose");
            run.Do("tap RewardGetUI2s/_btnClose");
            // A meeting chance of 1 offers the mystery upgrade on the second merge, for the
            // level-2 fish in slot 3.
            var screen = run.Drag(3, "_itemPanel/2", "MisteryUIs/_btnWatch");
            Assert.Contains("MisteryUIs/_txtNowFish \"Lv. 2\"", screen);
            Assert.Contains("MisteryUIs/_txtUpFish \"Lv. 3\"", screen);
            Assert.Contains("MainUIs/_itemPanel/3/_imgFishNormal <yu2_a>", screen);
            run.Do("tap MisteryUIs/_btnWatch");
            screen = run.Show();
            Assert.Contains("Tips/_txtTip \"升级成功!\"", screen);
            // The video raises that fish from level 2 to 3 in place and closes the offer.
            Assert.Contains("MainUIs/_itemPanel/3/_imgFishNormal <yu3_a>", screen);
            Assert.DoesNotContain("MisteryUIs/", screen);
        });
            [Fact]
        public void TheTutorialLeadsThroughBuyMergeRaceAndProfile()
        {
            var run = GameRun.LoggedIn();
            // A new account opens on the tutorial's first step, which asks for a buy.
            Assert.Contains("MainUIs/_teaching/_objStepA", run.Show());
            run.Do("tap _imdBuyBtn");
            run.RunUntil("_teaching/_objStepB");
            run.Do("tap _imdBuyBtn");
            run.RunUntil("_itemPanel/1/_imgFishNormal <yu1_a>");
            // Step B lets only the shown fish be dragged.
            run.Do("drag _itemPanel/0 _itemPanel/1");
            // The wrong drag is ignored: step B remains and no level-2 fish appears.
            var screen = run.Show();
            Assert.Contains("MainUIs/_teaching/_objStepB", screen);
            Assert.DoesNotContain("<yu2_a>", screen);
            // Dragging slot 1 onto slot 0 leaves the merged fish in slot 1 and moves on to step C.
            Assert.Contains("MainUIs/_itemPanel/1/_imgFishNormal <yu2_a>", run.Drag(1, "_itemPanel/0", "_teaching/_objStepC"));
            run.Do("tap RewardGetUI2s/_btnClose");
            run.Do("drag _itemPanel/1 _startPanel");
            screen = run.RunUntil("_teaching/_objStepD");
            // Sending the fish to the start panel counts 1 of 10 and moves on to step D.
            Assert.Contains("MainUIs/_txtFishCount \"1/10\"", screen);
            Assert.DoesNotContain("_objStepC", screen);
            run.Do("tap MainUserInfo/_headBtn");
            // Tapping the profile head ends the tutorial, and no tutorial element is left on
            // screen.
            Assert.DoesNotContain("_teaching/", run.Show());
        }

        [Fact]
        public void NewLevelsHintAtTheSpeedUpAndAtMiningUntilTapped() => GameRun.Chances(0, 0, 0, () =>
        {
            var run = AtLevel3();
            var screen = run.Show();
            // At level 3 the speed button shows with its hint and a skip button, and both go away
            // once the speed button is tapped.
            Assert.Contains("MainUIs/_speedBtn [tap]", screen);
            Assert.Contains("MainUIs/_teachB", screen);
            Assert.Contains("MainUIs/_btnSkip [tap]", screen);
            run.Do("tap _speedBtn");
            screen = run.Show();
            Assert.DoesNotContain("_teachB", screen);
            Assert.DoesNotContain("MainUIs/_btnSkip", screen);

            // Level 4 from four more fish (one bought with free coins): the mining button comes with its hint.
            for (int i = 0; i < 3; i++)
            {
                // Three bought fish plus one more paid for by the free coins make the four needed.
                run.Do("tap _imdBuyBtn");
            }
            run.Do("tap _freeGoldBtn");
            run.RunUntil("MainUIs/_imdBuyBtn");
            run.Do("tap _imdBuyBtn");
            // The merges run 1 onto 0, then 4 onto 2, then the two level-2 fish to level 3, then 4
            // onto 3 for level 4 and its reward.
            run.Drag(1, "_itemPanel/0", "_itemPanel/1/_imgFishNormal <yu2_a>");
            run.Drag(4, "_itemPanel/2", "_itemPanel/4/_imgFishNormal <yu2_a>");
            run.Drag(4, "_itemPanel/1", "_itemPanel/4/_imgFishNormal <yu3_a>");
            run.Drag(4, "_itemPanel/3", "RewardGetUI2s/_btnClose");
            run.Do("tap RewardGetUI2s/_btnClose");
            screen = run.Show();
            Assert.Contains("MainUIs/_teachA", screen);
            Assert.Contains("MainUserInfo/_workBtn [tap]", screen);
            // The mining button opens the mine screen and clears its hint.
            run.Do("tap MainUserInfo/_workBtn");
            screen = run.Show();
            Assert.Contains("MineUIs/", screen);
            Assert.DoesNotContain("_teachA", screen);
        });
            [Fact]
        public void AMergeThatBringsABonusFishPaysItAfterItsCountdown() => GameRun.Chances(1, 0, 0, () =>
        {
            var run = GameRun.LoggedIn().SkipTutorialAndBuy(4);
            var screen = run.Drag(1, "_itemPanel/0", "RewardGetUI2s/_txtFishTime");
            // Both the reward screen and the fish's slot show the countdown of 1 to 5 s. The
            // reward screen's label may start with BTC or BNB.
            Assert.Matches("RewardGetUI2s/_txtFishTime \"(BTC|BNB)?限时分红鲸 00:00:0[1-5]\"", screen);
            Assert.Matches("MainUIs/_itemPanel/0/_txtDigitTime \"00:00:0[1-5]\"", screen);
            run.Do("tap RewardGetUI2s/_btnClose");
            screen = run.RunUntil("限时分红鲸收益", 15);
            // A diamond bonus adds its diamonds; a BTC or BNB bonus shows the coin it earned.
            int n = int.Parse(Regex.Match(screen, "RewardGetUI2s/_txtDiamondCount \"\\+ (\\d+)\"").Groups[1].Value);
            Assert.Contains(Diamonds(n), screen);
            // A diamond bonus pays at least 100, while a BTC or BNB bonus shows a coin amount
            // starting at 0.00.
            Assert.True(n >= 100 || screen.Contains("RewardGetUI2s/_txtDigitCoinCount_bouns \"+ 0.00"), screen);
        });
    }
}
