/*
 * Refreshes the filter control's data by checking the current BI connection's session, re-reading
 * the user collection for its mapping, making the first Tableau model the active connection and
 * then loading filters on a background thread. A failed session check stops the refresh before
 * BIConnection is replaced.
 */
using Selvivik.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Selvivik.Entities;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Newtonsoft.Json;
using Selvivik.CommonControls.Converter;
using static Selvivik.Common.DelegateFactory;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class FilterControlViewModel : ViewModelBase, IViewModel
    {
        public async Task RefreshFilters()
        {
            var userCollection = TreeModelData.Instance.GetUserCollection(BIConnection.Mapping);
            // If the check fails, the refresh ends here and BIConnection and the filters stay
            // unchanged.
            if (!await CheckConnectionSession(BIConnection.BI_Type.softwareType, new List<BIModel> { BIConnection }))
            {
                Logger4Net.Write(LogLevel.Error, "Unable to establish connection");
                return;
            }

            userCollection = TreeModelData.Instance.GetUserCollection(BIConnection.Mapping);
            // FirstOrDefault gives null when the collection holds no Tableau entry, and that null
            // is then stored in BIConnection.
            BIConnection = userCollection.Where(x => x.BI_Type.softwareType == BISoftware.TABLEAU)
                .FirstOrDefault();
            await Task.Run(async () => await GetFilterCollection());
        }

        public async Task<bool> CheckConnectionSession(BISoftware softwareType, List <BIModel> connectionUsers)
        {
            return await BIOperationsManager.Instance.CheckConnectionSession(BISoftware.TABLEAU, connectionUsers);
        }
    }
}
