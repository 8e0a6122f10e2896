using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum BIConnectionType
    {
        /// <summary>
        /// Descriptions hold the display text. None is shown as "No Automation" and is the default.
        /// </summary>
        [Description("No Automation")]
        None,
        [Description("Site Minder")]
        SiteMinder,
        [Description("Browser")]
        Browser,
        [Description("Automation Using Selenium")]
        Selenium,
        [Description("Active Directory")]
        ActiveDirectory,
        [Description("Basic Authentication")]
        BasicAuthentication
    }
}
