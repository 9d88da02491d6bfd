/*
 * Holds game configuration tables as static dictionaries keyed by id, with lookups that return
 * null when a table is unset or has no match. LoadData fills the tables and must run before the
 * getters, or they return null. Each table has two kinds of getter: one reads the dictionary key
 * directly, and the other scans every entry and returns the first whose field matches.
 */
using System.Collections.Generic;

public class GameStaticDataManager
{
    /// <summary>
    /// 音效静态数据存储容器
    /// </summary>
    public static Dictionary<int, AudioData> audioDataDic;

    /// <summary>
    /// 关卡静态数据存储容器
    /// </summary>
    public static Dictionary<int, LevelData> levelDataDic;

    /// <summary>
    /// 主题静态数据存储容器
    /// </summary>
    public static Dictionary<int, SkinData> skinDataDic;

    /// <summary>
    /// 挑战静态数据存储容器
    /// </summary>
    public static Dictionary<int, ChallengeData> challengeDataDic;

    /// <summary>
    /// 商城静态数据存储容器
    /// </summary>
    public static Dictionary<int, GameShopData> shopDataDic;

    /// <summary>
    /// 每日签到静态数据存储容器
    /// </summary>
    public static Dictionary<int, DailyRewardData> dailyRewardDataDic;

    /// <summary>
    /// 特效静态数据存储容器
    /// </summary>
    public static Dictionary<int, EffectData> effectDataDic;

    /// <summary>
    /// Replaces each table with whatever its loader returns. shopDataDic and effectDataDic are not
    /// assigned here, so their getters return null until something else sets them.
    /// </summary>
    public static void LoadData()
    {
        audioDataDic = AudioDataLoad.LoadAll();
        levelDataDic = LevelDataLoad.LoadAll();
        skinDataDic = SkinDataLoad.LoadAll();
        challengeDataDic = ChallengeDataLoad.LoadAll();
        dailyRewardDataDic = DailyRewardDataLoad.LoadAll();
    }

    /// <summary>
    /// 获得音效静态数据,通过ID
    /// </summary>
    /// <param name="_id">id</param>
    /// <returns>音效静态数据</returns>
    public static AudioData GetAudioDataBaseID(int _id)
    {
        // The key is checked before indexing because the indexer throws KeyNotFoundException on a
        // missing id; every by-ID getter uses this pattern.
        if (audioDataDic == null || !audioDataDic.ContainsKey(_id))
        {
            return null;
        }
        return audioDataDic[_id];
    }

    /// <summary>
    /// 获得音效静态数据,通过索引
    /// </summary>
    /// <param name="_index">索引</param>
    /// <returns>音效静态数据</returns>
    public static AudioData GetAudioDataBaseIndex(int _index)
    {
        if (audioDataDic == null)
        {
            return null;
        }
        AudioData _return = null;
        // The scan visits all entries, so its cost grows with the size of the table. If two
        // entries share an Index, the one met first in Dictionary enumeration order wins, and
        // Dictionary does not promise that this is insertion order.
        foreach (int id in audioDataDic.Keys)
        {
            // _return only holds the current candidate; when the scan finds no match, the method
            // returns null, not the last entry it checked.
            _return = audioDataDic[id];
            if (_return.Index == _index)
            {
                return _return;
            }
        }
        return null;
    }

    /// <summary>
    /// 获得商城静态数据,通过索引
    /// </summary>
    /// <param name="_index">索引</param>
    /// <returns>商城静态数据</returns>
    public static GameShopData GetShopDataBaseIndex(int _index)
    {
        if (shopDataDic == null)
        {
            return null;
        }
        GameShopData _return = null;
        // This is the same scan as the audio lookup. It matches on the entry's Index field, not on
        // the dictionary key, and the two can hold different values.
        foreach (int id in shopDataDic.Keys)
        {
            _return = shopDataDic[id];
            if (_return.Index == _index)
            {
                return _return;
            }
        }
        return null;
    }
    /// <summary>
    /// 获得商城静态数据,通过内购码
    /// </summary>
    /// <param name="_index">内购码</param>
    /// <returns>商城静态数据</returns>
    public static GameShopData GetShopDataBaseGoodsIndex(string _index)
    {
        if (shopDataDic == null)
        {
            return null;
        }
        GameShopData _return = null;
        foreach (int id in shopDataDic.Keys)
        {
            _return = shopDataDic[id];
            // String equality here is ordinal and case-sensitive, so a purchase code that differs
            // only in case matches nothing and the method returns null.
            if (_return.GoodsId == _index)
            {
                return _return;
            }
        }
        return null;
    }

