/*
 * Gives a UI element a press-and-release scale effect with DOTween. Pressing shrinks the chosen
 * transform toward 90% size; releasing, leaving or clicking springs it back to full size, and a
 * click also plays the GameManager pop sound. Each handler kills running tweens first, so only one
 * scale tween runs on the transform at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class ButtonTransition2 : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerExitHandler
{
    public Transform target;
    Transform myT;
    GameManager GM;
    void Awake()
    {
        // A null target means the component animates its own transform.
        if (target == null)
        {
            myT = transform;
        }
        else
        {
            myT = target;
        }
        GM = GameManager.Instance;
    }
    void OnEnable()
    {
        myT.DOKill();
        myT.localScale = Vector3.one;
    }

    public void OnPointerUp(PointerEventData data)
    {
        myT.DOKill();
        myT.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
    }
    public void OnPointerExit(PointerEventData data)
    {
        myT.DOKill();
        myT.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
    }
    public void OnPointerDown(PointerEventData data)
    {
        myT.DOKill();
        myT.localScale = Vector3.one;
        myT.DOScale(Vector3.one * 0.9f, 0.3f).SetEase(Ease.OutBack);
    }
    public void OnPointerClick(PointerEventData data)
    {
        GM.PopSound();
        myT.DOKill();
        myT.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
    }


}
