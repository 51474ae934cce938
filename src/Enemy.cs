/*
 * Reacts to particle hits and dies after enough of them. Each hit turns it to face the player and
 * fires a random trigger from reaction0 to reaction3, at most once per 0.2 s. On the 102nd hit,
 * when the count first exceeds 100, it plays death, drops gold through EnemyManager and, 0.1 s
 * later, makes the player's PlayerMove pick a new target.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {
    Animator animator;
    int reactionCount;
    bool inDeath;
    Transform player;
    bool inCd;
	void Start () {
        animator = GetComponent<Animator>();
        reactionCount = 0;
        inDeath = false;
        inCd = false;
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    private void OnParticleCollision(GameObject other)
    {
        if (inDeath)
            return;
        if(reactionCount>100)
        {
            inDeath = true;
            // Clearing pending reaction triggers stops one from firing after the death trigger.
            animator.ResetTrigger("reaction0");
            animator.ResetTrigger("reaction1");
            animator.ResetTrigger("reaction2");
            animator.ResetTrigger("reaction3");
            animator.SetTrigger("death");
            // Once untagged, FindGameObjectsWithTag("Enemy") in PlayerMove no longer returns it.
            gameObject.tag = "Untagged";
            Invoke("CheckEnemy", 0.1f);
            EnemyManager.Instance.GenerateGold(100, transform);
            
        }
        else
        {
            if(!inCd)
            {
                transform.forward = player.position - transform.position;
                // Random.Range with ints excludes the upper bound, so this picks reaction0 to
                // reaction3.
                animator.SetTrigger("reaction" + Random.Range(0, 4));
                inCd = true;
                Invoke("Cd", 0.2f);
            }
        }
        reactionCount++;
    }

    private void CheckEnemy()
    {
        player.GetComponent<PlayerMove>().StopTempCheckOut();
        player.GetComponent<PlayerMove>().CheckEnemy();
        player.GetComponent<PlayerMove>().UpdateEnemyLock();
    }

    void Cd()
    {
        inCd = false;
    }
}
