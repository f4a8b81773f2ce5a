using DCCommons.UI.MVP;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// View congratulating the player on a won tournament: prize name and image, a note when the
    /// delivery address is still needed, win music, and the WOW button.
    /// </summary>
    public class MyWonTournamentPopup : View<MyWonTournamentPopupPresenter>
    {
        [SerializeField] private Text prizeNameText;
        [SerializeField] private RawImage prizeImage;
        [SerializeField] private Transform prizeImageLoading;
        [SerializeField] private Transform askForAddressNotice;
        [SerializeField] private Button wowButton;

        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioSource musicAudioSource;

        private bool soundFxState;

        private void Start()
        {
            wowButton.onClick.AddListener(onClickWowButton);
        }

        public void SetTournamentInfo(string prizeName, bool askForAddress)
        {
            prizeNameText.text = prizeName;
            askForAddressNotice.gameObject.SetActive(askForAddress);
            prizeImageLoading.gameObject.SetActive(true);
        }

        public void SetPrizeImage(Texture2D image)
        {
            prizeImage.texture = image;
            prizeImageLoading.gameObject.SetActive(false);
        }

        /// <summary>
        /// The win music plays only when music is on; taps sound only when effects are on.
        /// </summary>
        public void SetMusicState(bool music, bool soundFx)
        {
            soundFxState = soundFx;
            if (music)
            {
                musicAudioSource.Play();
            }
            else
            {
                musicAudioSource.Stop();
            }
        }

        private void onClickWowButton()
        {
            if (soundFxState)
            {
                audioSource.Play();
            }
            musicAudioSource.Stop();
            presenter.OnClickWowButton();
        }
    }
}
