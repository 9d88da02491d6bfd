using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// All values live in one JSON object stored under the PlayerPrefs key "SaveData". Every write
/// serializes and stores the whole object again.
/// </summary>
public class GamePlayerPrefsManager : Singleton<GamePlayerPrefsManager>
{
	/// <summary>
	/// The methods below use string literals, not these constants, so renaming a constant here does
	/// not change the stored key.
	/// </summary>
	public const string SaveDataKey = "SaveData";

	public const string FirstLogin = "FirstLogin";

	public const string PlayerCode = "PlayerCode";

	public const string PlayerID = "PlayerID";

	public const string SoundOpen = "SoundOpen";

	public const string MusicOpen = "MusicOpen";

	public const string ShockOpen = "ShockOpen";

	public const string FirstStar = "FirstStar";

	public const string GameCourse = "GameCourse";

	public const string ShopData = "ShopData";

	public const string SignInData = "SignInData";

	public const string SignInTime = "SignInTime";

	public const string SignInCount = "SignInCount";

	public const string SingleSignInCount = "SingleSignInCount";

	public const string TokenReward = "TokenReward";

	public const string SignInMonday = "SignInMonday";

	public const string NotAds = "NotAds";

	public const string Subscribe = "Subscribe";

	public const string SubscribeDate = "SubscribeDate";

	public const string SubscribeGive = "SubscribeGive";

	public const string SubscribeTryout = "SubscribeTryout";

	public const string PlayerToken = "PlayerToken";

	public const string GiveToken = "GiveToken";

	public const string PlayerScore = "PlayerScore";

	public const string PlayerLevel = "PlayerLevel";

	public const string PlayerExp = "PlayerExp";

	public const string PlayerRevive = "PlayerRevive";

	public const string PlayerSkin = "PlayerSkin";

	public const string PlayerSkins = "PlayerSkins";

	public const string TasksData = "TasksData";

	public const string PlayerMaxNumber = "PlayerMaxNumber";

	public const string PlayerFill = "PlayerFill";

	public const string HaveGame = "HaveGame";

	public const string MergeNumberList = "MergeNumberList";

	public const string CardNumberList = "CardNumberList";

	public const string DiamondList = "DiamondList";

	public const string DiamondColumnIndex = "DiamondColumnIndex";

	public const string DiamondLineIndex = "DiamondLineIndex";

	public const string GameScore = "GameScore";

	public const string GameMaxNumber = "GameMaxNumber";

	public const string RewardDiamond = "RewardDiamond";

	public const string DebrisCount = "DebrisCount";

	public const string GameCount = "GameCount";

	public const string LotteryCount = "LotteryCount";

	public const string GetDebrisCount = "GetDebrisCount";

	public const string NoAdsTipsTime = "NoAdsTipsTime";

	public const string HaveChallenge = "HaveChallenge";

	public const string ChallengeReviveCount = "ChallengeReviveCount";

	public const string ChallengeIndex = "ChallengeIndex";

	public const string ChallengeScore = "ChallengeScore";

	public const string ChallengeMaxNumber = "ChallengeMaxNumber";

	public const string ChallengeStep = "ChallengeStep";

	public const string ChallengeFillCount = "ChallengeFillCount";

	public const string ChallengeReachCount = "ChallengeReachCount";

	public const string ChallengeMergeNumberList = "ChallengeMergeNumberList";

	public const string ChallengeCardNumberList = "ChallengeCardNumberList";

	public const string ChallengeSuccessCount = "ChallengeSuccessCount";

	public const string ChallengeReceiveReward1 = "ChallengeReceiveReward1";

	public const string ChallengeReceiveReward2 = "ChallengeReceiveReward2";

	public const string ChallengeReceiveReward3 = "ChallengeReceiveReward3";

	public const string ChallengeTask = "ChallengeTask";

	public const string DailyReward = "DailyReward";

	public const string DailyDoubleReward = "DailyDoubleReward";

	private JsonData jsonData;

	public void Init()
	{
		// Defaults are set first, then the saved values overwrite them key by key. Defaults
		// therefore fill only the keys a save lacks, including keys added after that save was
		// written.
		jsonData = new JsonData();
		jsonData["FirstLogin"] = 1;
		jsonData["PlayerCode"] = string.Empty;
		jsonData["SoundOpen"] = 1;
		jsonData["MusicOpen"] = 1;
		jsonData["ShockOpen"] = 0;
		jsonData["PlayerSkin"] = 1;
		GetJsonData();
	}

