/*
 * Grows one fish as it eats seaweed. While the player swims, each trigger hit on a seaweed-tagged
 * collider asks the seaweed for a score, which becomes a scale increase capped at fatValue. The
 * fish tweens to the new scale, and the size is saved under a per-index key after a random delay.
 * Once the fish is full, the next hit shows a tag that keeps facing the camera and may advance the
 * guide. SetStop freezes the fish until it is near the flock leader, then jumps it there and
 * returns it to the flock.
 */
using CloudFine.FlockBox;
using CloudFine.UtilityBox;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FishCell : MonoBehaviour
{
    [HideInInspector]
    public Vector3 curSize; //鱼身体长度
    Transform fatTag; //胖标识
    private double tizhongMax;//体重上限
    int fishIndex;//序号
    GameObject leavesPs;//树叶粒子特效
    double attack;//攻击力 (吃到一个草)
    float fatValue;//最胖值
    bool inDelaySave_size;//延迟存储尺寸
    /// <summary>
    /// Sets the index used in the save key and resets attack to 100.
    /// </summary>
    public void Init(int index)
    {
        fishIndex = index;
        attack = 100;
    }
    /// <summary>
    /// After 0.1 s, caches fatValue and the current scale as the growth baseline, picks the
    /// particle prefab and hides the tag.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.1f);
        fatValue = FishManager.Instance.fatValue;
        curSize = transform.localScale;

        ResetLeavesPs();
        fatTag = transform.Find("tag");
        fatTag.gameObject.SetActive(false);

        CheckTag();
    }
    public void SetTizhongMax(double max)
    {
        tizhongMax = max;
    }

    void CheckTag()
    {
    }

    public double GetFoodCount()
    {
        // Maps scale back to food: scale 1 gives 0 and scale fatValue gives tizhongMax. With
        // fatValue 3, scale 2 and max 500, this returns 250.
        return (curSize.x - 1f) / (FishManager.Instance.fatValue - 1f) * tizhongMax;
    }

    public void FlyFish()
    {
        StartCoroutine(Fly());
    }
    IEnumerator Fly()
    {
        yield return new WaitForSeconds(1f);
        // Resyncs curSize with the actual scale one second later, so later growth starts from it.
        curSize = transform.localScale;
        CheckTag();
    }

    public void ResetLeavesPs()
    {
        //场景物品
        int matIndex = SeaweedManager.Instance.GetMatIndex();
        // The material index chooses which particle prefab is spawned when eating.
        leavesPs = MainManager.Instance.leavesPs[matIndex];
    }

    public void UpdateFishAttack(double attack)
    {
        this.attack = attack;
    }
    public void UpdateFishMax(double tizhongMax)
    {
        this.tizhongMax = tizhongMax;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Eating only counts while the player is swimming, and once Start has set the fish up.
        if (!PlayerControl.Instance.inSwim || fatTag == null) return;
        if (other.tag == "seaweed")
        {
            if (curSize.x < fatValue)//缩放倍数小于最大值
            {
                // This local reads the manager's current value, while the cap check above uses the
                // value cached in Start.
                float fatValue = FishManager.Instance.fatValue;
                double score = other.GetComponent<SeaweedCell>().OnEat(attack);
                // With fatValue 3, score 50 and max 500, each axis grows by 2 × 0.1 = 0.2.
                curSize += Vector3.one * ((fatValue - 1) * (float)(score / tizhongMax));//吃的分数*体重页百分比

                // Clamps any overshoot, so the scale never passes fatValue.
                if (curSize.x > fatValue)
                {
                    curSize = Vector3.one * fatValue;
                }
                transform.DOScale(curSize, 0.1f).SetEase(Ease.Linear);

                // Spawns the particle one unit up and one unit ahead of the fish.
                Instantiate(leavesPs, transform.position + Vector3.up * 1 + transform.forward * 1, leavesPs.transform.rotation);//生成食物残渣
                DelaySave_size();

                HapticManager.Instance.FishHaptic();//震动
                FishManager.Instance.GenerateFoodTip(transform, score);//食物文字提示

                FishManager.Instance.eatBoneCount += .25f;//存储吃骨头个数
               
                if(SeaweedManager.Instance.reviveCount>700) BuffManager.Instance.ShowBuffGuide("magic");//魔法buff引导

            }
            else if (!fatTag.gameObject.activeSelf)  // 胖鱼：吃海藻提示：水质过差
            {
                // Runs only while the tag is hidden, so repeated hits on a full fish don't start
                // more aim coroutines.
                ShowFatTag();
                // Guide steps 1 and 4 each advance one step, to 2 and 5; any other value leaves
                // the guide unchanged.
                if (PlayerPrefs.GetInt("guideIndex", 0) == 1)
                {
                    GuideManager.Instance.ShowGuide("guideWater");//引导上来
                    PlayerPrefs.SetInt("guideIndex", 2);
                    GuideManager.Instance.ShowWaterText1();
                }
                if (PlayerPrefs.GetInt("guideIndex", 0) == 4)
                {
                    GuideManager.Instance.ShowGuide("guideWater");//引导上来
                    PlayerPrefs.SetInt("guideIndex", 5);
                    GuideManager.Instance.ShowWaterText2();
                }
            }
        }
    }
    void DelaySave_size()
    {
        // Only one save is pending at a time. It reads curSize when it fires, so it covers every
        // hit during the 3 to 5 s wait.
        if (inDelaySave_size) return;
        inDelaySave_size = true;
        StartCoroutine(Delay());
    }
    IEnumerator Delay()
    {
        yield return new WaitForSeconds(Random.Range(3f, 5f));
        inDelaySave_size = false;
        PlayerPrefs.SetFloat("fishFat_" + fishIndex, curSize.x);
    }
    public void SetFatToOne()
    {
        // Resets only the saved value; the current scale and curSize are unchanged.
        PlayerPrefs.SetFloat("fishFat_" + fishIndex, 1f);
    }

    void ShowFatTag()
    {
        fatTag.gameObject.SetActive(true);
        StartCoroutine("FatTagAim");
    }
    IEnumerator FatTagAim()
    {
        Transform camera = Camera.main.transform;
        while (true)
        {
            // Turns the tag toward the camera every frame until HideFatTag stops this coroutine.
            fatTag.forward = camera.position - fatTag.position;
            yield return null;
        }
    }
    public void HideFatTag()
    {
        StopCoroutine("FatTagAim");
        fatTag.gameObject.SetActive(false);
    }

    public void SetStop()
    {
        // Turning off steering and making the body kinematic holds the fish still while it waits.
        gameObject.GetComponent<PhysicsSteeringAgent>().enabled=false;
        GetComponent<Rigidbody>().isKinematic = true;

        StartCoroutine(CheckInPool());
    }
    IEnumerator CheckInPool()
    {
        yield return new WaitForSeconds(1);
        // The leader position and the random offset are read once, after 1 s, so later leader
        // movement is not followed.
        Vector3 targetPos = MainManager.Instance.flockLeader.position;
        Vector3 offset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
        while (true)
        {
            // Polls every 0.1 s until the fish is within 35 units, then starts a single jump of
            // height 20 lasting one second and leaves the loop.
            if (Vector3.Distance(transform.position, targetPos) < 35)
            {
                if (PlayerPrefs.GetInt("ruqinGuideIndex", 0) == 4)
                {
                    RuqinGuideManager.Instance.HideGuide();
                }

                transform.DOJump(targetPos+ offset, 20, 1, 1).OnComplete(() =>
                {
                    // When the jump lands, the fish is reparented under the flock box, and
                    // steering and physics are restored.
                    transform.SetParent(FishManager.Instance.flockBox.transform);
                    GetComponent<PhysicsSteeringAgent>().enabled = true;
                    this.GetComponent<Rigidbody>().isKinematic = false;
                    
                    if (PlayerPrefs.GetInt("ruqinGuideIndex", 0) == 4)
                    {
                        RuqinGuideManager.Instance.ShowGuide5();
                    }
                });
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
}
