/*
 * Drives the lift between floors. TakeOn, fired by the NextFloor event, carries the character up,
 * increments the floor and calls TakeOff, which rebuilds the map and brings the lift back down
 * with the character. The up coroutine animates the rope, body, shadow, gear and doors for both
 * directions, and its flag decides whether the character boards or leaves. Dead and Ascend run
 * their own fade sequences that reset shared GameManager state, then replay the arrival or load
 * the Intro scene. Start requests the top 30 leaderboard scores, which ShowRanker writes onto the
 * statues.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using ScottGarland;
using UnityEngine.UI;

public class Lift : MonoBehaviour
{
	public SpriteRenderer rope1;
	public SpriteRenderer rope2;
	public Transform body;
	public Transform gear;
	public Transform shadow;
	public Transform doorL, doorR;
	MyCharacter MC;
    public Transform Chabody;
    public Transform liftPos;
	GameManager GM;
	UIManager UM;
	SkillManager SM;

	public SpriteRenderer dL, dR;

	float h=68.75f;

	float doorX = -0.7f;
	float doorX0 = -0.27f;

	Fade fade;

	Generator GR;
	public EZObjectPools.EZObjectPool potPool;

    public RectTransform loadingTower;

	/// <summary>
	/// Created once in Awake so that OnEnable and OnDisable register and remove the same delegate
	/// instance; a fresh delegate would not be removed.
	/// </summary>
	UnityEngine.Events.UnityAction nextF;

	public GameObject bonus;

    public List<UM_Score> RankList = new List<UM_Score>();
    public StatueRandom[] statues;

    private Collider2D checkResult;

    public Sprite[] potimgs;

    void Awake()
	{
		GM = GameManager.Instance;
		MC = FindObjectOfType<MyCharacter>();
		UM = FindObjectOfType<UIManager>();
		fade = FindObjectOfType<Fade>();
		SM = FindObjectOfType<SkillManager>();
		GR = FindObjectOfType<Generator> ();
		nextF = new UnityEngine.Events.UnityAction (TakeOn);
	}

    /// <summary>
    /// Unsubscribes itself first, so only the first loaded score list is handled; on failure
    /// RankList keeps its previous contents.
    /// </summary>
    void CallPlayerScore(UM_LeaderboardResult res)
    {
        UM_GameServiceManager.ActionScoresListLoaded -= CallPlayerScore;
        if (res.IsSucceeded)
        {
            RankList = res.Leaderboard.GetScoresList(UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL);

            ShowRanker();
        }
    }

    private void OnEnable()
	{
		EventManager.StartListening(MyEvent.NextFloor, nextF);
    }

	private void OnDisable()
	{
		EventManager.StopListening(MyEvent.NextFloor, nextF);
	}

	void OnDestroy()
	{
		UM_GameServiceManager.ActionScoresListLoaded -= CallPlayerScore;
	}

	void Start()
	{
        RankList.Clear();

        //Subscribing to scores list loaded event
        UM_GameServiceManager.ActionScoresListLoaded += CallPlayerScore;
        UM_GameServiceManager.Instance.LoadTopScores("Highest_Floor", 30, UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL);
	}

	[ContextMenu ("Test")]
	public void TakeOn() {
		bonus.SetActive (false);
		// Maps the floor to a tower offset that wraps into 50..149 above 100, e.g. Floor 150 gives
		// num 149, then 49 + 50 = 99, so the tower sits at -68.75 * 99.
		int num = GM.Floor - 1;
		if (num > 100) {
			num = num % 100 + 50;
		}
		Debug.Log ("테이크온");
        loadingTower.DOKill();
        // A duration of 0 snaps the tower at once, and DOKill above stops any running tween so it
        // cannot overwrite this position.
        loadingTower.DOAnchorPosY(-h * num, 0);
        GM.Save ();
		MC.Talk (Msg.Win);
		SM.ResetSkillCool ();
		StartCoroutine (up (true));
    }

    public void Dead()
    {
        StartCoroutine(dead());
    }

    /// <summary>
    /// Failing a boss fight sets isFail; the floor is kept, while enemies, monster stats, HP and UI
    /// are reset behind the fade before up(false) replays the arrival.
    /// </summary>
    IEnumerator dead()
    {
        MC.Talk(Msg.Dead);
		if (GM.Battle.Equals (BattleStatus.Boss)) {
			GM.isFail = true;
		}
        yield return new WaitForSeconds(1f);
        fade.Up();
        int num = GM.Floor - 1;
        if (num > 100)
        {
            num = num % 100 + 50;
        }
        loadingTower.DOKill();
        loadingTower.DOAnchorPosY(-h * num, 0);
        yield return new WaitForSeconds(1f);
        GR.AllOff();
        MC.remainEnemyN = MC.EnemyNDefault;
        GM.SetMonStatus();
        GM.FullHP();
        UM.Init();
        yield return new WaitForSeconds(1f);
        UM.CloseBtns();
        fade.Down();
		SM.ResetSkillCool ();
		StartCoroutine(up(false));
    }

    public void Ascend()
    {
        StartCoroutine(asc());
    }

    IEnumerator asc()
    {
        UM.CloseBtns();
        yield return new WaitForSeconds(2f);
        fade.Up();
        loadingTower.DOKill();
        loadingTower.DOAnchorPosY(0, 0);
        yield return new WaitForSeconds(2f);
        
        if (GM.DoubleAscend)
        {
            GM.AddFish(GM.AscendFish(true, GM.Floor) * 2);
        }
        else
        {
			GM.AddFish(GM.AscendFish (true, GM.Floor));
        }
        GM.AscendReset();
        MC.remainEnemyN = MC.EnemyNDefault;
        GM.SetMonStatus();
        GM.FullHP();
        UM.Init();
        int num = GM.Floor - 1;
        if (num > 100)
        {
            num = num % 100 + 50;
        }
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene("Intro");
    }

    void AskReview()
    {
        ThirdPartyManager.instance.AskReview();
    }

	/// <summary>
	/// Second half of a floor change, also called from up(true): shows the ascend bonus once and
	/// clears its flag, asks for a review 3 s later on the first ascension with a bonus, and slides
	/// the tower over 1.5 s after a 0.5 s delay.
	/// </summary>
	public void TakeOff() {
        bonus.SetActive(GM.ascendbonus);
        if (GM.AscendNum.Equals(1) && GM.ascendbonus)
        {
            Invoke("AskReview", 3f);
        }
        GM.ascendbonus = false;
        Debug.Log ("테이크오프");
		int num = GM.Floor - 1;
		if(num >100){
			num = num%100+50;
		}
        loadingTower.DOAnchorPosY(-h * num, 1.5f)
            .SetDelay(0.5f);
		MC.remainEnemyN = MC.EnemyNDefault;
		GM.SetMonStatus ();
		UM.Init ();
		fade.Down ();
		StartCoroutine (up (false));
		// The ascend tutorial appears only on floor 20 before any ascension.
		if (GM.AscendNum.Equals (0) && GM.Floor.Equals (20)) {
			UM.ShowAscendTuto();
		}
		if (MC.isPVP) {
			MC.PvPTargetOn ();
		}
	}

	/// <summary>
	/// TakeOn true means the character boards and the floor advances afterwards; false means a new
	/// map is built and the character steps out, with the door sprites' sorting order switching
	/// between 3 and 0 at each stage.
	/// </summary>
	IEnumerator up(bool TakeOn) {
		if (!TakeOn) {
			System.GC.Collect ();
			yield return new WaitForSeconds (0.1f);
			NewMapSetting ();
			UM.ShowUI ();
			// An unfinished boss fight drops back to BeforeBoss on arrival, which also closes the
			// buttons below.
			if (GM.Battle.Equals (BattleStatus.Boss)) {
				GM.Battle = BattleStatus.BeforeBoss;
			}
			MC.Born ();
			MC.transform.position = Vector3.zero;
			if (GM.Battle.Equals (BattleStatus.BeforeBoss)) {
				UM.CloseBtns ();
			}
			MC.isRebornByMastery = false;
			MC.isRebornByCan = false;
		}
		MC.isLifting = true;
		Vector3 pos = new Vector3 (0, 10, 0.2f);
		Vector2 size = new Vector2 (0.09375f, 5);
		Vector2 size2 = new Vector2 (0.09375f, 30);
		Vector3 scale = Vector3.zero;
		Vector3 rot = new Vector3 (0, 0, -10);
		shadow.localScale = scale;
		doorL.DOLocalMoveX (doorX0, 0).SetEase(Ease.OutBack);
		doorR.DOLocalMoveX (-doorX0, 0).SetEase(Ease.OutBack);
		if (!TakeOn) {
            Chabody.SetParent(liftPos);
			Chabody.DOLocalMove(Vector3.zero, 0).SetEase(Ease.OutBack);
			dL.sortingOrder = 3;
			dR.sortingOrder = 3;
		} 
		else {
			dL.sortingOrder = 0;
			dR.sortingOrder = 0;
			Chabody.SetParent(MC.transform);
			Chabody.DOLocalMove(Vector3.zero, 0).SetEase(Ease.OutBack);
		}
		// Descent: about 100 fixed steps grow rope1 from 5 to 15, shrink rope2 from 30 to 20,
		// lower the body from y 10 to about 0, grow the shadow to about scale 1 and turn the gear
		// 10 degrees a step.
		while (size.y < 15) {
			size.y += 0.1f;
			size2.y -= 0.1f;
			pos.y -= 0.1f;
			scale += 0.01f * Vector3.one;
			rope1.size = size;
			rope2.size = size2;
			body.localPosition = pos;
			shadow.localScale = scale;
			gear.localEulerAngles += rot;
			yield return new WaitForFixedUpdate ();
		}
		doorL.DOLocalMoveX (doorX, 0.5f).SetEase(Ease.OutBack);
		doorR.DOLocalMoveX (-doorX, 0.5f).SetEase(Ease.OutBack);
		yield return new WaitForSeconds (0.5f);
		if (!TakeOn) {
			Chabody.SetParent (MC.transform);
			Chabody.DOLocalMove (Vector3.zero, 0.5f).SetEase (Ease.OutBack);
			MC.Talk (Msg.Start);
		}
		else {
            Chabody.SetParent(liftPos);
            Chabody.DOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.OutBack);
        }

		yield return new WaitForSeconds (1f);
		if (!TakeOn) {
			dL.sortingOrder = 0;
			dR.sortingOrder = 0;
		}
		else {
			dL.sortingOrder = 3;
			dR.sortingOrder = 3;
		}
		doorL.DOLocalMoveX(doorX0, 0.5f).SetEase(Ease.InBack);
		doorR.DOLocalMoveX(-doorX0, 0.5f).SetEase(Ease.InBack);
		yield return new WaitForSeconds (0.7f);
		pos = new Vector3 (0, .165f, 0.2f);
		size = new Vector2 (0.09375f, 15);
		size2 = new Vector2 (0.09375f, 20);
		if (TakeOn) {
			fade.Up ();
		}
		// Ascent: about 50 steps at double speed reverse the descent, bringing rope1 back to 5,
		// the body to about y 10.165 and the shadow back to about 0.
		while (size.y > 5) {
			size.y -= 0.2f;
			size2.y += 0.2f;
			pos.y += 0.2f;
			scale -= 0.02f * Vector3.one;
			rope1.size = size;
			rope2.size = size2;
			body.localPosition = pos;
			shadow.localScale = scale;
			gear.localEulerAngles -= 2 * rot;
			yield return new WaitForFixedUpdate ();
		}
		yield return new WaitForSeconds (0.1f);
		if (!TakeOn) {
			MC.isLifting = false;
			UM.ShowBossBtn ();
			EventManager.TriggerEvent (MyEvent.ReTarget);
		} 
		else {
			// Floor and MaxFloor change only after the lift has risen; TakeOff then starts the
			// arrival on the new floor.
			GM.Floor++;
			if (GM.MaxFloor < GM.Floor) {
				GM.MaxFloor = GM.Floor;
			}
            ThirdPartyManager.instance.SubmitFloor();
            yield return new WaitForSeconds (1f);
			TakeOff ();
		}
	}

	public void NewMapSetting() {
        MC.MapSet();
        
		// Every pooled pot is hidden first, then 10 are placed at free random spots within 40
		// units of the origin, each with a random sprite.
		for (int i = 0; i < potPool.ObjectList.Count; i++) {
            potPool.ObjectList[i].SetActive(false);
        }

        for (int j = 0; j < 10; j++)
        {
            GameObject obj;
            potPool.TryGetNextObject(ranPos(Vector3.zero, 40f), Quaternion.identity, out obj);
            obj.SetActive(true);
            obj.GetComponent<SpriteRenderer>().sprite = potimgs[Random.Range(0, potimgs.Length)];
        }

        ShowRanker();
    }

    private void ShowRanker()
    {
        // Draws four distinct indices in 0..29 to match the 30 scores requested in Start; statue i
        // shows entry idx[i] only if the list is that long, otherwise its text stays empty.
        int[] idx = new int[4];
        idx[0] = Random.Range(0, 30);
        do
        {
            idx[1] = Random.Range(0, 30);
        }
        while (idx[1].Equals(idx[0]));
        do
        {
            idx[2] = Random.Range(0, 30);
        }
        while (idx[2].Equals(idx[0]) || idx[2].Equals(idx[1]));
        do
        {
            idx[3] = Random.Range(0, 30);
        }
        while (idx[3].Equals(idx[0]) || idx[3].Equals(idx[1]) || idx[3].Equals(idx[2]));

        for (int i = 0; i < statues.Length; i++)
        {
            statues[i].init();
            statues[i].names.text = string.Empty;
        }

        if (RankList.Count > 0)
        {
            for (int i = 0; i < statues.Length; i++)
            {
                if (idx[i] < RankList.Count && RankList[idx[i]] != null)
                {
                    statues[i].names.text = "Rank." + RankList[idx[i]].Rank + "\n" + RankList[idx[i]].LongScore + "F - " + RankList[idx[i]].Player.Name;
                }
            }
        }
    }

    private Vector3 ranPos(Vector3 pos, float range)
    {
        Vector3 result = Vector3.zero;
        // Keeps drawing points in the square of half-width range around pos until a 1x1 box at
        // that point overlaps no 2D collider.
        do
        {
            checkResult = null;
            result = pos + new Vector3(Random.Range(-range, range), Random.Range(-range, range), 0);
            // 몬스터 겹치지 말라고 설정함
            checkResult = Physics2D.OverlapBox(result, Vector2.one, 0);
        } while (checkResult != null);

        return result;
    }
}
