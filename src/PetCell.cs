/*
 * One shop row for the pet at PetNum. It shows the localized name and bonus, switches the buy,
 * equip and unequip buttons from GameManager's BuyPets and Pets flags, and redraws whenever
 * PetUpdate fires while it is enabled. Buying deducts gems and logs analytics, while equipping
 * only flips the flag. Both broadcast PetUpdate, so every enabled row refreshes.
 */
using UnityEngine;
using UnityEngine.Events;
public class PetCell : MonoBehaviour
{
    public int PetNum;
    /// <summary>
    /// Three parallel tables indexed by PetNum, each with 10 entries, so PetNum must be 0 to 9. The
    /// name key is built separately as "pet_" plus PetNum.
    /// </summary>
    string[] descs = { "getcoin", "reconnect_reward", "flee", "stun", "crit", "slow", "atkspeed", "cooltime", "vamp", "critdmg" };
    string[] descs2 = { "+3%", "+3%", "+3%", "+3%", "+3%", "+5%", "+5%", "-5%", "+10%", "+15%" };
    int[] price = { 150, 150, 300, 300, 600, 600, 1500, 1500, 3000, 3000 };

    public UnityEngine.UI.Text Title;
    public UnityEngine.UI.Text Desc;
    GameManager GM;
    public GameObject eqbtn;
    public GameObject uneqbtn;
    public GameObject buybtn;

    UnityAction petup;
    void Awake()
    {
        GM = GameManager.Instance;
        petup = new UnityAction(Init);
    }

    void OnEnable()
    {
        Title.text = LocalizeManager.Instance.translate("pet_" + PetNum);
        Desc.text = LocalizeManager.Instance.translate(descs[PetNum]) + descs2[PetNum];
        Init();
        // The listener is added after the first Init and removed in OnDisable, so hidden rows
        // ignore updates.
        EventManager.StartListening(MyEvent.PetUpdate, petup);
    }

    void OnDisable()
    {
        EventManager.StopListening(MyEvent.PetUpdate, petup);
    }

    void Init()
    {
        if (!GM.BuyPets[PetNum])
        {
            buybtn.SetActive(true);
            eqbtn.SetActive(false);
            uneqbtn.SetActive(false);
        }
        else
        {
            buybtn.SetActive(false);

            if (GM.Pets[PetNum])
            {
                eqbtn.SetActive(false);
                uneqbtn.SetActive(true);
            }
            else
            {
                eqbtn.SetActive(true);
                uneqbtn.SetActive(false);
            }
        }
    }

    public void Buy()
    {
        // A price equal to the balance is enough: 300 gems buys a 300-gem pet.
        if (GM.Gem >= price[PetNum])
        {
            GM.BuyPets[PetNum] = true;
            GM.AddGem(-price[PetNum]);
            EventManager.TriggerEvent(MyEvent.PetUpdate);

            SA.Analytics.Google.Manager.Client.SendEventHit("보석 사용", "타입 : 펫 구매", "환생 횟수 : " + GM.AscendNum, PetNum);
            ThirdPartyManager.instance.SendEvent(TrackingEventType.BuyPet, PetNum.ToString());
        }
        else
        {
            EventManager.TriggerEvent(MyEvent.NoGem);
        }
    }

    public void Equip(bool yes)
    {
        GM.Pets[PetNum] = yes;
        EventManager.TriggerEvent(MyEvent.PetUpdate);
    }
}
