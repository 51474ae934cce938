/*
 * Damages each FormatFish within 4.5 units whose GetIsSelf value differs from the attacker's, and
 * knocks it away from the blast centre.
 */
using UnityEngine;

public class JuxingAttack : MonoBehaviour
{
    public void Init(int power, FormatFish self)
    {
        var des = Physics.OverlapSphere(transform.position,4.5f);
        foreach (var hit in des)
        {
            var formatFish = hit.GetComponent<FormatFish>();
            if (formatFish != null && formatFish.GetIsSelf() != self.GetIsSelf())
            {
                formatFish.OnAttack(power);

                var dir = formatFish.transform.position - transform.position;
                formatFish.GetComponent<Rigidbody>().isKinematic = false;
                // The offset is not normalised and its z is dropped, so the push grows with
                // distance: a fish 2 units away gets a force of 500.
                formatFish.GetComponent<Rigidbody>().AddForce(new Vector3(dir.x, dir.y, 0) * 250);
            }
        }
    }

}
