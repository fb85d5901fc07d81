/*
 * Runs a ten-day daily reward popup. GM.day10 is the current day counted from 1. On enable, every
 * earlier day is marked done. GetReward grants that day's gems and marks it, then after a
 * one-second delay the popup animates out and deactivates. isdone is reset on each opening, so one
 * claim is possible per showing.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Popup_daily : MonoBehaviour {

	public Image bg;
	public Transform popup;

    GameManager GM;
    MyCharacter MC;

    public GameObject[] donelist;

    void Awake()
    {
        GM = GameManager.Instance;
    }

    /// <summary>
    /// Gem rewards indexed by day10 minus 1: day 1 gives 5 gems and day 10 gives 100.
    /// </summary>
    int[] reward = new int[10] { 5, 10, 15, 20, 25, 30, 35, 40, 50, 100 };
    bool isdone;
    public GameObject btn;

    void OnEnable()
    {
        isdone = false;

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
        for (int i = 0; i < donelist.Length; i++)
        {
            donelist[i].SetActive(false);
        }

        // Marks only the days before today; for example, day10 = 3 marks entries 0 and 1.
        for (int i = 0; i < ((int)GM.day10-1); i++)
        {
            donelist[i].SetActive(true);
        }
    }

    public void GetReward()
    {
        // The button is hidden at once so a second tap cannot reach the claim.
        btn.SetActive(false);

        if (!isdone)
        {
            isdone = true;
            donelist[(int)GM.day10 - 1].SetActive(true);
            GM.AddGem(reward[(int)GM.day10 - 1]);

            bg.DOKill();
            // The one-second delay leaves the newly marked day visible before the fade starts.
            bg.DOFade(0f, 0.5f).SetDelay(1f);

            popup.DOKill();
            popup.DOScale(0f, 0.5f).SetDelay(1f).SetEase(Ease.InBack).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        }
    }
}
