using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The main tutorial, stepped by PlayerPrefs "guideIndex" (0 a new game, 7 done) and by its
/// callers. Each step shows a hint under GuideParent and its text under Canvas/Guide, both named
/// after the step; showing a step hides the one before.
/// </summary>
public class GuideManager : MonoBehaviour
{
    static GuideManager instance;
    public static GuideManager Instance { get { return instance; } }

    Transform guideParent;
    Transform guideTextParent;
    List<GameObject> tempGuides;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A new game starts the tutorial at its first hint, step 1.
    /// </summary>
    public void Init()
    {
        guideParent = GameObject.Find("GuideParent").transform;
        guideTextParent = GameObject.Find("Canvas").transform.Find("Guide");
        tempGuides = new List<GameObject>();
        if (PlayerPrefs.GetInt("guideIndex", 0) == 0)
        {
            ShowGuide("guide1");
            PlayerPrefs.SetInt("guideIndex", 1);
        }
    }

    public void ShowGuide(string name)
    {
        HideGuide();
        Show(guideParent.Find(name).gameObject);
        Show(guideTextParent.Find(name).gameObject);
    }

    /// <summary>
    /// The water texts join the guideWater hint shown just before them.
    /// </summary>
    public void ShowWaterText1()
    {
        Show(guideTextParent.Find("waterText1").gameObject);
    }

    public void ShowWaterText2()
    {
        Show(guideTextParent.Find("waterText2").gameObject);
    }

    public void ShowCishenGuide1()
    {
        ShowGuide("cishenGuide1");
    }

    public void ShowCishenGuide2()
    {
        ShowGuide("cishenGuide2");
    }

    public void HideCishenGuide()
    {
        Hide("cishenGuide2");
    }

    public void ShowChuanfuGuide1()
    {
        ShowGuide("chuanfuGuide1");
    }

    /// <summary>
    /// The closing text of the building tutorial stays up until the next click. The boatman is at
    /// level 2 by now, so the task bar comes in with the first task's finger.
    /// </summary>
    public void ShowChuanfuGuide2()
    {
        HideGuide();
        ShowUntilClick("chuanfuGuide2");
        TaskManager.Instance.ShowTask();
        TaskManager.Instance.GuideFinger();
    }

    public void HideChuanfuGuide()
    {
        Hide("chuanfuGuide1");
    }

    public void ShowShopGuide()
    {
        ShowGuide("shopGuide");
    }

    /// <summary>
    /// Opening the shop hides its hint only, whatever else is up.
    /// </summary>
    public void HideShopGuide()
    {
        Hide("shopGuide");
    }

    /// <summary>
    /// Shown once in battle, over whatever hint is up, until the next click.
    /// </summary>
    public void MaxGuide()
    {
        ShowUntilClick("maxGuide");
    }

    public void HideGuide()
    {
        foreach (var guide in tempGuides)
        {
            guide.SetActive(false);
        }
        tempGuides = new List<GameObject>();
    }

    void Show(GameObject guide)
    {
        guide.SetActive(true);
        tempGuides.Add(guide);
    }

    void Hide(string name)
    {
        guideParent.Find(name).gameObject.SetActive(false);
        guideTextParent.Find(name).gameObject.SetActive(false);
    }

    void ShowUntilClick(string name)
    {
        var text = guideTextParent.Find(name).gameObject;
        text.SetActive(true);
        StartCoroutine(HideOnClick(text));
    }

    IEnumerator HideOnClick(GameObject text)
    {
        while (!Input.GetMouseButtonDown(0))
        {
            yield return null;
        }
        text.SetActive(false);
    }
}
