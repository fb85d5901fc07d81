/*
 * Fills the PVP result panel each time it is enabled. It shows the win or lose banner from
 * PVPManager, the score change and the win, loss and streak counts. OverPvp hides the panel and
 * raises PVP_Over.
 */
using UnityEngine;
using UnityEngine.UI;

public class Popup_pvpResult : MonoBehaviour
{

    public AudioSource audios;
    public AudioClip boom;
    public GameObject panel;
    public PVPManager PM;

    public Text Score;

    public Text WLWS;

    public GameObject winobj;
    public GameObject loseobj;
    void Awake()
    {

    }

    /// <summary>
    /// PlayOneShot lets the clip overlap other sounds on the same source.
    /// </summary>
    public void boomsound()
    {
        audios.PlayOneShot(boom);
    }

    void OnEnable()
    {
        winobj.SetActive(PM.Win);
        loseobj.SetActive(!PM.Win);
        // Reads as the old score, an arrow, then the new score, for example "1200 -> 1230".
        Score.text = PM.beforeScore + " -> " + PM.pvpResult.score;
        WLWS.text = LocalizeManager.Instance.translate("pvp_w") + " : " + PM.pvpResult.winning + "  /  " + LocalizeManager.Instance.translate("pvp_l") + " : " + PM.pvpResult.losing + "  /  " + LocalizeManager.Instance.translate("pvp_ws") + " : " + PM.pvpResult.winningStreak;
    }

    public void OverPvp()
    {
        panel.SetActive(false);
        EventManager.TriggerEvent(MyEvent.PVP_Over);
    }
}
