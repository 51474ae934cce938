/*
 * Drives the player through an on-screen joystick: a press outside UI shows a stick graphic,
 * dragging moves the player on the XZ plane with per-axis obstacle rays, and release either starts
 * a nearby water buff (while swimming) or opens the building under the player. Trigger colliders
 * named toDive and toGround switch between swimming and ground with DOTween moves and re-parent
 * flockLeader along. EnterRuqin and ExitRuqin play tweened entry and exit sequences and hold
 * inFormat true between them, which blocks new joystick presses. PlayerInit must run first, since
 * it finds the joystick UI, leader and animator and starts the Move loop. PlayerPrefs guide
 * counters gate several buildings and guide popups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awoken instance wins; Instance is null before any Awake.
    /// </summary>
    private static PlayerControl instance;
    public static PlayerControl Instance => instance;
    private Transform moveBg, moveFg;
    [HideInInspector]
    public bool inSwim;
    private Animator animator;

    public GameObject splashPs;
    private Transform flockLeader, leaderIdlePos;

    [HideInInspector]
    public Transform curBuffTrans;
    [HideInInspector]
    public bool inFormat;
    public Transform rightHand;
    public GameObject fuluPs;

    float normalSpeed;
    float woniuSpeed;

    void Awake()
    {
        instance = this;
    }

    float animaSpeed;
    public void PlayerInit()
    {
        normalSpeed = 18;
        // The woniu buff speed is 1.5 times normal, so 27 units per second against 18.
        woniuSpeed = normalSpeed * 1.5f;

        // Needs objects named Canvas, a direct child moveBg, moveFg under that, and LeaderIdlePos
        // in the scene, or the chained Find calls throw a NullReferenceException.
        moveBg = GameObject.Find("Canvas").transform.Find("moveBg");
        moveFg = moveBg.Find("moveFg");
        flockLeader = MainManager.Instance.flockLeader;
        leaderIdlePos = GameObject.Find("LeaderIdlePos").transform;
        animator = GetComponentInChildren<Animator>();

        moveBg.gameObject.SetActive(false);
        inSwim = false;
        inFormat = false;
        animator.SetTrigger("idle");

        // Started by string name; each call to PlayerInit starts another Move loop.
        StartCoroutine("Move");

        // Baseline that SetAnimaSpeed scales from, so repeated calls never compound.
        animaSpeed = animator.speed;
    }

    public void SetAnimaSpeed(bool add)
    {
        // Applied after 0.1 seconds; with a baseline of 1, add sets 1.5 and otherwise restores 1.
        StartCoroutine(Delay(0.1f, () =>
        {
            if (add)
            {
                animator.speed = animaSpeed * 1.5f;
            }
            else
            {
                animator.speed = animaSpeed;
            }
        }));
    }


    /// <summary>
    /// Runs once per frame indefinitely, handling press, drag and release of mouse button 0 in that
    /// order, so a press and its first drag step can act in the same frame.
    /// </summary>
    IEnumerator Move()
    {
        Vector3 downPos = Vector3.zero;
        bool inDown = false;

        // Keeps its last value between drags and is re-chosen from the woniu buff on every drag
        // frame.
        float moveSpeed = normalSpeed;

        while (true)
        {
            // A drag begins only when popCount is zero or below, the pointer is not over UI and
            // inFormat is false; otherwise inDown stays false and the drag and release branches do
            // nothing.
            if (Input.GetMouseButtonDown(0) && MainManager.Instance.popCount <= 0
                && !UIPenetrate.Instance.IsPointerOverUIObject(Input.mousePosition) && !inFormat)
            {
                downPos = Input.mousePosition;
                inDown = true;

                moveBg.gameObject.SetActive(true);
                // Centres the stick base on the press: a press at (900, 600) on a 1080x1920 screen
                // is offset (360, -360) from centre, and multiplying by 1334/1920 ≈ 0.695 places
                // it at about (250, -250).
                moveBg.localPosition = Input.mousePosition - new Vector3(Screen.width / 2, Screen.height / 2);
                moveBg.localPosition *= 1334f / Screen.height;
                moveFg.localPosition = Vector3.zero;

                if (!inSwim)
                {
                    animator.SetTrigger("run");
                }
            }
            //遥控移动
            if (Input.GetMouseButton(0) && inDown)
            {
                if (BuffManager.Instance.isInBuffDic["woniu"])
                {
                    moveSpeed = woniuSpeed;
                }
                else
                {
                    moveSpeed = normalSpeed;
                }

                // Direction comes from the total offset from the press point, not from per-frame
                // mouse motion, so holding still after dragging keeps moving; screen Y maps to
                // world Z.
                Vector3 dragVector = Input.mousePosition - downPos;
                Vector3 moveDir = new Vector3(dragVector.x, 0, dragVector.y).normalized;

                // X and Z steps are ray-checked separately against layer mask 256 (layer 8) within
                // 2 units, so when blocked on one axis the player still slides along the other;
                // the Z ray starts after the X step has been applied.
                if (!Physics.Raycast(new Ray(transform.position, new Vector3(moveDir.x, 0, 0)), 2, 256))
                {
                    transform.position += new Vector3(moveDir.x, 0, 0) * moveSpeed * Time.deltaTime;
                }
                if (!Physics.Raycast(new Ray(transform.position, new Vector3(0, 0, moveDir.z)), 2, 256))
                {
                    transform.position += new Vector3(0, 0, moveDir.z) * moveSpeed * Time.deltaTime;
                }
                // With no drag offset moveDir is zero, and facing is left unchanged.
                if (moveDir != Vector3.zero)
                {
                    transform.forward = moveDir;
                }

                // Clamps the knob to a 90-unit radius while keeping its direction: a drag of (180,
                // 0) puts it at (90, 0).
                if (dragVector.magnitude < 90f)
                {
                    moveFg.localPosition = dragVector;
                }
                else
                {
                    float x = 90f * dragVector.x / dragVector.magnitude;
                    float y = 90f * dragVector.y / dragVector.magnitude;
                    moveFg.localPosition = new Vector3(x, y, moveFg.localPosition.z);
                }
            }

            // Release counts only for a drag that this loop started, and not while popCount is
            // positive.
            if (Input.GetMouseButtonUp(0) && !(MainManager.Instance.popCount > 0) && inDown)
            {

                inDown = false;
                moveBg.gameObject.SetActive(false);

                // Each branch acts only when the pointer is not over UI; on land the run animation
                // is stopped first either way.
                if (inSwim)
                {
                    if (!UIPenetrate.Instance.IsPointerOverUIObject(Input.mousePosition))
                    {
                        CheckWaterBuff();
                    }
                }
                else
                {
                    //暂停奔跑动画
                    animator.SetTrigger("idle");
                    if (!UIPenetrate.Instance.IsPointerOverUIObject(Input.mousePosition))
                    {
                        CheckBuilding();
                    }
                }

            }


            yield return null;
        }
    }

    /// <summary>
    /// Casts a ray 100 units straight down from the player against layer 9 and dispatches on the
    /// name of the hit collider's parent; a name with no branch does nothing.
    /// </summary>
    void CheckBuilding()
    {
        if (UIPenetrate.Instance.IsPointerOverUIObject(Input.mousePosition))
        {
            return;
        }

        RaycastHit hit;

        if (Physics.Raycast(new Ray(transform.position, Vector3.down), out hit, 100f, 1 << 9))
        {

            string buildingName = hit.transform.parent.name;

            // The two checks run in sequence: guideIndex 2 becomes 3, and the second check then
            // sees 3, not 5, so one visit shows one guide and advances by one.
            if (buildingName == "初始加工")
            {
                BuildManager.Instance.OpenJiagong();

                if (PlayerPrefs.GetInt("guideIndex", 0) == 2)
                {
                    GuideManager.Instance.ShowGuide("guide3");
                    PlayerPrefs.SetInt("guideIndex", 3);
                }

                if (PlayerPrefs.GetInt("guideIndex", 0) == 5)
                {
                    GuideManager.Instance.ShowGuide("guide6");
                    PlayerPrefs.SetInt("guideIndex", 6);
                }

                HapticManager.Instance.ButtonHaptic();
            }
            else if (buildingName == "管理")
            {
                BuildManager.Instance.OpenGuanli();
                HapticManager.Instance.ButtonHaptic();
            }
            else if (buildingName == "刺身")
            {
                // These four buildings open only once guideIndex has reached 5.
                if (PlayerPrefs.GetInt("guideIndex", 0) >= 5)
                {
                    BuildManager.Instance.OpenCishen();
                    HapticManager.Instance.ButtonHaptic();
                }
            }
            else if (buildingName == "烤鱼")
            {
                if (PlayerPrefs.GetInt("guideIndex", 0) >= 5)
                {
                    BuildManager.Instance.OpenKaoyu();
                    HapticManager.Instance.ButtonHaptic();
                }
            }
            else if (buildingName == "水煮鱼")
            {
                if (PlayerPrefs.GetInt("guideIndex", 0) >= 5)
                {
                    BuildManager.Instance.OpenZhuyu();
                    HapticManager.Instance.ButtonHaptic();
                }
            }
            else if (buildingName == "码头")
            {
                if (PlayerPrefs.GetInt("guideIndex", 0) >= 5)
                {
                    BuildManager.Instance.OpenMatou();
                    HapticManager.Instance.ButtonHaptic();
                }
            }
            else if (buildingName == "物种入侵")
            {
                BuildManager.Instance.OpenRuqin();
                HapticManager.Instance.ButtonHaptic();
            }
            else if (buildingName == "入侵商店")
            {
                BuildManager.Instance.OpenRuqinShop();
                HapticManager.Instance.ButtonHaptic();
            }
            else if (buildingName == "入侵图鉴")
            {
                BuildManager.Instance.OpenRuqinBook();
                HapticManager.Instance.ButtonHaptic();
            }
            else if (buildingName == "解锁入侵")
            {
                BuildManager.Instance.OpenRuqinUnlock();
                HapticManager.Instance.ButtonHaptic();
            }

        }

    }

    /// <summary>
    /// Finds the buffTransList entry nearest the player and, if it lies under 8 units away, starts
    /// its timer and records it in curBuffTrans.
    /// </summary>
    void CheckWaterBuff()
    {
        List<Transform> buffList = WaterBuffManager.Instance.buffTransList;
        if (buffList.Count <= 0) { return; }

        int index = 0;

        // Seeded with entry 0; the strict < keeps the earliest of equally near entries.
        float minDis = Vector3.Distance(transform.position, buffList[index].position);

        for (int i = 0; i < buffList.Count; i++)
        {
            float tempDis = Vector3.Distance(transform.position, buffList[i].position);
            if (tempDis < minDis)
            {
                index = i;

                minDis = tempDis;
            }
        }

        if (minDis < 8f)
        {
            buffList[index].GetComponent<WaterBuffCell>().StartTime();
            StartCoroutine(CancelOnPress());

            curBuffTrans = buffList[index];

            // Waits one frame before polling, then for 1.5 seconds any new press stops the timer
            // of the entry at the chosen index.
            IEnumerator CancelOnPress()
            {
                yield return null;
                float time = 0f;
                while (true)
                {
                    time += Time.deltaTime;
                    if (time > 1.5f) { yield break; }
                    if (Input.GetMouseButtonDown(0))
                    {
                        buffList[index].GetComponent<WaterBuffCell>().StopTime();
                    }
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Blocks re-entry while a dive or surfacing tween runs; each sequence clears it in its final
    /// OnComplete.
    /// </summary>
    private bool inTrigger;

    private void OnTriggerEnter(Collider other)
    {
        if (inTrigger) { return; }

        // Durations below are divided by this, so the dive takes 1 second normally and 0.5 seconds
        // under woniu.
        float addition;

        if (BuffManager.Instance.isInBuffDic["woniu"])
        {
            addition = 2;
        }
        else
        {
            addition = 1;
        }

        // Each trigger acts only in the matching state: toDive only on land, toGround only while
        // swimming.
        if (other.name == "toDive" && !inSwim)
        {
            inTrigger = true;
            inSwim = true;
            animator.SetTrigger("toDive");
            // The dive moves 10 along world forward and 10 down.
            transform.DOMove(transform.position + Vector3.forward * 10 + Vector3.down * 10, 1f / addition).SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    inTrigger = false;
                });

            // The splash lands at 0.8 of the dive time (0.8 s, or 0.4 s with the buff) and spawns
            // 7 units above the player.
            StartCoroutine(Delay(0.8f / addition, () =>
            {
                AudioManager.Instance.PlayAudio("落水");
                Instantiate(splashPs, transform.position + Vector3.up * 7, Quaternion.Euler(90, 0, 0));
            }));

            // Parented to the player and slid to its origin over 1 second, the leader then travels
            // with the player while swimming.
            flockLeader.SetParent(transform);
            flockLeader.DOLocalMove(Vector3.zero, 1).SetEase(Ease.Linear);
        }

        if (other.name == "toGround" && inSwim)
        {
            inTrigger = true;
            animator.SetTrigger("toEdge");
            // Surfacing is two chained tweens: up 4 over 2/3 s, then 5 back and 6 up over about
            // 0.83 s, both halved under woniu; inSwim stays true until the second one ends.
            transform.DOMove(transform.position + Vector3.up * 4, 2f / 3 / addition).OnComplete(() =>
            {
                transform.DOMove(transform.position + Vector3.back * 5 + Vector3.up * 6, 2f / 2.4f / addition).OnComplete(() =>
                {
                    inTrigger = false;
                    inSwim = false;
                    // Resumes running if the joystick is still held when the player reaches land.
                    if (Input.GetMouseButton(0))
                    {
                        animator.SetTrigger("run");
                    }
                });
            });
            // Detached to the player's parent, the leader returns to LeaderIdlePos over 1 second.
            flockLeader.SetParent(transform.parent);
            flockLeader.DOMove(leaderIdlePos.position, 1).SetEase(Ease.Linear);

            // Surfacing only shows these guides; CheckBuilding is what advances guideIndex.
            if (PlayerPrefs.GetInt("guideIndex", 0) == 2)
            {
                GuideManager.Instance.ShowGuide("guide2");
            }

            if (PlayerPrefs.GetInt("guideIndex", 0) == 5)
            {
                GuideManager.Instance.ShowGuide("guide5");
            }
        }
    }

    /// <summary>
    /// Scripted entry: faces +X, runs to personEnterPos at 10 units per second, dives, then swims
    /// to personPos; inFormat is set at once and stays true until ExitRuqin completes.
    /// </summary>
    public void EnterRuqin()
    {
        if (PlayerPrefs.GetInt("ruqinGuideIndex", 0) == 1)
        {
            RuqinGuideManager.Instance.ShowGuide2();
        }
        if (PlayerPrefs.GetInt("ruqinGuideIndex", 0) == 5)
        {
            RuqinGuideManager.Instance.ShowGuide6();
        }

        Transform ruqinTrans = RuqinManager.Instance.ruqinTrans;
        Transform personPos = ruqinTrans.Find("personPos");
        Transform enterPos = ruqinTrans.Find("personEnterPos");

        inFormat = true;

        transform.eulerAngles = new Vector3(0, 90, 0);
        // Used for a constant run speed: 25 units away gives a 2.5-second tween.
        float distance = Vector3.Distance(enterPos.position, transform.position);

        animator.SetTrigger("run");

        transform.DOMove(enterPos.position, distance / 10f).SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                RuqinManager.Instance.EnterRuqin();

                animator.SetTrigger("toDive");
                // Dives along the player's own forward (+X after the rotation above), not world
                // forward as the trigger dive does.
                transform.DOMove(transform.position + transform.forward * 10 + Vector3.down * 10, 1f).SetEase(Ease.Linear)
                    .OnComplete(() =>
                    {
                        AudioManager.Instance.ChangeBgm("准备战斗");
                        transform.forward = personPos.position - transform.position;
                        transform.DOMove(personPos.position, 1.8f).SetEase(Ease.Linear)
                        .OnComplete(() =>
                        {
                            transform.DORotate(new Vector3(0, 110, 0), 0.2f);
                        });
                    });

                // Splash at 0.8 s into the 1-second dive, the same timing as the trigger dive
                // without the buff.
                StartCoroutine(Delay(0.8f, () =>
                {
                    AudioManager.Instance.PlayAudio("落水");
                    Instantiate(splashPs, transform.position + Vector3.up * 7, Quaternion.Euler(90, 0, 0));
                }));
            });
    }

    /// <summary>
    /// Moves 10 below and 3.5 to the right of personEnterPos, then climbs out 4 up, then 5 left and
    /// 6 up, switching music before the last move; inFormat clears only after that.
    /// </summary>
    public void ExitRuqin()
    {
        // Guide 4 is shown at the end only if ruqinGuideIndex is 3 at that time.
        if (PlayerPrefs.GetInt("ruqinGuideIndex", 0) == 3)
        {
            RuqinGuideManager.Instance.HideGuide();
        }

        RuqinManager.Instance.ExitRuqin();

        Transform ruqinTrans = RuqinManager.Instance.ruqinTrans;

        Transform exitPos = ruqinTrans.Find("personEnterPos");
        Vector3 endPos = exitPos.position + Vector3.down * 10f + Vector3.right * 3.5f;

        transform.forward = endPos - transform.position;

        transform.DOMove(endPos, 1.5f).SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                animator.SetTrigger("toEdge");
                transform.forward = Vector3.left;
                transform.DOMove(transform.position + Vector3.up * 4, 0.8f).OnComplete(() =>
                {
                    AudioManager.Instance.ChangeBgm("鱼塘");
                    transform.DOMove(transform.position + Vector3.left * 5 + Vector3.up * 6, 1.5f).OnComplete(() =>
                    {
                        inFormat = false;
                        if (PlayerPrefs.GetInt("ruqinGuideIndex", 0) == 3)
                        {
                            RuqinGuideManager.Instance.ShowGuide4();
                        }
                    });
                });
            });
    }


    /// <summary>
    /// Runs action after time seconds of scaled time; it never runs if this object is disabled or
    /// destroyed first.
    /// </summary>
    IEnumerator Delay(float time, System.Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    /// <summary>
    /// Increments the stored fuluFishCount, spawns one fish through FishManager and attaches each
    /// returned fish to rightHand with a scale-in, an effect destroyed after 2 seconds, a sound and
    /// a random rotation.
    /// </summary>
    public void GenerateFulu()
    {
        int count = PlayerPrefs.GetInt("fuluFishCount", 0);
        PlayerPrefs.SetInt("fuluFishCount", count + 1);

        List<Transform> transList = FishManager.Instance.GenerateFuluFish(1);
        FishManager.Instance.UpdateFishSkin();
        foreach (Transform trans in transList)
        {
            trans.GetComponent<FishCell>().SetStop();
            trans.position = rightHand.position;
            trans.SetParent(rightHand);
            // From() makes the tween grow from scale 0 up to the fish's current scale.
            trans.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
            Destroy(Instantiate(fuluPs, trans), 2f);
            AudioManager.Instance.PlayAudio("俘虏");

            trans.eulerAngles = new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));
        }
    }

}
