/*
 * Holds one skin definition row and builds an ID-keyed lookup of all rows from the JSON text asset
 * Data/SkinData under Resources. LoadAll parses the asset as an array and converts each element
 * field by field. It parses ID, Index, UnlockType and UnlockCondition as integers and keeps the
 * rest as strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class SkinData
{
	public int ID;
	public int Index;
	public string SkinName;
	public string SkinNameColor;
	public string SkinIcon;
	public string SkinBg;
	public int UnlockType;
	public int UnlockCondition;
	public string GameRunColor;
	public string AtlasName;
}

public class SkinDataLoad
{
	public static Dictionary<int,SkinData> LoadAll()
	{
        Dictionary<int,SkinData> _array=new Dictionary<int, SkinData>();
        string _jsonStr=string.Empty;
        TextAsset _ta=(TextAsset)Resources.Load("Data/SkinData");
        _jsonStr=_ta.text;
        JsonData _jd = JsonMapper.ToObject(_jsonStr);
        // Returns null, not an empty dictionary, when the array has no elements.
        if (_jd.Count<=0)
        {
            return null;
        }
        JsonData _jd1=null;
        for (int i = 0; i < _jd.Count; i++)
        {
            SkinData _data = new SkinData();
            _jd1=_jd[i];
            _data.ID=int.Parse(_jd1["ID"].ToString());
            		_data.Index=int.Parse(_jd1["Index"].ToString());
            		_data.SkinName=_jd1["SkinName"].ToString();
            		_data.SkinNameColor=_jd1["SkinNameColor"].ToString();
            		_data.SkinIcon=_jd1["SkinIcon"].ToString();
            		_data.SkinBg=_jd1["SkinBg"].ToString();
            		_data.UnlockType=int.Parse(_jd1["UnlockType"].ToString());
            		_data.UnlockCondition=int.Parse(_jd1["UnlockCondition"].ToString());
            		_data.GameRunColor=_jd1["GameRunColor"].ToString();
            		_data.AtlasName=_jd1["AtlasName"].ToString();
            
            // A duplicate ID in the asset makes Add throw and aborts the whole load.
            _array.Add(_data.ID,_data);
        }
        return _array;
        
	}
}
