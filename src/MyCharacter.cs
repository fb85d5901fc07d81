/*
 * Runs the player character's automatic fight loop. Each physics step it either walks toward the
 * nearest monster through MoveToTarget or chases a PvP rival by setting Rigidbody2D velocity, and
 * it swings the weapon once the weapon pivot is within 1.2 units of the target. Shared game state
 * lives in GameManager: HP, armor, mastery points, buffs, pets and costume. This component reads
 * and writes that state, and reacts to EventManager events through delegates built in Awake.
 * Incoming weapon triggers pass through dodge and reflect rolls into Hit, which scales the damage,
 * subtracts HP and rescales the gauge. Death, boss entry, rebirth and ascend are sequenced by
 * coroutines that set isWait or isDead, which freezes movement while they run.
 */
using System.Collections;
using System.Collections.Generic;
using ScottGarland;
using CreativeSpore.SuperTilemapEditor;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine.SocialPlatforms;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Common;
public class MyCharacter : MonoBehaviour
{
    /// <summary>
    /// Tint applied to every body sprite for the two seconds of a stun.
    /// </summary>
    public Color StunColor;

    /// <summary>
    /// isDead makes Dead run once per life. isLifting and isWait both freeze movement in
    /// FixedUpdate and make Hit ignore damage. isPVP switches targeting from the generator's enemy
    /// list to PVP_Target.
    /// </summary>
    public bool isDead;
    public bool isLifting = false;
    public bool isWait = false;
    public bool isPVP = false;


    /// <summary>
    /// Start copies this value into remainEnemyN.
    /// </summary>
    public int EnemyNDefault = 30;
    public int remainEnemyN;

    public Transform PVP_Target;
    public EnemyCharacter EC;


    public Transform HpGage, HpGageBack;
    public Animator Anim, Anim_Weapon, tail_Anim;



    /// <summary>
    /// Body.localScale is set to one of these two vectors every step. X = -1 mirrors the sprite, so
    /// facing right is drawn by flipping.
    /// </summary>
    Vector3 leftVec = new Vector3(1, 1, 1);
    Vector3 RightVec = new Vector3(-1, 1, 1);

    /// <summary>
    /// True while the weapon pivot is under 1.2 units from the current target. It gates the weapon
    /// swing and makes RotDir aim at the target.
    /// </summary>
    public bool isNearEnemy = false;
    public bool isLeft;
    public Transform Body, wpBody, Direction, wp;
    Rigidbody2D rigid;
    /// <summary>
    /// Drives pathing outside PvP. Its isMoving and isLeft decide the walk animation and the facing
    /// side.
    /// </summary>
    public MoveToTarget MTT;
    Transform myT;
    Generator GR;
    AudioSource audios;
    public AudioClip sound_sword, sound_hit;


    public SpriteRenderer Eq_Body, Eq_Weapon, Eq_Hood, Eq_Head, Eq_Tail;
    public Text MsgTalk;
    public Image TalkBg;
    public GameObject LvFx, MadFx, DeadPanel, BossWarn, stunFx;
    [Header("콤보관련")]
    public GameObject Combo;
    Transform comboTrans;
    public TextMeshProUGUI ComboLabel, ComboKillLabel;
    public TMP_ColorGradient[] gradients;
    SkillManager SM;
    Lift lift;
    HUDGen HG;
    public GameObject reflectFx;

    [Header("무기")]
    public Sprite[] Eq_Weapons;
    [Header("갑옷")]
    public Sprite[] Eq_Armors;
    [Header("망토")]
    public Sprite[] Eq_Hoods;
    [Header("헬멧")]
    public Sprite[] Eq_Helmet;
    [Header("꼬리")]
    public Sprite[] Eq_Tails;
    [Header("후광")]
    public GameObject[] BackLight;

    [Header("etc")]
    public string[] Msg_Dmg;
    public string[] Msg_Atk, Msg_Dead, Msg_Win, Msg_Start;
    public GameObject ascfx1, ascfx2;
    public Transform Chabody;
    public Sprite[] monHeads, monBodys, monBows, monArrows, monWeapons;
    public Sprite[] monHeadsBoss, monBodysBoss, monWeaponsBoss;
    public Tileset[] maps;
    public STETilemap TileData;
    public GameObject[] PetObj;
    public GameObject[] Auras;
    /// <summary>
    /// All SpriteRenderers under Body, collected in Awake. The tint methods overwrite the color on
    /// every one of them.
    /// </summary>
    SpriteRenderer[] myRenderer;
    public Material flash;
    /// <summary>
    /// Holds the hit-flash coroutine so that a new hit restarts the 0.2 s timer instead of stacking
    /// a second one.
    /// </summary>
    Coroutine redco;

    EZObjectPools.EZObjectPool clonePool;
    GameManager GM;
    UIManager UM;
    /// <summary>
    /// Built once in Awake, so OnDisable passes StopListening the exact delegate instances that
    /// OnEnable registered.
    /// </summary>
    UnityAction pvpover, pvpstart, aura, petset, heal, NextTarget, MDead, ImDead, Lvup, mastery_update, costume;

    /// <summary>
    /// Sprite indices chosen in Born from equipment levels and read by ChangeBody.
    /// </summary>
    public int CurrentHelmetN, CurrentArmorN, CurrentHoodN, CurrentWeaponN;
    /// <summary>
    /// Computed in PvpStart from the GameManager ascend levels and costume indices.
    /// </summary>
    public BigInteger pvpAtk, pvpDef, pvpSkill;
    public GameObject rebornFx;
    /// <summary>
    /// Set when the free mastery revive in a boss fight is used. Dead only grants that revive while
    /// this is false.
    /// </summary>
    public bool isRebornByMastery;
    /// <summary>
    /// Set by Reborn. A later boss death with this set skips the DeadPanel and goes straight to
    /// lift.Dead.
    /// </summary>
    public bool isRebornByCan;
    /// <summary>
    /// Four icons. Slots 0 to 2 are set by ChangeSkillIcon and slot 3 by the mastery check in
    /// applyMasteryData.
    /// </summary>
    public Image[] SkillIcons;
    public Sprite[] skills0, skills1, skills2, skills3;
    public Transform NearEnemys;
    public GameObject MissObj;
    Coroutine slowco;
    bool isSlow;
    public bool isStun;
    Coroutine stunco;
    Coroutine getCo;
    public GameObject ascendPanel;
    bool talking;
    /// <summary>
    /// mypos is this step's position and lastpos is the previous one. If they are equal while a
    /// path is active, the character counts as stuck.
    /// </summary>
    Vector3 mypos, lastpos;
    /// <summary>
    /// Accumulates idle or stuck time. Past 0.5 s it triggers a retarget, and DeGetEnemy sets it
    /// back to zero.
    /// </summary>
    float localT;
    /// <summary>
    /// MonDeadT is a kill window that each kill restarts at 0.2 s. MonDeadN counts the kills made
    /// inside that window.
    /// </summary>
    float MonDeadT;
    int MonDeadN;
    /// <summary>
    /// talkT counts up while a line is showing. talkT2 is a random 3 to 8 s span before another
    /// ordinary line may start.
    /// </summary>
    float talkT, talkT2;
    public bool isBuffAtk, isBuffCoin, isBuffSpeed;
    /// <summary>
    /// DirCo samples positions into dir1 and dir2 every 0.05 s. tempDir holds the heading that
    /// RotDir eases toward when no target is near.
    /// </summary>
    Vector3 dir1, dir2, tempDir;
    /// <summary>
    /// Grows with the same idle or stuck time as localT, but is cleared as soon as the character
    /// moves freely. Past 3 s it teleports the character to the origin.
    /// </summary>
    float stuckT;
    float FindT;
    public bool isStuck;
    bool isFind;
    bool isdash;
    /// <summary>
    /// Last HP ratio from setHpBar. FixedUpdate compares it against 0.5 for rage mode.
    /// </summary>
    public float h = 1f;



