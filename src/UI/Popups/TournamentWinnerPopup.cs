/*
 * Announces a tournament winner with the prize name, the winner name and two pictures that may
 * arrive later, plus play and winners buttons that forward to TournamentWinnerPopupPresenter.
 * SetNames fills the text. SetWinnerPicture and SetPrizePicture each make their image opaque and
 * hide only their own loading indicator, so the two pictures finish loading independently. The
 * appear sound is played from Start rather than from the show transition.
 */
using DCCommons.UI.MVP;
using DCCommons.Utils;
using DealOrNoDeal.UI.Popups;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
namespace DealOrNoDeal.UI.Popups
{
    public class TournamentWinnerPopup : View<TournamentWinnerPopupPresenter>
    {
        public event Action OnWinnersSelected;

        [SerializeField] private Transform popup;
        [SerializeField] private Text prizeName;
        [SerializeField] private RawImage winnerImage;
        [SerializeField] private Text winnerName;
        [SerializeField] private RawImage prizeImage;
        [SerializeField] private Text youCouldBeNextText;
        [SerializeField] private Button playButton;
        [SerializeField] private Button winnersButton;
        [SerializeField] private Transform winnerImageLoading;
        [SerializeField] private Transform prizeImageLoading;

        [SerializeField] private Sprite defaultPlayerAvatar;

        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip tapAudioClip;
        [SerializeField] private AudioClip popupAppearAudioClip;
        /// <summary>
        /// Must be set before Start runs for the appear sound in Start to be heard, since it
        /// defaults to false.
        /// </summary>
        private bool soundFxState;
        public bool SoundFxState { set => soundFxState = value; }

        void Start()
        {
            playButton.onClick.AddListener(onClickPlayButton);
            winnersButton.onClick.AddListener(onClickWinnersButton);
            // Uses soundFxState as it stands when Start runs.
            playSound(popupAppearAudioClip);
        }

        protected override void transitionShow(AsyncTask transition)
        {
            popup.DOLocalMoveY(0, 0.3f).SetEase(Ease.OutBack).OnComplete(transition.Success);
        }

        protected override void transitionHide(AsyncTask transition)
        {
            popup.DOLocalMoveY(2300, 0.3f).OnComplete(transition.Success);
        }

        void onClickPlayButton()
        {
            playSound(tapAudioClip);
            presenter.OnClickPlayButton();
        }

        void onClickWinnersButton()
        {
            playSound(tapAudioClip);
            presenter.OnClickWinnersButton();
        }

        public void SetNames(string prizeName, string winnerName)
        {
            this.prizeName.text = prizeName;
            this.winnerName.text = winnerName;
        }

        public void SetWinnerPicture(Texture2D picture)
        {
            // A null picture falls back to the texture of the default avatar sprite.
            winnerImage.texture = picture != null ? picture : defaultPlayerAvatar.texture;
            // Color is a struct, so the copy is changed and written back, which makes the image
            // fully opaque.
            Color color = winnerImage.color;
            color.a = 1;
            winnerImage.color = color;
            winnerImageLoading.gameObject.SetActive(false);
        }

        public void SetPrizePicture(Texture2D picture)
        {
            // There is no fallback here: a null picture is assigned as it is.
            prizeImage.texture = picture;
            Color color = prizeImage.color;
            color.a = 1;
            prizeImage.color = color;
            // Only the prize loading indicator is hidden here; the winner's indicator is handled
            // by SetWinnerPicture.
            prizeImageLoading.gameObject.SetActive(false);
        }

        void playSound(AudioClip audioClip)
        {
            if (soundFxState)
            {
                audioSource.clip = audioClip;
                audioSource.Play();
            }
        }
    }
}
