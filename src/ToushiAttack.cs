/*
 * Strikes every FormatFish on the other side within 5.5 units three times, one second apart, the
 * first hit coming one second after Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ToushiAttack : MonoBehaviour
{
    /// <summary>
    /// Kept in fields so the coroutine's later hits use the values passed to Init.
    /// </summary>
    int power;
    FormatFish self;

    public void Init(int power, FormatFish self)
    {
        this.power = power;
        this.self = self;

        StartCoroutine(AttackIe());
    }

    IEnumerator AttackIe()
    {
        var attackCount = 0;
        // The wait comes before each strike, so hits land at 1, 2 and 3 s and the coroutine then
        // ends.
        do
        {
            yield return new WaitForSeconds(1);
            Attack();
            attackCount++;
        } while (attackCount < 3);
    }

    void Attack()
    {
        var des = Physics.OverlapSphere(transform.position,5.5f);
        foreach (var hit in des)
        {
            var formatFish = hit.GetComponent<FormatFish>();
            if (formatFish != null && formatFish.GetIsSelf() != self.GetIsSelf())
            {
                formatFish.OnAttack(power);
            }
        }
    }
}
