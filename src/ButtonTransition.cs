/*
 * Gives a UI element a press effect with DOTween: pointer down grows it to 1.2x, and pointer up or
 * exit eases it back to normal size. A click plays GameManager's pop sound. Before each new tween,
 * any tween still running on the transform is killed so they don't compete.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonTransition : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,IPointerExitHandler
{
    Transform myT;
    GameManager GM;
    void Awake()
    {
        myT = transform;
        // Read once here, so a click needs this instance to be non-null.
        GM = GameManager.Instance;
    }
    void OnEnable()
    {
        myT.DOKill();
        myT.localScale = Vector3.one;
    }
    public void OnPointerDown(PointerEventData data)
    {
        myT.DOKill();
        myT.localScale = Vector3.one;
        myT.DOScale(Vector3.one * 1.2f, 0.3f).SetEase(Ease.OutBack);
    }

    public void OnPointerClick(PointerEventData data)
    {
        GM.PopSound();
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
}
