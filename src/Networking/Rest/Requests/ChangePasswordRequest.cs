/*
 * Request body carrying the current and the new password, serialized as oldPassword and
 * newPassword.
 */
namespace DealOrNoDeal.Networking.Rest.Requests
{
    public class ChangePasswordRequest
    {
        public string oldPassword;
        public string newPassword;

        public ChangePasswordRequest(string oldPass, string newPass)
        {
            oldPassword = oldPass;
            newPassword = newPass;
        }
    }
}
