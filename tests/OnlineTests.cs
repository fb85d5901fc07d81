/*
 * Plays the duel mode against GameTest's local server. Each test puts rivals on the server with
 * Server.AddPlayer, opens the duel window with OpenPvp, and then requests a rival and fights
 * through the window, checking the ranks, score changes and the day's tries. Rival fixes the
 * rival's build, so a test decides which side's strength settles the duel. Server.EndSeason,
 * Server.Stop and Application.internetReachability set up the season reward, busy and offline
 * cases. The leaderboard test uses the UM_GameServiceManager singleton instead of the server.
 */
using SA.Common.Pattern;
using UnityEngine;
using Xunit;

public class OnlineTests : GameTest
{
    Popup_Pvp Pvp { get { return Scenes.Get<Popup_Pvp>(); } }
    PVPManager PM { get { return Scenes.Get<PVPManager>(); } }
    Popup_pvpResult Result { get { return Scenes.Get<Popup_pvpResult>(); } }
    Popup_PVPReward Reward { get { return Scenes.Get<Popup_PVPReward>(); } }

    /// <summary>
    /// Builds the rival's profile as JSON, with every mastery array eight zeros, no cosmetics, no
    /// pets, and only the attack and skill levels chosen; Rival(0, 300), for example, hits weakly
    /// but has level-300 skills.
    /// </summary>
    static string Rival(int atk, int skill)
    {
        string m = "[0,0,0,0,0,0,0,0]";
        return "{\"name\":\"Rival\",\"mastery_atk\":" + m + ",\"mastery_def\":" + m + ",\"mastery_skill\":" + m + ",\"Lv_atk\":" + atk
            + ",\"Lv_def\":0,\"Lv_skill\":" + skill + ",\"Cos_Helmet\":0,\"Cos_Tail\":0,\"Cos_Aura\":0,\"pet\":[]}";
    }

    // Opens the duel window (it uploads the build) and plays until the leaderboard is in.
    void OpenPvp()
    {
        // Deactivating first means the activation below happens again even when the window is
        // already open, so each call repeats the upload and the leaderboard load.
        Pvp.gameObject.SetActive(false);
        Pvp.gameObject.SetActive(true);
        PlayUntil(() => Pvp.readyObj.activeSelf, 5, "the leaderboard never showed");
    }

    // Enter → the rival's card → fight: plays until the duel is on the floor.
    void Fight()
    {
        Pvp.RequestRival();
        PlayUntil(() => Pvp.RivalPanel.activeSelf, 5, "the rival never showed");
        Pvp.StartPVP();
        // The duel is under way once the rival's object is active and the hero has finished
        // lifting onto the floor.
        PlayUntil(() => MC.EC.gameObject.activeSelf && !MC.isLifting, 15, "the duel never began");
    }

    [Fact]
    public void ADuelUploadsFightsTheRivalAndShowsTheScoreChange()
    {
        // The rival is on the server before the first upload, so the leaderboard lists it; the
        // other tests add it after StartGame but before OpenPvp, which is also early enough.
        Server.AddPlayer("r", Rival(0, 0));
        StartGame();
        // Attack level 300 against Rival(0, 0) makes the player the winner; the spec card later
        // shows it as "300".
        GM.Ascend_Atk_Lv = 300;
        OpenPvp();
        Assert.Equal("Rival", Pvp.rankers[0].nameLabel.text);
        Assert.Equal("Player", Pvp.rankers[1].nameLabel.text);
        // There are only two players on the board, so the third row shows "-" and the player's own
        // rank is 2.
        Assert.Equal("-", Pvp.rankers[2].nameLabel.text);
        Assert.Equal("2\n(100%)", Pvp.myrank.rankLabel.text);
        Assert.Equal("Player", Pvp.myrank.nameLabel.text);
        Assert.Equal("1000", Pvp.myrank.scoreLabel.text);
        Assert.Equal("Win : 0  /  Lose : 0  /  Streak : 0", Pvp.WLWS.text);
        Assert.Equal("(100/100)", Pvp.remainTry.text);
        Assert.True(Pvp.tryfree.activeSelf && !Pvp.trygem.activeSelf && !Pvp.tryLock.activeSelf);
        // Only the hours and minutes of the reset countdown are checked; the seconds are left
        // open.
        Assert.StartsWith("RESET\n6:23:", Pvp.resetTime.text);

        Pvp.RequestRival();
        // The enter button hides as soon as the request goes out, before the server has answered.
        Assert.False(Pvp.enterbtn.activeSelf);
        PlayUntil(() => Pvp.RivalPanel.activeSelf, 5, "the rival never showed");
        Assert.Equal("Rival", Pvp.rivalSpec.Name.text);
        Assert.Equal("Player", Pvp.userSpec.Name.text);
        Assert.Equal("300", Pvp.userSpec.cLv_atk.text);
        Assert.Equal("SCORE : 1000", Pvp.userSpec.Score.text);

        // The armor is read before the duel so the test can check, after the result is closed,
        // that the duel left it unchanged.
        string armor = GM.Armor.ToString();
        Pvp.StartPVP();
        Assert.True(MC.isPVP);
        PlayUntil(() => Result.gameObject.activeSelf, 20, "the duel never ended");
        Assert.False(Pvp.gameObject.activeSelf);
        Assert.Equal("Rival", UI.pvpname2.text);
        Assert.True(MC.EC.isDead);
        Assert.True(Result.winobj.activeSelf && !Result.loseobj.activeSelf);
        // A win moves the score from 1000 to 1016; the loss in the next test moves it from 1000 to
        // 984, the same 16 points down.
        Assert.Equal("1000 -> 1016", Result.Score.text);
        Assert.Equal("Win : 1  /  Lose : 0  /  Streak : 1", Result.WLWS.text);

        Result.OverPvp();
        PlayerLoop.Run(1);
        Assert.False(MC.isPVP);
        Assert.False(Result.gameObject.activeSelf);
        Assert.False(MC.EC.gameObject.activeSelf);
        Assert.Equal(armor, GM.Armor.ToString());
    }

