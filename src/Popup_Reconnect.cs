/*
 * Computes a coin reward from GM.ReRewardT and bonuses when the popup opens, and shows it
 * formatted. GetReward plays the close animation and only then spawns the coin and HUD effects
 * with the same reward before deactivating.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ScottGarland;

public class Popup_Reconnect : MonoBehaviour
{
    public Image bg;
    public Transform popup;

    GameManager GM;
    MyCharacter MC;
    GetCoin getCoin;
    HUDGen HG;
    Transform myT;

    public Text coinLabel;

    public GameObject btn;

    BigInteger reward;

    private void Awake()
    {
        myT = transform;

        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
        getCoin = FindObjectOfType<GetCoin>();
        HG = FindObjectOfType<HUDGen>();
    }

    void OnEnable()
    {
        bg.DOKill();
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, 0.5f);

        popup.DOKill();
        popup.localScale = Vector3.one;
        popup.DOScale(0f, 0.5f).From().SetEase(Ease.OutBack);

        btn.SetActive(true);

        Init();
    }

    public void Init()
    {
        #region 획득 코인량 표시
        float regenBonus = GM.m_value(2, 3);

        float _regen = 0f;

        if (GM.Pets[1])
        {
            _regen = 0.03f;
        }

        // The multiplier adds the m_value bonus and 0.03 when pet 1 is owned. For example, 3600 ×
        // (1 + 0.1 + 0.03) × 0.1 truncates to 406, and the result is capped at 10000.
        int time = (int)(GM.ReRewardT * (1f + regenBonus + _regen) * 0.1f);

        if (time > 10000)
        {
            time = 10000;
        }

        // Multiplying as BigInteger keeps large MonCoin values from overflowing.
        reward = GM.MonCoin * new BigInteger(time);

        coinLabel.text = BigInteger.ChangeMoney(reward);
        #endregion
    }

    public void GetReward()
    {
        // Hiding the button first stops repeated taps from queueing extra rewards.
        btn.SetActive(false);

        bg.DOKill();
        bg.DOFade(0f, 0.5f);

        popup.DOKill();
        popup.DOScale(0f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            // The integer Random.Range excludes its upper bound, so 5–9 coin visuals are spawned;
            // the reward value itself does not change.
            getCoin.GenCoin(myT.position, Random.Range(5, 10), reward);
            HG.GenHUD(reward, myT.position, HudType.COIN);
            gameObject.SetActive(false);
        });
    }
}
