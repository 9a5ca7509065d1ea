/*
 * Hides target each time this component is enabled and shows it again after time seconds.
 */
using UnityEngine;

public class DelayActive : MonoBehaviour
{
    public GameObject target;
    public float time;

    void OnEnable()
    {
        target.SetActive(false);
        Invoke("on", time);
    }
    void on()
    {
        target.SetActive(true);
    }
}
