/*
 * Lists eleven credential sources numbered 0 to 10 by position; Default is 0 and so the default.
 */
namespace Selvivik.Entities
{
    public enum BICustomSSOCredentials
    {
        Default,
        Custom,
        Login,
        Email,
        BICustomCredential,
        Current,
        CustomSSOandBICredential,
        FORMS,
        LDAP_AD,
        Prompt,
        SSOORTOKEN

    }
}
