/*
 * Loads the ChallengeData JSON text asset from Resources and builds one ChallengeData per array
 * element, stored under its ID. Numeric fields go through int.Parse on the JSON value's string
 * form, and text fields are taken as strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ChallengeData
{
	public int ID;
	public int Index;
	public int Difficult;
	public string CnTargetDes;
	public string EnTargetDes;
	public int BoxValue;
	public int BoxNum;
	public int OperationUp;
	public int Reward;
}

public class ChallengeDataLoad
{
    /// <summary>
    /// Rows are inserted in file order, but lookups are by ID, not Index; an empty array yields
    /// null, and a duplicate ID throws from Dictionary.Add.
    /// </summary>
    public static Dictionary<int, ChallengeData> LoadAll()
    {
        Dictionary<int, ChallengeData> Result = new Dictionary<int, ChallengeData>();

        string _data = string.Empty;

        TextAsset _textasset = Resources.Load("Data/ChallengeData") as TextAsset;

        _data = _textasset.text;

        JsonData _jsondata = JsonMapper.ToObject(_data);

        if (_jsondata.Count <= 0)
        {
            return null;
        }

        JsonData _jsondata1 = null;

        for (int i = 0; i < _jsondata.Count; i++)
        {
            ChallengeData _ctd = new ChallengeData();

            _jsondata1 = _jsondata[i];

            // Each value is turned to text and re-parsed, so a field holding a non-integer such as
            // 2.5 makes int.Parse throw a FormatException.
            _ctd.ID =  int.Parse(_jsondata1["ID"].ToString());

            _ctd.Index =  int.Parse(_jsondata1["Index"].ToString());

            _ctd.Difficult =  int.Parse(_jsondata1["Difficult"].ToString());

            _ctd.CnTargetDes =  _jsondata1["CnTargetDes"].ToString();

            _ctd.EnTargetDes =  _jsondata1["EnTargetDes"].ToString();

            _ctd.BoxValue =  int.Parse(_jsondata1["BoxValue"].ToString());

            _ctd.BoxNum =  int.Parse(_jsondata1["BoxNum"].ToString());

            _ctd.OperationUp =  int.Parse(_jsondata1["OperationUp"].ToString());

            _ctd.Reward =  int.Parse(_jsondata1["Reward"].ToString());

            Result.Add(_ctd.ID, _ctd);
        }

        return Result;
    }
}
