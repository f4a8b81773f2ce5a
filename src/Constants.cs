namespace DealOrNoDeal
{
    /// <summary>
    /// Addresses of the legal and rules pages shown in the web view popup.
    /// </summary>
    public static class Constants
    {
        public const string GameRulesURL = "https://legal.example/rules.html";
        public const string PrivacyPolicyURL = "https://legal.example/privacy.html";
        public const string TermsURL = "https://legal.example/terms.html";
        public const string AppleTermsURL = "https://legal.example/apple-terms.html";
        public const string ApplePrivacyPolicyURL = "https://legal.example/apple-privacy.html";
    }
}
