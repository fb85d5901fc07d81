/*
 * Shows a reward popup that fades its backdrop in and scales the panel up. Init picks which reward
 * panel is visible and fills its label. ShowVideo asks for a rewarded video once per opening. The
 * RewardVideoDone event is only listened to while the popup is enabled, and it calls GetReward,
 * which animates out and then grants the chosen reward. Close animates out too but grants a
 * smaller coin payout instead. Init must run before either path, because currentType and gem are
 * set there.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ScottGarland;

public class Popup_Reward : MonoBehaviour
{

    public Image bg;
    public Transform popup;
    GameManager GM;
    MyCharacter MC;
    GetCoin getCoin;
    HUDGen HG;

    Transform myT;
    public GameObject[] rewardtype;
    public Text coinLabel;
    public Text gemLabel;

    public GameObject noads;

    void Awake()
    {
        myT = transform;
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
        getCoin = FindObjectOfType<GetCoin>();
        HG = FindObjectOfType<HUDGen>();
        // The delegate is built once and kept, so StopListening in OnDisable removes the same
        // instance that StartListening registered.
        getRe = new UnityEngine.Events.UnityAction(GetReward);
    }

    void OnEnable()
    {
        bg.DOKill();
        // A zero-length fade sets alpha to 0 at once, so the 0.5 s fade to 0.6 always starts from
        // transparent, even if a close fade was cut off.
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, 0.5f);

        popup.DOKill();
        popup.localScale = Vector3.one;
        // From() tweens from scale 0 up to the scale of one just set, so the panel grows in with
        // an overshoot.
        popup.DOScale(0f, 0.5f).From().SetEase(Ease.OutBack);
        // Reset on each opening so ShowVideo can request one video per showing of the popup.
        isdone = false;
        EventManager.StartListening(MyEvent.RewardVideoDone, getRe);
    }

    void OnDisable()
    {
        EventManager.StopListening(MyEvent.RewardVideoDone, getRe);
    }

    public void Init(int type)
    {
        currentType = type;
        for (int i = 0; i < rewardtype.Length; i++)
        {
            rewardtype[i].SetActive(false);
        }

        rewardtype[type].SetActive(true);

        switch (type)
        {
            case 0:
                // Shows MonCoin times 100, the same amount GetReward grants for type 0.
                coinLabel.text = (GM.MonCoin * 100).ChangeMoney();
                break;
            case 1:
                break;
            case 2:
                // Integer Range excludes the upper bound, so gem is 3 to 10; it is stored so
                // GetReward grants exactly the number shown.
                gem = UnityEngine.Random.Range(3, 11);
                gemLabel.text = gem.ToString();
                break;
            case 3:
                break;
        }
    }

    int gem;
    int currentType;
    bool isdone;
    public void ShowVideo()
    {
        if (!isdone)
        {

            isdone = true;
            ThirdPartyManager.instance.ShowVideoAds(RewardType.boss);
        }
    }

    void LateUpdate()
    {
        noads.SetActive(!(bool)GM.skipAds);
    }
    UnityEngine.Events.UnityAction getRe;
    public void GetReward()
    {

        bg.DOKill();
        bg.DOFade(0f, 0.5f);

        popup.DOKill();
        popup.DOScale(0f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            switch (currentType)
            {
                case 0:
                    // Spawns 5 to 9 coin objects carrying the full MonCoin times 100 payout, plus
                    // a floating HUD number of the same value.
                    getCoin.GenCoin(myT.position, UnityEngine.Random.Range(5, 10), GM.MonCoin*100);
                    HG.GenHUD(GM.MonCoin * 100, myT.position, HudType.COIN);
                    break;
                case 1:
                    GM.AddCan(1);
                    break;
                case 2:
                    GM.AddGem(gem);
                    break;
                default:
                    break;
            }

            // Deactivating runs OnDisable, which stops listening for further video results.
            gameObject.SetActive(false);
        });
    }

    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0f, 0.5f);

        popup.DOKill();
        popup.DOScale(0f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            // Closing without the video still pays coins, but at MonCoin times 10, one tenth of
            // the type 0 video reward.
            getminorReward();
            gameObject.SetActive(false);
        });
    }

    void getminorReward()
    {
        getCoin.GenCoin(myT.position, UnityEngine.Random.Range(5, 10), GM.MonCoin*10);
        HG.GenHUD(GM.MonCoin * 10, myT.position, HudType.COIN);
    }

}
