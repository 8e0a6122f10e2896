using System.Linq;
using System.Net;
using cognosdotnet_10_2;
using Selvivik.Entities;

namespace Selvivik.Data
{
    public partial class CognosServiceContext
    {
        /// <summary>
        /// The report's specification (its XML, with its queries and drills) read from the content
        /// store at the report's search path, in the session of the model (signed in again when
        /// it is no longer alive); empty when the path names no report. The format does not change
        /// the specification. Service failures reach the caller as SoapException.
        /// </summary>
        private string GetMetadataString(BIModel model, string docid, string format, int timeout)
        {
            if (model.BI_Conn_Type != BIConnectionType.SeleniumBrowser && model.BI_Conn_Type != BIConnectionType.SeleniumBrowserCognos)
            {
                double seleniumwaittime = 0.0;
                Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, true, ref seleniumwaittime);
            }
            if (!IsSessionAlive(model))
            {
                model.SessionId = string.Empty;
                model.Cookie = null;
                model.Additional_cookie = null;
                model.wSession = null;
                model.SessionId = CreateSessionId(model);
            }
            contentManagerService1 csvc = new contentManagerService1();
            csvc.Url = model.Url;
            csvc.Timeout = timeout * 1000; // to millisecond
            if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
            {
                csvc.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
            }
            else
            {
                csvc.biBusHeaderValue = SessionHeader(model);
            }
            searchPathMultipleObject spath = new searchPathMultipleObject();
            spath.Value = docid.Replace("''", "'").Split(new string[] { "/reportVersion" }, System.StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            propEnum[] props = { propEnum.searchPath, propEnum.defaultName, propEnum.specification };
            baseClass[] items = csvc.query(spath, props, new sort[] { }, new queryOptions());
            report item = items == null ? null : items.OfType<report>().FirstOrDefault();
            return item == null || item.specification == null ? string.Empty : item.specification.value;
        }
    }
}
