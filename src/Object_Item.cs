/*
 * Pays out once when struck: a trigger contact tagged Weapon or Skill calls Hit, which spawns
 * coins and experience, shows a coin HUD popup, hides the sprite and shows the effect. OnEnable
 * re-arms it for reuse.
 */
using UnityEngine;

public class Object_Item : MonoBehaviour
{
    GetCoin getCoin;
    GetExp getExp;
    Transform myT;
    public GameObject Fx;
    bool isdone;
    SpriteRenderer img;
    GameManager GM;
    HUDGen HG;
    Vector3 mypos;

    void Awake()
    {
        myT = transform;
        GM = GameManager.Instance;
        getCoin = FindObjectOfType<GetCoin>();
        getExp = FindObjectOfType<GetExp>();
        img = GetComponent<SpriteRenderer>();
        HG = FindObjectOfType<HUDGen>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Weapon") || other.CompareTag("Skill"))
        {
            Hit();
        }
    }

    void OnEnable()
    {
        Fx.SetActive(false);
        isdone = false;
        img.enabled = true;

        mypos = myT.position;
        // Depth follows height: y = 2 gives z = 1.55.
        mypos.z = mypos.y - 0.45f;
        myT.position = mypos;
    }

    public void Hit()
    {
        if (!isdone)
        {
            isdone = true;
            // Integer Random.Range excludes its maximum, so this drops 5 to 9 coins and 2 to 4
            // experience.
            getCoin.GenCoin(myT.position, Random.Range(5, 10), GM.MonCoin);
            getExp.GenExp(myT.position, Random.Range(2, 5), GM.Floor);
            HG.GenHUD(GM.MonCoin, myT.position, HudType.COIN);

            img.enabled = false;
            Fx.SetActive(true);
        }
    }
}
