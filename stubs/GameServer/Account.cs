// Stands in for the game's server: start-up, accounts, bindings, heartbeat and ads (user/*, sms/*, advertisement/*).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class StandInServer
    {
        private readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
        private readonly Dictionary<string, string> _smsCodes = new Dictionary<string, string>();
        private int _nextUid = 5570;
        private const int FreePerDay = 10;

        /// <summary>Rewarded videos a player may watch a day (user/ad leftTimes); setting GAME_SERVER_VIDEOS.</summary>
        public int VideosPerDay { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_VIDEOS"), out var n) ? n : 30;
        /// <summary>Seconds between two rewarded videos (getUserInfo video min/max); setting GAME_SERVER_VIDEO_GAP.</summary>
        public int VideoGap { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_VIDEO_GAP"), out var g) ? g : 0;
        /// <summary>Chance in % of a full-screen ad after the task panel or a lottery prize (getUserInfo fullScreenAd).</summary>
        public int FullScreenChance { get; set; } = 30;
        /// <summary>Whether the register activity page opens over the main screen (user/activity); setting GAME_SERVER_ACTIVITY=1.</summary>
        public bool RegisterActivity { get; set; } = Environment.GetEnvironmentVariable("GAME_SERVER_ACTIVITY") == "1";

        /// <summary>A maintenance notice shown by the heartbeat (null: none); setting GAME_SERVER_MAINTENANCE.</summary>
        public string Maintenance { get; set; } = Environment.GetEnvironmentVariable("GAME_SERVER_MAINTENANCE");
        /// <summary>An announcement shown by the heartbeat (null: none); setting GAME_SERVER_NOTICE.</summary>
        public string Notice { get; set; } = Environment.GetEnvironmentVariable("GAME_SERVER_NOTICE");

        /// <summary>Now on the game's clock: seconds since 1970-01-01 08:00 local wall time (Utils.DateUtils).</summary>
        private static long Now => (long)(DateTime.Now - new DateTime(1970, 1, 1, 8, 0, 0)).TotalSeconds;

        private static string Day(int offset = 0) => DateTime.Now.AddDays(offset).ToString("yyyy-MM-dd");

        private static int F(bool b) => b ? 1 : 0;

        private Player Find(string uid)
        {
            return _players.TryGetValue(uid, out var p) ? p : null;
        }


        private Player NewPlayer(Call c, string teacher = null)
        {
            var p = new Player { Uid = (_nextUid++).ToString(), Created = Now, LastSeen = Now, Teacher = teacher, Coins = 500, Source = c?.Opt("source") ?? "" };
            p.Nickname = "游客" + p.Uid;
            p.Avatar = BaseUrl + "/img/avatar" + p.Uid + ".png";
            _players[p.Uid] = p;
            Today(p);
            Log("new player " + p.Uid);
            return p;
        }

        private Dictionary<string, Func<Call, JsonNode>> Routes()
        {
            var routes = new Dictionary<string, Func<Call, JsonNode>>
            {
                ["user/version"] = Version,
                ["user/resVersion"] = c => new JsonObject { ["ver"] = ConfigVersion() },
                ["user/resource"] = c => new JsonArray(ConfigFiles().Select(f => (JsonNode)(BaseUrl + "/config/" + System.IO.Path.GetFileName(f))).ToArray()),
                ["user/login"] = Login,
                ["user/isBindingPhone"] = c => new JsonObject { ["isPhone"] = F(ByWx(c.Str("wx_openid"))?.Phone.Length > 0) },
                ["user/getUserInfo"] = UserInfo,
                ["user/heart"] = Heart,
                ["user/updateCoin"] = UpdateCoin,
                ["user/medal"] = Medal,
                ["user/ad"] = Ad,
                ["advertisement/index"] = c => new JsonArray(new JsonObject { ["ad_type"] = "toutiao" }),
                ["sms/index"] = Sms,
                ["user/phone"] = BindPhone,
                ["user/wechat"] = c => Bind(c, p =>
                {
                    p.WxOpenid = ByWx(c.Str("openid")) is Player o && o != p ? throw new Refusal(400, "该微信已绑定其他账号") : c.Str("openid");
                    p.WxNickname = c.Opt("wx_nickname");
                    p.WxUnionid = c.Opt("wx_unionid");
                }),
                ["user/qq"] = c => Bind(c, p => { p.QqOpenid = c.Str("openid"); p.QqNickname = c.Opt("qq_nickname"); }),
                ["user/alipay"] = c => Bind(c, p => { p.AliAccount = c.Str("ali_account"); p.AliNickname = c.Str("ali_nickname"); }),
                ["user/nickname"] = c => Bind(c, p => p.Nickname = c.Str("nickname")),
                ["user/activity"] = c => new JsonObject { ["register"] = new JsonObject { ["isOpen"] = F(RegisterActivity), ["shareImgUrl"] = BaseUrl + "/img/activity.png", ["shareBtnImgUrl"] = BaseUrl + "/img/activitybtn.png" } },
                ["user/signature"] = c => Bind(c, p => p.Signature = c.Opt("signature").Length <= 40 ? c.Opt("signature") : throw new Refusal(400, "签名不能超过40个字")),
            };
            AddPoolRoutes(routes);
            AddFeatureRoutes(routes);
            return routes;
        }

        private JsonNode Version(Call c)
        {
            var newest = System.Version.Parse(NewestVersion);
            var client = System.Version.TryParse(c.Opt("version"), out var v) ? v : System.Version.Parse(ClientVersion);
            bool update = newest > client;
            return new JsonObject
            {
                ["update"] = update ? 2 : 0,
                ["url"] = BaseUrl + "/download/game.apk",
                ["content"] = update ? "新版本 " + NewestVersion + " 已发布" : "",
                ["isCheck"] = IsCheck,
                ["iOSOpenScreenSwitch"] = 0,
                ["iOSFloatAd"] = 1,
                ["AndroidFloatAd"] = 1,
                ["androidOpenScreenSwitch"] = 1,
                ["registerReward"] = 1000,
                ["force"] = F(update && (newest.Major != client.Major || newest.Minor != client.Minor)),
                ["version"] = NewestVersion,
                ["h5Url"] = BaseUrl + "/page/download",
            };
        }

        private Player ByWx(string openid) => _players.Values.FirstOrDefault(p => p.WxOpenid == openid);

        private Player ByPhone(string phone) => _players.Values.FirstOrDefault(p => p.Phone == phone);

        private void CheckCode(Call c)
        {
            string phone = c.Str("phone");
            if (!_smsCodes.TryGetValue(phone, out var code) || code != c.Str("code"))
            {
                throw new Refusal(400, "验证码错误");
            }
        }

        private JsonNode Login(Call c)
        {
            Player p;
            if (c.Opt("uid").Length > 0)
            {
                p = c.P;
            }
            else if (c.Opt("wx_openid").Length > 0)
            {
                string phone = c.Opt("phone");
                p = ByWx(c.Opt("wx_openid")) ?? (phone.Length > 0 ? ByPhone(phone) : null);
                if (phone.Length > 0)
                {
                    CheckCode(c);
                }
                else if (p == null || p.Phone.Length == 0)
                {
                    throw new Refusal(400, "请先绑定手机号");
                }
                if (p == null)
                {
                    p = NewPlayer(c);
                    p.Nickname = c.Opt("nickname").Length > 0 ? c.Opt("nickname") : p.Nickname;
                    p.Avatar = c.Opt("avatar").Length > 0 ? c.Opt("avatar") : p.Avatar;
                }
                p.Phone = phone.Length > 0 ? phone : p.Phone;
                p.WxOpenid = c.Opt("wx_openid");
                p.WxUnionid = c.Opt("wx_unionid");
                p.WxNickname = c.Opt("nickname");
            }
            else if (c.Opt("phone").Length > 0)
            {
                CheckCode(c);
                p = ByPhone(c.Opt("phone")) ?? NewPlayer(c);
                p.Phone = c.Opt("phone");
            }
            else
            {
                string imei = c.Str("imei");
                p = _players.Values.FirstOrDefault(x => x.Imei == imei) ?? NewPlayer(c);
                p.Imei = imei;
            }
            c.Player = p;
            Today(p);
            // Offline earnings: what the racing fish made since the player was last seen, at most two hours.
            long away = Math.Min(Now - p.LastSeen, 7200);
            p.LastOffline = away >= 60 ? p.Pool.Where(f => f.Moving).Aggregate(BigInteger.Zero, (s, f) => s + Big(Row("fish", "LV", f.Level), "Production")) * away : 0;
            p.Coins += p.LastOffline;
            p.SeenVersion = NewestVersion;
            return new JsonObject { ["uid"] = p.Uid, ["offlineEarning"] = p.LastOffline.ToString(), ["reward"] = 0, ["qq"] = "10001" };
        }

        /// <summary>Starts a new day for the player: daily counters, tasks, spins and mines reset.</summary>
        private void Today(Player p)
        {
            if (p.Day == Day())
            {
                return;
            }
            p.LoginDays = p.Day == Day(-1) ? p.LoginDays + 1 : 1;
            p.Day = Day();
            p.Chests = p.Events = p.FreeUsed = p.Videos = p.TodayDiamond = 0;
            p.Spins = SpinsPerDay;
            p.SignDoubled = p.WithdrewToday = false;
            p.Progress.Clear();
            p.Mines.Clear();
            foreach (var t in Table("task").Where(t => I(t, "Type") == 1))
            {
                p.TaskStatus.Remove(I(t, "Id"));
            }
            Progress(p, 1, 1);
        }

        private JsonNode UserInfo(Call c)
        {
            var p = c.P;
            bool bonus = p.BonusLevel != 0 && p.DigitId == 0;
            return new JsonObject
            {
                ["ali_account"] = p.AliAccount,
                ["ali_nickname"] = p.AliNickname,
                ["nickname"] = p.Nickname,
                ["phone"] = p.Phone,
                ["upperFishId"] = p.Upper,
                ["level"] = CertificateLevel(p.Upper),
                ["isBiXiang"] = 0,
                ["treasureNumber"] = p.Chests,
                ["boxNumber"] = p.Events,
                ["todayDiamond"] = p.TodayDiamond,
                ["loginDays"] = p.LoginDays,
                ["box"] = new JsonObject { ["each"] = ChestInterval, ["todayUpper"] = ChestsPerDay },
                ["event"] = new JsonObject { ["todayUpper"] = EventsPerDay },
                ["divide"] = new JsonObject { ["apprentice"] = ApprenticeShare, ["disciple"] = DiscipleShare },
                ["signature"] = p.Signature,
                ["diamond"] = p.Diamond,
                ["allDiamond"] = p.AllDiamond,
                ["jinbi"] = p.Coins.ToString(),
                ["diamond_division"] = p.Division,
                ["wx_openid"] = p.WxOpenid,
                ["wx_nickname"] = p.WxNickname,
                ["avatar"] = p.Avatar,
                ["wx_unionid"] = p.WxUnionid,
                ["speedTime"] = p.SpeedTime > Now ? p.SpeedTime.ToString() : "0",
                ["poolFishes"] = new JsonArray(p.Pool.Select(f => (JsonNode)new JsonObject { ["fish_id"] = f.Level, ["is_moving"] = F(f.Moving), ["id"] = f.Id }).ToArray()),
                ["bonusFish"] = bonus ? new JsonObject { ["bonusFishId"] = p.BonusLevel, ["endTimeStamp"] = p.BonusEnd, ["bonusEarning"] = p.BonusEarning, ["beginTimeStamp"] = p.BonusBegin } : null,
                ["bonusDigitFish"] = p.DigitId != 0 ? new JsonObject { ["digitId"] = p.DigitId, ["endTimeStamp"] = p.DigitEnd } : null,
                ["fishes"] = new JsonArray(p.BuyTimes.Select(b => (JsonNode)new JsonObject { ["fish_id"] = b.Key, ["buy_times"] = b.Value }).ToArray()),
                ["invite"] = new JsonObject { ["url"] = InviteUrl(p), ["images"] = new JsonArray(BaseUrl + "/img/share1.png", BaseUrl + "/img/share2.png") },
                ["honor"] = new JsonObject { ["isShow"] = 0, ["url"] = BaseUrl + "/page/honor", ["androidIsShow"] = 0, ["iOSIsShow"] = 0 },
                ["timeInterval"] = new JsonObject { ["min"] = 30, ["max"] = 60 },
                ["free"] = new JsonObject { ["upper"] = FreePerDay, ["hasTimes"] = p.FreeUsed },
                ["bonusFishEarning"] = Math.Round(p.BonusCash, 2),
                ["bonusShow"] = 1,
                ["bixiangUpdateUrl"] = BaseUrl + "/page/bixiang",
                ["video"] = new JsonObject { ["max"] = VideoGap, ["min"] = VideoGap },
                ["leftTimes"] = VideosPerDay - p.Videos,
                ["redEnvelop"] = new JsonObject { ["isShow"] = 1, ["url"] = BaseUrl + "/page/redenvelop" },
                ["ad"] = new JsonObject { ["title"] = "广告加载中，请稍候", ["timeout"] = 5 },
                ["fullScreenAd"] = new JsonObject { ["task"] = FullScreenChance, ["lottery"] = FullScreenChance },
                ["gifts"] = new JsonArray(p.Gifts.Select(g => (JsonNode)new JsonObject { ["giftId"] = g.Id, ["type"] = g.Type, ["giftNum"] = g.Num }).ToArray()),
                ["uTimes"] = 20,
                ["channelRevenueToday"] = p.Channel ? Earned(p, Day()) : 0,
                ["channelRevenue"] = p.Channel ? p.Division : 0,
            };
        }

        private string InviteUrl(Player p) => BaseUrl + "/invite?uid=" + p.Uid;

        private JsonNode Heart(Call c)
        {
            var p = c.P;
            bool update = p.SeenVersion != NewestVersion;
            p.SeenVersion = NewestVersion;
            return new JsonObject
            {
                ["isUpdate"] = F(update),
                ["drop"] = new JsonObject { ["isDrop"] = F(Maintenance != null), ["content"] = Maintenance ?? "", ["title"] = "停服维护" },
                ["notice"] = new JsonObject { ["isNotice"] = F(Notice != null), ["content"] = Notice ?? "", ["title"] = "公告", ["closeTime"] = 5 },
            };
        }

        private JsonNode UpdateCoin(Call c)
        {
            // Coins are counted by the game (fish earn them as they swim); the server keeps the last total.
            c.P.Coins = BigInteger.TryParse(c.Str("coin").Split('.')[0], out var coins) && coins >= 0 ? coins : throw new Refusal(400, "参数错误：coin");
            return null;
        }

        private JsonNode Medal(Call c)
        {
            _ = c.P;
            var best = _players.Values.OrderByDescending(x => x.Upper).First();
            bool show = best.Upper > 1;
            return new JsonObject
            {
                ["status"] = F(show),
                ["title"] = "勋章礼包",
                ["gift_desc"] = "每日登录即可领取勋章礼包",
                ["horse_race_lamp_desc"] = show ? "恭喜 " + best.Nickname + " 养成了 " + S(Row("fish", "LV", best.Upper), "Name") : "",
            };
        }

        private JsonNode Ad(Call c)
        {
            var p = c.P;
            if (c.Opt("q") != "1")
            {
                p.Videos = Math.Min(p.Videos + 1, VideosPerDay);
                Progress(p, 11, 1);
            }
            return new JsonObject { ["leftTimes"] = VideosPerDay - p.Videos };
        }

        private static bool IsPhone(string phone) => phone.Length == 11 && phone.StartsWith("1") && phone.All(char.IsDigit);

        private JsonNode Sms(Call c)
        {
            string phone = c.Str("phone");
            if (!IsPhone(phone))
            {
                throw new Refusal(400, "请输入合法的手机号");
            }
            string code = _random.Next(1000, 10000).ToString();
            _smsCodes[phone] = code;
            Log("SMS code for " + phone + ": " + code);
            return new JsonObject { ["salt"] = code };
        }

        private JsonNode BindPhone(Call c)
        {
            var p = c.P;
            CheckCode(c);
            if (ByPhone(c.Str("phone")) is Player other && other != p)
            {
                throw new Refusal(400, "该手机号已绑定其他账号");
            }
            p.Phone = c.Str("phone");
            return null;
        }

        private JsonNode Bind(Call c, Action<Player> set)
        {
            set(c.P);
            return null;
        }
    }
}
