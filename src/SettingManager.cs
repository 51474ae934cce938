/*
 * Wires the settings pop-up. Init finds the UI by path under Canvas/Pop/SettingPop and replaces
 * the listeners on five buttons. Music and haptic are stored as PlayerPrefs ints, 1 for on and 2
 * for off, defaulting to 1. Each toggle rewrites its key and refreshes the on/off icons, and music
 * also tells AudioManager to update. Two buttons open external pages in the browser. OpenSetting
 * and CloseSetting use the fields cached by Init, so Init must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SettingManager : MonoBehaviour
{
    private static SettingManager instance;
    public static SettingManager Instance
    {
        get { return instance; }
    }
    Transform settingUi;

    Transform content;
    Button backBtn;
    Button musicBtn;
    Button hapticBtn;
    Button yinsiBtn;
    Button tiaokuanBtn;
    private void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        settingUi = GameObject.Find("Canvas").transform.Find("Pop").Find("SettingPop");
        content = settingUi.Find("content");
        backBtn = content.Find("back").GetComponent<Button>();
        musicBtn = content.Find("music").Find("Button").GetComponent<Button>();
        hapticBtn = content.Find("haptic").Find("Button").GetComponent<Button>();
        yinsiBtn = content.Find("yinsi").GetComponent<Button>();
        tiaokuanBtn = content.Find("tiaokuan").GetComponent<Button>();


        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(()=> {
            HapticManager.Instance.ButtonHaptic();
            CloseSetting();
        });

        musicBtn.onClick.RemoveAllListeners();
        musicBtn.onClick.AddListener(() => {
            HapticManager.Instance.ButtonHaptic();
            // Any value other than 1 counts as off, and the toggle always writes 1 or 2.
            if (PlayerPrefs.GetInt("music", 1) == 1)
            {
                PlayerPrefs.SetInt("music", 2);
            }
            else
            {
                PlayerPrefs.SetInt("music", 1);
            }
            UpdateUi();
            AudioManager.Instance.UpdateBgm();
        });

        hapticBtn.onClick.RemoveAllListeners();
        hapticBtn.onClick.AddListener(() => {
            // Feedback is given before the toggle, so it reflects the old haptic setting.
            HapticManager.Instance.ButtonHaptic();
            if (PlayerPrefs.GetInt("haptic", 1) == 1)
            {
                PlayerPrefs.SetInt("haptic", 2);
            }
            else
            {
                PlayerPrefs.SetInt("haptic", 1);
            }

            UpdateUi();
        });

        yinsiBtn.onClick.RemoveAllListeners();
        yinsiBtn.onClick.AddListener(() => {
            HapticManager.Instance.ButtonHaptic();
            Application.OpenURL("https://ohayoo.cn/game_sdk/fe/clauseNew?game=%E8%BF%99%E7%89%87%E9%B1%BC%E5%A1%98%E6%88%91%E6%89%BF%E5%8C%85%E4%BA%86&company=Example%20Games%20Studio&register_address=Example%20Street%201&update_date=2021-7-10&valid_date=2021-7-20");
        });

        tiaokuanBtn.onClick.RemoveAllListeners();
        tiaokuanBtn.onClick.AddListener(() => {
            HapticManager.Instance.ButtonHaptic();
            Application.OpenURL("https://ohayoo.cn/game_sdk/fe/dealNew?game=%E8%BF%99%E7%89%87%E9%B1%BC%E5%A1%98%E6%88%91%E6%89%BF%E5%8C%85%E4%BA%86&company=Example%20Games%20Studio");
        });

        UpdateUi();
    }

    public void OpenSetting()
    {
        settingUi.gameObject.SetActive(true);
        // From() tweens from scale 0 back to the current scale, which CloseSetting leaves at one.
        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
    }

    private void CloseSetting()
    {
        // Restored to one so the next From() tween ends at full size even if the pop-up was closed
        // mid-animation.
        content.localScale = Vector3.one;
        settingUi.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows exactly one of the open and close icons for each setting.
    /// </summary>
    private void UpdateUi()
    {
        bool musicBool = PlayerPrefs.GetInt("music", 1) == 1;
        bool hapticBool = PlayerPrefs.GetInt("haptic", 1) == 1;
        
        content.Find("music").Find("open").gameObject.SetActive(musicBool);

        content.Find("music").Find("close").gameObject.SetActive(!musicBool);

        content.Find("haptic").Find("open").gameObject.SetActive(hapticBool);

        content.Find("haptic").Find("close").gameObject.SetActive(!hapticBool);
    }

}
