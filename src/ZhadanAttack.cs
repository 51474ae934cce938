/*
 * Deals power once to every FormatFish within 5.5 units whose GetIsSelf value differs from the
 * attacker's.
 */
using UnityEngine;

public class ZhadanAttack : MonoBehaviour
{
    public void Init(int power, FormatFish self)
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
