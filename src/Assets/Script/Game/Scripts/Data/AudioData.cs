/*
 * Reads the AudioData JSON text asset from Resources and turns each element of its top-level array
 * into an AudioData record, keyed by its ID field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class AudioData
{
	public int ID;
	public int Index;
	public string Name;
	public string Path;
	public string Resource;
}

public class AudioDataLoad
{
    /// <summary>
    /// Returns null instead of an empty dictionary when the array has no elements; a repeated ID
    /// makes Dictionary.Add throw, so IDs must be unique.
    /// </summary>
    public static Dictionary<int, AudioData> LoadAll()
    {
        Dictionary<int, AudioData> Result = new Dictionary<int, AudioData>();

        string _data = string.Empty;

        // If the asset is absent, the as-cast yields null and reading its text throws.
        TextAsset _textasset = Resources.Load("Data/AudioData") as TextAsset;

        _data = _textasset.text;

        JsonData _jsondata = JsonMapper.ToObject(_data);

        if (_jsondata.Count <= 0)
        {
            return null;
        }

        JsonData _jsondata1 = null;

        for (int i = 0; i < _jsondata.Count; i++)
        {
            AudioData _ctd = new AudioData();

            _jsondata1 = _jsondata[i];

            _ctd.ID =  int.Parse(_jsondata1["ID"].ToString());

            _ctd.Index =  int.Parse(_jsondata1["Index"].ToString());

            _ctd.Name =  _jsondata1["Name"].ToString();

            _ctd.Path =  _jsondata1["Path"].ToString();

            _ctd.Resource =  _jsondata1["Resource"].ToString();

            Result.Add(_ctd.ID, _ctd);
        }

        return Result;
    }
}
