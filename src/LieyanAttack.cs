/*
 * Hits each FormatFish within 4 units whose GetIsSelf value differs from the attacker's, applying
 * power once with no other effect.
 */
using UnityEngine;

public class LieyanAttack : MonoBehaviour
{
    public void Init(int power, FormatFish self)
    {
        var des = Physics.OverlapSphere(transform.position,4);
        foreach (var hit in des)
        {
            var formatFish = hit.GetComponent<FormatFish>();
            if(formatFish!=null && formatFish.GetIsSelf() != self.GetIsSelf())
            {       
                formatFish.OnAttack(power);
            }
        }
    }
}
