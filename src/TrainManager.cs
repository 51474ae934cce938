/*
 * Runs the training mode. It shows a list of rows for unlocked units, a two-level chooser for each
 * unit, and a staged battle in which the player drags units from a grid onto formation slots and
 * then fights a preset enemy lineup. Init reads the shared names, sprites and training tables from
 * FishBookManager and TrainData, builds the rows and wires the top button. OpenTrainPop and
 * OpenLevelPop lead to EnterTrain, which swaps the scene and UI during a wipe, spawns the lineup
 * through InitFish and starts the CheckMergeMouse drag coroutine in place of FormatManager's.
 * StartBattle and UpdatePkInfo detect the end of the fight, and Settle records progress in
 * PlayerPrefs under name + "_train" + level, pays rewards and leaves through the back button,
 * whose backAction restores the scene that was showing before.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TrainManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so Instance stays null until this component has woken. If more than one
    /// instance wakes, the last one is kept.
    /// </summary>
    private static TrainManager instance;
    public static TrainManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Prefab instantiated once per name in fishName to make a list row, while trainBarrackCell is
    /// instantiated for each draggable unit cell in the battle grid.
    /// </summary>
    public GameObject trainCell;
    public GameObject trainBarrackCell;
    private Transform trainPop;
    private Transform trainContent;
    private Transform levelPop;
    private Button trainUiBtn;
    private Transform trainCanvas;
    /// <summary>
    /// Read from FishBookManager in Init. The order of fishName fixes the order of the rows in
    /// trainContent.
    /// </summary>
    private string[] fishName;
    private Dictionary<string, string> fishContent;
    private Dictionary<string, Sprite> fishSpriteDic;

    /// <summary>
    /// Each table is keyed by unit name plus level number, e.g. name + 2. The format lists hold
    /// 1-based slot numbers, the fish lists hold "name_star" entries, and the enemy lists hold
    /// "name_star_pos" entries with a 1-based position.
    /// </summary>
    private Dictionary<string, List<int>> trainFormatDic;
    private Dictionary<string, List<string>> trainFishDic;
    private Dictionary<string, List<string>> trainEnemyDic;

    /// <summary>
    /// Unit prefabs by name, instantiated both for enemies in InitFish and for units the player
    /// drags out of the grid.
    /// </summary>
    public Dictionary<string, Transform> fishDic;

    /// <summary>
    /// Holds one entry per child of the TrainFormat slot parent: the unit placed on that slot, or
    /// null. InitFish resets it and CheckMergeMouse fills it as units are dropped, moved or
    /// swapped.
    /// </summary>
    [HideInInspector]
    public Transform[] tempFormatFishInfo;

    /// <summary>
    /// True from StartBattle until the exit wipe after a battle has finished running.
    /// </summary>
    [HideInInspector]
    public bool inTrain;
    /// <summary>
    /// Makes Settle run once per battle; only the claim handler clears it.
    /// </summary>
    private bool inSettle;

    /// <summary>
    /// Diamonds shown and paid for a win. EnterTrain sets it to 5 for level 1 and 10 for level 2.
    /// </summary>
    private int settleDiamondCount;
    /// <summary>
    /// The unit and level chosen in EnterTrain, kept for Settle's PlayerPrefs key and for the
    /// finish-tag refresh on exit.
    /// </summary>
    private string settleFishName;
    private int settleFishIndex;

    /// <summary>
    /// Set by ShowTrainGuide. Each guided step hides its own pointer, and the flag clears when the
    /// first unit is picked up in CheckMergeMouse.
    /// </summary>
    private bool inGuide;
    /// <summary>
    /// Chosen in EnterTrain to match the canvas that was showing on entry, and run first in the
    /// exit wipe.
    /// </summary>
    private Action backAction;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// FishBookManager and TrainData must be ready before Init is called, since their tables are
    /// read here and InitTrainPop uses them right away.
    /// </summary>
    public void Init()
    {
        Transform canvas = GameObject.Find("Canvas").transform;

        trainPop = canvas.Find("Pop").Find("trainPop");
        trainContent = trainPop.Find("content").Find("scroll").Find("view").Find("content");
        trainUiBtn = canvas.Find("Top").Find("train").GetComponent<Button>();
        levelPop = trainPop.Find("content").Find("levelPop");

        fishName = FishBookManager.Instance.fishName;
        fishContent = FishBookManager.Instance.fishContent;
        fishSpriteDic = FishBookManager.Instance.fishSpriteDic;

        trainFormatDic = TrainData.Instance.trainFormatDic;
        trainFishDic = TrainData.Instance.trainFishDic;
        trainEnemyDic = TrainData.Instance.trainEnemyDic;

        fishDic = FishBookManager.Instance.fishTransDic;

        InitTrainPop();

        #region UI_Button

        // Clearing before adding keeps one handler on the button even if Init runs again.
        trainUiBtn.onClick.RemoveAllListeners();
        trainUiBtn.onClick.AddListener(delegate
        {
            HapticManager.Instance.ButtonHaptic();
            OpenTrainPop();
        });

        #endregion

        InitTrainEnter();

        inTrain = false;
        inSettle = false;
        inGuide = false;
        // Only a default; EnterTrain overwrites it for each level.
        settleDiamondCount = 5;
    }

    private void InitTrainEnter()
    {
        // The entrance shows only when this particular unlock flag in PlayerPrefs is 1; the
        // default of 0 hides it.
        trainUiBtn.gameObject.SetActive(PlayerPrefs.GetInt("咸鱼弓兵_unlock", 0) == 1);
    }

    /// <summary>
    /// Turns on the pointers for each guide step: the top button, the second row (child index 1)
    /// and the level 1 start button. The matching handlers hide each pointer as its step is used.
    /// </summary>
    public void ShowTrainGuide()
    {
        inGuide = true;
        trainUiBtn.gameObject.SetActive(true);
        trainUiBtn.transform.Find("finger").gameObject.SetActive(true);
        trainContent.GetChild(1).Find("finger").gameObject.SetActive(true);
        levelPop.Find("content").Find("bg1").Find("finger").gameObject.SetActive(true);
    }

    private void InitTrainPop()
    {
        // Rows are created in fishName order. UpdateTrainPop relies on child index i matching
        // fishName[i].
        for (int i = 0; i < fishName.Length; i++)
        {
            Transform cell = Instantiate(trainCell, trainContent).transform;

            // Declared inside the loop, so each row's click handler captures its own name and
            // opens that unit's level pop.
            string name = fishName[i];

            // fishSpriteDic and fishContent need an entry for every name in fishName, or the
            // dictionary lookup throws KeyNotFoundException.
            cell.Find("barrackCell").Find("mask").Find("target").GetComponent<Image>().sprite = fishSpriteDic[name];
            FishBookManager.Instance.SetCellColor(cell.Find("barrackCell"), name);
            cell.Find("name").GetComponent<Text>().text = name;
            cell.Find("content").GetComponent<Text>().text = fishContent[name];

            Button enterBtn = cell.Find("enterBtn").GetComponent<Button>();

            enterBtn.onClick.RemoveAllListeners();
            enterBtn.onClick.AddListener(delegate
            {
                HapticManager.Instance.ButtonHaptic();
                OpenLevelPop(name);
            });
        }
        UpdateTrainPop();
    }

    /// <summary>
    /// Rows of locked units are hidden. An unlocked row shows its tip while either level is
    /// unfinished, and the top button's tip shows if any unlocked row does. For example, an
    /// unlocked unit with only _train1 set to 1 lights both its own tip and the top tip.
    /// </summary>
    public void UpdateTrainPop()
    {
        bool hasNotFinish = false;
        for (int i = 0; i < fishName.Length; i++)
        {
            bool unlock = PlayerPrefs.GetInt(fishName[i] + "_unlock",0) == 1;
            if (unlock)
            {
                bool finish1 = PlayerPrefs.GetInt(fishName[i] + "_train1", 0) == 1;
                bool finish2 = PlayerPrefs.GetInt(fishName[i] + "_train2", 0) == 1;

                if (!finish1 || !finish2)
                {
                    trainContent.GetChild(i).Find("tip").gameObject.SetActive(true);
                    hasNotFinish = true;
                }
                else
                {
                    trainContent.GetChild(i).Find("tip").gameObject.SetActive(false);
                }
            }
            trainContent.GetChild(i).gameObject.SetActive(unlock);
        }
        trainUiBtn.transform.Find("tip").gameObject.SetActive(hasNotFinish);
    }

    /// <summary>
    /// Raises MainManager.popCount while the pop is open. The close handler hides the pop at once
    /// and lowers the count 0.1 s later through Delay.
    /// </summary>
    private void OpenTrainPop()
    {
        if (inGuide)
        {
            trainUiBtn.transform.Find("finger").gameObject.SetActive(false);
        }

        MainManager.Instance.popCount += 1;
        trainPop.gameObject.SetActive(true);
        Transform content = trainPop.Find("content");

        // With From(), DOScale tweens from scale 0 back to the current scale, with an OutBack
        // overshoot.
        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);

        Button backBtn = content.Find("backBtn").GetComponent<Button>();
        backBtn.onClick.RemoveAllListeners();

        backBtn.onClick.AddListener(delegate
        {
            HapticManager.Instance.ButtonHaptic();

            trainPop.gameObject.SetActive(false);
            StartCoroutine(Delay(0.1f, () =>
            {
                MainManager.Instance.popCount -= 1;
            }));
        });
    }

    /// <summary>
    /// levelPop is one object shared by all units, so each open rewrites the title and reward
    /// sprite and rebinds all three buttons to this name. The guide pointer at child index 1 is the
    /// same one ShowTrainGuide turned on.
    /// </summary>
    private void OpenLevelPop(string name)
    {
        if (inGuide)
        {
            trainContent.GetChild(1).Find("finger").gameObject.SetActive(false);
        }

        levelPop.gameObject.SetActive(true);
        Transform content = levelPop.Find("content");

        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);

        Text title = content.Find("title").Find("Text").GetComponent<Text>();
        Button backBtn = content.Find("backBtn").GetComponent<Button>();

        Image image2 = content.Find("bg2").Find("reward").Find("image").GetComponent<Image>();

        Button startBtn1 = content.Find("bg1").Find("btn").GetComponent<Button>();
        Button startBtn2 = content.Find("bg2").Find("btn").GetComponent<Button>();


        title.text = name;
        image2.sprite = fishSpriteDic[name];

        UpdateFinishTag(name);

        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(delegate
        {
            HapticManager.Instance.ButtonHaptic();
            levelPop.gameObject.SetActive(false);
        });

        // Without RemoveAllListeners, one click would enter training once for every unit whose
        // level pop had been opened before.
        startBtn1.onClick.RemoveAllListeners();
        startBtn1.onClick.AddListener(delegate
        {
            HapticManager.Instance.ButtonHaptic();

            EnterTrain(name, 1);

            if (inGuide)
            {
                levelPop.Find("content").Find("bg1").Find("finger").gameObject.SetActive(false);
            }
        });
        startBtn2.onClick.RemoveAllListeners();
        startBtn2.onClick.AddListener(delegate
        {
            HapticManager.Instance.ButtonHaptic();
            EnterTrain(name, 2);
        });
    }

    /// <summary>
    /// Shows the finish badge for each level whose PlayerPrefs flag is 1, and pops it in from zero
    /// scale every time the tag is refreshed.
    /// </summary>
    private void UpdateFinishTag(string name)
    {
        Transform content = levelPop.Find("content");
        GameObject finish1 = content.Find("bg1").Find("finish").gameObject;
        GameObject finish2 = content.Find("bg2").Find("finish").gameObject;


        bool train1Finish = PlayerPrefs.GetInt(name + "_train1",0) == 1;
        bool train2Finish = PlayerPrefs.GetInt(name + "_train2",0) == 1;
        finish1.SetActive(train1Finish);
        finish2.SetActive(train2Finish);
        if (train1Finish)
        {
            finish1.transform.localScale = Vector3.zero;
            finish1.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack);
        }

        if (train2Finish)
        {
            finish2.transform.localScale = Vector3.zero;
            finish2.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack);
        }

    }

    /// <summary>
    /// Waits in scaled game time, then runs the action. The coroutine belongs to this object, so it
    /// stops if the object is deactivated or destroyed.
    /// </summary>
    private IEnumerator Delay(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action.Invoke();
    }

    /// <summary>
    /// Everything that changes the scene runs inside the wipe callback. The camera pose is captured
    /// beforehand, so the exit wipe can put it back exactly.
    /// </summary>
    private void EnterTrain(string name,int index)
    {
        Transform mainCamera = RuqinManager.Instance.mainCamera.transform;
        Transform ruqinCamera1Pos = RuqinManager.Instance.ruqinCamera1Pos;
        Transform canvas = GameObject.Find("Canvas").transform;
        trainCanvas = canvas.Find("TrainCanvas");
        Button backBtn = trainCanvas.Find("backBtn").GetComponent<Button>();
        Button battleBtn = trainCanvas.Find("开战").GetComponent<Button>();
        Text battleText = battleBtn.transform.Find("level").GetComponent<Text>();

        Vector3 cameraTempPos = mainCamera.position;
        Vector3 cameraTempRot = mainCamera.eulerAngles;
        GameObject formatGo = GameObject.Find("Ruqin").transform.Find("Scene").Find("Format").gameObject;
        GameObject formatUnlockGo = GameObject.Find("Ruqin").transform.Find("Scene").Find("FormatUnlock").gameObject;
        GameObject trainFormatGo = GameObject.Find("Ruqin").transform.Find("Scene").Find("TrainFormat").gameObject;

        WipeEffect.Instance.StartWipe(delegate
        {
            AudioManager.Instance.ChangeBgm("准备战斗");
            // Starts this class's drag handler by name and stops FormatManager's coroutine of the
            // same name, so only the training handler reads input. The exit wipe reverses this
            // pair.
            StartCoroutine("CheckMergeMouse");
            FormatManager.Instance.StopCoroutine("CheckMergeMouse");
            formatGo.SetActive(false);
            formatUnlockGo.SetActive(false);
            trainFormatGo.SetActive(true);
            mainCamera.GetComponent<CameraFollower>().enabled = false;
            mainCamera.position = ruqinCamera1Pos.position;
            mainCamera.eulerAngles = ruqinCamera1Pos.eulerAngles;
            mainCamera.GetComponent<Camera>().fieldOfView = 60;

            // There are two entry contexts. If RuqinCanvas was showing, only that canvas is
            // restored on exit. Otherwise the exit also restores Down, moveBg, the camera
            // follower, a field of view of 40 and the other background music. Top and Pop are
            // restored in both cases by the exit wipe itself.
            if (canvas.Find("RuqinCanvas").gameObject.activeSelf)
            {
                canvas.Find("Top").gameObject.SetActive(false);
                canvas.Find("Pop").gameObject.SetActive(false);
                canvas.Find("RuqinCanvas").gameObject.SetActive(false);
                trainCanvas.gameObject.SetActive(true);
                backAction = delegate
                {

                    canvas.Find("RuqinCanvas").gameObject.SetActive(true);
                };
            }
            else
            {
                canvas.Find("Top").gameObject.SetActive(false);
                canvas.Find("Down").gameObject.SetActive(false);
                canvas.Find("Pop").gameObject.SetActive(false);
                trainCanvas.gameObject.SetActive(true);
                canvas.Find("moveBg").gameObject.SetActive(false);

                backAction = delegate
                {
                    mainCamera.GetComponent<CameraFollower>().enabled = true;
                    mainCamera.GetComponent<Camera>().fieldOfView = 40;
                    canvas.Find("Down").gameObject.SetActive(true);
                    canvas.Find("moveBg").gameObject.SetActive(true);
                    AudioManager.Instance.ChangeBgm("鱼塘");
                };
            }

            // The scene is emptied before InitFish spawns the training enemies and fills the grid.
            FormatManager.Instance.ClearAllFish();
            InitFish(name, index);

            backBtn.onClick.RemoveAllListeners();
            backBtn.onClick.AddListener(delegate
            {
                HapticManager.Instance.ButtonHaptic();
                // The exit runs backAction, then clears the training units and grid cells, and
                // then rebuilds the normal formation through FormatManager.InitFish. Finish tags
                // are refreshed from settleFishName, so a win just recorded shows at once in the
                // level pop.
                WipeEffect.Instance.StartWipe(delegate
                {
                    backAction();

                    FormatManager.Instance.ClearAllFish();
                    ClearGrid();
                    FormatManager.Instance.InitFish();

                    formatGo.SetActive(true);
                    formatUnlockGo.SetActive(true);
                    trainFormatGo.SetActive(false);
                    canvas.Find("Top").gameObject.SetActive(true);
                    canvas.Find("Pop").gameObject.SetActive(true);
                    trainCanvas.gameObject.SetActive(false);
                    mainCamera.position = cameraTempPos;
                    mainCamera.eulerAngles = cameraTempRot;

                    StopCoroutine("CheckMergeMouse");
                    FormatManager.Instance.StartCoroutine("CheckMergeMouse");

                    UpdateFinishTag(settleFishName);

                    inTrain = false;
                });
            });

            // Any other index leaves battleText and settleDiamondCount as they were before.
            if (index == 1)
            {
                battleText.text = name + "——基础训练";
                settleDiamondCount = 5;

            }
            else if(index == 2)
            {
                battleText.text = name + "——进阶训练";
                settleDiamondCount = 10;
            }
            // The PK header copies the battle button's label.
            trainCanvas.Find("PK").Find("Text").GetComponent<Text>().text = battleText.text;

            settleFishName = name;
            settleFishIndex = index;


            // The TrainFormat slots are hidden once the battle starts, so they no longer show
            // during the fight.
            battleBtn.onClick.RemoveAllListeners();
            battleBtn.onClick.AddListener(delegate
            {
                HapticManager.Instance.ButtonHaptic();
                StartBattle();
                trainFormatGo.SetActive(false);
            });

            // The pointer loops a 1.5 s move toward its local origin with no end (-1 loops) until
            // CheckMergeMouse kills the tween on the first pick-up.
            if (inGuide)
            {
                Transform finger = trainCanvas.Find("finger");
                finger.gameObject.SetActive(true);
                finger.DOLocalMove(Vector3.zero, 1.5f).SetLoops(-1);
                trainCanvas.Find("guide").gameObject.SetActive(true);
            }
        });
    }

    /// <summary>
    /// Destroy is deferred until the end of the frame, so childCount stays fixed during the loop
    /// and every cell is reached.
    /// </summary>
    private void ClearGrid()
    {
        Transform grid = trainCanvas.Find("fishGrid");
        for (int i = 0; i < grid.childCount; i++)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// The key joins name and level, e.g. name + 1, and it must exist in all three training tables.
    /// A slot child i is active only when i + 1 is in the format list. For example, {1,3} shows
    /// children 0 and 2 and hides child 1.
    /// </summary>
    private void InitFish(string name, int index)
    {
        string key = name + index;
        List<int> formatList = trainFormatDic[key];
        List<string> fishList = trainFishDic[key];
        List<string> enemyList = trainEnemyDic[key];

        Transform fishPosParent = GameObject.Find("Ruqin").transform.Find("Scene").Find("TrainFormat");
        Transform enemyPosParent = GameObject.Find("Ruqin").transform.Find("Scene").Find("EnemyFormat");

        Transform enemyFishParent = FormatManager.Instance.enemyFishParent;

        tempFormatFishInfo = new Transform[fishPosParent.childCount];

        for (int i = 0; i < fishPosParent.childCount; i++)
        {
            fishPosParent.GetChild(i).gameObject.SetActive(formatList.Contains(i + 1));
            tempFormatFishInfo[i] = null;
        }


        for (int i = 0; i < enemyList.Count; i++)
        {
            // An entry such as "A_2_3" spawns unit A at star 2 on EnemyFormat child 2, since the
            // position is 1-based. Missing fields make the parse or index throw.
            string[] info = enemyList[i].Split(new char[] { '_' });
            string fishName = info[0];
            int star = int.Parse(info[1]);
            int posIndex = int.Parse(info[2]);
            Transform fish = Instantiate(fishDic[fishName], enemyFishParent);
            fish.position = enemyPosParent.GetChild(posIndex - 1).position;
            // Turned half a turn about Y so the enemies face the player's side.
            fish.eulerAngles += new Vector3(0, 180, 0);

            FormatManager.Instance.SetFishStar(fish, star, false, fishName);
        }


        // Each "name_star" entry becomes one draggable cell in the grid.
        for (int i = 0; i < fishList.Count; i++)
        {
            AddUiCell(fishList[i]);
        } 
    }

    /// <summary>
    /// Parses "name_star", builds a cell in fishGrid and sets its sprite, star text, color and
    /// TrainCell data. It returns the cell so that drag code can lift it out of the grid right
    /// away. Only the first two '_' fields are read.
    /// </summary>
    public Transform AddUiCell(string fishInfo)
    {
        Transform grid = GameObject.Find("Canvas").transform.Find("TrainCanvas").Find("fishGrid");
        Transform cell = Instantiate(trainBarrackCell, grid).transform;

        string[] info = fishInfo.Split(new char[] { '_' });
        string fishName = info[0];
        int star = int.Parse(info[1]);

        Image image = cell.Find("mask").Find("target").GetComponent<Image>();
        Text starText = cell.Find("star").Find("count").GetComponent<Text>();

        image.sprite = fishSpriteDic[fishName];
        starText.text = star.ToString();
        FishBookManager.Instance.SetCellColor(cell, fishName);

        cell.GetComponent<TrainCell>().Init(fishName, star,true);

        return cell;
    }

    /// <summary>
    /// inTrain is set before the counts are refreshed. Every FormatFish under both parents gets
    /// CheckEnemy. The camera then moves to the third pose and starts RuqinManager's
    /// BattleCameraMove, which the claim handler stops.
    /// </summary>
    private void StartBattle()
    {
        inTrain = true;
        UpdatePkInfo();

        Transform myParent = FormatManager.Instance.fishParent;
        Transform enemyParent = FormatManager.Instance.enemyFishParent;

        FormatFish[] myFishes = myParent.GetComponentsInChildren<FormatFish>();
        foreach (FormatFish myFish in myFishes)
        {
            myFish.CheckEnemy();
        }
        FormatFish[] enemyFishes = enemyParent.GetComponentsInChildren<FormatFish>();
        foreach (FormatFish enemyFish in enemyFishes)
        {
            enemyFish.CheckEnemy();
        }

        trainCanvas.Find("PK").gameObject.SetActive(true);
        trainCanvas.Find("backBtn").gameObject.SetActive(false);
        trainCanvas.Find("开战").gameObject.SetActive(false);
        trainCanvas.Find("fishGrid").gameObject.SetActive(false);

        RuqinManager.Instance.mainCamera.transform.DOMove(RuqinManager.Instance.ruqinCamera3Pos.position, 0.5f);
        RuqinManager.Instance.mainCamera.transform.DORotate(RuqinManager.Instance.ruqinCamera3Pos.eulerAngles, 0.5f).OnComplete(delegate 
        {
            RuqinManager.Instance.StartCoroutine("BattleCameraMove");

        });
        AudioManager.Instance.ChangeBgm("战斗");
        AudioManager.Instance.PlayAudio("开战");
    }

    /// <summary>
    /// Reads the counts 0.1 s later. By then, objects destroyed in the current frame no longer
    /// appear in GetComponentsInChildren.
    /// </summary>
    public void UpdatePkInfo()
    {
        StartCoroutine(Delay(0.1f, () =>
        {
            Transform pk = trainCanvas.Find("PK");

            Text selfCount = pk.Find("self").Find("count").GetComponent<Text>();
            Text enemyCount = pk.Find("enemy").Find("count").GetComponent<Text>();

            Image fill = pk.Find("fillBg").Find("fill").GetComponent<Image>();

            Transform pkLeft = pk.Find("pkLeft");
            Transform pkRight = pk.Find("pkRight");
            Transform pkPos = pk.Find("pk");

            int selfCountNum = FormatManager.Instance.fishParent.GetComponentsInChildren<FormatFish>().Length;
            int enemyCountNum = FormatManager.Instance.enemyFishParent.GetComponentsInChildren<FormatFish>().Length;
            selfCount.text = selfCountNum.ToString();
            enemyCount.text = enemyCountNum.ToString();

            // This is the player's share of living units. For example, 3 own and 1 enemy gives a
            // fill of 0.75, and the PK marker sits 75% of the way from pkLeft to pkRight. With no
            // units on either side it is 0.5, as for any equal counts.
            float targetFillAmount = selfCountNum + enemyCountNum == 0 ? 0.5f : (selfCountNum * 1.0f) / (selfCountNum + enemyCountNum);
            fill.DOFillAmount(targetFillAmount, 0.2f).SetEase(Ease.Linear);

            // The marker is interpolated between the two end points by the same fraction as the
            // fill.
            Vector3 targetPos = pkLeft.localPosition + (pkRight.localPosition - pkLeft.localPosition) * targetFillAmount;
            pkPos.DOLocalMove(targetPos, 0.2f).SetEase(Ease.Linear);

            // If both sides are at zero, Settle(false) runs first and inSettle makes the later
            // Settle(true) do nothing, so that case counts as a loss.
            if (selfCountNum == 0)
            {
                Settle(false);
            }
            if (enemyCountNum == 0)
            {
                Settle(true);
            }
        }));
    }

    /// <summary>
    /// Plays the result sound and win animation, then builds the result pop after 1 s. All button
    /// handlers close over the locals below, so they act on this result only.
    /// </summary>
    public void Settle(bool isWin)
    {
        if (!inSettle)
        {
            if (isWin)
            {
                AudioManager.Instance.PlayAudio("战斗胜利");
            }
            else
            {
                AudioManager.Instance.PlayAudio("战斗失败");
            }

            inSettle = true;
            RuqinManager.Instance.FishShowWinAnima(isWin);
            StartCoroutine(Delay(1.0f, () =>
            {
                Transform settlePop = trainCanvas.Find("settlePop");
                settlePop.gameObject.SetActive(true);
                Transform content = settlePop.Find("content");
                content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);

                GameObject winTitle = content.Find("winTitle").gameObject;
                GameObject failTitle = content.Find("failTitle").gameObject;
                GameObject winText = content.Find("winText").gameObject;
                GameObject failText = content.Find("failText").gameObject;
                Transform rewardWin = content.Find("reward").Find("win");
                Transform rewardNew = content.Find("reward").Find("new");
                Transform rewardFail = content.Find("reward").Find("fail");

                Button adBtn = content.Find("btn").Find("adBtn").GetComponent<Button>();
                Button claimBtn = content.Find("btn").Find("claimBtn").GetComponent<Button>();
                Button failBtn = content.Find("failBtn").GetComponent<Button>();

                // A level 1 win shows the diamond row, a level 2 win shows the unit reward, and a
                // loss shows the fail row.
                rewardWin.gameObject.SetActive(isWin && settleFishIndex == 1);
                rewardNew.gameObject.SetActive(isWin && settleFishIndex == 2);
                rewardFail.gameObject.SetActive(!isWin);
                adBtn.transform.Find("price").GetComponent<Text>().text = "奖励x2";
                adBtn.transform.Find("ps").gameObject.SetActive(false);

                int diamondCount = 5;
                // Read before the flag is written, so this says whether the level had already been
                // won. A first win gets the plain labels and a payout; later wins get the suffixed
                // labels and no payout.
                bool trainFinish = PlayerPrefs.GetInt(settleFishName + "_train" + settleFishIndex, 0) == 1;
                rewardNew.Find("target").GetComponent<Image>().sprite = FishBookManager.Instance.fishSpriteDic[settleFishName];
                if (isWin)
                {
                    // diamondCount is captured by the handlers. The ad path doubles it before
                    // invoking claim, so a first level 1 win pays 5, or 10 after the ad.
                    diamondCount = settleDiamondCount;
                    PlayerPrefs.SetInt(settleFishName + "_train" + settleFishIndex, 1);
                }
                else
                {
                    diamondCount = 0;
                }
                if (trainFinish)
                {
                    rewardWin.Find("count").GetComponent<Text>().text = "钻石x" + diamondCount + "（已领取）";
                    rewardNew.Find("name").GetComponent<Text>().text = settleFishName + "x1（已领取）";
                }
                else
                {
                    rewardWin.Find("count").GetComponent<Text>().text = "钻石x" + diamondCount;
                    rewardNew.Find("name").GetComponent<Text>().text = settleFishName + "x1";
                }
                winTitle.SetActive(isWin);
                failTitle.SetActive(!isWin);
                winText.SetActive(isWin);
                failText.SetActive(!isWin);
                claimBtn.gameObject.SetActive(isWin);
                failBtn.gameObject.SetActive(!isWin);
                adBtn.gameObject.SetActive(isWin);


                adBtn.onClick.RemoveAllListeners();
                adBtn.onClick.AddListener(delegate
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
                            diamondCount *= 2;
                            claimBtn.onClick.Invoke();
                            if (settleFishIndex == 2 && !trainFinish)
                            {
                                FormatManager.Instance.OnGiftClaim(settleFishName + "_" + 1);
                            }
                        };
                    }
                    else
                    {
                        TipPop.GenerateTip("广告未加载好", 0.5f);
                    }
                });


                // Pays out only for a first win: diamonds for level 1, or a star-1 unit gift for
                // level 2. It then refreshes the list tips, rebuilds the normal formation, clears
                // inSettle, stops the battle camera and restores the pre-battle buttons before
                // leaving.
                claimBtn.onClick.RemoveAllListeners();
                claimBtn.onClick.AddListener(delegate
                {
                    HapticManager.Instance.ButtonHaptic();
                    trainCanvas.Find("PK").gameObject.SetActive(false);
                    settlePop.gameObject.SetActive(false);

                    if (isWin && !trainFinish)
                    {
                        if (settleFishIndex == 1)
                        {
                            MoneyManager.Instance.GetDiamond(diamondCount);
                        }
                        else if (settleFishIndex == 2)
                        {
                            // The gift string has the same "name_star" shape as the grid entries,
                            // with star 1.
                            FormatManager.Instance.OnGiftClaim(settleFishName + "_" + 1);
                        }
                        UpdateTrainPop();
                    }
                    FormatManager.Instance.ClearAllFish();
                    FormatManager.Instance.InitFish();
                    inSettle = false;
                    RuqinManager.Instance.StopCoroutine("BattleCameraMove");
                    RuqinManager.Instance.DestroyAllPs();

                    trainCanvas.Find("backBtn").gameObject.SetActive(true);
                    trainCanvas.Find("开战").gameObject.SetActive(true);
                    trainCanvas.Find("fishGrid").gameObject.SetActive(true);

                    // Invoking the back button runs the exit wipe bound in EnterTrain, which also
                    // restores the formation objects and the camera.
                    trainCanvas.Find("backBtn").GetComponent<Button>().onClick.Invoke();
                });
                failBtn.onClick.RemoveAllListeners();
                // The fail path reuses claim; with isWin false, nothing is paid.
                failBtn.onClick.AddListener(delegate
                {
                    claimBtn.onClick.Invoke();
                });

            }));
        }
    }

    /// <summary>
    /// Polls input every frame until stopped by name, in three phases: press, hold and release.
    /// Layer 18 hits carry TrainCell grid cells, layer 14 hits are formation slots whose sibling
    /// index indexes tempFormatFishInfo, and layer 15 is the surface a dragged unit follows.
    /// </summary>
    private IEnumerator CheckMergeMouse()
    {
        bool inDown = false;
        Transform downFish = null;
        Transform downCell = null;

        Transform fishParent = FormatManager.Instance.fishParent;
        Vector3 initPos = Vector3.zero;

        Transform mergeInfo = GameObject.Find("Canvas").transform.Find("TrainCanvas").Find("mergeInfo");

        GameObject tempOutline = null;

        Camera mainCamera = RuqinManager.Instance.mainCamera.GetComponent<Camera>();
        // Its local y is the line below which the pointer counts as back over the grid.
        Transform barrackChangePos = RuqinManager.Instance.ruqinCanvasTrans.Find("Pop").Find("barrackPop").Find("barrackPos");

        string fishName = "";
        int fishStar = 1;

        // Records whether the current drag started from the grid (true) or from a placed slot
        // (false); the release branches depend on it.
        bool isUi = true;
        int curFormatIndex = 0;
        while (true)
        {
            //获取fish
            if (Input.GetMouseButtonDown(0))
            {
                Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // A press on a grid cell lifts the cell one level out of fishGrid and spawns a
                // hidden unit for it. The unit appears only when the pointer rises above the grid
                // line.
                if (Physics.Raycast(ray, out hit, 500, 1 << 18))
                {
                    downCell = hit.transform;
                    downCell.SetParent(downCell.parent.parent);

                    fishName = hit.transform.GetComponent<TrainCell>().fishName;
                    fishStar = hit.transform.GetComponent<TrainCell>().fishStar;
                    isUi = true;

                    downFish = Instantiate(fishDic[fishName], fishParent);

                    FormatManager.Instance.SetFishStar(downFish, fishStar, true, fishName);
                    downFish.gameObject.SetActive(false);

                    mergeInfo.Find("name").GetComponent<Text>().text = fishName;

                    Transform starGrid = mergeInfo.Find("star");
                    for (int i = 0; i < starGrid.childCount; i++)
                    {
                        starGrid.GetChild(i).gameObject.SetActive(i < fishStar);
                    }

                    inDown = true;

                    if (inGuide)
                    {
                        Transform finger = trainCanvas.Find("finger");
                        finger.gameObject.SetActive(false);
                        finger.DOKill();
                        inGuide = false;
                        trainCanvas.Find("guide").gameObject.SetActive(false);
                    }
                }


                // A press on an occupied slot makes a fresh cell for that unit, so it can be
                // dropped back into the grid. initPos keeps the unit's position for snap-backs and
                // swaps.
                if (Physics.Raycast(ray, out hit, 500, 1 << 14))
                {
                    int siblingIndex = hit.transform.GetSiblingIndex();
                    curFormatIndex = siblingIndex;
                    if (tempFormatFishInfo[siblingIndex] != null)
                    {
                        TrainCell cell = tempFormatFishInfo[siblingIndex].GetComponent<TrainCell>();

                        string fishInfo = cell.fishName + "_" + cell.fishStar;
                        downCell = AddUiCell(fishInfo);

                        downCell.SetParent(downCell.parent.parent);

                        fishName = cell.fishName;
                        fishStar = cell.fishStar;

                        downFish = tempFormatFishInfo[siblingIndex];

                        mergeInfo.Find("name").GetComponent<Text>().text = fishName;
                        Transform starGrid = mergeInfo.Find("star");
                        for (int i = 0; i < starGrid.childCount; i++)
                        {
                            starGrid.GetChild(i).gameObject.SetActive(i < fishStar);
                        }

                        inDown = true;
                        initPos = downFish.position;
                        isUi = false;
                    }
                }
            }

            if (Input.GetMouseButton(0) && inDown)
            {
                Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit, 500, 1 << 15))
                {
                    Vector3 targetPos = hit.point;
                    downFish.position = targetPos + Vector3.up * 4;
                }
                // Maps the screen position to canvas coordinates with a reference width of 750,
                // centered. On a 1080x1920 screen, (540,960) gives x = 375 - 375 = 0 and y =
                // 1333.3 * 0.5 - 666.7 = 0.
                Vector3 uiPos = new Vector3(750.0f / Screen.width * Input.mousePosition.x - 375.0f,
                    Screen.height * 1.0f / Screen.width * 750 * Input.mousePosition.y / Screen.height - Screen.height * 1.0f / Screen.width * 375.0f, 0);
                // The info panel floats 150 above the pointer, and the cell sits 130 below the
                // panel.
                mergeInfo.localPosition = uiPos + Vector3.up * 150;
                downCell.localPosition = mergeInfo.localPosition + Vector3.down * 130;


                // Only one slot outline is lit at a time; tempOutline remembers it so it can be
                // turned off when the pointer leaves or moves to another slot.
                if (Physics.Raycast(ray, out hit, 500, 1 << 14))
                {
                    GameObject curOutline = hit.transform.Find("outline").gameObject;
                    if (tempOutline != null)
                    {
                        if (tempOutline != curOutline)
                        {
                            tempOutline.SetActive(false);
                            curOutline.SetActive(true);
                            tempOutline = curOutline;
                        }
                    }
                    else
                    {
                        curOutline.SetActive(true);
                        tempOutline = curOutline;
                    }
                }
                else
                {
                    if (tempOutline != null)
                    {
                        tempOutline.SetActive(false);
                        tempOutline = null;
                    }
                }

                // Same y mapping as above. Below the line, the 3D unit and info panel hide and the
                // cell's contents show; above it, the reverse. The activeSelf check switches them
                // only when the pointer crosses the line.
                if (Screen.height * 1.0f / Screen.width * 750 * Input.mousePosition.y / Screen.height - Screen.height * 1.0f / Screen.width * 375.0f < barrackChangePos.localPosition.y)
                {
                    if (mergeInfo.gameObject.activeSelf)
                    {
                        mergeInfo.gameObject.SetActive(false);
                        downFish.gameObject.SetActive(false);
                        ShowChild(downCell, true);
                    }
                }
                else
                {
                    if (!mergeInfo.gameObject.activeSelf)
                    {
                        mergeInfo.gameObject.SetActive(true);
                        downFish.gameObject.SetActive(true);
                        ShowChild(downCell, false);
                    }
                }
            }

            // On a slot from the grid: an empty slot takes the unit, and an occupied one sends its
            // unit back to the grid as a cell. From a slot: an empty target moves the unit, the
            // same slot snaps it back, and another occupied slot swaps the two. Each of these
            // cases discards the dragged cell.
            if (Input.GetMouseButtonUp(0) && inDown)
            {
                inDown = false;
                Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 500, 1 << 14))
                {
                    int siblingIndex = hit.transform.GetSiblingIndex();
                    Transform curFish = Instance.tempFormatFishInfo[siblingIndex];

                    if (isUi)
                    {
                        if (curFish == null)
                        {
                            downFish.position = hit.transform.position;
                            tempFormatFishInfo[siblingIndex] = downFish;
                            // The placed unit gets its own TrainCell so a later pick-up can read
                            // its name and star.
                            downFish.gameObject.AddComponent<TrainCell>().Init(fishName, fishStar,false);
                        }
                        else
                        {
                            TrainCell curCell = tempFormatFishInfo[siblingIndex].GetComponent<TrainCell>();
                            string curFishInfo = curCell.fishName + "_" + curCell.fishStar;
                            AddUiCell(curFishInfo);
                            // The TrainCell sits on the placed unit's object, so this removes the
                            // displaced unit after its cell has been returned to the grid.
                            Destroy(curCell.gameObject);
                            downFish.position = hit.transform.position;
                            tempFormatFishInfo[siblingIndex] = downFish;
                            downFish.gameObject.AddComponent<TrainCell>().Init(fishName, fishStar, false);
                        }
                    }
                    else
                    {
                        if (curFish == null)
                        {
                            downFish.position = hit.transform.position;
                            tempFormatFishInfo[curFormatIndex] = null;
                            tempFormatFishInfo[siblingIndex] = downFish;
                        }
                        else if (curFish == downFish)
                        {
                            downFish.position = initPos;
                        }
                        else
                        {
                            Vector3 curFishPos = curFish.position;

                            curFish.position = initPos;
                            downFish.position = curFishPos;

                            tempFormatFishInfo[curFormatIndex] = curFish;
                            tempFormatFishInfo[siblingIndex] = downFish;

                        }
                    }
                    Destroy(downCell.gameObject);

                }
                else
                {
                    if (isUi)
                    {
                        ShowChild(downCell, true);
                        Destroy(downFish.gameObject);
                        // downCell's parent is now the level it was lifted to, so fishGrid is
                        // found as a sibling there.
                        downCell.SetParent(downCell.parent.Find("fishGrid"));
                    }
                    else
                    {
                        // A visible unit means it was released above the grid line, so it returns
                        // to its slot. A hidden unit means it was released over the grid, so it
                        // becomes a grid cell again.
                        if (downFish.gameObject.activeSelf)
                        {
                            Destroy(downCell.gameObject);
                            downFish.position = initPos;
                        }
                        else
                        {
                            ShowChild(downCell, true);
                            Destroy(downFish.gameObject);
                            downCell.SetParent(downCell.parent.Find("fishGrid"));
                        }
                    }
                }
                mergeInfo.gameObject.SetActive(false);
                if (tempOutline != null)
                {
                    tempOutline.SetActive(false);
                }
                tempOutline = null;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Toggles only the children, so the cell itself stays active and keeps its place while its
    /// visuals hide.
    /// </summary>
    private void ShowChild(Transform trans,bool show)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            trans.GetChild(i).gameObject.SetActive(show);
        }
    }
}
