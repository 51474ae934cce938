/*
 * Runs a single carrier that walks from a dock to each unlocked building, fills a load up to the
 * capacity for its level, then sails off and turns the load into money. Init reads the level, the
 * saved load and the scene anchors, builds the stop path from the upgrade levels, and starts the
 * ChuanfuIe loop. At each stop the loop asks BuildManager for at most the room left, saves the new
 * load with ES3 and refreshes the display. After the last stop the packages move onto the boat,
 * and Settle pays out partway through the trip out and back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BoatManManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so Instance stays null until this object has woken; if several copies exist,
    /// the last one to wake wins.
    /// </summary>
    static BoatManManager instance;
    public static BoatManManager Instance { get => instance; }

    private Animator animator;

    public GameObject boatLeft;
    public GameObject boatRight;
    public GameObject personLeft;
    public GameObject personRight;

    private Transform boatManPos;

    private Transform boatTop;
    public Transform packageParent;
    private Transform boatPackage;

    private List<Vector3> path;

    /// <summary>
    /// Capacity for each level, read at index level-1; the level comes from PlayerPrefs with a
    /// default of 1.
    /// </summary>
    private double[] chuanfuCount;
    private int chuanfuLevel_yh;

    private double curCount_yh;

    private GameObject tempBoat;
    private GameObject selfBoat;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Order matters: boatManPos must be found before ResetPath, and boatTop and boatPackage must
    /// be found before UpdateChuanfuInfo and HideBoatPackage use them.
    /// </summary>
    public void Init()
    {
        chuanfuCount = GameData.Instance.chuanfuCount;
        animator = this.GetComponent<Animator>();
        animator.SetTrigger("idle");
        
        ShowBoatTool();
        
        boatTop = GameObject.Find("Building").transform.Find("boatTop");
        boatManPos = GameObject.Find("Building").transform.Find("BoatManPos");

        tempBoat = GameObject.Find("Building").transform.Find("tempBoat").gameObject;
        selfBoat = transform.Find("boat").gameObject;
        
        boatPackage = transform.Find("packageParent");

        UpdateChuanfuLevel();

        // The load is restored from the save, so a partly filled carrier survives a restart; it is
        // 0 when nothing is saved.
        curCount_yh = ES3.Load<double>("chuanfuCurCount",0);
        
        ResetPath();

        StartCoroutine("ChuanfuIe");

        UpdateChuanfuInfo();

        HideBoatPackage();
    }

    void ShowBoatTool()
    {
        boatLeft.SetActive(true);
        boatRight.SetActive(true);
        personLeft.SetActive(false);
        personRight.SetActive(false);
    }

    void ShowPersonTool()
    {
        boatLeft.SetActive(false);
        boatRight.SetActive(false);
        personLeft.SetActive(true);
        personRight.SetActive(true);
    }

    /// <summary>
    /// path[0] is the boat launch point and path[1] is the walking start. Anchor children 2, 3 and
    /// 4 are added, in that order, only for buildings with a level above 0; with only kaoyu
    /// unlocked the path is [c0, c1, c3].
    /// </summary>
    public void ResetPath()
    {
        path = new List<Vector3>();

        int cishenLevel = PlayerPrefs.GetInt("cishenLevel",0);
        int kaoyuLevel = PlayerPrefs.GetInt("kaoyuLevel",0);
        int zhuyuLevel = PlayerPrefs.GetInt("zhuyuLevel",0);
        
        path.Add(boatManPos.GetChild(0).position);
        path.Add(boatManPos.GetChild(1).position);
        
        if (cishenLevel>0)
        {
            path.Add(boatManPos.GetChild(2).position);   
        }
        
        if (kaoyuLevel>0)
        {
            path.Add(boatManPos.GetChild(3).position);   
        }
        
        if (zhuyuLevel>0)
        {
            path.Add(boatManPos.GetChild(4).position);   
        }
        
    }

    public void UpdateChuanfuLevel()
    {
        chuanfuLevel_yh = PlayerPrefs.GetInt("chuanfuLevel", 1);
    }

    void UpdateChuanfuInfo()
    {
        var count = boatTop.Find("count").GetComponent<TextMesh>();
        int curLevel = chuanfuLevel_yh;
        double curCount = curCount_yh;
        double maxCount = chuanfuCount[curLevel-1];
        count.text = Conversion.StringUnit(curCount)+"/"+ Conversion.StringUnit(maxCount);
        // Up to eight package models show the fill, e.g. 300 of 1000 gives 300/1000*8 = 2.4, so 2
        // are shown.
        int visibleCount = Mathf.FloorToInt((float)(curCount / maxCount * 8));
        for (int i = 0; i < packageParent.childCount; i++)
        {
            packageParent.GetChild(i).gameObject.SetActive(i<visibleCount);
        }
    }

    /// <summary>
    /// Moves the shown packages from the shore stack to the boat by child index, so boatPackage
    /// needs at least as many children as packageParent.
    /// </summary>
    void EnterBoat()
    {
        for (int i = 0; i < packageParent.childCount; i++)
        {
            boatPackage.GetChild(i).gameObject.SetActive(packageParent.GetChild(i).gameObject.activeSelf);
            packageParent.GetChild(i).gameObject.SetActive(false);
        }
    }

    void HideBoatPackage()
    {
        for (int i = 0; i < boatPackage.childCount; i++)
        {
            boatPackage.GetChild(i).gameObject.SetActive(false);
        }
    }

    IEnumerator ChuanfuIe()
    {
        float speed = 3.5f;
        int curIndex = 0;
        while (true)
        {
            // Two or fewer points means no building is unlocked, so the carrier idles and checks
            // again every 2 seconds until ResetPath adds stops.
            if (path.Count>2)
            {
                ShowBoatTool();
                animator.SetTrigger("walk_take");
                selfBoat.SetActive(false);
                tempBoat.SetActive(true);

                // curIndex 0 marks a new round: jump to path[1] and head for the first stop.
                if (curIndex==0)
                {
                    transform.position = path[1];
                    curIndex = 2;
                }
                // Travel time is distance / 3.5, halved under the ice buff, e.g. 7 units takes 2
                // s, or 1 s with ice; the wait matches the tween so the carrier arrives as the
                // wait ends.
                float t = Vector3.Distance(transform.position, path[curIndex]) / speed;
                
                if (BuffManager.Instance.isInBuffDic["ice"])
                {
                    t /= 2;
                }
                
                transform.forward = path[curIndex] - transform.position;
                transform.DOMove(path[curIndex], t).SetEase(Ease.Linear);
                yield return new WaitForSeconds(t);
                
                if (curIndex>1)
                {
                     double curCount = curCount_yh;
                     int chuanfuLevel = chuanfuLevel_yh;
                     double total = chuanfuCount[chuanfuLevel-1];
                      // Finds which building this stop belongs to by matching its position against
                      // anchor children from index 2, so skipped buildings still map to the right
                      // index.
                      int build = 0;
                      while (boatManPos.GetChild(build + 2).position != path[curIndex]) build++;
                      // Asks only for the room left (capacity minus load) at that stop's building.
                      double sum = BuildManager.Instance.OnBanyunPackage(total-curCount, build);

                      // The new load is saved before the field is updated, so the save and the
                      // field hold the same value.
                      ES3.Save<double>("chuanfuCurCount", curCount + sum);
                      curCount_yh = curCount + sum;
                      UpdateChuanfuInfo();
                }
                
                curIndex++;

                // After the last stop, walk back to path[1] before boarding.
                if (curIndex>=path.Count)
                {
                    
                    curIndex = 0;
                    
                    t = Vector3.Distance(transform.position, path[1]) / speed;

                    if (BuffManager.Instance.isInBuffDic["ice"])
                    {
                        t /= 2;
                    }
                   
                    transform.DOMove(path[1], t).SetEase(Ease.Linear);
                    transform.forward = path[1] - transform.position;
                    yield return new WaitForSeconds(t);

                    
                    
                    EnterBoat();

                    // Snap to the launch point and turn to face 180 degrees for the trip out.
                    transform.position = path[0];
                    transform.eulerAngles = Vector3.up*180;
                    
                    ShowPersonTool();
                    
                    animator.SetTrigger("padding");
                    selfBoat.SetActive(true);
                    tempBoat.SetActive(false);

                    // Two 10-second legs of 60 units each. After the first leg Settle pays out and
                    // the boat is emptied; after the second, the carrier turns back over 1 s and
                    // the "ps" object is shown. Waiting 21.5 s lets this chain finish before the
                    // next round begins.
                    transform.DOMove(transform.position + transform.forward * 60, 10).SetEase(Ease.Linear).OnComplete(
                        () =>
                        {

                            Settle();
                            HideBoatPackage();
                            
                            transform.forward = Vector3.forward;
                            transform.DOMove(transform.position + transform.forward * 60, 10).SetEase(Ease.Linear)
                                .OnComplete(
                                    () =>
                                    {
                                        var angle = transform.eulerAngles;
                                        transform.forward = -Vector3.forward;
                                        transform.DORotate(angle, 1).From().SetEase(Ease.Linear);
                                        transform.Find("ps").gameObject.SetActive(true);
                                    });
                        });
                    
                    yield return new WaitForSeconds(21.5f);
                }
              
            }
            else
            {
                animator.SetTrigger("idle");
                yield return new WaitForSeconds(2f);
            }
        }
    }

    /// <summary>
    /// Pays 15 per unit of load, e.g. a load of 40 gives 600, then zeroes the load in both the save
    /// and the field, and refreshes the label and the shore stack.
    /// </summary>
    void Settle()
    {
       
        double curCount = curCount_yh;
        MoneyManager.Instance.GetMoney(curCount * 15);
        ES3.Save<double>("chuanfuCurCount", 0);

        curCount_yh = 0;
        
        UpdateChuanfuInfo();
    }
}
