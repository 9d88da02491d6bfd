/*
 * Reports the pixel distance from this object's rectangle to each screen edge. It uses the
 * rectangle's centre in screen space and half of its sizeDelta.
 */
using UnityEngine;

/// <summary>
/// 本物体矩形到屏幕左、上、右、下边的像素距离（原生广告位）
/// </summary>
public class LRTBMarginsPosition : MonoBehaviour
{
    public float LeftMargins
    {
        get { return ScreenCenter().x - Size().x / 2f; }
    }

    public float TopMargins
    {
        get { return Screen.height - (ScreenCenter().y + Size().y / 2f); }
    }

    public float RightMargins
    {
        get { return Screen.width - (ScreenCenter().x + Size().x / 2f); }
    }

    public float BottomMargins
    {
        get { return ScreenCenter().y - Size().y / 2f; }
    }

    private Vector2 Size()
    {
        RectTransform rect = GetComponent<RectTransform>();
        // sizeDelta equals the rectangle's size only when its anchors meet at one point.
        return rect != null ? rect.sizeDelta : Vector2.zero;
    }

    private Vector3 ScreenCenter()
    {
        Camera cam = UIManager.Instance.uiCamera;
        // Without a UI camera, the world position is used as if it were already in screen pixels.
        return cam != null ? cam.WorldToScreenPoint(transform.position) : transform.position;
    }
}
