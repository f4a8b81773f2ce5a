/*
 * Request body for creating an account, holding credentials, a username, a newsletter opt-in and
 * an auth category.
 */
namespace DealOrNoDeal.Networking.Rest.Requests
{
    public class SignUpRequest
    {
        public string email;
        public string password;
        public string username;
        public bool newsletter;
        public AuthCategory authCategory;

        /// <summary>
        /// Newsletter defaults to false and authCategory to NONE, so a plain email sign-up needs
        /// only the first three arguments.
        /// </summary>
        public SignUpRequest(string email, string password, string username, bool newsletter = false,
            AuthCategory authCategory = AuthCategory.NONE)
        {
            this.email = email;
            this.password = password;
            this.username = username;
            this.newsletter = newsletter;
            this.authCategory = authCategory;
        }
    }
}
