/*
 * Carries out recorded browser-automation steps through Selenium WebDriver. It is an abstract base
 * whose protected Process methods each perform one kind of step against a driver passed in:
 * typing, clicking, selecting, waiting, sending keys, or switching to alerts, frames or content.
 * Targets arrive as "locator=value" strings that are split on '=' and turned into a By through
 * GetLocator, and many values are HTML-decoded before use. WebDriverWait timeouts and stopwatch
 * limits use seleniumTimeout, which the constructor reads from configuration, so the settings must
 * be loaded before a subclass is built. Several step methods turn an InvalidOperationException
 * into NoSuchWindowException when reading the driver's Url also fails, so callers can tell a
 * closed window from an ordinary failed step.
 */
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using OpenQA.Selenium;
using OpenQA.Selenium.Firefox;
using OpenQA.Selenium.Support.UI;
using System;
using System.Reflection;
using System.Diagnostics;
using System.Web;
using System.Threading;
using LogLevel = Selvivik.Common.Logging.LogLevel;

namespace Selvivik.Entities
{
    public abstract class BaseAutomantionManager
    {
        /// <summary>
        /// The driver this manager owns. QuitDriver closes and disposes it, while the step methods
        /// below act on whatever driver they are given.
        /// </summary>
        protected IWebDriver EventDriver;

        /// <summary>
        /// Command names are grouped by action, so a single lookup covers every spelling of that
        /// action. For example, CLICK, CLICKANDWAIT, CLICK AT and CLICKAT all fall in the click
        /// group.
        /// </summary>
        protected string[] pageOpenCommands = { "OPEN", "OPENWINDOW", "OPENWINDOWANDWAIT" };
        protected string[] clickCommands = { "CLICK", "CLICKANDWAIT", "CLICK AT", "CLICKAT" };
        protected string[] selectCommands = { "SELECT", "SELECTANDWAIT" };
        protected string[] browserLoginCommands = { "BROWSERLOGINWINDOW" };
        /// <summary>
        /// Page messages that signal a failed sign-in, such as a wrong password or a suspended
        /// site.
        /// </summary>
        protected string[] talbeauLoginFailureText = {"Your account or password is incorrect. Please try again or click Forgot password",
            "Both email and password must be specified", "Unable to Sign In.", "This site is suspended." };

        /// <summary>
        /// Timeout in seconds for every WebDriverWait and stopwatch bound in this class. The
        /// default of 30 is replaced in the constructor.
        /// </summary>
        protected int seleniumTimeout = 30;

        public BaseAutomantionManager()
        {
            int timeOutValue = 0;
            // If the setting does not parse as a whole number, TryParse leaves 0, and that 0
            // overwrites the default of 30.
            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out timeOutValue);
            seleniumTimeout = timeOutValue;
        }

