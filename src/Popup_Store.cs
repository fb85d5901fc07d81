/*
 * Runs the store popup, which has tabs for buffs, in-app purchases and gem exchanges. Exchange
 * prices and the can count are shown by ShowRes. It runs on enable, when tab 1 opens, and whenever
 * UpdateRes fires while the popup is enabled. Each buff button either requests a rewarded video or
 * spends 10 gems to set a buff timer to 3600. While tab 0 is open, LateUpdate covers each active
 * buff with a lock showing its remaining time. Coin exchanges scale with the costliest current
 * equipment upgrade, so payouts grow with progress.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static SA.Analytics.Google.Manager;
using CodeStage.AntiCheat.ObscuredTypes;
using ScottGarland;

public class Popup_Store : MonoBehaviour
{

    public Image bg;
    public Transform popup;

    public GameObject[] Taps;

    public Text CanLabel;

    GameManager GM;

    public Text[] GemToCoinLabel;

    public GameObject[] upfx1;
    public GameObject[] upfx2;

    public GameObject noadsLock;

    void Awake()
    {
        GM = GameManager.Instance;
        // Kept as a field so OnDisable removes the same delegate instance that OnEnable
        // registered.
        updateRes = new UnityEngine.Events.UnityAction(ShowRes);
        // Runs in Awake so the store opens on the first tab; this also plays the pop sound.
        OpenTap(0);
    }

    void OnEnable()
    {
        bg.DOKill();
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, 0.5f);

        popup.DOKill();
        popup.localScale = Vector3.one;
        popup.DOScale(0f, 0.5f).From().SetEase(Ease.OutBack);
        ShowRes();
        EventManager.StartListening(MyEvent.UpdateRes, updateRes);
    }

    void OnDisable()
    {
        EventManager.StopListening(MyEvent.UpdateRes, updateRes);
    }

    void ShowRes()
    {
        // Uses the same multipliers as GemtoCoin (3, 20, 400), so the labels show what each
        // exchange adds at current upgrade costs.
        GemToCoinLabel[0].text = gemCoin(3).ChangeMoney();
        GemToCoinLabel[1].text = gemCoin(20).ChangeMoney();
        GemToCoinLabel[2].text = gemCoin(400).ChangeMoney();
        CanLabel.text = GM.Can.ToString();
    }

    public void Buy_IAP(string productID)
    {
        ThirdPartyManager.instance.Purchase(productID);
    }

    public void BuyBuffAtk(bool isAd)
    {
        // A press does nothing while the buff is running: no gems spent, no video shown.
        if (GM.buffTime_Atk <= 0)
        {
            if (isAd)
            {
                // The video path spends no gems; this method only requests the video for this
                // buff's reward type.
                ThirdPartyManager.instance.ShowVideoAds(RewardType.buff2);
            }
            else if (GM.Gem >= 10)
            {
                GM.AddGem(-10);
                // Set rather than added, which is enough because this branch runs only when the
                // timer is at or below zero.
                GM.buffTime_Atk = 3600;
                Client.SendEventHit("보석 사용", "타입 : 공격력 2배", "환생 횟수 : " + GM.AscendNum, 1);
                ThirdPartyManager.instance.SendEvent(TrackingEventType.BuyBuff, "BuffAtk");
            }
            else
            {
                // Fewer than 10 gems raises NoGem for other listeners to handle.
                EventManager.TriggerEvent(MyEvent.NoGem);
            }
        }
    }

    public void BuyBuffCoin(bool isAd)
    {
        if (GM.buffTime_Coin <= 0)
        {
            if (isAd)
            {
                // Same pattern as the attack buff, using the coin buff timer and its own video
                // reward type.
                ThirdPartyManager.instance.ShowVideoAds(RewardType.buff3);
            }
            else if (GM.Gem >= 10)
            {
                GM.AddGem(-10);
                GM.buffTime_Coin = 3600;
                Client.SendEventHit("보석 사용", "타입 : 코인획득 2배", "환생 횟수 : " + GM.AscendNum, 1);
                ThirdPartyManager.instance.SendEvent(TrackingEventType.BuyBuff, "BuffCoin");
            }
            else
            {
                EventManager.TriggerEvent(MyEvent.NoGem);
            }
        }
    }

    public void BuyBuffSpeed(bool isAd)
    {
        if (GM.buffTime_speed <= 0)
        {
            if (isAd)
            {
                // Same pattern again, for the speed buff timer.
                ThirdPartyManager.instance.ShowVideoAds(RewardType.buff1);
            }
            else if (GM.Gem >= 10)
            {
                GM.AddGem(-10);
                GM.buffTime_speed = 3600;
                Client.SendEventHit("보석 사용", "타입 : 스피드 2배", "환생 횟수 : " + GM.AscendNum, 1);
                ThirdPartyManager.instance.SendEvent(TrackingEventType.BuyBuff, "BuffSpeed");
            }
            else
            {
                EventManager.TriggerEvent(MyEvent.NoGem);
            }
        }
    }

    public void OpenTap(int n)
    {
        for (int i = 0; i < Taps.Length; i++)
        {
            Taps[i].SetActive(false);
        }

        Taps[n].SetActive(true);

        currentTap = n;

        // Opening tab 1 refreshes prices and hides the exchange effects so they start fresh on the
        // next purchase.
        if (n.Equals(1))
        {
            ShowRes();
            for (int i = 0; i < upfx1.Length; i++)
            {
                upfx1[i].SetActive(false);
            }

            for (int i = 0; i < upfx2.Length; i++)
            {
                upfx2[i].SetActive(false);
            }
        }
        GM.PopSound();
    }

    int currentTap;

    public GameObject[] buffLock;
    public Text[] buffTime;

    public GameObject[] buffLock2;
    public Text[] buffTime2;

    void LateUpdate()
    {
        // Only the buff tab is updated; other tabs skip this per-frame work.
        if (currentTap.Equals(0))
        {

            if (GM.buffTime_speed > 0)
            {
                buffLock[0].SetActive(true);
                // Index 0 is speed, 1 attack and 2 coin, matching both lock arrays and the
                // argument to RemainBuffTime.
                buffTime[0].text = GM.RemainBuffTime(0);

                buffLock2[0].SetActive(true);
                buffTime2[0].text = GM.RemainBuffTime(0);
            }
            else
            {
                buffLock[0].SetActive(false);
                buffLock2[0].SetActive(false);
            }

            if (GM.buffTime_Atk > 0)
            {
                buffLock[1].SetActive(true);
                buffTime[1].text = GM.RemainBuffTime(1);

                buffLock2[1].SetActive(true);
                buffTime2[1].text = GM.RemainBuffTime(1);
            }
            else
            {
                buffLock[1].SetActive(false);
                buffLock2[1].SetActive(false);
            }

            if (GM.buffTime_Coin > 0)
            {
                buffLock[2].SetActive(true);
                buffTime[2].text = GM.RemainBuffTime(2);

                buffLock2[2].SetActive(true);
                buffTime2[2].text = GM.RemainBuffTime(2);
            }
            else
            {
                buffLock[2].SetActive(false);
                buffLock2[2].SetActive(false);
            }

            // The no-ads lock shows once skipAds is set.
            noadsLock.SetActive((bool)GM.skipAds);
        }
    }

    /// <summary>
    /// Takes the highest upgrade cost among armor, hood and weapon and multiplies it by n. For
    /// example, costs 50, 80 and 30 give 80, and n = 20 gives 1600.
    /// </summary>
    BigInteger gemCoin(int n)
    {
        BigInteger newCoin = GM.UpgradeCost((int)GM.Lv_Armor);

        if (newCoin < GM.UpgradeCost((int)GM.Lv_Hood))
            newCoin = GM.UpgradeCost((int)GM.Lv_Hood);

        if (newCoin < GM.UpgradeCost((int)GM.Lv_Weapon))
            newCoin = GM.UpgradeCost((int)GM.Lv_Weapon);

        return newCoin * n;
    }

    UnityEngine.Events.UnityAction updateRes;



    public void Restore()
    {
        ThirdPartyManager.instance.Restore();
    }

    /// <summary>
    /// Price table: option 0 costs 10 gems for 3 times the base, option 1 costs 30 for 20 times,
    /// and option 2 costs 100 for 400 times. With too few gems nothing is spent or granted.
    /// </summary>
    public void GemtoCoin(int n)
    {
        switch (n)
        {
            case 0:
                if (GM.Gem >= 10)
                {
                    GM.AddGem(-10);
                    GM.CoinSound2();
                    // Turning the effect off then on restarts it even when it is still active from
                    // an earlier purchase.
                    upfx1[n].SetActive(false);
                    upfx1[n].SetActive(true);
                    GM.AddCoin(gemCoin(3));
                }
                break;
            case 1:
                if (GM.Gem >= 30)
                {
                    GM.AddGem(-30);
                    GM.CoinSound2();
                    upfx1[n].SetActive(false);
                    upfx1[n].SetActive(true);
                    GM.AddCoin(gemCoin(20));
                }
                break;
            case 2:
                if (GM.Gem >= 100)
                {
                    GM.AddGem(-100);
                    GM.CoinSound2();
                    upfx1[n].SetActive(false);
                    upfx1[n].SetActive(true);
                    GM.AddCoin(gemCoin(400));
                }
                break;
            default:
                break;
        }

        // These two analytics calls sit after the switch, so they are sent on every call whichever
        // branch ran.
        Client.SendEventHit("보석 사용", "타입 : 코인 구매", "환생 횟수 : " + GM.AscendNum, 1);
        ThirdPartyManager.instance.SendEvent(TrackingEventType.BuyCoin, n.ToString());
    }

    /// <summary>
    /// Can exchange table: option 0 is 10 gems for 1 can, option 1 is 30 for 5, and option 2 is 200
    /// for 50; too few gems changes nothing.
    /// </summary>
    public void GemtoCan(int n)
    {
        switch (n)
        {
            case 0:
                if (GM.Gem >= 10)
                {
                    GM.AddGem(-10);
                    GM.BuffSound();
                    GM.AddCan(1);
                    upfx2[n].SetActive(false);
                    upfx2[n].SetActive(true);
                    Client.SendEventHit("보석 사용", "타입 : 통조림", "환생 횟수 : " + GM.AscendNum, 1);
                }
                break;
            case 1:
                if (GM.Gem >= 30)
                {
                    GM.AddGem(-30);
                    GM.BuffSound();
                    GM.AddCan(5);
                    upfx2[n].SetActive(false);
                    upfx2[n].SetActive(true);
                    Client.SendEventHit("보석 사용", "타입 : 통조림", "환생 횟수 : " + GM.AscendNum, 1);
                }
                break;
            case 2:
                if (GM.Gem >= 200)
                {
                    GM.AddGem(-200);
                    GM.BuffSound();
                    GM.AddCan(50);
                    upfx2[n].SetActive(false);
                    upfx2[n].SetActive(true);
                    Client.SendEventHit("보석 사용", "타입 : 통조림", "환생 횟수 : " + GM.AscendNum, 1);
                }
                break;
            default:
                break;
        }
    }

    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0f, 0.5f);

        popup.DOKill();
        // The popup is deactivated only after the 0.5 s shrink finishes; UpdateRes listening ends
        // in OnDisable.
        popup.DOScale(0f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
