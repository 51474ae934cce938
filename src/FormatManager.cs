/*
 * Runs the player's formation grid and the enemy lineup for a battle scene. It shows cell groups
 * by level, spawns friendly fish from saved per-cell strings and enemy fish from level data, and
 * gives each fish its star-dependent model and stats through SetFishStar. Each cell's contents
 * live in PlayerPrefs under "formatInfo_" plus the cell index, as "name_star", with "null_1"
 * meaning empty. FormatCell.fish mirrors that string in the scene. A coroutine started by Init
 * polls the mouse every frame to drag fish between cells: equal fish merge, different fish swap,
 * and fish can move into the barrack while that view is open. Init must run before the other
 * members, since it sets the transforms and dictionaries they read.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FormatManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; Instance returns null until some FormatManager has woken, and the most recent
    /// Awake wins if there are several.
    /// </summary>
    private static FormatManager instance;

    public static FormatManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Level threshold per cell group: group i is shown once ruqinLevel is strictly greater than
    /// entry i. Level 1 opens only group 0, and level 12 opens groups 0 to 2. Because the values
    /// ascend, the open groups are always a prefix of formatParent's children, which keeps the
    /// numbering in InitFormat and GetFormatTrans in step.
    /// </summary>
    [HideInInspector]
    public int[] unlockFormatLevel;

    private Transform formatParent;
    private Transform formatUnlockParent;
    [HideInInspector]
    public Transform fishParent;
    [HideInInspector]
    public Transform enemyFishParent;

    /// <summary>
    /// Prefab per fish name, shared by reference with FishBookManager. Every name read from saves
    /// or level data must be a key here, or the indexer throws.
    /// </summary>
    private Dictionary<string, Transform> fishDic;

    private Camera ruqinCamera;

    /// <summary>
    /// Effect spawned one unit above the target cell after a merge and destroyed three seconds
    /// later.
    /// </summary>
    public GameObject mergePs;

    private Transform camera1Pos;
    private Transform camera2Pos;

    private Transform barrackChangePos;

    /// <summary>
    /// Star effects indexed by star minus one. starPs1 is used when the active star model has a
    /// single child and starPs9 when it has several. Only friendly fish above one star get one, so
    /// entry 0 is never read.
    /// </summary>
    public GameObject[] starPs1;
    public GameObject[] starPs9;

    /// <summary>
    /// True from EnterBarrack until its back button is pressed; it decides what a drag released off
    /// a cell does.
    /// </summary>
    private bool inBarrack;

    private void Awake()
    {
        // Only the reference is set here; the scene wiring waits for Init.
        instance = this;
    }

    /// <summary>
    /// Range per fish type, filled by InitAttackDistanceDic. Melee types get 2.5 to 3, and ranged
    /// types get 15 to 25.
    /// </summary>
    public Dictionary<string, float> attackDistanceDic;

    /// <summary>
    /// Prefab for GenerateBoneFish; it needs a FormatFish component and fish_red and fish_blue
    /// children.
    /// </summary>
    public GameObject boneFish;

    public void Init()
    {
        InitAttackDistanceDic();

        // Read as nine cell groups, one threshold each.
        unlockFormatLevel = new int[] { 0, 1, 11, 31, 51, 91, 141, 201, 281 };
        enemyDic = RuqinEnemyData.Instance.enemyDic;
        Transform scene = RuqinManager.Instance.ruqinTrans.Find("Scene");
        // First run only: slot 0 gets a one-star fish of that kind and the kind is marked
        // unlocked. This has to come before InitFish so the seeded fish appears.
        if (PlayerPrefs.GetInt("ruqinInit", 0) == 0)
        {
            PlayerPrefs.SetString("formatInfo_" + 0, "咸鱼步兵" + "_" + 1);
            PlayerPrefs.SetInt("咸鱼步兵_unlock", 1);
            PlayerPrefs.SetInt("ruqinInit", 1);
            FishBookManager.Instance.UpdateWavePs();
        }

        formatParent = scene.Find("Format");
        formatUnlockParent = scene.Find("FormatUnlock");
        fishParent = scene.Find("SelfFish");
        enemyFishParent = scene.Find("EnemyFish");
        camera1Pos = RuqinManager.Instance.ruqinCamera1Pos;
        camera2Pos = RuqinManager.Instance.ruqinCamera2Pos;
        ruqinCamera = Camera.main;

        inBarrack = false;

        barrackChangePos = RuqinManager.Instance.ruqinCanvasTrans.Find("Pop").Find("barrackPop").Find("barrackPos");

        // Must be assigned before InitFish, which instantiates from it.
        fishDic = FishBookManager.Instance.fishTransDic;

        InitFish();

        // Starts by name the loop that handles every drag for the rest of this component's life.
        StartCoroutine("CheckMergeMouse");
    }

    /// <summary>
    /// Numbers cells consecutively across open groups in child order. With three cells in group 0,
    /// the cells of group 1 get indices 3, 4 and 5. A FormatCell and its index are added only once,
    /// so a cell keeps its index on later calls.
    /// </summary>
    private void InitFormat()
    {
        int ruqinLevel = PlayerPrefs.GetInt("ruqinLevel", 1);

        int index = 0;

        for (int i = 0; i < unlockFormatLevel.Length; i++)
        {
            if (ruqinLevel > unlockFormatLevel[i])
            {
                Transform t = formatParent.GetChild(i);
                t.gameObject.SetActive(true);
                formatUnlockParent.GetChild(i).gameObject.SetActive(false);
                for (int ii = 0; ii < t.childCount; ii++)
                {
                    Transform trans = t.GetChild(ii);
                    if (trans.gameObject.GetComponent<FormatCell>() == null)
                    {
                        FormatCell fc = trans.gameObject.AddComponent<FormatCell>();
                        fc.formatIndex = index;
                    }

                    // A slot never written reads as "null_1", that is, empty.
                    string[] fishInfo = PlayerPrefs.GetString("formatInfo_" + index, "null_1").Split('_');
                    if (fishInfo[0] != "null")
                    {
                        // Each fish is a scene object under fishParent placed on its cell; the
                        // cell keeps the reference for dragging.
                        Transform fish = Instantiate(fishDic[fishInfo[0]], fishParent);
                        trans.gameObject.GetComponent<FormatCell>().fish = fish;
                        fish.position = trans.position;
                        int star = int.Parse(fishInfo[1]);
                        SetFishStar(fish, star, true, fishInfo[0]);
                    }


                    index++;
                }
            }
            else
            {
                // Locked groups are hidden and their lock marker is shown instead.
                formatParent.GetChild(i).gameObject.SetActive(false);
                formatUnlockParent.GetChild(i).gameObject.SetActive(true);
            }

        }
    }

    /// <summary>
    /// Tries the formation first. GenerateOneFish returns false both when no cell is free and when
    /// bone is short, and either way the barrack branch below runs. True means a fish was placed
    /// and the battle info refreshed.
    /// </summary>
    public bool OnFishBuy()
    {
        if (!GenerateOneFish())
        {
            float price = GetBuyPrice();
            if (MoneyManager.Instance.UseBone(price))
            {
                string fishName = FishBookManager.Instance.GetRandUnlockFishName();
                int fishStar = 1;
                // If the barrack is full, the bone just charged is given back and the purchase
                // fails.
                if (!BarrackManager.Instance.GenerateFish(fishName + "_" + fishStar))
                {
                    MoneyManager.Instance.GetBone(price);
                    return false;
                }
                // The barrack button hint is shown once, on the first fish bought into the
                // barrack, scaling up from zero.
                if (PlayerPrefs.GetInt("barrackGuide", 0) == 0)
                {
                    PlayerPrefs.SetInt("barrackGuide", 1);
                    Transform guide = RuqinManager.Instance.ruqinCanvasTrans.Find("Down").Find("军营").Find("guide");
                    guide.gameObject.SetActive(true);
                    guide.DOScale(0, 0.5f).From();
                }
            }
            else
            {
                TipPop.GenerateTip("鱼骨不足", 0.5f);
                // The first shortage shows the guide; later shortages open the bone pop.
                if (PlayerPrefs.GetInt("boneTipGuide", 0) == 0)
                {
                    PlayerPrefs.SetInt("boneTipGuide", 1);
                    RuqinManager.Instance.ShowBoneTipGuide();
                }
                else
                {
                    BuffManager.Instance.OpenBonePop();
                }
                    
                return false;
            }

        }
        RuqinManager.Instance.UpdatePkInfo(false);
        return true;
    }

    /// <summary>
    /// Puts a gift fish given as "name_star" into the first free cell, or into the barrack when the
    /// formation is full. It returns false only when both are full.
    /// </summary>
    public  bool OnGiftClaim(string fishInfo)
    {
        int index = GetEmptyFormatIndex();
        if (index == -1)
        {
            if (!BarrackManager.Instance.GenerateFish(fishInfo))
                return false;
        }
        else
        {
            string[] fishInfoFull = fishInfo.Split('_');
            string fishName = fishInfoFull[0];
            int fishStar = int.Parse(fishInfoFull[1]);
            Transform fish = Instantiate(fishDic[fishName], fishParent);
            Transform formatTrans = GetFormatTrans(index);
            formatTrans.GetComponent<FormatCell>().fish = fish;
            fish.position = formatTrans.position;
            PlayerPrefs.SetString("formatInfo_" + index, fishInfo);
            SetFishStar(fish, fishStar, true, fishName);
        }
        RuqinManager.Instance.UpdatePkInfo(false);
        return true;
    }
    #region 购买

    /// <summary>
    /// Returns true when at least one free slot exists in the formation or the barrack, and false
    /// only when both are full.
    /// </summary>
    public bool CheckAllEmpty()
    {
        if (GetEmptyFormatIndex() == -1)
        {
            if (BarrackManager.Instance.GetEmptyIndex() == -1)
            {
                return false;
            }
            else
                return true;
        }
        else
            return true;
    }

    private float GetBuyPrice()
    {
        // Every purchase costs the same 100 bone.
        return 100;
    }

    /// <summary>
    /// 生成一个鱼
    /// </summary>
    /// <returns></returns>
    private bool GenerateOneFish()
    {
        int index = GetEmptyFormatIndex();
        if (index == -1)
        {
            return false;
        }

        float price = GetBuyPrice();

        if (MoneyManager.Instance.UseBone(price))
        {
            string fishName = FishBookManager.Instance.GetRandUnlockFishName();
            int fishStar = 1;

            Transform fish = Instantiate(fishDic[fishName], fishParent);
            Transform formatTrans = GetFormatTrans(index);
            formatTrans.GetComponent<FormatCell>().fish = fish;
            fish.position = formatTrans.position;

            PlayerPrefs.SetString("formatInfo_" + index, fishName + "_" + fishStar);

            SetFishStar(fish, fishStar, true, fishName);
        }
        else
        {
            // Shows the shortage tip here; OnFishBuy may show it again when its own charge also
            // fails.
            TipPop.GenerateTip("鱼骨不足",0.5f);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Moves a fish string from the barrack into the first free cell. When none is free it only
    /// shows a tip, and the caller gets no result.
    /// </summary>
    public void GenerateBarrackFish(string fishInfo)
    {
        int index = GetEmptyFormatIndex();
        if (index == -1)
        {
            TipPop.GenerateTip("空间不足,通关可扩充空间", 0.5f) ;
            return;
        }
        string[] fishInfoFull = fishInfo.Split('_');
        string fishName = fishInfoFull[0];
        int fishStar = int.Parse(fishInfoFull[1]);
        Transform fish = Instantiate(fishDic[fishName], fishParent);
        Transform formatTrans = GetFormatTrans(index);
        formatTrans.GetComponent<FormatCell>().fish = fish;
        fish.position = formatTrans.position;
        PlayerPrefs.SetString("formatInfo_" + index, fishInfo);
        SetFishStar(fish, fishStar, true, fishName);
    }

    private void GenerateTenFish()
    {

    }

    #endregion

    #region 关卡怪物位置
    /// <summary>
    /// One list per level of "name_star_spawnIndex" strings. The last twenty entries are reused for
    /// levels past the table.
    /// </summary>
    private List<List<string>> enemyDic;
    //敌人生成方案
    private void GenerateEnemy()
    {
        int ruqinLevel = PlayerPrefs.GetInt("ruqinLevel", 1);

        List<string> enemyInfo;
        float addition;

        // Levels up to perLevel use their own entry; later ones cycle.
        int perLevel = enemyDic.Count - 20;

        if (ruqinLevel <= perLevel)
        {
            enemyInfo = enemyDic[ruqinLevel - 1];
            addition = 1;

            // Stepped stat multiplier by level: level 33 gives 1.4, and level 80 or higher gives
            // 2.5.
            if (ruqinLevel < 20)
            {
                addition = 1;
            }
            else if (ruqinLevel < 30)
            {
                addition = 1.3f;
            }
            else if (ruqinLevel < 35)
            {
                addition = 1.4f;
            }
            else if (ruqinLevel < 40)
            {
                addition = 1.6f;
            }
            else if (ruqinLevel < 45)
            {
                addition = 1.7f;
            }
            else if (ruqinLevel < 50)
            {
                addition = 1.8f;
            }
            else if (ruqinLevel < 55)
            {
                addition = 1.9f;
            }
            else if (ruqinLevel < 60)
            {
                addition = 2;
            }
            else if (ruqinLevel < 65)
            {
                addition = 2.1f;
            }
            else if (ruqinLevel < 70)
            {
                addition = 2.2f;
            }
            else if (ruqinLevel < 75)
            {
                addition = 2.3f;
            }
            else if (ruqinLevel < 80)
            {
                addition = 2.4f;
            }
            else
            {
                addition = 2.5f;
            }
        }
        else
        {
            // When enemyDic holds 110 entries, perLevel is 90. Level 110 then uses entry 109,
            // level 95 uses (95-90)%20+89 = 94, and level 111 uses 90.
            if ((ruqinLevel - perLevel) % 20 == 0)
            {
                enemyInfo = enemyDic[109];
            }
            else
            {
                enemyInfo = enemyDic[(ruqinLevel - 90) % 20 + perLevel - 1];
            }

            // Grows by 0.05 per level past the table: ten levels past gives 10*0.05+2.5 = 3.0.
            addition = (ruqinLevel - perLevel) * 0.05f + 1f + 1.5f;


        }


        Transform spawnPoint = GameObject.Find("Ruqin").transform.Find("Scene").Find("EnemyFormat");

        for (int i = 0; i < enemyInfo.Count; i++)
        {
            string[] fishInfoFull = enemyInfo[i].Split('_');
            string fishName = fishInfoFull[0];
            int fishStar = int.Parse(fishInfoFull[1]);
            // The spawn index is 1-based into EnemyFormat's children.
            int index = int.Parse(fishInfoFull[2]);
            Transform fish = Instantiate(fishDic[fishName], enemyFishParent);
            fish.position = spawnPoint.GetChild(index - 1).position;
            // Turned half a circle so enemies face the player's side.
            fish.eulerAngles += new Vector3(0, 180, 0);
            SetFishStar(fish, fishStar, false, fishName);
        }

        // Runs after every enemy is placed. GetComponentsInChildren skips inactive objects, so
        // only the visible star models get the multiplier.
        FormatFish[] fishArray = enemyFishParent.GetComponentsInChildren<FormatFish>();
        foreach (FormatFish f in fishArray)
        {
            f.InitAdd(addition);
        }

    }
    #endregion
    /// <summary>
    /// 初始刷新友军与敌军
    /// </summary>
    public void InitFish()
    {
        // Friendly fish are placed before enemies; both read ruqinLevel fresh.
        InitFormat();
        GenerateEnemy();
    }

    /// <summary>
    /// 清空
    /// </summary>
    public void ClearAllFish()
    {
        // Tweens are killed before Destroy so no DOTween callback touches a removed fish.
        for (int i = fishParent.childCount - 1; i >= 0; i--)
        {
            fishParent.GetChild(i).DOKill();
            Destroy(fishParent.GetChild(i).gameObject);
        }
        for (int i = enemyFishParent.childCount - 1; i >= 0; i--)
        {
            enemyFishParent.GetChild(i).DOKill();
            Destroy(enemyFishParent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// 获取空格子
    /// </summary>
    /// <returns></returns>
    public int GetEmptyFormatIndex()
    {
        // Needs the FormatCell components InitFormat adds, so it must run after InitFormat. It
        // returns the lowest free index in group and child order, or -1 when every open cell is
        // filled.
        int ruqinLevel = PlayerPrefs.GetInt("ruqinLevel", 1);

        for (int i = 0; i < unlockFormatLevel.Length; i++)
        {
            if (ruqinLevel > unlockFormatLevel[i])
            {
                Transform t = formatParent.GetChild(i);
                for (int ii = 0; ii < t.childCount; ii++)
                {
                    Transform trans = t.GetChild(ii);
                    FormatCell fc = trans.gameObject.GetComponent<FormatCell>();
                    int fi = fc.formatIndex;
                    string[] fishInfo = PlayerPrefs.GetString("formatInfo_" + fi, "null_1").Split('_');
                    if (fishInfo[0] == "null")
                    {
                        return fi;
                    }
                }
            }
                
        }

        return -1;
    }

    /// <summary>
    /// Counts across every group, locked or not. This matches the open-only numbering of InitFormat
    /// because open groups always come first. An index past the last cell returns null.
    /// </summary>
    private Transform GetFormatTrans(int index)
    {
        int count = 0;

        for (int i = 0; i < formatParent.childCount; i++)
        {
            for (int ii = 0; ii < formatParent.GetChild(i).childCount; ii++)
            {
                if (index == count)
                {
                    return formatParent.GetChild(i).GetChild(ii);
                }
                count++;
            }
        }

        return null;
    }

    /// <summary>
    /// 更改鱼星级展示
    /// </summary>
    /// <param name="fish"></param>
    /// <param name="star"></param>
    /// <param name="isSelf">是否是友军</param>
    public void SetFishStar(Transform fish, int star, bool isSelf, string fishName)
    {
        // Values above the number of star models are clamped to the highest one.
        if (star > fish.childCount)
        {
            star = fish.childCount;
        }

        // Star 0 shows only the first model of the first group and uses the first stats row.
        if (star == 0)
        {
            fish.GetChild(0).gameObject.SetActive(true);
            for (int i = 0; i < fish.GetChild(0).childCount; i++)
            {
                Transform fish1 = fish.GetChild(0).GetChild(i);
                if (i > 0)
                {
                    fish1.gameObject.SetActive(false);
                }

                if (fish1.GetComponent<FormatFish>() == null)
                {
                    fish1.gameObject.AddComponent<FormatFish>();
                }

                int fishIndex = FishBookManager.Instance.fishIndexDic[fishName];
                int fishHealth = FishBookManager.Instance.fishHealth[0][fishIndex];
                int fishAttack = FishBookManager.Instance.fishAttack[0][fishIndex];
                float fishSpeed = FishBookManager.Instance.fishAttackSpeed[0][fishIndex];
                float fishMoveSpeed = FishBookManager.Instance.fishMoveSpeed[0][fishIndex];
                fish1.GetComponent<FormatFish>().Init(fishHealth, fishAttack, fishSpeed, fishMoveSpeed, isSelf, star);

                // Outline colours: blue is RGB 0, 220, 255 for friends and red is 248, 69, 65 for
                // enemies.
                Color blue = new Color(0 * 1f / 255, 220 * 1f / 255, 1f, 1);
                Color red = new Color(248 * 1f / 255, 69 * 1f / 255, 65 * 1f / 255, 1);

                if (isSelf)
                {

                    fish1.Find("fish_red").gameObject.SetActive(false);
                    fish1.Find("fish_blue").gameObject.SetActive(true);
                    // The chosen side's child is renamed "fish" so the next line, and other code
                    // that searches by that name, finds it.
                    fish1.Find("fish_blue").name = "fish";
                    Outline_quick[] outLines = fish1.Find("fish").GetComponentsInChildren<Outline_quick>();
                    foreach (Outline_quick o in outLines)
                    {
                        o.OutlineColor = blue;
                        o.OutlineWidth = 0.75f;
                    }


                }
                else
                {
                    fish1.Find("fish_red").gameObject.SetActive(true);
                    fish1.Find("fish_blue").gameObject.SetActive(false);
                    fish1.Find("fish_red").name = "fish";
                    Outline_quick[] outLines = fish1.Find("fish").GetComponentsInChildren<Outline_quick>();
                    foreach (Outline_quick o in outLines)
                    {
                        o.OutlineColor = red;
                        o.OutlineWidth = 0.75f;
                    }
                }
            }

            return;
        }

        // Only child star-1 stays active. Its every child, one or several fish in a group, gets a
        // FormatFish initialised from stats row star-1 of this fish's column.
        for (int i = 0; i < fish.childCount; i++)
        {
            Transform f = fish.GetChild(i);
            if (i == star - 1)
            {
                f.gameObject.SetActive(true);
                // Picks which star effect prefab is used for this model.
                bool single = f.childCount == 1;
                for (int ii = 0; ii < f.childCount; ii++)
                {
                    Transform f1 = f.GetChild(ii);

                    if (f1.GetComponent<FormatFish>() == null)
                    {
                        f1.gameObject.AddComponent<FormatFish>();
                    }

                    int fishIndex = FishBookManager.Instance.fishIndexDic[fishName];
                    int fishHealth = FishBookManager.Instance.fishHealth[star - 1][fishIndex];
                    int fishAttack = FishBookManager.Instance.fishAttack[star - 1][fishIndex];
                    float fishSpeed = FishBookManager.Instance.fishAttackSpeed[star - 1][fishIndex];
                    float fishMoveSpeed = FishBookManager.Instance.fishMoveSpeed[star - 1][fishIndex];
                    f1.GetComponent<FormatFish>().Init(fishHealth, fishAttack, fishSpeed, fishMoveSpeed, isSelf, star);

                    Color blue = new Color(0 * 1f / 255, 220 * 1f / 255, 1f, 1);
                    Color red = new Color(248 * 1f / 255, 69 * 1f / 255, 65 * 1f / 255, 1);

                    if (isSelf)
                    {

                        f1.Find("fish_red").gameObject.SetActive(false);
                        f1.Find("fish_blue").gameObject.SetActive(true);
                        f1.Find("fish_blue").name = "fish";
                        Outline_quick[] outLines = f1.Find("fish").GetComponentsInChildren<Outline_quick>();
                        foreach (Outline_quick o in outLines)
                        {
                            o.OutlineColor = blue;
                            o.OutlineWidth = 0.75f;
                        }
                        

                    }
                    else
                    {
                        f1.Find("fish_red").gameObject.SetActive(true);
                        f1.Find("fish_blue").gameObject.SetActive(false);
                        f1.Find("fish_red").name = "fish";
                        Outline_quick[] outLines = f1.Find("fish").GetComponentsInChildren<Outline_quick>();
                        foreach (Outline_quick o in outLines)
                        {
                            o.OutlineColor = red;
                            o.OutlineWidth = 0.75f;
                        }
                    }

                    //星星
                    Transform ps = f1.Find("ps");
                    if (ps != null)
                    {
                        for (int piece = 0; piece < ps.childCount;piece++)
                        {
                            Destroy(ps.GetChild(piece).gameObject);
                        }
                        if (star > 1& isSelf)
                        {
                            if (single)
                            {
                                Instantiate(starPs1[star - 1], ps);
                            }
                            else
                            {
                                Instantiate(starPs9[star - 1], ps);
                            }
                        }
                    }
                }

            }
            else
            {
                f.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Runs the action once after the given number of seconds.
    /// </summary>
    private IEnumerator Delay(float time, System.Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    //鼠标控制移动鱼
    private IEnumerator CheckMergeMouse()
    {
        // State kept across frames for the current drag: the fish, its cell, its start position
        // and the highlighted outline.
        bool inDown = false;
        Transform downFish = null;
        FormatCell downCell = null;
        Vector3 initPos = Vector3.zero;
        Transform mergeInfo = RuqinManager.Instance.ruqinCanvasTrans.Find("Pop").Find("mergeInfo");
        GameObject tempOutline = null;

        List<Transform> couldMergeList = new List<Transform>();

        while (true)
        {
            // A press starts a drag only when it misses the UI and hits a cell on layer 14.
            if (Input.GetMouseButtonDown(0)  && !UIPenetrate.Instance.IsPointerOverUIObject(Input.mousePosition))
            {
                if(Physics.Raycast(ruqinCamera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 500, 1 << 14))
                {
                    FormatCell fc = hit.transform.GetComponent<FormatCell>();
                    Transform fish = fc.fish;
                    // Empty cells and cells in a merge animation cannot be picked up.
                    if (fish != null && fc.inMerge == false)
                    {
                        
                        downFish = fish;
                        inDown = true;
                        initPos = fish.position;
                        downCell = fc;

                        mergeInfo.gameObject.SetActive(true);
                        string fishInfo = PlayerPrefs.GetString("formatInfo_" + downCell.formatIndex, "null_1");
                        string[] infoArr = fishInfo.Split('_');
                        string fishName = infoArr[0];
                        mergeInfo.Find("name").GetComponent<Text>().text = fishName;
                        Transform star = mergeInfo.Find("star");
                        for (int i = 0; i < star.childCount;i++)
                        {
                            // Shows as many star icons as the fish's saved star.
                            star.GetChild(i).gameObject.SetActive(i < int.Parse(infoArr[1]));
                        }

                        tempOutline = downCell.transform.Find("outline").gameObject;
                        tempOutline.SetActive(true);
                        // Highlights every other cell holding the same name and star, that is, the
                        // valid merge targets.
                        couldMergeList = CheckCouldMerge(fishInfo);
                        foreach (Transform t in couldMergeList)
                        {
                            if (t != downCell.transform)
                                t.Find("upAnima").gameObject.SetActive(true);
                        }

                        if (inBarrack)
                        {
                            BarrackManager.Instance.StartCheckMoveIn(fishInfo);
                        }
                    }
                }
            }

            if (Input.GetMouseButton(0) && inDown)
            {
                Ray ray = ruqinCamera.ScreenPointToRay(Input.mousePosition);
                // The fish follows the pointer over the layer 15 ground, lifted four units.
                if(Physics.Raycast(ray, out RaycastHit hit1, 500, 1 << 15))
                {
                    Vector3 realPoint = hit1.point;
                    downFish.position = realPoint + Vector3.up * 4;
                }

                // Maps screen pixels to a canvas 750 units wide centred on zero. At 1080x1920 with
                // the pointer at 540, 960, x = 750/1080*540-375 = 0 and y = -666.7+666.7 = 0.
                Vector3 pos = new Vector3((750f / Screen.width * Input.mousePosition.x - 375), -Screen.height * 1f / Screen.width * 375 + 750f * 1 / Screen.width * Screen.height * Input.mousePosition.y / Screen.height);

                mergeInfo.localPosition = pos + Vector3.up * 150;

                // The outline follows whichever cell is under the pointer and is cleared when none
                // is.
                if (Physics.Raycast(ray, out RaycastHit hit2, 500, 1 << 14))
                {
                    GameObject go = hit2.transform.Find("outline").gameObject;
                    if (tempOutline != null && tempOutline != go)
                    {
                        tempOutline.SetActive(false);
                        go.SetActive(true);
                        tempOutline = go;
                    }
                    else if (tempOutline == null)
                    {
                        go.SetActive(true);
                        tempOutline = go;
                    }
                }else if(tempOutline != null)
                {
                    tempOutline.SetActive(false);
                    tempOutline = null;
                }


                //退回格子栏判定
                float height = -Screen.height * 1f / Screen.width * 375 + 750f * 1 / Screen.width * Screen.height * Input.mousePosition.y / Screen.height;

                // Inside the barrack, dragging below barrackPos hides the panel and the fish to
                // show that it will leave the formation.
                if (inBarrack && height < barrackChangePos.localPosition.y)
                {
                    if (mergeInfo.gameObject.activeSelf)
                    {
                        mergeInfo.gameObject.SetActive(false);
                        downFish.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (!mergeInfo.gameObject.activeSelf)
                    {
                        mergeInfo.gameObject.SetActive(true);
                        downFish.gameObject.SetActive(true);
                    }
                }
            }
            if (Input.GetMouseButtonUp(0) && inDown)
            {

                inDown = false;
                if (Physics.Raycast(ruqinCamera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 500, 1 << 14))
                {
                    FormatCell cell = hit.transform.GetComponent<FormatCell>();
                    Transform fish = cell.fish;

                   // Both strings are read before any write, so a swap stores the original values.
                   int downIndex = downCell.formatIndex;
                    int upIndex = cell.formatIndex;

                  string downStarFishInfo = PlayerPrefs.GetString("formatInfo_" + downIndex, "null_1");
                    string upStarFishInfo= PlayerPrefs.GetString("formatInfo_" + upIndex, "null_1");

                    Vector3 downPos = initPos;

                    if (fish!= null)
                    {
                        Vector3 upPos = fish.position;
                        // Dropping on its own cell just returns the fish.
                        if (fish == downFish)
                        {
                            downFish.position = initPos;
                        }
                        else if (downStarFishInfo == upStarFishInfo)
                        {
                            string[] infoArr = downStarFishInfo.Split('_');
                            int star = int.Parse(infoArr[1]);
                            if (star < 5)
                            {
                                // The saves change at once. inMerge blocks picking either cell
                                // until the 0.3 second move ends and the new model is applied.
                                PlayerPrefs.SetString("formatInfo_" + downIndex, "null_1");
                                downCell.fish = null;
                                PlayerPrefs.SetString("formatInfo_" + upIndex, infoArr[0] + "_" + (star + 1));
                                cell.inMerge = true;
                                downCell.inMerge = true;
                                downFish.DOMove(fish.position, 0.3f).SetEase(Ease.Linear).OnComplete(() =>
                                {
                                    Destroy(downFish.gameObject);
                                    cell.inMerge = false;
                                    downCell.inMerge = false;
                                    SetFishStar(fish, star + 1, true, infoArr[0]);

                                    //合成特效
                                    Transform mergeLight = Instantiate(mergePs).transform;

                                    mergeLight.position = cell.transform.position  + Vector3.up;
                                    Destroy(mergeLight.gameObject, 3);

                                    HapticManager.Instance.MergeHaptic();
                                    AudioManager.Instance.PlayAudio("合成");
                                    if (PlayerPrefs.GetInt("ruqinGuideIndex", 0) == 7)
                                    {
                                        RuqinGuideManager.Instance.ShowGuide8();
                                    }
                                });
                            }
                            else
                            {
                                downFish.position = initPos;
                            }
                        }
                        else
                        {
                            // Different fish swap both positions, cell references and saved
                            // strings.
                            cell.fish.position = downPos;
                            downCell.fish.position = upPos;
                            cell.fish = downFish;
                            downCell.fish = fish;
                            PlayerPrefs.SetString("formatInfo_" + downIndex, upStarFishInfo);
                            PlayerPrefs.SetString("formatInfo_" + upIndex, downStarFishInfo);
                        }
                    }
                    else
                    {
                        // An empty target takes the fish, and the source cell becomes empty.
                        Vector3 dropPos = cell.transform.position;
                        downFish.position = dropPos;
                        PlayerPrefs.SetString("formatInfo_" + upIndex, downStarFishInfo);
                        cell.fish = downCell.fish;
                        PlayerPrefs.SetString("formatInfo_" + downIndex, "null_1");
                        downCell.fish = null;
                    }

                }
                else if (!inBarrack)
                {
                    // Outside the barrack, a drop off the cells returns the fish.
                    downFish.position = initPos;
                }
                else
                {
                    float height = -Screen.height * 1f / Screen.width * 375 + 750f * 1 / Screen.width * Screen.height * Input.mousePosition.y / Screen.height;

                    // A drop below barrackPos stores the fish if the barrack takes it.
                    if (height < barrackChangePos.localPosition.y && BarrackManager.Instance.PutInFish(PlayerPrefs.GetString("formatInfo_" + downCell.formatIndex, "null_1")))
                    {
                        int index = downCell.formatIndex;
                        PlayerPrefs.SetString("formatInfo_" + index, "null_1");
                        downCell.fish = null;
                        Destroy(downFish.gameObject);

                        RuqinManager.Instance.UpdatePkInfo(false);
                    }
                    else
                    {
                        downFish.position = initPos;
                    }
                }

                // Cleanup runs on every release, whatever the outcome.
                mergeInfo.gameObject.SetActive(false);

                if (tempOutline != null)
                {
                    tempOutline.SetActive(false);
                }
                tempOutline = null;
                foreach (Transform t in couldMergeList)
                {
                        t.Find("upAnima").gameObject.SetActive(false);
                }

                // Called even outside the barrack, matching the start call made on press only when
                // inBarrack.
                BarrackManager.Instance.StopCheckMoveIn();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Collects the cells in open groups whose saved string equals fishInfo exactly. The cell the
    /// string came from is included.
    /// </summary>
    public List<Transform> CheckCouldMerge(string fishInfo)
    {
        List<Transform> mergeList = new List<Transform>();

        int ruqinLevel = PlayerPrefs.GetInt("ruqinLevel", 1);

        for (int i = 0; i < unlockFormatLevel.Length; i++)
        {
            if (ruqinLevel > unlockFormatLevel[i])
            {
                Transform t = formatParent.GetChild(i);
                for (int ii = 0; ii < t.childCount; ii++)
                {
                    Transform trans = t.GetChild(ii);
                    FormatCell fc = trans.gameObject.GetComponent<FormatCell>();
                    int fi = fc.formatIndex;
                    string fish = PlayerPrefs.GetString("formatInfo_" + fi, "null_1");

                    if (fish == fishInfo )
                    {
                        mergeList.Add(trans);
                    }
                }
            }

        }
        return mergeList;
    }


    /// <summary>
    /// Switches to the barrack view: it hides the top and bottom bars, slides the pop in, moves the
    /// camera to camera2Pos and turns off friendly outlines. The back button undoes each step.
    /// </summary>
    public void EnterBarrack()
    {
        Transform canvas = RuqinManager.Instance.ruqinCanvasTrans;
        GameObject top = canvas.Find("Top").gameObject;
        GameObject top2 = GameObject.Find("Canvas").transform.Find("Top").gameObject;
        GameObject down = canvas.Find("Down").gameObject;

        Transform barrackPop = canvas.Find("Pop").Find("barrackPop");
        barrackPop.gameObject.SetActive(true);
        top.SetActive(false);
        top2.SetActive(false);
        down.SetActive(false);
        inBarrack = true;
        Vector3 initPos = barrackPop.localPosition;
        // From() makes the pop slide up from 500 below to where it stands.
        barrackPop.DOLocalMove(barrackPop.localPosition + Vector3.down * 500, 0.5f).From();
        ruqinCamera.transform.DOMove(camera2Pos.position, 0.5f);
        ruqinCamera.transform.DORotate(camera2Pos.eulerAngles, 0.5f);

        Button backBtn = barrackPop.Find("backBtn").GetComponent<Button>();

        BarrackManager.Instance.StartCheckCellOnclick();
        HideAllOutline();
        // Clearing first keeps repeated visits from stacking back handlers.
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            ruqinCamera.transform.DOMove(camera1Pos.position, 0.5f);
            ruqinCamera.transform.DORotate(camera1Pos.eulerAngles, 0.5f);
            top.SetActive(true);
            top2.SetActive(true);
            down.SetActive(true);
            inBarrack = false;
            BarrackManager.Instance.StopCheckCellOnclick();
            // After sliding out, the pop is hidden and put back at its saved position for the next
            // visit.
            barrackPop.DOLocalMove(barrackPop.localPosition + Vector3.down * 500, 0.3f).OnComplete(()=> 
            {
                barrackPop.gameObject.SetActive(false);
                barrackPop.localPosition = initPos;
            });
            ShowAllOutline();
            BarrackManager.Instance.ShowUnlockText(false);
        });
    }

    private void HideAllOutline()
    {
        // Only friendly fish under fishParent are affected.
        Outline_quick[] outLines = fishParent.GetComponentsInChildren<Outline_quick>();
        foreach (Outline_quick o in outLines)
        {
            o.enabled = false;
        }
    }

    private void ShowAllOutline()
    {
        Outline_quick[] outLines = fishParent.GetComponentsInChildren<Outline_quick>();
        foreach (Outline_quick o in outLines)
        {
            o.enabled = true;
        }
    }

    private void InitAttackDistanceDic()
    {
          attackDistanceDic = new Dictionary<string, float>()
        {
            { "步兵",2.5f },
            {"弓兵",19f },
            {"盾兵",2.5f },
            {"炸弹兵",25f },
            {"法师",20f },
            {"刺客",2.5f },
            {"巨型鱼",3f },
            {"投石鱼",23f },
            {"自爆鱼",2.5f },
            {"死灵法师",22f },
            {"鱼骑士",3f },
            {"鱼奶妈",23f },
            {"寒冰鱼",25f },
            {"剑圣鱼",3f },
            {"烈焰鱼",15f }
        };
    }

    /// <summary>
    /// Spawns a bone fish at pos on the chosen side and starts it looking for enemies at once.
    /// Stats come from column 0 of row star-1, so star must be at least 1, while the model is
    /// always set up as star 1.
    /// </summary>
    public void GenerateBoneFish(int star, Vector3 pos,bool isSelf)
    {
        Transform boneTrans;
        if (isSelf)
        {
            boneTrans = Instantiate(boneFish, fishParent).transform;
        }
        else
        {
            boneTrans = Instantiate(boneFish, enemyFishParent).transform;
        }

        boneTrans.position = pos;

        int fishHealth = FishBookManager.Instance.fishHealth[star - 1][0];
        int fishAttack = FishBookManager.Instance.fishAttack[star - 1][0];
        float fishSpeed = FishBookManager.Instance.fishAttackSpeed[star - 1][0];
        float fishMoveSpeed = FishBookManager.Instance.fishMoveSpeed[star - 1][0];
        boneTrans.GetComponent<FormatFish>().Init(fishHealth, fishAttack, fishSpeed, fishMoveSpeed, isSelf, 1);

        boneTrans.GetComponent<FormatFish>().CheckEnemy();

        //颜色
        Color blue = new Color(0 * 1f / 255, 220 * 1f / 255, 1f, 1);
        Color red = new Color(248 * 1f / 255, 69 * 1f / 255, 65 * 1f / 255, 1);

        if (isSelf)
        {

            boneTrans.Find("fish_red").gameObject.SetActive(false);
            boneTrans.Find("fish_blue").gameObject.SetActive(true);
            // Renamed so the following Find("fish") reaches the active side's model.
            boneTrans.Find("fish_blue").name = "fish";
            Outline_quick[] outLines = boneTrans.Find("fish").GetComponentsInChildren<Outline_quick>();
            foreach (Outline_quick o in outLines)
            {
                o.OutlineColor = blue;
                o.OutlineWidth = 0.75f;
            }
        }
        else
        {
            boneTrans.Find("fish_red").gameObject.SetActive(true);
            boneTrans.Find("fish_blue").gameObject.SetActive(false);
            boneTrans.Find("fish_red").name = "fish";
            Outline_quick[] outLines = boneTrans.Find("fish").GetComponentsInChildren<Outline_quick>();
            foreach (Outline_quick o in outLines)
            {
                o.OutlineColor = red;
                o.OutlineWidth = 0.75f;
            }
        }

        
    }
}
