/*
 * Keeps a confirm control locked until both agreement toggles are on. It also opens the privacy
 * policy or terms document in Korean or English, depending on the current language.
 */
using UnityEngine;
using UnityEngine.UI;

public class pop_rule : MonoBehaviour
{
    public Toggle tog1;
    public Toggle tog2;
    public GameObject lockobj;
    // Start is called before the first frame update
    void Start()
    {
        // Starts locked; Update then keeps the lock in step with the toggles every frame.
        lockobj.SetActive(true);
    }

    public void ShowPolicy()
    {
        // Korean gets the Korean document, and every other language gets the English one.
        if (LocalizeManager.Instance.Language == "Korean")
        {
            Application.OpenURL("https://docs.google.com/document/d/e/example-privacy-policy-ko/pub");
        }
        else {
            Application.OpenURL("https://docs.google.com/document/d/e/example-privacy-policy-en/pub");
        }
    }

    public void ShowTerms()
    {
        if (LocalizeManager.Instance.Language == "Korean")
        {
            Application.OpenURL("https://docs.google.com/document/d/e/example-terms-of-service-ko/pub");
        }
        else
        {
            Application.OpenURL("https://docs.google.com/document/d/e/example-terms-of-service-en/pub");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (tog1.isOn && tog2.isOn)
        {
            lockobj.SetActive(false);
        }
        else
        {
            lockobj.SetActive(true);
        }
    }
}
