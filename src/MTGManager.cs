/*
 * Shared game enums covering task kinds, service status, fish item behavior, sign-in reward state,
 * login methods and reward screens. Most count from 0, so the first member is each one's default;
 * TaskType is numbered explicitly instead.
 */
using UnityEngine;

/// <summary>
/// Explicit numbers 1 to 12 mean a zero value names no task.
/// </summary>
public enum TaskType
{
    Login = 1,    // 登录
	Upgrade = 2,  // 升级/战力
	Composed = 3, // 合成
	BuyFish = 4,  // 购买鱼
	FullFish = 5, // 收满鱼
	Chest = 6, // 宝箱
	Event = 7, // 活动
	SellFish = 8, // 卖鱼
	Lottory = 9, // 抽奖
	OffVideo = 10, // 离线宝箱视频
	VideoAd = 11, // 视频广告
	UnlockLevel = 12, // 解锁等级
}

/// <summary>
/// Maintain is 0, so an unset status reads as maintenance.
/// </summary>
public enum AnnounceStatu
{
    Maintain,    // in service wait for open
    Announce    // open 
}

public enum FishItemType
{ 
    Game, // game ad
    Run,  // just effect
    Shop, // shop sell fish
    Bonus // just effect and have diffrent sound
}

public enum SignStatus
{
    UnReach,
    Reach,
    Doubled,
}

/// <summary>
/// Guest is 0, so an unset login method reads as guest.
/// </summary>
public enum LoginMethod
{
    Guest ,
    Phone ,
    QQ ,
    WX,
    ZFB 
};

/// <summary>
/// Values run from CaseCoin as 0 to DigitBonus as 13.
/// </summary>
public enum RewardUIType
{
    CaseCoin  ,// 看视频获得钱+宝箱钱
    NormalCoin,//钱（视频双倍+开箱双倍
    SpeedUp   ,// 加速
    Diamond_Invite,// 邀请 获得钻石
    Diamond_Normal,// 活动 眼睛  等钻石奖励
    OffLine_Coin,// 离线收益 视频1
    Free_Coin ,// 白金抽奖奖励
    Diamond_Apprentice,// 领取师徒绑定
    Lottery ,// 抽奖加金币
    NewFish  ,// 新鱼鱼券+视频
    BonusFish,// 彩金鱼+视频
    Diamond_Bonus,//钻石彩金（今日收获=》
    Combine_Failed,
    DigitBonus ,// 数字权限
}
