/*
 * Drives a worker that loops along a path of waypoints, picking up stored food at the first
 * waypoint and handing its load to each building waypoint, while a label and a row of food slots
 * show the load. Init must run first: it caches the capacity table, the level, the saved load and
 * the scene transforms, then builds the path and starts the endless BanzhuanIe coroutine. Stored
 * food and the carried load are kept in ES3 under "foodCount" and "banzhuanCurCount", and the load
 * is mirrored in curCount_yh. ResetPath and UpdateBanzhuanLevel can be called later to pick up
 * changed building or worker levels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class WalkManManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so Instance is only valid once this object's Awake has run.
    /// </summary>
    static WalkManManager instance;
    public static WalkManManager Instance { get => instance; }

    Animator animator;
    private void Awake()
    {
        instance = this;
    }


    Transform walkManPos;
    Transform walkTop;
    public Transform foodPos;
    /// <summary>
    /// Waypoints in visiting order; index 0 is the pickup point and each later entry is a building
    /// drop-off.
    /// </summary>
    List<Vector3> path;

    /// <summary>
    /// Capacity for each worker level, indexed by level minus one, so level 1 reads entry 0.
    /// </summary>
    double[] banzhuanCount;

    public void Init()
    {
        banzhuanCount = GameData.Instance.banzhuanCount;

        animator = GetComponent<Animator>();
        animator.SetTrigger("idle");

        walkManPos = GameObject.Find("WalkManPos").transform;
        walkTop = GameObject.Find("Building").transform.Find("walkTop");
        UpdateBanzhuanLevel();
        // The load is restored before the first UpdateBanzhuanInfo so the label and slots match
        // the saved value.
        curCount_yh = ES3.Load<double>("banzhuanCurCount", 0);
        ResetPath();

        // The coroutine reads path on every step, so a later ResetPath takes effect on the next
        // move.
        StartCoroutine("BanzhuanIe");
        // State 0 only refreshes the label; the slot loop acts on states 1 and 2 only.
        UpdateBanzhuanInfo(0,0);
    }
    int banzhuanLevel_yh;
    double curCount_yh;
    IEnumerator BanzhuanIe()
    {
        float speed = 3.5f;
        int curIndex = 0;
        while (true)
        {
            if (path.Count > 1)
            {
                animator.SetTrigger("walk_take");
                // Travel time is distance over 3.5 units per second, so 7 units takes 2 s; the ice
                // buff halves that to 1 s and the worker moves twice as fast.
                float time = Vector3.Distance(transform.position, path[curIndex])/speed;
                if (BuffManager.Instance.isInBuffDic["ice"])
                {
                    time = time / 2;
                }
                transform.forward = path[curIndex] - transform.position;
                transform.DOMove(path[curIndex], time).SetEase(Ease.Linear);
                // Waiting as long as the tween keeps the coroutine in step with the arrival.
                yield return new WaitForSeconds(time);
                if (curIndex==0)
                {
                    //碾压
                    int banzhuanLevel = banzhuanLevel_yh;
                    double bigCount = banzhuanCount[banzhuanLevel - 1];
                    double curCount = curCount_yh;
                    double itemCount = ES3.Load<double>("foodCount", 0);
                    // Pickup takes the smaller of the stored food and the remaining room: with
                    // capacity 100, load 30 and 50 stored, it takes 50 and leaves 0; with 90
                    // stored, it takes 70 and leaves 20.
                    double sy = bigCount - curCount;
                    double addCount;
                    if (sy >= itemCount)
                    {
                        addCount = itemCount;
                    }
                    else
                    {
                        addCount = sy;
                    }
                    ES3.Save("foodCount", itemCount - addCount);
                    ES3.Save("banzhuanCurCount", curCount + addCount);
                    curCount_yh = curCount + addCount;
                    TopManager.Instance.UpdateFood();

                    BuildManager.Instance.OnBanYunFishFood(itemCount,itemCount- addCount);
                    UpdateBanzhuanInfo(1, curIndex);
                    yield return new WaitForSeconds(0.9f);
                }
                else
                {
                    //传输
                    double curCount = curCount_yh;
                    int build = 0;
                    while (walkManPos.GetChild(build + 1).position != path[curIndex]) build++;
                    double remove = BuildManager.Instance.ChangeTranslate(true,curCount,build);
                    double newValue;
                    if (remove > 0)
                    {
                        newValue = curCount - remove;
                    }
                    else
                    {
                        newValue = curCount;
                    }
                    // The saved load becomes curCount - newValue, which equals remove when remove
                    // is positive and 0 otherwise.
                    ES3.Save("banzhuanCurCount", curCount - newValue);
                    curCount_yh = curCount - newValue;

                    UpdateBanzhuanInfo(2, build);
                    
                    yield return new WaitForSeconds(0.9f);
                }
               
                curIndex++;
                // After the last drop-off the route wraps back to the pickup point.
                if (curIndex >= path.Count)
                {
                    curIndex = 0;
                }
            }
            else
            {
                // With only the pickup point in the path there is nowhere to deliver, so the
                // worker idles and checks again every 2 s.
                animator.SetTrigger("idle");
                yield return new WaitForSeconds(2);
            }
        }
    }

    public void UpdateBanzhuanLevel()
    {
        // Defaults to 1 so banzhuanCount[level - 1] starts at the first entry.
        banzhuanLevel_yh = PlayerPrefs.GetInt("banzhuanLevel", 1);
    }
    void UpdateBanzhuanInfo(int state,int index)
    {
        TextMesh txt = walkTop.Find("count").GetComponent<TextMesh>();
        int bLevel = banzhuanLevel_yh;
        double curCount = curCount_yh;
        double totalCount = banzhuanCount[bLevel - 1];
        txt.text = Conversion.StringUnit(curCount) + "/" + Conversion.StringUnit(totalCount);
        // The number of slots to fill is the load's share of 14, rounded down: a load of 50 out of
        // 100 gives 7.
        int bFishCount = Mathf.FloorToInt((float)(curCount / totalCount * 14));
        for (int i = 0; i < foodPos.childCount; i++)
        {
            var oldState = foodPos.GetChild(i).gameObject.activeSelf;
            // With state 1, each hidden slot below that count gets a clone that jumps in from
            // jiagong_left while spinning from a random angle; the real slot is shown only when
            // the clone lands and is destroyed.
            if (state==1)
            {
                if (!oldState)
                {
                    if (i < bFishCount)
                    {
                        Transform food = Instantiate(foodPos.GetChild(i).gameObject).transform;
                        food.gameObject.SetActive(true);
                        food.eulerAngles = foodPos.GetChild(i).eulerAngles;
                        food.position = BuildManager.Instance.jiagong_left.position;
                        food.DOJump(foodPos.GetChild(i).position, 7, 1, 0.8f);
                        // Copies i because the lambda runs later, after the loop has moved i on.
                        int foodIndex = i;
                        food.DORotate(new Vector3(UnityEngine.Random.Range(0,360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360)), 0.8f, RotateMode.Fast).From().OnComplete(() => { Destroy(food.gameObject); foodPos.GetChild(foodIndex).gameObject.SetActive(true);  });
                    }
                }
                continue;
            }
            
            
                // With state 2, each shown slot at or above the count is hidden at once, and a
                // clone flies from it to the building chosen by index and is then destroyed.
                if (state == 2)
                {
                    if (oldState)
                    {
                        if (i >= bFishCount)
                        {
                            foodPos.GetChild(i).gameObject.SetActive(false);

                            Transform food = Instantiate(foodPos.GetChild(i).gameObject).transform;
                            food.gameObject.SetActive(true);
                            food.eulerAngles = foodPos.GetChild(i).eulerAngles;
                            food.position = foodPos.GetChild(i).position;
                            // Targets follow the order cishen, shaoyu, zhuyu.
                            Vector3[] posAry = new Vector3[] { BuildManager.Instance.build_cishen.Find("pos").position, BuildManager.Instance.build_shaoyu.Find("pos").position, BuildManager.Instance.build_zhuyu.Find("pos").position };
                            food.DOJump(posAry[index], 7, 1, 0.8f).OnComplete(() => { Destroy(food.gameObject); });
                            food.DORotate(new Vector3(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360)), 0.8f, RotateMode.Fast);
                        }

                    }
                }


            
        }
    }

    public void ResetPath()
    {
        // Rebuilt from saved building levels; a building at level 0 is left out of the route.
        path = new List<Vector3>();

        int cLevel = PlayerPrefs.GetInt("cishenLevel", 0);
        int kLevel = PlayerPrefs.GetInt("kaoyuLevel", 0);
        int zLevel = PlayerPrefs.GetInt("zhuyuLevel", 0);

        // Child 0 is always the first entry, which BanzhuanIe treats as the pickup point.
        path.Add(walkManPos.GetChild(0).position);
        if (cLevel>0)
        {
            path.Add(walkManPos.GetChild(1).position);
        }
        if (kLevel>0)
        {
            path.Add(walkManPos.GetChild(2).position);
        }
        if (zLevel>0)
        {
            path.Add(walkManPos.GetChild(3).position);
        }
    }
}
