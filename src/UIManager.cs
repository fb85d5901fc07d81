/*
 * Drives the game's HUD: it mirrors the manager's coin, gem, fish, floor, experience and buff
 * values into labels and gauges, switches the battle area between normal enemies, the boss button
 * and the boss health bar, and runs the step-based tutorial, the PvP timer and the periodic
 * cross-promotion reward. Awake finds the other scene objects and wraps handler methods in cached
 * delegates. OnEnable, which Unity runs after Awake, subscribes those delegates to EventManager
 * events, and OnDisable removes the same instances. Most screen changes arrive as events, while
 * LateUpdate polls every frame for the tutorial step, PvP health, boss health, buffs, the
 * promotion timer, the back key and the battery level.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using ScottGarland;

/// <summary>
/// Shared state lives mostly on GameManager (GM) and MyCharacter (MC); this component reads and
/// writes their flags rather than keeping its own copy of floor, battle or tutorial progress.
/// </summary>
public class UIManager : MonoBehaviour {
    public RectTransform bottomPanel;
    public CanvasScaler canvasScale;
    #region FPS

    public Fps fps;
    #endregion

    /// <summary>
    /// Anchored Y that the top panel and the PvP bar slide back to when they are brought into view.
    /// </summary>
    private float y;

    #region 리스너들
    /// <summary>
    /// Handler delegates are created once in Awake so that OnEnable and OnDisable register and
    /// remove the very same instances.
    /// </summary>
    private UnityEngine.Events.UnityAction pvpshowreward;
    private UnityEngine.Events.UnityAction pvpbusy;
    private UnityEngine.Events.UnityAction pvpprepare;
    private UnityEngine.Events.UnityAction notconnect;
    private UnityEngine.Events.UnityAction pvpshowresult;
    private UnityEngine.Events.UnityAction pvpstart;
    private UnityEngine.Events.UnityAction rereward;
    private UnityEngine.Events.UnityAction nogem;
    private UnityEngine.Events.UnityAction nocan;
    private UnityEngine.Events.UnityAction updateRes;
    private UnityEngine.Events.UnityAction updateCoin;
    private UnityEngine.Events.UnityAction updateKill;
    private UnityEngine.Events.UnityAction updateExp;
    #endregion
    #region Resource Labels
    public Text CoinLabel;
    public Text GemLabel;
    public Text FishLabel;
    #endregion

    #region floor Labels
    public Text CurrentFloor;
    public Text RemainKill;
    #endregion

    #region Sound
    public AudioSource audios;
    public AudioClip coin;
    public AudioClip Clear;
    #endregion
    #region Animation
    public Transform coinObj;
    public Image coinImg;
    public Transform ExpObj;
    public Image ExpImg;
    #endregion
    private GameManager GM;
    private MyCharacter MC;
    public Text CharacterLvLabel;
    public Image ChaLvGage;
    public GameObject NormalMob;
    public GameObject BossButton;
    public GameObject BossHP;
    public Text bossType;
    public GameObject RemainPointObj;
    public GameObject StorePanel;
    private Generator GR;
    public GameObject blockPanel;
    public GameObject lvMax;
    public GameObject vip;
    public GameObject[] sideBuffs;
    public Text[] sidebuffT;
    public float CPTime;
    public GameObject gift1;
    public GameObject gift2;
    private GetCoin getCoin;
    private HUDGen HG;
    private PVPManager PM;
    public GameObject NewAch;
    public GameObject RequireInternetPanel;
    public GameObject PVPRewardPanel;

    public GameObject busyPanel;
    public GameObject preparePanel;

    #region 튜토리얼
    public GameObject tuto;
    public RectTransform tutocat;
    public Text tutoTalk;
    public Transform talkbubble;
    #endregion
    public Text pvpname1;
    public Text pvpname2;
    public Image pvpHpBar1;
    public Image pvpHpBar2;
    public Image pvpHpBar11;
    public Image pvpHpBar22;
    public RectTransform pvpUI;
    public GameObject dock;
    public GameObject pvpwarn;
    public Text pvpRemainTimeLabel;
    public float pvpTime;
    public bool pvpING;
    public Transform[] tutotarget;
    public RectTransform Pointer;
    public GameObject rereObj;
    public GameObject DailyReward;
    /// <summary>
    /// Experience ratio the level gauge showed last time; ExpUpdate compares the new ratio against
    /// it to detect a level-up wrap.
    /// </summary>
    private float nhbefore;
    
    private void OnEnable() {
        // Multiplying by 1.0f forces float division: 2400x1080 gives 2.22, which is at least 2, so
        // the scaler leans toward width (0.4); 1920x1080 gives 1.78 and matches height fully (1).
        var ratio = Screen.height * 1.0f / Screen.width;
        if(ratio>=2) {
            canvasScale.matchWidthOrHeight = 0.4f;
        } else {
            canvasScale.matchWidthOrHeight = 1;
        }
        // These subscriptions rely on Awake having already built the delegates; a null delegate
        // here would register nothing useful.
        EventManager.StartListening(MyEvent.UpdateCoin, updateCoin);
        EventManager.StartListening(MyEvent.MonDead, updateKill);
        EventManager.StartListening(MyEvent.ExpUpdate, updateExp);
        EventManager.StartListening(MyEvent.UpdateRes, updateRes);
        EventManager.StartListening(MyEvent.NoGem, nogem);
        EventManager.StartListening(MyEvent.NoCan, nocan);
        EventManager.StartListening(MyEvent.ReReward, rereward);
        EventManager.StartListening(MyEvent.PVP_Start, pvpstart);
        EventManager.StartListening(MyEvent.PVP_Result, pvpshowresult);
        EventManager.StartListening(MyEvent.NotConnected, notconnect);
        EventManager.StartListening(MyEvent.PVP_busy, pvpbusy);
        EventManager.StartListening(MyEvent.PVP_Prepare, pvpprepare);
        EventManager.StartListening(MyEvent.PVP_ShowReward, pvpshowreward);
    }

    /// <summary>
    /// Unsubscribes every handler OnEnable added, so a disabled HUD stops reacting to game events.
    /// </summary>
    private void OnDisable() {
        EventManager.StopListening(MyEvent.UpdateCoin, updateCoin);
        EventManager.StopListening(MyEvent.MonDead, updateKill);
        EventManager.StopListening(MyEvent.ExpUpdate, updateExp);
        EventManager.StopListening(MyEvent.UpdateRes, updateRes);
        EventManager.StopListening(MyEvent.NoGem, nogem);
        EventManager.StopListening(MyEvent.NoCan, nocan);
        EventManager.StopListening(MyEvent.ReReward, rereward);
        EventManager.StopListening(MyEvent.PVP_Start, pvpstart);
        EventManager.StopListening(MyEvent.PVP_Result, pvpshowresult);
        EventManager.StopListening(MyEvent.NotConnected, notconnect);
        EventManager.StopListening(MyEvent.PVP_busy, pvpbusy);
        EventManager.StopListening(MyEvent.PVP_Prepare, pvpprepare);
        EventManager.StopListening(MyEvent.PVP_ShowReward, pvpshowreward);
    }
    
    private void Awake() {
        // Resolves the collaborators once; every later method assumes these references were found
        // in the scene.
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
        GR = FindObjectOfType<Generator>();
        PM = FindObjectOfType<PVPManager>();
        getCoin = FindObjectOfType<GetCoin>();
        HG = FindObjectOfType<HUDGen>();
        updateCoin = new UnityEngine.Events.UnityAction(LabelUpdate);
        updateKill = new UnityEngine.Events.UnityAction(KillFloorUpdate);
        updateExp = new UnityEngine.Events.UnityAction(ExpUpdate);
        updateRes = new UnityEngine.Events.UnityAction(ShowMyResource);
        nogem = new UnityEngine.Events.UnityAction(OpenGemStore);
        nocan = new UnityEngine.Events.UnityAction(OpenCanStore);
        rereward = new UnityEngine.Events.UnityAction(OpenRereward);
        pvpstart = new UnityEngine.Events.UnityAction(PvpStart);
        pvpshowresult = new UnityEngine.Events.UnityAction(pvpShowResult);
        notconnect = new UnityEngine.Events.UnityAction(RequireInternet);
        pvpbusy = new UnityEngine.Events.UnityAction(PVPBUSY);
        pvpprepare = new UnityEngine.Events.UnityAction(PVPPREPARE);
        pvpshowreward = new UnityEngine.Events.UnityAction(ShowPVPReward);
        // Starts with every PvP, error and reward panel hidden and the dock visible; CloseBtns
        // also hides the battle buttons until ShowBossBtn picks one.
        RemainPointObj.SetActive(false);
        dock.SetActive(true);
        pvpwarn.SetActive(false);
        pvpResultPanel.SetActive(false);
        RequireInternetPanel.SetActive(false);
        busyPanel.SetActive(false);
        preparePanel.SetActive(false);
        PVPRewardPanel.SetActive(false);
        pvpING = false;
        CloseBtns();
    }

    private void Start() {
        // Restarts the 300-second promotion timer that LateUpdate advances.
        CPTime = 0;
        CPShowObj.SetActive(false);
        SetFps();
        isUpgradeOpen = false;
        // Killing running tweens and then moving with zero duration snaps the upgrade menu and
        // camera holder to their closed positions at once.
        upgradeMenu.DOKill();
        upgradeMenu.DOLocalMoveY(0, 0);
        CamMom.DOKill();
        CamMom.DOLocalMoveY(0, 0);
        backDown.SetActive(false);
        // Any saved tutorial step other than 0 is treated as a finished tutorial, so LateUpdate's
        // tutorial block is skipped for the rest of the session.
        if((int)GM.Tutoprogress != 0) {
            GM.TutoComplete = true;
        }
        if(GM.TutoComplete) {
            dailyCheck();
        }
        if(GM.TutoComplete) {
            // Invoke looks the method up by its name string, so renaming ReCalTime would silently
            // stop this delayed call.
            Invoke("ReCalTime", 2);
        }
    }

    void ReCalTime() {
        GM.ReCalTime();
    }

    public void ShowLeaderboard() {
        ThirdPartyManager.instance.ShowLeaderboard();
    }

    void ShowPVPReward() {
        // The reward panel appears half a second after the event, through a name-based Invoke.
        Invoke("delayshopvpreward", 0.5f);
    }

    void delayshopvpreward() {
        PVPRewardPanel.SetActive(true);
    }

    /// <summary>
    /// Advances the tutorial without checking the current step; LateUpdate calls this right after
    /// acting on an even step so that the action runs only once.
    /// </summary>
    public void AddTutoNum() {
        GM.Tutoprogress = GM.Tutoprogress + 1;
        if(GM.TutoComplete) {
            HideTutoCat();
        }
    }

    void RequireInternet() {
        // PvP error panels are shown only while the character is in PvP; the event is ignored
        // otherwise.
        if(MC.isPVP) {
            RequireInternetPanel.SetActive(true);
        }
    }

    void PVPBUSY() {
        if(MC.isPVP) {
            busyPanel.SetActive(true);
        }
    }

    void PVPPREPARE() {
        if(MC.isPVP) {
            preparePanel.SetActive(true);
        }
    }

    #region 캣의 대답들

    /// <summary>
    /// 캣 튜토리얼 열기
    /// </summary>
    public void ShowTutoCat() {
        // The cat's button stays disabled until the talk bubble finishes: the bubble waits 1 s for
        // the cat to slide in from x=1000 and then scales up over 0.5 s, so the button is enabled
        // after about 1.5 s.
        tuto.GetComponent<Button>().interactable = false;
        tuto.SetActive(true);
        tutocat.DOKill();
        tutocat.DOAnchorPosX(1000, 0);
        tutocat.DOAnchorPosX(0, 1f).SetEase(Ease.OutBack);
        talkbubble.DOKill();
        talkbubble.localScale = Vector3.zero;
        talkbubble.DOScale(Vector3.one, 0.5f).SetDelay(1f).SetEase(Ease.OutBack).
        OnComplete(()=> {
            tuto.GetComponent<Button>().interactable = true;
        });
    }
    #endregion
    void PvpStart() {
        // Resets all four health bars to full and the timer to 60 seconds, slides the top panel
        // off to y=1500, and brings the PvP bar in after a 2-second delay; LateUpdate counts the
        // timer down only while pvpING is true.
        pvpING = true;
        pvpwarn.SetActive(true);
        dock.SetActive(false);
        pvpname1.text = PM.myUserData.name;
        pvpname2.text = PM.rivalresult.name;
        pvpUI.DOAnchorPosY(y, 0.5f).SetDelay(2);
        pvpHpBar1.fillAmount = 1;
        pvpHpBar11.fillAmount = 1;
        pvpHpBar2.fillAmount = 1;
        pvpHpBar22.fillAmount = 1;
        pvpTime = 60;
        pvpRemainTimeLabel.text = "60";
        toppanel.DOAnchorPosY(1500, 0.5f);
    }
    public void HideTutoCat() {
        // The tutorial object is deactivated only in the slide-out callback, so it stays visible
        // for the 0.5 s exit animation.
        tuto.GetComponent<Button>().interactable = false;
        talkbubble.DOKill();
        talkbubble.localScale = Vector3.one;
        talkbubble.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);
        tutocat.DOKill();
        tutocat.DOAnchorPosX(1000, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            tuto.SetActive(false);
        });
    }

    #region 포인터
    /// <summary>
    /// 포이터 보여주기
    /// </summary>
    /// <param name="target">포인터가 가리킬 타겟</param>
    public void ShowPointer(Transform target) {
        // Copies the target's world position once; the pointer does not follow the target if the
        // target moves afterward.
        Pointer.gameObject.SetActive(true);
        Pointer.position = target.position;
    }

    /// <summary>
    /// 포인터 숨기기
    /// </summary>
    public void HidePointer() {
        Pointer.gameObject.SetActive(false);
    }

    #endregion
    void OpenRereward() {
        rereObj.SetActive(true);
    }

    void dailyCheck() {
        // Shows the daily reward only when GM reports a new day. It is called from Start and at
        // the end of the tutorial, never while the tutorial is running.
        if(GM.isNewDay()) {
            DailyReward.SetActive(true);
        } else {
            DailyReward.SetActive(false);
        }
    }


    public void Init() {
        // Refreshes every resource, floor and experience label from GM and MC, restores both gift
        // icons from their saved flags, and turns off multi-touch input.
        ShowMyResource();
        CurrentFloor.text = GM.Floor.ToString() + "F";
        RemainKill.text = MC.remainEnemyN.ToString();
        ExpUpdate();
        gift1.SetActive(GM.Gift1);
        gift2.SetActive(GM.Gift2);
        Input.multiTouchEnabled = false;
    }

    void OpenGemStore() {
        StorePanel.SetActive(true);
        // The two store handlers differ only in the tab index passed to OpenTap: 2 for the NoGem
        // event and 1 for the NoCan event.
        StorePanel.GetComponent<Popup_Store>().OpenTap(2);
    }
    void OpenCanStore() {
        StorePanel.SetActive(true);
        StorePanel.GetComponent<Popup_Store>().OpenTap(1);
    }


    /// <summary>
    /// 보스 버튼 보여주기
    /// </summary>
    public void ShowBossBtn() {
        // Kills both scale tweens first so a new pop-in does not fight an unfinished one.
        // DOScale(0).From() animates from zero up to the current scale. A Boss state is downgraded
        // to BeforeBoss, which shows the boss button, and Normal shows the enemy display. Any
        // other status only kills the tweens.
        NormalMob.transform.DOKill();
        BossButton.transform.DOKill();
        if(GM.Battle.Equals(BattleStatus.Boss)) {
            GM.Battle = BattleStatus.BeforeBoss;
            NormalMob.SetActive(false);
            BossButton.SetActive(true);
            BossButton.transform.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
            BossHP.SetActive(false);
        } else if(GM.Battle.Equals(BattleStatus.BeforeBoss)) {
            NormalMob.SetActive(false);
            BossButton.SetActive(true);
            BossButton.transform.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
            BossHP.SetActive(false);

        }
        else if(GM.Battle.Equals(BattleStatus.Normal)) {
            NormalMob.transform.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
            NormalMob.SetActive(true);
            BossButton.SetActive(false);
            BossHP.SetActive(false);
        }
    }

    public void CloseBtns() {
        NormalMob.SetActive(false);
        BossButton.SetActive(false);
        BossHP.SetActive(false);
    }

    /// <summary>
    /// 몹이 죽을 때 층 표시 업데이트
    /// </summary>
    void KillFloorUpdate() {
        // Handles each monster death. On a normal floor it decrements the remaining count, clamped
        // at 0. When the count reaches 0, floors whose last digit is 3, 6 or 9 lead to a boss: for
        // example, floor 23 gives 23 % 10 = 3 and a boss, while floor 25 gives 5 and moves
        // straight on. In boss battle the floor clears only once the generator's enemy list is
        // empty.
        CurrentFloor.text = GM.Floor.ToString() + "F";
        if(GM.Battle.Equals(BattleStatus.Normal))
        {
            MC.remainEnemyN--;
            if(MC.remainEnemyN <= 0) {
                MC.remainEnemyN = 0;
            }
            RemainKill.text = MC.remainEnemyN.ToString();
            if(MC.remainEnemyN <= 0) {
                int newfloor = GM.Floor % 10;
                if (newfloor.Equals(3) || newfloor.Equals(6) || newfloor.Equals(9)) {
                    // A previous boss failure sends the player to the boss button instead of
                    // spawning the boss directly.
                    if(GM.isFail == false) {
                        GenBoss();
                    } else {
                        BeforeBoss();
                    }
                } else {

                    goNext();
                }
            }
        } else if(GM.Battle.Equals(BattleStatus.Boss)) {
            if (GR.Enemys.Count <= 0) {
                // Map type cycles through 0..9: from 9 it becomes 10 and wraps back to 0.
                GM.MapType = (GM.MapType + 1);
                if(GM.MapType > 9) {
                    GM.MapType = 0;
                }
                audios.PlayOneShot(Clear, 1);
                GM.isFail = false;
                goNext();
                // Clearing a boss always grants the first gift, and Random.value < 0.1 adds the
                // second gift about one time in ten. Both flags are saved on GM so that Init can
                // restore the icons.
                gift1.SetActive(true);
                GM.Gift1 = true;
                if(Random.value < 0.1f) {
                    gift2.SetActive(true);
                    GM.Gift2 = true;
                }
            }
        }
        
    }
    /// <summary>
    /// 보스 패배시 못가고 돌아가기
    /// </summary>
    void BeforeBoss() {
        // Puts the battle in the waiting-for-boss state and sets the remaining-kill counter to 1.
        GM.Battle = BattleStatus.BeforeBoss;
        NormalMob.SetActive(false);
        BossButton.SetActive(true);
        BossButton.transform.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        BossHP.SetActive(false);
        MC.remainEnemyN = 1;
    }
    /// <summary>
    /// 보스 나타나게
    /// </summary>
    public void GenBoss() {
        // Spawning is skipped while the character is lifting, waiting or dead, and nothing is
        // retried here. Otherwise the boss gauge starts at 0, LateUpdate eases it toward the
        // bosses' average health, and MC.StartBoss takes over.
        if(MC.isLifting) {
            ;   
        }
        else if(MC.isWait) {

        } else if(MC.isDead) {

        } else {
            BossGage.fillAmount = 0;
            GM.Battle = BattleStatus.Boss;
            NormalMob.SetActive(false);
            BossButton.SetActive(false);
            BossHP.SetActive(true);
            bossType.text = "BOSS (" + GM.BossSkill + ")";
            BossHP.transform.DOKill();
            BossHP.transform.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
            MC.StartBoss();
        }
       
    }

    /// <summary>
    /// 다음 단계
    /// </summary>
    void goNext() {
        // Random.Range with int bounds excludes the maximum, so the next boss skill is one of the
        // values 0 to 3, cast to BossSkill.
        GM.Battle = BattleStatus.Normal;
        GM.FullHP();
        GM.BossSkill = (BossSkill)Random.Range(0, 4);
        EventManager.TriggerEvent(MyEvent.NextFloor);
    }

    /// <summary>
    /// 경험 업데이트
    /// </summary>
    void ExpUpdate() {
        // Pulses the experience icon to 1.6x scale and fades it out, then fills the gauge to
        // current/next experience. A ratio below the previous one means a level-up: the gauge
        // fills to 1, resets to 0 and fills to the new value. For example, 0.9 followed by 0.2
        // animates 0.9→1, then 0→0.2.
        ExpObj.DOKill();
        ExpObj.localScale = Vector3.one;
        ExpObj.DOScale(Vector3.one * 1.6f, 0.5f);
        ExpImg.DOKill();
        ExpImg.DOFade(1, 0);
        ExpImg.DOFade(0, 0.5f);
        float nh = BigInteger.FloatDivde(GM.CharacterExpCurrent, GM.CharacterExpToNext);
        ChaLvGage.DOKill();
        if(nh < nhbefore) {
            ChaLvGage.DOFillAmount(1, 0.1f).OnComplete(() => {
                ChaLvGage.fillAmount = 0;
                ChaLvGage.DOFillAmount(nh, 0.1f);
            });
        } else {
            ChaLvGage.DOFillAmount(nh, 0.2f);
        }
        CharacterLvLabel.text = GM.CharacterLv.ToString();
        nhbefore = nh;
        // At character level 30 or higher the max-level marker is shown.
        if(GM.CharacterLv >= 30) {
            lvMax.SetActive(true);
        } else {
            lvMax.SetActive(false);
        }
    }

    /// <summary>
    /// 가지고 있는 자원 보여주기
    /// </summary>
    void ShowMyResource() {
        CoinLabel.text = GM.CurrentMoney();
        FishLabel.text = GM.CurrentFish();
        // Gem is cast to int and then to BigInteger so that it goes through the same ChangeMoney
        // formatting as the other resources.
        GemLabel.text = BigInteger.ChangeMoney((BigInteger)(int)GM.Gem);
    }

    /// <summary>
    ///Update coin amount
    /// </summary>
    void LabelUpdate()
    {
        // Pulses and fades the coin icon, plays the coin sound at half volume, and refreshes the
        // coin label.
        coinObj.DOKill();
        coinObj.localScale = Vector3.one;
        coinObj.DOScale(Vector3.one * 1.6f, 0.5f);
        coinImg.DOKill();
        coinImg.DOFade(1, 0);
        coinImg.DOFade(0, 0.5f);
        audios.PlayOneShot(coin, 0.5f);
        CoinLabel.text = GM.CurrentMoney();
        // If any upgrade is affordable, the up-arrow starts an endless yoyo bounce. The iscanup
        // flag keeps later coin events from restarting the bounce, and once nothing is affordable
        // the tween is killed and the arrow is reset.
        if (GM.Coin >= GM.ArmorCost || GM.Coin >= GM.DamageCost || GM.Coin >= GM.SkillDamageCost) {
            if(!iscanup) {
                iscanup = true;
                upicon.DOKill();
                upicon.localPosition = Vector3.zero;
                upicon.DOLocalMoveY(10, 1).From().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutBounce);
            }
        } else {
            iscanup = false;
            upicon.DOKill();
            upicon.localPosition = Vector3.zero;
        }
    }

    #region upgrade 창 올라오기 내려가기
    public Transform upicon;
    private bool iscanup;
    public bool isUpgradeOpen;
    public Transform CamMom;
    public RectTransform upgradeMenu;
    public RectTransform loadingCat;
    public GameObject backDown;
    /// <summary>
    /// 업그레이드 창 올라오고 내려가게
    /// </summary>
    public void OpenUpgrade() {
        // Toggles the upgrade sheet over 0.3 s. Opening moves the menu to local y 350, the loading
        // cat to 250 and the camera holder to -2, and shows the backDown object. Closing returns
        // all three to 0.
        var d = 0.3f;

            if (isUpgradeOpen) {
            upgradeMenu.DOKill();
            upgradeMenu.DOLocalMoveY(0, d);
            loadingCat.DOKill();
            loadingCat.DOLocalMoveY(0, d);
            CamMom.DOKill();
            CamMom.DOLocalMoveY(0, d);
            isUpgradeOpen = false;
            backDown.SetActive(false);
        } else {
            backDown.SetActive(true);
            CamMom.DOKill();
            CamMom.DOLocalMoveY(-2, d);
            upgradeMenu.DOKill();
            upgradeMenu.DOLocalMoveY(350, d);
            loadingCat.DOKill();
            loadingCat.DOLocalMoveY(250, d);
            isUpgradeOpen = true;
        }
    }

    /// <summary>
    /// 강제 업그레이드 창 내려가게
    /// </summary>

    public void CloseUpgrade() {
        // Closes the sheet regardless of its current state, so HideUI can call it safely whether
        // or not the sheet is open.
        var d = 0.3f;
        upgradeMenu.DOKill();
        upgradeMenu.DOLocalMoveY(0, d);
        loadingCat.DOKill();
        loadingCat.DOLocalMoveY(0, d);
        CamMom.DOKill();
        CamMom.DOLocalMoveY(0, d);
        isUpgradeOpen = false;
        backDown.SetActive(false);
    }
    #endregion

    /// <summary>
    /// UI 다시 내려놔서 못 누르게
    /// </summary>
    public RectTransform toppanel;
    public RectTransform bottompanel;
    public void ShowUI() {
        // ShowUI does nothing during PvP, so the PvP layout, with the top panel off-screen and the
        // dock hidden, is left in place.
        if(!MC.isPVP) {
            toppanel.DOAnchorPosY(y, 0.5f);
            dock.SetActive(true);
            bottompanel.DOAnchorPosY(0, 0.5f);
            blockPanel.SetActive(false);
            pvpUI.DOAnchorPosY(1500, 0.5f);
        }
        
    }
    public void HideUI() {
        // The block panel is raised before the panels slide away; the top panel goes to y=1500 and
        // the bottom panel to y=-500.
        blockPanel.SetActive(true);
        CloseUpgrade();
        toppanel.DOAnchorPosY(1500, 0.5f);
        bottompanel.DOAnchorPosY(-500, 0.5f);
    }
    #region FPS 설정
    public GameObject savePanel;
    public GameObject saveIcon;
    /// <summary>
    /// 어떤 FPS 쓸지 결정
    /// </summary>
    public void SetFps() {
        // Battery saving caps the frame rate at 30 instead of 60 and seeds the FPS display with
        // the same value as its starting average.
        if(GM.isSaveBattery) {
            savePanel.SetActive(true);
            saveIcon.SetActive(true);
            Application.targetFrameRate = 30;
            fps.fps = 30;
            fps.currentAverageFps = 30;
        } else {
            savePanel.SetActive(false);
            saveIcon.SetActive(false);
            Application.targetFrameRate = 60;
            fps.fps = 60;
            fps.currentAverageFps = 60;
        }
    }
    public Image battery;
    private float b;

    public void ChangeBatterySetting() {
        // Flips the saved setting and applies it at once through SetFps.
        GM.isSaveBattery = !GM.isSaveBattery;
        SetFps();
    }
    #endregion
    bool b2;
    public Image BossGage;
    float bosshp;
    float h2;
    public GameObject CPShowObj;
    int cpN;
    /// <summary>
    /// 크로스프로모션 하는 인터스티셜
    /// </summary>
    public void ShowCP() {
        // The first call in this component's lifetime shows the cross-promotion ad. Later calls
        // show an interstitial unless ads are skipped. Every call hides the promotion object,
        // restarts its 300-second timer, and pays out 5 to 9 coin pickups with a HUD popup worth
        // ten times the monster coin value.
        if(cpN.Equals(0)) {
            Percent.CrossPromotion.showAds();
            cpN = 1;
        } else {
            if(!GM.skipAds) {
                ThirdPartyManager.instance.ShowInterstitial();
            }
        }
        CPTime = 0;
        CPShowObj.SetActive(false);
        getCoin.GenCoin(CPShowObj.transform.position, Random.Range(5, 10), GM.MonCoin * 10);
        HG.GenHUD(GM.MonCoin * 10, CPShowObj.transform.position, HudType.COIN);
    }

    public GameObject Panel_Reward;
    public Popup_Reward PR;
    public GameObject skipadsIcon;
    private float tutoT;
    /// <summary>
    /// 선물 보상 지급 팝업 열기
    /// </summary>
    public void ShowRewardPanel(bool isCoin) {
        // A coin gift initializes the popup with 0; the other gift picks 1 or 2, since the int
        // Random.Range excludes 3. Each path clears only its own gift icon and flag.
        Panel_Reward.SetActive(true);
        if(isCoin) {
            PR.Init(0);
            gift1.SetActive(false);
            GM.Gift1 = false;
        } else {
            PR.Init(Random.Range(1, 3));
            gift2.SetActive(false);
            GM.Gift2 = false;
        }
    }


    
    
    /// <summary>
    /// 보상받을 수 있는 업적 계산
    /// </summary>
    private int canAch() {
        // Counts the achievements whose reward can be collected; LateUpdate shows the
        // new-achievement badge when the count is above zero.
        int balance = 0;
        for (int i = 0; i < GM.AchieveCanGet.Length; i++) {
            if (GM.AchieveCanGet[i]) {
                balance++;
            }
        }
        return balance;
    }
    #region tuto

    public void AddTutoNum(int CurrnetNum) {
        // Advances only when the caller names the current step. For example, at progress 5 a call
        // with 5 moves the tutorial to 6, while a repeated call with 5 does nothing. This keeps
        // repeated or stale button presses from skipping steps.
        if (GM.TutoComplete == false && GM.Tutoprogress.Equals(CurrnetNum))
        {
            GM.Tutoprogress = GM.Tutoprogress + 1;
        }
    }

    public void pvpSendResult() {
        // A tie in health counts as a win because the comparison is >=.
        if(MC.h >= MC.EC.h) {
            PM.SendResultWin();
        }else {
            PM.SendResultLose();
        }
    }

    public GameObject pvpResultPanel;
    void pvpShowResult() {
        // The result panel opens one second after the result event, through a name-based Invoke.
        Invoke("DelayShowPvp", 1);
    }
    void DelayShowPvp() {
        pvpResultPanel.SetActive(true);
    }

    public void ShowAscendTuto() {
        // The text is set before the cat slides in, so the bubble already shows the localized line
        // when it appears.
        tutoTalk.text = LocalizeManager.Instance.translate("tuto_8");
        ShowTutoCat();
    }
    #endregion

    void LateUpdate() {


        #region 튜토리얼 진행
        // Tutorial state machine. Each even step performs its display action and advances to the
        // next odd step. Odd steps only wait for a UI button to call AddTutoNum(int). Step 14
        // moves the progress to 15 and marks the tutorial complete.
        if (GM.TutoComplete == false) {
            if (GM.Tutoprogress.Equals(0)) {
                ShowTutoCat();
                tutoTalk.text = LocalizeManager.Instance.translate("tuto_1");
                AddTutoNum();
            }
            else if (GM.Tutoprogress.Equals(1)) {
                //캣터치
            }
            else if (GM.Tutoprogress.Equals(2)) {
                if(tuto.activeSelf == false) {
                    ShowTutoCat();
                }
                tutoTalk.text = LocalizeManager.Instance.translate("tuto_2");
                AddTutoNum();
            }
            else if (GM.Tutoprogress.Equals(3)) {
                //캣 넉백
            }
            else if (GM.Tutoprogress.Equals(4)) {
                HideTutoCat();
                ShowPointer(tutotarget[1]);
                AddTutoNum();
            }
            else if (GM.Tutoprogress.Equals(5)) {
                //업그레이드 누르기
            } else if (GM.Tutoprogress.Equals(6)) {
                HidePointer();
                ShowTutoCat();
                tutoTalk.text = LocalizeManager.Instance.translate("tuto_3");
                AddTutoNum();
            }else if (GM.Tutoprogress.Equals(7)) {
                //업그레이드 탭 누르기
            } else if (GM.Tutoprogress.Equals(8)) {
                HideTutoCat();
                ShowPointer(tutotarget[2]);
                AddTutoNum();
            }
            else if (GM.Tutoprogress.Equals(9)) {
                //무기 업그레이드 누르기
            }
            else if (GM.Tutoprogress.Equals(10)) {
                HidePointer();
                ShowTutoCat();
                tutoTalk.text = LocalizeManager.Instance.translate("tuto_5");
                AddTutoNum();
            }
            else if (GM.Tutoprogress.Equals(11)) {
                //닫기 누르기
            }
            else if (GM.Tutoprogress.Equals(12)) {
                HideTutoCat();
                ShowPointer(tutotarget[3]);
                AddTutoNum();
            }
            else if (GM.Tutoprogress.Equals(13)) {
                //버튼 누르기
            }
            else if (GM.Tutoprogress.Equals(14)) {
                HidePointer();
                AddTutoNum();
                GM.TutoComplete = true;
                dailyCheck();
                Debug.Log("튜토리얼 종료");
            }
        }
        #endregion

        #region PVP 진행
        if (MC.isPVP) {
            // The front bars jump straight to the current health, while the second pair eases
            // toward it at Lerp factor deltaTime*2, leaving a trailing damage bar.
            pvpHpBar1.fillAmount = MC.h;
            pvpHpBar2.fillAmount = MC.EC.h;
            pvpHpBar11.fillAmount = Mathf.Lerp(pvpHpBar11.fillAmount, MC.h, Time.deltaTime * 2);
            pvpHpBar22.fillAmount = Mathf.Lerp(pvpHpBar22.fillAmount, MC.EC.h, Time.deltaTime * 2);

            // The timer runs only while nobody is lifting or dead. When it reaches 0 the label
            // shows "OVER" and the result is sent, and clearing pvpING ensures it is sent just
            // once.
            if (MC.isLifting == false && MC.isDead == false && MC.EC.isDead == false) {
                if (pvpING) {
                    if (pvpTime <= 0) {
                        pvpTime = 0;
                        pvpRemainTimeLabel.text = "OVER";
                        pvpSendResult();
                        Debug.Log("Over");
                        pvpING = false;
                    } else {
                        pvpTime -= Time.deltaTime;
                        // Shows whole seconds rounded down, so 59.7 seconds displays as "59".
                        pvpRemainTimeLabel.text = Mathf.FloorToInt(pvpTime).ToString();
                    }
                }
            } else {
                // Lifting resets the clock to a full 60 seconds. A death while the match is
                // running ends it and sends the result once.
                if (MC.isLifting) {
                    pvpTime = 60;
                    pvpRemainTimeLabel.text = "60";
                } else {
                    if (pvpING) {
                        pvpING = false;
                        pvpSendResult();
                    }
                }
            }
        }
        #endregion

        skipadsIcon.SetActive(GM.skipAds);
        RemainPointObj.SetActive(GM.RemainMasteryPoint() > 0);
        if(GM.Battle.Equals(BattleStatus.Boss)) {
            // The boss gauge shows the average health of all Boss objects, found again each frame;
            // two bosses at 1.0 and 0.4 give 0.7. With no bosses found, the gauge keeps its last
            // value.
            Boss[] B = FindObjectsOfType<Boss>();
            bosshp = 0;
            for(int i = 0; i < B.Length; i++) {
                bosshp += B[i].h;
            }
            if(B.Length > 0) {
                h2 = bosshp / B.Length;
                BossGage.fillAmount = Mathf.Lerp(BossGage.fillAmount, h2, Time.deltaTime * 5);
            }   
        } else {
            BossHP.SetActive(false);
        }
        
        vip.SetActive(GM.isVIP);
        // Buff indices line up across sideBuffs, sidebuffT and RemainBuffTime: 0 is speed, 1 is
        // attack and 2 is coin. A timer label is refreshed only while its buff is active.
        sideBuffs[0].SetActive(MC.isBuffSpeed);
        sideBuffs[1].SetActive(MC.isBuffAtk);
        sideBuffs[2].SetActive(MC.isBuffCoin);
        if(MC.isBuffSpeed) {
            sidebuffT[0].text = GM.RemainBuffTime(0);
        }
        if(MC.isBuffAtk) {
            sidebuffT[1].text = GM.RemainBuffTime(1);
        }
        if (MC.isBuffCoin) {
            sidebuffT[2].text = GM.RemainBuffTime(2);
        }
        // The promotion timer advances only while the promotion object is hidden. Dividing
        // deltaTime by timeScale makes it count real seconds, and skipping zero deltaTime avoids
        // 0/0 when the game is paused. After 300 seconds the object appears.
        if(!CPShowObj.activeInHierarchy) {
            if(CPTime < 300) {
                if(Time.deltaTime != 0 ) {
                    CPTime += Time.deltaTime / Time.timeScale;
                }
            } else {
                CPShowObj.SetActive(true);
            }
        }
        NewAch.SetActive(canAch() > 0);
        #region 백키로 게임 끄기
        // The back key opens a native popup; choosing Yes saves the game before quitting.
        if (Input.GetKeyUp(KeyCode.Escape)) {
            MNPopup popup = new MNPopup("Cat Tower", "Game Over?");
            popup.AddAction("No", delegate () { Debug.Log("close"); });
            popup.AddAction("Yes", delegate () { GM.Save();Application.Quit(); });
            popup.AddDismissListener(delegate () { Debug.Log("dismiss listener"); });
            popup.Show();
            
        }
        #endregion
        // Unity reports the battery level from 0 to 1, or -1 when it is unavailable. Levels above
        // 0.2 show green, and anything else, including -1, shows red.
        b = SystemInfo.batteryLevel;
        battery.fillAmount = b;
        if(b > 0.2f) {
            battery.color = Color.green;
        } else {
            battery.color = Color.red;
        }
        
    }
}
