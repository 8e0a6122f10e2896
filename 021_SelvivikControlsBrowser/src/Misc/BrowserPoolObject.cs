using Selvivik.Common.GenericClasses;
using Selvivik.Controls.Browser.Views;

namespace Selvivik.Controls.Browser.Misc
{
    /// <summary>
    /// A pooled embedded browser view; Key is the pool it was taken from.
    /// </summary>
    public class BrowserPoolObject : PooledObject<CefBrowserView>
    {
        public BrowserPoolObject(CefBrowserView resource) : base(resource)
        {
        }

        /// <summary>
        /// Closes the browser of the view when the pool lets go of it.
        /// </summary>
        protected override void OnReleaseResources()
        {
            if (Resource != null)
                Resource.Dispose();
        }
    }
}
