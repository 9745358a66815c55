// Stands in for the game's server: the fish pool, coins, chests, drifting events and bonus fish
// (fish/*, coin/*, Synchro/*).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class StandInServer
    {
        private const int PoolSize = 15, MaxMoving = 10, ChestInterval = 60, ChestsPerDay = 6, EventsPerDay = 10;

        /// <summary>Seconds until a bonus fish is ready to claim.</summary>
        public int BonusSeconds { get; set; } = 300;

        /// <summary>Chance that a merge (below level 100) also yields a bonus fish; a merge to 100 always does.</summary>
        public double BonusChance { get; set; } = 0.05;
        /// <summary>Chance that a merge offers the mystery upgrade (fish/meeting).</summary>
        public double MeetingChance { get; set; } = 0.1;
        /// <summary>Chance that a merge drops a gift box.</summary>
        public double GiftChance { get; set; } = 0.1;

        private void AddPoolRoutes(Dictionary<string, Func<Call, JsonNode>> r)
        {
            r["fish/buy"] = Buy;
            r["fish/add"] = c => Free(c, () => new JsonObject { ["newFishId"] = AddFish(c.P, FishRow(c.Int("fishId"))).Id });
            r["fish/combine"] = Combine;
            r["fish/combineDouble"] = c => Once(c.P.LastUnlockReward > 0, "没有可翻倍的奖励", () => { Credit(c.P, c.P.LastUnlockReward); c.P.LastUnlockReward = 0; });
            r["fish/meeting"] = Meeting;
            r["fish/moving"] = Moving;
            r["fish/recycle"] = Recycle;
            r["fish/addGift"] = OpenGift;
            r["fish/addBonusEarning"] = BonusEarned;
            r["fish/addBonusDigitEarning"] = DigitEarned;
            r["coin/add"] = c => Free(c, () => { c.P.Coins += Big(FishRow(c.Int("fish_id")), "Gold"); return null; });
            r["coin/offlineEarning"] = c => Once(c.P.LastOffline > 0, "没有可翻倍的离线收益", () => { c.P.Coins += c.P.LastOffline; c.P.LastOffline = 0; Progress(c.P, 10, 1); });
            r["coin/randEvent"] = RandEvent;
            r["coin/openBox"] = OpenBox;
            r["coin/openBoxDouble"] = BoxDouble;
            r["Synchro/firstGet"] = c => new JsonObject
            {
                ["status"] = c.P.WhaleStatus == 0 ? 1 : 0,
                ["success_copywrit"] = "恭喜你的鱼塘迎来了巨鲸",
                ["reward_copywrit"] = "巨鲸送来一条红包鱼",
                ["reward_profit_copywrit"] = 0.01,
            };
            r["Synchro/giveRedFish"] = RedFish;
        }

        private JsonNode FishRow(int level)
        {
            return Row("fish", "LV", level) ?? throw new Refusal(400, "没有这一级的鱼");
        }

        private static Fish FishById(Call c, string key)
        {
            string id = c.Str(key);
            return c.P.Pool.FirstOrDefault(f => f.Id == id) ?? throw new Refusal(400, "鱼不存在");
        }

        private Fish AddFish(Player p, JsonNode row)
        {
            if (p.Pool.Count >= PoolSize)
            {
                throw new Refusal(403, "空余位置不够了，请合成小鱼或者回收");
            }
            var fish = new Fish { Id = (++p.NextFish).ToString(), Level = I(row, "LV") };
            p.Pool.Add(fish);
            return fish;
        }

        /// <summary>A daily free reward (coins or a fish after a video).</summary>
        private JsonNode Free(Call c, Func<JsonNode> give)
        {
            if (c.P.FreeUsed >= FreePerDay)
            {
                throw new Refusal(403, "今日免费奖励次数已到达上限");
            }
            var data = give();
            c.P.FreeUsed++;
            return data;
        }

        /// <summary>A one-off credit such as a double: refused when there is nothing to credit.</summary>
        private static JsonNode Once(bool can, string refusal, Action credit)
        {
            if (!can)
            {
                throw new Refusal(403, refusal);
            }
            credit();
            return null;
        }

        /// <summary>Coin price of a level after the player's earlier buys: Gold x GoldRise^n, cut to whole coins.</summary>
        private BigInteger Price(Player p, JsonNode row)
        {
            decimal multiple = 1m;
            for (int i = p.BuyTimes.GetValueOrDefault(I(row, "LV")); i > 0; i--)
            {
                multiple *= (decimal)D(row, "GoldRise");
            }
            return Big(row, "Gold") * new BigInteger(multiple * 1000000m) / 1000000;
        }

        private JsonNode Buy(Call c)
        {
            var p = c.P;
            var row = FishRow(c.Int("fish_id"));
            if (I(row, "OpenLv") > p.Upper)
            {
                throw new Refusal(403, "该鱼尚未解锁");
            }
            var fish = AddFish(p, row);
            // The game counts coins as fish swim and reports them (user/updateCoin); the charge never goes below zero.
            p.Coins = BigInteger.Max(0, p.Coins - Price(p, row));
            p.BuyTimes[fish.Level] = p.BuyTimes.GetValueOrDefault(fish.Level) + 1;
            Progress(p, 4, 1);
            return new JsonObject { ["newFishId"] = fish.Id };
        }

        private JsonNode Combine(Call c)
        {
            var p = c.P;
            var from = FishById(c, "fromId");
            var to = FishById(c, "toId");
            int level = c.Int("fishId");
            if (from == to || from.Level != to.Level || level != from.Level + 1 || from.Moving || to.Moving)
            {
                throw new Refusal(400, "这两条鱼不能合成");
            }
            var row = FishRow(level);
            bool unlock = level > p.Upper && level < 100;
            // A bonus fish (-1: none; never in review mode, where the game ignores it) brings diamonds (0) or a digit asset (1 BTC, 2 BNB).
            int bonus = -1;
            if (IsCheck == 0 && (level == 100 || _random.NextDouble() < BonusChance) && p.BonusLevel == 0 && p.DigitId == 0)
            {
                bonus = _random.Next(3);
            }
            p.Pool.Remove(to);
            Fish made = from;
            if (level < 100)
            {
                p.Pool.Remove(from);
                made = AddFish(p, row);
            }
            Progress(p, 3, 1);
            var data = new JsonObject
            {
                ["newFishId"] = made.Id,
                ["meeting"] = F(!unlock && bonus < 0 && level < 99 && _random.NextDouble() < MeetingChance),
                ["isCandy"] = F(unlock && bonus < 0 && I(row, "Candy") > 0),
                ["certificate"] = new JsonObject { ["reward"] = 0, ["content"] = "", ["coin"] = "0", ["diamond"] = 0 },
                ["bonusFish"] = bonus == 0 ? StartBonus(p, level, 0) : NoBonus(),
                ["digitBonusFish"] = bonus > 0 ? StartBonus(p, level, bonus) : NoBonus(),
                ["gifts"] = new JsonObject { ["giftId"] = "", ["type"] = 0, ["giftNum"] = 0 },
            };
            if (unlock)
            {
                p.Upper = level;
                if (bonus < 0)
                {
                    p.LastUnlockReward = I(row, "Gift");
                    Credit(p, p.LastUnlockReward);
                    if (I(row, "Candy") > 0)
                    {
                        AddDigit(p, 0, I(row, "Candy"), "解锁新鱼");
                    }
                    var cert = Row("certificate", "FishLv", level);
                    if (cert != null)
                    {
                        data["certificate"] = new JsonObject { ["reward"] = 1, ["content"] = S(cert, "Name"), ["coin"] = Big(cert, "Gold").ToString(), ["diamond"] = I(cert, "Diamond") };
                        Credit(p, I(cert, "Diamond"));
                        p.Coins += Big(cert, "Gold");
                    }
                }
            }
            if (bonus < 0 && p.Pool.Count + p.Gifts.Count < PoolSize && _random.NextDouble() < GiftChance)
            {
                var gift = new Gift { Id = "g" + (++p.NextGift), Type = _random.Next(1, 3) };
                gift.Num = gift.Type == 1 ? Math.Max(1, p.Upper - 4) : 188;
                p.Gifts.Add(gift);
                data["gifts"] = new JsonObject { ["giftId"] = gift.Id, ["type"] = gift.Type, ["giftNum"] = gift.Num };
            }
            p.Meeting = data["meeting"].GetValue<int>() == 1 ? made.Id : null;
            return data;
        }

        private static JsonObject NoBonus()
        {
            return new JsonObject { ["isBonus"] = 0, ["endTimeStamp"] = "0", ["bonusEarning"] = 0, ["digitId"] = 0 };
        }

        /// <summary>Starts a bonus fish: diamonds (digit 0) or a digit asset (1 BTC, 2 BNB), ready after BonusSeconds.</summary>
        private JsonObject StartBonus(Player p, int level, int digit)
        {
            long end = Now + BonusSeconds;
            if (digit == 0)
            {
                p.BonusLevel = level;
                p.BonusBegin = Now;
                p.BonusEnd = end;
                p.BonusEarning = _random.Next(100, 1001);
            }
            else
            {
                p.DigitId = digit;
                p.DigitEnd = end;
                p.DigitEarning = digit == 1 ? 0.0001 : 0.001;
            }
            return new JsonObject { ["isBonus"] = 1, ["endTimeStamp"] = end.ToString(), ["bonusEarning"] = digit == 0 ? p.BonusEarning : p.DigitEarning, ["digitId"] = digit };
        }

        private JsonNode Meeting(Call c)
        {
            var p = c.P;
            var fish = FishById(c, "newFishId");
            if (p.Meeting != fish.Id || c.Int("fishId") != fish.Level + 1)
            {
                throw new Refusal(403, "奇遇已失效");
            }
            fish.Level = I(FishRow(fish.Level + 1), "LV");
            p.Meeting = null;
            return null;
        }

        private JsonNode Moving(Call c)
        {
            var p = c.P;
            var fish = FishById(c, "id");
            bool start = c.Str("type") == "1";
            if (start && !fish.Moving && p.Pool.Count(f => f.Moving) >= MaxMoving)
            {
                throw new Refusal(403, "最多" + MaxMoving + "条鱼同时游动");
            }
            fish.Moving = start;
            return null;
        }

        private JsonNode Recycle(Call c)
        {
            var p = c.P;
            var fish = FishById(c, "id");
            if (fish.Moving)
            {
                throw new Refusal(403, "游动中的鱼不能回收");
            }
            p.Pool.Remove(fish);
            p.Coins += Big(FishRow(fish.Level), "Value");
            Progress(p, 8, 1);
            return null;
        }

        private JsonNode OpenGift(Call c)
        {
            var p = c.P;
            string id = c.Str("giftId");
            var gift = p.Gifts.FirstOrDefault(g => g.Id == id) ?? throw new Refusal(400, "礼盒不存在");
            string fishId = "";
            if (gift.Type == 1)
            {
                fishId = AddFish(p, FishRow(gift.Num)).Id;
            }
            else
            {
                Credit(p, gift.Num);
            }
            p.Gifts.Remove(gift);
            return new JsonObject { ["newFishId"] = fishId, ["type"] = gift.Type, ["giftNum"] = gift.Num };
        }

        private JsonNode BonusEarned(Call c)
        {
            var p = c.P;
            if (p.BonusLevel == 0 || Now + 5 < p.BonusEnd)
            {
                throw new Refusal(403, "红包鱼还没有成熟");
            }
            int diamonds = (int)p.BonusEarning;
            Credit(p, diamonds);
            p.BonusCount++;
            p.BonusCash += diamonds / 10000.0;
            p.BonusRecords.Add(new Record { Date = Day(), Time = Now, Amount = diamonds });
            p.BonusLevel = 0;
            return new JsonObject { ["diamond"] = diamonds };
        }

        private JsonNode DigitEarned(Call c)
        {
            var p = c.P;
            if (p.DigitId == 0 || Now + 5 < p.DigitEnd)
            {
                throw new Refusal(403, "数字鱼还没有成熟");
            }
            AddDigit(p, p.DigitId, p.DigitEarning, "数字鱼");
            var data = new JsonObject { ["digitEarning"] = p.DigitEarning.ToString("0.####"), ["candyEarning"] = 0 };
            p.BonusCount++;
            p.DigitId = 0;
            return data;
        }

        private JsonNode RedFish(Call c)
        {
            var p = c.P;
            if (p.WhaleStatus != 0 || p.BonusLevel != 0 || p.DigitId != 0)
            {
                throw new Refusal(403, "红包鱼已领取");
            }
            p.WhaleStatus = 1;
            StartBonus(p, p.Upper, 0);
            return new JsonObject { ["stime"] = p.BonusBegin, ["etime"] = p.BonusEnd, ["bonusEarning"] = (int)p.BonusEarning };
        }

        private JsonNode RandEvent(Call c)
        {
            var p = c.P;
            var row = Row("event", "Id", c.Int("id")) ?? throw new Refusal(400, "事件不存在");
            if (c.Str("type") == "2")
            {
                if (p.Diamond < I(row, "Diamond"))
                {
                    throw new Refusal(403, "钻石不足");
                }
                p.Diamond -= I(row, "Diamond");
            }
            p.Events++;
            Progress(p, 7, 1);
            p.SpeedTime = Math.Max(p.SpeedTime, Now) + I(row, "Duration");
            return null;
        }

        private JsonNode OpenBox(Call c)
        {
            var p = c.P;
            if (p.Chests >= ChestsPerDay)
            {
                throw new Refusal(403, "今日宝箱已领完");
            }
            // Chest types: 1 diamonds, 2 BX crystals, 3 BTC, 4 BNB.
            int roll = _random.Next(100);
            p.LastChestType = roll < 70 ? 1 : roll < 90 ? 2 : roll < 95 ? 3 : 4;
            p.LastChestReward = p.LastChestType switch { 1 => _random.Next(10, 51), 2 => _random.Next(1, 21), 3 => 0.0001, _ => 0.001 };
            CreditChest(p);
            p.Chests++;
            Progress(p, 6, 1);
            return ChestReply(p);
        }

        private JsonNode BoxDouble(Call c)
        {
            var p = c.P;
            if (p.LastChestType == 0)
            {
                throw new Refusal(403, "没有可翻倍的宝箱");
            }
            CreditChest(p);
            var data = ChestReply(p);
            p.LastChestType = 0;
            return data;
        }

        private void CreditChest(Player p)
        {
            if (p.LastChestType == 1)
            {
                Credit(p, (int)p.LastChestReward);
            }
            else
            {
                AddDigit(p, p.LastChestType - 2, p.LastChestReward, "宝箱");
            }
        }

        private static JsonObject ChestReply(Player p)
        {
            return new JsonObject { ["third"] = 0, ["reward"] = p.LastChestReward.ToString("0.####"), ["type"] = p.LastChestType };
        }

        private void AddDigit(Player p, int digit, double amount, string kind)
        {
            p.Digits[digit] += amount;
            p.DigitRecords.Add(new Record { Date = Day(), Time = Now, Level = digit, Amount = amount, Channel = kind });
        }
    }
}
