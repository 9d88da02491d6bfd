using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Proportion01 to Proportion04 are entry counts in the pool that GameManager.GetCardNumber builds.
/// They sum to 100, so each one reads as a percent: +1 80, -1 10, 2 five, -2 five. Raising any of
/// them shrinks the share of the others.
/// </summary>
public class GameStaticData
{
    /// <summary>
    /// This is a const, while ServerUrl is a static field, so only the server address can be
    /// reassigned at run time.
    /// </summary>
    public const string StorePath = "https://play.google.com/store/apps/details?id=com.torvedor.BlockPuzzle";

    /// <summary>
    /// 邮件服务器地址（启动程序与测试按设置指向本机）
    /// </summary>
    public static string ServerUrl = "http://203.0.113.10:8080/web";

    /// <summary>
    /// 主题类型
    /// </summary>
    public const int NormalSkin = 1;

    /// <summary>
    /// 复活按钮出现的次数
    /// </summary>
    public const int ReviveCount = 2;

    /// <summary>
    /// 去除广告
    /// </summary>
    public const string Notads = "mp_removeads";

    /// <summary>
    /// 订阅
    /// </summary>
    public const string Subscribe = "cb_subscribe";


    /// <summary>
    /// 谷歌最高级别
    /// </summary>
    public const string LevelGameCenter = "torvedor_mergeplus_highlevel";

    /// <summary>
    /// 谷歌最高分数
    /// </summary>
    public const string ScoreGameCenter = "torvedor_mergeplus_highscore";

    /// <summary>
    /// 谷歌合并最大数字
    /// </summary>
    public const string NumberGameCenter = "torvedor_mergeplus_highnumber";

    /// <summary>
    /// 商品一七日礼包
    /// </summary>
    public const string ShopItem01 = "gems1";

    /// <summary>
    /// 商品二月礼包
    /// </summary>
    public const string ShopItem02 = "gems2";

    /// <summary>
    /// 商品三终生礼包
    /// </summary>
    public const string ShopItem03 = "gems3";

    /// <summary>
    /// 宝箱
    /// </summary>
    public const string GemFactory = "gembox";

    /// <summary>
    /// 周订阅
    /// </summary>
    public const string WeekSubscribe = "week_subscribe";

    /// <summary>
    /// 月订阅
    /// </summary>
    public const string MonthSubscribe = "month_subscribe";


    /// <summary>
    /// 复活补充时间
    /// </summary>
    public const float ReviceTimes = 6f;

    /// <summary>
    /// 闭环复活补充时间
    /// </summary>
    public const float ReviceCloseTimes = 2f;

    /// <summary>
    /// 开局赠送token
    /// </summary>
    public const int GiveToken = 20;

    /// <summary>
    /// 第一次复活花费的token
    /// </summary>
    public const int FirstRevivePrice = 15;

    /// <summary>
    /// 第二次复活花费的token
    /// </summary>
    public const int SecondRevivePrice = 25;

    /// <summary>
    /// 锤子花费的token
    /// </summary>
    public const int HammerPrice = 10;

    /// <summary>
    /// 彩虹花费的token
    /// </summary>
    public const int RainbowPrice = 20;

    /// <summary>
    /// 抽奖花费的token
    /// </summary>
    public const int LotteryPrice = 2;

    /// <summary>
    /// 挑战第一次复活花费token
    /// </summary>
    public const int ChallengeFirstRevivePrice = 30;



    /// <summary>
    /// 每五关对话框间头弹出广告
    /// </summary>
    public const int LevelUpInterstitialLevel = 5;

    /// <summary>
    /// 抽奖面板出现的关卡等级
    /// </summary>
    public const int LotteryLevel = 2;

    /// <summary>
    /// 宝箱出现的关卡
    /// </summary>
    public const int GemFactoryLevel = 5;

    /// <summary>
    /// 订阅按钮出现的关卡
    /// </summary>
    public const int SubscribeLevel = 15;

    /// <summary>
    /// 商品一砖石个数
    /// </summary>
    public const int ShopItemDiamond01 = 80;

    /// <summary>
    /// 商品二砖石个数
    /// </summary>
    public const int ShopItemDiamond02 = 200;

    /// <summary>
    /// 商品三砖石个数
    /// </summary>
    public const int ShopItemDiamond03 = 400;

    /// <summary>
    /// 订阅赠送砖石个数
    /// </summary>
    public const int SubscribeGive = 50;

    /// <summary>
    /// mergeplus分享的内容
    /// </summary>
    public static readonly string[] msgArr = { "I am playing Merge Plus Now,Join us!", "WOW,I Got {0} Scores,Come to Play with me!", "I am the high ranking on the leaderboard of this,Let's play together!" };

    /// <summary>
    /// 教程的文字
    /// </summary>
    public const string CourseTips = "You know how to play,right? \nTry to get 20!\n\n\n\nTap to continue";

    /// <summary>
    /// 没有地方置换牌的文字
    /// </summary>
    public const string FillTips = "Your number blocks are full\n\n\n\nTap to continue";


    /// <summary>
    /// 开局展示的插排广告间隔
    /// </summary>
    public const int InterstitialInterval = 300;

    /// <summary>
    /// 对话框间头弹出广告间隔
    /// </summary>
    public const int LevelUpInterstitialInterval = 600;

    /// <summary>
    /// 免费奖励间隔
    /// </summary>
    public const int FreeInterval = 600;

    /// <summary>
    /// 免费奖励
    /// </summary>
    public const int FreeReward = 1;

    /// <summary>
    /// 合成奖励
    /// </summary>
    public const int MergeReward = 1;

    /// <summary>
    /// 升级奖励
    /// </summary>
    public const int LevelUpReward = 1;

