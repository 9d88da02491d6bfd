/*
 * Shows a score number that rises and vanishes. The constructor writes the text and starts a 0.3
 * second timer that recovers it through GameEntityManager, while Update moves it upward.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 合成得分控制体
/// </summary>
public class MergeScoreCtrl : BaseCtrl
{
    /// <summary>移动时间</summary>
    public const float MoveTimes = 0.3f;

    /// <summary>移动高度</summary>
    public const float MoveHeight = 200f;

    /// <summary>分数文本</summary>
    Text scoreText;

    #region 构造函数

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="_go"></param>
    public MergeScoreCtrl(GameObject _go, int _score) : base(_go)
    {

        scoreText = transform.GetComponent<Text>();
        scoreText.text = _score.ToString();

        var timeReckon = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        timeReckon.StartTimerForSecond(MoveTimes, () => {
            Singletion<GameEntityManager>.Instance.RecoveryScore(this);
        });
    }
    #endregion

    /// <summary>
    /// 更新（每帧上移）
    /// </summary>
    public override void Update()
    {
        // At 666.6666 units per second, the 0.3 second lifetime covers about 200 units, the
        // MoveHeight value. Scaling by Time.deltaTime keeps that distance independent of frame
        // rate.
        transform.localPosition += new Vector3(0, 666.6666f, 0) * Time.deltaTime;
    }

    /// <summary>
    /// 生命周期结束
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        GamePoolManager.RecoverScore(gameobject);
    }
}
