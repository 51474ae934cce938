/*
 * Drives a popup for buying fish, where each purchase spends money, adds a fish when there is
 * room, and advances a saved purchase counter that sets the next price. Init must run after
 * GameData.Init, because it keeps a reference to the price table, and before OpenPop, which needs
 * the popup transform it finds under the Canvas. OpenPop shows the popup, raises MainManager's
 * popCount and wires the back button. Its local LoadData redraws the panels from FishManager's
 * state and rebinds the buy button, and it calls itself after each successful purchase so that the
 * price and panels stay current.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class GuanliManager : MonoBehaviour
{
    private static GuanliManager instance;

    public static GuanliManager Instance { get { return instance; } }

    /// <summary>
    /// Found by the path Canvas/Pop/guanli in Init, and null until Init runs.
    /// </summary>
    private Transform guanliPop;

    private double[] yuqunXiaohaoCount;

    /// <summary>
    /// Indexed by fish type minus one, so type t uses fishSprites[t - 1] and the next type uses
    /// fishSprites[t]. The array therefore needs more entries than the highest current type.
    /// </summary>
    public Sprite[] fishSprites;

    private void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        // Keeps the array reference GameData holds at this moment, so it stays null if
        // GameData.Init had not yet run.
        yuqunXiaohaoCount = GameData.Instance.yuqunXiaohaoCount;

        guanliPop = GameObject.Find("Canvas").transform.Find("Pop").Find("guanli");
    }

    public void OpenPop()
    {
        // Each open adds one to popCount, and the back button takes it off again 0.1 seconds after
        // hiding the popup.
        MainManager.Instance.popCount++;
        guanliPop.gameObject.SetActive(true);
        
        var content = guanliPop.Find("content");
        var backBtn = content.Find("backBtn").GetComponent<Button>();

        var curCountText = content.Find("bg1").Find("countBg").Find("count").GetComponent<Text>();

        var oneFishUpTrans = content.Find("bg1").Find("oneFish");
        var twoFishUpTrans = content.Find("bg1").Find("twoFish");

        var oneFishUpImage = oneFishUpTrans.Find("image").GetComponent<Image>();
        var oneFishUpCount = oneFishUpTrans.Find("count").GetComponent<Text>();

        var twoFishUpImage1 = twoFishUpTrans.Find("curImage").GetComponent<Image>();
        var twoFishUpImage2 = twoFishUpTrans.Find("nextImage").GetComponent<Image>();

        var twoFishUpCount1 = twoFishUpTrans.Find("curCount").GetComponent<Text>();
        var twoFishUpCount2 = twoFishUpTrans.Find("nextCount").GetComponent<Text>();

        var oneFishDownTrans = content.Find("bg2").Find("oneFish");
        var twoFishDownTrans = content.Find("bg2").Find("twoFish");
        var kuochongTrans = content.Find("bg2").Find("kuochong");

        var oneFishDownImage = oneFishDownTrans.Find("image").GetComponent<Image>();

        var twoFishDownImage1 = twoFishDownTrans.Find("cur").GetComponent<Image>();
        var twoFishDownImage2 = twoFishDownTrans.Find("next").GetComponent<Image>();

        var kuochongCurText = kuochongTrans.Find("cur").GetComponent<Text>();
        var kuochongNextText = kuochongTrans.Find("next").GetComponent<Text>();

        var downTitle = content.Find("bg2").Find("title").Find("text").GetComponent<Text>();

        var buyBtn = content.Find("upgradeBtn").GetComponent<Button>();
        var buyPrice = buyBtn.transform.Find("price").GetComponent<Text>();

        // From() makes the tween start at scale zero and grow back to the scale content already
        // has.
        content.DOScale(Vector3.zero, 0.5f).From().SetEase(Ease.OutBack);

        LoadData();
        // Listeners are cleared before adding so that repeated opens do not stack handlers on the
        // same button; the buy button is treated the same way.
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() =>
        {
            HapticManager.Instance.ButtonHaptic();
            guanliPop.gameObject.SetActive(false);
            StartCoroutine(Delay(0.1f, () =>
            {
                MainManager.Instance.popCount--;
            }));
            content.Find("finger2").gameObject.SetActive(false);
        });

        // Redraws both panels and rebinds the buy button from the saved counter and FishManager's
        // state. The purchase handler calls it again, so the price and layout follow the new
        // fishCount.
        void LoadData()
        {
            oneFishUpTrans.gameObject.SetActive(true);
            twoFishUpTrans.gameObject.SetActive(false);

            oneFishDownTrans.gameObject.SetActive(true);
            twoFishDownTrans.gameObject.SetActive(false);

            kuochongTrans.gameObject.SetActive(false);

            downTitle.text = "购买";


            // fishCount starts at 1 and goes up by one per purchase. Purchase n costs
            // yuqunXiaohaoCount[n - 1]; for example, the first purchase costs index 0. Past the
            // table's end, each purchase costs its last price.
            var fishCount = PlayerPrefs.GetInt("fishCount", 1);
            var xiaohaoCount = yuqunXiaohaoCount[Math.Min(fishCount, yuqunXiaohaoCount.Length) - 1];

            // Elements 0, 1 and 2 are the current fish type, the count of that type and the count
            // of the next type. The header shows the two counts summed against the maximum.
            var fishTypeArr = FishManager.Instance.GetFishType();

            var fishTypeCur = fishTypeArr[0];
            var fishCurCount = fishTypeArr[1];
            var fishNextCount = fishTypeArr[2];
            var fishMaxCount = FishManager.Instance.GetFishMaxCount();

            curCountText.text = fishCurCount + fishNextCount + "/" + fishMaxCount;
            oneFishUpImage.sprite = fishSprites[fishTypeCur - 1];
            oneFishUpCount.text = "x" + fishCurCount;

            twoFishUpImage1.sprite = fishSprites[fishTypeCur - 1];
            twoFishUpImage2.sprite = fishSprites[fishTypeCur];

            twoFishUpCount1.text = "x" + fishCurCount;
            twoFishUpCount2.text = "x" + fishNextCount;

            oneFishDownImage.sprite = fishSprites[fishTypeCur - 1];
            twoFishDownImage1.sprite = fishSprites[fishTypeCur - 1];
            twoFishDownImage2.sprite = fishSprites[fishTypeCur];

            kuochongCurText.text = fishMaxCount.ToString();
            kuochongNextText.text = (fishMaxCount + 10).ToString();

            buyPrice.text = Conversion.StringUnit(xiaohaoCount);

            var isInUpgrade = FishManager.Instance.CheckIsInUpgrade();

            // There are three layouts. While FishManager reports an upgrade, the lower panel shows
            // expansion and the upper icon switches to the next type. Otherwise, if the current
            // fish fill the maximum or any next-type fish exist, both panels switch to the
            // two-type view and the title changes. In every other case the default single-fish
            // view stays.
            if (isInUpgrade)
            {
                oneFishDownTrans.gameObject.SetActive(false);
                kuochongTrans.gameObject.SetActive(true);
                downTitle.text = "扩充鱼群数量";

                oneFishUpImage.sprite = fishSprites[fishTypeCur];
                oneFishUpCount.text = "x" + fishNextCount;
            }
            else if (fishCurCount == fishMaxCount || fishNextCount > 0)
            {
                oneFishUpTrans.gameObject.SetActive(false);
                twoFishUpTrans.gameObject.SetActive(true);

                oneFishDownTrans.gameObject.SetActive(false);
                twoFishDownTrans.gameObject.SetActive(true);

                downTitle.text = "升级";
            }

            // The hint finger shows only before the first purchase, while the saved fishCount is
            // still 1.
            content.Find("finger").gameObject.SetActive(fishCount == 1);

            buyBtn.onClick.RemoveAllListeners();
            buyBtn.onClick.AddListener(() =>
            {
                HapticManager.Instance.ButtonHaptic();
                // UseMoney returns whether the charge succeeded; on failure nothing else in this
                // branch runs, and a tip and the money popup are shown instead.
                if (MoneyManager.Instance.UseMoney(xiaohaoCount))
                {
                    if (FishManager.Instance.CheckCouldGenerateFish())
                    {
                        FishManager.Instance.GenerateFish(1);
                    }

                    // fishCount rises even when no fish could be generated, so the next purchase
                    // still moves to the next price.
                    PlayerPrefs.SetInt("fishCount", fishCount + 1);
                    TopManager.Instance.UpdateCount();

                    LoadData();

                    TaskManager.Instance.UpdateTask();

                    // At guide step 3, a purchase moves the guide to step 4 and closes the popup
                    // through the back button's own handler, which also lowers popCount.
                    if (PlayerPrefs.GetInt("guideIndex", 0) == 3)
                    {
                        GuideManager.Instance.ShowGuide("guide4");
                        PlayerPrefs.SetInt("guideIndex", 4);
                        backBtn.onClick.Invoke();
                    }

                    TTADManager.Instance.BuildingUpgrade("鱼群数量", fishCount+1);

                    FishManager.Instance.UpdateFishSkin();
                    // isInUpgrade was read when this LoadData ran, before the purchase, so it
                    // reflects the state the player bought from.
                    if (!isInUpgrade)
                    {
                        FishManager.Instance.FlyFish();
                    }
                }
                else
                {
                    TipPop.GenerateTip("金币不足!",0.5f);
                    BuffManager.Instance.OpenMoneyPop();
                }
            });
        }
    }

    private void Update()
    {
        // Pressing F applies the same counter increase, fish generation and refreshes as a
        // purchase, but charges nothing and skips the CheckCouldGenerateFish test.
        if (Input.GetKeyDown(KeyCode.F))
        {
            PlayerPrefs.SetInt("fishCount", PlayerPrefs.GetInt("fishCount",1)+1);
            TopManager.Instance.UpdateCount();
            FishManager.Instance.GenerateFish(1);
            TaskManager.Instance.UpdateTask();
            FishManager.Instance.UpdateFishSkin();
        }
    }

    /// <summary>
    /// Runs action once after the given number of seconds, as a coroutine started on this
    /// component.
    /// </summary>
    IEnumerator Delay(float time ,Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }
}
