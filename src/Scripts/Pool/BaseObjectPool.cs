using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object pool of one prefab: inactive instances wait here, callers parent them.
/// </summary>
public class BaseObjectPool
{
	private GameObject prefab;
	private int reallocSize;
	private int maxSize;
	private List<GameObject> freeObjects = new List<GameObject> ();

	public BaseObjectPool (GameObject _prefab, int _initSize, int _reallocSize, int _maxSize)
	{
		prefab = _prefab;
		reallocSize = _reallocSize;
		maxSize = _maxSize;
		Realloc (_initSize);
	}

	/// <summary>
	/// Takes an instance out of the pool (growing it when empty); it comes back active.
	/// </summary>
	public GameObject CreateObject ()
	{
		GameObject go = null;
		while (go == null) {
			if (freeObjects.Count == 0) {
				Realloc (reallocSize);
				if (freeObjects.Count == 0) {
					return NewObject (true);
				}
			}
			go = freeObjects [freeObjects.Count - 1];
			freeObjects.RemoveAt (freeObjects.Count - 1);
		}
		go.SetActive (true);
		return go;
	}

	/// <summary>
	/// Puts an instance back: kept inactive while the pool holds fewer than maxSize, else destroyed.
	/// </summary>
	public void DestroyObject (GameObject _go)
	{
		if (_go == null || freeObjects.Contains (_go)) {
			return;
		}
		if (freeObjects.Count >= maxSize) {
			Object.Destroy (_go);
			return;
		}
		_go.SetActive (false);
		freeObjects.Add (_go);
	}

	public void ClearPool ()
	{
		foreach (GameObject go in freeObjects) {
			if (go != null) {
				Object.Destroy (go);
			}
		}
		freeObjects.Clear ();
	}

	private void Realloc (int _count)
	{
		for (int i = 0; i < _count && freeObjects.Count < maxSize; i++) {
			freeObjects.Add (NewObject (false));
		}
	}

	private GameObject NewObject (bool _active)
	{
		GameObject go = Object.Instantiate (prefab);
		go.SetActive (_active);
		return go;
	}
}