	private void GetJsonData()
	{
		if (!PlayerPrefs.HasKey("SaveData"))
		{
			// With no save yet, the defaults are written at once.
			SaveData();
			return;
		}
		string json = PlayerPrefs.GetString("SaveData");
		JsonData savedData = JsonMapper.ToObject(json);
		foreach (string key in savedData.Keys)
		{
			jsonData[key] = savedData[key];
		}
		// Writes the merged result back so that newly added defaults persist.
		SaveData();
	}

	public void DelectData(string _key)
	{
		// A key that is missing causes no write. Otherwise the object is rebuilt without that key.
		if (!Detection(_key))
		{
			return;
		}
		JsonData keptData = new JsonData();
		foreach (string key in jsonData.Keys)
		{
			if (key != _key)
			{
				keptData[key] = jsonData[key];
			}
		}
		jsonData = keptData;
		SaveData();
	}

	private void SaveData()
	{
		PlayerPrefs.SetString("SaveData", jsonData.ToJson());
	}

	private bool Detection(string _key)
	{
		if (jsonData.Keys.Contains(_key))
		{
			return true;
		}
		return false;
	}

	public void SaveData(string _key, int _value)
	{
		// Each of these overloads rewrites the full save, so many calls in a row each pay for a
		// full serialization.
		jsonData[_key] = _value;
		SaveData();
	}

	public void SaveData(string _key, float _value)
	{
		jsonData[_key] = _value;
		SaveData();
	}

	public void SaveData(string _key, string _value)
	{
		jsonData[_key] = _value;
		SaveData();
	}

	public void SaveSkinData(List<int> _indexs)
	{
		// Replaces the whole skin array with _indexs; it does not append.
		jsonData["PlayerSkins"] = new JsonData();
		for (int i = 0; i < _indexs.Count; i++)
		{
			jsonData["PlayerSkins"].Add(_indexs[i]);
		}
		SaveData();
	}

	public void SaveChallengeTask(List<int> _indexs)
	{
		jsonData["ChallengeTask"] = new JsonData();
		for (int i = 0; i < _indexs.Count; i++)
		{
			jsonData["ChallengeTask"].Add(_indexs[i]);
		}
		SaveData();
	}

	public void SaveShopData(string _goodsid)
	{
		if (!Detection("ShopData"))
		{
			jsonData["ShopData"] = new JsonData();
		}
		// Counts purchases per goods id: the first one stores 1, and each later one adds 1.
		if (!jsonData["ShopData"].Keys.Contains(_goodsid))
		{
			jsonData["ShopData"][_goodsid] = 1;
		}
		else
		{
			int num = int.Parse(jsonData["ShopData"][_goodsid].ToString());
			jsonData["ShopData"][_goodsid] = num + 1;
		}
		SaveData();
	}

	public void SaveSignInTime(string _signinTime)
	{
		jsonData["SignInTime"] = _signinTime;
		SaveData();
	}

	public void SaveSignInData(string _signinTime, int _ncount)
	{
		jsonData["SignInData"] = new JsonData();
		jsonData["SignInData"]["SignInTime"] = _signinTime;
		jsonData["SignInData"]["SignInCount"] = _ncount;
		SaveData();
	}

	public void SaveSingleSignInData(string _index, int _ncount)
	{
		if (!Detection("SingleSignInCount"))
		{
			jsonData["SingleSignInCount"] = new JsonData();
		}
		// Stored as a string; GetSingleSignInData parses it back with int.Parse.
		jsonData["SingleSignInCount"][_index] = _ncount.ToString();
		SaveData();
	}

	public void SaveTasksData(string _index, int _ncount)
	{
		if (!Detection("TasksData"))
		{
			this.jsonData["TasksData"] = string.Empty;
		}
		// TasksData is a JSON string nested inside the save. It is parsed, changed and serialized
		// again on every write.
		JsonData tasksData = JsonMapper.ToObject(jsonData["TasksData"].ToString());
		if (!tasksData.Keys.Contains(_index))
		{
			tasksData[_index] = _ncount;
		}
		else
		{
			tasksData[_index] = _ncount;
		}
		jsonData["TasksData"] = tasksData.ToJson();
		SaveData();
	}

