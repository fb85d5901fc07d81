/*
 * Shows the last PVP rank and gem reward, then asks the PVP manager to confirm the reward. The
 * result comes back as events: not connected, busy, or complete, which closes the popup. OnEnable
 * resets these indicators and registers the listeners, and OnDisable removes them.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.UI;

public class Popup_PVPReward : MonoBehaviour
{
    public Image bg;
    public Transform popup;

    GameManager GM;

    public PVPManager PM;

    public GameObject requireInternet;
    public GameObject busyobj;
    public GameObject getbtn;

    public Text lastRank, rankreward;

    UnityAction busy, notconnect, getcom;

    private void Awake()
    {
        GM = GameManager.Instance;
        notconnect = new UnityAction(notConnected);
        busy = new UnityAction(Busy);
        getcom = new UnityAction(GetComplete);
    }

    private void OnEnable()
    {
        requireInternet.SetActive(false);
        busyobj.SetActive(false);
        // Overlays are cleared and the button is restored on every open, because a previous
        // attempt may have left them changed.
        getbtn.SetActive(true);

        lastRank.text = PM.myUserData.lastRank;
        rankreward.text = PM.myUserData.gem.ToString();

        bg.DOKill();
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, 0.5f);

        popup.DOKill();
        popup.localScale = Vector3.one;
        popup.DOScale(0f, 0.5f).From().SetEase(Ease.OutBack);

        EventManager.StartListening(MyEvent.NotConnected, notconnect);
        EventManager.StartListening(MyEvent.PVP_busy, busy);
        EventManager.StartListening(MyEvent.PVP_RewardComplete, getcom);
    }

    void OnDisable()
    {
        EventManager.StopListening(MyEvent.NotConnected, notconnect);
        EventManager.StopListening(MyEvent.PVP_busy, busy);
        EventManager.StopListening(MyEvent.PVP_RewardComplete, getcom);
    }

    void notConnected()
    {
        requireInternet.SetActive(true);
    }

    void Busy()
    {
        busyobj.SetActive(true);
    }

    void GetComplete()
    {
        Close();
    }

    public void GetBtn()
    {
        // The button is hidden before the request, so only one confirmation is sent; it comes back
        // only when the popup is enabled again.
        getbtn.SetActive(false);
        PM.ConfirmReward();
    }

    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0f, 0.5f);

        popup.DOKill();
        // The popup is deactivated only after the scale-out finishes, and that also unregisters
        // the three listeners.
        popup.DOScale(0f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
