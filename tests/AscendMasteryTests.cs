/*
 * Plays the ascend and mastery popups from the start of a game and checks costs, rewards, resets
 * and locks. Land, OpenAscend and Ascend move the frame loop between steps. Tests that need the
 * ascend panel unlocked land first, because it stays locked while the hero rides the lift. Ascend
 * waits for the scene to leave and come back before the caller checks anything. Stats lists four
 * values in the slot order CatUpgrade uses, so a test can index it by slot. The mastery tests read
 * labels after each Upgrade to follow point spending, level caps and the locks that depend on a
 * tree's total level.
 */
using ScottGarland;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AscendMasteryTests : GameTest
{
    // Plays until the hero has stepped out of the lift (it boards right after the start).
    void Land()
    {
        // The half second is run before the check so that the wait starts with the hero already
        // aboard, rather than ending at once on a lift that has not left yet.
        PlayerLoop.Run(0.5f);
        PlayUntil(() => !MC.isLifting, 10, "the lift never landed");
    }

    Popup_Ascend OpenAscend()
    {
        Popup_Ascend pa = Scenes.Get<Popup_Ascend>();
        // Activating the popup and then running one frame lets it fill its labels before the
        // caller reads them.
        pa.gameObject.SetActive(true);
        PlayerLoop.Frame();
        return pa;
    }

    // The ascend button: the lift leaves, "Intro" reloads and the new game scene comes up.
    void Ascend(bool isdouble)
    {
        MC.AscendStart(isdouble);
        // The two waits must come in this order: the active scene is already Game, so waiting only
        // for Game would pass before the ascend even started.
        PlayUntil(() => SceneManager.GetActiveScene().name == Scenes.Intro, 10, "Intro never reloaded");
        PlayUntil(() => SceneManager.GetActiveScene().name == Scenes.Game, 20, "the game scene never came back");
        PlayerLoop.Frame();
    }

    BigInteger[] Stats()
    {
        // The order matches CatUpgrade slots 0 to 3, which the loop below relies on when it
        // compares Stats()[i] before and after upgrade i.
        return new[] { GM.Damage, GM.SkillDamage, GM.Armor, GM.MonCoin };
    }

    [Fact]
    public void CatUpgradesSpendFishForTenPercentStepsAndRewardsShowFromFloor20()
    {
        StartGame();
        PlayerLoop.Run(1);
        Popup_Ascend pa = OpenAscend();
        // After Run(1) the hero is still lifting, so the popup shows its lock panel and not the
        // ascend panel.
        Assert.True(pa.lockpanel.activeSelf, "upgrades open while lifting");
        Assert.False(pa.Ascendpop.activeSelf);
        Assert.Equal("x0", pa.ascNLabel.text);

        // 49 fish is below the first level's cost of 50 (300 fish minus four upgrades leaves 100,
        // as checked below), so nothing is spent and the level stays 0.
        GM.AddFish(49);
        pa.CatUpgrade(0);
        Assert.Equal("49", GM.Fish.ToString());
        Assert.Equal("Lv.0", pa.catupLabel[0].text);

        // 49 + 251 gives 300 fish. The floor is set to 30 here so that the reward labels checked
        // after landing are computed for 30F.
        GM.AddFish(251);
        GM.Floor = 30;
        for (int i = 0; i < 4; i++)
        {
            BigInteger before = Stats()[i];
            pa.CatUpgrade(i);
            Assert.True(Stats()[i] > before, "upgrade " + i + " left its stat");
            Assert.Equal("Lv.1", pa.catupLabel[i].text);
            Assert.Equal("+10%", pa.currentUp[i].text);
            Assert.Equal("100", pa.currentCost[i].text);
        }
        Assert.Equal("100", GM.Fish.ToString());
        Assert.Equal("100", UI.FishLabel.text);
        // 33 is the base damage of 30 (the value CollectionTests sees with no costume) plus 10%.
        Assert.Equal("33", GM.Damage.ToString());
        // The second level costs the remaining 100, and the label then shows a next cost of 150.
        // At +20%, damage becomes 30 × 1.2 = 36.
        pa.CatUpgrade(0);
        Assert.Equal("0", GM.Fish.ToString());
        Assert.Equal("+20%", pa.currentUp[0].text);
        Assert.Equal("150", pa.currentCost[0].text);
        Assert.Equal("36", GM.Damage.ToString());

        // Once the hero lands, the lock panel gives way to the ascend panel with the floor and
        // reward labels.
        Land();
        Assert.False(pa.lockpanel.activeSelf);
        Assert.True(pa.Ascendpop.activeSelf);
        Assert.Equal("30F", pa.CurrentF.text);
        Assert.Equal("40F " + LocalizeManager.Instance.translate("ascend_reward"), pa.NextF.text);
        Assert.Equal("820", pa.currentReward.text);
        Assert.Equal("2240", pa.NextReward.text);
        // Utility slot 2 adds 10% a point to the reward, shown as the difference.
        GM.Mastery_Point(2)[2] = 1;
        // One frame lets the open popup pick up the changed mastery point before its labels are
        // read.
        PlayerLoop.Frame();
        // 10% of 820 is 82, and 10% of 2240 is 224. The bonus is shown after the base reward
        // rather than folded into it.
        Assert.Equal("820 + 82", pa.currentReward.text);
        Assert.Equal("2240 + 224", pa.NextReward.text);
    }

    [Fact]
    public void AscendingPaysFishResetsTheRunAndReloadsIntoANewGameThatAsksForAReview()
    {
        StartGame();
        GameManager gm = GM;
        PlayerLoop.Run(1);
        // Asking to ascend while still in the lift is refused, so isWait stays false.
        MC.AscendStart(false);
        Assert.False(MC.isWait, "ascended from inside the lift");
        Land();
        // These values are set so the test can see afterwards which ones the ascend keeps and
        // which ones it resets.
        GM.Floor = 30;
        GM.MaxFloor = 31;
        GM.Lv_Weapon = 7;
        GM.CharacterLv = 5;
        GM.Mastery_Point(0)[0] = 2;
        GM.Coin = 1000;
        Popup_Ascend pa = OpenAscend();

        Ascend(false);

        // The popup belonged to the unloaded scene, so the reference now counts as destroyed.
        Assert.False(pa);
        // The GameManager instance survives the reload, and no second copy is created.
        Assert.Same(gm, GameManager.Instance);
        Assert.Single(Object.FindObjectsOfType<GameManager>());
        // 820 fish is the 30F reward shown in the first test.
        Assert.Equal("820", GM.Fish.ToString());
        // The ascend sends the run back to floor 10 and keeps MaxFloor at 31. It records 30 as
        // AscendMaxF, cuts the weapon level from 7 to 3, and clears the coin and the spent
        // mastery.
        Assert.Equal(10, GM.Floor);
        Assert.Equal(31, (int)GM.MaxFloor);
        Assert.Equal(30, (int)GM.AscendMaxF);
        Assert.Equal(1, (int)GM.AscendNum);
        Assert.Equal(3, (int)GM.Lv_Weapon);
        Assert.Equal(1, (int)GM.Lv_Armor);
        Assert.Equal("0", GM.Coin.ToString());
        Assert.Equal(0, (int)GM.Mastery_Point(0)[0]);
        Assert.Equal(5, GM.RemainMasteryPoint());
        Assert.Equal("10F", UI.CurrentFloor.text);
        Assert.Equal("820", UI.FishLabel.text);

        // Only the first ascend brings up the review question.
        PlayUntil(() => MNPopup.Last != null, 6, "the first ascend asked for no review");
        Assert.Equal("Are you Enjoy?", MNPopup.Last.Message);
        Generator generator = Scenes.Get<Generator>();
        PlayUntil(() => generator.Enemys.Count > 0, 15, "no wave after the ascend");

        // The next start keeps the ascend but asks no more.
        Restart();
        Assert.Equal(1, (int)GM.AscendNum);
        Assert.Equal("820", GM.Fish.ToString());
        PlayerLoop.Run(5);
        Assert.Empty(MNPopup.Shown);
    }

    [Fact]
    public void DoubleAscendCosts300GemsPaysTwiceAndOnlyTheFirstAscendAsksForAReview()
    {
        StartGame();
        Land();
        GM.Floor = 30;
        GM.AscendNum = 1;
        // 299 gems is one short of the 300 a double ascend costs. The store opens instead, nothing
        // is charged and no wait begins.
        GM.AddGem(299);
        MC.AscendStart(true);
        Assert.True(UI.StorePanel.activeSelf, "no gem store without gems");
        Assert.False(MC.isWait);
        Assert.Equal(299, (int)GM.Gem);

        GM.AddGem(1);
        // 1 + 300 brings the balance to 600.
        GM.AddGem(300);
        // Two calls in a row charge 300 only once, taking the balance from 600 to 300. Ascend
        // below makes a third call, and the gem balance is not checked after it.
        MC.AscendStart(true);
        MC.AscendStart(true);
        Assert.Equal(300, (int)GM.Gem);
        Ascend(true);

        // 1640 is twice the 820 paid at 30F.
        Assert.Equal("1640", GM.Fish.ToString());
        Assert.Equal(2, (int)GM.AscendNum);
        // AscendNum is now 2, so no review question comes up.
        PlayerLoop.Run(5);
        Assert.Empty(MNPopup.Shown);

        // One video after the reload pays one buff: the rewards stay with the kept ThirdPartyManager.
        UI.StorePanel.SetActive(true);
        // One second after the buy, only the attack buff holds its 300 s timer; the speed buff
        // stays at zero.
        Scenes.Get<Popup_Store>().BuyBuffAtk(true);
        PlayerLoop.Run(1);
        Assert.InRange((float)GM.buffTime_Atk, 299f, 300f);
        Assert.Equal(0f, (float)GM.buffTime_speed);
    }

    [Fact]
    public void MasteryUpgradeSpendsLevelPointsReachesTheHeroAndResetsForGems()
    {
        StartGame();
        Popup_Mastery pm = Scenes.Get<Popup_Mastery>();
        pm.gameObject.SetActive(true);
        PlayerLoop.Frame();
        // A new game starts with one level point, and the reset control stays hidden while nothing
        // is spent.
        Assert.Equal("Lv Point : 1", pm.remainPointLabel.text);
        Assert.False(pm.resetObj.activeSelf);
        Assert.Equal(LocalizeManager.Instance.translate("skillname0_0"), pm.currentName0.text);

        // Upgrade spends the point on slot 0 of tree 0, which is selected by default.
        pm.Upgrade();
        Assert.Equal("1", pm.currentLv0.text);
        Assert.Equal("1", pm.MV[0].lv[0].text);
        Assert.Equal("Total Lv : 1", pm.MV[0].totallvLabel.text);
        Assert.Equal("Lv Point : 0", pm.remainPointLabel.text);
        Assert.StartsWith("Attack speed +10%", pm.currentDesc0.text);
        // The +10% attack speed shows up on the hero's weapon animator as 1.1.
        Assert.Equal(1.1f, MC.Anim_Weapon.speed, 3);
        // With no points left the lock overlay is shown, and a second Upgrade leaves the level at
        // 1. The reset costs 5 gems.
        Assert.True(pm.LockNoPoint.activeSelf);
        Assert.Equal("5", pm.resetLabel.text);
        pm.Upgrade();
        Assert.Equal("1", pm.currentLv0.text);

        // Without gems the reset opens the store and changes nothing.
        pm.ResetMastery();
        Assert.True(UI.StorePanel.activeSelf, "no gem store without gems");
        Assert.Equal("1", pm.currentLv0.text);
        // The reset costs 5 of the 7 gems, leaving 2. It returns the point and sets the attack
        // speed back to 1.
        GM.AddGem(7);
        pm.ResetMastery();
        Assert.Equal(2, (int)GM.Gem);
        Assert.Equal("0", pm.currentLv0.text);
        Assert.Equal("Lv Point : 1", pm.remainPointLabel.text);
        Assert.Equal(1f, MC.Anim_Weapon.speed, 3);
    }

    [Fact]
    public void MasteryCapsAndTreeTotalsGateUpgradesAndTabsKeepTheirChoice()
    {
        StartGame();
        // Character level 30 gives 30 points: 30 − 11 spent below leaves the 19 checked at the
        // end.
        GM.CharacterLv = 30;
        Popup_Mastery pm = Scenes.Get<Popup_Mastery>();
        pm.gameObject.SetActive(true);
        PlayerLoop.Frame();

        // Slot 4 is locked until the tree's total level reaches 10, so Upgrade has no effect on
        // it.
        pm.Select0(4);
        Assert.True(pm.Lock0.activeSelf);
        Assert.Equal("Total Lv : 10", pm.locklv.text);
        pm.Upgrade();
        Assert.Equal("0", pm.currentLv0.text);

        pm.Select0(1);
        // Six tries stop at the cap of 5. At the cap the upgrade button is hidden.
        for (int i = 0; i < 6; i++) pm.Upgrade();
        Assert.Equal("5", pm.currentLv0.text);
        Assert.False(pm.UpgradeBtn.activeSelf);
        Assert.Equal(0.2f, (float)GM.Status_Cri, 3);
        // A tree total of 5 clears lvLock[1] but not lvLock[2].
        Assert.False(pm.MV[0].lvLock[1].activeSelf);
        Assert.True(pm.MV[0].lvLock[2].activeSelf);

        // Each tab keeps its own selection: tab 1 shows its own level of 0, and going back to tab
        // 0 shows slot 1 at 5 again.
        pm.OpenTap(1);
        Assert.True(pm.Taps[1].activeSelf);
        Assert.False(pm.Taps[0].activeSelf);
        Assert.Equal("0", pm.currentLv0.text);

        pm.OpenTap(0);
        Assert.Equal("5", pm.currentLv0.text);
        pm.Select0(0);
        // 5 levels on slot 1 plus 5 on slot 0 make a total of 10, which unlocks slot 4.
        for (int i = 0; i < 5; i++) pm.Upgrade();
        pm.Select0(4);
        Assert.False(pm.Lock0.activeSelf);
        pm.Upgrade();
        Assert.Equal("1", pm.currentLv0.text);
        Assert.Same(MC.skills0[1], MC.SkillIcons[0].sprite);
        Assert.Equal("Lv Point : 19", pm.remainPointLabel.text);
    }
}
