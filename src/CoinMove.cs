/*
 * Flies a coin toward a target in three timed phases, then hides it. Init resets scale, picks a
 * random heading and restarts the move coroutine. The coroutine steers the arrow child toward the
 * target with a growing turn rate, then pulls the coin onto its parent's origin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinMove : MonoBehaviour
{

    Transform myT;
    public Transform arrow;

    GameManager GM;
    Vector3 ran2;
    Transform target;

    Vector3 rot;
    Coroutine co;
    float speed = 8f;

    void Awake()
    {
        myT = transform;

        GM = GameManager.Instance;
    }

    private void OnEnable()
    {
        // Each activation draws a new speed between 8 and 15, so coins launched together spread
        // out.
        speed = Random.Range(8f, 15f);
    }

    public void Init(Transform targetPos)
    {
        myT.localScale = Vector3.one;
        rot = Vector3.zero;
        // The integer overload of Random.Range returns -180 to 179; this is the launch heading
        // that the first phase bends toward the target.
        rot.z = Random.Range(-180, 180);
        arrow.eulerAngles = rot;
        target = targetPos;
        if (co != null) StopCoroutine(co);
        co = StartCoroutine(move());

    }

    IEnumerator move()
    {
        float t = 0f;
        while (true)
        {
            myT.Translate(arrow.right * speed * Time.deltaTime);
            t += Time.deltaTime;

            // The turn fraction grows with elapsed time. At speed 10 and t = 0.1 it is 0.05,
            // closing 5% of the remaining angle this step.
            rot.z = Mathf.LerpAngle(rot.z, GetAngle(myT.position, target.position), t * speed * 0.05f);
            arrow.eulerAngles = rot;
            if (t >= 0.2f) break;
            yield return new WaitForFixedUpdate();
        }

        t = 0f;
        while (t < 0.3f)
        {
            t += Time.deltaTime;
            rot.z = Mathf.LerpAngle(rot.z, GetAngle(myT.position, target.position), t * speed * 0.15f);
            myT.Translate(arrow.right * speed * Time.deltaTime * 1.5f, Space.World);
            arrow.eulerAngles = rot;
            yield return new WaitForFixedUpdate();
        }
        t = 0f;
        while (t < 0.3f)
        {
            t += Time.deltaTime;
            // At t = 0.3 the factor reaches about 1.0, so the coin sits on its parent's origin
            // before it is hidden.
            myT.localPosition = Vector3.Lerp(myT.localPosition, Vector3.zero, t * 3.34f);
            yield return new WaitForFixedUpdate();
        }

        gameObject.SetActive(false);

    }

    float GetAngle(Vector3 vStart, Vector3 vEnd)
    {
        Vector2 v2 = vEnd - vStart;
        Vector3 vMine = Vector3.zero;
        vMine.z = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg;
        return vMine.z;
    }
}
