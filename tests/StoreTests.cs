/*
 * Exercises the in-game store and reward pop-ups: gem trades for coins and cans, paid gem packs
 * gated by billing and receipt checks, no-ads, VIP and the all-up purchase, restore, gift videos
 * and the cross-promotion button. OpenStore starts a game with a chosen gem count and opens the
 * store panel. Buy simulates one in-app purchase through flags on the purchase manager and the
 * receipt server, then returns the pop-up it raised, if any. Coin deal prices are checked against
 * TopCost, the upgrade cost at the highest of the three gear levels.
 */
using ScottGarland;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
    Popup_Store OpenStore(int gems)
    {
        // The gems are set after StartGame, which loads the save; one frame then lets the opened
        // panel run its setup.
        StartGame();
        GM.Gem = gems;
        UI.StorePanel.SetActive(true);
        PlayerLoop.Frame();
        return Scenes.Get<Popup_Store>();
    }

    // The store's button: the test's own call says whether the billing is paid and the receipt check agrees.
    MNPopup Buy(string product, bool paid, bool verified)
    {
        UM_InAppPurchaseManager.TestPaysNextPurchase = paid;
        Server.ReceiptsValid = verified;
        // Comparing the pop-up count before and after tells whether this purchase raised a new
        // one; null means it showed none.
        int shown = MNPopup.Shown.Count;
        Scenes.Get<Popup_Store>().Buy_IAP(product);
        // Half a second lets the purchase flow finish before the preloader is checked.
        PlayerLoop.Run(0.5f);
        Assert.False(MNP.PreloaderShown, "the loading preloader stayed up");
        return MNPopup.Shown.Count > shown ? MNPopup.Last : null;
    }

    BigInteger TopCost()
    {
        // For example, weapon 3, armor 7 and hood 5 price from UpgradeCost(7).
        return GM.UpgradeCost(System.Math.Max((int)GM.Lv_Weapon, System.Math.Max((int)GM.Lv_Armor, (int)GM.Lv_Hood)));
    }

    [Fact]
    public void GemsBuyCoinsAndCansAtEachDealsPrice()
    {
        Popup_Store store = OpenStore(380);
        store.OpenTap(1);
        BigInteger top = TopCost();
        // Deal i gives times[i] × TopCost coins for coinPrice[i] gems, or cans[i] cans for
        // canPrice[i] gems. All six together cost 10+30+100+10+30+200 = 380 gems, which is why the
        // store opens with exactly 380 and the gem label ends at 0.
        int[] times = { 3, 20, 400 }, coinPrice = { 10, 30, 100 }, cans = { 1, 5, 50 }, canPrice = { 10, 30, 200 };
        int gems = 380, can = 0;
        BigInteger coin = GM.Coin;
        for (int i = 0; i < 3; i++)
        {
            // The label shows the coin amount in the ChangeMoney short form.
            Assert.Equal((top * times[i]).ChangeMoney(), store.GemToCoinLabel[i].text);
            store.GemtoCoin(i);
            gems -= coinPrice[i];
            coin += top * times[i];
            Assert.Equal(coin.ToString(), GM.Coin.ToString());
            store.GemtoCan(i);
            gems -= canPrice[i];
            can += cans[i];
            Assert.Equal(can, (int)GM.Can);
            Assert.Equal(gems, (int)GM.Gem);
        }
        // A frame lets the HUD labels refresh from the new balances.
        PlayerLoop.Frame();
        Assert.Equal("0", UI.GemLabel.text);
        Assert.Equal(GM.CurrentMoney(), UI.CoinLabel.text);
        // Cans total 1 + 5 + 50 = 56.
        Assert.Equal("56", store.CanLabel.text);
    }

    [Fact]
    public void TooFewGemsChangeNothingAndCoinDealsFollowTheCostliestUpgrade()
    {
        Popup_Store store = OpenStore(0);
        int[] price = { 10, 30, 100, 10, 30, 200 };
        for (int i = 0; i < 6; i++)
        {
            // One gem short of each price: the trade must be refused, with gems, coins and cans
            // unchanged.
            GM.Gem = price[i] - 1;
            string coin = GM.Coin.ToString();
            if (i < 3) store.GemtoCoin(i);
            else store.GemtoCan(i - 3);
            Assert.Equal(price[i] - 1, (int)GM.Gem);
            Assert.Equal(coin, GM.Coin.ToString());
            Assert.Equal(0, (int)GM.Can);
        }
        // Whichever of armor, hood and weapon is highest sets the price.
        for (int i = 0; i < 3; i++)
        {
            GM.Lv_Armor = i == 0 ? 40 : 1;
            GM.Lv_Hood = i == 1 ? 40 : 1;
            GM.Lv_Weapon = i == 2 ? 40 : 1;
            // OpenTap refreshes the labels after the levels change; the middle deal, worth 20
            // times the cost, is read.
            store.OpenTap(1);
            Assert.Equal((GM.UpgradeCost(40) * 20).ChangeMoney(), store.GemToCoinLabel[1].text);
        }
    }

    [Fact]
    public void AGemPackIsGrantedOnlyWhenPaidAndTheReceiptIsVerified()
    {
        OpenStore(0);
        // Billing refused: no gems, no receipt sent to the server, and the loading preloader was
        // raised under this title and text.
        Assert.Null(Buy("cat_gem1", false, true));
        Assert.Equal(0, (int)GM.Gem);
        Assert.Empty(Server.Receipts);
        Assert.Contains("SYSTEM / LOADING", MNP.Preloaders);

        Assert.Equal("Purchase Success", Buy("cat_gem1", true, true).Message);
        Assert.Equal(100, (int)GM.Gem);
        // The receipt sent for checking names the product.
        Assert.Contains("\"productId\":\"cat_gem1\"", Server.Receipts[0]);
        PlayerLoop.Frame();
        Assert.Equal("100", UI.GemLabel.text);

        // The granted gems survive a reload from the save.
        Restart();
        Assert.Equal(100, (int)GM.Gem);
    }

    [Fact]
    public void AnUnverifiedOrderGrantsNothingEachPurchaseGrantsOnceAndNoVerdictStillGrants()
    {
        OpenStore(0);
        // A refused receipt leaves the paid order ungranted with its own message, and an unpaid
        // order shows no pop-up at all.
        Assert.Equal("Unverified Order", Buy("cat_gem2", true, false).Message);
        Assert.Equal(0, (int)GM.Gem);
        Assert.Null(Buy("cat_gem2", false, true));
        Assert.Equal(0, (int)GM.Gem);

        Buy("cat_gem2", true, true);
        Buy("cat_gem2", true, true);
        // Two paid purchases of cat_gem2 add 600, so each grants 300 once, with nothing carried
        // over from the refused attempts.
        Assert.Equal(600, (int)GM.Gem);

        // A receipt check that cannot be reached gives no verdict: the paid order is granted anyway.
        Server.Stop();
        Assert.Equal("Purchase Success", Buy("cat_gem1", true, false).Message);
        // cat_gem1 grants 100, taking 600 to 700.
        Assert.Equal(700, (int)GM.Gem);
    }

    [Fact]
    public void NoAdsVipAndAllUpGrantTheirGoods()
    {
        Popup_Store store = OpenStore(0);
        store.OpenTap(0);
        // No-ads sets skipAds and, after a frame, shows its lock object in the store.
        Buy("cat_noads", true, true);
        PlayerLoop.Frame();
        Assert.True(GM.skipAds);
        Assert.True(store.noadsLock.activeSelf);

        Buy("cat_gem6", true, true);
        PlayerLoop.Frame();
        // cat_gem6 grants 8000 gems plus VIP status and its HUD mark.
        Assert.Equal(8000, (int)GM.Gem);
        Assert.True(GM.isVIP);
        Assert.True(UI.vip.activeSelf);

        MC.ascendPanel.SetActive(true);
        Popup_Ascend ascend = Scenes.Get<Popup_Ascend>();
        // AllUP goes through billing, so the next purchase is marked paid; it raises all four
        // ascend levels to 10, and the panel shows Lv.10 and a +100% bonus.
        UM_InAppPurchaseManager.TestPaysNextPurchase = true;
        ascend.AllUP();
        PlayerLoop.Run(0.5f);
        Assert.Equal(new[] { 10, 10, 10, 10 }, new[] { (int)GM.Ascend_Atk_Lv, (int)GM.Ascend_Skill_Lv, (int)GM.Ascend_Armor_Lv, (int)GM.Ascend_Coin_Lv });
        Assert.Equal("Lv.10", ascend.catupLabel[3].text);
        Assert.Equal("+100%", ascend.currentUp[0].text);
    }

    [Fact]
    public void RestoreFindsOnlyWhatTheStoreAccountOwns()
    {
        Popup_Store store = OpenStore(0);
        // With nothing owned, Restore reports none and leaves no preloader up.
        store.Restore();
        Assert.Equal("You don't have Restore Items", MNPopup.Last.Message);
        Assert.False(MNP.PreloaderShown);
        Assert.True(MNPopup.Last.Press("Ok"));
        Assert.False(GM.skipAds);

        // Paid, but the receipt check refused it: Restore gives the no-ads back from the store account.
        Buy("cat_noads", true, false);
        Assert.False(GM.skipAds);
        store.Restore();
        Assert.Equal("Restore Complete", MNPopup.Last.Message);
        // The no-ads is applied only when Ok is pressed on the Restore pop-up.
        Assert.False(GM.skipAds);
        MNPopup.Last.Press("Ok");
        Assert.True(GM.skipAds);
    }

    [Fact]
    public void GiftVideoPaysTheFullRewardAfterTheCloseAndClosingPaysATenth()
    {
        StartGame();
        GM.Gift1 = true;
        UI.gift1.SetActive(true);
        // Opening the reward panel with true consumes gift 1, clearing the flag and its HUD
        // button; the offer is MonCoin × 100 coins.
        UI.ShowRewardPanel(true);
        Popup_Reward pr = Scenes.Get<Popup_Reward>();
        PlayerLoop.Frame();
        Assert.True(pr.gameObject.activeSelf);
        Assert.False(UI.gift1.activeSelf);
        Assert.False(GM.Gift1);
        BigInteger full = GM.MonCoin * 100;
        Assert.Equal(full.ChangeMoney(), pr.coinLabel.text);
        Assert.True(pr.noads.activeSelf);

        BigInteger coin = GM.Coin;
        // A second ShowVideo while the first is pending plays no second video. No coins are paid
        // and the time scale stays 1 until a second of play closes the video, which pays the full
        // reward and hides the panel.
        pr.ShowVideo();
        pr.ShowVideo();
        Assert.Equal(1, IronSource.Agent.RewardedVideosShown);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(coin.ToString(), GM.Coin.ToString());
        PlayerLoop.Run(1);
        Assert.False(pr.gameObject.activeSelf);
        Assert.Equal((coin + full).ToString(), GM.Coin.ToString());

        UI.ShowRewardPanel(true);
        PlayerLoop.Frame();
        // Closing without the video pays a tenth, MonCoin × 10.
        pr.Close();
        PlayerLoop.Run(1);
        Assert.False(pr.gameObject.activeSelf);
        Assert.Equal((coin + full + GM.MonCoin * 10).ToString(), GM.Coin.ToString());
        Assert.Equal(GM.CurrentMoney(), UI.CoinLabel.text);
    }

    [Fact]
    public void TheOtherGiftPaysACanOrGemsAndNoAdsSkipsTheVideo()
    {
        StartGame();
        GM.skipAds = true;
        Popup_Reward pr = Scenes.Get<Popup_Reward>();
        // With false the panel offers a can or gems instead of coins. Exactly one of the two
        // reward types is shown, and a gem offer lies from 3 to 10.
        UI.ShowRewardPanel(false);
        PlayerLoop.Frame();
        Assert.False(pr.noads.activeSelf);
        Assert.False(pr.rewardtype[0].activeSelf);
        bool can = pr.rewardtype[1].activeSelf;
        Assert.NotEqual(can, pr.rewardtype[2].activeSelf);
        int gem = can ? 0 : int.Parse(pr.gemLabel.text);
        if (!can) Assert.InRange(gem, 3, 10);
        // With skipAds set, the no-ads hint is hidden and ShowVideo pays without showing a
        // rewarded video.
        pr.ShowVideo();
        PlayerLoop.Run(1);
        Assert.Equal(0, IronSource.Agent.RewardedVideosShown);
        Assert.False(pr.gameObject.activeSelf);
        Assert.Equal(can ? 1 : 0, (int)GM.Can);
        Assert.Equal(gem, (int)GM.Gem);
    }

    [Fact]
    public void ThePromotionButtonComesAfter300RealSecondsAndShowCPPays()
    {
        StartGame();
        GM.buffTime_speed = 10;
        // The speed buff runs the game at 1.5× time scale, while CPTime counts real seconds: 2
        // played seconds add about 2, not 3.
        PlayerLoop.Run(2);
        Assert.Equal(1.5f, Time.timeScale);
        Assert.InRange(UI.CPTime, 1.9f, 2.1f);
        Assert.False(UI.CPShowObj.activeSelf);
        // From 299, another 1.1 seconds crosses 300 and shows the promotion button.
        UI.CPTime = 299;
        PlayerLoop.Run(1.1f);
        Assert.True(UI.CPShowObj.activeSelf);

        BigInteger coin = GM.Coin;
        // ShowCP hides the button, resets the timer, shows the promotion once and pays MonCoin ×
        // 10. A repeat call does not show it again; by then one interstitial has been shown, and
        // with skipAds no further one is.
        UI.ShowCP();
        Assert.False(UI.CPShowObj.activeSelf);
        Assert.Equal(0f, UI.CPTime);
        Assert.Equal(1, Percent.CrossPromotion.ShowCount);
        Assert.Equal((coin + GM.MonCoin * 10).ToString(), GM.Coin.ToString());
        UI.ShowCP();
        Assert.Equal(1, Percent.CrossPromotion.ShowCount);
        Assert.Equal(1, IronSource.Agent.InterstitialsShown);
        GM.skipAds = true;
        UI.ShowCP();
        Assert.Equal(1, IronSource.Agent.InterstitialsShown);
    }
}
