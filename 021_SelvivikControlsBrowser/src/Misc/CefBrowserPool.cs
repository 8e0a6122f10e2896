using System;
using Selvivik.Common.GenericClasses;

namespace Selvivik.Controls.Browser.Misc
{
    /// <summary>
    /// The pool of embedded browser views kept under one key.
    /// </summary>
    public class CefBrowserPool : ObjectPool<BrowserPoolObject>
    {
        public CefBrowserPool(int maxPoolSize, Func<BrowserPoolObject> createInstance, Action<BrowserPoolObject> cleanUp) : base(maxPoolSize, createInstance, cleanUp)
        {
        }
    }
}
