using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.TestPlans.Views;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Data;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Entities;
using Selvivik.Common.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        #region Methods


        /// <summary>
        /// Returns true when the BI type matches none of the listed branches, since no session
        /// check is made then.
        /// </summary>
        public async Task<bool> CheckBIConnections()
        {
            bool isSucceeded = true;
            var collection = this.UserCollection.ToList();

            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                isSucceeded = await BIServiceContext.Instance.CheckBISession(collection);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                isSucceeded = await SAPBOServiceContext.Instance.CheckBISession(collection);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
                isSucceeded = await CognosServiceContext.Instance.CheckBISession(collection);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                isSucceeded = await TableauServiceContext.Instance.CheckBISession(collection);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                isSucceeded = await BIPublisherServiceContext.Instance.CheckBISession(collection);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                isSucceeded = await MicroStrategyServiceContext.Instance.CheckBISession(collection);
            }

            // Only BOBJ needs user cookies, and they are created after the session check whatever
            // its result.
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                await Cookie_Container.CreateUsersCookie(collection, Settings.TimeOut);
            }

            return isSucceeded;
        }

        #endregion
    }
}
