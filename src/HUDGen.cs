using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ScottGarland;
using EZObjectPools;

/// <summary>
/// Shows pooled floating numbers (coins, hits, heals) that rise from a point and fade out.
/// </summary>
public class HUDGen : MonoBehaviour
{
    /// <summary>
    /// Pool of number objects, each with a Text on itself or a child.
    /// </summary>
    public EZObjectPool pool;

    Vector3 rise = new Vector3(0, 1f, 0);

    /// <summary>
    /// Coins are yellow with a plus, crits big and orange, skill hits cyan, hits on monsters white,
    /// hits on the hero red with a minus, heals green with a plus.
    /// </summary>
    public void GenHUD(BigInteger value, Vector3 pos, HudType type)
    {
        GameObject go;
        pool.TryGetNextObject(pos, Quaternion.identity, out go);
        if (go == null)
        {
            return;
        }
        Transform t = go.transform;
        Text label = go.GetComponentInChildren<Text>();
        string str = BigInteger.ChangeMoney(value);
        float size = 1f;
        Color c = Color.white;
        switch (type)
        {
            case HudType.COIN:
                str = "+" + str;
                c = Color.yellow;
                break;
            case HudType.Cri:
                str = str + "!";
                c = new Color(1f, 0.5f, 0f);
                size = 1.5f;
                break;
            case HudType.SKL:
                c = new Color(0f, 1f, 1f);
                size = 1.2f;
                break;
            case HudType.DMG2:
                str = "-" + str;
                c = Color.red;
                break;
            case HudType.Heal:
                str = "+" + str;
                c = Color.green;
                break;
        }
        // Coins rise from a little higher so they do not cover the hit number of the same kill.
        if (type.Equals(HudType.COIN))
        {
            pos += rise * 0.5f;
        }
        pos.x += Random.Range(-0.3f, 0.3f);
        go.SetActive(true);
        t.DOKill();
        label.DOKill();
        t.position = pos;
        t.localScale = Vector3.one * size;
        label.text = str;
        label.color = c;
        t.DOMove(pos + rise, 0.8f).SetEase(Ease.OutQuad);
        label.DOFade(0f, 0.3f).SetDelay(0.5f).OnComplete(() => { go.SetActive(false); });
    }
}

public enum HudType { COIN, Cri, SKL, DMG, DMG2, Heal }
