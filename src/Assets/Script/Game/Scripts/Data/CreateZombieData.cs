/*
 * Loads the CreateZombieData JSON text asset from Resources and turns each array element into a
 * CreateZombieData keyed by ID, with six integer fields and a Zombie list of integers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class CreateZombieData
{
	public int ID;
	public int Index;
	public int Min;
	public int Max;
	public int Next;
	public int Num;
	public List<int> Zombie;
}

public class CreateZombieDataLoad
{
    /// <summary>
    /// An empty top-level array returns null rather than an empty dictionary; a repeated ID throws
    /// from Dictionary.Add.
    /// </summary>
    public static Dictionary<int, CreateZombieData> LoadAll()
    {
        Dictionary<int, CreateZombieData> Result = new Dictionary<int, CreateZombieData>();

        string _data = string.Empty;

        TextAsset _textasset = Resources.Load("Data/CreateZombieData") as TextAsset;

        _data = _textasset.text;

        JsonData _jsondata = JsonMapper.ToObject(_data);

        if (_jsondata.Count <= 0)
        {
            return null;
        }

        JsonData _jsondata1 = null;

        for (int i = 0; i < _jsondata.Count; i++)
        {
            CreateZombieData _ctd = new CreateZombieData();

            _jsondata1 = _jsondata[i];

            _ctd.ID =  int.Parse(_jsondata1["ID"].ToString());

            _ctd.Index =  int.Parse(_jsondata1["Index"].ToString());

            _ctd.Min =  int.Parse(_jsondata1["Min"].ToString());

            _ctd.Max =  int.Parse(_jsondata1["Max"].ToString());

            _ctd.Next =  int.Parse(_jsondata1["Next"].ToString());

            _ctd.Num =  int.Parse(_jsondata1["Num"].ToString());

            // Zombie must be a JSON array; its element count is read once into jMax, and each
            // element is parsed as an int, so [4, 4, 7] becomes a three-item list that keeps the
            // duplicate.
            _ctd.Zombie = new List<int >();
            for(int j = 0, jMax = _jsondata1["Zombie"].Count; j < jMax; j ++)
            {
                _ctd.Zombie .Add(int.Parse(_jsondata1["Zombie"][j].ToString()));
            }

            Result.Add(_ctd.ID, _ctd);
        }

        return Result;
    }
}