        public virtual void QuitDriver()
        {
            Logger4Net.Write(LogLevel.Debug, "Method Entry: " + MethodBase.GetCurrentMethod().Name);
            try
            {
                // Reading WindowHandles talks to the browser. If the session is already gone, it
                // throws into the outer catch, which only logs, and Dispose is skipped.
                if (EventDriver != null && EventDriver.WindowHandles != null)
                {
                    // Close and Quit failures are swallowed here so that Dispose below still runs
                    // and releases the driver.
                    try
                    {
                        if (!string.IsNullOrEmpty(EventDriver.CurrentWindowHandle))
                        {
                            //switch to the window before closing (for chrome and firefox browsers added for tableau)
                            EventDriver.SwitchTo().Window(EventDriver.CurrentWindowHandle);
                            EventDriver.Close();
                            // Quit follows Close to end the whole session, not just the closed
                            // window.
                            EventDriver.Quit();
                        }

                    }
                    catch { }
                    EventDriver.Dispose();
                    Logger4Net.Write(LogLevel.Debug, "Method : " + MethodBase.GetCurrentMethod().Name + " \nDriver Quit");
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
        }


        /// <summary>
        /// Maps a locator kind from a recorded target to the matching By factory. The caller then
        /// applies the returned delegate to the locator text, as in GetLocator("css")("#login").
        /// </summary>
        protected Func<String, By> GetLocator(String type)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry: {0}. type= ", MethodBase.GetCurrentMethod().Name, type));
            Func<String, By> GetBy = null;
            // The kind is upper-cased, so "xpath", "XPath" and "XPATH" all match. A null type
            // throws here.
            switch (type.ToUpper())
            {
                case "CLASSNAME":
                case "CLASS":
                    GetBy = By.ClassName;
                    break;
                case "CSS":
                case "CSSSELECTOR":
                    GetBy = By.CssSelector;
                    break;
                case "ID":
                    GetBy = By.Id;
                    break;
                case "NAME":
                    GetBy = By.Name;
                    break;
                case "TAGNAME":
                case "TAG":
                    GetBy = By.TagName;
                    break;
                case "XPATH":
                    GetBy = By.XPath;
                    break;
                case "LINKTEXT":
                    GetBy = By.LinkText;
                    break;

                // Any unrecognised kind, for example "LINK" or "PARTIALLINKTEXT", falls back to
                // lookup by id.
                default:
                    GetBy = By.Id;
                    break;
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
            return GetBy;
        }

        /// <summary>
        /// Runs a small script in the page that yields true when a global angular object is
        /// present.
        /// </summary>
        private bool AngularIsBeingUsed(IJavaScriptExecutor jsExecutor)
        {
            //This script returns true if angular is being used by the site.
            string script =
                    "if (window.angular){ " +
                        "return true;" +
                    "}";
            Object angularStatus = jsExecutor.ExecuteScript(script);

            return (bool)angularStatus;
        }

        private bool AngularHasLoaded(IJavaScriptExecutor jsExecutor)
        {
            Logger4Net.Write(LogLevel.Debug, "Method Entry: " + MethodBase.GetCurrentMethod().Name);
            //Wait until angular has loaded
            string script =
                    "return (window.angular !== undefined) && " +
                        "(angular.element(document.body).injector() !== undefined) && " +
                        "(angular.element(document.body).injector().get('$http').pendingRequests.length === 0)";

            Object angularStatus = jsExecutor.ExecuteScript(script);
            while (angularStatus == null || !(Boolean)angularStatus)
            {
                Thread.Sleep(100);
                angularStatus = jsExecutor.ExecuteScript(script);

                Logger4Net.Write(LogLevel.Debug, "Angular is being used by the site but has failed to successfully load.");
                return false;
            }

            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
            return (bool)angularStatus;
        }

        /// <summary>
        /// Types a value into the element named by targetElement, for example "name=q". It returns
        /// true only when the element was found and the keys were sent. Any exception is swallowed
        /// and yields false.
        /// </summary>
        protected virtual bool ProcessTypeCommand(IWebDriver driver, string targetElement, string targetValue)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry: {0}. targetElement={1}", MethodBase.GetCurrentMethod().Name, targetElement));
            bool status = false;
            try
            {
                // A target without '=' has no locator kind, so nothing is typed and the method
                // returns false.
                if (targetElement.Contains("="))
                {
                    // Empty pieces are dropped, and only the first two pieces are used. For
                    // "id=user", targets[0] is "id" and targets[1] is "user".
                    string[] targets = targetElement.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                    // FindElements returns an empty list instead of throwing, so a missing element
                    // can be detected before FindElement is called.
                    bool found = driver.FindElements(GetLocator(targets[0])(targets[1])).Count > 0;
                    if (found)
                    {
                        IWebElement element = driver.FindElement(GetLocator(targets[0])(targets[1]));
                        // Recorded values are stored HTML-encoded, so an entity such as &amp; is
                        // turned back into its character before typing.
                        targetValue = HttpUtility.HtmlDecode(targetValue);
                        element.SendKeys(targetValue);
                        status = true;
                    }
                    Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception)
            {
            }

            return status;
        }

        /// <summary>
        /// Fills fields on an alert-style login prompt, then accepts it. Locators and values are
        /// comma-separated lists paired by position. For example, targetElement "id=u,id=p" with
        /// targetValue "a,b" types "a" into u and "b" into p.
        /// </summary>
        protected virtual void ProcessBrowserLoginCommand(IWebDriver driver, string targetElement, string targetValue)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry: {0}. targetElement={1}", MethodBase.GetCurrentMethod().Name, targetElement));
            // The switch is made up front, so a missing alert throws here before anything is
            // typed.
            driver.SwitchTo().Alert();
            // Both strings are decoded before splitting, so an encoded comma or '=' already counts
            // as a separator.
            targetElement = HttpUtility.HtmlDecode(targetElement);
            targetValue = HttpUtility.HtmlDecode(targetValue);
            String[] tableTarget = targetElement.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            // Values are indexed by locator position. A value list shorter than the locator list
            // throws when the missing index is reached.
            String[] tableTargetValue = targetValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < tableTarget.Length; i++)
            {
                string[] targets = tableTarget[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                bool found = driver.FindElements(GetLocator(targets[0])(targets[1])).Count > 0;
                // A locator that matches nothing is skipped, and its paired value is not typed
                // anywhere.
                if (found)
                {
                    IWebElement element = driver.FindElement(GetLocator(targets[0])(targets[1]));
                    element.SendKeys(tableTargetValue[i]);
                }
            }
            // The prompt is accepted only after every field has been handled. Focus then returns
            // to the main document, so later steps act on the page.
            driver.SwitchTo().Alert().Accept();
            driver.SwitchTo().DefaultContent();
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Clicks the element named by a "kind=value" target. It returns true only when that
        /// element was found. An empty target, or one without '=', returns false with no lookup.
        /// </summary>
        protected virtual bool ProcessClickCommand(IWebDriver driver, string targetClickElement)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry: {0}. targetClickElement= ", MethodBase.GetCurrentMethod().Name, targetClickElement));
            bool elementFound = false;
            if (!String.IsNullOrEmpty(targetClickElement) && targetClickElement.Contains("="))
            {
                string[] targets = targetClickElement.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(seleniumTimeout));
                wait.Timeout = TimeSpan.FromSeconds(seleniumTimeout);
                // Checks existence first, so that a missing element yields false instead of a
                // NoSuchElementException.
                bool found = driver.FindElements(GetLocator(targets[0])(targets[1])).Count > 0;
                if (found)
                {
                    driver.FindElement(GetLocator(targets[0])(targets[1])).Click();
                    elementFound = true;
                }
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
            return elementFound;
        }

        /// <summary>
        /// Waits for the element in a "kind=value" target to appear and returns whether it was
        /// found. An empty target or one without '=' returns false immediately.
        /// </summary>
        protected virtual bool ProcessWaitElement(IWebDriver driver, string targetWaitElement)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry: {0}. targetwaitElement= ", MethodBase.GetCurrentMethod().Name, targetWaitElement));
            bool elementFound = false;
            // The target is decoded before it is split, so entity-encoded characters in a locator
            // are restored first.
            targetWaitElement = HttpUtility.HtmlDecode(targetWaitElement);
            if (!String.IsNullOrEmpty(targetWaitElement) && targetWaitElement.Contains("="))
            {
                string[] targets = targetWaitElement.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                Logger4Net.Write(LogLevel.Debug, "Processing element : " + targets[0]);
                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(seleniumTimeout));
                wait.Timeout = TimeSpan.FromSeconds(seleniumTimeout);
                IWebElement ele = null;
                Stopwatch watch = new Stopwatch();
                watch.Start();
                // Each pass runs one WebDriverWait. The stopwatch ends the loop once the total
                // time passes seleniumTimeout. With the default of 30, one expired wait of about
                // 30 seconds pushes the elapsed time past the limit, and the loop exits.
                while (ele == null)
                {
                    try
                    {
                        ele = wait.Until(d =>
                        {
                            try
                            {
                                // Returning null tells WebDriverWait the condition is not met yet,
                                // so it keeps polling. A lookup that throws is therefore retried,
                                // not treated as a failure.
                                IWebElement element = d.FindElement(GetLocator(targets[0])(targets[1]));
                                elementFound = true;
                                return element;
                            }
                            catch { return null; }
                        });
                    }
                    catch (WebDriverTimeoutException) { }
                    catch (Exception e) {
                        Logger4Net.Write(LogLevel.Debug, "Error " + e.Message);
                    }
                    if (watch.Elapsed.TotalSeconds > seleniumTimeout)
                    {
                        watch.Stop();
                        break;
                    }
                }
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
            return elementFound;
        }