    /// <summary>
    /// Runs after Awake has cached its references. It clears the state flags, applies costume, pets
    /// and aura from GameManager, then starts the endless heading sampler.
    /// </summary>
    void Start()
    {
        isLifting = false;
        isPVP = false;
        remainEnemyN = EnemyNDefault;
        lift.TakeOff();
        SetCostume();
        PetSet();
        SetAura();
        StartCoroutine(DirCo());
    }
    public void HitSound()
    {
        audios.PlayOneShot(sound_hit);
    }

    public void MapSet()
    {

        // GM.MapType is cast to an index, so every map value needs a matching tileset in maps.
        TileData.Tileset = maps[(int)GM.MapType];
    }
    /// <summary>
    /// Shows each pet object whose flag is set in GM.Pets, matched by index. It then reapplies
    /// mastery data, because pet 6 adds 0.05 to weapon speed there.
    /// </summary>
    void PetSet()
    {
        for (int i = 0; i < PetObj.Length; i++)
        {
            PetObj[i].SetActive(GM.Pets[i]);
        }
        applyMasteryData();
    }
    /// <summary>
    /// Hides every aura and then enables the one at GM.Aura, so exactly one aura object is visible.
    /// </summary>
    void SetAura()
    {
        for (int i = 0; i < Auras.Length; i++)
        {
            Auras[i].SetActive(false);
        }
        Auras[(int)GM.Aura].SetActive(true);
    }
    /// <summary>
    /// Skipped while stunned so the stun tint is not replaced by red. The 0.2 s return to white
    /// restarts on every hit.
    /// </summary>
    void ToRed()
    {
        if (!isStun)
        {
            for (int i = 0; i < myRenderer.Length; i++)
            {
                myRenderer[i].color = Color.red;
            }
            if (redco != null)
            {
                StopCoroutine(redco);
            }
            redco = StartCoroutine(redtonormal());
        }
    }
    IEnumerator redtonormal()
    {

        yield return new WaitForSeconds(.2f);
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
    /// <summary>
    /// Caches scene objects and builds the event delegates before OnEnable registers them. It also
    /// hides all effect objects and fills the localized message pools. Msg_Dmg starts with an empty
    /// entry and Msg_Atk holds only an empty entry, so those picks show no speech background in
    /// Talk.
    /// </summary>
    void Awake()
    {
        GM = GameManager.Instance;
        SM = FindObjectOfType<SkillManager>();
        UM = FindObjectOfType<UIManager>();
        rigid = GetComponent<Rigidbody2D>();
        myT = transform;
        GR = FindObjectOfType<Generator>();
        audios = GetComponent<AudioSource>();
        HG = FindObjectOfType<HUDGen>();

        // Looked up by object name. The scene must contain an object called CloneGenerator with an
        // EZObjectPool, or this line throws.
        clonePool = GameObject.Find("CloneGenerator").GetComponent<EZObjectPools.EZObjectPool>();

        NextTarget = () => GetEnemy();
        mastery_update = () => applyMasteryData();
        MDead = () => MonDead();
        ImDead = () => Dead();
        Lvup = () => LvUP();
        heal = () => setHpBar();
        costume = () => SetCostume();
        petset = () => PetSet();
        aura = () => SetAura();
        pvpstart = () => PvpStart();
        pvpover = () => PvpOver();


        DeadPanel.SetActive(false);
        Combo.SetActive(false);
        reflectFx.SetActive(false);
        MadFx.SetActive(false);
        rebornFx.SetActive(false);
        MissObj.SetActive(false);
        ascfx1.SetActive(false);
        ascfx2.SetActive(false);
        comboTrans = Combo.transform;
        lift = FindObjectOfType<Lift>();
        myRenderer = Body.GetComponentsInChildren<SpriteRenderer>();
        LvFx.SetActive(false);
        applyMasteryData();
        Msg_Dmg = new string[8] { string.Empty, LocalizeManager.Instance.translate("msg_dmg1"), LocalizeManager.Instance.translate("msg_dmg2"), LocalizeManager.Instance.translate("msg_dmg3"), LocalizeManager.Instance.translate("msg_dmg4"), LocalizeManager.Instance.translate("msg_dmg5"), LocalizeManager.Instance.translate("msg_dmg6"), LocalizeManager.Instance.translate("msg_dmg7") };
        Msg_Atk = new string[1] { string.Empty };
        Msg_Dead = new string[4] { LocalizeManager.Instance.translate("msg_die1"), LocalizeManager.Instance.translate("msg_die2"), LocalizeManager.Instance.translate("msg_die3"), LocalizeManager.Instance.translate("msg_die4") };
        Msg_Win = new string[3] { LocalizeManager.Instance.translate("msg_win1"), LocalizeManager.Instance.translate("msg_win2"), LocalizeManager.Instance.translate("msg_win3") };
        Msg_Start = new string[4] { LocalizeManager.Instance.translate("msg_start1"), LocalizeManager.Instance.translate("msg_start2"), LocalizeManager.Instance.translate("msg_start3"), LocalizeManager.Instance.translate("msg_start4") };
    }



    /// <summary>
    /// Subscribes the eleven delegates built in Awake. OnDisable removes the same set.
    /// </summary>
    void OnEnable()
    {
        EventManager.StartListening(MyEvent.ReTarget, NextTarget);
        EventManager.StartListening(MyEvent.MonDead, MDead);
        EventManager.StartListening(MyEvent.Dead, ImDead);
        EventManager.StartListening(MyEvent.LvUp, Lvup);
        EventManager.StartListening(MyEvent.Mastery_Update, mastery_update);
        EventManager.StartListening(MyEvent.Heal, heal);
        EventManager.StartListening(MyEvent.CostumeUpdate, costume);
        EventManager.StartListening(MyEvent.PetUpdate, petset);
        EventManager.StartListening(MyEvent.AuraUpdate, aura);
        EventManager.StartListening(MyEvent.PVP_Start, pvpstart);
        EventManager.StartListening(MyEvent.PVP_Over, pvpover);



    }
    void OnDisable()
    {
        EventManager.StopListening(MyEvent.ReTarget, NextTarget);
        EventManager.StopListening(MyEvent.MonDead, MDead);
        EventManager.StopListening(MyEvent.Dead, ImDead);
        EventManager.StopListening(MyEvent.LvUp, Lvup);
        EventManager.StopListening(MyEvent.Mastery_Update, mastery_update);
        EventManager.StopListening(MyEvent.Heal, heal);
        EventManager.StopListening(MyEvent.CostumeUpdate, costume);
        EventManager.StopListening(MyEvent.PetUpdate, petset);
        EventManager.StopListening(MyEvent.AuraUpdate, aura);
        EventManager.StopListening(MyEvent.PVP_Start, pvpstart);
        EventManager.StopListening(MyEvent.PVP_Over, pvpover);
        // Puts time back to normal speed so a speed buff of 1.5 does not outlive this character.
        Time.timeScale = 1;
    }

    /// <summary>
    /// Turning the object off and on again replays its enable-time effect even when it is already
    /// active. Miss, Reflect and PvPTargetOn use the same toggle.
    /// </summary>
    void LvUP()
    {
        LvFx.SetActive(false);
        LvFx.SetActive(true);
    }
    /// <summary>
    /// Guarded by isDead so it runs once per life. In a boss battle, mastery tree 1 slot 7 grants
    /// one automatic revive. Otherwise the first death shows DeadPanel and a death after a paid
    /// revive goes to lift.Dead. Outside boss battles it goes to lift.Dead directly. In PvP only
    /// the flags, animation and sound change here.
    /// </summary>
    void Dead()
    {
        if (!isDead)
        {
            isDead = true;
            isStun = false;
            Anim.SetBool("isdead", true);
            tail_Anim.enabled = false;
            GM.DeadSounds();
            if (!isPVP)
            {
                if (GM.Battle.Equals(BattleStatus.Boss))
                {
                    if (GM.Mastery_Point(1)[7] > 0 && !isRebornByMastery)
                    {
                        isRebornByMastery = true;
                        StartCoroutine(bornAction());
                    }
                    else
                    {
                        if (!isRebornByCan)
                        {
                            DeadPanel.SetActive(true);
                        }
                        else
                        {
                            lift.Dead();
                        }
                    }
                }
                else
                {
                    lift.Dead();
                }

            }


        }
    }
    /// <summary>
    /// Marks the paid revive as used, then replays the same rebirth sequence as the mastery revive.
    /// </summary>
    public void Reborn()
    {
        isRebornByCan = true;
        StartCoroutine(bornAction());
    }
    public void AcceptDie()
    {
        lift.Dead();
    }

    /// <summary>
    /// Turns the character to face right, hides the pets and stops monster spawning. It then
    /// computes the PvP stats and sets both GM.Armor and GM.CurrentHP to pvpDef, so PvP HP equals
    /// the defense stat and starts full. Weapon speed here adds only the mastery value, not the pet
    /// bonus.
    /// </summary>
    public void PvpStart()
    {
        isLeft = false;
        Body.localScale = RightVec;
        for (int i = 0; i < PetObj.Length; i++)
        {
            PetObj[i].SetActive(false);
        }
        lift.TakeOff();
        GR.off();
        pvpAtk = GM.PVP_Atk((int)GM.Ascend_Atk_Lv, (int)GM.Helmet);
        pvpDef = GM.PVP_Def((int)GM.Ascend_Armor_Lv, (int)GM.Tail);
        pvpSkill = GM.PVP_Skill((int)GM.Ascend_Skill_Lv, (int)GM.Aura);
        GM.Armor = pvpDef;
        GM.CurrentHP = pvpDef;
        Anim_Weapon.speed = 1 + GM.m_value(0, 0);
    }

    public void PvPTargetOn()
    {
        PVP_Target.gameObject.SetActive(false);
        PVP_Target.gameObject.SetActive(true);
    }
    /// <summary>
    /// Hides the rival marker, clears isPVP, restores pets and lets GameManager reset its status
    /// values.
    /// </summary>
    public void PvpOver()
    {
        lift.TakeOff();
        PVP_Target.gameObject.SetActive(false);
        isPVP = false;
        PetSet();
        GM.statusInit();
    }

    /// <summary>
    /// Switching rebornFx off first means re-enabling it after 1 s replays the effect. Born runs
    /// after one more second.
    /// </summary>
    IEnumerator bornAction()
    {
        rebornFx.SetActive(false);
        yield return new WaitForSeconds(1);
        rebornFx.SetActive(true);
        yield return new WaitForSeconds(1f);
        Born();
    }
    /// <summary>
    /// PvP always shows the base sprite (index 0) for armor, hood and weapon, whatever equipment
    /// was picked.
    /// </summary>
    public void ChangeBody()
    {
        if (!isPVP)
        {
            Eq_Body.sprite = Eq_Armors[CurrentArmorN];
            Eq_Hood.sprite = Eq_Hoods[CurrentHoodN];
            Eq_Weapon.sprite = Eq_Weapons[CurrentWeaponN];
        }
        else
        {
            Eq_Body.sprite = Eq_Armors[0];
            Eq_Hood.sprite = Eq_Hoods[0];
            Eq_Weapon.sprite = Eq_Weapons[0];
        }
    }
    /// <summary>
    /// Weapon animation speed is 1 + 0.05 with pet 6 + m_value(0, 0). For example, a mastery value
    /// of 0.1 with that pet gives 1.15. Crit chance also comes from mastery. The fourth skill icon
    /// takes the first tree, in order 0, 1, 2, with a point in slot 6; with none it shows the base
    /// icon.
    /// </summary>
    public void applyMasteryData()
    {
        float speedplus = 0f;
        if ((bool)GM.Pets[6])
        {
            speedplus = 0.05f;
        }
        Anim_Weapon.speed = 1 + speedplus + GM.m_value(0, 0);
        GM.Status_Cri = GM.m_value(0, 1);
        ChangeSkillIcon(0, skills0);
        ChangeSkillIcon(1, skills1);
        ChangeSkillIcon(2, skills2);
        if (GM.Mastery_Point(0)[6] > 0)
        {
            SkillIcons[3].sprite = skills3[1];
        }
        else if (GM.Mastery_Point(1)[6] > 0)
        {
            SkillIcons[3].sprite = skills3[2];
        }
        else if (GM.Mastery_Point(2)[6] > 0)
        {
            SkillIcons[3].sprite = skills3[3];
        }
        else
        {
            SkillIcons[3].sprite = skills3[0];
        }
    }
    /// <summary>
    /// Reads mastery slots 4 and 5 of the given tree. Both set gives sprite 3, only 5 gives 2, only
    /// 4 gives 1, neither gives 0, so each array needs four sprites.
    /// </summary>
    void ChangeSkillIcon(int type, Sprite[] skillicons)
    {
        if (GM.Mastery_Point(type)[4] > 0 && GM.Mastery_Point(type)[5] > 0)
        {
            SkillIcons[type].sprite = skillicons[3];
        }
        else if (GM.Mastery_Point(type)[5] > 0)
        {
            SkillIcons[type].sprite = skillicons[2];
        }
        else if (GM.Mastery_Point(type)[4] > 0)
        {
            SkillIcons[type].sprite = skillicons[1];
        }
        else
        {
            SkillIcons[type].sprite = skillicons[0];
        }
    }
    /// <summary>
    /// Ignored in PvP and while lifting or waiting. Any running search is stopped first so only one
    /// DeGetEnemy is active at a time.
    /// </summary>
    void GetEnemy()
    {
        if (!isPVP)
        {
            if (!isLifting && !isWait)
            {
                if (getCo != null)
                {
                    StopCoroutine(getCo);
                }
                getCo = StartCoroutine(DeGetEnemy());
            }
        }

    }
    public void Miss()
    {
        MissObj.SetActive(false);
        MissObj.SetActive(true);
    }
    /// <summary>
    /// Applies the rival's pvpAtk to this character as normal damage with no effects.
    /// </summary>
    public void ReflectDmg()
    {
        Hit(EC.pvpAtk, DmgType.Normal, EffectType.None, EffectType.None);
    }
    /// <summary>
    /// A repeated slow restarts the full 5 s rather than stacking.
    /// </summary>
    void Slow()
    {
        if (slowco != null)
        {
            StopCoroutine(slowco);
        }
        slowco = StartCoroutine(slowStart());
    }
    /// <summary>
    /// Halves weapon animation speed and tints blue for 5 s. Speed then goes back to 1 + m_value(0,
    /// 0).
    /// </summary>
    IEnumerator slowStart()
    {
        ToBlue();
        isSlow = true;
        Anim_Weapon.speed = .5f;
        yield return new WaitForSeconds(5f);
        Anim_Weapon.speed = 1 + GM.m_value(0, 0);
        isSlow = false;
        ToNormal();
    }
    public void Stun()
    {
        if (stunco != null)
        {
            StopCoroutine(stunco);
        }
        stunco = StartCoroutine(stunStart());
    }
    /// <summary>
    /// For 2 s, isStun stops movement and attacks in FixedUpdate and keeps ToRed from recoloring.
    /// Dead also clears the flag.
    /// </summary>
    IEnumerator stunStart()
    {
        isStun = true;
        ToStunColor();
        yield return new WaitForSeconds(2f);
        ToNormal();
        isStun = false;
    }

    /// <summary>
    /// Index 0 means no helmet or tail and clears the sprite. Any other index picks from the
    /// costume arrays.
    /// </summary>
    public void SetCostume()
    {

        if ((int)GM.Helmet > 0)
        {
            Eq_Head.sprite = Eq_Helmet[(int)GM.Helmet];
        }
        else
        {
            Eq_Head.sprite = null;
        }
        if ((int)GM.Tail > 0)
        {
            Eq_Tail.sprite = Eq_Tails[(int)GM.Tail];
        }
        else
        {
            Eq_Tail.sprite = null;
        }
    }

    /// <summary>
    /// Unlike SetCostume, any index may be drawn here, including the sprite at index 0.
    /// </summary>
    public void RandomCostume()
    {
        Eq_Head.sprite = Eq_Helmet[Random.Range(0, Eq_Helmet.Length)];
        Eq_Tail.sprite = Eq_Tails[Random.Range(0, Eq_Tails.Length)];
    }


    public void SwordSound()
    {
        // Played at 0.05 volume.
        audios.PlayOneShot(sound_sword, 0.05f);
    }

    public void StartBoss()
    {
        StartCoroutine(GenBossStart());
    }

    void Reflect()
    {
        reflectFx.SetActive(false);
        reflectFx.SetActive(true);
    }
    /// <summary>
    /// Stops regular spawns and holds the character for 3.5 s with full HP, fresh cooldowns and the
    /// boss warning. It then spawns the boss. isWait is cleared before ReTarget fires because
    /// GetEnemy ignores requests while waiting.
    /// </summary>
    IEnumerator GenBossStart()
    {
        GR.off();
        isWait = true;
        GM.FullHP();
        SM.ResetSkillCool();
        BossWarn.SetActive(false);
        BossWarn.SetActive(true);

        GM.ReBGM();
        yield return new WaitForSeconds(3.5f);
        GR.BossGen();
        isWait = false;
        EventManager.TriggerEvent(MyEvent.ReTarget);
    }

    /// <summary>
    /// Clears the current target and idle timer. If no enemies remain, it refills HP outside boss
    /// battles and asks the generator for a new wave. It then picks the closest active enemy and
    /// hands it to MoveToTarget.
    /// </summary>
    IEnumerator DeGetEnemy()
    {
        NearEnemys = null;
        isNearEnemy = false;
        localT = 0;
        if (GR.Enemys.Count <= 0)
        {
            if (GM.Battle != BattleStatus.Boss)
            {
                GM.FullHP();
            }

            GR.Init();
        }
        // Suspends until the generator holds at least one enemy, so the search never runs on an
        // empty list.
        yield return new WaitUntil(() => GR.Enemys.Count > 0);
        NearEnemys = GetClosestEnemy(GR.Enemys);
        yield return new WaitUntil(() => NearEnemys != null);
        MTT.MoveTo(NearEnemys);

    }


    /// <summary>
    /// Each equipment sprite index is the level divided by 5, truncated and clamped to the last
    /// sprite. For example, weapon level 23 gives 4.6, so index 4; with 10 sprites, level 60 gives
    /// 12, clamped to 9. It then resets cooldowns and HP, clears every state flag and restores the
    /// weapon, tail and alive animation.
    /// </summary>
    public void Born()
    {
        GM.ReBGM();
        GM.TempMuteBGM(true);
        float n = 5f;
        // Dividing by the float n makes this a float division, and the cast to int then truncates.
        int Weapon_n = (int)((int)GM.Lv_Weapon / n);
        int Armor_n = (int)((int)GM.Lv_Armor / n);
        int Hood_n = (int)((int)GM.Lv_Hood / n);

        if (Weapon_n >= Eq_Weapons.Length)
        {
            Weapon_n = Eq_Weapons.Length - 1;
        }
        if (Armor_n >= Eq_Armors.Length)
        {
            Armor_n = Eq_Armors.Length - 1;
        }
        if (Hood_n >= Eq_Hoods.Length)
        {
            Hood_n = Eq_Hoods.Length - 1;
        }

        CurrentWeaponN = Weapon_n;
        CurrentArmorN = Armor_n;
        CurrentHoodN = Hood_n;
        ChangeBody();

        SM.ResetSkillCool();
        GM.FullHP();
        isWait = false;
        isDead = false;
        isStun = false;
        isdash = false;
        isSlow = false;
        ToNormal();
        wpBody.gameObject.SetActive(true);
        tail_Anim.enabled = true;
        Anim.SetBool("isdead", false);

    }
    /// <summary>
    /// Ignored while waiting, dead or lifting. The doubled version costs 300 gems; without enough
    /// gems it fires NoGem and returns before any state changes. Otherwise it stores the double
    /// flag, freezes the character, stops spawns and music, refills HP, sends the tracking events
    /// and starts the ascend animation.
    /// </summary>
    public void AscendStart(bool isdouble)
    {
        if (!isWait && !isDead)
        {
            if (!isLifting)
            {
                if (isdouble)
                {
                    if ((int)GM.Gem >= 300)
                    {
                        GM.AddGem(-300);
                        SA.Analytics.Google.Manager.Client.SendEventHit("보석 사용", "타입 : 물고기 2배", "환생 횟수 : " + GM.AscendNum, 1, false);
                    }
                    else
                    {
                        EventManager.TriggerEvent(MyEvent.NoGem);
                        return;
                    }
                }
                UM.HideUI();
                GM.DoubleAscend = isdouble;
                isWait = true;
                ascendPanel.SetActive(false);
                GM.StopBgm();
                GR.off();
                GM.FullHP();
                SA.Analytics.Google.Manager.Client.SendEventHit("환생", "층수 : " + GM.Floor, "환생 횟수 : " + GM.AscendNum, 1, false);
                ThirdPartyManager.instance.SendEvent(TrackingEventType.Ascend, GM.Floor.ToString());
                StartCoroutine(ascend());
            }

        }

    }

    /// <summary>
    /// Starts the lift ascend. After 2 s it tweens Chabody up to local Y 1000 over 0.5 s, and hides
    /// both effects 2 s later. Chabody is not moved back here.
    /// </summary>
    IEnumerator ascend()
    {
        ascfx1.SetActive(true);
        lift.Ascend();
        yield return new WaitForSeconds(2f);
        Chabody.DOLocalMoveY(1000, 0.5f);
        ascfx2.SetActive(true);

        yield return new WaitForSeconds(2f);
        ascfx1.SetActive(false);
        ascfx2.SetActive(false);
    }


    /// <summary>
    /// Dead, Win and Start clear talking, so they always replace the current line. Dmg and Atk only
    /// speak when no line is showing, and FixedUpdate clears talking once talkT passes the random
    /// talkT2. Each line appears at once, then text and background fade over 0.5 s after a 2 s
    /// delay.
    /// </summary>
    public void Talk(Msg type)
    {
        switch (type)
        {
            case Msg.Dead:
                talking = false;
                break;
            case Msg.Win:
                talking = false;
                break;
            case Msg.Start:
                talking = false;
                break;

        }
        if (!talking)
        {
            talking = true;
            talkT = 0;
            talkT2 = Random.Range(3f, 8f);
            MsgTalk.text = string.Empty;
            MsgTalk.DOKill();
            // Kills pending fades and sets full alpha instantly, since a zero-duration fade
            // applies immediately.
            MsgTalk.DOFade(1f, 0f);
            string[] Msgs = null;
            switch (type)
            {
                case Msg.Dmg:
                    Msgs = Msg_Dmg;
                    break;
                case Msg.Atk:
                    Msgs = Msg_Atk;
                    break;
                case Msg.Dead:
                    Msgs = Msg_Dead;
                    break;
                case Msg.Win:
                    Msgs = Msg_Win;
                    break;
                case Msg.Start:
                    Msgs = Msg_Start;
                    break;
            }
            MsgTalk.text = Msgs[Random.Range(0, Msgs.Length)];
            if (MsgTalk.text != string.Empty)
            {
                TalkBg.DOKill();
                TalkBg.DOFade(.4f, 0f);
            }
            MsgTalk.DOFade(0f, .5f).SetDelay(2f);
            TalkBg.DOFade(0f, .5f).SetDelay(2f);
        }
    }
    /// <summary>
    /// Ignored while waiting or lifting. Damage is first scaled by a random 0.8 to 1.2. In PvP,
    /// normal hits crit with the rival's Cri chance. EC is read on every hit, PvP or not, so it
    /// must be assigned. A rival in rage adds 0.2 × m_val(1, 3) × its mastery_def[3] of the damage.
    /// </summary>
    public void Hit(BigInteger dmg, DmgType type, EffectType effect1, EffectType effect2)
    {
        if (!isWait && !isLifting)
        {
            Talk(Msg.Dmg);
            float rang = Random.Range(0.8f, 1.2f);

            dmg = BigInteger.Multiply(dmg, rang);
            bool isCri = false;
            if (isPVP)
            {
                if (type.Equals(DmgType.Normal))
                {

                    isCri = UnityEngine.Random.value < EC.Cri;
                }
                else
                {
                    isCri = false;
                }
            }
            if (EC.isMad)
            {
                dmg += BigInteger.Multiply(dmg, 0.2f * GM.m_val(1, 3) * EC.rivaldata.mastery_def[3]);
            }

            if (effect1.Equals(EffectType.Stun) || effect2.Equals(EffectType.Stun))
            {
                Stun();
            }
            if (effect1.Equals(EffectType.Slow) || effect2.Equals(EffectType.Slow))
            {
                Slow();
            }
            if (isCri)
            {
                // A crit doubles the damage and adds 0.4 × m_val(0, 3) × the rival's
                // mastery_atk[3]. For example, 100 damage with that product at 1 becomes 200 + 40
                // = 240.
                dmg = (dmg * 2) + BigInteger.Multiply(dmg, 0.4f * GM.m_val(0, 3) * EC.rivaldata.mastery_atk[3]);
                GM.CriSound();
                HG.GenHUD(dmg, myT.position, HudType.Cri);

            }
            else if (type.Equals(DmgType.Skill))
            {
                HG.GenHUD(dmg, myT.position, HudType.SKL);
            }
            else
            {
                HG.GenHUD(dmg, myT.position, HudType.DMG2);
            }
            GM.AddHp(-dmg);
            setHpBar();
        }
    }
    /// <summary>
    /// Divides current HP by armor as a float ratio. The front gauge tweens to it over 1 s while
    /// the back gauge snaps there. The ratio is also cached in h, so 300 of 1000 gives 0.3, which
    /// counts as low for rage mode.
    /// </summary>
    public void setHpBar()
    {
        var Ratio = BigInteger.FloatDivde(GM.CurrentHP, GM.Armor);
        HpGage.DOKill();
        HpGageBack.DOKill();
        HpGage.DOScaleX(Ratio, 1f);
        HpGageBack.DOScaleX(Ratio, 0f);
        h = Ratio;
    }
    /// <summary>
    /// Linear scan that skips inactive objects. It returns null when none is active, and on equal
    /// distances the earlier entry wins.
    /// </summary>
    Transform GetClosestEnemy(List<GameObject> enemies)
    {
        Transform bestTarget = null;
        float closestDistance = Mathf.Infinity;
        Vector3 currentPosition = transform.position;
        for (int i = 0; i < enemies.Count; i++)
        {
            float distanceToTarget = Vector3.Distance(enemies[i].transform.position, currentPosition);
            if (distanceToTarget < closestDistance && enemies[i].activeInHierarchy)
            {

                bestTarget = enemies[i].transform;
                closestDistance = distanceToTarget;
            }
        }
        return bestTarget;
    }

    /// <summary>
    /// Each kill adds to the count and restarts the 0.2 s window.
    /// </summary>
    void MonDead()
    {
        MonDeadN++;
        MonDeadT = 0.2f;
    }
    /// <summary>
    /// Mastery tree 2 slot 7 resets all skill cooldowns on each combo. ComboCheck only calls this
    /// with three or more kills, so 3 shows WOW, 4 GOOD, 5 AWESOME and 6 or more PERFECT. The label
    /// pops down from 1.2 scale, shrinks to zero after 1.5 s and hides, and both counters reset.
    /// </summary>
    void ShowCombo()
    {
        if (GM.Mastery_Point(2)[7] > 0)
        {
            SM.ResetSkillCool();
        }
        Combo.SetActive(false);
        Combo.SetActive(true);
        comboTrans.DOKill();
        comboTrans.localScale = Vector3.one;
        comboTrans.DOScale(Vector3.one * 1.2f, .5f).SetEase(Ease.InBack).From();
        comboTrans.DOScale(Vector3.zero, .5f).SetDelay(1.5f).SetEase(Ease.InBack).OnComplete(() => { Combo.SetActive(false); });
        if (MonDeadN <= 3)
        {
            ComboLabel.text = "WOW!";
            ComboLabel.colorGradientPreset = gradients[0];
        }
        else if (MonDeadN <= 4)
        {
            ComboLabel.text = "GOOD!";
            ComboLabel.colorGradientPreset = gradients[1];
        }
        else if (MonDeadN <= 5)
        {
            ComboLabel.text = "AWESOME!";
            ComboLabel.colorGradientPreset = gradients[2];
        }
        else
        {
            ComboLabel.text = "PERFECT!";
            ComboLabel.colorGradientPreset = gradients[3];
        }
        ComboKillLabel.text = MonDeadN + " KILL!";
        MonDeadN = 0;
        MonDeadT = 0;
    }

    /// <summary>
    /// Zero or negative values are ignored, so no heal number appears for them.
    /// </summary>
    public void Heal(BigInteger value)
    {
        if (value > 0)
        {
            HG.GenHUD(value, myT.position, HudType.Heal);
            GM.AddHp(value);
        }

    }



    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime is the fixed step. The order is: combo window, talk
    /// timer, and rage, which needs a point in mastery tree 1 slot 3 and h below 0.5 and is forced
    /// off while dead. Then it either moves and attacks or freezes, and finally handles buffs.
    /// </summary>
    void FixedUpdate()
    {
        ComboCheck();
        if (talking)
        {
            talkT += Time.deltaTime;
        }
        if (talkT > talkT2)
        {
            talking = false;
        }
        if (isDead)
        {
            wpBody.gameObject.SetActive(false);
            isMad = false;
        }
        else if (GM.Mastery_Point(1)[3] > 0)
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
        if (!isLifting && !isDead && !isWait && !isStun)
        {
            CharacterMoveAndAtk();
            RotDir();
            Direction.gameObject.SetActive(true);
        }
        else
        {
            if (MTT.isMoving)
            {
                MTT.StopMove();
            }
            // The frozen branch also zeroes velocity, lowers the weapon and hides the direction
            // marker.
            rigid.velocity = Vector2.zero;
            SetWeapon(false);
            wpBody.eulerAngles = Vector3.zero;
            Anim.SetBool("isMove", false);
            Direction.gameObject.SetActive(false);
        }
        // PvP drops all buffs and forces normal time. While the lift is up, the character keeps
        // facing right.
        if (isPVP)
        {
            isBuffAtk = false;
            Time.timeScale = 1f;
            isBuffSpeed = false;
            isBuffCoin = false;
            if (isLifting)
            {
                isLeft = false;
                Body.localScale = RightVec;
            }
        }
        else
        {
            SetBuff();
        }
    }
    /// <summary>
    /// Each buff timer in GameManager counts down while above zero. Dividing by timeScale counts
    /// real seconds, so the 1.5 speed buff does not drain its own timer faster. This method sets
    /// timeScale every step, overriding any other value outside PvP.
    /// </summary>
    void SetBuff()
    {
        if (GM.buffTime_Atk > 0)
        {
            GM.buffTime_Atk -= Time.deltaTime / Time.timeScale;
            isBuffAtk = true;
        }
        else
        {
            isBuffAtk = false;
        }

        if (GM.buffTime_speed > 0)
        {
            GM.buffTime_speed -= Time.deltaTime / Time.timeScale;
            Time.timeScale = 1.5f;
            isBuffSpeed = true;
        }
        else
        {
            Time.timeScale = 1f;
            isBuffSpeed = false;
        }
        if (GM.buffTime_Coin > 0)
        {
            GM.buffTime_Coin -= Time.deltaTime / Time.timeScale;
            isBuffCoin = true;
        }
        else
        {
            isBuffCoin = false;
        }

    }
    /// <summary>
    /// With a target in reach, Direction points from the target to the weapon pivot. Otherwise it
    /// eases toward the sampled heading at a rate of twice the step time.
    /// </summary>
    void RotDir()
    {
        if (isNearEnemy)
        {
            if (isPVP)
            {
                Direction.eulerAngles = SeeAngle(PVP_Target.position, wpBody.position);
            }
            else
            {
                Direction.eulerAngles = SeeAngle(NearEnemys.position, wpBody.position);
            }

        }
        else
        {
            Direction.rotation = Quaternion.Lerp(Direction.rotation, Quaternion.AngleAxis(tempDir.z, Vector3.forward), Time.deltaTime * 2);
        }

    }
    /// <summary>
    /// Every 0.05 s it compares the current and previous positions, and only updates the heading
    /// when they differ, so standing still keeps the last heading. SeeAngle(dir1, dir2) points back
    /// toward the previous position, opposite to travel; dash pushes along negative
    /// Direction.right, which turns that forward.
    /// </summary>
    IEnumerator DirCo()
    {
        while (true)
        {
            dir1 = myT.position;
            if (dir2 != dir1)
            {

                tempDir = SeeAngle(dir1, dir2);
            }
            dir2 = myT.position;
            yield return new WaitForSeconds(0.05f);
        }

    }
    /// <summary>
    /// Counts the kill window down. Once it drops below 0.01 with three or more kills, the combo is
    /// shown. For example, kills at 0, 0.1 and 0.15 s expire at 0.35 s and show WOW. An expired
    /// window clears the count.
    /// </summary>
    void ComboCheck()
    {
        if (MonDeadT > 0)
        {
            MonDeadT -= Time.deltaTime;
            if (MonDeadN > 2 && MonDeadT < 0.01f)
            {
                ShowCombo();
            }
        }
        else
        {
            MonDeadN = 0;
        }
    }
    /// <summary>
    /// Copies y into z every step, so depth follows vertical position. In PvP it chases the rival
    /// by velocity and attacks only while UM.pvpING. Otherwise MoveToTarget walks the path and the
    /// weapon swings once the target is within 1.2 units.
    /// </summary>
    void CharacterMoveAndAtk()
    {
        mypos = myT.position;
        mypos.z = mypos.y;
        myT.position = mypos;

        if (isLeft)
        {
            Body.localScale = leftVec;
        }
        else
        {
            Body.localScale = RightVec;
        }
        if (isPVP)
        {
            if (MTT.isMoving)
            {
                MTT.StopMove();
            }
            float far = Vector2.Distance(wpBody.position, PVP_Target.position);
            isLeft = PVP_Target.position.x <= myT.position.x;
            isNearEnemy = far < 1.2f;
            if (UM.pvpING)
            {
                if (isNearEnemy)
                {
                    SetWeapon(true);
                    wpBody.eulerAngles = GetAngle(PVP_Target.position, wpBody.position);
                    StopMove();
                }
                else
                {
                    Move(PVP_Target);
                    SetWeapon(false);
                    Anim.SetBool("isMove", true);
                }

            }
            else
            {
                SetWeapon(false);
                StopMove();
            }
        }
        else
        {
            if (MTT.isMoving)
            {
                Anim.SetBool("isMove", true);
                isLeft = MTT.isLeft;
                wpBody.eulerAngles = Vector3.zero;
            }
            else
            {
                Anim.SetBool("isMove", false);
            }

            if (NearEnemys != null)
            {
                float far = Vector2.Distance(wpBody.position, NearEnemys.position);
                isNearEnemy = far < 1.2f;
                if (isNearEnemy)
                {
                    SetWeapon(true);
                    isLeft = NearEnemys.position.x <= myT.position.x;
                    wpBody.eulerAngles = GetAngle(NearEnemys.position, wpBody.position);
                    if (MTT.isMoving)
                    {
                        MTT.StopMove();

                    }

                }
                else
                {
                    SetWeapon(false);
                }
            }
            else
            {
                isNearEnemy = false;
                SetWeapon(false);
            }

            // Stuck means a path is active but the position has not changed since the last step.
            // Find means nothing is moving and no enemy is near.
            isStuck = mypos.Equals(lastpos) && MTT.isMoving && !isNearEnemy;
            isFind = !MTT.isMoving && !isNearEnemy;

            if (isFind || isStuck)
            {
                localT += Time.deltaTime;
                stuckT += Time.deltaTime;
                // localT is not reset here, so ReTarget fires every step until DeGetEnemy sets it
                // back to zero.
                if (localT > 0.5f)
                {
                    Debug.Log("재이동");
                    EventManager.TriggerEvent(MyEvent.ReTarget);
                }
                // After 3 s of accumulated idle or stuck time, the character jumps to the world
                // origin and retargets.
                if (stuckT > 3f)
                {
                    myT.position = Vector3.zero;
                    stuckT = 0;
                    EventManager.TriggerEvent(MyEvent.ReTarget);
                }
            }
            else
            {
                stuckT = 0;
            }
            lastpos = mypos;


        }

    }
    /// <summary>
    /// Speed is 7, dropping to 3 within 3 units. At 2.5 units the velocity is the normalized offset
    /// times 3. A stunned character stops instead.
    /// </summary>
    void Move(Transform Tartget)
    {
        if (!isStun)
        {
            Anim.SetBool("isMove", true);
            Vector2 v2 = Tartget.position - myT.position;
            float far = Vector2.Distance(Tartget.position, myT.position);
            float speed = 7;
            if (far < 3)
            {
                speed = 3;
            }
            rigid.velocity = v2.normalized * speed;
        }
        else
        {
            StopMove();
        }

    }
    /// <summary>
    /// Velocity is kept during a dash so the dash impulse is not cancelled.
    /// </summary>
    void StopMove()
    {
        Anim.SetBool("isMove", false);
        if (!isdash)
        {
            rigid.velocity = Vector2.zero;
        }
    }
    /// <summary>
    /// Only animates the weapon while its body is active; it is hidden while dead.
    /// </summary>
    void SetWeapon(bool yes)
    {
        if (wpBody.gameObject.activeSelf)
        {
            Anim_Weapon.SetBool("isNearEnemy", yes);
        }
    }



    /// <summary>
    /// Outside PvP, a Weapon tag is a monster hit of MonAtk and a WeaponBoss tag is a boss hit of 5
    /// × MonAtk. The dodge chance is 0.03 with pet 2 plus m_value(1, 0). Reflect, at m_value(1, 1),
    /// is rolled only after the dodge fails. Both rolls run only when the matching parent component
    /// is found. In PvP the pet bonus stays 0.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        float avoidPlus = 0;
        if (!isPVP)
        {
            if ((bool)GM.Pets[2])
            {
                avoidPlus = 0.03f;
            }
            if (other.CompareTag("Weapon"))
            {
                if (other.transform.GetComponentInParent<Monster>() != null)
                {
                    if (Random.value < avoidPlus + GM.m_value(1, 0))
                    {
                        other.transform.GetComponentInParent<Monster>().Miss();
                        return;
                    }

                    if (Random.value < GM.m_value(1, 1))
                    {
                        other.transform.GetComponentInParent<Monster>().Reflect();
                        Reflect();
                        return;
                    }
                }

                ToRed();
                Hit(GM.MonAtk, DmgType.Normal, EffectType.None, EffectType.None);
            }
            else if (other.CompareTag("WeaponBoss"))
            {
                if (other.transform.GetComponentInParent<Boss>() != null)
                {
                    if (Random.value < avoidPlus + GM.m_value(1, 0))
                    {
                        other.transform.GetComponentInParent<Boss>().Miss();
                        return;
                    }

                    if (Random.value < GM.m_value(1, 1))
                    {
                        other.transform.GetComponentInParent<Boss>().Reflect();
                        Reflect();
                        return;
                    }

                }
                ToRed();
                Hit(GM.MonAtk * 5, DmgType.Normal, EffectType.None, EffectType.None);
            }
        }
        else
        {
            if (other.CompareTag("Weapon"))
            {
                if (other.transform.GetComponentInParent<EnemyCharacter>() != null)
                {
                    if (Random.value < avoidPlus + GM.m_value(1, 0))
                    {
                        other.transform.GetComponentInParent<EnemyCharacter>().Miss();
                        return;
                    }

                    if (Random.value < GM.m_value(1, 1))
                    {
                        other.transform.GetComponentInParent<EnemyCharacter>().ReflectDmg();
                        Reflect();
                        return;
                    }

                }

                // The rival's hit stuns with chance 0.2 × m_val(1, 2) × its mastery_def[2].
                // Separately, it heals the rival by its pvpAtk with chance 0.2 × m_val(0, 2) × its
                // mastery_atk[2].
                EffectType effectThis = EffectType.None;
                if (Random.value < (0.2f * GM.m_val(1, 2) * EC.rivaldata.mastery_def[2]))
                {
                    effectThis = EffectType.Stun;
                }
                if (Random.value < ((0.2f) * GM.m_val(0, 2) * EC.rivaldata.mastery_atk[2]))
                {
                    EC.Heal(EC.pvpAtk);
                }
                Hit(EC.pvpAtk, DmgType.Normal, effectThis, EffectType.None);
            }
        }
    }



