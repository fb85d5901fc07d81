/*
 * Plays the costume, pet and achievement popups from the start of a game. Open deactivates a
 * popup, activates it again and runs one frame, so its refresh runs even when it was already open.
 * Shown counts the active objects in an array of stars, locks or auras. Cell returns the one
 * active costume cell whose equip sprite matches a look, and fails if there are none or several.
 * Tests give gems directly, buy or draw, then check popup labels, the hero's sprites and derived
 * stats. Restart confirms what was saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>C7 costumes, C8 pets, C9 achievements, played from the start.</summary>
public class CollectionTests : GameTest
{
    T Open<T>() where T : Component
    {
        T popup = Scenes.Get<T>();
        // Toggling the popup off and then on makes its enable-time refresh run again, even if it
        // was already showing.
        popup.gameObject.SetActive(false);
        popup.gameObject.SetActive(true);
        PlayerLoop.Frame();
        return popup;
    }

    static int Shown(GameObject[] marks) { return marks.Count(m => m.activeSelf); }

    static CostumeCell Cell(EZObjectPools.EZObjectPool pool, Sprite look)
    {
        // Single throws if no active cell, or more than one, shows the look.
        return pool.ObjectList.Select(c => c.GetComponent<CostumeCell>()).Single(c => c.gameObject.activeSelf && c.Equip.sprite == look);
    }

    [Fact]
    public void DrawingAHelmetAndATailAddsThemToTheListsAndEquippingShowsThemOnTheHero()
    {
        StartGame();
        GM.Gem = 100;
        Popup_Costume pc = Open<Popup_Costume>();
        // A draw costs 50 gems, leaving 50 of the 100.
        pc.GotchaHelmet();
        Assert.Equal(50, (int)GM.Gem);
        int r = GM.MyHelmets.Single();
        // Helmet ids start at 1, since 0 means nothing equipped, so the title key uses r − 1.
        Assert.Equal(LocalizeManager.Instance.translate("cat_head_" + (r - 1)), pc.p_title.text);
        // A drawn costume shows one more star than its grade.
        Assert.Equal(GM.Grade_helmet[r] + 1, Shown(pc.p_Stars));
        // The 1.1 s run lets the draw finish, after which pop2 is open and the list holds the new
        // cell.
        PlayerLoop.Run(1.1f);
        Assert.True(pc.pop2.activeSelf);
        CostumeCell cell = Cell(pc.cellpool1, MC.Eq_Helmet[r]);
        Assert.Equal(pc.p_title.text, cell.title.text);
        cell.Eq();
        // Equipping sets Helmet and puts the sprite on both the hero's head and the popup's
        // preview. The cell then offers unequip.
        Assert.Equal(r, (int)GM.Helmet);
        Assert.Same(MC.Eq_Helmet[r], MC.Eq_Head.sprite);
        Assert.Same(MC.Eq_Helmet[r], pc.helmet.sprite);
        Assert.True(Cell(pc.cellpool1, MC.Eq_Helmet[r]).unButton.activeSelf);

        pc.OpenTap(1);
        // The tail draw takes the last 50 gems.
        pc.GotchaTail();
        Assert.Equal(0, (int)GM.Gem);
        int t = GM.MyTails.Single();
        Assert.Equal(LocalizeManager.Instance.translate("cat_tail_" + (t - 1)), pc.p_title.text);
        PlayerLoop.Run(1.1f);
        Cell(pc.cellpool2, MC.Eq_Tails[t]).Eq();
        Assert.Same(MC.Eq_Tails[t], MC.Eq_Tail.sprite);

        Restart();
        Assert.Equal(r, (int)GM.Helmet);
        Assert.Equal(t, (int)GM.Tail);
        // After the restart both equipped pieces are still on, and cosnum counts the two owned
        // costumes.
        Assert.Equal(2, GM.cosnum());
        Assert.Same(MC.Eq_Tails[t], MC.Eq_Tail.sprite);
    }

    [Fact]
    public void TopGradeCostumesRaiseAttackAndHpAndTakingThemOffRestoresBoth()
    {
        StartGame();
        // Id 20 of each kind is given directly, without a draw.
        GM.MyHelmets.Add(20);
        GM.MyTails.Add(20);
        Popup_Costume pc = Open<Popup_Costume>();
        CostumeCell helmet = Cell(pc.cellpool1, MC.Eq_Helmet[20]);
        // A five-star helmet adds 10% attack, taking damage from 30 to 33.
        Assert.Equal(5, Shown(helmet.Stars));
        Assert.Equal(LocalizeManager.Instance.translate("atk") + "+10%", helmet.desc.text);
        helmet.Eq();
        Assert.Equal("33", GM.Damage.ToString());
        pc.OpenTap(1);
        Cell(pc.cellpool2, MC.Eq_Tails[20]).Eq();
        Assert.Equal("550", GM.Armor.ToString());

        Cell(pc.cellpool2, MC.Eq_Tails[20]).UnEq();
        pc.OpenTap(0);
        Cell(pc.cellpool1, MC.Eq_Helmet[20]).UnEq();
        Assert.Equal(0, (int)GM.Helmet + GM.Tail);
        Assert.Equal("30", GM.Damage.ToString());
        // Taking both pieces off sets their sum to 0 and brings attack back to 30 and Armor back
        // to 504 from 550.
        Assert.Equal("504", GM.Armor.ToString());
        Assert.Null(MC.Eq_Head.sprite);
        Assert.False(pc.helmet.enabled);
    }

    [Fact]
    public void ADrawNeedsFiftyGemsWaitsForTheLastResultAndADuplicateIsKeptOnce()
    {
        StartGame();
        // 49 gems is short of 50, so nothing is drawn and the store opens on the gem tab.
        GM.Gem = 49;
        Popup_Costume pc = Open<Popup_Costume>();
        pc.GotchaHelmet();
        Assert.Equal(49, (int)GM.Gem);
        Assert.Empty(GM.MyHelmets);
        Assert.True(UI.StorePanel.GetComponent<Popup_Store>().Taps[2].activeSelf, "no gems does not open the gem tab");

        // With all 20 helmets owned, the helmet button is hidden and the list shows 20 cells.
        for (int i = 1; i <= 20; i++) GM.MyHelmets.Add(i);
        pc = Open<Popup_Costume>();
        Assert.False(pc.btn_helmet.activeSelf);
        Assert.Equal(20, pc.cellpool1.ObjectList.Count(c => c.activeSelf));
        GM.Gem = 150;
        // Two draws in a row charge only once, 150 to 100. A duplicate adds nothing to the 20
        // owned.
        pc.GotchaHelmet();
        pc.GotchaHelmet();
        Assert.Equal(100, (int)GM.Gem);
        Assert.Equal(20, GM.MyHelmets.Count);
        PlayerLoop.Run(1.1f);
        // After the 1.1 s result, the next draw charges another 50.
        pc.GotchaHelmet();
        Assert.Equal(50, (int)GM.Gem);
    }

    [Fact]
    public void DrawGradesFollowTheOdds()
    {
        StartGame();
        Popup_Costume pc = Open<Popup_Costume>();
        int[] grades = new int[5];
        for (int i = 0; i < 2000; i++)
        {
            // Draws alternate between the two pop types, and each grade is counted as its star
            // count minus one.
            pc.OpenPop(i % 2);
            grades[Shown(pc.p_Stars) - 1]++;
        }
        double[] odds = { 0.4, 0.3, 0.2, 0.08, 0.02 };
        for (int g = 0; g < 5; g++)
            Assert.InRange(grades[g], 2000 * odds[g] - 4 * System.Math.Sqrt(2000 * odds[g] * (1 - odds[g])), 2000 * odds[g] + 4 * System.Math.Sqrt(2000 * odds[g] * (1 - odds[g])));
    }

    [Fact]
    public void AurasUnlockByAscendsFloorLevelAndVipAndTheEquippedOneRaisesSkillDamage()
    {
        StartGame();
        Popup_Costume pc = Open<Popup_Costume>();
        // On a fresh game all eight aura locks are shown.
        Assert.Equal(8, Shown(pc.AuraLock));
        GM.AscendNum = 1;
        GM.AscendMaxF = 100;
        GM.CharacterLv = 30;
        GM.isVIP = true;
        pc = Open<Popup_Costume>();
        // With the ascend, floor, level and VIP conditions met, only locks 3, 4 and 6 remain.
        Assert.Equal(new[] { false, false, false, true, true, false, true, false }, pc.AuraLock.Select(l => l.activeSelf));

        // Aura 8 uses index 7 in the popup's arrays but index 8 in MC.Auras. It raises skill
        // damage from 40 to 44.
        pc.ChangeAura(8);
        Assert.True(pc.auraEffectObj.activeSelf);
        Assert.Same(pc.auras[7], pc.auraEffect.sprite);
        Assert.True(pc.AuraUnEq[7].activeSelf);
        Assert.Equal(1, Shown(pc.AuraUnEq));
        Assert.True(MC.Auras[8].activeSelf);
        Assert.Equal(1, Shown(MC.Auras));
        Assert.Equal("44", GM.SkillDamage.ToString());

        // Aura 0 means none: the effect and unequip marks are hidden, MC.Auras[0] is active and
        // skill damage is back to 40.
        pc.ChangeAura(0);
        Assert.False(pc.auraEffectObj.activeSelf);
        Assert.Equal(0, Shown(pc.AuraUnEq));
        Assert.True(MC.Auras[0].activeSelf);
        Assert.Equal("40", GM.SkillDamage.ToString());
    }

    [Fact]
    public void ABoughtAndEquippedPetFollowsTheHeroAndSpeedsItsAttacks()
    {
        StartGame();
        GM.Gem = 1500;
        PetCell cell = Open<Popup_Pet>().GetComponentsInChildren<PetCell>()[6];
        Assert.True(cell.buybtn.activeSelf);
        // Pet 6 costs the full 1500 gems, after which the cell offers equip instead of buy.
        cell.Buy();
        Assert.Equal(0, (int)GM.Gem);
        Assert.True(cell.eqbtn.activeSelf && !cell.buybtn.activeSelf);
        cell.Equip(true);
        Assert.True(cell.uneqbtn.activeSelf);
        GameObject pet = MC.PetObj[6];
        Assert.True(pet.activeSelf);
        // The equipped pet adds 5% attack speed.
        Assert.Equal(1.05f, MC.Anim_Weapon.speed, 3);

        PlayUntil(() => MC.isLifting, 1, "the lift never came");
        PlayUntil(() => !MC.isLifting, 10, "the hero never landed");
        PlayerLoop.Run(3);
        // After landing, the pet is unparented and stays within 3 units of the hero.
        Assert.Null(pet.transform.parent);
        Assert.InRange(Vector2.Distance(pet.transform.position, MC.Anim.transform.position), 0, 3);

        // Unequipping hides the pet and sets attack speed back to 1.
        cell.Equip(false);
        Assert.False(pet.activeSelf);
        Assert.True(cell.eqbtn.activeSelf);
        Assert.Equal(1f, MC.Anim_Weapon.speed, 3);
    }

    [Fact]
    public void APetNeedsItsPriceAndAnEquippedPetRidesTheLiftAfterARestart()
    {
        StartGame();
        GM.Gem = 149;
        PetCell cell = Open<Popup_Pet>().GetComponentsInChildren<PetCell>()[0];
        // 149 gems is short of pet 0's price of 150. Nothing is bought and the store opens on the
        // gem tab.
        cell.Buy();
        Assert.Equal(149, (int)GM.Gem);
        Assert.Equal(0, GM.petnum());
        Assert.True(UI.StorePanel.GetComponent<Popup_Store>().Taps[2].activeSelf);
        GM.Gem = 150;
        cell.Buy();
        cell.Equip(true);

        // After the restart the pet is still equipped and rides the lift as a child of the hero's
        // animator.
        Restart();
        GameObject pet = MC.PetObj[0];
        Assert.True(pet.activeSelf);
        PlayerLoop.Run(0.5f);
        Assert.True(MC.isLifting);
        Assert.Same(MC.Anim.transform, pet.transform.parent);
        Assert.True(Open<Popup_Pet>().GetComponentsInChildren<PetCell>()[0].uneqbtn.activeSelf);
    }

    [Fact]
    public void AMetGoalMarksTheAchievementAndGetRewardPaysAndMovesOn()
    {
        StartGame();
        GM.Gem = 150;
        // Buying pet 0 uses all 150 gems and meets achievement 6, which shows the new-achievement
        // mark after a frame.
        Open<Popup_Pet>().GetComponentsInChildren<PetCell>()[0].Buy();
        PlayerLoop.Frame();
        Assert.True(UI.NewAch.activeSelf);
        Popup_Achieve pa = Open<Popup_Achieve>();
        Assert.False(pa.locks[6].activeSelf);
        Assert.Equal("50", pa.rewardLabel[6].text);
        Assert.Equal(1f, pa.gages[6].fillAmount);
        Assert.EndsWith("Lv.1\n ( 1/1 )", pa.Desces[6].text);

        // Claiming pays 50 gems on a balance of 0. The track moves to level 2 with a goal of 2 and
        // a reward of 100, and the mark clears.
        pa.GetReward(6);
        PlayerLoop.Frame();
        Assert.Equal(50, (int)GM.Gem);
        Assert.True(pa.locks[6].activeSelf);
        Assert.False(UI.NewAch.activeSelf);
        Assert.EndsWith("Lv.2\n ( 1/2 )", pa.Desces[6].text);
        Assert.Equal("100", pa.rewardLabel[6].text);
    }

    [Fact]
    public void TiersAreClaimedOneAtATimeAndAFinishedTrackIsHiddenAndSaved()
    {
        StartGame();
        GM.KillMonNum = 700;
        GM.AscendMaxF = 45;
        Popup_Achieve pa = Open<Popup_Achieve>();
        // Track 0 compares AscendMaxF of 45 with a goal of 20F.
        Assert.EndsWith("( 45F/20F )", pa.Desces[0].text);
        // 700 kills cover two tiers. After the first claim track 2 is still unlocked, and after
        // the second it locks with a goal of 1200. The two claims pay 6 gems in all.
        pa.GetReward(2);
        PlayerLoop.Frame();
        Assert.False(pa.locks[2].activeSelf);
        pa.GetReward(2);
        PlayerLoop.Frame();
        Assert.Equal(6, (int)GM.Gem);
        Assert.True(pa.locks[2].activeSelf);
        Assert.EndsWith("( 700/1200 )", pa.Desces[2].text);

        // Level 9 on track 4 with character level 30 lets the last tier be claimed for 30 gems (36
        // − 6). The finished track is then hidden and its text cleared.
        GM.AchieveLv[4] = 9;
        GM.CharacterLv = 30;
        PlayerLoop.Frame();
        pa.GetReward(4);
        PlayerLoop.Frame();
        Assert.Equal(36, (int)GM.Gem);
        Assert.False(GM.AchieveCanGet[4]);
        Assert.False(pa.cells[4].activeSelf);
        Assert.Equal(string.Empty, pa.Desces[4].text);

        Restart();
        // After the restart, the saved levels are 2 for track 2 and 10 for the finished track 4,
        // and that track stays hidden.
        Assert.Equal(new[] { 0, 0, 2, 0, 10, 0, 0 }, GM.AchieveLv);
        Assert.False(Open<Popup_Achieve>().cells[4].activeSelf);
    }
}