        /// <summary>
        /// Polls a JavaScript snippet until it evaluates to true. The script must return a boolean.
        /// </summary>
        protected virtual bool ProcessWaitScript(IWebDriver driver, string script)
        {
            Logger4Net.Write(LogLevel.Debug, "Method Entry: " + MethodBase.GetCurrentMethod().Name);
            bool retFlag = false;
            if (!string.IsNullOrEmpty(script))
            {
                // Removes the "/ws" marker from the recorded text, so that only the script itself
                // is run. For example, "/ws return x > 0" becomes "return x > 0".
                script = script.Replace("/ws", "").Trim();
                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(seleniumTimeout));
                wait.Timeout = TimeSpan.FromSeconds(seleniumTimeout);
                Stopwatch watch = new Stopwatch();
                watch.Start();
                while (!retFlag)
                {
                    try
                    {
                        Exception exceptionRaised = null;

                        // first check if window is open or not
                        try
                        {
                            string url = driver.Url;
                        } // end try
                        catch (Exception ex)
                        {
                            //window probably closed
                            throw ex;
                        } // end catch
                        // Failures inside the condition are not thrown straight out. They are
                        // stored in exceptionRaised and rethrown after Until returns.
                        retFlag = wait.Until(d =>
                        {
                            // Cleared at the start of each poll, so only an exception from the
                            // most recent attempt is kept.
                            exceptionRaised = null;
                            try
                            {
                                Object scriptValue = d.Scripts().ExecuteScript(script);
                                // A false result keeps WebDriverWait polling, and true ends the
                                // wait.
                                return (Boolean)scriptValue;
                            }
                            catch (NoSuchWindowException nse)
                            {
                                exceptionRaised = nse;
                                return false;
                            }
                            catch (InvalidOperationException ioe)
                            {
                                try
                                {
                                    string url = d.Url;
                                    exceptionRaised = new Exception(ioe.Message);
                                    return false;
                                }
                                catch (InvalidOperationException)
                                {
                                    exceptionRaised = new NoSuchWindowException();
                                    return false;
                                }
                                catch (Exception e)
                                {
                                    Logger4Net.WriteException(e);
                                    exceptionRaised = e;
                                    return false;
                                }
                            }
                            catch (WebDriverException w)
                            {
                                exceptionRaised = w;
                                return true;
                            }
                            catch (Exception e)
                            {
                                Logger4Net.WriteException(e);
                                exceptionRaised = e;
                                return false;
                            }
                        });
                        if (exceptionRaised != null)
                        {
                            throw exceptionRaised;
                        }
                    }
                    catch (NoSuchWindowException nw)
                    {
                        watch.Stop();
                        retFlag = true;
                        throw nw;
                    }
                    catch (InvalidOperationException ioe)
                    {
                        watch.Stop();
                        retFlag = true;
                        try
                        {
                            string url = driver.Url;
                            throw new Exception(ioe.Message);
                        }
                        catch (InvalidOperationException)
                        {
                            throw new NoSuchWindowException();
                        }
                        catch (WebDriverException w)
                        {
                            throw w;
                        }
                        catch (Exception e)
                        {
                            Logger4Net.WriteException(e);
                            throw e;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger4Net.WriteException(e);
                        retFlag = true; watch.Stop();
                        throw e;
                    }
                    if (watch.Elapsed.TotalSeconds >= seleniumTimeout)
                    {
                        watch.Stop();
                        break;
                    }
                }
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
            return retFlag;
        }

        /// <summary>
        /// Blocks until document.readyState reports "complete", or throws WebDriverTimeoutException
        /// after seleniumTimeout seconds.
        /// </summary>
        protected virtual void WaitForPageReady(IWebDriver driver)
        {
            Logger4Net.Write(LogLevel.Debug, "Method Entry: " + MethodBase.GetCurrentMethod().Name);
            WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(seleniumTimeout));
            wait.Timeout = TimeSpan.FromSeconds(seleniumTimeout);
            try
            {
                // Probing Url first surfaces a closed window at once, instead of after a full
                // wait.
                string url = driver.Url;
            } // end try
            catch (Exception ex)
            {
                //window probably closed
                throw ex;
            } // end catch

            wait.Until(d =>
            {
                try
                {
                    // When readyState is missing, the script returns null. ToString then throws,
                    // the general catch below returns false, and polling continues.
                    Object scriptValue = driver.Scripts().ExecuteScript("if (document.readyState) return document.readyState;");
                    String script = scriptValue.ToString();
                    return script.ToLower() == "complete";
                }
                catch (NoSuchWindowException nse)
                {
                    throw nse;
                }
                catch (InvalidOperationException ioe)
                {
                    try
                    {
                        string url = driver.Url;
                        throw new Exception(ioe.Message);
                    }
                    catch (InvalidOperationException)
                    {
                        throw new NoSuchWindowException();
                    }
                    catch (Exception e)
                    {
                        Logger4Net.WriteException(e);
                        return false;
                    }
                }
                catch (Exception e)
                {
                    Logger4Net.Write(LogLevel.Error, "Exception while checking page title");
                    Logger4Net.WriteException(e);
                    return false;
                }
            });
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Types into whichever element has focus. The placeholders {TAB} and {ENTER} are matched
        /// after trimming and ignoring case, so " {enter} " presses Enter. Any other text,
        /// including its spaces, is typed as written.
        /// </summary>
        protected virtual void ProcessSendKeysCommand(IWebDriver driver, string targetValue)
        {
            targetValue = HttpUtility.HtmlDecode(targetValue);
            if (targetValue.Trim().ToUpper() == "{TAB}")
            {
                driver.SwitchTo().ActiveElement().SendKeys(Keys.Tab);
            }
            else if (targetValue.Trim().ToUpper() == "{ENTER}")
            {
                driver.SwitchTo().ActiveElement().SendKeys(Keys.Enter);
            }
            else
            {
                driver.SwitchTo().ActiveElement().SendKeys(targetValue);
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
        }

        protected virtual void ProcessOpenDownloadsCommand(IWebDriver driver)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry: {0}. ", MethodBase.GetCurrentMethod().Name));
            // Sends the Ctrl+J chord to the focused element. Concatenating Keys.Control with the
            // character forms a single chord string.
            driver.SwitchTo().ActiveElement().SendKeys(OpenQA.Selenium.Keys.Control + 'J');
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Chooses an option by its visible text in a select element. targetElement has the form
        /// "kind=locator" and targetValue the form "label=text". It returns true only if the
        /// element was found.
        /// </summary>
        protected virtual bool ProcessSelectCommand(IWebDriver driver, string targetElement, string targetValue)
        {
            bool elementFound = false;
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry: {0}. targetElement={1}", MethodBase.GetCurrentMethod().Name, targetElement));
            targetElement = HttpUtility.HtmlDecode(targetElement);
            targetValue = HttpUtility.HtmlDecode(targetValue);
            string[] targets = targetElement.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);

            if (targets.Length == 0)
                return elementFound;

            string sTargetElement = String.Empty;
            string tValue = String.Empty;

            // The locator text is rebuilt from every piece after the kind, so an '=' inside a
            // locator survives. For example, "xpath=//select[@id='a']" splits into "xpath",
            // "//select[@id", "'a']" and rejoins as "//select[@id='a']". Empty pieces were dropped
            // by the split, so "==" rejoins as a single '='.
            for (int i = 1; i < targets.Length; i++)
            {
                sTargetElement = sTargetElement + targets[i] + "=";
            }
            if (sTargetElement.EndsWith("="))
            {
                sTargetElement = sTargetElement.Substring(0, sTargetElement.Length - 1);
            }

            sTargetElement = HttpUtility.HtmlDecode(sTargetElement);

            // The option text gets the same treatment: "label=Red" gives "Red". A value without
            // '=' leaves tValue empty.
            var tValues = targetValue.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
            if (tValues.Length > 0)
            {
                for (int i = 1; i < tValues.Length; i++)
                {
                    tValue = tValue + tValues[i] + "=";
                }
                if (tValue.EndsWith("="))
                {
                    tValue = tValue.Substring(0, tValue.Length - 1);
                }
            }

            bool found = driver.FindElements(GetLocator(targets[0])(sTargetElement)).Count > 0;
            if (found)
            {
                IWebElement element = driver.FindElement(GetLocator(targets[0])(sTargetElement));
                SelectElement selElement = new SelectElement(element);
                // The false argument asks for an exact match on the option text, not a substring
                // match.
                selElement.SelectByText(tValue, false);
                elementFound = true;
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
            return elementFound;
        }


        protected virtual void ProcessPauseCommand(IWebDriver driver, string targetValue)
        {
            try
            {
                // The parsed number is used as milliseconds, so a target value of 1500 sleeps 1.5
                // seconds. Text that does not parse is logged, and no pause happens.
                double seconds = double.Parse(targetValue.ToString());
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(seconds));
            }
            catch (NoSuchWindowException nse)
            {
                throw nse;
            }
            catch (InvalidOperationException ioe)
            {
                try
                {
                    string url = driver.Url;
                    throw new Exception(ioe.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
        }

        protected virtual void ProcessSwitchToAlertCommand(IWebDriver driver)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry: {0}", MethodBase.GetCurrentMethod().Name));
            try
            {
                // The result is discarded. The call only checks that an alert is open. A missing
                // alert throws and is logged, not rethrown.
                driver.SwitchTo().Alert();
            }
            catch (NoSuchWindowException nse)
            {
                throw nse;
            }
            catch (InvalidOperationException ioe)
            {
                try
                {
                    string url = driver.Url;
                    throw new Exception(ioe.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
        }

        protected virtual void ProcessSwitchToContentCommand(IWebDriver driver)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry: {0}.", MethodBase.GetCurrentMethod().Name));
            try
            {
                // Leaves any frame and returns to the top-level document. Later lookups then
                // search the whole page.
                driver.SwitchTo().DefaultContent();
            }
            catch (NoSuchWindowException nse)
            {
                throw nse;
            }
            catch (InvalidOperationException ioe)
            {
                try
                {
                    string url = driver.Url;
                    throw new Exception(ioe.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
        }

        protected virtual void ProcessSwitchToActiveElementCommand(IWebDriver driver)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry: {0}.", MethodBase.GetCurrentMethod().Name));
            try
            {
                // The focused element is looked up but not kept. The call confirms that focus can
                // be read in the current window.
                driver.SwitchTo().ActiveElement();
            }
            catch (NoSuchWindowException nse)
            {
                throw nse;
            }
            catch (InvalidOperationException ioe)
            {
                try
                {
                    string url = driver.Url;
                    throw new Exception(ioe.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
        }

        protected virtual void ProcessAcceptChangesCommand(IWebDriver driver)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry: {0}.", MethodBase.GetCurrentMethod().Name));
            try
            {
                // Presses OK on the open alert. A missing alert is logged and the method returns
                // normally.
                driver.SwitchTo().Alert().Accept();
            }
            catch (NoSuchWindowException nse)
            {
                throw nse;
            }
            catch (InvalidOperationException ioe)
            {
                try
                {
                    string url = driver.Url;
                    throw new Exception(ioe.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
        }

        protected virtual void ProcessAlertCredentialsCommand(IWebDriver driver, string targetValue)
        {
            try
            {
                // The value is split on commas into its comma-separated parts.
                string[] targets = targetValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (NoSuchWindowException nse)
            {
                throw nse;
            }
            catch (InvalidOperationException ioe)
            {
                try
                {
                    string url = driver.Url;
                    throw new Exception(ioe.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Types into an alert prompt. {TAB} and {ENTER} are matched after trimming and ignoring
        /// case, and they send the matching key. Any other text is sent untrimmed.
        /// </summary>
        protected virtual void ProcessAlertSendKeysCommand(IWebDriver driver, string targetValue)
        {
            try
            {
                if (targetValue.Trim().ToUpper() != "{TAB}" && targetValue.Trim().ToUpper() != "{ENTER}")
                {
                    driver.SwitchTo().Alert().SendKeys(targetValue);
                }
                else
                {
                    if (targetValue.Trim().ToUpper() == "{TAB}")
                    {
                        driver.SwitchTo().Alert().SendKeys(Keys.Tab);
                    }
                    else if (targetValue.Trim().ToUpper() == "{ENTER}")
                    {
                        driver.SwitchTo().Alert().SendKeys(Keys.Enter);
                    }
                }
            }
            catch (NoSuchWindowException nse)
            {
                throw nse;
            }
            catch (InvalidOperationException ioe)
            {
                try
                {
                    string url = driver.Url;
                    throw new Exception(ioe.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Switches into a frame named by the first comma-separated part of target. For
        /// "main,extra", only "main" is used, after HTML decoding, as the frame's name or id.
        /// </summary>
        protected virtual void ProcessSelectFrameCommand(IWebDriver driver, string target)
        {
            try
            {
                string[] targets = target.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                if (targets.Length > 0)
                {
                    String targetElement = HttpUtility.HtmlDecode(targets[0]);
                    driver.SwitchTo().Frame(targetElement);
                }
            }
            catch (Exception e)
            {

                Logger4Net.WriteException(e);
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Blocks until the element's text contains the given text, then returns that same element
        /// so calls can be chained. If the text does not appear within seleniumTimeout seconds,
        /// WebDriverTimeoutException is thrown.
        /// </summary>
        public IWebElement WaitUntilTextIsPresentInElementText(IWebDriver driver, IWebElement element, string text)
        {
            WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(seleniumTimeout));
            wait.Timeout = TimeSpan.FromSeconds(seleniumTimeout);
            wait.Until(ExpectedConditions.TextToBePresentInElement(element, text));
            return  element;
        }
     }
}
