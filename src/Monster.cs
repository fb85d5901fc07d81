/*
 * Drives one pooled enemy. Each enable resets it from the current map and GameManager values, and
 * FixedUpdate chases or attacks the player by distance band. Hit applies randomized, buffed and
 * critical damage, then Dead pays out rewards and deactivates the object for reuse. Slow and stun
 * run as coroutines whose flags feed the tint in ToWhite, the movement gate in Move and the weapon
 * visibility in MeleeAtk. Awake needs MyCharacter, Generator, HUDGen, GetCoin, GetExp and Shoot in
 * the scene, plus a "BoneGenerator" object with a pool.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using ScottGarland;
using EZObjectPools;

public class Monster : MonoBehaviour
{
    public SpriteRenderer img_Head;
    public SpriteRenderer img_Body;
    public SpriteRenderer img_Bow;
    public SpriteRenderer img_Weapon;
    public SpriteRenderer img_Arrow;

    Generator generator;
    public GameObject Shadow;

    BigInteger HP;
    BigInteger HPOrigin;
    MyCharacter MC;
    /// <summary>
    /// The Body x scale is +1 when the player is on the left and -1 to mirror the body when the
    /// player is on the right.
    /// </summary>
    Vector3 leftVec = new Vector3(1, 1, 1);
    Vector3 RightVec = new Vector3(-1, 1, 1);

    Vector3 mypos;
    Transform myT;
    public GameObject Fx;
    HUDGen HG;

    Transform chT;
    bool isTarget;
    public bool isLeft;
    public Transform Body;
    Rigidbody2D rigid;

    public bool isDead;
    public PhysicsMaterial2D pm;
    public PhysicsMaterial2D pm0;
    public Transform HpGage;
    public GameObject HPObj;
    public Transform Arrow;
    GetCoin getCoin;
    GetExp getExp;
    Vector3 oriPos;
    GameManager GM;
    EZObjectPool DeadFx;
    public GameObject Weapon;
    public Animator wpAnim;
    public Animator LegAnim;
    public SpriteRenderer[] myRenderer;
    Shoot ST;
    bool isMelee;
    public GameObject MissObj;
    public GameObject StunObj;

    /// <summary>
    /// Small upward offset added to the player position when aiming the arrow and the weapon.
    /// </summary>
    Vector3 magPos = new Vector3(0, 0.1f, 0);

    int m_type;

    /// <summary>
    /// Runs once per instance, so cached references survive pool reuse. oriPos is captured here so
    /// that every reset and hit can snap Body back to it.
    /// </summary>
    void Awake()
    {
        GM = GameManager.Instance;
        rigid = GetComponent<Rigidbody2D>();
        generator = FindObjectOfType<Generator>();
        MC = FindObjectOfType<MyCharacter>();
        chT = MC.transform;
        HG = FindObjectOfType<HUDGen>();
        myT = transform;
        getCoin = FindObjectOfType<GetCoin>();
        getExp = FindObjectOfType<GetExp>();
        oriPos = Body.localPosition;
        DeadFx = GameObject.Find("BoneGenerator").GetComponent<EZObjectPool>();
        ST = FindObjectOfType<Shoot>();
        myRenderer = Body.GetComponentsInChildren<SpriteRenderer>();
    }
    void Start()
    {
    }
    void OnEnable()
    {
        Init();
    }

    /// <summary>
    /// Called from OnEnable, so an instance reused after Dead() gets fresh sprites for the current
    /// map type, a new 50/50 melee roll, full HP from GM.MonHp and a normal status.
    /// </summary>
    void Init()//생성시 호출해서 설정
    {
        m_type = (int)GM.MapType;
        img_Head.sprite = MC.monHeads[m_type];
        img_Body.sprite = MC.monBodys[m_type];
        img_Bow.sprite = MC.monBows[m_type];
        img_Weapon.sprite = MC.monWeapons[m_type];
        img_Arrow.sprite = MC.monArrows[m_type];

        isMelee = Random.value < 0.5f;//근접 공격 여부
        gameObject.layer = 9;
        MissObj.SetActive(false);
        StunObj.SetActive(false);
        HPOrigin = GM.MonHp;
        HP = HPOrigin;
        Fx.SetActive(false);
        isTarget = false;
        isDead = false;
        Shadow.SetActive(true);
        rigid.sharedMaterial = pm0;
        rigid.drag = 0;
        HPObj.SetActive(false);
        // Tweens are killed first so that a running scale or shake tween cannot overwrite the
        // restored values.
        HpGage.DOKill();
        HpGage.localScale = Vector3.one;
        Body.DOKill();
        Body.localPosition = oriPos;
        Arrow.gameObject.SetActive(false);
        SetNormal();
    }
    /// <summary>
    /// A stun colour or blue tint stays until the status coroutine ends and calls ToNormal.
    /// Otherwise a red flash reverts after 0.1 s.
    /// </summary>
    void ToWhite()
    {
        if (isStun)
        {
            for (int i = 0; i < myRenderer.Length; i++)
            {
                myRenderer[i].color = MC.StunColor;
            }
        }
        else if (isSlow)
        {
            for (int i = 0; i < myRenderer.Length; i++)
            {
                myRenderer[i].color = Color.blue;
            }
        }
        else
        {
            for (int i = 0; i < myRenderer.Length; i++)
            {
                myRenderer[i].color = Color.red;
            }
            Invoke("ToNormal", 0.1f);
        }
    }
    void ToNormal()
    {
        for (int i = 0; i < myRenderer.Length; i++)
        {
            myRenderer[i].color = Color.white;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Weapon"))
        {
            Hit(GM.Damage, DmgType.Normal, EffectType.None, EffectType.None);
        }
    }
    /// <summary>
    /// The shake runs even on a dead monster, but damage only lands while it is alive. The base
    /// roll keeps 45–55% of dmg, then skill hits and normal hits take separate paths.
    /// </summary>
    public void Hit(BigInteger dmg, DmgType type, EffectType effect1, EffectType effect2)
    {
        Body.DOKill();
        Body.localPosition = oriPos;
        Body.DOShakePosition(0.1f, 0.3f, 5, 90, false, true);

        if (!isDead)
        {
            float randRange = UnityEngine.Random.Range(0.45f, 0.55f);
            dmg = BigInteger.Multiply(dmg, randRange);

            // Skill hits skip crits and multipliers, knock the monster back and apply only the
            // effects passed in.
            if (type.Equals(DmgType.Skill))
            {
                HG.GenHUD(dmg, myT.position, HudType.SKL);

                Vector2 v = (Vector2)(chT.position - myT.position);
                // v points from the monster to the player, so the negative force pushes the
                // monster away.
                rigid.AddForce(v.normalized * -1000);

                GM.CriSound();

                if (effect1.Equals(EffectType.Slow) || effect2.Equals(EffectType.Slow))
                {
                    Slow();
                }
                if (effect1.Equals(EffectType.Stun) || effect2.Equals(EffectType.Stun))
                {
                    Stun();
                }
                if (effect1.Equals(EffectType.Vamp) || effect2.Equals(EffectType.Vamp))
                {
                    McHeal(dmg);
                }
            }
            else
            {
                // Only the player's current target shows its HP bar and gets the doubling or the
                // crit; other monsters take the plain rolled damage. With no target at all, no
                // number appears.
                if (MC.NearEnemys != null)
                {
                    if (MC.NearEnemys.Equals(myT))
                    {
                        HPObj.SetActive(true);
                        Fx.SetActive(false);
                        // Switching off and then on restarts the effect on every hit.
                        Fx.SetActive(true);
                        float petCriCog = 0;
                        if (GM.Pets[4])
                        {
                            petCriCog = 0.03f;
                        }
                        bool isCri = Random.value < (GM.Status_Cri + petCriCog);
                        if (MC.isBuffAtk) dmg *= 2;
                        if (MC.isMad) dmg += BigInteger.Multiply(dmg, GM.m_value(1, 3));

                        float petDmgCog = 0;
                        if (GM.Pets[9])
                        {
                            petDmgCog = 0.15f;
                        }
                        if (isCri)
                        {
                            // Trace with dmg 50 after the roll, Pets[9] set and m_value(0,3) at 0:
                            // 50 + 100 + 50*2*0.15 = 165. A non-crit gives 50 + 50 = 100. The
                            // attack buff and the mad bonus are applied before this step.
                            dmg += (dmg * 2) + BigInteger.Multiply(dmg, (2f) * (petDmgCog + GM.m_value(0, 3)));
                            GM.CriSound();
                            HG.GenHUD(dmg, myT.position, HudType.Cri);
                            EventManager.TriggerEvent(MyEvent.Critical);
                        }
                        else
                        {
                            dmg += dmg;
                            HG.GenHUD(dmg, myT.position, HudType.DMG);
                        }
                    }
                    else
                    {
                        HPObj.SetActive(false);
                        HG.GenHUD(dmg, myT.position, HudType.DMG);
                    }
                }

                //슬로우 확률 = (0.05(애완))

                float petSloCog = 0;
                // These rolls run on every normal hit. Slow is 5% with Pets[5], stun is 3% with
                // Pets[3] plus m_value(1,2), and heal is 10% with Pets[8] plus m_value(0,2).
                if (GM.Pets[5])
                {
                    petSloCog = 0.05f;
                }

                if (Random.value < petSloCog)
                {
                    Slow();
                }

                float petStunCog = 0;
                if (GM.Pets[3])
                {
                    petStunCog = 0.03f;
                }

                if (Random.value < petStunCog + GM.m_value(1, 2))
                {
                    Stun();
                }
                //흡혈
                float petVampCog = 0;
                if (GM.Pets[8])
                {
                    petVampCog = 0.1f;
                }

                if (Random.value < petVampCog + GM.m_value(0, 2))
                {
                    // Heals by the final damage, after crit and buffs.
                    MC.Heal(dmg);
                }
            }
            HP -= dmg;
            // Clamped so the gauge ratio is never negative. A zero-duration DOScaleX sets the bar
            // at once; for example, 30 of 120 HP gives 0.25.
            if (HP < 0) HP = 0;
            float ratio = BigInteger.FloatDivde(HP, HPOrigin);
            HpGage.DOScaleX(ratio, 0);

            ToWhite();

            if (HP <= 0)
            {
                Dead();
            }
            else
            {
                GM.HitSound();
            }
        }

    }
    void McHeal(BigInteger value)//흡혈
    {
        MC.Heal(value);
    }
    /// <summary>
    /// Switching off and then on replays the miss popup even while it is still showing.
    /// </summary>
    public void Miss()
    {
        MissObj.SetActive(false);
        MissObj.SetActive(true);
    }
    /// <summary>
    /// Routed through Hit as a normal hit, so it gets the same roll, multipliers and procs as a
    /// player hit.
    /// </summary>
    public void Reflect()
    {
        Hit(GM.MonAtk, DmgType.Normal, EffectType.None, EffectType.None);
    }

    /// <summary>
    /// Restarting the coroutine resets the 5 s timer instead of stacking. The weapon animation runs
    /// at half speed in the meantime.
    /// </summary>
    void Slow()
    {
        if (slowco != null) StopCoroutine(slowco);
        slowco = StartCoroutine(slowStart());
    }

    /// <summary>
    /// A repeat stun restarts the 2 s timer. While isStun is set, Move halts the monster and
    /// MeleeAtk hides both the weapon and the arrow.
    /// </summary>
    void Stun()
    {
        if (stunco != null) StopCoroutine(stunco);
        stunco = StartCoroutine(StunStart());
        StunObj.SetActive(false);
        StunObj.SetActive(true);
    }
    bool isSlow;
    bool isStun;
    /// <summary>
    /// Stops both status coroutines and restores the base weapon speed of 0.3, so a pooled monster
    /// starts without a status.
    /// </summary>
    void SetNormal()
    {
        if (slowco != null) StopCoroutine(slowco);
        if (stunco != null) StopCoroutine(stunco);
        wpAnim.speed = 0.3f;
        isSlow = false;
        isStun = false;

        StunObj.SetActive(false);

        ToNormal();
    }
    Coroutine slowco;
    IEnumerator slowStart()
    {
        isSlow = true;
        wpAnim.speed = 0.15f;
        yield return new WaitForSeconds(5);
        wpAnim.speed = 0.3f;
        isSlow = false;
        ToNormal();
    }
    Coroutine stunco;
    IEnumerator StunStart()
    {
        isStun = true;
        yield return new WaitForSeconds(2);
        isStun = false;
        StunObj.SetActive(false);
        ToNormal();
    }

    /// <summary>
    /// Deactivating the object at the end stops its coroutines, and the next OnEnable restores
    /// layer 9, drag, material and HP.
    /// </summary>
    void Dead()
    {
        GM.KillMonNum += 1;
        isDead = true;
        if (generator.Enemys.Contains(gameObject))
        {
            generator.Enemys.Remove(gameObject);
        }
        EventManager.TriggerEvent(MyEvent.MonDead);
        EventManager.TriggerEvent(MyEvent.ReTarget);
        Arrow.gameObject.SetActive(false);
        HPObj.SetActive(false);
        rigid.drag = 4;
        rigid.sharedMaterial = pm;
        GM.DropCoinSound();
        // The coin reward is MonCoin times 1 to 1.5, and it is doubled under the coin buff.
        BigInteger winCoin = BigInteger.Multiply(GM.MonCoin, Random.Range(1f, 1.5f));
        if (MC.isBuffCoin) winCoin += winCoin;
        HG.GenHUD(winCoin, myT.position, HudType.COIN);
        gameObject.layer = 12;
        Shadow.SetActive(false);
        // Integer Random.Range excludes the upper bound, giving 5 to 9 coin pickups and 2 to 4 exp
        // pickups.
        getCoin.GenCoin(myT.position, UnityEngine.Random.Range(5, 10), winCoin);
        getExp.GenExp(myT.position, UnityEngine.Random.Range(2, 5), GM.Floor);
        GameObject go;
        DeadFx.TryGetNextObject(myT.position, Quaternion.identity, out go);
        if (go != null) go.SetActive(true);
        gameObject.SetActive(false);
    }
    void FixedUpdate()
    {
        mypos = myT.position;
        // z follows y, so depth order tracks vertical position.
        mypos.z = mypos.y;
        myT.position = mypos;
        if (!isDead)
        {
            float dist = Vector2.Distance(myT.position, chT.position);
            // Beyond 10 units the monster issues no new move or attack.
            isTarget = dist < 10f;
            if (isTarget)
            {
                // True when the player is at or left of the monster. GetAngle reads it, so it must
                // be set before the aim lines.
                isLeft = chT.position.x <= myT.position.x;
                if (isLeft)
                {
                    Body.localScale = leftVec;
                }
                else
                {
                    Body.localScale = RightVec;
                }

                Arrow.eulerAngles = GetAngle(Arrow.position, chT.position + magPos);

                Weapon.transform.eulerAngles = GetAngle(chT.position + magPos, Weapon.transform.position);

                // Distance bands: under 1.2 the monster stops and swings; from 1.2 to 3 it
                // approaches at speed 3 with the weapon shown. From 3 to 5, ranged monsters hold
                // still when ST.isOK while melee ones approach, and from 5 to 10 they approach at
                // full speed.
                if (dist < 5f)
                {
                    if (dist < 3f)//근접 추적
                    {

                        if (dist > 1.2f)
                        {
                            Move(chT);
                            MeleeAtkStart(false);
                        }
                        else
                        {
                            MeleeAtkStart(true);
                            StopMove();
                        }
                        MeleeAtk(true);
                    }
                    else if (!isMelee)//원거리 추적
                    {
                        if (ST.isOK)
                        {
                            MeleeAtk(false);
                            StopMove();
                        }
                        else
                        {
                            Move(chT);
                        }
                    }
                    else//근거리몹일때
                    {
                        Move(chT);
                    }
                }
                else//추적
                {
                    MeleeAtk(false);
                    Move(chT);
                }
            }
        }
    }
    void MeleeAtkStart(bool yes)
    {
        if (wpAnim.gameObject.activeSelf)
        {
            wpAnim.SetBool("isNearEnemy", yes);
        }
    }
    /// <summary>
    /// Both sprites are hidden while the player is dead or waiting, or while this monster is
    /// stunned. Melee monsters always show the weapon; ranged ones show it when yes and show the
    /// arrow otherwise.
    /// </summary>
    void MeleeAtk(bool yes)
    {
        if (MC.isDead || MC.isWait)
        {
            Weapon.SetActive(false);
            Arrow.gameObject.SetActive(false);
        }
        else if (isStun)
        {
            Weapon.SetActive(false);
            Arrow.gameObject.SetActive(false);
        }
        else if (isMelee)
        {
            Weapon.SetActive(true);
            Arrow.gameObject.SetActive(false);
        }
        else
        {
            Weapon.SetActive(yes);
            Arrow.gameObject.SetActive(!yes);
        }
    }
    /// <summary>
    /// Speed is 7, dropping to 3 inside 3 units. A stunned monster is halted instead.
    /// </summary>
    void Move(Transform Tartget)
    {
        if (!isStun)
        {
            LegAnim.SetBool("isMove", true);
            Vector2 v = (Vector2)(Tartget.position - myT.position);
            float tartDist = Vector2.Distance(Tartget.position, myT.position);
            float getSpeed = 7f;
            if (tartDist < 3)
            {
                getSpeed = 3;
            }
            rigid.velocity = (v.normalized * getSpeed);
        }
        else
        {
            StopMove();
        }
    }
    void StopMove()
    {
        LegAnim.SetBool("isMove", false);
        rigid.velocity = Vector2.zero;
    }
    /// <summary>
    /// Returns a z rotation in degrees from vStart toward vEnd, minus 180 when the player is on the
    /// right. For example, v = (0,1) gives 90, or -90 when facing right.
    /// </summary>
    Vector3 GetAngle(Vector3 vStart, Vector3 vEnd)
    {
        Vector2 v = (Vector2)(vEnd - vStart);
        Vector3 Angle = Vector3.zero;
        if (isLeft)
        {
            Angle.z = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
        }
        else
        {
            Angle.z = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg - 180f;
        }
        return Angle;
    }
}
