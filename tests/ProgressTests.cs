/*
 * Checks what carries over between runs: saving on pause or quit, restoring in a fresh process,
 * offline coins, daily gems, the tutorial steps and the upgrade cells. Reopen is the main tool: it
 * can quit (which saves), clears the statics with NewProcess, moves UnbiasedTime.Offset by the
 * time away, and starts again, so the new start sees a clock that has moved ahead. Some tests
 * instead pause, shift the clock and resume, to cover a return to a paused app. TapCat waits until
 * the tutorial cat takes taps before tapping it.
 */
using System;
using System.Linq;
using System.Reflection;
using ScottGarland;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProgressTests : GameTest
{
    Popup_Reconnect Reconnect { get { return Scenes.Get<Popup_Reconnect>(); } }
    Popup_daily Daily { get { return Scenes.Get<Popup_daily>(); } }

    // Quits (which saves) unless the process is killed, and starts a new one whose clock runs the given time ahead.
    void Reopen(TimeSpan away, bool quit = true)
    {
        if (quit) PlayerLoop.Quit();
        NewProcess();
        UnbiasedTime.Offset = away;
        StartGame();
    }

    // Taps the tutorial cat once its button takes taps (after the cat's slide-in).
    void TapCat()
    {
        Button b = UI.tuto.GetComponent<Button>();
        PlayUntil(() => b.interactable, 3, "the cat never settled");
        // A button can be interactable while hidden, so the cat's visibility is checked on its
        // own.
        Assert.True(UI.tuto.activeInHierarchy, "no cat to tap");
        b.onClick.Invoke();
    }

    [Fact]
    public void PauseSavesEverythingTheNextStartRestoresItAndDeleteDataClearsIt()
    {
        StartGame();
        GM.Coin = new BigInteger("123456789012345678901234");
        GM.Fish = 777; GM.Gem = 55; GM.Can = 3; GM.Floor = 27; GM.MaxFloor = 30; GM.MapType = 0;
        GM.CharacterLv = 12; GM.CharacterExpCurrent = 99; GM.Lv_Weapon = 5; GM.Lv_Armor = 4; GM.Lv_Hood = 3;
        GM.Helmet = 3; GM.Tail = 8; GM.Aura = 2; GM.MyHelmets.Add(3); GM.MyHelmets.Add(5); GM.MyTails.Add(8);
        GM.Pets[2] = true; GM.BuyPets[2] = true; GM.BuyPets[4] = true;
        GM.Mastery_Point(0)[1] = 2; GM.Mastery_Point(1)[7] = 1; GM.Mastery_Point(2)[3] = 4;
        GM.AchieveLv[4] = 2; GM.AchieveLv[6] = 9; GM.KillMonNum = 250; GM.KillBossNum = 7; GM.SkillUseNum = 40;
        GM.AscendNum = 1; GM.AscendMaxF = 33; GM.Ascend_Atk_Lv = 2; GM.Ascend_Coin_Lv = 1;
        GM.buffTime_Atk = 1000; GM.isVIP = true; GM.Gift1 = true; GM.FxOn = false; GM.isFail = true;
        GM.BossSkill = BossSkill.Vamp; GM.TutoComplete = true; GM.Tutoprogress = 15;

        // Pausing saves to the "DataJson" pref. The coin is written as a quoted string, which
        // keeps all 24 digits; a long holds only 19.
        PlayerLoop.Pause(true);
        Assert.Contains("\"Coin\":\"123456789012345678901234\"", PlayerPrefs.GetString("DataJson"));
        // This restores from the pause save alone, because no quit runs first.
        Reopen(TimeSpan.Zero, false);

        Assert.Equal("123456789012345678901234", GM.Coin.ToString());
        Assert.Equal(GM.CurrentMoney(), UI.CoinLabel.text);
        Assert.Equal("777", UI.FishLabel.text);
        Assert.Equal("55", UI.GemLabel.text);
        Assert.Equal("27F", UI.CurrentFloor.text);
        Assert.Equal("12", UI.CharacterLvLabel.text);
        // The expected numbers are in the same order as the fields in the array below: Can 3,
        // MaxFloor 30, MapType 0, and so on.
        Assert.Equal(new[] { 3, 30, 0, 12, 5, 4, 3, 3, 8, 2, 250, 7, 40, 1, 33, 2, 1 }, new int[] { GM.Can, GM.MaxFloor,
            GM.MapType, GM.CharacterLv, GM.Lv_Weapon, GM.Lv_Armor, GM.Lv_Hood, GM.Helmet, GM.Tail, GM.Aura,
            GM.KillMonNum, GM.KillBossNum, GM.SkillUseNum, GM.AscendNum, GM.AscendMaxF, GM.Ascend_Atk_Lv, GM.Ascend_Coin_Lv });
        Assert.Equal("99", GM.CharacterExpCurrent.ToString());
        Assert.Equal(new[] { 3, 5 }, GM.MyHelmets.Select(h => (int)h));
        Assert.Equal(new[] { 8 }, GM.MyTails.Select(h => (int)h));
        Assert.True(GM.Pets[2] && GM.BuyPets[2] && GM.BuyPets[4] && !GM.BuyPets[3]);
        Assert.Equal(new[] { 2, 1, 4 }, new int[] { GM.Mastery_Point(0)[1], GM.Mastery_Point(1)[7], GM.Mastery_Point(2)[3] });
        Assert.Equal(new[] { 0, 0, 0, 0, 2, 0, 9 }, GM.AchieveLv);
        // The restart may take up to 10 s off the 1000 s attack buff.
        Assert.InRange((float)GM.buffTime_Atk, 990f, 1000f);
        // BgmOn was never set in this test, so its default is what gets restored.
        Assert.True(GM.isVIP && GM.Gift1 && GM.isFail && !GM.FxOn && GM.BgmOn && GM.TutoComplete);
        Assert.Equal(BossSkill.Vamp, GM.BossSkill);
        Assert.False(UI.tuto.activeSelf);

        // The delete method is found by its "DELETE DATA" context menu attribute; Single fails if
        // no method, or more than one, carries it.
        MethodInfo delete = typeof(GameManager).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .Single(m => m.GetCustomAttributes<ContextMenu>().Any(c => c.menuItem == "DELETE DATA"));
        // The quit, and its save, come before the delete so the save cannot bring the data back.
        PlayerLoop.Quit();
        delete.Invoke(GM, null);
        Reopen(TimeSpan.Zero, false);

        Assert.Equal("0", UI.CoinLabel.text);
        Assert.Equal("1F", UI.CurrentFloor.text);
        Assert.Empty(GM.MyHelmets);
        Assert.False(GM.TutoComplete);
        Assert.True(UI.tuto.activeSelf);
    }

    [Fact]
    public void ComingBackAfterAnHourOffersTheOfflineCoinsAndPaysThemOnce()
    {
        StartGame();
        GM.TutoComplete = true;
        Reopen(TimeSpan.FromHours(1));
        PlayUntil(() => Reconnect.gameObject.activeSelf, 3, "no welcome-back popup");
        // An hour away gives 3600 to 3660 seconds. The reward is MonCoin times ReRewardT / 10 in
        // integer steps, so 3605 s pays MonCoin × 360.
        Assert.InRange(GM.ReRewardT, 3600, 3660);
        BigInteger reward = GM.MonCoin * (GM.ReRewardT / 10);
        Assert.Equal(reward.ChangeMoney(), Reconnect.coinLabel.text);
        BigInteger before = GM.Coin;

        Reconnect.GetReward();
        // The button hides on the first tap, and the coins rise by the reward exactly once.
        Assert.False(Reconnect.btn.activeSelf);
        PlayerLoop.Run(1);
        Assert.False(Reconnect.gameObject.activeSelf);
        Assert.Equal(before + reward, GM.Coin);
        Assert.Equal(GM.CurrentMoney(), UI.CoinLabel.text);
    }

    [Fact]
    public void OfflineRewardNeedsAMinuteAwayAndTheTutorialDoneAndIsCapped()
    {
        StartGame();
        // Pausing, moving the clock and resuming simulates a return to the app; before the
        // tutorial is done this pays nothing.
        PlayerLoop.Pause(true);
        UnbiasedTime.Offset = TimeSpan.FromHours(1);
        PlayerLoop.Pause(false);
        PlayerLoop.Run(3);
        Assert.False(Reconnect.gameObject.activeSelf, "a reward before the tutorial is done");

        GM.TutoComplete = true;
        Reopen(TimeSpan.FromSeconds(30));
        PlayerLoop.Run(3);
        // 30 seconds is too short an absence: no popup, and ReRewardT stays 0.
        Assert.False(Reconnect.gameObject.activeSelf, "a reward for 30 s away");
        Assert.Equal(0, GM.ReRewardT);

        PlayerLoop.Pause(true);
        UnbiasedTime.Offset = TimeSpan.FromDays(10);
        PlayerLoop.Pause(false);
        PlayUntil(() => Reconnect.gameObject.activeSelf, 3, "no popup after coming back to the paused app");
        // Ten days by the hour formula would give 864000 / 10 = 86400 × MonCoin; the label shows
        // MonCoin × 10000, so the reward has a cap.
        Assert.Equal((GM.MonCoin * 10000).ChangeMoney(), Reconnect.coinLabel.text);
    }

    [Fact]
    public void EachNewDayOffersItsGemsOnceAndTheTenDayCycleWraps()
    {
        StartGame();
        Assert.False(Daily.gameObject.activeSelf, "daily reward during the tutorial");
        GM.TutoComplete = true;
        Reopen(TimeSpan.Zero);
        Assert.True(Daily.gameObject.activeSelf);
        Assert.Equal(1, (int)GM.day10);
        // The first day after the tutorial starts the cycle at day 1, with no day marked done.
        Assert.DoesNotContain(Daily.donelist, d => d.activeSelf);

        Daily.GetReward();
        // The second tap pays nothing: the gems stay at 5.
        Daily.GetReward();
        Assert.Equal("5", UI.GemLabel.text);
        Assert.True(Daily.donelist[0].activeSelf);
        PlayerLoop.Run(2);
        Assert.False(Daily.gameObject.activeSelf);

        Reopen(TimeSpan.Zero);
        Assert.False(Daily.gameObject.activeSelf, "a second reward on the same day");

        // The next day moves to day 2, which adds 10 gems on top of day 1's 5 for a total of 15.
        Reopen(TimeSpan.FromDays(1));
        Assert.True(Daily.gameObject.activeSelf);
        Assert.Equal(2, (int)GM.day10);
        Assert.True(Daily.donelist[0].activeSelf && !Daily.donelist[1].activeSelf);
        Daily.GetReward();
        Assert.Equal("15", UI.GemLabel.text);

        // After day 10, a later day wraps the cycle to day 1 and clears the done marks; the offset
        // of two days is one day past the last start.
        GM.day10 = 10;
        Reopen(TimeSpan.FromDays(2));
        Assert.Equal(1, (int)GM.day10);
        Assert.DoesNotContain(Daily.donelist, d => d.activeSelf);
    }

    [Fact]
    public void TheTutorialWalksItsStepsAndItsEndOpensTheDailyReward()
    {
        StartGame();
        Func<string, string> t = LocalizeManager.Instance.translate;
        Assert.Equal(t("tuto_1"), UI.tutoTalk.text);
        Assert.False(UI.Pointer.gameObject.activeSelf);
        // Two taps take the talk from tuto_1 to tuto_2 and then hand over to the pointer on target
        // 1.
        TapCat();
        PlayerLoop.Frame();
        Assert.Equal(t("tuto_2"), UI.tutoTalk.text);
        TapCat();
        PlayerLoop.Run(1);
        Assert.False(UI.tuto.activeSelf);
        Assert.True(UI.Pointer.gameObject.activeSelf);
        Assert.Equal(UI.tutotarget[1].position, UI.Pointer.position);

        GM.Coin = 1000;
        Button weapon = UI.tutotarget[2].GetComponent<Button>();
        weapon.onClick.Invoke();
        // A weapon upgrade during the tutorial takes it to progress 5; the skill after landing
        // moves the talk on to tuto_3.
        Assert.Equal(2, (int)GM.Lv_Weapon);
        Assert.Equal(5, (int)GM.Tutoprogress);
        PlayUntil(() => !MC.isLifting, 10, "the hero never landed");
        Scenes.Get<SkillManager>().ActiveSkill(0);
        PlayerLoop.Frame();
        Assert.False(UI.Pointer.gameObject.activeSelf);
        Assert.Equal(t("tuto_3"), UI.tutoTalk.text);
        TapCat();
        PlayerLoop.Frame();
        Assert.Equal(UI.tutotarget[2].position, UI.Pointer.position);
        weapon.onClick.Invoke();
        PlayerLoop.Frame();
        Assert.Equal(t("tuto_5"), UI.tutoTalk.text);
        TapCat();
        PlayerLoop.Frame();
        Assert.Equal(UI.tutotarget[3].position, UI.Pointer.position);
        Assert.False(Daily.gameObject.activeSelf);
        // The back button at target 3 ends the tutorial, and the end opens day 1 of the daily
        // reward.
        UI.backDown.GetComponent<Button>().onClick.Invoke();
        PlayerLoop.Frame();

        Assert.True(GM.TutoComplete);
        Assert.False(UI.Pointer.gameObject.activeSelf);
        Assert.True(Daily.gameObject.activeSelf);
        Assert.Equal(1, (int)GM.day10);
        Reopen(TimeSpan.Zero);
        Assert.False(UI.tuto.activeSelf);
    }

    [Fact]
    public void TheUpgradeCellsSpendTheShownCostForOneLevelAndTooFewCoinsChangeNothing()
    {
        StartGame();
        GM.Coin = 5000; GM.Lv_Weapon = 10; GM.Lv_Armor = 3; GM.Lv_Hood = 20;
        // Restarting makes the cells draw the levels and coins set above from the save.
        Restart();
        UpgradeCell[] cells = UI.upgradeMenu.GetComponentsInChildren<UpgradeCell>();
        Assert.Equal("Lv.10", cells[0].LvLabel.text);
        Assert.Equal("1.00K", cells[0].CostLabel.text);

        cells[0].GetComponent<Button>().onClick.Invoke();
        // 5000 − 3999 shows the level-10 weapon cost 1001 coins, shown rounded as "1.00K".
        Assert.Equal("3999", GM.Coin.ToString());
        Assert.Equal("Lv.11", cells[0].LvLabel.text);
        Assert.Equal("338", GM.Damage.ToString());
        Assert.Equal(GM.UpgradeCost(11).ChangeMoney(), cells[0].CostLabel.text);

        cells[1].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(4, (int)GM.Lv_Armor);
        // The armor level from 3 to 4 cost 3999 − 3908 = 91 coins.
        Assert.Equal("3908", GM.Coin.ToString());
        Assert.Equal("2028", GM.Armor.ToString());
        Assert.Equal(GM.CurrentMoney(), UI.CoinLabel.text);

        cells[2].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(20, (int)GM.Lv_Hood);
        // The hood's cost at level 20 is more than the 3908 coins, so the tap changes neither the
        // coins nor the level.
        Assert.Equal("3908", GM.Coin.ToString());
        Assert.Equal("Lv.20", cells[2].LvLabel.text);
    }

    [Fact]
    public void ATutorialLeftHalfwayCountsAsDoneAtTheNextStart()
    {
        StartGame();
        TapCat();
        Assert.Equal(2, (int)GM.Tutoprogress);
        // Leaving at progress 2 and starting again marks the tutorial complete, hides the cat and
        // opens the daily reward.
        Reopen(TimeSpan.Zero);
        Assert.True(GM.TutoComplete);
        Assert.False(UI.tuto.activeSelf);
        Assert.True(Daily.gameObject.activeSelf);
    }
}
