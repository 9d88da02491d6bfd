using UnityEngine;

/// <summary>
/// 随机数工具
/// </summary>
public static class RandomTool
{
    /// <summary>
    /// 整数随机，不含最大值
    /// </summary>
    public static int RandomRange(int _min, int _max)
    {
        return Random.Range(_min, _max);
    }

    /// <summary>
    /// 浮点随机
    /// </summary>
    public static float RandomRange(float _min, float _max)
    {
        return Random.Range(_min, _max);
    }

    /// <summary>
    /// 整数随机，包含最大值
    /// </summary>
    public static int RandomRangeContainMax(int _min, int _max)
    {
        return Random.Range(_min, _max + 1);
    }
}
