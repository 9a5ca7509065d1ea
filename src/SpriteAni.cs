/*
 * Plays a frame-by-frame animation on a SpriteRenderer. On enable it shows the first sprite and,
 * if isOnEnable is set, starts a coroutine that steps through Sprites every interval seconds. The
 * coroutine either loops forever or plays once and then invokes AnimationEndFunction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SpriteAni : MonoBehaviour
{
    public float interval;
    public SpriteRenderer Target;
    public Sprite[] Sprites;
    public bool isOnEnable;
    public bool isLoop;
    public UnityEvent AnimationEndFunction;

    bool isdone;
    Coroutine co;

    private void OnEnable()
    {
        Target.sprite = Sprites[0];
        isdone = false;
        if (isOnEnable)
        {
            StartAni();
        }
    }

    public void StartAni()
    {
        // isdone lets StartAni start playback at most once per enable, because only OnEnable
        // clears it.
        if (!isdone)
        {
            if (co != null)
            {
                StopCoroutine(co);
            }
            isdone = true;
            co = StartCoroutine(Anim());
        }
    }

    IEnumerator Anim()
    {
        bool playing = true;

        while (playing)
        {
            for (int i = 0; i < Sprites.Length; i++)
            {
                Target.sprite = Sprites[i];
                yield return new WaitForSeconds(interval);
            }
            if (!isLoop)
            {
                playing = false;
                // The end event fires only after the last frame's full interval has passed.
                AnimationEndFunction.Invoke();
            }
        }
    }
}
