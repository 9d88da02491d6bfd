using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 브쵱롸츰昑鑒
/// </summary>
public class MergeScoreCtrl : BaseCtrl
{
    /// <summary>盧땡珂쇌</summary>
    public const float MoveTimes = 0.3f;

    /// <summary>盧땡멕똑</summary>
    public const float MoveHeight = 200f;

    /// <summary>롸츰커눔</summary>
    Text scoreText;

    #region 뭐芚변鑒

    /// <summary>
    /// 뭐芚변鑒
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
    /// 뫘劤
    /// </summary>
    public override void Update()
    {
        transform.localPosition += new Vector3(0, 666.6666f, 0) * Time.deltaTime;
    }

    /// <summary>
    /// 粥츤暠속콘鯤소
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        GamePoolManager.RecoverScore(gameobject);
    }
}
