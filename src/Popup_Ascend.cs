/*
 * Shows the ascension popup, which spends Fish on four upgrade levels: attack, skill, armor and
 * coin. Each level costs 50 × (level + 1). Every LateUpdate it previews the ascension reward for
 * the current floor and for the next multiple of ten. Below floor 20 that preview section is
 * hidden, and a lock panel covers the popup while the character is dead, waiting or lifting. While
 * enabled, it listens for the Catupgrade event so the labels also refresh on upgrade changes made
 * elsewhere. AllUP hands off to a purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using ScottGarland;
public class Popup_Ascend : MonoBehaviour {

    public Image bg;
    public Transform popup;
    private GameManager GM;
    public Text currentReward;
    public Text NextReward;
    public Text CurrentF;
    public Text NextF;
    public GameObject Ascendpop;

    public GameObject[] upFx;
    public Text[] currentUp;
    public Text[] currentCost;
    public Text[] catupLabel;
    public GameObject lockpanel;

    private MyCharacter MC;
    public Text ascNLabel;

    /// <summary>
    /// Created once in Awake, so StopListening in OnDisable removes the same delegate instance that
    /// StartListening added.
    /// </summary>
    private UnityEngine.Events.UnityAction catup;
    private int f;

    /// <summary>
    /// Base cost unit used by Cost.
    /// </summary>
    BigInteger hun = 50;

    private void Awake()
    {
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
        catup = new UnityEngine.Events.UnityAction(ShowCatUpgrade);
    }

    private void OnEnable()
    {
        bg.DOKill();
        bg.DOFade(0, 0f);
        bg.DOFade(0.6f, 0.5f);

        popup.DOKill();
        popup.localScale = Vector3.one;

        popup.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);

        ascNLabel.text = "x" + GM.AscendNum;

        // Every upgrade effect starts switched off, so Fx can restart each one by toggling it.
        for(int i = 0; i < upFx.Length; i++)
        {
            upFx[i].SetActive(false);
        }

        // Labels are filled once on opening; after that, the Catupgrade event and CatUpgrade keep
        // them current.
        ShowCatUpgrade();
        EventManager.StartListening(MyEvent.Catupgrade, catup);
    }

    private void OnDisable()
    {
        EventManager.StopListening(MyEvent.Catupgrade, catup);
    }

    /// <summary>
    /// Each case checks Fish against the cost at the current level, deducts it, raises the level,
    /// plays a sound, restarts the matching effect and sends an analytics event. For example,
    /// attack level 2 costs 150. When there is not enough Fish nothing changes, but the labels are
    /// still refreshed.
    /// </summary>
    public void CatUpgrade(int type)
    {
        switch (type)
        {
            case 0://atk
                {
                    if (GM.Fish >= Cost(GM.Ascend_Atk_Lv))
                    {
                        GM.AddFish(-Cost(GM.Ascend_Atk_Lv));
                        GM.Ascend_Atk_Lv++;
                        GM.BuffSound(0.5f);
                        Fx(0);
                        SA.Analytics.Google.Manager.Client.SendEventHit("환생 코인 사용", "타입 : 공격력 업그레이드", "환생 횟수 : " + GM.AscendNum);
                    }
                    break;
                }
            case 1://skill
                {
                    if (GM.Fish >= Cost(GM.Ascend_Skill_Lv))
                    {
                        GM.AddFish(-Cost(GM.Ascend_Skill_Lv));
                        GM.Ascend_Skill_Lv++;
                        GM.BuffSound(0.5f);
                        Fx(1);

                        SA.Analytics.Google.Manager.Client.SendEventHit("환생 코인 사용", "타입 : 스킬 업그레이드", "환생 횟수 : " + GM.AscendNum);
                    }
                    break;
                }
            case 2://armor
                {
                    if (GM.Fish >= Cost(GM.Ascend_Armor_Lv))
                    {
                        GM.AddFish(-Cost(GM.Ascend_Armor_Lv));
                        GM.Ascend_Armor_Lv++;
                        GM.BuffSound(0.5f);
                        Fx(2);
                        SA.Analytics.Google.Manager.Client.SendEventHit("환생 코인 사용", "타입 : 방어력 업그레이드", "환생 횟수 : " + GM.AscendNum);
                    }
                    break;
                }
            case 3:
                {
                    if (GM.Fish >= Cost(GM.Ascend_Coin_Lv))
                    {
                        GM.AddFish(-Cost(GM.Ascend_Coin_Lv));
                        GM.Ascend_Coin_Lv++;
                        GM.BuffSound(0.5f);
                        Fx(3);
                        SA.Analytics.Google.Manager.Client.SendEventHit("환생 코인 사용", "타입 : 코인획득 업그레이드", "환생 횟수 : " + GM.AscendNum);
                    }
                    break;
                }
        }
        ShowCatUpgrade();
    }

    public void AllUP()
    {
        ThirdPartyManager.instance.Purchase("cat_allup");
    }

    /// <summary>
    /// Turning the object off and then on restarts its effect even if it is still active from an
    /// earlier upgrade.
    /// </summary>
    private void Fx(int type)
    {
        upFx[type].SetActive(false);
        upFx[type].SetActive(true);
    }

    /// <summary>
    /// The bonus shown is level × 10 percent, so level 3 reads "+30%". Every refresh, including
    /// those from OnEnable and the event, ends by calling GM.SetMonStatus and GM.statusInit.
    /// </summary>
    private void ShowCatUpgrade()
    {
        currentUp[0].text = "+" + BigInteger.ChangeMoney(GM.Ascend_Atk_Lv * 10) + "%";
        currentUp[1].text = "+" + BigInteger.ChangeMoney(GM.Ascend_Skill_Lv * 10) + "%";
        currentUp[2].text = "+" + BigInteger.ChangeMoney(GM.Ascend_Armor_Lv * 10) + "%";
        currentUp[3].text = "+" + BigInteger.ChangeMoney(GM.Ascend_Coin_Lv * 10) + "%";

        currentCost[0].text = BigInteger.ChangeMoney(Cost(GM.Ascend_Atk_Lv));
        currentCost[1].text = BigInteger.ChangeMoney(Cost(GM.Ascend_Skill_Lv));
        currentCost[2].text = BigInteger.ChangeMoney(Cost(GM.Ascend_Armor_Lv));
        currentCost[3].text = BigInteger.ChangeMoney(Cost(GM.Ascend_Coin_Lv));

        catupLabel[0].text = "Lv." + GM.Ascend_Atk_Lv;
        catupLabel[1].text = "Lv." + GM.Ascend_Skill_Lv;
        catupLabel[2].text = "Lv." + GM.Ascend_Armor_Lv;
        catupLabel[3].text = "Lv." + GM.Ascend_Coin_Lv;

        GM.SetMonStatus();
        GM.statusInit();
    }

    /// <summary>
    /// (lv + 1) × 50, so level 0 costs 50 and level 4 costs 250.
    /// </summary>
    private BigInteger Cost(int lv)
    {
        return (lv + 1) * hun;
    }


    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0, 0.5f);

        popup.DOKill();
        popup.DOScale(0, 0.5f).SetEase(Ease.InBack).OnComplete(() => { gameObject.SetActive(false); });
    }

    private void LateUpdate()
    {
        // Below floor 20 the ascension section is hidden and the rest of the refresh is skipped.
        if (GM.Floor < 20) { Ascendpop.SetActive(false); return;}
        Ascendpop.SetActive(true);

        int f = GM.Floor;
        CurrentF.text = f + "F";
        NextF.text = next(f) + "F "+  LocalizeManager.Instance.translate("ascend_reward");

        string deltaStandard_curr = string.Empty;
        string deltaStandard_next = string.Empty; 

        // When Mastery_Point(2)[2] is positive, the difference between AscendFish(true, …) and
        // AscendFish(false, …) is appended as a separate bonus; for example, 100 and 120 display
        // as "100 + 20".
        if(GM.Mastery_Point(2)[2] > 0)
        {
            deltaStandard_curr = " + " + (GM.AscendFish(true, f) - GM.AscendFish(false, f));
            deltaStandard_next = " + " + (GM.AscendFish(true, next(f)) - GM.AscendFish(false, next(f)));
        }
        currentReward.text = GM.AscendFish(false, f) + deltaStandard_curr;
        NextReward.text = GM.AscendFish(false, next(f)) + deltaStandard_next;


        // The lock panel is hidden only when the character is neither dead, waiting nor lifting.
        if(!MC.isDead && !MC.isWait && !MC.isLifting)
        {
            lockpanel.SetActive(false);
        }
        else
        {
            lockpanel.SetActive(true);
        }
    }

    /// <summary>
    /// Rounds down to a multiple of ten, then adds ten. For example, 27 gives 2.7f, truncated to 2,
    /// then 20 and finally 30. An exact multiple such as 30 moves on to 40.
    /// </summary>
    private int next(int n)
    {
        int result = (int)(n * 0.1f) * 10;

        result += 10;
        return result;
    }
}
