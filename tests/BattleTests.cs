/*
 * Plays fights through the frame loop and checks kills, pay, floors, bosses and death. StartWith
 * loads Intro and runs one frame so GameManager is loaded. It then applies the test's saved state,
 * recomputes stats with statusInit and waits for the game scene. KillsPerFloor shortens floors,
 * and Any scans a pool's active objects. PressBossButton waits for the boss button and clicks it.
 * Each test chains PlayUntil waits, so every phase's condition must come true within its time
 * limit or the test fails with the given message.
 */
using System;
using System.Linq;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Battle: the auto-fight, floors, the boss and death, played through the physics contacts and the swing clip.</summary>
public class BattleTests : GameTest
{
    /// <summary>
    /// The Generator is fetched on each use, so after a scene load it is the current scene's
    /// Generator.
    /// </summary>
    Generator GR { get { return Scenes.Get<Generator>(); } }

    // Starts from "Intro" with the saved state the setup gives (it runs once GameManager has loaded).
    void StartWith(Action setup)
    {
        SceneManager.Load(Scenes.Intro);
        PlayerLoop.Frame();
        // The setup runs only after the first frame, once GameManager exists. statusInit comes
        // after it so that derived stats reflect the changed fields.
        setup();
        GM.statusInit();
        PlayUntil(() => SceneManager.GetActiveScene().name == Scenes.Game, 20, "the game scene never loaded");
    }

    // A floor of n kills (the inspector's EnemyNDefault), set before the first wave lands.
    void KillsPerFloor(int n)
    {
        // Both values are set, so the floor already begun and every later floor use n kills.
        MC.EnemyNDefault = n;
        MC.remainEnemyN = n;
    }

    static bool Any(EZObjectPools.EZObjectPool pool, Func<GameObject, bool> f)
    {
        // Inactive objects in a pool are spares and are skipped.
        return pool.ObjectList.Any(o => o.activeSelf && f(o));
    }

    void PressBossButton()
    {
        PlayUntil(() => UI.BossButton.activeSelf, 15, "no boss button");
        // Invoking onClick stands for pressing the button.
        UI.BossButton.GetComponent<Button>().onClick.Invoke();
    }

    [Fact]
    public void TheHeroFightsTheWaveKillsPayAndCountComboShowsMonstersHitBackAndAPotBreaksOnce()
    {
        StartGame();
        PlayUntil(() => MC.isLifting, 1, "no lift");
        // A pot in the hero's way while the lift lands: the weapon breaks it once.
        GameObject pot = Scenes.Get<Lift>().potPool.ObjectList.First(p => p.activeSelf);
        pot.transform.position = MC.transform.position;
        PlayerLoop.Run(0.1f);
        // Breaking the pot pays MonCoin as coin and 1 experience, and shows "+" and that amount in
        // a HUD text.
        Assert.Equal(GM.MonCoin.ToString(), GM.Coin.ToString());
        Assert.Equal("1", GM.CharacterExpCurrent.ToString());
        Assert.True(Any(Scenes.Get<HUDGen>().pool, h => h.GetComponent<Text>().text == "+" + GM.MonCoin));
        // The pot is moved away and then back onto the hero. The coin stays the same, which shows
        // the pot paid only once.
        pot.transform.position += Vector3.right * 5;
        PlayerLoop.Run(0.1f);
        pot.transform.position = MC.transform.position;
        PlayerLoop.Run(0.1f);
        Assert.Equal(GM.MonCoin.ToString(), GM.Coin.ToString());

        PlayUntil(() => GR.Enemys.Count > 0, 10, "no wave");
        // A combo needs at least three kills, and the label shows a single digit from 3 to 9
        // followed by " KILL!".
        PlayUntil(() => MC.Combo.activeSelf, 20, "no combo");
        Assert.True(GM.KillMonNum >= 3);
        Assert.Matches("^[3-9] KILL!$", MC.ComboKillLabel.text);
        // The remaining-kill label is the floor's count minus the kills so far.
        Assert.Equal((MC.EnemyNDefault - GM.KillMonNum).ToString(), UI.RemainKill.text);
        PlayUntil(() => MC.h < 1, 20, "no monster hit the hero");
    }

