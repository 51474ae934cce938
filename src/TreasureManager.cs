using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts the treasures won in battle (PlayerPrefs "treasureCount"); the top bar's gift shows the
/// count while any is held.
/// </summary>
public class TreasureManager : MonoBehaviour
{
    static TreasureManager instance;
    public static TreasureManager Instance { get { return instance; } }

    Transform gift;

    void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        gift = GameObject.Find("Canvas").transform.Find("Top").Find("gift");
        UpdateCount();
    }

    /// <summary>
    /// Only saves; the gift is refreshed by UpdateCount, which battle calls after the settle or a retreat.
    /// </summary>
    public void GetTreasure()
    {
        PlayerPrefs.SetInt("treasureCount", PlayerPrefs.GetInt("treasureCount", 0) + 1);
    }

    public void UpdateCount()
    {
        int count = PlayerPrefs.GetInt("treasureCount", 0);
        gift.gameObject.SetActive(count > 0);
        gift.Find("count").GetComponent<Text>().text = count.ToString();
    }
}
