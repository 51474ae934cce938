/*
 * Tracks the pond level and its experience, draws the progress bar, and runs the level-up and
 * reward popups. Init must run after Awake and before AddExp, because it loads the level tables,
 * finds the UI and reads the saved level (default 1) and experience. AddExp changes the in-memory
 * total and redraws at once, while the write to PlayerPrefs is batched into one save five seconds
 * later. When the bar is full, its button opens a requirement popup; confirming opens the reward
 * popup, saves the new level, zeroes experience and refreshes other managers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class YutangManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it stays null until this component has woken.
    /// </summary>
    private static YutangManager instance;
    public static YutangManager Instance
    {
        get
        {
            return instance;
        }
    }


    Transform yutangPop;
    Transform upgradePop;

    /// <summary>
    /// Indexed by yutangLevel - 1: the experience needed to fill the bar at each level.
    /// </summary>
    float[] yutangUpgradeExp;
    int[] yutangUpgradeReward;

    /// <summary>
    /// Read at yutangLevel - 1 and at yutangLevel, so it must hold one entry past the current
    /// level.
    /// </summary>
    double[] shuicaoTizhong;

    Transform levelBg;

    /// <summary>
    /// True while a SaveExp coroutine is pending; further saves in that window are folded into it.
    /// </summary>
    bool inDelaySave_exp;
    /// <summary>
    /// The experience shown on the bar; the saved PlayerPrefs value can lag it by up to 5 s.
    /// </summary>
    float delaySaveExpValue;

    int yutangLevel;

    private void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        yutangUpgradeExp = GameData.Instance.yutangUpgradeExp;
        yutangUpgradeReward = GameData.Instance.yutangUpgradeReward;
        shuicaoTizhong = GameData.Instance.shuicaoTizhong;
        yutangPop = GameObject.Find("Canvas").transform.Find("Pop").Find("yutang");
        upgradePop = GameObject.Find("Canvas").transform.Find("Pop").Find("yutangUpgrade");

        delaySaveExpValue = PlayerPrefs.GetFloat("yutangExp", 0);
        yutangLevel = PlayerPrefs.GetInt("yutangLevel", 1);

        var top = GameObject.Find("Canvas").transform.Find("Top");
        levelBg = top.Find("levelBg");

        UpdateExp();

        var upgradeBtn = levelBg.Find("upgrade").GetComponent<Button>();
        // Clearing first keeps a second Init call from stacking another click handler.
        upgradeBtn.onClick.RemoveAllListeners();
        upgradeBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            OpenUpgradePop();
        });
    }

    public void AddExp(float exp)
    {
        var value = delaySaveExpValue;
        var total = yutangUpgradeExp[yutangLevel - 1];
        value += exp;
        delaySaveExpValue = value;
        // Saving is deferred, but the bar is redrawn at once with the new total.
        DelaySave_exp();
        UpdateExp();
    }

    #region 升级界面
    private void OpenUpgradePop()
    {
        // Counted up on open and down 0.1 s after the back button closes the popup.
        MainManager.Instance.popCount++;
        upgradePop.gameObject.SetActive(true);

        var content = upgradePop.Find("content");
        // From() makes the content grow from scale 0 up to its current scale.
        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);

        var backBtn = content.Find("backBtn").GetComponent<Button>();

        var curLv_Text = content.Find("cur").GetComponent<Text>();
        var nextLv_Text = content.Find("next").GetComponent<Text>();

        var require_Text = content.Find("require2").Find("Text").GetComponent<Text>();
        var require_finish = content.Find("require2").Find("finish").gameObject;
        var require_undone = content.Find("require2").Find("undone").gameObject;

        var upgradeBtn = content.Find("adBtn").GetComponent<Button>();

        var add_2 = content.Find("add2").gameObject;
        var add1_curLv_Text = content.Find("add1").Find("cur").GetComponent<Text>();
        var add1_nextLv_Text = content.Find("add1").Find("next").GetComponent<Text>();
        var add2_curLv_Text = content.Find("add2").Find("cur").GetComponent<Text>();
        var add2_nextLv_Text = content.Find("add2").Find("next").GetComponent<Text>();

        // Level 1 needs 0 cleared stages, level 3 needs 20; the level stays locked until
        // ruqinLevel is above this.
        int targetBattleLevel = (yutangLevel - 1) * 10;
        int curBattleLevel = PlayerPrefs.GetInt("ruqinLevel", 1);

        curLv_Text.text = "lv." + yutangLevel;
        nextLv_Text.text = "lv." + (yutangLevel + 1);

        add1_curLv_Text.text = "鱼肉+" + Conversion.StringUnit(shuicaoTizhong[yutangLevel - 1]);
        add1_nextLv_Text.text = "鱼肉+" + Conversion.StringUnit(shuicaoTizhong[yutangLevel]);

        // At level 3 this shows x200% now and x300% after the upgrade.
        add2_curLv_Text.text = "x" + ((yutangLevel - 1) * 100) + "%";
        add2_nextLv_Text.text = "x" + ((yutangLevel - 0) * 100) + "%";

        // ruqinLevel - 1 is shown as the cleared count, so ruqinLevel 21 at level 3 shows 20/20
        // and passes.
        require_Text.text = "抵御外敌通关（" + (curBattleLevel - 1) + "/" + targetBattleLevel + "）";
        require_finish.SetActive(curBattleLevel > targetBattleLevel);
        require_undone.SetActive(curBattleLevel <= targetBattleLevel);

        // At level 1 the target is 0, so the requirement and second bonus rows are hidden and the
        // check always passes.
        content.Find("require2").gameObject.SetActive(targetBattleLevel != 0);
        add_2.SetActive(targetBattleLevel != 0);

        upgradeBtn.onClick.RemoveAllListeners();
        upgradeBtn.onClick.AddListener(() =>
        {
            // Uses the levels captured when the popup opened, not values read at click time.
            if (curBattleLevel > targetBattleLevel)
            {
                //验证通过，升级
                OpenPop();
                PlayerPrefs.SetInt("yutangLevel", yutangLevel + 1);
                SeaweedManager.Instance.ReGenerateSeaweed();
                delaySaveExpValue = 0;
                PlayerPrefs.SetFloat("yutangExp", 0);
                TaskManager.Instance.UpdateTask();
                FishManager.Instance.ReSetLeavesPs();
                TTADManager.Instance.BuildingUpgrade("鱼塘等级", yutangLevel + 1);
                // The field is raised after the saved value; the back click then closes this popup
                // and the bar redraws empty at the new level.
                yutangLevel += 1;
                backBtn.onClick.Invoke();
                UpdateExp();
            }
            else
            {
                TipPop.GenerateTip("条件不满足", 0.5f);
            }
        });
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            upgradePop.gameObject.SetActive(false);
            // popCount drops 0.1 s after the popup hides rather than at once.
            StartCoroutine(Delay(0.1f, () =>
            {
                MainManager.Instance.popCount--;
            }));
        });
    }

    #endregion

    #region 进度渲染
    private void UpdateExp()
    {
        var curExp = delaySaveExpValue;
        var maxExp = yutangUpgradeExp[yutangLevel - 1];

        var image_fill = levelBg.Find("fill").GetComponent<Image>();
        var text_percent = levelBg.Find("percent").GetComponent<Text>();
        var text_level = levelBg.Find("level").GetComponent<Text>();
        var btn_up = levelBg.Find("upgrade");

        // For example, 150 of 200 gives 0.75, shown as "75.0%"; at 1 or more the level number
        // gives way to the upgrade button.
        var fill = curExp / maxExp;
        image_fill.fillAmount = fill;
        text_percent.text = (fill * 100).ToString("F1") + "%";
        text_level.text = yutangLevel.ToString();

        text_level.gameObject.SetActive(fill < 1);
        btn_up.gameObject.SetActive(fill >= 1);
    }
    #endregion

    void DelaySave_exp()
    {
        // A save is already scheduled and will write the latest value when it fires.
        if (inDelaySave_exp)
        {
            return;
        }
        inDelaySave_exp = true;

        StartCoroutine(SaveExp());
    }


    private void Update()
    {
        //作弊按键//
        if (Input.GetKeyDown(KeyCode.Z))
        {
            // Starts from the saved level and raises it by one without checking the battle
            // requirement.
            var level = PlayerPrefs.GetInt("yutangLevel", 1);

            OpenPop();

            yutangLevel = level + 1;
            delaySaveExpValue = 0;
            UpdateExp();
            PlayerPrefs.SetInt("yutangLevel", yutangLevel);
            SeaweedManager.Instance.ReGenerateSeaweed();
            PlayerPrefs.SetFloat("yutangExp", 0);
            TaskManager.Instance.UpdateTask();
            FishManager.Instance.ReSetLeavesPs();

        }
    }

    public void YutangUp(int count)
    {
        // Only a decrease at level 1 is refused; other counts are applied as given.
        if (yutangLevel == 1 && count < 0)
        {
            TipPop.GenerateTip("等级已经是最低了", 0.5f);
            return;
        }

        PlayerPrefs.SetInt("yutangLevel", yutangLevel + count);
        SeaweedManager.Instance.ReGenerateSeaweed();
        delaySaveExpValue = 0;
        PlayerPrefs.SetFloat("yutangExp", 0);
        TaskManager.Instance.UpdateTask();
        FishManager.Instance.ReSetLeavesPs();
        yutangLevel += count;
        UpdateExp();
    }

    public void OpenPop()
    {
        MainManager.Instance.popCount++;
        yutangPop.gameObject.SetActive(true);

        var content = yutangPop.Find("content");
        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);

        var cur = content.Find("cur").GetComponent<Text>();
        var next = content.Find("next").GetComponent<Text>();
        var count = content.Find("reward").Find("count").GetComponent<Text>();
        var adBtn = content.Find("adBtn").GetComponent<Button>();
        var backBtn = content.Find("backBtn").GetComponent<Button>();

        int lv = PlayerPrefs.GetInt("yutangLevel", 1);

        // Integer division: an entry of 250 gives 25 diamonds here.
        int reward = yutangUpgradeReward[lv - 1]/10;
        cur.text = "lv." + lv;
        next.text = "lv." + (lv + 1);
        count.text = reward.ToString();

        adBtn.onClick.RemoveAllListeners();
        adBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            TTADManager.Instance.AdButtonClick(1, "鱼塘升级", "获得道具");

            if (TTADManager.Instance.couldShow)
            {
                TTADManager.Instance.AdShow(1, "鱼塘升级", "获得道具");

                // After a finished ad the player gets nine times the base reward, ten times in all
                // with the payout made on opening.
                TTADManager.Instance.AutoShowReward();
                TTADManager.Instance.CheckRewardEvent();
                TTADManager.Instance.RewardFinish += () =>
                {
                    TTADManager.Instance.AdShowEnd(1, "鱼塘升级", "获得道具", "success");
                    MoneyManager.Instance.GetDiamond(reward * 9);
                    backBtn.onClick.Invoke();
                };
            }
            else
            {
                TipPop.GenerateTip("广告未加载好", 0.5f);
            }
        });

        // The base reward is paid each time this popup opens, before any ad is watched.
        MoneyManager.Instance.GetDiamond(reward);

        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            yutangPop.gameObject.SetActive(false);
            StartCoroutine(Delay(0.1f, () =>
            {
                MainManager.Instance.popCount--;
            }));
        });
    }

    IEnumerator Delay(float time, System.Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    IEnumerator SaveExp()
    {
        // Any AddExp calls during these 5 s only change delaySaveExpValue, so one write stores
        // their combined total.
        yield return new WaitForSeconds(5f);
        inDelaySave_exp = false;

        PlayerPrefs.SetFloat("yutangExp", delaySaveExpValue);
    }
}