    [Fact]
    public void DodgeTurnsAwayMonsterSwingsButNotBulletsCritsShowAndReflectHitsTheMonster()
    {
        // Defence mastery 0 at 50 points dodges every swing; offence mastery 1 at 50 crits every target hit.
        StartWith(() => { GM.Mastery_Point(1)[0] = 50; GM.Mastery_Point(0)[1] = 50; });
        // With 50 points in defence slot 0, a monster's miss marker appears.
        PlayUntil(() => Any(GR.MonsterPool, m => m.GetComponent<Monster>().MissObj.activeSelf), 15, "no dodge");
        // A critical hit shows as a HUD text ending in "!".
        PlayUntil(() => Any(Scenes.Get<HUDGen>().pool, h => h.GetComponent<Text>().text.EndsWith("!")), 5, "no crit");
        // Only a turret's bullet can hurt the hero now.
        PlayUntil(() => MC.h < 1, 15, "no bullet hit the hero");
        // Dodge is switched off and defence slot 1 is raised to 50, so that a hit to the hero
        // shows the reflect effect.
        GM.Mastery_Point(1)[0] = 0;
        GM.Mastery_Point(1)[1] = 50;
        PlayUntil(() => MC.reflectFx.activeSelf, 10, "no reflect");

        // With every bullet out and a pool that cannot grow, a turret skips its shot and keeps firing.
        EZObjectPools.EZObjectPool bullets = GameObject.Find("BulletGenerator").GetComponent<EZObjectPools.EZObjectPool>();
        // With every bullet active and AutoResize off, the pool has no free bullet to hand out.
        bullets.AutoResize = false;
        bullets.ObjectList.ForEach(b => b.SetActive(true));
        Shoot[] turrets = GR.MonsterPool.ObjectList.Select(m => m.GetComponent<Monster>().Arrow.GetComponent<Shoot>()).ToArray();
        Shoot[] ready = null;
        // Standard error is captured so the test can check that no error from Shoot.Gen was logged
        // while turrets fired into the empty pool.
        System.IO.TextWriter stderr = Console.Error;
        var errors = new System.IO.StringWriter();
        Console.SetError(errors);
        // A turret that showed its idle bullet last frame and hides it now has just tried to fire.
        PlayUntil(() =>
        {
            // fired is worked out from the previous poll's snapshot before ready is refreshed;
            // reversing the two would compare the frame with itself. The first poll has no
            // snapshot and returns false.
            bool fired = ready != null && ready.Any(s => s.gameObject.activeInHierarchy && !s.bullet.activeSelf);
            ready = turrets.Where(s => s.gameObject.activeInHierarchy && s.bullet.activeSelf).ToArray();
            return fired;
        }, 10, "no turret fired");
        Console.SetError(stderr);
        Assert.DoesNotContain("Shoot.Gen", errors.ToString());
    }

