/*
 * Runs a single chain of tasks shown on one UI panel. Init copies the task tables from GameData,
 * builds a display label for each task type, finds the panel and slides it in. The current task
 * index is kept in PlayerPrefs "taskLevel". UpdateTask reads the progress for that index through
 * GetCurValue, fills the bar, and sets the fill button to pay the diamond reward, advance the
 * index and show the panel again. Past the end of the table, tasks repeat the entry at index 28
 * with a growing target. GetCurValue also sets the public inYurouTask and inMoneyTask flags.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TaskManager : MonoBehaviour
{
    static TaskManager instance;
    public static TaskManager Instance { get { return instance; } }

    /// <summary>
    /// These arrays are indexed by task level and hold the diamond reward, the type key and the
    /// target parameter; InitContent builds taskContent with the same length as taskType.
    /// </summary>
    int[] taskDiamond;
    string[] taskType;
    double[] taskParam;
    string[] taskContent;
    Transform taskTrans;
    Vector3 taskInitPos;
    /// <summary>
    /// GetCurValue clears both flags on every call, then sets one of them only while the current
    /// task's label is the GetWool or GetCoin one.
    /// </summary>
    [HideInInspector]
    public bool inYurouTask, inMoneyTask;

    /// <summary>
    /// Makes the completion sound play once per task: it is set when progress first reaches full
    /// and cleared after a claim.
    /// </summary>
    bool audioFinish;
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Must run before ShowTask, UpdateTask or GuideFinger, because it sets the arrays and
    /// taskTrans; InitContent depends on taskType and taskParam, so they are loaded first.
    /// </summary>
    public void Init()
    {
        taskDiamond = GameData.Instance.taskDiamond;
        taskType = GameData.Instance.taskType;
        taskParam = GameData.Instance.taskParam;
        InitContent();

        taskTrans = GameObject.Find("Canvas").transform.Find("Down").Find("task");
        // The rest position is captured once, before any tween moves the panel, so every slide-in
        // ends at the same spot.
        taskInitPos = taskTrans.localPosition;
        ShowTask();
    }
    public void ShowTask()
    {
        // The panel stays hidden while chuanfuLevel is below 2; an unset value defaults to 1, so
        // it is hidden.
        if (PlayerPrefs.GetInt("chuanfuLevel", 1) < 2)
        {
            taskTrans.gameObject.SetActive(false);
            return;
        }

        // After 0.1 s the panel jumps 450 units left of its rest spot, tweens back over 0.5 s, and
        // then refreshes its content.
        StartCoroutine(Delay(0.1f, () => {
            taskTrans.gameObject.SetActive(true);
            taskTrans.localPosition = taskInitPos + Vector3.left * 450;
            taskTrans.DOLocalMove(taskInitPos, 0.5f);
            UpdateTask();
        }));
    }

    IEnumerator Delay(float time, System.Action action)
    {
        yield return new WaitForSeconds(time);

        action();
    }
    public void UpdateTask()
    {
        int taskLevel = PlayerPrefs.GetInt("taskLevel", 0);
        Image img = taskTrans.Find("fill").GetComponent<Image>();
        Button btn = img.GetComponent<Button>();

        Text contentText = taskTrans.Find("content").GetComponent<Text>();
        Text rewardText = taskTrans.Find("reward").GetComponent<Text>();
        GameObject claim = taskTrans.Find("claim").gameObject;
        float percent;
        double curValue;
        double totalValue;
        // Once taskLevel passes the last table index, the index-28 entry is reused with target
        // (taskLevel − 28) × 5 + 60, e.g. taskLevel 30 gives 70; progress is always read under the
        // PassBattle label.
        if (taskLevel > taskContent.Length - 1)
        {
            curValue = GetCurValue("抵御外敌通关");
            totalValue = (taskLevel - 28) * 5 + 60;
            contentText.text = taskContent[28] + "(" + Conversion.StringUnit(curValue) + "/" + Conversion.StringUnit(totalValue) + ")";
            rewardText.text = "x" + taskDiamond[28];
        }
        else
        {
            curValue = GetCurValue(taskContent[taskLevel]);
            totalValue = taskParam[taskLevel];
            // Unlock progress is 0 or 1, so the target is forced to 1; here taskParam only picks
            // which dish is being unlocked.
            if (taskType[taskLevel] == "UnlockGoods")
            {
                totalValue = 1;
            }
            contentText.text = taskContent[taskLevel] + "(" + Conversion.StringUnit(curValue) + "/" + Conversion.StringUnit(totalValue) + ")";
            // For fishUpgrade the target count and a suffix go between the label and the progress.
            if (taskType[taskLevel] == "fishUpgrade")
            {
                contentText.text = taskContent[taskLevel] + totalValue + "次(" + Conversion.StringUnit(curValue) + "/" + Conversion.StringUnit(totalValue) + ")";
            }
            rewardText.text = "x" + taskDiamond[taskLevel];


            // The battle arrow shows only while the current task is the UnlockBattle one and
            // unlockRuqin is still 0.
            PlayerControl.Instance.transform.Find("battleArrow").gameObject.SetActive(taskContent[taskLevel] == "解锁抵御外敌" && PlayerPrefs.GetInt("unlockRuqin", 0) == 0);
        }
        // Progress above the target gives a value over 1, e.g. 7/5 = 1.4, and that still counts as
        // complete.
        percent = (float)(curValue / totalValue);

        if (percent >= 1)
        {
            if (!audioFinish)
            {
                audioFinish = true;
                AudioManager.Instance.PlayAudio("任务完成");
            }
            claim.SetActive(true);
            // The old tween is killed and the rotation zeroed before the new punch, so repeated
            // refreshes don't stack rotations.
            claim.transform.DOKill();

            claim.transform.localEulerAngles = Vector3.zero;
            claim.transform.DOPunchRotation(new Vector3(0, 0, 20), 1f, 5, 0.4f);
        }
        else
        {
            claim.SetActive(false);
        }
        img.fillAmount = percent;
        // Listeners are replaced on every refresh so a click claims only the task shown now, using
        // the captured taskLevel and percent; a second click before the refresh finds the task
        // already claimed.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            if (percent >= 1 && PlayerPrefs.GetInt("taskLevel", 0) == taskLevel)
            {

                // A level past the table pays the index-28 reward, matching the target used for
                // the repeating tail.
                if (taskLevel <= taskContent.Length - 1)
                {
                    // The GetWool and GetCoin counters are reset to 0 on claim, so the next task
                    // of that kind counts from scratch.
                    if (taskContent[taskLevel] == "获取鱼肉")
                    {
                        ES3.Save<double>("taskYurou", 0);
                    }
                    if (taskContent[taskLevel] == "赚钱")
                    {
                        ES3.Save<double>("taskMoney", 0);
                    }
                    MoneyManager.Instance.GetDiamond(taskDiamond[taskLevel]);
                }
                else
                {
                    MoneyManager.Instance.GetDiamond(taskDiamond[28]);
                }
                taskTrans.Find("finger").gameObject.SetActive(false);
                // The index moves forward before ShowTask so the refresh shows the next task;
                // audioFinish is cleared so that task's completion can play the sound.
                PlayerPrefs.SetInt("taskLevel", taskLevel + 1);
                ShowTask();
                audioFinish = false;
            }
            
        });
        
    }

    /// <summary>
    /// Shows the hint finger only on the first task; any claim hides it again.
    /// </summary>
    public void GuideFinger()
    {
        if (PlayerPrefs.GetInt("taskLevel", 0) == 0)
        {
            taskTrans.Find("finger").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Maps a task label to its current progress number, read from PlayerPrefs, ES3 or FishManager;
    /// a label not listed here, including null, returns 0.
    /// </summary>
    double GetCurValue(string type)
    {
        inYurouTask = false;
        inMoneyTask = false;
        double count = 0;
        if (type == "获取鱼肉")
        {
            inYurouTask = true;
            return ES3.Load("taskYurou", 0d);
        }
        if (type == "鱼群数量达到")
        {
            // Progress counts entries 1 and 2 of GetFishType's result together.
            int[] countType = FishManager.Instance.GetFishType();
            return countType[1] + countType[2];
        }
        if (type == "鱼群升级")
        {
            return FishManager.Instance.GetFishUpdateCount();
        }
        if (type == "解锁大锤刺身料理")
        {
            if (PlayerPrefs.GetInt("cishenLevel", 0) > 0)
            {
                return 1;
            }
            return 0;
        }
        if (type == "解锁炭烤烧鱼料理")
        {
            if (PlayerPrefs.GetInt("kaoyuLevel", 0) > 0)
            {
                return 1;
            }
            return 0;
        }
        if (type == "解锁水壶煮鱼料理")
        {
            if (PlayerPrefs.GetInt("zhuyuLevel", 0) > 0)
            {
                return 1;
            }
            return 0;
        }
        if (type == "搬砖工人等级达到")
        {
            return PlayerPrefs.GetInt("banzhuanLevel", 1);
        }
        if (type == "船夫等级达到")
        {
            return PlayerPrefs.GetInt("chuanfuLevel", 1);
        }
        if (type == "赚钱")
        {
            inMoneyTask = true;
            return ES3.Load("taskMoney", 0d);
        }
        if (type == "大锤刺身等级达到")
        {
            return PlayerPrefs.GetInt("cishenLevel", 0);
        }
        if (type == "炭烤烧鱼等级达到")
        {
            return PlayerPrefs.GetInt("kaoyuLevel", 0);
        }
        if (type == "水壶煮鱼等级达到")
        {
            return PlayerPrefs.GetInt("zhuyuLevel", 0);
        }
        if (type == "鱼塘等级达到")
        {
            return PlayerPrefs.GetInt("yutangLevel", 1);
        }
        if (type == "解锁抵御外敌")
        {
            if (PlayerPrefs.GetInt("unlockRuqin", 0) == 0)
            {
                return 0;
            }
            return 1;
        }
        if (type == "抵御外敌通关")
        {
            // Returns one less than the stored ruqinLevel, so an unset value (default 1) reads as
            // 0.
            return PlayerPrefs.GetInt("ruqinLevel", 1) - 1;
        }
        if (type == "食草效率等级达到")
        {
            return PlayerPrefs.GetInt("shicaoLevel", 1);
        }
        if (type == "鱼肉产量等级达到")
        {
            return PlayerPrefs.GetInt("yurouLevel", 1);
        }
        if (type == "解锁兵种商店")
        {
            return PlayerPrefs.GetInt("unlockRuqinShop", 0);
        }
        if (type == "解锁兵种图鉴")
        {
            return PlayerPrefs.GetInt("unlockRuqinBook", 0);
        }
        return count;
    }
    /// <summary>
    /// Turns each type key into its label; a key not matched here, or an UnlockGoods parameter
    /// other than 1–3, leaves that entry null.
    /// </summary>
    void InitContent()
    {
        int taskCount = taskType.Length;
        taskContent = new string[taskCount];
        for (int i = 0; i < taskCount; i++)
        {
            if (taskType[i] == "GetWool")
            {
                taskContent[i] = "获取鱼肉";
            }
            else if (taskType[i] == "SheepCount")
            {
                taskContent[i] = "鱼群数量达到";
            }
            else if (taskType[i] == "UnlockGoods")
            {
                // For UnlockGoods the parameter picks which of the three dishes the task is about.
                if (taskParam[i] == 1)
                {
                    taskContent[i] = "解锁大锤刺身料理";
                }
                else if (taskParam[i] == 2)
                {
                    taskContent[i] = "解锁炭烤烧鱼料理";
                }
                else if (taskParam[i] == 3)
                {
                    taskContent[i] = "解锁水壶煮鱼料理";
                }
            }
            else if (taskType[i] == "WoolLevel")
            {
                taskContent[i] = "搬砖工人等级达到";
            }
            else if (taskType[i] == "TruckLevel")
            {
                taskContent[i] = "船夫等级达到";
            }
            else if (taskType[i] == "GetCoin")
            {
                taskContent[i] = "赚钱";
            }
            else if (taskType[i] == "Goods_1Level")
            {
                taskContent[i] = "大锤刺身等级达到";
            }
            else if (taskType[i] == "Goods_2Level")
            {
                taskContent[i] = "炭烤烧鱼等级达到";
            }
            else if (taskType[i] == "Goods_3Level")
            {
                taskContent[i] = "水壶煮鱼等级达到";
            }
            else if (taskType[i] == "LevelTask")
            {
                taskContent[i] = "鱼塘等级达到";
            }
            else if (taskType[i] == "UnlockBattle")
            {
                taskContent[i] = "解锁抵御外敌";
            }
            else if (taskType[i] == "PassBattle")
            {
                taskContent[i] = "抵御外敌通关";
            }
            else if (taskType[i] == "fishAttack")
            {
                taskContent[i] = "食草效率等级达到";
            }
            else if (taskType[i] == "fishMax")
            {
                taskContent[i] = "鱼肉产量等级达到";
            }
            else if (taskType[i] == "unlockShop")
            {
                taskContent[i] = "解锁兵种商店";
            }
            else if (taskType[i] == "unlockBook")
            {
                taskContent[i] = "解锁兵种图鉴";
            }else if (taskType[i] == "fishUpgrade")
            {
                taskContent[i] = "鱼群升级";
            }
        }
    }
}
