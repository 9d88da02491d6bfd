// Stand-in for the phone's ad / billing / analytics SDK bridge (PlatformUtil), which is not rebuilt.
// Every call writes one "[SDK] ..." line to UnityEngine.Player.log. A rewarded ad is watched to its end
// ("Rewarded 1 <tag>"), an interstitial is shown and closed ("Interstitial <name>"); the answers go on a
// later frame, as the SDK's do, by SendMessage("SDKCallBack", ...) to the GameObject named "GameSdkManager".
// Billing answers unpaid (nothing comes back) unless a test has called PayNextPurchase / PayNextRestore.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class PlatformUtil {
	static PlatformUtil instance;
	public static PlatformUtil Instance () { return instance ??= new PlatformUtil (); }

	Runner runner; // holds the pending answers and the pay flags; Player.Reset() destroys it, so they go too

	// Test hooks (the start program never calls them): the next purchase / restore is paid.
	public void PayNextPurchase () { Run ().payNextPurchase = true; }
	public void PayNextRestore (string id, long msTime) { var r = Run (); r.restoreId = id; r.restoreMs = msTime; }

	// Ads
	public void OnShowAdRewarded (string tag) { Log ("OnShowAdRewarded " + tag); Answer ("Rewarded 1 " + tag); }
	public void OnShowAdInterstitial (string name) { Log ("OnShowAdInterstitial " + name); Answer ("Interstitial " + name); }
	public void OnShowAdBanner () { Log ("OnShowAdBanner"); }
	public void OnCloseAdBanner () { Log ("OnCloseAdBanner"); }
	public void OnShowNative (int left, int top, int right, int bottom) { Log ($"OnShowNative {left} {top} {right} {bottom}"); }
	public void OnCloseNative () { Log ("OnCloseNative"); }
	public void OnShowElect (int x, int y, int w, int h) { Log ($"OnShowElect {x} {y} {w} {h}"); }
	public void OnCloseElect () { Log ("OnCloseElect"); }

	// Billing
	public void OnBuyGoogs (string goodsId, double price, int type) { Buy ("OnBuyGoogs", goodsId, price, type); }
	public void OnBuySubscribe (string goodsId, double price, int type) { Buy ("OnBuySubscribe", goodsId, price, type); }
	public void OnRestoreIAP () {
		var r = Run ();
		if (r.restoreId == null) { Log ("OnRestoreIAP -> nothing to restore"); return; }
		string msg = $"RestoreIAP {r.restoreId} {r.restoreMs}";
		r.restoreId = null;
		Log ("OnRestoreIAP -> " + msg);
		Answer (msg);
	}

	// Analytics, leaderboards, store, share, vibration
	public void OnTDEvent (string id) { Log ("OnTDEvent " + id); }
	public void OnTDCustomEvent (string id, string value) { Log ($"OnTDCustomEvent {id} {value}"); }
	public void OnTDLevel (int level) { Log ("OnTDLevel " + level); }
	public void OnUploadGameCenter (string boardId, int score) { Log ($"OnUploadGameCenter {boardId} {score}"); }
	public void OnShowRanking () { Log ("OnShowRanking"); }
	public void OnGoAppStore (string url) { Log ("OnGoAppStore " + url); }
	public void OnNativeShare (string text, Texture2D img) { Log ($"OnNativeShare \"{text}\" " + (img != null ? "with image" : "without image")); }
	public void OnShock (float seconds) { Log ("OnShock " + seconds.ToString ("0.###", CultureInfo.InvariantCulture)); }

	void Buy (string call, string goodsId, double price, int type) {
		string head = $"{call} {goodsId} {price.ToString ("0.##", CultureInfo.InvariantCulture)} {type}";
		var r = Run ();
		if (!r.payNextPurchase) { Log (head + " -> unpaid"); return; }
		r.payNextPurchase = false;
		string msg = $"BuyGoods {goodsId} {DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ()}";
		Log (head + " -> paid: " + msg);
		Answer (msg);
	}

	static void Log (string line) { Player.log?.Invoke ("[SDK] " + line); }

	void Answer (string msg) { Run ().pending.Add ((Player.frameCount, msg)); }

	Runner Run () {
		if (runner == null || runner.gameObject == null) {
			var go = new GameObject ("PlatformUtilSDK");
			UnityEngine.Object.DontDestroyOnLoad (go);
			runner = go.AddComponent<Runner> ();
		}
		return runner;
	}

	class Runner : MonoBehaviour {
		public readonly List<(int frame, string msg)> pending = new List<(int, string)> ();
		public bool payNextPurchase;
		public string restoreId;
		public long restoreMs;
		void Update () {
			var due = pending.FindAll (p => p.frame != Player.frameCount);
			if (due.Count == 0) return;
			pending.RemoveAll (p => p.frame != Player.frameCount);
			foreach (var (_, msg) in due) {
				GameObject target = GameObject.Find ("GameSdkManager");
				if (target == null) { Log ("answer dropped (no GameSdkManager): " + msg); continue; }
				Log ("answer: " + msg);
				target.SendMessage ("SDKCallBack", msg);
			}
		}
	}
}
