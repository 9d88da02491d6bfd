/*
 * Keeps one prefab and one BaseObjectPool for each kind of game object in static fields, plus one
 * pool per effect id. LoadAllPrefabs loads each prefab from Resources and builds its pool with
 * that kind's size constants. Callers take objects with a Create method, which parents them under
 * a given transform, and return them with the matching Recover method, which detaches them and
 * hands them back to the same pool. While a pool field is still null, Create returns null and
 * Recover destroys the object. Effect pools are keyed by id from
 * GameStaticDataManager.effectDataDic, built by LoadEffectPrefabs and released by ClearAll, which
 * leaves the named pools in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game pool manager.
/// </summary>
public class GamePoolManager
{
	/// <summary>
	/// The constructor does nothing because all state and methods are static, so callers go through
	/// the class name rather than an instance.
	/// </summary>
	public GamePoolManager ()
	{
	}

	#region Pool
	#region Effect
	/// <summary>
	/// These sizes are shared by every per-id pool that LoadEffectPrefabs builds, so each effect id
	/// gets its own pool created with 3, 3 and 20.
	/// </summary>
	public const int Effect_Init_Size = 3;
	public const int Effect_Realloc_Size = 3;
	public const int Effect_Max_Size = 20;
	#endregion
	#region MergeItem
	/// <summary>
	/// Each group of three constants is passed, in order, as the init, realloc and max arguments of
	/// the BaseObjectPool for that kind. Merge items use the largest numbers: 25, 5 and 50.
	/// </summary>
	public const int MergeItem_Init_Size = 25;
	public const int MergeItem_Realloc_Size = 5;
	public const int MergeItem_Max_Size = 50;
	#endregion
	#region Card
	/// <summary>
	/// Cards use a realloc argument of 1, the same as Hammer, Rainbow and Carry.
	/// </summary>
	public const int Card_Init_Size = 5;
	public const int Card_Realloc_Size = 1;
	public const int Card_Max_Size = 20;
	#endregion
	#region Score
	public const int Score_Init_Size = 10;
	public const int Score_Realloc_Size = 5;
	public const int Score_Max_Size = 25;
	#endregion
	#region MergeEffect
	public const int MergeEffect_Init_Size = 3;
	public const int MergeEffect_Realloc_Size = 3;
	public const int MergeEffect_Max_Size = 10;
	#endregion
	#region MergeStar
	public const int MergeStar_Init_Size = 3;
	public const int MergeStar_Realloc_Size = 3;
	public const int MergeStar_Max_Size = 10;
	#endregion
	#region Hammer
	/// <summary>
	/// Hammer and Carry use the smallest limits of all kinds: 1, 1 and 2.
	/// </summary>
	public const int Hammer_Init_Size = 1;
	public const int Hammer_Realloc_Size = 1;
	public const int Hammer_Max_Size = 2;
	#endregion
	#region Rainbow
	public const int Rainbow_Init_Size = 1;
	public const int Rainbow_Realloc_Size = 1;
	public const int Rainbow_Max_Size = 5;
	#endregion
	#region Diamond
	/// <summary>
	/// Diamond starts at 3 with a max of 5.
	/// </summary>
	public const int Diamond_Init_Size = 3;
	public const int Diamond_Realloc_Size = 3;
	public const int Diamond_Max_Size = 5;
	#endregion
	#region Eliminate
	public const int Eliminate_Init_Size = 5;
	public const int Eliminate_Realloc_Size = 5;
	public const int Eliminate_Max_Size = 20;
	#endregion
	#region Carry
	public const int Carry_Init_Size = 1;
	public const int Carry_Realloc_Size = 1;
	public const int Carry_Max_Size = 2;
	#endregion
	#region Debris
	public const int Debris_Init_Size = 3;
	public const int Debris_Realloc_Size = 3;
	public const int Debris_Max_Size = 10;
	#endregion
	#endregion

	/// <summary>
	/// Each prefab field is null until its Load method runs. It stays null if Resources.Load finds
	/// no asset at the path.
	/// </summary>
	public static GameObject mergeItemPre;
	public static GameObject cardPre;
	public static GameObject scorePre;
	public static GameObject mergeEffectPre;
	public static GameObject mergeStarPre;
	public static GameObject hammerPre;
	public static GameObject rainbowPre;
	public static GameObject diamondPre;
	public static GameObject eliminatePre;
	public static GameObject carryPre;
	public static GameObject debrisPre;

	/// <summary>
	/// Filled only by LoadEffectPrefabs, with one prefab added per entry of effectDataDic in that
	/// dictionary's enumeration order. It is emptied by ClearAll.
	/// </summary>
	public static List<GameObject> effectPreList = new List<GameObject>();

	/// <summary>
	/// Each pool field stays null until LoadAllPrefabs runs. The Create and Recover methods test
	/// for null so that calls made before loading do not throw.
	/// </summary>
	public static BaseObjectPool MergeItemPool;
	public static BaseObjectPool CardPool;
	public static BaseObjectPool ScorePool;
	public static BaseObjectPool MergeEffectPool;
	public static BaseObjectPool MergeStarPool;
	public static BaseObjectPool HammerPool;
	public static BaseObjectPool RainbowPool;
	public static BaseObjectPool DiamondPool;
	public static BaseObjectPool EliminatePool;
	public static BaseObjectPool CarryPool;
	public static BaseObjectPool DebrisPool;
	/// <summary>
	/// Maps an effect id to its own pool. Because it is initialized at declaration, it is empty
	/// rather than null until LoadEffectPrefabs runs, unless code outside reassigns it.
	/// </summary>
	public static Dictionary<int, BaseObjectPool> EffectPoolDic = new Dictionary<int, BaseObjectPool>();

	/// <summary>
	/// Generates the pool.
	/// </summary>
	/// <returns>The pool.</returns>
	/// <param name="_go">Prefab.</param>
	/// <param name="_initSize">Init size.</param>
	/// <param name="_reallocSize">Realloc size.</param>
	/// <param name="_maxSize">Max size.</param>
	public static BaseObjectPool GeneratePool (GameObject _go, int _initSize, int _reallocSize, int _maxSize)
	{
		// Forwards all four arguments unchanged; every named pool and every effect pool is
		// constructed through this method.
		BaseObjectPool pool = new BaseObjectPool (_go, _initSize, _reallocSize, _maxSize);

		return pool;
	}

	/// <summary>
	/// Loads all prefabs.
	/// </summary>
	public static void LoadAllPrefabs ()
	{
		#region Built-in Resources
		// Each call loads one prefab and replaces the pool field for that kind, and no call
		// depends on another, so their order does not matter. Calling LoadAllPrefabs again swaps
		// in fresh pools, and later Recover calls then return objects to the new pools rather than
		// the old ones. Effect pools are not built here.
		LoadMergeItemPrefabs ();
		LoadCardPrefabs ();
		LoadScorePrefabs ();
		LoadMergeEffectPrefabs ();
		LoadMergeStarPrefabs ();
		LoadHammerPrefab ();
		LoadRainbowPrefab ();
		LoadDiamondPrefab ();
		LoadEliminatePrefab ();
		LoadCarryPrefab ();
		LoadDebrisPrefab ();
		#endregion
	}

	/// <summary>
	/// Releases only the effect side: each effect pool is cleared and the dictionary and prefab
	/// list are emptied. Named pools such as MergeItemPool are left untouched.
	/// </summary>
	public static void ClearAll ()
	{
		effectPreList.Clear ();
		// The loop only reads EffectPoolDic, so enumerating Keys is allowed. Clearing happens
		// after the loop because changing the dictionary inside it would invalidate the
		// enumerator.
		foreach (var item in EffectPoolDic.Keys) {
			EffectPoolDic [item].ClearPool ();
		}
		// Afterwards CreateEffect returns null and RecoverEffect destroys any object it gets until
		// effect pools are loaded again. The empty dictionary also lets LoadEffectPrefabs run
		// again without Add throwing on an id that is already present.
		EffectPoolDic.Clear ();
	}

	#region MergeItem
	private const string mergeItemPath = "Prefabs";
	private const string mergeItemPrefab = "MergeItem";

	private static void LoadMergeItemPrefabs ()
	{
		// The format joins folder and asset name, so "Prefabs" and "MergeItem" give
		// "Prefabs/MergeItem", which Resources.Load resolves inside a Resources folder. Every
		// named kind follows this pattern.
		mergeItemPre = Resources.Load<GameObject> (string.Format ("{0}/{1}", mergeItemPath, mergeItemPrefab));

		MergeItemPool = GeneratePool (mergeItemPre, MergeItem_Init_Size, MergeItem_Realloc_Size, MergeItem_Max_Size);
	}

	/// <summary>
	/// Creates the merge item.
	/// </summary>
	/// <returns>The merge item.</returns>
	/// <param name="_parent">Parent transform.</param>
	public static GameObject CreateMergeItem (Transform _parent)
	{
		// Returns null instead of throwing when called before LoadAllPrefabs, so callers must
		// check the result.
		if (MergeItemPool == null) {
			return null;
		}

		GameObject go = MergeItemPool.CreateObject ();
		// SetParent with one argument keeps the world position, rotation and scale, so the local
		// values under _parent may differ from the prefab's. A null _parent leaves the object at
		// the scene root.
		go.transform.SetParent (_parent);

		return go;
	}

	/// <summary>
	/// Recovers the merge item.
	/// </summary>
	/// <param name="_go">Game object.</param>
	public static void RecoverMergeItem (GameObject _go)
	{
		// A null object is ignored.
		if (_go == null) {
			return;
		}

		// With no pool there is nowhere to return the object, so it is destroyed instead of being
		// left in the scene.
		if (MergeItemPool == null) {
			UnityEngine.Object.Destroy (_go);
			return;
		}

		// Detaching first makes the object a scene root, so destroying its former parent later
		// does not also destroy an object now held by the pool.
		_go.transform.SetParent (null);
		MergeItemPool.DestroyObject (_go);
	}
	#endregion

	#region Card
	private const string cardPath = "Prefabs";
	private const string cardPrefab = "Card";

	private static void LoadCardPrefabs ()
	{
		cardPre = Resources.Load<GameObject> (string.Format ("{0}/{1}", cardPath, cardPrefab));

		CardPool = GeneratePool (cardPre, Card_Init_Size, Card_Realloc_Size, Card_Max_Size);
	}

	/// <summary>
	/// Creates the card.
	/// </summary>
	/// <returns>The card.</returns>
	/// <param name="_parent">Parent.</param>
	public static GameObject CreateCard (Transform _parent)
	{
		// Same guard as CreateMergeItem, applied to CardPool.
		if (CardPool == null) {
			return null;
		}

		GameObject go = CardPool.CreateObject ();
		go.transform.SetParent (_parent);
		return go;
	}

	/// <summary>
	/// Recovers the card.
	/// </summary>
	/// <param name="_go">Game object.</param>
	public static void RecoverCard (GameObject _go)
	{
		if (_go == null) {
			return;
		}

		// Cards recovered before CardPool exists are destroyed, matching the other Recover
		// methods.
		if (CardPool == null) {
			UnityEngine.Object.Destroy (_go);
			return;
		}

		_go.transform.SetParent (null);
		CardPool.DestroyObject (_go);
	}
	#endregion

	#region Score
	private const string scorePath = "Prefabs";
	/// <summary>
	/// The asset name is "MergeScore", so this pool loads "Prefabs/MergeScore", not
	/// "Prefabs/Score".
	/// </summary>
	private const string scorePrefab = "MergeScore";

	private static void LoadScorePrefabs ()
	{
		scorePre = Resources.Load<GameObject> (string.Format ("{0}/{1}", scorePath, scorePrefab));

		ScorePool = GeneratePool (scorePre, Score_Init_Size, Score_Realloc_Size, Score_Max_Size);
	}

	/// <summary>
	/// Creates the score.
	/// </summary>
	/// <returns>The score.</returns>
	/// <param name="_parent">Parent.</param>
	public static GameObject CreateScore (Transform _parent)
	{
		if (ScorePool == null) {
			return null;
		}

		GameObject go = ScorePool.CreateObject ();
		go.transform.SetParent (_parent);
		return go;
	}

	/// <summary>
	/// Recovers the score.
	/// </summary>
	/// <param name="_go">Game object.</param>
	public static void RecoverScore (GameObject _go)
	{
		if (_go == null) {
			return;
		}

		if (ScorePool == null) {
			UnityEngine.Object.Destroy (_go);
			return;
		}

		_go.transform.SetParent (null);
		ScorePool.DestroyObject (_go);
	}
	#endregion

	#region MergeEffect
	private const string mergeEffectPath = "Prefabs";
	private const string mergeEffectPrefab = "MergeEffect";

	private static void LoadMergeEffectPrefabs ()
	{
		mergeEffectPre = Resources.Load<GameObject> (string.Format ("{0}/{1}", mergeEffectPath, mergeEffectPrefab));

		// Built with 3, 3 and 10.
		MergeEffectPool = GeneratePool (mergeEffectPre, MergeEffect_Init_Size, MergeEffect_Realloc_Size, MergeEffect_Max_Size);
	}

	/// <summary>
	/// Creates the merge effect.
	/// </summary>
	/// <returns>The merge effect.</returns>
	/// <param name="_parent">Parent.</param>
	public static GameObject CreateMergeEffect (Transform _parent)
	{
		if (MergeEffectPool == null) {
			return null;
		}

		GameObject go = MergeEffectPool.CreateObject ();
		go.transform.SetParent (_parent);
		return go;
	}

	/// <summary>
	/// Recovers the merge effect.
	/// </summary>
	/// <param name="_go">Game object.</param>
	public static void RecoverMergeEffect (GameObject _go)
	{
		if (_go == null) {
			return;
		}

		if (MergeEffectPool == null) {
			UnityEngine.Object.Destroy (_go);
			return;
		}

		_go.transform.SetParent (null);
		MergeEffectPool.DestroyObject (_go);
	}
	#endregion

	#region MergeStar
	private const string mergeStarPath = "Prefabs";
	private const string mergeStarPrefab = "MergeStar";

	private static void LoadMergeStarPrefabs ()
	{
		// Merge stars load "Prefabs/MergeStar" and use the same 3, 3 and 10 sizes as merge
		// effects.
		mergeStarPre = Resources.Load<GameObject> (string.Format ("{0}/{1}", mergeStarPath, mergeStarPrefab));

		MergeStarPool = GeneratePool (mergeStarPre, MergeStar_Init_Size, MergeStar_Realloc_Size, MergeStar_Max_Size);
	}

	/// <summary>
	/// Creates the merge star.
	/// </summary>
	/// <returns>The merge star.</returns>
	/// <param name="_parent">Parent.</param>
	public static GameObject CreateMergeStar (Transform _parent)
	{
		if (MergeStarPool == null) {
			return null;
		}

		GameObject go = MergeStarPool.CreateObject ();
		go.transform.SetParent (_parent);
		return go;
	}

	/// <summary>
	/// Recovers the merge star.
	/// </summary>
	/// <param name="_go">Game object.</param>
	public static void RecoverMergeStar (GameObject _go)
	{
		if (_go == null) {
			return;
		}

		if (MergeStarPool == null) {
			UnityEngine.Object.Destroy (_go);
			return;
		}

		_go.transform.SetParent (null);
		MergeStarPool.DestroyObject (_go);
	}
	#endregion

	#region Hammer
	private const string hammerPath = "Prefabs";
	private const string hammerPrefab = "Hammer";

	private static void LoadHammerPrefab ()
	{
		hammerPre = Resources.Load <GameObject> (string.Format ("{0}/{1}", hammerPath, hammerPrefab));

		HammerPool = GeneratePool (hammerPre, Hammer_Init_Size, Hammer_Realloc_Size, Hammer_Max_Size);
	}

	/// <summary>
	/// Returns null when HammerPool has not been built; otherwise returns a pooled object under
	/// _parent.
	/// </summary>
	public static GameObject CreateHammer (Transform _parent)
	{
		if (HammerPool == null) {
			return null;
		}

		GameObject go = HammerPool.CreateObject ();
		go.transform.SetParent (_parent);
		return go;
	}

	/// <summary>
	/// Follows the RecoverMergeItem order: ignore null, destroy if there is no pool, otherwise
	/// detach and return the object to HammerPool.
	/// </summary>
	public static void RecoverHammer (GameObject _go)
	{
		if (_go == null) {
			return;
		}

		if (HammerPool == null) {
			UnityEngine.Object.Destroy (_go);
			return;
		}

		_go.transform.SetParent (null);
		HammerPool.DestroyObject (_go);
	}
	#endregion

	#region Rainbow
	private const string rainbowPath = "Prefabs";
	private const string rainbowPrefab = "Rainbow";

	private static void LoadRainbowPrefab ()
	{
		// Loads "Prefabs/Rainbow".
		rainbowPre = Resources.Load <GameObject> (string.Format ("{0}/{1}", rainbowPath, rainbowPrefab));

		RainbowPool = GeneratePool (rainbowPre, Rainbow_Init_Size, Rainbow_Realloc_Size, Rainbow_Max_Size);
	}

	public static GameObject CreateRainbow (Transform _parent)
	{
		if (RainbowPool == null) {
			return null;
		}

		GameObject go = RainbowPool.CreateObject ();
		go.transform.SetParent (_parent);
		return go;
	}

	public static void RecoverRainbow (GameObject _go)
	{
		if (_go == null) {
			return;
		}

		if (RainbowPool == null) {
			UnityEngine.Object.Destroy (_go);
			return;
		}

		_go.transform.SetParent (null);
		RainbowPool.DestroyObject (_go);
	}
	#endregion

	#region Diamond
	private const string diamondPath = "Prefabs";
	private const string diamondPrefab = "Diamond";

	private static void LoadDiamondPrefab ()
	{
		diamondPre = Resources.Load <GameObject> (string.Format ("{0}/{1}", diamondPath, diamondPrefab));

		DiamondPool = GeneratePool (diamondPre, Diamond_Init_Size, Diamond_Realloc_Size, Diamond_Max_Size);
	}

	public static GameObject CreateDiamond (Transform _parent)
	{
		if (DiamondPool == null) {
			return null;
		}

		GameObject go = DiamondPool.CreateObject ();
		go.transform.SetParent (_parent);
		return go;
	}

	/// <summary>
	/// Diamonds return to DiamondPool, whose max argument is 5.
	/// </summary>
	public static void RecoverDiamond (GameObject _go)
	{
		if (_go == null) {
			return;
		}

		if (DiamondPool == null) {
			UnityEngine.Object.Destroy (_go);
			return;
		}

		_go.transform.SetParent (null);
		DiamondPool.DestroyObject (_go);
	}
	#endregion

	#region Eliminate
	private const string eliminatePath = "Prefabs";
	/// <summary>
	/// The asset is "EliminateEffect", so this pool loads "Prefabs/EliminateEffect".
	/// </summary>
	private const string eliminatePrefab = "EliminateEffect";

	private static void LoadEliminatePrefab ()
	{
		eliminatePre = Resources.Load<GameObject> (string.Format ("{0}/{1}", eliminatePath, eliminatePrefab));

		EliminatePool = GeneratePool (eliminatePre, Eliminate_Init_Size, Eliminate_Realloc_Size, Eliminate_Max_Size);
	}

	/// <summary>
	/// Creates the eliminate.
	/// </summary>
	/// <returns>The eliminate.</returns>
	/// <param name="_parent">Parent transform.</param>
	public static GameObject CreateEliminate (Transform _parent)
	{
		if (EliminatePool == null) {
			return null;
		}

		GameObject go = EliminatePool.CreateObject ();
		go.transform.SetParent (_parent);

		return go;
	}

	/// <summary>
	/// Recovers the eliminate.
	/// </summary>
	/// <param name="_go">Game object.</param>
	public static void RecoverEliminate (GameObject _go)
	{
		if (_go == null) {
			return;
		}

		if (EliminatePool == null) {
			UnityEngine.Object.Destroy (_go);
			return;
		}

		// Detaching before returning keeps the pooled object from being destroyed along with its
		// former parent.
		_go.transform.SetParent (null);
		EliminatePool.DestroyObject (_go);
	}
	#endregion

	#region Carry
	private const string carryPath = "Prefabs";
	private const string carryPrefab = "Carry";

	private static void LoadCarryPrefab ()
	{
		carryPre = Resources.Load<GameObject> (string.Format ("{0}/{1}", carryPath, carryPrefab));

		// Carry uses the minimal sizes 1, 1 and 2.
		CarryPool = GeneratePool (carryPre, Carry_Init_Size, Carry_Realloc_Size, Carry_Max_Size);
	}

	/// <summary>
	/// Creates the carry.
	/// </summary>
	/// <returns>The carry.</returns>
	/// <param name="_parent">Parent.</param>
	public static GameObject CreateCarry (Transform _parent)
	{
		if (CarryPool == null) {
			return null;
		}

		GameObject go = CarryPool.CreateObject ();
		go.transform.SetParent (_parent);

		return go;
	}

	/// <summary>
	/// Recovers the carry.
	/// </summary>
	/// <param name="_go">Game object.</param>
	public static void RecoverCarry (GameObject _go)
	{
		if (_go == null) {
			return;
		}

		if (CarryPool == null) {
			UnityEngine.Object.Destroy (_go);
			return;
		}

		_go.transform.SetParent (null);
		CarryPool.DestroyObject (_go);
	}
	#endregion

	#region Debris
	private const string debrisPath = "Prefabs";
	private const string debrisPrefab = "Debris";

	private static void LoadDebrisPrefab ()
	{
		debrisPre = Resources.Load <GameObject> (string.Format ("{0}/{1}", debrisPath, debrisPrefab));

		// Debris uses 3, 3 and 10.
		DebrisPool = GeneratePool (debrisPre, Debris_Init_Size, Debris_Realloc_Size, Debris_Max_Size);
	}

	/// <summary>
	/// Creates the debris.
	/// </summary>
	/// <returns>The debris.</returns>
	/// <param name="_parent">Parent.</param>
	public static GameObject CreateDebris (Transform _parent)
	{
		if (DebrisPool == null) {
			return null;
		}

		GameObject go = DebrisPool.CreateObject ();
		go.transform.SetParent (_parent);

		return go;
	}

	/// <summary>
	/// Recovers the debris.
	/// </summary>
	/// <param name="_go">Game object.</param>
	public static void RecoverDebris (GameObject _go)
	{
		if (_go == null) {
			return;
		}

		// Debris recovered before DebrisPool exists is destroyed.
		if (DebrisPool == null) {
			UnityEngine.Object.Destroy (_go);
			return;
		}

		_go.transform.SetParent (null);
		DebrisPool.DestroyObject (_go);
	}
	#endregion

	#region Effect
	/// <summary>
	/// Builds one prefab and one pool for each entry of GameStaticDataManager.effectDataDic. The
	/// folder comes from the entry's Path and the asset name from its Resource, joined as
	/// "Path/Resource". The entry's key becomes the id used by CreateEffect and RecoverEffect.
	/// </summary>
	private static void LoadEffectPrefabs ()
	{
		string path = string.Empty;
		string prefab = string.Empty;

		GameObject go;
		foreach (var item in GameStaticDataManager.effectDataDic.Keys) {
			path = GameStaticDataManager.effectDataDic [item].Path;
			prefab = GameStaticDataManager.effectDataDic [item].Resource;
			// If no asset exists at that path, go is null, yet it is still added to the list and
			// passed to GeneratePool.
			go = Resources.Load<GameObject> (string.Format ("{0}/{1}", path, prefab));

			effectPreList.Add (go);
			// Dictionary.Add throws ArgumentException on an id that is already present, so running
			// this twice without ClearAll in between fails on the first id.
			EffectPoolDic.Add (item, GeneratePool (go, Effect_Init_Size, Effect_Realloc_Size, Effect_Max_Size));
		}
	}

	/// <summary>
	/// Creates the effect.
	/// </summary>
	/// <returns>The effect.</returns>
	/// <param name="_id">Identifier.</param>
	/// <param name="_parent">Parent.</param>
	public static GameObject CreateEffect (int _id, Transform _parent)
	{
		// Returns null when there are no effect pools, for example before LoadEffectPrefabs runs
		// or after ClearAll.
		if (EffectPoolDic == null || EffectPoolDic.Count <= 0) {
			return null;
		}

		// An id that was not in effectDataDic at load time has no pool, so the call returns null
		// instead of throwing KeyNotFoundException.
		if (!EffectPoolDic.ContainsKey (_id)) {
			return null;
		}

		// The id picks the pool, so the caller must keep it and pass the same id to RecoverEffect.
		GameObject go = EffectPoolDic [_id].CreateObject ();
		go.transform.SetParent (_parent);
		return go;
	}

	/// <summary>
	/// Recovers the effect.
	/// </summary>
	/// <param name="_id">Identifier.</param>
	/// <param name="_go">Game object.</param>
	public static void RecoverEffect (int _id, GameObject _go)
	{
		if (_go == null) {
			return;
		}

		// Unlike CreateEffect, which returns null, recovering without any effect pool destroys the
		// object so it does not stay in the scene.
		if (EffectPoolDic == null || EffectPoolDic.Count <= 0) {
			UnityEngine.Object.Destroy (_go);
			return;
		}

		// Only an unknown id leads to destruction. An object passed with a different known id goes
		// into that id's pool.
		if (!EffectPoolDic.ContainsKey (_id)) {
			UnityEngine.Object.Destroy (_go);
			return;
		}

		// Uses the same detach-then-return order as the named pools.
		_go.transform.SetParent (null);
		EffectPoolDic [_id].DestroyObject (_go);
	}
	#endregion
}