    [Fact]
    public void TheRivalsSkillsCanWinAndARunOutClockSendsOneResultWithATieAsAWin()
    {
        StartGame();
        // Weak blows, strong skills: the skill level must drive the rival's skill damage.
        Server.AddPlayer("r", Rival(0, 300));
        OpenPvp();
        Fight();
        // Level-300 skills have to kill the hero within 8 simulated seconds, even though the
        // rival's attack level is 0.
        PlayUntil(() => Result.gameObject.activeSelf, 8, "the rival's skills never won");
        Assert.True(MC.isDead);
        Assert.True(Result.loseobj.activeSelf && !Result.winobj.activeSelf);
        Assert.Equal("1000 -> 984", Result.Score.text);
        Result.OverPvp();
        // This gives the closed result time to play out before the window is opened for the second
        // duel.
        PlayerLoop.Run(2);

        OpenPvp();
        Fight();
        // Setting the clock almost to zero ends the duel with neither side dead; the record then
        // reads one win after the loss, so the time-out counted as a win.
        UI.pvpTime = 0.01f;
        PlayUntil(() => Result.gameObject.activeSelf, 3, "the clock never ended the duel");
        Assert.Equal("OVER", UI.pvpRemainTimeLabel.text);
        Assert.True(Result.winobj.activeSelf);
        Assert.Equal("Win : 1  /  Lose : 1  /  Streak : 1", Result.WLWS.text);
    }

    [Fact]
    public void TriesAreFreeAbove90CostAGemDownTo1AndLockAt0()
    {
        StartGame();
        Server.AddPlayer("r", Rival(0, 0));
        OpenPvp();
        // Ten tries leave 90 of 100, and at 90 the next try already costs a gem. Trace: 100 − 10 =
        // 90, the gem try makes 89, and UseTries(89) brings it to 0.
        UseTries(10);
        OpenPvp();
        Assert.Equal("(90/100)", Pvp.remainTry.text);
        Assert.True(Pvp.trygem.activeSelf && !Pvp.tryfree.activeSelf);
        Pvp.RequestRival();
        PlayerLoop.Run(1);
        // With no gem the request opens the store instead of the rival card.
        Assert.True(UI.StorePanel.activeSelf, "no gem did not open the gem store");
        Assert.False(Pvp.RivalPanel.activeSelf);

        GM.AddGem(1);
        Pvp.RequestRival();
        PlayUntil(() => Pvp.RivalPanel.activeSelf, 5, "the rival never showed");
        Assert.Equal(0, (int)GM.Gem);

        UseTries(89);
        OpenPvp();
        Assert.Equal("(0/100)", Pvp.remainTry.text);
        Assert.True(Pvp.tryLock.activeSelf && !Pvp.trygem.activeSelf);
        GM.AddGem(1);
        Pvp.RequestRival();
        PlayerLoop.Run(1);
        // At 0 tries the request is refused: the enter button stays, no rival is shown, and the
        // one gem is kept.
        Assert.True(Pvp.enterbtn.activeSelf && !Pvp.RivalPanel.activeSelf);
        Assert.Equal(1, (int)GM.Gem);
    }

    // Rival requests without fighting, each using one of the day's tries.
    void UseTries(int n)
    {
        for (int i = 0; i < n; i++)
        {
            // Goes to PVPManager directly, so no rival card opens; each request is given a frame
            // before the next one.
            PM.RequestRival();
            PlayerLoop.Frame();
        }
        // Half a second lets the last replies arrive before the window is reopened to read the
        // count.
        PlayerLoop.Run(0.5f);
    }

