/*
 * Moves a pet that trails the character's animator transform. While the character is lifting, the
 * body turns kinematic and the pet lerps toward a spot just below and beside the character, then
 * parents itself once close. Otherwise it unparents, turns dynamic, is pushed by velocity toward
 * the character when beyond a small random distance, and flips to face it. Reset runs on enable
 * and on every NextFloor event, rerolling the speed and the offset.
 */
using UnityEngine;
using DG.Tweening;
using GameAnalyticsSDK;
using UnityEngine.Events;

public class Pets : MonoBehaviour
{
    MyCharacter MC;
    Transform myT;
    Transform MCT;

    public Animator Anim;
    Vector3 d = new Vector3(1,1,1);
    Vector3 d2 = new Vector3(-1,1,1);
    public Transform body;

    Rigidbody2D rigid;

    UnityAction nextF;

    float dis;
    
    Vector3 mypos;
    Vector3 mctpos;
    bool isdone;

    float speed;
    float ranX;

    void Awake()
    {
        rigid = GetComponent<Rigidbody2D>();
        MC = FindObjectOfType<MyCharacter>();
        myT = transform;
        nextF = new UnityAction(Reset);
    }

    void Start()
    {
        MCT = MC.Anim.transform;
    }

    void OnEnable()
    {
        mypos.x = mctpos.x + ranX;
        mypos.y = mctpos.y - 0.08f;
        mypos.z = mypos.y;
        myT.position = mypos;

        Anim.SetBool("isMove", false);
        Reset();
        EventManager.StartListening(MyEvent.NextFloor, nextF);
    }

    void OnDisable()
    {
        EventManager.StopListening(MyEvent.NextFloor, nextF);
    }

    /// <summary>
    /// Speed is 6 to 8 and offset 0 to 0.05. The offset also widens the stop distance in the follow
    /// branch.
    /// </summary>
    void Reset()
    {
        speed = Random.Range(6f, 8f);
        ranX = Random.Range(0f, 0.05f);
    }

    void FixedUpdate()
    {
        mctpos = MCT.position;
        mypos = myT.position;
        dis = Vector2.Distance(mypos, mctpos);

        if (MC.isLifting)
        {
            rigid.bodyType = RigidbodyType2D.Kinematic;
            rigid.velocity = Vector2.zero;

            if (!isdone)
            {
                // The lerp factor is deltaTime × 10, so with a 0.02-second step the pet closes 20%
                // of the gap per physics step.
                mypos.x = Mathf.Lerp(mypos.x, mctpos.x + ranX, Time.deltaTime * 10);
                mypos.y = Mathf.Lerp(mypos.y, mctpos.y - 0.08f, Time.deltaTime * 10);
                mypos.z = mypos.y;

                myT.position = mypos;
                Anim.SetBool("isMove", true);

                // Once within 0.3 units, later lifting steps take the parenting branch instead.
                if (dis < 0.3f)
                {
                    isdone = true;
                }
            }
            else
            {
                mypos.x = mctpos.x;
                mypos.y = mctpos.y;
                myT.SetParent(MCT);

                Anim.SetBool("isMove", false);
            }
        }
        else
        {
            rigid.bodyType = RigidbodyType2D.Dynamic;
            myT.SetParent(null);
            isdone = false;

            // The stop distance is 1.5 + ranX × 10, so ranX 0.03 gives 1.8.
            if (dis > 1.5f + ranX * 10)
            {
                Anim.SetBool("isMove", true);
                if (dis > 10)
                {
                    // Beyond 10 units the stored position jumps onto the character and is written
                    // back at the end of this step.
                    mypos = mctpos;
                }
                Vector2 dir = MCT.position - myT.position;
                float targetS = speed;
                if (dis < 1)
                {
                    targetS = 1;
                }
                rigid.velocity = (dir.normalized * targetS);
            }
            else
            {
                Anim.SetBool("isMove", false);
                rigid.velocity = Vector2.zero;
            }

            Vector3 tt = myT.position;
            // Scale x is 1 when the pet is right of the character, and −1 when it is left or
            // level.
            if (tt.x > MCT.position.x)
            {
                body.localScale = d;
            }
            else
            {
                body.localScale = d2;
            }

            // z mirrors y, the same depth rule as in the lifting branch.
            mypos.z = mypos.y;
            myT.position = mypos;
        }
    }
}
