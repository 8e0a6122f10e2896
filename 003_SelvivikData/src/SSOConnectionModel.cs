using System.Collections.ObjectModel;

namespace Selvivik.Data
{
    /// <summary>
    /// One password-vault (Conjur) connection of the repository (T_SSO_CONNECTION): where to log in,
    /// with which account and API key, and the service URL that hands out the passwords.
    /// </summary>
    public class SSOConnectionModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string conjur_account { get; set; }

        public string conjur_auth_login { get; set; }

        public string conjur_auth_apikey { get; set; }

        public string conjur_app_url { get; set; }

        public string conjur_auth_url { get; set; }

        public string conjur_service_url { get; set; }

        public string conjur_sslcert_base64 { get; set; }
    }

    public class SSOConnectionModelCollection : ObservableCollection<SSOConnectionModel>
    {
    }
}
