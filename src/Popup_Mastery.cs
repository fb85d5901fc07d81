/*
 * Drives a three-tab skill-point screen where each of three trees has eight skills. The screen
 * reads and raises per-skill levels through GM.Mastery_Point and can buy a full reset with gems.
 * Selecting a skill, upgrading or resetting does not redraw directly: each fires
 * MyEvent.Mastery_Update, and MasteryUpdate redraws in response, but only while the popup is
 * enabled and listening. MasteryUpdate recomputes per-tree totals before ShowDesc, because the
 * locks and the upgrade check read those totals.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class Popup_Mastery : MonoBehaviour
{
    public Image bg;
    public Transform popup;
    public GameObject[] Taps;

    GameManager GM;
    [Header("전체")]
    public Text remainPointLabel;

    public int CurrentType = 0;
    public Image currentIcon0;
    public Text currentLv0, currentName0, currentDesc0;

    public GameObject Lock0, LockNoPoint;
    public Text locklv;
    public GameObject UpgradeBtn;

    /// <summary>
    /// Maximum level per skill slot: slots 0–5 can reach 5, slots 6 and 7 only 1.
    /// </summary>
    private int[] LvLimit = { 5, 5, 5, 5, 5, 5, 1, 1 };
    /// <summary>
    /// Total tree level needed before each skill slot can be raised. For example, slot 4 stays
    /// locked until the tree's eight levels sum to at least 10.
    /// </summary>
    private int[] TotalLimit = { 0, 0, 5, 5, 10, 10, 15, 16 };
    /// <summary>
    /// Tree-total thresholds for the five lock overlays on the tree view, checked in order by
    /// ShowDesc.
    /// </summary>
    private int[] TotalLimitupside = { 0, 5, 10, 15, 16 };
    public int[] selected = new int[3];
    private int[] totalLv = new int[3];

    public Mastery_Value[] MV;

    public Text resetLabel;
    public GameObject resetObj;

    UIManager UM;

    UnityAction masteryupdate;

    private void Awake()
    {
        GM = GameManager.Instance;
        UM = FindObjectOfType<UIManager>();

        // The delegate is cached so OnDisable passes StopListening the same instance that OnEnable
        // registered.
        masteryupdate = new UnityAction(MasteryUpdate);

        OpenTap(0);
    }

    int ResetPoint()
    {
        // Reset cost is 5 gems per spent point. For example, character level 20 with 8 points left
        // gives (20 − 8) × 5 = 60.
        int m = (int)GM.CharacterLv - GM.RemainMasteryPoint();

        return m * 5;
    }

    void OnEnable()
    {
        EventManager.StartListening(MyEvent.Mastery_Update, masteryupdate);

        // The instant fade to 0 sets the starting alpha, then it fades to 0.6. DOKill stops a
        // running close tween, so its OnComplete cannot deactivate the reopened popup.
        bg.DOKill();
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, 0.5f);

        popup.DOKill();
        popup.localScale = Vector3.one;
        // From() animates from scale 0 up to the scale of one set just above.
        popup.DOScale(0f, 0.5f).From().SetEase(Ease.OutBack);

        MasteryUpdate();
    }

    void OnDisable()
    {
        EventManager.StopListening(MyEvent.Mastery_Update, masteryupdate);
    }

    void Start()
    {

    }

    public void ResetMastery()
    {
        // The same cost is computed again for the deduction, so the check and the charge match as
        // long as levels don't change in between.
        if ((int)GM.Gem >= ResetPoint())
        {
            GM.AddGem(-ResetPoint());
            GM.ResetMastery();

            EventManager.TriggerEvent(MyEvent.Mastery_Update);
            SA.Analytics.Google.Manager.Client.SendEventHit(
                        "보석 사용",
                        "타입 : 마스터리 초기화",
                        "환생 횟수 : " + GM.AscendNum, (int)GM.CharacterLv);
        }
        else
        {
            EventManager.TriggerEvent(MyEvent.NoGem);
        }
    }

    void MasteryUpdate()
    {
        // Each total is rebuilt from zero over all eight slots of tree i.
        for (int i = 0; i < 3; i++)
        {
            totalLv[i] = 0;

            for (int m = 0; m < 8; m++)
            {
                totalLv[i] += GM.Mastery_Point(i)[m];
            }
        }

        // With no points spent, the reset cost would be zero or less, so the reset option is
        // hidden.
        if ((int)GM.CharacterLv <= GM.RemainMasteryPoint())
        {
            resetObj.SetActive(false);
        }
        else
        {
            resetObj.SetActive(true);
            resetLabel.text = ResetPoint().ToString();
        }

        if (GM.RemainMasteryPoint() <= 0)
        {
            LockNoPoint.SetActive(true);
        }
        else
        {
            LockNoPoint.SetActive(false);
        }

        remainPointLabel.text = "Lv Point : " + GM.RemainMasteryPoint();

        // Only the currently open tree is redrawn, at the skill last selected in that tree.
        ShowDesc(GM.Mastery_Point(CurrentType), MV[CurrentType], selected[CurrentType], totalLv[CurrentType]);
    }

    void ShowDesc(ObscuredInt[] lvs, Mastery_Value mastery_Value, int selected, int totaln)
    {
        mastery_Value.init();

        currentLv0.text = lvs[selected].ToString();
        currentIcon0.sprite = MV[CurrentType].icon[selected];
        mastery_Value.totallvLabel.text = "Total Lv : " + totaln.ToString();

        for (int i = 0; i < mastery_Value.lv.Length; i++)
        {
            mastery_Value.lv[i].text = lvs[i].ToString();
        }
        currentName0.text = mastery_Value.skillName[selected];
        currentDesc0.text = mastery_Value.skillDesc[selected];

        for (int i = 0; i < mastery_Value.sel.Length; i++)
        {
            mastery_Value.sel[i].SetActive(false);
            mastery_Value.sel0[i].SetActive(false);
        }
        mastery_Value.sel[selected].SetActive(true);
        mastery_Value.sel0[selected].SetActive(true);

        // With a tree total of 7, thresholds 0 and 5 are met and 10, 15 and 16 are not, so
        // overlays 2–4 are shown.
        for (int i = 0; i < TotalLimitupside.Length; i++)
        {
            if (totaln < TotalLimitupside[i])
            {
                mastery_Value.lvLock[i].SetActive(true);
            }
            else
            {
                mastery_Value.lvLock[i].SetActive(false);
            }
        }

        if (lvs[selected] >= LvLimit[selected])
        {
            UpgradeBtn.SetActive(false);
        }
        else
        {
            UpgradeBtn.SetActive(true);
        }

        // The selected skill shows a lock and its required total when the tree is below TotalLimit
        // for that slot.
        if (totaln < TotalLimit[selected])
        {
            Lock0.SetActive(true);
            locklv.text = "Total Lv : " + TotalLimit[selected];
        }
        else
        {
            Lock0.SetActive(false);
        }
    }

    public void Upgrade()
    {
        // An upgrade needs three things: the skill is below its cap, the tree meets the slot's
        // total requirement, and a point remains.
        if (GM.Mastery_Point(CurrentType)[selected[CurrentType]] < LvLimit[selected[CurrentType]]
            && totalLv[CurrentType] >= TotalLimit[selected[CurrentType]]
            && GM.RemainMasteryPoint() > 0)
        {
            GM.Mastery_Point(CurrentType)[selected[CurrentType]]++;
            GM.BuffSound(0.5f);
        }

        // The event fires even if nothing was upgraded, so the view always redraws.
        EventManager.TriggerEvent(MyEvent.Mastery_Update);
    }

    public void Select0(int n)
    {
        Select(0, n);
    }

    public void Select1(int n)
    {
        Select(1, n);
    }

    public void Select2(int n)
    {
        Select(2, n);
    }

    void Select(int type, int n)
    {
        CurrentType = type;
        // selected keeps one remembered skill per tree, so switching tabs returns to each tree's
        // last choice.
        selected[CurrentType] = n;

        EventManager.TriggerEvent(MyEvent.Mastery_Update);
    }

    public void OpenTap(int n)
    {
        for (int i = 0; i < Taps.Length; i++)
        {
            Taps[i].SetActive(false);
        }

        // Only the chosen tab stays active, and CurrentType follows it so ShowDesc draws that
        // tree.
        CurrentType = n;

        Taps[n].SetActive(true);

        MasteryUpdate();

        GM.PopSound();
    }

    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0f, 0.5f);

        popup.DOKill();
        // Deactivating on completion runs OnDisable, which removes the event listener.
        popup.DOScale(0f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
