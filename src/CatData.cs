using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Save record that GameManager.Save fills and writes as one JSON string, and Load reads back.
/// Big numbers are kept as decimal strings; Battle and BossSkill are kept as their enum numbers.
/// </summary>
[System.Serializable]
public class CatData
{
    public ObscuredBool isVIP;
    public ObscuredBool isSaveBattery;
    public ObscuredBool skipAds;
    public ObscuredBool isFail;
    public ObscuredBool Gift1;
    public ObscuredBool Gift2;
    public ObscuredBool[] Pets;
    public ObscuredBool[] BuyPets;
    public int[] AchieveLv;
    public bool FxOn;
    public bool BgmOn;

    public ObscuredFloat buffTime_speed;
    public ObscuredFloat buffTime_Atk;
    public ObscuredFloat buffTime_Coin;
    public int BossSkill;

    public ObscuredInt KillMonNum;
    public ObscuredInt KillBossNum;
    public ObscuredInt SkillUseNum;

    public ObscuredInt MaxFloor;
    public ObscuredInt MapType;
    public int Floor;
    public ObscuredInt CharacterLv;
    public int Battle;
    public ObscuredInt Lv_Weapon;
    public ObscuredInt Lv_Armor;
    public ObscuredInt Lv_Hood;

    public ObscuredInt Helmet;
    public ObscuredInt Tail;
    public ObscuredInt Aura;

    public List<ObscuredInt> MyHelmets = new List<ObscuredInt>();
    public List<ObscuredInt> MyTails = new List<ObscuredInt>();

    public ObscuredInt Gem;
    public ObscuredInt Can;

    public ObscuredInt AscendNum;
    public ObscuredInt AscendMaxF;

    public ObscuredInt Ascend_Atk_Lv;
    public ObscuredInt Ascend_Skill_Lv;
    public ObscuredInt Ascend_Armor_Lv;
    public ObscuredInt Ascend_Coin_Lv;

    public ObscuredString LastTime;
    public ObscuredString lastday;
    public ObscuredInt day10;

    public ObscuredInt[] Mastery_Offense;
    public ObscuredInt[] Mastery_Defense;
    public ObscuredInt[] Mastery_Utility;

    public ObscuredBool TutoComplete;
    public ObscuredInt Tutoprogress;

    public string Fish;
    public string Coin;
    public string CharacterExpCurrent;
}

/// <summary>
/// Stage of the current floor: normal waves, waiting at the boss button, or fighting the boss.
/// Normal comes first so a new save starts there.
/// </summary>
public enum BattleStatus { Normal, BeforeBoss, Boss }

/// <summary>
/// Every event EventManager carries between the game's parts.
/// </summary>
public enum MyEvent
{
    AuraUpdate, Catupgrade, CostumeUpdate, Critical, Damage, Dead, ExpUpdate, Heal, LvUp,
    Mastery_Update, MonDead, NextFloor, NoCan, NoGem, NotConnected, PVP_Leaderboard,
    PVP_LoadRival, PVP_LoadRivalFail, PVP_Over, PVP_Prepare, PVP_Result, PVP_RewardComplete,
    PVP_ShowReward, PVP_Start, PVP_busy, PetUpdate, ReReward, ReTarget, RewardVideoDone,
    UpdateCoin, UpdateRes, Upgrade
}

/// <summary>
/// What a rewarded video pays: one of the three store buffs or the boss reward.
/// </summary>
public enum RewardType { buff1, buff2, buff3, boss }

/// <summary>
/// Kinds of analytics events ThirdPartyManager sends.
/// </summary>
public enum TrackingEventType
{
    Ascend, SeeAds, BuyIAP, BuyBuff, BuyCoin, BuyHelmet, BuyTail, BuyPet
}

/// <summary>
/// The three mastery trees; the value is the tree index GameManager.Mastery_Point takes.
/// </summary>
public enum m_type { Offense, Defense, Utility }

/// <summary>
/// Mastery tree indices as plain ints, for GameManager.Mastery_Point.
/// </summary>
public static class SkillType
{
    public const int Damage = 0;
    public const int Defense = 1;
    public const int Skill = 2;
}
