/*
 * Records one merge step (a target tile, the tile merged into it and a step number) and delays a
 * callback in proportion to a step count. The timer is bound to the merged tile's GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;

/// <summary>
/// 合成步骤数据
/// </summary>
public class MergeStepData : BaseData
{
    //每步合成间隔时间
    public static float MergeTime = 0.1f;

    //合成步数
    public int StepNumber;

    //目标数字项
    public MergeItemCtrl target;

    //被合成的数字项
    public MergeItemCtrl merge;

    #region 构造函数

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="_target">目标数字项</param>
    /// <param name="_merge">被合成的数字项</param>
    /// <param name="_step">步数</param>
    public MergeStepData(MergeItemCtrl _target, MergeItemCtrl _merge, int _step)
    {
        target = _target;
        merge = _merge;
        StepNumber = _step;
    }
    #endregion

    /// <summary>
    /// 按步数延时回调
    /// </summary>
    /// <param name="_step"></param>
    public void RunAnimation(int _step, Action _action)
    {
        var timeReckon = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(merge.gameobject);
        // The delay is _step times MergeTime, so step 3 waits 0.3 seconds. It uses the argument,
        // not StepNumber, and MergeTime is static, so changing it affects every step.
        timeReckon.StartTimerForSecond(_step * MergeTime, () =>
        {
            if (_action != null)
            {
                _action();
            }
        });
    }
}
