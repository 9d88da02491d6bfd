/*
 * Runs a splash screen. Awake finds the Background and Logo child Images. Start paints the
 * background and clones the Logo image once for each entry in logoDatas, applying that entry's
 * sprite, color, position and size. It then applies the shared DOTween color, move or scale tweens
 * from logoAnimationData. Update counts elapsed time and loads the scene at build index 1 once it
 * reaches the tween duration, or one second when that duration is zero or negative.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

[System.Serializable]
public class LogoData {
	public Sprite logo;
	public bool isUsePosition;
	public Color logoColor = Color.white;
	public Vector3 logoPosition = new Vector3(0f, 0f, 0f);
	public bool isNativeSize = true;
	public Vector2 logoSize = Vector2.zero;
}

[System.Serializable]
public class LogoAnimationData {
	public float animationTimes;
	public bool isUseColor;
	public bool isUseMove;
	public Vector2 startPosition;
	public Vector2 endPosition;
	public bool isUseScale;
	public Color startColor = Color.white;
	public Color endColor = Color.white;
	public Vector3 startScale = Vector3.one;
	public Vector3 endScale = Vector3.one;
}

public class LogoCtrl : MonoBehaviour {
	private Image logoBg;
	private Image logoImge;
	public List<LogoData> logoDatas;
	public LogoAnimationData logoAnimationData;
	public Color bgColor = Color.white;
	private float curTimes;
	private float targetTimes;

	/// <summary>
	/// Both named children must exist under this transform with Image components. Start uses
	/// logoImge as the template for every clone.
	/// </summary>
	void Awake () {
		logoBg = transform.Find("Background").GetComponent<Image>();
		logoImge = transform.Find("Logo").GetComponent<Image>();
	}

	void Start () {
		logoBg.color = bgColor;

		for (int i = 0; i < logoDatas.Count; i++) {
			// Clones share this parent, and SetActive(true) shows each one even if the template is
			// left inactive.
			GameObject curLogoObj = Object.Instantiate(logoImge.gameObject, transform);
			curLogoObj.SetActive(true);
			Image curLogoImage = curLogoObj.GetComponent<Image>();
			curLogoImage.sprite = logoDatas[i].logo;
			curLogoImage.color = logoDatas[i].logoColor;
			if (logoDatas[i].isUsePosition) {
				curLogoObj.transform.localPosition = logoDatas[i].logoPosition;
			}
			if (logoDatas[i].isNativeSize) {
				curLogoImage.SetNativeSize();
			} else {
				(curLogoImage.transform as RectTransform).sizeDelta = logoDatas[i].logoSize;
			}
			// Tween settings are shared by all clones and run after the per-logo data. So
			// isUseColor replaces logoColor with startColor, and isUseMove replaces any
			// logoPosition with startPosition.
			if (logoAnimationData.isUseColor) {
				curLogoImage.color = logoAnimationData.startColor;
				curLogoImage.DOColor(logoAnimationData.endColor, logoAnimationData.animationTimes);
			}
			if (logoAnimationData.isUseMove) {
				curLogoImage.transform.localPosition = logoAnimationData.startPosition;
				curLogoImage.transform.DOLocalMove(logoAnimationData.endPosition, logoAnimationData.animationTimes);
			}
			if (logoAnimationData.isUseScale) {
				curLogoImage.transform.localScale = logoAnimationData.startScale;
				curLogoImage.transform.DOScale(logoAnimationData.endScale, logoAnimationData.animationTimes);
			}
		}
		// Example: animationTimes 2 waits two seconds, while 0 or -1 falls back to one second so
		// the splash still advances.
		targetTimes = logoAnimationData.animationTimes;
		if (logoAnimationData.animationTimes <= 0) {
			targetTimes = 1;
		}

	}
	
	void Update () {
		curTimes += Time.deltaTime;
		if (curTimes >= targetTimes) {
			SceneManager.LoadScene(1);
		}
	}
}