    /// <summary>
    /// Returns, in z, the signed smallest difference between the polar angles of the two vectors,
    /// from -180 to 180 degrees.
    /// </summary>
    Vector3 angle(Vector3 source, Vector3 target)
    {
        Vector3 result = Vector3.zero;
        result.z = Mathf.DeltaAngle(Mathf.Atan2(source.y, source.x) * Mathf.Rad2Deg, Mathf.Atan2(target.y, target.x) * Mathf.Rad2Deg);
        return result;
    }
    /// <summary>
    /// Weapon pivot rotation toward a point. When facing right the body is mirrored, so 180 is
    /// subtracted. For example, a target straight to the right of the pivot gives 180 - 180 = 0.
    /// </summary>
    Vector3 GetAngle(Vector3 vStart, Vector3 vEnd)
    {
        Vector2 v2 = vEnd - vStart;
        Vector3 result = Vector3.zero;
        if (isLeft)
        {
            result.z = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg;
        }
        else
        {
            result.z = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg - 180;
        }

        return result;
    }
    /// <summary>
    /// Puts the angle of vEnd minus vStart, in degrees, into z.
    /// </summary>
    Vector3 SeeAngle(Vector3 vStart, Vector3 vEnd)
    {
        Vector2 v2 = (vEnd - vStart);
        Vector3 result = Vector3.zero;
        result.z = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg;
        return result;
    }
    public void Skill_Dash()
    {
        StartCoroutine(dash());
    }
    /// <summary>
    /// Outside PvP it snapshots the enemy list and pulls every monster within 8 units to the weapon
    /// point over 0.3 s. In PvP only the rival is pulled.
    /// </summary>
    public void Skill_Grap()
    {
        if (!isPVP)
        {
            var monsters = GR.Enemys.ToArray();
            for (int i = 0; i < monsters.Length; i++)
            {
                float far = Vector2.Distance(myT.position, monsters[i].transform.position);
                if (far < 8f)
                {
                    monsters[i].transform.DOMove(wp.position, 0.3f);
                }
            }
        }
        else
        {
            PVP_Target.DOMove(wp.position, 0.3f);
        }
    }

