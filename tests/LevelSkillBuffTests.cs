using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ScottGarland;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>B5 level up, B6 skills, B7 buffs, played from the start's game scene.</summary>
public class LevelSkillBuffTests : GameTest
{
    SkillManager SM { get { return Scenes.Get<SkillManager>(); } }
    Popup_Store Store { get { return Scenes.Get<Popup_Store>(); } }

    // What a kill pays: GetExp.GenExp with the experience, the way Monster.Dead calls it.
    void Exp(int amount) { Scenes.Get<GetExp>().GenExp(MC.transform.position, 2, amount); }

    void LevelTo(int lv)
    {
        while (GM.CharacterLv < lv) Exp(100000);
    }

    // Floating numbers that appear within the seconds (or until enough), in a colour (cyan: skill hits, white: weapon hits, yellow: coins).
    List<float> Numbers(Color c, float seconds, System.Func<List<float>, bool> enough = null)
    {
        Transform pool = Scenes.Get<HUDGen>().pool.transform;
        var shown = new HashSet<Text>();
        var values = new List<float>();
        for (float end = Time.unscaledTime + seconds; Time.unscaledTime < end && (enough == null || !enough(values)); PlayerLoop.Frame())
            for (int i = 0; i < pool.childCount; i++)
            {
                Text t = pool.GetChild(i).GetComponentInChildren<Text>(true);
                if (!t.gameObject.activeInHierarchy) shown.Remove(t);
                else if (t.color.r == c.r && t.color.g == c.g && t.color.b == c.b && t.color.a == 1f && shown.Add(t))
                    values.Add(float.Parse(t.text.Trim('+', '-', '!'), CultureInfo.InvariantCulture));
            }
        return values;
    }

    static readonly Color Cyan = new Color(0f, 1f, 1f);

    // The cooldown label, redrawn on fixed steps.
    float Cooldown(int slot)
    {
        PlayerLoop.Run(0.03f);
        return float.Parse(SM.CoolLabel[slot].text, CultureInfo.InvariantCulture);
    }

    [Fact]
    public void ExperienceFromKillsLevelsUpOneLevelACallUpToThirty()
    {
        StartGame();
        // Level 1 needs 11.
        Exp(20);
        Assert.Equal(2, (int)GM.CharacterLv);
        Assert.Equal("9", GM.CharacterExpCurrent.ToString());
        Assert.True(MC.LvFx.activeSelf);
        PlayerLoop.Run(0.5f);
        Assert.Equal("2", UI.CharacterLvLabel.text);
        Assert.Equal(9f / 41f, UI.ChaLvGage.fillAmount, 3);
        Assert.Equal(2, GM.RemainMasteryPoint());
        Assert.True(UI.RemainPointObj.activeSelf);

        GM.isVIP = true;
        Exp(10);
        Assert.Equal("29", GM.CharacterExpCurrent.ToString());
        GM.isVIP = false;

        // A huge amount still gives one level; the rest waits for the next kill.
        Assert.True(SM.lock1.activeSelf);
        Exp(100000);
        Assert.Equal(3, (int)GM.CharacterLv);
        Assert.False(SM.lock1.activeSelf);
        Assert.True(SM.lock2.activeSelf);
        Exp(0);
        Assert.Equal(4, (int)GM.CharacterLv);

        LevelTo(30);
        Exp(100000);
        Assert.Equal(30, (int)GM.CharacterLv);
        Assert.Equal("0", GM.CharacterExpCurrent.ToString());
        Assert.False(SM.lock3.activeSelf);
        PlayerLoop.Frame();
        Assert.Equal("30", UI.CharacterLvLabel.text);
        Assert.True(UI.lvMax.activeSelf);
    }

    [Fact]
    public void EverySkillHitsTheWaveThroughItsTriggerAndStartsItsCooldown()
    {
        StartGame();
        LevelTo(9);
        // A tough wave, so every skill still finds it; the heal's burst mastery.
        GM.MonHp = new BigInteger(100000);
        GM.Mastery_Point(0)[6] = 1;
        Generator g = Scenes.Get<Generator>();
        float[] cool = { 3, 8, 5 };
        for (int i = 0; i < 3; i++)
        {
            PlayUntil(() => MC.isNearEnemy, 20, "no monster in the hero's reach");
            Vector3 at = MC.transform.position;
            var reach = g.Enemys.Where(e => Vector2.Distance(e.transform.position, at) < 8f).ToList();
            SM.ActiveSkill(i);
            Assert.True(SM.SkillObj[i].activeSelf);
            Assert.NotEmpty(Numbers(Cyan, i == 0 ? 0.5f : 0.25f));
            Assert.Equal(i + 1, (int)GM.SkillUseNum);
            // The grab pulls every monster within 8 units into the hole over 0.3 s; the dash throws the hero about 4 units.
            if (i == 1) Assert.All(reach, e => Assert.True(Vector2.Distance(e.transform.position, at) < 1f));
            if (i == 2) Assert.True(Vector3.Distance(at, MC.transform.position) > 2.5f, "the dash did not move the hero");
            if (i > 0) PlayerLoop.Run(0.25f);
            Assert.InRange(Cooldown(i), cool[i] - 0.6f, cool[i] - 0.4f);
        }

        // The heal gives 20% of Armor back and, with its offense mastery, bursts on the monsters.
        PlayUntil(() => MC.isNearEnemy, 20, "no monster in the hero's reach");
        GM.CurrentHP = GM.Armor / 2;
        BigInteger hp = GM.CurrentHP;
        SM.ActiveSkill(3);
        Assert.Equal((hp + GM.Armor / 5).ToString(), GM.CurrentHP.ToString());
        Assert.NotEmpty(Numbers(Cyan, 0.3f));

        // A skill cooling down does nothing.
        SM.ActiveSkill(1);
        Assert.Equal(4, (int)GM.SkillUseNum);
    }

