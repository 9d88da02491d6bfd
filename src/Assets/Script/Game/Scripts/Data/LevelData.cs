/*
 * Loads the LevelData JSON text asset from Resources and turns each array element into a LevelData
 * with ID, Index and Exp, stored under its ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class LevelData
{
	public int ID;
	public int Index;
	public int Exp;
}

public class LevelDataLoad
{
    /// <summary>
    /// Returns null if the array is empty; a repeated ID makes Dictionary.Add throw.
    /// </summary>
    public static Dictionary<int, LevelData> LoadAll()
    {
        Dictionary<int, LevelData> Result = new Dictionary<int, LevelData>();

        string _data = string.Empty;

        TextAsset _textasset = Resources.Load("Data/LevelData") as TextAsset;

        _data = _textasset.text;

        JsonData _jsondata = JsonMapper.ToObject(_data);

        if (_jsondata.Count <= 0)
        {
            return null;
        }

        JsonData _jsondata1 = null;

        for (int i = 0; i < _jsondata.Count; i++)
        {
            LevelData _ctd = new LevelData();

            _jsondata1 = _jsondata[i];

            _ctd.ID =  int.Parse(_jsondata1["ID"].ToString());

            _ctd.Index =  int.Parse(_jsondata1["Index"].ToString());

            // Exp is re-parsed from its string form, so it must be a whole number within int
            // range.
            _ctd.Exp =  int.Parse(_jsondata1["Exp"].ToString());

            Result.Add(_ctd.ID, _ctd);
        }

        return Result;
    }
}
