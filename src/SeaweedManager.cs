/*
 * Builds the seaweed field and runs two queues that apply SeaweedCell's delayed saves and revive
 * steps one at a time. Init reads per-level stats from GameData and finds the scene anchors. It
 * then spawns the grid and starts both queue coroutines. ReGenerateSeaweed destroys the field,
 * spawns an upgraded one at full size and resets the revive queue. All stat arrays are indexed by
 * the "yutangLevel" PlayerPrefs value minus one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SeaweedManager : MonoBehaviour
{
    private static SeaweedManager instance;
    public static SeaweedManager Instance
    {
        get { return instance; }
    }

    public GameObject[] seaweed;
    Transform generatePos;
    Transform seaweedParent;
    float[] shuicaoExp;
    double[] shuicaoTizhong;
    double[] shuicaoHealth;
    public Material[] seaweedMat;

    [HideInInspector]
    public int reviveCount;

    [HideInInspector]
    public List<System.Action> seaweedSaveList;
    [HideInInspector]
    public List<System.Action> seaweedReviveList;

    private void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        shuicaoExp = GameData.Instance.shuicaoExp;
        shuicaoTizhong = GameData.Instance.shuicaoTizhong;
        shuicaoHealth = GameData.Instance.shuicaoHealth;
        generatePos = GameObject.Find("GeneratePos").transform;
        seaweedParent = GameObject.Find("SeaweedParent").transform;
        seaweedReviveList = new List<System.Action>();
        seaweedSaveList = new List<System.Action>();

        reviveCount = 0;
        GenerateSeaweed(false);
        StartCoroutine(SaveSeaweedIe());
        // Started by name so ClearReviveList can stop and restart it with the string overloads.
        StartCoroutine("SaveSeeweadReviveIe");


    }

    private void GenerateSeaweed(bool upgrade)
    { 
       
        int yutang = PlayerPrefs.GetInt("yutangLevel", 1);
        int matIndex = GetMatIndex();
        Material mat = seaweedMat[matIndex];
        Vector3 startPos = generatePos.position;
        float widthRange = 108;
        float heightRange = 137;        
        float positionXScale = 4.5f;     
        float positionZScale = 4f;
        // 108/4.5 gives 24 columns and 137/4 = 34.25 gives 35 rows, so 840 cells per field.
        for (int i = 0; i < widthRange / positionXScale; i++)
        {
            for (int j = 0; j < heightRange / positionZScale; j++)
            {
                // Offset by up to ±1 on x and z and up to 1 down on y, with a random yaw.
                Transform t = Instantiate(seaweed[Random.Range(0,seaweed.Length)], seaweedParent).transform;               
                t.position = startPos + new Vector3(i * positionXScale, 0, j * positionZScale) + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 0), Random.Range(-1f, 1f));
                t.eulerAngles = new Vector3(0, Random.Range(0, 360), 0);
                t.gameObject.AddComponent<SeaweedCell>();
                if (upgrade)
                {
                    t.GetComponent<SeaweedCell>().StopAllCoroutines();
                    t.GetComponent<SeaweedCell>().OnUpgrade();
                }
                // Key comes from grid position, so a regenerated field finds the same saved state
                // per cell.
                t.GetComponent<SeaweedCell>().Init("seaweed_" + i + "_" + j, shuicaoExp[yutang - 1], shuicaoTizhong[yutang - 1], shuicaoHealth[yutang - 1]);
                t.GetComponent<MeshRenderer>().material = mat;
            }
        }
        //清空末次复活队列
        if (upgrade)
        {
            // Drops revive actions that earlier cells queued, since the new cells start at full
            // size.
            ClearReviveList();
        }
        
    }

    /// <summary>
    /// 水草生命值
    /// </summary>
    /// <returns></returns>
    public double GetHealth()
    {
        int yutang = PlayerPrefs.GetInt("yutangLevel", 1);
        return shuicaoHealth[yutang - 1];      
    }

   
    /// <summary>
    /// 水草等级
    /// </summary>
    /// <returns></returns>
    public int GetMatIndex()
    {
        int matIndex = (PlayerPrefs.GetInt("yutangLevel", 1) % seaweedMat.Length) - 1;
        if (matIndex == -1)
        {
            matIndex = seaweedMat.Length - 1;
        }
        return matIndex;
    }

    /// <summary>
    /// 鱼塘升级 重新生成海草
    /// </summary>
    public void ReGenerateSeaweed()
    {
        DestroySeaweed();
        GenerateSeaweed(true);   
        // Reset after generation, so any increments during regeneration are discarded.
        reviveCount = 0;
    }

    private void DestroySeaweed()
    {
        for (int i = 0; i < seaweedParent.childCount; i++)
        {
            Destroy(seaweedParent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Runs one queued save per tick: 0.1 s on Android, 0.05 s elsewhere. A full field of 840 saves
    /// takes 84 s or 42 s to drain.
    /// </summary>
    IEnumerator SaveSeaweedIe()
    {
        while (true)
        {
            if (seaweedSaveList.Count > 0)
            {
                System.Action action = seaweedSaveList[0];
                seaweedSaveList.Remove(action);
                action();
            }
            if (Application.platform == RuntimePlatform.Android)
            {

                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                yield return new WaitForSeconds(0.05f);
            }
           
            
        }
    }

    /// <summary>
    /// Same one-per-tick pattern for revive steps, with a 0.03 s tick off Android.
    /// </summary>
    IEnumerator SaveSeeweadReviveIe()
    {
        while (true)
        {
            if (seaweedReviveList.Count > 0)
            {
                System.Action action = seaweedReviveList[0];
                seaweedReviveList.Remove(action);
                action();
            }
            if (Application.platform == RuntimePlatform.Android)
            {

                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                yield return new WaitForSeconds(0.03f);
            }
        }
    }

    /// <summary>
    /// Stops by name, swaps in an empty list and restarts the drain loop.
    /// </summary>
    public void ClearReviveList()
    {
        StopCoroutine("SaveSeeweadReviveIe");
        seaweedReviveList = new List<System.Action>();    
        StartCoroutine("SaveSeeweadReviveIe");
    }


}
