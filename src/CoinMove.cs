/*
 * Flies a coin toward a target transform in three timed phases, then deactivates the coin's
 * GameObject. Init resets the scale, points the arrow child at a random angle and restarts the
 * move coroutine. The arrow's rotation decides the direction the coin travels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinMove : MonoBehaviour
{
    Transform myT;
    public Transform arrow;
    public Animator anim;
    Vector3 ran2;
    float speed = 0.3f;
    Transform target;
    Vector3 rot;

    Coroutine co;


    void Awake()
    {
        myT = transform;
    }
    void OnEnable()
    {
        anim.Play("coin", 0, Random.value);
        speed = Random.Range(0.5f, 2f);
    }
    public void Init(Transform targetPos)
    {
        myT.localScale = Vector3.one;
        rot = Vector3.zero;
        rot.z = Random.Range(-180, 180);
        arrow.eulerAngles = rot;

        target = targetPos;

        if (co != null)
        {
            StopCoroutine(co);
        }
        co = StartCoroutine(move());
    }

    IEnumerator move()
    {
        float t = 0;
        while (true)
        {
            myT.Translate(arrow.right * speed * Time.deltaTime);
            t += Time.deltaTime;
            // The lerp factor grows with the elapsed time t, so the arrow turns harder toward the
            // target the longer it flies. This first phase ends after 0.1 seconds.
            rot.z = Mathf.LerpAngle(rot.z, GetAngle(myT.position, target.position), t * speed);
            arrow.eulerAngles = rot;
            if (t >= 0.1f)
            {
                break;
            }
            yield return null;
        }
        t = 0;
        while (t < 0.3f)
        {
            t += Time.deltaTime;
            rot.z = Mathf.LerpAngle(rot.z, GetAngle(myT.position, target.position), t * speed * 0.4f);
            myT.Translate(arrow.right * speed * Time.deltaTime * 4, Space.Self);
            arrow.eulerAngles = rot;
            yield return null;
        }
        t = 0;
        while (t < 0.4f)
        {
            t += Time.deltaTime;

            // On the frame where t passes 0.4, the factor t*2.5 reaches 1 and Lerp clamps it, so
            // the coin ends exactly on the target.
            myT.position = Vector3.Lerp(myT.position, target.position, t * 2.5f);
            yield return null;

        }

        this.gameObject.SetActive(false);
        yield break;
    }
    /// <summary>
    /// Returns the heading in degrees from vStart to vEnd on the XY plane; for example, a target
    /// straight above gives 90.
    /// </summary>
    float GetAngle(Vector3 vStart, Vector3 vEnd)
    {
        Vector2 direction = vEnd - vStart;
        return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
    }
}
