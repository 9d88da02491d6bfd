using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;

/// <summary>
/// 브쵱탤珂鑒앴
/// </summary>
public class MergeStepData : BaseData
{
    //브쵱꼇珂
    public static float MergeTime = 0.1f;

    //브쵱꼇珂
    public int StepNumber;

    //커깃瞳
    public MergeItemCtrl target;

    //브쵱객
    public MergeItemCtrl merge;

    #region 뭐芚변鑒

    /// <summary>
    /// 뭐芚변鑒
    /// </summary>
    /// <param name="_target">커깃瞳</param>
    /// <param name="_mergeGo">브쵱瞳</param>
    /// <param name="_step">꼇珂</param>
    public MergeStepData(MergeItemCtrl _target, MergeItemCtrl _mergeGo, int _step)
    {
        target = _target;
        merge = _mergeGo;
        StepNumber = _step;
    }
    #endregion

    /// <summary>
    /// 꾸鱗땐뻣
    /// </summary>
    /// <param name="_step"></param>
    public void RunAnimation(int _step, Action _action)
    {
        var timeReckon = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(merge.gameobject);
        timeReckon.StartTimerForSecond(_step * MergeTime, () =>
        {
            if (_action != null)
            {
                _action();
            }
        });
    }
}
