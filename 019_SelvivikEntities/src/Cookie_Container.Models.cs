using System.Net;
using System.Threading.Tasks;

namespace Selvivik.Entities
{
    public partial class Cookie_Container
    {
        /// <summary>
        /// Download11GFileBytes_async for callers that wait for the bytes; it runs on the thread
        /// pool so a caller on the screen's thread does not wait on itself.
        /// </summary>
        public static byte[] Download11GFileBytes(string url, CookieContainer cookie, int timeout, BIModel bimodel, BIModelType bimodel_type = BIModelType.Report)
        {
            return Task.Run(() => Download11GFileBytes_async(url, cookie, timeout, bimodel, bimodel_type)).GetAwaiter().GetResult();
        }
    }
}
