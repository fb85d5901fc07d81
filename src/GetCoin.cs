using UnityEngine;
using ScottGarland;
using EZObjectPools;

/// <summary>
/// Pays coin rewards: pooled coins fly from where the reward came from to the coin counter, and
/// the amount is added to the wallet.
/// </summary>
public class GetCoin : MonoBehaviour
{
    public EZObjectPool pool;
    /// <summary>
    /// Where the coins end up, usually the coin counter; each coin is parented here so CoinMove's
    /// last slide to its parent's origin lands on it.
    /// </summary>
    public Transform target;

    GameManager GM;

    void Awake()
    {
        GM = GameManager.Instance;
    }

    /// <summary>
    /// Shows n coins flying from pos and adds the whole amount at once; n only changes the show.
    /// </summary>
    public void GenCoin(Vector3 pos, int n, BigInteger amount)
    {
        Fly(pool, target, pos, n);
        GM.AddCoin(amount);
    }

    /// <summary>
    /// Sends n pooled CoinMove objects from pos to target; experience orbs fly the same way.
    /// </summary>
    public static void Fly(EZObjectPool pool, Transform target, Vector3 pos, int n)
    {
        for (int i = 0; i < n; i++)
        {
            GameObject go;
            pool.TryGetNextObject(pos, Quaternion.identity, out go);
            if (go == null)
            {
                break;
            }
            go.transform.SetParent(target);
            go.transform.position = pos;
            go.SetActive(true);
            go.GetComponent<CoinMove>().Init(target);
        }
    }
}
