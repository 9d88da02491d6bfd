/*
 * Loads the CheckpointData JSON text asset from Resources and maps each array element to a
 * CheckpointData keyed by ID. Integer fields and the ColorList array are parsed with int.Parse,
 * while Times and the five Time, SpeedStart and SpeedEnd values go through float.Parse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Holds the five numbered Time, SpeedStart and SpeedEnd values as separate fields rather than
/// arrays, so each numbered column in the JSON maps to exactly one field.
/// </summary>
public class CheckpointData
{
	public int ID;
	public int Index;
	public int NeedScore;
	public List<int> ColorList;
	public float Times;
	public float Time01;
	public float Time02;
	public float Time03;
	public float Time04;
	public float Time05;
	public float SpeedStart01;
	public float SpeedStart02;
	public float SpeedStart03;
	public float SpeedStart04;
	public float SpeedStart05;
	public float SpeedEnd01;
	public float SpeedEnd02;
	public float SpeedEnd03;
	public float SpeedEnd04;
	public float SpeedEnd05;
}

public class CheckpointDataLoad
{
    /// <summary>
    /// Returns null when the top-level array is empty, and a duplicate ID makes Dictionary.Add
    /// throw.
    /// </summary>
    public static Dictionary<int, CheckpointData> LoadAll()
    {
        Dictionary<int, CheckpointData> Result = new Dictionary<int, CheckpointData>();

        string _data = string.Empty;

        TextAsset _textasset = Resources.Load("Data/CheckpointData") as TextAsset;

        _data = _textasset.text;

        JsonData _jsondata = JsonMapper.ToObject(_data);

        if (_jsondata.Count <= 0)
        {
            return null;
        }

        JsonData _jsondata1 = null;

        for (int i = 0; i < _jsondata.Count; i++)
        {
            CheckpointData _ctd = new CheckpointData();

            _jsondata1 = _jsondata[i];

            _ctd.ID =  int.Parse(_jsondata1["ID"].ToString());

            _ctd.Index =  int.Parse(_jsondata1["Index"].ToString());

            _ctd.NeedScore =  int.Parse(_jsondata1["NeedScore"].ToString());

            // Each row gets a new list; ColorList must be a JSON array, an empty array gives an
            // empty list, and for example [2, 5] becomes the list 2, 5 in the same order.
            _ctd.ColorList = new List<int >();
            for(int j = 0, jMax = _jsondata1["ColorList"].Count; j < jMax; j ++)
            {
                _ctd.ColorList .Add(int.Parse(_jsondata1["ColorList"][j].ToString()));
            }

            // float.Parse uses the current culture, so a value written as 0.5 is read as 0.5 only
            // where the decimal separator is a dot.
            _ctd.Times =  float.Parse(_jsondata1["Times"].ToString());

            _ctd.Time01 =  float.Parse(_jsondata1["Time01"].ToString());

            _ctd.Time02 =  float.Parse(_jsondata1["Time02"].ToString());

            _ctd.Time03 =  float.Parse(_jsondata1["Time03"].ToString());

            _ctd.Time04 =  float.Parse(_jsondata1["Time04"].ToString());

            _ctd.Time05 =  float.Parse(_jsondata1["Time05"].ToString());

            _ctd.SpeedStart01 =  float.Parse(_jsondata1["SpeedStart01"].ToString());

            _ctd.SpeedStart02 =  float.Parse(_jsondata1["SpeedStart02"].ToString());

            _ctd.SpeedStart03 =  float.Parse(_jsondata1["SpeedStart03"].ToString());

            _ctd.SpeedStart04 =  float.Parse(_jsondata1["SpeedStart04"].ToString());

            _ctd.SpeedStart05 =  float.Parse(_jsondata1["SpeedStart05"].ToString());

            _ctd.SpeedEnd01 =  float.Parse(_jsondata1["SpeedEnd01"].ToString());

            _ctd.SpeedEnd02 =  float.Parse(_jsondata1["SpeedEnd02"].ToString());

            _ctd.SpeedEnd03 =  float.Parse(_jsondata1["SpeedEnd03"].ToString());

            _ctd.SpeedEnd04 =  float.Parse(_jsondata1["SpeedEnd04"].ToString());

            _ctd.SpeedEnd05 =  float.Parse(_jsondata1["SpeedEnd05"].ToString());

            Result.Add(_ctd.ID, _ctd);
        }

        return Result;
    }
}
