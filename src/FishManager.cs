/*
 * Keeps the pond's fish: regular and captive ("fulu") fish are spawned through the FlockBox, given
 * sizes saved in PlayerPrefs, and given skins and weight caps that depend on the stored
 * "fishCount". Init must run first, because it sets the canvas and both max arrays that later
 * calls index. GetFishType, GetFishMaxCount, GetFishUpdateCount and CheckIsInUpgrade all split
 * "fishCount" at the same tier limits, 21, 52, 93 and 144. JiagongFish sends every fish through a
 * harvest animation that adds their weight to the saved food. A coroutine saves eatBoneCount every
 * five seconds, and a harvest pays it out as bones.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class FishManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so whichever instance woke last is the one Instance returns.
    /// </summary>
    private static FishManager instance;
    public static FishManager Instance => instance;
    [HideInInspector]
    public List<Transform> allFish;
    [HideInInspector]
    public List<Transform> allFishFulu;
    public CloudFine.FlockBox.FlockBox flockBox;
    public GameObject splashFish;//落水特效
    [HideInInspector]
    public float fatValue;//达到多少体重表示胖
    /// <summary>
    /// Points to the same GameData array as yurouMax. Here it is indexed by yurouLevel - 1, while
    /// yurouMax is indexed by skin tier.
    /// </summary>
    private double[] foodMaxArr;
    public GameObject fuluFish;
    [HideInInspector]
    public double[] yurouMax;
    public Transform foodTip;
    private Transform canvas;
    [HideInInspector]
    public float eatBoneCount;

    private void Awake()
    {
        instance = this;
    }
    public void Init()
    {
        canvas = GameObject.Find("Canvas").transform;
        foodMaxArr = GameData.Instance.yurouMax;
        // GetFatCount and GetFatCountFulu count a fish as fat when its localScale.x is at least
        // this value.
        fatValue = 1.8f;
        yurouMax = GameData.Instance.yurouMax;

        // Example: fishCount 15 gives tier 1 with 5 base and 5 breakthrough fish, so 10 fish are
        // spawned.
        int[] types = GetFishType();
        //1红 2灰 3金 4透明 int沉鱼数量
        int existCount = types[1] + types[2];
        GenerateFish(existCount);
        // Runs after GenerateFish because it reads allFish by index and expects list slot i - 1 to
        // hold the fish whose id is i.
        ReFatFish();

        int fuluCount = PlayerPrefs.GetInt("fuluFishCount", 0);
        GenerateFuluFish(fuluCount);
        // Runs after both lists are filled, so captive fish get their weight cap as well.
        UpdateFishSkin();
        ReFatFuluFish();
        StartCoroutine("SaveEatBoneCount");
    }
    IEnumerator SaveEatBoneCount()
    {
        // Loads the saved count once; after that the loop only writes the value back.
        eatBoneCount = PlayerPrefs.GetFloat("eatBoneCount", 0);
        while (true)
        {
            yield return new WaitForSeconds(5);
            // With the intrusion feature locked, the count is wiped on every five-second tick
            // instead of being kept.
            if (PlayerPrefs.GetInt("unlockRuqin", 0) == 1)
            {
                PlayerPrefs.SetFloat("eatBoneCount", eatBoneCount);
            }
            else
            {
                eatBoneCount = 0;
                PlayerPrefs.SetFloat("eatBoneCount", eatBoneCount);
            }
        }
    }
    //重新胖鱼
    private void ReFatFish()
    {
        int[] types = GetFishType();
        int existCount = types[1] + types[2];
        for (int i = 1; i <= existCount; i++)
        {
            // The key uses the same 1-based id that GenerateFish passes to FishCell.Init. An
            // unsaved fish defaults to scale 1.
            float fat = PlayerPrefs.GetFloat("fishFat_" + i, 1);
            allFish[i - 1].localScale = Vector3.one * fat;
        }
    }
    private void ReFatFuluFish()
    {
        int count = PlayerPrefs.GetInt("fuluFishCount", 0);
        for (int i = 1; i <= count; i++)
        {
            // Captive fish ids are offset by 2000, so their fat keys cannot clash with regular
            // fish ids.
            float fat = PlayerPrefs.GetFloat("fishFat_" + (2000 + i), 1);
            allFishFulu[i - 1].localScale = Vector3.one * fat;
        }
    }
    //fish的数量
    public void GenerateFish(int count)
    {
        List<Transform> list = flockBox.GenerateFish(count);
        // Keeps ids continuous across calls: with 10 fish already listed, two new fish get ids 11
        // and 12.
        int lastIndex = allFish.Count;
        allFish.AddRange(list);
        for (int i = 0; i < list.Count; i++)
        {
            list[i].GetComponent<FishCell>().Init(lastIndex + i + 1);
        }

    }

    //鱼从高处落下 每次捕获时
    public void FlyFish()
    {
        // Uses the last list entry as the newly captured fish, so allFish must not be empty.
        Transform fish = allFish[allFish.Count - 1];
        Transform flyFishPos = BuildManager.Instance.build_house.Find("translate");
        fish.position = flyFishPos.position;
        fish.GetComponent<FishCell>().FlyFish();
        // Scale is set to 1 before the From tween, so the tween starts at 4 and shrinks back to
        // this value.
        fish.localScale = Vector3.one;
        fish.DOScale(4, 1).From();//落下
        AudioManager.Instance.PlayAudio("俘虏");
    }
    //生成俘虏鱼的数量 和生成鱼的数量是一样的
    public List<Transform> GenerateFuluFish(int count)
    {
        List<Transform> list = flockBox.GenerateFuluFish(count);
        int lastIndex = allFishFulu.Count;
        allFishFulu.AddRange(list);
        for (int i = 0; i < list.Count; i++)//2000+i+1
        {
            // Example: with 3 captive fish already listed, the next one gets id 2004.
            list[i].GetComponent<FishCell>().Init(lastIndex + 2000 + i + 1);
        }
        return list;
    }
    //检验是否可以生产fish
    public bool CheckCouldGenerateFish()
    {
        int[] types = GetFishType();
        int myCount = types[1] + types[2];
        int maxCount = GetFishMaxCount();
        // At the last count of a tier, base plus breakthrough equals the tier maximum, so no more
        // fish can be produced.
        return myCount < maxCount;
    }
    //修改fish表皮 改变最大属下 实时改变属下
    public void UpdateFishSkin()
    {
        //1红 2灰 3金 4透明 int沉鱼数量
        int[] types = GetFishType();
        int fishType = types[0];
        int base_fish_count = types[1];
        for (int i = 0; i < allFish.Count; i++)
        {
            Transform bodyParent = allFish[i].Find("FishSkin");
            int skinIndex;

            // Base fish keep the previous tier's skin and cap, and breakthrough fish use the
            // current tier's. With fishCount 15, fish 0–4 get index 0 and fish 5–9 get index 1.
            if (i < base_fish_count)//基础的 要-1
            {
                skinIndex = fishType - 1;
            }
            else
            {
                skinIndex = fishType;
            }
            allFish[i].GetComponent<FishCell>().SetTizhongMax(yurouMax[skinIndex]);
            // Each FishSkin child is one skin. Only the child whose index matches skinIndex stays
            // active.
            for (int j = 0; j < bodyParent.childCount; j++)
            {
                // Activates only the child whose index matches skinIndex.
                bodyParent.GetChild(j).gameObject.SetActive(j == skinIndex);
            }
        }
        //俘虏鱼也要实时改变属下
        for (int i = 0; i < allFishFulu.Count; i++)
        {
            // Captive fish always take the base-fish cap of the current tier, whatever their
            // position.
            allFishFulu[i].GetComponent<FishCell>().SetTizhongMax(yurouMax[fishType - 1]);
        }
    }
    //获得食物的tip
    public void GenerateFoodTip(Transform fish,double tizhong)
    {
        // Subtracting half the screen turns the screen point into an offset from the centre, which
        // is then used as a local position under the canvas.
        Vector3 pos = Camera.main.WorldToScreenPoint(fish.position) - new Vector3(Screen.width / 2, Screen.height / 2);

        Transform tip = Instantiate(foodTip, canvas);
        tip.localPosition = pos + Vector3.up * 50;
        tip.Find("count").GetComponent<Text>().text = "+" + Conversion.StringUnit(tizhong);

        // The tip rises 60 units over 1.2 s and is destroyed when that move ends. The fades use
        // the same 1.2 s, but the 2 s scale tween is still running at that point.
        tip.DOLocalMove(tip.localPosition + Vector3.up * 60, 1.2f).OnComplete
            (() =>
            {
                Destroy(tip.gameObject);
            }).SetEase(Ease.Linear);


        tip.GetComponent<Image>().DOFade(0, 1.2f).SetEase(Ease.Linear);
        tip.Find("count").GetComponent<Text>().DOFade(0, 1.2f).SetEase(Ease.Linear);
        tip.DOScale(0.3f, 2).SetEase(Ease.Linear);
    }
    //返回鱼的类型、基础鱼数量、突破鱼数量
    /// <summary>
    /// fishtype 1-5  每种类型10个
    /// </summary>
    /// <returns></returns>
    public int[] GetFishType()
    {
        //1红 2灰 3金 4透明 int沉鱼数量
        int[] type = new int[3];
        // Returns [tier, base count, breakthrough count]. Example: fishCount 40 is in tier 2, 40 -
        // 31 = 9 breakthrough fish, and 20 - 9 = 11 base fish.
        int fishtype; int base_fish_count; int tupo_fish_count;
        int fishCount = PlayerPrefs.GetInt("fishCount", 1);
        // Example: fishCount 20 gives 10 breakthrough fish and 0 base fish, which is the last
        // value of tier 1.
        if (fishCount < 21)
        {
            fishtype = 1;
            if (fishCount - 10 > 0)
            {
                tupo_fish_count = fishCount - 10;
                base_fish_count = 10 - tupo_fish_count;
            }
            else
            {
                base_fish_count = fishCount;
                tupo_fish_count = 0;
            }
        }
        else if (fishCount < 52)
        {
            fishtype = 2;
            if (fishCount - 31 > 0)
            {
                tupo_fish_count = fishCount - 31;
                base_fish_count = 20 - tupo_fish_count;
            }
            else
            {
                tupo_fish_count = 0;
                // Counts between 21 and 31 only add base fish. Example: 25 gives 25 - 11 = 14 base
                // fish and no breakthrough fish.
                base_fish_count = fishCount - 11;
            }
        }
        else if (fishCount < 93)
        {
            fishtype = 3;

            if (fishCount - 62 > 0)
            {
                tupo_fish_count = fishCount - 62;
                base_fish_count = 30 - tupo_fish_count;
            }
            else
            {
                tupo_fish_count = 0;
                base_fish_count = fishCount - 32;
            }
        }
        else if (fishCount < 144)
        {
            fishtype = 4;
            if (fishCount - 103 > 0)
            {
                tupo_fish_count = fishCount - 103;
                base_fish_count = 40 - tupo_fish_count;
            }
            else
            {
                tupo_fish_count = 0;
                base_fish_count = fishCount - 63;
            }
        }
        else//(fishCount < 200)200条
        {
            fishtype = 5;
            tupo_fish_count = 0;
            base_fish_count = fishCount- 104;
        }
        type[0] = fishtype;
        type[1] = base_fish_count;
        type[2] = tupo_fish_count;
        return type;
    }
    //升级过之后是突破鱼 
    public int GetFishUpdateCount()
    {
        // Adds this tier's breakthrough count to those of all earlier tiers. Example: fishCount 40
        // gives 10 + 9 = 19, and between 21 and 31 the value stays at 10.
        int count = GetFishType()[2];
        int fishCount = PlayerPrefs.GetInt("fishCount", 1);
        if (fishCount <= 10)
        {
            return 0;
        }
        //10条到20条的时候
        else if (fishCount <= 20)
        {
            return count;
        }

        //------------
        else if (fishCount <=31)
        {
            return 10;
        }

        else if (fishCount <= 51)
        {
            return 10 + count;
        }

        //------------
        else if (fishCount <=62)
        {
            return 30;
        }
        else if (fishCount <=92)
        {
            return 30 + count;
        }

        //------------
        else if (fishCount <=103)
        {
            return 60;
        }
        else if (fishCount <=143)
        {
            return 60 + count;
        }
        else
        {
            return 100;
        }
    }
    //渔堂升级后 增加鱼的数量
    public int GetFishMaxCount()
    {
        // Uses the same tier limits as GetFishType, so the maximum is 10 times the tier.
        int count = PlayerPrefs.GetInt("fishCount", 1);
        if (count < 21)
        {
            return 10;
        }
        else if (count < 52)
        {
            return 20;
        }else if (count < 93)
        {
            return 30;
        }
        else if (count < 144)
        {
            return 40;
        }
        else//(fishCount < 200)200条
        {
            return 50;
        }       
    }

    //是否正在升级 是否显示升级按钮
    public bool CheckIsInUpgrade()
    {
        int count = PlayerPrefs.GetInt("fishCount", 1);
        switch (count)
        {
            // These four counts are the last value of each tier, where all of the tier's fish are
            // breakthrough fish (for example 51 gives 0 base and 20 breakthrough).
            case 20:
            case 51:
            case 92:
            case 143:
                return true;

            default:
                return false;
        }

    }
    //查看鱼塘有多少胖鱼 普通鱼
    public int GetFatCount()
    {
        int cnt = 0;
        foreach (var one in allFish)
        {
            // Only the x scale is checked, so scales are taken to be uniform.
            if (one.localScale.x >= fatValue)
            {
                cnt++;
            }
        }
        return cnt;
    }
    //查看鱼塘有多少胖鱼 俘虏鱼
    public int GetFatCountFulu()
    {
        int cnt = 0;
        foreach (var one in allFishFulu)
        {
            if (one.localScale.x >= fatValue)
            {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Calls ResetLeavesPs on every regular and captive fish.
    /// </summary>
    public void ReSetLeavesPs()
    {
        foreach (var one in allFish)
        {
            one.GetComponent<FishCell>().ResetLeavesPs();
        }
        foreach (var one in allFishFulu)
        {
            one.GetComponent<FishCell>().ResetLeavesPs();
        }
    }
    //渔堂打捞1
    public void JiagongFish()
    {
        Transform build = BuildManager.Instance.build_jiagong;
        Vector3 firstPos = build.Find("firstPos").position;
        Vector3 secondPos = build.Find("enterPos").position;
        Vector3 exitPos = build.Find("exitPos").position;
        int fatCount = GetFatCount();
        int fatCountFulu = GetFatCountFulu();

        // yurouCount is filled by FishHuishouBack below, through the local function's capture,
        // before it is saved or shown.
        double yurouCount = 0;
        // A divisor for every duration and delay below; the "woniu" buff halves them all.
        int speedAdd = 1;
        //肉饼加速
        if (BuffManager.Instance.isInBuffDic["woniu"])
        {
            speedAdd = 2;
        }
        // Both calls add to yurouCount in their loops straight away, not in tween callbacks, so
        // the total is complete before it is saved.
        FishHuishouBack(allFish);
        FishHuishouBack(allFishFulu);

        //更新渔堂食物
       
        double hasFood = ES3.Load("foodCount", (double)0);
        ES3.Save("foodCount", hasFood + yurouCount);
        //更新肉饼任务
        if (TaskManager.Instance.inYurouTask)
        {
            
            ES3.Save("taskYurou", ES3.Load("taskYurou", (double)0) + yurouCount);
            TaskManager.Instance.UpdateTask();
        }
        // Once the stored food passes 750, the "ice" buff guide is shown.
        if (hasFood + yurouCount > 750)
        {
            BuffManager.Instance.ShowBuffGuide("ice");
        }

        TopManager.Instance.UpdateFood();
        MoneyManager.Instance.ShowGoldTip(yurouCount, "yurou");
        StartCoroutine(Delay(1f, () =>
        {
            if (PlayerPrefs.GetInt("unlockRuqin", 0) == 1)
            {               
                int yutangLevel = PlayerPrefs.GetInt("yutangLevel", 1);
                // Scales the bones by the pond level minus one. Level 1 pays nothing; 30 at level
                // 3 pays 60.
                eatBoneCount = eatBoneCount * (yutangLevel - 1);
                MoneyManager.Instance.FlyAnimaBone();
                MoneyManager.Instance.GetBone(eatBoneCount);
                eatBoneCount = 0;
            }

        }));
        void FishHuishouBack(List<Transform> list)
        {
            foreach (var one in list)
            {
                //加上鱼的体重
                yurouCount += one.GetComponent<FishCell>().GetFoodCount();
                // Each fish leaves layer 11 while it is carried. It only returns to it 0.7 s
                // (scaled) after its physics is switched back on.
                one.gameObject.layer = 0;
                //打捞回渔堂
                one.GetComponent<CloudFine.FlockBox.PhysicsSteeringAgent>().enabled = false;
                one.GetComponent<Collider>().isTrigger = true;
                one.GetComponent<Rigidbody>().isKinematic = true;
                //过渡目的地
                Vector3 randomOffset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
                one.DOMove(firstPos + randomOffset, 1f / speedAdd).SetEase(Ease.Linear).OnComplete
                    (() =>
                    {
                        one.GetComponent<FishCell>().HideFatTag();
                        //第二目的地
                        one.DOMove(secondPos, 1f / speedAdd).SetEase(Ease.Linear).OnComplete
                        (() =>
                        {
                            //自动加工
                            float jiaoshou = 1 + Random.Range(-0.6f, 0.6f);
                            StartCoroutine(Delay((jiaoshou + 0.4f) / speedAdd, () =>
                            {
                                Instantiate(splashFish).transform.position = one.position;
                                AudioManager.Instance.PlayAudio("鱼落水");
                            }));
                            //将体重归1
                            one.localScale = Vector3.one;
                            one.GetComponent<FishCell>().curSize = Vector3.one;
                            one.GetComponent<FishCell>().SetFatToOne();
                            //第三目的地
                            one.DOMove(exitPos + randomOffset, 1f / speedAdd).SetEase(Ease.OutBack).SetDelay(jiaoshou / speedAdd).OnComplete(() =>
                            {
                                // Restores the steering, physics and trigger state that was turned
                                // off at the start of the harvest.
                                one.GetComponent<CloudFine.FlockBox.PhysicsSteeringAgent>().enabled = true;
                                one.GetComponent<Rigidbody>().isKinematic = false;
                                one.GetComponent<Collider>().isTrigger = false;
                                 
                                StartCoroutine(Delay(0.7f / speedAdd,()=> 
                                {
                                    one.gameObject.layer = 11;
                                }));

                            });

                        });
                    });
            }
        }
    }
    /// <summary>
    /// Runs action once after the given time in seconds.
    /// </summary>
    IEnumerator Delay(float time,System.Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }
    //更新攻击力
    public void UpdateAllFishAttack()
    {

    }
    //更新所有鱼的属性
    public void UpdateAllFishMax()
    {
        // yurouLevel is 1-based, so level 1 reads element 0. The "guoshi" buff multiplies the
        // value by 1.5: 200 becomes 300.
        int level = PlayerPrefs.GetInt("yurouLevel", 1);
        double max;
        if (BuffManager.Instance.isInBuffDic["guoshi"])
        {
            max = foodMaxArr[level - 1] * 1.5;
        }
        else
        {
            max = foodMaxArr[level - 1];
        }


        foreach (var one in allFish)
        {

            one.GetComponent<FishCell>().UpdateFishMax(max);
        }
        foreach (var one in allFishFulu)
        {
            one.GetComponent<FishCell>().UpdateFishMax(max);
        }
    }
    //获取渔堂升级后的堆积肉饼数量
    public double GetFoodMax()
    {
        // Uses the same level and buff rule as UpdateAllFishMax, so the two always agree on the
        // maximum.
        int level = PlayerPrefs.GetInt("yurouLevel", 1);
        if (BuffManager.Instance.isInBuffDic["guoshi"])
        {
            return foodMaxArr[level - 1] * 1.5;
        }
        return foodMaxArr[level - 1];
    }
}
