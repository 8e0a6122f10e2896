/*
 * Prepares the workbook for the parameters step. It loads the user collection for the connection's
 * mapping, then checks that this BI connection has a usable session. The offline engine is
 * launched on the thread pool only when that check passes; otherwise the method ends without a
 * message.
 */
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Common;
using Selvivik.Common.Data;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Microsoft.Win32;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using FuzzySharp;
using Newtonsoft.Json.Linq;
using Telerik.Windows.Data;
using System.Web;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class ParametersControlViewModel : ViewModelBase, IViewModel
    {
        private async Task PopulateWorkbook()
        {
            TreeModelData.Instance.GetUserCollection(BIConnection.Mapping);
            // The one-item list limits the session check to this connection alone.
            bool success = await CheckConnectionSession(BIConnection.BI_Type.softwareType, new List<BIModel>() { BIConnection });
            if (success)
                await Task.Run(() => LaunchOfflineEngine());
        }
    }
}
