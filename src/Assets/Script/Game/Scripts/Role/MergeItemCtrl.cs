using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using DG.Tweening;

/// <summary>
/// 브쵱昑鑒暠앙暠
/// </summary>
public class MergeItemCtrl : BaseCtrl, IUIAnimator
{
    /// <summary>커꿔</summary>
    public static Vector2 size = new Vector2(238, 238);

    /// <summary>鑒俚路죄넋埼</summary>
    public const string numberName = "Num_{0}";

    /// <summary>鑒俚路죄넋埼踞좆</summary>
    public const string numberHighLightName = "NumHighlight_{0}";

    /// <summary>돨몸땐뻣珂쇌</summary>
    public const float UpdateScale = 0.5f;

    /// <summary>툭窟盧땡珂쇌</summary>
    public const float CurveMove = 0.75f;

    /// <summary>角뤠槨淃石</summary>
    public bool isDiamond;

    /// <summary>暠뎠暠暠暠暠暠暠暠暠暠</summary>
    Image image;

    /// <summary>暠뎠暠暠暠暠暠暠暠暠暠</summary>
    Image highLight;

    /// <summary>暠暠暠暠暠暠暠暠</summary>
    Button button;

    /// <summary>UI땐뻣諒</summary>
    UIAnimator uIAnimator;

    /// <summary>淃石暠</summary>
    GameObject diamond;

    /// <summary>뫘홉昑鑒눔暠</summary>
    Transform effectFrame;

    #region 풍김櫓暠

    /// <summary>橘窟경굶</summary>
    public int ColumnIndex { get; set; }

    /// <summary>橘窟경굶</summary>
    public int LineIndex { get; set; }

    /// <summary>毆놓묏변</summary>
    public Action<MergeItemCtrl> detectionAction { get; private set; }

    /// <summary>鑒俚</summary>
    public int Number { get; private set; }
    #endregion

    #region 뭐芚변鑒

