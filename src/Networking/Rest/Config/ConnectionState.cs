namespace DealOrNoDeal.Networking.Rest.Config
{
    /// <summary>
    /// Server the NetworkInstaller binds: Local selects LocalConfig, Dev selects DevConfig.
    /// </summary>
    public enum ConnectionState
    {
        Local,
        Dev
    }
}
