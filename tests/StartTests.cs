/*
 * Drives the game from the intro scene through a first start and a restart. It checks the default
 * stats, the HUD labels, the tutorial, and that the hero earns coins and experience from the first
 * wave. Both tests lean on the GameTest base for the shared GM, UI and MC handles. That base also
 * supplies StartGame, Restart and PlayUntil, which advances the simulated player loop until a
 * condition holds, failing with the given message otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void FirstStartLoadsTheDefaultsOpensTheTutorialAndTheHeroFightsTheFirstWave()
    {
        SceneManager.Load(Scenes.Intro);
        // Taken while the loading scene is active, so its fill can still be checked after the
        // switch; it must read full, to two decimals.
        UnityEngine.UI.Image gauge = Scenes.Get<LoadScene>().gage;
        PlayUntil(() => SceneManager.GetActiveScene().name == Scenes.Game, 20, "the game scene never loaded");
        Assert.Equal(1f, gauge.fillAmount, 2);
        // One more second lets the game scene's startup finish before the defaults are read.
        PlayerLoop.Run(1);

        Assert.Equal(1, GM.Floor);
        Assert.Equal(1, (int)GM.CharacterLv);
        Assert.Equal("0", GM.Coin.ToString());
        Assert.Equal(1, (int)GM.Lv_Weapon);
        Assert.Equal(1, (int)GM.Lv_Armor);
        Assert.Equal(1, (int)GM.Lv_Hood);
        Assert.Equal("30", GM.Damage.ToString());
        // 500 at level 1, with the 1% of the grade table's "no tail" entry.
        Assert.Equal("504", GM.Armor.ToString());
        Assert.Equal("1F", UI.CurrentFloor.text);
        // On a fresh start the remaining-kill label shows the full wave size.
        Assert.Equal(MC.EnemyNDefault.ToString(), UI.RemainKill.text);
        Assert.Equal("0", UI.CoinLabel.text);
        Assert.Equal("0", UI.GemLabel.text);
        Assert.Equal("0", UI.FishLabel.text);
        Assert.True(UI.tuto.activeSelf);
        Assert.Equal(LocalizeManager.Instance.translate("tuto_1"), UI.tutoTalk.text);

        Generator generator = Scenes.Get<Generator>();
        PlayUntil(() => generator.Enemys.Count > 0, 30, "the first wave never came");
        PlayUntil(() => GM.KillMonNum >= 3, 60, "the hero killed no monsters");
        // Kills must lower the remaining count and keep its label in step.
        Assert.Equal(MC.remainEnemyN.ToString(), UI.RemainKill.text);
        Assert.True(MC.remainEnemyN < MC.EnemyNDefault);
        Assert.True(GM.Coin > 0, "kills pay no coins");
        Assert.NotEqual("0", UI.CoinLabel.text);
        // Either some experience is held or it has already rolled into a level up.
        Assert.True(GM.CharacterExpCurrent > 0 || GM.CharacterLv > 1, "kills give no experience");
    }

    [Fact]
    public void ASecondStartContinuesFromTheSave()
    {
        StartGame();
        PlayUntil(() => GM.KillMonNum >= 3, 60, "the hero killed no monsters");
        string coins = GM.Coin.ToString();
        int kills = GM.KillMonNum;

        // Restart reloads from the save, so coins and kill count must match what was reached, and
        // the coin label must use the same text as CurrentMoney.
        Restart();

        Assert.Equal(coins, GM.Coin.ToString());
        Assert.Equal(kills, (int)GM.KillMonNum);
        Assert.Equal(GM.CurrentMoney(), UI.CoinLabel.text);
    }
}