    [Fact]
    public void ClearingAFloorSavesClimbsAndLandsOnANewMapWithStatuesPotsAndTheNextWave()
    {
        // Thirty climbers on the leaderboard, for the statues.
        UM_GameServiceManager board = Singleton<UM_GameServiceManager>.Instance;
        // Each pass connects as a new player, so thirty rivals hold scores 50 to 79.
        for (int i = 0; i < 30; i++)
        {
            board.player = new UM_PlayerTemplate("r" + i, "Rival" + i);
            board.Connect();
            board.SubmitScore("Highest_Floor", 50 + i);
        }
        board.player = new UM_PlayerTemplate("me", "Me");
        StartGame();
        KillsPerFloor(3);
        PlayUntil(() => MC.isLifting, 1, "no lift");
        // The pot positions are recorded so they can be compared with the next floor's pots.
        Vector3[] pots = Scenes.Get<Lift>().potPool.ObjectList.Select(p => p.transform.position).ToArray();
        PlayUntil(() => GM.KillMonNum == 3, 20, "the floor's kills never came");
        // The third kill ends the floor, puts the hero on the lift and saves a KillMonNum of 3.
        Assert.True(MC.isLifting, "the lift did not take the hero");
        CatData saved = JsonUtility.FromJson<CatData>(PlayerPrefs.GetString("DataJson", ""));
        Assert.Equal(3, (int)saved.KillMonNum);

        // Reaching floor 2 also raises MaxFloor to 2.
        PlayUntil(() => GM.Floor == 2, 10, "the floor never changed");
        Assert.Equal(2, (int)GM.MaxFloor);
        PlayUntil(() => !MC.isLifting && GR.Enemys.Count > 0, 10, "no next wave on the new floor");
        Assert.Equal("2F", UI.CurrentFloor.text);
        Assert.Equal("3", UI.RemainKill.text);
        // The new map's tileset comes from maps indexed by MapType.
        Assert.Same(MC.maps[GM.MapType], MC.TileData.Tileset);
        Lift lift = Scenes.Get<Lift>();
        // Ten pots are back, and not all of them are where they were.
        Assert.Equal(10, lift.potPool.ObjectList.Count(p => p.activeSelf));
        Assert.NotEqual(pots, lift.potPool.ObjectList.Select(p => p.transform.position).ToArray());
        Assert.All(lift.statues, s => Assert.StartsWith("Rank.", s.names.text));
        UM_LeaderboardResult top = null;
        // top is read right after LoadTopScores, so the handler must run during that call. Loading
        // 31 entries covers the 30 rivals plus "Me", whose score of 2 is its MaxFloor.
        UM_GameServiceManager.ActionScoresListLoaded += r => top = r;
        board.LoadTopScores("Highest_Floor", 31, UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL);
        Assert.Contains(top.Leaderboard.GetScoresList(UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL), s => s.Player.Name == "Me" && s.LongScore == 2);
    }

    [Fact]
    public void ABossEndsFloor3ItsSkillHitsAndItsKillCountsWrapsTheMapGivesAGiftAndMovesOn()
    {
        // Map type 9 is chosen so the test can see it wrap to 0 after the boss.
        StartWith(() => { GM.Floor = 3; GM.MapType = 9; GM.Lv_Weapon = 2; });
        KillsPerFloor(1);
        // One kill ends floor 3 and brings the boss warning with isWait set. No boss button is
        // offered.
        PlayUntil(() => GM.Battle == BattleStatus.Boss, 15, "no boss after the floor's kills");
        Assert.True(MC.BossWarn.activeSelf && MC.isWait);
        Assert.False(UI.BossButton.activeSelf);
        Assert.Equal("BOSS (Stun)", UI.bossType.text);
        // The spawn ends the wait, and the boss is the only enemy.
        PlayUntil(() => GR.Enemys.Count == 1 && GR.Enemys[0].GetComponent<Boss>() != null, 4, "BossGen never spawned the boss");
        Assert.False(MC.isWait);
        PlayUntil(() => UI.BossGage.fillAmount > 0.5f, 2, "the boss gauge stays empty");
        // The boss's stun skill shows as isStun on the hero.
        PlayUntil(() => MC.isStun, 6, "the boss never used its skill");
        PlayUntil(() => GM.KillBossNum == 1, 20, "the boss never died");
        // After the boss, map type 9 wraps to 0, the first gift is granted and the battle returns
        // to Normal.
        Assert.Equal(0, (int)GM.MapType);
        Assert.True(GM.Gift1 && UI.gift1.activeSelf);
        Assert.Equal(BattleStatus.Normal, GM.Battle);
        Assert.False(GM.isFail);
        PlayUntil(() => MC.isLifting, 1, "the lift did not take the hero");
    }

