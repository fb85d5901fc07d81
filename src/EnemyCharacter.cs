/*
 * Drives the PVP rival. Each enable loads the rival's record from PVPManager and computes attack,
 * defense and skill through GameManager, with defense serving as both starting and maximum HP.
 * FixedUpdate sets the mad state, chases the player, swings in range and fires up to four
 * cooldown-gated skills. Hits from the player's weapon roll miss, reflect, stun and heal before
 * calling Hit. Damage and heals pass through AddHP and setHpBar, whose HP fraction h also gates
 * the mad state and the heal skill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using EZObjectPools;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using ScottGarland;

public class EnemyCharacter : MonoBehaviour {

    public Color StunColor;

	public bool isDead;
    public Transform HpGage;
    public Transform HpGageBack;

    public Animator Anim;
    public Animator Anim_Weapon;
	public Animator tail_Anim;

	public bool isNearEnemy;
	public bool isLeft;

    public Transform Body;

    public Transform wpBody;
    public Transform Direction;
    public Transform wp;
	public GameObject MadFx;

    Rigidbody2D rigid;
    Transform myT;

    AudioSource audios;


    public AudioClip sound_sword;
    public AudioClip sound_hit;

    public SpriteRenderer Eq_Body;
    public SpriteRenderer Eq_Weapon;
    public SpriteRenderer Eq_Hood;

    public SpriteRenderer Eq_Head;
    public SpriteRenderer Eq_Tail;

    public GameObject stunFx;
    HUDGen HG;

    public GameObject reflectFx;

    public Transform Chabody;

    public GameObject[] Auras;
    SpriteRenderer[] myRenderer;
	EZObjectPool clonePool;
    GameManager GM;
    UIManager UM;
    MyCharacter MC;
    PVPManager PM;
	public PVPManager.pvp_user_data rivaldata;
	public Text rivalName;
	public float Cri;

	public BigInteger pvpAtk;
	public BigInteger pvpDef;
	public BigInteger pvpSkill;

	public BigInteger CurrentHP;
    Coroutine redco;
    public GameObject MissObj;
    Coroutine slowco;
    bool isSlow;
    public bool isStun;
    Coroutine stunco;

    public bool isMad;
    Vector3 dir1;
    Vector3 dir2;
    Vector3 tempDir;

    /// <summary>
    /// Body scale for each facing; the sign of x mirrors the sprite.
    /// </summary>
    Vector3 leftVec = new Vector3(1, 1, 1);
    Vector3 RightVec = new Vector3(-1, 1, 1);
    /// <summary>
    /// Spawn point, reapplied on every enable and whenever the player is lifting or waiting.
    /// </summary>
    Vector3 firstpos = new Vector3(3, 0, 0);
	public List<GameObject> SkillObj = new List<GameObject>();

	/// <summary>
	/// HP as a fraction of pvpDef. setHpBar writes it; the mad check and the heal-skill threshold
	/// read it.
	/// </summary>
	public float h = 1f;
	Vector3 mypos;
	Vector3 lastpos;
	public bool isMove;
	bool isdash;

	float[] CoolTime = new float[2];
	/// <summary>
	/// Base cooldowns in seconds for skills 0 to 3. CoolTime holds the remaining time and CoolB
	/// whether a skill is cooling.
	/// </summary>
	float[] CoolT = new float[] { 3f, 8f, 5f, 30f };
	bool[] CoolB;
	float healcool;


    void Awake()
    {
        GM = GameManager.Instance;
		MC = FindObjectOfType<MyCharacter>();
        PM = FindObjectOfType<PVPManager>();
        UM = FindObjectOfType<UIManager>();

        rigid = GetComponent<Rigidbody2D>();
        myT = transform;
        audios = GetComponent<AudioSource>();
        HG = FindObjectOfType<HUDGen>();
        
		clonePool = GameObject.Find("CloneGenerator").GetComponent<EZObjectPool>();
        reflectFx.SetActive(false);
		MadFx.SetActive(false);
        myRenderer = Body.GetComponentsInChildren<SpriteRenderer>();
    }

    void OnEnable()
    {
        myT.position = firstpos;
        rivaldata = PM.rivalresult;
		rivalName.text = rivaldata.name;
        SetCostume();
        SetAura();
        ChangeBody();

		pvpAtk = GM.PVP_Atk(rivaldata.Lv_atk, rivaldata.Cos_Helmet);
		pvpDef = GM.PVP_Def(rivaldata.Lv_def, rivaldata.Cos_Tail);
		pvpSkill = GM.PVP_Skill(rivaldata.Lv_skill, rivaldata.Cos_Aura);
		// Defense doubles as the HP cap that AddHP clamps to.
		CurrentHP = pvpDef;

        isLeft = false;
        Body.localScale = RightVec;
        isDead = false;
        isStun = false;
		isdash = false;
        isSlow = false;

        wpBody.gameObject.SetActive(true);
        tail_Anim.enabled = true;
        Anim.SetBool("isdead", false);
        MissObj.SetActive(false);

		// Attack mastery speeds the weapon animation: with m_val 1 and mastery 1 it plays at 1.2x.
		// slowStart restores this same value when a slow ends.
		Anim_Weapon.speed = 1f + 0.2f * GM.m_val(0, 0) * rivaldata.mastery_atk[0];
		Cri = 0.2f * GM.m_val(0, 1) * rivaldata.mastery_atk[1];
		setHpBar();

		// Cooldown arrays are sized from SkillObj, but FixedUpdate and CharacterMoveAndAtk index
		// skills up to 3, so SkillObj needs at least four entries.
		CoolTime = new float[SkillObj.Count];
		CoolB = new bool[SkillObj.Count];
		for (int i = 0; i < SkillObj.Count; i++)
		{
			if (SkillObj[i] != null)
			{
				SkillObj[i].SetActive(false);
			}
			CoolTime[i] = 0f;
			CoolB[i] = false;
		}

		ToNormal();
		StartCoroutine(DirCo());
    }

	public void SetCostume()
	{
		if (rivaldata.Cos_Helmet > 0)
		{
			Eq_Head.sprite = MC.Eq_Helmet[rivaldata.Cos_Helmet];
		}
		else
		{
			Eq_Head.sprite = null;
		}

		if(rivaldata.Cos_Tail > 0)
		{
			Eq_Tail.sprite = MC.Eq_Tails[rivaldata.Cos_Tail];
		}
		else{
			Eq_Tail.sprite = null;
		}
	}

	void SetAura()
	{
		for (int i = 0; i < Auras.Length; i++)
		{
			Auras[i].SetActive(false);
		}
		// Auras[0] is activated when Cos_Aura is 0.
		Auras[rivaldata.Cos_Aura].SetActive(true);
	}

    void ToRed()
    {
		// The red flash is skipped while stunned so the stun tint stays. A new flash restarts the
		// 0.2 second timer.
		if(!isStun)
		{
			for (int i = 0; i < myRenderer.Length; i++)
	        {
				myRenderer[i].color = Color.red;
			}
	        if (redco != null) StopCoroutine(redco);
	        redco = StartCoroutine(redtonormal());
		}
    }

    IEnumerator redtonormal()
    {
        yield return new WaitForSeconds(0.2f);
        ToNormal();
    }

    void ToStunColor()
    {
        for (int i = 0; i < myRenderer.Length; i++)
        {
            myRenderer[i].color = StunColor;
        }
    }

    void ToBlue()
    {
		for (int i = 0; i < myRenderer.Length; i++)
		{
			myRenderer[i].color = Color.blue;
		}
    }

    void ToNormal()
    {
        for (int i = 0; i < myRenderer.Length; i++)
        {
            myRenderer[i].color = Color.white;
        }
    }

    public void Miss()
    {
        // Turning the object off and on replays the miss effect even if it is still showing.
        MissObj.SetActive(false);
        MissObj.SetActive(true);
    }

	public void ReflectDmg()
	{
		Hit(MC.pvpAtk, DmgType.Normal, EffectType.None, EffectType.None);
	}

	void Slow()
	{
	    // Restarting the coroutine resets the 5 second window instead of stacking slows.
	    if (slowco != null) StopCoroutine(slowco);
	    slowco = StartCoroutine(slowStart());
	}

	IEnumerator slowStart()
	{
		ToBlue();
		isSlow = true;
		Anim_Weapon.speed = 0.5f;
		yield return new WaitForSeconds(5f);
		Anim_Weapon.speed = 1f + 0.2f * GM.m_val(0, 0) * rivaldata.mastery_atk[0];
		isSlow = false;
		ToNormal();
	}

	public void Stun()
	{
	    if (stunco != null) StopCoroutine(stunco);
	    stunco = StartCoroutine(stunStart());
	}

	IEnumerator stunStart()
	{
		isStun = true;
        ToStunColor();
		yield return new WaitForSeconds(2f);
		ToNormal();
		isStun = false;
	}

	public void Born()
	{
		isDead = false;
		isStun = false;

        wpBody.gameObject.SetActive(true);
		tail_Anim.enabled = true;
		Anim.SetBool("isdead", false);
	}

    public void Hit(BigInteger dmg, DmgType type, EffectType effect1, EffectType effect2)
    {
        if (!isDead)
        {
			// Damage varies by 0.8 to 1.2, so 100 becomes 80 to 120 before bonuses.
			float ran = Random.Range(0.8f, 1.2f);
			dmg = BigInteger.Multiply(dmg, ran);

			// The crit roll uses GameManager.Status_Cri, not this rival's Cri field.
			bool isCri = Random.value < (float)GM.Status_Cri;

			if (MC.isMad)
			{
				// The player's mad bonus is added before the crit step, so a crit doubles it too.
				dmg += BigInteger.Multiply(dmg, GM.m_value(1, 3));
			}

			if(effect1.Equals(EffectType.Stun) || effect2.Equals(EffectType.Stun))
            {
				Stun();
			}

			if (effect1.Equals(EffectType.Slow) || effect2.Equals(EffectType.Slow))
			{
				Slow();
			}

			if (isCri)
			{
				// A crit deals twice the hit plus twice m_value(0, 3) of it: 100 with a value of
				// 0.1 gives 200 + 20 = 220.
				dmg = (dmg * 2) + BigInteger.Multiply(dmg, 2f * GM.m_value(0, 3));
                GM.CriSound();
                HG.GenHUD(dmg, myT.position, HudType.Cri);
                EventManager.TriggerEvent(MyEvent.Critical);
			}
			else if (type.Equals(DmgType.Skill))
			{
				HG.GenHUD(dmg, myT.position, HudType.SKL);
			}
			else
			{
				HG.GenHUD(dmg, myT.position, HudType.DMG);
			}
            AddHP(-dmg);
            setHpBar();
        }
    }

    public void Heal(BigInteger value)
    {
        HG.GenHUD(value, myT.position, HudType.Heal);
        AddHP(value);
        setHpBar();
    }

    void AddHP(BigInteger value)
    {
		// HP is clamped to 0 through pvpDef. Reaching zero calls Dead, and Hit ignores later
		// damage through isDead.
		CurrentHP += value;
		if (CurrentHP > pvpDef)
		{
			CurrentHP = pvpDef;
		}
		else if (CurrentHP <= 0)
		{
			CurrentHP = 0;
			Dead();
		}
    }

	void Dead()
	{
        if (!isDead)
        {
            isDead = true;
            isStun = false;
            Anim.SetBool("isdead", true);
			tail_Anim.enabled = false;
        }
	}

	public void setHpBar()
	{
        // The local h shadows the field and is copied into it at the end.
        float h = BigInteger.FloatDivde(CurrentHP, pvpDef);
        // Killing running tweens lets the front bar ease from its current width over one second
        // while the back bar jumps at once.
        HpGage.DOKill();
        HpGageBack.DOKill();

		HpGage.DOScaleX(h, 1);
		HpGageBack.DOScaleX(h,0);
		this.h = h;
	}


	void FixedUpdate()
	{
        if (isDead)
        {
            wpBody.gameObject.SetActive(false);
            isMad = false;
        }
		else if (rivaldata.mastery_def[3] > 0)
		{
			if (h < 0.5f)
			{
				isMad = true;
			}
			else
			{
				isMad = false;
			}
		}
		else
		{
			isMad = false;
		}

        stunFx.SetActive(isStun);
        MadFx.SetActive(isMad);
        if (MC.isLifting && MC.isPVP)
        {
            Body.localScale = leftVec;
            isLeft = true;
        }

		if(!isDead && !MC.isDead && !isStun && UM.pvpING)
		{
			// While the player is lifting or waiting, the rival is pinned at its spawn point.
			if(MC.isLifting || MC.isWait)
			{
				myT.position = firstpos;
				StopMove();
				SetWeapon(false);
			}
			else
			{
				CharacterMoveAndAtk();
				RotDir();
				Direction.gameObject.SetActive(true);
			}


		}
		else
		{
			SetWeapon(false);
			wpBody.eulerAngles = Vector3.zero;
			Anim.SetBool("isMove", false);
			Direction.gameObject.SetActive(false);
		}

		if(MC.isDead)
		{
			StopMove();
		}

		// Cooldowns count down each physics step. Once one is no longer positive, CoolB clears and
		// the skill can fire again.
		for (int i = 0; i < CoolTime.Length; i++)
	    {
			if (CoolTime[i] > 0)
			{
				CoolTime[i] -= Time.deltaTime;
			}
			else if (CoolB[i])
			{
				CoolTime[i] = 0;
				CoolB[i] = false;
			}

			if (i.Equals(3))
			{
				healcool = PM.rivalresult.mastery_skill[6] > 0 ? 0.5f : 0;
			}
	    }
	}

	void RotDir()
	{
		// In range, Direction points from the player toward the weapon body. Otherwise it eases
		// toward tempDir, which points from the current sample back to the previous one.
		if(isNearEnemy)
		{
			Direction.eulerAngles = SeeAngle(MC.transform.position, wpBody.position);
		}
		else
		{
			Direction.rotation = Quaternion.Lerp(Direction.rotation,
            Quaternion.AngleAxis(tempDir.z, Vector3.forward),
            Time.deltaTime * 2);
		}
		
	}

    IEnumerator DirCo()
    {
        while (true)
        {
            // Position is sampled every 0.05 seconds, with dir2 holding the previous sample.
            // tempDir changes only after actual movement, so standing still keeps the last
            // heading.
            dir1 = myT.position;
            if (dir2 != dir1)
            {
                tempDir = SeeAngle(dir1, dir2);
            }
            dir2 = myT.position;

            yield return new WaitForSeconds(0.05f);
        }
    }

	private void OnTriggerEnter2D(Collider2D other) {

        float missRate = 0f;
		if (other.CompareTag("Weapon"))
		{
            if (other.transform.GetComponentInParent<MyCharacter>() != null)
			{
				// Miss and reflect apply only to weapons owned by MyCharacter. Miss chance is 0.2
				// * m_val(1, 0) * mastery_def[0], so 20% at mastery 1 with m_val 1. Reflect is
				// rolled separately, only after the miss roll fails.
				if (Random.value < missRate + 0.2f * GM.m_val(1, 0) * rivaldata.mastery_def[0])
				{
					other.transform.GetComponentInParent<MyCharacter>().Miss();
					return;
				}
				else if (Random.value < 0.2f * GM.m_val(1, 1) * rivaldata.mastery_def[1])
				{
					other.transform.GetComponentInParent<MyCharacter>().ReflectDmg();
					Reflect();
					return;
				}
			}

            EffectType effect1 = EffectType.None;
            // The stun chance and the player's heal-on-hit chance come from GameManager mastery
            // values; the heal restores pvpAtk to the player.
            if(Random.value < GM.m_value(1, 2)){
                effect1 = EffectType.Stun;
            }
			if (Random.value < GM.m_value(0, 2))
			{
				MC.Heal(MC.pvpAtk);
			}
			Hit(MC.pvpAtk, DmgType.Normal, effect1, EffectType.None);

		}
	}

    void Reflect()
    {
        reflectFx.SetActive(false);
        reflectFx.SetActive(true);
    }

	void CharacterMoveAndAtk()
	{
		mypos = myT.position;
		// Copying y into z gives a depth order based on vertical position.
		mypos.z = mypos.y;
		myT.position = mypos;

		isLeft = MC.transform.position.x <= myT.position.x;

		if (isLeft)
		{
			Body.localScale = leftVec;
		}
		else
		{
			Body.localScale = RightVec;
		}

		if (!MC.isDead && !MC.isWait && !MC.isLifting)
		{
			float dist = Vector2.Distance(wpBody.position, MC.transform.position);
			// Attack range is 1.2 units, measured from the weapon body.
			isNearEnemy = dist < 1.2f;
			if (isNearEnemy)
			{
                SetWeapon(true);
				isLeft = MC.transform.position.x <= myT.position.x;
				wpBody.eulerAngles = GetAngle(MC.transform.position, wpBody.position);
				isMove = false;
				StopMove();
                // Skills are tried from highest to lowest; heal skill 3 also needs HP under 80%.
                // ActiveSkill checks the remaining cooldown itself.
                if (h < 0.8f && !CoolB[3])
				{
					ActiveSkill(3);
				}
				if (!CoolB[2])
				{
					ActiveSkill(2);
				}
				if (!CoolB[1])
				{
					ActiveSkill(1);
				}
				if (!CoolB[0])
				{
					ActiveSkill(0);
				}

			}
			else
			{
				Move(MC.transform);
                SetWeapon(false);
			}

		}
		else
		{
			StopMove();
			isNearEnemy = false;
			SetWeapon(false);

		}
	}

    void Move(Transform Tartget)
    {
        if (!isStun)
        {
			Anim.SetBool("isMove", true);
            Vector2 dir = Tartget.position - myT.position;
            float dist = Vector2.Distance(Tartget.position, myT.position);
            // Chase speed drops from 7 to 3 within 3 units.
            float speed = 7f;
            if (dist < 3f)
            {
                speed = 3f;
            }
            rigid.velocity = dir.normalized * speed;
        }
        else
        {
			StopMove();
        }
    }

    void StopMove()
    {
        Anim.SetBool("isMove", false);
		// During a dash the velocity is left alone, so the dash force is not cancelled.
		if (!isdash)
		{
			rigid.velocity = Vector2.zero;
		}
    }

    void SetWeapon(bool yes)
    {
        // A dead rival's weapon body is hidden, and the animator parameter then stays unchanged.
        if (wpBody.gameObject.activeSelf)
        {
            Anim_Weapon.SetBool("isNearEnemy", yes);
        }
    }

    Vector3 angle(Vector3 source, Vector3 target)
    {
        Vector3 vMine = Vector3.zero;
        // Signed difference between the two vectors' headings, from -180 to 180 degrees.
        vMine.z = Mathf.DeltaAngle((Mathf.Atan2(source.y, source.x) * Mathf.Rad2Deg), (Mathf.Atan2(target.y, target.x) * Mathf.Rad2Deg));
        return vMine;
    }

    Vector3 GetAngle(Vector3 vStart, Vector3 vEnd)
    {
        Vector2 v2 = vEnd - vStart;
        Vector3 vMine = Vector3.zero;
        // When not facing left the body is mirrored, so the aim angle is turned by 180 degrees to
        // match.
        if (isLeft)
        {
            vMine.z = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg;
        }
        else
        {
			vMine.z = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg - 180;
        }
        return vMine;
    }

	Vector3 SeeAngle(Vector3 vStart, Vector3 vEnd)
	{
		Vector2 v2 = vEnd - vStart;
		Vector3 vMine = Vector3.zero;
        vMine.z = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg;
		return vMine;
	}

	public void Skill_Dash()
	{
		StartCoroutine(dash());
	}

	public void Skill_Grap()
	{
		MC.transform.DOMove(wp.position, 0.3f);
	}

    IEnumerator dash()
    {
        isdash = true;

        // In range, Direction.right points from the player toward the rival, so the negated force
        // lunges toward the player.
        rigid.AddForce(Direction.right * -1000f);

        int i = 10;
        while (i > 0)
        {
            GameObject go;
            i--;
            // Ten fixed steps pass either way; a step with an empty pool just leaves no
            // afterimage.
            if (!clonePool.TryGetNextObject(myT.position, Quaternion.identity, out go)) { yield return new WaitForFixedUpdate(); continue; }
            go.SetActive(true);
            var sr = go.transform.Find("sprite").GetComponent<SpriteRenderer>();
            sr.DOKill();
            sr.DOFade(0.5f, 0f);
			// Each afterimage starts at half alpha, fades out over one second, then deactivates
			// back into the pool.
			sr.DOFade(0f, 1f).OnComplete(() => { go.SetActive(false); });

            yield return new WaitForFixedUpdate();
        }
        isdash = false;

		rigid.velocity = Vector2.zero;

    }
    public void ChangeBody()
    {
        // The rival always uses the first body, hood and weapon sprites; only head, tail and aura
        // follow its record.
        Eq_Body.sprite = MC.Eq_Armors[0];
        Eq_Hood.sprite = MC.Eq_Hoods[0];
        Eq_Weapon.sprite = MC.Eq_Weapons[0];
    }

	public void ActiveSkill(int i)
	{
		if (!MC.isLifting && !MC.isDead && !isStun && !isDead && UM.pvpING)
		{
			if (CoolTime[i] <= 0f)
			{
				if (i.Equals(3))
				{
					// The heal skill starts, and goes on cooldown, only while HP is below maximum.
					if (CurrentHP < pvpDef)
					{
						if(PM.rivalresult.mastery_skill[6] > 0)
						{
							healcool = 0.5f;
						}
						// Heal cooldown is cut by the rival's first skill mastery and halved when the
						// seventh is set: 30 * 0.9 * 0.5 = 13.5 seconds.
						CoolTime[i] = CoolT[i] * ((1f - PM.rivalresult.mastery_skill[0] * GM.m_val(2, 0) * 0.2f) * (1 - healcool));
						CoolB[i] = true;
						SkillObj[i].SetActive(false);
						SkillObj[i].SetActive(true);
					}
				}
				else
				{
					// Skill mastery shortens cooldowns: with mastery_skill[0] at 1 and m_val at
					// 0.5, skill 2's 5 seconds becomes 4.5.
					CoolTime[i] = CoolT[i] * (1f - PM.rivalresult.mastery_skill[0] * GM.m_val(2, 0) * 0.2f);
					CoolB[i] = true;
					// Turning the skill's object off and on restarts its visual.
					SkillObj[i].SetActive(false);
					SkillObj[i].SetActive(true);
				}

				// Only skill 1, which pulls the player to the wp point, and skill 2, the dash, run
				// extra code here.
				switch (i)
				{
					case 1:
						Skill_Grap();
						break;
					case 2:
						Skill_Dash();
						break;
				}

			}

		}
	}


}
