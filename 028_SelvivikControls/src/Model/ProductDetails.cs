using System.Reflection;
using Selvivik.Common;

namespace Selvivik.Entities
{
    /// <summary>
    /// The name and version of the running program, as its executable states them.
    /// </summary>
    public class ProductDetails
    {
        public string Product
        {
            get { return GlobalSharedData.Instance.AppName; }
        }

        /// <summary>
        /// The executable's version; the version of this library when no executable started the
        /// process (a test host).
        /// </summary>
        public string Version
        {
            get { return (Assembly.GetEntryAssembly() ?? typeof(ProductDetails).Assembly).GetName().Version.ToString(); }
        }
    }
}
