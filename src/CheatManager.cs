/*
 * Wires seven debug buttons to handlers that call shared singleton managers. The buttons are found
 * by child name under this object. The handlers raise or lower yutang by one, regenerate seaweed,
 * grant fixed gold, diamond and bone amounts, or set ruqinLevel from a child input field. Start
 * needs every named child to exist and to hold a Button, or the lookup throws.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CheatManager : MonoBehaviour
{
    Button yutangUpBtn;
    Button yutangDownBtn;
    Button shuicaoBtn;
    Button goldBtn;
    Button diamondBtn;
    Button boneBtn;
    Button levelBtn;
    void Start()
    {
        yutangUpBtn = transform.Find("yutangUp").GetComponent<Button>();
        yutangDownBtn = transform.Find("yutangDown").GetComponent<Button>();
        shuicaoBtn = transform.Find("shuicao").GetComponent<Button>();
        goldBtn = this.transform.Find("gold").GetComponent<Button>();
        diamondBtn = transform.Find("diamond").GetComponent<Button>();
        boneBtn = this.transform.Find("bone").GetComponent<Button>();
        levelBtn = transform.Find("level").GetComponent<Button>();

        // Removing listeners first leaves each button with only the handler added here.
        yutangUpBtn.onClick.RemoveAllListeners();
        yutangUpBtn.onClick.AddListener(
            () =>
            {
                OnUpBtn();
            });
        yutangDownBtn.onClick.RemoveAllListeners();
        yutangDownBtn.onClick.AddListener(
            () =>
            {
                OnDownBtn();
            });
        shuicaoBtn.onClick.RemoveAllListeners();
        shuicaoBtn.onClick.AddListener(
            () =>
            {
                OnShuicaoBtn();
            });
        goldBtn.onClick.RemoveAllListeners();
        goldBtn.onClick.AddListener(
            () =>
            {
                OnGoldBtn();
            });
        diamondBtn.onClick.RemoveAllListeners();
        diamondBtn.onClick.AddListener(
            () =>
            {
                OnDiamondBtn();
            });
        boneBtn.onClick.RemoveAllListeners();
        boneBtn.onClick.AddListener(
            () =>
            {
                OnBoneBtn();
            });
        levelBtn.onClick.RemoveAllListeners();
        levelBtn.onClick.AddListener(
            () =>
            {
                OnLevelBtn();
            });
    }

    private void OnUpBtn()
    {
        YutangManager.Instance.YutangUp(1);
    }

    private void OnDownBtn()
    {
        // Lowering reuses YutangUp with a negative step.
        YutangManager.Instance.YutangUp(-1);
    }

    private void OnShuicaoBtn()
    {
        SeaweedManager.Instance.ReGenerateSeaweed();
    }

    private void OnGoldBtn()
    {
        MoneyManager.Instance.GetMoney(100000000);
    }
    private void OnDiamondBtn()
    { 
        MoneyManager.Instance.GetDiamond(1000);
    }
    private void OnBoneBtn()
    {
        MoneyManager.Instance.GetBone(2000);
    }
    private void OnLevelBtn()
    {
        int value;
        // Only a whole-number entry is accepted, read from the first InputField found among the
        // children.
        if(int.TryParse(GetComponentInChildren<InputField>().text, out value))
        {
            PlayerPrefs.SetInt("ruqinLevel", value);
            // After the new level is stored, the fish are cleared and rebuilt, and only then is
            // the level progress info refreshed.
            FormatManager.Instance.ClearAllFish();
            FormatManager.Instance.InitFish();
            RuqinManager.Instance.UpdateLevelProInfo();
        }
        else
        {
            // Non-numeric or empty input leaves the stored level unchanged and shows a tip
            // instead.
            TipPop.GenerateTip("格式不对", 0.5f);
        }
    }
}
