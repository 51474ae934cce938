/*
 * Singleton that spawns gold pickups around a transform.
 */
using UnityEngine;
using DG.Tweening;

public class EnemyManager : MonoBehaviour {

    static EnemyManager instance;
    public static EnemyManager Instance { get { return instance; } }

    public GameObject goldGo;

    private void Awake()
    {
        instance = this;
    }

    public void GenerateGold(float goldCount, Transform enemy)
    {
        // Range(4,7) gives 4 to 6 and the loop is inclusive, so 5 to 7 coins spawn. Each starts
        // 0.5 above the enemy, slides up to 1 unit sideways over 1 s, and is worth goldCount ±5%,
        // so 95 to 105 for 100.
        int lastCoin = Random.Range(4,7);
        for (int i = 0; i <=lastCoin;i++)
        {
            Transform tempGold = Instantiate(goldGo).transform;
            tempGold.position = enemy.position + Vector3.up * 0.5f;
            tempGold.DOMove(tempGold.position + new Vector3(Random.Range(-1.0f, 1), 0, Random.Range(-1.0f, 1)),1);
            tempGold.GetComponent<GoldCell>().moneyCount = goldCount * Random.Range(0.95f, 1.05f);
        }
    }

}
