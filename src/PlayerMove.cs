/*
 * Drives a character with an on-screen joystick and locks it onto the nearest enemy. The Move
 * coroutine reads the mouse or touch every frame: pressing shows the joystick and cancels any
 * running attack, holding walks the character and refreshes the lock marker, and releasing hides
 * the joystick and calls CheckEnemy. CheckEnemy faces the nearest "Enemy"-tagged object within
 * shootDistance, starts the shoot animation and particles, and keeps a CheckEnemyOut loop spending
 * money until that target leaves range, when it searches again. Enemy calls StopTempCheckOut,
 * CheckEnemy and UpdateEnemyLock after a death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerMove : MonoBehaviour {
    Animator animator;
    public ParticleSystem dollarPs;

    Transform moveBg;
    Transform moveFg;
    float shootDistance;
    float attackPower;
    /// <summary>
    /// The "lock" child currently shown, kept so that the next update can hide it.
    /// </summary>
    GameObject tempLock;


    /// <summary>
    /// Handle of the running CheckEnemyOut loop, kept so it can be stopped when a press begins or a
    /// target dies.
    /// </summary>
    Coroutine tempCheckOut;
    void Start () {
        animator = GetComponent<Animator>();
        moveBg = GameObject.Find("Canvas").transform.Find("moveBg");
        moveFg = moveBg.Find("moveFg");
        moveBg.gameObject.SetActive(false);
        StartCoroutine("Move");
        shootDistance = 6;
        attackPower = 10;
    }

    IEnumerator Move()
    {
        Vector3 downPos = Vector3.zero;
        bool inDown = false;
        float speed = 5;
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if(tempCheckOut!=null)
                {
                    StopTempCheckOut();
                }
                downPos = Input.mousePosition;
                inDown = true;
                animator.SetTrigger("run");
                dollarPs.Stop();
                moveBg.gameObject.SetActive(true);
                // Offset of the press from screen centre, scaled by 1334 / Screen.height; on a
                // screen 667 pixels tall, a press 100 pixels right of centre puts the joystick at
                // x = 200.
                moveBg.localPosition = Input.mousePosition - new Vector3(Screen.width / 2, Screen.height / 2);
                moveBg.localPosition *= 1334.0f / Screen.height;
                moveFg.localPosition = Vector3.zero;
            }

            if (Input.GetMouseButton(0) && inDown)
            {
                Vector3 dir = Input.mousePosition - downPos;
                // Screen x and y become world x and z; normalizing keeps the speed at 5 units per
                // second however far the drag.
                Vector3 nDir = new Vector3(dir.x, 0, dir.y).normalized;
                transform.position += nDir * speed * Time.deltaTime;
                if (nDir != Vector3.zero)
                    transform.forward = nDir;
                // The knob follows the drag up to a radius of 90: a drag of (30, 40) is shown as
                // is, and a drag of (180, 0) is drawn at (90, 0).
                if (dir.magnitude < 90)
                {
                    moveFg.localPosition = dir;
                }
                else
                {
                    float x = 90 * dir.x / dir.magnitude;
                    float y = 90 * dir.y / dir.magnitude;
                    moveFg.localPosition = new Vector3(x, y, moveFg.localPosition.z);
                }
                UpdateEnemyLock();
            }

            if (Input.GetMouseButtonUp(0))
            {
                inDown = false;
                moveBg.gameObject.SetActive(false);
                CheckEnemy();
            }

            yield return null;
        }
    }

    /// <summary>
    /// Scans every "Enemy"-tagged object for the nearest one strictly closer than shootDistance,
    /// hides the previous marker and shows that enemy's "lock" child; with no enemy in range, the
    /// old marker is only hidden.
    /// </summary>
    public void UpdateEnemyLock()
    {
        GameObject[] enemyList = GameObject.FindGameObjectsWithTag("Enemy");
        Transform tempEnemy = null;
        float tempDistance = shootDistance;
        for (int i = 0; i < enemyList.Length; i++)
        {
            float distance = Vector3.Distance(transform.position, enemyList[i].transform.position);
            if (distance < tempDistance)
            {
                tempDistance = distance;
                tempEnemy = enemyList[i].transform;
            }
        }
        if (tempLock != null)
            tempLock.SetActive(false);
        if (tempEnemy != null)
        {
            tempLock = tempEnemy.Find("lock").gameObject;
            tempLock.SetActive(true);
        }
    }

    /// <summary>
    /// Same nearest-enemy search as UpdateEnemyLock, but it acts on the result: it faces and shoots
    /// at a target it finds, and otherwise returns to idle.
    /// </summary>
    public void CheckEnemy()
    {
        GameObject[] enemyList = GameObject.FindGameObjectsWithTag("Enemy");
        Transform tempEnemy = null;
        float tempDistance = shootDistance;
        for(int i=0;i< enemyList.Length;i++)
        {
            float distance = Vector3.Distance(transform.position, enemyList[i].transform.position);
            if(distance< tempDistance)
            {
                tempDistance = distance;
                tempEnemy = enemyList[i].transform;
            }
        }

        if (tempEnemy != null)
        {
            transform.forward = tempEnemy.position - transform.position;
            animator.SetTrigger("shoot");
            dollarPs.Play();
            // The handle is stored so that a later press or an enemy death can stop the money
            // drain.
            tempCheckOut = StartCoroutine(CheckEnemyOut(tempEnemy));
        }
        else
        {
            animator.SetTrigger("idle");
            dollarPs.Stop();
        }
    }

    /// <summary>
    /// Q and W switch the shoot and idle animations and particles directly, without any target
    /// search.
    /// </summary>
    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Q))
        {
            animator.SetTrigger("shoot");
            dollarPs.Play();
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            animator.SetTrigger("idle");
            dollarPs.Stop();
        }
    }

    public void StopTempCheckOut()
    {
        StopCoroutine(tempCheckOut);
    }

    /// <summary>
    /// While the target stays within shootDistance, spends attackPower every 0.15 s, about 67 per
    /// second at the starting 10. Once the target leaves range, it returns to idle, calls
    /// CheckEnemy (which may start a new loop on another enemy) and ends.
    /// </summary>
    IEnumerator CheckEnemyOut(Transform target)
    {
        while(true)
        {
            if(Vector3.Distance(target.position,transform.position)> shootDistance)
            {
                animator.SetTrigger("idle");
                dollarPs.Stop();
                CheckEnemy();
                break;
            }
            else
            {
                MoneyManager.Instance.UseMoney(attackPower);
                yield return new WaitForSeconds(0.15f);
            }
        }
    }

}
