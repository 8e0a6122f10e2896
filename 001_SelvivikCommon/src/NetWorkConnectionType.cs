namespace Selvivik.Common
{
    /// <summary>
    /// Which credentials web requests send (setting NetworkCredentialsType): the process's,
    /// the process's network credentials, or the user name and password of the settings.
    /// </summary>
    public enum NetWorkConnectionType
    {
        DefaultCredentials,
        DefaultNetworkCredentials,
        CustomNetworkCredentials
    }
}
