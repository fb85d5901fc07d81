using UnityEngine;
using System.Collections;
using DG.Tweening;
using ScottGarland;
using EZObjectPools;

/// <summary>
/// The floor's boss. It works like Monster but has a multiple of the monster HP, always fights in
/// melee with a weapon tagged WeaponBoss, and uses the floor's BossSkill on the hero on a timer.
/// UIManager reads h for the boss gauge.
/// </summary>
public class Boss : MonoBehaviour
{
    public SpriteRenderer img_Head;
    public SpriteRenderer img_Body;
    public SpriteRenderer img_Weapon;
    public Transform Body;
    public GameObject Shadow;
    public GameObject Fx;
    public GameObject Weapon;
    public Animator wpAnim;
    public Animator LegAnim;
    public GameObject MissObj;
    public GameObject StunObj;
    public GameObject SkillFx;

    /// <summary>
    /// Boss HP is this many times the floor's monster HP, e.g. floor 10 gives 470 * 10 = 4700.
    /// </summary>
    public int HpTimes = 10;
    /// <summary>
    /// Seconds between two uses of the boss skill.
    /// </summary>
    public float SkillCool = 5f;

    /// <summary>
    /// HP ratio from 1 (full) to 0 (dead).
    /// </summary>
    public float h = 1f;

    BigInteger HP;
    BigInteger HPOrigin;
    GameManager GM;
    MyCharacter MC;
    Generator generator;
    HUDGen HG;
    GetCoin getCoin;
    EZObjectPool DeadFx;
    Rigidbody2D rigid;
    Transform myT;
    Transform chT;
    SpriteRenderer[] myRenderer;
    Vector3 oriPos;
    Vector3 mypos;
    Vector3 leftVec = new Vector3(1, 1, 1);
    Vector3 RightVec = new Vector3(-1, 1, 1);
    Vector3 magPos = new Vector3(0, 0.1f, 0);
    bool isDead;
    bool isLeft;
    float skillT;
    bool isSlow;
    bool isStun;
    Coroutine slowco;
    Coroutine stunco;

    void Awake()
    {
        GM = GameManager.Instance;
        rigid = GetComponent<Rigidbody2D>();
        generator = FindObjectOfType<Generator>();
        MC = FindObjectOfType<MyCharacter>();
        chT = MC.transform;
        HG = FindObjectOfType<HUDGen>();
        getCoin = FindObjectOfType<GetCoin>();
        myT = transform;
        oriPos = Body.localPosition;
        DeadFx = GameObject.Find("BoneGenerator").GetComponent<EZObjectPool>();
        myRenderer = Body.GetComponentsInChildren<SpriteRenderer>();
    }

    void OnEnable()
    {
        Init();
    }

    /// <summary>
    /// A pooled boss is reused, so every spawn restores full HP, looks and state.
    /// </summary>
    void Init()
    {
        // The pool makes its copies before the first floor sets MonHp; real spawns come later.
        if (GM.MonHp == null)
        {
            return;
        }
        int m_type = (int)GM.MapType;
        img_Head.sprite = MC.monHeadsBoss[m_type];
        img_Body.sprite = MC.monBodysBoss[m_type];
        img_Weapon.sprite = MC.monWeaponsBoss[m_type];

        HPOrigin = GM.MonHp * HpTimes;
        HP = HPOrigin;
        h = 1f;
        isDead = false;
        skillT = 0;
        Fx.SetActive(false);
        MissObj.SetActive(false);
        SkillFx.SetActive(false);
        Shadow.SetActive(true);
        Body.DOKill();
        Body.localPosition = oriPos;
        if (slowco != null) StopCoroutine(slowco);
        if (stunco != null) StopCoroutine(stunco);
        isSlow = false;
        isStun = false;
        StunObj.SetActive(false);
        wpAnim.speed = 0.3f;
        ToNormal();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Weapon"))
        {
            Hit(GM.Damage, DmgType.Normal, EffectType.None, EffectType.None);
        }
    }

