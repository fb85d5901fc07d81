/*
 * Holds the one persistent game state: currencies, equipment levels, ascension and mastery points,
 * achievements, buffs, pets, cosmetics and audio settings, and turns those numbers into combat and
 * monster stats. Awake keeps only the first instance, fills defaults, restores saved data through
 * Load, derives experience and stats, then applies volumes. Level fields feed SetDamage,
 * SetSkillDamage and SetArmor, which statusInit runs together; Floor feeds SetMonStatus. Changes
 * are announced through EventManager events so listeners refresh. Save packs the persisted fields
 * into one CatData and stores it as a JSON string in obscured prefs under a single key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using UnityEngine.Audio;
using CodeStage.AntiCheat.ObscuredTypes;
using ScottGarland;

public class GameManager : MonoBehaviour
{
    #region HEADER

    /// <summary>
    /// Floor is the current stage; SetMonStatus derives monster HP, attack and coin reward from it,
    /// and AscendReset divides it by three.
    /// </summary>
    [Header("Status")]
    public int Floor;
    public bool DoubleAscend;

    /// <summary>
    /// Battle is stored in the save as an int and cast back on load; Boss picks the first BGM clip
    /// in ReBGM.
    /// </summary>
    public BattleStatus Battle;
    public BossSkill BossSkill;

    /// <summary>
    /// Buff timers are plain seconds; RemainBuffTime formats them as minutes and seconds, and
    /// Save/Load carry them across sessions.
    /// </summary>
    public ObscuredFloat Status_Cri;
    public ObscuredFloat buffTime_speed;
    public ObscuredFloat buffTime_Atk;
    public ObscuredFloat buffTime_Coin;

    public ObscuredBool isVIP;
    public ObscuredBool isSaveBattery;
    public ObscuredBool skipAds;
    public ObscuredBool isFail;

    public ObscuredBool Gift1;
    public ObscuredBool Gift2;

    /// <summary>
    /// Both pet arrays hold ten flags. Pets[0] adds a 3 percent coin bonus in SetMonStatus, and
    /// petnum counts the set entries of BuyPets for the seventh achievement.
    /// </summary>
    public ObscuredBool[] Pets;
    public ObscuredBool[] BuyPets;

    public ObscuredBool TutoComplete;
    public ObscuredInt Tutoprogress;


    // 미션
    public ObscuredInt MapType;
    public ObscuredInt SkillUseNum;
    public ObscuredInt KillMonNum;
    public ObscuredInt KillBossNum;
    /// <summary>
    /// Helmet, Tail and Aura are indices of the equipped cosmetics: Helmet and Tail index the grade
    /// tables, Aura indexes auraEffect directly.
    /// </summary>
    public ObscuredInt Helmet;
    public ObscuredInt Tail;
    public ObscuredInt Aura;
    /// <summary>
    /// LastTime is rewritten on every Save and parsed by ReCalTime to measure how long the game was
    /// away.
    /// </summary>
    private ObscuredString LastTime;

    public ObscuredInt AscendNum;
    /// <summary>
    /// AscendMaxF keeps the highest floor reached at any ascension and drives the first
    /// achievement.
    /// </summary>
    public ObscuredInt AscendMaxF;

    public ObscuredInt MaxFloor;
    public ObscuredInt Ascend_Atk_Lv;
    public ObscuredInt Ascend_Skill_Lv;
    public ObscuredInt Ascend_Armor_Lv;
    public ObscuredInt Ascend_Coin_Lv;

    public ObscuredInt Can;
    public ObscuredInt Gem;

    /// <summary>
    /// Fish, Coin and the experience values can grow past int range, so they are BigInteger and are
    /// saved as decimal strings.
    /// </summary>
    public BigInteger Fish;
    public BigInteger Coin;

    public BigInteger CurrentHP;
    public BigInteger MonHp;
    public BigInteger MonAtk;
    public BigInteger MonCoin;

    public ObscuredInt Lv_Weapon;
    public ObscuredInt Lv_Armor;
    public ObscuredInt Lv_Hood;

    public ObscuredInt CharacterLv;
    public BigInteger CharacterExpCurrent;
    public BigInteger CharacterExpToNext;

    public BigInteger Damage;
    public BigInteger DamageCost;

    public BigInteger SkillDamage;
    public BigInteger SkillDamageCost;

    public BigInteger Armor;
    public BigInteger ArmorCost;

    /// <summary>
    /// The three mastery arrays each hold eight point counts, one per slot; RemainMasteryPoint sums
    /// all 24 against the character level, and m_value turns a single slot into a bonus.
    /// </summary>
    [Header("Mastery")]
    private ObscuredInt[] Mastery_Offense;
    private ObscuredInt[] Mastery_Defense;
    private ObscuredInt[] Mastery_Utility;

    // Balance
    private float[] p = new float[] { 0.01f, 0.03f, 0.05f, 0.07f, 0.1f };

    [Header("Ohter")]
    public AudioSource audios;
    public AudioClip hit;
    public AudioClip coin;
    public AudioClip coin2;
    public AudioClip buff;
    public AudioClip Critical;
    public AudioClip pop;
    public AudioClip deadSound;
    public AudioClip gem;


    public static GameManager Instance = null;
    #endregion

    /// <summary>
    /// COUNT counts every instance ever created; index records this instance's place so only the
    /// first one (index 0) survives and registers events.
    /// </summary>
    private static int COUNT = 0;
    int index;

    public AudioClip[] BGMs;

    public AudioSource BGMaudios;

    /// <summary>
    /// Data is the serialization buffer: Save copies fields into it before converting to JSON, and
    /// Load replaces it with the parsed save.
    /// </summary>
    private CatData Data;

    public bool ascendbonus;

    /// <summary>
    /// Grade values index the five-entry bonus table used by SetDamage, SetArmor and the PVP
    /// formulas, so each must be between 0 and 4.
    /// </summary>
    [Header("헬멧등급")]
    public int[] Grade_helmet;
    [Header("꼬리등급")]
    public int[] Grade_Tail;
    /// <summary>
    /// Skill damage bonus per equipped aura index; nine entries, so Aura must be between 0 and 8.
    /// </summary>
    private float[] auraEffect = new float[] { 0f, 0.01f, 0.03f, 0.05f, 0.05f, 0.07f, 0.07f, 0.1f, 0.1f };

    public List<ObscuredInt> MyHelmets = new List<ObscuredInt>();
    public List<ObscuredInt> MyTails = new List<ObscuredInt>();

    public bool FxOn;
    public bool BgmOn;

    public AudioMixer Mixer;


    /// <summary>
    /// AchieveLv holds how many tiers of each of the seven achievements are claimed; AchieveCanGet
    /// is recomputed every frame in LateUpdate.
    /// </summary>
    public int[] AchieveLv = new int[7];
    public bool[] AchieveCanGet = new bool[7];

    /// <summary>
    /// Each goal table lists ten tier thresholds, indexed by the matching AchieveLv entry; a level
    /// of 10 means every tier is done.
    /// </summary>
    public int[] achGoal1 = new int[] { 20, 40, 60, 80, 100, 120, 140, 160, 180, 200 };
    public int[] achGoal2 = new int[]{ 100, 300, 600, 1000, 1500, 2100, 2800, 3600, 4500, 5500 };
    public int[] achGoal3 = new int[]{ 200, 600, 1200, 2000, 3000, 4200, 5600, 7200, 9000, 11000 } ;
    public int[] achGoal4 = new int[]{ 3, 6, 9, 12, 15, 18, 21, 24, 27, 30 };
    public int[] achGoal5 = new int[]{ 3, 6, 9, 12, 15, 18, 21, 24, 27, 30 };
    public int[] achGoal6 = new int[]{ 3, 6, 9, 12, 15, 18, 21, 24, 27, 30 };
    public int[] achGoal7 = new int[]{ 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };


    /// <summary>
    /// The delegate is built once in Awake so the same instance can be passed to both
    /// StartListening and StopListening.
    /// </summary>
    UnityAction upgradeInit;

    /// <summary>
    /// Singleton setup: the first instance survives scene loads, keeps the screen awake and lowers
    /// the resolution. SetDefault must run before Load because Load copies saved entries into the
    /// arrays SetDefault allocates; Init must follow Load so experience and stats come from loaded
    /// levels, and SetVol last so the saved sound flags apply. Any later instance destroys itself.
    /// </summary>
    private void Awake()
    {
        index = COUNT;
        COUNT++;
        if (index == 0)
        {
            DontDestroyOnLoad(this.gameObject);
            Instance = this;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Data = new CatData();
            LowQMode();

            upgradeInit = new UnityAction(UpgradeInit);

            ascendbonus = false;

            Coin = 0;
            SetDefault();
            Load();
            Init();
            SetVol();
        }
        else
            Destroy(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        // Passing false drives every enabled sound channel to -80 dB; channels switched off stay
        // as SetVol left them.
        TempMuteBGM(false);
        CodeStage.AntiCheat.Detectors.SpeedHackDetector.StartDetection(OnSpeedHackDetected);
    }

    /// <summary>
    /// Shown when the speed hack detector fires; confirming reloads the last save, overwriting
    /// in-memory progress, and returns to the intro scene.
    /// </summary>
    private void OnSpeedHackDetected()
    {
        var popup = new MNPopup("SYSTEM", "Cheating Detected");
        popup.AddAction("Ok", delegate ()
        {
            Load();
            SceneManager.LoadScene("Intro");
        });
        popup.AddDismissListener(delegate ()
        {
            Debug.Log("dismiss listener");
        });
        popup.Show();
    }

    void OnEnable()
    {
        // Destroyed duplicates never built upgradeInit, so the index check keeps them out of the
        // event registry.
        if (index != 0)
            return;
        EventManager.StartListening(MyEvent.Upgrade, upgradeInit);

    }
    void OnDisable()
    {
        if (index != 0)
            return;
        EventManager.StopListening(MyEvent.Upgrade, upgradeInit);
    }

    /// <summary>
    /// Order matters: SetExp needs a valid level, statusInit builds stats from loaded levels, and
    /// ReBGM picks music from the loaded Battle state.
    /// </summary>
    void Init()
    {
        SetExp();
        statusInit();
        ReBGM();
    }

    /// <summary>
    /// Persistent volume: 0 dB when a channel is on, -80 dB (silent) when off, written to the
    /// mixer's FxVol and BgmVol parameters.
    /// </summary>
    public void SetVol()
    {
        if (FxOn)
            Mixer.SetFloat("FxVol", 0);
        else
            Mixer.SetFloat("FxVol", -80);

        if (BgmOn)
            Mixer.SetFloat("BgmVol", 0);
        else
            Mixer.SetFloat("BgmVol", -80);
    }

    /// <summary>
    /// Temporary mute only touches channels the player has enabled: true restores them to 0 dB,
    /// false silences them, so a disabled channel is never turned back on here.
    /// </summary>
    public void TempMuteBGM(bool ison)
    {
        if (ison)
        {
            if (FxOn)
                Mixer.SetFloat("FxVol", 0);
            if (BgmOn)
                Mixer.SetFloat("BgmVol", 0);
        }
        else
        {
            if (FxOn)
                Mixer.SetFloat("FxVol", -80);
            if (BgmOn)
                Mixer.SetFloat("BgmVol", -80);
        }
    }

    /// <summary>
    ///  잔여포인트수 = 레벨 - 모든 포인트 합
    /// </summary>
    /// <returns></returns>
    public int RemainMasteryPoint()
    {
        // Free points are the character level minus all points spent in the three trees. Example:
        // level 12 with 3, 2 and 4 points spent leaves 3; if more points are spent than the level
        // allows, the result is clamped to 0.
        int Point = (int)CharacterLv;

        int[] spent = new int[3];

        for (int i = 0; i < 3; i++)
        {
            spent[i] = 0;
            for (int j = 0; j < 8; j++)
                spent[i] += Mastery_Point(i)[j];
            Point -= spent[i];
        }


        if (Point < 0)
            Point = 0;

        return Point;
    }

    /// <summary>
    /// 마스터리 초기화
    /// </summary>
    public void ResetMastery()
    {
        // Writes through the arrays returned by Mastery_Point, so the stored mastery fields
        // themselves are zeroed, and every point is free again.
        for (int j = 0; j < 3; j++)
            for (int i = 0; i < 8; i++)
                Mastery_Point(j)[i] = 0;
    }

    public void StopBgm()
    {
        BGMaudios.Stop();
    }

    public void DeadSounds()
    {
        // Stops the background music before the death clip so the clip plays alone.
        BGMaudios.Stop();
        audios.PlayOneShot(deadSound, 1);
    }

    /// <summary>
    /// Gems are saved immediately after each change; the gem sound plays only for gains, not for
    /// spending or zero.
    /// </summary>
    public void AddGem(int value)
    {
        Gem += value;
        Save();
        EventManager.TriggerEvent(MyEvent.UpdateRes);
        if (value > 0)
            GemSound();
    }
    public void GemSound()
    {
        audios.PlayOneShot(gem, 1);
    }

    /// <summary>
    /// Unlike AddGem, fish and cans are not saved here; they persist on the next Save.
    /// </summary>
    public void AddFish(BigInteger value)
    {
        Fish += value;
        EventManager.TriggerEvent(MyEvent.UpdateRes);

        if (value > 0)
            GemSound();
    }

    public void AddCan(int value)
    {
        Can += value;
        EventManager.TriggerEvent(MyEvent.UpdateRes);
        if (value > 0)
            GemSound();
    }

    /// <summary>
    /// 승천하기
    /// </summary>
    public void AscendReset()
    {
        // Ascension keeps permanent progress and cuts the run back. Example: Floor 100 becomes 33,
        // a weapon level of 25 becomes 12, and level 1 halves to 0 and is raised back to 1. Coin
        // and mastery points are wiped, monster and player stats are rebuilt for the new floor and
        // levels, then the UI is refreshed and the game saved.
        ascendbonus = true;
        AscendNum++;
        if (AscendMaxF < Floor)
            AscendMaxF = Floor;

        // Reset
        Coin = 0;
        Floor /= 3;
        Lv_Armor /= 2;
        Lv_Hood /= 2;
        Lv_Weapon /= 2;

        if (Lv_Armor < 1)
            Lv_Armor = 1;
        if (Lv_Hood < 1)
            Lv_Hood = 1;
        if (Lv_Weapon < 1)
            Lv_Weapon = 1;

        SetMonStatus();
        statusInit();
        Battle = BattleStatus.Normal;
        ResetMastery();
        DoubleAscend = false;
        isFail = false;
        EventManager.TriggerEvent(MyEvent.UpdateRes);
        EventManager.TriggerEvent(MyEvent.CostumeUpdate);
        Save();

    }

    /// <summary>
    /// Fish awarded for ascending from floor l; below 20 there is none. Example l = 35: a = 16, aa
    /// = 15, A = 16*15*2 + 20*16 + 180 = 980; B = (int)1.5 = 1 so B2 = 200, giving 1180. With the
    /// bonus, the third utility mastery slot adds 0.1 of that per point, so 3 points add about 354.
    /// </summary>
    public BigInteger AscendFish(bool isbonus, int l)
    {
        if (l >= 20)
        {
            BigInteger a = (l - 19);
            BigInteger aa = (l - 20);
            BigInteger A = a * aa * 2 + 20 * a + 180;
            BigInteger B = (int)((l - 20) * 0.1f);
            BigInteger B2 = B * B * 200;

            BigInteger remainF = A + B2;

            if (isbonus)
                return remainF + BigInteger.Multiply(remainF, m_value(2, 2));
            else
                return remainF;
        }
        else
            return 0;
    }

    /// <summary>
    /// Per-point weight of each mastery slot by tree (0 offense, 1 defense, 2 utility) and slot 0
    /// to 5; slots 6 and 7 and any unknown tree fall through and return 0.
    /// </summary>
    public float m_val(int type, int n)
    {
        float v = 0;

        switch (type)
        {
            case 0:
                switch (n)
                {
                    case 0:
                        v = 0.5f;
                        break;
                    case 1:
                        v = 0.2f;
                        break;
                    case 2:
                        v = 0.05f;
                        break;
                    case 3:
                        v = 0.5f;
                        break;
                    case 4:
                        v = 1;
                        break;
                    case 5:
                        v = 0.2f;
                        break;

                }
                break;
            case 1:
                switch (n)
                {
                    case 0:
                        v = 0.1f;
                        break;
                    case 1:
                        v = 0.1f;
                        break;
                    case 2:
                        v = 0.05f;
                        break;
                    case 3:
                        v = 0.5f;
                        break;
                    case 4:
                        v = 0.5f;
                        break;
                    case 5:
                        v = 0.1f;
                        break;

                }
                break;
            case 2:
                switch (n)
                {
                    case 0:
                        v = 0.5f;
                        break;
                    case 1:
                        v = 0.1f;
                        break;
                    case 2:
                        v = 0.5f;
                        break;
                    case 3:
                        v = 0.5f;
                        break;
                    case 4:
                        v = 0.2f;
                        break;
                    case 5:
                        v = 0.1f;
                        break;

                }
                break;
        }
        return v;
    }


    /// <summary>
    /// Bonus of one mastery slot as points times weight times 0.2. Example: 4 points in offense
    /// slot 0 give 4 * 0.5 * 0.2 = 0.4. The slot index must be 0 to 7 or the array read throws.
    /// </summary>
    public float m_value(int type, int n)
    {
        float value = 0;

        float mVal = m_val(type, n);
        switch (type)
        {
            case 0:
                value = Mastery_Offense[n] * mVal * 0.2f;
                break;
            case 1:
                value = Mastery_Defense[n] * mVal * 0.2f;
                break;
            case 2:
                value = Mastery_Utility[n] * mVal * 0.2f;
                break;
        }
        return value;
    }

    /// <summary>
    /// Returns the live arrays, not copies, so callers that write into them change the stored
    /// mastery points; unknown types give null.
    /// </summary>
    public ObscuredInt[] Mastery_Point(int type)
    {
        switch (type)
        {
            case 0:
                return Mastery_Offense;
            case 1:
                return Mastery_Defense;
            case 2:
                return Mastery_Utility;
            default:
                return null;
        }
    }

    /// <summary>
    /// Called on the Upgrade event so stats follow any level change made elsewhere.
    /// </summary>
    void UpgradeInit()
    {
        statusInit();
    }

    /// <summary>
    /// 스탯초기화
    /// </summary>
    public void statusInit()
    {
        // Runs all three stat builders; CurrentHP is only filled when it has never been set, so a
        // loaded or damaged value is otherwise kept (SetArmor rescales it).
        SetDamage();
        SetSkillDamage();
        SetArmor();

        if (CurrentHP == null)
        {
            CurrentHP = Armor;
        }
    }

    /// <summary>
    /// EXP 설정
    /// </summary>
    void SetExp()
    {
        // Level is raised to at least 1 before use. Experience needed is 2 to the power of a tenth
        // of the level plus 10 times the level squared; at level 10 that is 2 + 1000 = 1002.
        if (CharacterLv <= 0)
            CharacterLv = 1;

        int Lv = (int)CharacterLv;

        CharacterExpToNext = BigInteger.Pow(2, Lv * 0.1f) + 10 * Lv * Lv;

    }

    /// <summary>
    /// Experience is only gained below level 30; VIP counts every gain twice. Only one level is
    /// gained per call and the excess carries over. Example: 900 of 1002 plus 150 reaches 1050, so
    /// the level rises by one and 48 remains. At level 30 the bar is held at 0.
    /// </summary>
    public void AddExp(BigInteger exp)
    {
        if (CharacterLv < 30)
        {
            CharacterExpCurrent += exp;
            if (isVIP)
                CharacterExpCurrent += exp;
            if (CharacterExpCurrent >= CharacterExpToNext)
            {
                CharacterLv++;
                CharacterExpCurrent -= CharacterExpToNext;
                SetExp();
                Save();
                EventManager.TriggerEvent(MyEvent.LvUp);
            }
        }
        else
            CharacterExpCurrent = 0;

        EventManager.TriggerEvent(MyEvent.ExpUpdate);
    }

    /// <summary>
    /// Base damage is 30 per weapon level plus 5 percent of level squared minus level; level 10
    /// gives 300 + 4.5. It is scaled by 10 percent per attack ascension level and by the helmet
    /// grade bonus, e.g. ascension 2 with grade 4 gives 1.2 * 1.1 = 1.32.
    /// </summary>
    public void SetDamage()
    {
        // Damage
        BigInteger a = new BigInteger((int)Lv_Weapon);

        BigInteger Self = BigInteger.Multiply(30, a) + BigInteger.Multiply(a * a - a, 0.05f);

        float mul = (1f + 0.1f * (int)Ascend_Atk_Lv) * (1 + p[Grade_helmet[Helmet]]);
        Damage = BigInteger.Multiply(Self, mul);
        DamageCost = UpgradeCost((int)Lv_Weapon);
    }

    public void SetArmor()
    {
        // The HP fraction is taken before Armor changes, so an upgrade keeps the same share of
        // health: half HP stays half of the new maximum. On the first call Armor is unset and the
        // fraction is 1, so HP starts full.
        float l = 1f;
        if (Armor != null)
        {
            l = BigInteger.FloatDivde(CurrentHP, Armor);
        }

        // Armor
        BigInteger b = new BigInteger((int)Lv_Armor);

        // Maximum HP is level times (500 plus 0.7 per extra level): level 1 gives 500, level 10
        // gives 10 * 506.3, about 5063, before the ascension and tail grade multipliers.
        BigInteger Self = b * (500 + BigInteger.Multiply(b - 1, 0.7f));
        float mul = (1f + 0.1f * (int)Ascend_Armor_Lv) * (1 + p[Grade_Tail[Tail]]);
        Armor = BigInteger.Multiply(Self, mul);
        ArmorCost = UpgradeCost((int)Lv_Armor);
        CurrentHP = BigInteger.Multiply(Armor, l);
    }

    /// <summary>
    /// Shared cost curve for all three equipment upgrades: 2 to the power of 0.08 times the level
    /// plus 10 times the level squared, so level 10 costs about 1.74 + 1000.
    /// </summary>
    public BigInteger UpgradeCost(int Lv)
    {
        return BigInteger.Pow(2, Lv * 0.08f) + 10 * Lv * Lv;
    }

    public void SetSkillDamage()
    {
        // Same shape as SetDamage with 40 per level instead of 30, scaled by the skill ascension
        // level and the equipped aura's bonus.
        BigInteger a = new BigInteger((int)Lv_Hood);
        BigInteger Self = BigInteger.Multiply(40, a) + BigInteger.Multiply(a * a - a, 0.05f);
        float mul = (1f + 0.1f * (int)Ascend_Skill_Lv) * (1 + auraEffect[Aura]);
        SkillDamage = BigInteger.Multiply(Self, mul);
        SkillDamageCost = UpgradeCost((int)Lv_Hood);
    }

    public void ReBGM()
    {
        // The first clip is the boss track; normal play picks at random from the rest, since the
        // int Range excludes its upper bound, so at least two clips are needed.
        if (Battle.Equals(BattleStatus.Boss))
        {
            BGMaudios.clip = BGMs[0];
        }
        else
        {
            BGMaudios.clip = BGMs[Random.Range(1, BGMs.Length)];
        }

        BGMaudios.Play();
    }

    public void HitSound()
    {
        audios.PlayOneShot(hit, 0.1f);
    }
    public void BuffSound(float v = 1)
    {
        audios.PlayOneShot(buff, v);
    }

    public void DropCoinSound()
    {
        audios.PlayOneShot(coin, 0.1f);
    }
    public void CoinSound2()
    {
        audios.PlayOneShot(coin2, 0.5f);
    }

    public void CriSound()
    {
        audios.PlayOneShot(Critical, 0.2f);
    }

    public void PopSound()
    {
        audios.PlayOneShot(pop);
    }

    /// <summary>
    /// Both return the amount as display text built by the BigInteger library's money formatter.
    /// </summary>
    public string CurrentMoney()
    {
        return BigInteger.ChangeMoney(Coin);
    }
    public string CurrentFish()
    {
        return BigInteger.ChangeMoney(Fish);
    }

    /// <summary>
    /// Check if there is enough money
    /// </summary>
    public bool EnoughMoney(BigInteger value)
    {
        // A null price counts as unaffordable.
        if (value == null)
            return false;

        if (value <= Coin)
            return true;
        else
            return false;
    }


    /// <summary>
    /// PVP stats reuse the player formulas for an opponent's zero-based level (hence lv + 1) with
    /// only the cosmetic bonus, ignoring ascension levels and mastery.
    /// </summary>
    public BigInteger PVP_Atk(int lv, int helmetN)
    {
        // Damage
        BigInteger a = new BigInteger(lv + 1);

        BigInteger Self = BigInteger.Multiply(30, a) + BigInteger.Multiply(a * a - a, 0.05f);

        float mul = 1 + p[Grade_helmet[helmetN]];
        return BigInteger.Multiply(Self, mul);
    }

    public BigInteger PVP_Def(int lv, int tailN)
    {
        // Armor
        BigInteger b = new BigInteger(lv + 1);

        BigInteger Self = b * (500 + BigInteger.Multiply(b - 1, 0.7f));
        float mul = 1 + p[Grade_Tail[tailN]];
        // Defense is multiplied by ten on top of the player armor formula.
        return BigInteger.Multiply(Self, mul) * 10;
    }

    public BigInteger PVP_Skill(int lv, int auraN)
    {
        BigInteger a = new BigInteger(lv + 1);
        BigInteger Self = BigInteger.Multiply(40, a) + BigInteger.Multiply(a * a - a, 0.05f);
        float mul = 1 + auraEffect[auraN];
        return BigInteger.Multiply(Self, mul);
    }

    #region MONEYADD
    /// <summary>
    /// Every overload converts to BigInteger and goes through addCoin, so the update event fires
    /// the same way whatever the input type.
    /// </summary>
    public void AddCoin(string value)
    {
        addCoin(new BigInteger(value));
    }

    public void AddCoin(int value)
    {
        addCoin(new BigInteger(value));
    }

    public void AddCoin(long value)
    {
        addCoin(new BigInteger(value));
    }

    public void AddCoin(ulong value)
    {
        addCoin(new BigInteger(value));
    }

    public void AddCoin(BigInteger value)
    {
        addCoin(value);
    }

    #endregion

    /// <summary>
    /// Negative values spend coin; no floor check happens here, so callers check EnoughMoney first.
    /// Coin changes are not saved here.
    /// </summary>
    private void addCoin(BigInteger value)
    {
        Coin += value;
        EventManager.TriggerEvent(MyEvent.UpdateCoin);
    }

    /// 피통 관리
    public void AddHp(BigInteger value)
    {
        CurrentHP += value;
        // HP is clamped to the range 0 to Armor. Dead fires when the total reaches 0.
        if (CurrentHP > Armor)
            CurrentHP = Armor;
        else if (CurrentHP <= 0)
        {
            CurrentHP = 0;
            EventManager.TriggerEvent(MyEvent.Dead);
        }

        // Any value that is not positive, zero included, fires Damage rather than Heal, after Dead
        // when HP ran out.
        if (value > 0)
            EventManager.TriggerEvent(MyEvent.Heal);
        else
            EventManager.TriggerEvent(MyEvent.Damage);
    }

    /// <summary>
    /// Type 0 is speed, 1 attack and 2 coin; any other type gives an empty string.
    /// </summary>
    public string RemainBuffTime(int type)
    {
        switch (type)
        {
            case 0:
                return showTime(buffTime_speed);
            case 1:
                return showTime(buffTime_Atk);
            case 2:
                return showTime(buffTime_Coin);

        }

        return string.Empty;
    }

    /// <summary>
    /// Formats seconds as minutes and zero-padded seconds: 125 gives 2:05. Zero or negative time
    /// shows 00:00.
    /// </summary>
    string showTime(float t)
    {
        if (t > 0)
        {
            int minutes = Mathf.FloorToInt(t / 60);
            int seconds = Mathf.FloorToInt(t - minutes * 60);
            return string.Format("{0:0}:{1:00}", minutes, seconds);
        }
        return "00:00";
    }

    public void SetMonStatus()
    {
        // Monster HP is 5 times (Floor squared minus Floor plus 4): Floor 11 gives 5 * 114 = 570.
        // Attack is Floor times (1 plus half of Floor minus 1): Floor 11 gives 11 * 6 = 66.
        BigInteger a = new BigInteger(Floor * Floor - Floor + 4);
        BigInteger b = new BigInteger(5);
        MonHp = BigInteger.Multiply(a, b);
        BigInteger a2 = new BigInteger(Floor);
        MonAtk = a2 * (1 + BigInteger.Multiply(a2 - 1, 0.5f));

        BigInteger a3 = new BigInteger(Floor);
        // Coin reward is 4 per floor plus 20 for each full five floors: Floor 11 gives 44 + 2 * 20
        // = 84. The coin ascension level adds 10 percent per level and the first pet 3 percent
        // more, so level 1 with that pet adds 13 percent of 84.
        BigInteger Basic = (a3 * 4) + BigInteger.Divide(a3, 5) * 20;
        float pet = 0;
        if (Pets[0])
            pet = 0.03f;
        MonCoin = Basic + BigInteger.Multiply(Basic, 0.1f * (int)Ascend_Coin_Lv + pet);
    }

    public void FullHP()
    {
        CurrentHP = Armor;
        EventManager.TriggerEvent(MyEvent.Heal);
    }

    #region VALID
    /// <summary>
    /// Achievement readiness is rebuilt every frame from current counters; a tier can be claimed
    /// once its counter reaches the goal at the tier index, and a level above 9 has no goal left,
    /// so it is never claimable.
    /// </summary>
    void LateUpdate()
    {

        if (AchieveLv[0] <= 9)
            AchieveCanGet[0] = AscendMaxF >= achGoal1[AchieveLv[0]];
        else
            AchieveCanGet[0] = false;

        if (AchieveLv[1] <= 9)
            AchieveCanGet[1] = SkillUseNum >= achGoal2[AchieveLv[1]];
        else
            AchieveCanGet[1] = false;

        if (AchieveLv[2] <= 9)
            AchieveCanGet[2] = KillMonNum >= achGoal3[AchieveLv[2]];
        else
            AchieveCanGet[2] = false;

        if (AchieveLv[3] <= 9)
            AchieveCanGet[3] = KillBossNum >= achGoal4[AchieveLv[3]];
        else
            AchieveCanGet[3] = false;

        if (AchieveLv[4] <= 9)
            AchieveCanGet[4] = CharacterLv >= achGoal5[AchieveLv[4]];
        else
            AchieveCanGet[4] = false;

        if (AchieveLv[5] <= 9)
            AchieveCanGet[5] = cosnum() >= achGoal6[AchieveLv[5]];
        else
            AchieveCanGet[5] = false;

        if (AchieveLv[6] <= 9)
            AchieveCanGet[6] = petnum() >= achGoal7[AchieveLv[6]];
        else
            AchieveCanGet[6] = false;
    }

    /// <summary>
    /// Owned cosmetics are counted as helmets plus tails, duplicates included, for the sixth
    /// achievement.
    /// </summary>
    public int cosnum()
    {
        return MyHelmets.Count + MyTails.Count;
    }

    public int petnum()
    {
        int a = 0;
        for (int i = 0; i < BuyPets.Length; i++)
        {
            if (BuyPets[i])
            {
                a++;
            }
        }

        return a;
    }

    #endregion

    public void ReCalTime()
    {
        // Measures the time since the last Save with the unbiased clock. Only gaps over 60 seconds
        // count: after 3 minutes away ReRewardT becomes 180 and the ReReward event fires;
        // otherwise it stays 0.
        System.TimeSpan ts = UnbiasedTime.Instance.Now() - System.Convert.ToDateTime(LastTime);
        int second = (int)ts.TotalSeconds;
        ReRewardT = 0;
        if (second > 60)
        {
            ReRewardT = second;
            EventManager.TriggerEvent(MyEvent.ReReward);
            Save();
        }
    }
    /// <summary>
    /// Seconds of absence read by ReReward listeners; reset on every recalculation.
    /// </summary>
    public int ReRewardT;
    private ObscuredString lastday;
    /// <summary>
    /// day10 cycles 1 to 10 across new days, wrapping after 10; it starts at 0 on a fresh save.
    /// </summary>
    public ObscuredInt day10;
    public bool isNewDay()
    {
        string lastDayS;
        // Days are compared as the date string of today's midnight against the stored one, so the
        // first call on a new day returns true and later calls that day return false. The new day
        // is not saved here.
        System.DateTime tempNow = UnbiasedTime.Instance.Now();
        System.DateTime NewDay = tempNow.Date;
        lastDayS = NewDay.ToString();
        bool isnew = false;

        if (!lastDayS.Equals(lastday))
        {
            day10++;
            if (day10 > 10)
                day10 = 1;

            isnew = true;
            lastday = UnbiasedTime.Instance.Now().Date.ToString();
        }
        else
        {
            isnew = false;
        }

        return isnew;
    }

    public void Save()
    {
        // LastTime is stamped before copying so the save records when it was written, which
        // ReCalTime later reads.
        LastTime = UnbiasedTime.Instance.Now().ToString();

        Data.isVIP = isVIP;
        Data.isSaveBattery = isSaveBattery;
        Data.skipAds = skipAds;
        Data.isFail = isFail;
        Data.Gift1 = Gift1;
        Data.Gift2 = Gift2;
        Data.Pets = Pets;
        Data.BuyPets = BuyPets;
        Data.AchieveLv = AchieveLv;
        Data.FxOn = FxOn;
        Data.BgmOn = BgmOn;

        Data.buffTime_speed = buffTime_speed;
        Data.buffTime_Atk = buffTime_Atk;
        Data.buffTime_Coin = buffTime_Coin;
        Data.BossSkill = (int)BossSkill;

        Data.KillMonNum = KillMonNum;
        Data.KillBossNum = KillBossNum;
        Data.SkillUseNum = SkillUseNum;

        Data.MaxFloor = MaxFloor;
        Data.MapType = MapType;
        Data.Floor = Floor;
        Data.CharacterLv = CharacterLv;
        Data.Battle = (int)Battle;
        Data.Lv_Weapon = Lv_Weapon;
        Data.Lv_Armor = Lv_Armor;
        Data.Lv_Hood = Lv_Hood;

        Data.Helmet = Helmet;
        Data.Tail = Tail;
        Data.Aura = Aura;

        Data.MyHelmets = MyHelmets;
        Data.MyTails = MyTails;

        Data.Gem = Gem;
        Data.Can = Can;

        Data.AscendNum = AscendNum;
        Data.AscendMaxF = AscendMaxF;

        Data.Ascend_Atk_Lv = Ascend_Atk_Lv;
        Data.Ascend_Skill_Lv = Ascend_Skill_Lv;
        Data.Ascend_Armor_Lv = Ascend_Armor_Lv;
        Data.Ascend_Coin_Lv = Ascend_Coin_Lv;

        Data.LastTime = LastTime;
        Data.lastday = lastday;
        Data.day10 = day10;

        Data.Mastery_Offense = Mastery_Offense;
        Data.Mastery_Defense = Mastery_Defense;
        Data.Mastery_Utility = Mastery_Utility;

        Data.TutoComplete = TutoComplete;
        Data.Tutoprogress = Tutoprogress;

        // BigInteger values are written as decimal strings and parsed back by Load.
        Data.Fish = Fish.ToString();
        Data.Coin = Coin.ToString();
        Data.CharacterExpCurrent = CharacterExpCurrent.ToString();

        string Value = JsonUtility.ToJson(Data);
        ObscuredPrefs.SetString("DataJson", Value);
        Debug.Log("저장");
    }


    private void LowQMode()
    {
        int width;
        int height;
        // Renders at half the native height but never below 1280 rows, keeping the aspect ratio: a
        // 1440 by 2560 portrait screen becomes 720 by 1280.
        height = (int)(Screen.height * 0.5f);
        if (height < 1280)
            height = 1280;
        width = (int)(((float)height * (float)Screen.width) / Screen.height);

        Screen.SetResolution(width, height, true);
        Debug.Log("저사양 모드 : " + width + "/" + height);
    }

    public void Load()
    {
        // An empty string means no save exists and the else branch installs a fresh start.
        string Value = ObscuredPrefs.GetString("DataJson", string.Empty);
        if (Value != string.Empty)
        {
            Data = JsonUtility.FromJson<CatData>(Value);

            // 부품 개수 변경
            if (Data.Pets == null)
                Data.Pets = new ObscuredBool[10];
            else if (Data.Pets.Length <= 0)
                Data.Pets = new ObscuredBool[10];
            if (Data.BuyPets == null)
                Data.BuyPets = new ObscuredBool[10];
            else if (Data.BuyPets.Length <= 0)
                Data.BuyPets = new ObscuredBool[10];
            if (Data.Mastery_Offense == null)
                Data.Mastery_Offense = new ObscuredInt[8];
            else if (Data.Mastery_Offense.Length <= 0)
                Data.Mastery_Offense = new ObscuredInt[8];
            if (Data.Mastery_Defense == null)
                Data.Mastery_Defense = new ObscuredInt[8];
            else if (Data.Mastery_Defense.Length <= 0)
                Data.Mastery_Defense = new ObscuredInt[8];
            if (Data.Mastery_Utility == null)
                Data.Mastery_Utility = new ObscuredInt[8];
            else if (Data.Mastery_Utility.Length <= 0)
                Data.Mastery_Utility = new ObscuredInt[8];
            if (Data.AchieveLv == null)
                Data.AchieveLv = new int[7];
            else if (Data.AchieveLv.Length <= 0)
                Data.AchieveLv = new int[7];

            // Levels, floors and map type are raised to their minimums so the formulas never see
            // zero or negative values.
            if (Data.MapType < 0)
                Data.MapType = 1;
            if (Data.Floor < 1)
                Data.Floor = 1;
            if (Data.CharacterLv < 1)
                Data.CharacterLv = 1;
            if (Data.MaxFloor < 1)
                Data.MaxFloor = 1;
            if (Data.Lv_Weapon < 1)
                Data.Lv_Weapon = 1;
            if (Data.Lv_Armor < 1)
                Data.Lv_Armor = 1;
            if (Data.Lv_Hood < 1)
                Data.Lv_Hood = 1;

            // Empty big-number strings become "0" so parsing gives zero.
            if (Data.Fish == string.Empty)
                Data.Fish = "0";
            if (Data.Coin == string.Empty)
                Data.Coin = "0";
            if (Data.CharacterExpCurrent == string.Empty)
                Data.CharacterExpCurrent = "0";

            // A missing LastTime becomes now, so ReCalTime reports no time away.
            if (Data.LastTime == string.Empty)
                Data.LastTime = UnbiasedTime.Instance.Now().ToString();
            if (Data.lastday == string.Empty)
                Data.lastday = "01/01/2017 00:00:00";

            isVIP = Data.isVIP;
            isSaveBattery = Data.isSaveBattery;
            skipAds = Data.skipAds;
            isFail = Data.isFail;
            Gift1 = Data.Gift1;
            Gift2 = Data.Gift2;
            FxOn = Data.FxOn;
            BgmOn = Data.BgmOn;
            TutoComplete = Data.TutoComplete;
            Tutoprogress = Data.Tutoprogress;

            // Entries are copied into the arrays already allocated by SetDefault rather than
            // replacing them.
            for (int i = 0; i < Data.Pets.Length; i++)
            {
                Pets[i] = Data.Pets[i];
            }

            for (int i = 0; i < Data.BuyPets.Length; i++)
            {
                BuyPets[i] = Data.BuyPets[i];
            }

            for (int i = 0; i < Data.AchieveLv.Length; i++)
            {
                AchieveLv[i] = Data.AchieveLv[i];
            }

            for (int i = 0; i < Data.Mastery_Offense.Length; i++)
            {
                Mastery_Offense[i] = Data.Mastery_Offense[i];
            }
            for (int i = 0; i < Data.Mastery_Defense.Length; i++)
            {
                Mastery_Defense[i] = Data.Mastery_Defense[i];
            }
            for (int i = 0; i < Data.Mastery_Utility.Length; i++)
            {
                Mastery_Utility[i] = Data.Mastery_Utility[i];
            }

            buffTime_speed = Data.buffTime_speed;
            buffTime_Atk = Data.buffTime_Atk;
            buffTime_Coin = Data.buffTime_Coin;
            KillMonNum = Data.KillMonNum;
            KillBossNum = Data.KillBossNum;
            SkillUseNum = Data.SkillUseNum;

            MaxFloor = Data.MaxFloor;

            MapType = Data.MapType;
            Floor = Data.Floor;
            CharacterLv = Data.CharacterLv;
            Battle = (BattleStatus)Data.Battle;
            BossSkill = (BossSkill)Data.BossSkill;
            Lv_Weapon = Data.Lv_Weapon;
            Lv_Armor = Data.Lv_Armor;
            Lv_Hood = Data.Lv_Hood;
            Helmet = Data.Helmet;
            Tail = Data.Tail;
            Aura = Data.Aura;

            // The cosmetic lists are taken as the deserialized list objects, not copied element by
            // element.
            MyHelmets = Data.MyHelmets;
            MyTails = Data.MyTails;

            Gem = Data.Gem;
            Can = Data.Can;

            AscendNum = Data.AscendNum;
            AscendMaxF = Data.AscendMaxF;

            Ascend_Atk_Lv = Data.Ascend_Atk_Lv;
            Ascend_Skill_Lv = Data.Ascend_Skill_Lv;
            Ascend_Armor_Lv = Data.Ascend_Armor_Lv;
            Ascend_Coin_Lv = Data.Ascend_Coin_Lv;

            Fish = new BigInteger(Data.Fish);
            Coin = new BigInteger(Data.Coin);
            CharacterExpCurrent = new BigInteger(Data.CharacterExpCurrent);
            LastTime = Data.LastTime;
            lastday = Data.lastday;
            day10 = Data.day10;
            // Stats and EXP follow the loaded levels, also on a cloud or cheat reload.
            SetExp();
            statusInit();

            Debug.Log("불러오기");
        }
        else
        {
            // Fresh-start defaults; stats and experience are built afterwards by Init in Awake.
            isVIP = false;
            isSaveBattery = false;
            skipAds = false;
            isFail = false;
            Gift1 = false;
            Gift2 = false;
            Pets = new ObscuredBool[] { false, false, false, false, false, false, false, false, false, false };
            BuyPets = new ObscuredBool[] { false, false, false, false, false, false, false, false, false, false };

            buffTime_speed = 0;
            buffTime_Atk = 0;
            buffTime_Coin = 0;
            Battle = BattleStatus.Normal;
            MapType = 1;
            Floor = 1;
            CharacterLv = 1;
            MaxFloor = 1;
            Lv_Weapon = 1;
            Lv_Armor = 1;
            Lv_Hood = 1;

            Helmet = 0;
            Tail = 0;
            Aura = 0;

            Gem = 0;
            Can = 0;

            AscendNum = 0;
            AscendMaxF = 0;

            Ascend_Atk_Lv = 0;
            Ascend_Skill_Lv = 0;
            Ascend_Armor_Lv = 0;
            Ascend_Coin_Lv = 0;

            BossSkill = BossSkill.Stun;

            Mastery_Offense = new ObscuredInt[8];
            Mastery_Defense = new ObscuredInt[8];
            Mastery_Utility = new ObscuredInt[8];

            AchieveLv = new int[7];
            AchieveCanGet = new bool[7];
            SkillUseNum = 0;
            KillMonNum = 0;
            KillBossNum = 0;
            Fish = 0;
            Coin = 0;
            CharacterExpCurrent = 0;
            LastTime = UnbiasedTime.Instance.Now().ToString();
            lastday = "01/01/2017 00:00:00";
            day10 = 0;
            FxOn = true;
            BgmOn = true;

            TutoComplete = false;
            Tutoprogress = 0;

            Debug.Log("파일없음");
        }
    }

    /// <summary>
    /// Allocates every array Load copies into and sets minimum levels, so Load must run after it.
    /// </summary>
    private void SetDefault()
    {
        Pets = new ObscuredBool[] { false, false, false, false, false, false, false, false, false, false };
        BuyPets = new ObscuredBool[] { false, false, false, false, false, false, false, false, false, false };

        buffTime_speed = 0;
        buffTime_Atk = 0;
        buffTime_Coin = 0;
        Battle = BattleStatus.Normal;
        MapType = 1;
        Floor = 1;
        CharacterLv = 1;
        MaxFloor = 1;

        BossSkill = BossSkill.Stun;

        Lv_Weapon = 1;
        Lv_Armor = 1;
        Lv_Hood = 1;
        Mastery_Offense = new ObscuredInt[8];
        Mastery_Defense = new ObscuredInt[8];
        Mastery_Utility = new ObscuredInt[8];

        AchieveLv = new int[7];
        AchieveCanGet = new bool[7];
    }


    System.DateTime lastPause;
    public void OnApplicationPause(bool pause)
    {
        // Going to the background saves first, since the app may be killed while paused.
        if (pause)
        {
            Save();
            lastPause = System.DateTime.Now;
        }
        else
        {
            // On resume, away time is recalculated only after the tutorial is finished, with a 2
            // second delay.
            if (TutoComplete)
            {
                // 재계산
                Invoke("ReCalTime", 2f);
            }
        }
    }

    /// <summary>
    /// Quitting also saves, so progress since the last explicit save persists.
    /// </summary>
    public void OnApplicationQuit()
    {
        Save();
    }

    /// <summary>
    /// Editor context-menu action that clears all obscured prefs, including the save, so the next
    /// Load starts fresh.
    /// </summary>
    [ContextMenu("DELETE DATA")]
    private void Delete()
    {
        ObscuredPrefs.DeleteAll();
        Debug.Log("데이터 삭제");
    }
}
