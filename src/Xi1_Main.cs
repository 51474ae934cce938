/*
 * Scene singleton that plays sound effects and, when E is pressed, runs the ending, in which the
 * fish line up between pos1 and pos2 and then swim forward with eating sounds. PlayAudio spawns a
 * copy of the audioSource prefab for each call, so sounds can overlap.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Xi1_Main : MonoBehaviour
{
    static Xi1_Main instance;
    public static Xi1_Main Instance
    {
        get { return instance; }
    }
    public Transform pos1;
    public Transform pos2;
    public AudioClip defen;
    public AudioClip jianfen;
    public AudioClip eat;
    public GameObject audioSource;

    public GameObject[] leavesPs;

    void Awake()
    {
        instance = this;
    }

    void GameEnd()
    {
        int count = Xi1_FishManager.Instance.allFish.Count;
        float distance = 2;
        // Left end of a row centred between pos1 and pos2; count / 2 is integer division, so with
        // 5 fish the row runs from 4 units left of centre to 4 units right.
        Vector3 pos = (pos1.position + pos2.position) / 2 - Vector3.right * (count / 2 * distance);

        for (int i = 0; i < count; i++)
        {
            Transform fish = Xi1_FishManager.Instance.allFish[i];
            fish.GetComponent<Rigidbody>().isKinematic = true;

            // Fish are spaced 2 units along right, at height 0.4 and 20 units behind the row
            // centre.
            Vector3 endPos = new Vector3(pos.x, 0.4f, pos.z) + (Vector3.right * distance * i) - (Vector3.forward * 20);
            fish.forward = endPos - fish.position;
            Camera.main.DOFieldOfView(55, 0.7f);
            // Each fish moves into the row over 1 second, then 150 units forward over 2 seconds,
            // and only then is handed back to physics.
            fish.DOMove(endPos, 1).OnComplete(() =>
            {
                fish.forward = Vector3.forward;
                StartCoroutine(PlayEatAudio());
                fish.DOMove(fish.position + Vector3.forward * 150, 2).OnComplete(() =>
                {
                    fish.GetComponent<Rigidbody>().isKinematic = false;
                    StartCoroutine(PlayEatAudio());
                });
            });
        }
    }
    IEnumerator PlayEatAudio()
    {
        yield return new WaitForSeconds(0.2f);

        // After 0.2 seconds, plays 22 quick clips 0.01 to 0.03 seconds apart; this is started for
        // each fish at the end of both moves.
        for (int i = 0; i < 22; i++)
        {
            yield return new WaitForSeconds(Random.Range(0.01f, 0.03f));
            PlayAudio("吃草");
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.E))
        {
            GameEnd();
        }
    }

    public void PlayAudio(string name)
    {
        GameObject audioGo = Instantiate(audioSource, transform);
        AudioSource audioSc = audioGo.GetComponent<AudioSource>();
        if (name == "得分")
        {
            audioSc.clip = defen;
            audioSc.volume = 1;
        }
        else if (name == "减分")
        {
            audioSc.clip = jianfen;
            audioSc.volume = 1;
        }
        else if (name == "吃草")
        {
            audioSc.clip = eat;
            audioSc.volume = 1;
        }
        else
        {
            // An unknown name returns before anything plays.
            return;
        }

        audioSc.Play();
        // Removes the copy after 5 seconds.
        Destroy(audioGo, 5);
    }
}
