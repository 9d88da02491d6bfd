/*
 * Loads the GameShopData JSON text asset from Resources and maps each array element to a
 * GameShopData keyed by ID, with a mix of integer, string, float and integer-list fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class GameShopData
{
	public int ID;
	public int Index;
	public string GoodsId;
	public string Name;
	public string ProductDescription;
	public string ProductIcon;
	public float ProductPrice;
	public List<int> Product;
	public int ProductType;
	public int Count;
}

public class GameShopDataLoad
{
    /// <summary>
    /// Returns null for an empty array; a duplicate ID throws from Dictionary.Add, and GoodsId is
    /// kept as a string and never used as a key.
    /// </summary>
    public static Dictionary<int, GameShopData> LoadAll()
    {
        Dictionary<int, GameShopData> Result = new Dictionary<int, GameShopData>();

        string _data = string.Empty;

        TextAsset _textasset = Resources.Load("Data/GameShopData") as TextAsset;

        _data = _textasset.text;

        JsonData _jsondata = JsonMapper.ToObject(_data);

        if (_jsondata.Count <= 0)
        {
            return null;
        }

        JsonData _jsondata1 = null;

        for (int i = 0; i < _jsondata.Count; i++)
        {
            GameShopData _ctd = new GameShopData();

            _jsondata1 = _jsondata[i];

            _ctd.ID =  int.Parse(_jsondata1["ID"].ToString());

            _ctd.Index =  int.Parse(_jsondata1["Index"].ToString());

            _ctd.GoodsId =  _jsondata1["GoodsId"].ToString();

            _ctd.Name =  _jsondata1["Name"].ToString();

            _ctd.ProductDescription =  _jsondata1["ProductDescription"].ToString();

            _ctd.ProductIcon =  _jsondata1["ProductIcon"].ToString();

            // ProductPrice goes through float.Parse with the current culture, so its decimal
            // separator must match that culture.
            _ctd.ProductPrice =  float.Parse(_jsondata1["ProductPrice"].ToString());

            // Product must be a JSON array of integers, so for example [1, 3] becomes a two-item
            // list; an empty array gives an empty list.
            _ctd.Product = new List<int >();
            for(int j = 0, jMax = _jsondata1["Product"].Count; j < jMax; j ++)
            {
                _ctd.Product .Add(int.Parse(_jsondata1["Product"][j].ToString()));
            }

            _ctd.ProductType =  int.Parse(_jsondata1["ProductType"].ToString());

            _ctd.Count =  int.Parse(_jsondata1["Count"].ToString());

            Result.Add(_ctd.ID, _ctd);
        }

        return Result;
    }
}
