/*
 * Keeps one instance of each page type, created and loaded on first show under a UIRoot
 * GameObject. UIRoot also carries the UI camera and a nested MonoBehaviour that forwards Update
 * and OnDestroy. pageStack orders the shown pages with the topmost last. ShowPage moves a page to
 * the top; a HideOther page hides the others, while other modes only notify the previous top
 * through OnMask. ClosePage undoes this: closing a HideOther page shows pages again from the top
 * down to the next HideOther page, and closing the top page of another mode refreshes the page
 * beneath.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 界面管理：加载、显示、关闭界面，维护界面栈
/// </summary>
public class UIManager
{
    private static UIManager instance;

    public static UIManager Instance
    {
        get
        {
            // A new manager is made once the root GameObject has been destroyed, for example by a
            // scene load, so the page cache starts empty again.
            if (instance == null || instance.root == null)
            {
                instance = new UIManager();
            }
            return instance;
        }
    }

    public Camera uiCamera;

    private GameObject root;

    private Dictionary<Type, BaseUIPage> pages = new Dictionary<Type, BaseUIPage>();

    /// <summary>显示中的界面，最后一个在最上面</summary>
    private List<BaseUIPage> pageStack = new List<BaseUIPage>();

    private UIManager()
    {
        root = new GameObject("UIRoot");
        uiCamera = root.AddComponent<Camera>();
        root.AddComponent<UIRootBehaviour>().manager = this;
    }

    public void ShowPage<T>() where T : BaseUIPage, new()
    {
        ShowPage<T>(null);
    }

    public void ShowPage<T>(object _data) where T : BaseUIPage, new()
    {
        BaseUIPage page;
        if (!pages.TryGetValue(typeof(T), out page))
        {
            page = new T();
            pages.Add(typeof(T), page);
            page.Load(root.transform);
            // A freshly loaded page starts hidden; Show below activates it.
            page.gameobject.SetActive(false);
        }
        page.data = _data;
        BaseUIPage top = pageStack.Count > 0 ? pageStack[pageStack.Count - 1] : null;
        // Removing first keeps a page shown again from appearing twice; DoNothing pages are then
        // left off the stack.
        pageStack.Remove(page);
        if (page.mode != UIPageMode.DoNothing)
        {
            pageStack.Add(page);
        }
        // The array is taken before Show, so stack changes made during Show do not affect the loop
        // below.
        BaseUIPage[] others = pageStack.ToArray();
        page.Show();
        if (page.mode == UIPageMode.HideOther)
        {
            foreach (BaseUIPage other in others)
            {
                // Fixed pages stay visible under a HideOther page.
                if (other != page && other.isShow && other.type != UIPageType.Fixed)
                {
                    other.Hide();
                }
            }
        }
        else if (top != null && top != page && top.isShow)
        {
            top.OnMask();
        }
    }

    public T GetPage<T>() where T : BaseUIPage
    {
        BaseUIPage page;
        pages.TryGetValue(typeof(T), out page);
        return page as T;
    }

    /// <summary>
    /// 关闭最上面的界面
    /// </summary>
    public void ClosePage()
    {
        if (pageStack.Count > 0)
        {
            ClosePage(pageStack[pageStack.Count - 1]);
        }
    }

    public void ClosePage<T>() where T : BaseUIPage
    {
        ClosePage(GetPage<T>());
    }

    public void ClosePage(BaseUIPage _page)
    {
        if (_page == null)
        {
            return;
        }
        // Whether the page was on top must be read before removal, since only then does the page
        // below get Refresh and OnEmerge.
        bool wasTop = pageStack.Count > 0 && pageStack[pageStack.Count - 1] == _page;
        pageStack.Remove(_page);
        // A page that is already hidden is only dropped from the stack.
        if (!_page.isShow)
        {
            return;
        }
        _page.Hide();
        if (_page.mode == UIPageMode.HideOther)
        {
            // Walks down from the new top, showing hidden pages, and stops after the first
            // HideOther page, which it also shows.
            for (int i = pageStack.Count - 1; i >= 0; i--)
            {
                if (!pageStack[i].isShow)
                {
                    pageStack[i].Show();
                }
                if (pageStack[i].mode == UIPageMode.HideOther)
                {
                    break;
                }
            }
        }
        else if (wasTop && pageStack.Count > 0 && pageStack[pageStack.Count - 1].isShow)
        {
            pageStack[pageStack.Count - 1].Refresh();
            pageStack[pageStack.Count - 1].OnEmerge();
        }
    }

    private void Update()
    {
        // Iterates a copy, so a page's Update may show a new page and add to the dictionary
        // without breaking the loop.
        foreach (BaseUIPage page in new List<BaseUIPage>(pages.Values))
        {
            if (page.isShow)
            {
                page.Update();
            }
        }
    }

    private void OnDestroy()
    {
        foreach (BaseUIPage page in pages.Values)
        {
            page.Destroyed();
        }
    }

    /// <summary>
    /// 每帧驱动界面 Update
    /// </summary>
    private class UIRootBehaviour : MonoBehaviour
    {
        public UIManager manager;

        void Update()
        {
            manager.Update();
        }

        void OnDestroy()
        {
            manager.OnDestroy();
        }
    }
}
