/*
 * Shows one ranking row. ShowInfo passes the type and stored rank to the Popup_rank reference, and
 * DeleteFriend passes the rank alone.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class cell_rank : MonoBehaviour
{
    public Popup_rank PR;
    public TextMeshProUGUI Rank;
    public Text Name;
    public Text Value;
    public int rank;
    public RankType type;
    public void ShowInfo()
    {
        PR.ShowInfo(type, rank);
    }

    public void DeleteFriend()
    {
        PR.DeleteFriend(rank);
    }
}
