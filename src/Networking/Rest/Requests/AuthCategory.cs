namespace DealOrNoDeal.Networking.Rest.Requests
{
    /// <summary>
    /// Platform a sign-up comes from; sent by name in the request body.
    /// </summary>
    public enum AuthCategory
    {
        NONE,
        IOS,
        UNITY_ANDROID
    }
}
