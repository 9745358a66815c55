/// <summary>
/// Collects, as compile-time string constants, the host name and the full HTTPS address of each
/// server endpoint, grouped by the path segment after /api/ such as user, fish, coin, task, mining,
/// pupil, withdraws, bonus and digit. Each address spells out its host literally instead of being
/// built from HostAdrs, so moving to another server means editing every string here. Because these
/// are const fields, C# copies their values into any assembly that reads them, so such assemblies
/// must be recompiled after a change.
/// </summary>
public class NetConstant
{
	/// <summary>
	/// Bare host name with no scheme or path; none of the addresses below are composed from it, so
	/// it has to be kept in step with them by hand.
	/// </summary>
	public const string HostAdrs = "game-api.example";

	public const string CS_VersionCheck = "https://game-api.example/api/user/version"; //主域名/user/version
	public const string CS_ConfigAdr = "https://game-api.example/api/user/resource"; //配置二级域名
	public const string CS_ConfCheck = "https://game-api.example/api/user/resVersion"; //配置二级域名/user/resVersion

	public const string CS_PhoneCheck = "https://game-api.example/api/user/isBindingPhone"; //是否绑定手机

	public const string CS_Activity = "https://game-api.example/api/user/activity"; //活动

	public const string CS_Announce = "https://game-api.example/api/user/notice"; //公告

	public const string CS_Login = "https://game-api.example/api/user/login"; //用户登录
	public const string CS_GetUserInfo = "https://game-api.example/api/user/getUserInfo"; //获取用户信息

	public const string CS_Heart = "https://game-api.example/api/user/heart"; //在线心跳
	public const string CS_Video = "https://game-api.example/api/user/ad"; //播放广告视频次数

	/// <summary>
	/// These two sit under /api/Synchro/ rather than /api/fish/, unlike the gift box call that
	/// follows.
	/// </summary>
	public const string CS_Whale = "https://game-api.example/api/Synchro/firstGet"; //领白鲸
	public const string CS_GetBonusFish = "https://game-api.example/api/Synchro/giveRedFish"; //领红包鱼
	public const string CS_GetGiftbox = "https://game-api.example/api/fish/addGift"; //领礼物盒

	public const string CS_PMD = "https://game-api.example/api/user/medal"; //appstore消息列表

	/// <summary>
	/// The free and paid purchase calls differ only in their last segment, add versus buy.
	/// </summary>
	public const string CS_BuyFishFree = "https://game-api.example/api/fish/add"; //免费购买一只小鱼
	public const string CS_BuyFish = "https://game-api.example/api/fish/buy"; //购买一只小鱼

	/// <summary>
	/// Several actions come as a pair whose second address appends Double to the last path segment,
	/// as here and for box, randEvent, sign and openBox; the wish and task doubles instead use a
	/// bare double segment.
	/// </summary>
	public const string CS_FishCom = "https://game-api.example/api/fish/combine"; // 小鱼合体
	public const string CS_FishComDouble = "https://game-api.example/api/fish/combineDouble"; //鱼合体翻倍
	public const string CS_SellFish = "https://game-api.example/api/fish/recycle"; //卖一只小鱼
	public const string CS_FishMove = "https://game-api.example/api/fish/moving"; //小鱼移动
	public const string CS_Meeting = "https://game-api.example/api/fish/meeting"; //鱼碰撞

	public const string CS_UpdateCoin = "https://game-api.example/api/user/updateCoin"; //修复首充金币异常问题

	public const string CS_OfflineDouble = "https://game-api.example/api/coin/offlineEarning"; //离线收益双倍

	public const string CS_FreeCoin = "https://game-api.example/api/coin/add"; //免费金币

	public const string CS_Box = "https://game-api.example/api/coin/box"; //3折宝箱
	public const string CS_BoxDouble = "https://game-api.example/api/coin/boxDouble"; //宝箱双倍

	public const string CS_Event = "https://game-api.example/api/coin/randEvent"; //幸运生物

	public const string CS_EventDouble = "https://game-api.example/api/coin/randEventDouble"; //幸运生物翻倍

	public const string CS_Honor = "https://game-api.example/api/wish/reward"; //成就

	public const string CS_HonorDouble = "https://game-api.example/api/wish/double"; //成就双倍

	public const string CS_Sign = "https://game-api.example/api/coin/sign"; //签到
	public const string CS_SignDouble = "https://game-api.example/api/coin/signDouble"; //签到双倍

	public const string CS_Task = "https://game-api.example/api/task/index"; //任务列表
	public const string CS_TaskReceive = "https://game-api.example/api/task/receive"; //任务领取奖励
	public const string CS_TaskDouble = "https://game-api.example/api/task/double"; //每日任务翻倍