    /// <summary>
    /// Recomputed every FixedUpdate from mastery and HP, and shown through MadFx.
    /// </summary>
    public bool isMad;
    /// <summary>
    /// isdash keeps StopMove from zeroing the 1000 impulse along negative Direction.right. It tries
    /// ten physics steps, spawning one pooled afterimage per step; a failed pool fetch still uses
    /// up a step. Each afterimage fades from 0.5 to 0 over 1 s and then deactivates. The dash ends
    /// by stopping and retargeting.
    /// </summary>
    private IEnumerator dash()
    {
        isdash = true;
        MTT.StopMove();
        rigid.AddForce(Direction.right * -1000);
        int n = 10;
        while (n > 0)
        {
            n--;
            GameObject obj;
            if (!clonePool.TryGetNextObject(myT.position, Quaternion.identity, out obj)) { yield return new WaitForFixedUpdate(); continue; }
            obj.SetActive(true);
            var dashCloneSprite = obj.transform.Find("sprite").GetComponent<SpriteRenderer>();
            dashCloneSprite.DOKill();
            dashCloneSprite.DOFade(.5f, 0f);
            dashCloneSprite.DOFade(0f, 1f).OnComplete(() => { obj.SetActive(false); });
            yield return new WaitForFixedUpdate();

        }

        isdash = false;
        rigid.velocity = Vector2.zero;
        EventManager.TriggerEvent(MyEvent.ReTarget);
    }
}
/// <summary>
/// Picks the message pool in Talk. Dead, Win and Start interrupt a line already showing.
/// </summary>
public enum Msg { Dmg, Atk, Dead, Win, Start }