    [Fact]
    public void SkillLocksLiftFullHealthAndMasteryAndPetCooldowns()
    {
        StartGame();
        for (int i = 1; i < 4; i++) SM.ActiveSkill(i);
        PlayUntil(() => MC.isLifting, 5, "the lift never brought the hero");
        SM.ActiveSkill(0);
        Assert.Equal(0, (int)GM.SkillUseNum);
        Assert.False(SM.SkillObj[0].activeSelf || SM.SkillObj[1].activeSelf);

        LevelTo(9);
        PlayUntil(() => !MC.isLifting, 10, "the hero never landed");
        SM.ActiveSkill(3);
        Assert.Equal(0, (int)GM.SkillUseNum);
        Assert.False(SM.SkillObj[3].activeSelf);

        // Cooldown mastery 5 halves, pet 7 takes 5% off, heal mastery halves the heal's again.
        GM.Mastery_Point(2)[0] = 5;
        GM.Mastery_Point(2)[6] = 1;
        GM.Mastery_Point(1)[6] = 1;
        GM.Pets[7] = true;
        PlayerLoop.Frame();
        SM.ActiveSkill(0);
        GM.CurrentHP = GM.Armor / 2;
        BigInteger hp = GM.CurrentHP;
        SM.ActiveSkill(3);
        Assert.Equal((hp + GM.Armor * 2 / 5).ToString(), GM.CurrentHP.ToString());
        Assert.InRange(Cooldown(0), 1.3f, 1.4f);
        Assert.InRange(Cooldown(3), 7f, 7.1f);
        Assert.Equal(1f, SM.Cool[3].fillAmount, 1);

        PlayerLoop.Run(1.5f);
        Assert.Equal(string.Empty, SM.CoolLabel[0].text);
        Assert.True(SM.CoolFlash[0].activeSelf);
        SM.ActiveSkill(0);
        Assert.Equal(3, (int)GM.SkillUseNum);

        // After a mastery reset the heal cools down its full 30 s again (less the pet's 5%).
        GM.ResetMastery();
        SM.ResetSkillCool();
        PlayerLoop.Frame();
        GM.CurrentHP = GM.Armor / 2;
        SM.ActiveSkill(3);
        Assert.InRange(Cooldown(3), 28.4f, 28.5f);
    }

    [Fact]
    public void BuffsBoughtWithGemsOrAVideoSpeedTimeDoubleHitsAndCoinsAndCountRealTimeOnScreen()
    {
        StartGame();
        UI.StorePanel.SetActive(true);
        GM.AddGem(20);
        Store.BuyBuffAtk(false);
        Store.BuyBuffSpeed(false);
        int videos = IronSource.Agent.RewardedVideosShown;
        Store.BuyBuffCoin(true);
        Assert.Equal(videos + 1, IronSource.Agent.RewardedVideosShown);
        Assert.Equal(0, (int)GM.Gem);
        Assert.Equal(3600f, (float)GM.buffTime_Atk);
        Assert.Equal(300f, (float)GM.buffTime_Coin);

        PlayerLoop.Run(1.5f);
        Assert.Equal(1.5f, Time.timeScale);
        Assert.InRange((float)GM.buffTime_speed, 3598.4f, 3598.6f);
        Assert.All(UI.sideBuffs, b => Assert.True(b.activeSelf));
        Assert.Equal("59:58", UI.sidebuffT[0].text);
        Assert.Equal("59:58", UI.sidebuffT[1].text);
        Assert.Equal("4:58", UI.sidebuffT[2].text);
        Assert.True(Store.buffLock[1].activeSelf);
        Assert.Equal("4:58", Store.buffTime[2].text);
        UI.StorePanel.SetActive(false);

        // Unbuffed, a hit on the target shows 27..33 and a kill 4..6 coins.
        List<float> hits = Numbers(Color.white, 20, v => v.Any(x => x >= 54));
        Assert.Contains(hits, x => x >= 54);
        List<float> coins = Numbers(Color.yellow, 20, v => v.Any(x => x >= 8));
        Assert.Contains(coins, x => x >= 8);
    }

    [Fact]
    public void NoGemsOpenTheGemTabARunningBuffIsNotSoldAgainNoAdsSkipsTheVideoAndBuffsEnd()
    {
        StartGame();
        UI.StorePanel.SetActive(true);
        Store.BuyBuffSpeed(false);
        Assert.True(Store.Taps[2].activeSelf);
        Assert.False(Store.Taps[0].activeSelf);
        Assert.Equal(0f, (float)GM.buffTime_speed);

        Store.OpenTap(0);
        Store.BuyBuffSpeed(true);
        Assert.Equal(300f, (float)GM.buffTime_speed);
        int videos = IronSource.Agent.RewardedVideosShown;
        GM.AddGem(10);
        Store.BuyBuffSpeed(false);
        Store.BuyBuffSpeed(true);
        Assert.Equal(10, (int)GM.Gem);
        Assert.Equal(300f, (float)GM.buffTime_speed);
        Assert.Equal(videos, IronSource.Agent.RewardedVideosShown);

        // With no-ads bought the video is skipped and the reward given at once.
        GM.skipAds = true;
        Store.BuyBuffAtk(true);
        Assert.Equal(300f, (float)GM.buffTime_Atk);
        Assert.Equal(videos, IronSource.Agent.RewardedVideosShown);

        GM.buffTime_speed = 0.1f;
        PlayerLoop.Run(0.5f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(UI.sideBuffs[0].activeSelf);
        Assert.False(Store.buffLock[0].activeSelf);
        Assert.True(UI.sideBuffs[1].activeSelf);
    }
}
