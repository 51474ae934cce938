/*
 * Central sound player, reached through the static Instance that Awake sets. PlayAudio maps a name
 * to one of the serialized clips, spawns a copy of the audioSource prefab under this object for
 * that single sound, and destroys the copy five seconds later. A PlayerPrefs "music" value other
 * than 1 silences effects and mutes the looping background source. Eight frequently triggered
 * names have a cooldown: playing one clears its flag, and AudioCd sets it back 0.2 s later, so
 * repeats inside that window are dropped. UpdateBgm builds the single background source, and
 * ChangeBgm swaps its clip by scene name.
 */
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

    /// <summary>
    /// Set in Awake, so the last AudioManager to wake becomes the instance.
    /// </summary>
    static AudioManager instance;
    public static AudioManager Instance { get { return instance; } }

    /// <summary>
    /// Cooldown flags, true while that sound may play; PlayAudio clears one and AudioCd restores
    /// it.
    /// </summary>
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
    /// UpdateBgm runs here so background music starts as soon as the manager exists. The cooldown
    /// flags must start true, because bools default to false and those sounds could then never
    /// play.
    /// </summary>
    private void Awake()
    {
        instance = this;
        UpdateBgm();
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
        // Effects are skipped entirely unless the "music" preference is 1, which is also its value
        // when it has never been saved.
        if (PlayerPrefs.GetInt("music", 1) != 1)
            return;
        // Drops a call whose name is still cooling down; && binds tighter than ||, so each name is
        // paired with its own flag.
        if (name == "劈砍" && !pikanCd || name == "射击物理" && !shootWuliCd || name == "射击魔法" && !shootMofaCd || name == "爆炸"&& !baozhaCd || name == "eat"&& !eatCd || name == "恢复"&& !huifuCd || name == "火焰"&& !huoyanCd||name== "眩晕"&&!xuanyunCd )
        {
            return;
        }
        else
        {
           // One temporary child per sound lets several clips overlap; GetComponent below needs
           // the prefab to carry an AudioSource.
           GameObject go = Instantiate(audioSource, transform);

            AudioSource source = go.GetComponent<AudioSource>();
            if (name == "按钮点击")
            {
                source.clip = clickBtn;
                source.volume = 1;
            }
            else if(name == "任务完成")
            {
                source.clip = taskFinish;
                source.volume = 0.8f;
            }
            else if(name == "获得金币")
            {
                source.clip = getMoney;
                source.volume = 1;
            }
            else if(name == "获得钻石")
            {
                source.clip = getDiamond;
                source.volume = 1;
            }
            else if (name == "落水")
            {
                source.clip = dropWater;
                source.volume = 1;
                // 落水 and 鱼落水 share dropWater and differ only in volume and pitch, 0.8 against 1.3.
                source.pitch = 0.8f;
            }
            else if(name=="鱼落水")
            {
                source.clip = dropWater;
                source.volume = 0.75f;
                source.pitch = 1.3f;
            }
            else if(name=="魔法")
            {
                source.clip = magic;
                source.volume = 1;
            }
            else if(name=="俘虏")
            {
                source.clip = fulu;
                source.volume = 1;
            }
            else  if (name == "合成")
            {
                source.clip = merge;
                source.volume = 1;
            }
            else if (name == "开战")
            {
                source.clip = startBattle;
                source.volume = 1;
            }
            else if (name == "战斗胜利")
            {
                source.clip = winBattle;
                source.volume = 1;
            }
            else if (name == "战斗失败")
            {
                source.clip = failBattle;
                source.volume = 1;
            }
            else if (name == "劈砍")
            {
                source.clip = pikan;
                source.volume = 1;
                // Each play gets a random pitch from 0.8 to 1.2, so rapid repeats vary.
                source.pitch = Random.Range(0.8f, 1.2f);
                pikanCd = false;
                // The flag was cleared just above; this coroutine restores it after 0.2 s.
                StartCoroutine(AudioCd(name));
            }
            else if(name== "锤子")
            {
                source.clip = chuizi;
                source.volume = 0.75f;
                source.pitch = Random.Range(1.1f, 1.2f);
            }
            else if (name == "射击物理")
            {
                source.clip = shootWuli;
                source.volume = 1;
                source.pitch = Random.Range(0.8f, 1.0f);
                shootWuliCd = false;
                StartCoroutine(AudioCd(name));
            }
            else if (name == "射击物理大")
            {
                // 射击物理大 reuses shootWuli at a fixed 1.2 pitch and has no cooldown, unlike 射击物理.
                source.clip = shootWuli;
                source.volume = 1;
                source.pitch = 1.2f;
            }
            else if(name == "冰冻")
            {
                source.clip = bingdong;
                source.volume = 1;
                source.pitch = 1.0f;
            }
            else if (name == "射击魔法")
            {
                source.clip = shootMofa;
                source.volume = 1;
                source.pitch = Random.Range(0.8f, 1.2f);
                shootMofaCd = false;
                StartCoroutine(AudioCd(name));
            }
            else if (name == "爆炸")
            {
                source.clip = baozha;
                source.volume = 1;
                source.pitch = Random.Range(0.8f, 1.2f);
                baozhaCd = false;
                StartCoroutine(AudioCd(name));
            }
            else if (name == "eat")
            {
                source.clip = eat;
                source.volume = 1;
                source.pitch = Random.Range(0.8f, 1.2f);
                eatCd = false;
                StartCoroutine(AudioCd(name));
            }
            else if(name =="火焰")
            {
                source.clip = huoyan;
                source.volume = 1;
                source.pitch = Random.Range(0.9f, 1.1f);
                huoyanCd = false;
                StartCoroutine(AudioCd(name));
            }
            else if(name == "恢复")
            {
                source.clip = huifu;
                source.volume = 1;
                source.pitch = 0.9f;
                huifuCd = false;
                StartCoroutine(AudioCd(name));
            }
            else if (name == "大恢复")
            {
                // 大恢复 reuses huifu at pitch 1.1 with no cooldown, while 恢复 uses 0.9 and is
                // rate-limited.
                source.clip = huifu;
                source.volume = 1;
                source.pitch = 1.1f;
            }
            else if(name =="眩晕")
            {
                source.clip = xuanyun;
                source.volume = 0.7f;
                xuanyunCd = false;
                StartCoroutine(AudioCd(name));
            }
            else
            {
                return;
            }
            source.Play();
            // The temporary source lives five seconds, so any clip longer than that is cut off
            // when the object is destroyed.
            Destroy(go, 5);
        }
    }

    /// <summary>
    /// Waits 0.2 s and then sets the flag for the given name back to true; a name not listed here
    /// does nothing.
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

    /// <summary>
    /// Creates the looping background source only on the first call, then restarts it with bgmPlay
    /// at full volume. The music preference sets mute rather than stopping playback, so the track
    /// keeps running while muted.
    /// </summary>
    public void UpdateBgm()
    {
        if(bgmAudio==null)
        {
            GameObject go = Instantiate(audioSource, transform);
            bgmAudio = go.GetComponent<AudioSource>();
            bgmAudio.loop = true;
        }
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
    /// Selects the clip for 鱼塘, 准备战斗 or 战斗; any other name keeps the current clip, and in either
    /// case Play restarts it from the beginning. Does nothing until UpdateBgm has built the source.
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

    /// <summary>
    /// True when the PlayerControl instance is past x = 45 in world space.
    /// </summary>
    public bool CheckInBattle()
    {
        return PlayerControl.Instance.transform.position.x > 45;
    }

    /// <summary>
    /// Mutes without stopping playback; a later UpdateBgm sets mute again from the preference.
    /// </summary>
    public void HideBgm()
    {
        bgmAudio.mute = true;
    }
}
