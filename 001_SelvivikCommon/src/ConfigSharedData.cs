using Selvivik.Common.Configuration;

namespace Selvivik.Common
{
    /// <summary>
    /// The settings the start loaded (App.LoadConfiguration), shared by the whole program.
    /// </summary>
    public class ConfigSharedData
    {
        private static readonly ConfigSharedData instance = new ConfigSharedData();

        public static ConfigSharedData Instance { get { return instance; } }

        private ConfigSharedData()
        {
            ConfigSettings = new SettingsReader(this);
        }

        public CustomProperty Properties_Collection { get; set; }

        /// <summary>ConfigSettings[key]: the setting's value as text, or null when it is not set.</summary>
        public SettingsReader ConfigSettings { get; private set; }

        /// <summary>True while a single sign-on login is being made.</summary>
        public bool In_SSO_Call { get; set; }

        private Selvivik.Entities.SSOConnectionModelCollection _ssoConnectionCollection = new Selvivik.Entities.SSOConnectionModelCollection();

        /// <summary>The password vault connections of the repository, which the start loads; never null.</summary>
        public Selvivik.Entities.SSOConnectionModelCollection SSOConnectionCollection
        {
            get { return _ssoConnectionCollection; }
            set { _ssoConnectionCollection = value ?? new Selvivik.Entities.SSOConnectionModelCollection(); }
        }

        /// <summary>The browser the Selenium drivers start: the SeleniumBrowserType setting.</summary>
        public string WebDriverBrowserType { get { return ConfigSettings["SeleniumBrowserType"]; } }

        private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.KeyValuePair<System.DateTime, string>> _userCookieScripts = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.KeyValuePair<System.DateTime, string>>();

        /// <summary>The cookie scripts taken for users in this run, by user name, with the date each was taken.</summary>
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.KeyValuePair<System.DateTime, string>> UserCookieScripts { get { return _userCookieScripts; } }

        public class SettingsReader
        {
            private readonly ConfigSharedData owner;

            internal SettingsReader(ConfigSharedData owner) { this.owner = owner; }

            public string this[string key]
            {
                get
                {
                    var item = owner.Properties_Collection == null ? null : owner.Properties_Collection[key];
                    return item == null || item.Value == null ? null : item.Value.ToString();
                }
            }
        }
    }
}
