/*
 * Connects the game to outside services at startup: analytics, Facebook, game services, in-app
 * purchases, IronSource ads and a PercentTracker. A rewarded video stores the requested RewardType
 * in currentReward and passes it to Reward when the ad closes. Reward sets a GameManager buff or
 * raises an event, then saves and logs the view. A purchase runs through Purchase,
 * OnPurchaseFlowFinishedAction and then the PostReceipt coroutine, which posts the Google receipt
 * to a validation server and calls inappResult to grant items. PostReceipt sets purchaseAmount,
 * currency and isValid before inappResult reads them, so that order must hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using Firebase.Analytics;
using Syrarel.Firebase;
using Percent.Event;
using SA.Analytics.Google;
using SA.Common.Pattern;

#pragma warning disable

using UnityEngine;

public class ThirdPartyManager : MonoBehaviour
{
    /// <summary>
    /// Added as a component in Init, so it stays null until Awake has run on the first instance;
    /// the ad and purchase callbacks call it without a null check.
    /// </summary>
    private PercentTracker tracker;

    // Singleton pattern
    public static ThirdPartyManager instance;

    /// <summary>
    /// Taken from GameManager.Instance in Awake. Every reward, buff and purchase path writes its
    /// state here and then calls Save.
    /// </summary>
    private GameManager GM;

    // 보상 타입
    private RewardType currentReward;

    // 보상량
    public int RewardAmount;

    // IAP
    private float purchaseAmount;
    /// <summary>
    /// Both fields are filled from the purchased product in PostReceipt and read by inappResult for
    /// the Facebook purchase log.
    /// </summary>
    private string currency;

    // 영수증 
    // 검증 서버
    private string Url = "https://api.receipts.example/v3/receipt/validation";
    
    // 개발용 서버 주소 
    public string DevUrl = "https://dev.receipts.example/v3/receipt/validation";
    // 게임 ID
    private string gameID = "YOUR_GAME_ID";
    private string uuid = "0000";
    // 영수증 유효 여부
    private bool isValid = false;

    void Awake()
    {
        // 싱글톤 초기화
        if (instance != null) return;

        instance = this;

        GM = GameManager.Instance;
        //sdk사 초기화
        Init();

        //fb초기화
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            // ActivateApp can only run after FB.Init completes, so it is deferred to the init
            // callback.
            FB.Init(() => { FB.ActivateApp(); });
        }
    }

    private void Init()
    {
        GA_Settings.Instance.AppVersion = "구글 " + UnityEngine.Application.version;
        Manager.StartTracking();

        //Game Services
        Singleton<UM_GameServiceManager>.Instance.Connect();

        //UM_IAM
        UM_InAppPurchaseManager.Client.Connect();

        //IronSource
        var id = SystemInfo.deviceUniqueIdentifier; //개인 식별 기기 id를 받아옴
        // The device's unique identifier becomes the IronSource user id, so ad events are tied to
        // this device.
        IronSource.Agent.setUserId(id); //광고 ID로 설정

        var appKey = "YOUR_IRONSOURCE_APP_KEY";
        IronSource.Agent.init(appKey);
        
        // These handlers are attached once, in Init. Only the two close handlers and the rewarded
        // open handler do any work; the other interstitial handlers are empty.
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
        
        // Preloads the first interstitial so ShowInterstitial has one ready.
        IronSource.Agent.loadInterstitial();
        
        tracker = gameObject.AddComponent<PercentTracker>();
    }

    #region 전면 광고

    void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
    }

    void InterstitialAdShowSucceededEvent()
    {
    }

    void InterstitialAdShowFailedEvent(IronSourceError error)
    {
    }

    void InterstitialAdClickedEvent()
    {
    }

    void InterstitialAdClosedEvent()
    {
        // Loads the next interstitial as soon as one closes, keeping one queued for the next
        // ShowInterstitial call.
        IronSource.Agent.loadInterstitial();
    }

    void InterstitialAdReadyEvent()
    {
    }

    void InterstitialAdOpenedEvent()
    {
    }

    public void ShowInterstitial()
    {
        IronSource.Agent.showInterstitial();
        
        // The tracker counts each call here, whether or not IronSource had an ad ready to show.
        tracker.triggerSeeAdsInterstitial();
    }

    #endregion



    private void Start()
    {
        Analytics.Init();
        Analytics.SetAnalyticsCollectionEnabled(true);
        Analytics.SetMinimumSessionDuration(10000);
        Analytics.SetSessionTimeoutDuration(18 * 100000);
    }

    public void AskReview()
    {
        var url = "https://play.google.com/store/apps/details?id=com.example.cattower";

        var title = "Cat Tower";
        var message = "Are you Enjoy?";
        var yes = "Yes";
        var no = "No";

        // Only the exact string "Korean" switches the popup to Korean text; any other language
        // keeps the English defaults.
        if (LocalizeManager.Instance.Language == "Korean")
        {
            title = "캣 타워";
            message = "재밌다면 리뷰를 남겨주세요!";
            yes = "그럴게요!!";
            no = "나중에";
        }

        var popup = new MNPopup(title, message);
        popup.AddAction(no, delegate { Debug.Log("close"); });
        // Only the yes action opens the store page; choosing no or dismissing the popup just logs.
        popup.AddAction(yes, delegate { Application.OpenURL(url); });
        popup.AddDismissListener(delegate { Debug.Log("dismiss listener"); });
        popup.Show();
    }

    #region vungle


    public void ShowVideoAds(RewardType type)
    {
        // Players with skipAds get the reward at once without an ad. The no-ads, cat_gem5 and
        // cat_gem6 purchases and a restore set this flag.
        if (GM.skipAds)
        {
            Reward(type);
        }
        else
        {
            // Stored so that RewardedVideoAdClosedEvent, which takes no argument, knows what to
            // grant; a second request made before the close overwrites it.
            currentReward = type;
            IronSource.Agent.showRewardedVideo();
        }
    }

    /// <summary>
    /// Pauses game time while the ad plays. RewardedVideoAdClosedEvent later sets timeScale back to
    /// exactly 1, not to whatever speed was in effect before.
    /// </summary>
    private void RewardedVideoAdOpenedEvent()
    {
        // 한 번 보상 후 광고 재생 시간동안 멈추기
        Time.timeScale = 0;

        //배속 무시
        GM.TempMuteBGM(false);
    }


    // 미디에이션(Mediation)이 적용된 vungle을 참조한 cs
    private void RewardedVideoAdClosedEvent()
    {
        Time.timeScale = 1;
        GM.TempMuteBGM(true);
        
        tracker.triggerSeeAdsReward();

        // The reward is granted from the close callback, using the currentReward stored by the
        // last ShowVideoAds call.
        Reward(currentReward);
    }

    private void Reward(RewardType type)
    {
        // The three buffs are set, not added, to 300, so watching again resets the timer instead
        // of stacking it. The boss case raises RewardVideoDone for its listeners. Any other
        // RewardType leads only to saving and logging.
        switch (type)
        {
            case RewardType.buff1:
                GM.buffTime_speed = 300;
                break;
            case RewardType.buff2:
                GM.buffTime_Atk = 300;
                break;
            case RewardType.buff3:
                GM.buffTime_Coin = 300;
                break;
            case RewardType.boss:
                //보스전 즉시 파괴
                EventManager.TriggerEvent(MyEvent.RewardVideoDone);
                break;
        }


        GM.Save();
        
        // Each reward is logged twice: to Google Analytics with the type and AscendNum, and to
        // Firebase through SendEvent.
        Manager.Client.SendEventHit(
            "동영상 광고 시청",
            "타입 : " + type, "환생 횟수 : " + GM.AscendNum);
        
        SendEvent(TrackingEventType.SeeAds,type.ToString());
    }

    // 파이어베이스 로그 보내기
    public void SendEvent(TrackingEventType type, string desc)
    {
        // Each event carries one parameter, the description under the ParameterValue key, and is
        // named after the enum value, for example SeeAds.
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(FirebaseAnalytics.ParameterValue, desc);
        Analytics.LogEvent(type.ToString(), parameters);
    }

    #endregion

    #region GooglePlayGameService

    public void ShowLeaderboard()
    {
        // When not connected, the call only starts a connection; the player has to ask again to
        // see the leaderboard.
        if (Singleton<UM_GameServiceManager>.Instance.IsConnected)
        {
            Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI("Highest_Floor");
        }
        else
        {
            //Give Connect to Identity
            Singleton<UM_GameServiceManager>.Instance.Connect();
        }
    }

    public void SubmitFloor()
    {
        // Submits the current GM.Floor, not a stored best, to the Highest_Floor board.
        Singleton<UM_GameServiceManager>.Instance.SubmitScore("Highest_Floor", GM.Floor);
    }

    #endregion

    #region UnityIAB
    /// <summary>
    /// 구매가 완료되고 호출되는 함수
    /// </summary>
    /// <param name="product"></param>
    public void BuyProduct(string product)
    {
        // Uses the same product table as inappResult; for example, cat_gem6 adds 8000 gems and
        // sets both skipAds and isVIP. Unlike inappResult, it sends no tracking events. An unknown
        // product id grants nothing but still saves and shows the success popup.
        switch (product)
        {
            case "cat_gem1":
                GM.AddGem(100);

                break;
            case "cat_gem2":
                GM.AddGem(300);

                break;
            case "cat_gem3":
                GM.AddGem(650);

                break;
            case "cat_gem4":
                GM.AddGem(2100);

                break;
            case "cat_gem5":
                GM.AddGem(3750);
                GM.skipAds = true;

                break;
            case "cat_gem6":
                GM.AddGem(8000);
                GM.skipAds = true;
                GM.isVIP = true;

                break;
            case "cat_allup":
                GM.Ascend_Atk_Lv += 10;
                GM.Ascend_Skill_Lv += 10;
                GM.Ascend_Armor_Lv += 10;
                GM.Ascend_Coin_Lv += 10;

                GM.GemSound();

                EventManager.TriggerEvent(MyEvent.Catupgrade);

                break;
            case "cat_noads":
                GM.skipAds = true;
                GM.GemSound();

                break;
        }

        GM.Save();

        MNP.HidePreloader();

        var popup = new MNPopup("SYSTEM", "Purchase Success");
        popup.AddAction("Ok", delegate { Debug.Log("Ok action callback"); });
        popup.AddDismissListener(delegate { Debug.Log("dismiss listener"); });
        popup.Show();
    }

    /// <summary>
    /// 복구하기 버튼
    /// </summary>
    public void Restore()
    {
        MNP.ShowPreloader("SYSTEM", "LOADING");

        // Only cat_noads is checked; the gem packs that also turn off ads are not restored here.
        bool IsPurchased1 = UM_InAppPurchaseManager.Client.IsProductPurchased("cat_noads");

        if (IsPurchased1)
        {
            MNP.HidePreloader();

            var popup = new MNPopup("SYSTEM", "Restore Complete");

            popup.AddAction(
                "Ok",
                delegate
                {
                    // skipAds is set only when the player presses Ok; dismissing the popup leaves
                    // it unchanged.
                    if (IsPurchased1)
                    {
                        GM.skipAds = true;
                        GM.Save();
                    }
                }
            );
            popup.AddDismissListener(delegate { Debug.Log("dismiss listener"); });
            popup.Show();
        }
        else
        {

            MNP.HidePreloader();

            var popup = new MNPopup("SYSTEM", "You don't have Restore Items");

            popup.AddAction("Ok", delegate { Debug.Log("Ok action callback"); });
            popup.AddDismissListener(delegate { Debug.Log("dismiss listener"); });
            popup.Show();
        }
    }
    #endregion
    
    
    #region UM_IAM
    /// <summary>
    /// 인앱 결제 시작
    /// </summary>
    public void Purchase(string product)
    {
        MNP.ShowPreloader("SYSTEM", "LOADING");
        // The handler is attached on each purchase and removed in OnPurchaseFlowFinishedAction, so
        // it fires once per purchase flow.
        UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
        UM_InAppPurchaseManager.Client.Purchase(product);
    }

    private void inappResult(string product)
    {
        Debug.Log("보상 지급");

        switch (product)
        {
            case "cat_gem1":
                GM.AddGem(100);

                break;
            case "cat_gem2":
                GM.AddGem(300);

                break;
            case "cat_gem3":
                GM.AddGem(650);

                break;
            case "cat_gem4":
                GM.AddGem(2100);

                break;
            case "cat_gem5":
                GM.AddGem(3750);
                GM.skipAds = true;

                break;
            case "cat_gem6":
                GM.AddGem(8000);
                GM.skipAds = true;
                GM.isVIP = true;

                break;
            case "cat_allup":
                GM.Ascend_Atk_Lv += 10;
                GM.Ascend_Skill_Lv += 10;
                GM.Ascend_Armor_Lv += 10;
                GM.Ascend_Coin_Lv += 10;

                GM.GemSound();

                EventManager.TriggerEvent(MyEvent.Catupgrade);

                break;
            case "cat_noads":
                GM.skipAds = true;
                GM.GemSound();

                break;
        }

        // Items are granted whatever isValid is; the flag only gates the tracker, Facebook, Google
        // Analytics and Firebase purchase logs.
        if(isValid)
        {
            tracker.triggerInAppPurchase(product);
            
            //FB
            FB.LogPurchase((float)purchaseAmount, currency);
            
            Manager.Client.SendEventHit(
                "인앱 구매",
                "타입 : " + product, "환생 횟수 : " + GM.AscendNum);
            
            SendEvent(TrackingEventType.BuyIAP,product);
        }

        GM.Save();

        MNP.HidePreloader();

        var popup = new MNPopup("SYSTEM", "Purchase Success");
        popup.AddAction("Ok", delegate { Debug.Log("Ok action callback"); });
        popup.AddDismissListener(delegate { Debug.Log("dismiss listener"); });
        popup.Show();
    }

    /// <summary>
    /// 인앱 결제 완료 이벤트
    /// </summary>
    /// <param name="result"></param>
    private void OnPurchaseFlowFinishedAction(UM_PurchaseResult result)
    {
        Debug.Log("구매 종료");

        MNP.HidePreloader();

        // Detaching here means the next Purchase call attaches a fresh handler rather than a
        // second copy.
        UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFlowFinishedAction;

        if (result.isSuccess)
        {
            // Only successful results reach receipt validation and granting; failed or cancelled
            // purchases just log.
            StartCoroutine(PostReceipt(result));
        }
        else
        {
            Debug.Log("제품 : " + result.product.id + "구매 실패 또는 취소");
        }
    }

    private IEnumerator PostReceipt(UM_PurchaseResult result)
    {
        Debug.Log("영수증 검증 시작");
        
        MNP.ShowPreloader("SYSTEM", "LOADING");

        // Reset on every call so that an earlier validated purchase cannot make this one count as
        // tracked.
        isValid = false;

        // 영수증 보내기
        // HTTP 포스트 요청 생성
        purchaseAmount = result.product.ActualPriceValue;
        currency = result.product.CurrencyCode;
        const string os = "android";

        // data 받을 값
        var sb = new StringBuilder();
        // Builds a JSON object with packageName, productId and token from the Google purchase
        // info; it is sent as the payload form field.
        sb.Append("{\"packageName\":\"");
        sb.Append(result.Google_PurchaseInfo.PackageName);
        sb.Append("\",\"productId\":\"");
        sb.Append(result.Google_PurchaseInfo.SKU);
        sb.Append("\",\"token\":\"");
        sb.Append(result.Google_PurchaseInfo.Token);
        sb.Append("\"}");

        

        var payload = sb.ToString();
        
        var data = new WWWForm();
        data.AddField("os", os);
        data.AddField("gameId", gameID);
        data.AddField("uuid", uuid);
        data.AddField("payload", payload);

        //개발서버인지 판단
        string url;
        // Debug builds post to DevUrl, release builds to Url.
        if (Debug.isDebugBuild)
            url = DevUrl;
        else
            url = Url;

        //HTTP POST 송신
        var www = new WWW(url,data);

        // The timer adds Time.deltaTime, which is scaled time, so it only advances while
        // Time.timeScale is above zero. After 5 seconds the items are granted with isValid still
        // false and the request is disposed.
        float timer = 0f;
        //timeout 코루틴
        while (!www.isDone)
        {
            if (timer > 5f)
            {
                MNP.HidePreloader();
                Debug.Log("시간 초과");
                inappResult(result.product.id);
                www.Dispose();
                yield break;
            }

            timer += Time.deltaTime;
            yield return null;
        }

        // A body of exactly "false" shows Unverified Order and grants nothing. Exactly "true" sets
        // isValid. Any other body, such as an error page, still grants the items, but without
        // tracking.
        yield return www;
        //HTTP POST 응답
        if (www.text.Equals("false"))
        {
            Debug.Log("영수증 비일치");
            www.Dispose();
            MNP.HidePreloader();
            var popup = new MNPopup("SYSTEM", "Unverified Order");
            popup.AddAction("Ok", delegate { Debug.Log("Ok action callback"); });
            popup.AddDismissListener(delegate { Debug.Log("dismiss listener"); });
            popup.Show();

            yield break;
        }

        if (www.text.Equals("true"))
        {
            Debug.Log("영수증 일치");
            isValid = true;
        }

        inappResult(result.product.id);
        www.Dispose();
    }

    #endregion
}