    /// <summary>
    /// 置换数量
    /// </summary>
    public const int FillCount = 1;

    /// <summary>
    /// 合并列数
    /// </summary>
    public const int MergeColumn = 5;

    /// <summary>
    /// 合并行数
    /// </summary>
    public const int MergeLine = 5;

    /// <summary>
    /// 数字卡片个数
    /// </summary>
    public const int CardCount = 5;

    /// <summary>
    /// 数字最大值
    /// </summary>
    public const int MaxNumber = 50;

    /// <summary>
    /// 判断合并的最小数量
    /// </summary>
    public const int MinMergeCount = 3;

    /// <summary>
    /// 初始数字的最小值
    /// </summary>
    public const int InitNumberMin = 1;

    /// <summary>
    /// 初始数字的最大值
    /// </summary>
    public const int InitNumberMax = 5;

    #region 特殊数字配置
    /// <summary>
    /// 出现普通数字相加卡片的几率
    /// </summary>
    public const int Proportion01 = 80;

    /// <summary>
    /// 加1卡片是数字几
    /// </summary>
    public const int CardNumber01 = 1;

    /// <summary>
    /// 出现普通数字相减卡片的几率
    /// </summary>
    public const int Proportion02 = 10;

    /// <summary>
    /// 减1卡片是数字几
    /// </summary>
    public const int CardNumber02 = -1;

    /// <summary>
    /// 出现数字相乘得出来的卡片几率
    /// </summary>
    public const int Proportion03 = 5;

    /// <summary>
    /// 2卡片是数字几
    /// </summary>
    public const int CardNumber03 = 2;

    /// <summary>
    /// 出现数字相除得出来的卡片几率
    /// </summary>
    public const int Proportion04 = 5;

    /// <summary>
    /// 2卡片是数字几
    /// </summary>
    public const int CardNumber04 = -2;
    #endregion

    #region 新手教程配置
    /// <summary>
    /// 初始数字列表
    /// </summary>
    public static readonly List<List<int>> CourseNumbers = new List<List<int>> {
        new List<int>{ 3, 2, 3, 1, 2 },
        new List<int>{ 2 ,5 ,1 ,4 ,5 },
        new List<int>{ 5 ,3 ,1 ,3 ,1 },
        new List<int>{ 1 ,4 ,2 ,1 ,5 },
        new List<int>{ 4 ,2 ,4 ,2 ,4 }
    };

    /// <summary>
    /// 初始牌子列表
    /// </summary>
    public static readonly List<int> CourseCards = new List<int> { 1, 1, 1, 1, 1 };
    #endregion


    /// <summary>
    /// 游戏中插播广告的最小分数
    /// </summary>
    public const int AdButtonShowScore = 1000;

    /// <summary>
    /// 抽出钻石的最小步数
    /// </summary>
    public const int DiamondMinStep = 25;

    /// <summary>
    /// 抽出钻石的最大步数
    /// </summary>
    public const int DiamondMaxStep = 35;

    /// <summary>
    /// 显示弹出广告的步数
    /// </summary>
    public const int CarryMinCount = 5;

    /// <summary>
    /// 抽取的碎片个数
    /// </summary>
    public const int GetDebrisCount = 5;

    /// <summary>
    /// 宝箱碎片时间间隔
    /// </summary>
    public const int DebrisInterval = 60;

    /// <summary>
    /// 抽出碎片的合成组合的最小步数
    /// </summary>
    public const int ChainMinStep = 4;

    /// <summary>
    /// 碎片上限
    /// </summary>
    public const int DebrisMaxCount = 200;

    /// <summary>
    /// 碎片一的个数
    /// </summary>
    public const int DebrisCount01 = 1;

    /// <summary>
    /// 哪个数字对应碎片一
    /// </summary>
    public const int DebrisNumber01 = 1;

    /// <summary>
    /// 碎片二的个数
    /// </summary>
    public const int DebrisCount02 = 2;

    /// <summary>
    /// 哪个数字对应碎片二
    /// </summary>
    public const int DebrisNumber02 = 3;

    /// <summary>
    /// 碎片三的个数
    /// </summary>
    public const int DebrisCount03 = 3;

    /// <summary>
    /// 哪个数字对应碎片三
    /// </summary>
    public const int DebrisNumber03 = 6;

    /// <summary>
    /// 碎片加倍获得的时间
    /// </summary>
    public const float DebrisDoubleTimes = 20f;

    /// <summary>
    /// 开始收集的皮肤高度
    /// </summary>
    public const int CollectUnLockCount = 100;

    /// <summary>
    /// 无广告激活浮标开始的次数
    /// </summary>
    public const int NoadsTipsGameCount = 10;

    /// <summary>
    /// 无广告激活浮标开始的关卡
    /// </summary>
    public const int NoadsTipsLevel = 20;

    /// <summary>
    /// 周挑战最大的关卡数
    /// </summary>
    public const int WeekChallengeCount = 21;

    /// <summary>
    /// 周挑战第一次的领奖关卡
    /// </summary>
    public const int WeekChallengeReceive1 = 6;

    /// <summary>
    /// 周挑战第二次的领奖关卡
    /// </summary>
    public const int WeekChallengeReceive2 = 12;

    /// <summary>
    /// 周挑战第三次的领奖关卡
    /// </summary>
    public const int WeekChallengeReceive3 = 18;

    /// <summary>
    /// 周挑战第一次的领奖天数
    /// </summary>
    public const int WeekChallengeReward1 = 6;

    /// <summary>
    /// 周挑战第二次的领奖天数
    /// </summary>
    public const int WeekChallengeReward2 = 12;

    /// <summary>
    /// 周挑战第三次的领奖天数
    /// </summary>
    public const int WeekChallengeReward3 = 24;
}
