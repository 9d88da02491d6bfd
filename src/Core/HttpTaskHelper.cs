using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Http helper: posts a form and calls back with (success, www) when answered.
/// </summary>
public class HttpTaskHelper : DDOLSingleton<HttpTaskHelper> {

	public void Http (string _url, WWWForm _form, Action<bool, WWW> _callBack) {
		StartCoroutine (Request (_url, _form, _callBack));
	}

	private IEnumerator Request (string _url, WWWForm _form, Action<bool, WWW> _callBack) {
		WWW www = new WWW (_url, _form);
		yield return www;
		if (_callBack != null) {
			_callBack (string.IsNullOrEmpty (www.error), www);
		}
	}
}
