/*
 * Holds one task definition and builds an ID-keyed lookup of all tasks from the JSON text asset
 * Data/TaskData under Resources. LoadAll parses the asset as an array and fills a TaskData for
 * each element, reading Parameters from a nested JSON array of integers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class TaskData
{
	public int ID;
	public int Index;
	public string Name;
	public string Des;
	public int TaskType;
	public List<int> Parameters;
	public int Count;
	public int RewardType;
	public int Reward;
}

public class TaskDataLoad
{
	public static Dictionary<int,TaskData> LoadAll()
	{
        Dictionary<int,TaskData> _array=new Dictionary<int, TaskData>();
        string _jsonStr=string.Empty;
        TextAsset _ta=(TextAsset)Resources.Load("Data/TaskData");
        _jsonStr=_ta.text;
        JsonData _jd = JsonMapper.ToObject(_jsonStr);
        // No elements gives null rather than an empty dictionary.
        if (_jd.Count<=0)
        {
            return null;
        }
        JsonData _jd1=null;
        for (int i = 0; i < _jd.Count; i++)
        {
            TaskData _data = new TaskData();
            _jd1=_jd[i];
            _data.ID=int.Parse(_jd1["ID"].ToString());
            		_data.Index=int.Parse(_jd1["Index"].ToString());
            		_data.Name=_jd1["Name"].ToString();
            		_data.Des=_jd1["Des"].ToString();
            		_data.TaskType=int.Parse(_jd1["TaskType"].ToString());
				    // Each row gets its own list, so an empty Parameters array leaves it empty,
				    // and [3,7] becomes the two items 3 and 7.
				    _data.Parameters=new List<int>();
				    for (int j = 0; j < _jd1["Parameters"].Count; j++)
				    {
				    	_data.Parameters.Add(int.Parse(_jd1["Parameters"][j].ToString()));
				    }
            		_data.Count=int.Parse(_jd1["Count"].ToString());
            		_data.RewardType=int.Parse(_jd1["RewardType"].ToString());
            		_data.Reward=int.Parse(_jd1["Reward"].ToString());
            
            // Add throws if two rows share an ID.
            _array.Add(_data.ID,_data);
        }
        return _array;
        
	}
}
