/*
 * Stores tasks in a dictionary keyed by index, lets callers fetch or remove them, and passes game
 * events to every stored task while counting those that newly complete. When at least one task
 * completes during a DetectionTask call, and the game is not in debug mode, it sends a custom
 * platform event.
 */
using System.Collections.Generic;

public class TaskManager : Singleton<TaskManager>
{
    /// <summary>
    /// 完成的任务数量
    /// </summary>
    public int compCount;

    /// <summary>
    /// 任务容器
    /// </summary>
    public Dictionary<int, BaseTask> taskDic = new Dictionary<int, BaseTask>();

    /// <summary>
    /// 完成的任务
    /// </summary>
    public List<BaseTask> compTasks = new List<BaseTask>();


    public void InitTask()
    {
        // Only the counter is reset; tasks already in taskDic stay where they are.
        compCount = 0;
    }

    /// <summary>
    /// 通过索引获得当前的任务
    /// </summary>
    /// <param name="_index">索引</param>
    /// <returns>任务</returns>
    public BaseTask GetTaskBaseIndex(int _index)
    {
        if (taskDic == null || !taskDic.ContainsKey(_index))
        {
            return null;
        }
        return taskDic[_index];
    }

    /// <summary>
    /// 侦测任务
    /// </summary>
    /// <param name="_taskType">任务类型</param>
    /// <param name="args">参数</param>
	public void DetectionTask(int _taskType, params int[] args)
    {
        int _compCount = 0;
        // A task must not call RemoveTask from its own DetectionTask, because changing a
        // Dictionary while foreach walks it throws InvalidOperationException.
        foreach (BaseTask _task in taskDic.Values)
        {
            // The state is read before delegating, so only a change from incomplete to complete is
            // counted, and a task that was already complete is not counted again.
            bool _isComplete = _task.isComplete;
            _task.DetectionTask(_taskType, args);
            if (_task.isComplete && !_isComplete)
            {
                compCount++;
                _compCount++;
            }
        }
        if (_compCount != 0)
        {
            if (!GameLogic.isDebug)
            {
                // The value sent is compCount plus one: if this call raises compCount from 2 to 3,
                // the string sent is "4".
                PlatformUtil.Instance().OnTDCustomEvent("SkinCount", (compCount+1).ToString());
            }
        }
    }

    /// <summary>
    /// 移除任务
    /// </summary>
    /// <param name="_task">指定任务</param>
    public void RemoveTask(BaseTask _task)
    {
        // Removal uses the task's own index as the key, and a key that is not present is ignored.
        taskDic.Remove(_task.index);
    }

    /// <summary>
    /// 移除任务
    /// </summary>
    /// <param name="_index">索引</param>
    public void RemoveTask(int _index)
    {
        taskDic.Remove(_index);
    }
}
