/*
 * Runs the PVP lobby. On enable it blanks the leaderboard and requests arena state from the PVP
 * manager. Results arrive as events that fill the leaderboard, reveal the rival panel or report
 * failures. Entering a match costs nothing while more than 90 tries remain, one gem from 90 down
 * to 1, and is refused at 0. LateUpdate refreshes the reset countdown every frame and locks the
 * panel while the character is dead, waiting or lifting.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.UI;
using System;
using ScottGarland;

public class Popup_Pvp : MonoBehaviour
{
    public Image bg;
    public Transform popup;

    GameManager GM;

    public PVPManager PM;
    public pvp_ranklist myrank;
    public pvp_ranklist[] rankers;

    public Text resetTime, WLWS;

    public GameObject readyObj, enterbtn, RivalPanel;

    public PVP_showSpec userSpec, rivalSpec;

    public Text remainTry;

    MyCharacter MC;

    public GameObject requireInternet;
    public GameObject busyobj;
    public GameObject prepareobj;

    UnityAction busy, prepare;
    UnityAction notconnect;

    UnityAction leaderup;
    UnityAction rivalLoadComplete;
    UnityAction rivalLoadFail;

    public GameObject tryLock, tryfree, trygem;

    /// <summary>
    /// Reset moment in UTC, rebuilt by ShowLeaderboard from a millisecond Unix timestamp.
    /// </summary>
    DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
    public GameObject lockpanel;

    public Sprite[] auras;

    private void Awake()
    {
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();

        leaderup = new UnityAction(ShowLeaderboard);
        rivalLoadComplete = new UnityAction(OpenRival);
        rivalLoadFail = new UnityAction(FailRival);

        notconnect = new UnityAction(notConnected);
        busy = new UnityAction(Busy);
        prepare = new UnityAction(Prepare);
    }

    void OnEnable()
    {
        requireInternet.SetActive(false);
        busyobj.SetActive(false);
        prepareobj.SetActive(false);

        bg.DOKill();
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, 0.5f);

        popup.DOKill();
        popup.localScale = Vector3.one;
        popup.DOScale(0f, 0.5f).From().SetEase(Ease.OutBack);

        EventManager.StartListening(MyEvent.PVP_Leaderboard, leaderup);
        EventManager.StartListening(MyEvent.PVP_LoadRival, rivalLoadComplete);
        EventManager.StartListening(MyEvent.PVP_LoadRivalFail, rivalLoadFail);
        EventManager.StartListening(MyEvent.NotConnected, notconnect);
        EventManager.StartListening(MyEvent.PVP_busy, busy);
        EventManager.StartListening(MyEvent.PVP_Prepare, prepare);

        // Placeholders are set first and then filled in when MyEvent.PVP_Leaderboard arrives.
        LoadLeaderboard();
    }

    public void LoadLeaderboard()
    {
        for (int i = 0; i < rankers.Length; i++)
        {
            rankers[i].nameLabel.text = "-";
            rankers[i].rankLabel.text = "-";
            rankers[i].scoreLabel.text = "-";
        }

        myrank.nameLabel.text = "-";
        myrank.rankLabel.text = "-";
        myrank.scoreLabel.text = "-";

        readyObj.SetActive(false);
        enterbtn.SetActive(true);
        RivalPanel.SetActive(false);

        PM.SendData(true); //결투장 상태 불러오기
    }

    public void StartPVP()
    {
        // The isPVP flag blocks a second start while a match is already flagged.
        if (!MC.isPVP)
        {
            MC.isPVP = true;
            Close();
            EventManager.TriggerEvent(MyEvent.PVP_Start);
        }
    }

    void OnDisable()
    {
        EventManager.StopListening(MyEvent.PVP_Leaderboard, leaderup);
        EventManager.StopListening(MyEvent.PVP_LoadRival, rivalLoadComplete);
        EventManager.StopListening(MyEvent.PVP_LoadRivalFail, rivalLoadFail);
        EventManager.StopListening(MyEvent.NotConnected, notconnect);
        EventManager.StopListening(MyEvent.PVP_busy, busy);
        EventManager.StopListening(MyEvent.PVP_Prepare, prepare);
    }

    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0f, 0.5f);

        popup.DOKill();
        popup.DOScale(0f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    void ShowLeaderboard()
    {
        readyObj.SetActive(true);

        // The loop follows the server list's length, so rankers must have at least as many rows as
        // topRankers.
        for (int i = 0; i < PM.rankers.topRankers.Length; i++)
        {
            rankers[i].nameLabel.text = PM.rankers.topRankers[i].name;
            rankers[i].rankLabel.text = PM.rankers.topRankers[i].rank;
            rankers[i].scoreLabel.text = PM.rankers.topRankers[i].score;
        }

        myrank.rankLabel.text = PM.rankers.userRank + "\n(" + PM.rankers.userPercentile + ")";
        myrank.nameLabel.text = PM.myUserData.name;
        myrank.scoreLabel.text = PM.rankers.userScore;

        WLWS.text = LocalizeManager.Instance.translate("pvp_w") + " : " + PM.rankers.userRecord.winning
            + "  /  " + LocalizeManager.Instance.translate("pvp_l") + " : " + PM.rankers.userRecord.losing
            + "  /  " + LocalizeManager.Instance.translate("pvp_ws") + " : " + PM.rankers.userRecord.winningStreak;

        // pvpLimit is shown as remaining tries out of 100.
        remainTry.text = "(" + PM.myUserData.pvpLimit + "/100)";

        // The epoch is rebuilt before adding, so repeated leaderboard updates don't stack offsets.
        dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        dateTime = dateTime.AddMilliseconds(PM.rankers.resetTimestamp); // milliseconds timestamp

        tryLock.SetActive(false);
        tryfree.SetActive(false);
        trygem.SetActive(false);

        // Tiers match RequestRival: 91 or more is free, 1–90 costs a gem, 0 or less is locked.
        if (PM.myUserData.pvpLimit > 90)
        {
            tryfree.SetActive(true);
        }
        else if (PM.myUserData.pvpLimit > 0)
        {
            trygem.SetActive(true);
        }
        else
        {
            tryLock.SetActive(true);
        }
    }

    void ShowTime()
    {
        System.TimeSpan diff = dateTime - System.DateTime.UtcNow;

        // Days are unpadded and the rest are two digits, for example 1:05:09:03. Once the reset
        // moment has passed, the components come out negative.
        resetTime.text = "RESET\n" + string.Format("{0:0}:{1:00}:{2:00}:{3:00}", diff.Days, diff.Hours, diff.Minutes, diff.Seconds);
    }

    private void LateUpdate()
    {
        // The lock overlay covers the lobby whenever any of the three character states is set.
        if (!MC.isDead && !MC.isWait && !MC.isLifting)
        {
            lockpanel.SetActive(false);
        }
        else
        {
            lockpanel.SetActive(true);
        }

        ShowTime();
    }

    void notConnected()
    {
        requireInternet.SetActive(true);
    }

    void Busy()
    {
        busyobj.SetActive(true);
    }
    void Prepare()
    {
        prepareobj.SetActive(true);
    }

    public void RequestRival()
    {
        if (PM.myUserData.pvpLimit > 0)
        {
            if (PM.myUserData.pvpLimit > 90)
            {
                PM.RequestRival();
                enterbtn.SetActive(false);
            }
            else
            {
                // One gem is deducted locally before the request. The enter button stays hidden
                // until FailRival or the next leaderboard load brings it back.
                if (GM.Gem > 0)
                {
                    GM.AddGem(-1);
                    PM.RequestRival();
                    enterbtn.SetActive(false);
                }
                else
                {
                    EventManager.TriggerEvent(MyEvent.NoGem);
                }
            }
        }
    }

    void OpenRival()
    {
        RivalPanel.SetActive(true);

        ShowSpec(userSpec, PM.myUserData);
        ShowSpec(rivalSpec, PM.rivalresult);

        // The player's score label is overwritten with the leaderboard score after ShowSpec set it
        // from the user data.
        userSpec.Score.text = "SCORE : " + PM.rankers.userScore;
    }

    void FailRival()
    {
        enterbtn.SetActive(true);
    }

    void ShowSpec(PVP_showSpec specUI, PVPManager.pvp_user_data data)
    {
        // These stay 0, so armor, hood and weapon always show the first sprite of each set.
        int Weapon = 0;
        int Armor = 0;
        int Hood = 0;

        specUI.Name.text = data.name;
        specUI.Score.text = "SCORE : " + data.score;
        specUI.cLv_atk.text = data.Lv_atk.ToString();
        specUI.cLv_skill.text = data.Lv_skill.ToString();
        specUI.cLv_def.text = data.Lv_def.ToString();
        // The three lines sum the attack, defense and skill trees in that order.
        specUI.m_lvs.text = LocalizeManager.Instance.translate("m_off") + " " + mastery_sum(data.mastery_atk).ToString() + "\n" +
            LocalizeManager.Instance.translate("m_def") + " " + mastery_sum(data.mastery_def).ToString() + "\n" +
            LocalizeManager.Instance.translate("m_util") + " " + mastery_sum(data.mastery_skill).ToString() + "\n";

        #region 코스튬
        //헬멧
        if (data.Cos_Helmet > 0)
        {
            // Helmet and tail values index the sprite arrays directly, and 0 means none, so the
            // image is disabled.
            specUI.helmet.enabled = true;
            specUI.helmet.sprite = MC.Eq_Helmet[data.Cos_Helmet];
        }
        else
        {
            specUI.helmet.enabled = false;
        }

        //꼬리
        if (data.Cos_Tail > 0)
        {
            specUI.tail.enabled = true;
            specUI.tail.sprite = MC.Eq_Tails[data.Cos_Tail];
        }
        else
        {
            specUI.tail.enabled = false;
        }

        //오라
        if (data.Cos_Aura > 0)
        {
            specUI.aura.enabled = true;
            // Aura values start at 1, so value 2 picks auras[1].
            specUI.aura.sprite = auras[data.Cos_Aura - 1];
        }
        else
        {
            specUI.aura.enabled = false;
        }
        #endregion

        specUI.armor.sprite = MC.Eq_Armors[Armor];
        specUI.hood.sprite = MC.Eq_Hoods[Hood];
        specUI.weapon.sprite = MC.Eq_Weapons[Weapon];

        // Each tree's icon depends on its slots 4 and 5. For example, level only in slot 5 picks
        // icon 2.
        ChangeSkillIcon(data.mastery_atk, 0, MC.skills0, specUI);
        ChangeSkillIcon(data.mastery_def, 1, MC.skills1, specUI);
        ChangeSkillIcon(data.mastery_skill, 2, MC.skills2, specUI);

        // The fourth icon comes from slot 6, checked in the order attack, defense, skill; the
        // first tree with a level decides, and 0 is the default.
        if (data.mastery_atk[6] > 0)
        {
            specUI.skillicon[3].sprite = MC.skills3[1];
        }
        else if (data.mastery_def[6] > 0)
        {
            specUI.skillicon[3].sprite = MC.skills3[2];
        }
        else if (data.mastery_skill[6] > 0)
        {
            specUI.skillicon[3].sprite = MC.skills3[3];
        }
        else
        {
            specUI.skillicon[3].sprite = MC.skills3[0];
        }
    }

    void ChangeSkillIcon(int[] mastery, int type, Sprite[] skillicons, PVP_showSpec specUI)
    {
        // Both slots give icon 3, only slot 5 gives 2, only slot 4 gives 1, and neither gives 0.
        if (mastery[4] > 0 && mastery[5] > 0)
        {
            specUI.skillicon[type].sprite = skillicons[3];
        }
        else if (mastery[5] > 0)
        {
            specUI.skillicon[type].sprite = skillicons[2];
        }
        else if (mastery[4] > 0)
        {
            specUI.skillicon[type].sprite = skillicons[1];
        }
        else
        {
            specUI.skillicon[type].sprite = skillicons[0];
        }
    }

    /// <summary>
    /// Adds every level in the array; an empty array gives 0.
    /// </summary>
    int mastery_sum(int[] m_lvs)
    {
        int n = 0;

        for (int i = 0; i < m_lvs.Length; i++)
        {
            n += m_lvs[i];
        }

        return n;
    }
}
