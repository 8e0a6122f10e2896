/*
 * Checks whether the BI service sessions for a list of BI models are still valid by handing the
 * check to the service context for the currently selected BI software, and for OBIEE also
 * recreates the users' cookies afterwards.
 */
namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    using Selvivik.Common;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Events;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Model.Performance;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Selvivik.Lib;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Telerik.Windows.Controls;

    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// The software type is read from the shared static BIModel.BI_Type, not from the models
        /// passed in, so the whole list is checked by one service.
        /// </summary>
        private async Task<bool> CheckBIServiceSession(List<BIModel> biModels)
        {
            // Starts as true, so an unmatched software type reports a valid session without
            // checking.
            bool isSessionValid = true;
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                isSessionValid = await BIServiceContext.Instance.CheckBISession(biModels);
            else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                isSessionValid = await SAPBOServiceContext.Instance.CheckBISession(biModels);
            else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                isSessionValid = await CognosServiceContext.Instance.CheckBISession(biModels);
            else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                isSessionValid = await TableauServiceContext.Instance.CheckBISession(biModels, false);
            else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                isSessionValid = await BIPublisherServiceContext.Instance.CheckBISession(biModels);
            else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                isSessionValid = await MicroStrategyServiceContext.Instance.CheckBISession(biModels);

            // Runs whatever the check returned, so OBIEE cookies are recreated even for an invalid
            // session.
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                await Cookie_Container.CreateUsersCookie(biModels, Settings.TimeOut, false);
            return isSessionValid;
        }

    }
}
