using System;

/// <summary>
/// 可播放动画的实例
/// </summary>
public interface IUIAnimator
{
    void RunAnimation(string _name, Action _action = null);
}
