using UnityEngine;

/// <summary>
/// Walks the hero's Rigidbody2D toward a target until it is in reach, the target leaves the field,
/// or StopMove is called. MyCharacter stops it itself once its weapon is in range.
/// </summary>
public class MoveToTarget : MonoBehaviour
{
    public bool isMoving;
    /// <summary>
    /// True while the target is left of the hero (or straight above or below).
    /// </summary>
    public bool isLeft;
    public float speed = 7f;
    /// <summary>
    /// Kept under MyCharacter's 1.2 weapon range, so the hero is already swinging when this stops.
    /// </summary>
    public float reach = 0.5f;

    Transform target;
    Transform myT;
    Rigidbody2D rigid;

    void Awake()
    {
        myT = transform;
        rigid = GetComponent<Rigidbody2D>();
    }

    public void MoveTo(Transform t)
    {
        target = t;
        isMoving = true;
    }

    public void StopMove()
    {
        isMoving = false;
        target = null;
        rigid.velocity = Vector2.zero;
    }

    void FixedUpdate()
    {
        if (!isMoving)
        {
            return;
        }
        if (target == null || !target.gameObject.activeInHierarchy)
        {
            StopMove();
            return;
        }
        Vector2 v = (Vector2)(target.position - myT.position);
        if (Vector2.Distance(target.position, myT.position) < reach)
        {
            StopMove();
            return;
        }
        isLeft = target.position.x <= myT.position.x;
        rigid.velocity = v.normalized * speed;
    }
}
