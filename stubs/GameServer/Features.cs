// Stands in for the game's server: sign-in, tasks, lottery, mining, bonus and digit records,
// withdrawals and invitations (coin/sign*, task/*, turntable/*, mining/*, bonus/*, digit/*,
// withdraws/*, pupil/*). An invitation is accepted by a GET of the invite link (/invite?uid=U,
// optional imei=...), which registers a new player as U's apprentice, as a friend's install would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class StandInServer
    {
        private const int SpinsPerDay = 5, PageSize = 10;
        private const double ApprenticeShare = 0.1, DiscipleShare = 0.05;
        // Withdrawal tiers: yuan, bonus yuan, once per player (new), login days needed.
        private static readonly (double Price, int Coupon, int New, int Login)[] _cashes =
            { (0.3, 0, 1, 1), (1, 0, 1, 2), (2, 0, 1, 3), (5, 0, 0, 5), (10, 0, 0, 7), (20, 0, 0, 10) };

        /// <summary>Chance that a spin wins the T-shirt prize (once per player); setting GAME_SERVER_TSHIRT.</summary>
        public double TShirtChance { get; set; } = double.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_TSHIRT"), out var t) ? t : 0.02;

        /// <summary>Dig duration in seconds for every mine; null: the mining table's Time.</summary>
        public int? DigSeconds { get; set; }

        private void AddFeatureRoutes(Dictionary<string, Func<Call, JsonNode>> r)
        {
            r["coin/sign"] = Sign;
            r["coin/signDouble"] = c => Once(c.P.SignDay == Day() && !c.P.SignDoubled, "今日已翻倍", () => { Credit(c.P, c.P.SignReward); c.P.SignDoubled = true; });
            r["task/index"] = Tasks;
            r["task/receive"] = TaskReceive;
            r["task/double"] = TaskDouble;
            r["turntable/index"] = c => new JsonObject { ["leftNumber"] = c.P.Spins, ["activity"] = Activity() };
            r["turntable/turntableCoin"] = Spin;
            r["mining/index"] = c => new JsonObject(Table("mining").Select(m => KeyValuePair.Create(S(m, "Id"), (JsonNode)MineInfo(c.P, m))));
            r["mining/pick"] = Pick;
            r["mining/receive"] = MineReceive;
            r["bonus/index"] = BonusIndex;
            r["bonus/lists"] = c => new JsonArray(Page(c, _players.Values.Where(x => x.BonusCount > 0).OrderByDescending(x => x.BonusCash)).Select(x => (JsonNode)new JsonObject
            {
                ["id"] = int.Parse(x.Uid), ["nickname"] = x.Nickname, ["bonusCount"] = x.BonusCount, ["bonusFishEarning"] = Math.Round(x.BonusCash, 2), ["avatar"] = x.Avatar,
            }).ToArray());
            r["digit/index"] = c => Digits(c.P, false);
            r["digit/lists"] = c => Digits(c.P, true);
            r["digit/details"] = DigitDetails;
            r["withdraws/index"] = CashIndex;
            r["withdraws/confirm"] = Withdraw;
            r["withdraws/cashPage"] = c => new JsonArray(Page(c, Enumerable.Reverse(c.P.Withdrawals)).Select(w => (JsonNode)new JsonObject
            {
                ["channel"] = w.Channel, ["account"] = w.Account, ["amount"] = w.Amount, ["created_at"] = Time(w.Time), ["status"] = w.Status, ["remark"] = "审核中",
            }).ToArray());
            r["pupil/pop"] = PupilPop;
            r["pupil/index"] = PupilIndex;
            r["pupil/stageAdd"] = StageAdd;
            r["pupil/upgradeChannel"] = c => Once(c.P.Stage > 10, "收益阶段达到第十一阶段后才能申请", () => c.P.Channel = true);
            r["pupil/inviteLists"] = InviteList;
            r["pupil/earningLists"] = c => new JsonArray(Page(c, c.P.PupilEarnings.GroupBy(e => e.Date).OrderByDescending(g => g.Key)).Select(g => (JsonNode)new JsonObject
            {
                ["title"] = "徒弟贡献", ["d"] = g.Key.Replace('-', '.'), ["amount"] = g.Sum(e => e.Amount),
            }).ToArray());
            r["pupil/earningDetail"] = EarningDetail;
        }

        /// <summary>Credits (or, negative, debits) diamonds; earnings also pay the teacher and the teacher's teacher their shares.</summary>
        private void Credit(Player p, long diamonds)
        {
            p.Diamond += diamonds;
            if (diamonds <= 0)
            {
                return;
            }
            p.AllDiamond += diamonds;
            p.TodayDiamond += (int)diamonds;
            var teacher = p.Teacher == null ? null : Find(p.Teacher);
            Share(teacher, p, 1, (long)(diamonds * ApprenticeShare));
            Share(teacher?.Teacher == null ? null : Find(teacher.Teacher), p, 2, (long)(diamonds * DiscipleShare));
        }

        private static void Share(Player to, Player from, int level, long diamonds)
        {
            if (to != null && diamonds > 0)
            {
                to.StageEarning += diamonds;
                to.Division += diamonds;
                to.PupilEarnings.Add(new Record { Date = Day(), Time = Now, From = from.Uid, Level = level, Amount = diamonds });
            }
        }

        private static void Progress(Player p, int type, int n)
        {
            p.Progress[type] = p.Progress.GetValueOrDefault(type) + n;
        }

        private static string Time(long t) => new DateTime(1970, 1, 1, 8, 0, 0).AddSeconds(t).ToString("yyyy-MM-dd HH:mm:ss");

        private static IEnumerable<T> Page<T>(Call c, IEnumerable<T> rows)
        {
            int page = c.Int("page");
            return rows.Skip(Math.Max(0, page - 1) * PageSize).Take(PageSize);
        }

        private int CertificateLevel(int upper)
        {
            var rows = Table("certificate");
            return I(rows.FirstOrDefault(r => upper <= I(r, "FishLv")) ?? rows.LastOrDefault(), "Lv");
        }

        private JsonNode Sign(Call c)
        {
            var p = c.P;
            bool signed = p.SignDay == Day();
            if (!signed)
            {
                p.SignDays = p.SignDay == Day(-1) && p.SignDays < 7 ? p.SignDays + 1 : 1;
                p.SignDay = Day();
                var rows = Table("signin");
                p.SignReward = p.SignDays <= rows.Count ? I(rows[p.SignDays - 1], "Diamond") : 500;
                Credit(p, p.SignReward);
            }
            return new JsonObject { ["is_signed"] = F(signed), ["days"] = p.SignDays, ["isDouble"] = F(p.SignDoubled), ["diamond"] = signed ? 0 : p.SignReward, ["third"] = 0 };
        }

        /// <summary>A task's state: 0 not reached, 1 claimable, 2 claimed (3 claimed and doubled, shown as 2).</summary>
        private int TaskState(Player p, JsonNode task, out int number)
        {
            string[] cond = S(task, "Condition").Split('-');
            int type = int.Parse(cond[0]), target = int.Parse(cond[1]);
            number = type == 12 ? F(p.Upper >= target) : p.Progress.GetValueOrDefault(type);
            return p.TaskStatus.TryGetValue(I(task, "Id"), out int s) ? s : F(number >= (type == 12 ? 1 : target));
        }

        private JsonNode Tasks(Call c)
        {
            var p = c.P;
            JsonNode List(int type) => new JsonObject
            {
                ["data"] = new JsonArray(Table("task").Where(t => I(t, "Type") == type).Select(t =>
                {
                    int status = Math.Min(TaskState(p, t, out int number), 2);
                    return (JsonNode)new JsonObject { ["id"] = I(t, "Id"), ["double"] = F(p.TaskStatus.GetValueOrDefault(I(t, "Id")) == 3), ["number"] = number, ["status"] = status };
                }).ToArray()),
            };
            return new JsonArray(List(1), List(2));
        }

        private JsonNode TaskRow(Call c) => Row("task", "Id", c.Int("id")) ?? throw new Refusal(400, "任务不存在");

        private void TaskReward(Player p, JsonNode task)
        {
            string[] gift = S(task, "Gift").Split('-');
            if (gift[0] == "2")
            {
                Credit(p, int.Parse(gift[1]));
                return;
            }
            // Coin rewards count in the base price of level max(1, highest - 4), as the game shows them.
            var price = Big(FishRow(Math.Max(1, p.Upper - 4)), "Gold");
            p.Coins += gift[1].Contains("Goldcoin")
                ? price * new System.Numerics.BigInteger(double.TryParse(gift[1].Split('*')[0], out double k) ? k * 100 : 100) / 100
                : int.Parse(gift[1]);
        }

        private JsonNode TaskReceive(Call c)
        {
            var p = c.P;
            var task = TaskRow(c);
            if (TaskState(p, task, out _) != 1)
            {
                throw new Refusal(403, "任务未完成或已领取");
            }
            p.TaskStatus[I(task, "Id")] = 2;
            TaskReward(p, task);
            return new JsonObject { ["third"] = 0 };
        }

        private JsonNode TaskDouble(Call c)
        {
            var p = c.P;
            var task = TaskRow(c);
            if (I(task, "Type") != 1 || TaskState(p, task, out _) != 2)
            {
                throw new Refusal(403, "该任务不能翻倍");
            }
            p.TaskStatus[I(task, "Id")] = 3;
            TaskReward(p, task);
            return null;
        }

        private JsonObject Activity()
        {
            return new JsonObject { ["isActivity"] = F(TShirtChance > 0), ["content"] = "填写收货地址，T恤将在7个工作日内寄出", ["url"] = BaseUrl + "/page/address" };
        }

        private JsonNode Spin(Call c)
        {
            var p = c.P;
            if (p.Spins <= 0)
            {
                throw new Refusal(403, "今日抽奖次数已用完，邀请好友可获得更多次数");
            }
            p.Spins--;
            Progress(p, 9, 1);
            var rows = Table("luckywheel");
            int roll = _random.Next(Math.Max(1, rows.Sum(w => I(w, "Weight"))));
            var row = rows.FirstOrDefault(w => (roll -= I(w, "Weight")) < 0) ?? rows.First();
            bool shirt = !p.TShirt && _random.NextDouble() < TShirtChance;
            p.TShirt |= shirt;
            var num = Big(row, "GiftNum");
            if (!shirt)
            {
                switch (I(row, "GiftType"))
                {
                    case 1: p.Coins += num; break;
                    case 2: Credit(p, (long)num); break;
                    case 3: p.SpeedTime = Math.Max(p.SpeedTime, Now) + (long)num; break;
                    default: p.Spins += (int)num; break;
                }
            }
            return new JsonObject { ["rewardId"] = I(row, "Id"), ["activity"] = F(shirt), ["rewardNum"] = num.ToString() };
        }

        private Mine MineOf(Player p, JsonNode row)
        {
            int id = I(row, "Id");
            if (!p.Mines.TryGetValue(id, out var m))
            {
                p.Mines[id] = m = new Mine { Left = I(row, "Num") };
            }
            return m;
        }

        private JsonObject MineInfo(Player p, JsonNode row)
        {
            var m = MineOf(p, row);
            return new JsonObject { ["beginTime"] = m.Begin, ["leftNumber"] = m.Left, ["TimeInterval"] = DigSeconds ?? I(row, "Time"), ["type"] = I(row, "Type"), ["reward"] = S(row, "Reward") };
        }

        private JsonNode MineRow(Call c) => Row("mining", "Id", c.Int("id")) ?? throw new Refusal(400, "矿区不存在");

        private JsonNode Pick(Call c)
        {
            var row = MineRow(c);
            var m = MineOf(c.P, row);
            if (m.Begin != 0 || m.Left <= 0)
            {
                throw new Refusal(403, m.Left <= 0 ? "已采完，请明日再来" : "已经在采矿了");
            }
            m.Left--;
            m.Begin = Now;
            return null;
        }

        private JsonNode MineReceive(Call c)
        {
            var p = c.P;
            var row = MineRow(c);
            var m = MineOf(p, row);
            if (m.Begin == 0 || Now - m.Begin < (DigSeconds ?? I(row, "Time")) - 5)
            {
                throw new Refusal(403, "矿石还没有采完");
            }
            m.Begin = 0;
            var reward = Big(row, "Reward") * (c.Opt("double") == "1" ? 2 : 1);
            if (I(row, "Type") == 1)
            {
                p.Coins += reward;
            }
            else
            {
                Credit(p, (long)reward);
            }
            return null;
        }

        private JsonNode BonusIndex(Call c)
        {
            var p = c.P;
            var last = _players.Values.SelectMany(x => x.BonusRecords.Select(r => (x.Nickname, r.Time))).OrderBy(t => t.Time).LastOrDefault();
            var yesterday = _players.Values.SelectMany(x => x.BonusRecords).Where(r => r.Date == Day(-1)).ToList();
            double Pct(double v) => Math.Round(Math.Min(100, v), 2);
            return new JsonObject
            {
                ["top"] = new JsonObject { ["nickname"] = last.Nickname ?? "", ["create_date"] = last.Nickname == null ? "" : Time(last.Time) },
                ["earning"] = yesterday.Count == 0 ? 0 : Math.Round(yesterday.Average(r => r.Amount) / 10000, 2),
                ["myBonusCount"] = p.BonusCount,
                ["allEarningCount"] = p.BonusRecords.Sum(r => r.Amount),
                ["todayEarning"] = p.BonusRecords.Where(r => r.Date == Day()).Sum(r => r.Amount),
                ["content"] = "合成高等级的鱼有机会获得红包鱼，红包鱼成熟后可领取钻石，10000钻石=1元。",
                ["bonusProgress"] = Pct(p.Upper * 100.0 / 99),
                ["radar"] = new JsonObject
                {
                    ["video"] = Pct(p.Videos * 100.0 / VideosPerDay),
                    ["mining"] = Pct(p.Mines.Values.Count(m => m.Begin > 0) * 100.0 / Math.Max(1, Table("mining").Count)),
                    ["fish"] = Pct(p.Upper * 100.0 / 99),
                    ["pupil"] = Pct(Pupils(p).Count() * 10),
                    ["divide"] = Pct(p.Division / 100.0),
                },
            };
        }

        private static readonly string[] _digitNames = { "BX", "BTC", "BNB" };

        private JsonNode Digits(Player p, bool full)
        {
            return new JsonObject
            {
                ["lists"] = new JsonArray(Enumerable.Range(0, 3).Select(d =>
                {
                    var row = new JsonObject { ["digit_id"] = d, ["amount"] = p.Digits[d].ToString("0.########") };
                    if (full)
                    {
                        row["icon"] = BaseUrl + "/img/" + _digitNames[d] + ".png";
                        row["c_name"] = _digitNames[d];
                    }
                    return (JsonNode)row;
                }).ToArray()),
            };
        }

        private JsonNode DigitDetails(Call c)
        {
            int digit = c.Int("digit_id");
            return new JsonObject
            {
                ["lists"] = new JsonArray(c.P.DigitRecords.Where(r => r.Level == digit).Reverse<Record>().Select(r => (JsonNode)new JsonObject
                {
                    ["digit_id"] = digit, ["amount"] = r.Amount.ToString("0.########"), ["icon"] = BaseUrl + "/img/" + _digitNames[Math.Clamp(digit, 0, 2)] + ".png",
                    ["created_at"] = Time(r.Time), ["type"] = r.Channel, ["rsync"] = "已到账",
                }).ToArray()),
            };
        }

        private JsonNode CashIndex(Call c)
        {
            var p = c.P;
            return new JsonObject
            {
                ["canCash"] = Math.Round(p.Diamond / 10000.0, 2),
                ["upper"] = 1,
                ["today"] = F(p.WithdrewToday),
                ["new_1"] = F(p.NewCashUsed.Contains(1)),
                ["new_2"] = F(p.NewCashUsed.Contains(2)),
                ["new_3"] = F(p.NewCashUsed.Contains(0.3)),
                ["cashes"] = new JsonArray(_cashes.Select(t => (JsonNode)new JsonObject { ["coupon"] = t.Coupon, ["price"] = t.Price, ["isNew"] = t.New, ["login"] = t.Login, ["charge"] = "0%" }).ToArray()),
                ["ali_account"] = p.AliAccount,
            };
        }

        private JsonNode Withdraw(Call c)
        {
            var p = c.P;
            string channel = c.Str("channel");
            if (!double.TryParse(c.Str("amount"), out double amount) || !_cashes.Any(t => Math.Abs(t.Price - amount) < 0.001))
            {
                throw new Refusal(400, "提现金额错误");
            }
            var tier = _cashes.First(t => Math.Abs(t.Price - amount) < 0.001);
            long cost = (long)Math.Round((tier.Price + tier.Coupon) * 10000);
            string account = channel == "1" ? p.WxOpenid : channel == "2" ? p.AliAccount : null;
            string refusal = p.Phone.Length == 0 ? "请先绑定手机号"
                : string.IsNullOrEmpty(account) ? (channel == "1" ? "请先绑定微信" : "请先绑定支付宝")
                : p.WithdrewToday ? "今日提现次数已用完"
                : tier.New == 1 && p.NewCashUsed.Contains(tier.Price) ? "新人专享档位只能提现一次"
                : p.LoginDays < tier.Login ? "连续登录" + tier.Login + "天后才能提现该档位"
                : p.Diamond < cost ? "余额不足" : null;
            if (refusal != null)
            {
                throw new Refusal(403, refusal);
            }
            p.Diamond -= cost;
            p.WithdrewToday = true;
            if (tier.New == 1)
            {
                p.NewCashUsed.Add(tier.Price);
            }
            p.Withdrawals.Add(new Record { Time = Now, Channel = channel == "1" ? "微信" : "支付宝", Account = channel == "1" ? p.WxNickname : p.AliAccount, Amount = tier.Price, Status = 1 });
            c.Message = "提现申请已提交，请等待审核";
            return null;
        }

        private IEnumerable<Player> Pupils(Player p) => _players.Values.Where(x => x.Teacher == p.Uid);

        private IEnumerable<Player> GrandPupils(Player p) => Pupils(p).SelectMany(Pupils);

        private static long Earned(Player p, string day, int level = 0, string from = null)
        {
            return (long)p.PupilEarnings.Where(e => e.Date == day && (level == 0 || e.Level == level) && (from == null || e.From == from)).Sum(e => e.Amount);
        }

        private JsonNode PupilPop(Call c)
        {
            var p = c.P;
            var best = p.PupilEarnings.Where(e => e.Date == Day(-1)).GroupBy(e => e.From).OrderByDescending(g => g.Sum(e => e.Amount)).FirstOrDefault();
            long yesterday = Earned(p, Day(-1));
            return new JsonObject
            {
                ["content"] = yesterday > 0 ? "昨日徒弟为你贡献了" + yesterday + "钻石" : "邀请好友一起养鱼，徒弟的收益你也有分成",
                ["yesterday"] = yesterday,
                ["upper"] = best == null ? null : new JsonObject { ["username"] = Find(best.Key)?.Nickname ?? "", ["diamond"] = (long)best.Sum(e => e.Amount) },
            };
        }

        private JsonNode PupilIndex(Call c)
        {
            var p = c.P;
            var teacher = p.Teacher == null ? null : Find(p.Teacher);
            var stage = Row("profit", "Id", p.Stage);
            return new JsonObject
            {
                ["teacher"] = teacher == null ? null : new JsonObject { ["todayCount"] = Earned(teacher, Day(), 1, p.Uid), ["nickname"] = teacher.Nickname, ["avatar"] = teacher.Avatar },
                ["m1Count"] = Pupils(p).Count(),
                ["todayCount"] = Earned(p, Day()),
                ["todayM1Count"] = Earned(p, Day(), 1),
                ["todayM2Count"] = Earned(p, Day(), 2),
                ["stage"] = p.Stage,
                ["stageEarning"] = p.StageEarning,
                ["stageAllContent"] = "徒弟每获得1钻石，你获得" + ApprenticeShare * 100 + "%分成，徒孙" + DiscipleShare * 100 + "%；每阶段满额后自动转入钱包。",
                ["stageContent"] = S(stage, "Des") + "：满" + S(stage, "Target") + "元后自动转入钱包",
                ["m2Count"] = GrandPupils(p).Count(),
                ["channelRevenueToday"] = p.Channel ? Earned(p, Day()) : 0,
                ["channelRevenue"] = p.Channel ? p.Division : 0,
                ["isChannel"] = F(p.Channel),
                ["yesterdayCount"] = Earned(p, Day(-1)),
                ["content"] = "我在养鱼赚零花钱，快来和我一起玩：" + InviteUrl(p),
            };
        }

        /// <summary>Moves each completed stage's earnings into the wallet and opens the next stage.</summary>
        private JsonNode StageAdd(Call c)
        {
            var p = c.P;
            int last = Table("profit").Count(r => S(r, "Des") != "最终阶段");
            for (var row = Row("profit", "Id", p.Stage); row != null && p.Stage < last && p.StageEarning >= I(row, "Diamond"); row = Row("profit", "Id", p.Stage))
            {
                p.StageEarning -= I(row, "Diamond");
                p.Diamond += I(row, "Diamond");
                p.AllDiamond += I(row, "Diamond");
                p.Stage++;
            }
            return null;
        }

        private JsonNode InviteList(Call c)
        {
            var p = c.P;
            string type = c.Str("type");
            var list = type == "2" ? GrandPupils(p) : type == "0" ? Pupils(p).Where(x => Now - x.LastSeen > 3 * 86400) : Pupils(p);
            return new JsonArray(Page(c, list.OrderByDescending(x => x.Created)).Select(x => (JsonNode)new JsonObject
            {
                ["id"] = x.Uid, ["nickname"] = x.Nickname, ["avatar"] = x.Avatar, ["created_at"] = x.Created, ["upperFishId"] = x.Upper,
                ["phone"] = x.Phone, ["login_at"] = x.LastSeen.ToString(), ["stage"] = x.Stage.ToString(),
            }).ToArray());
        }

        private JsonNode EarningDetail(Call c)
        {
            var p = c.P;
            string date = c.Opt("date").Length > 0 ? c.Opt("date") : Day();
            var rows = p.PupilEarnings.Where(e => e.Date == date).GroupBy(e => e.From).OrderByDescending(g => g.Sum(e => e.Amount));
            return new JsonArray(Page(c, rows).Select(g =>
            {
                var x = Find(g.Key);
                return (JsonNode)new JsonObject
                {
                    ["phone"] = x.Phone, ["avatar"] = x.Avatar, ["nickname"] = x.Nickname,
                    ["amount"] = g.Sum(e => e.Amount), ["level"] = g.First().Level, ["fishLevel"] = x.Upper,
                };
            }).ToArray());
        }

        /// <summary>GET /invite?uid=U: a friend accepts U's invitation and starts playing as U's apprentice.</summary>
        private string Invited(Dictionary<string, string> form)
        {
            var teacher = form.TryGetValue("uid", out var uid) ? Find(uid) : null;
            if (teacher == null)
            {
                return "邀请链接无效";
            }
            var p = NewPlayer(null, teacher.Uid);
            p.Imei = form.GetValueOrDefault("imei") ?? "";
            p.LastSeen = 0;
            return "已接受 " + teacher.Nickname + " 的邀请，新账号 " + p.Uid;
        }
    }
}
