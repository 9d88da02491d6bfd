/*
 * Treats each child of a content transform as a page. It jumps to a page by setting the content's
 * x to minus that page's local x, which cancels the page's offset, and then reports the clamped
 * index through OnPageChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 分页滚动：content 的每个子物体为一页，翻到某页时把该页移到视口中心
/// </summary>
public class UIPageView : MonoBehaviour
{
    /// <summary>翻页回调（页下标）</summary>
    public Action<int> OnPageChanged;

    private Transform contentTrans;

    private List<Transform> pages = new List<Transform>();

    /// <summary>
    /// 页的父物体（Viewport/Content）
    /// </summary>
    public Transform content
    {
        get
        {
            // Resolved once and cached: Viewport/Content first, then Content, then this transform
            // itself.
            if (contentTrans == null)
            {
                contentTrans = transform.Find("Viewport/Content");
                if (contentTrans == null)
                {
                    contentTrans = transform.Find("Content");
                }
                if (contentTrans == null)
                {
                    contentTrans = transform;
                }
            }
            return contentTrans;
        }
    }

    /// <summary>
    /// 收集 content 下的页
    /// </summary>
    public void Init()
    {
        pages.Clear();
        for (int i = 0; i < content.childCount; i++)
        {
            pages.Add(content.GetChild(i));
        }
    }

    /// <summary>
    /// 翻到指定页
    /// </summary>
    public void pageTo(int _index)
    {
        // Pages are collected lazily on first use; the list is not refreshed otherwise, so call
        // Init again after children change.
        if (pages.Count == 0)
        {
            Init();
        }
        if (pages.Count == 0)
        {
            return;
        }
        // An out-of-range index is clamped: with 4 pages, -1 goes to page 0 and 9 goes to page 3.
        _index = Math.Max(0, Math.Min(pages.Count - 1, _index));
        Vector3 pos = content.localPosition;
        content.localPosition = new Vector3(-pages[_index].localPosition.x, pos.y, pos.z);
        if (OnPageChanged != null)
        {
            OnPageChanged(_index);
        }
    }
}
