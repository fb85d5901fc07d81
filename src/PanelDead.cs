/*
 * Death popup with a 10-second revive countdown. OnEnable fades the backdrop in, pops the panel up
 * and restarts the timer; LateUpdate drains the gauge and calls KeepDie at zero. Reborn spends one
 * can to revive. The shared isdone flag lets only one of timeout and revive fire, and Close tweens
 * out before deactivating.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
public class PanelDead : MonoBehaviour
{
    public Image bg;
    public Transform popup;
    public Text RemainCan;
    GameManager GM;
    MyCharacter MC;
    public Image gage;
    float RemainT;
    bool isdone;

    void Awake()
    {
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
    }

    void OnEnable()
    {
        bg.DOKill();
        // A zero-duration fade sets alpha to 0 instantly, so the 0.5-second fade always starts
        // from transparent.
        bg.DOFade(0, 0);
        bg.DOFade(0.6f, 0.5f);

        popup.DOKill();
        popup.localScale = Vector3.one;
        popup.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);

        RemainT = 10;
        isdone = false;
    }

    public void Reborn()
    {
        if (GM.Can > 0)
        {
            // Blocks a second revive from a repeated press, and a revive after the timeout has
            // already fired.
            if (!isdone)
            {
                isdone = true;
                GM.AddCan(-1);
                MC.Reborn();
                Close();
            }
        }
        else
        {
            EventManager.TriggerEvent(MyEvent.NoCan);
        }
    }

    void LateUpdate()
    {
        RemainCan.text = LocalizeManager.Instance.translate("remaincan") + " : " + GM.Can;

        if (!isdone)
        {
            // Dividing by timeScale cancels slowed time, so the countdown tracks real seconds.
            RemainT -= Time.deltaTime / Time.timeScale;
            if (RemainT > 0)
            {
                // For example, 4 seconds left gives a fill of 0.4.
                gage.fillAmount = RemainT / 10;
            }
            else
            {
                gage.fillAmount = 0;
                isdone = true;
                KeepDie();
            }
        }
    }

    public void KeepDie()
    {
        MC.AcceptDie();
        Close();
    }

    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0, 0.5f);

        popup.DOKill();
        popup.DOScale(0, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
