using System;
using System.Collections.Generic;
using System.Net;
using Selvivik.Common.Logging;
using Selvivik.Controls.Browser.Views;

namespace Selvivik.Controls.Browser.Misc
{
    /// <summary>
    /// Keeps one pool of embedded browser views per key (a test case or a session), each of a
    /// single browser, so every call under the same key hands back the same browser. Views are
    /// made on the caller's thread, which must be the UI thread.
    /// </summary>
    public class BrowserObjectPoolManager
    {
        private static readonly object resourceLock = new object();
        private static BrowserObjectPoolManager _instance;
        private readonly Dictionary<string, CefBrowserPool> pools = new Dictionary<string, CefBrowserPool>();

        private BrowserObjectPoolManager()
        {
        }

        public static BrowserObjectPoolManager Instance
        {
            get
            {
                lock (resourceLock)
                {
                    if (_instance == null)
                        _instance = new BrowserObjectPoolManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The browser of the key's pool, made on first use with the address, the cookie address
        /// and the cookies given.
        /// </summary>
        public BrowserPoolObject GetSingleInstanceDriverPoolObject(string key, string navigationUrl, string cookieUrl, List<Cookie> cookies)
        {
            lock (pools)
            {
                CefBrowserPool pool;
                if (!pools.TryGetValue(key, out pool))
                {
                    pool = new CefBrowserPool(1, () => new BrowserPoolObject(new CefBrowserView(navigationUrl, cookieUrl, key, cookies)), p => p.Dispose());
                    pools.Add(key, pool);
                }
                BrowserPoolObject result = pool.GetObject();
                if (result != null)
                    result.Key = key;
                Logger4Net.Write(LogLevel.Debug, string.Format("Browser pool '{0}': size {1}, available {2}, in use {3}", key, pool.PoolSize, pool.AvaialbleCount, pool.InUseCount));
                return result;
            }
        }

        public CefBrowserPool GetPool(string key)
        {
            lock (pools)
            {
                CefBrowserPool pool;
                pools.TryGetValue(key, out pool);
                return pool;
            }
        }

        public bool HasActivePool(string key)
        {
            return GetPool(key) != null;
        }

        /// <summary>
        /// Gives the browser back to its pool, where the next call under its key takes it again.
        /// </summary>
        public void ReleasePoolObject(BrowserPoolObject poolObject)
        {
            if (poolObject == null || poolObject.Key == null)
                return;
            CefBrowserPool pool = GetPool(poolObject.Key);
            if (pool != null)
                pool.ReleaseToPool(poolObject);
        }

        /// <summary>
        /// Closes the key's browsers and forgets the pool; a key without a pool is left alone.
        /// </summary>
        public void ClearPool(string key)
        {
            if (key == null)
                return;
            lock (pools)
            {
                CefBrowserPool pool;
                if (pools.TryGetValue(key, out pool))
                {
                    Logger4Net.Write(LogLevel.Debug, "Clearing browser pool " + key);
                    pool.Dispose();
                    pools.Remove(key);
                }
            }
        }
    }
}
