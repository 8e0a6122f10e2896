using Selvivik.Entities;

namespace Selvivik.Controls.HeadlessBrowser.Pooling
{
    /// <summary>
    /// The pools of headless browsers, one per key; clearing a key quits its browsers, and the next
    /// run under that key starts new ones.
    /// </summary>
    public class BrowserObjectPoolManager
    {
        private static readonly BrowserObjectPoolManager instance = new BrowserObjectPoolManager();

        private BrowserObjectPoolManager()
        {
        }

        public static BrowserObjectPoolManager Instance
        {
            get { return instance; }
        }

        public void ClearPool(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                SeleniumDriverPoolManager.Instance.ClearPool(key);
            }
        }
    }
}