    [Fact]
    public void DeathOnANormalFloorRestartsItAtFullHp()
    {
        StartWith(() => { GM.Floor = 15; GM.Lv_Weapon = 40; });
        PlayUntil(() => MC.isDead, 15, "the hero never died");
        // The hero died partway through the floor, before all of its kills were made.
        Assert.NotEqual(MC.EnemyNDefault, MC.remainEnemyN);
        // The same floor 15 restarts with HP equal to Armor, a full kill count and a normal
        // battle.
        PlayUntil(() => MC.isLifting, 5, "the floor did not restart");
        Assert.False(MC.DeadPanel.activeSelf);
        Assert.Equal(15, GM.Floor);
        Assert.Equal(GM.Armor.ToString(), GM.CurrentHP.ToString());
        Assert.Equal(MC.EnemyNDefault.ToString(), UI.RemainKill.text);
        Assert.Equal(BattleStatus.Normal, GM.Battle);
        Assert.False(GM.isFail);
    }

    [Fact]
    public void InABossFightTheMasteryRevivesOnceThenThePanelTimesOutIntoAFailedFight()
    {
        // Floor 29 in BeforeBoss offers the boss button. One point in offence slot 7 gives one
        // revive.
        StartWith(() => { GM.Floor = 29; GM.Battle = BattleStatus.BeforeBoss; GM.Mastery_Point(1)[7] = 1; });
        PressBossButton();
        PlayUntil(() => MC.isDead, 10, "the boss never killed the hero");
        // The first death revives the hero within 3 s without the panel. The second death shows
        // the panel.
        PlayUntil(() => !MC.isDead, 3, "the mastery did not revive the hero");
        Assert.False(MC.DeadPanel.activeSelf);
        PlayUntil(() => MC.isDead, 5, "the boss never killed the hero again");
        Assert.True(MC.DeadPanel.activeSelf);
        Assert.False(GM.isFail);
        // At 9 s the panel is still open. It closes by 11 s, which marks the fight failed and
        // leaves the hero dead.
        PlayerLoop.Run(9);
        Assert.True(MC.DeadPanel.activeSelf);
        PlayUntil(() => !MC.DeadPanel.activeSelf, 2, "the panel's 10 s timer never ran out");
        Assert.True(GM.isFail);
        Assert.True(MC.isDead);
    }

    [Fact]
    public void ACanRevivesOnceNoCanOpensTheStoreAndALostBossFightComesBackToTheBossButton()
    {
        // 10 gems are enough to buy a can.
        StartWith(() => { GM.Floor = 29; GM.Battle = BattleStatus.BeforeBoss; GM.Gem = 10; });
        PressBossButton();
        PlayUntil(() => MC.DeadPanel.activeSelf, 10, "no death panel");
        PanelDead panel = MC.DeadPanel.GetComponent<PanelDead>();
        // With no can, Reborn opens the store on tab 1 and the hero stays dead.
        panel.Reborn();
        Assert.True(UI.StorePanel.activeSelf && UI.StorePanel.GetComponent<Popup_Store>().Taps[1].activeSelf);
        Assert.True(MC.isDead);
        // GemtoCan(0) buys a can, and the next Reborn uses it up, leaving 0.
        UI.StorePanel.GetComponent<Popup_Store>().GemtoCan(0);
        panel.Reborn();
        Assert.Equal(0, (int)GM.Can);
        PlayUntil(() => !MC.isDead, 3, "the can did not revive the hero");
        // The revive restores HP to the full Armor value.
        Assert.Equal(GM.Armor.ToString(), GM.CurrentHP.ToString());
        // The second death shows no panel and marks the fight failed.
        PlayUntil(() => MC.isDead, 5, "the boss never killed the hero again");
        Assert.False(MC.DeadPanel.activeSelf);
        Assert.True(GM.isFail);
        // Pressing the button again resumes the boss fight on floor 29 with isWait set.
        PressBossButton();
        Assert.Equal(29, GM.Floor);
        Assert.Equal(BattleStatus.Boss, GM.Battle);
        Assert.True(MC.isWait);
    }
}
