using UnityEngine;
using System.Collections.Generic;
using EZObjectPools;

/// <summary>
/// Puts pooled monsters and bosses on the field around the hero and keeps the list of live
/// enemies. Monster and Boss remove themselves from Enemys when they die.
/// </summary>
public class Generator : MonoBehaviour
{
    public List<GameObject> Enemys = new List<GameObject>();
    public EZObjectPool MonsterPool;
    public EZObjectPool BossPool;
    /// <summary>
    /// Largest number of monsters in one wave.
    /// </summary>
    public int WaveSize = 6;

    GameManager GM;
    MyCharacter MC;

    void Awake()
    {
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
    }

    /// <summary>
    /// Spawns a wave 3-8 units around the hero. On a normal floor the wave never outnumbers the
    /// kills left, so the field is empty when the count reaches 0; at least one monster comes.
    /// </summary>
    public void Init()
    {
        int n = WaveSize;
        if (GM.Battle.Equals(BattleStatus.Normal))
        {
            n = Mathf.Min(n, MC.remainEnemyN);
        }
        n = Mathf.Max(n, 1);
        for (int i = 0; i < n; i++)
        {
            Spawn(MonsterPool, Random.Range(3f, 8f));
        }
    }

    /// <summary>
    /// Spawns one boss 5 units from the hero.
    /// </summary>
    public void BossGen()
    {
        Spawn(BossPool, 5f);
    }

    void Spawn(EZObjectPool pool, float dist)
    {
        float a = Random.Range(0f, 360f) * Mathf.Deg2Rad;
        Vector3 pos = MC.transform.position + new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0) * dist;
        GameObject go;
        pool.TryGetNextObject(pos, Quaternion.identity, out go);
        if (go != null)
        {
            go.SetActive(true);
            Enemys.Add(go);
        }
    }

    /// <summary>
    /// Takes the live enemies off the field without any kill being counted.
    /// </summary>
    public void off()
    {
        for (int i = 0; i < Enemys.Count; i++)
        {
            Enemys[i].SetActive(false);
        }
        Enemys.Clear();
    }

    /// <summary>
    /// Clears every monster and boss either pool has handed out, for a floor restart.
    /// </summary>
    public void AllOff()
    {
        for (int i = 0; i < MonsterPool.ObjectList.Count; i++)
        {
            MonsterPool.ObjectList[i].SetActive(false);
        }
        for (int i = 0; i < BossPool.ObjectList.Count; i++)
        {
            BossPool.ObjectList[i].SetActive(false);
        }
        Enemys.Clear();
    }
}
