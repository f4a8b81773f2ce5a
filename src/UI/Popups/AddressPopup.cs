/*
 * Collects the delivery address and hands it to the presenter only on submit; nothing is sent
 * while the player types. The chosen country is kept in this view, changed by the country buttons
 * or by the presenter through SetCountry, and goes to the presenter with the six field texts on
 * submit. The presenter also sets the sound flag and fills the fields from stored info. Each tap
 * plays the tap sound only when that flag is on.
 */
using DCCommons.UI.MVP;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// View for the prize delivery address: country buttons (US or CA), the address fields, and
    /// submit and close buttons.
    /// </summary>
    public class AddressPopup : View<AddressPopupPresenter>
    {
        [SerializeField] private Button usButton;
        [SerializeField] private Button caButton;
        [SerializeField] private InputField addressInputField;
        [SerializeField] private InputField cityInputField;
        [SerializeField] private InputField stateInputField;
        [SerializeField] private InputField zipCodeInputField;
        [SerializeField] private InputField firstNameInputField;
        [SerializeField] private InputField lastNameInputField;
        [SerializeField] private Button submitButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private AudioSource audioSource;

        /// <summary>
        /// Starts at the enum's default value, US, until SetCountry runs; it is the value sent on
        /// submit, while the buttons only display it.
        /// </summary>
        private AddressPopupPresenter.Countries country;
        /// <summary>
        /// False until something sets SoundFxState, so taps are silent by default.
        /// </summary>
        private bool soundFxState;

        /// <summary>
        /// Write-only; the view reads the flag itself in playTapSound.
        /// </summary>
        public bool SoundFxState
        {
            set => soundFxState = value;
        }

        private void Start()
        {
            // Each anonymous delegate fixes one country, because onClick takes an action without
            // parameters.
            usButton.onClick.AddListener(delegate { onClickCountryButton(AddressPopupPresenter.Countries.US); });
            caButton.onClick.AddListener(delegate { onClickCountryButton(AddressPopupPresenter.Countries.CA); });
            submitButton.onClick.AddListener(onClickSubmitButton);
            closeButton.onClick.AddListener(onClickCloseButton);
            // Applies the stored country to the buttons, so they show the default US choice when
            // SetCountry was not called before Start, and keep any choice made earlier.
            SetCountry(country);
        }

        /// <summary>
        /// The selected country's button is shown pressed by making it non-interactable.
        /// </summary>
        public void SetCountry(AddressPopupPresenter.Countries country)
        {
            this.country = country;
            // Example: choosing CA sets usButton to interactable (true) and caButton to
            // non-interactable (false), so only the other country can be tapped.
            usButton.interactable = country != AddressPopupPresenter.Countries.US;
            caButton.interactable = country != AddressPopupPresenter.Countries.CA;
        }

        public void SetFields(string address, string city, string state, string zipCode, string firstName,
            string lastName)
        {
            // Null values become empty text, so a player with no saved delivery info gets blank
            // fields.
            addressInputField.text = address ?? string.Empty;
            cityInputField.text = city ?? string.Empty;
            stateInputField.text = state ?? string.Empty;
            zipCodeInputField.text = zipCode ?? string.Empty;
            firstNameInputField.text = firstName ?? string.Empty;
            lastNameInputField.text = lastName ?? string.Empty;
        }

        private void onClickCountryButton(AddressPopupPresenter.Countries country)
        {
            playTapSound();
            SetCountry(country);
        }

        private void onClickSubmitButton()
        {
            playTapSound();
            // Sends the raw field texts; the required-field check and turning the country into a
            // string happen in the presenter, which hides the popup only when the check passes.
            presenter.OnClickSubmitButton(country, addressInputField.text, cityInputField.text, stateInputField.text,
                zipCodeInputField.text, firstNameInputField.text, lastNameInputField.text);
        }

        private void onClickCloseButton()
        {
            playTapSound();
            presenter.OnClickCloseButton();
        }

        private void playTapSound()
        {
            if (soundFxState)
            {
                audioSource.Play();
            }
        }
    }
}
