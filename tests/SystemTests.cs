/*
 * Covers the system features: sound and battery-saving settings, cloud save and load through
 * Google Play saved games, localized labels, the back-key quit prompt, speed-hack handling,
 * external links, panel slides, the boss button and the battery icon. Helpers read mixer volumes,
 * answer the newest pop-up after checking its title and text, drop the Google Play connection, and
 * open the settings pop-up. Others build a framed localized label and read the saved floor from
 * the obscured prefs JSON. Several tests restart or return through the intro scene, then check
 * what was reloaded.
 */
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SystemTests : GameTest
{
    float Vol(string name)
    {
        float v;
        // Fails when the mixer parameter was never set, rather than returning a default.
        Assert.True(GM.Mixer.GetFloat(name, out v), name + " never set");
        return v;
    }

    // Presses a button of the newest pop-up, checking its title and text first.
    static void Answer(string title, string message, string button)
    {
        Assert.Equal(title + " / " + message, MNPopup.Last.Title + " / " + MNPopup.Last.Message);
        Assert.True(MNPopup.Last.Press(button), "no " + button + " button");
    }

    // The Google Play sign-in is lost (the start signs in through ThirdPartyManager).
    static void SignOut()
    {
        Object.DestroyImmediate(Object.FindObjectOfType<GooglePlayConnection>().gameObject);
    }

    Popup_Setting OpenSettings()
    {
        // Activating the pop-up and running one frame lets its setup fill the version label and
        // sprites.
        Popup_Setting setting = Scenes.Get<Popup_Setting>();
        setting.gameObject.SetActive(true);
        PlayerLoop.Frame();
        return setting;
    }

    [Fact]
    public void SettingsToggleTheSoundAndTheBatterySavingAndShowTheVersion()
    {
        StartGame();
        Popup_Setting setting = OpenSettings();
        Assert.Equal("Ver." + Application.version, setting.ver.text);
        Assert.Same(setting.music_on, setting.music.sprite);

        // SoundOnOff(true) toggles the music and false toggles the effects. A muted channel sits
        // at -80 dB, and a second call with true brings music back to 0 while effects stay muted.
        setting.SoundOnOff(true);
        PlayerLoop.Frame();
        Assert.Equal(-80f, Vol("BgmVol"));
        Assert.Same(setting.music_off, setting.music.sprite);
        setting.SoundOnOff(false);
        PlayerLoop.Frame();
        Assert.Equal(-80f, Vol("FxVol"));
        Assert.Same(setting.fx_off, setting.fx.sprite);
        setting.SoundOnOff(true);
        Assert.Equal(0f, Vol("BgmVol"));
        Assert.Equal(-80f, Vol("FxVol"));

        // Battery saving drops the target frame rate from 60 to 30 and shows the save panel and
        // icon; toggling again restores 60 and hides both.
        Assert.Equal(60, Application.targetFrameRate);
        UI.ChangeBatterySetting();
        PlayerLoop.Frame();
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(UI.savePanel.activeSelf && UI.saveIcon.activeSelf);
        Assert.Same(setting.save_on, setting.savebt.sprite);

        // Both settings outlast a restart.
        Restart();
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(UI.saveIcon.activeSelf);
        Assert.False(GM.FxOn);
        Assert.Equal(-80f, Vol("FxVol"));
        UI.ChangeBatterySetting();
        Assert.Equal(60, Application.targetFrameRate);
        Assert.False(UI.savePanel.activeSelf || UI.saveIcon.activeSelf);
    }

    [Fact]
    public void CloudSaveAsksConnectsSavesAndLoadRestoresTheSnapshotThroughTheIntro()
    {
        StartGame();
        Popup_Setting setting = OpenSettings();
        GM.Floor = 7;
        SignOut();
        // Without the connection the overwrite warning still comes first, then a Not Connected
        // notice, and no snapshot is written.
        setting.AskSave();
        Answer("WARNING", LocalizeManager.Instance.translate("cloud_overwrite"), "Yes");
        Answer("Google Play", "Not Connected", "Ok");
        Assert.Empty(GooglePlaySavedGamesManager.Snapshots);

        setting.AskSave();
        MNPopup.Last.Press("Yes");
        Answer("SAVE", "COMPLETE", "Ok");
        // The single snapshot holds the same JSON that the local save keeps under DataJson.
        Assert.Equal(ObscuredPrefs.GetString("DataJson", ""), Assert.Single(GooglePlaySavedGamesManager.Snapshots).stringData);
        Assert.False(MNP.PreloaderShown);

        // The local progress is changed and saved after the cloud save, so Load must bring back
        // floor 7 and the level-1 armor of 504.
        GM.Floor = 12;
        GM.Lv_Armor = 30;
        GM.statusInit();
        GM.Save();
        setting.Load();
        Assert.Equal(7, (int)GM.Floor);
        Assert.Equal("504", GM.Armor.ToString());
        Answer("LOAD", "COMPLETE", "Ok");
        // Ok on the LOAD pop-up reloads through the intro, which must lead back to the game with
        // the loaded floor shown.
        PlayUntil(() => SceneManager.GetActiveScene().name == Scenes.Intro, 2, "Ok did not go to the intro");
        PlayUntil(() => SceneManager.GetActiveScene().name == Scenes.Game, 20, "the game did not come back");
        PlayerLoop.Frame();
        Assert.Equal("7F", UI.CurrentFloor.text);
    }

    [Fact]
    public void CloudLoadWithoutAConnectionOrASnapshotFailsAndKeepsTheProgress()
    {
        StartGame();
        Popup_Setting setting = OpenSettings();
        // With no snapshot yet, Load fails. After a save, losing the connection makes it fail
        // again, and both failures leave floor and scene as they were.
        setting.Load();
        Answer("LOAD", "Failed", "Ok");
        setting.AskSave();
        MNPopup.Last.Press("Yes");
        Answer("SAVE", "COMPLETE", "Ok");
        GM.Floor = 5;
        SignOut();
        setting.Load();
        Answer("LOAD", "Failed", "Ok");
        Assert.Equal(5, (int)GM.Floor);
        Assert.Equal(Scenes.Game, SceneManager.GetActiveScene().name);
    }

    static Text Label(string id)
    {
        GameObject go = new GameObject("label");
        // The object is inactive while components are added, so Localization only starts on
        // reactivation, after its id and frame texts are set.
        go.SetActive(false);
        Text text = go.AddComponent<Text>();
        Localization l = go.AddComponent<Localization>();
        l.id = id;
        l.prependText = "<";
        l.appendText = ">";
        go.SetActive(true);
        return text;
    }

    static string LabelText(string id)
    {
        // Finds the scene's label named Label_ followed by the id.
        return GameObject.Find("Label_" + id).GetComponent<Text>().text;
    }

    [Fact]
    public void LabelsAndTextsAreEnglishAndAnUnknownIdShowsOnlyItsFrame()
    {
        StartGame();
        Assert.Equal("ATK ", LabelText("atk"));
        Assert.Equal("Hi! I'm the tower cat. Tap me!", UI.tutoTalk.text);
        // The def text carries a trailing space, kept inside the frame; an unknown id yields only
        // the prepend and append texts.
        Assert.Equal("<DEF >", Label("def").text);
        Assert.Equal("<>", Label("no_such_id").text);
    }

    [Fact]
    public void AKoreanDeviceGetsKoreanLabelsTextsAndReviewPrompt()
    {
        // The device language is set before the start so localization picks Korean; the finally
        // block restores English for later tests.
        Application.systemLanguage = SystemLanguage.Korean;
        try
        {
            StartGame();
            Assert.Equal("공격력 ", LabelText("atk"));
            Assert.Equal("안녕! 나는 탑 고양이야. 나를 눌러 봐!", UI.tutoTalk.text);
            ThirdPartyManager.instance.AskReview();
            Answer("캣 타워", "재밌다면 리뷰를 남겨주세요!", "그럴게요!!");
            // Pressing the prompt's button opens exactly one store URL.
            Assert.Equal("https://play.google.com/store/apps/details?id=com.example.cattower", Assert.Single(Application.OpenedUrls));
        }
        finally
        {
            Application.systemLanguage = SystemLanguage.English;
        }
    }

    int SavedFloor()
    {
        // Parses the local save JSON; its floor shows whether quitting saved.
        return JsonUtility.FromJson<CatData>(ObscuredPrefs.GetString("DataJson", "")).Floor;
    }

    [Fact]
    public void BackKeyAsksAndYesSavesAndQuitsWhileNoPlaysOn()
    {
        StartGame();
        GM.Floor = 9;
        string before = ObscuredPrefs.GetString("DataJson", "");
        Input.PressKey(KeyCode.Escape);
        PlayerLoop.Frame();
        // No leaves the save untouched, does not quit and closes the prompt. After a frame only
        // this one pop-up has ever been shown.
        Answer("Cat Tower", "Game Over?", "No");
        Assert.Equal(0, Application.QuitCount);
        Assert.Equal(before, ObscuredPrefs.GetString("DataJson", ""));
        PlayerLoop.Frame();
        Assert.Single(MNPopup.Shown);

        Input.PressKey(KeyCode.Escape);
        PlayerLoop.Frame();
        // Yes saves the current floor 9 and quits once.
        Answer("Cat Tower", "Game Over?", "Yes");
        Assert.Equal(1, Application.QuitCount);
        Assert.Equal(9, SavedFloor());
    }

    [Fact]
    public void ASpeedHackReloadsTheSaveAndTheIntroAndIsStillWatchedAfterwards()
    {
        StartGame();
        PlayerLoop.Pause(true);
        PlayerLoop.Pause(false);
        GM.Floor = 40;
        GM.Gem = 900;
        GM.Lv_Weapon = 40;
        GM.statusInit();
        // A reported speed hack reloads the save, discarding the unsaved floor, gems and weapon
        // level; Ok then goes through the intro back to the game.
        SpeedHackDetector.ReportCheat();
        Answer("SYSTEM", "Cheating Detected", "Ok");
        Assert.Equal(1, GM.Floor);
        Assert.Equal(0, (int)GM.Gem);
        // The damage follows the reloaded weapon level.
        Assert.Equal("30", GM.Damage.ToString());
        PlayUntil(() => SceneManager.GetActiveScene().name == Scenes.Intro, 2, "Ok did not go to the intro");
        PlayUntil(() => SceneManager.GetActiveScene().name == Scenes.Game, 20, "the game did not come back");
        PlayerLoop.Frame();
        Assert.Equal("1F", UI.CurrentFloor.text);
        Assert.Equal("0", UI.GemLabel.text);

        // A second report after the reload is handled the same way, so detection is still active.
        GM.Floor = 40;
        SpeedHackDetector.ReportCheat();
        Answer("SYSTEM", "Cheating Detected", "Ok");
        Assert.Equal(1, GM.Floor);
    }

    [Fact]
    public void LinksOpenTheCommunityTheStoreListingAndTheReviewPageOnYesOnly()
    {
        StartGame();
        // The community link and the review object each open one URL. No on the review prompt
        // opens nothing and Yes opens the store page, giving three URLs in this order.
        GameObject.Find("Community").GetComponent<OpenURL>().openurl();
        Scenes.Get<Review>().openurl();
        ThirdPartyManager.instance.AskReview();
        Answer("Cat Tower", "Are you Enjoy?", "No");
        ThirdPartyManager.instance.AskReview();
        MNPopup.Last.Press("Yes");
        Assert.Equal(new[] { "https://cafe.example/cattower", "https://play.google.com/store/apps/details?id=com.example.app",
            "https://play.google.com/store/apps/details?id=com.example.cattower" }, Application.OpenedUrls);
    }

    [Fact]
    public void PanelsSlideTheBossButtonFollowsTheBattleAndTheBatteryIconItsLevel()
    {
        StartGame();
        // OpenUpgrade toggles the upgrade menu. Opening slides it to 350 and moves the camera
        // holder to -2 within half a second; closing slides it back to 0.
        UI.OpenUpgrade();
        PlayerLoop.Run(0.5f);
        Assert.True(UI.isUpgradeOpen && UI.backDown.activeSelf);
        Assert.Equal(350f, UI.upgradeMenu.localPosition.y, 1);
        Assert.Equal(-2f, UI.CamMom.localPosition.y, 1);
        UI.OpenUpgrade();
        PlayerLoop.Run(0.5f);
        Assert.False(UI.isUpgradeOpen || UI.backDown.activeSelf);
        Assert.Equal(0f, UI.upgradeMenu.localPosition.y, 1);

        UI.OpenUpgrade();
        // HideUI closes an open upgrade menu, shows the block panel, and slides the top panel up
        // to 1500 and the bottom one down to -500.
        UI.HideUI();
        PlayerLoop.Run(0.6f);
        Assert.True(UI.blockPanel.activeSelf);
        Assert.False(UI.isUpgradeOpen);
        Assert.Equal(0f, UI.upgradeMenu.localPosition.y, 1);
        Assert.Equal(0f, UI.loadingCat.localPosition.y, 1);
        Assert.Equal(1500f, UI.toppanel.anchoredPosition.y, 1);
        Assert.Equal(-500f, UI.bottompanel.anchoredPosition.y, 1);
        // ShowUI does nothing during PVP, leaving the block panel up.
        MC.isPVP = true;
        UI.ShowUI();
        Assert.True(UI.blockPanel.activeSelf);
        MC.isPVP = false;
        UI.ShowUI();
        PlayerLoop.Run(0.6f);
        Assert.False(UI.blockPanel.activeSelf);
        Assert.Equal(0f, UI.toppanel.anchoredPosition.y, 1);
        Assert.Equal(0f, UI.bottompanel.anchoredPosition.y, 1);

        // ShowBossBtn turns a Boss state into BeforeBoss with only the boss button shown; in
        // Normal it shows the normal mob display instead.
        GM.Battle = BattleStatus.Boss;
        UI.ShowBossBtn();
        Assert.Equal(BattleStatus.BeforeBoss, GM.Battle);
        Assert.True(UI.BossButton.activeSelf);
        Assert.False(UI.NormalMob.activeSelf || UI.BossHP.activeSelf);
        GM.Battle = BattleStatus.Normal;
        UI.ShowBossBtn();
        Assert.False(UI.BossButton.activeSelf);
        Assert.True(UI.NormalMob.activeSelf);

        try
        {
            // At 15% battery the icon turns red with fill 0.15, and at 50% it is green; the
            // finally block resets the level to full for later tests.
            SystemInfo.batteryLevel = 0.15f;
            PlayerLoop.Frame();
            Assert.Equal(Color.red, UI.battery.color);
            Assert.Equal(0.15f, UI.battery.fillAmount);
            SystemInfo.batteryLevel = 0.5f;
            PlayerLoop.Frame();
            Assert.Equal(Color.green, UI.battery.color);
        }
        finally
        {
            SystemInfo.batteryLevel = 1f;
        }
    }
}
