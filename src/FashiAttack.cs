using UnityEngine;

/// <summary>
/// Hits every enemy fish in a box 2 wide, 2 high and 68 long that starts at the attacker and runs
/// forward.
/// </summary>
public class FashiAttack : MonoBehaviour
{
    public void Init(int power, FormatFish self,int index)
    {
        // The centre is 34 forward and the half-extent is 34, so the box reaches from the attacker
        // to 68 in front.
        var des = Physics.OverlapBox(transform.position + transform.forward * 34, new Vector3(1, 1, 34), Quaternion.Euler(transform.eulerAngles));
        foreach (var hit in des)
        {
            var formatFish = hit.GetComponent<FormatFish>();
            if (formatFish != null && formatFish.GetIsSelf() != self.GetIsSelf())
            {
                formatFish.OnAttack(power);
                // index picks the hit effect from attackPs3 and must be inside its range.
                var attackPs = Instantiate(RuqinManager.Instance.attackPs3[index], RuqinManager.Instance.psParent).transform;
                attackPs.position = formatFish.transform.position + Vector3.up * 0.75f;
                Destroy(attackPs.gameObject, 2f);
            }
        }
    }
}