    /// <summary>
    /// Same rolls as Monster.Hit: 0.45-0.55 of dmg, then skill effects, or for the hero's target
    /// the crit, buff and mastery bonuses. Bosses are not knocked back by skills.
    /// </summary>
    public void Hit(BigInteger dmg, DmgType type, EffectType effect1, EffectType effect2)
    {
        Body.DOKill();
        Body.localPosition = oriPos;
        Body.DOShakePosition(0.1f, 0.3f, 5, 90, false, true);
        if (isDead)
        {
            return;
        }
        dmg = BigInteger.Multiply(dmg, Random.Range(0.45f, 0.55f));
        if (type.Equals(DmgType.Skill))
        {
            HG.GenHUD(dmg, myT.position, HudType.SKL);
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
                MC.Heal(dmg);
            }
        }
        else
        {
            if (MC.NearEnemys != null && MC.NearEnemys.Equals(myT))
            {
                Fx.SetActive(false);
                Fx.SetActive(true);
                float petCriCog = GM.Pets[4] ? 0.03f : 0f;
                float petDmgCog = GM.Pets[9] ? 0.15f : 0f;
                bool isCri = Random.value < (GM.Status_Cri + petCriCog);
                if (MC.isBuffAtk) dmg *= 2;
                if (MC.isMad) dmg += BigInteger.Multiply(dmg, GM.m_value(1, 3));
                if (isCri)
                {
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
                HG.GenHUD(dmg, myT.position, HudType.DMG);
            }
            if (Random.value < (GM.Pets[5] ? 0.05f : 0f))
            {
                Slow();
            }
            if (Random.value < (GM.Pets[3] ? 0.03f : 0f) + GM.m_value(1, 2))
            {
                Stun();
            }
            if (Random.value < (GM.Pets[8] ? 0.1f : 0f) + GM.m_value(0, 2))
            {
                MC.Heal(dmg);
            }
        }
        HP -= dmg;
        if (HP < 0) HP = 0;
        h = BigInteger.FloatDivde(HP, HPOrigin);
        ToColor();
        if (HP <= 0)
        {
            Dead();
        }
        else
        {
            GM.HitSound();
        }
    }

    public void Miss()
    {
        MissObj.SetActive(false);
        MissObj.SetActive(true);
    }

    /// <summary>
    /// A reflected swing hits the boss with its own weapon damage, five times the monster attack.
    /// </summary>
    public void Reflect()
    {
        Hit(GM.MonAtk * 5, DmgType.Normal, EffectType.None, EffectType.None);
    }

