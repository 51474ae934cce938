/*
 * Runs a numbered tutorial sequence. Each ShowGuideN switches on the scene objects for one step,
 * records them in tempGuides and saves the step number under the "ruqinGuideIndex" PlayerPrefs
 * key. HideGuide switches off everything recorded. Steps 1, 3 and 4 skip HideGuide, so earlier
 * markers stay visible. Init must run before any step, because it resolves the parents and creates
 * the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class RuqinGuideManager : MonoBehaviour {
    private static RuqinGuideManager instance;

    Transform guideParent;
    List<GameObject> tempGuides;
    Transform guideTextParent;

    public static RuqinGuideManager Instance { get => instance; }

    void Awake()
    {
        // A later Awake overwrites the instance without any check.
        instance = this;
    }

    public void Init()
    {
        // GameObject.Find only returns active objects, so GuideParent and Canvas must be active
        // here. Transform.Find also searches inactive children, which lets hidden guide objects be
        // found.
        guideParent = GameObject.Find("GuideParent").transform;
        guideTextParent = GameObject.Find("Canvas").transform.Find("Guide");
        tempGuides = new List<GameObject>();
    }

    public void ShowGuide1()
    {
        var guide = guideParent.Find("ruqinGuide1").gameObject;
        var text = guideTextParent.Find("ruqinGuide1").gameObject;
        guide.SetActive(true);
        text.SetActive(true);
        tempGuides.Add(guide);
        tempGuides.Add(text);

        PlayerPrefs.SetInt("ruqinGuideIndex", 1);
    }

    public void ShowGuide2()
    {
        HideGuide();
        var down = GameObject.Find("Canvas").transform.Find("RuqinCanvas").Find("Down");
        // Hides two Down buttons so the fight button is the only target. Step 6 shows them again.
        down.Find("军营").gameObject.SetActive(false);
        down.Find("抽卡").gameObject.SetActive(false);
        var finger=down.Find("开战").Find("finger").gameObject;
        finger.SetActive(true);
        // The finger's Text child stays hidden until step 8 re-enables it.
        down.Find("开战").Find("finger").Find("Text").gameObject.SetActive(false);
        tempGuides.Add(finger);
        PlayerPrefs.SetInt("ruqinGuideIndex", 2);
    }

    public void ShowGuide3()
    {
        // The finger from step 2 is still showing, because this step does not call HideGuide.
        var finger = GameObject.Find("Canvas").transform.Find("RuqinCanvas").Find("Top").Find("backBtn").Find("finger").gameObject;
        finger.SetActive(true);
        tempGuides.Add(finger);
        PlayerPrefs.SetInt("ruqinGuideIndex", 3);
    }

    public void ShowGuide4()
    {
        var guide = guideParent.Find("ruqinGuide2").gameObject;
        var text = guideTextParent.Find("ruqinGuide2").gameObject;
        guide.SetActive(true);
        text.SetActive(true);
        tempGuides.Add(guide);
        tempGuides.Add(text);
        PlayerPrefs.SetInt("ruqinGuideIndex", 4);
    }

    public void ShowGuide5()
    {
        HideGuide();
        var guide = guideParent.Find("ruqinGuide3").gameObject;
        var text = guideTextParent.Find("ruqinGuide3").gameObject;
        guide.SetActive(true);
        text.SetActive(true);
        tempGuides.Add(guide);
        tempGuides.Add(text);
        PlayerPrefs.SetInt("ruqinGuideIndex", 5);
    }

    public void ShowGuide6()
    {
        HideGuide();
        var down = GameObject.Find("Canvas").transform.Find("RuqinCanvas").Find("Down");
        down.Find("军营").gameObject.SetActive(true);
        down.Find("抽卡").gameObject.SetActive(true);
        // From() animates each button from scale 0 up to its current scale over 0.5 seconds,
        // overshooting with OutBack.
        down.Find("军营").DOScale(0, .5f).From().SetEase(Ease.OutBack);
        // The callback runs when the tween completes, about 0.5 seconds later, after the step
        // index has been saved.
        down.Find("抽卡").DOScale(0, .5f).From().SetEase(Ease.OutBack).OnComplete(() => {
            MoneyManager.Instance.GetBone(100f);
        });
        var finger = down.Find("抽卡").Find("finger").gameObject;
        finger.SetActive(true);
        tempGuides.Add(finger);
        PlayerPrefs.SetInt("ruqinGuideIndex", 6);
    }

    public void ShowGuide7()
    {
        HideGuide();
        var mergeFinger = GameObject.Find("Canvas").transform.Find("RuqinCanvas").Find("mergeFinger").gameObject;
        mergeFinger.SetActive(true);
        tempGuides.Add(mergeFinger);
        PlayerPrefs.SetInt("ruqinGuideIndex", 7);
    }

    public void ShowGuide8()
    {
        HideGuide();
        var down = GameObject.Find("Canvas").transform.Find("RuqinCanvas").Find("Down");
        var finger=down.Find("开战").Find("finger").gameObject;
        finger.SetActive(true);
        down.Find("开战").Find("finger").Find("Text").gameObject.SetActive(true);
        tempGuides.Add(finger);
        PlayerPrefs.SetInt("ruqinGuideIndex", 8);
    }

    public void HideGuide()
    {
        foreach(var i in tempGuides)
        {
            i.SetActive(false);
        }
        // Hidden objects remain in the scene; only the tracking list is replaced.
        tempGuides = new List<GameObject>();
    }

    /// <summary>
    /// Polls once per frame and runs the action on the first frame with a left-button press, then
    /// ends. It only runs if started with StartCoroutine.
    /// </summary>
    IEnumerator CheckClick(System.Action action)
    {
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                action();
                break;
            }
            yield return null;
        }
    }
}
