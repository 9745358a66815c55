/*
 * Distribution channels a build can be tagged with. appstore and IOS are separate members,
 * followed by J-coded and then S-coded channels. Values count from 0 in declaration order, so
 * reordering changes any stored or compared integer.
 */
using UnityEngine;

public enum Channel
{
	appstore,	// appstore
	J1001,		// 应用宝安卓 
	IOS,		// 苹果
	J1002,		// 9G游戏
	J1003,		// OPPO游戏
	J1004,		// 华为游戏
	J1005,		// 小米游戏
	J1006,		// 竞技世界(拇指玩)
	J1007,		// vivo游戏
	J1008,		// 魅族
	J1009,		// 三星
	J1010,		// 斗鱼游戏
	J1011,		// 37wan 
	J1012,		// 百度游戏 
	J1013,		// JRTT
	J1014,		// 优酷游戏 
	J1015,		// UC九游
	S1001,		// 爱酷玩游戏
	S1002,		// 安趣
	S1003,		// 邦溪尔
	S1004,		// 呆呆
	S1005,		// 点乐
	S1006,		// 非凡
	S1007,		// 光聚
	S1008,		// 鸿芯翼
	S1009,		// 火麟
	S1010,		// 金哆啦
	S1011,		// 金河马
	S1012,		// 捷鸥
	S1013,		// 空白
	S1014,		// 空白
	S1015,		// 快捷方式  关闭
	S1016,		// 快聊乐
	S1017,		// 迷迭宫
	S1018,		// 马里奥
	S1019,		// 美贝果 
	S1020,		// 闪电闪电
	S1021,		// 神游科技
	S1022,		// 搜神
	S1023,		// 天举世纪
	S1024,		// 天星聚
	S1025,		// 网易云官网
	S1026,		// 西梦网络 
	S1027,		// 羲和团
	S1028,		// 小飞龙
	S1029,		// 新天地
	S1030,		// 锌游 
	S1031,
	S1036,
	S1046
}
