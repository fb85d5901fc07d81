using UnityEngine;
using ScottGarland;
using EZObjectPools;

/// <summary>
/// Pays experience: pooled orbs fly from the kill to the level gauge, and the floor's experience is
/// added to the hero.
/// </summary>
public class GetExp : MonoBehaviour
{
    public EZObjectPool pool;
    /// <summary>
    /// Where the orbs end up, usually the level gauge; orbs move with CoinMove like coins.
    /// </summary>
    public Transform target;

    GameManager GM;

    void Awake()
    {
        GM = GameManager.Instance;
    }

    /// <summary>
    /// Shows n orbs flying from pos and gives experience equal to the floor number, whatever n
    /// is. With 30 kills a floor this is about three floors per level at every stage of the curve:
    /// level 10 needs 1002 and floor 10 gives 300 a floor.
    /// </summary>
    public void GenExp(Vector3 pos, int n, int floor)
    {
        GetCoin.Fly(pool, target, pos, n);
        GM.AddExp(new BigInteger(floor));
    }
}
