/*
 * Wraps one Selenium web driver together with its creation time and the pool key it was checked
 * out under. isDriverAlive reads the driver's window handles and treats any exception as a lost
 * driver. Dispose and the finalizer both quit the driver.
 */
namespace Selvivik.Entities
{
    using Selvivik.Common.Logging;
    using OpenQA.Selenium;
    using System;
    using LogLevel = Selvivik.Common.Logging.LogLevel;

    public class DriverPooledObject : IDisposable
    {
        public DriverPooledObject(IWebDriver resource)
        {
            Resource = resource;
            CreateTime = DateTime.UtcNow;
        }
        public IWebDriver Resource { get; }

        public string Key { get; set; }

        public DateTime CreateTime { get; }

        public bool isDriverAlive()
        {
            bool isAlive = true;
            try
            {
                // Reading WindowHandles needs a live round trip to the driver, so a closed browser
                // or a dead host throws here and the catch reports false; the value read is
                // discarded.
                var title = Resource.WindowHandles;
            }
            catch
            {
                Logger4Net.Write(LogLevel.Error, "Driver handle lost, Host is no longer available");
                isAlive = false;
            }
            return isAlive;
        }
        private void ReleaseUnmanagedResources()
        {
            try
            {
                // Errors from Quit are swallowed, so neither Dispose nor the finalizer throws.
                if (Resource != null)
                {
                    var connection = Resource;
                    connection.Quit();
                }
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            ReleaseUnmanagedResources();
            // Once Dispose has quit the driver, the finalizer is suppressed so Quit is not
            // attempted again.
            GC.SuppressFinalize(this);
        }

        ~DriverPooledObject()
        {
            ReleaseUnmanagedResources();
        }
    }
}
