/*
 * Plays a named state on the object's Animator and, when given a callback, runs it once the
 * state's normalized time reaches 1. The two counters let a waiting coroutine notice whether a
 * newer play or a disable has happened since it started.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 播放同一物体上 Animator 的状态，状态播完后回调
/// </summary>
public class UIAnimator : MonoBehaviour
{
    private Animator animator;

    /// <summary>播放次数：新的播放取代正在等待的回调（同 Animator.Play 取代当前状态）</summary>
    private int playCount;

    /// <summary>隐藏次数：物体隐藏（回收进池）时丢弃未执行的回调</summary>
    private int disableCount;

    /// <summary>
    /// 播放动画状态
    /// </summary>
    public void RunAnimation(string _name, Action _action = null)
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        if (animator != null)
        {
            animator.Play(_name);
        }
        playCount++;
        if (_action != null)
        {
            // The current counts are passed by value, so the coroutine compares them against the
            // live fields.
            StartCoroutine(WaitForEnd(playCount, disableCount, _action));
        }
    }

    private IEnumerator WaitForEnd(int _play, int _disable, Action _action)
    {
        do
        {
            yield return null;
        }
        // Waiting stops after a newer play, a disable, or when there is no Animator. The first two
        // drop the callback; a missing Animator lets it run after one frame.
        while (_disable == disableCount && _play == playCount && animator != null
            && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

        if (_disable == disableCount && _play == playCount && gameObject.activeSelf)
        {
            _action();
        }
    }

    private void OnDisable()
    {
        disableCount++;
    }
}
