/*
 * Holds one row of ring and ball color settings, and builds a lookup of every row from the JSON
 * text asset at Resources path Data/RingBallColorData. LoadAll parses the asset as an array,
 * copies each element's fields into a RingBallColorData and keys it by ID. Numeric fields go
 * through int.Parse of the element's string form, so a non-numeric value throws.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class RingBallColorData
{
	public int ID;
	public int Index;
	public int ColorIndex;
	public int SkinIndex;
	public string Name;
	public string RingPath;
	public string RingResource;
	public string RingHex;
	public string BallPath;
	public string BallResource;
	public string BallHex;
}

public class RingBallColorDataLoad
{
	public static Dictionary<int,RingBallColorData> LoadAll()
	{
        Dictionary<int,RingBallColorData> _array=new Dictionary<int, RingBallColorData>();
        string _jsonStr=string.Empty;
        TextAsset _ta=(TextAsset)Resources.Load("Data/RingBallColorData");
        _jsonStr=_ta.text;
        JsonData _jd = JsonMapper.ToObject(_jsonStr);
        // An empty array yields null rather than an empty dictionary, so callers must check for
        // null.
        if (_jd.Count<=0)
        {
            return null;
        }
        JsonData _jd1=null;
        for (int i = 0; i < _jd.Count; i++)
        {
            RingBallColorData _data = new RingBallColorData();
            _jd1=_jd[i];
            _data.ID=int.Parse(_jd1["ID"].ToString());
            		_data.Index=int.Parse(_jd1["Index"].ToString());
            		_data.ColorIndex=int.Parse(_jd1["ColorIndex"].ToString());
            		_data.SkinIndex=int.Parse(_jd1["SkinIndex"].ToString());
            		_data.Name=_jd1["Name"].ToString();
            		_data.RingPath=_jd1["RingPath"].ToString();
            		_data.RingResource=_jd1["RingResource"].ToString();
            		_data.RingHex=_jd1["RingHex"].ToString();
            		_data.BallPath=_jd1["BallPath"].ToString();
            		_data.BallResource=_jd1["BallResource"].ToString();
            		_data.BallHex=_jd1["BallHex"].ToString();
            
            // Dictionary.Add throws on a repeated ID, so IDs in the asset must be unique.
            _array.Add(_data.ID,_data);
        }
        return _array;
        
	}
}
