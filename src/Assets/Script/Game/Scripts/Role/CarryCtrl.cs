/*
 * Controls a character object on the grid, tracked by column and line index, that plays UIAnimator
 * clips and can fly to a MergeItemCtrl along a curved DOTween path. The constructor plays Init at
 * once. The position setters update both the base and the transform. OnDestroy hands the
 * GameObject back to GamePoolManager.
 */
using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 角色控制体
/// </summary>
public class CarryCtrl : BaseCtrl, IUIAnimator
{
    /// <summary>曲线移动</summary>
    public const float CurveMove = 1f;

    /// <summary>UI动画体</summary>
    UIAnimator uIAnimator;

    #region 构造函数

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="_go"></param>
    public CarryCtrl(GameObject _go) : base(_go)
    {
        uIAnimator = transform.GetComponent<UIAnimator>();

        //播放动画
        uIAnimator.RunAnimation("Init");
    }

    #endregion

    /// <summary>角色列下标</summary>
    public int ColumnIndex { get; set; }

    /// <summary>角色行下标</summary>
    public int LineIndex { get; set; }

    /// <summary>
    /// 播放动画
    /// </summary>
    public void RunAnimation(string _name, Action _action = null)
    {
        uIAnimator.RunAnimation(_name, _action);
    }

    /// <summary>
    /// 生命周期结束
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        GamePoolManager.RecoverCarry(gameobject);
    }

    /// <summary>
    /// 当前世界坐标
    /// </summary>
    /// <param name="_pos"></param>
    public override void SetPosition(Vector3 _pos)
    {
        base.SetPosition(_pos);

        transform.position = _pos;
    }

    /// <summary>
    /// 设置本地坐标
    /// </summary>
    public override void SetLocalPosition(Vector3 _pos)
    {
        base.SetLocalPosition(_pos);

        transform.localPosition = _pos;
    }

    /// <summary>
    /// 曲线移动坐标
    /// </summary>
    /// <param name="_target"></param>
    /// <param name="_action"></param>
    public void CurveMovePos(MergeItemCtrl _target, Action _action)
    {
        Vector3[] waypoints = new Vector3[3];

        waypoints[0] = transform.localPosition;
        // Jumping to the target's world position and reading localPosition converts the target
        // into this object's parent space. The start is restored right after, so the tween begins
        // from the original spot.
        SetPosition(_target.transform.position);
        waypoints[2] = transform.localPosition;
        SetLocalPosition(waypoints[0]);

        Vector3 dir = waypoints[2] - waypoints[0];

        //向量长度
        float length = Vector3.Distance(waypoints[0], waypoints[2]);
        Vector3 center = dir / 2;

        dir.Normalize();

        // The control point is the midpoint pushed a quarter of the distance to one side. For
        // example, moving from (0,0,0) to (400,0,0) gives length 400, perpendicular (0,1,0) and
        // control point (200,-100,0).
        waypoints[1] = waypoints[0] + center - new Vector3(-dir.y, dir.x, 0) * (length / 4);

        // At the edge columns (index 4 or more, or 0 or less), the bulge flips to the other side
        // depending on which of the two sits on the higher line.
        if (_target.ColumnIndex >= 4 && ColumnIndex >= 4)
        {
            if(_target.LineIndex > LineIndex)
            {
                waypoints[1] = waypoints[0] + center + new Vector3(-dir.y, dir.x, 0) * (length / 4);
            }
        }
        else if (_target.ColumnIndex <= 0 && ColumnIndex <= 0)
        {
            if (_target.LineIndex < LineIndex)
            {
                waypoints[1] = waypoints[0] + center + new Vector3(-dir.y, dir.x, 0) * (length / 4);
            }
        }

        // Catmull-Rom passes through all three points over CurveMove, which is 1 second, and the
        // callback fires on completion.
        transform.DOLocalPath(waypoints, CurveMove, PathType.CatmullRom, PathMode.Full3D).onComplete = () =>
        {
            if (_action != null)
            {
                _action();
            }
        };
    }
}
