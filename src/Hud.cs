/*
 * Animates a floating popup each time it is enabled. It rises, drifts in z and shrinks from 1.5x
 * scale; after Delay it fades the label, the optional second label and the optional sprite to
 * clear, then deactivates itself.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using TMPro;


public class Hud : MonoBehaviour
{
    Transform myT;
    public TextMeshPro label;
    public TextMeshPro label2;

    public SpriteRenderer sprite;

    public float moveY;
    public float Delay;
    Color spriteColor;
    void Awake()
    {
        myT = transform;
        spriteColor = Color.white;
    }
    void OnEnable()
    {
        // Kills leftover tweens so that a re-enabled object does not stack old animations.
        myT.DOKill();
        myT.localScale = Vector3.one;
        myT.DOMoveY(moveY, 1f).SetRelative().SetDelay(Delay);
        myT.DOMoveZ(1f, 1f + Delay).SetRelative();
        myT.DOScale(Vector3.one * 1.5f, 0.1f).From();

        label.alpha = 1f;
        spriteColor.a = 1f;

        if (sprite != null)
            sprite.color = spriteColor;
        if (label2 != null)
            label2.alpha = 1f;
        StartCoroutine(fade());

    }
    IEnumerator fade()
    {
        yield return new WaitForSeconds(Delay);
        float a = 1;
        while (a > 0f)
        {
            // Alpha drops 0.05 per frame, so the fade takes about 20 frames once Delay has passed.
            a -= .05f;
            label.alpha = a;
            spriteColor.a = a;

            if (label2 != null)
                label2.alpha = a;
            if (sprite != null)
                sprite.color = spriteColor;

            yield return null;
        }
        gameObject.SetActive(false);
    }
}
