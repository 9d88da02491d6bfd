/*
 * Loads the DailyRewardData JSON text asset from Resources and builds a DailyRewardData for each
 * array element, parsing all five fields as integers and storing the record under its ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class DailyRewardData
{
	public int ID;
	public int Index;
	public int ContinuousDay;
	public int RewardType;
	public int RewardNum;
}

public class DailyRewardDataLoad
{
    /// <summary>
    /// Returns null when the array is empty; because results are keyed by ID, two rows with the
    /// same ID make Dictionary.Add throw, while rows that share a ContinuousDay value are both
    /// kept.
    /// </summary>
    public static Dictionary<int, DailyRewardData> LoadAll()
    {
        Dictionary<int, DailyRewardData> Result = new Dictionary<int, DailyRewardData>();

        string _data = string.Empty;

        TextAsset _textasset = Resources.Load("Data/DailyRewardData") as TextAsset;

        _data = _textasset.text;

        JsonData _jsondata = JsonMapper.ToObject(_data);

        if (_jsondata.Count <= 0)
        {
            return null;
        }

        JsonData _jsondata1 = null;

        for (int i = 0; i < _jsondata.Count; i++)
        {
            DailyRewardData _ctd = new DailyRewardData();

            _jsondata1 = _jsondata[i];

            _ctd.ID =  int.Parse(_jsondata1["ID"].ToString());

            _ctd.Index =  int.Parse(_jsondata1["Index"].ToString());

            _ctd.ContinuousDay =  int.Parse(_jsondata1["ContinuousDay"].ToString());

            _ctd.RewardType =  int.Parse(_jsondata1["RewardType"].ToString());

            _ctd.RewardNum =  int.Parse(_jsondata1["RewardNum"].ToString());

            Result.Add(_ctd.ID, _ctd);
        }

        return Result;
    }
}
