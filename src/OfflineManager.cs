/*
 * Shows a pop-up that pays out money earned while the game was closed. OpenOfflinePop works out
 * the reward from the offline time and the current fish, and quits at once if the reward is not
 * positive. Otherwise it fills in the texts, plays a scale-in tween and rewires both buttons. The
 * back button pays the reward once, and the ad button pays double after the ad's RewardFinish
 * event fires. MainManager.popCount goes up when the pop-up shows and down 0.1 s after either
 * payout. The inOpen flag blocks a second open in between.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OfflineManager : MonoBehaviour
{
    private static OfflineManager instance;
    public static OfflineManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Guards against opening the pop-up twice; cleared when one of its buttons pays out, or at once
    /// when there is nothing to pay.
    /// </summary>
    bool inOpen = false;
    private void Awake()
    {
        // Last Awake wins the static slot; callers reach this object only through Instance.
        instance = this;
        inOpen = false;
    }

    public void OpenOfflinePop()
    {
        // Returns before any lookup, so listeners are never rewired while a pending payout still
        // holds the first reward value.
        if (inOpen)
        {
            return;
        }


        inOpen = true;
        Transform offlinePop = GameObject.Find("Canvas").transform.Find("Pop").Find("OfflinePop");
        Transform content = offlinePop.Find("content");
        Text rewardText = content.Find("reward").GetComponent<Text>();
        Button backBtn = content.Find("backBtn").GetComponent<Button>();
        Button adBtn = content.Find("adBtn").GetComponent<Button>();

        double offlineReward = GetOfflineReward();
        Text offlineTimeText = content.Find("offlineTime").GetComponent<Text>();


        // The flag is cleared here because no button will ever be pressed to clear it.
        if (offlineReward <= 0)
        {
            inOpen = false;
            return;
        }

        offlineTimeText.text = TimeManager.Instance.FormatTime(TimeManager.Instance.GetOfflineSeconds(), 3);
        // Counted only once the pop-up is really shown, so every increment is matched by a delayed
        // decrement in one of the two payout handlers.
        MainManager.Instance.popCount++;
        offlinePop.gameObject.SetActive(true);
        content.localScale = Vector3.zero;
        content.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        rewardText.text = Conversion.StringUnit(offlineReward);

        // Listeners are removed first so each reopen leaves exactly one handler, and that handler
        // captures this opening's reward.
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            offlinePop.gameObject.SetActive(false);

            MoneyManager.Instance.GetMoney(offlineReward);
            inOpen = false;
            // The counter drops a frame-safe 0.1 s after closing, not at once.
            StartCoroutine(Delay(0.1f, () =>
            {
                MainManager.Instance.popCount--;
            }));


        });

        adBtn.onClick.RemoveAllListeners();
        adBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            TTADManager.Instance.AdButtonClick(1, "双倍离线", "获得道具");
            if (TTADManager.Instance.couldShow)
            {
                TTADManager.Instance.AdShow(1, "双倍离线", "获得道具");
                TTADManager.Instance.AutoShowReward();
                TTADManager.Instance.CheckRewardEvent();
                // Payout of twice the captured reward runs only when this event fires, not when
                // the ad is requested.
                TTADManager.Instance.RewardFinish += () =>
                {

                    TTADManager.Instance.AdShowEnd(1, "双倍离线", "获得道具", "success");
                    offlinePop.gameObject.SetActive(false);
                    MoneyManager.Instance.GetMoney(offlineReward * 2);
                    inOpen = false;
                    StartCoroutine(Delay(0.1f, () =>
                    {
                        MainManager.Instance.popCount--;
                    }));



                };
                
            }
            else
            {
                // Without a ready ad nothing is paid, and the pop-up stays open with inOpen still
                // set.
                TipPop.GenerateTip("广告未加载好", 0.5f);
            }
        });


    }


    /// <summary>
    /// Offline minutes are capped at 120. Element 0 of GetFishType selects two neighbouring
    /// yurouMax entries, weighted by elements 1 and 2. The factors /10·15/5 amount to 0.3 per
    /// minute. Example: elements {2, 3, 0}, yurouMax[1] = 10, 60 minutes gives 3·10/10·15·60/5 =
    /// 270.
    /// </summary>
    private double GetOfflineReward()
    {
        int offlineTime = TimeManager.Instance.GetOfflineSeconds() / 60;
        if (offlineTime > 120)
        {
            offlineTime = 120;
        }
        int[] fishCountByType = FishManager.Instance.GetFishType();
        return (fishCountByType[1] * FishManager.Instance.yurouMax[fishCountByType[0] - 1] + fishCountByType[2] * FishManager.Instance.yurouMax[fishCountByType[0]]) / 10d * 15d * offlineTime / 5d;
    }

    /// <summary>
    /// Stored fish count times capped minutes over 15, truncated: 3 fish for 100 minutes gives
    /// 300/15 = 20; under 5 minutes with 1 fish gives 0.
    /// </summary>
    private int GetOfflineBone()
    {
        int fishCount = PlayerPrefs.GetInt("fishCount", 1);
        int offlineTime = TimeManager.Instance.GetOfflineSeconds() / 60;
        if (offlineTime > 120)
        {
            offlineTime = 120;
        }
        return (int)(fishCount * offlineTime * 1f / 15);
    }

    IEnumerator Delay(float time, System.Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }
}
