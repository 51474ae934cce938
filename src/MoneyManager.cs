using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's gold (Easy Save "goldCount", beside "foodCount"), diamonds and bones (PlayerPrefs
/// "diamondCount", "boneCount"), with their counters on the top bar. A Use* that cannot pay
/// changes nothing and returns false.
/// </summary>
public class MoneyManager : MonoBehaviour
{
    static MoneyManager instance;
    public static MoneyManager Instance { get { return instance; } }

    public Transform flyGold, flyBone;
    public GameObject goldTip;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Shows the saved gold when the scene starts, as the shooting prototype has no TopManager.
    /// </summary>
    void Start()
    {
        UpdateMoney();
    }

    public void GetMoney(double count)
    {
        ES3.Save("goldCount", ES3.Load("goldCount", 0d) + count);
        // The 赚钱 task counts the gold earned while it is the current task.
        if (TaskManager.Instance.inMoneyTask)
        {
            ES3.Save("taskMoney", ES3.Load("taskMoney", 0d) + count);
            TaskManager.Instance.UpdateTask();
        }
        UpdateMoney();
        AudioManager.Instance.PlayAudio("获得金币");
    }

    public bool UseMoney(double count)
    {
        double gold = ES3.Load("goldCount", 0d);
        if (gold < count)
        {
            return false;
        }
        ES3.Save("goldCount", gold - count);
        UpdateMoney();
        return true;
    }

    public void GetDiamond(float count)
    {
        PlayerPrefs.SetFloat("diamondCount", PlayerPrefs.GetFloat("diamondCount", 0) + count);
        UpdateDiamond();
        AudioManager.Instance.PlayAudio("获得钻石");
    }

    public bool UseDiamond(float count)
    {
        float diamond = PlayerPrefs.GetFloat("diamondCount", 0);
        if (diamond < count)
        {
            return false;
        }
        PlayerPrefs.SetFloat("diamondCount", diamond - count);
        UpdateDiamond();
        return true;
    }

    public void GetBone(float count)
    {
        PlayerPrefs.SetFloat("boneCount", PlayerPrefs.GetFloat("boneCount", 0) + count);
        UpdateBone();
    }

    public bool UseBone(float count)
    {
        float bone = PlayerPrefs.GetFloat("boneCount", 0);
        if (bone < count)
        {
            return false;
        }
        PlayerPrefs.SetFloat("boneCount", bone - count);
        UpdateBone();
        return true;
    }

    public void UpdateMoney()
    {
        CountText("goldBg").text = Conversion.StringUnit(ES3.Load("goldCount", 0d));
    }

    public void UpdateDiamond()
    {
        CountText("diamondBg").text = Conversion.StringUnit(PlayerPrefs.GetFloat("diamondCount", 0));
    }

    public void UpdateBone()
    {
        CountText("boneBg").text = Conversion.StringUnit(PlayerPrefs.GetFloat("boneCount", 0));
    }

    /// <summary>
    /// The goldTip copy shows "+count" and the icon child named by type ("yurou" for fish meat),
    /// then grows and rises 100 units over a second under Canvas, as TipPop's tips do.
    /// </summary>
    public void ShowGoldTip(double count, string type)
    {
        GameObject tip = Instantiate(goldTip, GameObject.Find("Canvas").transform);
        tip.transform.Find(type).gameObject.SetActive(true);
        tip.GetComponentInChildren<Text>().text = "+" + Conversion.StringUnit(count);
        tip.transform.DOScale(1.5f, 1f);
        tip.transform.DOLocalMove(tip.transform.localPosition + Vector3.up * 100, 1f).OnComplete(() => {
            Destroy(tip);
        });
    }

    public void ShowBarrackTip(string name)
    {
        TipPop.GenerateTip(name + "已放入军营", 1f);
    }

    public void FlyAnimaGold()
    {
        FlyAnima(flyGold, CountText("goldBg"));
    }

    public void FlyAnimaBone()
    {
        FlyAnima(flyBone, CountText("boneBg"));
    }

    Text CountText(string bg)
    {
        return GameObject.Find("Canvas").transform.Find("Top").Find(bg).Find("count").GetComponent<Text>();
    }

    /// <summary>
    /// As TopManager.FlyFishAnima: starts within ±100 of the canvas centre, flies to the counter in
    /// 1s and shrinks during the last 0.1s before being destroyed.
    /// </summary>
    void FlyAnima(Transform icon, Text counter)
    {
        Transform fly = Instantiate(icon, GameObject.Find("Canvas").transform);
        fly.localPosition = new Vector3(Random.Range(-100, 100), Random.Range(-100, 100), 0);
        fly.DOMove(counter.transform.position, 1f).SetEase(Ease.InBack);
        fly.DOScale(0.5f, 0.1f).SetDelay(0.9f).OnComplete(() => {
            Destroy(fly.gameObject);
        });
    }
}
