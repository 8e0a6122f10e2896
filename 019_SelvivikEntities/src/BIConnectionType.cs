/*
 * Enumerates connection types as an int-backed enum whose 95 members number from 0 to 94 in
 * declaration order. Some members carry a System.ComponentModel Description attribute holding a
 * readable label that reflection can fetch; the rest carry none.
 */
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum BIConnectionType
    {
        /// <summary>
        /// None is 0, so an unset BIConnectionType reads as None; its label is "No Automation", not
        /// its name.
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
        BasicAuthentication,
        /// <summary>
        /// This member (6) and the 79 after it, up to value 85, have no Description, so a label
        /// lookup on any of them finds no attribute.
        /// </summary>
        BIPSDK_Proxy,
        BI_Launch_Pad,
        BaseApp_Selenium,
        Browser_Based_SSO,
        Browser_Based_SSO_Other_Automation,
        COGNOS_Custom,
        COGNOS_Custom_SSO,
        COGNOS_Selenium,
        COGNOS_Selenium_SSO,
        CR,
        CRC,
        Cognos,
        CognosAze,
        CognosBasicSAML,
        CognosBrowser,
        CognosBrowserEdge,
        CognosHeadless,
        CognosHeadlessChromium,
        CognosPortalSAML,
        CognosWindows,
        Cognos_RIA,
        Direct,
        GuiBased,
        HEADER_SSO,
        HeadlessChrome,
        Headless_Browser,
        Infobridge,
        JavaWebServices,
        Metadata,
        Microsoft_Power_BI,
        ObieeBrowserBasedSSOAuth,
        ObieeWithSSOAuth,
        OpenID_Selenium,
        OpenWindow,
        POWERBI,
        PowerBICloud,
        PowerBIOnPremises,
        PowerBIServiceNormalLogin,
        PowerBIServiceSSOLogin,
        PowerBI_Reports,
        SAPBICommonConnection,
        SAPBOBrowserBased,
        SAPBOT1,
        SAPBOT2,
        SAPBOWIDeskTop,
        SAPBOWebIModel,
        SELENIUM2,
        SELENIUM_AUTHENTICATION_SSO,
        SELENIUM_FOR_FIREFOX,
        SELENIUM_FOR_IE,
        SSO,
        SeleniumBrowser,
        SeleniumBrowserCognos,
        SeleniumChrome,
        SeleniumChrome_BIConType,
        SeleniumEdge,
        SeleniumHeadless,
        SeleniumIE_BIConType,
        SeleniumMulti,
        SeleniumSchemeLogin,
        Selenium_SSO,
        Selenium_Tableau,
        Selenium_Tableau_On_Premise,
        Tableau,
        Tableau_5_0,
        UnivBIConnection,
        UsernameAndPassword,
        WEBI,
        WEBSERVICE_API,
        WEB_SDK,
        WEB_SDK_Proxy,
        WebServices,
        WebiFileConnection,
        BrowserOIDC,
        Database,
        SeleniumBrowserWithSiteMinder,
        SeleniumBrowserWithoutSiteMinder,
        Selenium_Generic,
        SingleSignOn,
        Tableau_REST_API,
        /// <summary>
        /// The labeled tail runs from 86 here to 94 for the last member; inserting anything earlier
        /// renumbers all of these, which changes the meaning of any value kept as a number.
        /// </summary>
        [Description("OKTA")]
        OKTA,
        [Description("AZURE SSO")]
        AZURE_SSO,
        [Description("Service Principal")]
        ServicePrincipal,
        [Description("SSO MSAL")]
        SSO_MSAL,
        [Description("Form Based")]
        FormBased,
        [Description("Selenium Local")]
        Selenium_Local,
        [Description("HYBRID CON")]
        HYBRID_CON,
        [Description("API WITH Cookie")]
        API_WITH_Cookie,
        [Description("SELENIUM WEB EMULATION")]
        SELENIUM_WEB_EMULATION
    }
}
