/*
 * Throws a material pickup out under physics, then pulls it to a point one unit above the player,
 * credits the player with it, shrinks it and deactivates it. Init has to run before each use,
 * because it resets the scale, tweens, body type, target and both phase timers that FixedUpdate
 * reads.
 */
using UnityEngine;
using DG.Tweening;

public class AlchemyMaterials : MonoBehaviour
{
    public SpriteRenderer Image;
    PlayerManager PM;
    public Rigidbody2D rigid;
    GameManager GM;
    Transform myT;
    Vector3 targetpos;
    float burst;
    float homing;
    bool isdone;
    int type;

    void Awake()
    {
        GM = GameManager.Instance;
        PM = FindObjectOfType<PlayerManager>();
        myT = transform;
    }

    void OnEnable()
    {

    }

    public void Init(int ty)
    {
        // Kills any scale tween left from a previous use, so its OnComplete cannot deactivate the
        // freshly reset object.
        DOTween.Kill(myT);
        myT.localScale = Vector3.one;
        if (GM == null)
        {
            GM = GameManager.Instance;
        }
        if (PM == null)
        {
            PM = FindObjectOfType<PlayerManager>();
        }
        rigid.bodyType = RigidbodyType2D.Dynamic;
        // The target is captured once here; later player movement is not followed.
        targetpos = PM.transform.position;
        targetpos.y += 1;
        rigid.velocity = Vector2.zero;
        // The random push is between -100 and 100 sideways and between 50 and 100 upward.
        rigid.AddForce(randVec());
        type = ty;
        // type must be a valid index into GM.MaterialImgs.
        Image.sprite = GM.MaterialImgs[type].Image;
        burst = 2;
        homing = 0;
        isdone = false;
    }

    Vector2 randVec()
    {
        return new Vector2(Random.Range(-100f, 100f), Random.Range(50f, 100f));
    }

    void FixedUpdate()
    {        
        if (burst > 0f)
        {
            // With burst starting at 2, the physics burst lasts about one second.
            burst -= Time.deltaTime * 2;
        }
        else
        {
            // homing is zero only on the first frame after the burst, so the body turns Kinematic
            // once and physics stops acting against the Lerp.
            if (homing == 0f)
            {
                rigid.bodyType = RigidbodyType2D.Kinematic;
            }
            if (homing <=1f)
            {
                // homing rises by about 2 per second; the position reaches the target as it passes
                // 1, after about half a second.
                homing += Time.deltaTime * 2;
                myT.position = Vector3.Lerp(myT.position, targetpos, homing);
            }
            else if (!isdone)
            {
                // FixedUpdate keeps running during the shrink tween, so this flag makes
                // AddMaterial fire only once.
                isdone = true;
                PM.AddMaterial(type);
                myT.DOScale(Vector3.zero, 0.2f).OnComplete(()=>gameObject.SetActive(false));
            }
        }
    }
}