	/// <summary>
	/// Both lottery calls sit under /api/turntable/, so the path does not echo the Lottery constant
	/// names.
	/// </summary>
	public const string CS_Lottery = "https://game-api.example/api/turntable/index"; //幸运抽奖
	public const string CS_LotteryCoin = "https://game-api.example/api/turntable/turntableCoin"; //幸运抽奖添加金币

	public const string CS_MiningIndex = "https://game-api.example/api/mining/index"; //挖矿首页
	public const string CS_Mining = "https://game-api.example/api/mining/pick"; //一次挖矿
	public const string CS_MineRec = "https://game-api.example/api/mining/receive"; //挖矿领取

	public const string CS_ApprienIndex = "https://game-api.example/api/pupil/index"; //徒弟首页
	public const string CS_App = "https://game-api.example/api/pupil/pop"; //徒弟翻倍
	public const string CS_Stage = "https://game-api.example/api/pupil/stageAdd"; //徒弟达成新节点奖励
	public const string CS_AppList = "https://game-api.example/api/pupil/inviteLists"; //邀请记录
	public const string CS_AppEarnList = "https://game-api.example/api/pupil/earningLists"; //邀请列表
	public const string CS_AppDetail = "https://game-api.example/api/pupil/earningDetail"; //邀请详情
	public const string CS_UpgradeChannel = "https://game-api.example/api/pupil/upgradeChannel"; //升级徒弟到考核通道

	public const string CS_CashPage = "https://game-api.example/api/withdraws/cashPage"; //余额提现01
	public const string CS_CashIndex = "https://game-api.example/api/withdraws/index"; //余额提现02
	public const string CS_CashRequest = "https://game-api.example/api/withdraws/confirm"; //余额提现03

	public const string CS_Phone = "https://game-api.example/api/user/phone"; //手机绑定
	public const string CS_WX = "https://game-api.example/api/user/wechat"; //微信绑定
	public const string CS_QQ = "https://game-api.example/api/user/qq"; //QQ绑定
	public const string CS_Alipay = "https://game-api.example/api/user/alipay"; // 支付宝绑定
	public const string CS_SMS = "https://game-api.example/api/sms/index"; //短信发送

	public const string CS_Nick = "https://game-api.example/api/user/nickname"; //昵称设置
	public const string CS_ModifySign = "https://game-api.example/api/user/signature"; //编辑签名

	public const string CS_BounsFish = "https://game-api.example/api/bonus/index"; //点击红包鱼的请求
	public const string CS_BonusList = "https://game-api.example/api/bonus/lists"; //红包鱼记录
	/// <summary>
	/// Although tied to the bonus and digit features, these two crediting calls live under
	/// /api/fish/, not /api/bonus/ or /api/digit/.
	/// </summary>
	public const string CS_BonusAdd = "https://game-api.example/api/fish/addBonusEarning"; //红包鱼收益到账
	public const string CS_DigitAdd = "https://game-api.example/api/fish/addBonusDigitEarning"; //点击数字鱼到账

	public const string CS_AdCtrl = "https://game-api.example/api/advertisement/index"; //广告配置表

	public const string CS_MyAssets = "https://game-api.example/api/digit/index"; //我的数字资产数字鱼信息
	public const string CS_MyDigit = "https://game-api.example/api/digit/lists"; //我的数字资产的列表
	public const string CS_DigitDetail = "https://game-api.example/api/digit/details"; //数字货币记录中的某个收益记录的详细数据

	/// <summary>
	/// Addresses the user revenue endpoint; its name does not echo the path, so match it by the
	/// URL.
	/// </summary>
	public const string CS_InviteTips = "https://game-api.example/api/user/revenue";

	/// <summary>
	/// Unlike every other entry this is an HTML page on a separate CDN host rather than an /api/
	/// call, and it already carries a query string, so any extra parameter must be joined with an
	/// ampersand, not a question mark.
	/// </summary>
	public const string CS_BxIntro = "https://img.cdn.example/html/bxvalue.html?bxvalue=1&xxx"; //宝箱增加价值的说明接口

	/// <summary>
	/// The V2 box pair uses openBox and openBoxDouble under /api/coin/, alongside the box and
	/// boxDouble paths still declared above.
	/// </summary>
	public const string CS_BoxV2 = "https://game-api.example/api/coin/openBox"; //免费宝箱开启，取代旧宝箱
	public const string CS_BoxDoubleV2 = "https://game-api.example/api/coin/openBoxDouble"; //开启双倍宝箱，取代旧宝箱
}
