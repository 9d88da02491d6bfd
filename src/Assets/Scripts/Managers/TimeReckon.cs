/*
 * A per-timer component that runs one coroutine-based wait (seconds, frames, repeated intervals,
 * end of frame, or Unity's Start) and then tears itself down. Instances come from
 * TimeReckonManager, which sets target and ReckonName. Each callback fires only while target is
 * non-null, so a destroyed target silently suppresses it. The seconds, frames, interval and
 * end-of-frame paths end in StopTimer, and Start calls it after an onStart callback. StopTimer
 * unregisters ReckonName from the manager and destroys this timer's GameObject.
 */
using System.Collections;
using UnityEngine;

public class TimeReckon : MonoBehaviour
{
    public delegate  void CallBack();

    public CallBack onComplete;
    public CallBack onPreMoment;
    public GameObject target;
    public string ReckonName;
    public object parameter;

    protected float _time;
    protected int _framerCount;
    protected int _countRemainder;
    protected int _countIndex;
    protected float _callBackInterval;
    protected CallBack onStart;

    protected IEnumerator StartTimerForSecond()
    {
        // The do-while runs at least once, so a time of zero or less still waits one frame before
        // onComplete.
        do
        {
            _time -= Time.deltaTime;
            yield return null;
        } while (_time > 0);
        // Unity treats a destroyed target as null here, so the callback is skipped if the target
        // object is gone.
        if (target != null && onComplete != null)
        {
            onComplete();
        }
        yield return null;
        StopTimer();
    }

    protected IEnumerator StartTimerForFrame()
    {
        do
        {
            // For example, a framerCount of 3 decrements to 2, 1 and 0 with a yield after each, so
            // onComplete runs three frames after the start. A count of 0 or below still waits one
            // frame.
            _framerCount--;
            yield return null;
        } while (_framerCount > 0);
        if (target != null && onComplete != null)
        {
            onComplete();
        }
        yield return null;
        StopTimer();
    }

    /// <summary>
    /// 当前第几次执行
    /// </summary>
    public int countIndex { get { return _countIndex; } }

    /// <summary>
    /// 开始逐秒的计时器
    /// </summary>
    protected IEnumerator StartTimerForPreMoment()
    {
        do
        {
            // For example, a count of 3 with an interval of 1 fires onPreMoment at about 1s, 2s
            // and 3s with countIndex 1, 2 and 3, then onComplete right after the third. A count of
            // 0 still fires once.
            yield return new WaitForSeconds(_callBackInterval);
            _countRemainder--;
            _countIndex++;
            if (target != null && onPreMoment != null)
            {
                onPreMoment();
            }
        } while (_countRemainder > 0);
        if (target != null && onComplete != null)
        {
            onComplete();
        }
        yield return null;
        StopTimer();
    }

    /// <summary>
    /// Unity calls this once before the component's first Update. Only when StartTimerLaterInStart
    /// has registered a callback does it fire that callback and destroy the timer; otherwise a
    /// coroutine timer started on this object keeps running.
    /// </summary>
    protected void Start()
    {
        if (target != null && onStart != null)
        {
            onStart();
            StopTimer();
        }
    }

    protected IEnumerator StartForEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        if (target != null && onComplete != null)
        {
            onComplete();
        }
        yield return null;
        StopTimer();
    }

    /// <summary>
    /// 开始计时器
    /// </summary>
    /// <param name="time">计时时间</param>
    /// <param name="onComplete">结束后调用的方法</param>
    public void StartTimerForSecond(float time, CallBack onComplete)
    {
        _time = time;
        // The += adds to any callback already registered, so reusing one TimeReckon accumulates
        // callbacks, whereas StartForEndOfFrame replaces them.
        this.onComplete += onComplete;
        StartCoroutine("StartTimerForSecond");
    }

    public void StartTimerForFrame(int framerCount, CallBack onComplete)
    {
        _framerCount = framerCount;
        this.onComplete += onComplete;
        StartCoroutine("StartTimerForFrame");
    }

    /// <summary>
    /// 开始逐秒的计时器
    /// </summary>
    /// <param name="count">次数</param>
    /// <param name="callBackInterval">间隔</param>
    /// <param name="onPreMoment">每计时后</param>
    /// <param name="onComplete">计时结束后</param>
    public void StartTimerForPreMoment(int count, float callBackInterval, CallBack onPreMoment, CallBack onComplete)
    {
        _countRemainder = count;
        _countIndex = 0;
        _callBackInterval = callBackInterval;
        if (onPreMoment != null)
        {
            this.onPreMoment += onPreMoment;
        }
        if (onComplete != null)
        {
            this.onComplete += onComplete;
        }

        StartCoroutine("StartTimerForPreMoment");
    }

    public void StartTimerLaterInStart(CallBack callBack)
    {
        onStart += callBack;
    }

    /// <summary>
    /// 渲染完毕后的公共方法
    /// </summary>
    /// <param name="onComplete">渲染完毕后调用的方法</param>
    public void StartForEndOfFrame(CallBack onComplete)
    {
        // This assignment discards any onComplete callbacks added by earlier calls on this
        // instance.
        this.onComplete = onComplete;
        StartCoroutine("StartForEndOfFrame");
    }

    /// <summary>
    /// 停止计时器
    /// </summary>
    public void StopTimer()
    {
        // StopAllCoroutines ends any wait still pending, so no callback from this timer fires
        // after this call.
        StopAllCoroutines();
        Singletion<TimeReckonManager>.Instance.RemoveTimeReckon(ReckonName);
        Destroy(gameObject);
    }
}
