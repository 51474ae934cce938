/*
 * Spawns collectable buff objects on timers at random points between two scene markers and keeps
 * them in buffTransList. Init schedules the first spawn of buffs 2 to 5. AddBuffGo schedules a
 * respawn 180 s later for a given type, and RemoveBuffGo takes an object out of the list and
 * destroys it. The first spawn also shows a one-time tip, with a flag saved in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class WaterBuffManager : MonoBehaviour
{
    static WaterBuffManager instance;
    public static WaterBuffManager Instance { get => instance; }


    int[] firstTime;
    int[] secondTime;
    public GameObject[] buffGos;

    [HideInInspector]
    public List<Transform> buffTransList;

    public Transform buffFill;

    string[] typeStr;
    Transform leftPos;
    Transform rightPos;

    private void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        buffTransList = new List<Transform>();
        // Indexed like typeStr and buffGos; entries 0 and 1 go unused by Init because its loop
        // starts at 2.
        firstTime = new int[] { 0, 0, 60, 120, 180, 240 };
        secondTime = new int[] { 180, 180, 180, 180, 180, 180 };
        typeStr = new string[] { "guoshi", "tougu", "woniu", "diamond", "yurou", "gold" };
        leftPos = GameObject.Find("BuffPosLeft").transform;
        rightPos = GameObject.Find("BuffPosRight").transform;


        for (int i = 2; i < buffGos.Length; i++)
        {
            InitBuffGo(i);
        }
    }

    IEnumerator AddBuffIe(int index,int time)
    {
        yield return new WaitForSeconds(time);

        //提示
        if (PlayerPrefs.GetInt("waterBuffTip", 0)==0)
        {
            PlayerPrefs.SetInt("waterBuffTip", 1);
            Transform tip = GameObject.Find("Canvas").transform.Find("waterBuffTip");
            tip.gameObject.SetActive(true);
            tip.DOScale(0, 0.5f).From();
            StartCoroutine(Delay(2, () => 
            {
                tip.gameObject.SetActive(false);
            }));
        }

        Transform trans = Instantiate(buffGos[index]).transform;
        trans.GetComponent<WaterBuffCell>().type = typeStr[index];
        Vector3 pos = GetBirthPos();
        trans.position = new Vector3(pos.x,trans.position.y,pos.z);
        buffTransList.Add(trans);
        // Turns 5 degrees every 0.5 s, adding up on each loop, with no end.
        trans.DORotate(trans.eulerAngles + new Vector3(0, 5, 0), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
    }
    void InitBuffGo(int index)
    {
        int time = firstTime[index];
        // Before the tip has been shown, the first spawn waits 60 s longer, and buffs above index
        // 2 wait another 90 s: index 3 waits 120 + 60 + 90 = 270 s instead of 120.
        if (PlayerPrefs.GetInt("waterBuffTip", 0) == 0)
        {
            time += 60;
            if (index>2)
            {
                time += 90;
            }
        }
        StartCoroutine(AddBuffIe(index, time));
    }
    public void AddBuffGo(string type)
    {
        int i = GetGoIndex(type);
        StartCoroutine(AddBuffIe(i, secondTime[i]));
    }

    int GetGoIndex(string type)
    {
        Dictionary<string, int> dic = new Dictionary<string, int>();
        dic.Add("gold", 5);
        dic.Add("yurou", 4);
        dic.Add("diamond", 3);
        dic.Add("woniu", 2);
        dic.Add("tougu", 1);
        dic.Add("guoshi", 0);
        // Keys match typeStr; a type not in the table throws.
        return dic[type];
    }

    public void RemoveBuffGo(Transform trans)
    {
        if (trans==null)
        {
            return;
        }
        buffTransList.Remove(trans);
        Destroy(trans.gameObject);
    }

    Vector3 GetBirthPos()
    {
        Vector3 range = rightPos.position - leftPos.position;
        // Picks a point inside the box spanned by the two markers on x and z; the caller keeps the
        // prefab's own y.
        return leftPos.position + new Vector3(Random.Range(0, range.x), 0, Random.Range(0, range.z));
    }



    IEnumerator Delay(float time,System.Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }
}
