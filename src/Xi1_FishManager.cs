/*
 * Holds the list of live fish as a scene singleton and resizes the school by the gate operations:
 * adding through the flock, multiplying, removing from the end, or dividing. Start seeds one fish.
 */
using System.Collections.Generic;
using CloudFine.FlockBox;
using UnityEngine;

public class Xi1_FishManager : MonoBehaviour
{
    static Xi1_FishManager instance;
    public static Xi1_FishManager Instance
    {
        get { return instance; }
    }
    public FlockBox flockBox;
    [HideInInspector]
    public List<Transform> allFish;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        allFish = new List<Transform>();

        GenerateFish(1);
    }

    public void GenerateFish(int count)
    {
        List<Transform> fishs = flockBox.GenerateFishXi1(count);
        allFish.AddRange(fishs);

        // Swaps the flock's own FishCell for Xi1_FishCell so the fish react to seaweed.
        for (int i = 0; i < fishs.Count; i++)
        {
            Destroy(fishs[i].GetComponent<FishCell>());
            fishs[i].gameObject.AddComponent<Xi1_FishCell>();
        }
    }

    public void ChengFish(int cheng)
    {
        // Captured first so that each pass adds the original count: 3 fish with x2 add 3 once,
        // giving 6.
        int originCount = allFish.Count;

        for (int i = 1; i < cheng; i++)
        {
            GenerateFish(originCount);
        }
    }

    public void JianFish(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // At least one fish is always kept.
            if (allFish.Count <= 1)
            {
                return;
            }
            Transform tempTran = allFish[allFish.Count - 1];
            allFish.Remove(tempTran);
            Destroy(tempTran.gameObject);
        }
    }

    public void ChuFish(int chu)
    {
        // Keeps count / chu fish using integer division: 7 fish with /3 keep 2, so 5 are removed.
        int jianCount = allFish.Count - (allFish.Count / chu);
        JianFish(jianCount);
    }
}
