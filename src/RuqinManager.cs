/*
 * Runs the Ruqin mode: an entry pop-up leads to a camera move onto a battle board, the board's
 * buttons open buying, the barracks, the fish book and the shop, and a fight button starts a
 * battle that ends in a settlement pop-up with rewards. Init must run first, because it finds by
 * name the canvases, camera anchors and particle parent that the other methods use, and it saves
 * the main camera pose. Progress is kept in PlayerPrefs, mainly under "ruqinLevel", which both the
 * level progress bar and the reward rules in Settle read. UpdatePkInfo recounts both sides after a
 * short wait and calls Settle once a side is empty, and inSettle keeps that to one settlement
 * until the claim handler clears it. Each button's listeners are removed before a new one is
 * added, so rebuilding a panel leaves one onClick handler per button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RuqinManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Callers, including StartBattle on this same object, reach the manager through
    /// Instance, so the most recently awoken RuqinManager is the one used.
    /// </summary>
    private static RuqinManager instance;


    public static RuqinManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Found in Init under the scene object named "Canvas" and null until Init runs.
    /// </summary>
    private Transform ruqinEnterPop;
    public Transform ruqinTrans;
    /// <summary>
    /// Found in Init. Almost every panel lookup below is a Find by a relative path under it, so
    /// renaming a child node makes the matching Find return null.
    /// </summary>
    [HideInInspector] public Transform ruqinCanvasTrans;
    public GameObject mainCamera;
    /// <summary>
    /// Found by object name in Init. Anchor 1 is the preparation view used on entering and after
    /// each battle, and anchor 3 is the battle view.
    /// </summary>
    [HideInInspector] public Transform ruqinCamera1Pos, ruqinCamera2Pos, ruqinCamera3Pos;
    [HideInInspector] public Camera ruqinCamera;
    /// <summary>
    /// Makes a second Settle call return at once while a result is pending; only the claim handler
    /// sets it back to false.
    /// </summary>
    private bool inSettle;


    public GameObject[] attackPs;
    public GameObject[] attackPs2;
    public GameObject[] attackPs3;
    public GameObject soulPs;
    public GameObject soulPsEnemy;
    public GameObject zhuoshaoPs1;
    public GameObject zhuoshaoPs2;
    public GameObject qishiPs1;
    public GameObject qishiPs2;
    public GameObject naimaPs1;
    public GameObject naimaPs2;
    public GameObject hanbingPs1;
    public GameObject hanbingPs2;
    public GameObject hanbingPs3;
    public GameObject jianshengPs1;
    public GameObject xuanyunPs;
    bool proIsShow;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Must be called before the other public methods. GameObject.Find returns null for a missing
    /// name, so reading .transform on that result throws a NullReferenceException here. ruqinTrans
    /// has to be assigned beforehand, since PsParent is looked up under it.
    /// </summary>
    public void Init()
    {
        ruqinEnterPop = GameObject.Find("Canvas").transform.Find("Pop/RuqinEnterPop");
        ruqinCanvasTrans = GameObject.Find("Canvas").transform.Find("RuqinCanvas");
        psParent = ruqinTrans.Find("PsParent");
        mainCamera = Camera.main.gameObject;
        ruqinCamera = Camera.main;
        ruqinCamera1Pos = GameObject.Find("ruqinCamera1Pos").transform;
        ruqinCamera2Pos = GameObject.Find("ruqinCamera2Pos").transform;
        ruqinCamera3Pos = GameObject.Find("ruqinCamera3Pos").transform;
        // Gives ExitRuqin a pose to return to even if EnterRuqin has not run yet.
        SetCameraTempPos();
        ResetUnlockFish();
        inSettle = false;
        proIsShow = false;
    }

    /// <summary>
    /// MainManager.popCount is raised here, and either button lowers it again 0.1 s after the
    /// click, so the count stays balanced whichever way the pop-up closes.
    /// </summary>
    public void OpenEnterPop()
    {
        MainManager.Instance.popCount++;
        ruqinEnterPop.gameObject.SetActive(true);
        Transform content = ruqinEnterPop.Find("content");
        // With From(), content grows from scale 0 to its current scale with an overshooting ease.
        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        Button backBtn = content.Find("backBtn").GetComponent<Button>();
        Button enterBtn = content.Find("enterBtn").GetComponent<Button>();
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            StartCoroutine(Delay(0.1f, () => { MainManager.Instance.popCount--; }));

            ruqinEnterPop.gameObject.SetActive(false);
        });
        enterBtn.onClick.RemoveAllListeners();
        enterBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            StartCoroutine(Delay(0.1f, () => { MainManager.Instance.popCount--; }));
            ruqinEnterPop.gameObject.SetActive(false);
            // EnterRuqin is passed to the wipe as its callback, so the board is entered only when
            // the wipe calls back.
            WipeEffect.Instance.StartWipe(() => { EnterRuqin(); });
        });
    }

    private void SetCameraTempPos()
    {
        cameraTempPos = mainCamera.transform.position;
        cameraTempRot = mainCamera.transform.eulerAngles;
    }

    /// <summary>
    /// Wires the board's top and bottom buttons, refreshes each panel, saves the current camera
    /// pose, then hands the camera from CameraFollower to tweens toward anchor 1.
    /// </summary>
    public void EnterRuqin()
    {
        Transform top = ruqinCanvasTrans.Find("Top");
        Transform down = ruqinCanvasTrans.Find("Down");

        Button backBtn = top.Find("backBtn").GetComponent<Button>();
        Button kaizhan = down.Find("开战").GetComponent<Button>();
        // The back button and the PK bar stay hidden until the camera has arrived; the back button
        // is turned on again in OnComplete below.
        backBtn.gameObject.SetActive(false);
        ruqinCanvasTrans.Find("Top/PK").gameObject.SetActive(false);

        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            PlayerControl.Instance.ExitRuqin();
        });
        kaizhan.onClick.RemoveAllListeners();
        kaizhan.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            StartBattle();
        });
        UpdateBuyInfo();
        UpdatePkInfo(false);
        UpdateBarrackInfo();
        UpdateFishBookInfo();
        UpdateShopInfo();
        // Taken after the follower has last moved the camera and before it is disabled, so
        // ExitRuqin returns to where the player was.
        SetCameraTempPos();
        mainCamera.GetComponent<CameraFollower>().enabled = false;
        // After a 0.25 s delay the move, rotation and field-of-view tweens all run 2 s linearly,
        // so they finish together. Only the move's OnComplete shows the level bar, back button and
        // canvas.
        mainCamera.transform.DOMove(ruqinCamera1Pos.position, 2).SetEase(Ease.Linear).SetDelay(0.25f).OnComplete
        (() =>
        {
            UpdateLevelProInfo();
            backBtn.gameObject.SetActive(true);
            ruqinCanvasTrans.gameObject.SetActive(true);
        });
        mainCamera.transform.DORotate(ruqinCamera1Pos.eulerAngles, 2).SetEase(Ease.Linear).SetDelay(0.25f);
        mainCamera.GetComponent<Camera>().DOFieldOfView(60, 2).SetEase(Ease.Linear).SetDelay(0.25f);
        // The main canvas's bottom bar is hidden while on the board; ExitRuqin turns it back on.
        GameObject.Find("Canvas").transform.Find("Down").gameObject.SetActive(false);
    }

    /// <summary>
    /// Recounts own and enemy fish, updates the count texts, fill bar and marker, and when inBattle
    /// is true decides the battle.
    /// </summary>
    public void UpdatePkInfo(bool inBattle)
    {
        // All the work happens 0.1 s later, on a coroutine of this object.
        StartCoroutine(Delay(0.1f, () =>
        {
            Transform pk = ruqinCanvasTrans.Find("Top/PK");
            Text selfCountText = pk.Find("self/count").GetComponent<Text>();
            Text enemyCountText = pk.Find("enemy/count").GetComponent<Text>();
            Image fillImage = pk.Find("fillBg/fill").GetComponent<Image>();
            Transform pkLeft = pk.Find("pkLeft");
            Transform pkRight = pk.Find("pkRight");
            Transform pkTrans = pk.Find("pk");
            int selfCount = FormatManager.Instance.fishParent.GetComponentsInChildren<FormatFish>().Length;
            int enemyCount = FormatManager.Instance.enemyFishParent.GetComponentsInChildren<FormatFish>().Length;
            selfCountText.text = selfCount.ToString();
            enemyCountText.text = enemyCount.ToString();
            // With 3 own fish and 1 enemy, fill is 0.75. With no fish on either side it is 0.5, as
            // for any equal counts.
            float fill = selfCount + enemyCount == 0 ? 0.5f : selfCount * 1f / (selfCount + enemyCount);
            fillImage.DOFillAmount(fill, 0.2f).SetEase(Ease.Linear);
            // The marker is placed by linear interpolation between the pkLeft and pkRight nodes; a
            // fill of 0.75 puts it three quarters of the way toward pkRight.
            Vector3 pos = pkLeft.localPosition + (pkRight.localPosition - pkLeft.localPosition) * fill;
            pkTrans.DOLocalMove(pos, 0.2f).SetEase(Ease.Linear);
            // The loss check comes first, so if both sides are empty the result is Settle(false).
            if (inBattle)
            {
                if (selfCount == 0)
                {
                    Settle(false);
                }
                else if (enemyCount == 0)
                {
                    Settle(true);
                }
            }
        }));
    }

    /// <summary>
    /// Splits the saved level into a group of ten and a place in it. Example: level 23 gives type 2
    /// and index 2, so nodes 0 and 1 show "pass", node 2 shows "cur", the rest show "next", and
    /// their labels read 21 to 30.
    /// </summary>
    public void UpdateLevelProInfo()
    {
        int level = PlayerPrefs.GetInt("ruqinLevel", 1);
        Transform levelProgress = ruqinCanvasTrans.Find("Down/LevelProgress");
        Transform levelParent = levelProgress.Find("LevelProgress");
        Text levelText = ruqinCanvasTrans.Find("Down/开战/level").GetComponent<Text>();
        Text ruqinLevelText = ruqinCanvasTrans.Find("Top/PK/Text").GetComponent<Text>();
        // The progress bar is hidden on levels 1 and 2.
        levelProgress.gameObject.SetActive(level > 2);
        int type = ((level - 1) / 10);
        int index = (level - 1) % 10;
        levelText.text = "关卡" + level;
        ruqinLevelText.text = "关卡 " + level;
        Dictionary<int, string> unlockDic = FishBookManager.Instance.fishUnlockLevelDic;
        for (int i = 0; i < levelParent.childCount; i++)
        {
            Transform levelTrans = levelParent.GetChild(i);
            levelTrans.Find("pass").gameObject.SetActive(i < index);
            levelTrans.Find("cur").gameObject.SetActive(i == index);
            levelTrans.Find("next").gameObject.SetActive(i > index);
            // Node 4 marks levels ending in 5 (gift), node 8 those ending in 9 (diamond) and node
            // 9 those ending in 0 (fulu), the same levels that Settle rewards this way.
            levelTrans.Find("tag/gift").gameObject.SetActive(i == 4);
            levelTrans.Find("tag/fulu").gameObject.SetActive(i == 9);
            levelTrans.Find("tag/diamond").gameObject.SetActive(i == 8);
            // In the first group, node 0 (level 1) also gets the fulu tag, matching the fish
            // reward that Settle gives for level 1.
            if (type < 1)
            {
                levelTrans.Find("tag/fulu").gameObject.SetActive(i == 0 || i == 9);
            }

            int curIndex = type * 10 + i + 1;
            // The new tag is shown when fishUnlockLevelDic has an entry keyed by that node's level
            // number.
            levelTrans.Find("tag/new").gameObject.SetActive(unlockDic.ContainsKey(curIndex));

            Text curLevelText;
            if (i < index)
            {
                curLevelText = levelTrans.Find("pass/Text").GetComponent<Text>();
            }
            else if (i == index)
            {
                curLevelText = levelTrans.Find("cur/Text").GetComponent<Text>();
            }
            else
            {
                curLevelText = levelTrans.Find("next/Text").GetComponent<Text>();
            }

            curLevelText.text = curIndex.ToString();
        }
    }

    /// <summary>
    /// Builds the buy panel from the saved "choukaFill" meter, from 0 to 100. The meter fills
    /// through buys and is spent on a reward once full.
    /// </summary>
    public void UpdateBuyInfo()
    {
        Transform choukaTrans = ruqinCanvasTrans.Find("Down/抽卡");
        Button btn = choukaTrans.Find("btn").GetComponent<Button>();
        Text priceText = choukaTrans.Find("price").GetComponent<Text>();
        Image fillImage = choukaTrans.Find("fillImage").GetComponent<Image>();
        Text fillText = choukaTrans.Find("fillText").GetComponent<Text>();
        GameObject ps = choukaTrans.Find("ps").gameObject;
        var tip = choukaTrans.Find("tip");
        // This local is captured by the click handler; every successful click calls UpdateBuyInfo
        // again, which reads the saved value afresh and replaces the handler.
        int choukaFill = PlayerPrefs.GetInt("choukaFill", 0);
        ps.SetActive(choukaFill >= 100);
        
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
            {
                HapticManager.Instance.ButtonHaptic();
                if (choukaFill < 100)
                {
                    if (FormatManager.Instance.OnFishBuy())
                    {
                        // The meter rises by 3 only when OnFishBuy returns true. After 33 buys it
                        // reads 99, and the 34th gives 102, which is clamped to 100.
                        choukaFill += 3;
                        tip.gameObject.SetActive(true);
                        tip.localPosition = new Vector3(0, -90f, 0f);
                        tip.DOLocalMove(tip.localPosition + Vector3.down * 30f, 1f)
                            .From().OnComplete(() => { tip.gameObject.SetActive(false); });
                        if (choukaFill >= 100)
                        {
                            choukaFill = 100;
                        }

                        PlayerPrefs.SetInt("choukaFill", choukaFill);
                        UpdateBuyInfo();
                        // Guide step 6 moves on to guide 7; otherwise the first successful buy
                        // plays the max guide once and records it in "maxGuide".
                        if (PlayerPrefs.GetInt("ruqinGuideIndex", 0) == 6)
                        {
                            RuqinGuideManager.Instance.ShowGuide7();
                        }
                        else if (PlayerPrefs.GetInt("maxGuide", 0) == 0)
                        {
                            PlayerPrefs.SetInt("maxGuide", 1);
                            GuideManager.Instance.MaxGuide();
                        }

                    }
                }
                else
                {
                    // Once full, a click grants the fish named by GetMaxFishName with the "_2"
                    // suffix and empties the meter, without calling OnFishBuy.
                    var curMaxType = FishBookManager.Instance.GetMaxFishName();
                    ShopManager.Instance.GetFish(curMaxType + "_2");
                    choukaFill = 0;
                    PlayerPrefs.SetInt("choukaFill", choukaFill);
                    UpdateBuyInfo();
                }

            }
        );
        priceText.text = "100";
        fillText.text = choukaFill + "/100";
        fillImage.fillAmount = (choukaFill * 1f) / 100;
    }

    /// <summary>
    /// Opens the bone tip pop-up with the same grow-in as the other pop-ups; its unlock button only
    /// closes it, and popCount is not touched.
    /// </summary>
    public void ShowBoneTipGuide()
    {
        Transform boneTipPop = GameObject.Find("Canvas").transform.Find("Pop/boneTipPop");
        boneTipPop.gameObject.SetActive(true);
        boneTipPop.Find("content").DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        Button unlockBtn = boneTipPop.Find("content/unlockBtn").GetComponent<Button>();
        unlockBtn.onClick.RemoveAllListeners();
        unlockBtn.onClick.AddListener(() => { boneTipPop.gameObject.SetActive(false); });
    }

    /// <summary>
    /// Counts filled barrack slots by scanning the keys "barrackInfo_0" to "barrackInfo_99". A slot
    /// counts as filled when the text before the first '_' is not "null", and a missing key reads
    /// as "null_1", which counts as empty.
    /// </summary>
    public void UpdateBarrackInfo()
    {
        Transform barrack = ruqinCanvasTrans.Find("Down/军营");
        var remain = barrack.Find("remain").GetComponent<Text>();
        var btn = barrack.Find("btn").GetComponent<Button>();
        int curCount = 0;
        for (int i = 0; i < 100; i++)
        {
            string fishInfo = PlayerPrefs.GetString("barrackInfo_" + i, "null_1");
            string fishName = fishInfo.Split('_')[0];
            if (fishName != "null")
            {
                curCount++;
            }
        }

        remain.text = "<color=#67FF70>" + curCount + "</color>/100";
        ruqinCanvasTrans.Find("Pop/barrackPop/Text").GetComponent<Text>().text = curCount + "/100";
        btn.onClick.RemoveAllListeners();
        // Opens the barracks through FormatManager, hides the guide marker on the button, and
        // turns on BarrackManager's unlock text and scrolling.
        btn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            FormatManager.Instance.EnterBarrack();
            barrack.Find("guide").gameObject.SetActive(false);
            BarrackManager.Instance.ShowUnlockText(true);
            BarrackManager.Instance.scroll.enabled = true;
        });
    }

    /// <summary>
    /// The fish book and shop buttons below only forward to their managers after the haptic pulse.
    /// </summary>
    public void UpdateFishBookInfo()
    {
        Button btn = ruqinCanvasTrans.Find("Down/图鉴/btn").GetComponent<Button>();
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            FishBookManager.Instance.OpenFishBook();
        });
    }

    public void UpdateShopInfo()
    {
        Button btn = ruqinCanvasTrans.Find("Down/商店/btn").GetComponent<Button>();
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            ShopManager.Instance.OpenShop();
        });
    }

    /// <summary>
    /// Moves guide steps, decides at once if a side is already empty, tells every fish on both
    /// sides to CheckEnemy, switches the UI to battle mode and flies the camera to anchor 3.
    /// </summary>
    private void StartBattle()
    {
        // Guide step 2 only hides the guide, which stays at step 2 until the claim handler shows
        // guide 3; step 8 hides the guide and advances it to 9.
        if (PlayerPrefs.GetInt("ruqinGuideIndex", 0) == 2)
        {
            RuqinGuideManager.Instance.HideGuide();
        }

        if (PlayerPrefs.GetInt("ruqinGuideIndex", 0) == 8)
        {
            RuqinGuideManager.Instance.HideGuide();
            PlayerPrefs.SetInt("ruqinGuideIndex", 9);
        }

        // Instance is this object. Passing true means that if either side already has no fish,
        // Settle follows after 0.1 s.
        Instance.UpdatePkInfo(true);
        Transform fishParent = FormatManager.Instance.fishParent;
        Transform enemyFishParent = FormatManager.Instance.enemyFishParent;
        foreach (var fish in fishParent.GetComponentsInChildren<FormatFish>())
        {
            fish.CheckEnemy();
        }

        foreach (var fish in enemyFishParent.GetComponentsInChildren<FormatFish>())
        {
            fish.CheckEnemy();
        }

        // Passing false hides the board's bottom bar, its back button, the main canvas's top bar
        // and the formation scene objects.
        HideBattleUi(false);
        ruqinCanvasTrans.Find("Top/PK").gameObject.SetActive(true);
        GameObject.Find("Canvas").transform.Find("Top/gift").gameObject.SetActive(false);
        Button backBtn = ruqinCanvasTrans.Find("Top/PK/backBtn").GetComponent<Button>();
        backBtn.onClick.RemoveAllListeners();
        // The PK back button leaves the battle through BackBattle with no settlement and no
        // rewards.
        backBtn.onClick.AddListener(() =>
        {
            BackBattle();
            AudioManager.Instance.ChangeBgm("准备战斗");
        });
        // The pan coroutine starts only when the 0.5 s rotation completes. It is started by name
        // so that the StopCoroutine("BattleCameraMove") calls elsewhere can stop it.
        mainCamera.transform.DOMove(ruqinCamera3Pos.position, 0.5f);
        mainCamera.transform.DORotate(ruqinCamera3Pos.eulerAngles, 0.5f)
            .OnComplete(() => { StartCoroutine("BattleCameraMove"); });
        AudioManager.Instance.ChangeBgm("战斗");
        AudioManager.Instance.PlayAudio("开战");
    }

    /// <summary>
    /// Lets the player pan the battle camera sideways by dragging, and runs until it is stopped by
    /// name. value tracks how far the camera has been panned.
    /// </summary>
    private IEnumerator BattleCameraMove()
    {
        Vector3 curPos = Input.mousePosition;
        float value = 0;
        while (true)
        {
            // A new press resets the reference point, so pointer movement between presses is not
            // treated as a drag.
            if (Input.GetMouseButtonDown(0))
            {
                curPos = Input.mousePosition;
            }

            if (Input.GetMouseButton(0))
            {
                Vector3 delta = Input.mousePosition - curPos;
                // Movement of one pixel or less per frame is ignored. Dragging left moves the
                // camera toward +x, since it subtracts Vector3.left, and dragging right moves it
                // toward -x.
                if (delta.x < -1)
                {
                    // value changes by 5 per second while the camera moves 20 units per second, so
                    // the camera offset stays four times value. The ±5 limit therefore allows
                    // about 20 units either way, plus at most one frame's step past it.
                    if (value >= -5)
                    {
                        value -= Time.deltaTime * 5f;
                        mainCamera.transform.position -= Vector3.left * Time.deltaTime * 20f;
                    }
                }
                else if (delta.x > 1)
                {
                    if (value <= 5)
                    {
                        value += Time.deltaTime * 5f;
                        mainCamera.transform.position += Vector3.left * Time.deltaTime * 20f;
                    }
                }

                curPos = Input.mousePosition;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Returns from a running battle to the preparation view: UI back on, formation rebuilt, counts
    /// refreshed, camera snapped to anchor 1, pan stopped and effects removed.
    /// </summary>
    private void BackBattle()
    {
        HideBattleUi(true);
        TreasureManager.Instance.UpdateCount();
        ruqinCanvasTrans.Find("Top/PK").gameObject.SetActive(false);
        FormatManager.Instance.ClearAllFish();
        FormatManager.Instance.InitFish();
        UpdatePkInfo(false);
        // The battle's camera move may still be running (and would start the pan at its end).
        mainCamera.transform.DOKill();
        mainCamera.transform.position = ruqinCamera1Pos.position;
        mainCamera.transform.eulerAngles = ruqinCamera1Pos.eulerAngles;
        StopCoroutine("BattleCameraMove");
        DestroyAllPs();
    }

    /// <summary>
    /// Unity's Destroy takes effect after the current update, so childCount does not change during
    /// this loop and every child under psParent is reached.
    /// </summary>
    public void DestroyAllPs()
    {
        for (int i = 0; i < psParent.childCount; i++)
        {
            Destroy(psParent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Decides the rewards for the level just played and builds the result pop-up 1 s after the
    /// winning side's fish start their animation.
    /// </summary>
    public void Settle(bool isWin)
    {
        if (inSettle)
        {
            return;
        }

        if (isWin)
        {
            AudioManager.Instance.PlayAudio("战斗胜利");
        }
        else
        {
            AudioManager.Instance.PlayAudio("战斗失败");
        }

        inSettle = true;
        FishShowWinAnima(isWin);
        StartCoroutine(Delay(1f, () =>
            {
                int boneCount;
                Transform settlePop = ruqinCanvasTrans.Find("Pop/settlePop");
                settlePop.gameObject.SetActive(true);
                Transform content = settlePop.Find("content");
                content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
                GameObject winTitle = content.Find("winTitle").gameObject;
                GameObject failTitle = content.Find("failTitle").gameObject;
                GameObject winText = content.Find("winText").gameObject;
                GameObject failText = content.Find("failText").gameObject;
                Transform reward_bone = content.Find("reward/bone");
                Transform reward_food = content.Find("reward/food");
                Transform reward_diamond = content.Find("reward/diamond");
                Transform reward_gift = content.Find("reward/gift");
                Transform reward_new = content.Find("reward/new");
                Transform reward_fish = content.Find("reward/fish");
                Button btn = content.Find("btn/adBtn").GetComponent<Button>();
                Button claimBtn = content.Find("btn/claimBtn").GetComponent<Button>();
                Button failBtn = content.Find("failBtn").GetComponent<Button>();
                reward_bone.gameObject.SetActive(false);
                reward_food.gameObject.SetActive(false);
                reward_gift.gameObject.SetActive(false);
                reward_diamond.gameObject.SetActive(isWin);
                reward_new.gameObject.SetActive(false);
                reward_fish.gameObject.SetActive(false);
                btn.gameObject.SetActive(false);
                btn.transform.Find("price").GetComponent<Text>().text = "奖励x2";
                btn.transform.Find("ps").gameObject.SetActive(false);
                bool hasFish = false;
                // This is the level just played. A win saves level + 1 at once, but the reward
                // rules below still use this older number.
                int ruqinLevel = PlayerPrefs.GetInt("ruqinLevel", 1);
                var diamondCount = 5;
                var newFishName = "";
                bool hasTenDiamond = false;
                if (isWin)
                {
                    PlayerPrefs.SetInt("ruqinLevel", ruqinLevel + 1);
                    TTADManager.Instance.PassBattle();
                    TaskManager.Instance.UpdateTask();
                    // Example: winning level 15 gives (15 - 5) % 10 = 0, so the gift shows, a
                    // treasure is granted now and the ad button appears. For level 1, C# gives (1
                    // - 5) % 10 = -4, so there is no gift.
                    if ((ruqinLevel - 5) % 10 == 0)
                    {
                        reward_gift.gameObject.SetActive(true);
                        if (PlayerPrefs.GetInt("giftGuide", 0) == 0)
                        {
                            PlayerPrefs.SetInt("giftGuide", 1);
                            reward_gift.Find("guide").gameObject.SetActive(true);
                        }
                        else
                        {
                            reward_gift.Find("guide").gameObject.SetActive(false);
                        }

                        TreasureManager.Instance.GetTreasure();
                        btn.gameObject.SetActive(true);
                    }

                    // Levels ending in 9 relabel the ad button for ten times the diamonds and turn
                    // on its particle effect.
                    if ((ruqinLevel - 9) % 10 == 0)
                    {
                        btn.transform.Find("price").GetComponent<Text>().text = "奖励x10";
                        btn.gameObject.SetActive(true);
                        btn.transform.Find("ps").gameObject.SetActive(true);
                        hasTenDiamond = true;
                    }

                    // Every level except multiples of 10 and level 1 offers the ad button. Those
                    // levels instead show the fish reward, which becomes GenerateFulu on claim.
                    if (ruqinLevel % 10 != 0 && ruqinLevel != 1)
                    {
                        btn.gameObject.SetActive(true);
                    }

                    if (ruqinLevel % 10 == 0 || ruqinLevel == 1)
                    {
                        reward_fish.gameObject.SetActive(true);
                        hasFish = true;
                    }

                    Dictionary<int, string> unlockDic = FishBookManager.Instance.fishUnlockLevelDic;
                    // Winning a level that is a key in fishUnlockLevelDic unlocks that fish now.
                    // ResetUnlockFish covers levels that were already passed before Init.
                    if (unlockDic.ContainsKey(ruqinLevel))
                    {
                        reward_new.gameObject.SetActive(true);
                        string curFishName = unlockDic[ruqinLevel];
                        reward_new.Find("target").GetComponent<Image>().sprite =
                            FishBookManager.Instance.fishSpriteDic[curFishName];
                        PlayerPrefs.SetInt(curFishName + "_unlock", 1);
                        FishBookManager.Instance.UpdateWavePs();
                        newFishName = curFishName;
                    }

                    reward_diamond.Find("count").GetComponent<Text>().text = "钻石x" + diamondCount;
                    // A win grants no bone, so the claim handler skips GetBone.
                    boneCount = 0;
                }
                else
                {
                    // A loss shows one bone and a food amount; only the bone is granted on claim.
                    TTADManager.Instance.BattleFail();
                    boneCount = 1;
                    double foodCount = 20;
                    reward_bone.Find("count").GetComponent<Text>().text = "鱼骨x" + boneCount;
                    reward_food.Find("count").GetComponent<Text>().text = "鱼肉x" + foodCount;
                }

                winTitle.SetActive(isWin);
                failTitle.SetActive(!isWin);
                winText.SetActive(isWin);
                failText.SetActive(!isWin);
                claimBtn.gameObject.SetActive(isWin);
                failBtn.gameObject.SetActive(!isWin);
                reward_bone.gameObject.SetActive(!isWin);
                btn.onClick.RemoveAllListeners();
                // If an ad is ready, the handler added to RewardFinish repeats the treasure on
                // gift levels and multiplies the diamonds (5 becomes 10, or 50 on levels ending in
                // 9), then runs the claim handler. If no ad is ready, a tip is shown and nothing
                // is granted.
                btn.onClick.AddListener(() =>
                {
                    HapticManager.Instance.ButtonHaptic();
                    TTADManager.Instance.AdButtonClick(1, "战斗二倍奖励", "获得道具");
                    if (TTADManager.Instance.couldShow)
                    {
                        TTADManager.Instance.AdShow(1, "战斗二倍奖励", "获得道具");
                        TTADManager.Instance.AutoShowReward();
                        TTADManager.Instance.CheckRewardEvent();

                        TTADManager.Instance.RewardFinish += delegate
                        {
                            TTADManager.Instance.AdShowEnd(1, "战斗二倍奖励", "获得道具", "success");
                            if ((ruqinLevel - 5) % 10 == 0)
                            {
                                TreasureManager.Instance.GetTreasure();
                            }

                            if (hasTenDiamond)
                            {
                                diamondCount *= 10;
                            }
                            else
                            {
                                diamondCount *= 2;
                            }

                            claimBtn.onClick.Invoke();
                        };
                    }
                    else
                    {
                        TipPop.GenerateTip("广告未加载好", 0.5f);
                    }
                });

                claimBtn.onClick.RemoveAllListeners();
                // Shared by the claim button, the fail button and the ad reward. It restores the
                // preparation UI, grants the rewards settled above, rebuilds both formations,
                // clears inSettle, resets the camera to anchor 1 and removes effects.
                claimBtn.onClick.AddListener(() =>
                {
                    if (PlayerPrefs.GetInt("ruqinGuideIndex", 0) == 2)
                    {
                        RuqinGuideManager.Instance.ShowGuide3();
                    }

                    HapticManager.Instance.ButtonHaptic();
                    HideBattleUi(true);
                    TreasureManager.Instance.UpdateCount();
                    ruqinCanvasTrans.Find("Top/PK").gameObject.SetActive(false);
                    settlePop.gameObject.SetActive(false);
                    if (isWin)
                    {
                        MoneyManager.Instance.GetDiamond(diamondCount);
                        BarrackManager.Instance.UpdateUnlockTextGo();
                    }

                    if (hasFish)
                    {
                        PlayerControl.Instance.GenerateFulu();
                    }

                    if (boneCount > 0)
                    {
                        MoneyManager.Instance.GetBone(boneCount);
                    }

                    UpdateLevelProInfo();
                    FormatManager.Instance.ClearAllFish();
                    FormatManager.Instance.InitFish();
                    UpdatePkInfo(false);
                    inSettle = false;
                    mainCamera.transform.position = ruqinCamera1Pos.position;
                    mainCamera.transform.eulerAngles = ruqinCamera1Pos.eulerAngles;
                    StopCoroutine("BattleCameraMove");
                    DestroyAllPs();

                    AudioManager.Instance.ChangeBgm("准备战斗");
                    // An empty newFishName means this win unlocked no fish, so the shop is not
                    // told.
                    if (newFishName != "")
                    {
                        ShopManager.Instance.UnlockFish(newFishName);
                    }

                    MoneyManager.Instance.UpdateMoney();
                });
                failBtn.onClick.RemoveAllListeners();
                // A loss reuses the claim handler; with isWin false and boneCount 1, only the bone
                // is granted.
                failBtn.onClick.AddListener(() => { claimBtn.onClick.Invoke(); });
            }
        ));
    }

    /// <summary>
    /// Key V calls GenerateFulu straight away. Key L raises the saved level by one and rebuilds the
    /// formation and the level bar, with no rewards and no fish unlocks.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.V))
        {
            PlayerControl.Instance.GenerateFulu();
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            PlayerPrefs.SetInt("ruqinLevel", PlayerPrefs.GetInt("ruqinLevel", 1) + 1);
            FormatManager.Instance.ClearAllFish();
            FormatManager.Instance.InitFish();
            UpdateLevelProInfo();
        }
    }

    /// <summary>
    /// A win animates your own fish and a loss the enemy's. Each fish swings 60 degrees around Y
    /// and back every 0.2 s, looping without end (SetLoops -1).
    /// </summary>
    public void FishShowWinAnima(bool isWin)
    {
        FormatFish[] fishs;
        if (isWin)
        {
            fishs = FormatManager.Instance.fishParent.GetComponentsInChildren<FormatFish>();
        }
        else
        {
            fishs = FormatManager.Instance.enemyFishParent.GetComponentsInChildren<FormatFish>();
        }

        for (int i = 0; i < fishs.Length; i++)
        {
            fishs[i].transform
                .DOLocalRotate(fishs[i].transform.localEulerAngles + new Vector3(0, 60, 0), 0.2f)
                .SetLoops(-1, LoopType.Yoyo);
        }
    }

    /// <summary>
    /// true shows and false hides the board's bottom bar and back button, the main canvas's top
    /// bar, and the Format and FormatUnlock scene objects.
    /// </summary>
    private void HideBattleUi(bool show)
    {
        Transform ruqinUi = ruqinCanvasTrans;
        Transform ruqinTop = ruqinUi.Find("Top");
        Transform curTop = GameObject.Find("Canvas").transform.Find("Top");
        ruqinUi.Find("Down").gameObject.SetActive(show);
        ruqinTop.Find("backBtn").gameObject.SetActive(show);
        curTop.gameObject.SetActive(show);
        ruqinTrans.Find("Scene/Format").gameObject.SetActive(show);
        ruqinTrans.Find("Scene/FormatUnlock").gameObject.SetActive(show);
    }


    /// <summary>
    /// Camera pose saved by SetCameraTempPos in Init and EnterRuqin, and flown back to by
    /// ExitRuqin.
    /// </summary>
    Vector3 cameraTempPos;
    Vector3 cameraTempRot;
    /// <summary>
    /// Found under ruqinTrans in Init; DestroyAllPs clears its children after each battle.
    /// </summary>
    [HideInInspector] public Transform psParent;

    /// <summary>
    /// Hides the board and flies the camera back to the saved pose over 4 s with field of view 40.
    /// CameraFollower and the main bottom bar come back only when the move completes.
    /// </summary>
    public void ExitRuqin()
    {
        ruqinCanvasTrans.gameObject.SetActive(false);
        mainCamera.transform.DOMove(cameraTempPos, 4).SetEase(Ease.OutCubic).OnComplete(delegate
        {
            mainCamera.GetComponent<CameraFollower>().enabled = true;
            GameObject.Find("Canvas").transform.Find("Down").gameObject.SetActive(true);
        });
        mainCamera.transform.DORotate(cameraTempRot, 4).SetEase(Ease.OutCubic);
        mainCamera.GetComponent<Camera>().DOFieldOfView(40, 4).SetEase(Ease.OutCubic);
        ruqinCanvasTrans.gameObject.SetActive(false);
    }

    /// <summary>
    /// WaitForSeconds counts scaled time. The action runs once, and not at all if the coroutine
    /// stops first, for example when this GameObject is deactivated.
    /// </summary>
    private IEnumerator Delay(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action.Invoke();
    }

    /// <summary>
    /// Marks as unlocked every fish whose unlock level lies below the saved level. Example: at
    /// level 12, a fish keyed 10 is unlocked, while one keyed 12 waits for the win in Settle.
    /// </summary>
    private void ResetUnlockFish()
    {
        Dictionary<int, string> unlockDic = FishBookManager.Instance.fishUnlockLevelDic;
        foreach (var item in unlockDic)
        {
            int level = PlayerPrefs.GetInt("ruqinLevel", 1);
            if (level > item.Key)
            {
                PlayerPrefs.SetInt(item.Value + "_unlock", 1);
            }
        }
        FishBookManager.Instance.UpdateWavePs();
    }
}
