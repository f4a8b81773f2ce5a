using System;
using DCCommons.UI.MVP;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// Presenter for the delivery address: it checks the fields a prize delivery needs, then
    /// passes the address on.
    /// </summary>
    public class AddressPopupPresenter : Presenter<AddressPopup>
    {
        public enum Countries
        {
            US,
            CA
        }

        private const string missingFieldsMessage = "Please fill in your name, address, city and zip code.";

        public AddressPopupPresenter(AddressPopup view) : base(view) { }

        /// <summary>
        /// Raised with country, address, city, state, zip code, first name and last name.
        /// </summary>
        public event Action<string, string, string, string, string, string, string> OnSubmitSelected;
        public event Action<string> OnErrorOccurred;

        public void SetSoundFxState(bool state)
        {
            View.SoundFxState = state;
        }

        /// <summary>
        /// The region shown is the one kept for the stored country: provinces for CA, states
        /// otherwise.
        /// </summary>
        public void SetDeliveryInfo(PlayerDeliveryInfo deliveryInfo)
        {
            bool isCanada = Countries.CA.ToString().Equals(deliveryInfo.country);
            View.SetCountry(isCanada ? Countries.CA : Countries.US);
            View.SetFields(deliveryInfo.shippingAddress, deliveryInfo.city,
                isCanada ? deliveryInfo.caProvinces : deliveryInfo.usStates, deliveryInfo.zip,
                deliveryInfo.firstName, deliveryInfo.lastName);
        }

        /// <summary>
        /// The fields PlayerInfo.IsDeliveryInfoAvailable needs must all be filled; the state may
        /// stay empty.
        /// </summary>
        public void OnClickSubmitButton(Countries country, string address, string city, string state, string zipCode,
            string firstName, string lastName)
        {
            if (string.IsNullOrEmpty(address) || string.IsNullOrEmpty(city) || string.IsNullOrEmpty(zipCode) ||
                string.IsNullOrEmpty(firstName) || string.IsNullOrEmpty(lastName))
            {
                OnErrorOccurred?.Invoke(missingFieldsMessage);
                return;
            }

            OnSubmitSelected?.Invoke(country.ToString(), address, city, state, zipCode, firstName, lastName);
            View.Hide();
        }

        public void OnClickCloseButton()
        {
            View.Hide();
        }
    }
}
