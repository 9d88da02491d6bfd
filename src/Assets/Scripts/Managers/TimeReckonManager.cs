/*
 * Creates TimeReckon timers, each on its own new GameObject, and tracks them in reckonDic under a
 * name prefixed with "Timer For ". The string overload replaces any timer that has the same name,
 * while the GameObject overload finds a free name by adding a numeric suffix. Timers remove their
 * own entry through RemoveTimeReckon when StopTimer runs, so the dictionary keeps only timers that
 * have not yet been stopped.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeReckonManager : Singletion<TimeReckonManager>
{
    /// <summary>
    /// 计时器容器
    /// </summary>
    private Dictionary<string, TimeReckon> reckonDic = new Dictionary<string, TimeReckon>();

    /// <summary>
    /// 创建计时器
    /// </summary>
    /// <param name="_reckonName">计时器名字</param>
    /// <param name="_target">挂载的物体</param>
    /// <returns>计时器</returns>
    public TimeReckon CreateTimeReckon(string _reckonName, GameObject _target)
    {
        string timerName = "Timer For " + _reckonName;
        GameObject timerObj = new GameObject(timerName);
        TimeReckon reckon = timerObj.AddComponent<TimeReckon>();
        reckon.target = _target;
        reckon.ReckonName = timerName;

        // Calling StopTimer on the old timer calls back into RemoveTimeReckon and deletes this
        // key, which is what lets the Add below succeed without throwing.
        if (reckonDic.ContainsKey(timerName))
        {
            reckonDic[timerName].StopTimer();
        }

        reckonDic.Add(timerName, reckon);
        return reckon;
    }

    /// <summary>
    /// 创建计时器
    /// </summary>
    /// <param name="_target">挂载的物体</param>
    /// <returns>计时器</returns>
    public TimeReckon CreateTimeReckon(Transform _target)
    {
        return CreateTimeReckon(_target.gameObject);
    }

    /// <summary>
    /// 创建计时器
    /// </summary>
    /// <param name="_target">挂载的物体</param>
    /// <returns>计时器</returns>
	public TimeReckon CreateTimeReckon(GameObject _target)
    {
        string timerName = "Timer For " + _target.name;
        int index = 0;
        // For example, for a target named "Card" the names tried are "Timer For Card", then "Timer
        // For Card0", then "Timer For Card1", and so on.
        while (reckonDic.ContainsKey(timerName))
        {
            timerName = string.Format("Timer For {0}{1}", _target.name, index);
            index++;
        }
        GameObject timerObj = new GameObject(timerName);
        TimeReckon reckon = timerObj.AddComponent<TimeReckon>();
        reckon.target = _target;
        reckon.ReckonName = timerName;
        reckonDic.Add(timerName, reckon);
        return reckon;
    }

    /// <summary>
    /// 通过计时器的名字获得这个计时器
    /// </summary>
    /// <param name="_reckonName">计时器名字</param>
    /// <returns>计时器</returns>
    public TimeReckon GetTimeReckonBaseName(string _reckonName)
    {
        // This adds the same prefix as the string overload of CreateTimeReckon, so pass the raw
        // name given there. Timers made from a GameObject may carry a suffix and then are not
        // found.
        string timerName = "Timer For " + _reckonName;
        if (!reckonDic.ContainsKey(timerName))
        {
            return null;
        }
        return reckonDic[timerName];
    }

    /// <summary>
    /// 清空计时器
    /// </summary>
    public void ClearTimeReckon()
    {
        // The values are copied first because each StopTimer removes its entry from reckonDic, and
        // changing a Dictionary while enumerating it throws.
        foreach (TimeReckon reckon in new List<TimeReckon>(reckonDic.Values))
        {
            reckon.StopTimer();
        }
    }

    /// <summary>
    /// 移除计时器
    /// </summary>
    /// <param name="_name">计时器名字</param>
    public void RemoveTimeReckon(string _name)
    {
        // Removing a name that is not present just returns false, so stopping a timer a second
        // time does not throw.
        reckonDic.Remove(_name);
    }
}
