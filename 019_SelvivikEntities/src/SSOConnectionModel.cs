using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    /// <summary>
    /// A password vault connection: where a connection's password is fetched by its id, and the
    /// account and key the program signs in to the vault with.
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

    /// <summary>
    /// The vault's answer to a password request.
    /// </summary>
    public class SSOKey
    {
        public string secret { get; set; }
    }
}
