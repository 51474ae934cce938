/*
 * Runs timed buffs and the popups that grant them, keeping each buff's remaining seconds in
 * PlayerPrefs under "buffTime_" plus its name. Init must run first: it finds the UI under the
 * Canvas, wires the lower bar's buttons, and starts one BuffIe countdown per buff after
 * subtracting the seconds spent offline; resuming from pause repeats those two passes. Every popup
 * raises MainManager's popCount when opened and lowers it 0.1 s after closing. Buff popups pay
 * through their free button's handler, which a finished ad re-invokes, while the money and bone
 * popups pay only after an ad. BuffIe sets and clears the shared isInBuffDic flags and saves the
 * remaining time each second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BuffManager : MonoBehaviour
{
    /// <summary>
    /// Awake overwrites this each time, so Instance returns the most recently awakened BuffManager.
    /// </summary>
    private static BuffManager instance;

    public static BuffManager Instance {
        get => instance;
    }

    /// <summary>
    /// Popup roots and the two buff bars are found by hierarchy path in Init; every Open method
    /// uses them, so calling one before Init fails on null.
    /// </summary>
    private Transform uiBuffPop;
    private Transform waterBuffPop;
    private Transform moneyPop;
    private Transform bonePop;
    
    private Transform[] downBuffArr;
    private Transform downBuff;
    private Transform upBuff;
    
    /// <summary>
    /// Down names map by index to downBuffArr; up names are looked up by child name, and those with
    /// no child under the top bar get no timer.
    /// </summary>
    private string[] downNameArr;
    private string[] upNameArr;

    /// <summary>
    /// Whether each buff is running, written by BuffIe and rebuilt all false on every Init. Names
    /// missing from it read as false through GetValueOrDefault and are added the first time BuffIe
    /// writes them.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, bool> isInBuffDic;
    
    /// <summary>
    /// Guards that keep InitDownBuff and InitUpBuff from running twice within 0.5 s;
    /// EndInitDownBuff and EndInitUpBuff clear them.
    /// </summary>
    private bool inInitDownBuff;
    private bool inInitUpBuff;

    // The latest countdown of each buff; an older one (a regrant, a second Init, a resume) ends at its
    // next tick instead of counting down the same stored time beside the new one.
    private Dictionary<string, int> buffRuns = new Dictionary<string, int>();

    private void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        // Each Find walks a fixed path; a renamed or missing object gives null and the following
        // Find or GetComponent throws.
        var canvasTrans = GameObject.Find("Canvas").transform;
        uiBuffPop = canvasTrans.Find("Pop").Find("UiBuffPop");
        waterBuffPop = canvasTrans.Find("Pop").Find("WaterBuffPop");
        moneyPop = canvasTrans.Find("Pop").Find("MoneyPop");
        bonePop = canvasTrans.Find("Pop").Find("BonePop");
        downBuff = canvasTrans.Find("Down").Find("buff");
        upBuff = canvasTrans.Find("Top").Find("buff");
        
        downNameArr = new []{"magic", "cuishu", "exp", "ice", "reward"};
        upNameArr = new []{"woniu", "guoshi", "tougu", "diamond", "yurou", "gold"};
        // Entries follow downNameArr's order, so the button at index i opens downNameArr[i].
        downBuffArr = new[] { downBuff.Find(downNameArr[0]), downBuff.Find(downNameArr[1]),
            downBuff.Find(downNameArr[2]), downBuff.Find(downNameArr[3]), downBuff.Find(downNameArr[4]) };

        // Must come before the timers start: BuffIe reads and writes these flags, and a fresh
        // dictionary makes every stored 0 end at once instead of continuing into an expiry.
        InitBuffDic();
        
        // Clearing the guards lets this Init start timers even if a resume's pass ran less than
        // 0.5 s ago.
        inInitDownBuff = false;
        inInitUpBuff = false;

        // All top icons start hidden; InitUpBuff shows only those with time left.
        for (int i = 0; i < upBuff.childCount; i++)
        {
            upBuff.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < downNameArr.Length; i++)
        {
            // Removing listeners first keeps a repeated Init from stacking a second OpenDownBuff
            // call on each button.
            downBuffArr[i].GetComponentInChildren<Button>().onClick.RemoveAllListeners();
            // A per-pass copy of i: a lambda capturing i itself would see its final value 5 and
            // index past the end of downNameArr.
            int x = i;
            downBuffArr[i].GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                OpenDownBuff(downNameArr[x]);
            });
        }
        
        InitDownBuff();
        InitUpBuff();
        // Magic, ice and reward icons appear only after their guide has been shown once.
        InitDownBuffShow();
    }

    private void InitBuffDic()
    {
        isInBuffDic = new Dictionary<string, bool>();
        isInBuffDic.Add("magic", false);
        isInBuffDic.Add("cuishu", false);
        isInBuffDic.Add("exp", false);
        isInBuffDic.Add("ice", false);
        isInBuffDic.Add("guoshi", false);
        isInBuffDic.Add("woniu", false);
        isInBuffDic.Add("tougu", false);
        isInBuffDic.Add("reward", false);
    }

    IEnumerator EndInitDownBuff()
    {
        yield return new WaitForSeconds(0.5f);
        inInitDownBuff = false;
    }
    
    /// <summary>
    /// The flag blocks a second run within 0.5 s, because two runs would subtract offline seconds
    /// twice.
    /// </summary>
    private void InitDownBuff()
    {
        if (inInitDownBuff)
        {
            return;
        }
        inInitDownBuff = true;
        for (int i = 0; i < downNameArr.Length; i++)
        {
            // Worked example: a stored 600 with 250 offline seconds is saved as 350; with 700
            // offline seconds it is clamped to 0 rather than going negative.
            int time = PlayerPrefs.GetInt("buffTime_" + downNameArr[i], 0);
            int offlineSeconds = TimeManager.Instance.GetOfflineSeconds();
            time -= offlineSeconds;
            if (time < 0)
            {
                time = 0;
            }
            PlayerPrefs.SetInt("buffTime_" + downNameArr[i], time);
            
            // Each BuffIe started here raises that buff's run number, so a countdown left from
            // before stops at its next tick.
            StartCoroutine(BuffIe(downNameArr[i], downBuffArr[i].Find("time").GetComponent<Text>()));
        }
        StartCoroutine(EndInitDownBuff());
    }
    IEnumerator EndInitUpBuff()
    {
        yield return new WaitForSeconds(0.5f);
        inInitUpBuff = false;
    }
    private void InitUpBuff()
    {
        if (inInitUpBuff)
        {
            return;
        }
        inInitUpBuff = true;
        for (int i = 0; i < upNameArr.Length; i++)
        {
            // Same offline deduction as the down bar, clamped at 0.
            int time = PlayerPrefs.GetInt("buffTime_" + upNameArr[i], 0);
            int offlineSeconds = TimeManager.Instance.GetOfflineSeconds();
            time -= offlineSeconds;
            if (time < 0)
            {
                time = 0;
            }
            PlayerPrefs.SetInt("buffTime_" + upNameArr[i], time);
            // Names with no child under the top bar are only deducted, never timed.
            if (upBuff.Find(upNameArr[i]) != null)
            {
                StartCoroutine(BuffIe(upNameArr[i], upBuff.Find(upNameArr[i]).Find("time").GetComponent<Text>()));
                // The icon shows only with time left; a buff that ran out offline but is still
                // flagged running gets its expiry from BuffIe a second later.
                upBuff.Find(upNameArr[i]).gameObject.SetActive(time > 0);
            }
        }
        StartCoroutine(EndInitUpBuff());
    }
    
    /// <summary>
    /// On resume the timers are rebuilt from storage, each new countdown ending the one that ran
    /// before; the other coroutines (a popup's close delay and countdown, the bone cooldown) go on.
    /// The short Invoke delay leaves time for offline seconds to be measured after resuming.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            Invoke("InitDownBuff", 0.05f);
            Invoke("InitUpBuff", 0.05f);
        }
    }

    private void OpenDownBuff(string type)
    {
        // Opening the popup dismisses the guide marker that ShowBuffGuide put up.
        downBuff.Find(type).Find("guide").gameObject.SetActive(false);
        
        // Raised here and lowered 0.1 s after any of the close paths below.
        MainManager.Instance.popCount++;
        
        uiBuffPop.gameObject.SetActive(true);
        
        Transform content = uiBuffPop.Find("content");
        Transform contentImage = content.Find("contentImage");
        Button backBtn = content.Find("backBtn").GetComponent<Button>();
        Button adBtn = content.Find("adBtn").GetComponent<Button>();
        Button freeBtn = content.Find("freeBtn").GetComponent<Button>();
        
        Text timeText = null;
        
        // Only the image child whose name equals type stays visible.
        for (int i = 0; i < contentImage.childCount; i++)
        {
            contentImage.GetChild(i).gameObject.SetActive(contentImage.GetChild(i).name == type);
        }
        
        // From() animates from scale 0 to the current scale, so the popup grows in over 0.5 s.
        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        
        Coroutine coroutine = null;
        
        // The free button appears only until its single use stores freeBuff_ plus type as 1.
        int freeUsed = PlayerPrefs.GetInt("freeBuff_" + type, 0);
        bool isShow = freeUsed == 0;
        freeBtn.gameObject.SetActive(isShow);

        // magic has no timer, so its popup shows no countdown.
        if (type != "magic")
        {
            timeText = contentImage.Find(type).Find("time").GetComponent<Text>();
            // Kept in coroutine so closing or regranting can stop it; this countdown only updates
            // the popup text and is separate from BuffIe.
            coroutine = StartCoroutine(BuffCountDown());
        }

        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            
            if (coroutine != null)
            {
                // Stopping the display countdown on close keeps it from writing to a hidden popup.
                StopCoroutine(coroutine);
            }
            uiBuffPop.gameObject.SetActive(false);
            StartCoroutine(Delay(0.1f, () =>
            {
                MainManager.Instance.popCount--;
            }));
        });

        freeBtn.onClick.RemoveAllListeners();
        freeBtn.onClick.AddListener(() =>
        {
            uiBuffPop.gameObject.SetActive(false);
            StartCoroutine(Delay(0.1f, () =>
            {
                MainManager.Instance.popCount--;
            }));
            
            // magic pays at once with ReGenerateSeaweed; the other types set their stored time
            // instead.
            if (type == "magic")
            {
                SeaweedManager.Instance.ReGenerateSeaweed();
            }
            else if (type == "ice" || type == "reward")
            {
                // Grants overwrite the remaining time rather than adding to it: 120 s left becomes
                // 300 for ice and reward, and 600 for cuishu and exp.
                PlayerPrefs.SetInt("buffTime_" + type, 300);
                // The new BuffIe supersedes any countdown already running for this buff.
                StartCoroutine(BuffIe(type, downBuff.Find(type).Find("time").GetComponent<Text>()));
            }
            else
            {
                PlayerPrefs.SetInt("buffTime_" + type, 600);
                StartCoroutine(BuffIe(type, downBuff.Find(type).Find("time").GetComponent<Text>()));
            }
            
            // The display countdown restarts so it reads the newly stored time.
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }

            if (type != "magic")
            {
                coroutine = StartCoroutine(BuffCountDown());
            }
            
            // Also set when Success re-runs this handler after an ad, so an ad grant uses up the
            // free one too.
            PlayerPrefs.SetInt("freeBuff_" + type, 1);
        });

        adBtn.onClick.RemoveAllListeners();
        adBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            
            // Reports the click first; the ad shows only when couldShow is set, and its finish
            // event calls Success.
            TTADManager.Instance.AdButtonClick(1, "Buff_" + type, "获得道具");
            if (TTADManager.Instance.couldShow)
            {
                TTADManager.Instance.AdShow(1, "Buff_" + type, "获得道具");
                TTADManager.Instance.AutoShowReward();
                TTADManager.Instance.CheckRewardEvent();
                TTADManager.Instance.RewardFinish += Success;
            }
            else
            {
                TipPop.GenerateTip("广告未加载好", 0.5f);
            }
        });
        
        // Captures this call's type and freeBtn, so the reward matches the popup that started the
        // ad.
        void Success()
        {
            TTADManager.Instance.AdShowEnd(1, "Buff_" + type, "获得道具", "success");
            freeBtn.onClick.Invoke();
        }

        // Reads the stored time once and counts down on its own: a stored 3 shows 3, 2, 1, 0, then
        // 00:00 after the fourth second.
        IEnumerator BuffCountDown()
        {
            int time = PlayerPrefs.GetInt("buffTime_" + type, 0);
            
            while (true)
            {
                timeText.text = TimeManager.Instance.FormatTime(time, 2);
                
                yield return new WaitForSeconds(1);
                time--;
                if (time < 0)
                {
                    timeText.text = "00:00";
                    yield break;
                }
            }
        }
    }

    public void OpenTopBuff(string type)
    {
        MainManager.Instance.popCount++;
        
        waterBuffPop.gameObject.SetActive(true);
        
        Transform content = waterBuffPop.Find("content");
        Transform contentImage = content.Find("contentImage");
        Button backBtn = content.Find("backBtn").GetComponent<Button>();
        Button adBtn = content.Find("adBtn").GetComponent<Button>();
        Button freeBtn = content.Find("freeBtn").GetComponent<Button>();
        
        for (int i = 0; i < contentImage.childCount; i++)
        {
            contentImage.GetChild(i).gameObject.SetActive(contentImage.GetChild(i).name == type);
        }
        
        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);

        // Only woniu can be taken free; the other top buffs need an ad.
        if (type == "woniu")
        {
            int freeUsed = PlayerPrefs.GetInt("freeBuff_" + type, 0);
            bool isShow = freeUsed == 0;
            freeBtn.gameObject.SetActive(isShow);    
        }
        else
        {
            freeBtn.gameObject.SetActive(false);
        }
        
        // Worked example: GetFishType giving {3, 2, 1} with yurouMax[2] = 10 and yurouMax[3] = 20
        // yields 2*10 + 1*20 = 40, times 4 = 160, so the gold popup offers 1920. fishArr[0] must
        // be at least 1, and yurouMax must reach index fishArr[0].
        int[] fishArr = FishManager.Instance.GetFishType();
        double yurouCount = fishArr[1] * FishManager.Instance.yurouMax[fishArr[0] - 1] +
                            fishArr[2] * FishManager.Instance.yurouMax[fishArr[0]];
        yurouCount = yurouCount * 4;

        if (type == "yurou")
        {
            contentImage.Find("yurou").Find("cur").GetComponent<Text>().text =
                "立即获得鱼肉+" + Conversion.StringUnit(yurouCount);
        }
        if (type == "gold")
        {
            contentImage.Find("gold").Find("cur").GetComponent<Text>().text =
                "立即获得金币+" + Conversion.StringUnit(yurouCount * 12);
        }
        
        backBtn.onClick.RemoveAllListeners();
        // Closing without taking the reward removes PlayerControl's curBuffTrans object and adds
        // one of the same type through AddBuffGo.
        backBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            
            waterBuffPop.gameObject.SetActive(false);
            StartCoroutine(Delay(0.1f, () =>
            {
                MainManager.Instance.popCount--;
            }));
            WaterBuffManager.Instance.RemoveBuffGo(PlayerControl.Instance.curBuffTrans);
            WaterBuffManager.Instance.AddBuffGo(type);
        });

        freeBtn.onClick.RemoveAllListeners();
        freeBtn.onClick.AddListener(() =>
        {
            waterBuffPop.gameObject.SetActive(false);
            StartCoroutine(Delay(0.1f, () =>
            {
                MainManager.Instance.popCount--;
            }));

            // yurou adds the amount to the saved foodCount and, while the yurou task is active, to
            // taskYurou as well.
            if (type == "yurou")
            {
                double foodCount = ES3.Load<double>("foodCount", 0);
                ES3.Save<double>("foodCount", foodCount + yurouCount);
                if (TaskManager.Instance.inYurouTask)
                {
                    ES3.Save<double>("taskYurou", ES3.Load<double>("taskYurou", 0) + yurouCount);
                    TaskManager.Instance.UpdateTask();
                }

                TopManager.Instance.UpdateFood();
                
                MoneyManager.Instance.ShowGoldTip(yurouCount, "yurou");
                
                WaterBuffManager.Instance.AddBuffGo(type);
            }
            else if (type == "diamond")
            {
                MoneyManager.Instance.GetDiamond(50f);
                WaterBuffManager.Instance.AddBuffGo(type);
            }
            else if (type == "woniu")
            {
                // Timed top buffs set their time, start BuffIe, show the icon and slide it in from
                // the parent's local origin; BuffIe adds their buff object back on expiry rather
                // than here.
                PlayerPrefs.SetInt("buffTime_" + type, 300);
                StartCoroutine(BuffIe(type, upBuff.Find(type).Find("time").GetComponent<Text>()));
                upBuff.Find(type).gameObject.SetActive(true);
                upBuff.Find(type).DOLocalMove(Vector3.zero, 1).From().SetEase(Ease.InBack);
            }
            else if (type == "guoshi")
            {
                PlayerPrefs.SetInt("buffTime_" + type, 180);
                StartCoroutine(BuffIe(type, upBuff.Find(type).Find("time").GetComponent<Text>()));
                upBuff.Find(type).gameObject.SetActive(true);
                upBuff.Find(type).DOLocalMove(Vector3.zero, 1).From().SetEase(Ease.InBack);
                // BuffIe has already flagged guoshi as running, because StartCoroutine runs it up
                // to its first wait before returning, so this refresh sees the buff.
                FishManager.Instance.UpdateAllFishMax();
            }
            else if (type == "tougu")
            {
                PlayerPrefs.SetInt("buffTime_" + type, 180);
                StartCoroutine(BuffIe(type, upBuff.Find(type).Find("time").GetComponent<Text>()));
                upBuff.Find(type).gameObject.SetActive(true);
                upBuff.Find(type).DOLocalMove(Vector3.zero, 1).From().SetEase(Ease.InBack);
                FishManager.Instance.UpdateAllFishAttack();
            }
            // A plain if, but type cannot match two branches, so at most one pays.
            if (type == "gold")
            {
                MoneyManager.Instance.GetMoney(yurouCount * 12);
                WaterBuffManager.Instance.AddBuffGo(type);
                MoneyManager.Instance.FlyAnimaGold();
            }

            // Every free or ad grant removes PlayerControl's curBuffTrans object.
            WaterBuffManager.Instance.RemoveBuffGo(PlayerControl.Instance.curBuffTrans);

            PlayerPrefs.SetInt("freeBuff_" + type, 1);
        });

        adBtn.onClick.RemoveAllListeners();
        adBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            
            TTADManager.Instance.AdButtonClick(1, "Buff_" + type, "获得道具");
            if (TTADManager.Instance.couldShow)
            {
                TTADManager.Instance.AdShow(1, "Buff_" + type, "获得道具");
                TTADManager.Instance.AutoShowReward();
                TTADManager.Instance.CheckRewardEvent();
                TTADManager.Instance.RewardFinish += Success;
            }
            else
            {
                TipPop.GenerateTip("广告未加载好", 0.5f);
            }
        });
        
        void Success()
        {
            TTADManager.Instance.AdShowEnd(1, "Buff_" + type, "获得道具", "success");
            freeBtn.onClick.Invoke();
        }
    }

    public void OpenMoneyPop()
    {
        MainManager.Instance.popCount++;
        
        moneyPop.gameObject.SetActive(true);
        
        Transform content = moneyPop.Find("content");
        Text rewardText = content.Find("reward").GetComponent<Text>();
        Button backBtn = content.Find("backBtn").GetComponent<Button>();
        Button adBtn = content.Find("adBtn").GetComponent<Button>();

        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        
        int[] fishArr = FishManager.Instance.GetFishType();
        double yurouCount = fishArr[1] * FishManager.Instance.yurouMax[fishArr[0] - 1] +
                            fishArr[2] * FishManager.Instance.yurouMax[fishArr[0]];

        // Same base as the top popup without the ×4, so 40 becomes 1200 gold.
        double reward = yurouCount * 30;
        rewardText.text = "立即获得金币+" + Conversion.StringUnit(reward);
        
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            
            moneyPop.gameObject.SetActive(false);
            StartCoroutine(Delay(0.1f, () =>
            {
                MainManager.Instance.popCount--;
            }));
        });
        
        adBtn.onClick.RemoveAllListeners();
        adBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            
            // There is no free path here: the reward comes only through Success after an ad.
            TTADManager.Instance.AdButtonClick(1, "金币补足", "获得道具");
            if (TTADManager.Instance.couldShow)
            {
                TTADManager.Instance.AdShow(1, "金币补足", "获得道具");
                TTADManager.Instance.AutoShowReward();
                TTADManager.Instance.CheckRewardEvent();
                TTADManager.Instance.RewardFinish += Success;
            }
            else
            {
                TipPop.GenerateTip("广告未加载好", 0.5f);
            }
        });
        
        void Success()
        {
            TTADManager.Instance.AdShowEnd(1, "金币补足", "获得道具", "success");
            // reward was fixed when the popup opened, so fish changes after opening do not alter
            // it.
            MoneyManager.Instance.GetMoney(reward);
            MoneyManager.Instance.FlyAnimaGold();
            moneyPop.gameObject.SetActive(false);
            StartCoroutine(Delay(0.1f, () =>
            {
                MainManager.Instance.popCount--;
            }));
        }
    }

    public void OpenBonePop()
    {
        MainManager.Instance.popCount++;
        
        bonePop.gameObject.SetActive(true);
        
        Transform content = bonePop.Find("content");
        Text rewardText = content.Find("reward").GetComponent<Text>();
        Button backBtn = content.Find("backBtn").GetComponent<Button>();
        Button adBtn = content.Find("adBtn").GetComponent<Button>();
        Text remainText = content.Find("remain").GetComponent<Text>();
        Transform timeTrans = content.Find("time");

        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        
        // Worked example: level 1 gives (1-1)*300 = 0 bones and level 4 gives 900; with no saved
        // count, 3 claims remain.
        int curLevel = PlayerPrefs.GetInt("yutangLevel", 1);
        int remainCount = PlayerPrefs.GetInt("boneRemainCount", 3);
        
        float reward = (curLevel - 1) * 300;
        rewardText.text = "立即获得鱼骨+" + Conversion.StringUnit(reward);

        remainText.text = "今日剩余领取次数:" + remainCount;
        
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            
            bonePop.gameObject.SetActive(false);
            StartCoroutine(Delay(0.1f, () =>
            {
                MainManager.Instance.popCount--;
            }));
        });
        
        // remainCount is captured by this listener and by Success, so the check sees decrements
        // made in this popup; the remain text only refreshes on the next open.
        adBtn.onClick.RemoveAllListeners();
        adBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            if (remainCount <= 0)
            {
                TipPop.GenerateTip("次数不足，明日再来", 0.5f);
                return;
            }
            
            TTADManager.Instance.AdButtonClick(1, "鱼骨补足", "获得道具");
            if (TTADManager.Instance.couldShow)
            {
                TTADManager.Instance.AdShow(1, "鱼骨补足", "获得道具");
                TTADManager.Instance.AutoShowReward();
                TTADManager.Instance.CheckRewardEvent();
                TTADManager.Instance.RewardFinish += Success;
            }
            else
            {
                TipPop.GenerateTip("广告未加载好", 0.5f);
            }
        });
        
        void Success()
        {
            TTADManager.Instance.AdShowEnd(1, "鱼骨补足", "获得道具", "success");
            MoneyManager.Instance.GetBone(reward);
            bonePop.gameObject.SetActive(false);
            StartCoroutine(Delay(0.1f, () =>
            {
                MainManager.Instance.popCount--;
            }));
            remainCount--;
            PlayerPrefs.SetInt("boneRemainCount", remainCount);
            
            // Shows the cooldown timer under content; it keeps running after the popup hides.
            StartCoroutine(BoneCd(timeTrans));
        }
    }

    IEnumerator BoneCd(Transform timeTrans)
    {
        timeTrans.gameObject.SetActive(true);

        // The do-while shows 120 down to 1, one per second, then hides the timer after about 120
        // s; 0 is never shown.
        var time = 120;
        Text timeText = timeTrans.Find("time").GetComponent<Text>();
        do
        {
            timeText.text = TimeManager.Instance.FormatTime(time, 2);
                
            yield return new WaitForSeconds(1);
            time--;
        } while (time > 0);

        timeTrans.gameObject.SetActive(false);
    }
    
    IEnumerator BuffIe(string buffName, Text timeText)
    {
        // ps is the particle object beside the time text, found through its parent.
        var ps = timeText.transform.parent.Find("ps");
        // The first run of a name stores 1, because GetValueOrDefault gives 0.
        int run = buffRuns[buffName] = buffRuns.GetValueOrDefault(buffName) + 1;
        
        var time = PlayerPrefs.GetInt("buffTime_" + buffName, 0);

        // An expired or never-started buff clears its flag and particle object. One that was
        // running when it ran out offline goes on with 0 seconds, so the expiry below switches its
        // effects off and respawns its pickup.
        if (time <= 0 && !isInBuffDic.GetValueOrDefault(buffName))
        {
            isInBuffDic[buffName] = false;
            timeText.text = "00:00";
            if (ps != null)
            {
                ps.gameObject.SetActive(false);
            }
            yield break;
        }
        
        // Set before the first yield, so code running right after StartCoroutine already sees the
        // buff as active.
        isInBuffDic[buffName] = true;
        if (ps != null)
        {
            ps.gameObject.SetActive(true);
        }

        if (buffName == "woniu")
        {
            PlayerControl.Instance.SetAnimaSpeed(true);
        }

        if (buffName == "ice")
        {
            BuildManager.Instance.ShowAddSpeedPs(true);
        }
        
        // Worked example: a stored 2 shows 2 and saves 1, shows 1 and saves 0, shows 0, then
        // expires on the third tick.
        while (true)
        {
            timeText.text = TimeManager.Instance.FormatTime(time, 2);
            
            yield return new WaitForSeconds(1);
            // A superseded run leaves before touching storage, so it never overwrites the newer
            // countdown's time.
            if (buffRuns[buffName] != run)
            {
                yield break;
            }
            time--;

            if (time < 0)
            {
                // Saving 0 and clearing the flag come before the refreshes below, so those
                // refreshes see the buff as ended.
                PlayerPrefs.SetInt("buffTime_" + buffName, 0);
                isInBuffDic[buffName] = false;
                timeText.text = "00:00";

                if (buffName == "guoshi" || buffName == "woniu" || buffName == "tougu")
                {
                    timeText.transform.parent.gameObject.SetActive(false);
                    WaterBuffManager.Instance.AddBuffGo(buffName);
                    
                    FishManager.Instance.UpdateAllFishAttack();
                    FishManager.Instance.UpdateAllFishMax();
                }
                if (buffName == "woniu")
                {
                    PlayerControl.Instance.SetAnimaSpeed(false);
                }
                if (buffName == "ice")
                {
                    BuildManager.Instance.ShowAddSpeedPs(false);
                }

                if (ps != null)
                {
                    ps.gameObject.SetActive(false);
                }
                yield break;
            }
            
            // Saving each second lets a restart or resume continue from the last whole second.
            PlayerPrefs.SetInt("buffTime_" + buffName, time);
        }
    }

    private void InitDownBuffShow()
    {
        // These flags are true once a guide was shown, and only then is the icon visible; cuishu
        // and exp are left as the scene sets them.
        var magicLock = PlayerPrefs.GetInt("buffGuide_magic", 0) == 1;
        var iceLock = PlayerPrefs.GetInt("buffGuide_ice", 0) == 1;
        var rewardLock = PlayerPrefs.GetInt("buffGuide_reward", 0) == 1;
        
        downBuff.Find("magic").gameObject.SetActive(magicLock);
        downBuff.Find("ice").gameObject.SetActive(iceLock);
        downBuff.Find("reward").gameObject.SetActive(rewardLock);
    }

    public void ShowBuffGuide(string type)
    {
        // An icon that is already visible gets no guide, so the guide appears at most once per
        // icon.
        if (downBuff.Find(type).gameObject.activeSelf)
        {
            return;
        }
        
        downBuff.Find(type).gameObject.SetActive(true);
        downBuff.Find(type).Find("guide").gameObject.SetActive(true);
        downBuff.Find(type).Find("guide").DOScale(0, 0.5f).From().SetEase(Ease.OutBack);

        // Stored so InitDownBuffShow keeps the icon visible on the next Init.
        PlayerPrefs.SetInt("buffGuide_" + type, 1);
    }
    
    /// <summary>
    /// Runs action after the given seconds of scaled time; the popups use it to lower popCount 0.1
    /// s after they hide.
    /// </summary>
    IEnumerator Delay(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action.Invoke();
    }
}
