/*
 * Drives one fighting fish in an automatic battle, with its behaviour chosen by comparing fishName
 * against fixed names. Init sets the stats and must run before CheckEnemy, because the
 * MoveToTarget loop reads skillCountDic, attackDistance and maxMoveSpeed. CheckEnemy starts that
 * loop. The loop picks targets through GetEnemy or GetFriend and steers the Rigidbody toward them.
 * Once in range it calls AttackEnemy, or UseSkill when attackCount passes the name's threshold,
 * and then starts itself again. Other fish and the attack components act on a fish through
 * OnAttack, RestoreHealth, OnSlowDown, OnFrozen and OnDizz, which share the status flags and
 * timers; OnDeath reports the loss and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Each instance belongs to one side, given by isSelf. A fishName that matches no name in
/// GetEnemy's two lists gets an empty target list, so it never moves or attacks.
/// </summary>
public class FormatFish : MonoBehaviour
{
    private int health; // 每只鱼生命值不一样
    private int attack; // 每只鱼攻击力不一样
    private float attackSpeed; // 每只鱼攻击频率不一样
    private float moveSpeed; // 每只鱼移动速度不一样
    private bool isSelf; // 是否是玩家
    /// <summary>
    /// Set when health reaches zero. After that, OnAttack returns early, so OnDeath runs only once
    /// until Init clears the flag.
    /// </summary>
    private bool inDeath = false;
    /// <summary>
    /// Only read by the 死灵法师 attack, which passes it to FormatManager.GenerateBoneFish.
    /// </summary>
    private int star;
    /// <summary>
    /// Read by Init before anything else, as the key into FormatManager's attackDistanceDic, so it
    /// has to be set before Init is called.
    /// </summary>
    public string fishName;
    /// <summary>
    /// Distance below which MoveToTarget stops moving and attacks.
    /// </summary>
    private float attackDistance;
    /// <summary>
    /// Cached in Init. Projectiles and hit effects are parented here rather than to the fish, so
    /// destroying the fish does not take them with it.
    /// </summary>
    private Transform psParent;
    /// <summary>
    /// Maps a fish name to the number of normal attacks allowed before UseSkill. Names that are not
    /// keys never use a skill.
    /// </summary>
    private Dictionary<string, int> skillCountDic;
    /// <summary>
    /// Normal attacks since the last skill. MoveToTarget compares it with skillCountDic, and
    /// UseSkill resets it to 0.
    /// </summary>
    private int attackCount = 0;
    /// <summary>
    /// True while a skill plays. It makes 剑圣鱼 ignore damage and status effects, and lets
    /// OnTriggerEnter hurt enemies during the 鱼骑士 charge.
    /// </summary>
    private bool inSkill = false;
    /// <summary>
    /// Cap for RestoreHealth. Init sets it and InitAdd raises it.
    /// </summary>
    private int maxHealth;
    /// <summary>
    /// Baseline that OnSlowDown halves and that the slow's expiry restores. MoveToTarget also
    /// derives moveSpeed from maxMoveSpeed.
    /// </summary>
    private float maxAttackSpeed;
    private float maxMoveSpeed;
    /// <summary>
    /// The three flags below each have their own effect object and timer coroutine, so freeze, stun
    /// and slow can overlap and expire separately.
    /// </summary>
    private bool inSlowDown;
    private bool inFrozen;
    private bool inDizz;
    /// <summary>
    /// Kept so the slow's expiry and OnFrozen can destroy this exact effect instance.
    /// </summary>
    private Transform slowDownPs;
    /// <summary>
    /// Handle of the running slow timer. A repeated slow stops it and starts a new one.
    /// </summary>
    Coroutine slowDownCoroutine;
    private Transform frozenPs;
    Coroutine frozenCoroutine;
    private Transform dizzPs;
    Coroutine dizzCoroutine;
    /// <summary>
    /// Effect shown during the 鱼骑士 charge. It is kept in a field so EndCharge can remove it when a
    /// freeze or stun interrupts the charge.
    /// </summary>
    private Transform chargePs;

    public void Init(int health, int attack, float attackSpeed, float moveSpeed, bool isSelf, int star) {
        // 把生命值、攻击力、攻击频率、移动速度一样
        InitSkillDic();
        // 鱼骑士 starts at 10, above its threshold of 5, so its first in-range check uses the charge
        // skill at once. The four other skill users start at 0. Names not listed here keep
        // whatever attackCount already holds.
        if (fishName == "鱼骑士") {
            attackCount = 10;
        }
        else if (fishName == "鱼奶妈" || fishName == "寒冰鱼" || fishName == "剑圣鱼" || fishName == "烈焰鱼")
        {
            attackCount = 0;
        }
        // The status flags are cleared here. Any effect objects or timers from before are not
        // touched.
        inSkill = false;
        inSlowDown = false;
        inFrozen = false;
        inDizz = false;
        // Reading this before the stats means an unknown fishName stops Init before any stat is
        // stored.
        attackDistance = FormatManager.Instance.attackDistanceDic[fishName];
        this.health = health;
        this.attack = attack;
        this.attackSpeed = attackSpeed;
        this.moveSpeed = moveSpeed;
        this.isSelf = isSelf;
        this.star = star;
        // The arguments are also kept as maxima, so slow and healing have a baseline to return to.
        maxHealth = health;
        maxAttackSpeed = attackSpeed;
        maxMoveSpeed = moveSpeed;
        inDeath = false;
        psParent = RuqinManager.Instance.psParent;
    }

    /// <summary>
    /// Scales health and attack by addition and truncates the result to int. For example, health
    /// 105 and attack 21 with addition 1.5 give 157 and 31. It must follow Init, which would
    /// overwrite these values. maxHealth is reset so healing caps at the boosted value. Attack
    /// speed and move speed are not scaled.
    /// </summary>
    public void InitAdd(float addition)
    {
        health = (int)(health * addition);
        attack = (int)(attack * addition);
        maxHealth = health;
    }

    private void OnEnable() {
        // 开局的动画
        transform.DOScale(0f, .5f).From().SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Starts the fish's loop. For 刺客, a spin of 8 yoyo loops of 0.065 s (0.52 s, ending at the
    /// start angle) plays first. The fish then teleports next to the enemy from GetCikeEnemy, and
    /// only after that does MoveToTarget begin. Other names start the loop at once.
    /// </summary>
    public void CheckEnemy() {
        if (fishName == "刺客") {
            transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, -45, 0), .065f).SetLoops(8, LoopType.Yoyo).SetEase(Ease.Linear).OnComplete(() => {
                Transform ps = Instantiate(RuqinManager.Instance.attackPs3[5], RuqinManager.Instance.psParent).transform;
                ps.position = transform.position;
                Transform cikeEnemy = GetCikeEnemy();
                int dir;
                // dir is the x side on which the fish lands relative to its target: +x for the
                // player's fish, -x for the enemy's.
                if (isSelf)
                {
                    dir = 1;
                } else
                {
                    dir = -1;
                }
                // For example, a target at x = 10 puts the player's 刺客 at x = 15, keeping the
                // target's y and z.
                transform.position = cikeEnemy.position + Vector3.right * 5 * dir;
                // Each true return means CikeReplace found an overlapping fish and pushed this one
                // 1.1 units further along dir. The loop ends once the spot is free.
                while (CikeReplace(ref dir)) {
                }
                StartCoroutine("MoveToTarget");

                Transform ps2 = Instantiate(RuqinManager.Instance.attackPs3[5], RuqinManager.Instance.psParent).transform;
                ps2.position = transform.position;
                // Both teleport effects are removed 2 s later; they sit under psParent, not under
                // the fish.
                Destroy(ps.gameObject, 2f);
                Destroy(ps2.gameObject, 2f);
            });
        }
        else
        {
            StartCoroutine("MoveToTarget");
        }
    }

    /// <summary>
    /// Waits time seconds, then runs action. It runs on this component, so StopCoroutine with its
    /// handle cancels the action. OnSlowDown, OnFrozen and OnDizz rely on this to restart their
    /// timers.
    /// </summary>
    IEnumerator Delay(float time, System.Action action)
    {
        yield return new WaitForSeconds(time);
        action.Invoke();
    }

    public bool GetIsSelf() {
        return isSelf;
    }

    /// <summary>
    /// Chooses the teleport target for 刺客. Among the opposing fish hit by a 100-unit ray along
    /// transform.forward, it takes the farthest one that is not a 刺客. With no such hit, it falls
    /// back to GetYuan. It returns null when the opposing side has no fish.
    /// </summary>
    private Transform GetCikeEnemy() {
        Transform targetParent;
        if (isSelf) {
            targetParent = FormatManager.Instance.enemyFishParent;
        } else {
            targetParent = FormatManager.Instance.fishParent;
        }
        FormatFish[] fishs = targetParent.GetComponentsInChildren<FormatFish>();
        // Returns the fish in fishs that is farthest from this one, starting from fishs[0]. Unlike
        // the ray branch, it does not skip 刺客. It is only called after fishs is known to be
        // non-empty.
        Transform GetYuan()
        {
            Vector3 selfPos = transform.position;
            Transform targetTransform = fishs[0].transform;
            float distance = Vector3.Distance(selfPos, targetTransform.position);
            for (int i = 0; i < fishs.Length; i++)
            {
                float tempDis = Vector3.Distance(selfPos, fishs[i].transform.position);
                if (tempDis > distance)
                {
                    targetTransform = fishs[i].transform;
                    distance = tempDis;
                }
            }
            return targetTransform;
        }
        if (fishs.Length == 0) {
            return null;
        } else {
            RaycastHit[] rays = Physics.RaycastAll(new Ray(transform.position, transform.forward), 100f);
            if (rays.Length != 0) {
                Transform targetTransform = null;
                // -1 marks that no valid hit has been seen yet; a real distance is never negative.
                float distance = -1;
                for (int i = 0; i < rays.Length; i++) {
                    FormatFish ff = rays[i].transform.GetComponent<FormatFish>();
                    if (ff != null && ff.GetIsSelf() != isSelf && ff.fishName != "刺客") {
                        Transform tTransform = ff.transform;
                        if (distance == -1) {
                            distance = Vector3.Distance(tTransform.position, transform.position);
                            targetTransform = tTransform;
                        }
                        else {
                            float dis = Vector3.Distance(tTransform.position, transform.position);
                            if (dis > distance) {
                                targetTransform = tTransform;
                                distance = dis;
                            }
                        }
                    }
                }
                // The ray may hit only own-side fish, enemy 刺客 or non-fish objects. In that case
                // the farthest enemy overall is used.
                if (targetTransform == null) {
                    targetTransform = GetYuan();
                }
                return targetTransform;
            }
            else {
                return GetYuan();
            }
        }
    }

    /// <summary>
    /// Returns a one-entry list holding the nearest own-side fish whose fishName differs from this
    /// one, so a 鱼奶妈 never picks itself or another 鱼奶妈. If there is no such fish, the entry is
    /// null, which MoveToTarget treats as having no target.
    /// </summary>
    private List<Transform> GetFriend() {
        Transform targetParent;
        List<Transform> targetList = new List<Transform>();
        if (isSelf) {
            targetParent = FormatManager.Instance.fishParent;
        } else {
            targetParent = FormatManager.Instance.enemyFishParent;
        }
        FormatFish[] fishs = targetParent.GetComponentsInChildren<FormatFish>();
        Transform targetTransform = null;
        float distance = 0;
        for (int i = 0; i < fishs.Length; i++)
        {
            if(fishs[i].fishName!= fishName)
            {
                float tempDis = Vector3.Distance(transform.position, fishs[i].transform.position);
                if (targetTransform == null) { 
                    targetTransform = fishs[i].transform;
                    distance = tempDis;
                }
                else
                {
                    if (tempDis < distance)
                    {
                        targetTransform = fishs[i].transform;
                        distance = tempDis;
                    }
                }   
            }
        }
        targetList.Add(targetTransform);
        return targetList;
    }

    /// <summary>
    /// Builds the target list for the 剑圣鱼 skill: the nearest enemy first, then other enemies within
    /// 30 units of it, in child order, up to 15 in total. It returns null when there are no
    /// enemies.
    /// </summary>
    private List<Transform> GetJianshengEnemy()
    {
        Transform targetParent;
        if (isSelf)
        {
            targetParent = FormatManager.Instance.enemyFishParent;
        }
        else
        {
            targetParent = FormatManager.Instance.fishParent;
        }
        FormatFish[] fishs = targetParent.GetComponentsInChildren<FormatFish>();
        if (fishs.Length == 0)
        {
            return null;
        }
        else
        {
            List<Transform> targetList = new List<Transform>();
            Transform targetTransform = fishs[0].transform;
            float distance = Vector3.Distance(transform.position, targetTransform.position);
            for (int i = 0; i < fishs.Length; i++)
            {
                float tempDis = Vector3.Distance(transform.position, fishs[i].transform.position);
                if (tempDis < distance)
                {
                    targetTransform = fishs[i].transform;
                    distance = tempDis;
                }
            }
            targetList.Add(targetTransform);
            for (int i = 0; i < fishs.Length; i++)
            {
                if (Vector3.Distance(targetTransform.position, fishs[i].transform.position) < 30f && targetTransform != fishs[i].transform)
                {
                    // The count is checked before adding, so the list never grows past 15, the
                    // nearest enemy included.
                    if (targetList.Count >= 15)
                    {
                        break;
                    }
                    targetList.Add(fishs[i].transform);
                }
            }
            return targetList;
        }
    }

    /// <summary>
    /// Returns null when the opposing side is empty. Listed single-target names get only the
    /// nearest enemy. Listed area names get the nearest plus up to two more within 3 units of it.
    /// Any other name gets an empty list.
    /// </summary>
    private List<Transform> GetEnemy() {
        Transform targetParent;
        if (isSelf) {
            targetParent = FormatManager.Instance.enemyFishParent;
        } else {
            targetParent = FormatManager.Instance.fishParent;
        }
        FormatFish[] fishs = targetParent.GetComponentsInChildren<FormatFish>();
        if (fishs.Length == 0) {
            return null;
        } else {
            List<Transform> targetList = new List<Transform>();
            // 鱼种类不一样，在这里改判定方式
            if (fishName == "步兵" || fishName == "弓兵" || fishName == "盾兵" || fishName == "寒冰鱼" || fishName == "鱼奶妈" || fishName == "死灵法师")
            {
                // 步兵是单体攻击
                Transform targetTransform = fishs[0].transform;
                float distance = Vector3.Distance(transform.position, targetTransform.position);
                for (int i = 0; i < fishs.Length; i++) {
                    float tempDis = Vector3.Distance(transform.position, fishs[i].transform.position);
                    if (tempDis < distance)
                    {
                        targetTransform = fishs[i].transform;
                        distance = tempDis;
                    }
                }
                targetList.Add(targetTransform);
            } else if (fishName == "炸弹兵" || fishName == "法师" || fishName == "巨型鱼" || fishName == "投石鱼" || fishName == "自爆鱼" || fishName == "剑圣鱼" || fishName == "烈焰鱼" || fishName == "鱼骑士" || fishName == "刺客") {
                // 炸弹兵是范围伤害
                Transform targetTransform = fishs[0].transform;
                float distance = Vector3.Distance(transform.position, targetTransform.position);
                for (int i = 0; i < fishs.Length; i++) {
                    float tempDis = Vector3.Distance(transform.position, fishs[i].transform.position);
                    if (tempDis < distance) {
                        targetTransform = fishs[i].transform;
                        distance = tempDis;
                    }
                }
                targetList.Add(targetTransform);
                // Extra targets are taken in child order, not by distance. With four enemies
                // within 3 units of the nearest one, the first two found in fishs are added and
                // the loop breaks at a count of 3.
                for (int i = 0; i < fishs.Length; i++) {
                    if (Vector3.Distance(targetTransform.position, fishs[i].transform.position) < 3f && targetTransform != fishs[i].transform) {
                        if (targetList.Count >= 3)
                        {
                            break;
                        }
                        targetList.Add(fishs[i].transform);
                    }
                }
            }
            return targetList;
        }
    }

    /// <summary>
    /// Started and stopped by its string name, so OnFrozen and OnDizz can stop it with
    /// StopCoroutine("MoveToTarget"). Each run picks its targets once and then ends by starting a
    /// fresh run: after an attack, after 3 s of moving, or when the target is gone. That is how
    /// retargeting happens. After UseSkill, the skill's own callbacks start the next run.
    /// </summary>
    IEnumerator MoveToTarget()
    {
        // 寻找最近的
        List<Transform> target;
        if (fishName == "鱼奶妈")
        {
            target = GetFriend();
        }
        else
        {
            target = GetEnemy();
        }
        // The body is made non-kinematic to move and kinematic to stand still while attacking or
        // when there is nothing to chase.
        Rigidbody rig = transform.GetComponent<Rigidbody>();
        if (target != null && target.Count > 0 && target[0] != null)
        {
            rig.isKinematic = false;
            // Applies a random ±5% jitter to moveSpeed, taken from maxMoveSpeed (halved during a
            // slow-down) on every restart, so the jitter does not build up.
            moveSpeed = (inSlowDown ? maxMoveSpeed / 2 : maxMoveSpeed) * Random.Range(0.95f, 1.05f);
            float moveTime = 0;
            while (true)
            {
                // Unity objects compare equal to null once destroyed, so a target killed mid-chase
                // sends control to the restart branch.
                if (target != null && target.Count > 0 && target[0] != null)
                {
                    Vector3 targetDir = (target[0].position - transform.position).normalized;
                    // The fish faces its target with its local x axis; the attacks below also aim
                    // and place effects along transform.right.
                    transform.right = targetDir;
                    // attackDistance is a per-type range from FormatManager. Being inside it
                    // switches the fish from moving to attacking.
                    if (Vector3.Distance(target[0].position, transform.position) < attackDistance)
                    {
                        // 攻击
                        moveTime = 0;
                        rig.velocity = Vector3.zero;
                        rig.isKinematic = true;
                        // While frozen, the fish skips both the attack and the count, but still
                        // waits and restarts below.
                        if(!inFrozen)
                        {
                            // With a threshold of 4, attackCount goes 0 to 5 over five normal
                            // attacks, and the sixth in-range check calls UseSkill. Every skill
                            // branch starts MoveToTarget again from its own callbacks, which is
                            // why this run just ends here.
                            if (skillCountDic.ContainsKey(fishName) && attackCount > skillCountDic[fishName])
                            {
                                UseSkill();
                                yield break;
                            }
                            else
                            {
                                attackCount++;
                                // The attack plays through tweens, so damage lands after this
                                // coroutine is already waiting.
                                AttackEnemy(target);
                            }
                        }
                        // The wait is computed from attackSpeed at this moment. attackSpeed 2
                        // gives 0.5 s between attacks, and 1 s while slowed.
                        yield return new WaitForSeconds(1 / attackSpeed);
                        StartCoroutine("MoveToTarget");
                        yield break;
                    }
                    else
                    {
                        // This is the step for one frame. moveSpeed 6 at a deltaTime of 0.02 moves
                        // 0.12 units. The y part is dropped so the fish stays on the XZ plane.
                        Vector3 velocity = targetDir * Time.deltaTime * moveSpeed;
                        rig.MovePosition(transform.position + new Vector3(velocity.x, 0, velocity.z));
                        moveTime += Time.deltaTime;
                        // After 3 s of chasing without reaching range, the run restarts, so a
                        // nearer target can be chosen.
                        if (moveTime > 3f)
                        {
                            StartCoroutine("MoveToTarget");
                            yield break;
                        }
                        // Setting transform.right can tilt the fish when the target is higher or
                        // lower, so only the yaw is kept.
                        transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
                    }
                    yield return null;
                }
                else
                {
                    StartCoroutine("MoveToTarget");
                    yield break;
                }
            }
        }
        else
        {
            // When there is no target, the fish stays still and this loop is not started again
            // from here.
            rig.isKinematic = true;
        }
    }

    /// <summary>
    /// Plays the skill for fishName and clears attackCount. Each branch restarts MoveToTarget from
    /// a tween or coroutine callback once its effect is done or has no target. inSkill is set
    /// first, so OnTriggerEnter and the 剑圣鱼 checks in the damage and status methods see it.
    /// </summary>
    private void UseSkill()
    {
        attackCount = 0;
        inSkill = true;
        if (fishName == "鱼骑士")
        {
            // A kinematic trigger body passes through other fish instead of pushing them, and it
            // makes OnTriggerEnter fire for each enemy it crosses.
            GetComponent<Rigidbody>().isKinematic = true;
            GetComponent<Collider>().isTrigger = true;
            Transform ps1 = Instantiate(RuqinManager.Instance.qishiPs1, transform).transform;
            Destroy(ps1.gameObject, 1f);
            // A 1 s wind-up plays the first effect. After that, the 1 s linear charge follows, so
            // the skill takes about 2 s in total.
            StartCoroutine(Delay(1f, () => {
                chargePs = Instantiate(RuqinManager.Instance.qishiPs2, transform).transform;
                // 冲刺20m
                transform.DOMove(transform.position + transform.right * 20, 1f).SetEase(Ease.Linear).OnComplete(() => {
                    Destroy(chargePs.gameObject);
                    // Physics and normal collisions come back only when the charge tween
                    // completes; EndCharge covers the case where the tween is killed instead.
                    this.GetComponent<Rigidbody>().isKinematic = false;
                    GetComponent<Collider>().isTrigger = false;
                    StartCoroutine("MoveToTarget");
                    inSkill = false;
                });
            }));
        }
        else if (fishName == "鱼奶妈")
        {
            // The heal is centred on the nearest other own-side fish, and every same-side fish
            // within 4 units of that point regains attack health, including the healer if it is
            // close enough.
            Transform target = GetFriend()[0];
            Transform ps2 = Instantiate(RuqinManager.Instance.naimaPs2, RuqinManager.Instance.psParent).transform;
            ps2.position = target.position;
            Destroy(ps2.gameObject, 3f);
            // 检测周围的友方，恢复攻击力数值的HP
            Collider[] colliders = Physics.OverlapSphere(ps2.position, 4);
            foreach (Collider collider in colliders)
            {
                FormatFish tempFish = collider.GetComponent<FormatFish>();
                if(tempFish!=null&& tempFish.GetIsSelf()==isSelf)
                {
                    tempFish.RestoreHealth(attack);
                }
            }
            AudioManager.Instance.PlayAudio("大恢复");
            // This skill finishes in the same frame, so the loop restarts and inSkill clears at
            // once.
            StartCoroutine("MoveToTarget");
            inSkill = false;
        }
        else if (fishName == "寒冰鱼")
        {
            // GetEnemy gives 寒冰鱼 only the nearest enemy. The FormatFish references are kept so
            // that the callbacks can skip fish destroyed in the meantime.
            List<Transform> target = GetEnemy();
            List<FormatFish> fishList = new List<FormatFish>();
            foreach (Transform tra in target)
            {
                fishList.Add(tra.GetComponent<FormatFish>());
            }
            // The projectile's flight time is distance divided by this speed. A target 30 units
            // away takes 2 s.
            float bulletSpeed = 15;
            Transform animaTrans = transform.Find("fish").Find("武器");
            animaTrans.DOMove(transform.position + Vector3.up * 2, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                animaTrans.DOMove(transform.position + Vector3.down * 2.2f, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                    Vector3 targetPos = Vector3.zero;
                    foreach (FormatFish fish in fishList)
                    {
                        if (fish != null)
                        {
                            targetPos = fish.transform.position;
                            break;
                        }
                    }
                    // Vector3.zero stands for "no live target". In that case no projectile is
                    // fired, and the callback at the end restarts the loop.
                    if (targetPos != Vector3.zero)
                    {
                        AudioManager.Instance.PlayAudio("射击物理大");
                        Transform ps = Instantiate(RuqinManager.Instance.hanbingPs3, psParent).transform;
                        ps.position = transform.position + Vector3.up * 0.5f;
                        ps.forward = targetPos - transform.position;

                        float disTo = Vector3.Distance(targetPos, animaTrans.position);
                        ps.DOMove(targetPos, disTo / bulletSpeed).OnComplete(() =>
                        {
                            foreach (FormatFish fish in fishList)
                            {
                                if (fish != null)
                                {
                                    // Damage is applied before the freeze, so a fish killed by the
                                    // hit is not frozen; OnAttack's death check sets inDeath
                                    // first.
                                    fish.OnAttack(attack);
                                    fish.OnFrozen();
                                }
                            }
                            Destroy(ps.gameObject);
                            HapticManager.Instance.AttackHaptic();
                            StartCoroutine("MoveToTarget");
                        }).SetEase(Ease.Linear);
                        HapticManager.Instance.AttackHaptic();
                    }
                    animaTrans.DOMove(transform.position + Vector3.up * -0.2f, Random.Range(0.08f, 0.1f)).OnComplete(() =>
                    {
                        // With no living target there is no shot to restart the loop, so it restarts
                        // here, once the weapon is back.
                        if (targetPos == Vector3.zero)
                        {
                            StartCoroutine("MoveToTarget");
                        }
                    });
                });
            });
            // Cleared right away, while the wind-up tweens are still running. From here on, only
            // the tween callbacks continue the skill.
            inSkill = false;
        }
        else if (fishName == "剑圣鱼")
        {
            // 获取敌方前15个
            GetComponent<Rigidbody>().isKinematic = true;
            GetComponent<Collider>().isTrigger = true;
            Transform ps1 = Instantiate(RuqinManager.Instance.jianshengPs1, transform).transform;
            List<Transform> list = GetJianshengEnemy();
            // The start point is saved so the fish can jump back there when the dash ends.
            Vector3 pos =  transform.position;
            StartCoroutine(IE());
            // Dashes to each listed enemy in turn. Each dash is a 0.1 s tween, with damage applied
            // as the dash starts. Destroyed entries are skipped without waiting, so 15 live
            // targets take about 1.5 s.
            IEnumerator IE()
            {
                for (int i = 0;i<list.Count;i++)
                {
                    if (list[i] != null)
                    {
                        transform.forward = list[i].position - transform.position;
                        transform.DOMove(list[i].position, 0.1f);
                        list[i].GetComponent<FormatFish>().OnAttack(attack);
                        yield return new WaitForSeconds(0.1f);
                    }
                }
                Destroy(ps1.gameObject, 0.5f);
                // The return tween and the restored physics start in the same frame, so
                // MoveToTarget may begin while the fish is still flying back.
                transform.DOMove(pos, 0.1f);
                GetComponent<Rigidbody>().isKinematic = false;
                GetComponent<Collider>().isTrigger = false;
                StartCoroutine("MoveToTarget");
                inSkill = false;
            }
        }
        else if (fishName == "烈焰鱼")
        {
            // For 烈焰鱼, GetEnemy returns the nearest enemy plus up to two near it. Only the first
            // live one sets the landing point, and the explosion reaches the rest by its area.
            List<Transform> target = GetEnemy();
            List<FormatFish> fishList = new List<FormatFish>();
            foreach (Transform tra in target)
            {
                fishList.Add(tra.GetComponent<FormatFish>());
            }
            // The projectile arcs 5 units high over distance / 15 seconds, the same formula as the
            // normal attacks.
            float bulletJumpPower = 5;
            float bulletSpeed = 15;
            Transform animaTrans = transform.Find("fish").Find("武器");
            animaTrans.DOMove(animaTrans.position + Vector3.up * 4, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                animaTrans.DOMove(animaTrans.position + (transform.up * -4), Random.Range(0.15f, 0.2f)).OnComplete(() => {
                    Vector3 targetPos = Vector3.zero;
                    foreach (FormatFish fish in fishList)
                    {
                        if (fish != null)
                        {
                            targetPos = fish.transform.position;
                            break;
                        }
                    }
                    if (targetPos != Vector3.zero)
                    {
                        Transform ps = Instantiate(RuqinManager.Instance.attackPs[14], psParent).transform;
                        ps.position = transform.position + transform.right * 0.5f;
                        // The skill projectile is scaled to twice the prefab's scale; the normal
                        // 烈焰鱼 attack leaves it unscaled.
                        ps.localScale *= 2;
                        float disTo = Vector3.Distance(targetPos, animaTrans.position);
                        AudioManager.Instance.PlayAudio("射击魔法");
                        ps.DOJump(targetPos, bulletJumpPower, 1, disTo / bulletSpeed).OnComplete(() =>
                        {
                            Destroy(ps.gameObject);
                            HapticManager.Instance.AttackHaptic();
                            Transform ps2 = Instantiate(RuqinManager.Instance.attackPs2[14], psParent).transform;
                            ps2.position = ps.position;
                            Destroy(ps2.gameObject, 3f);
                            // Damage for this blast is handed to a ZhadanAttack on the explosion
                            // effect, given attack and this fish. The loop below adds the stun.
                            ps2.gameObject.AddComponent<ZhadanAttack>().Init(attack, this);
                            // Every enemy collider within 4 units of the landing point is stunned.
                            Collider[] colliders = Physics.OverlapSphere(ps2.position, 4);
                            foreach (Collider collider in colliders)
                            {
                                FormatFish tempFish = collider.GetComponent<FormatFish>();
                                if (tempFish != null && tempFish.GetIsSelf() != isSelf)
                                {
                                    tempFish.OnDizz();
                                }
                            }
                            StartCoroutine("MoveToTarget");
                        });
                        HapticManager.Instance.AttackHaptic();
                    }
                    else
                    {
                        StartCoroutine("MoveToTarget");
                    }
                });
            });
        }
    }

    /// <summary>
    /// The collider is a trigger only during the 鱼骑士 charge, so contacts count only then. Each
    /// enemy entered takes attack damage and is pushed away from the knight.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (inSkill && fishName == "鱼骑士")
        {
            FormatFish fish = other.GetComponent<FormatFish>();
            if (fish != null && fish.GetIsSelf() != isSelf)
            {
                // 造成伤害 + 击飞
                fish.OnAttack(attack);
                Vector3 tempForce = fish.transform.position - transform.position;
                // Forces do not move kinematic bodies, so the target is made dynamic first. The
                // force is 500 times the offset, for example 1000 for an enemy 2 units away.
                fish.GetComponent<Rigidbody>().isKinematic = false;
                fish.GetComponent<Rigidbody>().AddForce(tempForce * 500);
            }
        }
    }

    /// <summary>
    /// Plays the normal attack for fishName. Melee names deal damage when their swing tween
    /// completes. Ranged names fire a projectile whose landing or a helper component does the
    /// damage. The FormatFish list is fixed at call time, and targets destroyed before the callback
    /// are filtered out in the ranged branches.
    /// </summary>
    private void AttackEnemy(List<Transform> target)
    {
        List<FormatFish> fishList = new List<FormatFish>();
        foreach (Transform tra in target)
        {
            if (tra != null)
            {
                fishList.Add(tra.GetComponent<FormatFish>());
            }
        }
        // Shared by the arcing projectiles below. A target 15 units away is reached in 1 s along
        // an arc 5 units high.
        float bulletJumpPower = 5;
        float bulletSpeed = 15;
        // 鱼种类不一样，在这里改攻击动作。
        if (fishName == "步兵")
        {
            // The "fish" child is the body model. It pulls back 1 unit, lunges 1.2 units forward,
            // then settles at -0.2, all relative to the root's position.
            Transform animaTrans = transform.Find("fish");
            animaTrans.DOMove(transform.position + transform.right * -1, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                animaTrans.DOMove(transform.position + transform.right * 1.2f, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                    foreach (FormatFish fish in fishList)
                    {
                        fish.OnAttack(attack);
                    }
                    AudioManager.Instance.PlayAudio("劈砍");
                    Transform ps = Instantiate(RuqinManager.Instance.attackPs[0], psParent).transform;
                    ps.position = transform.position + transform.right * 0.5f;
                    ps.localScale = Vector3.one * 3;
                    ps.localEulerAngles = transform.eulerAngles + new Vector3(0, 90, 90);
                    Destroy(ps.gameObject, 3f);
                    HapticManager.Instance.AttackHaptic();
                    animaTrans.DOMove(transform.position + transform.right * -0.2f, Random.Range(0.08f, 0.1f)).OnComplete(() =>
                    {
                    });
                });
            });
        }
        else if (fishName == "弓兵")
        {
            // Weapon moves here are local, relative to the weapon's current position, so a bow
            // raised 1 and lowered 1.2 ends 0.2 below where it started until the final move brings
            // it back.
            Transform animaTrans = transform.Find("fish").Find("武器");
            animaTrans.DOLocalMove(animaTrans.localPosition + Vector3.up * 1, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                animaTrans.DOLocalMove(animaTrans.localPosition + Vector3.down * 1.2f, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                    Vector3 targetPos = Vector3.zero;
                    foreach (FormatFish fish in fishList)
                    {
                        if (fish != null)
                        {
                            targetPos = fish.transform.position;
                            break;
                        }
                    }
                    if (targetPos != Vector3.zero)
                    {
                        AudioManager.Instance.PlayAudio("射击物理");
                        Transform ps = Instantiate(RuqinManager.Instance.attackPs[1], psParent).transform;
                        ps.position = transform.position + Vector3.up * 0.5f;
                        ps.forward = targetPos - transform.position;
                        // The projectile flies via BulletAttack toward the first target. If that
                        // target is already gone, the projectile is removed and no damage is done.
                        if (fishList[0] != null)
                        {
                            ps.gameObject.AddComponent<BulletAttack>().MoveToTarget(ps, fishList[0].transform, () => {
                                // Damage lands when BulletAttack invokes this callback, and it is
                                // applied only to targets that still exist then.
                                foreach (FormatFish fish in fishList)
                                {
                                    if (fish != null)
                                    {
                                        fish.OnAttack(attack);
                                    }
                                }
                                Destroy(ps.gameObject);
                                HapticManager.Instance.AttackHaptic();
                                Transform ps2 = Instantiate(RuqinManager.Instance.attackPs2[1], psParent).transform;
                                ps2.position = ps.position;
                                ps2.localScale = Vector3.one * 3;
                                Destroy(ps2.gameObject, 3f);
                            });
                        }
                        else
                        {
                            Destroy(ps.gameObject);
                        }
                        HapticManager.Instance.AttackHaptic();
                    }
                    animaTrans.DOLocalMove(animaTrans.localPosition + Vector3.up * 0.2f, Random.Range(0.08f, 0.1f));
                });
            });
             
        }
        else if (fishName == "盾兵")
        {
            // Melee like 步兵, but the motion is a weapon raise and strike rather than a body lunge.
            Transform animaTrans = transform.Find("fish").Find("武器");
            animaTrans.DOLocalMove(animaTrans.localPosition + Vector3.up * 1.2f, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                animaTrans.DOLocalMove(animaTrans.localPosition + Vector3.down * 1.4f, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                    foreach (FormatFish fish in fishList)
                    {
                        fish.OnAttack(attack);
                    }
                    AudioManager.Instance.PlayAudio("劈砍");
                    Transform ps = Instantiate(RuqinManager.Instance.attackPs[2], psParent).transform;
                    ps.position = transform.position + transform.right * 0.5f;
                    ps.localScale = Vector3.one * 3;
                    ps.localEulerAngles = transform.eulerAngles + new Vector3(0, 90, 90);
                    Destroy(ps.gameObject, 3f);
                    HapticManager.Instance.AttackHaptic();
                    animaTrans.DOLocalMove(animaTrans.localPosition + Vector3.up * 0.2f, Random.Range(0.08f, 0.1f));
                });
            });
        }
        else if (fishName == "炸弹兵")
        {
            // This projectile arcs to the first live target. On landing, a ZhadanAttack on the
            // explosion effect handles damage, so this method never calls OnAttack for this name.
            Transform animaTrans = transform.Find("fish");
            animaTrans.DOMove(transform.position + transform.right * -1, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                animaTrans.DOMove(transform.position + transform.right * 1.2f, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                    Vector3 targetPos = Vector3.zero;
                    foreach (FormatFish fish in fishList)
                    {
                        if (fish != null)
                        {
                            targetPos = fish.transform.position;
                            break;
                        }
                    }
                    if (targetPos != Vector3.zero)
                    {
                        AudioManager.Instance.PlayAudio("射击魔法");
                        Transform ps = Instantiate(RuqinManager.Instance.attackPs[3], psParent).transform;
                        ps.position = transform.position + transform.right * 0.5f;
                        ps.localScale = Vector3.one * 2.3f;
                        float disTo = Vector3.Distance(targetPos, animaTrans.position);
                        Vector3 rotaNum = new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));
                        // A random spin runs out and back over half the flight time each way, so
                        // it takes the whole flight. A 15-unit throw spins for 0.5 s and back for
                        // 0.5 s.
                        ps.DORotate(ps.localEulerAngles + rotaNum, disTo / bulletSpeed / 2).SetLoops(2, LoopType.Yoyo);
                        ps.DOJump(targetPos, bulletJumpPower, 1, disTo / bulletSpeed).OnComplete(() =>
                        {
                            AudioManager.Instance.PlayAudio("爆炸");
                            Destroy(ps.gameObject);
                            HapticManager.Instance.AttackHaptic();
                            Transform ps2 = Instantiate(RuqinManager.Instance.attackPs2[3], psParent).transform;
                            ps2.position = ps.position;
                            Destroy(ps2.gameObject, 3f);
                            ps2.gameObject.AddComponent<ZhadanAttack>().Init(attack, this);
                        }).SetEase(Ease.Linear);
                        HapticManager.Instance.AttackHaptic();
                    }
                    animaTrans.DOMove(transform.position + transform.right * -0.2f, Random.Range(0.08f, 0.1f));
                });
            });
        }
        else if (fishName == "法师")
        {
            Transform animaTrans = transform.Find("fish").Find("武器");
            Transform pifengTrans = transform.Find("fish").Find("披风");
            // A single random duration drives both the cape and the staff, so they move in step.
            float animaTime = Random.Range(0.15f, 0.2f);
            pifengTrans.DOLocalRotate(new Vector3(20, 0, 0), animaTime).OnComplete(() => {
                pifengTrans.DOLocalRotate(Vector3.zero, animaTime);
            });
            animaTrans.DOLocalMove(animaTrans.localPosition + transform.right * -2 + Vector3.up * 2, animaTime).OnComplete(() => {
                animaTrans.DOLocalMove(animaTrans.localPosition + transform.right * 2f - Vector3.up * 2, animaTime).OnComplete(() => {
                    Vector3 targetPos = Vector3.zero;
                    foreach (FormatFish fish in fishList)
                    {
                        if (fish != null)
                        {
                            targetPos = fish.transform.position;
                            break;
                        }
                    }
                    if (targetPos != Vector3.zero)
                    {
                        AudioManager.Instance.PlayAudio("射击魔法");
                        Transform ps = Instantiate(RuqinManager.Instance.attackPs[4], psParent).transform;
                        ps.position = transform.position + transform.right * 0.5f;
                        ps.forward = targetPos - ps.position;
                        // The bolt is destroyed after 3 s whatever happens. Its effect is given to
                        // a FashiAttack initialised with attack, this fish and 4.
                        Destroy(ps.gameObject, 3f);
                        HapticManager.Instance.AttackHaptic();
                        ps.gameObject.AddComponent<FashiAttack>().Init(attack, this, 4);
                        HapticManager.Instance.AttackHaptic();
                    }
                });
            });
        }
        else if (fishName == "刺客")
        {
            // The weapon spins through 8 yoyo loops of 0.04 s (0.32 s) before damage lands.
            Transform animaTrans = transform.Find("fish").Find("武器");
            animaTrans.DOLocalRotate(animaTrans.localEulerAngles + new Vector3(0, 45, 0), 0.04f).SetLoops(8, LoopType.Yoyo).SetEase(Ease.Linear).OnComplete(() => {
                foreach (FormatFish fish in fishList)
                {
                    fish.OnAttack(attack);
                }
                AudioManager.Instance.PlayAudio("劈砍");
                Transform ps = Instantiate(RuqinManager.Instance.attackPs[0], psParent).transform;
                ps.position = transform.position + transform.right * 0.5f;
                ps.localScale = Vector3.one * 3;
                ps.localEulerAngles = transform.eulerAngles + new Vector3(0, 90, 90);
                Destroy(ps.gameObject, 3f);
                HapticManager.Instance.AttackHaptic();
            });
        }
        else if (fishName == "巨型鱼")
        {
            // The 0.4 s wobble runs alongside a 0.8 s raise, then a 0.3 s slam, so the impact
            // comes about 1.1 s after the call.
            Transform animaTrans = transform.Find("fish").Find("武器");
            animaTrans.DOLocalRotate(animaTrans.localEulerAngles + new Vector3(45, 0, 0), 0.1f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear);
                animaTrans.DOLocalMove(animaTrans.localPosition + Vector3.up * 4, 0.8f).OnComplete(() => {
                    // 这个攻击有硬直
                    animaTrans.DOLocalMove(animaTrans.localPosition + Vector3.down * 3, 0.3f).OnComplete(() => {
                        AudioManager.Instance.PlayAudio("锤子");
                        Transform ps = Instantiate(RuqinManager.Instance.attackPs3[6], psParent).transform;
                        // The impact effect is placed 3 units ahead of the weapon, and a
                        // JuxingAttack on it is given attack and this fish.
                        ps.position = animaTrans.position + transform.right * 3;
                        Destroy(ps.gameObject, 3f);
                        HapticManager.Instance.AttackHaptic();
                        // Rotation and position reset over 1 s after a 0.3 s delay.
                        animaTrans.DOLocalRotate(Vector3.zero, 1f).SetDelay(0.3f);
                        animaTrans.DOLocalMove(animaTrans.localPosition + Vector3.down * 1, 1f).SetDelay(0.3f);
                        ps.gameObject.AddComponent<JuxingAttack>().Init(attack, this);
                    }); 
                });
        }
        else if (fishName == "投石鱼")
        {
            Transform animaTrans = transform.Find("fish");
            animaTrans.DOMove(transform.position + transform.right * -1, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                animaTrans.DOMove(transform.position + transform.right * 1.2f, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                    Vector3 targetPos = Vector3.zero;
                    foreach (FormatFish fish in fishList)
                    {
                        if (fish != null)
                        {
                            targetPos = fish.transform.position;
                            break;
                        }
                    }
                    if (targetPos != Vector3.zero)
                    {
                        AudioManager.Instance.PlayAudio("射击魔法");
                        Transform ps = Instantiate(RuqinManager.Instance.attackPs[7], psParent).transform;
                        ps.position = transform.position + transform.right * 0.5f;
                        ps.localScale = Vector3.one * 3;
                        ps.localEulerAngles = transform.eulerAngles + new Vector3(0, 90, 90);
                        float disTo = Vector3.Distance(targetPos, animaTrans.position);
                        ps.DOJump(targetPos, bulletJumpPower, 1, disTo / bulletSpeed).OnComplete(() =>
                        {
                            AudioManager.Instance.PlayAudio("爆炸");
                            Destroy(ps.gameObject);
                            HapticManager.Instance.AttackHaptic();
                            Transform ps2 = Instantiate(RuqinManager.Instance.attackPs2[7], psParent).transform;
                            ps2.position = ps.position;
                            ps2.localScale = Vector3.one * 3;
                            // The fish may be destroyed during the flight; Unity's null check then
                            // skips the rotation that copies its angles.
                            if (transform != null)
                            {
                                ps2.localEulerAngles = transform.eulerAngles + new Vector3(0, 90, 90);
                            }
                            Destroy(ps2.gameObject, 3f);
                            Transform ps3 = Instantiate(RuqinManager.Instance.attackPs3[7], psParent).transform;
                            ps3.position = ps.position;
                            // Damage for this shot is handed to a ToushiAttack on a third effect
                            // at the landing point.
                            ps3.gameObject.AddComponent<ToushiAttack>().Init(attack, this);
                        });
                        HapticManager.Instance.AttackHaptic();
                    }
                    animaTrans.DOMove(transform.position + transform.right * -0.2f, Random.Range(0.08f, 0.1f));
                });
            });
        }
        else if (fishName == "自爆鱼")
        {
            // A suicide attack: the explosion effect carries a ZibaoAttack, and the fish then
            // deals 99999 damage to itself.
            Transform animaTrans = transform.Find("fish");
            animaTrans.DOMove(transform.position + transform.right * -1, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                animaTrans.DOMove(transform.position + transform.right * 1.2f, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                    AudioManager.Instance.PlayAudio("爆炸");
                    Transform ps = Instantiate(RuqinManager.Instance.attackPs[8], psParent).transform;
                    ps.position = transform.position + transform.right * 0.5f;
                    ps.localScale = Vector3.one * 3;
                    ps.localEulerAngles = transform.eulerAngles + new Vector3(0, 90, 90);
                    Destroy(ps.gameObject, 5f);
                    HapticManager.Instance.AttackHaptic();
                    ps.gameObject.AddComponent<ZibaoAttack>().Init(attack, this);
                    // 99999 damage goes through the normal OnAttack path, so any health up to that
                    // value ends in OnDeath with its reporting and soul effect.
                    OnAttack(99999);
                });
            });
        }
        else if (fishName == "死灵法师")
        {
            // Does no damage itself. After a 0.8 s spin, a 0.6 s raise and a 0.4 s lowering, it
            // asks FormatManager to create a bone fish 3 units ahead on the same side, using this
            // fish's star.
            Transform animaTrans = transform.Find("fish").Find("武器");
            animaTrans.DOLocalRotate(animaTrans.localEulerAngles + new Vector3(0, 45, 0), 0.1f).SetLoops(8, LoopType.Yoyo).SetEase(Ease.Linear).OnComplete(() => {
                animaTrans.DOLocalMove(animaTrans.localPosition + Vector3.up * 6, 0.6f).OnComplete(() => {
                    animaTrans.DOLocalMove(animaTrans.localPosition - Vector3.up * 6, 0.4f).OnComplete(() => {
                        Vector3 targetPos = transform.position + transform.forward * 3;
                        FormatManager.Instance.GenerateBoneFish(star, targetPos, isSelf);
                        HapticManager.Instance.AttackHaptic();
                        Transform ps2 = Instantiate(RuqinManager.Instance.attackPs[9], psParent).transform;
                        ps2.position = targetPos;
                        ps2.localScale = Vector3.one * 3;
                        ps2.localEulerAngles = transform.eulerAngles + new Vector3(0, 90, 90);
                        Destroy(ps2.gameObject, 3f);
                    });
                });
            });
        }
        else if (fishName == "鱼骑士")
        {
            // This is the normal attack between charges, a body lunge like 步兵 with its own effect.
            Transform animaTrans = transform.Find("fish");
            animaTrans.DOMove(transform.position + transform.right * -1, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                animaTrans.DOMove(transform.position + transform.right * 1.2f, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                    foreach (FormatFish fish in fishList)
                    {
                        fish.OnAttack(attack);
                    }
                    AudioManager.Instance.PlayAudio("劈砍");
                    Transform ps = Instantiate(RuqinManager.Instance.attackPs[10], psParent).transform;
                    ps.position = transform.position + transform.right * 0.5f;
                    ps.localScale = Vector3.one * 3;
                    ps.localEulerAngles = transform.eulerAngles + new Vector3(90, -90, 90);
                    Destroy(ps.gameObject, 3f);
                    HapticManager.Instance.AttackHaptic();
                    animaTrans.DOMove(transform.position + transform.right * -0.2f, Random.Range(0.08f, 0.1f));
                });
            });
        }
        else if (fishName == "鱼奶妈")
        {
            // For 鱼奶妈, fishList comes from GetFriend through MoveToTarget, so it holds one
            // own-side fish.
            Transform animaTrans = transform.Find("fish");
            animaTrans.DOMove(transform.position + transform.right * -1, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                animaTrans.DOMove(transform.position + transform.right * 1.2f, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                    foreach (FormatFish fish in fishList)
                    {
                        // The healer's normal attack heals its target by attack instead of dealing
                        // damage, if the target still lives.
                        if (fish != null)
                        {
                            fish.RestoreHealth(attack);
                        }
                    }
                    HapticManager.Instance.AttackHaptic();
                });
            });
        }
        else if (fishName == "寒冰鱼")
        {
            // Like 弓兵, but the swing times are fixed at 0.17 s and the bullet slows its targets as
            // well as damaging them.
            Transform animaTrans = transform.Find("fish").Find("武器");
            animaTrans.DOLocalMove(animaTrans.localPosition + Vector3.up * 2, 0.17f).OnComplete(() => {
                animaTrans.DOLocalMove(animaTrans.localPosition + Vector3.down * 2.2f, 0.17f).OnComplete(() => {
                    Vector3 targetPos = Vector3.zero;
                    foreach (FormatFish fish in fishList)
                    {
                        if (fish != null)
                        {
                            targetPos = fish.transform.position;
                            break;
                        }
                    }
                    if (targetPos != Vector3.zero)
                    {
                        AudioManager.Instance.PlayAudio("射击物理");
                        Transform ps = Instantiate(RuqinManager.Instance.attackPs[12], psParent).transform;
                        ps.position = transform.position + Vector3.up * 0.5f;
                        ps.forward = targetPos - transform.position;
                        if (fishList[0] != null)
                        {
                            ps.gameObject.AddComponent<BulletAttack>().MoveToTarget(ps, fishList[0].transform, () => {
                                foreach (FormatFish fish in fishList)
                                {
                                    if (fish != null)
                                    {
                                        fish.OnAttack(attack);
                                        // The slow follows the damage, so it only affects fish
                                        // that survive the hit.
                                        fish.OnSlowDown();
                                    }
                                }
                                Destroy(ps.gameObject);
                                HapticManager.Instance.AttackHaptic();
                            });
                        }
                        else
                        {
                            Destroy(ps.gameObject);
                        }
                        HapticManager.Instance.AttackHaptic();
                    }
                    animaTrans.DOLocalMove(animaTrans.localPosition + Vector3.up * 0.2f, Random.Range(0.08f, 0.1f));
                });
            });
        }
        else if (fishName == "剑圣鱼")
        {
            // This is melee. The skill branch in UseSkill is the dash version.
            Transform animaTrans = transform.Find("fish").Find("武器");
            animaTrans.DOLocalMove(animaTrans.localPosition + transform.right * -1f, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                animaTrans.DOLocalMove(animaTrans.localPosition + transform.right * 1.2f, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                    foreach(FormatFish fish in fishList)
                    {
                        fish.OnAttack(attack);
                    }
                    AudioManager.Instance.PlayAudio("劈砍");
                    Transform ps = Instantiate(RuqinManager.Instance.attackPs[13], psParent).transform;
                    ps.position = transform.position + transform.right * 0.5f;
                    ps.localScale = Vector3.one * 3;
                    ps.localEulerAngles = transform.eulerAngles + new Vector3(90, 90, 90);
                    Destroy(ps.gameObject, 3f);
                    HapticManager.Instance.AttackHaptic();
                    animaTrans.DOLocalMove(animaTrans.localPosition + transform.right * -0.2f, Random.Range(0.08f, 0.1f));
                });
            });
        }
        else if (fishName == "烈焰鱼")
        {
            // On landing, damage comes from a LieyanAttack on the blast effect, with no stun; the
            // stun is added only in the skill version.
            Transform animaTrans = transform.Find("fish").Find("武器");
            animaTrans.DOLocalMove(animaTrans.localPosition + Vector3.up * 6, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                animaTrans.DOLocalMove(animaTrans.localPosition + transform.up * -6, Random.Range(0.15f, 0.2f)).OnComplete(() => {
                    Vector3 targetPos = Vector3.zero;
                    for (int i = 0; i < fishList.Count; i++)
                    {
                        if (fishList[i] != null)
                        {
                            targetPos = fishList[i].transform.position;
                            break;
                        }
                    }
                    if (targetPos != Vector3.zero)
                    {
                        Transform ps = Instantiate(RuqinManager.Instance.attackPs[14], psParent).transform;
                        ps.position = transform.position + transform.right * 0.5f;
                        float disTo = Vector3.Distance(targetPos, animaTrans.position);
                        AudioManager.Instance.PlayAudio("射击魔法");
                        ps.DOJump(targetPos, bulletJumpPower, 1, disTo / bulletSpeed).OnComplete(() =>
                        {
                            Destroy(ps.gameObject);
                            HapticManager.Instance.AttackHaptic();
                            Transform ps2 = Instantiate(RuqinManager.Instance.attackPs2[14], psParent).transform;
                            ps2.position = ps.position;
                            Destroy(ps2.gameObject, 3f);
                            ps2.gameObject.AddComponent<LieyanAttack>().Init(attack, this);
                            AudioManager.Instance.PlayAudio("火焰");
                        });
                        HapticManager.Instance.AttackHaptic();
                    }
                });
            });
        }
    }

    public void OnAttack(int power) // 攻击发动方被攻击一方减血
    {
        // This immunity check comes before the death check, so a 剑圣鱼 in its skill ignores all
        // damage.
        if (inSkill && fishName == "剑圣鱼")
        {
            return;
        }
        if (inDeath)
        {
            return;
        }
        // Health may go below zero. For example, health 10 hit for 15 ends at -5 and dies.
        health -= power;
        if (health <= 0)
        {
            inDeath = true;
            OnDeath();
        }
    }

    public void RestoreHealth(int power) // 治疗效果
    {
        // Healing is capped at maxHealth. Health 80 with a maximum of 100, healed by 30, ends at
        // 100. The sound and effect play even when nothing is gained.
        health += power;
        if (health > maxHealth)
        {
            health = maxHealth;
        }
        AudioManager.Instance.PlayAudio("恢复");
        // The heal effect is parented to the fish and removed after 3 s, or earlier if the fish is
        // destroyed.
        Destroy(Instantiate(RuqinManager.Instance.naimaPs1, transform), 3f);
    }

    /// <summary>
    /// Halves attack and move speed for 2 s. A repeat hit does not halve again; it restarts the 2 s
    /// timer. Hits at t = 0 and t = 1.5 end the slow at t = 3.5. The halved moveSpeed has no jitter
    /// until MoveToTarget recomputes it.
    /// </summary>
    public void OnSlowDown()
    {
        if (inSkill && fishName == "剑圣鱼")
        {
            return;
        }
        if (!inSlowDown)
        {
            inSlowDown = true;
            attackSpeed = maxAttackSpeed / 2;
            moveSpeed = maxMoveSpeed / 2;
            slowDownPs = Instantiate(RuqinManager.Instance.hanbingPs1, transform).transform;
            slowDownCoroutine = StartCoroutine(Delay(2f, () => {
                // The effect may already be gone, because OnFrozen destroys it while the slow
                // timer keeps running.
                if (slowDownPs != null)
                {
                    Destroy(slowDownPs.gameObject);
                }
                attackSpeed = maxAttackSpeed;
                moveSpeed = maxMoveSpeed;
                inSlowDown = false;
                slowDownCoroutine = null;
            }));
        }
        else
        {
            if(slowDownCoroutine != null)
            {
                StopCoroutine(slowDownCoroutine);
            }
            slowDownCoroutine = StartCoroutine(Delay(2f, () => {
                if (slowDownPs != null)
                {
                    Destroy(slowDownPs.gameObject);
                }
                attackSpeed = maxAttackSpeed;
                moveSpeed = maxMoveSpeed;
                inSlowDown = false;
                slowDownCoroutine = null;
            }));
        }
    }
    /// <summary>
    /// Stops the fish for 3 s and stops its loop. A repeat freeze restarts the timer from the
    /// latest hit. The slow effect is removed, but the slow itself keeps its own timer.
    /// </summary>
    public void OnFrozen()
    {
        if (inSkill && fishName == "剑圣鱼")
        {
            return;
        }
        AudioManager.Instance.PlayAudio("冰冻");
        if (slowDownPs != null)
        {
            Destroy(slowDownPs.gameObject);
        }
        StopCoroutine("MoveToTarget");
        // Also kills a knight charge or a 剑圣鱼 return that is in progress, so their OnComplete
        // cleanup does not run; a knight's charge is ended here instead, and the expiry restarts
        // the loop.
        EndCharge();
        // This kills tweens on the root transform only; tweens on the "fish" child or the weapon
        // keep playing.
        transform.DOKill();
        if (!inFrozen)
        {
            inFrozen = true;
            // A kinematic body is not moved by forces, so pushes and gravity do not shift a frozen
            // fish.
            GetComponent<Rigidbody>().isKinematic = true;
            frozenPs = Instantiate(RuqinManager.Instance.hanbingPs2, transform).transform;
            frozenCoroutine = StartCoroutine(Delay(3f, () => {
                // The expiry restores physics, clears the flag and restarts the loop. It does not
                // check inDizz.
                Destroy(frozenPs.gameObject);
                GetComponent<Rigidbody>().isKinematic = false;
                inFrozen = false;
                frozenCoroutine = null;
                // A loop that a skill callback or the other effect's expiry started meanwhile is
                // replaced, so only one runs.
                StopCoroutine("MoveToTarget");
                StartCoroutine("MoveToTarget");
            }));
        }
        else
        {
            if (frozenCoroutine != null)
            {
                StopCoroutine(frozenCoroutine);
            }
            frozenCoroutine = StartCoroutine(Delay(3f, () => {
                if (frozenPs != null)
                {
                    Destroy(frozenPs.gameObject);
                }
                GetComponent<Rigidbody>().isKinematic = false;
                inFrozen = false;
                frozenCoroutine = null;
                StopCoroutine("MoveToTarget");
                StartCoroutine("MoveToTarget");
            }));
        }
        
    }
    /// <summary>
    /// Ends a knight's charge that a freeze or stun cuts short: its effect, trigger body and
    /// inSkill, which the charge's own OnComplete would have cleared.
    /// </summary>
    void EndCharge()
    {
        if (inSkill && fishName == "鱼骑士")
        {
            if (chargePs != null)
            {
                Destroy(chargePs.gameObject);
            }
            // isKinematic is left alone here; OnFrozen and OnDizz set it, and their expiry clears
            // it.
            GetComponent<Collider>().isTrigger = false;
            inSkill = false;
        }
    }

    /// <summary>
    /// Same pattern as OnFrozen, with its own flag, effect and 3 s timer, so a stun and a freeze
    /// run independently. A stun does not remove the slow effect.
    /// </summary>
    public void OnDizz()
    {
        if (inSkill && fishName == "剑圣鱼")
        {
            return;
        }
        AudioManager.Instance.PlayAudio("眩晕");
        StopCoroutine("MoveToTarget");
        EndCharge();
        transform.DOKill();
        if (!inDizz)
        {
            inDizz = true;
            GetComponent<Rigidbody>().isKinematic = true;
            dizzPs = Instantiate(RuqinManager.Instance.xuanyunPs, transform).transform;
            dizzCoroutine = StartCoroutine(Delay(3f, () => {
                Destroy(dizzPs.gameObject);
                GetComponent<Rigidbody>().isKinematic = false;
                inDizz = false;
                dizzCoroutine = null;
                // A loop that a skill callback or the other effect's expiry started meanwhile is
                // replaced, so only one runs.
                StopCoroutine("MoveToTarget");
                StartCoroutine("MoveToTarget");
            }));
        }
        else
        {
            if (dizzCoroutine != null)
            {
                StopCoroutine(dizzCoroutine);
            }
            dizzCoroutine = StartCoroutine(Delay(3f, () => {
                if (dizzPs != null)
                {
                    Destroy(dizzPs.gameObject);
                }
                GetComponent<Rigidbody>().isKinematic = false;
                inDizz = false;
                dizzCoroutine = null;
                StopCoroutine("MoveToTarget");
                StartCoroutine("MoveToTarget");
            }));
        }
            
    }

    /// <summary>
    /// Reports the loss to TrainManager while training, otherwise to RuqinManager, then destroys
    /// the fish. Unity carries out Destroy at the end of the frame, so the transform is still
    /// readable for placing the soul effect 2 units above it.
    /// </summary>
    private void OnDeath()
    {
        // Kills tweens on the body model; tweens on the root or the weapon are not touched here.
        transform.Find("fish").DOKill();
        if (TrainManager.Instance.inTrain)
        {
            TrainManager.Instance.UpdatePkInfo();
        }
        else
        {
            RuqinManager.Instance.UpdatePkInfo(true);
        }
        Destroy(gameObject);
        GameObject soulPs;
        // The soul effect prefab is chosen by side and parented under psParent, so it survives the
        // fish.
        if (isSelf)
        {
            soulPs = RuqinManager.Instance.soulPs;
        }
        else
        {
            soulPs = RuqinManager.Instance.soulPsEnemy;
        }
        Instantiate(soulPs, RuqinManager.Instance.psParent).transform.position = transform.position + Vector3.up * 2;
    }

    /// <summary>
    /// These are the skill thresholds. With 4, a fish makes five normal attacks, then uses its
    /// skill on the next in-range check. 鱼骑士 makes six between charges, but starts above its
    /// threshold.
    /// </summary>
    private void InitSkillDic()
    {
        skillCountDic = new Dictionary<string, int> {
                { "鱼骑士", 5 },
                { "鱼奶妈", 4 },
                { "寒冰鱼", 4 },
                { "剑圣鱼", 4 },
                { "烈焰鱼",4 }
        };
    }

    /// <summary>
    /// Checks a 0.11-radius sphere at the current position for another fish. If it finds one, it
    /// moves this fish 1.1 units past that fish along dir, with a random z offset in [-1.1, 1.1],
    /// and returns true so the caller checks again. It returns false once the spot is free. Another
    /// fish at x = 4 with dir 1 puts this one at x = 5.1.
    /// </summary>
    bool CikeReplace(ref int dir)
    {
        Collider[] colliders = Physics.OverlapSphere(transform.position, 0.11f);
        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i].GetComponent<FormatFish>() != null && colliders[i].gameObject != gameObject)
            {
                transform.position = colliders[i].transform.position + Vector3.right * 1.1f * dir + new Vector3(0, 0, Random.Range(-1.1f, 1.1f));
                return true;
            }
        }

        return false;
    }
}
