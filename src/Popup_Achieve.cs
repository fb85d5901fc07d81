/*
 * Shows an achievement popup with seven tracks, each at a level from 0 to 9. Every LateUpdate,
 * Init reads each track's progress counter and goal table from GameManager. It fills the track's
 * gauge and description text and shows the gem reward for the current level. GetReward pays that
 * reward through AddGem and raises the level, and a track above level 9 has its cell hidden.
 * OnEnable and Close run the DOTween open and close animations.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using ScottGarland;


public class Popup_Achieve : MonoBehaviour {

    public Image bg;
    public Transform popup;


    /// <summary>
    /// Reward tables are indexed by the track's level, and track n uses reward(n+1); for example,
    /// track 0 at level 3 pays reward1[3] = 20 gems.
    /// </summary>
    private int[] reward1 = { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50 };
    private int[] reward2 = { 2, 4, 6, 8, 10, 12, 14, 16, 18, 20 };//skill
    private int[] reward3 = { 2, 4, 6, 8, 10, 12, 14, 16, 18, 20 }; //mon
    private int[] reward4 = { 2, 4, 6, 8, 10, 12, 14, 16, 18, 20 }; //boss
    private int[] reward5 = { 3, 6, 9, 12, 15, 18, 21, 24, 27, 30 }; //lv
    private int[] reward6 = { 50, 100, 150, 200, 250, 300, 350, 400, 450, 500};//Cos
    private int[] reward7 = { 50, 100, 150, 200, 250, 300, 350, 400, 450, 500};//Pet

    private GameManager GM;
    private MyCharacter MC;
    public Text[] Desces;
    public Image[] gages;
    public GameObject[] locks;
    public Text[] rewardLabel;
    public GameObject[] cells;

    private void Awake()
    {
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
    }

    private void OnEnable()
    {
        // Kill tweens still running on the same target first, so an old fade does not keep
        // fighting the new one.
        bg.DOKill();
        // The fade starts from fully transparent at once, then reaches 0.6 alpha over half a
        // second.
        bg.DOFade(0, 0f);
        bg.DOFade(0.6f, 0.5f);

        popup.DOKill();
        // Close leaves the scale at 0, so it is reset to 1 first; otherwise the From tween below
        // would animate from 0 to 0.
        popup.localScale = Vector3.one;

        // From() animates from scale 0 up to the current scale of 1, with an OutBack overshoot.
        popup.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
    }


    /// <summary>
    /// Runs every frame from LateUpdate, so the texts and gauges follow counter changes while the
    /// popup is open.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < cells.Length; i++)
        {
            // A level above 9 means all ten tiers are claimed, so the cell is hidden; nothing here
            // shows it again.
            if (GM.AchieveLv[i] > 9) { cells[i].SetActive(false); }
        }

        for (int i = 0; i < locks.Length; i++)
        {
            // The lock overlay stays visible while AchieveCanGet is false for that track.
            locks[i].SetActive(!GM.AchieveCanGet[i]);
        }

        // Track 0 is built inline because its text adds "F" floor suffixes; it compares AscendMaxF
        // with achGoal1.
        if (GM.AchieveLv[0] <= 9)
        {
            Desces[0].text = LocalizeManager.Instance.translate("achievement1") + " Lv." + (GM.AchieveLv[0] + 1) +"\n ( " + GM.AscendMaxF + "F/" + GM.achGoal1[GM.AchieveLv[0]] + "F )";
            // Multiplying by 1f forces float division; for example, floor 12 against a goal of 20
            // gives a fill of 0.6.
            gages[0].fillAmount = (int)GM.AscendMaxF * 1f / GM.achGoal1[GM.AchieveLv[0]];
        }

        Desces[1].text = Result(1, (int)GM.SkillUseNum, GM.achGoal2);
        Desces[2].text = Result(2, (int)GM.KillMonNum, GM.achGoal3);
        Desces[3].text = Result(3, (int)GM.KillBossNum, GM.achGoal4);
        Desces[4].text = Result(4, (int)GM.CharacterLv, GM.achGoal5);
        Desces[5].text = Result(5, GM.cosnum(), GM.achGoal6);
        Desces[6].text = Result(6, GM.petnum(), GM.achGoal7);


        if (GM.AchieveLv[0] <= 9) { rewardLabel[0].text = reward1[GM.AchieveLv[0]].ToString();}
        if (GM.AchieveLv[1] <= 9) { rewardLabel[1].text = reward2[GM.AchieveLv[1]].ToString();}
        if (GM.AchieveLv[2] <= 9) { rewardLabel[2].text = reward3[GM.AchieveLv[2]].ToString();}
        if (GM.AchieveLv[3] <= 9) { rewardLabel[3].text = reward4[GM.AchieveLv[3]].ToString();}
        if (GM.AchieveLv[4] <= 9) { rewardLabel[4].text = reward5[GM.AchieveLv[4]].ToString();}
        if (GM.AchieveLv[5] <= 9) { rewardLabel[5].text = reward6[GM.AchieveLv[5]].ToString();}
        if (GM.AchieveLv[6] <= 9) { rewardLabel[6].text = reward7[GM.AchieveLv[6]].ToString();}
    }

    /// <summary>
    /// type is both the index into AchieveLv and gages and, plus one, the key suffix, so type 2
    /// reads "achievement3". A finished track gets empty text and an untouched gauge.
    /// </summary>
    private string Result(int type, int current, int[] goal)
    {
        if (GM.AchieveLv[type] > 9) { return string.Empty; }
        gages[type].fillAmount = current * 1f / goal[GM.AchieveLv[type]];
        return LocalizeManager.Instance.translate("achievement" + (type + 1)) + " Lv." + (GM.AchieveLv[type] + 1)+ "\n ( " + current + "/" + goal[GM.AchieveLv[type]] + " )";
    }
    
    private void LateUpdate()
    {
        Init();
    }


    /// <summary>
    /// Chooses the reward table by type, adds the gems, then raises the level; the next LateUpdate
    /// shows the new tier's goal and reward.
    /// </summary>
    public void GetReward(int type)
    {
        int reward = 0;
        switch (type)
        {
            case 0:
                reward = reward1[GM.AchieveLv[type]];
                break;
            case 1:
                reward = reward2[GM.AchieveLv[type]];
                break;
            case 2:
                reward = reward3[GM.AchieveLv[type]];
                break;
            case 3:
                reward = reward4[GM.AchieveLv[type]];
                break;
            case 4:
                reward = reward5[GM.AchieveLv[type]];
                break;
            case 5:
                reward = reward6[GM.AchieveLv[type]];
                break;
            case 6:
                reward = reward7[GM.AchieveLv[type]];
                break;
        }

        GM.AddGem(reward);
        GM.AchieveLv[type]++;
    }

    /// <summary>
    /// The popup shrinks with InBack and is deactivated on completion, so OnEnable replays the
    /// opening animation next time.
    /// </summary>
    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0, 0.5f);

        popup.DOKill();
        popup.DOScale(0, 0.5f).SetEase(Ease.InBack).OnComplete(() => { gameObject.SetActive(false); });
    }
}
