/*
 * Adds extension methods to Selenium's IWebDriver. Two of them cast the driver to
 * IJavaScriptExecutor: one returns it, and the other runs a script and casts the result to T. A
 * third checks whether the driver's exact runtime class matches a Browser value.
 */
using OpenQA.Selenium;
using Selvivik.Common;

namespace Selvivik.Entities
{
    public static class Extensions
    {
        public static IJavaScriptExecutor Scripts(this IWebDriver driver)
        {
            // The explicit cast throws InvalidCastException if the driver does not implement
            // IJavaScriptExecutor.
            IJavaScriptExecutor executor = (IJavaScriptExecutor)driver;
            return executor;
        }
        public static T Execute<T>(this IWebDriver driver,  string script)
        {
            IJavaScriptExecutor executor = (IJavaScriptExecutor)driver;
            object value = executor.ExecuteScript(script);
            // The result is cast, not converted, so a boxed value must match T exactly. A null
            // result throws when T is a value type.
            return (T)value;
        }
        public static bool IsTypeOf(this IWebDriver driver, Browser type)
        {
            bool result = false;
            // Matching uses GetType() equality, so a class derived from a driver type does not
            // match. Chrome, SWT and IChromeDomD all match ChromeDriver, and any other Browser
            // value returns false.
            if( type == Browser.Chrome && driver.GetType() == typeof(OpenQA.Selenium.Chrome.ChromeDriver))
            {
                result = true;
            }
            else if(type == Browser.Firefox && driver.GetType()  == typeof(OpenQA.Selenium.Firefox.FirefoxDriver))
            {
                result = true;
            }
            else if(type == Browser.IE && driver.GetType() == typeof(OpenQA.Selenium.IE.InternetExplorerDriver))
            {
                result = true;
            }
            else if(type == Browser.SWT && driver.GetType() == typeof(OpenQA.Selenium.Chrome.ChromeDriver))
            {
                result = true;
            }
            else if(type == Browser.Chrome && driver.GetType() == typeof(OpenQA.Selenium.Chrome.ChromeDriver))
            {
                result = true;
            }
            else if (type == Browser.IChromeDomD && driver.GetType() == typeof(OpenQA.Selenium.Chrome.ChromeDriver))
            {
                result = true;
            }
            return result;
        }
    }
}
