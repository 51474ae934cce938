/*
 * Moves a swimming character with an on-screen joystick and exposes it through the static
 * Instance. PlayerInit caches the Canvas joystick images, hides them, triggers the swim animation
 * and starts the Move coroutine, which turns each frame's mouse or touch drag into movement at 25
 * units per second. Each world axis is checked for obstacles separately before the character steps
 * along it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Xi1_PlayerMove : MonoBehaviour {
    static Xi1_PlayerMove instance;
    public static Xi1_PlayerMove Instance { get { return instance; } }

    Transform moveBg;
    Transform moveFg;
    Animator animator;
    float normalSpeed;

    private void Awake()
    {
        instance = this;
    }

    void Start () {
        PlayerInit();
	}

    /// <summary>
    /// 初始化玩家
    /// </summary>
    public void PlayerInit()
    {
        normalSpeed = 25;
        moveBg = GameObject.Find("Canvas").transform.Find("moveBg");
        moveFg = moveBg.Find("moveFg");
        animator = GetComponentInChildren<Animator>();
        moveBg.gameObject.SetActive(false);
        animator.SetTrigger("swim");
        StartCoroutine("Move");
    }
    /// <summary>
    /// 移动
    /// </summary>
    IEnumerator Move()
    {
        Vector3 downPos = Vector3.zero;
        bool inDown = false;
        // Speed is read from normalSpeed once, so changing normalSpeed later does not affect a
        // Move loop that is already running.
        float speed = normalSpeed;
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                downPos = Input.mousePosition;
                inDown = true;
                moveBg.gameObject.SetActive(true);
                // Places the joystick at the press offset from screen centre, scaled by 1334 /
                // Screen.height.
                moveBg.localPosition = Input.mousePosition- new Vector3(Screen.width/2, Screen.height/2);
                moveBg.localPosition *= 1334.0f/ Screen.height;
                moveFg.localPosition = Vector3.zero;
            }
            
            if(Input.GetMouseButton(0) && inDown)
            {
                Vector3 dir = Input.mousePosition - downPos;
                Vector3 nDir = new Vector3(dir.x, 0, dir.y).normalized;
                // A ray of length 2 along each axis against layer mask 256 blocks only that axis,
                // so the character slides along an obstacle instead of stopping; the z ray starts
                // from the position after the x step.
                if(!Physics.Raycast(new Ray(transform.position,new Vector3(nDir.x,0,0)),2,256))
                   transform.position += new Vector3(nDir.x, 0, 0) * speed * Time.deltaTime;
                if (!Physics.Raycast(new Ray(transform.position, new Vector3(0, 0, nDir.z)), 2, 256))
                    transform.position += new Vector3(0, 0, nDir.z) * speed * Time.deltaTime;
                if(nDir!=Vector3.zero)
                    transform.forward = nDir;
                // The knob follows the drag and is clamped to a radius of 90 in the drag's
                // direction.
                if(dir.magnitude< 90)
                {
                    moveFg.localPosition = dir;
                }
                else
                {
                    float x = 90 * dir.x / dir.magnitude;
                    float y = 90 * dir.y / dir.magnitude;
                    moveFg.localPosition = new Vector3(x,y,moveFg.localPosition.z);
                }
            }
            
            // The inDown check ignores a release whose press this loop never saw.
            if (Input.GetMouseButtonUp(0) && inDown)
            {
                inDown = false;
                moveBg.gameObject.SetActive(false);
            }

            yield return null;
        }
    }
}
