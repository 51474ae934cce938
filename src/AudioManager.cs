using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AudioManager : MonoBehaviour {
    public GameObject audioSource;

    public AudioClip bgmPlay;
    public AudioClip bgmReadyBattle;
    public AudioClip bgmBattle;
    public AudioClip clickBtn;
    public AudioClip taskFinish;
    public AudioClip getMoney;
    public AudioClip getDiamond;
    public AudioClip dropWater;
    public AudioClip magic;
    public AudioClip fulu;
    public AudioClip merge;

    public AudioClip pikan;
    public AudioClip shootWuli;
    public AudioClip shootMofa;
    public AudioClip startBattle;
    public AudioClip winBattle;
    public AudioClip failBattle;
    public AudioClip baozha;
    public AudioClip eat;
    public AudioClip chuizi;
    public AudioClip huifu;
    public AudioClip bingdong;
    public AudioClip xuanyun;
    public AudioClip huoyan;

    static AudioManager instance;
    public static AudioManager Instance { get { return instance; } }

    bool pikanCd;
    bool shootWuliCd;
    bool shootMofaCd;
    bool baozhaCd;
    bool eatCd;
    bool huifuCd;
    bool huoyanCd;
    bool xuanyunCd;

    AudioSource bgmAudio;
    [HideInInspector]
    public int bgmIndex;
    /// <summary>
    /// Background music starts as soon as the manager wakes.
    /// </summary>
    private void Awake()
    {
        instance = this;
        UpdateBgm();
        // A true flag means that sound may play; it goes false for 0.2 s after playing to limit
        // repeats.
        pikanCd = true;
        shootWuliCd = true;
        shootMofaCd = true;
        baozhaCd = true;
        eatCd = true;
        huifuCd = true;
        huoyanCd = true;
        xuanyunCd = true;
    }

    public void PlayAudio(string name)
    {
        // PlayerPrefs "music" (default 1) mutes all effects when not 1.
        if (PlayerPrefs.GetInt("music", 1) != 1)
            return;
        // Throttled sounds are dropped while their flag is false.
        if (name == "劈砍" && !pikanCd || name == "射击物理" && !shootWuliCd || name == "射击魔法" && !shootMofaCd || name == "爆炸"&& !baozhaCd || name == "eat"&& !eatCd || name == "恢复"&& !huifuCd || name == "火焰"&& !huoyanCd||name== "眩晕"&&!xuanyunCd )
        {
            return;
        }
        else
        {
           // Each effect plays on its own copy of the audioSource prefab, destroyed after 5 s;
           // longer clips are cut off.
           GameObject go = Instantiate(audioSource, transform);

            AudioSource a = go.GetComponent<AudioSource>();
            if (name == "按钮点击")
            {
                a.clip = clickBtn;
                a.volume = 1;
            }
            else if(name == "任务完成")
            {
                a.clip = taskFinish;
                a.volume = 0.8f;
            }
            else if(name == "获得金币")
            {
                a.clip = getMoney;
                a.volume = 1;
            }
            else if(name == "获得钻石")
            {
                a.clip = getDiamond;
                a.volume = 1;
            }
            else if (name == "落水")
            {
                a.clip = dropWater;
                a.volume = 1;
                a.pitch = 0.8f;
            }
            else if(name=="鱼落水")
            {
                a.clip = dropWater;
                a.volume = 0.75f;
                a.pitch = 1.3f;
            }
            else if(name=="魔法")
            {
                a.clip = magic;
                a.volume = 1;
            }
            else if(name=="俘虏")
            {
                a.clip = fulu;
                a.volume = 1;
            }
            else  if (name == "合成")
            {
                a.clip = merge;
                a.volume = 1;
            }
            else if (name == "开战")
            {
                a.clip = startBattle;
                a.volume = 1;
            }
            else if (name == "战斗胜利")
            {
                a.clip = winBattle;
                a.volume = 1;
            }
            else if (name == "战斗失败")
            {
                a.clip = failBattle;
                a.volume = 1;
            }
            else if (name == "劈砍")
            {
                a.clip = pikan;
                a.volume = 1;
                a.pitch = Random.Range(0.8f, 1.2f);
                pikanCd = false;
                StartCoroutine(AudioCd(name));
            }
            else if(name== "锤子")
            {
                a.clip = chuizi;
                a.volume = 0.75f;
                a.pitch = Random.Range(1.1f, 1.2f);
            }
            else if (name == "射击物理")
            {
                a.clip = shootWuli;
                a.volume = 1;
                a.pitch = Random.Range(0.8f, 1.0f);
                shootWuliCd = false;
                StartCoroutine(AudioCd(name));
            }
            else if (name == "射击物理大")
            {
                a.clip = shootWuli;
                a.volume = 1;
                a.pitch = 1.2f;
            }
            else if(name == "冰冻")
            {
                a.clip = bingdong;
                a.volume = 1;
                a.pitch = 1.0f;
            }
            else if (name == "射击魔法")
            {
                a.clip = shootMofa;
                a.volume = 1;
                a.pitch = Random.Range(0.8f, 1.2f);
                shootMofaCd = false;
                StartCoroutine(AudioCd(name));
            }
            else if (name == "爆炸")
            {
                a.clip = baozha;
                a.volume = 1;
                a.pitch = Random.Range(0.8f, 1.2f);
                baozhaCd = false;
                StartCoroutine(AudioCd(name));
            }
            else if (name == "eat")
            {
                a.clip = eat;
                a.volume = 1;
                a.pitch = Random.Range(0.8f, 1.2f);
                eatCd = false;
                StartCoroutine(AudioCd(name));
            }
            else if(name =="火焰")
            {
                a.clip = huoyan;
                a.volume = 1;
                a.pitch = Random.Range(0.9f, 1.1f);
                huoyanCd = false;
                StartCoroutine(AudioCd(name));
            }
            else if(name == "恢复")
            {
                a.clip = huifu;
                a.volume = 1;
                a.pitch = 0.9f;
                huifuCd = false;
                StartCoroutine(AudioCd(name));
            }
            else if (name == "大恢复")
            {
                a.clip = huifu;
                a.volume = 1;
                a.pitch = 1.1f;
            }
            else if(name =="眩晕")
            {
                a.clip = xuanyun;
                a.volume = 0.7f;
                xuanyunCd = false;
                StartCoroutine(AudioCd(name));
            }
            else
            {
                // Unknown names return after instantiating, so that copy is never destroyed.
                return;
            }
            a.Play();
            Destroy(go, 5);
        }
    }

    /// <summary>
    /// Restores the flag for the given name after 0.2 s.
    /// </summary>
    IEnumerator AudioCd(string name)
    {
        yield return new WaitForSeconds(0.2f);
        if (name == "劈砍")
        {
            pikanCd = true;
        }
        else if (name == "射击物理")
        {
            shootWuliCd = true;
        }
        else if (name == "射击魔法")
        {
            shootMofaCd = true;
        }
        else if (name == "爆炸")
        {
            baozhaCd = true;
        }
        else if (name == "eat")
        {
            eatCd = true;
        }
        else if (name == "恢复")
        {
            huifuCd = true;
        }
        else if (name == "火焰")
        {
            huoyanCd = true;
        }
        else if (name == "眩晕")
        {
            xuanyunCd = true;
        }
    }

    public void UpdateBgm()
    {
        if(bgmAudio==null)
        {
            GameObject go = Instantiate(audioSource, transform);
            bgmAudio = go.GetComponent<AudioSource>();
            bgmAudio.loop = true;
        }
        // Always resets to bgmPlay; when "music" is off it still plays, only muted.
        bgmAudio.clip = bgmPlay;
        bgmAudio.volume = 1;
        bgmAudio.Play();
        if (PlayerPrefs.GetInt("music", 1) != 1)
        {
            bgmAudio.mute = true;
            return;
        }
        else
        {
            bgmAudio.mute = false;
        }
    }

    /// <summary>
    /// Unknown scene names restart the current clip from the beginning.
    /// </summary>
    public void ChangeBgm(string sceneName)
    {
        if (bgmAudio == null)
            return;
        if (sceneName == "鱼塘")
        {
            bgmAudio.clip = bgmPlay;
        }
        else if (sceneName == "准备战斗")
        {
            bgmAudio.clip = bgmReadyBattle;
        }
        else if (sceneName == "战斗")
        {
            bgmAudio.clip = bgmBattle;
        }
        bgmAudio.Play();
    }

    public bool CheckInBattle()
    {
        // Battle is decided by player X beyond 45.
        return PlayerControl.Instance.transform.position.x > 45;
    }

    public void HideBgm()
    {
        bgmAudio.mute = true;
    }
}
