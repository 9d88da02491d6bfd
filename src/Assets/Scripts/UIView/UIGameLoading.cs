/*
 * Loading page whose only behavior is passing a progress value to its Slider. The Slider is looked
 * up in Awake, so SetSliderValue must not run before Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameLoading : BaseUIPage
{
    private Slider slider;
    public UIGameLoading() : base(UIPageType.Normal, UIPageMode.DoNothing, UIPageCollider.None)
    {

    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameLoading";
    }
    protected override void Awake()
    {
        slider = transform.Find("Slider").GetComponent<Slider>();
    }

    public void SetSliderValue(float _value)
    {
        slider.value = _value;
    }
}
