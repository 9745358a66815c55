// Stands in for the game's server: one player's state as that server keeps it (in memory).
using System.Collections.Generic;
using System.Numerics;

namespace GameServer
{
    internal sealed class Fish
    {
        public string Id;
        public int Level;
        public bool Moving;
    }

    internal sealed class Gift
    {
        public string Id;
        public int Type;
        public int Num;
    }

    internal sealed class Mine
    {
        public long Begin;
        public int Left;
    }

    internal sealed class Record
    {
        public string Date;
        public long Time;
        public string Channel;
        public string Account;
        public double Amount;
        public int Status;
        public string From;
        public int Level;
    }

    internal sealed class Player
    {
        public string Uid, Imei = "", Phone = "", WxOpenid = "", WxUnionid = "", WxNickname = "", QqOpenid = "", QqNickname = "";
        public string AliAccount = "", AliNickname = "", Nickname, Signature = "", Avatar, Source = "", Teacher;
        public long Created, LastSeen;
        public string SeenVersion;
        public BigInteger Coins;
        public long Diamond, AllDiamond, Division;
        public List<Fish> Pool = new List<Fish>();
        public int NextFish, Upper = 1;
        public Dictionary<int, int> BuyTimes = new Dictionary<int, int>();
        public long SpeedTime;
        public List<Gift> Gifts = new List<Gift>();
        public int NextGift;
        // Diamond bonus (BonusLevel != 0) and digit bonus (DigitId != 0) running in the pool.
        public int BonusLevel, DigitId;
        public long BonusBegin, BonusEnd, DigitEnd;
        public double BonusEarning, DigitEarning, BonusCash;
        public int BonusCount, WhaleStatus;
        public BigInteger LastOffline;
        public int LastUnlockReward, LastChestType;
        public double LastChestReward;
        public double[] Digits = new double[3];
        public List<Record> BonusRecords = new List<Record>();
        public string Meeting;
        public List<Record> DigitRecords = new List<Record>();
        public List<Record> Withdrawals = new List<Record>();
        public HashSet<double> NewCashUsed = new HashSet<double>();
        public List<Record> PupilEarnings = new List<Record>();
        public int Stage = 1;
        public long StageEarning;
        public bool Channel;
        // Daily state, reset by StandInServer.Today on the first call of a day.
        public string Day, SignDay;
        public int LoginDays, SignDays, Chests, Events, FreeUsed, Videos, Spins, SignReward, TodayDiamond;
        public bool SignDoubled, WithdrewToday, TShirt;
        public Dictionary<int, int> Progress = new Dictionary<int, int>();
        public Dictionary<int, int> TaskStatus = new Dictionary<int, int>();
        public Dictionary<int, Mine> Mines = new Dictionary<int, Mine>();
    }
}
