// 功能：新手引导界面

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs a two-step tutorial overlay that points a finger image at one board slot and at the first
/// card. Awake finds both finger images and gives the page and each finger its own sorting canvas.
/// Start reads the game manager's CourseStep, shows the matching finger, and lifts that step's slot
/// and cardCtrls[0] above the page with a canvas and raycaster. Hide removes those added components
/// by the same step value, then advances CourseStep, and after step 2 also saves "GameCourse" as 1.
/// </summary>
public class UIGameCourse : BaseUIPage
{
    public GameObject course01;
    public GameObject course02;

    public UIGameCourse() : base(UIPageType.Fixed, UIPageMode.NeedBack, UIPageCollider.None)
    {
    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameCourse";
    }

    protected override void Awake()
    {
        base.Awake();
        // Transform.Find returns null for a missing child, so a renamed finger image makes these
        // lines throw.
        course01 = transform.Find("Image_Finger01").gameObject;
        course02 = transform.Find("Image_Finger02").gameObject;
        // The page sits at order 1, the highlighted slot and card at 2 and the fingers at 3, so
        // the targets show through the page and the finger draws on top.
        Canvas cas = gameobject.AddComponent<Canvas>();
        cas.overrideSorting = true;
        cas.sortingOrder = 1;
        gameobject.AddComponent<GraphicRaycaster>();

        cas = course01.AddComponent<Canvas>();
        cas.overrideSorting = true;
        cas.sortingOrder = 3;

        cas = course02.AddComponent<Canvas>();
        cas.overrideSorting = true;
        cas.sortingOrder = 3;
    }

    protected override void Start()
    {
        base.Start();
        // Both fingers start hidden, so any CourseStep other than 1 or 2 shows no finger and lifts
        // nothing.
        course01.SetActive(false);
        course02.SetActive(false);
        if (Singletion<GameManager>.Instance.CourseStep == 1)
        {
            course01.SetActive(true);
            Canvas cas = Singletion<GameManager>.Instance.mergeItemCtrls[1][2].gameobject.AddComponent<Canvas>();
            cas.overrideSorting = true;
            cas.sortingOrder = 2;
            // The lifted item needs its own raycaster to keep taking clicks on its new canvas.
            Singletion<GameManager>.Instance.mergeItemCtrls[1][2].gameobject.AddComponent<GraphicRaycaster>();
            Canvas cas2 = Singletion<GameManager>.Instance.cardCtrls[0].gameobject.AddComponent<Canvas>();
            cas2.overrideSorting = true;
            cas2.sortingOrder = 2;
            Singletion<GameManager>.Instance.cardCtrls[0].gameobject.AddComponent<GraphicRaycaster>();
        }
        else if (Singletion<GameManager>.Instance.CourseStep == 2)
        {
            course02.SetActive(true);
            Canvas cas = Singletion<GameManager>.Instance.mergeItemCtrls[2][2].gameobject.AddComponent<Canvas>();
            cas.overrideSorting = true;
            cas.sortingOrder = 2;
            Singletion<GameManager>.Instance.mergeItemCtrls[2][2].gameobject.AddComponent<GraphicRaycaster>();
            Canvas cas2 = Singletion<GameManager>.Instance.cardCtrls[0].gameobject.AddComponent<Canvas>();
            cas2.overrideSorting = true;
            cas2.sortingOrder = 2;
            Singletion<GameManager>.Instance.cardCtrls[0].gameobject.AddComponent<GraphicRaycaster>();
        }
    }

    public override void Hide()
    {
        // CourseStep must still hold the value Start used, or the wrong items keep their canvases.
        if (Singletion<GameManager>.Instance.CourseStep == 1)
        {
            // Each raycaster is destroyed before the canvas it depends on.
            Object.Destroy(Singletion<GameManager>.Instance.mergeItemCtrls[1][2].gameobject.GetComponent<GraphicRaycaster>());
            Object.Destroy(Singletion<GameManager>.Instance.mergeItemCtrls[1][2].gameobject.GetComponent<Canvas>());
            Object.Destroy(Singletion<GameManager>.Instance.cardCtrls[0].gameobject.GetComponent<GraphicRaycaster>());
            Object.Destroy(Singletion<GameManager>.Instance.cardCtrls[0].gameobject.GetComponent<Canvas>());
            Singletion<GameManager>.Instance.CourseStep += 1;
        }
        else if (Singletion<GameManager>.Instance.CourseStep == 2)
        {
            Object.Destroy(Singletion<GameManager>.Instance.mergeItemCtrls[2][2].gameobject.GetComponent<GraphicRaycaster>());
            Object.Destroy(Singletion<GameManager>.Instance.mergeItemCtrls[2][2].gameobject.GetComponent<Canvas>());
            Object.Destroy(Singletion<GameManager>.Instance.cardCtrls[0].gameobject.GetComponent<GraphicRaycaster>());
            Object.Destroy(Singletion<GameManager>.Instance.cardCtrls[0].gameobject.GetComponent<Canvas>());
            // Completion is saved before CourseStep moves to 3, where neither branch runs.
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("GameCourse", 1);
            Singletion<GameManager>.Instance.CourseStep += 1;
        }
        base.Hide();
    }
}
