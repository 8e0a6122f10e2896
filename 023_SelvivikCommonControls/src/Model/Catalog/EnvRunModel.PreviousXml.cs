/*
 * Fetches the previously published Power BI content for a model as a string and normalises it with
 * the shared XML helper before returning it.
 */
using System;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.XPath;
using Selvivik.CommonControls.Helper;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using FontAwesome.WPF;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Selvivik.CommonControls.Model.Catalog
{
    public partial class EnvRunModel : SelvivikViewModelBase
    {
        private async Task<string> GetPreviousBIXml(BIModel model)
        {
            var previousXML = string.Empty;

            // The download is keyed by the model together with its SiteId and Workbook_id.
            previousXML = await PowerBIServiceContext.Instance.DownloadPBIX(model, model.SiteId, model.Workbook_id);

            // A null or empty download skips realignment and is returned as it is.
            if (!string.IsNullOrEmpty(previousXML))
            {
                previousXML = Selvivik.Common.Helper.XmlHelper.ReAlignxml(previousXML);
            }

            return previousXML;
        }
    }
}
