using UnityEngine;

/// <summary>
/// Vibrates the device for taps, hits, merges and bites while PlayerPrefs "haptic" is 1
/// (SettingManager's toggle). Taps and bites also play their sounds.
/// </summary>
public class HapticManager : MonoBehaviour
{
    static HapticManager instance;
    public static HapticManager Instance { get { return instance; } }

    void Awake()
    {
        instance = this;
    }

    public void ButtonHaptic()
    {
        AudioManager.Instance.PlayAudio("按钮点击");
        Vibrate();
    }

    public void AttackHaptic()
    {
        Vibrate();
    }

    public void MergeHaptic()
    {
        Vibrate();
    }

    public void FishHaptic()
    {
        AudioManager.Instance.PlayAudio("eat");
        Vibrate();
    }

    void Vibrate()
    {
        if (PlayerPrefs.GetInt("haptic", 1) == 1)
        {
            Handheld.Vibrate();
        }
    }
}
