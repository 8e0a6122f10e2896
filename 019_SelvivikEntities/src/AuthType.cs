namespace Selvivik.Data
{
    /// <summary>
    /// How a Power BI connection takes its access token: the user's name and password, saved
    /// credentials (tried as a service principal, then with admin consent), a service principal,
    /// admin consent, or the sign-in page.
    /// </summary>
    public enum AuthType
    {
        UserNamePwd,
        UserCredentialsSaved,
        ServicePrincipal,
        AdminConsent,
        LoginPage
    }
}
