/*
 * Runs the costume popup: tabs of owned helmets and tails built from pooled cells, gem-paid draws
 * for a new helmet or tail, and aura selection. Auras unlock by ascension count, highest floor,
 * character level or VIP status. A draw charges 50 gems and rolls a grade tier. It then picks a
 * random item of that grade, adds the item to the owned list if it is new, and shows the result
 * with stars. One second later it rebuilds the list and shows a second panel, and the isdone flag
 * blocks new draws until then. While enabled, the popup listens for CostumeUpdate and AuraUpdate.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using ScottGarland;
using System.Collections.Generic;
using System.Linq;
public class Popup_Costume : MonoBehaviour {

    public Image bg;
    public Transform popup;
    public GameObject[] Taps;
    public EZObjectPools.EZObjectPool cellpool1;
    public EZObjectPools.EZObjectPool cellpool2;
    public EZObjectPools.EZObjectPool cellpool3;
    public GameObject btn_helmet;
    public GameObject btn_tail;
    private GameManager GM;
    private MyCharacter MC;
    public Image helmet;
    public Image tail;
    public Image wp;
    public Image armor;
    public Image hood;
    private UIManager UM;
    public GameObject pop;

    public Image p_head;
    public Text p_title;
    public Text p_desc;

    public Image p_tail;

    public GameObject p_h_obj;
    public GameObject p_t_obj;

    public GameObject pop2;
    public GameObject[] p_Stars;

    /// <summary>
    /// Bonus text indexed by grade 0–4; for example, grade 2 shows "+5%".
    /// </summary>
    private string[] p = { "+1%", "+3%", "+5%", "+7%", "+10%" };

    /// <summary>
    /// Cells taken from the pools by the latest ShowEq; the next ShowEq deactivates and clears them
    /// so the pool can hand them out again.
    /// </summary>
    private List<GameObject> p1 = new List<GameObject>();
    private List<GameObject> p2 = new List<GameObject>();

    public int CurrentTap = 0;
    public GameObject[] AuraLock;
    public GameObject[] AuraEq;
    public GameObject[] AuraUnEq;
    public Sprite[] auras;
    public Image auraEffect;
    public GameObject auraEffectObj;

    UnityEngine.Events.UnityAction costume;
    UnityEngine.Events.UnityAction aura;

    /// <summary>
    /// False until the first OnEnable and from the start of OpenPop until pop2delay; both draw
    /// methods return early while it is false.
    /// </summary>
    bool isdone = false;

    private void Awake()
    {
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
        UM = FindObjectOfType<UIManager>();
        costume = new UnityEngine.Events.UnityAction(ShowEq);
        aura = new UnityEngine.Events.UnityAction(SetAura);
        // After this pair of calls tab 0 is visible and CurrentTap is 0; each call also plays the
        // pop sound and runs ShowEq.
        OpenTap(1);
        OpenTap(0);
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
        // The equipped weapon, armor and hood sprites are copied from the character each time the
        // popup opens.
        wp.sprite = MC.Eq_Weapons[MC.CurrentWeaponN];
        armor.sprite = MC.Eq_Armors[MC.CurrentArmorN];
        hood.sprite = MC.Eq_Hoods[MC.CurrentHoodN];

        bg.DOKill();
        bg.DOFade(0, 0f);
        bg.DOFade(0.6f, 0.5f);

        popup.DOKill();
        popup.localScale = Vector3.one;

        popup.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        ShowEq();
        EventManager.StartListening(MyEvent.CostumeUpdate, costume);
        EventManager.StartListening(MyEvent.AuraUpdate, aura);
        isdone = true;

        // Every lock is set first, then opened by threshold: slot 0 at 1 ascension, 3 at 30, 4 at
        // 50; slot 1 at max floor 50, 2 at 100, 6 at 300; slot 5 at character level 30; slot 7 for
        // VIP. AuraLock therefore needs at least eight entries.
        for (int i = 0; i < AuraLock.Length; i++)
        {
            AuraLock[i].SetActive(true);
        }

        if((int)GM.AscendNum >= 1) { AuraLock[0].SetActive(false); }
        if((int)GM.AscendNum >= 30) { AuraLock[3].SetActive(false); }
        if((int)GM.AscendNum >= 50) { AuraLock[4].SetActive(false); }

        if((int)GM.AscendMaxF >= 50) { AuraLock[1].SetActive(false); }
        if ((int)GM.AscendMaxF >= 100) { AuraLock[2].SetActive(false); }
        if ((int)GM.AscendMaxF >= 300) { AuraLock[6].SetActive(false); }

        if ((int)GM.CharacterLv >= 30) { AuraLock[5].SetActive(false); }
        
        if((bool)GM.isVIP) { AuraLock[7].SetActive(false); }
        
        
        SetAura();
    }

    /// <summary>
    /// GM.Aura is 1-based and 0 means none, so aura N uses auras[N-1]. Every slot shows its equip
    /// button except the current aura's slot, which shows unequip; for example, Aura 3 flips slot
    /// 2.
    /// </summary>
    private void SetAura()
    {
        if ((int)GM.Aura <= 0) { auraEffectObj.SetActive(false); }
        else
        {
            auraEffectObj.SetActive(true);
            auraEffect.sprite = auras[GM.Aura - 1];
        }

        for (int i = 0; i < AuraEq.Length; i++)
        {
            AuraEq[i].SetActive(true);
            AuraUnEq[i].SetActive(false);
            if (i.Equals(GM.Aura-1))
            {
                AuraEq[i].SetActive(false);
                AuraUnEq[i].SetActive(true);
            }
        }
    }

    private void OnDisable()
    {
        EventManager.StopListening(MyEvent.CostumeUpdate, costume);
        EventManager.StopListening(MyEvent.AuraUpdate, aura);
    }

    /// <summary>
    /// Gems are taken before the draw; when there are fewer than 50, only the NoGem event fires.
    /// </summary>
    public void GotchaHelmet()
    {
        if (!isdone) { return; }
        if ((int)GM.Gem >= 50)
        {
            GM.AddGem(-50);
            SA.Analytics.Google.Manager.Client.SendEventHit("보석 사용", "타입 : 헬멧 가챠", "환생 횟수 : " + GM.AscendNum);
            ThirdPartyManager.instance.SendEvent(TrackingEventType.BuyHelmet, "helmet");
            OpenPop(0);
        }
        else { EventManager.TriggerEvent(MyEvent.NoGem); }
    }

    public void GotchaTail()
    {
        if(!isdone) { return;}
        if ((int)GM.Gem >= 50)
        {
            GM.AddGem(-50);
            SA.Analytics.Google.Manager.Client.SendEventHit("보석 사용", "타입 : 꼬리 가챠", "환생 횟수 : " + GM.AscendNum);
            ThirdPartyManager.instance.SendEvent(TrackingEventType.BuyTail, "tail");
            OpenPop(1);
        }
        else { EventManager.TriggerEvent(MyEvent.NoGem); }
    }

    /// <summary>
    /// Clears the stars and both result views, then draws. The star count is grade + 1, so grade 0
    /// lights one star and grade 4 needs five entries in p_Stars. A duplicate leaves the owned list
    /// unchanged.
    /// </summary>
    public void OpenPop(int type)
    {
        isdone = false;
        pop2.SetActive(false);
        pop.SetActive(true);

        p_h_obj.SetActive(false);
        p_t_obj.SetActive(false);

        for(int i = 0; i < p_Stars.Length; i++)
        {
            p_Stars[i].SetActive(false);
        }

        int r = 0;
        switch (type)
        {
            case 0:
                r = Result_helmet();
                if (!GM.MyHelmets.Contains(r))
                {
                    GM.MyHelmets.Add(r);
                }

                for(int i = 0; i < GM.Grade_helmet[r] + 1; i++)
                {
                    p_Stars[i].SetActive(true);
                }
                
                p_h_obj.SetActive(true);
                p_head.sprite = MC.Eq_Helmet[r];
                // Draws never return index 0, so the key uses r - 1; r = 1 reads "cat_head_0".
                p_title.text = LocalizeManager.Instance.translate("cat_head_" + (r-1));
                p_desc.text = LocalizeManager.Instance.translate("atk") + p[GM.Grade_helmet[r]];
                break;
            case 1:
                r = Result_tail();
                if (!GM.MyTails.Contains(r))
                {
                    GM.MyTails.Add(r);
                }
                else { Debug.Log("꽝"); }
                for (int i = 0; i < GM.Grade_Tail[r] + 1; i++)
                {
                    p_Stars[i].SetActive(true);
                }
                p_t_obj.SetActive(true);
                p_tail.sprite = MC.Eq_Tails[r];
                p_title.text = LocalizeManager.Instance.translate("cat_tail_" + (r - 1));
                p_desc.text = LocalizeManager.Instance.translate("def") + p[GM.Grade_Tail[r]];
                break;
        }

        // After one second, pop2delay rebuilds the list and re-enables drawing.
        StartCoroutine(openpopdelay());
    }

    IEnumerator openpopdelay()
    {
        yield return new WaitForSeconds(1.0f);
        pop2delay();
    }

    /// <summary>
    /// The tier comes from one roll: below 0.4 gives grade 0 (40%), below 0.7 grade 1 (30%), below
    /// 0.9 grade 2 (20%), below 0.98 grade 3 (8%), else grade 4 (2%). Indexes from 1 to Length - 1
    /// are then drawn until one has that grade, so each item within a tier is equally likely.
    /// </summary>
    private int Result_helmet()
    {
        //코스튬 뽑기
        float random = Random.value;
        int cat = 0;
        if (random < 0.4f) { cat = 0; }
        else if (random < 0.7f) { cat = 1; }
        else if (random < 0.9f) { cat = 2; }
        else if (random < 0.98f) { cat = 3; }
        else { cat = 4; }

        int grade = 0;
        int r = 0;

        do
        {
            r = Random.Range(1, GM.Grade_helmet.Length);
            grade = GM.Grade_helmet[r];
        } while (grade != cat);

        return r;
    }

    /// <summary>
    /// Same tier roll and redraw loop as Result_helmet, over Grade_Tail.
    /// </summary>
    private int Result_tail()
    {
        //코스튬 뽑기
        float random = Random.value;
        int cat = 0;
        if (random < 0.4f) { cat = 0; }
        else if (random < 0.7f) { cat = 1; }
        else if (random < 0.9f) { cat = 2; }
        else if (random < 0.98f) { cat = 3; }
        else { cat = 4; }

        int grade = 0;
        int r = 0;

        do
        {
            r = Random.Range(1, GM.Grade_Tail.Length);
            grade = GM.Grade_Tail[r];
        } while (grade != cat);

        return r;
    }

    private void pop2delay()
    {
        ShowEq();
        pop2.SetActive(true);
        isdone = true;
    }

    /// <summary>
    /// Releases the previous cells, then takes one pooled cell per owned item on the current tab;
    /// only tabs 0 and 1 fill the list.
    /// </summary>
    public void ShowEq()
    {
        for (int i = 0; i < p1.Count; i++)
        {
            p1[i].SetActive(false);
        }

        for (int i = 0; i < p2.Count; i++)
        {
            p2[i].SetActive(false);
        }

        p1.Clear();
        p2.Clear();

        switch (CurrentTap)
        {
            case 0:
                for(int i = 0; i < GM.MyHelmets.Count; i++)
                {
                    GameObject cell;
                    cellpool1.TryGetNextObject(Vector3.zero, Quaternion.identity, out cell);
                    cell.transform.localScale = Vector3.one;
                    cell.SetActive(true);
                    // Each new cell is moved to sibling index 1, so later items end up ahead of
                    // earlier ones, just after the first child.
                    cell.transform.SetSiblingIndex(1);
                    cell.GetComponent<CostumeCell>().Init(0, GM.MyHelmets[i]);
                    p1.Add(cell);
                }
                break;
            case 1:
                for (int i = 0; i < GM.MyTails.Count; i++)
                {
                    GameObject cell;
                    cellpool2.TryGetNextObject(Vector3.zero, Quaternion.identity, out cell);
                    cell.transform.localScale = Vector3.one;
                    cell.SetActive(true);
                    cell.transform.SetSiblingIndex(1);
                    cell.GetComponent<CostumeCell>().Init(1, GM.MyTails[i]);
                    p2.Add(cell);
                }
                break;
        }

        // A value of 0 means nothing is equipped, so the preview image is disabled.
        if (GM.Helmet > 0)
        {
            helmet.enabled = true;
            helmet.sprite = MC.Eq_Helmet[GM.Helmet];
        }
        else
        {
            helmet.enabled = false;
        }

        if (GM.Tail > 0)
        {
            tail.enabled = true;
            tail.sprite = MC.Eq_Tails[GM.Tail];
        }
        else
        {
            tail.enabled = false;
        }

        // Sprite index 0 is never drawn, so the draw button hides once owned count reaches length
        // minus one; for example, 11 helmet sprites and 10 owned hides it.
        if(MC.Eq_Helmet.Length - 1 <= GM.MyHelmets.Count)
        {
            btn_helmet.SetActive(false);
        }
        else
        {
            btn_helmet.SetActive(true);
        }

        if(MC.Eq_Tails.Length - 1 <= GM.MyTails.Count)
        {
            btn_tail.SetActive(false);
        }
        else
        {
            btn_tail.SetActive(true);
        }
    }

    /// <summary>
    /// Works like ShowEq, but deactivates every object the pool holds instead of a tracked list,
    /// and keeps no record of the cells it places.
    /// </summary>
    private void ReShow(List<ObscuredInt> data, int Type, EZObjectPools.EZObjectPool pool)
    {
        if(pool.ObjectList.Count > 0)
        {
            for(int i = 0; i < pool.ObjectList.Count; i++)
            {
                pool.ObjectList[i].SetActive(false);
            }
        }

        for (int i = 0; i < data.Count; i++)
        {
            GameObject cell;
            pool.TryGetNextObject(Vector3.zero, Quaternion.identity, out cell);
            cell.transform.localScale = Vector3.one;
            cell.SetActive(true);
            cell.transform.SetSiblingIndex(1);
            cell.GetComponent<CostumeCell>().Init(Type, data[i]);
        }
    }

    /// <summary>
    /// Stores the aura and fires AuraUpdate, which reaches SetAura while this popup is listening,
    /// then fires Upgrade.
    /// </summary>
    public void ChangeAura(int N)
    {
        GM.Aura = N;
        EventManager.TriggerEvent(MyEvent.AuraUpdate);
        EventManager.TriggerEvent(MyEvent.Upgrade);
    }

    /// <summary>
    /// Shows only tab n, which must be a valid index into Taps, then rebuilds the list for it.
    /// </summary>
    public void OpenTap(int n)
    {
        CurrentTap = n;

        for(int i = 0; i < Taps.Length; i++)
        {
            Taps[i].SetActive(false);
        }

        Taps[n].SetActive(true);
        GM.PopSound();
        ShowEq();
    }

    /// <summary>
    /// Shrinks with InBack and deactivates on completion; reopening runs OnEnable, which rebuilds
    /// the equipment, listeners and aura locks.
    /// </summary>
    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0, 0.5f);

        popup.DOKill();
        popup.DOScale(0, 0.5f).SetEase(Ease.InBack).OnComplete(() => { gameObject.SetActive(false); });
    }
}
