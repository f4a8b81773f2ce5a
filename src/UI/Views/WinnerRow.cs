using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// One row of the winners list: prize, player, entries, and a mark when it was won.
    /// </summary>
    public class WinnerRow : MonoBehaviour
    {
        [SerializeField] private Text prizeText;
        [SerializeField] private Text playerText;
        [SerializeField] private Text entriesText;
        [SerializeField] private Transform winnerMark;

        public void SetData(string prize, string player, int entries, bool winner)
        {
            prizeText.text = prize;
            playerText.text = player;
            entriesText.text = entries.ToString("N0");
            winnerMark.gameObject.SetActive(winner);
        }
    }
}
