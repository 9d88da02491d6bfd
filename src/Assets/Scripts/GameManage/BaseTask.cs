/// <summary>
/// 任务基类：子类按任务类型和参数判断是否完成
/// </summary>
public class BaseTask
{
    /// <summary>索引</summary>
    public int index;

    /// <summary>是否完成</summary>
    public bool isComplete;

    /// <summary>
    /// 侦测任务
    /// </summary>
    public virtual void DetectionTask(int _taskType, int[] _args)
    {
    }
}
