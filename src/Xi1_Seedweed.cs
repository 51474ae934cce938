/*
 * Fills two rectangular grids with random prefabs from seaweed at Start, parents each to
 * seaweedParent and adds Xi1_SeedCell so it reacts to contact. Columns are 4.5 apart along x and
 * rows 4 apart along z, starting from generatePos or generatePos2. Each instance is shifted by up
 * to 1 unit in x and z, sunk by up to 1 unit, and given a random whole-degree yaw from 0 to 359.
 */
using UnityEngine;

public class Xi1_Seedweed : MonoBehaviour {
    public Transform generatePos;
    public Transform generatePos2;

    public Transform seaweedParent;

    public GameObject[] seaweed;

    // Use this for initialization
    void Start () {
        GenerateSeaweed();
        GenerateSeaweedBoss();

    }

    void GenerateSeaweed()
    {
        Vector3 pos = generatePos.position;
        float width = 10 * 4.32f;
        float height = 465.80002f;
        float dis1 = 4.5f;
        float dis2 = 4;
        // The loop counts round the ratios up: 43.2 / 4.5 = 9.6 gives 10 columns and 465.8 / 4 =
        // 116.45 gives 117 rows, for 1170 instances.
        for (int j = 0; j < width / dis1; j++)
        {
            for (int i = 0; i < height / dis2; i++)
            {
                Transform tempSeaweed = Instantiate(seaweed[Random.Range(0, seaweed.Length)], seaweedParent).transform;
                tempSeaweed.position = pos + new Vector3(j * dis1, 0, i * dis2) + new Vector3(Random.Range(-1.0f, 1), Random.Range(-1, 0.0f), Random.Range(-1.0f, 1));
                tempSeaweed.eulerAngles = new Vector3(0, Random.Range(0, 360), 0);
                tempSeaweed.gameObject.AddComponent<Xi1_SeedCell>();
            }
        }

        
    }

    void GenerateSeaweedBoss()
    {
        Vector3 pos = generatePos2.position;
        float width = 10 * 8.0f;
        float height = 114.166664f;
        float dis1 = 4.5f;
        float dis2 = 4;
        // 80 / 4.5 ≈ 17.8 gives 18 columns and 114.17 / 4 ≈ 28.5 gives 29 rows, for 522 instances.
        for (int j = 0; j < width / dis1; j++)
        {
            for (int i = 0; i < height / dis2; i++)
            {
                Transform tempSeaweed = Instantiate(seaweed[Random.Range(0, seaweed.Length)], seaweedParent).transform;
                tempSeaweed.position = pos + new Vector3(j * dis1, 0, i * dis2) + new Vector3(Random.Range(-1.0f, 1), Random.Range(-1, 0.0f), Random.Range(-1.0f, 1));
                tempSeaweed.eulerAngles = new Vector3(0, Random.Range(0, 360), 0);
                tempSeaweed.gameObject.AddComponent<Xi1_SeedCell>();
            }
        }


    }
}
