/*
 * Drives the top bar of the main Canvas. Init finds its text fields, shows boneBg only when
 * unlockRuqin is 1, and has MoneyManager and its own updaters fill the counters. Other code calls
 * the Update methods to refresh single counters, ShowRewardTip for a rising reward number and
 * FlyFishAnima for a fish that flies to the count label. Init must run first, because it sets the
 * text references.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TopManager : MonoBehaviour
{
    static TopManager instance;
    public static TopManager Instance {  get { return instance; } }

    Text countText, foodText;
    public Transform flyFish;

    Transform levelBg;

    float[] yutangUpgradeExp;
    Text rewardText;

    public GameObject rewardTip;

    
    void Awake()
    {
        instance = this;
    }
    public void Init()
    {
        yutangUpgradeExp = GameData.Instance.yutangUpgradeExp;
        Transform top = GameObject.Find("Canvas").transform.Find("Top");
        countText = top.Find("countBg").Find("count").GetComponent<Text>();
        foodText = top.Find("foodBg").Find("count").GetComponent<Text>();
        rewardText = top.Find("goldBg").Find("reward").Find("count").GetComponent<Text>();

        levelBg = top.Find("levelBg");
        top.Find("boneBg").gameObject.SetActive(PlayerPrefs.GetInt("unlockRuqin", 0) == 1);
        MoneyManager.Instance.UpdateMoney();
        MoneyManager.Instance.UpdateDiamond();
        MoneyManager.Instance.UpdateBone();
        UpdateCount();
        UpdateFood();
        UpdateReward();

        InitSetting();
    }
    
    public void UpdateCount()
    {
        int count = PlayerPrefs.GetInt("fishCount", 1);
        countText.text = count.ToString();
    }
    public void UpdateFood()
    {
        // The food label reads foodCount from ES3, and BuildManager also refreshes its own
        // display.
        double count = ES3.Load("foodCount", 0d);
        foodText.text = Conversion.StringUnit(count);

        BuildManager.Instance.UpdateYurou();
    }
    public void UpdateReward()
    {
        // Shows the total from BuildManager as a per-minute rate.
        rewardText.text = Conversion.StringUnit(BuildManager.Instance.GetTotalReward()) + "/m";
    }
    public void ShowRewardTip(double count)
    {
        GameObject tip = Instantiate(rewardTip, rewardText.transform.parent);
        tip.GetComponent<Text>().text = Conversion.StringUnit(count);
        tip.transform.DOLocalMove(tip.transform.localPosition + Vector3.up * 30, 1f).OnComplete(()=> {
            Destroy(tip);
        });
    }
    
    void InitSetting()
    {
        Button btn = GameObject.Find("Canvas").transform.Find("Top").Find("setting") .GetComponent<Button>();
        // Old listeners are cleared so that calling Init again doesn't stack settings handlers.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(()=> {
            SettingManager.Instance.OpenSetting();
        });
    }

    public void FlyFishAnima()
    {
        Transform parent = GameObject.Find("Canvas").transform;
        Transform fish = Instantiate(flyFish, parent);
        // The fish starts within ±100 units of the Canvas origin and flies to the count label over
        // 1 s. It shrinks to half size in the last 0.1 s and is destroyed when that shrink ends.
        fish.localPosition = new Vector3(Random.Range(-100,100), Random.Range(-100, 100), 0);
        fish.DOMove(countText.transform.position, 1f).SetEase(Ease.InBack);
        fish.DOScale(0.5f, 0.1f).SetDelay(0.9f).OnComplete(() => {
            Destroy(fish.gameObject);
        });
    }
}
