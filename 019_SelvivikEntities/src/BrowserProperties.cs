using Selvivik.Common;

namespace Selvivik.Entities
{
    /// <summary>
    /// What a browser session is opened with: the key of its driver pool, the browser kind, the
    /// page timeout in seconds, the connection name and, when set, the window size.
    /// </summary>
    public class BrowserProperties
    {
        public BrowserProperties(string browserHandleId, Browser browserType, int timeout, string con_Name)
        {
            BrowserHandleId = browserHandleId;
            BrowserType = browserType;
            Timeout = timeout;
            Con_Name = con_Name;
        }

        public string BrowserHandleId { get; private set; }

        public Browser BrowserType { get; set; }

        public int Timeout { get; set; }

        public string Con_Name { get; private set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