	public void SaveMergeNumberInfo(List<List<int>> _numberList)
	{
		// An empty grid deletes the key. Empty columns are skipped, so fewer columns may be saved
		// than were passed in.
		if (_numberList.Count == 0)
		{
			DelectData("MergeNumberList");
			return;
		}
		jsonData["MergeNumberList"] = new JsonData();
		for (int i = 0; i < _numberList.Count; i++)
		{
			if (_numberList[i].Count <= 0)
			{
				continue;
			}
			jsonData["MergeNumberList"].Add(new JsonData());
			for (int j = 0; j < _numberList[i].Count; j++)
			{
				// Appends to the array that was just added, which is the last one.
				jsonData["MergeNumberList"][jsonData["MergeNumberList"].Count - 1].Add(_numberList[i][j]);
			}
		}
		SaveData();
	}

	public void SaveChallengeMergeNumberInfo(List<List<int>> _numberList)
	{
		if (_numberList.Count == 0)
		{
			DelectData("ChallengeMergeNumberList");
			return;
		}
		jsonData["ChallengeMergeNumberList"] = new JsonData();
		for (int i = 0; i < _numberList.Count; i++)
		{
			if (_numberList[i].Count <= 0)
			{
				continue;
			}
			jsonData["ChallengeMergeNumberList"].Add(new JsonData());
			for (int j = 0; j < _numberList[i].Count; j++)
			{
				jsonData["ChallengeMergeNumberList"][jsonData["ChallengeMergeNumberList"].Count - 1].Add(_numberList[i][j]);
			}
		}
		SaveData();
	}

	public void SaveCardNumberInfo(List<int> _numberList)
	{
		if (_numberList.Count == 0)
		{
			DelectData("CardNumberList");
			return;
		}
		jsonData["CardNumberList"] = new JsonData();
		for (int i = 0; i < _numberList.Count; i++)
		{
			jsonData["CardNumberList"].Add(_numberList[i]);
		}
		SaveData();
	}

	public void SaveChallengeCardNumberInfo(List<int> _numberList)
	{
		if (_numberList.Count == 0)
		{
			DelectData("ChallengeCardNumberList");
			return;
		}
		jsonData["ChallengeCardNumberList"] = new JsonData();
		for (int i = 0; i < _numberList.Count; i++)
		{
			jsonData["ChallengeCardNumberList"].Add(_numberList[i]);
		}
		SaveData();
	}

	public void SaveDiamondInfo(List<DiamondMergeData> _diamondList)
	{
		if (_diamondList.Count == 0)
		{
			DelectData("DiamondList");
			return;
		}
		jsonData["DiamondList"] = new JsonData();
		for (int i = 0; i < _diamondList.Count; i++)
		{
			JsonData diamondData = new JsonData();
			diamondData["DiamondColumnIndex"] = _diamondList[i].ColumnIndex;
			diamondData["DiamondLineIndex"] = _diamondList[i].LineIndex;
			jsonData["DiamondList"].Add(diamondData);
		}
		SaveData();
	}

	public int GetIntData(string _key)
	{
		// A missing key gives 0. A stored value that is not an integer makes int.Parse throw.
		if (!Detection(_key))
		{
			return 0;
		}
		return int.Parse(jsonData[_key].ToString());
	}

	public float GetFloatData(string _key)
	{
		if (!Detection(_key))
		{
			return 0f;
		}
		return float.Parse(jsonData[_key].ToString());
	}

	public string GetStringData(string _key)
	{
		if (!Detection(_key))
		{
			return string.Empty;
		}
		return jsonData[_key].ToString();
	}

	public List<int> GetSkinsData()
	{
		List<int> list = new List<int>();
		if (!Detection("PlayerSkins"))
		{
			return list;
		}
		for (int i = 0; i < jsonData["PlayerSkins"].Count; i++)
		{
			list.Add(int.Parse(jsonData["PlayerSkins"][i].ToString()));
		}
		return list;
	}

	public List<int> GetChallengeTask()
	{
		List<int> list = new List<int>();
		if (!Detection("ChallengeTask"))
		{
			return list;
		}
		for (int i = 0; i < jsonData["ChallengeTask"].Count; i++)
		{
			list.Add(int.Parse(jsonData["ChallengeTask"][i].ToString()));
		}
		return list;
	}

