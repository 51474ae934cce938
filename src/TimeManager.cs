/*
 * Stores when the app last quit or paused and derives the offline seconds from it; it also formats
 * second counts as clock strings. On start it runs two coroutines. One fetches the current time
 * from a web time service and resets the daily counters when the day changes. The other counts
 * play seconds in PlayerPrefs, split into battle and non-battle time, and notifies TTADManager
 * each whole minute. Timestamps come from UnbiasedTime and are stored as DateTime.ToBinary
 * strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//得到离线时间
public class TimeManager : MonoBehaviour
{
    static TimeManager instance;
    public static TimeManager Instance { get { return instance; } }
    
    void Awake()
    {
        instance = this;

        StartCoroutine(CheckNewDay());
        StartCoroutine(UpdatePlayTime());
    }
    private void OnApplicationQuit()
    {
        // ToBinary packs ticks and kind into one long; it is stored as a string because
        // PlayerPrefs has no long setter.
        PlayerPrefs.SetString("offlineTime", UnbiasedTime.Instance.Now().ToBinary().ToString());
    }
    void OnApplicationPause(bool isPause)
    {
        // The timestamp is saved only when pausing, not on resume.
        if (isPause)
        {
            PlayerPrefs.SetString("offlineTime", UnbiasedTime.Instance.Now().ToBinary().ToString());
        }
    }

    public int GetOfflineSeconds()
    {
        DateTime nowTime = UnbiasedTime.Instance.Now();
        // With no saved timestamp the default is now itself, so a first run gives 0 seconds.
        DateTime lastTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("offlineTime", nowTime.ToBinary().ToString())));
        TimeSpan offlineSpan = nowTime.Subtract(lastTime);
        // The cast truncates, e.g. 90.7 s becomes 90.
        return (int)offlineSpan.TotalSeconds;
    }
    /// <summary>
    /// Type 1 gives seconds only, type 2 gives mm:ss and any other type gives hh:mm:ss, each part
    /// padded to two digits; 3725 gives 01:02:05 for the full form and 02:05 for type 2.
    /// </summary>
    public string FormatTime(int totalSeconds, int type)
    {
        int hour = totalSeconds / 3600;
        string hs = hour < 10 ? "0" + hour : hour.ToString();
        int min = (totalSeconds - hour * 3600) / 60;
        string ms = min < 10 ? "0" + min : min.ToString();
        int sec = totalSeconds - hour * 3600 - min * 60;
        string ss = sec < 10 ? "0" + sec : sec.ToString();

        if (type == 1)
        {
            return string.Format("{0}", ss);
        }
        else if (type == 2)
        {
            return string.Format("{0}:{1}", ms, ss);
        }
        else
        {
            return string.Format("{0}:{1}:{2}", hs, ms, ss);
        }
    }
    /// <summary>
    /// On a request error it waits 5 real seconds and starts a fresh copy of itself, retrying until
    /// a request succeeds.
    /// </summary>
    IEnumerator CheckNewDay()
    {
        string userAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/55.0.2883.87 Safari/537.36";
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["User-Agent"] = userAgent;
        WWW req = new WWW("http://www.hko.gov.hk/cgi-bin/gts/time5a.pr?a=2", null, headers);
        yield return req;
        if (req.error == null)
        {
            int lastDayOfYear = PlayerPrefs.GetInt("DayOfYear", 0);

            // Takes the text after the first '=' and uses its first 10 characters as Unix seconds.
            string unixSeconds = req.text.Split('=')[1].Substring(0, 10);
            System.DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // Appending seven zeros multiplies seconds by 10^7 to get 100 ns ticks, which are
            // added to the epoch expressed in local time.
            long ticks = long.Parse(unixSeconds + "0000000");
            System.TimeSpan toNow = new System.TimeSpan(ticks);
            System.DateTime dateTime = startTime.Add(toNow);

            // This is true whenever the day-of-year differs from the stored one, including the
            // wrap at a new year; it resets the daily counts and increments CurPlayDay.
            if (dateTime.DayOfYear - lastDayOfYear > 0 || dateTime.DayOfYear - lastDayOfYear < 0)
            {
                PlayerPrefs.SetInt("DayOfYear", dateTime.DayOfYear);
                PlayerPrefs.SetInt("dailyPackage", 0);
                PlayerPrefs.SetInt("freePackageCount", 5);
                PlayerPrefs.SetInt("dailyDiamondRemainCount", 5);
                PlayerPrefs.SetInt("boneRemainCount", 3);
                PlayerPrefs.SetInt("CurPlayDay", PlayerPrefs.GetInt("CurPlayDay", 0) + 1);

                PlayerPrefs.SetInt("CurPlayTime", 0);
                PlayerPrefs.SetInt("CurPlayBattleTime", 0);
            }
        }
        else
        {
            yield return new WaitForSecondsRealtime(5);
            StartCoroutine(CheckNewDay());
        }
    }
    /// <summary>
    /// Waits one frame, then each second adds 1 to either the battle or the normal counter; the
    /// counter is re-read from PlayerPrefs each time, so resets made elsewhere take effect.
    /// </summary>
    IEnumerator UpdatePlayTime()
    {
        yield return null;
        float time = PlayerPrefs.GetFloat("CurPlayTime", 0);
        float battleTime = PlayerPrefs.GetFloat("CurPlayBattleTime", 0);
        while (true)
        {
            yield return new WaitForSeconds(1);
            if (AudioManager.Instance.CheckInBattle())
            {
                battleTime = PlayerPrefs.GetFloat("CurPlayBattleTime", 0) + 1;
                PlayerPrefs.SetFloat("CurPlayBattleTime", battleTime);
                // Fires on every whole multiple of 60 seconds, passing true for battle time.
                if (battleTime % 60 == 0)
                {
                    print(battleTime / 60);
                    TTADManager.Instance.OnlineTime(true);
                }
            }
            else
            {
                time = PlayerPrefs.GetFloat("CurPlayTime", 0) + 1;
                PlayerPrefs.SetFloat("CurPlayTime", time);
                if (time % 60 == 0)
                {
                    print(time / 60);
                    TTADManager.Instance.OnlineTime(false);
                }
            }
        }
    }
}
