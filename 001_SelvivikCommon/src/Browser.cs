namespace Selvivik.Common
{
    /// <summary>
    /// The browser a connection opens reports in: a browser driven through Selenium, shown or
    /// headless (Chrome, or the Chromium that ships beside the program), or a browser control inside the program (Chromium through CefSharp, shown or
    /// off-screen; Edge through WebView2; the WPF WebBrowser).
    /// </summary>
    public enum Browser
    {
        Chrome,
        HeadlessChrome,
        Chromium,
        ChromiumHeadless,
        ChromiumExtended,
        Firefox,
        HeadlessFireFox,
        IE,
        Edge,
        EdgeHeadless,
        Safari,
        CefSharp,
        Headless,
        EdgeBrowser,
        WPFBrowser,
        Other,
        // A Selenium-driven browser whose kind the settings decide.
        OpenQABrowser,
        // A phone browser; the drivers start it as Chromium.
        IPHONE,
        // Kinds that run on the Chrome driver.
        SWT,
        IChromeDomD,
        // Kinds appended after these; the numbers above stay as they are.
        APIBrowser,
        BAOBrowser,
        BAOHTTP,
        BI365Browser,
        BI_4X,
        Baker,
        BrowserLess,
        Browser_Playwright,
        Browser_Stack,
        CDP,
        CEFAutomation,
        Custom,
        Embedded,
        htmlunit,
        HeadlessSelenium,
        Lambda_Test,
        POWERBI,
        PowerBIHeadless,
        Powerbiembeded,
        PhantomJs,
        PypowerBI,
        Remote_MotifEmu,
        Remote_WEB_Browser,
        SafariWebApp,
        SeleniumBrowser,
        TableauCefsharp,
        TableauJS,
        TableauJSMobile,
        cefextendedwpf,
        undefined
    }
}
