/*
 * Cycles an Image through a sprite array on a coroutine, showing each sprite for interval seconds.
 * Enabling resets it to the first sprite and, if isOnEnable is set, starts playback. isdone lets
 * StartAni start only once per enable until OnEnable clears it. Without isLoop,
 * AnimationEndFunction fires after the last sprite's interval ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BoxAnimation : MonoBehaviour
{
    public float interval;
    public Image Target;
    public Sprite[] Sprites;
    
    public bool isOnEnable;
    public bool isLoop;
    public UnityEvent AnimationEndFunction;
    private bool isdone;
    private Coroutine co;
    void OnEnable()
    {
        // Sprites must hold at least one element, or enabling throws.
        Target.sprite = Sprites[0];
        isdone = false;
        if (isOnEnable) 
        {
            StartAni();
        }
    }

    public void StartAni()
    {
        if (isdone == false)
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
                AnimationEndFunction.Invoke();
            }
        }
    }
}
