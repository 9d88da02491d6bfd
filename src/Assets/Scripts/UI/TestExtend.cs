using UnityEngine;

/// <summary>
/// 组件扩展：按钮音效、显隐
/// </summary>
public static class TestExtend
{
    /// <summary>
    /// 播放按钮音效
    /// </summary>
    public static void PlayAudio(this Component _target)
    {
        Singleton<SoundManage>.Instance.PlayMusic(SoundManage.ButtonAudio);
    }

    /// <summary>
    /// 显示/隐藏组件所在物体
    /// </summary>
    public static void SetActive(this Component _target, bool _active)
    {
        _target.gameObject.SetActive(_active);
    }
}