    void ToColor()
    {
        Color c = isStun ? MC.StunColor : isSlow ? Color.blue : Color.red;
        for (int i = 0; i < myRenderer.Length; i++)
        {
            myRenderer[i].color = c;
        }
        if (!isStun && !isSlow)
        {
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

    void Slow()
    {
        if (slowco != null) StopCoroutine(slowco);
        slowco = StartCoroutine(slowStart());
    }

    IEnumerator slowStart()
    {
        isSlow = true;
        wpAnim.speed = 0.15f;
        yield return new WaitForSeconds(5);
        wpAnim.speed = 0.3f;
        isSlow = false;
        ToNormal();
    }

    void Stun()
    {
        if (stunco != null) StopCoroutine(stunco);
        stunco = StartCoroutine(StunStart());
        StunObj.SetActive(false);
        StunObj.SetActive(true);
    }

    /// <summary>
    /// A stunned boss neither moves, swings nor counts down its skill for 2 seconds.
    /// </summary>
    IEnumerator StunStart()
    {
        isStun = true;
        yield return new WaitForSeconds(2);
        isStun = false;
        StunObj.SetActive(false);
        ToNormal();
    }

    /// <summary>
    /// The floor's boss skill. Stun and Slow put that effect on the hero, Vamp drains the hit's
    /// damage back into the boss, and Pull drags the hero up to the boss. Each also deals three
    /// times the monster attack as skill damage.
    /// </summary>
    void UseSkill()
    {
        SkillFx.SetActive(false);
        SkillFx.SetActive(true);
        BigInteger dmg = GM.MonAtk * 3;
        switch (GM.BossSkill)
        {
            case BossSkill.Stun:
                MC.Hit(dmg, DmgType.Skill, EffectType.Stun, EffectType.None);
                break;
            case BossSkill.Slow:
                MC.Hit(dmg, DmgType.Skill, EffectType.Slow, EffectType.None);
                break;
            case BossSkill.Vamp:
                MC.Hit(dmg, DmgType.Skill, EffectType.None, EffectType.None);
                HP += dmg;
                if (HP > HPOrigin) HP = HPOrigin;
                h = BigInteger.FloatDivde(HP, HPOrigin);
                HG.GenHUD(dmg, myT.position, HudType.Heal);
                break;
            case BossSkill.Pull:
                Vector3 v = chT.position - myT.position;
                v.z = 0;
                chT.DOMove(myT.position + v.normalized, 0.3f);
                MC.Hit(dmg, DmgType.Skill, EffectType.None, EffectType.None);
                break;
        }
    }

    void Dead()
    {
        GM.KillBossNum += 1;
        isDead = true;
        // Leave the list before the events, so UIManager sees an empty field after the last boss.
        if (generator.Enemys.Contains(gameObject))
        {
            generator.Enemys.Remove(gameObject);
        }
        EventManager.TriggerEvent(MyEvent.MonDead);
        EventManager.TriggerEvent(MyEvent.ReTarget);
        GM.DropCoinSound();
        // A boss pays 10-15 times the monster coin, doubled by the coin buff.
        BigInteger winCoin = BigInteger.Multiply(GM.MonCoin * 10, Random.Range(1f, 1.5f));
        if (MC.isBuffCoin) winCoin += winCoin;
        HG.GenHUD(winCoin, myT.position, HudType.COIN);
        Shadow.SetActive(false);
        getCoin.GenCoin(myT.position, Random.Range(10, 20), winCoin);
        GameObject go;
        DeadFx.TryGetNextObject(myT.position, Quaternion.identity, out go);
        if (go != null) go.SetActive(true);
        gameObject.SetActive(false);
    }

    void FixedUpdate()
    {
        mypos = myT.position;
        mypos.z = mypos.y;
        myT.position = mypos;
        if (isDead)
        {
            return;
        }
        float dist = Vector2.Distance(myT.position, chT.position);
        bool canFight = !MC.isDead && !MC.isWait && !MC.isLifting && !isStun;
        Weapon.SetActive(canFight);
        if (!canFight || dist >= 10f)
        {
            StopMove();
            return;
        }
        isLeft = chT.position.x <= myT.position.x;
        Body.localScale = isLeft ? leftVec : RightVec;
        Weapon.transform.eulerAngles = GetAngle(chT.position + magPos, Weapon.transform.position);
        // Within 1.5 units the boss stands and swings, farther away it walks to the hero.
        bool near = dist < 1.5f;
        wpAnim.SetBool("isNearEnemy", near);
        if (near)
        {
            StopMove();
        }
        else
        {
            Move(dist);
        }
        skillT += Time.fixedDeltaTime;
        if (skillT >= SkillCool)
        {
            skillT = 0;
            UseSkill();
        }
    }

    void Move(float dist)
    {
        LegAnim.SetBool("isMove", true);
        Vector2 v = (Vector2)(chT.position - myT.position);
        // Slower than monsters: 5, dropping to 2.5 within 3 units.
        rigid.velocity = v.normalized * (dist < 3 ? 2.5f : 5f);
    }

    void StopMove()
    {
        LegAnim.SetBool("isMove", false);
        rigid.velocity = Vector2.zero;
    }

    Vector3 GetAngle(Vector3 vStart, Vector3 vEnd)
    {
        Vector2 v = (Vector2)(vEnd - vStart);
        Vector3 Angle = Vector3.zero;
        Angle.z = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg - (isLeft ? 0f : 180f);
        return Angle;
    }
}

public enum DmgType { Normal, Skill }

public enum EffectType { None, Stun, Slow, Vamp }

/// <summary>
/// Skill the floor's boss uses on the hero; UIManager rolls one of the four per floor.
/// </summary>
public enum BossSkill { Stun, Slow, Vamp, Pull }
