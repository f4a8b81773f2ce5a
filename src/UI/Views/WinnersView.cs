/*
 * Winners list view. SetData resets the screen for each showing: title, cleared total and error,
 * removal of earlier rows, and the music. The presenter then adds one cloned row per entry and
 * sets the total and the more button. The sound-effect choice given to SetData decides the tap
 * sound of the more and back buttons, which call the presenter after their own sound and view
 * changes.
 */
using System.Collections.Generic;
using DCCommons.UI.MVP;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// View for the winners list: a row per finished tournament, the total won, more and back.
    /// </summary>
    public class WinnersView : View<WinnersViewPresenter>
    {
        [SerializeField] private Text titleText;
        [SerializeField] private Text totalAmountText;
        [SerializeField] private Text errorText;
        [SerializeField] private Transform rowsParent;
        [SerializeField] private WinnerRow winnerRowPrefab;
        [SerializeField] private Button moreButton;
        [SerializeField] private Button backButton;

        [SerializeField] private AudioSource musicAudioSource;
        [SerializeField] private AudioSource tapAudioSource;
        [SerializeField] private AudioClip musicAudioClip;
        [SerializeField] private AudioClip tapAudioClip;

        /// <summary>
        /// Every row AddRow created since the last SetData, kept so the next SetData can destroy
        /// them.
        /// </summary>
        private List<WinnerRow> rows = new List<WinnerRow>();
        private bool soundFxState;

        private void Start()
        {
            // The template is hidden so that only its clones show; AddRow activates each clone.
            winnerRowPrefab.gameObject.SetActive(false);
            moreButton.onClick.AddListener(onClickMoreButton);
            backButton.onClick.AddListener(onClickBackButton);
        }

        /// <summary>
        /// Clears the list from an earlier showing and keeps the music going when it is on.
        /// </summary>
        public void SetData(bool soundFx, bool music, bool isMyTournaments)
        {
            soundFxState = soundFx;
            titleText.text = isMyTournaments ? "My Tournaments" : "Winners";
            totalAmountText.text = string.Empty;
            ShowError(string.Empty);

            foreach (WinnerRow row in rows)
            {
                Destroy(row.gameObject);
            }
            rows.Clear();

            // Stops first, so music off silences it and music on restarts the track from the
            // beginning.
            musicAudioSource.Stop();
            if (music)
            {
                musicAudioSource.clip = musicAudioClip;
                musicAudioSource.loop = true;
                musicAudioSource.Play();
            }
        }

        public void AddRow(string prize, string player, int entries, bool winner)
        {
            // Clones the template as a child of rowsParent.
            WinnerRow row = Instantiate(winnerRowPrefab, rowsParent);
            row.gameObject.SetActive(true);
            row.SetData(prize, player, entries, winner);
            rows.Add(row);
        }

        public void SetTotalAmount(long amount)
        {
            // A long holds totals beyond int range; N0 groups the digits by the current culture.
            totalAmountText.text = "$" + amount.ToString("N0");
        }

        public void SetMoreButtonState(bool state)
        {
            moreButton.gameObject.SetActive(state);
        }

        /// <summary>
        /// An empty message hides the error line.
        /// </summary>
        public void ShowError(string message)
        {
            errorText.text = message;
            errorText.gameObject.SetActive(!string.IsNullOrEmpty(message));
        }

        private void onClickMoreButton()
        {
            playTapSound();
            ShowError(string.Empty);
            presenter.OnClickMoreButton();
        }

        private void onClickBackButton()
        {
            playTapSound();
            // The music stops before the presenter hears of back.
            musicAudioSource.Stop();
            presenter.OnClickBackButton();
        }

        private void playTapSound()
        {
            if (soundFxState)
            {
                tapAudioSource.clip = tapAudioClip;
                tapAudioSource.Play();
            }
        }
    }
}
