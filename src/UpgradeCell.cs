/*
 * Keeps one upgrade row in step with GameManager: on each enable it writes the gear's level and
 * coin cost to its labels, and Upgrade spends the cost if the wallet covers it, raises that gear's
 * GameManager level, fires MyEvent.Upgrade and redraws.
 */
using UnityEngine;
using UnityEngine.UI;
using ScottGarland;
/// <summary>
/// Upgrade menu row for one piece of gear: UpgradeNum picks weapon (0), armor (1) or hood (2).
/// Upgrade spends the gear's coin cost for one level.
/// </summary>
public class UpgradeCell : MonoBehaviour
{
    public int UpgradeNum;
    public Text LvLabel;
    public Text CostLabel;
    GameManager GM;
    UIManager UM;

    void Awake()
    {
        GM = GameManager.Instance;
        UM = FindObjectOfType<UIManager>();
    }

    void OnEnable()
    {
        Init();
    }

    void Init()
    {
        LvLabel.text = "Lv." + Level();
        CostLabel.text = BigInteger.ChangeMoney(Cost());
    }

    int Level()
    {
        // Any value other than 0 or 1, negatives included, means the hood here and in Cost alike.
        switch (UpgradeNum)
        {
            case 0:
                return GM.Lv_Weapon;
            case 1:
                return GM.Lv_Armor;
            default:
                return GM.Lv_Hood;
        }
    }

    BigInteger Cost()
    {
        switch (UpgradeNum)
        {
            case 0:
                return GM.DamageCost;
            case 1:
                return GM.ArmorCost;
            default:
                return GM.SkillDamageCost;
        }
    }

    public void Upgrade()
    {
        BigInteger cost = Cost();
        // A wallet exactly equal to the cost is enough; short of it the click changes nothing,
        // labels included.
        if (GM.Coin >= cost)
        {
            // Spends by adding the negated cost, e.g. 1500 coins and a 400 cost leave 1100.
            GM.AddCoin(-cost);
            switch (UpgradeNum)
            {
                case 0:
                    GM.Lv_Weapon++;
                    UM.AddTutoNum(9);
                    break;
                case 1:
                    GM.Lv_Armor++;
                    break;
                default:
                    GM.Lv_Hood++;
                    break;
            }
            // GameManager's UpgradeInit recomputes the stats and the costs.
            EventManager.TriggerEvent(MyEvent.Upgrade);
            GM.BuffSound(0.5f);
            // Redraws after TriggerEvent, so a cost changed by a listener during that call is what
            // the label shows.
            Init();
        }
    }
}
