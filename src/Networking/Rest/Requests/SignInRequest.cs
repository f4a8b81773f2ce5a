/*
 * Request body holding the email and password sent for sign-in, serialized under those same names.
 */
namespace DealOrNoDeal.Networking.Rest.Requests
{
    public class SignInRequest
    {
        public string email;
        public string password;

        public SignInRequest(string email, string password)
        {
            this.email = email;
            this.password = password;
        }
    }
}