	public JsonData GetData(string _key)
	{
		// Returns null for a missing key, unlike the typed getters, which return defaults.
		if (!Detection(_key))
		{
			return null;
		}
		return jsonData[_key];
	}

	public int GetShopGoodsData(string _goodsid)
	{
		if (!Detection("ShopData"))
		{
			return 0;
		}
		if (!jsonData["ShopData"].Keys.Contains(_goodsid))
		{
			return 0;
		}
		return int.Parse(jsonData["ShopData"][_goodsid].ToString());
	}

	public string GetSignInTime()
	{
		if (!Detection("SignInTime"))
		{
			return string.Empty;
		}
		return jsonData["SignInTime"].ToString();
	}

	public void GetSignInData(out string _signinTime, out int _ncount)
	{
		// When there is no sign-in data, the out values stay as an empty string and 0.
		_signinTime = string.Empty;
		_ncount = 0;
		if (!Detection("SignInData"))
		{
			return;
		}
		_signinTime = jsonData["SignInData"]["SignInTime"].ToString();
		_ncount = int.Parse(jsonData["SignInData"]["SignInCount"].ToString());
	}

	public int GetSingleSignInData(string _index)
	{
		if (!Detection("SingleSignInCount"))
		{
			return 0;
		}
		if (!jsonData["SingleSignInCount"].Keys.Contains(_index))
		{
			return 0;
		}
		return int.Parse(jsonData["SingleSignInCount"][_index].ToString());
	}

	public int GetTaskData(string _index)
	{
		if (!Detection("TasksData"))
		{
			return 0;
		}
		JsonData tasksData = JsonMapper.ToObject(jsonData["TasksData"].ToString());
		if (!tasksData.Keys.Contains(_index))
		{
			return 0;
		}
		return int.Parse(tasksData[_index].ToString());
	}

	public List<List<int>> GetMergeNumberInfo()
	{
		List<List<int>> list = new List<List<int>>();
		// There is no missing-key check here, unlike GetDiamondMergeData, so MergeNumberList must
		// already exist. GetChallengeMergeNumberInfo and both card getters work the same way.
		for (int i = 0; i < jsonData["MergeNumberList"].Count; i++)
		{
			list.Add(new List<int>());
			for (int j = 0; j < jsonData["MergeNumberList"][i].Count; j++)
			{
				list[i].Add(int.Parse(jsonData["MergeNumberList"][i][j].ToString()));
			}
		}
		return list;
	}

	public List<List<int>> GetChallengeMergeNumberInfo()
	{
		List<List<int>> list = new List<List<int>>();
		for (int i = 0; i < jsonData["ChallengeMergeNumberList"].Count; i++)
		{
			list.Add(new List<int>());
			for (int j = 0; j < jsonData["ChallengeMergeNumberList"][i].Count; j++)
			{
				list[i].Add(int.Parse(jsonData["ChallengeMergeNumberList"][i][j].ToString()));
			}
		}
		return list;
	}

	public List<int> GetCardNumberInfo()
	{
		List<int> list = new List<int>();
		for (int i = 0; i < jsonData["CardNumberList"].Count; i++)
		{
			list.Add(int.Parse(jsonData["CardNumberList"][i].ToString()));
		}
		return list;
	}

	public List<int> GetChallengeCardNumberInfo()
	{
		List<int> list = new List<int>();
		for (int i = 0; i < jsonData["ChallengeCardNumberList"].Count; i++)
		{
			list.Add(int.Parse(jsonData["ChallengeCardNumberList"][i].ToString()));
		}
		return list;
	}

	public List<DiamondMergeData> GetDiamondMergeData()
	{
		List<DiamondMergeData> list = new List<DiamondMergeData>();
		// With no diamonds saved, this returns an empty list; SaveDiamondInfo deletes the key when
		// the list is empty.
		if (!Detection("DiamondList"))
		{
			return list;
		}
		for (int i = 0; i < jsonData["DiamondList"].Count; i++)
		{
			DiamondMergeData item = new DiamondMergeData
			{
				ColumnIndex = int.Parse(jsonData["DiamondList"][i]["DiamondColumnIndex"].ToString()),
				LineIndex = int.Parse(jsonData["DiamondList"][i]["DiamondLineIndex"].ToString())
			};
			list.Add(item);
		}
		return list;
	}
}
