/*
 * Fixed-type page in NeedBack mode that loads its prefab and adds nothing to the base Awake.
 */
using UnityEngine;
using UnityEngine.UI;
//游戏菜单界面/
public class UIGameMask : BaseUIPage
{

    public UIGameMask() : base(UIPageType.Fixed, UIPageMode.NeedBack, UIPageCollider.None)
    {

    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameMask";
    }
    protected override void Awake()
    {
        base.Awake();
    }
}
