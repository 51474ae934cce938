/*
 * Holds the fish catalogue used by the fish book popup and the card draws: names, descriptions,
 * sprites, rarities, unlock levels and five star levels of stats, all built in code by Init. Every
 * table is indexed by a fish's position in fishName, and the dictionaries map a name back to that
 * position or to its data. OpenFishBook fills the grid from these tables and from PlayerPrefs keys
 * "<name>_unlock" and "<name>_diamond". OpenFishInfo shows one fish and lets the player claim a
 * diamond reward, which then refreshes the indicator through UpdateWavePs. The Get…Name methods
 * draw a random name from rarity pools built from the same unlock keys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class FishBookManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so Instance is null until this component has woken; other managers reach the
    /// catalogue through it.
    /// </summary>
    static FishBookManager instance;
    public static FishBookManager Instance
    {
        get { return instance; }
    }

    [HideInInspector]
    public Dictionary<string, string> fishContent;                      //鱼类别说明内容对照表

    [HideInInspector]
    public string[] fishName;                                           //鱼名对照表
    [HideInInspector]
    public Dictionary<string, Sprite> fishSpriteDic;                    //鱼类别图片对照表
    /// <summary>
    /// Assigned in the Inspector; InitSprite pairs entry i with fishName[i], so it needs at least
    /// as many entries as fishName, in the same order.
    /// </summary>
    public Sprite[] fishSprite;
    /// <summary>
    /// Five rows, one per star level (row 0 is 1 star), each row indexed by fish position;
    /// InitHealth stores the values already multiplied by rarity.
    /// </summary>
    [HideInInspector]
    public List<int[]> fishHealth;                                      //鱼血量数值表
    [HideInInspector]
    public List<int[]> fishAttack;
    [HideInInspector]
    public List<float[]> fishAttackSpeed;
    [HideInInspector]
    public List<float[]> fishMoveSpeed;
    [HideInInspector]
    public List<int[]> fishCount;
    /// <summary>
    /// Maps a fish name to its position, which is the column to use in every stat row and in
    /// fishRate.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, int> fishIndexDic;


    /// <summary>
    /// Values 0 to 3; they index fishRateSprite in the grid, the colour arrays in SetCellColor, and
    /// the pools in the draw methods.
    /// </summary>
    [HideInInspector]
    public int[] fishRate;                                              //鱼稀有度                                                
    public Sprite[] fishRateSprite;                                     //鱼稀有度图片
    /// <summary>
    /// Filled from the Inspector array fishTrans by position, so fishTrans must follow the fishName
    /// order.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, Transform> fishTransDic;
    public Transform[] fishTrans;
    [HideInInspector]
    public Dictionary<string, string> fishNameDic;

    /// <summary>
    /// Level number to fish name; fishUnlockLevelDic2 is the reverse, plus level 1 for 咸鱼步兵.
    /// </summary>
    [HideInInspector]
    public Dictionary<int, string> fishUnlockLevelDic;
    [HideInInspector]
    public Dictionary<string, int> fishUnlockLevelDic2;

    /// <summary>
    /// Found once in Init; OpenFishBook, OpenFishInfo and UpdateWavePs all dereference it, so Init
    /// must run before any of them.
    /// </summary>
    Transform fishBookPop;

    private void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// Builds every table. Call it once after Awake and before any other public method here.
    /// </summary>
    public void Init()
    {
        // GameObject.Find only sees active objects, so "Canvas" must be active here, while the
        // Transform.Find calls also reach inactive children such as the hidden popup.
        fishBookPop = GameObject.Find("Canvas").transform.Find("Pop").Find("fishBookPop");

        // InitName must run first because most later steps loop over fishName. InitFishRate must
        // come before InitHealth and InitAttack, which scale their rows by rarity.
        InitName();
        InitFishRate();
        InitContent();
        InitSprite();
        InitHealth();
        InitAttack();
        InitAttackSpeed();
        InitMoveSpeed();
        InitCount();
        InitFishIndex();
        InitFishTransDic();
        InitFishNameDic();
        InitFishUnlockDic();
    }

    /// <summary>
    /// Rebuilds the whole grid on every open, reading unlock and diamond state fresh from
    /// PlayerPrefs, so it reflects unlocks made since the last time it was shown.
    /// </summary>
    public void OpenFishBook()
    {
        HapticManager.Instance.ButtonHaptic();
        // Counts as one open popup; the back button below lowers it again.
        MainManager.Instance.popCount++;
        fishBookPop.gameObject.SetActive(true);

        var content = fishBookPop.Find("content");

        var scroll = content.Find("view").GetComponent<ScrollRect>();
        // Scrolling stays off while the scale-in tween plays and is turned back on in OnComplete.
        // DOScale(0).From() grows the panel from 0 to its current scale.
        scroll.enabled = false;
        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack).OnComplete(() => { scroll.enabled = true; });

        var percent = content.Find("title").Find("percent").GetComponent<Text>();
        var backBtn = content.Find("backBtn").GetComponent<Button>();
        var cell = content.Find("view").Find("viewport").Find("content");
        int unlockCount = 0;

        // Listeners are cleared first because this method runs on every open; without it each open
        // would add another handler and one click would run them all. The decrement runs 0.1 s
        // after the popup hides, so anything that reads popCount in that window still sees it as
        // open.
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() => { fishBookPop.gameObject.SetActive(false); HapticManager.Instance.ButtonHaptic(); StartCoroutine(Delay(0.1f, () => MainManager.Instance.popCount--)); });


        // Grid child i is treated as fishName[i], so the children must be laid out in fishName
        // order and there must be no more children than names.
        for (int i = 0; i < cell.childCount; i++)
        {
            int index = i;
            string name = fishName[index];
            var curCell = cell.GetChild(index);

            // A missing key reads as 0, so a fish counts as locked and its diamond as unclaimed
            // until the value 1 is stored.
            var isUnlock = PlayerPrefs.GetInt(name + "_unlock", 0) == 1;
            var isDiamondClaim = PlayerPrefs.GetInt(name + "_diamond", 0) == 1;

            if(isUnlock)
            {
                unlockCount++;
            }

            curCell.Find("mask").gameObject.SetActive(!isUnlock);
            curCell.Find("bg").GetComponent<Image>().sprite = fishRateSprite[fishRate[index]];
            curCell.Find("target").GetComponent<Image>().sprite = fishSprite[index];
            curCell.Find("nameBg").Find("Text").GetComponent<Text>().text = name;

            if (isUnlock)
            {
                // The tag shows only for an unlocked fish whose diamond is still unclaimed.
                curCell.Find("tag").gameObject.SetActive(!isDiamondClaim);
                if (!isDiamondClaim)
                {
                    // Any earlier looping tween on the tag is killed and its angle reset before a
                    // new infinite punch loop starts, so reopening the book does not stack loops
                    // or begin from a tilted angle.
                    curCell.Find("tag").DOKill();
                    curCell.Find("tag").localEulerAngles = Vector3.zero;
                    curCell.Find("tag").DOPunchRotation(new Vector3(0, 0, 10), 2f, 4, 0.4f).SetLoops(-1);
                }
            }
            else
            {
                curCell.Find("tag").gameObject.SetActive(false);
            }
                      

            var btn = curCell.Find("btn").GetComponent<Button>();

            btn.onClick.RemoveAllListeners();
            // index is a per-iteration copy, so each button opens its own fish rather than the
            // last value of i.
            btn.onClick.AddListener(() => { OpenFishInfo(index); HapticManager.Instance.ButtonHaptic();});
        }

        // Shows unlocked over total, for example "(3/15)" when three of the fifteen names have
        // "_unlock" set to 1.
        percent.text = "(" + unlockCount + "/" + fishName.Length + ")";
    }


    /// <summary>
    /// Fills the detail panel for one fish. Handlers are re-added on every call and close over
    /// index, curStar and showInfo, so the star buttons always act on the fish opened last.
    /// </summary>
    void OpenFishInfo(int index)
    {
        var infoPop = fishBookPop.Find("content").Find("infoPop");
        infoPop.gameObject.SetActive(true);

        var content = infoPop.Find("content");       
        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        content.Find("title").Find("Text").GetComponent<Text>().text = fishName[index];

        var backBtn = content.Find("backBtn").GetComponent<Button>();
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() => { infoPop.gameObject.SetActive(false); });

        var barrackCell = content.Find("barrackCell");

        var rate = fishRate[index];
        // The colours come from fishIndexDic and fishRate by name, which gives the same rarity as
        // rate above.
        SetCellColor(barrackCell, fishName[index]);

        barrackCell.Find("mask").Find("target").GetComponent<Image>().sprite = fishSpriteDic[fishName[index]];
        // Star level shown, kept between 1 and 5 by the pre and next handlers; it starts at 1 each
        // time a fish is opened.
        var curStar = 1;

        #region 关于信息

        // Turns on the first star icons and fills the five stat texts from the row for that star.
        // For star 3 it reads row 2 of each table, column index.
        Action<int> showInfo = (int star) =>
        {

            var starPar = barrackCell.Find("star");
            for (int i = 0; i < starPar.childCount; i++)
            {
                starPar.GetChild(i).gameObject.SetActive(i < star);
            }

            var infoBg = content.Find("infoBg");

            var health = infoBg.Find("healthBg").Find("count").GetComponent<Text>();
            var attack = infoBg.Find("attackBg").Find("count").GetComponent<Text>();
            var atkSpeed = infoBg.Find("atkSpeedBg").Find("count").GetComponent<Text>();
            var moveSpeed = infoBg.Find("moveSpeedBg").Find("count").GetComponent<Text>();
            var number = infoBg.Find("numberBg").Find("count").GetComponent<Text>();

            // Health and attack come out already multiplied by rarity, because InitHealth and
            // InitAttack store them scaled.
            health.text = fishHealth[star - 1][index].ToString();
            attack.text = fishAttack[star - 1][index].ToString();
            atkSpeed.text = fishAttackSpeed[star - 1][index].ToString();
            moveSpeed.text = fishMoveSpeed[star - 1][index].ToString();
            number.text = fishCount[star - 1][index].ToString();
        };

        showInfo(curStar);

        #endregion

        #region 关于说明

        var fishInfoContent = content.Find("contentBg").Find("content").GetComponent<Text>();
        var fishFrom = content.Find("contentBg").Find("from").GetComponent<Text>();
        var fishLevel = content.Find("contentBg").Find("level").GetComponent<Text>();

        fishInfoContent.text = fishContent[fishName[index]];

        // Rarity 0 and 1 fish get the first source text, rarity 2 and 3 the second.
        if (rate < 2)
            fishFrom.text = "从普通卡包中获得";
        else
            fishFrom.text = "从高级卡包或商店中获得";

        // 鱼骑士 and 寒冰鱼 have no entry in fishUnlockLevelDic2, so they skip the level lookup and get
        // the shop text instead; any other name missing from that dictionary would throw here.
        if (fishName[index] != "鱼骑士" && fishName[index] != "寒冰鱼")
        {
            print(fishName[index]);
            fishLevel.text = "通过第" +  fishUnlockLevelDic2[fishName[index]] + "关解锁";
        }
        else
        {
            fishLevel.text = "通过兵种商店获得解锁";
        }

        #endregion

        var pre = content.Find("pre").GetComponent<Button>();
        var next = content.Find("next").GetComponent<Button>();

        pre.onClick.RemoveAllListeners();
        // Clicks at the bounds still give haptics but leave curStar and the shown stats unchanged.
        pre.onClick.AddListener(() => {HapticManager.Instance.ButtonHaptic(); if (curStar > 1) { curStar--; showInfo(curStar); } });
        next.onClick.RemoveAllListeners();
        next.onClick.AddListener(() => { HapticManager.Instance.ButtonHaptic(); if (curStar < 5) { curStar++; showInfo(curStar); } });

        // 钻石领取按钮
        var isDiamondClaim = PlayerPrefs.GetInt(fishName[index] + "_diamond", 0) == 1;
        // The claim button shows only when the fish is unlocked and its diamond is not yet
        // claimed, the same rule as the grid tag.
        var isUnlock = PlayerPrefs.GetInt(fishName[index] + "_unlock", 0) == 1;

        var diamond = content.Find("diamond");

        if (isUnlock)
            diamond.gameObject.SetActive(!isDiamondClaim);
        else
            diamond.gameObject.SetActive(false);

        var diamondBtn = diamond.Find("claimBtn").GetComponent<Button>();

        diamondBtn.onClick.RemoveAllListeners();
        diamondBtn.onClick.AddListener(() => 
        {

            HapticManager.Instance.ButtonHaptic();
            // The flag is written before the reward is granted and the button hidden, so this
            // fish's claim button stays hidden the next time it is opened.
            PlayerPrefs.SetInt(fishName[index] + "_diamond", 1); diamond.gameObject.SetActive(false);

            var cell = fishBookPop.Find("content").Find("view").Find("viewport").Find("content");
            // Hides and stops the looping tag on the matching grid cell so the open grid matches
            // the new state without a rebuild.
            cell.GetChild(index).Find("tag").gameObject.SetActive(false);
            cell.GetChild(index).Find("tag").DOKill();
            MoneyManager.Instance.GetDiamond(5);

            // Re-checks the remaining fish after this claim.
            UpdateWavePs();

        });       
    }

    /// <summary>
    /// Shows the "ps" marker under build_ruqinBook/Go when at least one unlocked fish still has an
    /// unclaimed diamond. The loop stops at the first such fish; with none, the marker is hidden.
    /// </summary>
    public void UpdateWavePs()
    {
        var showPs = false;
        var cell = fishBookPop.Find("content").Find("view").Find("viewport").Find("content");

        for (int i = 0; i < cell.childCount; i++)
        {
            int index = i;
            string name = fishName[index];

            var isUnlock = PlayerPrefs.GetInt(name + "_unlock", 0) == 1;
            var isDiamondClaim = PlayerPrefs.GetInt(name + "_diamond", 0) == 1;

            if(isUnlock && !isDiamondClaim)
            {
                showPs = true;
                break;
            }
        }

        // This uses fishBookPop, which is set by Init, and BuildManager.Instance.
        BuildManager.Instance.build_ruqinBook.Find("Go").Find("ps").gameObject.SetActive(showPs);

    }

    /// <summary>
    /// Colours a cell's "bg" and "mask/Image" by the fish's rarity. A name not in fishIndexDic
    /// makes the dictionary lookup throw.
    /// </summary>
    public void SetCellColor(Transform cell ,string name)
    {
        int rate = fishRate[fishIndexDic[name]];

        Color[] bgColor = new Color[]
        {
            new Color(0.8f, 0.8f, 1, 1),
            new Color(0.4352941f, 0.7058824f, 0.9921569f, 1),
            new Color(0.7098039f, 0.4352941f, 0.9921569f, 1),
            new Color(0.9921569f, 0.6823529f, 0.4352941f, 1)
        };
        Color[] maskColor = new Color[]
        {
            new Color(0.7058824f, 0.7058824f, 0.7058824f, 1),
            new Color(0.4941176f, 0.7215686f, 1, 1),
            new Color(0.6823529f, 0.4941176f, 1, 1),
            new Color(1, 0.5490196f, 0.4901961f, 1)
        };

        // Both arrays have four entries, one for each rarity 0 to 3.
        cell.Find("bg").GetComponent<Image>().color = bgColor[rate];
        cell.Find("mask").Find("Image").GetComponent<Image>().color = maskColor[rate];

    }

    /// <summary>
    /// Picks an unlocked rarity 0 or rarity 1 fish, where each rarity 0 fish weighs 10 and each
    /// rarity 1 fish weighs 5. Rarity 2 and 3 fish are never returned.
    /// </summary>
    public string GetRandUnlockFishName()
    {
        List<string> putongRateArray = new List<string>();
        List<string> xiyouRateArray = new List<string>();

        for (int i = 0; i < fishRate.Length; i++)
        {
            int rate = fishRate[i];
            bool isUnlock = PlayerPrefs.GetInt(fishName[i] + "_unlock", 0) == 1;
            if (isUnlock)
            {
                if(rate == 0)
                {
                    putongRateArray.Add(fishName[i]);
                }
                if(rate == 1)
                {
                    xiyouRateArray.Add(fishName[i]);
                }
            }
        }

        var putongRateArrayLength = putongRateArray.Count;
        var xiyouRateArrayLength = xiyouRateArray.Count;

        // Percent chance of the rarity 0 pool, truncated. With 4 rarity 0 and 2 rarity 1 unlocked:
        // 40 / (40 + 10) * 100 = 80, so rolls 0..79 pick rarity 0 and 80..99 pick rarity 1.
        var randRange = (int)(putongRateArrayLength * 10 * 1.0f / (putongRateArrayLength * 10 + xiyouRateArrayLength * 5) * 100);

        if (UnityEngine.Random.Range(0, 100) < randRange)
        {
            return putongRateArray[UnityEngine.Random.Range(0, putongRateArray.Count)];
        }

        return xiyouRateArray[UnityEngine.Random.Range(0, xiyouRateArray.Count)];
    }

    /// <summary>
    /// Returns a random name of the given rarity from unlocked fish, plus 鱼骑士 and 寒冰鱼 even when
    /// they are locked.
    /// </summary>
    public string GetRateFishName(int rate)
    {
        List<string> rateArray = new List<string>();

        for (int i = 0; i < fishRate.Length; i++)
        {
            if(fishRate[i] == rate)
            {
                // The locked case adds a name only when its rarity equals rate, so 鱼骑士 joins only
                // for rate 2 and 寒冰鱼 only for rate 3.
                if (PlayerPrefs.GetInt(fishName[i] + "_unlock", 0) == 1)
                {
                    rateArray.Add(fishName[i]);
                }
                else if(fishName[i] == "鱼骑士" || fishName[i] == "寒冰鱼")
                {
                    rateArray.Add(fishName[i]);
                }
            }
        }

        // UnityEngine.Random.Range with int arguments excludes the upper bound, so this gives a
        // valid index from 0 to Count - 1.
        return rateArray[UnityEngine.Random.Range(0, rateArray.Count)];
    }

    /// <summary>
    /// Draw bands on a 0..99 roll: 0..29 (30%) gives rarity 2, 30..69 (40%) gives rarity 1, and
    /// 70..99 (30%) gives rarity 0. 鱼骑士 is always in the rarity 2 pool and 鱼刺客 in the rarity 1
    /// pool, with no duplicate if already unlocked.
    /// </summary>
    public string GetGaojiName()
    {
        List<string> putongRateArray = new List<string>();
        List<string> xiyouRateArray = new List<string>();
        List<string> gaojiRateArray = new List<string>();

        for (int i = 0; i < fishRate.Length; i++)
        {
            int rate = fishRate[i];

            bool isUnlock = PlayerPrefs.GetInt(fishName[i] + "_unlock", 0) == 1;
            if (isUnlock)
            {
                if (rate == 0)
                {
                    putongRateArray.Add(fishName[i]);
                }
                if (rate == 1)
                {
                    xiyouRateArray.Add(fishName[i]);
                }
                if (rate == 2)
                {
                    gaojiRateArray.Add(fishName[i]);
                }
            }
        }

        if (!gaojiRateArray.Contains("鱼骑士"))
            gaojiRateArray.Add("鱼骑士");
        if (!xiyouRateArray.Contains("鱼刺客"))
            xiyouRateArray.Add("鱼刺客");


        int randRange = UnityEngine.Random.Range(0, 100);
        if (randRange < 30)
        {
            return gaojiRateArray[UnityEngine.Random.Range(0, gaojiRateArray.Count)];
        }
        else if (randRange < 70)
        {
            return xiyouRateArray[UnityEngine.Random.Range(0, xiyouRateArray.Count)];
        }
        else
        {
            // The rarity 0 pool gets no added name, so it holds only the unlocked rarity 0 fish.
            return putongRateArray[UnityEngine.Random.Range(0, putongRateArray.Count)];
        }
    }

    /// <summary>
    /// Draw bands: 0..1 (2%) gives rarity 3, 2..24 (23%) gives rarity 2, 25..64 (40%) gives rarity
    /// 1, and 65..99 (35%) gives rarity 0. 寒冰鱼, 鱼骑士 and 鱼刺客 are always in their pools.
    /// </summary>
    public string GetShishiName()
    {
        List<string> putongRateArray = new List<string>();
        List<string> xiyouRateArray = new List<string>();
        List<string> gaojiRateArray = new List<string>();
        List<string> shishiRateArray = new List<string>();

        for (int i = 0; i < fishRate.Length; i++)
        {
            int rate = fishRate[i];
            bool isUnlock = PlayerPrefs.GetInt(fishName[i] + "_unlock", 0) == 1;
            if (isUnlock)
            {
                if (rate == 0)
                {
                    putongRateArray.Add(fishName[i]);
                }
                if (rate == 1)
                {
                    xiyouRateArray.Add(fishName[i]);
                }
                if (rate == 2)
                {
                    gaojiRateArray.Add(fishName[i]);
                }
                if (rate == 3)
                {
                    shishiRateArray.Add(fishName[i]);
                }
            }
        }

        // Each Contains check adds a guaranteed name once, so an unlocked fish is not listed twice
        // and does not get twice the odds within its pool.
        if (!gaojiRateArray.Contains("鱼骑士"))
            gaojiRateArray.Add("鱼骑士");
        if (!shishiRateArray.Contains("寒冰鱼"))
            shishiRateArray.Add("寒冰鱼");
        if (!xiyouRateArray.Contains("鱼刺客"))
            xiyouRateArray.Add("鱼刺客");

        var randRange = UnityEngine.Random.Range(0, 100);
        if (randRange < 2)
        {
            return shishiRateArray[UnityEngine.Random.Range(0, shishiRateArray.Count)];
        }
        else if (randRange < 25)
        {
            return gaojiRateArray[UnityEngine.Random.Range(0, gaojiRateArray.Count)];
        }
        else if (randRange < 65)
        {
            return xiyouRateArray[UnityEngine.Random.Range(0, xiyouRateArray.Count)];
        }
        else
        {
            // The rarity 0 pool has no added name, so it holds only the unlocked rarity 0 fish.
            return putongRateArray[UnityEngine.Random.Range(0, putongRateArray.Count)];
        }


    }
    /// <summary>
    /// Rarity bands on a 0..99 roll: 0..19 gives rarity 3, 20..39 rarity 2, 40..69 rarity 1, and
    /// 70..99 rarity 0. 鱼骑士 and 寒冰鱼 are always in their pools, and the rarity 1 and rarity 0 pools
    /// hold only unlocked fish.
    /// </summary>
    public string GetAllName()
    {
        List<string> putongRateArray = new List<string>();
        List<string> xiyouRateArray = new List<string>();
        List<string> gaojiRateArray = new List<string>();
        List<string> shishiRateArray = new List<string>();

        for (int i = 0; i < fishRate.Length; i++)
        {
            int rate = fishRate[i];
            bool isUnlock = PlayerPrefs.GetInt(fishName[i] + "_unlock", 0) == 1;
            if (isUnlock)
            {
                if (rate == 0)
                {
                    putongRateArray.Add(fishName[i]);
                }
                if (rate == 1)
                {
                    xiyouRateArray.Add(fishName[i]);
                }
                if (rate == 2)
                {
                    gaojiRateArray.Add(fishName[i]);
                }
                if (rate == 3)
                {
                    shishiRateArray.Add(fishName[i]);
                }
            }
        }

        if (!gaojiRateArray.Contains("鱼骑士"))
            gaojiRateArray.Add("鱼骑士");
        if (!shishiRateArray.Contains("寒冰鱼"))
            shishiRateArray.Add("寒冰鱼");

        int randRange = UnityEngine.Random.Range(0, 100);
        if(randRange < 20)
        {
            return shishiRateArray[UnityEngine.Random.Range(0, shishiRateArray.Count)];
        }
        else if(randRange < 40)
        {
            return gaojiRateArray[UnityEngine.Random.Range(0, gaojiRateArray.Count)];
        }
        else if(randRange < 70)
        {
            return xiyouRateArray[UnityEngine.Random.Range(0, xiyouRateArray.Count)];
        }
        else
        {
            return putongRateArray[UnityEngine.Random.Range(0, putongRateArray.Count)];
        }

    }



    /// <summary>
    /// An even split between the rarity 2 pool (named shishiRateArray here) and the rarity 1 pool
    /// (gaojiRateArray). 鱼骑士 and 鱼刺客 are always in those pools; rarity 0 and 3 fish are never
    /// returned.
    /// </summary>
    public string GetMaxFishName()
    {
        List<string> gaojiRateArray = new List<string>();
        List<string> shishiRateArray = new List<string>();

        for (int i = 0; i < fishRate.Length; i++)
        {
            int rate = fishRate[i];
            bool isUnlock = PlayerPrefs.GetInt(fishName[i] + "_unlock", 0) == 1;
            if (isUnlock)
            {
                if (rate == 1)
                {
                    gaojiRateArray.Add(fishName[i]);
                }
                if (rate == 2)
                {
                    shishiRateArray.Add(fishName[i]);
                }
            }
        }

        if (!shishiRateArray.Contains("鱼骑士"))
            shishiRateArray.Add("鱼骑士");
        if (!gaojiRateArray.Contains("鱼刺客"))
            gaojiRateArray.Add("鱼刺客");

        if(UnityEngine.Random.Range(0,100) < 50)
        {
            return shishiRateArray[UnityEngine.Random.Range(0, shishiRateArray.Count)];
        }
        else
        {
            return gaojiRateArray[UnityEngine.Random.Range(0, gaojiRateArray.Count)];
        }
    }


    /// <summary>
    /// Runs action after time seconds of scaled time; it runs as a coroutine on this component.
    /// </summary>
    IEnumerator Delay(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }


    #region Init
    /// <summary>
    /// The position of each name here is the fish index used by every table, Inspector array and
    /// grid child. There are 15 names, and every stat row and fishRate also have 15 entries.
    /// </summary>
    void InitName()
    {
        fishName = new string[]
        {
            "咸鱼步兵",
            "咸鱼弓兵",
            "咸鱼盾兵",
            "咸鱼炸弹兵",

            "鱼法师",
            "鱼刺客",
            "巨型鱼",
            "投石鱼",
            "自爆鱼",
            "死灵法师",

            "鱼骑士",
            "鱼奶妈",
            "寒冰鱼",
            "剑圣鱼",
            "烈焰鱼",
        };
    }
    /// <summary>
    /// Maps short names to full fishName entries. Some keys map to themselves, so callers can pass
    /// either form for those fish.
    /// </summary>
    void InitFishNameDic()
    {
        fishNameDic = new Dictionary<string, string>();
        fishNameDic.Add("步兵", "咸鱼步兵");
        fishNameDic.Add("弓兵", "咸鱼弓兵");
        fishNameDic.Add("盾兵", "咸鱼盾兵");
        fishNameDic.Add("炸弹兵", "咸鱼炸弹兵");

        fishNameDic.Add("法师", "鱼法师");
        fishNameDic.Add("刺客", "鱼刺客");
        fishNameDic.Add("巨型鱼", "巨型鱼");
        fishNameDic.Add("投石鱼", "投石鱼");
        fishNameDic.Add("自爆鱼", "自爆鱼");
        fishNameDic.Add("死灵法师", "死灵法师");

        fishNameDic.Add("鱼骑士", "鱼骑士");
        fishNameDic.Add("鱼奶妈", "鱼奶妈");
        fishNameDic.Add("寒冰鱼", "寒冰鱼");
        fishNameDic.Add("剑圣鱼", "剑圣鱼");
        fishNameDic.Add("烈焰鱼", "烈焰鱼");

    }
    void InitContent()
    {
        // Entry i describes fishName[i], so the two arrays must stay in the same order and length.
        string[] content = new string[] {
                "攻守均衡的普通咸鱼士兵",
                "狙杀敌人于千里之外",
                "盾在鱼在",
                "群战大杀器,造成大范围伤害",

                "只有魔法才能战胜魔法,造成直线穿透伤害",
                "小心你的后排,可以闪现到敌方后排",
                "越大既越强,造成大范围伤害并击退敌人",
                "可以对目标范围造成持续伤害",
                "无可匹敌的牺牲精神,击退并灼烧敌人",
                "源源不断的兵力",

                "骑士永远是战场上最英勇的战士",
                "暴力奶妈,给队友提供持续的治疗",
                "冰冻三尺非一日之寒,可以减速和冰冻敌人",
                "你的剑就是我的剑,释放技能时不会受到伤害",
                "火之呼吸,he tui~,可以大范围眩晕敌人",

        };

        fishContent = new Dictionary<string, string>();
        for (int i = 0; i < fishName.Length; i++)
        {
            // Dictionary.Add throws on a duplicate key, so every name in fishName must be unique.
            // The same rule holds for the other name-keyed dictionaries.
            fishContent.Add(fishName[i], content[i]);
        }
    }
    void InitSprite()
    {
        // Each name gets the sprite at its own position in the Inspector array fishSprite.
        fishSpriteDic = new Dictionary<string, Sprite>();
        for (int i = 0; i < fishName.Length; i++)
        {
            fishSpriteDic.Add(fishName[i], fishSprite[i]);
        }
    }
    void InitHealth()
    {
        int[] health1 = new int[] { 800, 800, 1600, 500, 600, 500, 4000, 1000, 450, 1000, 3000, 700, 800, 2000, 2000 };
        int[] health2 = new int[] { 900, 450, 1800, 1000, 1200, 600, 8000, 1800, 900, 1800, 5000, 1200, 900, 4000, 4000 };
        int[] health3 = new int[] { 1200, 600, 2400, 1600, 2000, 800, 15000, 2400, 1200, 2600, 8000, 2200, 1200, 7000, 7500 };
        int[] health4 = new int[] { 1800, 900, 3600, 2400, 3200, 1200, 24000, 3200, 1800, 3800, 12500, 3500, 1800, 12000, 12000 };
        int[] health5 = new int[] { 3200, 1600, 6400, 3200, 4400, 2100, 33000, 4000, 2400, 5000, 17000, 4800, 3200,16000, 16500 };

        fishHealth = new List<int[]>();
        fishHealth.Add(health1);
        fishHealth.Add(health2);
        fishHealth.Add(health3);
        fishHealth.Add(health4);
        fishHealth.Add(health5);

        // Scales the rows in place by rarity: rarity 1 ×1.5, rarity 2 ×2, rarity 3 ×3, and rarity
        // 0 unchanged. For example, 鱼法师 (index 4, rarity 1) goes from 600 to 900 at 1 star, and
        // 寒冰鱼 (index 12, rarity 3) goes from 800 to 2400.
        foreach (int[] item in fishHealth)
        {
            for (int i = 0; i < item.Length; i++)
            {
                if (fishRate[i] == 1)
                {
                    item[i] = (int)(item[i] * 1.5f);
                }
                else if (fishRate[i] == 2)
                {
                    item[i] = (int)(item[i] * 2f);
                }
                else if (fishRate[i] == 3)
                {
                    item[i] = (int)(item[i] * 3f);
                }
            }
        }

    }

    void InitAttack()
    {
        int[] at1 = new int[] { 130, 195, 65, 90, 120, 180, 245, 180, 300, 0, 245, 145, 165, 233, 300 };
        int[] at2 = new int[] { 155, 230, 75, 115, 145, 210, 273, 210, 600, 0, 290, 190, 190, 270, 368 };
        int[] at3 = new int[] { 200, 300, 100, 160, 190, 270, 300, 270, 800, 0, 335, 245, 245, 318, 435 };
        int[] at4 = new int[] { 265, 400, 130, 225, 255, 360, 328, 350, 1200, 0, 380, 300, 290, 383, 503 };
        int[] at5 = new int[] { 310, 465, 155, 270, 320, 420, 355, 395, 1600, 0, 425, 365, 355, 450, 570 };

        fishAttack = new List<int[]>();
        fishAttack.Add(at1);
        fishAttack.Add(at2);
        fishAttack.Add(at3);
        fishAttack.Add(at4);
        fishAttack.Add(at5);

        // Same in-place rarity scaling with smaller factors: rarity 1 ×1.3, rarity 2 ×1.8, rarity
        // 3 ×2.5, each truncated to int. For example, 烈焰鱼 (index 14, rarity 3) goes from 300 to
        // 750 at 1 star.
        foreach (int[] item in fishAttack)
        {
            for (int i = 0; i < item.Length; i++)
            {
                if (fishRate[i] == 1) 
                {
                    item[i] = (int)(item[i] * 1.3f);
                }
                else if (fishRate[i] == 2) 
                {
                    item[i] = (int)(item[i] * 1.8f);
                }
                else if (fishRate[i] == 3) 
                {
                    item[i] = (int)(item[i] * 2.5f);
                }
            }
        }
    }
    /// <summary>
    /// Attack speed is stored as written, with no rarity scaling, five rows by star level.
    /// </summary>
    void InitAttackSpeed()
    {
        float[] at1 = new float[] { 1.1f, 0.8f, 1.05f, 1.05f, 0.7f, 1.2f, 0.25f, 0.2f, 1f, 0.2f, 1.1f, 0.5f, 0.8f, 1.3f, 0.9f };
        float[] at2 = new float[] { 1.15f, 0.85f, 1.1f, 1.1f, 0.75f, 1.25f, 0.25f, 0.2f, 1f, 0.2f, 1.15f, 0.5f, 0.85f, 1.4f, 0.95f };
        float[] at3 = new float[] { 1.2f, 0.9f, 1.15f, 1.15f, 0.8f, 1.3f, 0.3f, 0.25f, 1f, 0.25f, 1.2f, 0.55f, 0.9f, 1.5f, 1f };
        float[] at4 = new float[] { 1.25f, 0.95f, 1.2f, 1.2f, 0.85f, 1.35f, 0.3f, 0.25f, 1f, 0.3f, 1.25f, 0.55f, 0.95f, 1.6f, 1.05f };
        float[] at5 = new float[] { 1.3f, 1f, 1.25f, 1.25f, 0.9f, 1.4f, 0.35f, 0.3f, 1f, 0.4f, 1.3f, 0.6f, 1f, 1.7f, 1.1f };

        fishAttackSpeed = new List<float[]>();
        fishAttackSpeed.Add(at1);
        fishAttackSpeed.Add(at2);
        fishAttackSpeed.Add(at3);
        fishAttackSpeed.Add(at4);
        fishAttackSpeed.Add(at5);
    }

    /// <summary>
    /// Move speed grows by 0.1 per star for stars 1 to 4 and by 0.2 at star 5, also with no rarity
    /// scaling.
    /// </summary>
    void InitMoveSpeed()
    {
        float[] ms1 = new float[] { 5, 3, 5, 3, 3, 9, 5, 2, 6, 3, 7, 3, 3, 6, 5 };
        float[] ms2 = new float[] { 5.1f, 3.1f, 5.1f, 3.1f, 3.1f, 9.1f, 5.1f, 2.1f, 6.1f, 3.1f, 7.1f, 3.1f, 3.1f, 6.1f, 5.1f };
        float[] ms3 = new float[] { 5.2f, 3.2f, 5.2f, 3.2f, 3.2f, 9.2f, 5.2f, 2.2f, 6.2f, 3.2f, 7.2f, 3.2f, 3.2f, 6.2f, 5.2f };
        float[] ms4 = new float[] { 5.3f, 3.3f, 5.3f, 3.3f, 3.3f, 9.3f, 5.3f, 2.3f, 6.3f, 3.3f, 7.3f, 3.3f, 3.3f, 6.3f, 5.3f };
        float[] ms5 = new float[] { 5.5f, 3.5f, 5.5f, 3.5f, 3.5f, 9.5f, 5.5f, 2.5f, 6.5f, 3.5f, 7.5f, 3.5f, 3.5f, 6.5f, 5.5f };

        fishMoveSpeed = new List<float[]>();
        fishMoveSpeed.Add(ms1);
        fishMoveSpeed.Add(ms2);
        fishMoveSpeed.Add(ms3);
        fishMoveSpeed.Add(ms4);
        fishMoveSpeed.Add(ms5);
    }
    /// <summary>
    /// Number of units for each star level; rows 4 and 5 hold the same values.
    /// </summary>
    void InitCount()
    {
        int[] count1 = new int[] { 3, 3, 3, 1, 1, 3, 1, 1, 3, 1, 1, 3, 3, 1, 1 };
        int[] count2 = new int[] { 5, 5, 5, 1, 1, 5, 1, 1, 5, 1, 1, 5, 5, 1, 1 };
        int[] count3 = new int[] { 7, 7, 7, 1, 1, 7, 1, 1, 7, 1, 1, 7, 7, 1, 1 };
        int[] count4 = new int[] { 9, 9, 9, 1, 1, 9, 1, 1, 9, 1, 1, 9, 9, 1, 1 };
        int[] count5 = new int[] { 9, 9, 9, 1, 1, 9, 1, 1, 9, 1, 1, 9, 9, 1, 1 };

        fishCount = new List<int[]>();
        fishCount.Add(count1);
        fishCount.Add(count2);
        fishCount.Add(count3);
        fishCount.Add(count4);
        fishCount.Add(count5);
    }
    /// <summary>
    /// Reverse of fishName, used by SetCellColor to find a fish's rarity.
    /// </summary>
    void InitFishIndex()
    {
        fishIndexDic = new Dictionary<string, int>();
        for (int i = 0; i < fishName.Length; i++)
        {
            fishIndexDic.Add(fishName[i], i);
        }
    }
    /// <summary>
    /// One rarity per fishName position: indexes 0 to 3 are rarity 0, 4 to 8 rarity 1, 9 to 11
    /// rarity 2, and 12 to 14 rarity 3.
    /// </summary>
    void InitFishRate()
    {
        fishRate = new int[] { 0, 0, 0, 0, 1, 1, 1, 1, 1, 2, 2, 2, 3, 3, 3 };
    }
    /// <summary>
    /// Pairs each name with the Inspector transform at the same position.
    /// </summary>
    void InitFishTransDic()
    {
        fishTransDic = new Dictionary<string, Transform>();
        for (int i = 0; i < fishName.Length; i++)
        {
            fishTransDic.Add(fishName[i], fishTrans[i]);
        }
    }
    void InitFishUnlockDic()
    {
        // Dictionary.Add throws on duplicate keys, so each level can unlock only one fish.
        fishUnlockLevelDic = new Dictionary<int, string>();
        fishUnlockLevelDic.Add(13, "咸鱼弓兵");
        fishUnlockLevelDic.Add(23, "鱼刺客");
        fishUnlockLevelDic.Add(33, "咸鱼炸弹兵");
        fishUnlockLevelDic.Add(43, "咸鱼盾兵");
        fishUnlockLevelDic.Add(63, "鱼法师");
        fishUnlockLevelDic.Add(83, "巨型鱼");
        fishUnlockLevelDic.Add(103, "自爆鱼");
        fishUnlockLevelDic.Add(143, "投石鱼");
        fishUnlockLevelDic.Add(183, "死灵法师");
        fishUnlockLevelDic.Add(223, "鱼奶妈");
        fishUnlockLevelDic.Add(350, "剑圣鱼");
        fishUnlockLevelDic.Add(500, "烈焰鱼");

        // Built by swapping key and value, which relies on each name appearing only once above.
        // 咸鱼步兵 is then given level 1 directly.
        fishUnlockLevelDic2 = new Dictionary<string, int>();
        foreach (KeyValuePair<int, string> item in fishUnlockLevelDic)
        {
            fishUnlockLevelDic2.Add(item.Value, item.Key);
        }
        fishUnlockLevelDic2.Add("咸鱼步兵", 1);
    }

    #endregion

}
