using UnityEngine;

/// <summary>
/// The start of the main scene. Holds the open-popup count (the player takes no drag while it is
/// above 0), the flock leader and the leaf effects, and runs every manager's Init once, after every
/// Awake, in the order their reads fix; then the player's input and the offline reward.
/// </summary>
public class MainManager : MonoBehaviour
{
    private static MainManager instance;
    public static MainManager Instance => instance;

    [HideInInspector]
    public int popCount;
    public Transform flockLeader;
    public GameObject[] leavesPs;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // The tables come first: every other Init copies them.
        GameData.Instance.Init();
        TrainData.Instance.Init();
        // The buff flags are read by the worker and boatman loops, by eating and by BuildManager.
        BuffManager.Instance.Init();
        SettingManager.Instance.Init();
        BuildManager.Instance.Init();
        SeaweedManager.Instance.Init();
        YutangManager.Instance.Init();
        FishManager.Instance.Init();
        GuanliManager.Instance.Init();
        TopManager.Instance.Init();
        TaskManager.Instance.Init();
        WalkManManager.Instance.Init();
        BoatManManager.Instance.Init();
        WaterBuffManager.Instance.Init();
        ShopManager.Instance.Init();
        FishBookManager.Instance.Init();
        RuqinManager.Instance.Init();
        FormatManager.Instance.Init();
        BarrackManager.Instance.Init();
        TrainManager.Instance.Init();
        RuqinGuideManager.Instance.Init();
        GuideManager.Instance.Init();
        TreasureManager.Instance.Init();

        PlayerControl.Instance.PlayerInit();
        OfflineManager.Instance.OpenOfflinePop();
    }
}
