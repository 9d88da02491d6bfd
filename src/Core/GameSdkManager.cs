/*
 * Turns space-separated callback strings from the platform SDK into game actions. SDKCallBack
 * splits the string into words and picks a branch by the first word: rewarded-ad results,
 * interstitial-ad results, purchases, purchase restores, or the launch source. Rewarded and
 * restore messages lose their first word before going to RewardHandle or RestoreIAPHandle.
 * Interstitial messages get the same treatment before going to InterstitialHandle. Purchases are
 * handled inline, reading the goods id at index 1 and, for subscriptions, a date at index 2.
 * Handlers change GameData values, save them through GamePlayerPrefsManager, and then refresh UI
 * pages or move GameStateManager to a new state.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Game sdk manager.
/// </summary>
public class GameSdkManager : Singleton<GameSdkManager> {
	/// <summary>
	/// Opcode for rewarded-ad messages; the names after it are reward types matched against the
	/// second remaining word in RewardHandle.
	/// </summary>
	public const string Rewarded = "Rewarded";
	public const string ReviveReward = "ReviveReward";
	public const string FillCard = "FillCard";
	public const string TokenReward = "TokenReward";
	public const string DoubleToken = "DoubleToken";
	public const string Lottery = "Lottery";
	public const string DoubleDebris = "DoubleDebris";
	public const string DoubleChallenge = "DoubleChallenge";
	public const string ChallengeReviveReward = "ChallengeReviveReward";
	public const string DoubleDailyReward = "DoubleDailyReward"; 
	public const string LevelUp = "LevelUp";

	/// <summary>
	/// Opcode for interstitial-ad messages; GoHome, Again, Pause and Result are the follow-up
	/// actions InterstitialHandle checks.
	/// </summary>
	public const string Interstitial = "Interstitial";
	public const string GoHome = "GoHome";
	public const string Again = "Again";
	public const string Pause = "Pause";
	public const string Result = "Result";
	public const string AppPause = "AppPause";
	public const string ResultSwitch = "ResultSwitch";
	public const string SettingSwitch = "SettingSwitch";

	/// <summary>
	/// Opcodes for purchase and restore messages; FromTypeName marks a message that only records
	/// the launch source.
	/// </summary>
	public const string BuyGoods = "BuyGoods";
	public const string RestoreIAP = "RestoreIAP";

	public const string FromTypeName = "FromType";

	public void Init () {

	}

	/// <summary>
	/// Example: "Rewarded 1 LevelUp" becomes ["1", "LevelUp"] for RewardHandle. "BuyGoods gems2"
	/// keeps the opcode, so the goods id is read at index 1.
	/// </summary>
	public void SDKCallBack (string _value) {
		List<string> valueList = new List<string> (_value.Split (' '));
		if (valueList.Count <= 0) {
			return;
		}

		string optype = valueList[0];
		if (optype == Rewarded) {
			valueList.RemoveAt (0);
			RewardHandle (valueList);
		} else if (optype == Interstitial) {
			valueList.RemoveAt (0);
			InterstitialHandle (valueList);
		} else if (optype == BuyGoods) {
			// Each gem pack saves the current token total plus its size and passes the pack index
			// and amount to the shop page.
			string goodsId = valueList[1];
			if (goodsId == "gems1") {
				Singleton<GamePlayerPrefsManager>.Instance.SaveData ("PlayerToken", GameData.GameToken + 80);
				UIManager.Instance.GetPage<UIGameShop> ().SetToken (1, 80);
			} else if (goodsId == "gems2") {
				Singleton<GamePlayerPrefsManager>.Instance.SaveData ("PlayerToken", GameData.GameToken + 200);
				UIManager.Instance.GetPage<UIGameShop> ().SetToken (2, 200);
			} else if (goodsId == "gems3") {
				Singleton<GamePlayerPrefsManager>.Instance.SaveData ("PlayerToken", GameData.GameToken + 400);
				UIManager.Instance.GetPage<UIGameShop> ().SetToken (3, 400);
			} else if (goodsId == "mp_removeads") {
				// Remove-ads sets the NotAds flag and hides the banner at once.
				Singleton<GamePlayerPrefsManager>.Instance.SaveData ("NotAds", 1);
				PlatformUtil.Instance ().OnCloseAdBanner ();
			} else if (goodsId == "gembox") {
				UIManager.Instance.ClosePage<UIGameGemFactory> ();
				// Turns stored debris into tokens at 1.25 debris per token, rounding up. 10 debris
				// gives 8 tokens; 11 debris gives ceil(8.8) = 9. Debris is then reset to 0 and
				// saved.
				int value = Mathf.CeilToInt ((float)GameData.DebrisCount / 1.25f);
				int oldToken = GameData.GameToken;
				GameData.GameToken += value;
				Singleton<GamePlayerPrefsManager>.Instance.SaveData ("PlayerToken", GameData.GameToken);	
				// Receives the token total from before the gain, which was captured before
				// GameToken was raised.
				Singletion<GameManager>.Instance.SetCurToken (oldToken);
				GameData.DebrisCount = 0;
				Singleton<GamePlayerPrefsManager>.Instance.SaveData ("DebrisCount", GameData.DebrisCount);	
			} else if (goodsId == "week_subscribe") {
				string dateTime = valueList[2];
				// The expiry is the purchase date plus 7 days. The first subscription ever, while
				// SubscribeTryout is still 0, adds 3 more days (10 in total) and sets the flag so
				// the bonus happens only once.
				DateTime dt = TimeTool.ConvertStringToDateTime (dateTime).AddDays (7);
				if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData ("SubscribeTryout") == 0) {
					Singleton<GamePlayerPrefsManager>.Instance.SaveData ("SubscribeTryout", 1);
					dt = dt.AddDays (3);
				}
				// The expiry goes through its numeric form and is parsed back below, so
				// SubscribeDate is saved as the DateTime's string form.
				dateTime = TimeTool.ConvertDateTimeToInt (dt).ToString();
				// Subscribe is 0 only before any subscription. The first purchase also grants 50
				// tokens, records today's date in SubscribeGive and hides the banner. Later
				// purchases only update the plan and the expiry.
				if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData ("Subscribe") == 0) {
					Singleton<GamePlayerPrefsManager>.Instance.SaveData ("Subscribe", 1);
					Singleton<GamePlayerPrefsManager>.Instance.SaveData ("SubscribeDate", TimeTool.ConvertStringToDateTime (dateTime).ToString ());
					int oldToken = GameData.GameToken;
					GameData.GameToken += 50;
					Singleton<GamePlayerPrefsManager>.Instance.SaveData ("PlayerToken", GameData.GameToken);
					Singleton<GamePlayerPrefsManager>.Instance.SaveData ("SubscribeGive", DateTime.Now.Date.ToString ());
					Singletion<GameManager>.Instance.SetCurToken (oldToken);
					PlatformUtil.Instance ().OnCloseAdBanner ();
				} else {
					Singleton<GamePlayerPrefsManager>.Instance.SaveData ("Subscribe", 1);
					Singleton<GamePlayerPrefsManager>.Instance.SaveData ("SubscribeDate", TimeTool.ConvertStringToDateTime (dateTime).ToString ());
				}
			} else if (goodsId == "month_subscribe") {
				string dateTime = valueList[2];
				// Same flow as the weekly plan, but with a one-month period and Subscribe set to 2
				// instead of 1.
				DateTime dt = TimeTool.ConvertStringToDateTime (dateTime).AddMonths (1);
				if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData ("SubscribeTryout") == 0) {
					Singleton<GamePlayerPrefsManager>.Instance.SaveData ("SubscribeTryout", 1);
					dt = dt.AddDays (3);
				}
				dateTime = TimeTool.ConvertDateTimeToInt (dt).ToString ();
				if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData ("Subscribe") == 0) {
					Singleton<GamePlayerPrefsManager>.Instance.SaveData ("Subscribe", 2);
					Singleton<GamePlayerPrefsManager>.Instance.SaveData ("SubscribeDate", TimeTool.ConvertStringToDateTime (dateTime).ToString ());
					int oldToken = GameData.GameToken;
					GameData.GameToken += 50;
					Singleton<GamePlayerPrefsManager>.Instance.SaveData ("PlayerToken", GameData.GameToken);
					Singleton<GamePlayerPrefsManager>.Instance.SaveData ("SubscribeGive", DateTime.Now.Date.ToString ());
					Singletion<GameManager>.Instance.SetCurToken (oldToken);
					PlatformUtil.Instance ().OnCloseAdBanner ();
				} else {
					Singleton<GamePlayerPrefsManager>.Instance.SaveData ("Subscribe", 2);
					Singleton<GamePlayerPrefsManager>.instance.SaveData ("SubscribeDate", TimeTool.ConvertStringToDateTime (dateTime).ToString ());
				}
			}
		} else if (optype == RestoreIAP) {
			valueList.RemoveAt (0);
			RestoreIAPHandle (valueList);
		} else if (optype == FromTypeName) {
			// Only records that the game was reached through the SDK; the rest of the message is
			// ignored.
			GameLogic.fromType = FromType.SDK;
		}
	}

	/// <summary>
	/// Restores the IAP handle.
	/// </summary>
	/// <param name="_values">Callback values.</param>
	void RestoreIAPHandle (List<string> _values) {
		// The first word is the product id and, for subscriptions, the second is the original
		// purchase date.
		string shopId = _values [0];
		if (shopId == "mp_removeads") {
			Singleton<GamePlayerPrefsManager>.Instance.SaveData ("NotAds", 1);
			PlatformUtil.Instance ().OnCloseAdBanner ();
		} else if (shopId == "week_subscribe") {
			string dateTime = _values [1];
			// The restored expiry is the purchase date plus one period, with no trial bonus. If
			// that expiry is at or before now, nothing is saved, so an expired subscription stays
			// inactive.
			dateTime = TimeTool.ConvertDateTimeToInt (TimeTool.ConvertStringToDateTime (dateTime).AddDays (7)).ToString ();
			if (long.Parse (dateTime) <= TimeTool.ConvertDateTimeToInt (DateTime.Now)) {
				return;
			}
			Singleton<GamePlayerPrefsManager>.Instance.SaveData ("Subscribe", 1);
			Singleton<GamePlayerPrefsManager>.Instance.SaveData ("SubscribeDate", TimeTool.ConvertStringToDateTime (dateTime).ToString ());
			PlatformUtil.Instance().OnCloseAdBanner();
		} else if (shopId == "month_subscribe") {
			string dateTime = _values [1];
			dateTime = TimeTool.ConvertDateTimeToInt (TimeTool.ConvertStringToDateTime (dateTime).AddMonths (1)).ToString ();
			if (long.Parse (dateTime) <= TimeTool.ConvertDateTimeToInt (DateTime.Now)) {
				return;
			}
			Singleton<GamePlayerPrefsManager>.Instance.SaveData ("Subscribe", 2);
			Singleton<GamePlayerPrefsManager>.Instance.SaveData ("SubscribeDate", TimeTool.ConvertStringToDateTime (dateTime).ToString ());
			PlatformUtil.Instance().OnCloseAdBanner();
		}
	}

	/// <summary>
	/// Rewards the handle.
	/// </summary>
	/// <param name="_values">Callback values.</param>
	void RewardHandle (List<string> _values) {
		if (_values.Count <= 0) {
			return;
		}
		// The first word is a count; "0" ends the handling with no reward. A non-zero count must
		// be followed by a reward type at index 1.
		int count = int.Parse(_values[0]);
		if (count == 0) {
			return;
		}
		string rewardType = _values[1];
		if (rewardType == TokenReward) {
			// Adds the fixed free reward and sets the next free time to now plus the configured
			// interval.
			Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", GameData.GameToken + GameStaticData.FreeReward);
			Singletion<GameManager>.Instance.nextFreeDate = DateTime.Now.AddSeconds(GameStaticData.FreeInterval);
			UIManager.Instance.ShowPage<UIGameReward>(1);
		} else if (rewardType == ReviveReward) {
			UIManager.Instance.GetPage<UIGameResurrection>().ReviveCallback();
		} else if (rewardType == DoubleToken) {
			// rewardDiamond is added, shown and then cleared to 0, so the same bonus cannot be
			// granted twice. After that the game moves to Over and the more-gems page closes.
			Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", GameData.GameToken + Singletion<GameManager>.Instance.rewardDiamond);
			UIManager.Instance.ShowPage<UIGameReward>(Singletion<GameManager>.Instance.rewardDiamond);
			Singletion<GameManager>.Instance.rewardDiamond = 0;
			GameStateManager.Instance.EnterNextState(GameStateEnum.Over);
			UIManager.Instance.ClosePage<UIGameMoreGems>();
		} else if (rewardType == Lottery) {
			UIManager.Instance.GetPage<UIGameLottery>().WatchAdsCallback();
		} else if (rewardType == DoubleDebris) {
			GameData.DebrisCount += Singletion<GameManager>.Instance.debrisCount;
			// Clamps to the maximum. For example, 90 held plus 20 earned with a maximum of 100
			// saves 100.
			GameData.DebrisCount = GameData.DebrisCount >= GameStaticData.DebrisMaxCount ? GameStaticData.DebrisMaxCount : GameData.DebrisCount;
			Singleton<GamePlayerPrefsManager>.Instance.SaveData("DebrisCount", GameData.DebrisCount);
			UIManager.Instance.GetPage<UIGameRun>().DoubleDebris();
		} else if (rewardType == DoubleChallenge) {
			Singleton<SoundManage>.Instance.PlayMusic(SoundManage.GetToken);
			// Adds twice the reward of the current challenge. The same total is passed to the
			// result page with the flag set to true.
			Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", GameData.GameToken + GameStaticDataManager.GetChallengeDataBaseIndex(Singletion<GameManager>.Instance.challengeIndex).Reward * 2);
			UIManager.Instance.GetPage<UIGameChallengeResult>().SetToken(GameData.GameToken + GameStaticDataManager.GetChallengeDataBaseIndex(Singletion<GameManager>.Instance.challengeIndex).Reward * 2, true);
		} else if (rewardType == ChallengeReviveReward) {
			UIManager.Instance.GetPage<UIGameChallengeResurrection>().ReviveCallback();
		} else if (rewardType == DoubleDailyReward) {
			UIManager.Instance.GetPage<UIGameDailyReward>().DoubleDaily();
		} else if (rewardType == LevelUp) {
			UIManager.Instance.ClosePage<UIGameLevelUp>();
			// Level-up closes its page and grants a flat 2 tokens.
			Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", GameData.GameToken + 2);
			UIManager.Instance.ShowPage<UIGameReward>(2);
		}
	}

	/// <summary>
	/// Interstitials the handle.
	/// </summary>
	/// <param name="_values">Callback values.</param>
	void InterstitialHandle (List<string> _values) {
		if (_values.Count <= 0) {
			return;
		}
		// The word names what should happen after the ad closes.
		string showPageAfterAd = _values[0];
		if (showPageAfterAd == Pause) {
			UIManager.Instance.ShowPage<UIGamePause> ();
		} else if (showPageAfterAd == GoHome) {
			// GoHome does nothing while already in Start. From Over or Run it returns to Start,
			// and in any other state it leaves the state unchanged.
			if (GameStateManager.Instance.gameState == GameStateEnum.Start) {
				return;
			}
			if (GameStateManager.Instance.gameState == GameStateEnum.Over || GameStateManager.Instance.gameState == GameStateEnum.Run) {
				GameStateManager.Instance.EnterNextState(GameStateEnum.Start);
			}
		} else if (showPageAfterAd == Again) {
			GameStateManager.Instance.EnterNextState(GameStateEnum.Run);
		} else if (showPageAfterAd == Result) {
			GameStateManager.Instance.EnterNextState(GameStateEnum.Over);
		}
	}
}