    /// <summary>
    /// 뭐芚변鑒
    /// </summary>
    /// <param name="_go"></param>
    public MergeItemCtrl(GameObject _go, int _num, Transform _effParent) : base(_go)
    {
        Number = _num;

        image = transform.GetComponent<Image>();
        highLight = transform.Find("HighLight").GetComponent<Image>();
        uIAnimator = transform.GetComponent<UIAnimator>();
        button = transform.GetComponent<Button>();
        diamond = transform.Find("Diamond").gameObject;
        effectFrame = _effParent;

        image.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format(numberName, Number.ToString("00")));
        highLight.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format(numberHighLightName, Number.ToString("00")));

        AddTriggerComponent<MergeRaycast>(this);

        SetHighLight(false);
        SetDiamond(false);

        uIAnimator.RunAnimation("Init");
    }
    #endregion

    /// <summary>
    /// 혤매珂변鑒
    /// </summary>
    /// <param name="_action"></param>
    public void SetMergeDetection(Action<MergeItemCtrl> _action)
    {
        detectionAction = _action;
    }

    /// <summary>
    /// 객큐랙箇
    /// </summary>
    public void SetButtonClick(UnityAction _action)
    {
        button.onClick.AddListener(_action);
    }

    /// <summary>
    /// 愷접틉쳔
    /// </summary>
    /// <param name="_isdiamond"></param>
    public void SetDiamond(bool _isdiamond)
    {
        isDiamond = _isdiamond;

        diamond.SetActive(isDiamond);
    }

    /// <summary>
    /// 뎠품瞳써ald暠
    /// </summary>
    public override void SetPosition(Vector3 _pos)
    {
        base.SetPosition(_pos);

        transform.position = _pos;
    }

    /// <summary>
    /// 뎠品굶뒈써ald暠
    /// </summary>
    public override void SetLocalPosition(Vector3 _pos)
    {
        base.SetLocalPosition(_pos);

        transform.localPosition = _pos;
    }

    /// <summary>
    /// 생목廬뒤녑婁
    /// </summary>
    protected override void OnDestroy()
    {
        RemoveComponent<MergeRaycast>();
        button.onClick.RemoveAllListeners();
        GamePoolManager.RecoverMergeItem(gameobject);
    }

    #region TriggerComponent

    /// <summary>
    /// 뎠品뇰랙흙珂딜눔왯
    /// </summary>
    T AddTriggerComponent<T>(MergeItemCtrl _ctrl) where T : MergeRaycast
    {
        T triggerComponent = gameobject.AddComponent<T>();

        triggerComponent.mergeItem = _ctrl;

        return triggerComponent;
    }

    /// <summary>
    /// 盧땡珂딜눔왯
    /// </summary>
    void RemoveComponent<T>() where T : MergeRaycast
    {
        T triggerComponent = gameobject.GetComponent<T>();

        if (triggerComponent != null)
        {
            UnityEngine.Object.Destroy(triggerComponent);
        }
    }

    /// <summary>
    /// 檢렀踞좆暠
    /// </summary>
    public void SetHighLight(bool _isHighlight)
    {
        if (highLight.gameObject.activeSelf == _isHighlight)
        {
            return;
        }

        highLight.gameObject.SetActive(_isHighlight);
    }

    /// <summary>
    /// 브쵱慤숭뇌嫩1
    /// </summary>
    public void MergeNumber(Action _action = null)
    {
        Number++;

        //렷렴
        Singleton<SoundManage>.Instance.PlayShock();

        //뫘劤샙暠
        image.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format(numberName, Number.ToString("00")));
        highLight.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format(numberHighLightName, Number.ToString("00")));

        if (_action != null)
        {
            _action();
        }
    }

    /// <summary>
    /// 브쵱慤숭뇌嫩몸鑒俚
    /// </summary>
    public void MergeNumber(int _number, Action _action = null)
    {
        this.Number += _number;

        if (Number <= 0)
        {
            if (_action != null)
            {
                _action();
            }

            return;
        }
        //땐뻣
        RunAnimation("Narrow", () =>
        {
            //뫘劤샙暠
            image.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format(numberName, Number.ToString("00")));
            highLight.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format(numberHighLightName, Number.ToString("00")));
            MergeEffectCtrl effctrl = Singletion<GameEntityManager>.Instance.CreateMergeEffect(effectFrame, Number, transform.position);
            effctrl.RunAnimation("Eliminate");

            RunAnimation("Expand", () =>
            {
                if (_action != null)
                {
                    _action();
                }
            });
        });
    }
    #endregion

    /// <summary>
    /// 브쵱꿎桿
    /// </summary>
    public void MergeRecovery()
    {
        Singletion<GameEntityManager>.Instance.RecoveryMergeItem(this);
    }

    #region 땐뻣폘철

    /// <summary>
    /// 꾸鱗땐뻣
    /// </summary>
    /// <param name="_name"></param>
    public void RunAnimation(string _name, Action _action = null)
    {
        uIAnimator.RunAnimation(_name, _action);
    }

    /// <summary>
    /// 曲離盧땡돨몸튤듬
    /// </summary>
    public void CurveMovePos(Vector3 _pos, Action _action)
    {
        //절檄긋얼혐땍屢
        Vector3[] waypoints = new Vector3[3];

        //절檄
        waypoints[0] = transform.localPosition;
        //굶뒈
        SetPosition(_pos);
        //돨굶뒈
        waypoints[2] = transform.localPosition;
        SetLocalPosition(waypoints[0]);

        //렀넋防렴莉
        Vector3 dir = waypoints[2] - waypoints[0];

        //蕨좆낀똑
        float length = Vector3.Distance(waypoints[0], waypoints[2]);
        //櫓듐
        Vector3 center = dir / 2;

        //렀一뺏돕레貫꺄
        dir.Normalize();

        //귑몸듐
        waypoints[1] = waypoints[0] + center - new Vector3(-dir.y, dir.x, 0) * (length / 4);

        transform.DOLocalPath(waypoints, CurveMove, PathType.CatmullRom, PathMode.Full3D).onComplete = () =>
        {
            if (_action != null)
            {
                _action();
            }
        };
    }
    #endregion
}

/// <summary>
/// 넋埼눔왯
/// </summary>
public class MergeRaycast : MonoBehaviour
{
    /// <summary>브쵱珂변鑒</summary>
    public MergeItemCtrl mergeItem { get; set; }
}
