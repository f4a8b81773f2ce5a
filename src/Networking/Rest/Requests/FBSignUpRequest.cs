/*
 * Request body holding an auth category and newsletter flag. The defaults are NONE and false, and
 * the converter writes the category by name.
 */
namespace DealOrNoDeal.Networking.Rest.Requests
{
    public class FBSignUpRequest
    {
        public AuthCategory authCategory;
        public bool newsletter;

        public FBSignUpRequest(AuthCategory authCategory = AuthCategory.NONE, bool newsletter = false)
        {
            this.authCategory = authCategory;
            this.newsletter = newsletter;
        }
    }
}
