/*
 * Analytics event keys, each tied by its comment to the player action or screen that fires it.
 * Values count from 0 in declaration order, so inserting a member shifts the number of every later
 * one.
 */
using UnityEngine;


public enum Anlytics 
{
    lucky,               //点击幸运勇士
    reward_video,        //看奖励视频
    Withdrawal_03,       //点击0.3元提现
    Click_to_mine,       //点击一键挖矿
    wechat,              //点击微信
    Enter_mining,        //进入挖矿界面时
    link_phone,          //点击关联手机号
    Click_Treasure_chest, //点击无宝箱
    Click_speed, //进入鱼塘点击加速
    loading,     //获取开关超时进入白包
    Drift_bottle_cleanfree,//免费清扫成功
    Double_rewards_newfish,//点击双倍领取新鱼鱼券
    Click_Buy_fast,//点击购买页的加速
    get_bonus,//播放视频获得彩金弹框的渠道1
    Click_Drift_bottle,//捡漂流瓶
    Click_collect_minerals,//点击去挖矿
    Click_Treasure_chest_2X,//点击2倍宝箱领取
    share_wechat,//点击分享
    Drif_bottle_clean_Diamonds, //点击钻石开始扫描
}