    /// <summary>
    /// 获得每日签到静态数据,通过签到次数
    /// </summary>
    /// <param name="_days">签到次数</param>
    /// <returns>每日签到静态数据</returns>
    public static DailyRewardData GetDailyRewardBaseDays(int _days)
    {
        if (dailyRewardDataDic == null)
        {
            return null;
        }
        DailyRewardData _return = null;
        foreach (int id in dailyRewardDataDic.Keys)
        {
            _return = dailyRewardDataDic[id];
            // Matches on ContinuousDay: for _days 3 it returns the first entry whose ContinuousDay
            // is 3, or null if no entry has that count.
            if (_return.ContinuousDay == _days)
            {
                return _return;
            }
        }
        return null;
    }

    /// <summary>
    /// 获得特效静态数据,通过ID
    /// </summary>
    /// <param name="_id">id</param>
    /// <returns>特效静态数据</returns>
    public static EffectData GetEffectDataBaseID(int _id)
    {
        // This only works once effectDataDic has been assigned, and LoadData does not fill it.
        if (effectDataDic == null || !effectDataDic.ContainsKey(_id))
        {
            return null;
        }
        return effectDataDic[_id];
    }
    /// <summary>
    /// 获得特效静态数据,通过索引
    /// </summary>
    /// <param name="_index">索引</param>
    /// <returns>特效静态数据</returns>
    public static EffectData GetEffectDataBaseIndex(int _index)
    {
        if (effectDataDic == null)
        {
            return null;
        }
        EffectData _return = null;
        // A linear scan by Index where the first match wins; an empty table returns null, just as
        // an unset one does.
        foreach (int id in effectDataDic.Keys)
        {
            _return = effectDataDic[id];
            if (_return.Index == _index)
            {
                return _return;
            }
        }
        return null;
    }

    /// <summary>
    /// 获得关卡静态数据,通过ID
    /// </summary>
    /// <param name="_id">id</param>
    /// <returns>关卡静态数据</returns>
    public static LevelData GetLevelDataBaseID(int _id)
    {
        // A direct lookup by dictionary key. The key need not equal the entry's Index, which the
        // by-index getter below compares instead.
        if (levelDataDic == null || !levelDataDic.ContainsKey(_id))
        {
            return null;
        }
        return levelDataDic[_id];
    }
    /// <summary>
    /// 获得关卡静态数据,通过索引
    /// </summary>
    /// <param name="_index">索引</param>
    /// <returns>关卡静态数据</returns>
    public static LevelData GetLevelDataBaseIndex(int _index)
    {
        if (levelDataDic == null)
        {
            return null;
        }
        LevelData _return = null;
        foreach (int id in levelDataDic.Keys)
        {
            _return = levelDataDic[id];
            if (_return.Index == _index)
            {
                return _return;
            }
        }
        return null;
    }

    /// <summary>
    /// 获得皮肤静态数据,通过ID
    /// </summary>
    /// <param name="_id">id</param>
    /// <returns>皮肤静态数据</returns>
    public static SkinData GetSkinDataBaseID(int _id)
    {
        // Returns null both for an unloaded table and for an unknown id, so callers cannot tell
        // the two cases apart.
        if (skinDataDic == null || !skinDataDic.ContainsKey(_id))
        {
            return null;
        }
        return skinDataDic[_id];
    }
    /// <summary>
    /// 获得皮肤静态数据,通过索引
    /// </summary>
    /// <param name="_index">索引</param>
    /// <returns>皮肤静态数据</returns>
    public static SkinData GetSkinDataBaseIndex(int _index)
    {
        if (skinDataDic == null)
        {
            return null;
        }
        SkinData _return = null;
        // A linear scan; with n skins, the worst case checks all n entries before returning null.
        foreach (int id in skinDataDic.Keys)
        {
            _return = skinDataDic[id];
            if (_return.Index == _index)
            {
                return _return;
            }
        }
        return null;
    }

    /// <summary>
    /// 获得挑战静态数据,通过ID
    /// </summary>
    /// <param name="_id">id</param>
    /// <returns>挑战静态数据</returns>
    public static ChallengeData GetChallengeDataBaseID(int _id)
    {
        // The same key-checked lookup as the other by-ID getters, over the challenge table that
        // LoadData fills.
        if (challengeDataDic == null || !challengeDataDic.ContainsKey(_id))
        {
            return null;
        }
        return challengeDataDic[_id];
    }
    /// <summary>
    /// 获得挑战静态数据,通过索引
    /// </summary>
    /// <param name="_index">索引</param>
    /// <returns>挑战静态数据</returns>
    public static ChallengeData GetChallengeDataBaseIndex(int _index)
    {
        if (challengeDataDic == null)
        {
            return null;
        }
        ChallengeData _return = null;
        // Returns the first entry in enumeration order whose Index matches, so duplicate Index
        // values make the result depend on that order.
        foreach (int id in challengeDataDic.Keys)
        {
            _return = challengeDataDic[id];
            if (_return.Index == _index)
            {
                return _return;
            }
        }
        return null;
    }
}
