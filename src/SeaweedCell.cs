/*
 * Drives one seaweed plant that fish eat down and that grows back after a timer. Two PlayerPrefs
 * entries per key keep its state across sessions: an int with the revive seconds left and a float
 * "_scale" with its height. Writes are not made directly. They are queued as actions in
 * SeaweedManager's save and revive lists, which drain one action per tick. Each cell keeps at most
 * one pending action in each list. Init must run after OnUpgrade when regenerating, because
 * InitRevive reads the upgrade flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SeaweedCell : MonoBehaviour
{
    /// <summary>
    /// Full size on all axes; only the y axis shrinks as health drops.
    /// </summary>
    readonly float scale = 8;

    string key;
    int reviveTime;
    float exp;
    double tizhong;
    double health;
    double remainHealth;
    Vector3 initAngle;
    System.Action reviveAction;
    System.Action saveAction;
    bool OnUpgrading;
    float delaySaveScaleValue;

    public void Init(string key, float exp, double tizhong, double health)
    {
        this.key = key;
        this.exp = exp;
        this.tizhong = tizhong;
        this.health = health;
        InitRevive();
        initAngle = transform.eulerAngles;
        RotateSelf();
    }


    /// <summary>
    /// Upgrade path discards saved state and starts at full height and health.
    /// </summary>
    private void InitRevive()
    {
        if (OnUpgrading)
        {
            transform.localScale = new Vector3(scale, scale, scale);
            PlayerPrefs.SetInt(key, 0);
            remainHealth = health;
            return;
        }
        int reviveTime = PlayerPrefs.GetInt(key, 0);
        int offlineSeconds = TimeManager.Instance.GetOfflineSeconds();
        // Offline time counts toward the countdown: 120 s saved and 50 s offline leaves 70 s still
        // hidden.
        reviveTime = reviveTime - offlineSeconds;

        if (reviveTime > 0)
        {
            transform.localScale = Vector3.zero;
            GetComponent<Collider>().enabled = false;
            StartCoroutine(ReviveIe(reviveTime));
            PlayerPrefs.SetInt(key, reviveTime);
        }
        else
        {
            float scaleValue = PlayerPrefs.GetFloat(key + "_scale", scale);
            // A saved height of 0 means it was eaten, but its countdown ran out while offline, so
            // it returns at full size.
            if (scaleValue > 0)
            {
                transform.localScale = new Vector3(scale, scaleValue, scale);
            }
            else
            {
                transform.localScale = new Vector3(scale, scale, scale);
            }

            PlayerPrefs.SetInt(key, 0);
        }
        // Health follows height: y = 4 of 8 gives half health.
        remainHealth = health * (transform.localScale.y / scale);
    }

    public void Revive()
    {
        // With the "cuishu" buff active the regrow wait is halved, 90 s instead of 180 s.
        if (BuffManager.Instance.isInBuffDic["cuishu"])
        {
            reviveTime = 90;
        }
        else
        {
            reviveTime = 180;
        }

        StopAllCoroutines();
        StartCoroutine(ReviveIe(reviveTime));
    }

    /// <summary>
    /// Every 5 s the queued revive action is swapped for one holding the current seconds left, so
    /// only the latest value is saved. A 180 s countdown queues 37 actions in turn (180, 175 … 0).
    /// The one for 0 also restores height, health and the collider when the manager runs it.
    /// </summary>
    IEnumerator ReviveIe(int time)
    {
        SeaweedManager.Instance.reviveCount++;
        while (true)
        {
            // A copy is needed because the lambda runs later, after time has already been
            // decremented.
            int t = time;
            SeaweedManager.Instance.seaweedReviveList.Remove(reviveAction);
            reviveAction = () =>
            {
                PlayerPrefs.SetInt(key, t);
                if (t <= 0)
                {
                    delaySaveScaleValue = scale;
                    DelaySave_scale();
                    remainHealth = health;
                    transform.DOScale(scale, 1).OnComplete(() =>
                    {
                        GetComponent<Collider>().enabled = true;
                    });
                }

            };
            SeaweedManager.Instance.seaweedReviveList.Add(reviveAction);
            if (time <= 0)
            {
                SeaweedManager.Instance.reviveCount--;
                yield break;
            }

            yield return new WaitForSeconds(5);
            time -= 5;
        }

    }

    /// <summary>
    /// Must come before Init so InitRevive takes the full-size path; the full scale is also queued
    /// for saving.
    /// </summary>
    public void OnUpgrade()
    {
        OnUpgrading = true;
        delaySaveScaleValue = scale;
        DelaySave_scale();
    }

    /// <summary>
    /// 被吃了
    /// </summary>
    /// <param name="attack"></param>
    /// <returns></returns>
    public double OnEat(double attack)
    {

        // Height is scaled to the remaining share: health 100, attack 40 leaves 60, so height
        // 0.6·8 = 4.8.
        remainHealth = remainHealth - attack;
        if (remainHealth > 0)
        {

            float height = (float)(remainHealth / health) * scale;
            delaySaveScaleValue = height;
            DelaySave_scale();
            transform.DOScale(new Vector3(scale, height, scale), 0.3f).SetEase(Ease.Linear);
        }
        else
        {
            // Clamped so a later revive or load starts from zero, not a negative health.
            remainHealth = 0;
           
            delaySaveScaleValue = 0;
            DelaySave_scale();

            GetComponent<Collider>().enabled = false;
            transform.DOScale(new Vector3(scale, 0, scale), 0.3f).SetEase(Ease.Linear).OnComplete(() =>
            {
                // Countdown starts only after the shrink tween finishes.
                Revive();
            });
            if (BuffManager.Instance.isInBuffDic["exp"])
            {
                YutangManager.Instance.AddExp(exp * 2);
            }
            else
            {
                YutangManager.Instance.AddExp(exp);
            }
           

        }



        // Weight value is returned on every bite, not only the one that finishes the plant.
        return tizhong;

    }

    /// <summary>
    /// The value is read when the action runs, so several bites before the flush save only the
    /// latest height.
    /// </summary>
    private void DelaySave_scale()
    {
        SeaweedManager.Instance.seaweedSaveList.Remove(saveAction);
        saveAction = () =>
        {
            PlayerPrefs.SetFloat(key + "_scale", delaySaveScaleValue);
        };
        SeaweedManager.Instance.seaweedSaveList.Add(saveAction);
    }

    bool inPersonEnter;
    /// <summary>
    /// 看人游泳
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter(Collider other)
    {
        // Only objects on layer 13 trigger the look-at.
        if (other.gameObject.layer == 13)
        {
            if (inPersonEnter)
            {
                return;
            }
                // Flag stays set until both return tweens finish, so repeated entries during the
                // animation are ignored.
                inPersonEnter = true;
                Transform t = other.transform;
                //killTween
                DOTween.Kill(transform);

                Vector3 eulerBefore = transform.eulerAngles;
                // Faces a point 2.5 units below the other object, then tweens from the old angle
                // into that facing and back to the start angle.
                transform.forward = t.position + Vector3.up * -2.5f - transform.position;
                transform.DORotate(eulerBefore, 0.8f).From().OnComplete(() =>
                {
                    transform.DORotate(initAngle, 0.8f).OnComplete(() =>
                    {
                        RotateSelf();
                        inPersonEnter = false;
                    });
                });

        }

    }

    void RotateSelf()
    {
    }

}
