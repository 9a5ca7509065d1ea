/*
 * Shows one mailbox entry and, on UnLock, passes its ID string to the referenced pop_mailbox.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class cell_gift : MonoBehaviour
{
    public pop_mailbox mail;
    public TextMeshProUGUI value;
    public Text title;
    public Text date;

    public string ID;

    public void UnLock()
    {
        mail.UnLock(ID);
    }
}
