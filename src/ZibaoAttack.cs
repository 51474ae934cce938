/*
 * Damages each FormatFish within 5.5 units whose GetIsSelf value differs from the attacker's, sets
 * it burning and knocks it away; the burn then hits for the same power every two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZibaoAttack : MonoBehaviour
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

                var ps1 = Instantiate(RuqinManager.Instance.zhuoshaoPs1, formatFish.transform).transform;
                ps1.localPosition = Vector3.up * 6;

                Destroy(ps1.gameObject, 6);
                StartCoroutine(ZhuoshaoIe(formatFish, power));

                var dir = formatFish.transform.position - transform.position;
                formatFish.GetComponent<Rigidbody>().isKinematic = false;
                // Same distance-scaled push as the offset is not normalised, at 100 per unit;
                // isKinematic is cleared first so the force acts.
                formatFish.GetComponent<Rigidbody>().AddForce(new Vector3(dir.x, dir.y, 0) * 100);

            }
        }
    }


    IEnumerator ZhuoshaoIe(FormatFish formatFish, int power)
    {
        // Decremented after each 2 s wait and tested below zero, so burns land at 2, 4 and 6 s and
        // the loop ends at 8 s.
        var zhuoshaoCount = 3;
        while (true)
        {
            yield return new WaitForSeconds(2);
            zhuoshaoCount -= 1;
            if (zhuoshaoCount < 0)
            {
                break;
            }

            if (formatFish == null)
            {
                yield break;
            }

            formatFish.OnAttack(power);

            // Checked again after the hit so the effect is attached only while the fish still
            // exists.
            if (formatFish == null)
            {
                yield break;
            }

            var ps2 = Instantiate(RuqinManager.Instance.zhuoshaoPs2, formatFish.transform).transform;
            ps2.localPosition = Vector3.up * 10;

            Destroy(ps2.gameObject, 3f);
        }

    }
}