    [Fact]
    public void OfflineShowsTheInternetPanelsAndNoRivalShowsPrepare()
    {
        StartGame();
        // Offline, opening the window shows the internet panel in place of the leaderboard.
        Application.internetReachability = NetworkReachability.NotReachable;
        Pvp.gameObject.SetActive(true);
        PlayerLoop.Run(1);
        Assert.True(Pvp.requireInternet.activeSelf);
        Assert.False(Pvp.readyObj.activeSelf);

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        OpenPvp();
        Assert.False(Pvp.requireInternet.activeSelf);
        Pvp.RequestRival();
        // With no other player on the server, the request ends on the prepare panel.
        PlayUntil(() => Pvp.prepareobj.activeSelf, 5, "no rival did not show the prepare panel");
        Assert.False(Pvp.RivalPanel.activeSelf);

        Server.AddPlayer("r", Rival(0, 0));
        Fight();
        // Cutting the connection during the duel and running the clock out shows the game-wide
        // internet panel, and the result popup never opens.
        Application.internetReachability = NetworkReachability.NotReachable;
        UI.pvpTime = 0.01f;
        PlayUntil(() => UI.RequireInternetPanel.activeSelf, 2, "an offline result did not ask for the internet");
        PlayerLoop.Run(1.5f);
        Assert.False(Result.gameObject.activeSelf);
    }

    [Fact]
    public void ASeasonRewardOpensOnUploadAndGetAddsTheGemsOnce()
    {
        StartGame();
        OpenPvp();
        // The first OpenPvp puts the player on the board; after the season ends, the next upload
        // brings the reward, with rank 1 and 300 gems as the only player.
        Server.EndSeason();
        OpenPvp();
        PlayUntil(() => Reward.gameObject.activeSelf, 2, "the reward never opened");
        Assert.Equal("1", Reward.lastRank.text);
        Assert.Equal("300", Reward.rankreward.text);

        Reward.GetBtn();
        // The get button hides at once, so the reward cannot be claimed twice while the request is
        // still in flight.
        Assert.False(Reward.getbtn.activeSelf);
        PlayUntil(() => !Reward.gameObject.activeSelf, 3, "the reward never closed");
        Assert.Equal(300, (int)GM.Gem);
        Assert.Equal("300", UI.GemLabel.text);

        // Opening the window again after the claim does not bring the reward back.
        OpenPvp();
        PlayerLoop.Run(1);
        Assert.False(Reward.gameObject.activeSelf);

        // The server refuses a second confirm: busy, and no gems.
        PM.ConfirmReward();
        PlayUntil(() => Pvp.busyobj.activeSelf, 5, "a refused confirm did not show busy");
        Assert.Equal(300, (int)GM.Gem);
    }

    [Fact]
    public void ARewardClaimedOfflineOrOnADownServerAddsNothingAndADownServerIsBusy()
    {
        StartGame();
        OpenPvp();
        Server.EndSeason();
        OpenPvp();
        PlayUntil(() => Reward.gameObject.activeSelf, 2, "the reward never opened");

        // An offline claim shows the reward's own internet panel and sends nothing.
        Application.internetReachability = NetworkReachability.NotReachable;
        Reward.GetBtn();
        PlayerLoop.Run(1);
        Assert.True(Reward.requireInternet.activeSelf);

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // With the server stopped, the claim fails into the busy panel, the popup stays open and
        // no gems are added.
        Server.Stop();
        Reward.GetBtn();
        PlayUntil(() => Reward.busyobj.activeSelf, 5, "a down server did not show busy");
        Assert.True(Reward.gameObject.activeSelf);
        Assert.Equal(0, (int)GM.Gem);

        // Hiding the busy panel makes sure the next busy comes from the rival request and not from
        // an earlier failure.
        Pvp.busyobj.SetActive(false);
        Pvp.RequestRival();
        PlayUntil(() => Pvp.busyobj.activeSelf, 5, "a failed rival request did not show busy");
        Assert.True(Pvp.enterbtn.activeSelf);
        Assert.False(Pvp.RivalPanel.activeSelf);
    }

    [Fact]
    public void TheLeaderboardShowsWhenSignedInElseItConnects()
    {
        StartGame();
        UM_GameServiceManager service = Singleton<UM_GameServiceManager>.Instance;
        UI.ShowLeaderboard();
        // When connected, the call shows exactly the "Highest_Floor" board.
        Assert.Equal(new[] { "Highest_Floor" }, service.ShownLeaderboards);

        // When disconnected, the call connects and shows no board, so the list still holds only
        // the first one.
        service.IsConnected = false;
        UI.ShowLeaderboard();
        Assert.True(service.IsConnected);
        Assert.Single(service.ShownLeaderboards);
    }
}
