// Stands in for the one animation clip the fights need, the weapon swing: while the weapon Animator's
// "isNearEnemy" is on, the weapon collider is re-armed every 1/speed seconds (a new OnTriggerEnter2D),
// and a hero's swing fires its animation event SwordSound.
using UnityEngine;

public class Swing : MonoBehaviour
{
    public Animator anim;
    public Collider2D col;
    public MyCharacter hero;
    float t;

    void Update()
    {
        if (!anim.isActiveAndEnabled || !anim.GetBool("isNearEnemy"))
        {
            t = 0;
            return;
        }
        t += Time.deltaTime * anim.speed;
        if (t < 1f)
        {
            return;
        }
        t -= 1f;
        col.enabled = false;
        col.enabled = true;
        if (hero != null)
        {
            hero.SwordSound();
        }
    }
}
